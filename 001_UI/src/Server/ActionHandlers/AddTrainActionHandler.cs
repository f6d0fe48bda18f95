/*
 * Creates train engines under the lowest free id and, for ordinary trains, updates the dispatch
 * candidate and the challenge and garage statistics. The handler adds one train and counts a
 * purchase, and the static AddTrain can also be called directly to make special trains that skip
 * the bookkeeping.
 */
using System.Collections;
using Server.Challenges;
using Shared.Actions;
using Shared.Model;
using Shared.Model.Utils;
using Replicator.Interface.Controller;

namespace Server.ActionHandlers
{
    public class AddTrainActionHandler : IActionHandler<TVController, TVModel, AddTrainAction, TVClient>
    {
        public IEnumerator HandleAction(TVModel model, AddTrainAction action, TVClient client, TVController controller)
        {
            AddTrain(model, controller);
            UserStat.Add(UserStat.Stat.LocosBought, 1);

            return null;
        }
        
        /// <summary>
        /// With no prefab given, the configured train list is indexed by InitialTrainEpoch minus
        /// one, so epoch 1 selects index 0 and the epoch must be at least 1.
        /// </summary>
        public static TrainModel AddTrain(TVModel model, TVController controller, bool special = false, string prefabId = null)
        {
            if (prefabId == null)
                prefabId = controller.Configuration.TrainPrefabIds[model.TrainsModel.InitialTrainEpoch.V - 1];
            var trainModel = new TrainModel(prefabId);
            trainModel.Engine.IsDispatched.V = false;
            trainModel.ArrivedVagons.V = 0;
            trainModel.IsSpecial.V = special;

            // Finds the smallest unused non-negative id. With keys 0, 1 and 3, the new train gets
            // 2.
            var key = 0;
            while(model.TrainsModel.Trains.ContainsKey(key))
            {
                key++;
            }

            trainModel.Id.V = key;

            model.TrainsModel.Trains.Add(key, trainModel);

            if (!special)
            {
                // NextTrain is taken over when it is negative (none set) or points at a broken
                // train.
                if (model.TrainsModel.NextTrain.V < 0 || model.TrainsModel.Trains[model.TrainsModel.NextTrain.V].IsBroken.V)
                    model.TrainsModel.NextTrain.V = trainModel.Id.V;

                ChallengesUpdater.TriggerEvent(model, ChallengeEventType.EngineBought, 1);

                UserStat.IncreaseTo(UserStat.Stat.LocosInGarage, TrainModelUtils.GarageTrainsCount(model.TrainsModel));
            }

            return trainModel;
        }
    }
}
