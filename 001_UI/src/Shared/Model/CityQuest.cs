/*
 * Serializable quest entry: a resource type and a count.
 */
namespace Shared.Model {
	[System.Serializable]
	public struct CityQuest {
		public ResourceType ResourceType;
		public int Count;
	}
}
