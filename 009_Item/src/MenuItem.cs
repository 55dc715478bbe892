/*
 * MenuItem is a BaseItem whose click behaviour comes from a delegate passed in at construction,
 * and PerformClickAction hands the clicked view to that delegate. GetKachel and GetList build new
 * MenuKachel and MenuList views, each with a fresh value from the utilities, while GetContent and
 * FillFrom throw. The license check uses the optional item provider: when a provider is set, the
 * menu counts as forbidden only if its header and every provided item are forbidden.
 */
#region DLL_IMPORT

using System;
using Interfaces;
using Fendavel.CommonUtils;

#endregion


namespace Item
{
    /// <summary>
    /// Derives from <see cref="BaseItem"/> and represents an entry of a menu.
    /// </summary>
    public class MenuItem : BaseItem
    {
        #region Members

        protected ICommandFactory _commandFactory;
        protected IViewContext _listViewContext;
        protected IItemProvider _itemProvider;
        private Guid _id;
        protected ClickAction _clickAction;

        #endregion

        #region Delegates

        /// <summary>
        /// Action that is performed when the item is clicked.
        /// </summary>
        public delegate void ClickAction(IViewItem viewItem);

        #endregion

        #region Ctors

        /// <summary>
        /// Passing null for itemProvider makes IsItemLicenseFeatureForbidden use the base rule
        /// instead; the subclasses in this document pass null.
        /// </summary>
        public MenuItem(IPinning manager, IInteraction interaction, IViewContext listViewContext, ICommandFactory commandFactory, IItemProvider itemProvider, ClickAction clickAction, Guid ID, String caption, ImagesEnum image, IUtilities utils, ITraceFactory tFactory, ISettings settings, SubContentType subContentType, ItemType itemType)
            : base(manager, interaction, utils, tFactory, settings, itemType)
        {
            _commandFactory = commandFactory;
            _listViewContext = listViewContext;
            _itemProvider = itemProvider;
            _clickAction = clickAction;
            Name = caption;
            _id = ID;
            Image = image;
            // _tracer and _tFactory come from BaseItem, and the tracer is assigned here, after the
            // base constructor has run, under the name MenuItem.
            _tracer = _tFactory.GetDebugTracer("MenuItem");
            SubContentType = subContentType;
        }

        #endregion

        #region Properties

        public String Name { get; set; }

        public ImagesEnum Image { get; set; }

        public SubContentType SubContentType { get; private set; }

        #endregion

        #region Methods

        public virtual void PerformClickAction(IViewItem viewItem)
        {
            // Invoking a null delegate throws NullReferenceException, so a null clickAction from
            // the constructor only fails at the first click.
            _clickAction(viewItem);
        }

        public override IViewItem GetKachel(int layer)
        {
            // Views are not cached: each call returns a new object with its own unique value.
            return new MenuKachel(this, layer, _utils.GetNextUniqueValue(), _settings);
        }

        public override IViewItem GetContent(int layer)
        {
            // A menu has no content layer, so callers must use GetKachel or GetList.
            throw new InvalidOperationException();
        }

        public override IViewItem GetList(int layer)
        {
            return new MenuList(this, layer, _utils.GetNextUniqueValue(), _settings);
        }

        public override Guid GetID()
        {
            return _id;
        }

        public override IItem FillFrom(IItem item)
        {
            throw new NotSupportedException();
        }

        public override bool IsItemLicenseFeatureForbidden()
        {
            if (_itemProvider != null)
            {
                return AreAllItemsForbidden(_itemProvider, _listViewContext);
            }

            return base.IsItemLicenseFeatureForbidden();
        }

        private bool AreAllItemsForbidden(IItemProvider itemProvider, IViewContext viewContext)
        {
            // Starts true and turns false at the first allowed entry. For example, with a
            // forbidden header and items [forbidden, allowed], the loop stops at the second item
            // and returns false. With a forbidden header and an empty item list, it stays true.
            bool allForbidden = true;

            IItem headerItem = itemProvider.GetHeaderItem();
            // An allowed header is enough to make the menu allowed, so the items are then not
            // queried at all.
            if (!headerItem.IsItemLicenseFeatureForbidden())
            {
                allForbidden = false;
            }
            else
            {
                foreach (IItem item in itemProvider.GetItems())
                {
                    if (!item.IsItemLicenseFeatureForbidden())
                    {
                        allForbidden = false;
                        break;
                    }
                }
            }

            return allForbidden;
        }

        #endregion
    }
}
