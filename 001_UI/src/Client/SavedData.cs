/*
 * Holds player progress, unlocked levels and star records per bundle and level, stored as JSON
 * under a PersistentData slot. Load parses the slot or falls back to Create, then adds any missing
 * starting levels. Mutators such as SetStarsAmount and SetAvailable only change the in-memory
 * lists, so Commit has to follow to persist them. Star results are packed into one int per level
 * by BuildStarsMask and unpacked by ParseStarsMask.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Shared.Model;

using UnityEngine;
using Menu;
using World;

namespace Client
{
	[Serializable]
	public struct SavedData
	{
		/// <summary>
		/// Resets the last-level PlayerPrefs and returns fresh data with level 0 of s1 and dlc1s1
		/// unlocked and no stars. It does not write the slot; Reset does.
		/// </summary>
		public static SavedData Create()
		{
			PlayerPrefs.SetFloat("LastLevel", 0);
			PlayerPrefs.SetFloat("LastLevel:dlc1", 0);
			PlayerPrefs.Save();
			return new SavedData
			{
				AvailableLevels = new List<LevelIndex>(new[]
				{
					new LevelIndex{ Bundle = "s1", Index = 0 },
					new LevelIndex{ Bundle = "dlc1s1", Index = 0 }
				}),
				StarsData = new List<LevelStarsAmount>()
			};
		}

		public static SavedData Load(string slot = "SavedData.Default")
		{
			var data = PersistentData.GetString(slot, "");
			SavedData save;
			// An absent slot reads as the empty default, which starts fresh data without
			// committing it.
			if (data == "")
			{
				save = Create();
			}
			else
			{
				try
				{
					save = JsonUtility.FromJson<SavedData>(data);
				}
				catch
				{
					// Unparseable JSON returns fresh data at once, skipping the additions below,
					// and leaves the unparsed string in the slot.
					return Create();
				}
			}

			// For those who had completed dlc1 before patch
			if (save.AvailableLevels.All(l => l.Bundle != "s1"))
			{
				// Index stays 0, so the bundle's first level unlocks. Each missing bundle commits
				// straight away, so one load can write the slot several times.
				save.AvailableLevels.Add(new LevelIndex { Bundle = "s1" });
				save.Commit(slot);
			}
			if (save.AvailableLevels.All(l => l.Bundle != "dlc1s1"))
			{
				save.AvailableLevels.Add(new LevelIndex { Bundle = "dlc1s1" });
				save.Commit(slot);
			}
			if (save.AvailableLevels.All(l => l.Bundle != "dlc2s1"))
			{
				save.AvailableLevels.Add(new LevelIndex { Bundle = "dlc2s1" });
				save.Commit(slot);
			}
			if (save.AvailableLevels.All(l => l.Bundle != "ugc1s1"))
			{
				save.AvailableLevels.Add(new LevelIndex { Bundle = "ugc1s1" });
				save.Commit(slot);
			}
			if (save.AvailableLevels.All(l => l.Bundle != "ugc2s1"))
			{
				save.AvailableLevels.Add(new LevelIndex { Bundle = "ugc2s1" });
				save.Commit(slot);
			}
			if (save.AvailableLevels.All(l => l.Bundle != "ugc3s1"))
			{
				save.AvailableLevels.Add(new LevelIndex { Bundle = "ugc3s1" });
				save.Commit(slot);
			}
			if (save.AvailableLevels.All(l => l.Bundle != "ugc4s1"))
			{
				save.AvailableLevels.Add(new LevelIndex { Bundle = "ugc4s1" });
				save.Commit(slot);
			}
			if (save.AvailableLevels.All(l => l.Bundle != "ugc5s1"))
			{
				save.AvailableLevels.Add(new LevelIndex { Bundle = "ugc5s1" });
				save.Commit(slot);
			}
			if (save.AvailableLevels.All(l => l.Bundle != "ugc6s1"))
			{
				save.AvailableLevels.Add(new LevelIndex { Bundle = "ugc6s1" });
				save.Commit(slot);
			}
			if (save.AvailableLevels.All(l => l.Bundle != "dlc3s1"))
			{
				save.AvailableLevels.Add(new LevelIndex { Bundle = "dlc3s1" });
				save.Commit(slot);
			}
			if (save.AvailableLevels.All(l => l.Bundle != "dlc4s1"))
			{
				save.AvailableLevels.Add(new LevelIndex { Bundle = "dlc4s1" });
				save.Commit(slot);
			}
			if (save.AvailableLevels.All(l => l.Bundle != "dlc5s1"))
			{
				save.AvailableLevels.Add(new LevelIndex { Bundle = "dlc5s1" });
				save.Commit(slot);
			}
			if (save.AvailableLevels.All(l => l.Bundle != "dlc6s1"))
			{
				save.AvailableLevels.Add(new LevelIndex { Bundle = "dlc6s1" });
				save.Commit(slot);
			}

			return save;
		}

		public static void Reset(string slot = "SavedData.Default")
		{
			Create().Commit(slot);
		}

		/// <summary>
		/// Serializes the public fields with JsonUtility into the slot and saves PersistentData
		/// immediately.
		/// </summary>
		public void Commit(string slot = "SavedData.Default")
		{
			string json = JsonUtility.ToJson(this);
			PersistentData.SetString(slot, json);
			PersistentData.Save();
		}

		/// <summary>
		/// Returns the total stars for a level, or -1 when no record exists.
		/// </summary>
		public int GetTotalStarsCount(string bundle, int levelIndex)
		{
			bool challengeA;
			bool challengeB;
			int timeStars;

			return GetStarsCount(bundle, levelIndex, out timeStars, out challengeA, out challengeB);
		}

		/// <summary>
		/// Bundles whose names start with "ugc", in any letter case, are tallied separately as
		/// alternative stars.
		/// </summary>
		public static bool IsAlternativeStarBundle(string bundle)
		{
			return bundle.StartsWith("ugc",
				StringComparison.InvariantCultureIgnoreCase);
		}


		/// <summary>
		///	0: 	0
		///	1: 	T
		///	2: 	T T
		///	3: 	T T T
		///	4: 	X
		///	5: 	T T T X
		///	16: 			 CHA
		///	17: T 			 CHA
		///	18: T T			 CHA
		///	19: T T T		 CHA
		///	20: X			 CHA
		///	21: T T T X		 CHA
		///	32: 		 		CHB
		///	33: T 			CHB
		///	34: T T			CHB
		///	35: T T T		CHB
		///	36: X			CHB
		///	37: T T T X		CHB
		///	48: 		CHA CHB
		///	49: T 		CHA CHB
		///	50: T T		CHA CHB
		///	51: T T T	CHA CHB
		///	52: X		CHA CHB
		///	53: T T T X	CHA CHB
		/// </summary>
		public int GetStarsCount(string bundle, int levelIndex, out int timeStars, out bool challengeA, out bool challengeB)
		{
			// The first record matching both bundle and index wins. With no record, the outs are
			// zeroed and -1 is returned.
			foreach (var data in StarsData)
			{
				if (data.Bundle == bundle && data.Index == levelIndex)
				{
					return ParseStarsMask(data.Value, out timeStars, out challengeA, out challengeB);
				}
			}
			challengeA = false;
			challengeB = false;
			timeStars = 0;
			return -1;
		}


		public void SetStarsAmount(string bundle, int levelIndex, int timeStars, bool challengeA, bool challengeB)
		{
			int mask = BuildStarsMask(timeStars, challengeA, challengeB);

			for (int i = 0; i < StarsData.Count; i++)
			{
				// Indexing a list of structs returns a copy, so the edited copy has to be stored
				// back at i.
				var data = StarsData[i];
				if (data.Bundle == bundle && data.Index == levelIndex)
				{
					data.Value = mask;
					StarsData[i] = data;
					return;
				}
			}

			// With no record yet, one is appended; nothing is committed here.
			StarsData.Add(new LevelStarsAmount
			{
				Index = levelIndex,
				Bundle = bundle,
				Value = mask
			});
		}

		public bool IsAvailable(string bundle, int levelIndex)
		{
			// Contains uses the struct's field-wise equality, so Bundle and Index must both match.
			return AvailableLevels.Contains(new LevelIndex {Bundle = bundle, Index = (byte) levelIndex});
		}

		public void SetAvailable(string bundle, int levelIndex)
		{
			if (!IsAvailable(bundle, levelIndex))
				AvailableLevels.Add(new LevelIndex
				{
					Bundle = bundle, 
					Index = (byte)levelIndex
				});
		}

		public void SetAvailableNext(string bundleName, int levelIndex)
		{
			// Loads the bundle's info asset synchronously to count its levels, then unloads it a
			// frame later through a coroutine on Game.Instance. Unload(false) keeps the loaded
			// objects alive.
			AssetBundle infoBundle = AssetBundle.LoadFromFile(Path.Combine(Path.Combine(LevelSelector.BundleRoot, bundleName), "info"));
			int levelsCount = ((GameObject)infoBundle.LoadAsset(infoBundle.GetAllAssetNames()[0])).GetComponent<SeasonBundleInfo>().Levels.Length;
			Game.Instance.StartCoroutine(UnloadBundle(infoBundle));

			++levelIndex;
			if (levelIndex >= levelsCount)
			{
				// Past the last level, the trailing digit is bumped. "dlc1s1" with 5 levels and
				// levelIndex 4 becomes "dlc1s2" level 0, and a final "9" becomes "10".
				bundleName = bundleName.Substring(0, bundleName.Length - 1) + (int.Parse(bundleName.Substring(bundleName.Length - 1)) + 1);
				levelIndex = 0;
			}
			SetAvailable(bundleName, levelIndex);
		}

		System.Collections.IEnumerator UnloadBundle(AssetBundle bundle)
		{
			yield return null;
			bundle.Unload(false);
		}

		private const int STAR_LEGACY_MAX = 5;
		private const int STAR_LEGACY_MIN = 4;

		/// <summary>
		/// Bits 0-2 hold the total star count including challenges, bit 4 holds challenge A and bit
		/// 5 holds challenge B. Time stars are the total minus one for each challenge set, so mask
		/// 20 gives a total of 4, challenge A only, and 3 time stars.
		/// </summary>
		public static int ParseStarsMask(int mask, out int timeStars, out bool challengeA, out bool challengeB)
		{
			challengeA = (mask & 16) != 0;
			challengeB = (mask & 32) != 0;
			int tstars = mask & 7;
			// back compatibility
			if (tstars == STAR_LEGACY_MAX)
			{
				// A total of 5 always sets both challenges, and a total of 4 with neither bit sets
				// challenge A. Both cases leave 3 time stars.
				challengeA = challengeB = true;
			}

			if (tstars == STAR_LEGACY_MIN && !challengeA && !challengeB)
			{
				challengeA = true;
			}

			timeStars = tstars;
			if (challengeA) timeStars--;
			if (challengeB) timeStars--;
			return tstars;
		}

		public static int BuildStarsMask(int timeStars, bool challengeA, bool challengeB)
		{
			int addedA = challengeA ? 1 : 0;
			int addedB = challengeB ? 1 : 0;
			// Addition binds tighter than |, so the sum fills the low bits before the flags are
			// ORed in. For example, 3 time stars with A alone gives 4 | 16 = 20.
			return timeStars + addedA + addedB | (addedA << 4) | (addedB << 5);
		}

		/// <summary>
		/// Counts every recorded level and its total stars, split into regular and "ugc" bundles.
		/// </summary>
		public void GetTotalStarsAndLevels(out int totalStars, out int totalLevels, out int totalAltStars, out int totalAltLevels)
		{
			totalLevels = 0;
			totalStars = 0;
			totalAltLevels = 0;
			totalAltStars = 0;

			bool challengeA;
			bool challengeB;
			int timeStars;

			foreach (LevelStarsAmount item in StarsData)
			{
				int count = ParseStarsMask(item.Value, out timeStars, out challengeA, out challengeB);
				if (count >= 0)
				{
					if (!IsAlternativeStarBundle(item.Bundle))
					{
						totalStars += count;
						totalLevels++;
					} else
					{
						totalAltStars += count;
						totalAltLevels++;
					}
				}
			}
		}

		/// <summary>
		/// Public so that JsonUtility serializes them.
		/// </summary>
		public List<LevelIndex> AvailableLevels;
		public List<LevelStarsAmount> StarsData;


		[Serializable]
		public struct LevelIndex
		{
			public string Bundle;
			public int Index;
		}

		[Serializable]
		public struct LevelStarsAmount
		{
			public string Bundle;
			public int Index;
			public int Value;
		}
	}
}
