/*
 * A view item that is also IDisposable and adds DisableBorderMargin.
 */
using System;

namespace Interfaces
{
    public interface IAdvertViewItem : IViewItem, IDisposable
    {
        void DisableBorderMargin();
    }
}
