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

        [Fact]
        public void TheStartBindingsBelowTheViewResolve()
        {
            var scope = new AppKernel.Scope();
            using (IKernel kernel = AppKernel.Create(scope, new EmptyTraceFactory()))
            {
                Assert.IsType<Utilities.Utilities>(kernel.Get<IUtilities>());
                AppKernel.UseFolder(kernel, m_folder);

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
                var scope = new AppKernel.Scope();
                using (IKernel kernel = AppKernel.Create(scope, trace))
                {
                    AppKernel.UseFolder(kernel, m_folder);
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
