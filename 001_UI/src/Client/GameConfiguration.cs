/*
 * Holds gameplay tuning values that Game fills from config.json and shares with the controller,
 * plus the formulas that turn engine parameters into capacity, price and motion values.
 */
using Shared.Model;
using UnityEngine;

namespace Client
{
    /// <summary>
    /// Its fields are public so JsonUtility can overwrite them; fields missing from the JSON keep
    /// the defaults below.
    /// </summary>
    public class GameConfiguration
    {
        public int RailsCost = 1000;
        public int RailsRefund = 500;

        public int EngineMaxVagonsBase = 1;
        public int EngineMaxVagonsPerGeneration = 1;
        public int EngineMaxVagonsPerUpgrade = 0;
        /// <summary>
        /// Linear in generation and upgrade; with the defaults, generation 2 and upgrade 1 give 1 +
        /// 2 + 0 = 3 wagons.
        /// </summary>
        public int GetMaxVagons(EngineParameters p)
        {
            return EngineMaxVagonsBase
                + EngineMaxVagonsPerGeneration * p.Generation
                + EngineMaxVagonsPerUpgrade * p.Upgrade;
        }

        public int EnginePriceBase = 9000;
        public int EnginePricePerGeneration = 10000;
        public int EnginePricePerUpgrade = 1000;
        /// <summary>
        /// With the defaults, generation 2 and upgrade 1 cost 9000 + 20000 + 1000 = 30000.
        /// </summary>
        public int GetEnginePrice(EngineParameters p)
        {
            return EnginePriceBase
                + EnginePricePerGeneration * p.Generation
                + EnginePricePerUpgrade * p.Upgrade;
        }

        public float EngineRepairCoefficient = 0.25f;

        public float EngineSpeedFullLoad = 0.8f;
        /// <summary>
        /// Returns the prefab speed as it is, with no load factor applied.
        /// </summary>
        public float GetEngineSpeed(EngineParameters p)
        {
            return p.Speed;
        }

        public float EngineAccelerationFullLoad = 0.75f;
        public float GetEngineAcceleration(EngineParameters p, int vagonsCount)
        {
            // Scales acceleration from full at one wagon down to EngineAccelerationFullLoad at the
            // maximum. For example, 3 of 5 wagons gives a factor of lerp(1, 0.75, 0.5) = 0.875.
            // One wagon always gives full acceleration, also when the maximum is 1 and the
            // divisor would be zero.
            return p.Acceleration * Mathf.Lerp(1, EngineAccelerationFullLoad, vagonsCount == 1 ? 0f : (vagonsCount - 1f) / (GetMaxVagons(p) - 1f));
        }

        public float EngineDecelerationMultiplier = 2;
        /// <summary>
        /// Deceleration follows the loaded acceleration, so with the default multiplier a train
        /// stops twice as fast as it speeds up.
        /// </summary>
        public float GetEngineDeceleration(EngineParameters p, int vagonsCount)
        {
            return GetEngineAcceleration(p, vagonsCount) * EngineDecelerationMultiplier;
        }

        /// <summary>
        /// An indexed table of reward amounts; a config.json entry for this field replaces the
        /// whole array.
        /// </summary>
        public int[] ResourceReward = new int[] {
          9000, 3000, 3000, 7000, 7000, 2000, 9000, 2000, 10000, 3000,
          2000, 6000, 6000, 3000, 5000, 3000, 3000, 2000, 5000, 2000,
          6000, 2000, 3000, 9000, 8000, 2000, 1000, 3000, 12000, 3000,
          2000, 3000, 4000, 2000, 6000, 2000, 0, 3000, 3000, 6000,
          7000, 6000, 2000, 6000, 2000, 2000, 2000, 2000, 2000, 2000,
          2000, 2000, 6000, 3000, 3000, 6000, 3000, 6000, 2000, 2000,
          2000, 3000, 3000, 3000, 3000, 3000, 3000, 9000, 9000, 9000,
          9000, 4000, 2000, 2000, 10000, 2000, 9000, 10000, 9000, 4000,
          1000, 6000, 3000, 5000, 2000, 6000, 4000, 5000, 5000, 2000,
          4000, 4000, 3000, 5000, 6000, 9000, 3000, 9000, 3000, 5000,
          6000, 3000, 2000, 4000, 4000, 4000, 3000, 3000, 3000, 8000,
          5000, 3000,
    };
    }
}
