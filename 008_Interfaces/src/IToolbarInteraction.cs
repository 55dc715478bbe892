/*
 * Declares toolbar control: showing it from an item provider, a pinning order and a view context,
 * layout calls, four mouse and activation signals, and a read-only activation flag.
 */
namespace Interfaces
{
    /// <summary>
    /// Toolbar management tasks
    /// </summary>
    public interface IToolbarInteraction
    {
        void ShowToolbar(IItemProvider _toolbarItemProvider, IPinningOrder reorder, IToolbarViewContext iToolbarViewContext);
        void ExpandToolbar();
        void CloseAllButToolbar();
        void PositionToolbarWindow();
        void SignalMouseLeave();
        void SignalMouseEnter();
        void SignalActivation();
        void SignalDeactivation();

        bool IsActivated
        {
            get;
        }
    }
}
