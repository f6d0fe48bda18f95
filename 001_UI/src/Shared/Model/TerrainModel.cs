/*
 * Holds the terrain grid size, a list of height levels, per-cell texture indices and a random
 * seed, and Set copies all of them from another TerrainModel.
 */
using System.IO;
using Replicator.Implementation.Model;
using UnityEngine;

namespace Shared.Model
{
    public sealed class TerrainModel : ComplexModelProperty
    {
        public const int DefaultWidth = 72;
        public const int DefaultHeight = 72;
        public const float LevelHeight = 0.5f;

        public readonly ModelProperty<int> Width;
        public readonly ModelProperty<int> Height;
        public readonly ListModelProperty<int> Levels;
        public readonly ListModelProperty<int> TextureIndices;

        public readonly ModelProperty<int> RandomSeed;

        public TerrainModel()
        {
            Width = new ModelProperty<int>(DefaultWidth);
            Height = new ModelProperty<int>(DefaultHeight);
            // Levels has one more row and column than the cell grid, (72 + 1) * (72 + 1) = 5329
            // entries, against 72 * 72 = 5184 for TextureIndices.
            Levels = new ListModelProperty<int>(new int[(DefaultWidth + 1) * (DefaultHeight + 1)]);
            TextureIndices = new ListModelProperty<int>(new int[DefaultWidth * DefaultHeight]);

            RandomSeed = new ModelProperty<int>();
        }

        public TerrainModel(BinaryReader reader) : base(reader)
        {
        }

        /// <summary>
        /// The lists are copied through TVModel.SetList, so their lengths follow the source's lists
        /// whatever Width and Height hold.
        /// </summary>
        public void Set(TerrainModel other)
        {
            if (Width.V != other.Width.V)
            {
                Width.V = other.Width.V;
            }

            Height.V = other.Height.V;

            TVModel.SetList(Levels, other.Levels);
            TVModel.SetList(TextureIndices, other.TextureIndices);

            RandomSeed.V = other.RandomSeed.V;
        }
    }
}
