/*
 * Ties the injected item providers, interaction services and license components to the
 * application's lifetime. The constructor stores the dependencies, passes the connection
 * information to the update manager, subscribes to system power and display events, and on a first
 * start pins a default set of items. Startup starts the async service and the license manager. The
 * first license state change shows the toolbar, builds the hidden windows for the social and web
 * service providers and starts statistics. Later state changes only rebuild those windows, and
 * display changes close them before the change and rebuild them after it.
 */
using System;
using Interfaces;
using Fendavel.CommonUtils;
using Fendavel.OS;
using Microsoft.Win32;
using Ninject;
using Service;
using System.Reflection;
using System.Diagnostics;
using System.Resources;


namespace MasterManager
{
    /// <summary>
    /// Disposable and sealed; the finalizer below calls Dispose, which unhooks the static
    /// SystemEvents handlers and the license state handler.
    /// </summary>
    public sealed class MasterManager : IDisposable
    {
        private readonly IItemProvider m_toolbarItemProvider;
        private readonly IItemProvider m_networkItemProvider;
        private readonly IInteraction m_interaction;
        private readonly IToolbarInteraction m_toolbarInteraction;
        private readonly ICommandFactory m_commandFactory;
        private readonly IResource m_resources;
        private readonly IAsyncService m_service;
        private readonly IPinningOrder m_pinningReorder;
        private readonly IUserContextEventsWatcher m_contextWatcher;
        private readonly ITrace m_trace;
        private readonly IUtilities m_utils;
        private readonly IAutoSuggestionSystem m_autoSuggestionSystem;
        private readonly ILicenseManager m_licenseManager;
        private readonly ILicenseInformationStateMachine m_licenseInformationStateMachine;
        private readonly IItemProvider m_cpuItemProvider;
        private readonly IItemProvider m_hardDriveItemProvider;
        private readonly IStatisticsManager m_statisticsManager;
        private readonly IViewContext m_contentViewContext;
        private readonly IViewContext m_headerViewContext;
        private readonly ISettings m_settings;
        private readonly ICefSharpAdapter m_cefSharpAdaptor;
        private readonly IItemProvider m_nmCommandItemProvider;
        private readonly IItemProvider m_socialItemProvider;
        private readonly IItemProvider m_webserviceProvider;

        /// <summary>
        /// Stays null until Startup stores it, and is read only when the first license state change
        /// arrives.
        /// </summary>
        private IToolbarViewContext m_toolbarContext;
        /// <summary>
        /// Set at the end of Dispose so that later calls, including the one from the finalizer,
        /// return at once.
        /// </summary>
        private volatile bool m_isDisposed;
        private readonly IPinning m_pinning;

        /// <summary>
        /// Several parameters share the IItemProvider and IViewContext types, so the Named
        /// attributes pick which Ninject binding each one receives.
        /// </summary>
        public MasterManager([Named("toolbar")] IItemProvider toolbarItemProvider, 
                             [Named("networkDevice")] IItemProvider networkItemProvider,
                             [Named("menuItem")] IItemProvider menuItemProvider,
                             [Named("cpu")] IItemProvider cpuItemProvider,
                             [Named("hardDrive")] IItemProvider hardDriveItemProvider,
                             [Named("nmcommands")] IItemProvider nmCommandItemProvider,
                             [Named("social")] IItemProvider socialItemProvider,
                             [Named("webservice")] IItemProvider webserviceProvider,
                             IInteraction interaction, 
                             IToolbarInteraction toolbarInteraction, 
                             ICommandFactory commandFactory,
                             IAsyncService service, 
                             IUserContextEventsWatcher contextWatcher, 
                             IPinningOrder pinningReorder,
                             IPinning pinning,
                             ITraceFactory tFactory,
                             IUtilities utils,
                             IAutoSuggestionSystem autoSuggestionSystem,
                             ILicenseManager licenseManager,
                             ILicenseInformationStateMachine licenseInformationStateMachine,
                             ISettings settings,
                             IStatisticsManager statisticsManager,
                             INMUpdateManager nmUpdateManager,
                             IConnectionInformation connInfo,
                             [Named("contentViewContext")] IViewContext contentViewContext,
                             [Named("headerViewContext")] IViewContext headerViewContext,
                             ICefSharpAdapter cefSharpAdaptor
                             )
        {
            // The tracer comes from the factory rather than being injected directly, and every
            // handler below logs through it.
            m_trace = tFactory.GetDebugTracer();

            m_toolbarItemProvider = toolbarItemProvider;
            m_networkItemProvider = networkItemProvider;
            m_hardDriveItemProvider = hardDriveItemProvider;
            m_cpuItemProvider = cpuItemProvider;
            m_nmCommandItemProvider = nmCommandItemProvider;
            m_socialItemProvider = socialItemProvider;
            m_webserviceProvider = webserviceProvider;
            m_interaction = interaction;
            m_pinningReorder = pinningReorder;
            m_contextWatcher = contextWatcher;
            m_utils = utils;
            m_autoSuggestionSystem = autoSuggestionSystem;
            m_pinning = pinning;
            
            m_toolbarInteraction = toolbarInteraction;
            m_commandFactory = commandFactory;
            m_service = service;
            m_licenseManager = licenseManager;
            m_licenseInformationStateMachine = licenseInformationStateMachine;
            m_statisticsManager = statisticsManager;
            m_contentViewContext = contentViewContext;
            m_headerViewContext = headerViewContext;
            m_settings = settings;
            m_cefSharpAdaptor = cefSharpAdaptor;

            // Neither the update manager nor the connection information is kept; this call is the
            // only use of either.
            nmUpdateManager.SetIConnectionInformation(connInfo);

            // The power handler is attached only on XP or Vista, and Dispose checks the same
            // condition before detaching it.
            if (OSInfo.IsOSWinXP() || OSInfo.IsOSWinVista())
            {
                SystemEvents.PowerModeChanged += OnPowerModeChanged;
            }

            // Changing closes the hidden windows, and Changed rebuilds them once the new display
            // settings are in place.
            SystemEvents.DisplaySettingsChanging += OnDisplaySettingsChanging;
            SystemEvents.DisplaySettingsChanged += OnDisplaySettingsChanged;

            // Pinning defaults runs only on a first start, inside the constructor, so the
            // providers must already be able to return their items.
            if (settings.IsFirstStart)
            {
                AddItemsToPinned();
            }
        }


