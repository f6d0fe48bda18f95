/*
 * Action data deleting a level object by runtime id, with funds and force flags.
 */
using Replicator.Interface.Interaction;
using UnityEngine;

namespace Shared.Actions {
	public struct DeleteLevelObjectAction: IAction {
		public string RuntimeId;
		public bool ReduceFunds;
		public bool Force;
	}
}
