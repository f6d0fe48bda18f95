/*
 * Picks the next garage train and counts garage trains. NextTrainId searches ids cyclically after
 * trainId for a train that is not dispatched, not special and, unless allowBroken is set, not
 * broken; it returns -1 if none qualifies. Example: with ids 0 to 3, current id 2 and train 3
 * dispatched, it checks 3, then wraps around and returns 0.
 */
using System;

using Hull;
using Hull.Extensions;

namespace Shared.Model.Utils
{
    public static class TrainModelUtils
    {
        public static int NextTrainId(TrainsModel model, int trainId, bool allowBroken = false)
        {
            int result = -1;
            int max = 0;
            foreach (var kvp in model.Trains)
            {
                if (kvp.Key > max) max = kvp.Key;
            }

            // Missing ids between 0 and max are skipped through TryGetValue.
            for (int i = trainId + 1; i <= max; ++i)
            {
                TrainModel train;
                if (!model.Trains.TryGetValue(i, out train)) continue;
                if (train.Engine.IsDispatched.V) continue;
                if (!allowBroken && train.IsBroken.V) continue;
                if (train.IsSpecial.V) continue;

                result = i;
                break;
            }

            if (result == -1)
            {
                // The wrap-around stops before trainId, so trainId itself is never returned.
                for (int i = 0; i < trainId; ++i)
                {
                    TrainModel train;
                    if (!model.Trains.TryGetValue(i, out train)) continue;
                    if (train.Engine.IsDispatched.V) continue;
                    if (!allowBroken && train.IsBroken.V) continue;
                    if (train.IsSpecial.V) continue;

                    result = i;
                    break;
                }
            }

            return result;
        }

        public static int GarageTrainsCount(this TrainsModel model)
        {
            // Counts every non-special train, including broken and dispatched ones.
            return model.Trains.Count(kvp => !kvp.Value.IsSpecial.V);
        }
    }
}
