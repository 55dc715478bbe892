namespace Interfaces
{
    /// <summary>
    /// Order of pinned items; an item is moved to sit after afterItem.
    /// </summary>
    public interface IPinningOrder
    {
        void ReorderPinnedItem(IItem item, IItem afterItem);
        bool IsLastItem(IItem item);
        bool IsFirstItem(IItem item);
    }
}
