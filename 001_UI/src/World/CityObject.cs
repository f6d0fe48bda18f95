using Shared.Model;
using UnityEngine;

namespace World
{
	/// <summary>
	/// Marks a level object prefab as a city. Upgrade is the prefab the city turns into, if any.
	/// </summary>
	[DisallowMultipleComponent, AddComponentMenu("Train Valley 2/City Object")]
	public class CityObject : MonoBehaviour
	{
		[SerializeField] private CityObjectParameters _parameters;
		[SerializeField] private GameObject _upgrade;

		public CityObjectParameters Parameters
		{
			get { return _parameters; }
		}

		public GameObject Upgrade
		{
			get { return _upgrade; }
		}
	}
}
