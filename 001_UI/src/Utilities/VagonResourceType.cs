using Shared.Model;

namespace Utilities
{
	/// <summary>
	/// The coloured wagons' loads; they start at the first coloured resource.
	/// </summary>
	public enum VagonResourceType
	{
		Ore = (int)ResourceType.ColorA
	}
}
