using Shared.Model;
using UnityEngine;

namespace World
{
	[DisallowMultipleComponent, AddComponentMenu("Train Valley 2/Engine Object")]
	public class EngineObject : IdentifiedBehaviour
	{
		/// <summary>
		/// Per-engine parameters and the depot icon, set in the inspector.
		/// </summary>
		[SerializeField] private EngineParameters _parameters;
		[SerializeField] private Sprite _icon;

		public EngineParameters Parameters
		{
			get { return _parameters; }
		}

		public Sprite Icon
		{
			get { return _icon; }
		}
	}
}
