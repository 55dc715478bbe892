/*
 * Abstract base for the program's WPF windows. It keeps the injected collaborators, forwards mouse
 * enter and leave to the toolbar interaction, and answers size and position queries used for
 * layout. It also measures where a list entry sits relative to the window and starts drag and drop
 * of list entries. MergeViewItems syncs an observable collection of view items with a fresh item
 * list, matching entries by ID and runtime type. Mouse handlers attached in the full constructor
 * are detached in CloseWindow.
 */
using Ninject;
using System;
using System.Collections.Generic;
using Interfaces;
using System.Windows;
using System.Linq;
using ViewHelper;
using Fendavel.CommonUtils;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Input;
using System.Windows.Controls;
using System.Collections.ObjectModel;
using System.Windows.Media.Animation;

namespace View
{
    /// <summary>
    /// Subclasses must implement the single-argument GetVerticalPos and override the sizing queries
    /// whose base versions here throw.
    /// </summary>
    public abstract class BaseWindow : Window, IWindow
    {
        protected IItemProvider _itemProvider;
        protected IInteraction _interaction;
        protected IToolbarInteraction _toolbarInteraction;
        protected IViewContext _viewContext;
        /// <summary>
        /// Passed to _viewContext.GetItem whenever MergeViewItems builds a view item, and returned
        /// by GetLayer.
        /// </summary>
        protected int _layer;
        protected ITrace _tracer;

        /// <summary>
        /// Only read in this class, in HandleListBoxPreviewMouseMove, so the press position must be
        /// stored here before a move is handled or the drag threshold is measured from the wrong
        /// point.
        /// </summary>
        protected Point startPoint;

        /// <summary>
        /// Data format of a view item dragged from a toolbar or list window.
        /// </summary>
        protected const string TOOLBARDRAGFORMAT = "twm_drag";

        public TopHeight TopAndHeightOfParentViewItem 
        {
            get; 
            protected set
            ;
        }

        /// <summary>
        /// Leaves every field null and attaches no mouse handlers, so methods that use
        /// _toolbarInteraction, _tracer or _viewContext cannot run on an instance built this way.
        /// </summary>
        public BaseWindow()
        {

        }

        public BaseWindow(IItemProvider itemProvider, IInteraction interaction, IToolbarInteraction toolbarInteraction, IViewContext viewContext, int layer, TopHeight topAndHeightOfParentViewItem, ITraceFactory tFactory)
        {
            this._itemProvider = itemProvider;
            this._toolbarInteraction = toolbarInteraction;
            this._interaction = interaction;
            this._viewContext = viewContext;
            this._layer = layer;
            _tracer = tFactory.GetDebugTracer();
            TopAndHeightOfParentViewItem = topAndHeightOfParentViewItem;

            // These subscriptions are removed again in CloseWindow.
            this.MouseEnter += BaseWindow_MouseEnter;
            this.MouseLeave += BaseWindow_MouseLeave;
        }

        protected override void OnLostKeyboardFocus(KeyboardFocusChangedEventArgs e)
        {
            base.OnLostKeyboardFocus(e);
        }

        protected override void OnGotKeyboardFocus(KeyboardFocusChangedEventArgs e)
        {
            base.OnGotKeyboardFocus(e);
        }

        void BaseWindow_MouseLeave(object sender, MouseEventArgs e)
        {
            _toolbarInteraction.SignalMouseLeave();
        }

        void BaseWindow_MouseEnter(object sender, MouseEventArgs e)
        {
            _toolbarInteraction.SignalMouseEnter();
        }

        #region IWindow Members

        

        public void UpdatePosition(double left)
        {
            Left = left;
        }

        public double GetWidth()
        {
            return this.ActualWidth;
        }

        public double GetHeight()
        {
            return this.ActualHeight;
        }


        /// <summary>
        /// Feeds the current rendered height to the two-argument overload, which in this base
        /// returns its input unchanged, so scaleFactor has no effect unless a subclass overrides
        /// it.
        /// </summary>
        public virtual double GetOptimalSize(double scaleFactor)
        {
            return GetOptimalSize(GetHeight(), scaleFactor);
        }

        public virtual double GetOptimalSize(double forDesiredSize, double scaleFactor)
        {
            return forDesiredSize;
        }

