/*
 * Keeps the player's best result for one workshop level in PersistentData under three keys built
 * from the item id. The id itself holds the star mask and the time packed into one int, id+"F"
 * holds the funds and id+"R" the real time. The constructor loads the stored values into the
 * properties. Update uploads every new result, but overwrites the stored entry and the properties
 * only when the new result counts as better.
 */
using Client;
using UnityEngine;

namespace Pellaren.Workshop.Steam
{
    public class SteamWorkshopUserScore : IWorkshopUserScore
    {
        private readonly ulong _id;

        public Client.HighScores.LevelResult Result { get; private set; }
        public int TimeStars { get; private set; }
        public bool ChallengeA { get; private set; }
        public bool ChallengeB { get; private set; }
        public int TotalStars { get; private set; }

        public SteamWorkshopUserScore(ulong id)
        {
            _id = id;

            int timeStars;
            Client.HighScores.LevelResult result;
            bool challengeA, challengeB;

            GetLevelResult(_id, out timeStars, out challengeA, out challengeB, out result);

            Result = result;
            TimeStars = timeStars;
            ChallengeA = challengeA;
            ChallengeB = challengeB;
            // Each challenge adds one star to the time stars, so 2 time stars plus challenge A
            // give 3.
            TotalStars = timeStars + (challengeA ? 1 : 0) + (challengeB ? 1 : 0);
        }

        public Client.HighScores.LevelResult Update(int timeStars, bool challengeA, bool challengeB,
            Client.HighScores.LevelResult result)
        {
            var mask = Client.SavedData.BuildStarsMask(timeStars, challengeA, challengeB);

            // Every result is uploaded, whether or not it replaces the stored best.
            Client.HighScores.UploadScore(_id.ToString(), result, mask);

            Client.HighScores.LevelResult lastResult;
            int lastTimeStars;
            bool lastChallengeA, lastChallengeB;
            var lastMask = GetLevelResult(_id, out lastTimeStars, out lastChallengeA, out lastChallengeB, out lastResult);

            if ((lastMask < (mask & 7)) || (lastMask == (mask & 7) && lastResult.Time > result.Time) || (mask & 7) == 5) // mask & 7: Need one star at least and ignore custom flag
            {
                // Stored zeros are skipped so that an unset value cannot win the minimum; funds
                // keep the larger of the two.
                if (lastResult.Time > 0) result.Time = Mathf.Min(result.Time, lastResult.Time);
                if (lastResult.Realtime > 0) result.Realtime = Mathf.Min(result.Realtime, lastResult.Realtime);
                result.Funds = Mathf.Max(result.Funds, lastResult.Funds);

                // Packs the mask above the low 16 bits of the time: mask 3 with time 1234 gives 3
                // << 16 | 1234 = 197842, which GetLevelResult splits back with & 0xFFFF and >> 16.
                var r = mask << 16 | result.Time;

                Client.PersistentData.SetInt(_id.ToString(), r);
                Client.PersistentData.SetInt(_id + "F", result.Funds);
                Client.PersistentData.SetInt(_id + "R", result.Realtime);

                Result = result;
                TimeStars = timeStars;
                ChallengeA = challengeA;
                ChallengeB = challengeB;
                TotalStars = timeStars + (challengeA ? 1 : 0) + (challengeB ? 1 : 0);
            }

            // Returns the merged result if it was stored, and otherwise the argument unchanged.
            return result;
        }

        private static int GetLevelResult(ulong id, out int timeStars, out bool challengeA, out bool challengeB, out Client.HighScores.LevelResult result)
        {
            var res = Client.PersistentData.GetInt(id.ToString(), 59999);
            var t = res & 0xFFFF;
            var m = res >> 16;

            result = new Client.HighScores.LevelResult
            {
                Time = t,
                Funds = Client.PersistentData.GetInt(id + "F", 0),
                Realtime = Client.PersistentData.GetInt(id + "R", 59999)
            };

            return Client.SavedData.ParseStarsMask(m, out timeStars, out challengeA, out challengeB);
        }
    }
}
