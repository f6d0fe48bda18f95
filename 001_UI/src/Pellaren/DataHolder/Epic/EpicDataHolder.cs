using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using Pellaren.DataHolder.Steam;
using Pellaren.Env.Epic;

namespace Pellaren.DataHolder.Epic
{
    /// <summary>
    /// Key/value save data in the same format as SteamDataHolder, kept in EOS player data storage.
    /// EOSEntry hands over the downloaded file through Init before the menu opens; Flush uploads the
    /// whole dictionary again.
    /// </summary>
    public class EpicDataHolder : IPersistentDataHolder
    {
        public const string FileName = "train-valley-2-data.txt";

        private static Dictionary<string, string> _data = new Dictionary<string, string>();

        /// <summary>
        /// Stays set while no cloud save was loaded, so the values are written here from the other
        /// holders.
        /// </summary>
        private static bool _synchronizationRequired = true;

        /// <summary>
        /// Throws on a file that is not a saved string dictionary, leaving the store as it was.
        /// </summary>
        public static void Init(byte[] data)
        {
            var bf = new BinaryFormatter();
            bf.Binder = new SteamDataHolder.SaveDataBinder();
            _data = (Dictionary<string, string>) bf.Deserialize(new MemoryStream(data));
            _synchronizationRequired = false;
        }

        public bool ReadString(string key, out string value) => _data.TryGetValue(key, out value);

        public bool ReadInt(string key, out int value)
        {
            value = 0;
            return _data.TryGetValue(key, out var s) &&
                   int.TryParse(s, NumberStyles.Any, CultureInfo.InvariantCulture, out value);
        }

        public bool ReadFloat(string key, out float value)
        {
            value = 0;
            return _data.TryGetValue(key, out var s) &&
                   float.TryParse(s, NumberStyles.Any, CultureInfo.InvariantCulture, out value);
        }

        public void Write(string key, string value) => _data[key] = value;

        public void Write(string key, int value) => _data[key] = value.ToString(CultureInfo.InvariantCulture);

        public void Write(string key, float value) => _data[key] = value.ToString(CultureInfo.InvariantCulture);

        public void Delete(string key) => _data.Remove(key);

        /// <summary>
        /// Uploads asynchronously; does nothing while no product user is signed in, or after quit
        /// when there is no manager.
        /// </summary>
        public void Flush()
        {
            var ms = new MemoryStream();
            new BinaryFormatter().Serialize(ms, _data);
            EosManager.Instance?.UploadFile(FileName, ms.ToArray());
        }

        public bool SynchronizationRequired => _synchronizationRequired;
    }
}
