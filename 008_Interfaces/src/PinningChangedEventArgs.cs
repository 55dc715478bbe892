using System;

namespace Interfaces
{
    /// <summary>
    /// Tells which item was pinned, unpinned or exchanged for another.
    /// </summary>
    public sealed class PinningChangedEventArgs : EventArgs
    {
        public enum PinningAction
        {
            pin,
            pin_header,
            unpin,
            exchange
        }

        public PinningChangedEventArgs(IItem item, PinningAction action)
            : this(item, action, null)
        {
        }

        /// <param name="oldItem">The item replaced by item (exchange only).</param>
        public PinningChangedEventArgs(IItem item, PinningAction action, IItem oldItem)
        {
            this.Item = item;
            this.Action = action;
            this.OldItem = oldItem;
        }

        public IItem Item { get; private set; }

        public PinningAction Action { get; private set; }

        public IItem OldItem { get; private set; }
    }
}
