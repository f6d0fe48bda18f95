/*
 * Keeps the two challenge slots, ChallengeA and ChallengeB, in step with game events. Initialize
 * must run first to set starting flags and progress. Game code then calls TriggerEvent for counted
 * events and TriggerEventF for timed ones. Each event either fails a forbidden-action challenge or
 * moves progress on matching challenges, and every update is applied to both slots, acting only
 * where the slot's type matches. Challenges come in two modes: negative ones start achieved and
 * can only be lost, and positive ones start unachieved and can only be won.
 */
using System;
using Hull.Extensions;
using Shared.Model;
using UnityEngine;

namespace Server.Challenges
{
    public static class ChallengesUpdater
    {
        /// <summary>
        /// Negative challenges: they begin achieved and are lost on a forbidden event or when their
        /// budget drops below zero. Membership here also selects budget mode in UpdateProgress.
        /// </summary>
        public static readonly ChallengeType[] InitiallyAchieved = {
            ChallengeType.DoNotCrashTrains,
            ChallengeType.NoWrongDelivers,
            ChallengeType.DoNotBuildBridges,
            ChallengeType.DoNotBuildTunnels,
            ChallengeType.DoNotDestroyRails,
            ChallengeType.DoNotPause,
            ChallengeType.DoNotStopTrains,
            ChallengeType.DoNotUpgradeEngines,
            ChallengeType.DoNotReverseTrains,
            ChallengeType.DoNotBuildMoreThanXRailTiles,
            ChallengeType.DoNotBuyMoreThanXEngines,
            ChallengeType.DoNotDestroyObjectsMoreThanXDollars,
            ChallengeType.DoNotBuildMoreThanXBridges,
            ChallengeType.DoNotBuildMoreThanXTunnels,
            ChallengeType.DoNotSendNotFullTrains,
            ChallengeType.DoNotUseFastTracks,
        };

        /// <summary>
        /// Pure yes-or-no negative challenges, whose progress starts at 0 instead of at the
        /// argument because there is no budget to count down.
        /// </summary>
        public static readonly ChallengeType[] Instant = {
            ChallengeType.DoNotCrashTrains,
            ChallengeType.NoWrongDelivers,
            ChallengeType.DoNotBuildBridges,
            ChallengeType.DoNotBuildTunnels,
            ChallengeType.DoNotDestroyRails,
            ChallengeType.DoNotPause,
            ChallengeType.DoNotStopTrains,
            ChallengeType.DoNotUpgradeEngines,
            ChallengeType.DoNotReverseTrains,
            ChallengeType.DoNotSendNotFullTrains,
        };
        /// <summary>
        /// An argument of 0 becomes 1 before the slots are set up, so a positive challenge still
        /// needs at least one event and a budget challenge allows one.
        /// </summary>
        public static void Initialize(TVModel model)
        {
            if(model.GeneralModel.ChallengeA.Argument.V == 0)
                model.GeneralModel.ChallengeA.Argument.V = 1;
            if(model.GeneralModel.ChallengeB.Argument.V == 0)
                model.GeneralModel.ChallengeB.Argument.V = 1;
                
            Initialize(model.GeneralModel.ChallengeA);
            Initialize(model.GeneralModel.ChallengeB);
        }

        public static void Initialize(ChallengeInfoProperty challenge)
        {
            challenge.Achieved.V = InitiallyAchieved.Contains(challenge.Type.V);

            // Budget challenges start with progress equal to their argument and count down.
            // DoNotBuildMoreThanXBridges with argument 3 starts at 3, and the fourth bridge brings
            // it to -1 and fails it.
            challenge.Progress.V = challenge.Achieved.V && !Instant.Contains(challenge.Type.V) ? challenge.Argument.V : 0;
            challenge.FProgress.V = challenge.Achieved.V && !Instant.Contains(challenge.Type.V) ? challenge.Argument.V : 0;
        }

