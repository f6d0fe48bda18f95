/*
 * Advances every production building on the level each tick. Buildings gather ingredients and run
 * a timer scaled by game speed and boosts, then pay out money, trains or stored products and try
 * to restart. UpdateModel visits productions in a cached order (boosters, then electricity
 * producers, then the rest), so booster changes made in a pass already apply to buildings handled
 * after them. It calls Produce and then StartProduction, which asks CanProduce whether a new cycle
 * may begin. Boosters keep BoostValue counters on their neighbours through ChangeBoostedInArea,
 * and customs posts open or close rail cells through ChangeCustomsRailways, which also recomputes
 * electricity; play statistics in UserStat are set along the way.
 */
using System;
using System.Collections.Generic;
using Hull.Extensions;
using Hull.Types;
using Replicator.Interface.Controller;
using Replicator.Interface.View;
using Server.Challenges;
using Server.SpecialMechanics;
using Shared.Model;
using Shared.Model.Utils;
using UnityEngine;
using Utilities;

namespace Server.Updaters
{
	/// <summary>
	/// Логика работы по обработке ресурсов.
	/// Заходим по предметам, если ресурсов достаточно, выдаем в
	/// обработке через пропорциональное время. Обработанный
	/// материал перемещаем в производственный ящик
	/// </summary>
	public class ProductionsUpdater : IModelUpdater<TVController, TVModel, TVClient>
	{
		/// <summary>
		/// Production ids ordered so boosters run first, then electricity producers, then the rest.
		/// Rebuilt whenever the set of production ids changes.
		/// </summary>
		List<string>				_sortedKeys;
		
