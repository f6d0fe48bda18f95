/*
 * Keeps the trains keyed by integer together with five integer counters, which default to 1, 3, 1,
 * 2 and 0. Set brings the Trains dictionary into line with another TrainsModel key by key, then
 * copies the counters.
 */
using System.Collections.Generic;
using System.IO;
using Replicator.Implementation.Model;

namespace Shared.Model
{
    public sealed class TrainsModel : ComplexModelProperty
    {
        public readonly DictionaryModelProperty<int, TrainModel> Trains;
        public readonly ModelProperty<int> InitialTrainCount;
        public readonly ModelProperty<int> MaximumTrainCount;
        public readonly ModelProperty<int> InitialTrainEpoch;
        public readonly ModelProperty<int> MaximumTrainEpoch;

        public readonly ModelProperty<int> NextTrain;

        public TrainsModel()
        {
            Trains = new DictionaryModelProperty<int, TrainModel>();
            InitialTrainCount = new ModelProperty<int>(1);
            MaximumTrainCount = new ModelProperty<int>(3);
            InitialTrainEpoch = new ModelProperty<int>(1);
            MaximumTrainEpoch = new ModelProperty<int>(2);
            NextTrain = new ModelProperty<int>();
        }

        public TrainsModel(BinaryReader reader) : base(reader)
        {
        }

        /// <summary>
        /// Keys missing from the source are collected first and removed after the scan, so the
        /// dictionary is not changed while it is being enumerated. A key present in both keeps this
        /// model's TrainModel and updates it through TrainModel.Set, which also syncs its cars.
        /// Example: trains 1 and 2 here against 2 and 5 in the source removes 1, updates 2 and adds
        /// 5.
        /// </summary>
        public void Set(TrainsModel other)
        {
            var keysToRemove = new List<int>();

            foreach (var kv in Trains)
            {
                if (other.Trains.ContainsKey(kv.Key) == false)
                {
                    keysToRemove.Add(kv.Key);
                }
            }

            foreach (var key in keysToRemove)
            {
                Trains.Remove(key);
            }

            foreach (var kv in other.Trains)
            {
                if (Trains.ContainsKey(kv.Key) == false)
                {
                    Trains.Add(kv.Key, kv.Value);
                }
                else
                {
                    Trains[kv.Key].Set(kv.Value);
                }
            }

            InitialTrainCount.V = other.InitialTrainCount.V;
            MaximumTrainCount.V = other.MaximumTrainCount.V;
            InitialTrainEpoch.V = other.InitialTrainEpoch.V;
            MaximumTrainEpoch.V = other.MaximumTrainEpoch.V;

            NextTrain.V = other.NextTrain.V;
        }
    }
}
