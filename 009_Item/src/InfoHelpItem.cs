using System;
using System.Windows.Documents;
using Interfaces;
using Fendavel.CommonUtils;

namespace Item
{
    /// <summary>
    /// One help document of the info menu: its tile and list row show the description, a click
    /// opens the document from the help content in the content view.
    /// </summary>
    public sealed class InfoHelpItem : BaseItem
    {
        private ICommandFactory _commandFactory;
        private Guid _id;
        private IViewContext _contentViewContext;
        private IItemProvider _infoHelpItemProvider;
        private IHelpContent _helpContent;
        private string _key;

        public InfoHelpItem(IPinning manager, IInteraction interaction, ICommandFactory commandFactory, Guid ID, ISettings settings, IUtilities utils, ITraceFactory tFactory,
            IViewContext contentViewContext, IItemProvider infoHelpItemProvider, string description, ImagesEnum image, IHelpContent helpContent, string key)
            : base(manager, interaction, utils, tFactory, settings, ItemType.InfoHelp)
        {
            _commandFactory = commandFactory;
            _id = ID;
            _contentViewContext = contentViewContext;
            _infoHelpItemProvider = infoHelpItemProvider;
            _helpContent = helpContent;
            _key = key;
            Name = description;
            Image = image;
            _tracer = tFactory.GetDebugTracer("InfoHelpItem");
        }

        public string Name { get; private set; }

        public ImagesEnum Image { get; private set; }

        /// <summary>
        /// The help document under this item's key.
        /// </summary>
        public FlowDocument Document
        {
            get { return _helpContent.GetFlowDocument(_key); }
        }

        internal void ShowContent(IViewItem viewItem)
        {
            _interaction.ShowList(viewItem, _infoHelpItemProvider.NarrowTo(this), _contentViewContext, _settings.DefaultMinVisibleItemsInList);
        }

        public override IViewItem GetKachel(int layer)
        {
            return new InfoHelpKachel(this, layer, _utils.GetNextUniqueValue(), _settings);
        }

        public override IViewItem GetContent(int layer)
        {
            return new InfoHelpContent(this, layer, _utils.GetNextUniqueValue(), _settings);
        }

        public override IViewItem GetList(int layer)
        {
            return new InfoHelpList(this, layer, _utils.GetNextUniqueValue(), _settings);
        }

        public override Guid GetID()
        {
            return _id;
        }

        public override IItem FillFrom(IItem item)
        {
            throw new NotSupportedException();
        }
    }
}