		public void UpdateModel(TVModel model, TVController controller, float dt)
		{
			// Game speed scales every timer below, including the FreezeTime statistic.
			dt *= model.GeneralModel.Speed.V;

			if (!model.GeneralModel.IsPaused.V)
			{
				int timeFrozen = 0;
				var productionModels = model.LevelObjectsModel.Productions;
				var levelObjectModels = model.LevelObjectsModel.Objects;
				// The cached order is rebuilt only when the id set differs. An equal count with
				// every current id already cached means the same set, so on most ticks no sorting
				// happens.
				var keysChanged = _sortedKeys == null || _sortedKeys.Count != productionModels.Count;
				if (!keysChanged)
				{
					foreach (var pair in productionModels)
					{
						if (!_sortedKeys.Contains(pair.Key))
						{
							keysChanged = true;
							break;
						}
					}
				}
				if (keysChanged)
				{
					_sortedKeys = productionModels.Keys.ToList(false);
					// The comparator returns -1 or 1 only when the two differ in being a booster
					// or an electricity producer, and 0 otherwise. For example, [mine, powerplant,
					// booster] becomes [booster, powerplant, mine]; it sets no order among equal
					// entries.
					_sortedKeys.Sort((a, b) =>
					{
						var aBooster = controller.Configuration.ProductionObjectParameters[levelObjectModels[a].PrefabId.V].SpecialMechanics == ProductionObjectSpecialMechanics.Booster;
						var bBooster = controller.Configuration.ProductionObjectParameters[levelObjectModels[b].PrefabId.V].SpecialMechanics == ProductionObjectSpecialMechanics.Booster;
						var aElectro = productionModels[a].ProducingResource.V == ResourceType.Electricity;
						var bElectro = productionModels[b].ProducingResource.V == ResourceType.Electricity;
						if (aBooster != bBooster)
						{
							return aBooster ? -1 : 1;
						}
						if (aElectro != bElectro)
						{
							return aElectro ? -1 : 1;
						}
						return 0;
					});
				}
				var recalculateElectricity = false;
				foreach (var productionModelPair in _sortedKeys)
				{
					var productionModel = productionModels[productionModelPair];
					var levelObjectParameters = controller.Configuration.ProductionObjectParameters[levelObjectModels[productionModelPair].PrefabId.V];
					// Electricity-producing customs posts have no timer: IsProducing just mirrors
					// IsEnergized, and each change opens or closes their rails.
					if (levelObjectParameters.SpecialMechanics == ProductionObjectSpecialMechanics.Customs && productionModel.ProducingResource.V == ResourceType.Electricity)
					{
						// Переключаем рельсы, если нужно
						if (productionModel.IsEnergized.V != productionModel.IsProducing.V)
						{
							productionModel.IsProducing.V = productionModel.IsEnergized.V;
							ChangeCustomsRailways(model, controller, productionModel.IsProducing.V, productionModelPair);
						}
					}
					else
					{
						//
						// Производим ресурс
						//
						var isProducing = false;
						// The timer advances only when the building needs no electricity or is
						// energized; an unpowered building keeps its progress but stalls.
						if (productionModel.IsProducing.V)
						{
							//
							// Проверяем что зданию хватает электричества
							//
							if (!productionModel.RequiredResources.Contains(ResourceType.Electricity) || productionModel.IsEnergized.V)
							{
								productionModel.ProductionTime.V += dt;
								if (productionModel.BoostValue.V > 0)
								{
									// Any positive BoostValue doubles the rate, so dt 0.1 adds
									// 0.2. The value counts running boosters in range, but two
									// overlapping boosters still only double it.
									productionModel.ProductionTime.V += dt;
								}
								isProducing = true;
							}

							// Markets ignore their configured time and fire every 0.2 of scaled
							// time, while electricity producers take 0.5 longer than configured.
							float timeToProduce = productionModel.TimeToProduce.V;
							if (levelObjectParameters.SpecialMechanics == ProductionObjectSpecialMechanics.Market)
							{
								timeToProduce = 0.2f;
							}
							else if (productionModel.ProducingResource.V == ResourceType.Electricity)
							{
								timeToProduce += 0.5f;
							}

							//
							// Если время произошло, сбрасываем таймер и производим ресурс
							//
							if (productionModel.ProductionTime.V >= timeToProduce &&
							    productionModel.TimeToProduce.V > 0 &&
							    levelObjectParameters.SpecialMechanics != ProductionObjectSpecialMechanics.Gates)
							{
								// A zero TimeToProduce never fires, and neither do Gates. Produce
								// clears IsProducing, so StartProduction right after begins the
								// next cycle at once if CanProduce allows, for example when enough
								// ingredients remain stored.
								Produce(productionModelPair, productionModel, levelObjectParameters, model, controller);
								StartProduction(productionModel, levelObjectParameters, model, controller, productionModelPair);
								if (productionModel.ProducingResource.V == ResourceType.Electricity)
								{
									// Energized flags are recomputed once after the loop rather
									// than once per producer.
									recalculateElectricity = true;
								}
							}
						}
						else if (levelObjectParameters.TimeBasedProduction)
						{
							// Idle time-based buildings poll each tick for their start; CanProduce
							// compares level time with StoreSize for them.
							StartProduction(productionModel, levelObjectParameters, model, controller, productionModelPair);
						}

						//
						// Уведомляем бустер о начале или окончании работы
						//
						if (productionModel.WasProducing.V)
						{
							// WasProducing holds last tick's isProducing. A booster therefore
							// applies +1 to its neighbours when it actually starts running and -1
							// when it stops, including when it stalls for lack of power, keeping
							// each neighbour's BoostValue equal to the number of running boosters
							// in range.
							if (!isProducing && levelObjectParameters.SpecialMechanics == ProductionObjectSpecialMechanics.Booster)
							{
								ChangeBoostedInArea(productionModelPair, -1, model);
							}
						}
						else if (isProducing && levelObjectParameters.SpecialMechanics == ProductionObjectSpecialMechanics.Booster)
						{
							ChangeBoostedInArea(productionModelPair, 1, model);
						}

						//
						// Замораживаемся
						//
						productionModel.WasProducing.V = isProducing;
						if (levelObjectParameters.SpecialMechanics == ProductionObjectSpecialMechanics.TimeFreeze)
						{
							if (isProducing)
							{
								// timeFrozen counts TimeFreeze buildings running this tick, and it
								// is written to GeneralModel.TimeFrozen only when it changes.
								timeFrozen++;
								UserStat.FreezerUsed = true;
							}
						}
					}
				}
				
				//
				// Объявляем об изменениях в производстве
				//
				if (recalculateElectricity)
				{
					ElectricityUpdater.RecalculateEnergized();
				}

				if (timeFrozen != model.GeneralModel.TimeFrozen.V)
				{
					model.GeneralModel.TimeFrozen.V = timeFrozen;
					if (timeFrozen == 0)
					{
						// The FreezeTime statistic restarts once no freezer runs; otherwise it
						// grows by scaled dt on each frozen tick.
						UserStat.FreezeTime = 0;
					}
				}

				if (timeFrozen != 0)
				{
					UserStat.FreezeTime += dt;
					// FrozenAndBoosted is set the first time any production has a positive
					// BoostValue during a freeze, and it is not checked again after that.
					if (!UserStat.FrozenAndBoosted)
					{
						foreach (var (i, p) in model.LevelObjectsModel.Productions)
						{
							if (p.BoostValue.V > 0)
							{
								UserStat.FrozenAndBoosted = true;
								break;
							}
						}
					}
				}
			}

			// This check runs even while paused. AllProductionIdle is set once no production has
			// IsProducing set, and it is never cleared here.
			if (!UserStat.AllProductionIdle)
			{
				if (model.LevelObjectsModel.Productions.All(p => !p.Value.IsProducing.V))
				{
					UserStat.AllProductionIdle = true;
				}
			}
		}

