/*
 * Holds items in per-priority FIFO queues inside a SortedDictionary, so the smallest priority key
 * under the default comparer is served first and equal priorities keep insertion order. Enqueue
 * creates a priority's queue on first use. Dequeue takes from the first key and drops that key
 * once its queue is empty, and Count tracks the total across queues. Stored queues are therefore
 * non-empty, and Dequeue, Peek, Remove and ToList throw InvalidOperationException if they meet one
 * that is not. ConcurrentPriorityQueue runs each of these methods under one private lock.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Fendavel.MSystemHlp.Container
{
    using PrioType = System.IComparable;

    public class PriorityQueue<P,T> where P : PrioType 
    {
        private SortedDictionary<P,Queue<T>> m_storage;
        public System.UInt64 Count { get; private set; }


        public PriorityQueue()
        {
            this.m_storage = new SortedDictionary<P,Queue<T>>();
            this.Count = 0;
        }

        public bool IsEmpty()
        {
            return (0 == this.Count);
        }

        /// <summary>
        /// Returns default(T) on an empty queue instead of throwing, so a caller that stores
        /// default values needs IsEmpty to tell the two cases apart. With Enqueue(2, a), Enqueue(1,
        /// b) and Enqueue(2, c), successive calls return b, a, c.
        /// </summary>
        public T Dequeue()
        {
            T rv = default(T);

            if (!this.IsEmpty())
            {
                KeyValuePair<P, Queue<T>> kvp = this.m_storage.First();
                
                Queue<T> q = kvp.Value;
		        if( q == null || 0 == q.Count )
		        {
			        throw new System.InvalidOperationException();
		        }

                rv = q.Dequeue();
		        // Removing the emptied key keeps First() pointing at a non-empty queue for the
		        // next call.
		        if( 0 == q.Count ) 
		        {
			        this.m_storage.Remove(kvp.Key);
		        }
                --this.Count;
            }

            return rv;
        }

        /// <summary>
        /// Uses the same lookup as Dequeue but leaves the item and Count unchanged; an empty queue
        /// gives default(T).
        /// </summary>
        public T Peek()
        {
            T rv = default(T);

            if (!this.IsEmpty())
            {
                KeyValuePair<P, Queue<T>> kvp = this.m_storage.First();

                Queue<T> q = kvp.Value;
                if (q == null || 0 == q.Count)
                {
                    throw new System.InvalidOperationException();
                }

                rv = q.Peek();
            }
            return rv;
        }

        public void Enqueue(P prio, T item)
        {
            Queue<T> queue = null;
            if (!this.m_storage.ContainsKey(prio))
            { 
                queue = new Queue<T>();
                this.m_storage.Add(prio, queue);
            }
            else
            {
                queue = this.m_storage[prio];
            }
            queue.Enqueue(item);
            ++this.Count;
        }

        public void RemoveAll()
        {
            this.m_storage = new SortedDictionary<P, Queue<T>>();
            this.Count = 0;
        }

        /// <summary>
        /// Removes every occurrence equal to item at every priority, not just the first, and
        /// decrements Count once for each; a null item or an empty queue returns false with nothing
        /// changed.
        /// </summary>
        public bool Remove(T item)
        {
            bool rv = false;
            if ((null != item) && !this.IsEmpty())
            {
                // The storage is rebuilt rather than edited in place, because a SortedDictionary
                // cannot be modified while it is being enumerated.
                SortedDictionary<P, Queue<T>> newStorage = new SortedDictionary<P, Queue<T>>();

                foreach (KeyValuePair<P, Queue<T>> kvp in this.m_storage)
                {
                    Queue<T> q = kvp.Value;
                    if (q == null || 0 == q.Count)
                    {
                        throw new System.InvalidOperationException();
                    }

                    // Queues without the item are moved over as the same object; only queues
                    // holding it are rebuilt, and the remaining items keep their order.
                    if (q.Contains(item))
                    {
                        Queue<T> newQ = new Queue<T>();
                        while (q.Count > 0)
                        {
                            T el = q.Dequeue();
                            if (item.Equals(el))
                            {
                                rv = true;
                                --this.Count;
                                continue;
                            }
                            newQ.Enqueue(el);
                        }
                        // A priority whose items were all removed is left out, which keeps every
                        // stored queue non-empty.
                        if (newQ.Count > 0) // q not empty
                        {
                            newStorage[kvp.Key] = newQ;
                        }
                    }
                    else
                    {
                        newStorage[kvp.Key] = q;
                    }
                }
                this.m_storage = newStorage;
            }
            return rv;
        }

        /// <summary>
        /// Items come out in the order Dequeue would return them: ascending priority, then
        /// insertion order within a priority.
        /// </summary>
        public List<T> ToList()
        {
            List<T> rv = new List<T>();

            if (!this.IsEmpty())
            {
                foreach (Queue<T> q in this.m_storage.Values)
                {
                    if (q == null || 0 == q.Count)
                    {
                        throw new System.InvalidOperationException();
                    }
                    rv.AddRange(q);
                }
            }
            return rv;
        }
    }

    /// <summary>
    /// These members hide the base methods with new, so the lock applies only to calls made through
    /// a ConcurrentPriorityQueue reference, and Count is read without it.
    /// </summary>
    public class ConcurrentPriorityQueue<P, T> : PriorityQueue<P,T> where P : PrioType
    {
        private Object m_lock = new Object();

        public ConcurrentPriorityQueue()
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
        
        public new T Dequeue()
        {
            lock (this.m_lock)
            {
                return base.Dequeue();
            }
        } 

        public new T Peek()
        {
            lock (this.m_lock)
            {
                return base.Peek();
            }
        }

        public new void Enqueue(P prio, T item)
        {
            lock (this.m_lock)
            {
                base.Enqueue(prio, item);
            }
        } 

        public new void RemoveAll()
        {
            lock (this.m_lock)
            {
                base.RemoveAll();
            }
        }

        public new bool Remove(T item)
        {
            lock (this.m_lock)
            {
                return base.Remove(item);
            }
        }

        public new List<T> ToList()
        {
            lock (this.m_lock)
            {
                return base.ToList();
            }
        }

    }
}
