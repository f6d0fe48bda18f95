/*
 * Keeps save data as string key-value pairs in memory and stores them as a binary-serialized
 * dictionary in a file under the Unity persistent data path. Every read, write and delete first
 * calls Init, which loads the file lazily. Changes stay in memory until Flush serializes the whole
 * dictionary and overwrites the file. Numbers are stored as invariant-culture strings, so they
 * parse the same under any system locale.
 */
using System;
using System.Globalization;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using UnityEngine;
using System.Collections.Generic;

namespace Pellaren.DataHolder.Standalone
{
    public class FileDataHolder : IPersistentDataHolder
    {
        private Dictionary<string, string> _data;

        private bool _synchronizationRequired;

        private string _filePath;

        /// <summary>
        /// Limits deserialization to the string dictionary graph. Each type name in the stream is
        /// resolved, and anything outside the accepted set throws, which Init's empty catch turns
        /// into a fresh empty store.
        /// </summary>
        private sealed class SaveDataBinder : SerializationBinder
        {
            public override Type BindToType(string assemblyName, string typeName)
            {
                var type = Type.GetType(typeName + ", " + assemblyName, false);
                if (type != null && IsSaveDataType(type))
                {
                    return type;
                }
                throw new SerializationException("Unexpected type in save data: " + typeName);
            }

            /// <summary>
            /// Accepts string, the string dictionary, its key-value pair and pair array, and string
            /// equality comparers from System.Collections.Generic in the core library, because a
            /// serialized dictionary also records its comparer.
            /// </summary>
            private static bool IsSaveDataType(Type type)
            {
                if (type == typeof(string) ||
                    type == typeof(Dictionary<string, string>) ||
                    type == typeof(KeyValuePair<string, string>) ||
                    type == typeof(KeyValuePair<string, string>[]))
                {
                    return true;
                }
                return type.Assembly == typeof(string).Assembly &&
                       type.Namespace == "System.Collections.Generic" &&
                       typeof(IEqualityComparer<string>).IsAssignableFrom(type);
            }
        }
        
        private void Init()
        {
            // Loading runs whenever the dictionary is null or empty, so a store whose keys have
            // all been deleted re-reads the file on its next access.
            if (null == _data || _data.Count == 0)
            {
                // _filePath is set only here, so Flush depends on Init having run first; that is
                // the case whenever _data is non-null.
                _filePath = Path.Join(Application.persistentDataPath, "save-file.bin");

                try
                {
                    var dataArray = File.ReadAllBytes(_filePath);
                    BinaryFormatter bf = new BinaryFormatter();
                    bf.Binder = new SaveDataBinder();
                    // A missing file, an I/O error, a rejected type or a root that is not a string
                    // dictionary all leave _data null, because the cast yields null and exceptions
                    // are swallowed.
                    _data = bf.Deserialize(new MemoryStream(dataArray, 0, dataArray.Length)) as Dictionary<string, string>;
                }
                catch
                {
                }

                // Falling back to an empty dictionary sets SynchronizationRequired, so callers can
                // tell the store started without loaded data.
                if (null == _data)
                {
                    _data = new Dictionary<string, string>();
                    _synchronizationRequired = true;
                }
            }
        }

        public bool ReadString(string key, out string value)
        {
            Init();

            if (_data.ContainsKey(key))
            {
                value = _data[key];
                return true;
            }

            value = null;
            return false;
        }

        public bool ReadInt(string key, out int value)
        {
            Init();

            // NumberStyles.Any allows signs and thousands separators, so a stored "1,234" reads as
            // 1234. Text that fails to parse returns false with 0, just like a missing key.
            if (_data.ContainsKey(key) &&
                int.TryParse(_data[key], NumberStyles.Any, CultureInfo.InvariantCulture, out value))
            {
                return true;
            }

            value = 0;
            return false;
        }

        public bool ReadFloat(string key, out float value)
        {
            Init();

            // With the invariant culture, "2.5" reads as 2.5 even where the system uses a comma as
            // the decimal separator.
            if (_data.ContainsKey(key) &&
                float.TryParse(_data[key], NumberStyles.Any, CultureInfo.InvariantCulture, out value))
            {
                return true;
            }

            value = 0;
            return false;
        }

        public void Write(string key, string value)
        {
            Init();

            // Indexer assignment adds a new key or replaces the existing value.
            _data[key] = value;
        }

        public void Write(string key, int value)
        {
            Init();

            _data[key] = value.ToString(CultureInfo.InvariantCulture);
        }

        public void Write(string key, float value)
        {
            Init();

            _data[key] = value.ToString(CultureInfo.InvariantCulture);
        }

        public void Delete(string key)
        {
            Init();

            // Removing a key that is not present does nothing.
            _data.Remove(key);
        }

        public void Flush()
        {
            // If Flush runs before any read or write has triggered Init, nothing is written.
            if (null != _data)
            {
                // convert params to bytes
                BinaryFormatter bf = new BinaryFormatter();
                MemoryStream ms = new MemoryStream();
                // The whole dictionary is serialized each time, and WriteAllBytes replaces the
                // previous file contents.
                bf.Serialize(ms, _data);
                var dataArray = ms.ToArray();
                ms.Close();

                // saving params
                File.WriteAllBytes(_filePath, dataArray);
            }
        }

        public bool SynchronizationRequired => _synchronizationRequired;
    }
}
