/*
 * Carries the previous and new head elements of a keyed priority queue to HeadChanged handlers. T
 * is limited to reference types, so either element can be null.
 */
#region NAMESPACE
using System;
using System.Diagnostics.CodeAnalysis;
#endregion NAMESPACE

namespace Quest.Toad.Common.Services
{
    /// <summary>
    /// Event args for HeadChanged event on queue
    /// </summary>
    internal sealed class KeyedPriorityQueueHeadChangedEventArgs<T> : EventArgs
        where T:class
    {
        private T newFirstElement;
        private T oldFirstElement;

        /// <summary>
        /// Stores both arguments as given, without checks. The properties only read them back, so
        /// the values never change after construction.
        /// </summary>
        public KeyedPriorityQueueHeadChangedEventArgs(T oldFirstElement, T newFirstElement)
        {
            this.oldFirstElement = oldFirstElement;
            this.newFirstElement = newFirstElement;
        }

        public T NewFirstElement
        {
            get
            {
                return this.newFirstElement;
            }
        }

        public T OldFirstElement
        {
            get
            {
                return this.oldFirstElement;
            }
        
        }
    }
}