		/// <summary>
		/// Decides whether an idle building may begin a cycle, answering by mechanic first and by
		/// stored ingredients last.
		/// </summary>
		private static bool CanProduce(TVModel model, ProductionModel productionModel, ProductionObjectParameters parameters)
		{
			if (parameters.TimeBasedProduction)
			{
				// For time-based buildings StoreSize serves as a start threshold on level time:
				// StoreSize 30 lets the building start once LevelTime passes 30.
				return model.GeneralModel.LevelTime > productionModel.StoreSize.V;
			}

			if (parameters.SpecialMechanics == ProductionObjectSpecialMechanics.Warehouse ||
			    parameters.SpecialMechanics == ProductionObjectSpecialMechanics.ExplodingMountain ||
			    parameters.SpecialMechanics == ProductionObjectSpecialMechanics.PaidDrivethrough ||
			    parameters.SpecialMechanics == ProductionObjectSpecialMechanics.IncrementalPaidDrivethrough ||
			    parameters.SpecialMechanics == ProductionObjectSpecialMechanics.OneWayDrivethrough ||
			    parameters.SpecialMechanics == ProductionObjectSpecialMechanics.CloningFacility ||
			    parameters.SpecialMechanics == ProductionObjectSpecialMechanics.FastTrack || 
					parameters.SpecialMechanics == ProductionObjectSpecialMechanics.Gates ||
			    parameters.SpecialMechanics == ProductionObjectSpecialMechanics.ColorStation ||
			    parameters.SpecialMechanics == ProductionObjectSpecialMechanics.EmbargoStation)
			{
				// These mechanics never start a timed cycle through this path.
				return false;
			}

			// CountedDrivethrough may run only while its counter is empty; Produce fills the
			// counter up to StoreSize.
			if (parameters.SpecialMechanics == ProductionObjectSpecialMechanics.CountedDrivethrough)
				return productionModel.ProducedResources.V == 0;
			
			if (parameters.SpecialMechanics == ProductionObjectSpecialMechanics.Market)
			{
				// A market keeps producing until ProducedResources reaches StoreSize.
				return productionModel.ProducedResources.V < productionModel.StoreSize.V; // пустые рекламные щиты оставляем пустыми
			}
			
			var storedResources = productionModel.StoredResources;
			var requiredResources = productionModel.RequiredResources;
			
			// Хранилище заполнено, нечего больше складывать
			if (productionModel.ProducedResources.V >= productionModel.StoreSize.V)
				return false;

			// проверяем, заполненны ли связанные под-хранилища для продукта
			if(parameters.SpecialMechanics == ProductionObjectSpecialMechanics.Decompositor)
			{
				// A decompositor does not start if any of its outputs already fills StoreSize
				// entries in StoredProducedResources. For example, StoreSize 2 and a sub-store of
				// [Iron, Iron, Coal] block a decompositor that outputs Iron.
				foreach (var producingResource in productionModel.ProducingResources)
				{
					// считаем, сколько осталось места в подхранилищах для продукта
					int counter = 0;
					foreach (var subStoreResource in productionModel.StoredProducedResources)
					{
						if (subStoreResource == producingResource)
						{
							counter++;

							//заняты подстораджи для продукта - не производим
							if (counter >= productionModel.StoreSize.V)
								return false;
						}
					}
				}
			}
			
			var sufficientIngredientsForProduction = false;
			if (parameters.SpecialMechanics == ProductionObjectSpecialMechanics.Customs)
			{
				// Достаточно даже одного ресурса
				sufficientIngredientsForProduction = (storedResources.Count > 0);
			}
			else
			{
				// Electricity is required but never stored, so it is taken off the needed count.
				// Required [Coal, Coal, Electricity] with stored [Coal] gives 1 < 2, so false.
				// Stored [Coal, Coal, Wood] passes the count, and the per-type check then finds 2
				// Coal against 2 needed.
				if (storedResources.Count >= requiredResources.Count - (requiredResources.Contains(ResourceType.Electricity) ? 1 : 0))
				{
					sufficientIngredientsForProduction = true;
					// Посчитаем сколько есть каждого ингредиента на складе 
					foreach (var requiredResource in requiredResources)
					{
						if (requiredResource != ResourceType.Electricity)
						{
							// сколько каждого ресурса требуется
							var requiredCount = 0;
							// Counts are recomputed for each entry, so a type listed twice is
							// checked twice with the same result.
							foreach (var production in requiredResources)
							{
								if (production == requiredResource)
								{
									requiredCount++;
								}
							}

							// сколько каждого ресурса имеется на складе
							var storedCount = 0;
							foreach (var production in storedResources)
							{
								if (production == requiredResource)
								{
									storedCount++;
								}
							}

							// если не хватает даже одного ресурса -завязываем
							if (storedCount < requiredCount)
							{
								sufficientIngredientsForProduction = false;
								break;
							}
						}
					}
				}
			}

			if (sufficientIngredientsForProduction)
				return true;

			return false;
		}
		
