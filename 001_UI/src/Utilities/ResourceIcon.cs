using Shared.Model;

namespace Utilities
{
	/// <summary>
	/// Indices of the special icons in UIPrefabs.ResourceIcons, which holds the ResourceType
	/// icons followed by the SpecialResourceType ones.
	/// </summary>
	public enum ResourceIcon
	{
		Electricity = (int)ResourceType.Electricity,
		ElectricityOff = (int)SpecialResourceType.NoElectricity,
		DollarOn = (int)SpecialResourceType.CustomsOpen,
		DollarOff = (int)SpecialResourceType.CustomsClosed,
		Dynamite = (int)SpecialResourceType.Explosion,
		TimerInhibitor = (int)SpecialResourceType.TimeFreeze,
		Booster = (int)SpecialResourceType.Booster,
		Booster2 = (int)SpecialResourceType.NoBooster,
		Cloning = (int)SpecialResourceType.CloningFacility
	}
}
