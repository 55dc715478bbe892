using Fendavel.CommonUtils;
using System;
using System.Collections.Generic;
using System.Linq;
using Interfaces;

namespace ItemProvider
{
    /// <summary>
    /// Keeps the pinned IDs for the whole session and the IDs pinned since this instance was
    /// created; both lists are read and changed on the GUI dispatcher.
    /// </summary>
    public sealed class Pinning: IPinning, IDisposable
    {
        private ITraceFactory _tFactory;
        private ITrace _tracer;
        private IItemProviderPersistence _persistence;
        private IUtilities _utils;
        private List<Guid> _pinnedIDs;
        private List<Guid> _pinnedcandidates;

        public Pinning(ITraceFactory tFactory, IItemProviderPersistence persistence, IUtilities utils)
        {
            this._persistence = persistence;
            this._tFactory = tFactory;
            this._tracer = tFactory.GetDebugTracer("ItemProvider.Pinning");

            // The persisted pinned IDs are loaded once here; later pins and unpins change only
            // this in-memory list.
            _pinnedIDs = persistence.GetPinnedIDs();
            this._utils = utils;

            _pinnedcandidates = new List<Guid>();
        }

        /// <summary>
        /// The pin is queued onto the GUI dispatcher, so the lists have not changed yet when this
        /// returns.
        /// </summary>
        public void Pin(IItem item, bool pinToTop)
        {
            _tracer.Writeline("ItemProvider.Pinning.Pin(item={0}, pinToTop={1})", item.GetID(), pinToTop);
            _utils.DoOnGuiDispatcher(() => this.PinOnGuiDispatcher(item, pinToTop));
        }

        public void Pin(IItem item)
        {
            _tracer.Writeline("ItemProvider.Pinning.Pin(item={0})", item.GetID());
            Pin(item, false);
        }

        public void UnPin(IItem item)
        {
            _tracer.Writeline("ItemProvider.Pinning.UnPin(item={0})", item.GetID());
            _utils.DoOnGuiDispatcher(() => this.UnpinOnGuiDispatcher(item));
        }

        /// <summary>
        /// Pinning an already pinned item toggles it: it is unpinned instead and no pin event is
        /// raised.
        /// </summary>
        private void PinOnGuiDispatcher(IItem item, bool pinIntoMiddle)
        {
            _tracer.Writeline("PinOnGuiDispatcher(item={0}, pinIntoMiddle={1})", item.GetID(), pinIntoMiddle);
            if (_pinnedIDs.Contains(item.GetID()))
            {
                this.UnpinOnGuiDispatcher(item);
                return;
            }
            _pinnedIDs.Add(item.GetID());
            // Every pin is recorded as a candidate once; unpinning never removes it.
            if (!_pinnedcandidates.Contains(item.GetID()))
            {
                _pinnedcandidates.Add(item.GetID());
            }
            this.OnPinningChanged(item, pinIntoMiddle ? PinningChangedEventArgs.PinningAction.pin_header : PinningChangedEventArgs.PinningAction.pin);
        }
        private void UnpinOnGuiDispatcher(IItem item)
        {
            _tracer.Writeline("UnpinOnGuiDispatcher(item={0})", item.GetID());
            // An item that is not pinned stays as it is, and no event is raised.
            if (!_pinnedIDs.Contains(item.GetID()))
            {
                return;
            }
            _pinnedIDs.Remove(item.GetID());
            this.OnPinningChanged(item, PinningChangedEventArgs.PinningAction.unpin);
        }
        public void Exchange(IItem oldItem, IItem newItem)
        {
            _tracer.Writeline("ItemProvider.Pinning.Exchange(oldItem={0}, newItem={1})", oldItem.GetID(), newItem.GetID());
            _utils.DoOnGuiDispatcher(() =>
            {
                // The new ID is added even when the old ID was not pinned, and the removal result
                // is ignored.
                bool result = this._pinnedIDs.Remove(oldItem.GetID());
                _pinnedIDs.Add(newItem.GetID());
                _pinnedcandidates.Add(newItem.GetID());
                OnPinningChanged(oldItem, newItem);
            });
        }

        public event EventHandler<PinningChangedEventArgs> PinningChanged;

        private void OnPinningChanged(IItem item, PinningChangedEventArgs.PinningAction action)
        {
            if (PinningChanged != null)
            {
                // Pin and unpin events are raised with a null sender, unlike exchange events.
                PinningChanged(null, new PinningChangedEventArgs(item, action));
            }
        }

        private void OnPinningChanged(IItem oldItem, IItem item)
        {
            if (PinningChanged == null)
                return;

            PinningChanged(this, new PinningChangedEventArgs(item, PinningChangedEventArgs.PinningAction.exchange, oldItem));
        }

        public bool IsPinned(Guid guid)
        {
            // Runs synchronously on the GUI dispatcher so the read does not overlap a queued pin
            // or unpin.
            return _utils.DoSynchronouslyOnGuiDispatcher(() => _pinnedIDs.Exists(id => id == guid));
        }

        public bool IsPinned(IItem item)
        {
            // Reads the list directly without the dispatcher, so it should only be called from the
            // GUI thread.
            return _pinnedIDs.Contains(item.GetID());
        }

        /// <summary>
        /// True for any ID pinned through this instance, even if it has been unpinned again.
        /// </summary>
        public bool HasBeenPinnedThisSession(Guid guid)
        {
            return _utils.DoSynchronouslyOnGuiDispatcher(() => _pinnedcandidates.Contains(guid));
        }

        public void Dispose()
        {

        }
    }
}