		/// <summary>
		/// Starts a cycle only when the building is idle, not Incomplete, and CanProduce agrees.
		/// The timer restarts from zero, and an electricity producer triggers an energized
		/// recalculation right away.
		/// </summary>
		public static void StartProduction(ProductionModel productionModel, ProductionObjectParameters parameters, TVModel model, TVController controller, string productionId)
		{
			if (!productionModel.IsProducing.V && !productionModel.Incomplete.V && CanProduce(model, productionModel, parameters))
			{
				productionModel.IsProducing.V = true;
				productionModel.ProductionTime.V = 0;

				if (productionModel.ProducingResource.V == ResourceType.Electricity)
				{
					ElectricityUpdater.RecalculateEnergized();
				}
			}

			// Non-electric customs posts push IsProducing to their rails on every call, whether or
			// not a cycle just started, so their rails are open exactly while a cycle runs.
			if (!(parameters.SpecialMechanics == ProductionObjectSpecialMechanics.Customs && productionModel.ProducingResource.V != ResourceType.Electricity))
				return;

			// Custom production object can change this flag even if it's currently DEactivated
			ChangeCustomsRailways(model, controller, productionModel.IsProducing.V, productionId);
		}

		/// <summary>
		/// Rebuilds Boostable from scratch: it clears every flag, then marks each production within
		/// some booster's radius. Delta 0 leaves the BoostValue counters unchanged.
		/// </summary>
		public static void RecalculateBoostableFlag(TVModel model, TVController controller)
		{
			foreach (var (i, p) in model.LevelObjectsModel.Productions)
			{
				p.Boostable.V = false;
			}

			foreach (var (boosterId, otherId) in model.LevelObjectsModel.Productions)
			{
				var levelObject = model.LevelObjectsModel.Objects[boosterId];
				var parameters = controller.Configuration.ProductionObjectParameters[levelObject.PrefabId.V];
				if (parameters.SpecialMechanics == ProductionObjectSpecialMechanics.Booster)
				{
					ChangeBoostedInArea(boosterId, 0, model);
				}
			}
		}
		
