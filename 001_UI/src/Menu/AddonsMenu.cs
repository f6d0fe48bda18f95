/*
 * Builds the add-on list menu and reacts to its buttons. Show rebuilds one AddonsMenuItem per
 * shipped entry in _items. Each entry is wired to OnRunClick when the pack's info file exists on
 * disk, and to OnBuyClick otherwise. OnRunClick opens the LevelSelector scene for that pack.
 * OnBuyClick opens the store page for the current Environment.Id. NewAddonsCount compares the
 * number of uninstalled shipped packs with a count saved in PlayerPrefs, so it reports a number
 * only when that set has changed. Update lets a gamepad move the selection through _instances,
 * confirm an entry or close the menu.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UI.Gamepad;
using UnityEngine;
using UnityEngine.SceneManagement;
using Pellaren.Workshop;
namespace Menu
{
	using static Pellaren.Vendors;

	public class AddonsMenu : MonoBehaviour
	{
		/// <summary>
		/// Inspector-edited description of one add-on pack; Key names the bundle folder and title
		/// text, Shipped controls whether it is listed at all.
		/// </summary>
		[Serializable]
		public struct AddonItem
		{
			public Sprite Icon;

			public string Key;

			public int NumLevels;

			public string UrlSteam;

			public string UrlEpic;

			public string UrlGog;

			public string UrlHumble;

			public bool Shipped;
		}

		[SerializeField]
		private AddonsMenuItem _itemPrefab;

		[SerializeField]
		private Transform _container;

		[SerializeField]
		private AddonItem[] _items;

		[SerializeField]
		private AudioSource _audioSource;

		[SerializeField]
		private AudioClip _click;

		/// <summary>
		/// Set on the first run click so repeated clicks don't queue more scene loads; it is never
		/// cleared here, so it only resets when a new instance starts.
		/// </summary>
		private bool _loadingGame;

		/// <summary>
		/// Static, so it keeps its value across the scene load started in OnRunClick; only
		/// OnCloseClick sets it back to false.
		/// </summary>
		public static bool WasVisible;

		/// <summary>
		/// Entries built by the last Show, in display order; Update indexes into this list, not
		/// into _items.
		/// </summary>
		private List<AddonsMenuItem> _instances = new List<AddonsMenuItem>();

		public bool Visible => gameObject.activeSelf;

		private void OnRunClick(string key)
		{
			WasVisible = true;
			if (!_loadingGame)
			{
				_audioSource.PlayOneShot(_click);
				_loadingGame = true;
				LevelSelector.DLCName = key;
				SceneManager.LoadSceneAsync("LevelSelector");
			}
		}

		private void OnBuyClick(string key)
		{
			// Linear search by Key; the break stops after the first match, so a duplicate key
			// opens the first matching item's page only.
			for (int i = 0; i < _items.Length; i++)
			{
				AddonItem addonItem = _items[i];
				if (addonItem.Key != key)
				{
					continue;
				}
				if ("Steam" == Environment.Id)
				{
					Environment.ShowWebPage(addonItem.UrlSteam, false);
				}
				else if ("Gog" == Environment.Id)
				{
					Environment.ShowWebPage(addonItem.UrlGog, false);
				}
				else if ("Humble" == Environment.Id)
				{
					Environment.ShowWebPage(addonItem.UrlHumble, false);
				}
				else if ("Epic" == Environment.Id)
				{
					Environment.ShowWebPage(addonItem.UrlEpic, false);
				}
				else
				{
					// Any Environment.Id not listed above falls through to this fixed page.
					Environment.ShowWebPage("http://game-studio.example/", false);
				}
				break;
			}
		}

		public void OnCloseClick()
		{
			WasVisible = false;
			gameObject.SetActive(false);
		}

		public void Show()
		{
			// Stores the current count before showing, so the badge reads zero on later checks
			// until the set of uninstalled packs changes. The stored count is cleared first, so the
			// property gives the real count and not zero.
			PlayerPrefs.DeleteKey("NewAddonsCount");
			PlayerPrefs.SetInt("NewAddonsCount", NewAddonsCount);
			gameObject.SetActive(true);
			// Children are removed back to front so the remaining indices stay valid while
			// destroying.
			for (int child = _container.childCount - 1; child >= 0; child--)
			{
				UnityEngine.Object.Destroy(_container.GetChild(child).gameObject);
			}
			_instances.Clear();
			for (int i = 0; i < _items.Length; i++)
			{
				AddonItem addonItem = _items[i];
				if (!addonItem.Shipped)
				{
					continue;
				}
				AddonsMenuItem entry = UnityEngine.Object.Instantiate<GameObject>(_itemPrefab.gameObject).GetComponent<AddonsMenuItem>();
				entry.gameObject.SetActive(true);
				entry.transform.SetParent(_container, worldPositionStays: false);
				// A pack counts as bought when BundleRoot/<Key>s1/info exists; for key "x" that is
				// BundleRoot/xs1/info, and NewAddonsCount uses the same test.
				if (File.Exists(Path.Combine(Path.Combine(LevelSelector.BundleRoot, addonItem.Key + "s1"), "info")))
				{
					entry.Setup(addonItem.Key, addonItem.NumLevels, addonItem.Icon, bought: true, OnRunClick);
				}
				else
				{
					entry.Setup(addonItem.Key, addonItem.NumLevels, addonItem.Icon, bought: false, OnBuyClick);
				}
				if (GamepadInfo.IsAlive)
				{
					// i indexes _items, so when _items[0] isn't shipped no entry is selected here,
					// and Update then falls back to index 0.
					entry.Selected = i == 0;
				}
				_instances.Add(entry);
			}
		}

		public int NewAddonsCount
		{
			get
			{
				int count = 0;
				for (int i = 0; i < _items.Length; i++)
				{
					AddonItem addonItem = _items[i];
					// Counts shipped packs without the info file; with three such packs and
					// nothing stored (-1) the result is 3.
					if (addonItem.Shipped && !File.Exists(Path.Combine(Path.Combine(LevelSelector.BundleRoot, addonItem.Key + "s1"), "info")))
					{
						count++;
					}
				}
				// After Show stores 3, a later read also gives 3 and returns 0; installing one
				// pack gives 2, which differs from 3, so 2 is returned.
				if (PlayerPrefs.GetInt("NewAddonsCount", -1) == count)
				{
					count = 0;
				}
				return count;
			}
		}

		private void Update()
		{
			global::Rewired.Player player = GamepadInfo.Player;
			if (player == null || !GamepadInfo.IsAlive)
			{
				return;
			}
			// When no entry reports itself selected, navigation starts from index 0.
			int selected = 0;
			for (int i = 0; i < _instances.Count; i++)
			{
				if (_instances[i].Selected)
				{
					selected = i;
					break;
				}
			}
			if (player.GetButtonRepeating("SelectUp"))
			{
				// Adding Count before the modulo wraps upward: with 4 entries at index 0, (0 - 1 +
				// 4) % 4 = 3.
				selected = (selected - 1 + _instances.Count) % _instances.Count;
			}
			if (player.GetButtonRepeating("SelectDown"))
			{
				selected = (selected + 1) % _instances.Count;
			}
			if (player.GetButtonDown("Confirm"))
			{
				_instances[selected].OnClick();
			}
			if (player.GetButtonDown("Cancel"))
			{
				OnCloseClick();
			}
			// Reapplied every frame so exactly one entry holds the selection and its gamepad hint,
			// even after a mouse click moves focus.
			for (int j = 0; j < _instances.Count; j++)
			{
				_instances[j].Selected = j == selected;
			}
		}
	}
}
