/*
 * Caches one value per key, produced by a creator function the first time that key is asked for.
 * Get reads the shared dictionary without locking and calls AddValue only on a miss. AddValue
 * takes the lock and rechecks the key. It then either creates the dictionary or swaps in an
 * enlarged copy, rather than adding to the instance that readers may be using.
 */
using System;
using System.Collections.Generic;

namespace Newtonsoft.Json.Utilities
{
    internal class ThreadSafeStore<TKey, TValue>
    {
        private Dictionary<TKey, TValue> _store;
        private readonly object _lock = new object();
        private readonly Func<TKey, TValue> _creator;

        public ThreadSafeStore(Func<TKey, TValue> creator)
        {
            // A store without a creator could never fill a missing key, so construction fails at
            // once.
            if (creator == null)
            {
                throw new ArgumentNullException("creator");
            }
            this._creator = creator;
        }

        public TValue Get(TKey key)
        {
            if (this._store == null)
            {
                return this.AddValue(key);
            }
            TValue local;
            if (!this._store.TryGetValue(key, out local))
            {
                return this.AddValue(key);
            }
            return local;
        }

        private TValue AddValue(TKey key)
        {
            // The creator runs outside the lock, so two threads that miss the same key may both
            // call it. Only the first stored result is kept, and the later caller gets that one
            // back from the recheck below.
            TValue local = this._creator(key);
            lock (this._lock)
            {
                if (this._store == null)
                {
                    this._store = new Dictionary<TKey, TValue>();
                    this._store[key] = local;
                    return local;
                }
                TValue local2;
                if (this._store.TryGetValue(key, out local2))
                {
                    return local2;
                }
                // Copy-then-swap: readers in Get keep using the old dictionary until the reference
                // is replaced with the copy that holds the new key.
                Dictionary<TKey, TValue> dictionary = new Dictionary<TKey, TValue>(this._store);
                dictionary[key] = local;
                this._store = dictionary;
                return local;
            }
        }
    }
}
