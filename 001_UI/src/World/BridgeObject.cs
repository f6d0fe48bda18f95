using UnityEngine;

namespace World
{
	/// <summary>
	/// A bridge or tunnel kind: the level object prefabs a span is made of and its price. A span
	/// has an Entrance at each end; the cells between take MainSection pieces of MainSectionLength
	/// cells each and FillSection pieces of one cell for the rest.
	/// </summary>
	[DisallowMultipleComponent, AddComponentMenu("Train Valley 2/Bridge Object")]
	public class BridgeObject : IdentifiedBehaviour
	{
		[SerializeField] private bool _isTunnel;
		[SerializeField] private bool _internal;
		[SerializeField] private int _pricePerCell;
		[SerializeField] private LevelObject _entrance;
		[SerializeField] private LevelObject _mainSection;
		[SerializeField] private int _mainSectionLength = 1;
		[SerializeField] private LevelObject _fillSection;

		public bool IsTunnel { get { return _isTunnel; } }
		public bool Internal { get { return _internal; } }
		public int PricePerCell { get { return _pricePerCell; } }
		public LevelObject Entrance { get { return _entrance; } }
		public LevelObject MainSection { get { return _mainSection; } }
		public int MainSectionLength { get { return _mainSectionLength; } }
		public LevelObject FillSection { get { return _fillSection; } }
	}
}
