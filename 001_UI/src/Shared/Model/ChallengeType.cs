/*
 * Kinds of challenge goals and limits; members take implicit values from zero in declaration
 * order, so BlowUpXTrains is 0 and ReplicateXTrains is 32.
 */
namespace Shared.Model
{
    public enum ChallengeType
    {
		BlowUpXTrains,

		BuildAtLeastXRailTiles,

		BuildXBridges,

		BuildXTunnels,

		DeliverAtLeastXTrains,

		DestroyObjectsAtLeastForXDollars,

		DoNotBuildBridges,

		DoNotBuildMoreThanXRailTiles,

		DoNotBuildTunnels,

		DoNotBuyMoreThanXEngines,

		DoNotCrashTrains,

		DoNotDestroyObjectsMoreThanXDollars,

		DoNotDestroyRails,

		DoNotPause,

		DoNotStopTrains,

		DoNotUpgradeEngines,

		DoWrongDeliverXTimes,

		EarnAtLeastXDollars,

		NoWrongDelivers,

		SpentAtLeastXDollars,

		DoNotBuildMoreThanXBridges,

		DoNotBuildMoreThanXTunnels,
		
		/// <summary>
		/// Implicit numbering makes this 22, so inserting a member above it shifts this value and
		/// every later one.
		/// </summary>
		DoNotReverseTrains,

		TravelXTiles,

		ProduceXProducts,

		BuyXEngines,

		DoNotSendNotFullTrains,

		DoNotUseFastTracks,

		KeepWorkingCatalystXSeconds,

		KeepWorkingInhibitorXSeconds,

		PayXProgressiveTaxes,

		TravelXTilesWithInhibitorWorking,
		
		ReplicateXTrains
	}
}
