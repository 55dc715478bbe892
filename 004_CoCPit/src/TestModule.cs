using System;
using System.IO;
using System.Windows.Threading;
using Fendavel.CommonUtils;
using HardDiskInformationSource;
using Interfaces;
using ItemProvider;
using Ninject.Infrastructure.Disposal;
using Ninject.Modules;
using NMRemoteCommand;

namespace CoCPit
{
    /// <summary>
    /// Binds what App, MasterManager and the classes they resolve ask the kernel for, except what
    /// App binds itself (view contexts, template selectors, IInteraction/IToolbarInteraction,
    /// IPinningOrder, IUpdateManager/INotificationSystem, Dispatcher, the service factories).
    /// Shared instances live in App's scope: when App disposes it they are disposed (the settings
    /// and statistics are stored then).
    /// </summary>
    public sealed class TestModule : NinjectModule
    {
        /// <summary>
        /// The connection manager program is looked for beside the program's own file and checked
        /// at this interval.
        /// </summary>
        private const string NMProgramFile = "NetzManager.exe";
        private static readonly TimeSpan NMCheckInterval = TimeSpan.FromSeconds(10);
        private const string HelpContentUri = "pack://application:,,,/View;component/Resources/HelpContent.xaml";

        private readonly INotifyWhenDisposed m_scope;
        private readonly ITraceFactory m_traceFactory;

        public TestModule(INotifyWhenDisposed scope, ITraceFactory traceFactory)
        {
            m_scope = scope;
            m_traceFactory = traceFactory;
        }

