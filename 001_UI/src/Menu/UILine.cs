/*
 * Stretches and rotates a UI image so it draws a straight segment from PointA to PointB with
 * thickness Width. Callers set the points and width at any time, and LateUpdate rebuilds the rect
 * every frame after Update logic has moved them.
 */
using Hull.Unity.Types;
using UnityEngine;
using UnityEngine.UI;

namespace Menu
{
    [RequireComponent(typeof(RectTransform))]
    [RequireComponent(typeof(Image))]
    public class UILine : CachedComponentsBehaviour
    {
        [SerializeField]
        [CacheComponent]
        [HideInInspector]
        private RectTransform _rectTransform;

        [SerializeField]
        [CacheComponent]
        [HideInInspector]
        private Image _image;

        public float Width;

        /// <summary>
        /// Both points are in the parent's local space, because PointA is assigned to
        /// localPosition.
        /// </summary>
        public Vector3 PointA { get; set; }

        public Vector3 PointB { get; set; }

        private void LateUpdate()
        {
            Vector3 sourceDelta = PointB - PointA;
            // The rect's length is the distance between the points and its height is Width, for
            // example A=(0,0) and B=(3,4) give length 5.
            _rectTransform.sizeDelta = new Vector2(sourceDelta.magnitude, Width);
            // A left-middle pivot puts the rect's start edge at PointA, so it extends toward
            // PointB once rotated.
            _rectTransform.pivot = new Vector2(0, 0.5f);
            _rectTransform.localPosition = PointA;
            // atan2 gives the direction in radians and the factor converts it to degrees, so (3,4)
            // yields about 53.13.
            float angle = Mathf.Atan2(sourceDelta.y, sourceDelta.x) * 57.29578f;
            _rectTransform.rotation = Quaternion.Euler(0, 0, angle);
        }

        public Image Image
        {
            get { return _image; }
        }
    }
}
