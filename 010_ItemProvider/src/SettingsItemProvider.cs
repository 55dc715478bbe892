namespace ItemProvider
{
    using System;
    using System.Collections.Generic;
    using A;
    using Interfaces;
    using Item;
    using Fendavel.CommonUtils;

    /// <summary>
    /// This class provides items for configuration settings.
    /// </summary>
    public sealed class SettingsItemProvider : ItemProvider
    {
        /// <summary>
        /// The settings item.
        /// </summary>
        private SettingsItem _settingsItem;

        /// <summary>
        /// Initializes a new instance of the SettingsItemProvider class.
        /// </summary>
        /// <param name="interaction">Provides interaction utilities.</param>
        /// <param name="pinning">Provides pinning utilities..</param>
        /// <param name="commandFactory">Provides command utilities.</param>
        /// <param name="service">Provides live communication utilities.</param>
        /// <param name="utils">Provides a collection of helper functions.</param>
        /// <param name="settings">Provide access to settings.</param>
        /// <param name="tFactory">Is used to generate trace components.</param>
        /// <param name="autostart">Holds the autostart flag.</param>
        /// <param name="license">Holds license expiration state.</param>
        /// <param name="itemProviderPersistence">Restores a pinned settings item through this provider.</param>
        public SettingsItemProvider(IInteraction interaction, IPinning pinning, ICommandFactory commandFactory, IAsyncService service, IUtilities utils, ISettings settings, ITraceFactory tFactory, IAutostart autostart, ILicenseInformation license, IItemProviderPersistence itemProviderPersistence)
            : base(interaction, pinning, commandFactory, service, utils, tFactory, settings)
        {
            itemProviderPersistence.RegisterForItemType(this, typeof(SettingsItem));

            // The provider holds exactly one settings item, with a fixed id derived from its
            // identifier.
            _settingsItem = new SettingsItem(pinning, interaction, commandFactory, GenerateGuid(ItemIdentifier.SettingsItem), KL.A(510), settings, utils, _tFactory, autostart, license);
        }

        /// <summary>
        /// Gets a collection containing all items.
        /// </summary>
        /// <returns>All items managed by this item-provider.</returns>
        public override List<IItem> GetItems()
        {
            List<IItem> il = new List<IItem>();
            il.Add(_settingsItem);
            return il;
        }

        /// <summary>
        /// Gets the item specified through its Id.
        /// </summary>
        /// <param name="id">The Id of the item.</param>
        /// <returns>The item specified through its Id.</returns>
        public override IItem GetItem(Guid id)
        {
            // Any id other than the settings item's returns null.
            if (_settingsItem.GetID().Equals(id))
            {
                return _settingsItem;
            }

            // There is nothing to save for this provider, so SaveItems and Dispose do nothing.
            return null;
        }

        /// <summary>
        /// Saves the items.
        /// </summary>
        public override void SaveItems()
        {
        }

        /// <summary>
        /// Releases unmanaged resources and performs other cleanup operations before the
        /// provider is reclaimed by garbage collection.
        /// </summary>
        public override void Dispose()
        {
        }
    }
}
