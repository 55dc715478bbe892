/*
 * Places content into a WPF FrameworkElement, given a navigation callback and toolbar access.
 */
using System;

namespace Interfaces
{
    public interface IAdvertising
    {
        void PlaceAdvertisingOn(System.Windows.FrameworkElement elem, Action<Uri> Navigate, IToolbarInteraction toolbarInteraction);
    }
}
