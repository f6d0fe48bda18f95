/*
 * Serializable vagon settings: the resource carried and a length in cells, limited to 0.2–2 only
 * by the inspector slider.
 */
using UnityEngine;

namespace Shared.Model {
	[System.Serializable]
	public struct VagonParameters {
		public ResourceType CarriedResource;
		[Tooltip("in cells")]
		[Range(0.2f, 2f)]
		public float Length;
	}
}
