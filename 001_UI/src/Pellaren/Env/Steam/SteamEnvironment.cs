/*
 * Reports stats and achievements to Steam by queueing each request and applying the whole batch
 * when the user's current stats arrive. StatIncreaseTo, StatAdd and Achieve enqueue under a shared
 * lock and request current stats only when the new entry is the only one waiting, while
 * ResetAllStats sets a flag and always requests. OnUserStatsReceived drains the three queues in
 * order, applies a pending reset and calls StoreStats, whose failure OnUserStatsStored logs. Web
 * pages open in the Steam overlay unless external opening is forced.
 */
using System.Collections.Generic;
using Steamworks;
using UnityEngine;

namespace Pellaren.Env.Steam
{
    public class SteamEnvironment : IEnvironment
    {
        /// <summary>
        /// Target values for stats that may only rise. They are applied first in each batch.
        /// </summary>
        private static readonly Queue<KeyValuePair<string, int>> IncreaseToQueue =
            new Queue<KeyValuePair<string, int>>();

        private static readonly Queue<KeyValuePair<string, int>> AddQueue =
            new Queue<KeyValuePair<string, int>>();

        private static readonly Queue<string> AchievementQueue =
            new Queue<string>();

        /// <summary>
        /// Set by ResetAllStats and cleared once the reset has run in the next successful stats
        /// callback.
        /// </summary>
        private static bool _resetAllStats;

        private static readonly object Lock = new object();

        /// <summary>
        /// Total waiting entries. A value of 1 right after an enqueue means the batch was empty, so
        /// a new stats request is needed. The reset flag is not counted.
        /// </summary>
        private static int QueueCount
        {
            get { return IncreaseToQueue.Count + AddQueue.Count + AchievementQueue.Count; }
        }

        private static Callback<UserStatsReceived_t> _personaStateChange;
        private static Callback<UserStatsStored_t> _userStatsStored;

        /// <summary>
        /// Registers both callbacks once, and only if SteamManager is already initialized when the
        /// type is first used.
        /// </summary>
        static SteamEnvironment()
        {
            if (SteamManager.Initialized)
            {
                _personaStateChange = Callback<UserStatsReceived_t>.Create(OnUserStatsReceived);
                _userStatsStored = Callback<UserStatsStored_t>.Create(OnUserStatsStored);
            }
        }

        private static void OnUserStatsStored(UserStatsStored_t param)
        {
            if (param.m_eResult != EResult.k_EResultOK)
            {
                Debug.Log("Failed to store user stats");
            }
        }

        private static void OnUserStatsReceived(UserStatsReceived_t param)
        {
            lock (Lock)
            {
                // On a failed receive nothing is dequeued, so the entries stay queued for the next
                // successful callback.
                if (param.m_eResult == EResult.k_EResultOK)
                {
                    while (IncreaseToQueue.Count > 0)
                    {
                        var kvp = IncreaseToQueue.Dequeue();
                        var currValue = 0;
                        var name = kvp.Key;
                        // A stat that GetStat does not find is dropped. Otherwise the stat only
                        // goes up: queued 5 over current 3 sets 5, and queued 2 over current 3
                        // leaves 3.
                        if (SteamUserStats.GetStat(name, out currValue))
                        {
                            if (kvp.Value > currValue)
                            {
                                SteamUserStats.SetStat(name, kvp.Value);
                            }
                        }
                    }

                    while (AddQueue.Count > 0)
                    {
                        var kvp = AddQueue.Dequeue();
                        var currValue = 0;
                        var name = kvp.Key;
                        if (SteamUserStats.GetStat(name, out currValue))
                        {
                            // Example: current 10 with delta -4 stores 6.
                            SteamUserStats.SetStat(name, currValue + kvp.Value);
                        }
                    }

                    while (AchievementQueue.Count > 0)
                    {
                        var achieved = false;
                        var name = AchievementQueue.Dequeue();
                        // Achievements already unlocked are left untouched, so repeated Achieve
                        // calls for one name change nothing.
                        if (SteamUserStats.GetAchievement(name, out achieved))
                        {
                            if (!achieved)
                            {
                                SteamUserStats.SetAchievement(name);
                            }
                        }
                    }

                    if (_resetAllStats)
                    {
                        _resetAllStats = false;
                        // The reset runs after this batch's changes, so it wipes them too. The
                        // true argument also clears achievements.
                        SteamUserStats.ResetAllStats(true);
                    }

                    // One StoreStats call commits the whole batch, and its outcome arrives in
                    // OnUserStatsStored.
                    SteamUserStats.StoreStats();
                }
                else
                {
                    Debug.Log("Failed to receive user stats: " + param.m_eResult);
                }
            }
        }

        public string Id
        {
            get { return "Steam"; }
        }

        public void ShowWebPage(string url, bool forceExternal = false)
        {
            if (forceExternal)
            {
                Application.OpenURL(url);
                return;
            }

            SteamFriends.ActivateGameOverlayToWebPage(url);
        }

        public string LocaleId
        {
            get { return SteamUtils.GetSteamUILanguage(); }
        }

        public void StatIncreaseTo(string name, int value)
        {
            if (!SteamManager.Initialized)
            {
                return;
            }

            lock (Lock)
            {
                IncreaseToQueue.Enqueue(new KeyValuePair<string, int>(name, value));
                // Later entries ride on the request already pending. An exception from the request
                // is swallowed and leaves the entry queued.
                if (QueueCount == 1)
                {
                    try
                    {
                        SteamUserStats.RequestCurrentStats();
                    }
                    catch
                    {
                    }
                }
            }
        }

        public void StatAdd(string name, int delta)
        {
            if (!SteamManager.Initialized)
            {
                return;
            }

            lock (Lock)
            {
                AddQueue.Enqueue(new KeyValuePair<string, int>(name, delta));
                if (QueueCount == 1)
                {
                    try
                    {
                        SteamUserStats.RequestCurrentStats();
                    }
                    catch
                    {
                    }
                }
            }
        }

        public void Achieve(string name)
        {
            if (!SteamManager.Initialized)
            {
                return;
            }

            lock (Lock)
            {
                AchievementQueue.Enqueue(name);
                if (QueueCount == 1)
                {
                    try
                    {
                        SteamUserStats.RequestCurrentStats();
                    }
                    catch
                    {
                    }
                }
            }
        }

        public void ResetAllStats()
        {
            if (!SteamManager.Initialized)
            {
                return;
            }

            Debug.Log("Resetting all stats");

            lock (Lock)
            {
                _resetAllStats = true;
                try
                {
                    SteamUserStats.RequestCurrentStats();
                }
                catch
                {
                }
            }
        }

        public string PromoUrl
        {
            get { return "http://rail-game.example/promo/data.json"; }
        }

        public string TrainValleyWorldUrl
        {
            get { return "https://store.steampowered.com/app/2244470/Train_Valley_World/?utm_source=trainvalleyapp&utm_medium=popup&utm_campaign=tvworldsite"; }
        }

        public string TrainValleyOriginsUrl
        {
            get
            {
                return "https://store.steampowered.com/app/3451440/Train_Valley_Origins/";
            }
        }
    }
}
