/*
 * Read-only description of one season bundle, set up in the inspector: its levels, index, name,
 * icon, two colours and DLC name. The class adds no logic beyond the getters.
 */
using UnityEngine;

namespace Menu
{
	/// <summary>
	/// One level entry of a bundle; being serializable lets it be edited inline in the inspector
	/// array.
	/// </summary>
	[System.Serializable]
	public class SeasonBundleItem
	{
		public string LevelName;
		public GameObject IconPrefab;
		public string Author;
	}

	public class SeasonBundleInfo : MonoBehaviour
	{
        [SerializeField]
	    private SeasonBundleItem[] _levels;

	    [SerializeField]
	    private int _index;

	    [SerializeField]
	    private string _name;

	    [SerializeField]
	    private Sprite _icon;

	    [SerializeField]
	    private Color _color;

        [SerializeField]
	    private Color _uiColor;

	    [SerializeField]
	    private string _dlcName;
		
		/// <summary>
		/// Getters return the serialized arrays and values as they are, so callers share the same
		/// array instance.
		/// </summary>
		public SeasonBundleItem[] Levels
		{
			get { return _levels; }
		}

		public int Index
		{
		    get { return _index; }
		}

		public string Name
		{
		    get { return _name; }
		}

		public Sprite Icon
		{
		    get { return _icon; }
		}

		public Color Color
		{
		    get { return _color; }
		}

		public Color UIColor
		{
		    get { return _uiColor; }
		}
        
		public string DlcName
		{
		    get { return _dlcName; }
		}
    }
}