        /// <summary>
        /// Ends in the same Dispose call, whose flag makes a repeated run a no-op.
        /// </summary>
        ~MasterManager()
        {
            Dispose();
        }

        /// <summary>
        /// Pins the four anchor items in this order, then every item from the social and web
        /// service providers; AddIfNotPinned filters them, so a repeated call adds nothing new.
        /// </summary>
        private void AddItemsToPinned()
        {
            AddIfNotPinned(m_nmCommandItemProvider.GetAnchorItem());
            AddIfNotPinned(m_networkItemProvider.GetAnchorItem());
            AddIfNotPinned(m_cpuItemProvider.GetAnchorItem());
            AddIfNotPinned(m_hardDriveItemProvider.GetAnchorItem());
            
            m_socialItemProvider.GetItems().ForEach(AddIfNotPinned);
            m_webserviceProvider.GetItems().ForEach(AddIfNotPinned);
        }

        private void AddIfNotPinned(IItem item)
        {
            // Some providers may have no anchor item; a null result is skipped rather than pinned.
            if(item == null)
                return;

            // The check is by ID, so a different item object with an already pinned ID is not
            // pinned again.
            if (m_pinning.IsPinned(item.GetID())) 
                return;

            m_pinning.Pin(item);
        }


        /// <summary>
        /// A private event raised from Activate; OnDelayedStart removes itself, so one subscription
        /// is served at most once.
        /// </summary>
        private event EventHandler m_delayedStart;

        private void OnDelayedStart(object sender, EventArgs eventArgs)
        {
            m_trace.Writeline("MasterManager::OnDelayedStart");

            // The same sequence appears in OnDisplaySettingsChanged and in the first license
            // handler: re-initialisation is allowed first, then both providers' hidden windows are
            // built with the configured minimum of visible list items.
            m_interaction.AllowReInitHiddenInstanceHolderWindows();
            m_interaction.InitializeHiddenWindows(m_socialItemProvider, m_contentViewContext, m_headerViewContext, m_settings.DefaultMinVisibleItemsInList);
            m_interaction.InitializeHiddenWindows(m_webserviceProvider, m_contentViewContext, m_headerViewContext, m_settings.DefaultMinVisibleItemsInList);

            m_delayedStart -= OnDelayedStart;
        }

        private void OnPowerModeChanged(object sender, PowerModeChangedEventArgs e)
        {
            // Returns early when the arguments are the shared EventArgs.Empty instance.
            if (EventArgs.Empty == e)
                return;

            m_trace.Writeline("MasterManager::OnPowerModeChanged {0}.", e.Mode);

            switch (e.Mode)
            {
                // On suspend, the entry assembly is started again with the restart command line
                // from settings, and then the current process ends.
                case PowerModes.Suspend:
                    try
                    {
                        // Exceptions from locating or starting the new process are swallowed, so a
                        // failed relaunch does not keep this process alive.
                        var mainAssembly = Assembly.GetEntryAssembly();

                        var info = new ProcessStartInfo(mainAssembly.Location, m_settings.PowermodeRestartCommandLine);
                        Process.Start(info);
                    }
                    catch (Exception)
                    {
                    }

                    // Runs after the try block whether or not the relaunch succeeded.
                    Process.GetCurrentProcess().Kill();
                    break;
                // These modes need no action here.
                case PowerModes.StatusChange:
                case PowerModes.Resume:
                    break;
            }
        }


