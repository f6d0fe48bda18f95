/*
 * Holds a wagon's serialized parameters and, when it is set, the engine this wagon serves as
 * tender for; both are exposed read-only.
 */
using Shared.Model;
using UnityEngine;
namespace World
{
	[DisallowMultipleComponent, AddComponentMenu("Train Valley 2/Vagon Object")]
	public class VagonObject : IdentifiedBehaviour
	{

		[SerializeField] private VagonParameters _parameters;

		[SerializeField]
		private EngineObject _tenderForEngine;
		public EngineObject TenderForEngine
		{
			get
			{
				return this._tenderForEngine;
			}
		}

		public VagonParameters Parameters
		{
			get
			{
				return this._parameters;
			}
		}
	}
}
