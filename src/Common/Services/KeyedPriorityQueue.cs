/*
 * A priority queue whose entries are also reachable by id, used by the scheduler service for its
 * delayed work. The entry with the lowest priority is the head; entries of equal priority keep
 * the order they were enqueued in. FirstElementChanged is raised with the old and the new head
 * whenever an Enqueue, Dequeue or Remove changes the head.
 */
#region NAMESPACE
using System;
using System.Collections.Generic;
#endregion NAMESPACE

namespace Quest.Toad.Common.Services
{
    /// <summary>
    /// Priority queue keyed by id, lowest priority first.
    /// </summary>
    internal sealed class KeyedPriorityQueue<K, V, P>
        where V : class
    {
        private readonly List<KeyValuePair<K, KeyValuePair<V, P>>> entries = new List<KeyValuePair<K, KeyValuePair<V, P>>>();
        private readonly IComparer<P> priorityComparer = Comparer<P>.Default;

        /// <summary>
        /// Raised with the old and the new head whenever the head changes.
        /// </summary>
        public event EventHandler<KeyedPriorityQueueHeadChangedEventArgs<V>> FirstElementChanged;

        public void Enqueue(K id, V value, P priority)
        {
            V oldHead = this.Peek();
            int index = this.entries.FindIndex(entry => this.priorityComparer.Compare(entry.Value.Value, priority) > 0);
            this.entries.Insert(index < 0 ? this.entries.Count : index, new KeyValuePair<K, KeyValuePair<V, P>>(id, new KeyValuePair<V, P>(value, priority)));
            this.OnHeadChanged(oldHead);
        }

        /// <summary>
        /// Removes and returns the head, or null when the queue is empty.
        /// </summary>
        public V Dequeue()
        {
            V oldHead = this.Peek();
            if (oldHead != null)
            {
                this.entries.RemoveAt(0);
                this.OnHeadChanged(oldHead);
            }

            return oldHead;
        }

        /// <summary>
        /// Returns the head without removing it, or null when the queue is empty.
        /// </summary>
        public V Peek()
        {
            return this.entries.Count > 0 ? this.entries[0].Value.Key : null;
        }

        /// <summary>
        /// Removes the entry with the given id and returns its value, or null when there is none.
        /// </summary>
        public V Remove(K id)
        {
            int index = this.entries.FindIndex(entry => EqualityComparer<K>.Default.Equals(entry.Key, id));
            if (index < 0)
            {
                return null;
            }

            V oldHead = this.Peek();
            V value = this.entries[index].Value.Key;
            this.entries.RemoveAt(index);
            this.OnHeadChanged(oldHead);
            return value;
        }

        private void OnHeadChanged(V oldHead)
        {
            V newHead = this.Peek();
            EventHandler<KeyedPriorityQueueHeadChangedEventArgs<V>> handler = this.FirstElementChanged;
            if (!object.ReferenceEquals(oldHead, newHead) && handler != null)
            {
                handler(this, new KeyedPriorityQueueHeadChangedEventArgs<V>(oldHead, newHead));
            }
        }
    }
}
