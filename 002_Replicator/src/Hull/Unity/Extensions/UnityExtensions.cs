using Hull.Unity.Pooling;
using UnityEngine;
using UnityEngine.UI;

namespace Hull.Unity.Extensions
{
    public static class UnityExtensions
    {
        /// <summary>Sets the value without raising onValueChanged.</summary>
        public static void SetValueSilently(this Toggle toggle, bool value)
        {
            toggle.SetIsOnWithoutNotify(value);
        }

        /// <summary>Sets the value without raising onValueChanged.</summary>
        public static void SetValueSilently(this Dropdown dropdown, int value)
        {
            dropdown.SetValueWithoutNotify(value);
        }

        /// <summary>Sets the value without raising onValueChanged.</summary>
        public static void SetValueSilently(this Slider slider, float value)
        {
            slider.SetValueWithoutNotify(value);
        }

        /// <summary>Sets the text without raising onValueChanged.</summary>
        public static void SetValueSilently(this InputField inputField, string value)
        {
            inputField.SetTextWithoutNotify(value);
        }

        /// <summary>Hands every child to Pool.Destroy; pooled children stay, inactive, under the transform.</summary>
        public static void RemoveAllChildren(this Transform transform)
        {
            for (var i = transform.childCount - 1; i >= 0; i--)
                Pool.Destroy(transform.GetChild(i).gameObject);
        }

        /// <summary>The point inside the bounds closest to the given point.</summary>
        public static Vector3 Clamp(this Bounds bounds, Vector3 point)
        {
            var min = bounds.min;
            var max = bounds.max;
            return new Vector3(Mathf.Clamp(point.x, min.x, max.x), Mathf.Clamp(point.y, min.y, max.y), Mathf.Clamp(point.z, min.z, max.z));
        }
    }
}
