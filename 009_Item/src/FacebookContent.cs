using ViewHelper;
using Interfaces;

namespace Item
{
    public sealed class FacebookContent : ViewItem
    {
        #region FacebookContent

        /// <summary>
        /// Creating this view also resets the owning item's state through FacebookResetCommand.
        /// </summary>
        public FacebookContent(FacebookItem mainItem, int layer, long ID, ISettings settings)
            : base(layer, mainItem, ID, settings, SubContentType.None)
        {
            _mainItem = mainItem;
            RegisterHandler("Pin", () => Pin());
            // This runs on every construction, so each newly created content view triggers the
            // reset.
            _mainItem.FacebookResetCommand();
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
