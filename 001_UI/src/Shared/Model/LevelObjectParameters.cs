using Hull.Types;
using UnityEngine;
using System.Linq;
using System;

namespace Shared.Model
{
  /// <summary>
  /// Per-prefab settings. The string form below is a '|'-separated list whose field order must
  /// match ToString.
  /// </summary>
  [Serializable]
  public class LevelObjectParameters
  {
    /// <summary>
    /// Width of the object in cells
    /// </summary>
    [Tooltip("Width of the object in cells")]
    [Range(1, 32)]
    public int Width;

    /// <summary>
    /// Height of the object in cells
    /// </summary>
    [Tooltip("Height of the object in cells")]
    [Range(1, 32)]
    public int Height;

    /// <summary>
    /// Allows to move object inside cell.
    /// Greater value - more freedom
    /// </summary>
    [Tooltip("Allows to move object inside cell. Greater value - more freedom")]
    [Range(0.0f, 0.75f)]
    public float PlacementTolerance = 0;

    /// <summary>
    /// Free rotation allows object to be rotated on any angle, not only 90 degrees step
    /// </summary>
    [Tooltip("Free rotation allows object to be rotated on any angle, not only 90 degrees step")]
    public bool FreeRotation = false;

    /// <summary>
    /// Cannot be deleted in game
    /// </summary>
    [Tooltip("Cannot be deleted in game")]
    public bool IsPermanent = false;

    /// <summary>
    /// Permament object is transparent to rails
    /// </summary>
    [Tooltip("Permament object is transparent to rails")]
    public bool DoNotBlockDeletion = false;

    /// <summary>
    /// Cannot be moved, scaled or rotated even in editor
    /// </summary>
    [Tooltip("Cannot be moved, scaled or rotated even in editor")]
    public bool IsImmutable = false;

    /// <summary>
    /// Penalty that will be payed when object is destoyed
    /// </summary>
    [Tooltip("Penalty that will be payed when object is destoyed")]
    public int DestroyFee = 0;

    public bool IsBridge = false;

    /// <summary>
    /// IsBridge should be set too!
    /// </summary>
    [Tooltip("IsBridge should be set too!")]
    public bool IsTunnel = false;
    
    /// <summary>
    /// Rais can't be builded under this surface (e.g. water)
    /// </summary>
    [Tooltip("Rais can't be builded under this surface (e.g. water)")]
    public bool RailsRestrictedUderSurface = false;
    
    public LevelObjectType Type;
    public bool Internal = false;

    public bool NonScaleable = false;
    
    public MetaKey MetaKey;

    public LevelObjectParameters() { }

    /// <summary>
    /// The first 12 fields are required. The last two are optional so shorter strings still parse.
    /// A bad or short string throws.
    /// </summary>
    public LevelObjectParameters(string data)
    {
      var values = data.Split('|');
      Width = int.Parse(values[0]);
      Height = int.Parse(values[1]);
      // Invariant culture keeps the decimal separator the same on every locale.
      PlacementTolerance = float.Parse(values[2], System.Globalization.CultureInfo.InvariantCulture);
      FreeRotation = bool.Parse(values[3]);
      IsPermanent = bool.Parse(values[4]);
      DoNotBlockDeletion = bool.Parse(values[5]);
      IsImmutable = bool.Parse(values[6]);
      DestroyFee = int.Parse(values[7]);
      IsBridge = bool.Parse(values[8]);
      IsTunnel = bool.Parse(values[9]);
      RailsRestrictedUderSurface = bool.Parse(values[10]);
      // The type is stored as its integer value.
      Type = (LevelObjectType)int.Parse(values[11]);
      if (values.Length > 12)
        Internal = bool.Parse(values[12]);
      if (values.Length > 13)
        NonScaleable= bool.Parse(values[13]);
    }

    public override string ToString()
    {
      return String.Join("|", new[]
      {
        Width.ToString(),
        Height.ToString(),
        PlacementTolerance.ToString(System.Globalization.CultureInfo.InvariantCulture),
        FreeRotation.ToString(),
        IsPermanent.ToString(),
        DoNotBlockDeletion.ToString(),
        IsImmutable.ToString(),
        DestroyFee.ToString(),
        IsBridge.ToString(),
        IsTunnel.ToString(),
        RailsRestrictedUderSurface.ToString(),
        ((int) Type).ToString(),
        Internal.ToString(),
        NonScaleable.ToString()
      });
    }

    /// <summary>
    /// A model with CustomSettings on uses its own values. Otherwise the prefab defaults apply.
    /// </summary>
    public bool IsPermanentChecked(LevelObjectModel model)
    {
      return !model.CustomSettings.V ? IsPermanent : model.IsPermanent.V;
    }

    public bool DoNotBlockDeletionChecked(LevelObjectModel model)
    {
      return !model.CustomSettings.V ? DoNotBlockDeletion : model.DoNotBlockDeletion.V;
    }

    public int DestroyFeeChecked(LevelObjectModel model)
    {
      return !model.CustomSettings.V ? DestroyFee : model.DestroyFee.V;
    }
  }
}
