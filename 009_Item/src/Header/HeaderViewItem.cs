namespace Item.Header
{
    using System.Windows;
    using Interfaces;
    using ViewHelper;

    /// <summary>
    /// Base of the header views shown above a list; its border margin can be cleared when it
    /// stands alone on the list window.
    /// </summary>
    public abstract class HeaderViewItem : ViewItem
    {
        protected HeaderViewItem(BaseItem item, int layer, long ID, ISettings settings, SubContentType subContentType)
            : base(layer, item, ID, settings, subContentType)
        {
            BorderMargin = new MViewType<Thickness>(new Thickness(1));
        }

        public MViewType<Thickness> BorderMargin { get; private set; }

        protected void ClearBorderMargins()
        {
            BorderMargin.Value = new Thickness(0);
        }
    }
}
