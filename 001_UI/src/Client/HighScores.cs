/*
 * Uploads level results to a score server, keeps the player's best results locally and fetches
 * per-level score histograms from the same server. SendResult builds the level id from the current
 * level parameters, calls UploadScore, then merges the result into the stored bests. UploadScore
 * fills a Score, stamps its hash and runs SendScore as a coroutine on a lazily created HighScores
 * object. Load starts UpdateHistogram, which retries every 60 seconds until one fetch succeeds,
 * fills the shared Histograms dictionary under TopLock and raises HighscoresLoaded.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text;
using UnityEngine;
using Pellaren;

namespace Client
{
	public struct GameRunParameters
	{
		/// <summary>
		/// Level to run
		/// </summary>
		public TextAsset Level;
		/// <summary>
		/// Editor mode
		/// </summary>
		public bool IsEditor;
		/// <summary>
		/// Level preview
		/// </summary>
		public bool IsPreview;

		public ulong WorkshopId;
		public Stream SavedLevel;

		public string Bundle;
		public int LevelIndex;
		/// <summary>
		/// For a non-workshop level this matches GetLevelId, e.g. Bundle "main" and LevelIndex 3
		/// give "main/3", while WorkshopId 42 gives "ws/42".
		/// </summary>
		public string AnalyticsName => WorkshopId == 0 ? Bundle + "/" + LevelIndex : "ws/" + WorkshopId;

		public string Name;
		public string Info;

		public bool SuppressStars;

		public string Author;
	}

	public class HighScores : MonoBehaviour
	{
		[Serializable]
		public class ChartJson
		{
			public LevelHisto[] Levels;
		}

		[Serializable]
		public class LevelHisto
		{
			public string Level;
			public long[] TimeHisto;
			public long[] FundsHisto;
			public long[] RealtimeHisto;
			public long Mintime;
			public long Maxtime;
			public long Minfunds;
			public long Maxfunds;
			public long Minrealtime;
			public long Maxrealtime;
		}

		public struct LevelResult
		{
			public int Time;
			public int Funds;
			public int Realtime;
		}

		private const string URL = "http://scores.backend.example:8080/";
		// Discord application id (placeholder)
		private const long DiscordApplicationId = 0;
		private static HighScores _instance;
		private static readonly Dictionary<string, LevelHisto> Histograms = new Dictionary<string, LevelHisto>();
		private static readonly object TopLock = new object();
		/// <summary>
		/// Creates a GameObject carrying this component on first use; Awake then stores the same
		/// instance and marks it to survive scene loads.
		/// </summary>
		private static HighScores Instance
		{
			get
			{
				if (_instance == null)
					_instance = new GameObject(typeof(HighScores).Name, typeof(HighScores)).GetComponent<HighScores>();
				return _instance;
			}
		}

		private static string _playerId;
		[Serializable]
		private class Score
		{
			public string ID;
			public string Level;
			public long Value;
			public long Funds;
			public long Realtime;
			public long Hash;
			public string SteamID;
			public int StarMask;

			/// <summary>
			/// Mixes the fields over 16 rounds: characters of ID and Level are picked cyclically by
			/// index modulo length, and Value, Funds and Realtime are shifted right by i%7, i%6 and
			/// i%5. For example, round 9 uses ID[9 % ID.Length], Value &gt;&gt; 2, Funds &gt;&gt; 3
			/// and Realtime &gt;&gt; 4. It reads every field, so call it last; an empty ID or Level
			/// makes the modulo throw DivideByZeroException.
			/// </summary>
			public void CalcH()
			{
				int player = ID.Length;
				int level = Level.Length;

				long h = 54821 + StarMask;

				for (int i = 0; i < 16; i++)
				{
					long p = ID[i % player];
					long l = Level[i % level];

					long v = Value >> (i % 7);
					long f = Funds >> (i % 6);
					long r = Realtime >> (i % 5);

					h = h ^ (((p ^ l) << (8)) ^ v ^ f ^ r);
				}


				Hash = h;
			}
		}

		/// <summary>
		/// Uses the cached id, then the stored one, and only then generates a new GUID, which it
		/// persists and saves at once so later sessions reuse it.
		/// </summary>
		private static string PlayerId
		{
			get
			{
				if (string.IsNullOrEmpty(_playerId))
					_playerId = PersistentData.GetString("PlayerId", "");
				if (string.IsNullOrEmpty(_playerId))
				{
					_playerId = Guid.NewGuid().ToString("D");
					PersistentData.SetString("PlayerId", _playerId);
					PersistentData.Save();
				}
				
				return _playerId;
			}
		}

		private void Awake()
		{
			DontDestroyOnLoad(gameObject);
			_instance = this;
		}

		/// <summary>
		/// Only a successful parse ends the loop. An HTTP error or a thrown exception falls through
		/// to the 60-second real-time wait and another attempt.
		/// </summary>
		private IEnumerator UpdateHistogram()
		{
			while (true)
			{
				var www = new WWW(URL + "histo");
				yield return www;
				try
				{
					if (string.IsNullOrEmpty(www.error))
					{
						var chart = JsonUtility.FromJson<ChartJson>(www.text);
						lock (TopLock)
						{
							foreach (var lh in chart.Levels)
							{
								// Entries replace earlier ones per level; levels missing from the
								// response keep their old data.
								Histograms[lh.Level] = lh;
							}
						}
						if (HighscoresLoaded != null)
							HighscoresLoaded();
						yield break;
					}
				}
				catch (Exception e)
				{
					Debug.Log(e);
				}

				yield return new WaitForSecondsRealtime(60f);
			}
		}

		[Serializable]
		private class RequestResult
		{
			public string status;
			public bool registration_required;
		}

		[Serializable]
		private class RegisterData
		{
			public string steam_id;
			public string discord_id;
		}

		/// <summary>
		/// Waits one frame, then posts the score as ASCII JSON to "hs". If the reply asks for
		/// registration, a Discord instance is started and its current-user callback posts the
		/// Discord and Steam ids to "discord" when both are non-zero.
		/// </summary>
		private IEnumerator SendScore(Score score)
		{
			//Send score coroutine
			yield return null;
			var json = JsonUtility.ToJson(score, false);
			var req = Encoding.ASCII.GetBytes(json);
			var w = new WWW(URL + "hs", req);
			yield return w;
			var json_answer = w.text;

			var answer = JsonUtility.FromJson<RequestResult>(json_answer);
			w = null;

			if (answer != null && answer.registration_required)
			{
				var discord = new global::Discord.Discord(DiscordApplicationId, (ulong)global::Discord.CreateFlags.NoRequireDiscord);
				discord.GetUserManager().OnCurrentUserUpdate += () =>
				{
					try
					{
						var discordUserId = discord.GetUserManager().GetCurrentUser().Id;
						var steamUserId = Vendors.Workshop.CurrentUserId;
						if (discordUserId != 0 && steamUserId != 0)
						{
							var data = new RegisterData {discord_id = discordUserId.ToString(), steam_id = steamUserId.ToString()};
							var jsout = JsonUtility.ToJson(data, false);
							var dataRaw = Encoding.ASCII.GetBytes(jsout);
							w = new WWW(URL + "discord", dataRaw);
						}
						discord.Dispose();
					}
					catch (Exception e)
					{
						Debug.LogError(e);
					}

				};
				// Discord callbacks only fire when RunCallbacks is called, so it is pumped once
				// per frame until the callback has created the registration request.
				while (w == null)
				{
					if(discord != null)
						discord.RunCallbacks();
					yield return null;
				}
				yield return w;
			}
		}

		public static string GetLevelId(string bundle,int index)
		{
			return bundle+"/"+index;
		}
		
		public static LevelResult GetBest(string levelId)
		{
			var res = new LevelResult();
			// A missing time defaults to 59999, so any first run under that counts as better;
			// funds default to 0. The three values are stored under levelId, levelId+"F" and
			// levelId+"R".
			res.Time = PersistentData.GetInt(levelId, 60 * 1000 - 1);
			res.Funds = PersistentData.GetInt(levelId + "F", 0);
			res.Realtime = PersistentData.GetInt(levelId + "R", 60 * 1000 - 1);
			return res;
		}

		public static LevelHisto GetHistogram(string levelId)
		{
			lock (TopLock)
			{
				LevelHisto h;
				if (Histograms.TryGetValue(levelId, out h))
					return h;
				return null;
			}
		}

		/// <summary>
		/// Uploads every result, but stores only improvements. Each field is kept separately, so
		/// stored 30000/500/40000 (time/funds/realtime) and new 28000/400/41000 become
		/// 28000/500/40000.
		/// </summary>
		public static LevelResult SendResult(LevelResult value,int starMask)
		{
			var levelId = GetLevelId(LevelLoader.CurrentParameters.Bundle,LevelLoader.CurrentParameters.LevelIndex);
			
			//Запостим в бэк
			UploadScore(levelId, value,starMask);

			//запишем локально
			var best = GetBest(levelId);
			if (value.Time < best.Time || value.Realtime < best.Realtime || value.Funds > best.Funds)
			{
				best.Time = Mathf.Min(best.Time, value.Time);
				best.Realtime = Mathf.Min(best.Realtime, value.Realtime);
				best.Funds = Mathf.Max(best.Funds, value.Funds);
				PersistentData.SetInt(levelId, best.Time);
				PersistentData.SetInt(levelId + "F", best.Funds);
				PersistentData.SetInt(levelId + "R", best.Realtime);
				PersistentData.Save();
			}
			return best;
		}

		public static event Action HighscoresLoaded;

		public static void UploadScore(string level, LevelResult result,int starMask)
		{
			var score = new Score();
			score.Value = result.Time;
			score.Realtime = result.Realtime;
			score.Funds = result.Funds;
			score.Level = level;
			score.ID = PlayerId;
			// Outside the Steam environment the id is sent as "0".
			score.SteamID = Vendors.Environment.Id == "Steam" ? Vendors.Workshop.CurrentUserId.ToString() : "0";
			score.StarMask = starMask;
			score.CalcH();
			Instance.StartCoroutine(Instance.SendScore(score));
		}

		/// <summary>
		/// Must be called before GetHistogram can return anything other than null.
		/// </summary>
		public static void Load()
		{
			Instance.StartCoroutine(Instance.UpdateHistogram());
		}
	}
}
