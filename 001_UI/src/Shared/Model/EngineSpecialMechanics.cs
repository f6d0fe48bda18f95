/*
 * Engine special behaviours, with None as the zero default.
 */
namespace Shared.Model
{
    public enum EngineSpecialMechanics
    {
		None,
		LongNonControllableTrain,
		HogwartsExpress,
		UshuaiaTrain,
		ShortNonControllableTrain
	}
}
