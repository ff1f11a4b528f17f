/*
 * Keeps a bounded, duplicate-free history of objects on top of the non-generic Queue. Enqueue
 * appends a new item, evicting the oldest once the count reaches the capacity, and moves an item
 * already present to the tail instead of adding it twice. Each rebuild happens under lock(this)
 * from a plain base clone, using the private Base helpers so that the overridden Enqueue checks
 * are bypassed. Public Dequeue is disabled, so items leave only through eviction, Remove or a
 * smaller FixedCapacity.
 */
using System;
using System.Collections;

namespace Com.PeltaTia.DataStructures
{
    [Serializable]
    public class HistoryQueue : Queue
    {
        internal const String outerSeparator = "-OuSeK_";
        internal const String innerSeparator = "-PaP_";

        private int fixedCapacity;

        public HistoryQueue(int fixedCapacity) : base(fixedCapacity)
        {
            this.fixedCapacity = fixedCapacity;
        }

        public int FixedCapacity
        {
            get
            {
                return fixedCapacity;
            }
            set
            {
                // Shrinking keeps only the newest items. With 5 items and a new capacity of 3,
                // toBeSkipped is 2, so the two oldest are dropped and the last three are re-added
                // in order. Growing keeps every item.
                fixedCapacity = value;

                //Depopulation
                Queue clone;
                lock (this)
                {
                    clone = BaseClone();
                    Clear();
                    int toBeSkipped = (clone.Count > fixedCapacity) ? clone.Count - fixedCapacity : 0;
                    int counter = 0;
                    foreach (Object obj in clone)
                    {
                        if (counter++ >= toBeSkipped)
                        {
                            BaseEnqueue(obj);
                        }
                    }
                }
            }
        }

        internal HistoryQueueEnumerator Enumerator
        {
            get
            {
                // The cast holds because GetEnumerator is overridden to return a
                // HistoryQueueEnumerator.
                return (HistoryQueueEnumerator)GetEnumerator();
            }
        }

        public Object this[int index]
        {
            get
            {
                return Enumerator.GetIndexOf(index);
            }
        }

        public override Object Clone()
        {
            // Items are copied with BaseEnqueue, so the clone gets them in the same order without
            // duplicate or capacity checks.
            HistoryQueue clone = new HistoryQueue(fixedCapacity);
            lock (this)
            {
                foreach (Object o in BaseClone())
                {
                    clone.BaseEnqueue(o);
                }
            }

            return clone;
        }

        public override System.Collections.IEnumerator GetEnumerator()
        {
            return new HistoryQueueEnumerator(this);
        }

        public override Object Peek()
        {
            // Returns null when the queue is empty; otherwise it returns the first item the
            // enumerator yields.
            Object peekedObject = null;
            lock (this)
            {
                foreach (Object o in this)
                {
                    peekedObject = o;
                    break;
                }
            }
            return peekedObject;
        }

        //Non-thread-safe methods
        private Queue BaseClone()
        {
            return (Queue)base.Clone();
        }

        private void BaseEnqueue(Object obj)
        {
            base.Enqueue(obj);
        }

        private void PutOnPeek(Object obj)
        {
            Queue clone;
            lock (this)
            {
                // Moves obj to the tail: every equal item is filtered out of the rebuilt queue and
                // obj is appended last.
                clone = BaseClone();
                Clear();
                foreach (Object item in clone)
                {
                    if (!obj.Equals(item))
                    {
                        BaseEnqueue(item);
                    }
                }
                BaseEnqueue(obj);
            }
        }
        
        public override bool Contains(Object obj)
        {
            bool found = false;
            lock (this)
            {
                foreach (Object o in this)
                {
                    // Equality is tested with obj.Equals, so obj must not be null.
                    if (obj.Equals(o))
                    {
                        found = true;
                        break;
                    }
                }
            }

            return found;
        }

        public override void Enqueue(Object obj)
        {
            lock (this)
            {
                // The nested locks in Contains, Peek and PutOnPeek are allowed because Monitor
                // locks are reentrant for the same thread.
                if (!Contains(obj))
                {
                    if (Count >= fixedCapacity)
                    {
                        // Evicts the oldest item before adding, so adding a new item never pushes
                        // the count past fixedCapacity.
                        base.Dequeue();
                    }
                    BaseEnqueue(obj);
                }
                else if (!obj.Equals(Peek()))
                {
                    PutOnPeek(obj);
                }

                if (Count > fixedCapacity)
                {
                    throw new Exception("HistoryQueue: too many objects in the historyQueue.");
                }
            }
        }

        public override Object Dequeue()
        {
            // Removal by position is blocked; Remove(Object) deletes items by equality instead.
            throw new Exception("HistoryQueue: Dequeue operation not supported.");
        }

        public void Remove(Object itemRemoved)
        {
            Queue clone;
            lock (this)
            {
                clone = BaseClone();
                Clear();
                foreach (Object item in clone)
                {
                    // Every item equal to itemRemoved is dropped. If none matches, the queue is
                    // rebuilt unchanged.
                    if (!itemRemoved.Equals(item))
                    {
                        BaseEnqueue(item);
                    }
                }
            }
        }
    }
}
