/*
 * Build-schedule entry pairing a scheduled integer with a mask.
 */
namespace Shared.Model
{
    public struct BuildScheduleItem {
		public int Scheduled;
		public int Mask;
	}
}
