/*
 * Represents one network share. It wraps the share's data, builds the tile, content and list views
 * over itself, and turns the share into an explorer or mount command. The views call back into
 * Pin, ExecuteExplorer and ExecuteMount and pass themselves on to the interaction layer.
 */
using System;
using ViewHelper;
using Interfaces;


namespace Item
{
    public sealed class NetworkDeviceShareItem : BaseItem
    {
        #region Members
        private Guid _id;
        private IViewContext _contentViewContext;
        private ICommandFactory _commandFactory;
        private IItemProvider _provider;
        #endregion Members

        #region NetworkDeviceShareItem
        public NetworkDeviceShareItem(
               IPinning manager,
               IInteraction interaction,
               Guid ID,
               IUtilities utils,
               Fendavel.CommonUtils.ITraceFactory tFactory,
               ISettings settings,
               IViewContext contentViewContext,
               ShareData shareData,
               ICommandFactory commandFactory,
               IItemProvider nwdShareItemProvider)
            : base(manager, interaction, utils, tFactory, settings, ItemType.NetworkDeviceItem)
        {
            _commandFactory = commandFactory;
            _contentViewContext = contentViewContext;
            _id = ID;
            Data = shareData;
            _tracer = tFactory.GetDebugTracer("NetworkDeviceShareItem");
            _provider = nwdShareItemProvider;
            // Name is copied from Data.Name once here; FillFrom updates Data but leaves this
            // wrapper as it is.
            Name = new MViewType<string>(Data.Name);
        }

        #endregion NetworkDeviceShareItem

        #region Properties

        private MViewType<string> _name;
        public MViewType<string> Name
        {
            get { return _name; }
            private set { _name = value; }
        }

        private ShareData _data;
        public ShareData Data
        {
            get { return _data; }
            private set { _data = value; }
        }

        #endregion Properties

        /// <summary>
        /// Only NotDetected has an effect, and it marks the share data; every other state is
        /// ignored.
        /// </summary>
        public override void SetDetectionState(ItemDetectionState detectState)
        {
            if (detectState == ItemDetectionState.NotDetected)
            {
                Data.SetToNotDetected();
                return;
            }
        }

        public override IViewItem GetKachel(int layer)
        {
            return new NetworkDeviceShareItemKachel(this, layer, _utils.GetNextUniqueValue(), _settings);
        }

        public override IViewItem GetContent(int layer)
        {
            return new NetworkDeviceShareItemContent(this, layer, _utils.GetNextUniqueValue(), _settings);
        }


        public override IViewItem GetList(int layer)
        {
            return new NetworkDeviceShareItemList(this, layer, _utils.GetNextUniqueValue(), _settings);
        }
        
        /// <summary>
        /// Copies the other item's data into this Data and returns this same item, so the views
        /// built over it keep pointing at it.
        /// </summary>
        public NetworkDeviceShareItem FillFrom(NetworkDeviceShareItem item)
        {
            bool res = Data.FillFrom(item.Data,_utils);
            return this;
        }

        #region MCollections Utils

        /// <summary>
        /// The cast throws an InvalidCastException when the item is of another type.
        /// </summary>
        public override IItem FillFrom(IItem item)
        {
            return FillFrom((NetworkDeviceShareItem)item);
        }

        public override Guid GetID()
        {
            return _id;
        }
        #endregion MCollections Utils

        /// <summary>
        /// Gives the list the provider narrowed to this item rather than the whole provider.
        /// </summary>
        internal void Pin(IViewItem listItem)
        {
            _interaction.ShowList(
                              listItem,
                              _provider.NarrowToWithoutHeader(this),
                              _contentViewContext,
                              _settings.DefaultMinVisibleItemsInList);
        }
        internal void ExecuteExplorer(IViewItem listItem)
        {
            // Builds a UNC path from the device name picked for the explorer and the share name,
            // so device SRV and share Docs give \\SRV\Docs.
            string path = @"\\" + Data.GetBestDeviceName4Explorer() + @"\" + Data.Name;
            _interaction.ExecuteAndClose(_commandFactory.OpenInExplorer(path), listItem);
        }
        /// <summary>
        /// Uses the same path as ExecuteExplorer but hands it to the mount command.
        /// </summary>
        internal void ExecuteMount(ViewItem listItem)
        {
            string path = @"\\" + Data.GetBestDeviceName4Explorer() + @"\" + Data.Name;
            _interaction.ExecuteAndClose(_commandFactory.MountShare(path), listItem);
        }
    }
}
