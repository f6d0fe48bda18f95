using System.Linq;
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

		/// <summary>
		/// Moves the panel by the shortest shift that puts it wholly inside one of the areas (the
		/// special area, fitted to the depot first, included); a panel already inside one stays.
		/// A panel larger than an area is aligned to the area's left or top edge.
		/// </summary>
		public void PlaceInside(RectTransform rt)
		{
			RecalculateSpecialArea();
			Rect rect = RectTransformToScreenSpace(rt);
			Vector2 best = Vector2.zero;
			float bestDistance = float.MaxValue;
			foreach (RectTransform area in _areas.Append(_specialArea))
			{
				Rect a = RectTransformToScreenSpace(area);
				Vector2 shift = new Vector2(
					Mathf.Max(a.xMin - rect.xMin, Mathf.Min(0, a.xMax - rect.xMax)),
					Mathf.Max(a.yMin - rect.yMin, Mathf.Min(0, a.yMax - rect.yMax)));
				if (shift.sqrMagnitude < bestDistance)
				{
					bestDistance = shift.sqrMagnitude;
					best = shift;
				}
			}
			// The rects have a top-left origin, so a shift down the screen lowers position.y.
			rt.position += new Vector3(best.x, -best.y, 0);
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
