/*
 * Holds statistics and achievement state for a level in static fields, and forwards stat and
 * achievement reports to an external environment service. Cleanup resets every field to its
 * starting value; LevelSpeed, FirstTrainId and LastTrainDelivered go to -1. IncreaseTo, Add and
 * SetAchievement report only while Allowed holds, so workshop, editor and star-suppressed levels
 * send nothing.
 */
using System;
using System.Collections.Generic;

using Hull;
using Hull.Types;

using Replicator;

using Server.Updaters;

using Shared.Model;

using UnityEngine;

namespace Server
{
    public class UserStat
    {
        /// <summary>
        /// Each member's name is sent as the stat key, so renaming a member changes what is
        /// reported.
        /// </summary>
        public enum Stat
        {
            StarsPrimary,
            LevelsPrimary,
            TrackTilesAtFinish,
            SimTrains,
            VisitedStations,
            LocosInGarage,
            LocosUpgradedAtLevel,
            CrashAndRepair,
            BridgesAtFinish,
            TrainsWithOneVagonInARow,
            StarTasksFailed,
            TrackTiles,
            AnimalsRemoved,
            TreesRemoved,
            TrainsTransported,
            TrainsBlownUp,
            WrongDestination,
            Bankrupt,
            Paused,
            ConstructionEquipmentRemoved,
            BridgesBuilt,
            TunnelsBuilt,
            LocosRepaired,
            LocosBought,
            LocosUpgraded,
            BridgesOrTunnelsRemoved,
            ProductionsBuiltTotal,
            StarsAlt,
            LevelsAlt,
            TrainReversedOnGates,
            AcceleratorPassed,
            ResourceProduced,
            TileTraveled,
            GatesOpened
        }

        /// <summary>
        /// Names are sent as achievement keys, so renaming a member changes the reported
        /// achievement.
        /// </summary>
        public enum Achievement
        {
            AchievementNonStop,
            AchievementCloseCall,
            AchievementVandal,
            AchievementLuckyVandal,
            AchievementOuroboros,
            AchievementHighlander,
            AchievementTheTortoise,
            AchievementTheHare,
            AchievementTheHareWithAnEspresso,
            AchievementGetOutMyWay,
            AchievementOneWay,
            AchievementSquander,
            AchievementToTheEyeballs,
            AchievementJewelryAccuracy,
            AchievementAtTheLastMoment,
            AchievementMultilevelRoad,
            AchievementRelocation,
            AchievementCommonCause,
            AchievementForgotSomething,
            AchievementWithoutALunchBreak,
            AchievementLivingItLarge,
            AchievementForgotten,
            AchievementOccupied,
            AchievementNoStars,
            AchievementDoNotUseTimeFreeze,
            AchievementDoNotUseBooster,
            AchievementNonStopFreeze,
            AchievementCrashSlowTrain,
            AchievementTimeFreezeAndBooster,
            AchievementFinishWhileFrozen,
            AchievementTripleTrain,
            AchievementOneOfAKind,
            AchievementTabulaRasa,
            AchievementEconomy,
            AchievementDoubleTrouble,
            Achievement321Rule
        }

        /// <summary>
        /// Every field is static, so one set of values exists for the whole process and carries
        /// over until Cleanup runs.
        /// </summary>
        public static int MaxSimultaneouslyRunningTrains;
        public static int LocosUpgradedAtLevel;
        public static readonly Dictionary<int, HashSet<string>> VisitedStations = new Dictionary<int, HashSet<string>>();
        public static readonly Dictionary<int, int> TrainRepairs = new Dictionary<int, int>();
        public static int BridgesBuilt;
        public static int TrainsWithOneVagonInARow;
        public static bool Paused;
        public static bool Building100KDestroyed;
        public static float LevelSpeed;
        public static readonly Dictionary<int, DirectionMask> TunnelDirections = new Dictionary<int, DirectionMask>();
        public static bool PartialLoaded;
        public static bool ObjectRemoved;
        public static readonly Dictionary<int, string> DispatchedFromStation = new Dictionary<int, string>();
        public static readonly Dictionary<string, string> WorkersSource = new Dictionary<string, string>();
        public static bool AllProductionIdle;
        /// <summary>
        /// -1 is both the initial value and the value Cleanup restores, and differs from any
        /// non-negative train id.
        /// </summary>
        public static int FirstTrainId = -1;
        public static int FirstTrainArriveCount;
        public static bool FirstArrivedLast;
        public static readonly HashSet<int> TrainControlled = new HashSet<int>();
        public static int LastTrainDelivered = -1;
        public static int TilesTraveled;
        public static int ResourcesProduced;
        public static bool FreezerUsed;
        public static bool BoosterUsed;
        public static float FreezeTime;
        public static bool FrozenAndBoosted;
        public static bool AchievementNonStopFreezeReported;

