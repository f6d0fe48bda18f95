/*
 * Production object special behaviours; the plain members run from 0 to 22, while the hyperloops
 * set a flag bit above them.
 */
namespace Shared.Model
{
    public enum ProductionObjectSpecialMechanics
    {
		None,
		LongNonControllableTrain,
		Customs,
		Market,
		ExplodingMountain,
		KingsCross,
		Hogwarts,
		Ushuaia,
		PaidDrivethrough,
		OneWayDrivethrough,
		EmbargoStation,
		CustomRequirements,
		ColorStation,
		Decompositor,
		Warehouse,
		CountedDrivethrough,
		FastTrack,
		Gates,
		IncrementalPaidDrivethrough,
		TimeFreeze,
		Booster,
		ShortNonControllableTrain,
		CloningFacility,
		// Hyperloops
		HyperloopFlag = 4096,
		/// <summary>
		/// Equals 4095, all bits below the flag; for example, Hyperloop3 (4098) masked gives 2, its
		/// offset from Hyperloop1, while 4098 &amp; HyperloopFlag is nonzero.
		/// </summary>
		HyperloopMask = HyperloopFlag - 1,
		/// <summary>
		/// Shares the value 4096 with HyperloopFlag, so an Enum name lookup for 4096 may return
		/// either name.
		/// </summary>
		Hyperloop1 = HyperloopFlag,
		Hyperloop2 = HyperloopFlag + 1,
		Hyperloop3 = HyperloopFlag + 2,
		Hyperloop4 = HyperloopFlag + 3,
	}
}
