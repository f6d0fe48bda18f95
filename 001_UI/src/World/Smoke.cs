/*
 * Emits pooled smoke particles from this object's position at random intervals scaled by game
 * speed. Each particle is driven by its own coroutine that moves it up toward a wind-shifted point
 * while scaling it along a curve, then returns it to the pool. Live instances are tracked so
 * disabling the emitter returns them all; Paused stops new spawns only.
 */
using System.Collections;
using Client;
using Hull.Unity.Pooling;
using UnityEngine;

namespace World
{
    public class Smoke : MonoBehaviour
    {
        [SerializeField] private float _intervalMin = 1f;
        [SerializeField] private float _intervalMax = 1.2f;

        [SerializeField] private float _lifetimeMin = 2f;
        [SerializeField] private float _lifetimeMax = 2.5f;

        [SerializeField] private float _heightMin = 0.25f;
        [SerializeField] private float _heightMax = 0.5f;

        [SerializeField] private float _minScale = 2f;
        [SerializeField] private float _maxScale = 4f;

        [SerializeField] private Transform[] _particles;
        [SerializeField] private AnimationCurve _animation;

        private readonly System.Collections.Generic.LinkedList<Transform> _instances = new System.Collections.Generic.LinkedList<Transform>();

        private float _nextInterval;
        private float _delta;

        public bool Paused { get; set; }
        
        private void Update()
        {
            if (!Paused)
            {
                // Time accumulates in game-speed units, and subtracting the interval instead of
                // zeroing keeps the leftover, e.g. delta 1.3 with interval 1.1 carries 0.2 into
                // the next wait. _nextInterval starts at 0, so the first Update that adds time
                // spawns at once.
                _delta += Time.deltaTime * Game.Model.GeneralModel.Speed.V;
                if (_delta > _nextInterval)
                {
                    _delta -= _nextInterval;
                    _nextInterval = Random.Range(_intervalMin, _intervalMax);

                    Spawn();
                }
            }
        }

        private void OnDisable()
        {
            foreach (var instance in _instances)
            {
                if (instance)
                    Pool.Destroy(instance);
            }
            _instances.Clear();
        }

        private void Spawn()
        {
            StartCoroutine(Updater());
        }

        private IEnumerator Updater()
        {
            var instance = Pool.Instantiate(_particles[Random.Range(0, _particles.Length)]);
            instance.Rotate(Vector3.forward, Random.value * 360f);
            var maxHeight = Random.Range(_heightMin, _heightMax);
            var lifetime = Random.Range(_lifetimeMin, _lifetimeMax);
            var scale = Random.Range(_minScale, _maxScale);

            var startPosition = transform.position;
            // The end point is a random height above the start plus the current wind vector,
            // sampled once at spawn.
            var endPosition = startPosition + maxHeight * Vector3.up + SmokeWind.Direction;

            _instances.AddLast(instance);

            var p = 0f;
            while (p < 1f)
            {
                instance.transform.localScale = _animation.Evaluate(p) * Vector3.one * scale;
				instance.transform.position = Vector3.Lerp(startPosition, endPosition, p);
                // Progress advances by game-scaled time over the lifetime, e.g. lifetime 2 at
                // speed 1 finishes in 2 seconds; at speed 0 the particle freezes.
                p += Time.deltaTime * Game.Model.GeneralModel.Speed.V / lifetime;

                yield return null;
            }

            // The Unity null check skips instances that are already destroyed.
            _instances.Remove(instance);
            if (instance)
                Pool.Destroy(instance);
        }
    }
}
