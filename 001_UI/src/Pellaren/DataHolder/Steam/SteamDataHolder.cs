/*
 * Keeps save data as string key-value pairs in memory and persists them as a binary-serialized
 * dictionary in a single Steam Remote Storage file. Every read, write and delete first calls Init,
 * which loads the file lazily, but only while Steam is initialized. Changes stay in memory until
 * Flush writes the whole dictionary back through a write stream. Numbers are stored as
 * invariant-culture strings.
 */
using System;
using System.Globalization;
using System.IO;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using Steamworks;

namespace Pellaren.DataHolder.Steam
{
    public class SteamDataHolder : IPersistentDataHolder
    {
        /// <summary>
        /// The fixed remote storage file name used for both loading and saving.
        /// </summary>
        private const string FileName = "./train-valley-2-data.txt";

        /// <summary>
        /// Upper bound for a load: 8 × 1024 × 1024 = 8,388,608 bytes. Init allocates a buffer of
        /// this size and asks FileRead for at most that many bytes.
        /// </summary>
        private const int MaxFileSize = 8 * 1024 * 1024;

        private Dictionary<string, string> _data;

        private bool _synchronizationRequired;

        /// <summary>
        /// Limits deserialization to the string dictionary graph. Any other type name in the stream
        /// throws, and Init's empty catch turns that into a fresh empty store.
        /// </summary>
        internal sealed class SaveDataBinder : SerializationBinder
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
            /// equality comparers from System.Collections.Generic in the core library, which a
            /// serialized dictionary records.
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
            // Loading runs whenever the dictionary is null or empty, so an emptied store tries to
            // read the remote file again on its next access.
            if (null == _data || _data.Count == 0)
            {
                try
                {
                    // If Steam is not initialized or the file does not exist, _data stays null and
                    // an empty store is created below.
                    if (SteamManager.Initialized && SteamRemoteStorage.FileExists(FileName))
                    {
                        var bytes = new byte[MaxFileSize];
                        var readBytes = SteamRemoteStorage.FileRead(FileName, bytes, bytes.Length);

                        BinaryFormatter bf = new BinaryFormatter();
                        bf.Binder = new SaveDataBinder();
                        // The stream covers only the readBytes that FileRead reported, not the
                        // whole 8 MiB buffer.
                        _data = bf.Deserialize(new MemoryStream(bytes, 0, readBytes)) as Dictionary<string, string>;
                    }
                }
                catch
                {
                }

                if (null == _data)
                {
                    _data = new Dictionary<string, string>();
                    // An empty fallback sets SynchronizationRequired, so callers can tell that
                    // nothing was loaded.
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

            // NumberStyles.Any with the invariant culture turns "1,234" into 1234. Unparsable text
            // returns false with 0, the same as a missing key.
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

            // "2.5" reads as 2.5 whatever decimal separator the system locale uses. A failed parse
            // gives 0 and false.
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
            // Without an initialized Steam, Flush writes nothing and pending changes remain only
            // in memory.
            if (null != _data && SteamManager.Initialized)
            {
                // convert params to bytes
                BinaryFormatter bf = new BinaryFormatter();
                MemoryStream ms = new MemoryStream();
                bf.Serialize(ms, _data);
                var dataArray = ms.ToArray();
                ms.Close();

                // saving params
                var streamHandle = SteamRemoteStorage.FileWriteStreamOpen(FileName);
                SteamRemoteStorage.FileWriteStreamWriteChunk(streamHandle, dataArray, dataArray.Length);
                SteamRemoteStorage.FileWriteStreamClose(streamHandle);
            }
        }

        public bool SynchronizationRequired => _synchronizationRequired;
    }
}
