using Interfaces;
using System.Windows.Input;
using ViewHelper;

namespace Item
{
    /// <summary>
    /// Header view for the social group; it only exposes data for binding.
    /// </summary>
    public sealed class SocialHeader : Header.HeaderViewItem, ICommand
    {
        SocialItem _SocialItem;
        public SocialHeader(SocialItem SocialItem, int layer, long ID, ISettings settings)
            : base(SocialItem, layer, ID, settings, SubContentType.Subwindow)
        {
            _SocialItem = SocialItem;
        }

        public ImagesEnum Image
        {
            get { return ImagesEnum.UserGroup; }
        }

        /// <summary>
        /// Property called Data  will offer access to type SocialItemData as Data,
        /// whilst if CFG is using the variable _Item is  null wont work.
        /// this property is needed in order to allow  XAML  bindings of data models to
        /// the UserControl.
        /// </summary>
        public SocialItemData Data
        {
            get { return this._SocialItem.Data; }
        }
    }
}