        /// <summary>
        /// The value is the event's amount. It is added to positive challenges and subtracted from
        /// budget challenges. Events without a counted challenge only fail their matching negative
        /// challenge.
        /// </summary>
        public static void TriggerEvent(TVModel model, ChallengeEventType type, int value)
        {
            switch (type)
            {
                case ChallengeEventType.TrainCrashed:
                    FailChallenge(model, ChallengeType.DoNotCrashTrains);
                    UpdateProgress(model, ChallengeType.BlowUpXTrains, value);
                    break;
                case ChallengeEventType.WrongDelivery:
                    FailChallenge(model, ChallengeType.NoWrongDelivers);
                    UpdateProgress(model, ChallengeType.DoWrongDeliverXTimes, value);
                    break;
                case ChallengeEventType.BridgeBuilt:
                    FailChallenge(model, ChallengeType.DoNotBuildBridges);
                    UpdateProgress(model, ChallengeType.BuildXBridges, value);
                    UpdateProgress(model, ChallengeType.DoNotBuildMoreThanXBridges, -value);
                    break;
                case ChallengeEventType.TunnelBuilt:
                    FailChallenge(model, ChallengeType.DoNotBuildTunnels);
                    UpdateProgress(model, ChallengeType.BuildXTunnels, value);
                    UpdateProgress(model, ChallengeType.DoNotBuildMoreThanXTunnels, -value);
                    break;
                case ChallengeEventType.RailsDestroyed:
                    FailChallenge(model, ChallengeType.DoNotDestroyRails);
                    break;
                case ChallengeEventType.Paused:
                    FailChallenge(model, ChallengeType.DoNotPause);
                    break;
                case ChallengeEventType.TrainStopped:
                    FailChallenge(model, ChallengeType.DoNotStopTrains);
                    break;
                case ChallengeEventType.TrainReversed:
                    FailChallenge(model, ChallengeType.DoNotReverseTrains);
                    break;
                case ChallengeEventType.EngineUpgraded:
                    FailChallenge(model, ChallengeType.DoNotUpgradeEngines);
                    break;
                case ChallengeEventType.RailsBuilt:
                    UpdateProgress(model, ChallengeType.BuildAtLeastXRailTiles, value);
                    UpdateProgress(model, ChallengeType.DoNotBuildMoreThanXRailTiles, -value);
                    break;
                case ChallengeEventType.TrainDelivered:
                    UpdateProgress(model, ChallengeType.DeliverAtLeastXTrains, value);
                    break;
                case ChallengeEventType.ObjectDestroyed:
                    // Destructions with zero or negative value are ignored, so free removals
                    // neither fail a budget nor count toward a target.
                    if(value > 0)
                    {
                        UpdateProgress(model, ChallengeType.DestroyObjectsAtLeastForXDollars, value);
                        UpdateProgress(model, ChallengeType.DoNotDestroyObjectsMoreThanXDollars, -value);
                    }
                    break;
                case ChallengeEventType.FundsAdded:
                    UpdateProgress(model, ChallengeType.EarnAtLeastXDollars, value);
                    break;
                case ChallengeEventType.FundsSpent:
                    UpdateProgress(model, ChallengeType.SpentAtLeastXDollars, value);
                    break;
                case ChallengeEventType.EngineBought:
                    UpdateProgress(model, ChallengeType.DoNotBuyMoreThanXEngines, -value);
                    UpdateProgress(model, ChallengeType.BuyXEngines, value);
                    break;
                case ChallengeEventType.TileTraveled:
                    // TravelXTiles always advances by one per event, while the inhibitor variant
                    // uses the passed value and only while TimeFrozen is positive.
                    UpdateProgress(model, ChallengeType.TravelXTiles, 1);
                    if (model.GeneralModel.TimeFrozen.V > 0)
                    {
                        UpdateProgress(model, ChallengeType.TravelXTilesWithInhibitorWorking, value);
                    }
                    UserStat.TilesTraveled++;
                    break;
                case ChallengeEventType.ProductProduced:
                    UpdateProgress(model, ChallengeType.ProduceXProducts, value);
                    UserStat.ResourcesProduced++;
                    break;
                case ChallengeEventType.NotFullTrainSent:
                    FailChallenge(model, ChallengeType.DoNotSendNotFullTrains);
                    break;
                case ChallengeEventType.FastTrackUsed:
                    FailChallenge(model, ChallengeType.DoNotUseFastTracks);
                    break;
                case ChallengeEventType.FundsSpentOnIncrementalPaidDrivethrough:
                    UpdateProgress(model, ChallengeType.PayXProgressiveTaxes, value);
                    break;
                case ChallengeEventType.TrainCloned:
                    UpdateProgress(model, ChallengeType.ReplicateXTrains, value);
                    break;
                // Timed events such as TimeFrozen and Boosted are not handled here and throw; they
                // must go through TriggerEventF.
                default:
                    throw new ArgumentOutOfRangeException(nameof(type), type, null);
            }
        }

