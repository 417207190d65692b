using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;

namespace Evritra.XR.Core
{
    /// <summary>Serializable dictionary base, non-generic class</summary>
    [Obfuscation(Exclude = true)]
    public abstract class SerializableDictionaryBase {
        protected SerializableDictionaryBase() { }

    }
    
    /// <summary>Serializable dictionary</summary>
    [Serializable]
    [Obfuscation(Exclude = true)]
    public class SerializableDictionary<TKey, TValue> :  SerializableDictionaryBase,
                 IDictionary<TKey, TValue>,
                 ISerializationCallbackReceiver
    {
        /// <summary> Sorry, unity editor don't support draw dictionary </summary>
        [NonSerialized, Obfuscation(Exclude = true, Feature = "renaming")]
        private Dictionary<TKey, TValue> _data;

        /// <summary> Serialized raw data for key list in dictionary </summary>
        [SerializeField]
        [Obfuscation(Exclude = true, Feature = "renaming")]
        private TKey[] _keys;
        
        /// <summary> Serialized raw data for value list in dictionary </summary>
        [Obfuscation(Exclude = true, Feature = "renaming")]
        [SerializeField]
        private TValue[] _values;
        
        /// <summary> Serialized raw data for key will be set to, if any key in dictionary returns null using comparer </summary>
        [Obfuscation(Exclude = true, Feature = "renaming")]
        [SerializeField]
        private TKey[] _keyValues; // ** This field is Serializable, don't rename!

        /// <summary> Serialized raw data for default key, which will be assigned to null keys during deserialization </summary>
        [Obfuscation(Exclude = true, Feature = "renaming")]
        [SerializeField]
        private TKey _defaultKey;

        /// <summary>
        /// The inner dictionary, if null - allocate a new one and return it
        /// </summary>
        private Dictionary<TKey, TValue> Data => (_data != null ? _data : (_data = new Dictionary<TKey, TValue>()));

        /// <summary>Number of entries in the set</summary>
        public int Count => _data?.Count ?? 0;

        /// <summary>Keys collection of dictionary or empty if no inner data</summary>
        public ICollection<TKey> Keys => Data.Keys;

        /// <summary>Values collection of dictionary or empty if no inner data</summary>
        public ICollection<TValue> Values => Data.Values;

        /// <summary>Value accessor operations, allows null for TValue but does not allow null TKeys</summary>
        /// <exception cref="KeyNotFoundException">On get if no inner data or no item by given key</exception>
        public TValue this[TKey key] {
            // Getters that only read never allocate _data. Before the first write, the getter
            // throws the same exception as a missing key.
            get => _data != null ? _data[key] : throw new KeyNotFoundException();
            set => Data[key] = value;
        }
        
        /// <summary>
        /// Decides, per instance, how null keys are repaired when loading in the editor.
        /// </summary>
        private readonly bool _keyIsUnityObject = typeof(UnityEngine.Object).IsAssignableFrom(typeof(TKey));
        
        /// <summary>Add new key:value pair, both - key and value can be null</summary>
        /// <remarks>Allocates inner data if it does not exist</remarks>
        /// <exception cref="ArgumentException">If key already exists in the dictionary</exception>
        public void Add(TKey key, TValue value)
        {
            // Allocates _data on the first write. A duplicate key throws, unlike the indexer
            // setter, which overwrites.
            Data.Add(key, value);
        }

        void ICollection<KeyValuePair<TKey, TValue>>.Add(KeyValuePair<TKey, TValue> item)
        {
            ((ICollection<KeyValuePair<TKey, TValue>>)Data)?.Add(item);
        }

        /// <summary>Clear inner data</summary>
        public void Clear()
        {
            // Keeps the allocated dictionary, so Keys and Values stay usable after clearing.
            _data?.Clear();
        }

        /// <returns>true if inner data contains specified serializable set entry, false if no inner data or no entry found</returns>
        bool ICollection<KeyValuePair<TKey, TValue>>.Contains(KeyValuePair<TKey, TValue> item)
        {
            return _data != null && ((ICollection<KeyValuePair<TKey, TValue>>)_data).Contains(item);
        }

        /// <summary>
        /// Checks if dictionary contains given key
        /// </summary>
        public bool ContainsKey(TKey key)
        {
            return _data?.ContainsKey(key) == true;
        }

        /// <summary>Copies inner data to an array, does nothing if no inner data</summary>
        /// <exception cref="ArgumentException">If the destination array length is not enougth to contain all items from position arrayIndex</exception>
        /// <exception cref="ArgumentNullException">If the destination aray is null</exception>
        void ICollection<KeyValuePair<TKey, TValue>>.CopyTo(KeyValuePair<TKey, TValue>[] array, int arrayIndex)
        {
            ((ICollection<KeyValuePair<TKey, TValue>>)_data)?.CopyTo(array, arrayIndex);
        }

        /// <returns>KeyValuePair enumerator for inner data or empty if no set</returns>
        [Obfuscation(Exclude = true, Feature = "renaming")]
        public Dictionary<TKey, TValue>.Enumerator GetEnumerator()
        {
            return (_data ?? new Dictionary<TKey, TValue>()).GetEnumerator();
        }

        /// <returns>Object enumerator for inner data or empty if no set</returns>
        [Obfuscation(Exclude = true, Feature = "renaming")]
        IEnumerator IEnumerable.GetEnumerator()
        {
            return _data?.GetEnumerator() ?? Enumerable.Empty<KeyValuePair<TKey, TValue>>().GetEnumerator();
        }

        /// <returns>KeyValuePair enumerator for inner data or empty if no set</returns>
        [Obfuscation(Exclude = true, Feature = "renaming")]
        IEnumerator<KeyValuePair<TKey, TValue>> IEnumerable<KeyValuePair<TKey, TValue>>.GetEnumerator()
        {
            return _data?.GetEnumerator() ?? Enumerable.Empty<KeyValuePair<TKey, TValue>>().GetEnumerator();
        }

        /// <summary>Removes item by a key, does nothing if no item by given key</summary>
        /// <returns>True if item with given key was removed, false if no item with that key exists</returns>
        public bool Remove(TKey key)
        {
            return _data?.Remove(key) == true;
        }

        bool ICollection<KeyValuePair<TKey, TValue>>.Remove(KeyValuePair<TKey, TValue> item)
        {
            return _data != null && ((ICollection<KeyValuePair<TKey, TValue>>)_data).Remove(item);
        }

        /// <summary>Gets value by the given key</summary>
        /// <returns>If key found - true with value in out, false and sets out value to default if no value found</returns>
        public bool TryGetValue(TKey key, out TValue value)
        {
            if (_data != null)
            {
                return _data.TryGetValue(key, out value);
            }
            value = default;
            return false;
        }

        /// <summary>
        /// Deserializes raw keys and values into a complete dictionary, adds an entry for default key with null value if any
        /// </summary>
        /// <exception cref="System.ArgumentException">Adding a key that's already present</exception>
        void ISerializationCallbackReceiver.OnAfterDeserialize()
        {
            // If either raw array is missing, both are dropped and _data keeps whatever it already
            // held. _keyValues is kept only in the editor.
            if (_keys == null || _values == null)
            {
                // Just null the raw fields, to clean up
                _keys = null;
                _values = null;

                if (!Application.isEditor) // Only needed in editor
                {
                    _keyValues = null;
                }
                return;
            }

            // Reuses the existing dictionary, so earlier entries are replaced instead of merged.
            if (_data == null)
                _data = new Dictionary<TKey, TValue>(_keys.Length);
            else
                _data.Clear();

            // Entries are written through the indexer, so a repeated key keeps its later value.
            // Keys beyond the end of _values get default, e.g. 3 keys and 2 values give default
            // for the third.
            for (int i = 0; i < _keys.Length; i++)
            {
                if (Application.isEditor && _keys[i] == null)
                {
                    // A null Unity-object key takes _defaultKey. When that is also null, the entry
                    // is dropped. Other key types are replaced by a fresh parameterless instance.
                    if (_keyIsUnityObject)
                    {
                        // NOTE: This is a work around for Unity object types, basically it preserves the previous value.
                        _keys[i] = _defaultKey;
                        // No null keys were yet serialized, so skipping
                        if (_keys[i] == null)
                        {
                            continue;
                        }
                    }
                    else // NOTE: We can create a new instance for TKeys that are not Unity Objects.
                        _keys[i] = Activator.CreateInstance<TKey>();
                }

                // Actually using _data instead of Data to not allocate just to clear
                _data[_keys[i]] = i < _values.Length ? _values[i] : default;
            }

            // we want to get rid of raw keys/values so they don't interfere with deserialized data somehow
            // also we don't want any duplicates or other crap
            _keys = null;
            // From here on only _data holds the entries, until OnBeforeSerialize rebuilds the
            // arrays.
            _values = null;

            if (!Application.isEditor) // Only needed in editor
            {
                _keyValues = null;
            }
        }

        /// <summary>
        /// Copies the entries into the raw key and value data, only clears up raw data for empty dictionaries
        /// </summary>
        void ISerializationCallbackReceiver.OnBeforeSerialize()
        {
            // An empty or unallocated dictionary saves no arrays at all, including _keyValues.
            if (_data == null || _data.Count == 0)
            {
                _keys = null;
                _values = null;
                _keyValues = null;
                return;
            }

            // Keys and values are written in parallel, in enumeration order. Index i pairs them,
            // and OnAfterDeserialize relies on that pairing. _keyValues and _defaultKey are not
            // written here.
            int count = _data.Count;
            _keys = new TKey[count];
            _values = new TValue[count];

            {
                int i = 0;
                using (var e = _data.GetEnumerator())
                {
                    while (e.MoveNext())
                    {
                        _keys[i] = e.Current.Key;
                        _values[i] = e.Current.Value;
                        ++i;
                    }
                }
            }
        }

        bool ICollection<KeyValuePair<TKey, TValue>>.IsReadOnly => false;

    }
}
