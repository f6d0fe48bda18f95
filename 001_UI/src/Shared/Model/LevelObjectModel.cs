/*
 * Describes one placed level object as model properties. These cover identity, prefab, grid cell,
 * offset, rotation, scale, links, special-object state, metadata, and per-object overrides of
 * permanence, destroy fee and deletion blocking. The prefab's shared LevelObjectParameters are
 * looked up lazily by PrefabId in the controller configuration and cached. SetPrefabId clears that
 * cache so the next lookup uses the new prefab.
 */
using System.IO;
using Hull.Types;
using Replicator.Implementation.Model;
using Server;
using UnityEngine;

namespace Shared.Model
{
  public sealed class LevelObjectModel : ComplexModelProperty
  {
    public readonly ModelProperty<string> Id;
    public readonly ModelProperty<string> PrefabId;
    public readonly ModelProperty<Vector2I> Cell;
    public readonly ModelProperty<Vector3> Offset;
    public readonly ModelProperty<float> Rotation;
    public readonly ModelProperty<float> Scale;
    public readonly ModelProperty<int> LinkedObjectsId;
    public readonly ModelProperty<int> SpecialObjectId;
    public readonly ModelProperty<bool> SpecialObjectTriggered;
    public readonly ModelProperty<string> Metadata;
    public readonly ModelProperty<string> ActiveObjectArgs;

    public readonly ModelProperty<bool> CustomSettings;
    public readonly ModelProperty<bool> IsPermanent;
    public readonly ModelProperty<int> DestroyFee;
    public readonly ModelProperty<bool> DoNotBlockDeletion;

    private LevelObjectParameters _parameters;
    
    public LevelObjectParameters GetParameters(TVController controller)
    {
      // The lookup runs whenever the cache is null. If PrefabId has no entry, the cache stays
      // null, so every call retries and returns null until the configuration has that entry.
      // Writing PrefabId.V directly does not reset the cache.
      if (_parameters == null)
        controller.Configuration.LevelObjectParameters.TryGetValue(PrefabId.V, out _parameters);
      
      return _parameters;
    }

    public void SetPrefabId(string prefabId)
    {
      PrefabId.V = prefabId;
      _parameters = null;
    }
    
    public LevelObjectModel(string id, string prefabId, Vector2I cell, Vector3 offset, float rotation, float scale, int linkedObjectId, string metadata,
      string activeObjectArgs, LevelObjectParameters parameters)
    {
      Id = new ModelProperty<string>(id);
      PrefabId = new ModelProperty<string>(prefabId);
      Cell = new ModelProperty<Vector2I>(cell);
      Offset = new ModelProperty<Vector3>(offset);
      Rotation = new ModelProperty<float>(rotation);
      Scale = new ModelProperty<float>(scale);
      LinkedObjectsId = new ModelProperty<int>(linkedObjectId);
      SpecialObjectId = new ModelProperty<int>();
      SpecialObjectTriggered = new ModelProperty<bool>();
      Metadata = new ModelProperty<string>(metadata);
      ActiveObjectArgs = new ModelProperty<string>(activeObjectArgs);
      CustomSettings = new ModelProperty<bool>();
      // Copies the prefab defaults into per-object values with CustomSettings off.
      // LevelObjectParameters' Checked methods read these per-object values only when
      // CustomSettings is true. parameters must not be null here.
      IsPermanent = new ModelProperty<bool>(parameters.IsPermanent);
      DestroyFee = new ModelProperty<int>(parameters.DestroyFee);
      DoNotBlockDeletion = new ModelProperty<bool>(parameters.DoNotBlockDeletion);
    }

    /// <summary>
    /// The body sets nothing, so the parameter cache starts null and the first GetParameters call
    /// looks it up.
    /// </summary>
    public LevelObjectModel(BinaryReader reader) : base(reader)
    {
    }

    public void Set(LevelObjectModel other)
    {
      Id.V = other.Id.V;
      // PrefabId is written through SetPrefabId, so the cached parameters are cleared here.
      SetPrefabId(other.PrefabId.V);
      Cell.V = other.Cell.V;
      Offset.V = other.Offset.V;
      Rotation.V = other.Rotation.V;
      Scale.V = other.Scale.V;
      LinkedObjectsId.V = other.LinkedObjectsId.V;
      SpecialObjectId.V = other.SpecialObjectId.V;
      SpecialObjectTriggered.V = other.SpecialObjectTriggered.V;
      Metadata.V = other.Metadata.V;
      ActiveObjectArgs.V = other.ActiveObjectArgs.V;
      CustomSettings.V = other.CustomSettings.V;
      IsPermanent.V = other.IsPermanent.V;
      DestroyFee.V = other.DestroyFee.V;
      DoNotBlockDeletion.V = other.DoNotBlockDeletion.V;
    }
  }
}
