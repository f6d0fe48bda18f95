/*
 * Special-mechanic contract: a model updater that also offers a reset taking the model.
 */
using Shared.Model;
using Replicator.Interface.Controller;

namespace Server.SpecialMechanics {
	public interface ISpecialMechanic : IModelUpdater<TVController, TVModel, TVClient> {
		void Reset(TVModel model);
	}
}