        public override void Load()
        {
            Func<Ninject.Activation.IContext, object> scope = (context) => m_scope;

            Bind<ITraceFactory>().ToConstant(m_traceFactory);
            // App asks for IUtilities first, on the GUI thread, before it binds the Dispatcher.
            Bind<IUtilities>().To<global::Utilities.Utilities>().InScope(scope)
                .WithConstructorArgument("guiDispatcher", (context) => Dispatcher.CurrentDispatcher);
            Bind<IScreenHelper>().To<global::Utilities.ScreenPlacementHelper>().InScope(scope);
            Bind<IControlStateDependendActionsFactory>().To<global::Utilities.ControlLicenseDependedActionsFactory>().InScope(scope);

            // settings, persistence, updates
            Bind<IPersistence>().To<global::Persistence.Persistence>().InScope(scope);
            Bind<IEncryptedPersistence>().To<global::Persistence.EncryptedPersistence>().InScope(scope);
            Bind<ISettings>().To<global::Settings.Settings>().InScope(scope);
            Bind<IAutostart>().To<global::Settings.Autostart>().InScope(scope);
            Bind<IUpdateConfig>().To<global::UpdateManager.UpdateConfig>().InScope(scope);
            Bind<global::UpdateManager.UpdateManager>().ToSelf().InSingletonScope();
            Bind<INMUpdateConfig>().To<global::NMUpdateManager.NMUpdateConfig>().InScope(scope);
            Bind<INMUpdateManager>().To<global::NMUpdateManager.NMUpdateManager>().InScope(scope);

            // licence: the four reference each other
            Bind<ILicense>().To<global::LicenseManager.LicenseWrapper>().InSingletonScope();
            Bind<ILicenseManager>().To<global::LicenseManager.LicenseManager>().InSingletonScope();
            Bind<ILicenseInformation>().To<global::LicenseManager.LicenseInformation>().InSingletonScope();
            Bind<ILicenseInformationStateMachine>().To<global::LicenseManager.LicenseInformationStateMachine>().InSingletonScope();
            Bind<ILicensingCombinedOverlay>().To<global::Item.Helper.LicensingCombinedOverlay>().InScope(scope);

            // connection service
            Bind<IAsyncService>().To<global::Service.AsyncService>().InScope(scope);
            Bind<IConnectionInformation, IGatewayInformationSource>().To<global::Service.ConnectionInformation>().InScope(scope);
            Bind<IConnectionInformationStateMachine>().To<global::Service.ConnectionInformationStateMachine>().InScope(scope);
            Bind<IRegisterForTransferRateWithCache>().To<global::Service.RegisterForTransferRate>().InScope(scope);
            Bind<IIPMacAdaptor>().To<global::Service.IPMacAdaptor>().InScope(scope);
            Bind<ILiveEdit>().To<global::Service.LiveEdit>().InScope(scope);
            Bind<ICPUAdaptor>().To<global::Service.CPUAdaptor>().InScope(scope);
            Bind<ICMIOBHelper>().To<global::CMIOBHelper.CMIOBHelpers>().InScope(scope);
            Bind<IHardDiskInformationSource>().To<MInfraIS3HardDiskInformationSource>().InScope(scope);
            Bind<INMInteraction>().To<NMInteraction>().InScope(scope)
                .WithConstructorArgument("programPath", Path.Combine(AppDomain.CurrentDomain.BaseDirectory, NMProgramFile))
                .WithConstructorArgument("checkInterval", NMCheckInterval);

            // commands, browser engine and its panels, view
            Bind<ICommandFactory>().To<global::Adaptors.CommandFactory>().InScope(scope);
            Bind<ICefSharpAdapter>().To<global::Adaptors.CefSharpAdaptor>().InSingletonScope();
            Bind<ISocialBrowserAdaptor>().To<global::Adaptors.FacebookAdaptor>().InScope(scope).Named("facebook");
            Bind<ISocialBrowserAdaptor>().To<global::Adaptors.XingAdaptor>().InScope(scope).Named("xing");
            Bind<ISocialBrowserAdaptor>().To<global::Adaptors.TwitterAdaptor>().InScope(scope).Named("twitter");
            Bind<ISocialBrowserAdaptor>().To<global::Adaptors.WetterAdaptor>().InScope(scope).Named("wetter");
            Bind<global::Interaction.Interaction>().ToSelf().InSingletonScope();
            Bind<IHelpContent>().To<global::View.HelpContent>().InScope(scope)
                .WithConstructorArgument("uri", (context) => new Uri(HelpContentUri));

            // items: every provider registers its item types once, so one instance each
            Bind<IItemProviderPersistence>().To<ItemProviderPersistence>().InScope(scope);
            Bind<IPinning>().To<Pinning>().InScope(scope);
            Bind<IItemProvider>().To<ToolbarItemProvider>().InScope(scope).Named("toolbar");
            Bind<IItemProvider>().To<PinnedItemProvider>().InScope(scope).Named("GuiDispatcher");
            Bind<IItemProvider>().To<MenuItemProvider>().InScope(scope).Named("menuItem");
            Bind<NotificationItemProvider>().ToSelf().InScope(scope);
            Bind<InfoHelpItemProvider>().ToSelf().InScope(scope);
            Bind<SettingsItemProvider>().ToSelf().InScope(scope);
            Bind<IItemProvider>().To<NetworkDeviceItemProvider>().InScope(scope).Named("networkDevice");
            Bind<IItemProvider>().To<NetworkDeviceShareItemProvider>().InScope(scope).Named("networkDeviceShare");
            Bind<IItemProvider>().To<CPUItemProvider>().InScope(scope).Named("cpu");
            Bind<IItemProvider>().To<HardDriveItemProvider>().InScope(scope).Named("hardDrive");
            Bind<IItemProvider>().To<DriveItemProvider>().InScope(scope).Named("driveItem");
            Bind<IItemProvider>().To<NMCommandItemProvider>().InScope(scope).Named("nmcommands");
            Bind<IItemProvider>().To<SocialItemProvider>().InScope(scope).Named("social");
            Bind<IItemProvider>().To<WebServiceItemProvider>().InScope(scope).Named("webservice");

            // App-level (012)
            Bind<IStatisticsDB>().To<global::MasterManager.StatisticsDB>().InScope(scope);
            Bind<IStatisticsManager>().To<global::MasterManager.StatisticsManager>().InScope(scope);
            Bind<IReporting>().To<global::MasterManager.Reporting>().InScope(scope);
            Bind<IUserContextEventsWatcher>().To<global::MasterManager.UserContextEventsWatcher>().InScope(scope);
            Bind<IAutoSuggestionSystem>().To<global::MasterManager.AutoSuggestionSystem>().InScope(scope);
            // one instance, so a second start signals the one that runs; App disposes it after the scope
            Bind<global::MasterManager.MasterManager>().ToSelf().InSingletonScope();
        }
    }
}
