/*
 * Special resource kinds numbered upward from an explicit 112, so CloningFacility is 119.
 */
namespace Shared.Model
{
    public enum SpecialResourceType
    {
        NoElectricity = 112,
        CustomsOpen,
        CustomsClosed,
        Explosion,
        TimeFreeze,
        Booster,
        NoBooster,
        CloningFacility
	}
}
