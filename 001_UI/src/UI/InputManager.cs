/*
 * Maps named hotkeys to KeyCodes read from PersistentData under "Hotkey:" plus the name, or
 * "HotkeyA:" plus the name for the alternative binding, and wraps Unity's Input queries so a check
 * passes when either binding matches. Resolved codes are cached per name in two dictionaries, one
 * per binding, so stored bindings are read once. ClearCaches must run after they change, or stale
 * codes keep being returned.
 */
using System.Collections.Generic;
using UnityEngine;
using PersistentData = Client.PersistentData;

namespace UI
{
	public static class InputManager
	{
		private static readonly Dictionary<string, KeyCode> _keyCache = new Dictionary<string, KeyCode>();
		private static readonly Dictionary<string, KeyCode> _keyCacheAlternative = new Dictionary<string, KeyCode>();

		public static bool GetKeyDown(string name, KeyCode deflt, KeyCode alternative = KeyCode.None)
		{
			return Input.GetKeyDown(GetKeyCode(name, deflt, false)) || Input.GetKeyDown(GetKeyCode(name, alternative, true));
		}

		public static bool GetKeyDown(string name, string deflt, string alternative = null)
		{
			return Input.GetKeyDown(GetKeyCode(name, deflt, false)) || Input.GetKeyDown(GetKeyCode(name, alternative, true));
		}

		public static bool GetKey(string name, KeyCode deflt, KeyCode alternative = KeyCode.None)
		{
			return Input.GetKey(GetKeyCode(name, deflt, false)) || Input.GetKey(GetKeyCode(name, alternative, true));
		}

		public static bool GetKey(string name, string deflt, string alternative = null)
		{
			return Input.GetKey(GetKeyCode(name, deflt, false)) || Input.GetKey(GetKeyCode(name, alternative, true));
		}

		public static bool GetKeyUp(string name, KeyCode deflt, KeyCode alternative = KeyCode.None)
		{
			return Input.GetKeyUp(GetKeyCode(name, deflt, false)) || Input.GetKeyUp(GetKeyCode(name, alternative, true));
		}

		public static bool GetKeyUp(string name, string deflt, string alternative = null)
		{
			return Input.GetKeyUp(GetKeyCode(name, deflt, false)) || Input.GetKeyUp(GetKeyCode(name, alternative, true));
		}

		public static KeyCode GetKeyCode(string name, KeyCode deflt = KeyCode.None, bool alternative = false)
		{
			KeyCode keyCode;
			Dictionary<string, KeyCode> keyCache = alternative ?
				_keyCacheAlternative :
				_keyCache;

			if(!keyCache.TryGetValue(name, out keyCode))
			{
				try
				{
					// Stored text is parsed ignoring case; when Enum.Parse throws, deflt is used,
					// and that fallback is cached too.
					keyCode = (KeyCode)System.Enum.Parse(typeof(KeyCode), PersistentData.GetString((alternative ? "HotkeyA:" : "Hotkey:") + name, null), true);
				}
				catch
				{
					keyCode = deflt;
				}

				keyCache[name] = keyCode;
			}

			return keyCode;
		}

		public static KeyCode GetKeyCode(string name, string deflt, bool alternative = false)
		{
			KeyCode keyCode;
			Dictionary<string, KeyCode> keyCache = alternative ?
				_keyCacheAlternative :
				_keyCache;

			if(!keyCache.TryGetValue(name, out keyCode))
			{
				// A null default returns None without caching, so the next call looks again.
				if(deflt == null)
				{
					return KeyCode.None;
				}

				try
				{
					keyCode = (KeyCode)System.Enum.Parse(typeof(KeyCode), PersistentData.GetString((alternative ? "HotkeyA:" : "Hotkey:") + name, deflt), true);
					keyCache[name] = keyCode;
				}
				catch
				{
					// A failed parse returns None and is not cached, unlike the KeyCode overload,
					// so it is retried on every call.
					keyCode = KeyCode.None;
				}
			}

			return keyCode;
		}

		/// <summary>
		/// Both caches are emptied, so the next lookup of each name rereads PersistentData.
		/// </summary>
		public static void ClearCaches()
		{
			_keyCache.Clear();
			_keyCacheAlternative.Clear();
		}
	}
}
