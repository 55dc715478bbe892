using System;
using System.IO;
using System.Linq;
using CoCPit;
using Fendavel.CommonUtils;
using Interfaces;
using Ninject;
using Shared.Tests;
using Xunit;

namespace Startup.Tests
{
    /// <summary>
    /// The kernel App builds (J1): TestModule plus App's own bindings below the view. Every type
    /// the start asks for that needs no WPF resolves, shared ones once, and they end with the scope.
    /// </summary>
    public sealed class KernelTests : IDisposable
    {
        private readonly string m_folder = Path.Combine(Path.GetTempPath(), "KernelTests." + Guid.NewGuid().ToString("N"));

        public KernelTests()
        {
            Directory.CreateDirectory(m_folder);
        }

        public void Dispose()
        {
            Directory.Delete(m_folder, true);
        }

        private sealed class Scope : Ninject.Infrastructure.Disposal.INotifyWhenDisposed
        {
            public bool IsDisposed { get; private set; }
            public event EventHandler Disposed;
            public void Dispose()
            {
                IsDisposed = true;
                if (Disposed != null)
                {
                    Disposed(this, null);
                }
            }
        }

        /// <summary>
        /// TestModule and App's bindings below the view, as App builds its kernel.
        /// </summary>
        private static IKernel AppKernel(Scope scope, ITraceFactory trace)
        {
            IKernel kernel = new StandardKernel(new NinjectSettings(), new TestModule(scope, trace));
            // as App binds them
            kernel.Bind<IUpdateManager>().ToMethod((context) => kernel.Get<UpdateManager.UpdateManager>());
            kernel.Bind<INotificationSystem>().ToMethod((context) => kernel.Get<UpdateManager.UpdateManager>());
            kernel.Bind<CarrierServiceInterface.IServiceInterfaceFactory>().ToMethod((context) => CarrierServiceInterface.ServiceInterfaceFactory.CreateServiceInterfaceFactory(trace));
            kernel.Bind<ValmeRen.IValmeRenFactory>().ToMethod((context) => ValmeRen.ValmeRenFactory.CreateValmeRenFactory(trace));
            kernel.Bind<DoWithLambdaCatch>().ToMethod((context) => LambdaCatchCreator.CreateTraceCatcher(trace.GetDebugTracer()));
            return kernel;
        }

        /// <summary>
        /// The program's data folder is a Windows path; here the files go to a folder of the test,
        /// and the GUI dispatcher calls run at once.
        /// </summary>
        private void UseTestFolder(IKernel kernel)
        {
            kernel.Rebind<IUtilities>().ToConstant(new Fake<IUtilities>()
                .On("GetFullProgrammDataPath", a => Path.Combine(m_folder, (string)a[0]))
                .On("GetPersistentProgrammDataPath", a => Path.Combine(m_folder, (string)a[0]))
                .On("DoOnGuiDispatcher", a => ((Delegate)a[a.Length - 1]).DynamicInvoke())
                .On("DoSynchronouslyOnGuiDispatcher", a => ((Delegate)a[0]).DynamicInvoke()).Object);
        }

        [Fact]
        public void TheStartBindingsBelowTheViewResolve()
        {
            var scope = new Scope();
            var trace = new EmptyTraceFactory();
            using (IKernel kernel = AppKernel(scope, trace))
            {
                Assert.IsType<Utilities.Utilities>(kernel.Get<IUtilities>());
                UseTestFolder(kernel);

                foreach (Type type in new[] { typeof(ISettings), typeof(IAutostart), typeof(IPersistence), typeof(IEncryptedPersistence),
                    typeof(IUpdateManager), typeof(INotificationSystem), typeof(INMUpdateManager),
                    typeof(ILicense), typeof(ILicenseManager), typeof(ILicenseInformation), typeof(ILicenseInformationStateMachine), typeof(ILicensingCombinedOverlay),
                    typeof(IAsyncService), typeof(IConnectionInformation), typeof(IConnectionInformationStateMachine), typeof(IRegisterForTransferRateWithCache),
                    typeof(IIPMacAdaptor), typeof(ILiveEdit), typeof(ICMIOBHelper), typeof(HardDiskInformationSource.IHardDiskInformationSource),
                    typeof(NMRemoteCommand.INMInteraction), typeof(ICommandFactory), typeof(ICefSharpAdapter), typeof(IControlStateDependendActionsFactory),
                    typeof(IScreenHelper), typeof(IPinning), typeof(ItemProvider.IItemProviderPersistence),
                    typeof(IStatisticsManager), typeof(IStatisticsDB), typeof(IReporting), typeof(IUserContextEventsWatcher), typeof(IAutoSuggestionSystem) })
                {
                    Assert.True(type.IsInstanceOfType(kernel.Get(type)), type.Name);
                }

                Assert.Same(kernel.Get<IConnectionInformation>(), kernel.Get<IGatewayInformationSource>());
                Assert.Same(kernel.Get<ILicenseManager>(), kernel.Get<ILicenseManager>());
                Assert.Same(kernel.Get<IUpdateManager>(), kernel.Get<INotificationSystem>());

                IStatisticsDB statistics = kernel.Get<IStatisticsDB>();
                scope.Dispose();
                Assert.NotSame(statistics, kernel.Get<IStatisticsDB>());
            }
        }

        /// <summary>
        /// J14: the settings entry pinned in one start is on the toolbar at the next. The settings
        /// provider is built (as the menu builds it) before the toolbar first lists its pinned items.
        /// </summary>
        [Fact]
        public void APinnedSettingsEntryIsRestoredAtTheNextStart()
        {
            var trace = new EmptyTraceFactory();
            Guid settingsID = Guid.Empty;
            foreach (bool isFirstStart in new[] { true, false })
            {
                var scope = new Scope();
                using (IKernel kernel = AppKernel(scope, trace))
                {
                    UseTestFolder(kernel);
                    kernel.Bind<IInteraction>().ToConstant(new Fake<IInteraction>().Object);
                    IItem settingsItem = kernel.Get<ItemProvider.SettingsItemProvider>().GetItems()[0];
                    IItemProvider toolbarPinned = kernel.Get<IItemProvider>("GuiDispatcher");
                    if (isFirstStart)
                    {
                        settingsID = settingsItem.GetID();
                        kernel.Get<IPinning>().Pin(settingsItem);
                    }
                    Assert.Equal(new[] { settingsID }, toolbarPinned.GetItems().Select(item => item.GetID()));
                    scope.Dispose();
                }
            }
        }
    }
}