        /// <summary>
        /// These collections are not readonly, so they can be replaced as well as cleared.
        /// </summary>
        public static Dictionary<int, int> TrainReplicationTimes = new Dictionary<int, int>();
        public static Dictionary<ResourceType, int> ResourcesReplicationTimes = new Dictionary<ResourceType, int>();
        public static Dictionary<int, int> ReplicaToOriginal = new Dictionary<int, int>();
        public static int BalanceSignChangeTimes = 0;
        public static int ReplicatorsWorking = 0;
        
        private static bool Allowed
        {
            get
            {
                // True when no game instance exists. Otherwise it needs workshop id 0, no editor
                // and no star suppression. && binds tighter than ||, so the three level checks
                // form one group.
                return !Client.Game.Instantinated || Client.LevelLoader.CurrentParameters.WorkshopId == 0 && !Client.LevelLoader.CurrentParameters.IsEditor && !Client.LevelLoader.CurrentParameters.SuppressStars;
            }
        }

        /// <summary>
        /// Without this, the values from the previous level carry over.
        /// </summary>
        public static void Cleanup()
        {
            MaxSimultaneouslyRunningTrains = 0;
            LocosUpgradedAtLevel = 0;
            VisitedStations.Clear();
            TrainRepairs.Clear();
            BridgesBuilt = 0;
            TrainsWithOneVagonInARow = 0;
            Paused = false;
            Building100KDestroyed = false;
            LevelSpeed = -1;
            TunnelDirections.Clear();
            PartialLoaded = false;
            ObjectRemoved = false;
            DispatchedFromStation.Clear();
            WorkersSource.Clear();
            AllProductionIdle = false;
            FirstTrainId = -1;
            FirstTrainArriveCount = 0;
            FirstArrivedLast = false;
            TrainControlled.Clear();
            LastTrainDelivered = -1;
            TilesTraveled = 0;
            ResourcesProduced = 0;
            FreezerUsed = false;
            BoosterUsed = false;
            FreezeTime = 0;
            FrozenAndBoosted = false;
            AchievementNonStopFreezeReported = false;
            TrainReplicationTimes.Clear();
            ResourcesReplicationTimes.Clear();
            ReplicaToOriginal.Clear();
            BalanceSignChangeTimes = 0;
            ReplicatorsWorking = 0;
        }

        public static void IncreaseTo(Stat stat, int value)
        {
            if (!Allowed) return;
            // Sends the stat's name and value through StatIncreaseTo.
            Pellaren.Vendors.Environment.StatIncreaseTo(stat.ToString(), value);
        }

        public static void Add(Stat stat, int value)
        {
            if (!Allowed) return;
            // Same gating as IncreaseTo, but value goes through StatAdd.
            Pellaren.Vendors.Environment.StatAdd(stat.ToString(), value);
        }

        public static void SetAchievement(Achievement achievement)
        {
            // Logging happens before the Allowed check, so achievements appear in the log even
            // where they are not reported.
            Debug.Log("Achievement got" + achievement.ToString());
            if (!Allowed) return;
            Pellaren.Vendors.Environment.Achieve(achievement.ToString());
        }
    }
}
