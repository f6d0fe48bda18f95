/*
 * Each frame, using unscaled time, spins every listed transform about z at 60 degrees per second,
 * pulses its scale, and feeds each renderer's material a time value through the _UnscaledTime
 * shader property.
 */
namespace UI.ViewControllers
{
	using UnityEngine;

	public class DestroyMarkerVC : MonoBehaviour
	{
		[SerializeField]
		private MeshRenderer[] _renderers;
		
		[SerializeField]
		private Transform[] _rotations;

		private int _unscaledTime;
		
		private void Start()
		{
			this._unscaledTime = Shader.PropertyToID("_UnscaledTime");
		}

		private void Update()
		{
			// Пульсация масштаба
			Vector3 scale = (Mathf.Sin(Time.realtimeSinceStartup * 5f) * 0.125f + 1f) * Vector3.one;

			foreach (Transform rotation in this._rotations)
			{
				Vector3 newRotation = new Vector3(0, 0,
					rotation.localEulerAngles.z + Time.unscaledDeltaTime * 60f
				);

				rotation.localEulerAngles = newRotation;
				// The shared scale ranges from 0.875 to 1.125, since sin's -1..1 times 0.125 plus
				// 1.
				rotation.localScale = scale;
			}

			foreach (MeshRenderer meshRenderer in this._renderers)
			{
				meshRenderer.material.SetFloat(this._unscaledTime, Time.realtimeSinceStartup * 2.5f);
			}
		}
	}
}
