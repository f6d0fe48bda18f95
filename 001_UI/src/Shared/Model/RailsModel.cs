/*
 * Stores the rail layer of the map as lists with one entry for each of the DefaultWidth *
 * DefaultHeight cells, which is 72 * 72 = 5184 entries. BlockedCells is the exception: it starts
 * empty and takes whatever length the source gives it. The reader constructor repairs lists that
 * come back with a length that does not match their partner list. Set copies every list from
 * another RailsModel through TVModel.SetList.
 */
using System.IO;
using Hull.Types;
using Replicator.Implementation.Model;
using UnityEngine;

namespace Shared.Model
{
    public sealed class RailsModel : ComplexModelProperty
    {
        public const float TrackHeight = 0.2f;

        public readonly ListModelProperty<DirectionMask> Rails;
        public readonly ListModelProperty<bool> ArrowDirection;
        public readonly ListModelProperty<DirectionMask> Bridges;
        public readonly ListModelProperty<Vector4I> BridgeSurfaceLevels;
        public readonly ListModelProperty<DirectionMask> Tunnels;
        public readonly ListModelProperty<Vector4I> TunnelSurfaceLevels;
        public readonly ListModelProperty<int> BlockedCells;
        public readonly ListModelProperty<DirectionMask> Undeletable;

        public RailsModel()
        {
            Rails = new ListModelProperty<DirectionMask>(new DirectionMask[TerrainModel.DefaultWidth * TerrainModel.DefaultHeight]);
            ArrowDirection = new ListModelProperty<bool>(new bool[TerrainModel.DefaultWidth * TerrainModel.DefaultHeight]);
            Bridges = new ListModelProperty<DirectionMask>(new DirectionMask[TerrainModel.DefaultWidth * TerrainModel.DefaultHeight]);
            BridgeSurfaceLevels = new ListModelProperty<Vector4I>(new Vector4I[TerrainModel.DefaultWidth * TerrainModel.DefaultHeight]);
            Tunnels = new ListModelProperty<DirectionMask>(new DirectionMask[TerrainModel.DefaultWidth * TerrainModel.DefaultHeight]);
            TunnelSurfaceLevels = new ListModelProperty<Vector4I>(new Vector4I[TerrainModel.DefaultWidth * TerrainModel.DefaultHeight]);
            BlockedCells = new ListModelProperty<int>();
			Undeletable = new ListModelProperty<DirectionMask>(new DirectionMask[TerrainModel.DefaultWidth * TerrainModel.DefaultHeight]);
		}

        /// <summary>
        /// Relies on the base constructor having filled every list from the reader. When a list's
        /// length differs from its partner's, it is replaced by a fresh list of default values with
        /// the partner's length, and what was read for it is dropped. For example, Rails with 100
        /// entries and Undeletable with 5184 leaves Undeletable as 100 default masks.
        /// </summary>
        public RailsModel(BinaryReader reader) : base(reader)
        {
            //backward compatibility: хвостик рейльсов всегда был равен 72*72. Если ранее сохраненные миссии имели
            //другие размеры, то нужно расширить их.
            if (Undeletable.Count != Rails.Count)
            {
                Undeletable = new ListModelProperty<DirectionMask>(new DirectionMask[Rails.Count]);
            }
            // Tunnels is matched to Bridges, not Rails, and TunnelSurfaceLevels is matched to
            // BridgeSurfaceLevels below, so tunnel data follows the bridge lists' length.
            if(Tunnels.Count != Bridges.Count)
            {
                Tunnels = new ListModelProperty<DirectionMask>(new DirectionMask[Bridges.Count]);
            }

            if (TunnelSurfaceLevels.Count != BridgeSurfaceLevels.Count)
            {
                TunnelSurfaceLevels = new ListModelProperty<Vector4I>(new Vector4I[BridgeSurfaceLevels.Count]);
            }
        }

        /// <summary>
        /// Each list ends with exactly the source's length and values, while the list objects
        /// themselves are kept.
        /// </summary>
        public void Set(RailsModel other)
        {
            TVModel.SetList(Rails, other.Rails);
            TVModel.SetList(ArrowDirection, other.ArrowDirection);
            TVModel.SetList(Bridges, other.Bridges);
            TVModel.SetList(BridgeSurfaceLevels, other.BridgeSurfaceLevels);
            TVModel.SetList(Tunnels, other.Tunnels);
            TVModel.SetList(TunnelSurfaceLevels, other.TunnelSurfaceLevels);
            TVModel.SetList(BlockedCells, other.BlockedCells);
			TVModel.SetList(Undeletable, other.Undeletable);
		}
    }
}
