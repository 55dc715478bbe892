/*
 * The content view of a Xing item, which pins the item on RemovePin and starts CEF initialization
 * as it is constructed.
 */
using Interfaces;
using ViewHelper;

namespace Item
{
    public sealed class XingContent : ViewItem
    {
        XingItem _mainItem;

        public XingContent(XingItem mainItem, int layer, long ID, ISettings settings)
            : base(layer, mainItem, ID, settings, SubContentType.None)
        {
            _mainItem = mainItem;
            RegisterHandler("RemovePin", () => { Remove(); });

            // Runs on every construction, so each new content view attempts CEF initialization
            // again.
            _mainItem.PrepareFacebookBrowser();

        }
        public XingItemData Data
        {
            get { return _mainItem.Data; }
        }

        public BaseItemData BaseItemData
        {
            get { return this._mainItem.Data; }
        }

        private void Remove()
        {
            _mainItem.Pin();
        }
    }
}