        private void OnDisplaySettingsChanged(object sender, EventArgs eventArgs)
        {
            m_trace.Writeline("MasterManager::OnDisplaySettingsChanged");

            m_interaction.AllowReInitHiddenInstanceHolderWindows();
            m_interaction.InitializeHiddenWindows(m_socialItemProvider, m_contentViewContext, m_headerViewContext, m_settings.DefaultMinVisibleItemsInList);
            m_interaction.InitializeHiddenWindows(m_webserviceProvider, m_contentViewContext, m_headerViewContext, m_settings.DefaultMinVisibleItemsInList);
        }

        private void OnDisplaySettingsChanging(object sender, EventArgs eventArgs)
        {
            m_trace.Writeline("MasterManager::OnDisplaySettingsChanging");

            // Pairs with OnDisplaySettingsChanged, which allows re-initialisation and builds the
            // windows again.
            m_interaction.CloseHiddenInstanceHolderWindows();
        }


        /// <summary>
        /// The handler is subscribed before the license manager starts, so a state change raised
        /// while the state machine is being started still reaches it.
        /// </summary>
        public void Startup(IToolbarViewContext toolbarContext)
        {
            m_service.StartAsync();

            m_toolbarContext = toolbarContext;

            m_licenseInformationStateMachine.StateChanged += OnLicenseInformationStateMachineInitChanged;
            m_licenseManager.StartAsync(m_licenseInformationStateMachine);
        }


        private void OnLicenseInformationStateMachineInitChanged(object sender, GenericEventArgs<LicState> args)
        {
            // Replaces itself with OnTrialSettingsChanged, so the toolbar is shown and statistics
            // are started only on the first state change. Every later change goes to the other
            // handler.
            m_licenseInformationStateMachine.StateChanged -= OnLicenseInformationStateMachineInitChanged;
            m_licenseInformationStateMachine.StateChanged += OnTrialSettingsChanged;

            var context = m_toolbarContext;

            // Uses the context stored by Startup, so Startup must run before any license state
            // change.
            m_toolbarInteraction.ShowToolbar(m_toolbarItemProvider, m_pinningReorder, context);

            m_interaction.AllowReInitHiddenInstanceHolderWindows();
            m_interaction.InitializeHiddenWindows(m_socialItemProvider, m_contentViewContext, m_headerViewContext, m_settings.DefaultMinVisibleItemsInList);
            m_interaction.InitializeHiddenWindows(m_webserviceProvider, m_contentViewContext, m_headerViewContext, m_settings.DefaultMinVisibleItemsInList);

            // Statistics start only after the toolbar and hidden windows are set up.
            m_statisticsManager.Start();

        }


        /// <summary>
        /// Unlike the other rebuild paths, this handler does not call
        /// AllowReInitHiddenInstanceHolderWindows first.
        /// </summary>
        private void OnTrialSettingsChanged(object sender, GenericEventArgs<LicState> args)
        {
            m_interaction.InitializeHiddenWindows(m_socialItemProvider, m_contentViewContext, m_headerViewContext, m_settings.DefaultMinVisibleItemsInList);
            m_interaction.InitializeHiddenWindows(m_webserviceProvider, m_contentViewContext, m_headerViewContext, m_settings.DefaultMinVisibleItemsInList);

        }

 

        /// <summary>
        /// A second launch does not start anything new; it only expands this instance's toolbar.
        /// </summary>
        public void SignalSecondInstance()
        {
            m_toolbarInteraction.ExpandToolbar();
        }

        public void Deactivate()
        {
            m_toolbarInteraction.SignalDeactivation();
        }


        /// <summary>
        /// Activation is signalled first; the delayed start event is then raised only if a handler
        /// is attached.
        /// </summary>
        public void Activate()
        {
            m_toolbarInteraction.SignalActivation();

            if (m_delayedStart != null)
                m_delayedStart(this, new EventArgs());
        }



        private void OnInitCloseChanged()
        {
            m_trace.Writeline("MasterManager::OnInitCloseChanged");
            // Removing a handler that was never attached is a no-op, so this is harmless if the
            // first license change never arrived.
            m_licenseInformationStateMachine.StateChanged -= OnTrialSettingsChanged;
        }


        /// <summary>
        /// Detaches the same system events the constructor attached, using the same OS check, then
        /// detaches the license handler.
        /// </summary>
        public void Dispose()
        {
            if (m_isDisposed)
                return;

            if (OSInfo.IsOSWinXP() || OSInfo.IsOSWinVista())
            {
                SystemEvents.PowerModeChanged -= OnPowerModeChanged;
            }

            SystemEvents.DisplaySettingsChanging -= OnDisplaySettingsChanging;
            SystemEvents.DisplaySettingsChanged -= OnDisplaySettingsChanged;

            OnInitCloseChanged();

            // The flag is set only after all handlers are detached; SuppressFinalize then keeps
            // the finalizer from running.
            m_isDisposed = true;
            GC.SuppressFinalize(this);
        }
    }
}
