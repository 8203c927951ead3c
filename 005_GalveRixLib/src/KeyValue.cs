/*
 * Serializable generic struct whose key and value can both be set.
 */
using System;

namespace GalveRixLib
{
    [Serializable]
    public struct KeyValue<K, V>
    {
        public K Key { get; set; }
        public V Value { get; set; }
    }
}
