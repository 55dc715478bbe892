/*
 * Pins and unpins items, optionally to the top, swaps one item for another, answers by Guid or
 * item whether an item is pinned, and raises PinningChanged.
 */
using System;

namespace Interfaces
{
    public interface IPinning
    {
        void Pin(IItem item);
        void Pin(IItem item, bool pinToTop);
        void UnPin(IItem item);
        void Exchange(IItem oldItem, IItem newItem);
        bool HasBeenPinnedThisSession(Guid guid);
        
        event EventHandler<PinningChangedEventArgs> PinningChanged;

        bool IsPinned(Guid guid);
        bool IsPinned(IItem item);
    }
}
