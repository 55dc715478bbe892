using System;
using System.IO;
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
                // the program's data folder is a Windows path; here the files go to a folder of the test
                kernel.Rebind<IUtilities>().ToConstant(new Fake<IUtilities>()
                    .On("GetFullProgrammDataPath", a => Path.Combine(m_folder, (string)a[0]))
                    .On("GetPersistentProgrammDataPath", a => Path.Combine(m_folder, (string)a[0])).Object);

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
    }
}
