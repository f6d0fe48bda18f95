/*
 * Turns a Unity object into a level object: on Awake it moves the object onto the "LevelObject"
 * layer and gives it a trigger collider. When no collider exists, it builds a box collider from
 * the first renderer found in the object's hierarchy. Static helpers place a transform on a
 * terrain cell by centring the object's footprint on the surface sampled there. Footprint width
 * and height are swapped for exact quarter turns. Layer and mask lookups are cached in static
 * fields that start at -1.
 */
using System;
using Client;
using Client.Replicas;
using Hull.Types;
using Shared.Model;
using UI.Controllers;
using UnityEngine;
using Utilities.Attributes;

namespace World
{
	[DisallowMultipleComponent]
	[RequireComponent(typeof(LevelObjectController))]
	[AddComponentMenu("Train Valley 2/Level Object")]
	public class LevelObject : IdentifiedBehaviour
	{
		public static readonly string[] Groups = new string[]
		{
			"Productions",
			"Stations",
			"Cities",
			"Air",
			"Animals",
			"Architecture",
			"Arch Elements",
			"Bridges",
			"Christmas",
			"Desert",
			"Farmland",
			"Flares",
			"Forest",
			"Halloween",
			"Ice",
			"Industrial",
			"Letters",
			"Park",
			"Resources",
			"Rocks",
			"Space",
			"Tourism",
			"Tribal",
			"Urban",
			"Vehicles",
			"Winter",
			"Waste",
			"Water",
			"Activable",
			"Static Trains",
			"DLC2_1_5",
			"DLC2_6_10",
			"DLC2_11_15",
			"DLC2_16_20",
			"DLC2T_1_5",
			"DLC2T_6_10",
			"DLC2T_11_15",
			"DLC2T_16_20",
			"DLC4",
			"DLC5",
			"DLC6",
			"Legacy",
			"Ungroupped"
		};
		public static int Layer
		{
			get
			{
				// A value of -1 means not yet looked up; NameToLayer also returns -1 for an
				// unknown layer, so in that case the lookup repeats on every call.
				if (LevelObject._layer == -1)
				{
					LevelObject._layer = UnityEngine.LayerMask.NameToLayer("LevelObject");
				}
				return LevelObject._layer;
			}
		}
		public static int LayerMask
		{
			get
			{
				if (LevelObject._layerMask == -1)
				{
					LevelObject._layerMask = UnityEngine.LayerMask.GetMask(new string[]
					{
						"LevelObject"
					});
				}
				return LevelObject._layerMask;
			}
		}
		public string Group
		{
			get
			{
				return this._group;
			}
			set
			{
				this._group = value;
			}
		}
		public LevelObjectParameters Parameters
		{
			get
			{
				return this._parameters;
			}
			set
			{
				this._parameters = value;
			}
		}
		public UnityEngine.Collider Collider
		{
			get
			{
				return this._collider;
			}
		}
		protected override void Awake()
		{
			base.Awake();
			// The layer is set here so queries using LayerMask can find this object.
			base.gameObject.layer = LevelObject.Layer;
			this._collider = base.GetComponent<UnityEngine.Collider>();
			// Unity's bool conversion treats both a missing and a destroyed collider as false.
			if (!this._collider)
			{
				this._collider = base.gameObject.AddComponent<BoxCollider>();
				this.AdjustCollider((BoxCollider)this._collider, base.gameObject);
			}
			// Any collider, found or added, becomes a trigger, so it reports overlaps without
			// physically blocking.
			this._collider.isTrigger = true;
		}
		public bool AdjustCollider(BoxCollider boxCollider, UnityEngine.GameObject obj)
		{
			// Checks obj itself first, then recurses depth-first into its children and stops at
			// the first object with a renderer; returns false if none is found or boxCollider is
			// missing.
			MeshRenderer meshRenderer = obj.GetComponent<MeshRenderer>();
			SkinnedMeshRenderer skinnedRenderer = obj.GetComponent<SkinnedMeshRenderer>();
			if ((meshRenderer || skinnedRenderer) && boxCollider)
			{
				// If an object has both renderers, the MeshRenderer is used.
				Bounds bounds = meshRenderer ? meshRenderer.bounds : skinnedRenderer.bounds;
				Vector3 offset = bounds.center - obj.transform.position;
				// The y and z parts of the offset and size are swapped, e.g. bounds size (2,1,3)
				// gives collider size (2,3,1).
				boxCollider.center = new Vector3(offset.x, offset.z, offset.y);
				Vector3 size = bounds.size;
				boxCollider.size = new Vector3(size.x, size.z, size.y);
				return true;
			}
			foreach (Transform transform in obj.transform)
			{
				if (this.AdjustCollider(boxCollider, transform.gameObject))
				{
					return true;
				}
			}
			return false;
		}
		private void OnDrawGizmos()
		{
			if (this.Parameters != null)
			{
				UnityEngine.Gizmos.color = UnityEngine.Color.black;
				// The footprint is shrunk by PlacementTolerance, e.g. Width 4 with tolerance 0.25
				// draws 3 units wide; the box is one unit tall and raised half a unit to sit on
				// the pivot.
				UnityEngine.Gizmos.DrawWireCube(base.transform.position + Vector3.up * 0.5f, new Vector3((float)this.Parameters.Width * (1f - this.Parameters.PlacementTolerance), 1f, (float)this.Parameters.Height * (1f - this.Parameters.PlacementTolerance)));
			}
		}
		public static void Place(Transform transform, LevelObjectParameters parameters, TerrainModel terrainModel, Vector2I cell, float angle, Vector3 offset, float scale)
		{
			// Only the yaw is replaced, so any existing x and z rotation is kept; the scale is
			// uniform.
			transform.position = LevelObject.GetPosition(terrainModel, parameters, cell, angle, offset);
			Vector3 eulerAngles = transform.eulerAngles;
			eulerAngles.y = angle;
			transform.eulerAngles = eulerAngles;
			transform.localScale = Vector3.one * scale;
		}
		public static Vector3 GetPosition(TerrainModel terrainModel, LevelObjectParameters parameters, Vector2I cell, float angle, Vector3 offset)
		{
			int width = parameters.Width;
			int height = parameters.Height;
			// Only exact 90 or 270 degrees swap the footprint, e.g. a 2x3 object at 90 is centred
			// at cell.X+1.5, cell.Y+1.0; other angles keep the original sizes.
			if (!parameters.FreeRotation && (Mathf.Abs(angle - 90f) < Mathf.Epsilon || Mathf.Abs(angle - 270f) < Mathf.Epsilon))
			{
				width = parameters.Height;
				height = parameters.Width;
			}
			// The terrain is sampled at the footprint centre shifted by offset x and z; offset.y
			// is then added as height.
			Vector3 pointOnSurface = TerrainReplica.GetPointOnSurface(terrainModel, (float)width * 0.5f + (float)cell.X + offset.x, (float)height * 0.5f + (float)cell.Y + offset.z);
			pointOnSurface.y += offset.y;
			if (parameters.IsBridge)
			{
				// Bridges get a fixed extra lift of 0.035.
				pointOnSurface.y += 0.035f;
			}
			return pointOnSurface;
		}
		private static int _layer = -1;
		private static int _layerMask = -1;
		[SerializeField]
		private LevelObjectParameters _parameters;
		[SerializeField]
		[LevelObjectGroup]
		private string _group;
		private UnityEngine.Collider _collider;
	}
}
