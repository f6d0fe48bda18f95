/*
 * Categories of level objects, with Other as the zero default.
 */
namespace Shared.Model
{
    public enum LevelObjectType
    {
		Other,
		Tree,
		Animal,
		ConstructionEquipment
	}
}
