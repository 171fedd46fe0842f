/*
 * Keeps key-value pairs in a linked list ordered from most to least recently used, and every
 * public method works under a lock on that list. Get and Add move an entry to the front, Add trims
 * from the back past capacity, and Remove and Reset drop entries. Each lookup scans the list.
 */
using System.Collections.Generic;

namespace Lumia.CameraApp.Models
{
    /// <summary>
    /// Keeps the most recently added or read values, up to its capacity; adding beyond it drops
    /// the least recently used one. Safe to use from several threads.
    /// </summary>
    public class Cache<TKey, TValue> where TValue : class
    {
        private readonly int m_capacity;
        /// <summary>
        /// The first node is the most recently used; the list is also the lock object.
        /// </summary>
        private readonly LinkedList<KeyValuePair<TKey, TValue>> m_entries = new LinkedList<KeyValuePair<TKey, TValue>>();

        public Cache(int capacity)
        {
            m_capacity = capacity;
        }

        /// <summary>
        /// Null when the key is not cached.
        /// </summary>
        public TValue Get(TKey key)
        {
            lock (m_entries)
            {
                var entry = Find(key);
                if (entry == null)
                {
                    return null;
                }
                m_entries.Remove(entry);
                // Moving to the front makes this entry the last to be evicted.
                m_entries.AddFirst(entry);
                return entry.Value.Value;
            }
        }

        public void Add(TKey key, TValue value)
        {
            lock (m_entries)
            {
                var entry = Find(key);
                if (entry != null)
                {
                    // An existing key is replaced rather than duplicated, so each key appears at
                    // most once.
                    m_entries.Remove(entry);
                }
                m_entries.AddFirst(new KeyValuePair<TKey, TValue>(key, value));
                // With capacity 2 and entries B, A, adding C gives C, B, A and then drops A; a
                // capacity of 0 drops the new entry at once.
                while (m_entries.Count > m_capacity)
                {
                    m_entries.RemoveLast();
                }
            }
        }

        /// <summary>
        /// Drops the value wherever it is cached.
        /// </summary>
        public void Remove(TValue value)
        {
            lock (m_entries)
            {
                for (var entry = m_entries.First; entry != null;)
                {
                    // Next is read before removal, since a removed node no longer links to the
                    // list.
                    var next = entry.Next;
                    // Matches by reference, so every key holding this object is dropped and an
                    // equal but distinct object stays.
                    if (ReferenceEquals(entry.Value.Value, value))
                    {
                        m_entries.Remove(entry);
                    }
                    entry = next;
                }
            }
        }

        public void Reset()
        {
            lock (m_entries)
            {
                m_entries.Clear();
            }
        }

        private LinkedListNode<KeyValuePair<TKey, TValue>> Find(TKey key)
        {
            for (var entry = m_entries.First; entry != null; entry = entry.Next)
            {
                if (EqualityComparer<TKey>.Default.Equals(entry.Value.Key, key))
                {
                    return entry;
                }
            }
            return null;
        }
    }
}
