/*
 * Spreads key-value storage over every entry in Vendors.DataHolders. Reads return the value from
 * the first holder that has the key, or the default; writes and deletes go to every holder, and
 * Save flushes them all. When any holder reports that synchronization is required, a value that
 * was read is written back to all holders so they converge.
 */
using System.Linq;
using UnityEngine;
using Pellaren;
using Pellaren.DataHolder;

namespace Client
{
	public static class PersistentData
	{
		public static string GetString(string key, string defaultValue)
		{
			// Evaluated once, before the search, rather than per holder.
			bool syncRequired = SynchronizationRequired;
			foreach (var holder in Vendors.DataHolders)
			{
				string value;
				if (holder.ReadString(key, out value))
				{
					// If the first holder lacks the key and the second has it, the value is copied
					// into every holder; it reaches storage only on the next Save.
					if(syncRequired)
						SetString(key,value);
					return value;
				}
			}

			return defaultValue;
		}

		public static void SetString(string key, string value)
		{
			foreach (var holder in Vendors.DataHolders)
			{
				holder.Write(key, value);
			}
		}

		public static int GetInt(string key, int defaultValue)
		{
			bool syncRequired = SynchronizationRequired;
			foreach (var holder in Vendors.DataHolders)
			{
				int value;
				if (holder.ReadInt(key, out value))
				{
					if (syncRequired)
						SetInt(key, value);
					return value;
				}
			}

			return defaultValue;
		}

		public static void SetInt(string key, int value)
		{
			foreach (var holder in Vendors.DataHolders)
			{
				holder.Write(key, value);
			}
		}

		public static float GetFloat(string key, float defaultValue)
		{
			bool syncRequired = SynchronizationRequired;
			foreach (var holder in Vendors.DataHolders)
			{
				float value;
				if (holder.ReadFloat(key, out value))
				{
					if (syncRequired)
						SetFloat(key, value);
					return value;
				}
			}
			return defaultValue;
		}

		public static void SetFloat(string key, float value)
		{
			foreach (var holder in Vendors.DataHolders)
			{
				holder.Write(key, value);
			}
		}

		public static void Delete(string key)
		{
			foreach (var holder in Vendors.DataHolders)
			{
				holder.Delete(key);
			}
		}

		public static void Save()
		{
			foreach (var holder in Vendors.DataHolders)
			{
				holder.Flush();
			}
		}

		/// <summary>
		/// True as soon as any single holder needs synchronization.
		/// </summary>
		public static bool SynchronizationRequired => Vendors.DataHolders.Any(dh => dh.SynchronizationRequired);
	}
}
