namespace Interfaces
{
    /// <summary>
    /// Overlay states of the items. GetHigherOverlay keeps the larger value, so the order is the rank.
    /// Kept in the ViewHelper assembly (namespace Interfaces) because BaseItemData holds it.
    /// </summary>
    public enum Overlay
    {
        None,
        Info,
        Attention,
        Error,
        Help,
        Success,
        Transparent,
        WANOnline,
        WANOffline,
        Hidden,
        notification,
        noConnection,
        iconLocked
    }
}