		/// <summary>
		/// Marks every other production whose cell lies within radius of the booster, measured as
		/// the Magnitude of the cell difference, as Boostable, and adds delta to its BoostValue;
		/// the booster itself is skipped. Calls with +1 and -1 must stay paired for each booster,
		/// or BoostValue drifts from the number of running boosters.
		/// </summary>
		private static void ChangeBoostedInArea(string boosterProductionId, int delta, TVModel model)
		{
			var boosterCell = model.LevelObjectsModel.Objects[boosterProductionId].Cell.V;
			var radius = model.LevelObjectsModel.Productions[boosterProductionId].Radius.V;

			foreach (var pair in model.LevelObjectsModel.Productions)
			{
				if (boosterProductionId == pair.Key)
					continue;
				
				var otherCell = model.LevelObjectsModel.Objects[pair.Key].Cell.V;

				if ((boosterCell - otherCell).Magnitude <= radius)
				{
					pair.Value.Boostable.V = true;
					pair.Value.BoostValue.V += delta;

					if (delta > 0)
					{
						UserStat.BoosterUsed = true;
					}
				}
			}
		}

		/// <summary>
		/// Writes the customs post's blocked cells with sizingMask when open or an empty mask when
		/// closed, on both Rails and Undeletable. It then recomputes energized flags because rail
		/// links have changed.
		/// </summary>
		private static void ChangeCustomsRailways(TVModel model, TVController controller, bool open, string productionId)
		{
			model.GetCustomsBlockedCells(controller, productionId, out var min, out var max, out var sizingMask);

			var cellDelta = max - min;
			// The cells lie along one axis, and count is the distance along it; the run starts at
			// min and stops before max. For example, min (2,5) and max (6,5) give delta (4,0),
			// count 4, and cells x = 2..5.
			var count = Mathf.Abs(cellDelta.X == 0 ? cellDelta.Y : cellDelta.X);
			cellDelta = cellDelta.Clamped();
			for (int i = 0; i < count; i++)
			{
				var cellIndex = model.TerrainModel.GetCellIndex(min);
				model.RailsModel.Rails[cellIndex] = (!open) ? DirectionMask.Empty : sizingMask;
				model.RailsModel.Undeletable[cellIndex] = (!open)? DirectionMask.Empty : sizingMask;
				min += cellDelta;
			}

			ElectricityUpdater.RecalculateEnergized();
		}

