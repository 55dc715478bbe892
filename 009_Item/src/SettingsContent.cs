#region DLL_IMPORT

using System;
using Interfaces;
using Item;

#endregion


namespace Item
{
    /// <summary>
    /// Derives from <see cref="ViewItem"/> and represents the list view of
    /// settings item. Also implents <see cref="System.Windows.Input.ICommand"/>.
    /// </summary>
    public sealed class SettingsContent : ViewItem, IViewItemNotDragable, System.Windows.Input.ICommand
    {
        #region Members

        private SettingsItem _settingsItem;

        #endregion

        #region Ctors

        /// <summary>
        /// Ctor.
        /// </summary>
        /// <param name="settingsItem">SettingsItem.</param>
        public SettingsContent(SettingsItem settingsItem, int layer, long ID, Interfaces.ISettings settings)
            : base(layer, settingsItem, ID, settings, SubContentType.Subwindow)
        {
            // Registered as Subwindow content, and not draggable because of IViewItemNotDragable.
            _settingsItem = settingsItem;

            // Pinning calls ShowAssistant on the settings item with this view.
            RegisterHandler("PinItem", () => this._settingsItem.ShowAssistant(this));
            // Runs for every SettingsContent created, so creating several views calls
            // RegisterHandlersForChilds several times.
            _settingsItem.RegisterHandlersForChilds();
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets the content that is bounded to the kachel view item in XAML.
        /// </summary>
        public String KachelContent
        {
            get
            {
                return _settingsItem.Name;
            }
        }
        public ISettings Settings
        {
            get
            {
                return _settingsItem.Settings;
            }
        }

        /// <summary>
        /// Data is the settings item itself, not a separate data object as in the other views.
        /// </summary>
        public SettingsItem Data
        {
            get
            {
                return _settingsItem;
            }
        }
        #endregion
    }
}
