using UnityEngine;

namespace Utilities
{
	/// <summary>
	/// The fireworks show that ends a level: Activate turns on the effects under it, and the
	/// camera looks at CameraTarget meanwhile.
	/// </summary>
	public class Fireworks : MonoBehaviour
	{
		[SerializeField] private Transform _cameraTarget;
		[SerializeField] private GameObject[] _effects;

		public Transform CameraTarget
		{
			get { return _cameraTarget; }
		}

		public void Activate()
		{
			foreach (var effect in _effects)
				effect.SetActive(true);
		}
	}
}
