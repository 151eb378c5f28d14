using System.Collections.Generic;

namespace BRASATEC.Application
{
    /// <summary>
    /// A cache limited to a size in bytes. Each value weighs its serialized size; when the total
    /// passes the size, the entries added first are dropped until it fits.
    /// </summary>
    public class Cache<TKey, TValue> where TValue : IBinaryFileSerialization
    {
        private long nMaxSize;
        private long nSize = 0;
        private Dictionary<TKey, TValue> dictValues = new Dictionary<TKey, TValue>();
        private Queue<TKey> queKeys = new Queue<TKey>();

        /// <summary>
        /// Create a cache
        /// </summary>
        /// <param name="nMaxSize">The size of the cache in bytes</param>
        public Cache(long nMaxSize)
        {
            this.nMaxSize = nMaxSize;
        }

        /// <summary>
        /// Get the value held for a key
        /// </summary>
        /// <param name="key">The key of the value</param>
        /// <returns>The value, or the default value when none is held</returns>
        public TValue this[TKey key]
        {
            get
            {
                TValue value;
                dictValues.TryGetValue(key, out value);
                return value;
            }
        }

        /// <summary>
        /// Add a value to the cache, dropping the oldest values if the cache is full
        /// </summary>
        /// <param name="key">The key of the value</param>
        /// <param name="value">The value to hold</param>
        public void Add(TKey key, TValue value)
        {
            dictValues.Add(key, value);
            queKeys.Enqueue(key);
            nSize += value.SerializedSize;
            while (nSize > nMaxSize)
            {
                TKey oldest = queKeys.Dequeue();
                nSize -= dictValues[oldest].SerializedSize;
                dictValues.Remove(oldest);
            }
        }
    }
}
