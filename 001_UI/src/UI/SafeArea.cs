using UnityEngine;

namespace UI
{
	public class SafeArea : MonoBehaviour
	{
		#pragma warning disable 0649

		[SerializeField]
		private RectTransform[] _areas;

		[SerializeField]
		private RectTransform _specialArea;

		[SerializeField]
		private RectTransform _depotRect;

		#pragma warning restore 0649

		public void PlaceInside(RectTransform rt)
		{
		}

		/// <summary>
		/// Converts to a top-left-origin screen rect; this relies on position being in screen
		/// pixels.
		/// </summary>
		private static Rect RectTransformToScreenSpace(RectTransform transform)
		{
			Vector2 size = Vector2.Scale(transform.rect.size, transform.lossyScale);
			Rect rect = new Rect(transform.position.x, Screen.height - transform.position.y, size.x, size.y);
			rect.x -= (transform.pivot.x * size.x);
			rect.y -= ((1.0f - transform.pivot.y) * size.y);
			return rect;
		}

		private void RecalculateSpecialArea()
		{
			Vector2 size = _specialArea.sizeDelta;
			// The new height is the screen height minus the depot rect's height, plus the gap
			// between the special area's bottom edge and the screen bottom.
			size.y = Screen.height - RectTransformToScreenSpace(_depotRect).height + (Screen.height - RectTransformToScreenSpace(_specialArea).yMax);
			_specialArea.sizeDelta = size;
		}
	}
}