		private static void Produce(string productionId, ProductionModel productionModel, ProductionObjectParameters parameters, TVModel model, TVController controller)
		{
			// Pays out one finished cycle and ends by clearing IsProducing and the timer, except
			// for electricity customs, which return early.
			var producedMoney = productionModel.ProducingResource.V == ResourceType.Money;

			if (parameters.TimeBasedProduction)
			{
				if (producedMoney)
				{
					var money = controller.Configuration.Settings.ResourceReward[(int)ResourceType.Money];
					model.GeneralModel.Money += money;
					MoneyUtils.ShowFundsChangeAboveLevelObject(money, productionId);
				}
				else
				{
					TrainsUpdater.DispatchTrain(model, controller, productionId, -1, productionModel.ProducingResource.V, -1, 10, null);
				}
				
				if (parameters.TimeBasedProduction && parameters.Once)
				{
					// A run-once building gets TimeToProduce 31536000, which pushes any next cycle
					// far out.
					productionModel.TimeToProduce.V = 31536000;
				}
			}
			else
			{
				if (parameters.SpecialMechanics == ProductionObjectSpecialMechanics.Customs)
				{
					if (productionModel.ProducingResource.V == ResourceType.Electricity)
						return;
					
					// Customs consume one stored resource per cycle, the last one in the list.
					productionModel.StoredResources.RemoveAt(productionModel.StoredResources.Count - 1);
				}
				// если счетчик проезжего, то вне зависимости какой тип поезда проехал - опустошаем весь сток счетчика проезжего
				else if(parameters.SpecialMechanics == ProductionObjectSpecialMechanics.CountedDrivethrough)
				{
					productionModel.ProducedResources.V = productionModel.StoreSize.V;
				}
				else
				{
					var requiredResources = productionModel.RequiredResources;
					var storedResources = productionModel.StoredResources;

					// Consumption keeps only the surplus of each required type. Required [Coal,
					// Coal, Wood] with stored [Coal, Wood, Coal, Coal] skips two Coal and keeps
					// one, and skips one Wood, so StoredResources becomes [Coal]. The surplus is
					// grouped in order of first appearance in the requirements.
					var newStKResourcesCount = Mathf.Max(0, storedResources.Count - requiredResources.Count);
					var newStKResources = new List<ResourceType>(newStKResourcesCount);

					for (int i = 0; i < requiredResources.Count; i++)
					{
						ResourceType requiredResource = requiredResources[i];

						if (requiredResource != ResourceType.Electricity)
						{
							var requiredCount = 0;
							var firstOccurrance = -1;
							// firstOccurrance lets the outer loop handle each type once, however
							// often it is listed.
							for (int j = 0; j < requiredResources.Count; j++)
							{
								if (requiredResources[j] == requiredResource)
								{
									if (firstOccurrance == -1)
									{
										firstOccurrance = j;
									}
									requiredCount++;
								}
							}

							// process each type of resource once
							if (firstOccurrance == i)
							{
								var storedCount = 0;
								foreach (var storedResource in storedResources)
								{
									if (storedResource == requiredResource)
									{
										if (storedCount < requiredCount)
										{
											storedCount++;
											continue;
										}
										newStKResources.Add(storedResource);
									}
								}
							}
						}
					}
					productionModel.StoredResources.Value = newStKResources;
				}

				// Electricity producers, customs, freezers and boosters yield nothing here; their
				// effect comes from their running state.
				if (productionModel.ProducingResource.V != ResourceType.Electricity
				    && parameters.SpecialMechanics != ProductionObjectSpecialMechanics.Customs
				    && parameters.SpecialMechanics != ProductionObjectSpecialMechanics.TimeFreeze
				    && parameters.SpecialMechanics != ProductionObjectSpecialMechanics.Booster)
				{
					if (producedMoney)
					{
						var money = controller.Configuration.Settings.ResourceReward[(int) ResourceType.Money];
						model.GeneralModel.Money += money;
						MoneyUtils.ShowFundsChangeAboveLevelObject(money, productionId);
					}
					else if (productionModel.ProducingResources.Count > 0)
					{
						//считаем сколько таких ресурсов уже скопилось в подстораджах
						foreach (var producingResource in productionModel.ProducingResources)
						{
							// Each output of a multi-output building goes into
							// StoredProducedResources only while fewer than StoreSize of it are
							// there. The ProductProduced challenge event fires for each
							// non-Workers output even when its sub-store was full.
							var counter = 0;

							foreach (var subStoreResource in productionModel.StoredProducedResources)
							{
								if (subStoreResource == producingResource)
								{
									counter++;
								}
							}
							//если ниже порога - положим еще ресурс
							if (counter < productionModel.StoreSize.V)
							{
								productionModel.StoredProducedResources.Add(producingResource);
							}

							if (producingResource != ResourceType.Workers)
							{
								ChallengesUpdater.TriggerEvent(model, ChallengeEventType.ProductProduced, 1);
							}
						}
					}
					else
					{
						// A single-output building counts up ProducedResources, capped at
						// StoreSize.
						productionModel.ProducedResources.V = Mathf.Min(productionModel.ProducedResources.V + 1, productionModel.StoreSize.V);

						if (productionModel.ProducingResource.V != ResourceType.Workers)
						{
							ChallengesUpdater.TriggerEvent(model, ChallengeEventType.ProductProduced, 1);
						}
					}
				}
			}
			
			productionModel.IsProducing.V = false;
			productionModel.ProductionTime.V = 0;
		}

