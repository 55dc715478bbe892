/*
 * Drives the window layer. It runs CommandDelegate values, optionally closing windows as well, and
 * opens item lists beside a parent view item. It shows errors and context menus, and it places
 * windows vertically on the primary screen. The ShowList overloads add a header context and a
 * scale-factor flag. Hidden instance-holder windows can be initialized, closed and then allowed to
 * initialize again.
 */
using Common;
using System.Windows;
using System.Windows.Controls;

namespace Interfaces
{
    public interface IInteraction
    {
        void Execute(CommandDelegate command);
        void ExecuteAndClose(CommandDelegate command);
        void ExecuteAndClose(CommandDelegate command, IViewItem viewItem);
        void CloseExecuteAndShutdown(CommandDelegate commandDelegate);
        void CloseDownToThis(IWindow window);
        void ShowList(IViewItem parentViewItem, IItemProvider listItemProvider, IViewContext viewContext, int minVisibleItems);
        void ShowList(IViewItem parentViewItem, IItemProvider listItemProvider, IViewContext viewContext, IViewContext headerViewContext, int minVisibleItems);
        void ShowErrorMessage(string message);
        ContextMenu GetContextMenuForItem(IItem item, ContextMenu menu);
        /// <summary>
        /// The results come back through out parameters as a new top and height, computed against
        /// the minimum number of items to keep visible.
        /// </summary>
        void AlignMe(IWindow iWindow, int minVisibleItems, out double newTop, out double newHeight);
        void AlignWindows();
        TopHeight GetVerticalPosition(IViewItem viewItem);
        void AlignChildWindow(IWindow parentWindow);
        void CloseDownToThis(IViewItem iViewItem);
        double PrimaryScreenWidth { get; }
        double PrimaryScreenHeight { get; }
        void ShowListHideableWindow(IViewItem parentViewItem, IItemProvider itemProvider, IViewContext viewContext, IViewContext headerViewContext, int minVisibleItems);
        void ShowList(IViewItem parentViewItem, IItemProvider listItemProvider, IViewContext viewContext, int minVisibleItems, bool shouldUseScaleFactor);
        void ShowList(IViewItem parentViewItem, IItemProvider listItemProvider, IViewContext viewContext, IViewContext headerViewContext, int minVisibleItems, bool shouldUseScaleFactor);
        void CloseHiddenInstanceHolderWindows();
        void AllowReInitHiddenInstanceHolderWindows();
        void InitializeHiddenWindows(IItemProvider itemProvider, IViewContext viewContext, IViewContext headerViewContext, int minVisibleItems);
        /// <summary>
        /// Returns a nullable Visibility, so null is a possible answer beside the three Visibility
        /// values.
        /// </summary>
        Visibility? GetVisibleState(IItem viewItem);
    }
}
