/*
 * Models trains in three types. EngineParameters is a serializable set of editor values,
 * VagonModel is the state of one car, and TrainModel combines an engine VagonModel with a list of
 * further VagonModels and train-wide state. Each Set copies another instance into this one field
 * by field, and TrainModel's Set nests into Engine and each car through VagonModel.Set, so
 * existing car objects are updated, not swapped. TrainModel's constructor takes only the engine
 * prefab id, and EngineParameters is not read anywhere here.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Hull.Types;
using Replicator.Implementation.Model;
using UnityEngine;

namespace Shared.Model
{
	[Serializable]
    public class EngineParameters
    {
        /// <summary>
        /// Generation and Upgrade are ints under float Range bounds, so the inspector offers whole
        /// numbers 1 to 6 and 1 to 5. These bounds apply only in the editor.
        /// </summary>
        [Range(1f, 6f)]
        public int Generation;
        [Range(1f, 5f)]
        public int Upgrade;
        [Range(0.1f, 5f)]
        public float Speed;
        [Range(0.1f, 5f)]
        public float Acceleration;
        [Tooltip("in cells")]
        [Range(0.2f, 2f)]
        public float Length;
        public EngineSpecialMechanics SpecialMechanics;
    }

    /// <summary>
    /// Position and track state of one car; the same type also serves as a train's Engine.
    /// </summary>
    public sealed class VagonModel : ComplexModelProperty
    {
        public readonly ModelProperty<Vector2I> Cell;
        public readonly ModelProperty<string> PrefabId;
        public readonly ModelProperty<float> CellDistance;
        public readonly ModelProperty<Direction> InDirection;
        public readonly ModelProperty<DirectionMask> RailsMask;
        public readonly ModelProperty<bool> IsDispatched;
        public readonly ModelProperty<bool> OnBridge;
        public readonly ModelProperty<bool> InTunnel;

        public VagonModel()
        {
            Cell = new ModelProperty<Vector2I>();
            PrefabId = new ModelProperty<string>();
            CellDistance = new ModelProperty<float>();
            InDirection = new ModelProperty<Direction>();
            RailsMask = new ModelProperty<DirectionMask>();
            IsDispatched = new ModelProperty<bool>();
            OnBridge = new ModelProperty<bool>();
            InTunnel = new ModelProperty<bool>();
        }

        public VagonModel(BinaryReader reader) : base(reader)
        {
        }

        /// <summary>
        /// Copies all eight properties, PrefabId included, so a car can take on a different prefab
        /// id through Set.
        /// </summary>
        public void Set(VagonModel other)
        {
            Cell.V = other.Cell.V;
            PrefabId.V = other.PrefabId.V;
            CellDistance.V = other.CellDistance.V;
            InDirection.V = other.InDirection.V;
            RailsMask.V = other.RailsMask.V;
            IsDispatched.V = other.IsDispatched.V;
            OnBridge.V = other.OnBridge.V;
            InTunnel.V = other.InTunnel.V;
        }
    }

    public sealed class TrainModel : ComplexModelProperty
    {
        public readonly ModelProperty<int> Id;
        public readonly VagonModel Engine;
        public readonly ListModelProperty<VagonModel> Vagons;
        public readonly ModelProperty<int> RewardedVagonsCount;
        public readonly ModelProperty<bool> IsStopped;
        public readonly ModelProperty<float> Speed;
        public readonly ListModelProperty<Direction> PassedInDirections;
        public readonly ModelProperty<bool> IsBroken;
        public readonly ModelProperty<ResourceType> ResourceType;
        public readonly ModelProperty<int> ArrivedVagons;
        public readonly ModelProperty<bool> OnStation;
        public readonly ModelProperty<bool> IsSpecial;
        public readonly ModelProperty<bool> Teleported;
        public readonly ModelProperty<int> RewardCoefficient;
        public readonly ModelProperty<bool> ForceReverse;
        public readonly ModelProperty<bool> TriggerStopEvent;
        public readonly ModelProperty<Vector4I> BoostCell;

        /// <summary>
        /// Engine's PrefabId is set right after the VagonModel is built. PassedInDirections starts
        /// from an empty LinkedList, and the other properties start with no initial value.
        /// </summary>
        public TrainModel(string enginePrefabId)
        {
            Id = new ModelProperty<int>();
            Engine = new VagonModel();
            Engine.PrefabId.V = enginePrefabId;
            Vagons = new ListModelProperty<VagonModel>();
            IsStopped = new ModelProperty<bool>();
            Speed = new ModelProperty<float>();
            PassedInDirections = new ListModelProperty<Direction>(new LinkedList<Direction>());
            IsBroken = new ModelProperty<bool>();
            ResourceType = new ModelProperty<ResourceType>();
            ArrivedVagons = new ModelProperty<int>();
            RewardedVagonsCount = new ModelProperty<int>();
            OnStation = new ModelProperty<bool>();
            IsSpecial = new ModelProperty<bool>();
            Teleported = new ModelProperty<bool>();
            RewardCoefficient = new ModelProperty<int>();
            ForceReverse = new ModelProperty<bool>();
            TriggerStopEvent = new ModelProperty<bool>();
            BoostCell = new ModelProperty<Vector4I>();
        }

        public TrainModel(BinaryReader reader) : base(reader)
        {
        }

        /// <summary>
        /// Engine is readonly, so it is updated through VagonModel.Set rather than replaced.
        /// </summary>
        public void Set(TrainModel other)
        {
            Id.V = other.Id.V;
            ResourceType.V = other.ResourceType.V;
            Engine.Set(other.Engine);
            IsStopped.V = other.IsStopped.V;
            Speed.V = other.Speed.V;
            TVModel.SetList(PassedInDirections, other.PassedInDirections);
            IsBroken.V = other.IsBroken.V;
            ArrivedVagons.V = other.ArrivedVagons.V;
            RewardedVagonsCount.V = other.RewardedVagonsCount.V;
            OnStation.V = other.OnStation.V;
            IsSpecial.V = other.IsSpecial.V;
            Teleported.V = other.Teleported.V;
            RewardCoefficient.V = other.RewardCoefficient.V;
            ForceReverse.V = other.ForceReverse.V;
            TriggerStopEvent.V = other.TriggerStopEvent.V;
            BoostCell.V = other.BoostCell.V;

            // Vagons is synced by hand because TVModel.SetList only accepts structs and VagonModel
            // is a class. Shared indices go through VagonModel.Set, extra source cars are added,
            // and surplus cars here are dropped from the end. Example: three cars here and two in
            // the source leaves the first two updated and the third removed.
            for (int i = 0; i < other.Vagons.Count; i++)
            {
                if (Vagons.Count <= i)
                {
                    Vagons.Add(other.Vagons[i]);
                }
                else
                {
                    Vagons[i].Set(other.Vagons[i]);
                }
            }

            while (Vagons.Count > other.Vagons.Count)
            {
                Vagons.RemoveAt(Vagons.Count - 1);
            }
        }
    }
}
