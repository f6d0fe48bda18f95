/*
 * Reasons a game can be lost, with None as the zero default.
 */
namespace Shared.Model
{
    public enum DefeatReason
    {
		None,
		Bancrupcy,
		LongTrainCrashed
	}
}