        /// <summary>
        /// Float counterpart of TriggerEvent for durations in seconds, accumulated in FProgress.
        /// </summary>
        public static void TriggerEventF(TVModel model, ChallengeEventType type, float value)
        {
            switch (type)
            {
                case ChallengeEventType.TimeFrozen:
                    UpdateProgressF(model, ChallengeType.KeepWorkingInhibitorXSeconds, value);
                    break;
                case ChallengeEventType.Boosted:
                    UpdateProgressF(model, ChallengeType.KeepWorkingCatalystXSeconds, value);
                    break;
                default:
                    throw new ArgumentOutOfRangeException(nameof(type), type, null);
            }
        }

        private static void FailChallenge(TVModel model, ChallengeType type)
        {
            FailChallenge(model.GeneralModel.ChallengeA, type);
            FailChallenge(model.GeneralModel.ChallengeB, type);
        }

        /// <summary>
        /// Clears only; nothing in this class sets a failed negative challenge back to achieved.
        /// </summary>
        private static void FailChallenge(ChallengeInfoProperty challenge, ChallengeType type)
        {
            if (challenge.Type.V == type && challenge.Achieved.V)
            {
                challenge.Achieved.V = false;
            }
        }

        private static void UpdateProgress(TVModel model, ChallengeType type, int value)
        {
            UpdateProgress(model.GeneralModel.ChallengeA, type, value);
            UpdateProgress(model.GeneralModel.ChallengeB, type, value);
        }

        private static void UpdateProgressF(TVModel model, ChallengeType type, float value)
        {
            UpdateProgressF(model.GeneralModel.ChallengeA, type, value);
            UpdateProgressF(model.GeneralModel.ChallengeB, type, value);
        }

        /// <summary>
        /// In budget mode the achieved flag can only be cleared, once progress goes negative; in
        /// target mode it can only be set. Argument 5 with progress 4 becomes achieved on the next
        /// +1 and stays achieved.
        /// </summary>
        private static void UpdateProgress(ChallengeInfoProperty challenge, ChallengeType type, int value)
        {
            if (challenge.Type.V == type)
            {
                if (InitiallyAchieved.Contains(type))
                {
                    challenge.Progress.V += value;
                    if (challenge.Progress.V < 0 && challenge.Achieved.V)
                    {
                        challenge.Achieved.V = false;
                    }
                }
                else
                {
                    challenge.Progress.V += value;
                    if (challenge.Progress.V >= challenge.Argument.V && !challenge.Achieved.V)
                    {
                        challenge.Achieved.V = true;
                    }
                }
            }
        }

        private static void UpdateProgressF(ChallengeInfoProperty challenge, ChallengeType type, float value)
        {
            if (challenge.Type.V == type)
            {
                if (InitiallyAchieved.Contains(type))
                {
                    challenge.FProgress.V += value;
                    if (challenge.FProgress.V < 0 && challenge.Achieved.V)
                    {
                        challenge.Achieved.V = false;
                    }
                }
                else
                {
                    challenge.FProgress.V += value;
                    if (challenge.FProgress.V >= challenge.Argument.V && !challenge.Achieved.V)
                    {
                        challenge.Achieved.V = true;
                    }
                }

                // The integer Progress mirrors FProgress truncated toward zero, so 12.7 seconds
                // shows as 12.
                challenge.Progress.V = (int)challenge.FProgress.V;
            }
        }
    }
}
