/*
 * Declares the view contracts. IViewContext builds layered IViewItem lists from an IItemProvider,
 * optionally with a Predicate<IItem>, and supplies a DataTemplateSelector and a window Style.
 * IViewItem is disposable and reports its layer, item, long ID and sort text. IWindow covers
 * closing, horizontal and vertical placement, and height calculations, most of which take a scale
 * factor.
 */
using System;
using System.Collections.Generic;
using System.Windows.Controls;
using System.Windows;

namespace Interfaces
{
    public interface IViewContext
    {
        List<IViewItem> GetViewItems(int layer, IItemProvider provider);
        List<IViewItem> GetViewItems(int layer, IItemProvider provider, Predicate<IItem> pred);

        IViewItem GetItem(IItem item, int layer);

        DataTemplateSelector GetTemplateSelector();

        Style GetWindowStyle();
    }

    public interface IViewItem : IDisposable
    {
        int GetLayer();

        IItem GetItem();

        long GetID();

        string SortDiscription
        {
            get;
        }

        void ResetSubContentState();

        void EnableSubContentState();
    }

    public interface IWindow
    {
        void CloseWindow();

        void UpdatePosition(double left);
        double GetWidth();

        /// <summary>
        /// Gibt den Layer zurück, zu dem dieses Window gehört.
        /// </summary>
        /// <returns>0..3</returns>
        int GetLayer();

        /// <summary>
        /// Gibt die verschiedenen Positionsparameter im Bildschirm-Koordinatensystem
        /// zurück.
        /// </summary>
        /// <returns></returns>
        TopHeight GetVerticalPos(IViewItem viewItem, double scaleFactor);

        Window GetWindow();

        double GetHeight();
        double GetDesiredHeight();
        double GetTop();

        /// <summary>
        /// Two overloads: this one also takes a minWindowHeight, and both return a double size for
        /// the given scale factor.
        /// </summary>
        double GetOptimalSize(double minWindowHeight, double scaleFactor) ;

        double GetOptimalSize(double scaleFactor);

        double GetHeaderHeight(double scaleFactor);

        double GetContentHeight(double scaleFactor);

        TopHeight TopAndHeightOfParentViewItem
        {
            get;
        }

        double GetHeightForNumberOfItems(int noItems, double scaleFactor);

        double GetMarginAroundContent();

        void AlignTopAndHeight();
        double GetScalingFactor();
    }
}