        public virtual double GetHeightForNumberOfItems(int noItems, double scaleFactor)
        {
            throw new NotImplementedException();
        }

        #endregion

        public double GetTop()
        {
            return Top;
        }

        public virtual double GetMarginAroundContent()
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Returns null if the item is not in the list or has no generated container. Otherwise, if
        /// the container is 40 units below the window's top and 30 high with scaleFactor 1.5, the
        /// result holds the window's Top, an offset of 40 (unscaled) and a height of 45.
        /// </summary>
        protected TopHeight GetVerticalPos(IViewItem viewItem, ItemsControl listBox, double scaleFactor)
        {
            TopHeight topHeight = new TopHeight();
            
            int indexOfViewItem = listBox.Items.IndexOf(viewItem);
            if (indexOfViewItem == -1)
            {
                return null;
            }
            // ContainerFromIndex gives null when no container has been generated yet, for example
            // before layout or for a virtualized entry, and null is then returned.
            FrameworkElement containerOfViewItem = listBox.ItemContainerGenerator.ContainerFromIndex(indexOfViewItem) as FrameworkElement;
            if (containerOfViewItem == null)
            {
                return null;
            }
            // Maps the container's top-left corner into this window's coordinates, which gives its
            // vertical offset inside the window.
            Point viewItemTopInWindow = containerOfViewItem.TransformToAncestor(this).Transform(new Point(0, 0));
            topHeight.TopOfWindow = Top;
                
            topHeight.BorderAndTopToWindow = viewItemTopInWindow.Y;
            topHeight.HeightOfViewItem = containerOfViewItem.ActualHeight * scaleFactor;
            return topHeight;
        }

        protected override void OnInitialized(EventArgs e)
        {
            base.OnInitialized(e);

        }

        public System.Windows.Window GetWindow()
        {
            return this;
        }

        public int GetLayer()
        {
            return _layer;
        }

        /// <summary>
        /// The handlers are detached after Close. A new delegate for the same method on the same
        /// instance matches the one added in the constructor, so -= removes it.
        /// </summary>
        public virtual void CloseWindow()
        {
            this.Close();
            this.MouseLeave -= new MouseEventHandler(BaseWindow_MouseLeave);
            this.MouseEnter -= new MouseEventHandler(BaseWindow_MouseEnter);
        }

        public virtual double GetHeaderHeight(double scaleFactor)
        {
            throw new NotImplementedException();
        }

        public virtual double GetContentHeight(double scaleFactor)
        {
            throw new NotImplementedException();
        }

        public double GetDesiredHeight()
        {
            // DesiredSize comes from the last measure pass and can differ from ActualHeight, which
            // GetHeight returns.
            return DesiredSize.Height;
        }

        public virtual void AlignTopAndHeight()
        {
        }

        public abstract TopHeight GetVerticalPos(IViewItem viewItem, double scaleFactor);

        public virtual double GetScalingFactor()
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Tests current itself before walking up visual parents, so an element already of type T
        /// is returned as is. Returns null once the root is passed without a match.
        /// </summary>
        protected T FindAnchestor<T>(DependencyObject current) where T : DependencyObject
        {
            do
            {
                if (current is T)
                {
                    return (T)current;
                }
                current = VisualTreeHelper.GetParent(current);
            }
            while (current != null);
            return null;
        }

        /// <summary>
        /// Depth-first search of the visual tree only. It returns the first match in pre-order: a
        /// child's whole subtree is searched before that child's later siblings.
        /// </summary>
        protected T FindChild<T>(DependencyObject parent) where T : DependencyObject
        {
            // Confirm parent is valid. 
            if (parent == null) return null;

            T foundChild = null;

            int childrenCount = VisualTreeHelper.GetChildrenCount(parent);
            for (int i = 0; i < childrenCount; i++)
            {
                var child = VisualTreeHelper.GetChild(parent, i);
                // If the child is not of the request child type child
                T childType = child as T;
                if (childType == null)
                {
                    // recursively drill down the tree
                    foundChild = FindChild<T>(child);

                    // If the child is found, break so we do not overwrite the found child. 
                    if (foundChild != null) break;
                }
                else
                {
                    // child element found.
                    foundChild = (T)child;
                    break;
                }
            }

            return foundChild;
        }

