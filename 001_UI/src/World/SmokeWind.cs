/*
 * Supplies a global wind vector for smoke that drifts smoothly between random horizontal
 * directions; the first read of Direction creates the GameObject whose Update animates it.
 */
using UnityEngine;

namespace World
{
    public class SmokeWind : MonoBehaviour
    {
        private static SmokeWind _intance;

        private static Vector3 _direction;
        private Vector3 _directionA;
        private Vector3 _directionB;

        public static Vector3 Direction
        {
            get
            {
                if (_intance == null)
                {
                    _intance = new GameObject("SmokeWind").AddComponent<SmokeWind>();
                }
                return _direction;
            }
            private set { _direction = value; }
        }

        private float _t = 1;
        private float _len = 3f;

        private void Update()
        {
            // Each segment lerps from the previous target to a new random XZ vector with
            // components in [-0.5, 0.5]; _len sets how fast _t advances, so a segment lasts 5 to
            // 20 seconds.
            if (_t > 1)
            {
                _directionA = _directionB;
                _directionB = new Vector3(Random.value - 0.5f, 0, Random.value - 0.5f);
                _t = _t - 1f;
                _len = Random.Range(0.05f, 0.2f);
            }

            _t += Time.deltaTime * _len;
            Direction = Vector3.Lerp(_directionA, _directionB, _t);
        }
    }
}
