/*
 * Stand-in for the larger program's general helpers (Quest.Compare.General.Sys) and for the
 * plug-in host (Quest.Toad.Plugin): only the members that src/ calls.
 */
using System;
using System.Collections.Generic;
using System.Threading;

namespace Quest.Compare.General.Sys
{
    /// <summary>Event arguments that carry one object.</summary>
    public class EventArgsAdv : EventArgs
    {
        public EventArgsAdv(object tag)
        {
            Tag = tag;
        }

        public object Tag { get; private set; }
    }

    /// <summary>Dictionary whose every member runs under one lock.</summary>
    public class SynchronizedKeyedDictionarySimple<TKey, TValue>
    {
        private readonly Dictionary<TKey, TValue> _dictionary = new Dictionary<TKey, TValue>();

        public void Add(TKey key, TValue value)
        {
            lock (_dictionary)
            {
                _dictionary.Add(key, value);
            }
        }

        public bool Contains(TKey key)
        {
            lock (_dictionary)
            {
                return _dictionary.ContainsKey(key);
            }
        }

        /// <summary>The stored value and its key.</summary>
        public KeyValuePair<TValue, TKey> this[TKey key]
        {
            get
            {
                lock (_dictionary)
                {
                    return new KeyValuePair<TValue, TKey>(_dictionary[key], key);
                }
            }
        }

        /// <summary>Drops every key that holds the value.</summary>
        public void Remove(TValue value)
        {
            lock (_dictionary)
            {
                foreach (TKey key in new List<TKey>(_dictionary.Keys))
                {
                    if (EqualityComparer<TValue>.Default.Equals(_dictionary[key], value))
                    {
                        _dictionary.Remove(key);
                    }
                }
            }
        }
    }
}

namespace Quest.Toad.Plugin
{
    /// <summary>Plain stand-in for the plug-in host.</summary>
    public static class Plugin
    {
        /// <summary>Runs the delegate on the thread pool; what it throws goes to standard error.</summary>
        public static void BeginInvoke(Delegate method, params object[] args)
        {
            ThreadPool.QueueUserWorkItem(unused =>
            {
                try
                {
                    method.DynamicInvoke(args);
                }
                catch (Exception exc)
                {
                    Console.Error.WriteLine(exc.InnerException ?? exc);
                }
            });
        }
    }
}
