using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization.Formatters.Binary;
using Fendavel.CommonUtils;
using Interfaces;
using ItemProvider;
using Shared.Tests;
using Xunit;

namespace Items.Tests
{
    /// <summary>
    /// Pins, reorders and unpins through Pinning and the toolbar's pinned-item provider, saved to
    /// PinnedItems.xml and read back by new instances over the same folder (the next start).
    /// </summary>
    public sealed class PinningTests : IDisposable
    {
        /// <summary>
        /// One start of the program: the persistence, the pinning and the toolbar's pinned items,
        /// with a provider that rebuilds the test items by ID.
        /// </summary>
        private sealed class Start
        {
            public readonly Pinning Pinning;
            public readonly PinnedItemProvider Toolbar;
            public readonly List<string> Events = new List<string>();

            public Start(string folder, IEnumerable<IItem> known)
            {
                var utils = new Fake<IUtilities>()
                    .On("DoOnGuiDispatcher", a => ((Delegate)a[a.Length - 1]).DynamicInvoke())
                    .On("DoSynchronouslyOnGuiDispatcher", a => ((Delegate)a[0]).DynamicInvoke()).Object;
                var provider = new Fake<IItemProvider>().On("GetItem", a => known.FirstOrDefault(i => i.GetID() == (Guid)a[0])).Object;
                var trace = new EmptyTraceFactory();
                var persistence = new ItemProviderPersistence(trace, utils, new FolderPersistence(folder));
                Pinning = new Pinning(trace, persistence, utils);
                Pinning.PinningChanged += (s, e) => Events.Add(e.Action + " " + Name(e.Item));
                Toolbar = new PinnedItemProvider(null, Pinning, null, null, utils, trace, null, persistence);
                persistence.RegisterForItemType(provider, known.First().GetType());
            }
        }

        private readonly string m_folder = Path.Combine(Path.GetTempPath(), "ItemsTests" + Guid.NewGuid().ToString("N"));
        private readonly IItem a = Item("a"), b = Item("b"), c = Item("c"), d = Item("d");

        public PinningTests()
        {
            Directory.CreateDirectory(m_folder);
        }

        public void Dispose()
        {
            Directory.Delete(m_folder, true);
        }

        private static IItem Item(string name)
        {
            Guid id = Guid.NewGuid();
            var item = new Fake<IItem>().On("GetID", x => id).On("ToString", x => name);
            return item.On("Equals", x => x[0] == (object)item.Object).Object;
        }

        private static string Name(IItem item)
        {
            return item.ToString();
        }

        private static string Names(IItemProvider provider)
        {
            return string.Join(",", provider.GetItems().Select(Name));
        }

        [Fact]
        public void PinsReorderAndUnpinAreSavedAndRestoredAtTheNextStart()
        {
            var first = new Start(m_folder, new[] { a, b, c, d });
            first.Pinning.Pin(a);
            first.Pinning.Pin(b);
            first.Pinning.Pin(c, true);
            first.Toolbar.ReorderPinnedItem(a, b);
            // An item dropped from a list is placed first and pinned afterwards (ToolbarWindow).
            first.Toolbar.ReorderPinnedItem(d, c);
            first.Pinning.Pin(d);
            first.Pinning.UnPin(b);
            Assert.Equal("d,c,a", Names(first.Toolbar));
            Assert.True(first.Toolbar.IsFirstItem(d));
            Assert.True(first.Toolbar.IsLastItem(a));
            Assert.True(File.Exists(Path.Combine(m_folder, "PinnedItems.xml")));

            var next = new Start(m_folder, new[] { a, b, c, d });
            Assert.Equal("d,c,a", Names(next.Toolbar));
            Assert.True(next.Pinning.IsPinned(c.GetID()));
            Assert.False(next.Pinning.IsPinned(b));
            Assert.False(next.Pinning.HasBeenPinnedThisSession(c.GetID()));
        }

        [Fact]
        public void WithoutPinnedItemsFileNothingIsPinnedAndTheFirstPinIsSaved()
        {
            var first = new Start(m_folder, new[] { a, b });
            Assert.Empty(first.Toolbar.GetItems());
            Assert.False(first.Pinning.IsPinned(a.GetID()));

            first.Pinning.Pin(a);

            Assert.Equal("a", Names(new Start(m_folder, new[] { a, b }).Toolbar));
        }

        [Fact]
        public void PinningAPinnedItemUnpinsItAndUnpinningAnUnpinnedItemDoesNothing()
        {
            var start = new Start(m_folder, new[] { a, b });
            start.Pinning.UnPin(a);
            start.Pinning.Pin(b);
            start.Pinning.Pin(b);
            start.Pinning.Pin(b);

            Assert.Equal(new[] { "pin b", "unpin b", "pin b" }, start.Events);
            Assert.Equal("b", Names(start.Toolbar));
            Assert.True(start.Pinning.HasBeenPinnedThisSession(b.GetID()));
            Assert.False(start.Pinning.HasBeenPinnedThisSession(a.GetID()));
        }

        [Fact]
        public void NarrowedListFollowsItsSourceAndIsEmptyAfterCleanUp()
        {
            var start = new Start(m_folder, new[] { a, b });
            IItemProvider narrowed = start.Toolbar.NarrowTo(b);
            start.Pinning.Pin(a);
            start.Pinning.Pin(b);
            Assert.Equal("b", Names(narrowed));

            narrowed.CanDoCleanUp();

            Assert.Empty(narrowed.GetItems());
        }
    }
}
