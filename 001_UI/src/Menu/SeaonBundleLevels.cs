/*
 * Exposes read-only the level text assets assigned in the inspector.
 */
using UnityEngine;

namespace Menu
{
	public class SeaonBundleLevels : MonoBehaviour
	{
		[SerializeField]
		private TextAsset[] _levels;

		public TextAsset[] Levels
		{
			get { return _levels; }
		}
	}
}
