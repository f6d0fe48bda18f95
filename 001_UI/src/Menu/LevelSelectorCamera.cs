/*
 * Moves the level-selector camera along LevelSelector.SizeDelta. _targetPosition is a fraction of
 * the road, set by ScrollToLevel or nudged by scroll input. Each MoveCamera call clamps that
 * fraction, SmoothDamps _position toward it over about 0.35 s, and places the camera at its Awake
 * position plus SizeDelta times _position.
 */
using Hull.Unity.Types;
using UnityEngine;

namespace Menu
{
    public class LevelSelectorCamera : CachedComponentsBehaviour
    {
        [SerializeField, CacheComponent, HideInInspector]
        private Camera _camera;

        private Vector3 _offset;

        private float _position, _targetPosition, _velocity;

        protected override void Awake()
        {
            base.Awake();

            _offset = transform.position;
        }

        public float TargetPosition
        {
            get { return _targetPosition; }
            set
            {
                _targetPosition = value;
            }
        }

        public void OnScroll(float delta)
        {
            MoveCamera(delta);
        }

        private void MoveCamera(float dy)
        {
            Vector3 sizeDelta = LevelSelector.SizeDelta;

            // The upper limit equals |koef|, which shortens the road by the field of view. With
            // SizeDelta.y of 100 and a field of view of 60, koef is 0.41.
            float koef = (sizeDelta.y - _camera.fieldOfView + 1) / sizeDelta.y;
            Vector3 sizeExtended = sizeDelta * koef;

            // Turns a scroll delta in world units into a fraction of the road length.
            float unitZ = 1 / sizeDelta.magnitude;

            float normalizedValue = dy * unitZ;

            _targetPosition = Mathf.Clamp(_targetPosition + normalizedValue, 0, sizeExtended.magnitude / sizeDelta.magnitude);
            float smoothTransform = Mathf.SmoothDamp(_position, _targetPosition, ref _velocity, .35f);
            _position = smoothTransform;

            Vector3 result = _offset + sizeDelta * _position;

            transform.position = result;
        }
    }
}
