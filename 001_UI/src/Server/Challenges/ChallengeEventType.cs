/*
 * Kinds of gameplay events reported for challenge tracking; members take implicit values from zero
 * in declaration order, so inserting a member shifts every later value.
 */
namespace Server.Challenges {
	public enum ChallengeEventType {
		TrainCrashed,
		TrainDelivered,
		WrongDelivery,
		BridgeBuilt,
		TunnelBuilt,
		RailsBuilt,
		RailsDestroyed,
		Paused,
		TrainStopped,
		EngineUpgraded,
		ObjectDestroyed,
		FundsAdded,
		FundsSpent,
		EngineBought,
		TrainReversed,
		TileTraveled,
		ProductProduced,
		NotFullTrainSent,
		FastTrackUsed,
		TimeFrozen,
		Boosted,
		FundsSpentOnIncrementalPaidDrivethrough,
		TrainCloned
	}
}
