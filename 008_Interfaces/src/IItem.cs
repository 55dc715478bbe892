using System;

namespace Interfaces
{
    /// <summary>
    /// A displayable network element, with one view per layer.
    /// </summary>
    public interface IItem : IDisposable
    {
        IViewItem GetKachel(int layer);
        IViewItem GetContent(int layer);
        IViewItem GetList(int layer);
        IViewItem GetHeader(int layer);


        /// <summary>
        /// Copies data from another item; the return value allows the call to be chained.
        /// </summary>
        IItem FillFrom(IItem item);


        Guid GetID();
        ItemType GetItemType();

        ItemDetectionState DetectionState { get; }
        /// <summary>
        /// Clears the change flag and returns its earlier value.
        /// </summary>
        bool ResetHasChanged();
        bool HasChanged { get; }

        event EventHandler PropertyChanged;

        void SetDetectionState(ItemDetectionState detectState);

        void EnableFeatures();
        void DisableFeatures();

        /// <summary>
        /// escalationSeconds gives the delay that applies when the feature is blocked.
        /// </summary>
        bool IsItemLicenseFeatureBlocked(out int escalationSeconds);

        /// <summary>
        /// An override can stop the blocking even when the license is invalid.
        /// </summary>
        bool HasItemOverride4InvalidLicenseState(out bool preventBlocking, out int escalationSeconds);

        bool IsItemLicenseFeatureForbidden();

        bool IsItemHiddenPreInitializing();

        /// <summary>
        /// Bei selten genutzten Items prüft diese Funktion ob für sie durch eine "überschreibenden" Information
        /// in der licenseinformation das Lizenzadvertising zugelassen wird
        /// </summary>
        bool ShowAdvertisingOnNoLicFeature();
    }
}
