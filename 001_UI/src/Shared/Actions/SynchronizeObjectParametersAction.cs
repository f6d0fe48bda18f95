/*
 * Action that bundles string-keyed parameter tables for level objects, productions, cities,
 * engines and vagons with the prefab ids, city upgrades and game configuration they go with, so
 * all of them travel together as one action.
 */
using System.Collections.Generic;
using Replicator.Interface.Interaction;
using Client;
using Shared.Model;

namespace Shared.Actions {
	/// <summary>
	/// Because this is a struct holding dictionaries and arrays, copying it shares the same
	/// collections rather than duplicating their contents.
	/// </summary>
	public struct SynchronizeObjectParametersAction: IAction {
		public Dictionary<string, LevelObjectParameters> LevelObjectParameters;
		public Dictionary<string, ProductionObjectParameters> ProductionObjectParameters;
		public Dictionary<string, CityObjectParameters> CityObjectParameters;
		public Dictionary<string, EngineParameters> EngineObjectParameters;
		public Dictionary<string, VagonParameters> VagonObjectParameters;
		public string[] TrainPrefabIds;
		public string LongNonControllableTrainPrefabId;
		public string ShortNonControllableTrainPrefabId;
		public string HogwartsTrainPrefabId;
		public string HogwartsVagonPrefabId;
		public string UshuaiaTrainPrefabId;
		public Dictionary<string, string> CityUpgrades;
		/// <summary>
		/// Unlike the other tables, this one is keyed by ResourceType rather than by string.
		/// </summary>
		public Dictionary<ResourceType, string> VagonObjectPrefabIds;
		public string[] WorkersVagonsPrefabIds;
		public Dictionary<string, string> TenderObjectPrefabIds;
		public GameConfiguration Settings;
		public string CraterPrefabId;
	}
}
