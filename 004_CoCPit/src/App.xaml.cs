using System;
using System.Linq;
using System.Threading;
using System.Windows;
using Item;
using View;
using System.Reflection;
using Interfaces;
using Ninject;
using Fendavel.CommonUtils;
using UpdateManager;
using System.Windows.Threading;
using Ninject.Parameters;
using MasterManager;
using Context;
using Common;

namespace CoCPit
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public sealed partial class App : Application, IResource
    {
        private const string ARGUMENT_DEBUG = "-23";
        private const string ARGUMENT_DEBUG_WAIT_10 = "-54";
        private const string ARGUMENT_FOR_POWERRESUME = "-pwrresume";
        private MasterManager.MasterManager m_masterManager;

        /// <summary>
        /// Scope object handed to the kernel module; disposing it raises Disposed, which ends
        /// everything bound to this scope. It is disposed both on exit and on session end, and
        /// Dispose may run twice.
        /// </summary>
        private readonly DisposableScope m_locker = new DisposableScope();
        /// <summary>
        /// Guards m_kernel and m_wait, which are also touched from the second-instance callback and
        /// the power-mode event thread.
        /// </summary>
        private readonly object m_lockObject = new object();

        private IAppShutdown m_shutdownProvider;
        private EnsureOneInstance m_oneInstanceChecker;
        private IKernel m_kernel;
        private AutoResetEvent m_wait;

        public App()
        {
        }

        /// <summary>
        /// Teardown order: end the scoped bindings first, then the master manager, then release the
        /// single-instance check, and shut CefSharp down last, before the base exit.
        /// </summary>
        protected override void OnExit(ExitEventArgs e)
        {
            m_locker.Dispose();
            
            if (m_masterManager != null)
            {
                m_masterManager.Dispose();
            }

            if (m_oneInstanceChecker != null)
            {
                m_oneInstanceChecker.Dispose();
                m_oneInstanceChecker = null;
            }

            Adaptors.CefSharpAdaptor.CefShutdown();

            base.OnExit(e);
        }

        /// <summary>
        /// Returns true when another instance already holds the single-instance check. The checker
        /// is kept in a field so it stays alive, and is disposed on exit. When a later instance
        /// starts, the action is posted to this dispatcher.
        /// </summary>
        private bool StartMultipleInstanceCheck(ITraceFactory traceFactory, Action action)
        {
            EnsureOneInstance checker = new EnsureOneInstance(traceFactory.GetDebugTracer(), "ConnectionCenterPit", () =>
            {
                Dispatcher.BeginInvoke(new Action(action), new object[] { });
            }, Info);
            m_oneInstanceChecker = checker;

            bool retVal = checker.OtherInstanceExists;
            traceFactory.GetDebugTracer().Writeline("Other instance exists: {0}", retVal);
            return retVal;
        }

        /// <summary>
        /// Runs on the GUI dispatcher when a later start is detected. Before the kernel exists it
        /// does nothing, so a second start that arrives during early startup is dropped.
        /// </summary>
        private void SignalSecondInstance()
        {
            lock (m_lockObject)
            {
                if (m_kernel != null)
                {
                    MasterManager.MasterManager manager = m_kernel.Get<MasterManager.MasterManager>();
                    manager.SignalSecondInstance();
                }
            }
        }

        /// <summary>
        /// Order matters here. Argument delays run before the single-instance check. The kernel
        /// must exist before any binding. All bindings must be registered before MasterManager is
        /// resolved, because resolution builds the dependency graph from them.
        /// </summary>
        private void Application_Startup(object sender, StartupEventArgs e)
        {
            ITraceFactory traceFactory = new EmptyTraceFactory();
            // May block the UI thread for 5 or 10 seconds, depending on the restart argument,
            // before anything else starts.
            this.PreHandleStartup(e);

            AppDomain.CurrentDomain.UnhandledException += CurrentDomain_UnhandledException;

            // The second process shuts down here without building a kernel, so the handlers below
            // must tolerate a null m_kernel.
            if (this.StartMultipleInstanceCheck(traceFactory, this.SignalSecondInstance))
            {
                //Process is already running -> we close
                this.Shutdown();
                return; // cancel the execution of the method
            }

            lock (m_lockObject)
            {
                // The lock publishes the kernel to SignalSecondInstance, which may run as soon as
                // the instance check has been set up.
                this.m_kernel = new StandardKernel(new NinjectSettings(), new TestModule(m_locker,traceFactory));
            }

            IUtilities utilities = m_kernel.Get<IUtilities>();

            ITraceFactory transferObjectTracer = new EmptyTraceFactory();

            m_shutdownProvider = new AppShutdownMsgScanner(traceFactory);
            // The scanner may raise AppShutdown off the GUI thread, so Shutdown is marshalled to
            // the dispatcher.
            m_shutdownProvider.AppShutdown += (sender2, EventArgs) =>
                {
                    utilities.DoOnGuiDispatcher(()=>this.Shutdown());
                    
                };

            m_shutdownProvider.Start();

            this.Deactivated += new EventHandler(App_Deactivated);
            this.Activated += new EventHandler(App_Activated);

            CustomDataTemplateSelector dataTemplateSelector = this.CreateDataTemplateSelector();
            CustomDataTemplateSelector dataTemplateSelectorKacheln = this.CreateDataTemplateSelectorKachel();
            Style defaultHeight = (Style)this.FindResource("defaultHeight");
            Style maximumWidth = (Style)this.FindResource("maximumWidth");
            // The summary, detail and header names all resolve to the same selector instance. Only
            // the compact view uses the tile-specific selector.
            m_kernel.Bind<System.Windows.Controls.DataTemplateSelector>().ToMethod((context) =>dataTemplateSelector).Named("DataTemplateSelectorForSummaryView");
            m_kernel.Bind<System.Windows.Controls.DataTemplateSelector>().ToMethod((context) => dataTemplateSelector).Named("DataTemplateSelectorForDetailView");
            m_kernel.Bind<System.Windows.Controls.DataTemplateSelector>().ToMethod((context) => dataTemplateSelector).Named("DataTemplateSelectorForHeaderView");
            m_kernel.Bind<System.Windows.Controls.DataTemplateSelector>().ToMethod((context) => dataTemplateSelectorKacheln).Named("DataTemplateSelectorForCompactView");

            // Yields null if the GuiDispatcher item provider does not implement IPinningOrder.
            m_kernel.Bind<IPinningOrder>().ToMethod((context) => m_kernel.Get<IItemProvider>("GuiDispatcher") as IPinningOrder);
            m_kernel.Bind<IToolbarInteraction>().ToMethod((context) => m_kernel.Get<Interaction.Interaction>());
            // Dispatcher.CurrentDispatcher is evaluated when the binding is resolved, so it
            // returns the dispatcher of the resolving thread, not necessarily the GUI one.
            m_kernel.Bind<Dispatcher>().ToMethod((context) => Dispatcher.CurrentDispatcher);
            m_kernel.Bind<IInteraction>().ToMethod((context) => m_kernel.Get<Interaction.Interaction>());
            m_kernel.Bind<IAdvertising>().To<Advertising.BlankAdvertising>();
            m_kernel.Bind<CarrierServiceInterface.IServiceInterfaceFactory>().ToMethod((context) => CarrierServiceInterface.ServiceInterfaceFactory.CreateServiceInterfaceFactory(traceFactory));
            m_kernel.Bind<ValmeRen.IValmeRenFactory>().ToMethod((context) => ValmeRen.ValmeRenFactory.CreateValmeRenFactory(transferObjectTracer));
            m_kernel.Bind<DoWithLambdaCatch>().ToMethod((context) => LambdaCatchCreator.CreateTraceCatcher(traceFactory.GetDebugTracer()));

            m_kernel.Bind<IToolbarViewContext>().To<ToolbarViewContext>()
                .WithConstructorArgument("customStyle", defaultHeight)
                .WithConstructorArgument("resource", (object)null);

            m_kernel.Bind<IViewContext>().To<ListViewContext>().Named("listViewContext").WithConstructorArgument("customStyle", maximumWidth).WithConstructorArgument("resource", (object)null);
            
            m_kernel.Bind<IViewContext>().To<ContentViewContext>().Named("contentViewContext").WithConstructorArgument("customStyle", maximumWidth).WithConstructorArgument("resource", (object)null);
            m_kernel.Bind<IViewContext>().To<HeaderViewContext>().Named("headerViewContext").WithConstructorArgument("customStyle", maximumWidth).WithConstructorArgument("resource", (object)null);
            
            // Both interfaces resolve through UpdateManager.UpdateManager, so they share an
            // instance only if that type is bound with a shared scope.
            m_kernel.Bind<IUpdateManager>().ToMethod((context) => m_kernel.Get<UpdateManager.UpdateManager>());
            m_kernel.Bind<INotificationSystem>().ToMethod((context) => m_kernel.Get<UpdateManager.UpdateManager>());
            m_masterManager = m_kernel.Get<MasterManager.MasterManager>();
            // Second pass over the arguments. It can only run now, because ISettings comes from
            // the kernel. It must run before Startup so that the flags are already set.
            this.PreHandleStartup(e, m_kernel.Get<ISettings>());
            m_masterManager.Startup(m_kernel.Get<IToolbarViewContext>());
        }

        /// <summary>
        /// Last-chance handler for non-dispatcher threads. Any failure while reporting is
        /// swallowed, including when m_kernel is still null. The process still terminates
        /// afterwards.
        /// </summary>
        void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            Exception except = (Exception)e.ExceptionObject;
            Exception innerException = except.InnerException;
            try
            {
                IReporting reporting = m_kernel.Get<IReporting>();

                bool dummy = reporting.SaveUnhandledException(except);
            }
            catch (Exception ne)
            {
            }
        }


        void App_Deactivated(object sender, EventArgs e)
        {
            m_masterManager.Deactivate();
        }

        void App_Activated(object sender, EventArgs e)
        {
            m_masterManager.Activate();
        }

        /// <summary>
        /// Subscribed only by the restart arguments, to delay startup. On resume the process
        /// restarts itself with the 5-second delay argument and the current process is killed. Any
        /// other mode wakes a pending "-doublestart" wait.
        /// </summary>
        private void PowerModeChangedHandler(object sender, Microsoft.Win32.PowerModeChangedEventArgs args)
        {
            // this is for a startup delay - thats the point

            if (EventArgs.Empty == args)
            {
                return;
            }

            switch (args.Mode)
            {
                case Microsoft.Win32.PowerModes.Resume:
                    {
                        RestartProcess("-NoRestart", ARGUMENT_DEBUG_WAIT_10);
                        break;
                    }
                default:
                    {
                        // m_wait is non-null only while the "-doublestart" branch is waiting;
                        // outside that window a power event is ignored.
                        lock (m_lockObject)
                        {
                            if (this.m_wait != null)
                            {
                                m_wait.Set();
                            }
                        }
                        break;
                    }
            }

        }

        /// <summary>
        /// First argument pass, before the single-instance check. Only the first recognised
        /// argument takes effect, because each case returns. An unrecognised argument adds no
        /// delay.
        /// </summary>
        private void PreHandleStartup(StartupEventArgs pStartupEventArgs)
        {
            if ((pStartupEventArgs == null) || (pStartupEventArgs.Args == null))
            {
                return;
            }

            foreach (string param in pStartupEventArgs.Args)
            {
                switch (param)
                {
                    case ARGUMENT_DEBUG_WAIT_10:
                        {
                            // The constant's name suggests 10 seconds, but the code sleeps for
                            // 5000 ms.
                            System.Threading.Thread.Sleep(5000);
                            return;
                        }
                    case "-doublestart":
                        {
                            // MsBug 4000175 - maybe toolbar is disabled for up to 2 minutes 
                            // after startup. therfore we sleep until the power mode is back to normal
                            lock (m_lockObject)
                            {
                                m_wait = new AutoResetEvent(false);
                            }
                            Microsoft.Win32.SystemEvents.PowerModeChanged += new Microsoft.Win32.PowerModeChangedEventHandler(PowerModeChangedHandler);
                            // Waits at most 10 seconds, or less if a non-resume power event
                            // arrives first. The result is not used, so a timeout continues just
                            // like a signal.
                            bool hasArrived = m_wait.WaitOne(10000, false);

                            // Close and clear under the lock, so the handler never calls Set on a
                            // closed event.
                            lock (m_lockObject)
                            {
                                m_wait.Close();
                                m_wait = null;
                            }
                            return;
                        }
                    case "-1000hours":
                        {
                            // The handler stays subscribed after the sleep. A later resume will
                            // therefore restart the process again.
                            Microsoft.Win32.SystemEvents.PowerModeChanged += new Microsoft.Win32.PowerModeChangedEventHandler(PowerModeChangedHandler);
                            System.Threading.Thread.Sleep(10000);
                            return;
                        }
                    case "-exception":
                        {
                            Microsoft.Win32.SystemEvents.PowerModeChanged += new Microsoft.Win32.PowerModeChangedEventHandler(PowerModeChangedHandler);
                            System.Threading.Thread.Sleep(10000);
                            return;
                        }
                }
            }
        }

        /// <summary>
        /// Every recognised argument is applied, unlike the first pass. "-1000hours" and
        /// "-exception" both set ExceptRestarted. A null settings object is ignored.
        /// </summary>
        private void PreHandleStartup(StartupEventArgs pStartupEventArgs, ISettings pSettings)
        {
            if (pStartupEventArgs == null || pStartupEventArgs.Args == null || pSettings == null)
            {
                return;
            }

            foreach (string param in pStartupEventArgs.Args)
            {
                switch (param)
                {
                    case ARGUMENT_DEBUG:
                        {
                            pSettings.IsDebugModeEnabled = true;
                            break;
                        }
                    case ARGUMENT_FOR_POWERRESUME:
                        {
                            pSettings.WasProgrammAutostarted = true;
                            break;
                        }
                    case "-doublestart":
                        {
                            pSettings.PowermodeRestarted = true;
                            break;
                        }
                        case "-1000hours":
                        {
                            pSettings.ExceptRestarted = true;
                            break;
                        }
                    case "-exception":
                        {
                            pSettings.ExceptRestarted = true;
                            break;
                        }
                }
            }
        }

        /// <summary>
        /// Maps each item type to a DataTemplate resource key for the summary, detail and header
        /// views. Every key must exist as an application resource, or FindResource throws during
        /// startup.
        /// </summary>
        private CustomDataTemplateSelector CreateDataTemplateSelector()
        {
            CustomDataTemplateSelector tSelector = new CustomDataTemplateSelector();
            AddDataTemplate(tSelector, typeof(MainKachel), "HeightMaximum");//immer dabei siehe package.mv.xaml mit falschem DataContext in den oberen Kacheln

            AddDataTemplate(tSelector, typeof(NWDKachel), "HeightMaximum");    // Network Devices 
            AddDataTemplate(tSelector, typeof(NWDList), "DefaultItemList");
            AddDataTemplate(tSelector, typeof(NWDHeader), "DefaultItemHeader");

            AddDataTemplate(tSelector, typeof(NetworkDeviceShareItemList), "DefaultItemList");    // Shares 
            AddDataTemplate(tSelector, typeof(NetworkDeviceShareItemContent), "DefaultItemContent");
            AddDataTemplate(tSelector, typeof(NetworkDeviceShareItemKachel), "HeightMaximum");

            AddDataTemplate(tSelector, typeof(RouterNWDList), "DefaultItemList");    // Router Network Devices 
            AddDataTemplate(tSelector, typeof(RouterNWDContent), "DefaultItemContent");
            AddDataTemplate(tSelector, typeof(RouterNWDHeader), "DefaultItemHeader");
            AddDataTemplate(tSelector, typeof(RouterNWDKachel), "HardDriveItemKachel");

            AddDataTemplate(tSelector, typeof(IGDNWDList), "DefaultItemList");           // Internet Gateway Devices
            AddDataTemplate(tSelector, typeof(IGDNWDContent), "IGDItemContent");
            AddDataTemplate(tSelector, typeof(IGDNWDHeader), "DefaultItemHeader");
            AddDataTemplate(tSelector, typeof(IGDNWDKachel), "HardDriveItemKachel");

            AddDataTemplate(tSelector, typeof(MenuList), "DefaultItemList");   // <- Hauptmenu                          // HauptMenu
            AddDataTemplate(tSelector, typeof(MenuKachel), "HeightDefault");

            AddDataTemplate(tSelector, typeof(FixedMenuItemList), "DefaultItemList");   // <- Hauptmenu_Details                          
            AddDataTemplate(tSelector, typeof(FixedMenuItemKachel), "SettingsMenuItemKachel");

            AddDataTemplate(tSelector, typeof(NMCommandList), "CommandList");    // <- NM 
            AddDataTemplate(tSelector, typeof(NMCommandKachel), "HeightIntermediate");

            AddDataTemplate(tSelector, typeof(SettingsContent), "DefaultItemContent");         // <- Settings 

            AddDataTemplate(tSelector, typeof(CPUContent), "CpuItemContent");               // <- CPU4    
            AddDataTemplate(tSelector, typeof(CPUKachel), "CPUItemKachel");    //<- display Data for free/total space
            AddDataTemplate(tSelector, typeof(CPUList), "CPUItemList");                        // <- display Data of all CPU from list
            AddDataTemplate(tSelector, typeof(HardDriveContent), "CPUItemContent");         // <- Drive content 4 details
            AddDataTemplate(tSelector, typeof(HardDriveList), "CpuItemList");                  // <- display Data of all CPU from list
            AddDataTemplate(tSelector, typeof(HardDriveKachel), "HardDriveItemKachel");      // <- harddrive tile
            AddDataTemplate(tSelector, typeof(HardDriveHeader), "CpuItemHeader");

      
#if CONNECTION_OVERVIEW_AND_COMPUTER_VIEWS
            AddDataTemplate(tSelector, typeof(Item.Header.ConnectionOverviewHeader_List), "DefaultItemList");                    // <- Startmenu Anchor list
#endif

            AddDataTemplate(tSelector, typeof(Item.Header.DefaultHeaderItem_List), "DefaultItemList");                    // <- Startmenu Anchor list

            AddDataTemplate(tSelector, typeof(Item.Header.NetworkDeviceAnchorItem_Header), "CpuItemHeader");           // <- Header
            AddDataTemplate(tSelector, typeof(Item.Header.NetworkDeviceAnchorItem_Anchor), "HeightIntermediate");          // <- Startmenu Anchor NWD        
            AddDataTemplate(tSelector, typeof(Item.Header.NetworkDeviceAnchorItem_Kachel), "HeightDefault");          // <- Folder Kachel      

#if CONNECTION_OVERVIEW_AND_COMPUTER_VIEWS
            AddDataTemplate(tSelector, typeof(ComputerItemList), "HeightDefault");                   // <- Startmenu Computer list
            AddDataTemplate(tSelector, typeof(ComputerItemKachel), "HardDriveItemKachel");     // <- Computer tile
#endif

            AddDataTemplate(tSelector, typeof(Item.Header.HardDriveOverview_Header), "HeightMaximum");                         // <- Startmenu
            AddDataTemplate(tSelector, typeof(Item.Header.HardDriveOverview_Kachel), "HeightMaximum");
            AddDataTemplate(tSelector, typeof(Item.Header.HardDriveOverview_List), "DefaultItemList");

            AddDataTemplate(tSelector, typeof(NMCommandsAnchor_List), "HeightDefault");
            AddDataTemplate(tSelector, typeof(NMCommandsAnchor_Header), "HeightDefault");
            AddDataTemplate(tSelector, typeof(NMCommandsAnchor_Kachel), "HeightDefault");

            AddDataTemplate(tSelector, typeof(Drive_List), "CpuItemList");               // <- drive list 4 details
            AddDataTemplate(tSelector, typeof(Drive_Kachel), "HeightMaximum");           // <- drive kachel
            AddDataTemplate(tSelector, typeof(Drive_Content), "DefaultItemContent");  // <- drive content 4 details
            AddDataTemplate(tSelector, typeof(DriveHeaderItem_Header), "CpuItemHeader");         // <- drivel list header

            AddDataTemplate(tSelector, typeof(InfoHelpKachel), "SettingsMenuItemKachel");          // <- Infokachel GnuLicense
            AddDataTemplate(tSelector, typeof(InfoHelpList), "DefaultItemList");                // <- Infoitemlist               
            AddDataTemplate(tSelector, typeof(InfoHelpContent), "SettingsMenuItemContent");          // <- InfoitemContent
            AddDataTemplate(tSelector, typeof(InfoKachel), "InfoItemKachel");     // <-Infokachel information feature
            AddDataTemplate(tSelector, typeof(InfoHeader), "InfoItemHeader");
            AddDataTemplate(tSelector, typeof(InfoList), "InfoItemList");

            AddDataTemplate(tSelector, typeof(NMSpecialCommandList), "DefaultItemList");

            AddDataTemplate(tSelector, typeof(AdvertisementItem_Header), "HeightIntermediate");   // <- advertisement banner
           
            AddDataTemplate(tSelector, typeof(FacebookKachel), "HeightDefault");
            AddDataTemplate(tSelector, typeof(FacebookContent), "HeightDefault");
            AddDataTemplate(tSelector, typeof(FacebookList), "HeightDefault");
            AddDataTemplate(tSelector, typeof(XingKachel), "HeightDefault");
            AddDataTemplate(tSelector, typeof(XingContent), "HeightDefault");
            AddDataTemplate(tSelector, typeof(XingList), "HeightDefault");
            AddDataTemplate(tSelector, typeof(TwitterKachel), "HeightDefault");
            AddDataTemplate(tSelector, typeof(TwitterContent), "HeightDefault");
            AddDataTemplate(tSelector, typeof(TwitterList), "HeightDefault");

            AddDataTemplate(tSelector, typeof(NotificationKachel), "SettingsMenuItemKachel");//<- Notification
            AddDataTemplate(tSelector, typeof(NotificationHeader), "NotificationHeader");   
            AddDataTemplate(tSelector, typeof(NotificationList), "SettingsMenuItemContent");    

            AddDataTemplate(tSelector, typeof(WetterKachel), "HeightDefault");  // <- Weather
            AddDataTemplate(tSelector, typeof(WetterContent), "HeightDefault");
            AddDataTemplate(tSelector, typeof(WetterList), "HeightDefault");
            
            AddDataTemplate(tSelector, typeof(SocialKachel), "HeightDefault");   // <- Social
            AddDataTemplate(tSelector, typeof(SocialHeader), "HeightDefault");
            AddDataTemplate(tSelector, typeof(SocialList), "HeightDefault");

            return tSelector;
        }

        /// <summary>
        /// Looks up the template by key and registers it for the type. A null or empty key, a null
        /// type or a null selector is rejected before lookup. A missing resource makes FindResource
        /// throw.
        /// </summary>
        private void AddDataTemplate(CustomDataTemplateSelector pCustomDataTemplateSelector, Type pType, string pHeightStyle)
        {
            ParameterTester.TestStringArgumentsOnNullOrEmpty(pHeightStyle);
            ParameterTester.TestObjectArgumentsOnNull(pCustomDataTemplateSelector, pType);
            var dataTemplate = (DataTemplate)this.FindResource(pHeightStyle);
            pCustomDataTemplateSelector.AddDataTemplateForType(new TypeDateTemplate(pType,dataTemplate));
        }

        /// <summary>
        /// Selector for the compact view. It covers only the tile types, often with a different
        /// height than in the main selector, for example MenuKachel is intermediate here and
        /// default there.
        /// </summary>
        private CustomDataTemplateSelector CreateDataTemplateSelectorKachel()
        {
            CustomDataTemplateSelector tSelector = new CustomDataTemplateSelector();
            var heightDefault = "HeightDefault";
            var heightMaximum = "HeightMaximum";
            var heightIntermediate = "HeightIntermediate";


            AddDataTemplate(tSelector, typeof(FacebookKachel), heightDefault);
            AddDataTemplate(tSelector, typeof(XingKachel), heightDefault);
            AddDataTemplate(tSelector, typeof(TwitterKachel), heightDefault);
            AddDataTemplate(tSelector, typeof(WetterKachel), heightDefault);
            AddDataTemplate(tSelector, typeof(SocialKachel), heightDefault);
            AddDataTemplate(tSelector, typeof(NWDKachel), heightDefault);// Network Devices 

            AddDataTemplate(tSelector, typeof(MainKachel), "HeightMaximum"); //immer dabei siehe package.mv.xaml mit falschem DataContext in den oberen Kacheln
            AddDataTemplate(tSelector, typeof(MenuKachel), heightIntermediate);   // <- Hauptmenu                          // HauptMenu
            AddDataTemplate(tSelector, typeof(NMCommandKachel), heightDefault);    // <- NM 
            AddDataTemplate(tSelector, typeof(CPUKachel), "HeightMaximum");    //<- display Data for free/total space
#if CONNECTION_OVERVIEW_AND_COMPUTER_VIEWS
            AddDataTemplate(tSelector, typeof(ComputerItemKachel), heightIntermediate);     // <- Computer tile
#endif
            AddDataTemplate(tSelector, typeof(HardDriveKachel), heightMaximum);      // <- harddrive tile
            
            AddDataTemplate(tSelector, typeof(NetworkDeviceShareItemKachel), heightDefault);    // Shares 
            AddDataTemplate(tSelector, typeof(Item.Header.HardDriveOverview_Kachel), heightMaximum);
            AddDataTemplate(tSelector, typeof(NMCommandsAnchor_Kachel), heightDefault);
            AddDataTemplate(tSelector, typeof(IGDNWDKachel), heightMaximum);           // <- Internet Gateway Device  
            AddDataTemplate(tSelector, typeof(RouterNWDKachel), heightMaximum);    // Router Network Devices
            
            AddDataTemplate(tSelector, typeof(InfoHelpKachel), heightIntermediate);          // <- Infokachel GnuLicense
            AddDataTemplate(tSelector, typeof(InfoKachel), heightDefault);     // <-Infokachel information feature
           
            AddDataTemplate(tSelector, typeof(Item.Header.NetworkDeviceAnchorItem_Kachel), heightDefault);          // <- Folder Kachel      

            AddDataTemplate(tSelector, typeof(Drive_Kachel), heightDefault);           // <- drive kachel
                      
            AddDataTemplate(tSelector, typeof(FixedMenuItemKachel), heightIntermediate);   // <- Hauptmenu_Details                          
            AddDataTemplate(tSelector, typeof(NotificationKachel), heightDefault);

            return tSelector;
        }

        object IResource.FindResource(string searchString)
        {
            return this.FindResource(searchString);
        }

        /// <summary>
        /// Some known failures restart the process instead of being reported. A COMException
        /// restarts with "-1000hours". The listed InvalidOperationException messages restart with
        /// "-exception". Both paths apply a 10-second delay and set ExceptRestarted in the new
        /// process.
        /// </summary>
        private void Application_DispatcherUnhandledException(object sender, System.Windows.Threading.DispatcherUnhandledExceptionEventArgs e)
        {
            Exception innerExcept = e.Exception.InnerException;
            // This is an exact type test, so subclasses of COMException fall through to reporting.
            if (e.Exception.GetType() == typeof(System.Runtime.InteropServices.COMException))
            {
                this.RestartProcess("-exception", "-1000hours");
                return;
            }

            // Matching is done on message text, some of it in German, so it only works for those
            // UI cultures.
            if (e.Exception.GetType() == typeof(InvalidOperationException) &&
                (e.Exception.Message.Contains("The parent Popup control of this ContextMenu is null, or the ContextMenu was opened by some other mechanism") ||
                  e.Exception.Message.Contains("Value cannot be null.") ||
                  e.Exception.Message.Contains("Die Auflistung wurde im Dispatcher-Thread geändert.") ||
                  e.Exception.Message.Contains("Die Liste der Elemente kann beim Verwenden eines Enumerators nicht geändert werden.")))
            {
                this.RestartProcess("-exception", "-exception");
            }
            else
            {
                // Handled is never set, so after reporting the dispatcher exception still ends the
                // application.
                IReporting reporting = m_kernel.Get<IReporting>();

                bool dummy = reporting.SaveUnhandledException(e.Exception);
            }
        }

        /// <summary>
        /// Starts a new copy of the entry executable, passing only the second argument. The first
        /// parameter is not used. The current process is always killed, even if the start fails.
        /// Kill skips OnExit, so the single-instance check is not released normally.
        /// </summary>
        private void RestartProcess(string pZuSetzendeVariable, string pParameterWert)
        {
            try
            {
                Assembly currentAssembly = Assembly.GetEntryAssembly();
                System.Diagnostics.ProcessStartInfo info = new System.Diagnostics.ProcessStartInfo(currentAssembly.Location, pParameterWert);

                System.Diagnostics.Process process = System.Diagnostics.Process.Start(info);
            }
            catch (Exception ex)
            {
            }

            // The new process may reach its instance check while this one still holds it. The
            // startup delay from the passed argument gives this kill time to happen first.
            System.Diagnostics.Process.GetCurrentProcess().Kill();
        }

        /// <summary>
        /// Does the same disposal as OnExit, but swallows errors and then unhooks the static and
        /// app-domain handlers. Those would otherwise keep this instance referenced.
        /// </summary>
        private void Application_SessionEnding(object sender, SessionEndingCancelEventArgs e)
        {
            try
            {
                m_locker.Dispose();
                
                if (m_masterManager != null)
                {
                    m_masterManager.Dispose();
                }
            }
            catch (Exception ex)
            {
            }

            DispatcherUnhandledException -= Application_DispatcherUnhandledException;
            Microsoft.Win32.SystemEvents.PowerModeChanged -= PowerModeChangedHandler;
            AppDomain.CurrentDomain.UnhandledException -= CurrentDomain_UnhandledException;

        }

        /// <summary>
        /// Shown from the instance checker to the later process; it is posted to the dispatcher so
        /// it runs on the UI thread.
        /// </summary>
        private void Info()
        {
            Dispatcher.BeginInvoke(new Action(() =>
            {
                MessageBox.Show("CoCPit already running and should not be started again while the Cockpit is still running.", "Error");
            }));
        }

        /// <summary>
        /// Minimal Ninject scope object. Disposing it marks the scope ended and raises Disposed, so
        /// the kernel can release objects tied to it. It raises the event again on every call.
        /// </summary>
        private sealed class DisposableScope : Ninject.Infrastructure.Disposal.IDisposableObject, Ninject.Infrastructure.Disposal.INotifyWhenDisposed, IDisposable
        {
            private bool m_isDisposed;

            public event EventHandler Disposed;

            public bool IsDisposed
            {
                get
                {
                    return m_isDisposed;
                }
            }

            public void Dispose()
            {
                m_isDisposed = true;
                if (Disposed != null)
                {
                    Disposed(this, null);
                }
            }
        }
    }
}
