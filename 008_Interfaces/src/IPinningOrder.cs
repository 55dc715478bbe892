namespace Interfaces
{
    /// <summary>
    /// Order of pinned items; an item is moved to the index it was dropped at.
    /// </summary>
    public interface IPinningOrder
    {
        void ReorderPinnedItem(IItem item, int targetIndex);
        bool IsLastItem(IItem item);
        bool IsFirstItem(IItem item);
    }
}
