/*
 * Root of the game state, grouping the general, level object, rails, terrain, train and
 * colour-train sub-models. Set pushes another TVModel into this one by calling each sub-model's
 * Set. SetList is the shared helper those Set methods use to copy lists of value types in place.
 */
using System;
using System.IO;
using Replicator.Implementation.Model;
using UnityEngine;

namespace Shared.Model
{
	[Serializable]
    public class TVModel : Replicator.Implementation.Model.Model
    {
        public readonly GeneralModel GeneralModel;
        public readonly LevelObjectsModel LevelObjectsModel;
        public readonly RailsModel RailsModel;
        public readonly TerrainModel TerrainModel;
        public readonly TrainsModel TrainsModel;
        public readonly ColorTrainsModel ColorTrainsModel;

        public TVModel()
        {
            GeneralModel = new GeneralModel();
            LevelObjectsModel = new LevelObjectsModel();
            RailsModel = new RailsModel();
            TerrainModel = new TerrainModel();
            TrainsModel = new TrainsModel();
            ColorTrainsModel = new ColorTrainsModel();
        }

        public TVModel(BinaryReader reader) : base(reader)
        {
        }

        /// <summary>
        /// Each sub-model is updated in place rather than replaced, since the fields are readonly.
        /// </summary>
        public void Set(TVModel other)
        {
            GeneralModel.Set(other.GeneralModel);
            LevelObjectsModel.Set(other.LevelObjectsModel);
            RailsModel.Set(other.RailsModel);
            TerrainModel.Set(other.TerrainModel);
            TrainsModel.Set(other.TrainsModel);
            ColorTrainsModel.Set(other.ColorTrainsModel);
        }

        /// <summary>
        /// Overwrites the overlapping indices, appends the source's extra items, then trims target
        /// from the end. Example: target [1,2,3,4] with source [7,8] becomes [7,8,3,4] and then
        /// [7,8]. Target [1] with source [5,6,7] becomes [5] and then gains 6 and 7. An empty
        /// source empties target.
        /// </summary>
        public static void SetList<T>(ListModelProperty<T> target, ListModelProperty<T> source) where T : struct
        {
            for (int i = 0; i < source.Count; i++)
            {
                if (target.Count <= i)
                {
                    target.Add(source[i]);
                }
                else
                {
                    target[i] = source[i];
                }
            }

            while (target.Count > source.Count)
            {
                target.RemoveAt(target.Count - 1);
            }
        }
    }
}