        protected void HandleListBoxPreviewMouseMove(object sender, MouseEventArgs e)
        {
            try
            {
                Point mousePos = e.GetPosition(null);
                // Both points are taken relative to the same root. For example, startPoint (100,
                // 50) and mouse (100, 57) give diff.Y of -7. A drag starts if 7 exceeds the
                // system's minimum vertical drag distance while the left button is down.
                Vector diff = startPoint - mousePos;

                if (e.LeftButton == MouseButtonState.Pressed && (Math.Abs(diff.X) > SystemParameters.MinimumHorizontalDragDistance || Math.Abs(diff.Y) > SystemParameters.MinimumVerticalDragDistance))
                {
                    // Get the dragged ListViewItem
                    ItemsControl listBox = sender as ItemsControl;
                    // The list's item container that holds the element under the mouse (the tile
                    // templates nest further ContentPresenters). The result is null outside any item.
                    DependencyObject listViewItem = listBox.ContainerFromElement((DependencyObject)e.OriginalSource);

                    // An element that is not an IViewItem, or one marked IViewItemNotDragable,
                    // ends the handler without starting a drag.
                    var s = listBox.ItemContainerGenerator.ItemFromContainer(listViewItem);

                    #region Designer oddness
                    if (!(s is IViewItem))
                    {
                        return;
                    }
                    #endregion

                    if (s is IViewItemNotDragable)
                    {
                        return;
                    }

                    //Initialize the drag & drop operation
                    DataObject dragData = new DataObject(TOOLBARDRAGFORMAT, s as IViewItem);
                    // DoDragDrop blocks until the drop ends. Only the Move effect is offered, and
                    // the payload is read back with the TOOLBARDRAGFORMAT key.
                    DragDropEffects de = DragDrop.DoDragDrop(listViewItem, dragData, DragDropEffects.Move);
                }
            }
            catch (Exception ex)
            {
                // Any exception during the drag is traced and swallowed, so it does not escape the
                // mouse-move handler.
                _tracer.TraceException(ex);
            }
        }

        /// <summary>
        /// itemsChanged is needed to be able to tell the container to adjust the layout.
        /// </summary>
        /// <param name="itemsChanged"></param>
        /// <param name="currentViewItems"></param>
        /// <param name="newItems"></param>
        /// <returns></returns>
        protected bool MergeViewItems(bool itemsChanged, ObservableCollection<IViewItem> currentViewItems, List<IItem> newItems)
        {
            // Snapshot taken before any additions, so view items added by the first loop are never
            // removed by the second. ToDictionary throws if two current view items return equal
            // items.
            Dictionary<IItem, IViewItem> currentItemToViewItemMap = currentViewItems.ToDictionary(viewItem => viewItem.GetItem());
            foreach (var item in newItems)
            {
                // An entry counts as present only when both ID and runtime type match. For an ID
                // whose type changed, a new view item is added here, and the old one is removed in
                // the loop below.
                IViewItem vitem = currentViewItems.FirstOrDefault(i => i.GetItem().GetID() == item.GetID());
                #region Unsure about
                if (vitem == null || vitem.GetItem().GetType() != item.GetType())
                {
                    _tracer.Writeline("{0}  is added to container", item.ToString());
                    currentViewItems.Add(_viewContext.GetItem(item, this._layer));
                    itemsChanged = true;
                }
            #endregion
            }

            foreach (var kvp in currentItemToViewItemMap)
            {
                // Example: current items with IDs 1 and 2 and new items with IDs 2 and 3. The
                // first loop adds 3, this loop removes and disposes 1, and true is returned.
                var newMatch = newItems.Find(i => kvp.Key.GetID() == i.GetID());
                if (newMatch != null && kvp.Key.GetType() == newMatch.GetType())
                    continue;

                _tracer.Writeline("{0} removed from container", kvp.ToString());
                // Removed from the collection before disposal, so the bound list no longer shows
                // an item that has been disposed.
                currentViewItems.Remove(kvp.Value);
                kvp.Value.Dispose();
                itemsChanged = true;
            }

            // The incoming flag is passed through, so if nothing changes the caller's earlier
            // value is returned unchanged.
            return itemsChanged;
        }
    }
}
