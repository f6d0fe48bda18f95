using System;
using System.IO;
using Client;
using UnityEngine;
using Xunit;

namespace GameTests
{
    public class ClientProgressTests
    {
        public ClientProgressTests() { ClientRun.Folder("progress"); }

        [Fact]
        public void StarsAreKeptAndTheNextLevelUnlocked()
        {
            // The host's season s1 (two levels).
            ClientRun.Level(bundle: "s1", index: 1);

            // Reset is called first and again at the end, so the stored progress does not leak
            // between tests.
            SavedData.Reset();
            var data = SavedData.Load();
            Assert.True(data.IsAvailable("s1", 0) && data.IsAvailable("dlc6s1", 0));
            // A level never played reads -1.
            Assert.Equal(-1, data.GetTotalStarsCount("s1", 1));
            data.SetStarsAmount("s1", 1, 2, true, false);
            data.SetAvailableNext("s1", 1);
            UnityHost.Frames(2);
            data.SetAvailableNext("s1", 0);
            data.Commit();
            UnityHost.Frames(2);

            data = SavedData.Load();
            // 2 time stars plus challenge A make 3.
            Assert.Equal(3, data.GetStarsCount("s1", 1, out int time, out bool a, out bool b));
            Assert.Equal((2, true, false), (time, a, b));
            // Level 1 is the last of s1's two levels, so unlocking after it opens s2's first
            // level.
            Assert.True(data.IsAvailable("s2", 0));
            Assert.True(data.IsAvailable("s1", 1));
            data.SetStarsAmount("s1", 1, 3, true, true);
            data.SetStarsAmount("ugc1s1", 0, 1, false, false);
            data.GetTotalStarsAndLevels(out int stars, out int levels, out int altStars, out int altLevels);
            // Level 1 now counts 3 + 1 + 1 = 5. The ugc bundle is counted apart, in the
            // alternative totals.
            Assert.Equal((5, 1, 1, 1), (stars, levels, altStars, altLevels));

            // Old saves stored 4 (three stars and challenge A) and 5 (everything).
            SavedData.ParseStarsMask(4, out time, out a, out b);
            Assert.Equal((3, true, false), (time, a, b));
            SavedData.ParseStarsMask(5, out time, out a, out b);
            Assert.Equal((3, true, true), (time, a, b));

            PersistentData.SetString("SavedData.Default", "{broken");
            data = SavedData.Load();
            Assert.Empty(data.StarsData);
            // Unparsable saved data gives empty progress, yet first levels stay open.
            Assert.True(data.IsAvailable("s1", 0));
            SavedData.Reset();
            ClientRun.NoExceptions();
        }

        [Fact]
        public void BestResultsAreKeptLocallyAndUploadedForTheHistogram()
        {
            // The process id keeps the file apart for concurrent runs.
            string kept = Path.Combine(Path.GetTempPath(), "tclient-scores-" + Environment.ProcessId + ".json");
            File.Delete(kept);
            using var server = new ScoreServer.ScoreBackend(0, kept);
            server.Start();
            string map = "scores.backend.example:8080=127.0.0.1:" + server.Port;
            Environment.SetEnvironmentVariable("GAME_HOST_MAP", map);
            // The engine reads the variable once; a later server port is mapped the same way.
            UnityHost.MapHost("scores.backend.example:8080", "127.0.0.1:" + server.Port);
            ClientRun.Level(bundle: "hs" + server.Port, index: 7);
            string id = HighScores.GetLevelId("hs" + server.Port, 7);
            Assert.Equal(59999, HighScores.GetBest(id).Time);

            var best = HighScores.SendResult(new HighScores.LevelResult { Time = 100, Funds = 500, Realtime = 120 }, 51);
            Assert.Equal((100, 500, 120), (best.Time, best.Funds, best.Realtime));
            best = HighScores.SendResult(new HighScores.LevelResult { Time = 150, Funds = 900, Realtime = 90 }, 51);
            // Each field keeps its own best: lowest time and realtime, highest funds.
            Assert.Equal((100, 900, 90), (best.Time, best.Funds, best.Realtime));
            Assert.Equal(900, HighScores.GetBest(id).Funds);

            // Both scores arrive; the server asks the Steam player to link Discord, and the game does.
            Assert.True(ClientRun.Until(() => File.Exists(kept) && File.ReadAllText(kept).Contains(":900") && File.ReadAllText(kept).Contains("\"" + Discord.DiscordStandIn.CurrentUserId + "\"")));
            HighScores.Load();
            Assert.True(ClientRun.Until(() => HighScores.GetHistogram(id) != null));
            var histo = HighScores.GetHistogram(id);
            Assert.Equal((100, 900, 90), (histo.Mintime, histo.Maxfunds, histo.Minrealtime));
            ClientRun.NoExceptions();
        }

        [Fact]
        public void SettingsReachEveryHolderUnderTheirOwnNames()
        {
            PersistentData.SetFloat("Options:InterfaceScale", 1.25f);
            PersistentData.SetInt("ClientTests:Int", 7);
            PersistentData.SetString("ClientTests:String", "seven");
            PersistentData.Save();
            // The settings screens read these keys straight from PlayerPrefs.
            Assert.Equal(1.25f, PlayerPrefs.GetFloat("Options:InterfaceScale", 0));
            Assert.Equal(7, PlayerPrefs.GetInt("ClientTests:Int", 0));
            Assert.Equal("seven", PersistentData.GetString("ClientTests:String", ""));
            Assert.Equal(1.25f, PersistentData.GetFloat("Options:InterfaceScale", 0));
            // A key of another type reads as absent.
            Assert.Equal(-1, PersistentData.GetInt("ClientTests:String", -1));

            PersistentData.Delete("ClientTests:Int");
            PersistentData.Delete("Options:InterfaceScale");
            Assert.Equal(-1, PersistentData.GetInt("ClientTests:Int", -1));
            // Delete also removes the key from PlayerPrefs.
            Assert.Equal(-5, PlayerPrefs.GetInt("ClientTests:Int", -5));

            // A value only an older install kept in PlayerPrefs is found, and copied on when the store needs it.
            PlayerPrefs.SetInt("ClientTests:Old", 3);
            // Read before the lookup, since the final value depends on whether the store takes the
            // old value.
            bool sync = PersistentData.SynchronizationRequired;
            Assert.Equal(3, PersistentData.GetInt("ClientTests:Old", 0));
            PlayerPrefs.DeleteKey("ClientTests:Old");
            Assert.Equal(sync ? 3 : 0, PersistentData.GetInt("ClientTests:Old", 0));
        }
    }
}
