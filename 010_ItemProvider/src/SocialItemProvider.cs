/*
 * Provides the social section: three browser-based items for Facebook, Xing and Twitter, a default
 * header item and a social anchor item. The constructor registers the provider for four item types
 * and builds each social item with its named browser adaptor and a Guid from its identifier. It
 * gives both the header and the anchor a callback that reports the section as forbidden only when
 * every listed item is forbidden by the license. GetItems returns the three social items in a
 * fixed order, GetItem matches ids against them and the anchor, and Dispose disposes the three
 * social items.
 */
using System.Collections.Generic;
using Interfaces;
using Item;
using Fendavel.CommonUtils;
using Ninject;
using ViewHelper;

namespace ItemProvider
{
    public sealed class SocialItemProvider : ItemProvider
    {
        #region members

        private readonly IItem m_anchorItem_Social;
        private readonly IItem m_headerItem;
        private readonly IItem m_firstItem;

        // ReSharper disable InconsistentNaming
        private readonly FacebookItem m_firstItem_Facebook;
        private readonly XingItem m_secondItem_Xing;
        private readonly TwitterItem m_thirdItem_Twitter;
        // ReSharper restore InconsistentNaming
        #endregion

        #region construction

        public SocialItemProvider(IInteraction interaction, IPinning pinning, ICommandFactory commandFactory, IAsyncService service,
                                  [Named("listViewContext")] IViewContext listViewContext, 
                                  [Named("contentViewContext")] IViewContext contentViewContext,
                                  [Named("headerViewContext")] IViewContext headerViewContext,
                                  IUtilities utils, ITraceFactory tFactory, ISettings settings, IItemProviderPersistence itemProviderPersistence, 
                                  IControlStateDependendActionsFactory stateDependendFactory,
                                  ILicenseInformation licenseStateMachine,
                                  IConnectionInformationStateMachine connInformationStateMachine,
                                  ICefSharpAdapter cefsharpAdaptor,
                                  [Named("facebook")]ISocialBrowserAdaptor facebookAdaptor,
                                  [Named("xing")]ISocialBrowserAdaptor xingAdaptor,
                                  [Named("twitter")]ISocialBrowserAdaptor twitterAdaptor)
            : base(interaction, pinning, commandFactory, service, utils, tFactory, settings)
        {
            _tracer = _tFactory.GetDebugTracer("SocialProviderProvider");
            
            itemProviderPersistence.RegisterForItemType(this, typeof(SocialItem));
            itemProviderPersistence.RegisterForItemType(this, typeof(FacebookItem));
            itemProviderPersistence.RegisterForItemType(this, typeof(XingItem));
            itemProviderPersistence.RegisterForItemType(this, typeof(TwitterItem));
            
            // A chained assignment: m_headerItem and the Facebook field refer to the same new
            // item.
            m_headerItem = m_firstItem_Facebook = new FacebookItem(pinning, interaction, contentViewContext, headerViewContext, 
                commandFactory, utils, tFactory, settings, connInformationStateMachine, stateDependendFactory, licenseStateMachine,
                this, facebookAdaptor, cefsharpAdaptor, GenerateGuid(ItemIdentifier.FacebookItem));
            m_secondItem_Xing = new XingItem(pinning, interaction, contentViewContext, headerViewContext, 
                commandFactory, utils, tFactory, settings, connInformationStateMachine, stateDependendFactory, licenseStateMachine,
                this, xingAdaptor, cefsharpAdaptor, GenerateGuid(ItemIdentifier.XingItem));
            if (m_headerItem == null)
            {
                m_headerItem = m_secondItem_Xing;
            }
            m_thirdItem_Twitter = new TwitterItem(pinning, interaction, contentViewContext, headerViewContext, 
                commandFactory, utils, tFactory, settings, connInformationStateMachine, stateDependendFactory, licenseStateMachine,
                this, twitterAdaptor, cefsharpAdaptor, utils.GenerateGuid(ItemIdentifier.TwitterItem));
            if (m_headerItem == null)
            {
                m_headerItem = m_thirdItem_Twitter;
            }            
            // Both callbacks run only when the header asks for them. The license callback then
            // walks GetItems, which relies on the three social items assigned above.
            m_firstItem = new Item.Header.DefaultHeaderItem(pinning, interaction, utils, tFactory, settings,"IDH_HEADER_SOCIAL","2",
                ()=> IsItemLicenseFeatureForbidden(contentViewContext), 
                ShowIfLicenseForbidden);

            // The anchor reuses the Facebook adaptor and the connection information read once
            // here; its license callback gives the same answer as the header's.
            m_anchorItem_Social = new SocialItem(pinning, interaction, commandFactory,
                                        GenerateGuid(ItemIdentifier.MenuItem_Social), settings,
                                        utils, tFactory, this, listViewContext, connInformationStateMachine.GetConnectionInformation(), facebookAdaptor,
                () => IsItemLicenseFeatureForbidden(contentViewContext),
                ShowIfLicenseForbiddend);
        }

        /// <summary>
        /// Returns true unless some item reports it is allowed, and stops at the first allowed
        /// item. For example, if Facebook is forbidden and Xing is allowed, the result is false
        /// after two checks; if all three are forbidden, the result is true.
        /// </summary>
        public bool IsItemLicenseFeatureForbidden(IViewContext viewContext)
        {
            var flag = true;
            foreach (var item in GetItems())
            {
                var isItemLicenseFeatureForbidden = item.IsItemLicenseFeatureForbidden();
                if (isItemLicenseFeatureForbidden)
                {
                    continue;
                }
                flag = false;
                break;
            }
            return flag;
        }

        #endregion

        #region inherited methods

        public override List<IItem> GetItems()
        {
            // A new list on each call, always in the order Facebook, Xing, Twitter.
            var lst = new List<IItem>();
            lst.Add(m_firstItem_Facebook);
            lst.Add(m_secondItem_Xing);
            lst.Add(m_thirdItem_Twitter);
            return lst;
        }

        public override IItem GetHeaderItem()
        {
            // Returns the default header item built in the constructor.
            return m_firstItem;
        }

        public override IItem GetAnchorItem()
        {
            return m_anchorItem_Social;
        }

        public override IItem GetItem(System.Guid id)
        {
            // Checks the three social items first, then the anchor, and returns null if nothing
            // matches; the default header item's id is not checked.
            if (m_firstItem_Facebook.GetID() == id)
            {
                return m_firstItem_Facebook;
            }
            if (m_secondItem_Xing.GetID() == id)
            {
                return m_secondItem_Xing;
            }
            if (m_thirdItem_Twitter.GetID() == id)
            {
                return m_thirdItem_Twitter;
            }
            if (m_anchorItem_Social.GetID().Equals(id))
            {
                return m_anchorItem_Social;
            }
            return null;
        }

        public override void SaveItems()
        {}

        public override void Dispose()
        {
            // Disposes the three social items in list order.
            m_firstItem_Facebook.Dispose();
            m_secondItem_Xing.Dispose();
            m_thirdItem_Twitter.Dispose();
            
        }
        #endregion
        #region commands

        /// <summary>
        /// Both show callbacks return true every time they are called.
        /// </summary>
        private static bool ShowIfLicenseForbidden()
        {
            return true;
        }

        private static bool ShowIfLicenseForbiddend()
        {
            return true;
        }

        #endregion
    }


}
