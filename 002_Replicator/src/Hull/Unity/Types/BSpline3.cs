using UnityEngine;

namespace Hull.Unity.Types
{
    /// <summary>
    /// A cubic Bézier curve that starts at its first point and ends at its last, leaving along the
    /// first control point and arriving along the second. Points are looked up by distance along
    /// the curve, from 0 at the start to Length at the end; the distance is clamped to that range.
    /// </summary>
    public class BSpline3
    {
        private const int Samples = 16;

        private readonly Vector3 _start;
        private readonly Vector3 _controlPointA;
        private readonly float[] _lengths = new float[Samples + 1];

        public BSpline3(Vector3 start, Vector3 controlPointA, Vector3 controlPointB, Vector3 end)
        {
            _start = start;
            _controlPointA = controlPointA;
            ControlPointB = controlPointB;
            End = end;

            var previous = start;
            for (var i = 1; i <= Samples; i++)
            {
                var point = Evaluate((float)i / Samples);
                _lengths[i] = _lengths[i - 1] + (point - previous).magnitude;
                previous = point;
            }
        }

        public Vector3 ControlPointB { get; private set; }

        public Vector3 End { get; private set; }

        /// <summary>Arc length, measured over the sampled polyline.</summary>
        public float Length
        {
            get { return _lengths[Samples]; }
        }

        public Vector3 GetPoint(float distance)
        {
            return Evaluate(ParameterAt(distance));
        }

        /// <summary>The tangent at the distance, not normalized.</summary>
        public Vector3 GetForward(float distance)
        {
            var u = ParameterAt(distance);
            var v = 1f - u;
            return 3f * v * v * (_controlPointA - _start) + 6f * v * u * (ControlPointB - _controlPointA) + 3f * u * u * (End - ControlPointB);
        }

        private Vector3 Evaluate(float u)
        {
            var v = 1f - u;
            return v * v * v * _start + 3f * v * v * u * _controlPointA + 3f * v * u * u * ControlPointB + u * u * u * End;
        }

        /// <summary>The curve parameter 0..1 at a distance along the curve.</summary>
        private float ParameterAt(float distance)
        {
            if (distance <= 0f || Length <= 0f)
                return 0f;
            for (var i = 1; i <= Samples; i++)
            {
                if (distance <= _lengths[i])
                {
                    var segment = _lengths[i] - _lengths[i - 1];
                    var fraction = segment > 0f ? (distance - _lengths[i - 1]) / segment : 0f;
                    return (i - 1 + fraction) / Samples;
                }
            }
            return 1f;
        }
    }
}
