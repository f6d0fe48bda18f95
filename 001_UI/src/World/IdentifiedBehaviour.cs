using UnityEngine;

namespace World
{
	/// <summary>
	/// A prefab that the level data names by id: PrefabId is set in the inspector (or by the
	/// workshop loader), RuntimeId is the model object an instance shows.
	/// </summary>
	public class IdentifiedBehaviour : MonoBehaviour
	{
		[SerializeField]
		protected string _id;

		public string PrefabId
		{
			get { return _id; }
		}

		public string RuntimeId { get; set; }

		protected virtual void Awake()
		{
		}
	}
}
