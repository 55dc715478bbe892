/*
 * Keeps items in lists keyed by a group value, along with a running total of items across all
 * groups. Add creates a group's list on first use, and Remove deletes single items. RemoveGroup
 * and RemoveAll drop whole lists, and each of these adjusts Count by the number of items added or
 * removed. ConcurrentGroupedList wraps each public method of the base in one private lock, but not
 * the Count property. Clone in both classes builds a new instance by replaying Add for every
 * stored item.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Fendavel.MSystemHlp.Container
{
    public class GroupedList<G,T> : System.ICloneable
    {
        /// <summary>
        /// Holds one list per group. Add creates a group's list, and the list is kept even after
        /// Remove empties it, so GetGroups can still report groups that hold no items.
        /// </summary>
        private Dictionary<G,List<T>> m_storage = null;
        public System.UInt64 Count { get; private set; }

        public GroupedList()
        {
            this.m_storage = new Dictionary<G,List<T>>();
            this.Count = 0;
        }

        public bool IsEmpty()
        {
            return (0 == this.Count);
        }

        /// <summary>
        /// Returns a fresh list of the keys, so the caller can change it without touching the
        /// storage; its order is the dictionary's enumeration order.
        /// </summary>
        public List<G> GetGroups()
        {
            List<G> rv = new List<G>();
            foreach (G g in this.m_storage.Keys)
            {
                rv.Add(g);
            }
            return rv;
        }

        /// <summary>
        /// Returns the stored list itself rather than a copy, or null when the group was never
        /// added or was removed; a group emptied by Remove yields an empty list, not null.
        /// </summary>
        public List<T> GetList(G group)
        {
            List<T> rv = null;
            if (this.m_storage.ContainsKey(group))
            {
                rv = this.m_storage[group];
            }
            return rv;
        }

        public void Add(G group, T item)
        {
            List<T> groupItemList = null;
            if (!this.m_storage.ContainsKey(group))
            {
                groupItemList = new List<T>();
                this.m_storage.Add(group, groupItemList);
            }
            else
            {
                groupItemList = this.m_storage[group];
            }
            groupItemList.Add(item);
            ++this.Count;
        }

        /// <summary>
        /// List.Remove deletes only the first equal item, so with duplicates {a, a} one call leaves
        /// {a} and Count drops by one; a missing group or item returns false and leaves Count
        /// unchanged.
        /// </summary>
        public bool Remove(G group, T item)
        {
            bool rv = false;
            if (this.m_storage.ContainsKey(group))
            {
                rv = this.m_storage[group].Remove(item);
                if (rv)
                {
                    --this.Count;
                }
            }
            return rv;
        }

        public bool RemoveGroup(G group)
        {
            bool rv = false;
            if (this.m_storage.ContainsKey(group))
            {
                List<T> gil = this.m_storage[group];
                // Subtracts the whole list length before the group is dropped; for example, a
                // group of 3 items takes Count from 10 to 7.
                this.Count -= (System.UInt64)gil.Count;
                this.m_storage.Remove(group);
                rv = true;
            }
            return rv;
        }

        public void RemoveAll()
        {
            // Replaces the dictionary instead of clearing it, so lists handed out earlier by
            // GetList keep their items but are no longer part of this container.
            this.m_storage = new Dictionary<G, List<T>>();
            this.Count = 0;
        }

        public object Clone()
        {
            GroupedList<G, T> clone = new GroupedList<G, T>();
            this.Clone(clone);
            return clone;
        }

        /// <summary>
        /// Fills the given instance through its own Add, which creates new per-group lists and
        /// brings Count up to match; the items themselves are re-added as they are, and groups
        /// whose lists are empty are not carried over.
        /// </summary>
        protected void Clone(GroupedList<G, T> rv)
        {
            foreach (KeyValuePair<G, List<T>> kvp in this.m_storage)
            {
                foreach (T item in kvp.Value)
                {
                    rv.Add(kvp.Key, item);
                }
            }
        }
    }


    /// <summary>
    /// The members below hide the base ones with new rather than overriding them, so the lock is
    /// taken only when the call is made through a ConcurrentGroupedList reference.
    /// </summary>
    public class ConcurrentGroupedList<G, T> : GroupedList<G,T>, System.ICloneable
    {
        private Object m_lock = new Object();

        public ConcurrentGroupedList()
            : base()
        {

        }

        public new bool IsEmpty()
        {
            lock (this.m_lock)
            {
                return base.IsEmpty();
            }
        }

        public new List<G> GetGroups()
        {
            lock (this.m_lock)
            {
                return base.GetGroups();
            }
        }

        public new List<T> GetList(G group)
        {
            lock (this.m_lock)
            {
                return base.GetList(group);
            }
        }

        public new void Add(G group, T item)
        {
            lock (this.m_lock)
            {
                base.Add(group, item);
            }
        }

        public new bool Remove(G group, T item)
        {
            lock (this.m_lock)
            {
                return base.Remove(group, item);
            }
        }

        public new bool RemoveGroup(G group)
        {
            lock (this.m_lock)
            {
                return base.RemoveGroup(group);
            }
        }

        public new void RemoveAll()
        {
            lock (this.m_lock)
            {
                base.RemoveAll();
            }
        }

        public new object Clone()
        {
            lock (this.m_lock)
            {
                ConcurrentGroupedList<G, T> clone = new ConcurrentGroupedList<G, T>();
                // The lock is held while the clone is filled, so no Add or Remove through this
                // instance can change the storage mid-copy; the clone gets its own lock object.
                base.Clone(clone);
                return clone;
            }
        }
    }
}
