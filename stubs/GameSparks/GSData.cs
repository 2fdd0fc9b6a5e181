// Stand-in for the GameSparks SDK: GSData, a JSON object as a dictionary (objects GSData, arrays List<object>, numbers double).
using System.Collections;
using System.Collections.Generic;

namespace GameSparks.Core
{
    public class GSData : IDictionary<string, object>
    {
        private readonly Dictionary<string, object> data;

        internal GSData()
        {
            data = new Dictionary<string, object>();
        }

        internal GSData(IDictionary<string, object> values)
        {
            data = new Dictionary<string, object>(values);
        }

        public IDictionary<string, object> BaseData
        {
            get { return data; }
        }

        // Compact JSON: no spaces, keys and strings in double quotes, integral numbers without a decimal point.
        public string JSON
        {
            get { return GSJson.Write(this); }
        }

        public bool ContainsKey(string key)
        {
            return data.ContainsKey(key);
        }

        public string GetString(string key)
        {
            object value;
            data.TryGetValue(key, out value);
            return value as string;
        }

        public int? GetInt(string key)
        {
            long? value = GetLong(key);
            return value.HasValue ? (int?)(int)value.Value : null;
        }

        internal long? GetLong(string key)
        {
            object value;
            data.TryGetValue(key, out value);
            switch (value)
            {
                case double d:
                    return (long)d;
                case long l:
                    return l;
                case int i:
                    return i;
                default:
                    return null;
            }
        }

        internal bool? GetBoolean(string key)
        {
            object value;
            data.TryGetValue(key, out value);
            return value as bool?;
        }

        internal GSData GetGSData(string key)
        {
            object value;
            data.TryGetValue(key, out value);
            return value as GSData;
        }

        internal List<object> GetList(string key)
        {
            object value;
            data.TryGetValue(key, out value);
            return value as List<object>;
        }

        // IDictionary<string, object> over BaseData (list elements are cast to it by the game).
        object IDictionary<string, object>.this[string key]
        {
            get { return data[key]; }
            set { data[key] = value; }
        }

        ICollection<string> IDictionary<string, object>.Keys
        {
            get { return data.Keys; }
        }

        ICollection<object> IDictionary<string, object>.Values
        {
            get { return data.Values; }
        }

        int ICollection<KeyValuePair<string, object>>.Count
        {
            get { return data.Count; }
        }

        bool ICollection<KeyValuePair<string, object>>.IsReadOnly
        {
            get { return false; }
        }

        void IDictionary<string, object>.Add(string key, object value)
        {
            data.Add(key, value);
        }

        bool IDictionary<string, object>.Remove(string key)
        {
            return data.Remove(key);
        }

        bool IDictionary<string, object>.TryGetValue(string key, out object value)
        {
            return data.TryGetValue(key, out value);
        }

        void ICollection<KeyValuePair<string, object>>.Add(KeyValuePair<string, object> item)
        {
            BaseData.Add(item);
        }

        void ICollection<KeyValuePair<string, object>>.Clear()
        {
            data.Clear();
        }

        bool ICollection<KeyValuePair<string, object>>.Contains(KeyValuePair<string, object> item)
        {
            return BaseData.Contains(item);
        }

        void ICollection<KeyValuePair<string, object>>.CopyTo(KeyValuePair<string, object>[] array, int arrayIndex)
        {
            BaseData.CopyTo(array, arrayIndex);
        }

        bool ICollection<KeyValuePair<string, object>>.Remove(KeyValuePair<string, object> item)
        {
            return BaseData.Remove(item);
        }

        IEnumerator<KeyValuePair<string, object>> IEnumerable<KeyValuePair<string, object>>.GetEnumerator()
        {
            return data.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return data.GetEnumerator();
        }
    }
}
