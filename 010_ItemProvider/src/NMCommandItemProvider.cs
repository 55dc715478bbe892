/*
 * Supplies menu items for remote commands sent to a separate network manager process, and chooses
 * what to show from that process's availability. The constructor builds a fixed set of command
 * items keyed by Guid, plus one install item and one start item. It then sets every command item's
 * detection state from the current availability and subscribes to availability checks, so later
 * changes update those states and raise a collection change on the GUI thread. GetItems asks for
 * the availability on each call and returns the install item, the start item, all command items or
 * nothing. Dispose only ends the availability subscription.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Item;
using Interfaces;
using ViewHelper;
using Fendavel.CommonUtils;
using NMRemoteCommand;

namespace ItemProvider
{
    public sealed class NMCommandItemProvider : ItemProvider
    {
        #region members

        /// <summary>
        /// Serves as both anchor and header item; it is built with this provider and its own
        /// generated Guid.
        /// </summary>
        private readonly NMCommandsAnchorItem m_anchorItem_NMCommand;
        /// <summary>
        /// Command items keyed by the Guid generated from their identifier; filled once in the
        /// constructor and read by GetItems, GetItem and UpdateDisabledState.
        /// </summary>
        private readonly Dictionary<Guid, IItem> m_dictOfItems;
        /// <summary>
        /// The start and install items are shown instead of the command list when the process is
        /// not running; CreateNMSpecialItems sets them before any lookup uses them.
        /// </summary>
        private IItem m_specialitemStartNM;
        private IItem m_specialitemInstallNM;
        private readonly INMUpdateManager m_nmUpdateManager;
        private readonly INMInteraction m_nmInteraction;
        /// <summary>
        /// Wraps command delegates so that their exceptions are traced rather than propagated.
        /// </summary>
        private readonly DoWithLambdaCatch m_lambdacatcher;
        private readonly IStatisticsManager m_statisticsManager;
        /// <summary>
        /// Last availability applied to the items; the event handler compares against it to skip
        /// unchanged states.
        /// </summary>
        private volatile NMProcessAvailability m_NMProcessAvailability;
        private volatile bool dispose = false;
        #endregion

        #region construction

        public NMCommandItemProvider(IInteraction interaction, IPinning pinning, IItemProviderPersistence itemProviderPersistence,
            ICommandFactory commandFactory, IAsyncService service, IUtilities utils, INMInteraction nmInteraction, ITraceFactory tFactory, 
            [Ninject.Named("listViewContext")]IViewContext listViewContext, ISettings settings, INMUpdateManager nmUpdateManager,
            IStatisticsManager statisticsManager)
            : base(interaction, pinning, commandFactory, service, utils, tFactory, settings)
        {

            itemProviderPersistence.RegisterForItemType(this, typeof(NMCommandItem));
            itemProviderPersistence.RegisterForItemType(this, typeof(NMCommandsAnchorItem));
            m_dictOfItems = new Dictionary<Guid, IItem>();
            this.m_nmInteraction = nmInteraction;
            // Must precede creation of the lambda catcher, which is built from this tracer.
            _tracer = tFactory.GetDebugTracer("NMCommandItemProvider");

            itemProviderPersistence.RegisterForItemType(this, typeof(NMCommandItem));
            itemProviderPersistence.RegisterForItemType(this, typeof(NMCommandsAnchorItem));

            m_lambdacatcher = LambdaCatchCreator.CreateTraceCatcher(_tracer);

            this.m_nmUpdateManager = nmUpdateManager;
            this.m_statisticsManager = statisticsManager;

            m_anchorItem_NMCommand = new NMCommandsAnchorItem(_pinning, _interaction, _utils, _tFactory, _settings, m_nmInteraction,
                                                              this, m_nmUpdateManager, listViewContext, _utils.GenerateGuid("NMCommandAnchorItemProvider"));
                        
            // Both item sets must exist before UpdateDisabledState walks the dictionary and before
            // GetItem reads the special items' ids.
            CreateNMSpecialItems();
            CreateNMCommandsItems();

            // Sets the detection state once from the current availability before subscribing, so
            // items are correct even if no availability event ever fires; the field holds what
            // the items show.
            m_NMProcessAvailability = m_nmInteraction.GetNMProcessAvailability();
            UpdateDisabledState(m_NMProcessAvailability);
            // Subscribed last, so no availability event reaches the handler before the items and
            // the stored state exist.
            SubscribeProcessAvailability();
        }

        private void SubscribeProcessAvailability()
        {
            // UpdateDisabledState is overloaded; this attaches the (sender, args) overload.
            m_nmInteraction.NMProcessAvailabilityChecked += UpdateDisabledState;
        }

        private void UnsubscribeProcessAvailability()
        {
            m_nmInteraction.NMProcessAvailabilityChecked -= UpdateDisabledState;
        }
        #endregion

        #region methods



        private void UpdateDisabledState(object sender, NMProcessAvailabilityChangedArgs e)
        {
            // Null or empty arguments carry no availability and are ignored.
            if (e == null || e == EventArgs.Empty)
            {
                return;
            }
            // Events that repeat the last seen availability are dropped, so items are only touched
            // when the state really changes.
            if (e.Availability == m_NMProcessAvailability)
            {
                return;
            }
            m_NMProcessAvailability = e.Availability;
            // For example, a change from Running to Detected sets every command item to Installed;
            // a second Detected event is then dropped by the check above.
            UpdateDisabledState(e.Availability);
            // An open list takes the entries of the new state; its window refills on the GUI thread.
            _utils.DoOnGuiDispatcher(RaiseItemsCollectionChanged);
        }
        private void CreateNMCommandsItems()
        {

            // Each call adds one item. The identifiers must map to distinct Guids, because
            // Dictionary.Add throws on a repeated key.
            AddDetectableItemToList(StartBrowserWithDialing, ItemIdentifier.NMCommand_StartBrowserDefault, "NMCommand_StartBrowserDefault", ImagesEnum.i912_DefBrowser_Start, ItemType.NMCommand_StartBrowserDefault);
            AddDetectableItemToList(SwitchToCompactView, ItemIdentifier.NMCommand_SwitchToKompaktAnsicht, "NMCommand_SwitchtoCompactView", ImagesEnum.other_nmstart, ItemType.NMCommand_SwitchToKompaktAnsicht);
            AddDetectableItemToList(SwitchToMainView, ItemIdentifier.NMCommand_SwitchToMainView, "NMCommand_SwitchToMainView", ImagesEnum.other_switchtomain, ItemType.NMCommand_SwitchToMainView);
            
            AddDetectableItemToList(ShowConnectionDetails, ItemIdentifier.NMCommand_ConnView, "NMCommand_Connection_Details", ImagesEnum.switch_big, ItemType.NMCommand_ConnView);
            AddDetectableItemToList(ShowEquipment, ItemIdentifier.NMCommand_ConnCnfNetw2, "NMCommand_Equipment", ImagesEnum.number_2, ItemType.NMCommand_ConnCnfNetw2);
            AddDetectableItemToList(ConnectionNew, ItemIdentifier.NMCommand_ConnectionNew, "NMCommand_CreateNewConnection", ImagesEnum.number_3, ItemType.NMCommand_ConnectionNew);
            AddDetectableItemToList(AccessError, ItemIdentifier.NMCommand_AccessError, "NMCommand_AccessError", ImagesEnum.other_error, ItemType.NMCommand_AccessError);
            
            AddDetectableItemToList(ShowNetworkOverview, ItemIdentifier.NMCommand_NetworkOverview, "NMCommand_NetworkOverview", ImagesEnum.number_4, ItemType.NMCommand_NetworkOverview);
            AddDetectableItemToList(ShowNetworkShares, ItemIdentifier.NMCommand_Shares, "NMCommand_NetworkShares", ImagesEnum.number_5, ItemType.NMCommand_Shares);
            
            AddDetectableItemToList(ShowRouterConfigurationOverview, ItemIdentifier.NMCommand_RouterCnfOverview, "NMCommand_RouterCnfOverview", ImagesEnum.number_6, ItemType.NMCommand_RouterCnfOverview);
            
            AddDetectableItemToList(ShowHotspotSearch, ItemIdentifier.NMCommand_HotspotSearchConn, "NMCommand_HotspotSearch", ImagesEnum.other_wlan, ItemType.NMCommand_HotspotSearchConn);
            
            AddDetectableItemToList(ShowStatusNotification, ItemIdentifier.NMCommand_StatusCheck, "NMCommand_StatusCheck", ImagesEnum.number_7, ItemType.NMCommand_StatusCheck);
            
            AddDetectableItemToList(ShowErrorDiagnosis, ItemIdentifier.NMCommand_HelpErrorDiag, "NMCommand_HelpAndErrDiag", ImagesEnum.number_8, ItemType.NMCommand_HelpErrorDiag);
            
            AddDetectableItemToList(ShowSettings, ItemIdentifier.NMCommand_Settings, "NMCommand_Settings", ImagesEnum.i53_Einstellungen, ItemType.NMCommand_Settings);
            
            AddDetectableItemToList(ShowBandwidthTest, ItemIdentifier.NMCommand_BandwidthTest, "NMCommand_BandwidthTest", ImagesEnum.i127_Bandbreite_analyse, ItemType.NMCommand_BandwidthTest);
            
            AddDetectableItemToList(ShowHelpAndFAQ, ItemIdentifier.NMCommand_FAQ, "NMCommand_HelpAndFAQ", ImagesEnum.i58_FAQ, ItemType.NMCommand_FAQ);
            AddDetectableItemToList(ShowInternetLinks, ItemIdentifier.NMCommand_InetLinks, "NMCommand_InternetLinks", ImagesEnum.i59_NuetzlicheLinks, ItemType.NMCommand_InetLinks);
            AddDetectableItemToList(SecureBrowser, ItemIdentifier.NMCommand_Secure, "NMCommand_SecureBrowser", ImagesEnum.other_exclamationmark, ItemType.NMCommand_Secure);
            AddDetectableItemToList(ShowSystemDiagnostic, ItemIdentifier.NMCommand_SystemDiag, "NMCommand_SystemDiagnostics", ImagesEnum.i55_Systemanalyse, ItemType.NMCommand_SystemDiag);
            
        }

        /// <summary>
        /// Running maps to Detectable and every other value maps to Installed. Only the command
        /// items in the dictionary change; the anchor and special items keep their state.
        /// </summary>
        private void UpdateDisabledState(NMProcessAvailability avail)
        {
            foreach (var item in m_dictOfItems)
            {
                IItem curIt = item.Value;
                curIt.SetDetectionState(avail == NMProcessAvailability.Running ? ItemDetectionState.Detectable : ItemDetectionState.Installed);
            }
        }

        private void CreateNMSpecialItems()
        {
            // Each special item gets a Guid from its own identifier, which GetItem matches. Its
            // command takes the view so that it can run the command and close the view.
            m_specialitemStartNM = new NMSpecialCommandItem(_pinning, _interaction, StartNetzManager, GenerateGuid(ItemIdentifier.NMCommand_StartNM),
                                                           "NMCommand_StartNetzManager", ImagesEnum.switch_big, _utils, _tFactory, _settings, ItemType.NMCommand_StartNM);
            m_specialitemInstallNM = new NMSpecialCommandItem(_pinning, _interaction, InstallNetzManager, GenerateGuid(ItemIdentifier.NMCommand_InstallNM),
                                                             "NMCommand_InstallNetzManager", ImagesEnum.switch_big, _utils, _tFactory, _settings, ItemType.NMCommand_InstallNM);
        }

// ReSharper disable InconsistentNaming
        private void AddDetectableItemToList(CommandDelegate executeCommand, ItemIdentifier itemIdentifier, string itemText, ImagesEnum itemImage, ItemType idOfEvent)
        // ReSharper restore InconsistentNaming
        {
            CommandDelegate execute = executeCommand;
            // The same Guid is both the dictionary key and the item's id, so GetItem with that id
            // returns this item.
            var id = GenerateGuid(itemIdentifier);
            // The command runs inside the trace catcher, so an exception from the remote call is
            // traced and does not reach the menu. Each click is counted; browser with dialling
            // counts as a login command as well.
            m_dictOfItems.Add(id, new NMCommandItem(_pinning, _interaction, view => m_lambdacatcher.Invoke(delegate
                {
                    m_statisticsManager.AddNMCommandsClicked(itemIdentifier == ItemIdentifier.NMCommand_StartBrowserDefault);
                    _interaction.ExecuteAndClose(execute, view);
                }),
                id, itemText, itemImage, _utils, _tFactory, _settings, idOfEvent));
        }
        #endregion

        #region inherited methods

        /// <summary>
        /// Nothing is stored; the constructor builds the items again each time.
        /// </summary>
        public override void SaveItems() { }

        /// <summary>
        /// True when the update manager's current check state reports an available update.
        /// </summary>
        private bool IsUpdateAvailable()
        {
            var inf = m_nmUpdateManager.GetUpdateCheckState();
            return inf.UpdateAvailable;
        }
        
        public override List<IItem> GetItems()
        {
            // Reads the availability afresh instead of using the stored field, so the list
            // reflects the process state even between availability events.
            var state = m_nmInteraction.GetNMProcessAvailability();
            switch (state)
            {
                // Starting and Installed both show only the install item.
                case NMProcessAvailability.Starting:
                case NMProcessAvailability.Installed:
                    return new List<IItem>
                        {
                            m_specialitemInstallNM
                        };
                case NMProcessAvailability.Detected:
                    return new List<IItem>
                        {
                            m_specialitemStartNM
                        };
                case NMProcessAvailability.Running:
                    // A new list of all command items, in the dictionary's enumeration order.
                    return m_dictOfItems.Values.ToList();
                default:
                    // Any other availability value yields an empty list.
                    return new List<IItem>();
            }
        }
        public override IItem GetItem(Guid id)
        {
            // Checks the command items, then the anchor, then the install item, then the start
            // item; returns null for an unknown id.
            if (m_dictOfItems.ContainsKey(id))
            {
                return m_dictOfItems[id];
            }
            if (id == m_anchorItem_NMCommand.GetID())
            {
                return m_anchorItem_NMCommand;
            }
            if (id == m_specialitemInstallNM.GetID())
            {
                return m_specialitemInstallNM;
            }
            if (id == m_specialitemStartNM.GetID())
            {
                return m_specialitemStartNM;
            }
            return null;
        }

        public override IItem GetAnchorItem()
        {
            return m_anchorItem_NMCommand;
        }

        public override IItem GetHeaderItem()
        {
            return m_anchorItem_NMCommand;
        }

        /// <summary>
        /// Runs once; the dispose flag stops a second call.
        /// </summary>
        public override void Dispose()
        {
            if (dispose)
            {
                return;
            }
            GC.SuppressFinalize(this);
            // Detaching the handler stops later availability checks from changing item states or
            // raising collection changes.
            UnsubscribeProcessAvailability();
            dispose = true;
        }

        #region commands


        private void StartBrowserWithDialing()
        {
            m_nmInteraction.StartBrowserWithDialing();
        }

        private void SwitchToCompactView()
        {
            m_nmInteraction.TryToSwitchToKompaktAnsicht();
        }
        private void SwitchToMainView()
        {
            m_nmInteraction.TryToSwitchToMainWindow();
        }

        /// <summary>
        /// The page commands below each ask the interaction to switch the remote process to a
        /// single page, chosen by a page id.
        /// </summary>
        private void ShowConnectionDetails()
        {
            m_nmInteraction.PageChange(NMRemoteCommandPageID.ConnView);
        }
        private void ShowEquipment()
        {
            m_nmInteraction.PageChange(NMRemoteCommandPageID.ConnCnfNetw2); 
        }
        // ReSharper disable InconsistentNaming
        private void ConnectionNew()
        {
            m_nmInteraction.PageChange(NMRemoteCommandPageID.ConnectionNew);
        }

        private void AccessError()
        {
            m_nmInteraction.PageChange(NMRemoteCommandPageID.AccessError);
        }
        // ReSharper restore InconsistentNaming

        private void ShowNetworkOverview()
        {
            m_nmInteraction.PageChange(NMRemoteCommandPageID.NetwOverview); 
        }
        private void ShowNetworkShares()
        {
            m_nmInteraction.PageChange(NMRemoteCommandPageID.Shares);
        }

        private void ShowRouterConfigurationOverview()
        {
            m_nmInteraction.PageChange(NMRemoteCommandPageID.RouterCnfOverview);
        }


        private void ShowHotspotSearch()
        {
            m_nmInteraction.PageChange(NMRemoteCommandPageID.HotspotSearchConn); 
        }

        private void ShowStatusNotification()
        {
            m_nmInteraction.PageChange(NMRemoteCommandPageID.Status);
        }

        private void ShowErrorDiagnosis()
        {
            m_nmInteraction.PageChange(NMRemoteCommandPageID.HelpAndErrDiag);
        }


        private void ShowSettings()
        {
            m_nmInteraction.PageChange(NMRemoteCommandPageID.Settings);
        }

        private void ShowBandwidthTest()
        {
            m_nmInteraction.PageChange(NMRemoteCommandPageID.Bandwidth);
        }

        private void ShowHelpAndFAQ()
        {
            m_nmInteraction.PageChange(NMRemoteCommandPageID.HelpAndFAQ);
        }
        private void ShowInternetLinks()
        {
            m_nmInteraction.PageChange(NMRemoteCommandPageID.InternetLinks);
        }

        private void SecureBrowser()
        {
            m_nmInteraction.PageChange(NMRemoteCommandPageID.Secure);
        }

        private void ShowSystemDiagnostic()
        {
            m_nmInteraction.PageChange(NMRemoteCommandPageID.SystemDiag);
        }


        private void StartNetzManager(IViewItem view)
        {
            // Unlike the command items, the start and install commands are not wrapped in the
            // trace catcher and are not counted. ExecuteAndClose receives a command object built
            // by the interaction or by the command factory.
            _interaction.ExecuteAndClose(m_nmInteraction.StartNetzManager(), view);
        }

        private void InstallNetzManager(IViewItem view)
        {
            _interaction.ExecuteAndClose(_commandfactory.InstallNetzManager(), view);
        }
        #endregion

        #endregion

    }


}
