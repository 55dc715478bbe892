namespace Interfaces
{
    /// <summary>
    /// Order of pinned items; an item is moved to the place of the item it was dropped on.
    /// </summary>
    public interface IPinningOrder
    {
        void ReorderPinnedItem(IItem item, IItem targetItem);
        bool IsLastItem(IItem item);
        bool IsFirstItem(IItem item);
    }
}
