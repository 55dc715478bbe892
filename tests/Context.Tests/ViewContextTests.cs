using System;
using Context;
using Interfaces;
using Xunit;

namespace Context.Tests
{
    /// <summary>
    /// A window builds its entries through its view context: the toolbar shows tiles, a list
    /// window its list entries or details, and its header the provider's header item.
    /// </summary>
    public class ViewContextTests
    {
        private sealed class View : IViewItem
        {
            public View(string kind, int layer)
            {
                Kind = kind;
                Layer = layer;
            }

            public string Kind { get; private set; }
            public int Layer { get; private set; }
            public string SortDiscription { get { return Kind; } }
            public int GetLayer() { return Layer; }
            public IItem GetItem() { return null; }
            public long GetID() { return 0; }
            public void ResetSubContentState() { }
            public void EnableSubContentState() { }
            public void Dispose() { }
        }

        private sealed class Item : IItem
        {
            public IViewItem GetKachel(int layer) { return new View("tile", layer); }
            public IViewItem GetContent(int layer) { return new View("content", layer); }
            public IViewItem GetList(int layer) { return new View("list", layer); }
            public IViewItem GetHeader(int layer) { return new View("header", layer); }
            public IItem FillFrom(IItem item) { return this; }
            public Guid GetID() { return Guid.Empty; }
            public ItemType GetItemType() { return default(ItemType); }
            public ItemDetectionState DetectionState { get { return default(ItemDetectionState); } }
            public bool ResetHasChanged() { return false; }
            public bool HasChanged { get { return false; } }
            public event EventHandler PropertyChanged { add { } remove { } }
            public void SetDetectionState(ItemDetectionState detectState) { }
            public void EnableFeatures() { }
            public void DisableFeatures() { }
            public bool IsItemLicenseFeatureBlocked(out int escalationSeconds) { escalationSeconds = 0; return false; }
            public bool HasItemOverride4InvalidLicenseState(out bool preventBlocking, out int escalationSeconds) { preventBlocking = false; escalationSeconds = 0; return false; }
            public bool IsItemLicenseFeatureForbidden() { return false; }
            public bool IsItemHiddenPreInitializing() { return false; }
            public bool ShowAdvertisingOnNoLicFeature() { return false; }
            public void Dispose() { }
        }

        [Fact]
        public void EachContextShowsTheItemsViewForItsWindowAtTheWindowsLayer()
        {
            IItem item = new Item();

            Assert.Equal("tile", ((View)new ToolbarViewContext(null, null, null).GetItem(item, 0)).Kind);
            Assert.Equal("list", ((View)new ListViewContext(null, null, null).GetItem(item, 1)).Kind);
            Assert.Equal("content", ((View)new ContentViewContext(null, null, null).GetItem(item, 2)).Kind);
            View header = (View)new HeaderViewContext(null, null, null).GetItem(item, 2);
            Assert.Equal("header", header.Kind);
            Assert.Equal(2, header.Layer);
        }

        [Fact]
        public void AProviderWithoutHeaderItemGivesNoHeaderView()
        {
            Assert.Null(new HeaderViewContext(null, null, null).GetItem(null, 1));
        }
    }
}
