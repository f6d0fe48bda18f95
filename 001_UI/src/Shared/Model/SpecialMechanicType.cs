/*
 * Kinds of level special mechanics, with None as the zero default.
 */
namespace Shared.Model
{
	public enum SpecialMechanicType
	{
		None,
		Activators,
		QuestCompletions,
		TeslaCoils,
		Delivery,
		Dam,
		DeliveryEngineers,
		ActivatorsLoop,
		QuestLink,
		DeliveryGrouped
	}
}
