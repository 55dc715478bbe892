namespace Interfaces
{
    /// <summary>
    /// Marks a view item that cannot be dragged.
    /// </summary>
    public interface IViewItemNotDragable
    {
    }
}
