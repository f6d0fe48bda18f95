/*
 * Reacts to the level's Won flag turning true by scoring the run and recording it. It derives time
 * stars from the level time and adds one star per achieved challenge. It saves progress or a
 * workshop user score and shows the victory screen. Then it updates achievement statistics and,
 * outside the editor, sends a level-complete analytics event. The static Game, LevelLoader,
 * UserStat and HighScores state must already describe the finished level when the flag flips.
 */
using System.Linq;
using Client;
using Hull.Types;
using Replicator.Implementation.Model;
using Replicator.Implementation.View;
using Server;
using Shared.Model;
using UnityEngine;
using UnityEngine.Analytics;
using Pellaren;

namespace UI.ViewControllers
{
    public class VictoryScreenShowerVC : TypedBindedComponent<TVModel, ModelProperty<bool>>
    {
        /// <summary>
        /// Victory screen that receives every value gathered in PropertyChanged; it is set in the
        /// Unity inspector.
        /// </summary>
        [SerializeField]
        VictoryScreenVC _screen;

        void Awake()
        {
            // The binding is pointed at the Won property only when a Game instance exists;
            // otherwise PropertyName keeps whatever value it already had.
            if (Game.Instantinated)
                PropertyName = Game.Model.GeneralModel.Won.Name;
        }

        protected override void PropertyChanged(ModelProperty<bool> won, TVModel model)
        {
            // A change to false, such as a reset, does nothing; only a true value starts the
            // victory flow.
            if (won.V)
            {
                // hist stays null and rank stays the local result unless a high-score submission
                // or workshop update below replaces them.
                HighScores.LevelHisto hist = null;
                var result = new HighScores.LevelResult
                {
                    Time = Mathf.FloorToInt(model.GeneralModel.LevelTime),
                    Funds = model.GeneralModel.Money,
                    Realtime = Mathf.FloorToInt(Time.realtimeSinceStartup - Game.Instance.LevelStartTime)
                };
                HighScores.LevelResult rank = result;
                int starsCount;
                // Thresholds are tested from best to worst. With Time3Stars 60, Time2Stars 90 and
                // Time1Star 120, a Time of 75 fails the first test and passes the second, giving 2
                // stars. A Time over 120 gives 0.
                if (result.Time <= model.GeneralModel.Time3Stars.V) {
                    starsCount = 3;
                }
                else if (result.Time <= model.GeneralModel.Time2Stars.V) {
                    starsCount = 2;
                }
                else if (result.Time <= model.GeneralModel.Time1Star.V) {
                    starsCount = 1;
                }
                else {
                    starsCount = 0;
                }
                var ca = model.GeneralModel.ChallengeA;
                var cb = model.GeneralModel.ChallengeB;
                // Ranges from 0 to 5: up to 3 time stars plus one for each achieved challenge.
                var totalStars = starsCount + (ca.Achieved.V ? 1 : 0) + (cb.Achieved.V ? 1 : 0);
                // Progress is recorded unless the level is both an editor level and a preview.
                if (!LevelLoader.CurrentParameters.IsEditor || !LevelLoader.CurrentParameters.IsPreview) {
                    ulong wsId = LevelLoader.CurrentParameters.WorkshopId;
                    // A workshop id of 0 marks a built-in level tracked in local saved data. Any
                    // other id is a workshop level.
                    if (wsId == 0) {
                        var savedData = SavedData.Load("SavedData.Default");
                        // Stored stars are overwritten only when this run's total is at least the
                        // saved total, so a worse run keeps the earlier record. Unlocking the next
                        // level and committing happen on every pass through this branch.
                        if (totalStars >= savedData.GetTotalStarsCount(LevelLoader.CurrentParameters.Bundle,
                                                                       LevelLoader.CurrentParameters.LevelIndex)) {
                            savedData.SetStarsAmount(LevelLoader.CurrentParameters.Bundle,
                                                                LevelLoader.CurrentParameters.LevelIndex,
                                                                starsCount,
                                                                ca.Achieved.V,
                                                                cb.Achieved.V);
                        }
                        savedData.SetAvailableNext(LevelLoader.CurrentParameters.Bundle,
                                                                 LevelLoader.CurrentParameters.LevelIndex);
                        savedData.Commit("SavedData.Default");

                        // Only a perfect run (3 time stars and both challenges) is submitted to
                        // the high-score table and fetches a histogram for the level.
                        if (totalStars == 5) {
                            rank = HighScores.SendResult(result,
                                                         SavedData.BuildStarsMask(starsCount,
                                                                                  ca.Achieved.V,
                                                                                  cb.Achieved.V));
                            hist =
                                HighScores.GetHistogram(HighScores.GetLevelId(LevelLoader.CurrentParameters.Bundle,
                                                                              LevelLoader.CurrentParameters
                                                                                  .LevelIndex));
                        }
                    }
                    else {
                        // First throws InvalidOperationException if no loaded workshop object has
                        // this id.
                        rank = Vendors.Workshop.WorkshopObjects.First(l => l.Id == wsId).UserScore.Update(
                            starsCount,
                            ca.Achieved.V,
                            cb.Achieved.V,
                            result);
                        // Workshop histograms are keyed by the numeric workshop id rendered as a
                        // string.
                        hist = HighScores.GetHistogram(wsId.ToString());
                    }
                }

                _screen.Show(VictoryScreenVC.Mode.Victory,
                             LevelLoader.CurrentParameters.Name,
                             starsCount,
                             ca.Type.V,
                             ca.Argument.V,
                             ca.Progress.V,
                             ca.Achieved.V,
                             cb.Type.V,
                             cb.Argument.V,
                             cb.Progress.V,
                             cb.Achieved.V,
                             model.GeneralModel.Time3Stars.V,
                             model.GeneralModel.Time2Stars.V,
                             model.GeneralModel.Time1Star.V,
                             hist,
                             result,
                             rank,
                             LevelLoader.CurrentParameters.WorkshopId,
                             null,
                             LevelLoader.CurrentParameters.Author);
                // Hides any open tooltip so it does not sit over the victory screen.
                Game.GameCanvasVC.TooltipVC.Hide(null, true);

                // Runs after the screen is shown and reads the same UserStat and model state,
                // using the combined star total.
                CheckAchievements(totalStars);

                // Editor levels are excluded from analytics even when progress was saved above.
                if (!LevelLoader.CurrentParameters.IsEditor) {
                    var levelName = LevelLoader.CurrentParameters.AnalyticsName;
                    var details = new System.Collections.Generic.Dictionary<string, object>();
                    details.Add("stars", totalStars);
                    details.Add("time", result.Time);
                    details.Add("funds", result.Funds);
                    details.Add("realtime", result.Realtime);
                    AnalyticsEvent.LevelComplete(levelName,details);
                }
            }
        }

