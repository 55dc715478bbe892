using System;
using System.Collections.Generic;
using Fendavel.CommonUtils;
using Interfaces;
using Item.Header;

namespace ItemProvider
{
    /// <summary>
    /// Provides one weather entry together with a default header item.
    /// </summary>
    public sealed class WebServiceItemProvider : ItemProvider
    {
        #region IItem

        /// <summary>
        /// Contains the header item
        /// </summary>
        IItem _header = null;

        /// <summary>
        /// Contains the anchor item
        /// </summary>
        IItem _anchor = null;

        Item.WetterItem _socialLetsMenu;

        #endregion

        /// <summary>
        /// Constructor.
        /// </summary>
        public WebServiceItemProvider(IInteraction interaction, IPinning pinning, ICommandFactory commandFactory,
            IAsyncService service, IUtilities utils, ISettings settings, ITraceFactory tFactory, [Ninject.Named("contentViewContext")] IViewContext contentViewContext,
            [Ninject.Named("headerViewContext")] IViewContext headerViewContext, IItemProviderPersistence itemProviderPersistence,
            IControlStateDependendActionsFactory stateDependendFactory, ILicenseInformation licenseStateMachine, IConnectionInformationStateMachine connInformationStateMachine, ICefSharpAdapter cefsharpAdaptor, [Ninject.Named("wetter")] ISocialBrowserAdaptor wetterAdaptor)
            : base(interaction, pinning, commandFactory, service, utils, tFactory, settings)
        {
            _tracer = _tFactory.GetDebugTracer("FacebookItemProvider");
            // Registers this provider for weather items so the persistence can pass them back to
            // it.
            itemProviderPersistence.RegisterForItemType(this, typeof(Item.WetterItem));

            _anchor = null;
            _socialLetsMenu = new Item.WetterItem(pinning, interaction, contentViewContext, headerViewContext, commandFactory, utils, tFactory, _settings, connInformationStateMachine, stateDependendFactory, licenseStateMachine, this, wetterAdaptor, cefsharpAdaptor, utils.GenerateGuid(ItemIdentifier.WetterItem));

            // _anchor was just set to null, so the anchor is always the weather entry.
            if (_anchor == null)
            {
                _anchor = _socialLetsMenu;
            }
            // The header has empty texts, and it is marked forbidden only when every item of this
            // provider is forbidden by the license.
            _header = new DefaultHeaderItem(pinning, interaction, utils, tFactory, settings, "", "", () => this.IsItemLicenseFeatureForbidden(contentViewContext), () => ShowAdvertisingOnNoLicFeature());
        }

        static bool ShowAdvertisingOnNoLicFeature()
        {
            return true;
        }

        /// <summary>
        /// checks whether the license forbids this item which includes the header item
        /// </summary>
        /// <param name="viewContext"></param>
        /// <returns></returns>
        public bool IsItemLicenseFeatureForbidden(IViewContext viewContext)
        {
            bool result = true;
            foreach (IItem socialItem in this.GetItems())
            {
                bool res = socialItem.IsItemLicenseFeatureForbidden();
                // One allowed item is enough for the whole provider to count as allowed, so the
                // loop stops at the first one.
                if (res == false)
                {
                    result = false;
                    break;
                }
            }
            return result;
        }

        public override List<IItem> GetItems()
        {
            // A new list is built on every call, so callers can change it without affecting the
            // provider.
            List<IItem> allItems = new List<IItem>();
            allItems.Add(_socialLetsMenu);
            return allItems;
        }

        public override IItem GetHeaderItem()
        {
            return _header;
        }

        public override IItem GetAnchorItem()
        {
            return _anchor;
        }

        public override IItem GetItem(Guid id)
        {
            // Only the weather entry can be found by ID; the header's ID returns null.
            if (_socialLetsMenu.GetID() == id)
            {
                return _socialLetsMenu;
            }
            return null;
        }

        public override void SaveItems()
        {
        }


        public override void Dispose()
        {
            _socialLetsMenu.Dispose();
        }
    }
}
