// Stand-in for Steamworks.NET's SteamUser, SteamUtils, SteamFriends, SteamUserStats and
// SteamRemoteStorage, answering from the local state in SteamStandIn.DataFolder (see SteamStandIn.cs).
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Steamworks
{
    public static class SteamUser
    {
        public static CSteamID GetSteamID() { return new CSteamID(Local.User.SteamId); }
    }

    public static class SteamUtils
    {
        public static AppId_t GetAppID() { return new AppId_t(480); }
        public static string GetSteamUILanguage() { return SteamStandIn.UILanguage; }
    }

    public static class SteamFriends
    {
        public static void ActivateGameOverlayToWebPage(string url,
            EActivateGameOverlayToWebPageMode mode = EActivateGameOverlayToWebPageMode.k_EActivateGameOverlayToWebPageMode_Default)
        {
            SteamStandIn.LastOverlayPage = url;
        }

        /// <summary>False when the name is known now; true when it follows in a PersonaStateChange_t.</summary>
        public static bool RequestUserInformation(CSteamID id, bool requireNameOnly)
        {
            if (KnownName(id.m_SteamID) != null) return false;
            Dispatcher.Post(new PersonaStateChange_t { m_ulSteamID = id.m_SteamID });
            return true;
        }

        public static string GetFriendPersonaName(CSteamID id)
        {
            return KnownName(id.m_SteamID) ?? "[unknown]";
        }

        /// <summary>The local user, and the authors of items in the local workshop, are known by name.</summary>
        private static string KnownName(ulong id)
        {
            if (id == Local.User.SteamId) return Local.User.PersonaName;
            return Local.Workshop.Items.Where(i => i.Owner == id).Select(i => i.OwnerName).FirstOrDefault();
        }
    }

    /// <summary>Any stat name is a stat; Set changes the client's copy and StoreStats writes it.</summary>
    public static class SteamUserStats
    {
        public static bool RequestCurrentStats()
        {
            Dispatcher.Post(new UserStatsReceived_t { m_eResult = EResult.k_EResultOK });
            return true;
        }

        public static bool GetStat(string name, out int data)
        {
            Local.Stats.Stats.TryGetValue(name, out data);
            return true;
        }

        public static bool SetStat(string name, int data)
        {
            Local.Stats.Stats[name] = data;
            return true;
        }

        public static bool GetAchievement(string name, out bool achieved)
        {
            achieved = Local.Stats.Achievements.Contains(name);
            return true;
        }

        public static bool SetAchievement(string name)
        {
            Local.Stats.Achievements.Add(name);
            return true;
        }

        public static bool ResetAllStats(bool achievementsToo)
        {
            Local.Stats.Stats.Clear();
            if (achievementsToo) Local.Stats.Achievements.Clear();
            return true;
        }

        public static bool StoreStats()
        {
            Local.Save("stats.json", Local.Stats);
            Dispatcher.Post(new UserStatsStored_t { m_eResult = EResult.k_EResultOK });
            return true;
        }
    }

    /// <summary>Files live in the folder remote/ of the data folder; a write stream lands on Close.</summary>
    public static class SteamRemoteStorage
    {
        private static readonly Dictionary<ulong, KeyValuePair<string, MemoryStream>> Streams =
            new Dictionary<ulong, KeyValuePair<string, MemoryStream>>();

        private static string PathOf(string name) { return Path.Combine(Local.Folder("remote"), name); }

        public static bool FileExists(string name) { return File.Exists(PathOf(name)); }

        public static int FileRead(string name, byte[] data, int cubDataToRead)
        {
            if (!FileExists(name)) return 0;
            using (var f = File.OpenRead(PathOf(name)))
            {
                int total = 0, n;
                while (total < cubDataToRead && (n = f.Read(data, total, cubDataToRead - total)) > 0) total += n;
                return total;
            }
        }

        public static UGCFileWriteStreamHandle_t FileWriteStreamOpen(string name)
        {
            var h = Local.NextHandle();
            Streams[h] = new KeyValuePair<string, MemoryStream>(name, new MemoryStream());
            return new UGCFileWriteStreamHandle_t(h);
        }

        public static bool FileWriteStreamWriteChunk(UGCFileWriteStreamHandle_t handle, byte[] data, int cubData)
        {
            if (!Streams.TryGetValue(handle.m_UGCFileWriteStreamHandle, out var s)) return false;
            s.Value.Write(data, 0, cubData);
            return true;
        }

        public static bool FileWriteStreamClose(UGCFileWriteStreamHandle_t handle)
        {
            if (!Streams.Remove(handle.m_UGCFileWriteStreamHandle, out var s)) return false;
            var path = PathOf(s.Key);
            File.WriteAllBytes(path + ".tmp", s.Value.ToArray());
            File.Move(path + ".tmp", path, true);
            return true;
        }
    }
}
