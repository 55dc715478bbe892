using ViewHelper;
using Interfaces;
using System.Windows.Controls;

namespace Item
{
    /// <summary>
    /// Tile for the social panel. Data and BaseItemData return the same object.
    /// </summary>
    public sealed class FacebookKachel : ViewItem
    {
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

        public MViewType<ContextMenu> Context 
        { get { return _mainItem.ContextMenu; } }

        #endregion Properties

        #region Action

        /// <summary>
        /// These actions have no RegisterHandler call in this class.
        /// </summary>
        private void UnPinAction()
        {
            _mainItem.UnPin();
        }

        private void ShowListAction()
        {
            _mainItem.Pin(this);
        }


        #endregion Action
    }
}
