using System;
using System.IO;
using Fendavel.CommonUtils;
using Interfaces;
using Item;
using ItemProvider;
using Ninject;
using Shared.Tests;
using Xunit;

namespace Startup.Tests
{
    /// <summary>
    /// The item providers as the kernel App builds joins them (J11); the view contexts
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
    }
}
