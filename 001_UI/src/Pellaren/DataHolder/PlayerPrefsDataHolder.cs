using UnityEngine;

namespace Pellaren.DataHolder
{
	/// <summary>
	/// Keeps each key in PlayerPrefs under its own name and with its own type, so settings read
	/// straight from PlayerPrefs see what PersistentData wrote. A key stored with another type
	/// reads as absent: PlayerPrefs then gives back the default asked for, and two different
	/// defaults cannot both come back for a key that holds a value.
	/// </summary>
	public class PlayerPrefsDataHolder : IPersistentDataHolder
	{
		public bool ReadString(string key, out string value)
		{
			value = PlayerPrefs.GetString(key, null);
			return value != null;
		}

		public bool ReadInt(string key, out int value)
		{
			value = PlayerPrefs.GetInt(key, 0);
			return value == PlayerPrefs.GetInt(key, 1);
		}

		public bool ReadFloat(string key, out float value)
		{
			value = PlayerPrefs.GetFloat(key, 0f);
			return value == PlayerPrefs.GetFloat(key, 1f);
		}

		public void Write(string key, string value)
		{
			PlayerPrefs.SetString(key, value);
		}

		public void Write(string key, int value)
		{
			PlayerPrefs.SetInt(key, value);
		}

		public void Write(string key, float value)
		{
			PlayerPrefs.SetFloat(key, value);
		}

		public void Delete(string key)
		{
			PlayerPrefs.DeleteKey(key);
		}

		public void Flush()
		{
			PlayerPrefs.Save();
		}

		public bool SynchronizationRequired
		{
			get { return false; }
		}
	}
}
