/*
 * Drifts the camera slowly around its start position while keeping it aimed at the point where its
 * initial view ray hits the plane y = 0. _direction acts as a velocity that accelerates toward a
 * random point within 0.25 units of the start. That point is replaced every 10 seconds of unscaled
 * time (_t grows 0.1 per second), so the drift continues when timeScale is 0.
 */
using UnityEngine;

namespace Menu
{
	public class MenuCamera : MonoBehaviour
	{
		private Vector3 _initialPosition;

		private Vector3 _target;

		private Vector3 _lookat;

		private Vector3 _direction;

		private Vector3 _nextDirection;

		private float _t;

		private float _t2;

		private Vector3 RandomDirection => _initialPosition + Random.insideUnitSphere * 0.25f;

		private void Start()
		{
			_initialPosition = base.transform.position;
			_target = RandomDirection;
			Ray ray = new Ray(base.transform.position, base.transform.forward);
			new Plane(Vector3.up, Vector3.zero).Raycast(ray, out var enter);
			_lookat = ray.GetPoint(enter);
		}

		private void Update()
		{
			_direction += (_target - base.transform.position) * Time.unscaledDeltaTime * 0.1f;
			_t += Time.unscaledDeltaTime * 0.1f;
			if (_t > 1f)
			{
				_target = RandomDirection;
				_t = 0f;
			}
			base.transform.position += _direction * Time.unscaledDeltaTime * 0.1f;
			base.transform.forward = _lookat - base.transform.position;
		}
	}
}