        /// <summary>
        /// Turns end-of-level model state and the run's UserStat flags into stat increases and
        /// unlocked achievements. totalStars is the 0 to 5 value from PropertyChanged.
        /// </summary>
        void CheckAchievements(int totalStars)
        {
            bool hasGoldenCup = totalStars == 5;

            // Counts rail tiles whose direction mask is not Empty, i.e. tiles with track on them.
            UserStat.IncreaseTo(UserStat.Stat.TrackTilesAtFinish,
                          Game.Model.RailsModel.Rails.Count(r => r != DirectionMask.Empty));
            UserStat.IncreaseTo(UserStat.Stat.BridgesAtFinish, UserStat.BridgesBuilt);
            UserStat.IncreaseTo(UserStat.Stat.SimTrains, UserStat.MaxSimultaneouslyRunningTrains);

            if (!UserStat.Paused)
            {
                UserStat.SetAchievement(UserStat.Achievement.AchievementNonStop);
            }

            if (UserStat.Building100KDestroyed)
                UserStat.SetAchievement(UserStat.Achievement.AchievementLuckyVandal);

            // Exactly one train that is not broken must remain.
            if (Game.Model.TrainsModel.Trains.Count(t => t.Value.IsBroken.V == false) == 1)
                UserStat.SetAchievement(UserStat.Achievement.AchievementHighlander);

            // A golden cup is a 5-star finish. The three speed achievements compare LevelSpeed
            // exactly to 1, 2 and 4, so at most one of them matches.
            if (hasGoldenCup)
            {
                if (UserStat.LevelSpeed == 1.0f)
                {
                    UserStat.SetAchievement(UserStat.Achievement.AchievementTheTortoise);
                }

                if (UserStat.LevelSpeed == 2.0f)
                {
                    UserStat.SetAchievement(UserStat.Achievement.AchievementTheHare);
                }

                if (UserStat.LevelSpeed == 4.0f)
                {
                    UserStat.SetAchievement(UserStat.Achievement.AchievementTheHareWithAnEspresso);
                }

                var generalModel = Game.Model.GeneralModel;
                // Fires when the finish came within 6 seconds of the smallest star threshold, and
                // the last delivered train was not one the player controlled. With thresholds
                // 120/90/60 and LevelTime 55, 55 + 6 = 61 >= 60 passes.
                if (generalModel.LevelTime + 6.0f >= Mathf.Min(generalModel.Time1Star.V,
                                                               generalModel.Time2Stars.V,
                                                               generalModel.Time3Stars.V) &&
                    !UserStat.TrainControlled.Contains(UserStat.LastTrainDelivered))
                {
                    UserStat.SetAchievement(UserStat.Achievement.AchievementAtTheLastMoment);
                }
            }

            // Any tunnel whose recorded direction set is empty triggers this one.
            if (UserStat.TunnelDirections.Any(d => d.Value == DirectionMask.Empty))
            {
                UserStat.SetAchievement(UserStat.Achievement.AchievementSquander);
            }

            // A non-empty mask that becomes Empty after removing its first direction has exactly
            // one direction.
            if (UserStat.TunnelDirections.Any(d => d.Value != DirectionMask.Empty &&
                                                   d.Value.Without(d.Value.FirstDirection) == DirectionMask.Empty))
            {
                UserStat.SetAchievement(UserStat.Achievement.AchievementOneWay);
            }

            if (!UserStat.PartialLoaded)
            {
                UserStat.SetAchievement(UserStat.Achievement.AchievementToTheEyeballs);
            }

            // Requires no removed objects, and is not granted for bundle "s1" or for workshop
            // levels.
            if (!UserStat.ObjectRemoved &&
                LevelLoader.CurrentParameters.Bundle != "s1" &&
                LevelLoader.CurrentParameters.WorkshopId == 0)
            {
                UserStat.SetAchievement(UserStat.Achievement.AchievementJewelryAccuracy);
            }
            if (!UserStat.AllProductionIdle)
            {
                UserStat.SetAchievement(UserStat.Achievement.AchievementWithoutALunchBreak);
            }

            if (UserStat.FirstArrivedLast && UserStat.FirstTrainArriveCount == 1)
            {
                UserStat.SetAchievement(UserStat.Achievement.AchievementForgotten);
            }

            var ca = Game.Model.GeneralModel.ChallengeA;
            var cb = Game.Model.GeneralModel.ChallengeB;

            // Counts unachieved challenges, 0 to 2. The stat is only touched when at least one
            // failed.
            int failedTasks = (ca.Achieved.V ? 0 : 1)
                              + (cb.Achieved.V ? 0 : 1);

            if (failedTasks > 0)
            {
                UserStat.Add(UserStat.Stat.StarTasksFailed, failedTasks);
            }

            UserStat.Add(UserStat.Stat.TileTraveled, UserStat.TilesTraveled);
            UserStat.Add(UserStat.Stat.ResourceProduced, UserStat.ResourcesProduced);

            // totalStars of 0 means no time star and neither challenge achieved.
            if (totalStars == 0)
            {
                UserStat.SetAchievement(UserStat.Achievement.AchievementNoStars);
            }

            if (UserStat.FrozenAndBoosted)
            {
                UserStat.SetAchievement(UserStat.Achievement.AchievementTimeFreezeAndBooster);
            }

            // Any positive remaining freeze time at the moment of winning counts as finishing
            // while frozen.
            if (Game.Model.GeneralModel.TimeFrozen.V > 0)
            {
                UserStat.SetAchievement(UserStat.Achievement.AchievementFinishWhileFrozen);
            }

            // The achievement is granted once if the level has at least one booster production and
            // none was used. The break stops after the first booster found.
            foreach (var p in Game.Model.LevelObjectsModel.Productions)
            {
                string id = p.Key;
                var o = Game.Model.LevelObjectsModel.Objects[id];
                if (Game.Controller.Configuration.ProductionObjectParameters[o.PrefabId.V]
                        .SpecialMechanics == ProductionObjectSpecialMechanics.Booster &&
                    !UserStat.BoosterUsed)
                {
                    UserStat.SetAchievement(UserStat.Achievement.AchievementDoNotUseBooster);
                    break;
                }
            }

            // Same scan as above for time-freeze productions, checked against FreezerUsed.
            foreach (var p in Game.Model.LevelObjectsModel.Productions)
            {
                string id = p.Key;
                var o = Game.Model.LevelObjectsModel.Objects[id];
                if (Game.Controller.Configuration.ProductionObjectParameters[o.PrefabId.V]
                        .SpecialMechanics == ProductionObjectSpecialMechanics.TimeFreeze && !UserStat.FreezerUsed)
                {
                    UserStat.SetAchievement(UserStat.Achievement.AchievementDoNotUseTimeFreeze);
                    break;
                }
            }
        }

    }
}