		/// <summary>
		/// Clears Rails over the building's footprint, leaving Undeletable there as it is. If
		/// buildRails is set, it then draws ExitLength + 1 cells from the dispatch position,
		/// stepping against dispatchDirection.
		/// </summary>
		public static void UpdateRailsUnderProduction(TVModel model, string productionId, TVController controller, bool buildRails)
		{
			var objectModel = model.LevelObjectsModel.Objects[productionId];
			var parameters = objectModel.GetParameters(controller);
			var productionParameters = controller.Configuration.ProductionObjectParameters[objectModel.PrefabId.V];

			RailsModel railsModel = model.RailsModel;
			TerrainModel terrain = model.TerrainModel;

			// Clear object area
			foreach (var index in objectModel.GetAffectedCellIndices(parameters, terrain))
			{
				railsModel.Rails[index] = new DirectionMask();
			}

			// Draw rails
			if (buildRails)
			{
				// Sample first position
				model.GetDispatchPosition(controller, productionId, out var x, out var dispatchDirection);

				// Draw all segments
				var opositeExitDirection = dispatchDirection.Negative;
				var endMask = dispatchDirection | opositeExitDirection;
				var positiveExitDelta = opositeExitDirection.Delta;
				// The last cell merges with the outside track in dispatchDirection. For the
				// drive-through-like mechanics listed below, the first cell merges inward too, and
				// the middle cells are straight. Every cell is marked Undeletable with the
				// straight mask.
				for (int i = 0; i <= productionParameters.ExitLength; i++)
				{
					var index = terrain.GetCellIndex(x.X, x.Y);
					DirectionMask mask;
					if (i == productionParameters.ExitLength)
					{
						mask = RailsUtils.MergedRails(terrain, railsModel, x, dispatchDirection); // Railway on end should align to external railway
					}
					else if((i == 0 && productionParameters.SpecialMechanics == ProductionObjectSpecialMechanics.OneWayDrivethrough) || 
					        (i == 0 && productionParameters.SpecialMechanics == ProductionObjectSpecialMechanics.FastTrack) || 
					        (i == 0 && productionParameters.SpecialMechanics == ProductionObjectSpecialMechanics.Gates) || 
					        (i == 0 && productionParameters.SpecialMechanics == ProductionObjectSpecialMechanics.PaidDrivethrough) || 
					        (i == 0 && productionParameters.SpecialMechanics == ProductionObjectSpecialMechanics.IncrementalPaidDrivethrough) || 
					        (i == 0 && productionParameters.SpecialMechanics == ProductionObjectSpecialMechanics.EmbargoStation) || 
					        (i == 0 && productionParameters.SpecialMechanics == ProductionObjectSpecialMechanics.CountedDrivethrough) || 
					        (i == 0 && productionParameters.SpecialMechanics == ProductionObjectSpecialMechanics.CloningFacility))
					{
						mask = RailsUtils.MergedRails(terrain, railsModel, x, opositeExitDirection); // Railway on start should align to internal railway
					}
					else
					{
						mask = endMask;
					}
					railsModel.Rails[index] = mask;
					railsModel.Undeletable[index] = endMask;

					x += positiveExitDelta;
				}

				// Draw shortcut
				if (productionParameters.SpecialMechanics == ProductionObjectSpecialMechanics.CloningFacility)
				{
					// CloningFacility adds a parallel three-cell shortcut beside the exit. With
					// ExitLength 4, step (1,0) and start (10,10), x ends at (15,10), shifts to
					// (15,11), then to (13,11). The cells written are (12,11), (11,11) and
					// (10,11), and the last is merged with the outside track.
					x.X -= positiveExitDelta.Y;
					x.Y += positiveExitDelta.X;

					x -= positiveExitDelta * 2;
					for (int i = 0; i < 3; i++)
					{
						x -= positiveExitDelta;
						DirectionMask mask;
						if (i == 2)
						{
							mask = RailsUtils.MergedRails(terrain, railsModel, x, dispatchDirection.Negative); // Railway on end should align to external railway
						}
						else
						{
							mask = endMask;
						}
						var index = terrain.GetCellIndex(x.X, x.Y);
						railsModel.Rails[index] = mask;
						railsModel.Undeletable[index] = endMask;
					}
				}
			}
		}
	}
}
