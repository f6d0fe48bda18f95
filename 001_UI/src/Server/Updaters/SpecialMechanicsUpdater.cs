/*
 * Picks and drives the level's single special mechanic. The constructor does nothing while
 * LevelLoader.IsEditing; otherwise it builds the implementation matching
 * GeneralModel.SpecialMechanic, and types with no case leave it null. UpdateModel forwards each
 * tick to that instance and does nothing when none exists, while Mechanics exposes the instance to
 * other code.
 */
using Client;
using Replicator.Interface.Controller;
using Replicator.Interface.View;
using Server.SpecialMechanics;
using Shared.Model;

namespace Server.Updaters
{
	public class SpecialMechanicsUpdater : IModelUpdater<TVController, TVModel, TVClient>
	{
		private ISpecialMechanic _mechanics;
		public ISpecialMechanic Mechanics => _mechanics;

		public SpecialMechanicsUpdater(TVModel model)
		{
			if (!LevelLoader.IsEditing)
			{
				if (_mechanics == null && model.GeneralModel.SpecialMechanic.V != SpecialMechanicType.None)
				{
					switch (model.GeneralModel.SpecialMechanic.V)
					{
						case SpecialMechanicType.Activators:
							_mechanics = new ActivatorsMechanics();
							break;
						case SpecialMechanicType.QuestCompletions:
							_mechanics = new QuestCompletionsMechanics();
							break;
						case SpecialMechanicType.TeslaCoils:
							_mechanics = new TeslaCoilsMechanics();
							break;
						case SpecialMechanicType.Delivery:
							_mechanics = new DeliveryMechanics();
							break;
						case SpecialMechanicType.Dam:
							_mechanics = new DamMechanics();
							break;
						case SpecialMechanicType.DeliveryEngineers:
							_mechanics = new DeliveryEngineersMechanics();
							break;
						case SpecialMechanicType.ActivatorsLoop:
							_mechanics = new ActivatorsLoopMechanics();
							break;
						case SpecialMechanicType.QuestLink:
							_mechanics = new QuestLinkMechanics();
							break;
						case SpecialMechanicType.DeliveryGrouped:
							_mechanics = new DeliveryGroupedMechanics();
							break;
					}

					// Reset runs once, at construction, so a later change of SpecialMechanic is
					// not picked up.
					_mechanics?.Reset(model);
				}
			}
		}

		public void UpdateModel(TVModel model, TVController controller, float dt)
		{
			_mechanics?.UpdateModel(model, controller, dt);
		}
	}
}
