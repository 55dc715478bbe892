using System;
using System.IO;
using System.Threading;
using Fendavel.CommonUtils;
using Interfaces;
using Item;
using MInfraIS3IF.Info;
using ItemProvider;
using Ninject;
using Shared.Tests;
using Xunit;

namespace Startup.Tests
{
    /// <summary>
    /// The item providers as the kernel App builds joins them (J9, J11, J18); the view contexts
    /// and Interaction, which are WPF, stand in as fakes, and the program's files go to a folder
    /// of the test.
    /// </summary>
    public sealed class ItemProviderTests : IDisposable
    {
        private readonly string m_folder = Path.Combine(Path.GetTempPath(), "ItemProviderTests." + Guid.NewGuid().ToString("N"));
        private readonly AppKernel.Scope m_scope = new AppKernel.Scope();
        private readonly IKernel m_kernel;

        public ItemProviderTests()
        {
            Directory.CreateDirectory(m_folder);
            m_kernel = AppKernel.Create(m_scope, new EmptyTraceFactory());
            AppKernel.UseFolder(m_kernel, m_folder);
            m_kernel.Bind<IInteraction>().ToConstant(new Fake<IInteraction>().Object);
            foreach (string name in new[] { "listViewContext", "contentViewContext", "headerViewContext" })
            {
                m_kernel.Bind<IViewContext>().ToConstant(new Fake<IViewContext>().Object).Named(name);
            }
        }

        public void Dispose()
        {
            m_scope.Dispose();
            m_kernel.Dispose();
            Directory.Delete(m_folder, true);
        }

        [Fact]
        public void WithoutTheConnectionManagerItsListOffersTheInstallerAndItsTileSaysSo()
        {
            // no NetzManager.exe beside the program
            var provider = (NMCommandItemProvider)m_kernel.Get<IItemProvider>("nmcommands");
            Assert.Same(provider.GetItem(provider.GenerateGuid(ItemIdentifier.NMCommand_InstallNM)), Assert.Single(provider.GetItems()));

            NMInteractionState state = ((NMCommandsAnchorItem)provider.GetAnchorItem()).Data;
            Assert.Equal("Ist gerade nicht auf die externe Anwendung konzentriert", state.StateText.Value);
            Assert.Equal(ImagesEnum.ClosedOverlay, state.StateImage.Value);
        }

        [Fact]
        public void AConnectionManagerCommandClickIsCountedInTheStoredStatistics()
        {
            var provider = (NMCommandItemProvider)m_kernel.Get<IItemProvider>("nmcommands");
            var dialling = (NMCommandItem)provider.GetItem(provider.GenerateGuid(ItemIdentifier.NMCommand_StartBrowserDefault));
            // the list entry's click: its template runs "PinItem"
            ((ViewItem)dialling.GetList(2)).Execute("PinItem");
            m_scope.Dispose();

            IStatisticsDB stored = m_kernel.Get<IStatisticsDB>();
            IStatisticsData data = stored.GetCurrentDataSet(stored.RegisterConsumer(StatisticsConsumerType.History, DBSource.local), true);
            Assert.Equal(1u, data.NMCommandsClicked);
            Assert.Equal(1u, data.NMSTSLoginCommandsClicked);
        }

        private void UseIS3WithMemory()
        {
            var lists = new Fake<ValmeRen.IMInfraIS3GetMIOLists>()
                .On("GetMIO_ProcessorList", a => new MIO_Processor[0])
                .On("GetMIO_MemoryList", a => new[] { new MIO_Memory() { TotalPhys = 25280000000, AvailPhys = 413280000 } }).Object;
            var is3 = new Fake<ValmeRen.IValmeRen>()
                .On("get_MInfraIS3Lists", a => lists)
                .On("get_MInfraIS3Events", a => new Fake<ValmeRen.IMInfraIS3Events>().Object)
                .On("get_MInfraIS3Control", a => new Fake<ValmeRen.MInfraIS3IFProxy.IMInfraIS3Control>().Object).Object;
            m_kernel.Rebind<ValmeRen.IValmeRenFactory>().ToConstant(new Fake<ValmeRen.IValmeRenFactory>().On("CreateValmeRenWithLocalPerf", a => is3).Object);
        }

        private void StartService()
        {
            IAsyncService service = m_kernel.Get<IAsyncService>();
            var initialized = new ManualResetEvent(false);
            service.RegisterOrCallInitializationHandlerForMInfraIS3(s => { if (s == ServiceConnectionState.Initialized) initialized.Set(); });
            service.StartAsync();
            Assert.True(initialized.WaitOne(5000));
        }

        [Fact]
        public void TheCpuTileShowsTheMemoryInBytes()
        {
            UseIS3WithMemory();
            // the item is built before the service starts, as MasterManager is
            CPUItemData data = ((CPUItem)m_kernel.Get<IItemProvider>("cpu").GetAnchorItem()).Data;
            StartService();

            Assert.Equal("25.28 GigaByte", data.MemoryTotal.Value.Replace(",", "."));
            Assert.Equal("413.28 MegaByte", data.MemoryFree.Value.Replace(",", "."));
            Assert.Equal("24.87 GigaByte", data.MemoryUsed.Value.Replace(",", "."));
        }

        [Fact]
        public void ACpuTileBuiltOnceTheServiceRunsShowsTheMemoryAtOnce()
        {
            UseIS3WithMemory();
            StartService();

            CPUItemData data = ((CPUItem)m_kernel.Get<IItemProvider>("cpu").GetAnchorItem()).Data;
            Assert.Equal("25.28 GigaByte", data.MemoryTotal.Value.Replace(",", "."));
        }
    }
}
