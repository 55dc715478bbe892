using ViewHelper;
using Interfaces;

namespace Item
{
    public sealed class FacebookContent : ViewItem
    {
        #region FacebookContent

        /// <summary>
        /// Creating this view also starts the owning item's browser engine through OpenCefBrowser.
        /// </summary>
        public FacebookContent(FacebookItem mainItem, int layer, long ID, ISettings settings)
            : base(layer, mainItem, ID, settings, SubContentType.None)
        {
            _mainItem = mainItem;
            RegisterHandler("Pin", () => Pin());
            // This runs on every construction; the adaptor initializes the engine.
            _mainItem.OpenCefBrowser();
        }

        #endregion FacebookContent
        #region Properties

        private FacebookItem _mainItem;
        public FacebookItemData Data
        {
            get { return _mainItem.Data; }
        }

        public BaseItemData BaseItemData
        {
            get { return _mainItem.Data; }
        }

        #endregion Properties

        #region Actions

        private void Pin()
        {
            _mainItem.Pin();
        }

        #endregion Actions
    }
}
