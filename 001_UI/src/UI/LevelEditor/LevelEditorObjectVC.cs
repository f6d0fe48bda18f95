/*
 * Drives the level editor's objects panel. It fills a palette of placeable objects from the
 * built-in prefab groups or from fetched workshop items, shows the properties of the selected
 * level object, and turns clicks, key presses and field edits into actions sent through the game's
 * action sender. OnRuntimeChange is the central refresh. It runs when the level editor runtime
 * raises Changed and when the bound LevelObjectsModel property changes, and it rebuilds every
 * panel from the runtime selection and that object's model entries. Fields are written silently
 * during a refresh, and a flag blocks the requirements handler, so redrawing the view does not
 * send edits back. Every resource dropdown value is an index into one name-sorted resource array.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Client;
using Client.Runtime;
using Hull.Extensions;
using Hull.Unity.Extensions;
using Hull.Unity.Pooling;
using LevelEditor;
using Replicator.Implementation.View;
using Replicator.Interface.Interaction;
using Shared.Actions;
using Shared.Actions.LevelEditor;
using Shared.Model;
using UI.Controllers.LevelEditor;
using Pellaren.Workshop;
using World;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Button = UnityEngine.UI.Button;
using InputField = UnityEngine.UI.InputField;

namespace UI.LevelEditor
{
	/// <summary>
	/// Binds to the client's LevelObjectsModel property. It also receives pointer-up events on its
	/// own area, which it uses to place new objects or pick existing ones in the scene.
	/// </summary>
	public class LevelEditorObjectVC: TypedBindedComponent<TVModel, LevelObjectsModel>, IPointerUpHandler
	{
		/// <summary>
		/// Made non-interactable while the editor is in objects mode, so it can only be pressed
		/// from another mode.
		/// </summary>
		[SerializeField] private Button     _objectsMode;
		[SerializeField] private GameObject _objectsPanel;
		[SerializeField] private Transform  _objectsList;
		/// <summary>
		/// The cell, offset, rotation and scale fields are written as invariant-culture text by
		/// OnRuntimeChange and parsed back the same way by OnPositionChange.
		/// </summary>
		[SerializeField] private InputField _objectCellX;
		[SerializeField] private InputField _objectCellY;
		[SerializeField] private InputField _objectOffsetX;
		[SerializeField] private InputField _objectOffsetY;
		[SerializeField] private InputField _objectOffsetZ;
		[SerializeField] private InputField _objectRotation;
		[SerializeField] private InputField _objectScale;
		[SerializeField] private GameObject _objectProperties;

		[SerializeField] private GameObject    _specialActionIdPanel;
		[SerializeField] private BindedField   _specialActionId;

		[SerializeField] private GameObject    _metaPanel;
		[SerializeField] private Text          _metaLabel;
		[SerializeField] private BindedField   _metaField;
		
		[SerializeField] private GameObject    _activeObjectArgsPanel;
		[SerializeField] private BindedField   _activeObjectArgsField;
		
		[SerializeField] private GameObject    _cityProperties;
		/// <summary>
		/// Quest dropdowns and quest count fields pair up by index, so slot i in both arrays shows
		/// quest i of the selected city.
		/// </summary>
		[SerializeField] private Dropdown[]    _questResources;
		[SerializeField] private InputField[]  _questCounts;

		[SerializeField] private GameObject    _productionProperties;
		[SerializeField] private Text          _timeToProduceLabel;
		[SerializeField] private BindedField   _timeToProduce;
		[SerializeField] private BindedToggle  _incompliteProduction;
		[SerializeField] private BindedField   _completeProductionPrice;
		[SerializeField] private BindedField   _initialResources;
		[SerializeField] private GameObject    _storeSizePanel;
		[SerializeField] private BindedField   _storeSize;
		[SerializeField] private Text          _storeSizeLabel;
		[SerializeField] private GameObject    _timeToProducePanel;
		[SerializeField] private GameObject    _initialResourcesPanel;
		[SerializeField] private GameObject    _customResourcePanel;
		[SerializeField] private Text          _customResourceLabel;
		[SerializeField] private Dropdown      _customResource;

		[SerializeField] private Button        _originalButton;
		[SerializeField] private Button        _workshopButton;
		[SerializeField] private Button        _workshopReloadButton;

		[SerializeField] private GameObject    _workshopPanel;
		[SerializeField] private GameObject    _workshopPending;

		[SerializeField] private GameObject    _customSettingsPanel;
		[SerializeField] private BindedToggle  _enableCustomSettingsToggle;

		[SerializeField] private GameObject    _deletableRailsPanel;
		[SerializeField] private BindedToggle  _deletableToggle;
		[SerializeField] private BindedField   _deletablePriceField;

		[SerializeField] private GameObject    _dontBlockRailsPanel;
		[SerializeField] private BindedToggle  _dontBlockRailsToggle;

		[SerializeField] private GameObject    _productionRequirementPanel;
		/// <summary>
		/// Requirement toggles and value dropdowns also pair by index. A dropdown whose toggle is
		/// off is left out of the list sent by OnProductionRequirementsChange.
		/// </summary>
		[SerializeField] private Toggle[]      _productionRequirementToggle;
		[SerializeField] private Dropdown[]    _productionRequirementValue;

		[SerializeField] private Text          _producesLabel;
		[SerializeField] private Text[]        _requiresLabels;
		[SerializeField] private Toggle        _requiresElecticityToggle;
		[SerializeField] private Toggle        _requiresWorkersToggle;

		[SerializeField] private GameObject    _radiusSliderPanel;
		[SerializeField] private BindedSlider  _radiusSlider;
		[SerializeField] private BindedText    _radiusText;

		/// <summary>
		/// Each resource dropdown gets one option per entry, in this order. A dropdown value is
		/// therefore an index into this array, and Array.IndexOf maps a model's resource back to an
		/// option index. This matters because the name sort need not match the enum's declared
		/// order.
		/// </summary>
		private readonly ResourceType[] _resourceValues =
			Enum.GetValues(typeof(ResourceType))
				.Cast<ResourceType>()
				.OrderBy(n => n.ToString())
				.ToArray();
		
		/// <summary>
		/// Set from the start of a workshop fetch until a null result arrives, so repeated reloads
		/// in that window do not call Fetch again.
		/// </summary>
		private       bool      _pending;
		/// <summary>
		/// True only while OnRuntimeChange runs.
		/// </summary>
		private bool _suppressOnProductionRequirementsChange;
		
		/// <summary>
		/// Write-only. It pushes the prefab id of the object being placed to every group in the
		/// list, or an empty string when value is null. Children without an ObjectsGroupUI are
		/// skipped.
		/// </summary>
		private LevelObject PlacingLevelObject
		{
			set
			{
				foreach (Transform child in _objectsList)
				{
					var objectsGroupUi = child.GetComponent<ObjectsGroupUI>();

					if (objectsGroupUi)
					{
						objectsGroupUi.SelectedLevelObjectPrototypeId = value ? value.PrefabId : string.Empty;
					}
				}
			}
		}

		/// <summary>
		/// Options are cleared and rebuilt on every enable, so indices keep matching
		/// _resourceValues.
		/// </summary>
		protected override void OnEnable()
		{
			foreach (var dropdown in _questResources.Concat(_productionRequirementValue).Concat(new[] { _customResource }))
			{
				dropdown.options.Clear();
			}

			// For each resource, the same option text is appended to every quest dropdown, every
			// requirement dropdown and the custom resource dropdown, so their indices agree.
			foreach (var iterator in _resourceValues)
			{
				var option = iterator.ToString();
				
				foreach (var dropdown in _questResources)
				{
					dropdown.options.Add(new Dropdown.OptionData { text = option });
				}

				foreach (var productionDropdn in _productionRequirementValue)
				{
					productionDropdn.options.Add(new Dropdown.OptionData { text = option });
				}
				
				_customResource.options.Add(new Dropdown.OptionData { text = option });
			}

			PropertyName = Client.Game.Model.LevelObjectsModel.Name;
			// Subscribing on enable and unsubscribing in OnDisable ties the runtime handler to the
			// component's enabled lifetime.
			Client.Game.Runtime.LevelEditorRuntime.Changed += OnRuntimeChange;
			
			base.OnEnable();
		}

		protected override void OnDisable()
		{
			Client.Game.Runtime.LevelEditorRuntime.Changed -= OnRuntimeChange;
			
			base.OnDisable();
		}
		
		private void OnRuntimeChange()
		{
			// Raised for the whole refresh, so any call into OnProductionRequirementsChange while
			// fields are being updated returns early instead of sending an action.
			_suppressOnProductionRequirementsChange = true;

			var runtime = Client.Game.Runtime.LevelEditorRuntime;

			// In None mode nothing here is touched, not even the gizmo selection.
			if (runtime.Mode != LevelEditorRuntime.LevelEditorStateMode.None)
			{
				var objectsMode = runtime.Mode == LevelEditorRuntime.LevelEditorStateMode.Objects;

				_objectsMode.interactable = !objectsMode;

				// The palette is rebuilt only when the panel goes from hidden to shown. Later
				// refreshes in objects mode therefore leave a workshop list in place.
				if (_objectsPanel.activeSelf != objectsMode)
				{
					_objectsPanel.SetActive(objectsMode);

					if (objectsMode)
					{
						ShowOriginalModels();
					}
				}

				if (!objectsMode)
				{
					PlacingLevelObject = null;
				}
				else
				{
					PlacingLevelObject = runtime.PlacingLevelObject;
				}

				if (objectsMode)
				{
					var levelObject = runtime.SelectedLevelObject;
					var levelObjectModel = default(LevelObjectModel);

					// A selected object whose runtime id has no entry in the model is dropped from
					// the runtime selection. From here on it is treated as no selection.
					if (levelObject &&
					    !Client.Game.Model.LevelObjectsModel.Objects.TryGetValue(levelObject.RuntimeId, out levelObjectModel))
					{
						runtime.SelectedLevelObject = null;
						levelObject                 = null;
					}

					if (levelObject)
					{
						// Controls whether the custom settings panel is shown. It is cleared for
						// water color, city and production objects.
						var applyScale = true;

						// Offsets and scale use two decimals and rotation is rounded to a whole
						// number. For example, an offset of 1.236 appears as "1.24".
						_objectCellX.SetValueSilently(levelObjectModel.Cell.V.X.ToString(CultureInfo.InvariantCulture));
						_objectCellY.SetValueSilently(levelObjectModel.Cell.V.Y.ToString(CultureInfo.InvariantCulture));

						_objectOffsetX.SetValueSilently(levelObjectModel.Offset.V.x.ToString("0.00", CultureInfo.InvariantCulture));
						_objectOffsetY.SetValueSilently(levelObjectModel.Offset.V.y.ToString("0.00", CultureInfo.InvariantCulture));
						_objectOffsetZ.SetValueSilently(levelObjectModel.Offset.V.z.ToString("0.00", CultureInfo.InvariantCulture));

						_objectRotation.SetValueSilently(levelObjectModel.Rotation.V.ToString("0", CultureInfo.InvariantCulture));

						_objectScale.SetValueSilently(levelObjectModel.Scale.V.ToString("0.00", CultureInfo.InvariantCulture));
						
						// Bound fields are pointed at this object's model properties by name,
						// which rebinds them on every refresh.
						_specialActionId.PropertyName   = levelObjectModel.SpecialObjectId.Name;

						_metaField.PropertyName         = levelObjectModel.Metadata.Name;
						
						_metaPanel.SetActive(levelObject.Parameters.MetaKey != Shared.Model.MetaKey.None);
						_metaLabel.text                 = levelObject.Parameters.MetaKey.ToString();

						_objectScale.interactable       = !levelObject.Parameters.NonScaleable;

						_activeObjectArgsField.PropertyName = levelObjectModel.ActiveObjectArgs.Name;
						_activeObjectArgsPanel.SetActive(levelObject.GetComponent<LevelObjectActivator>() != null);

						// For WaterColor objects with empty metadata, the field is given a fixed
						// default string. It is set silently, so no edit is sent just by showing
						// it. Custom settings are hidden for these objects.
						if (levelObject.Parameters.MetaKey == MetaKey.WaterColor)
						{
							if (string.IsNullOrEmpty(levelObjectModel.Metadata.V))
							{
								_metaField.InputField.SetValueSilently("#5392A7");
							}

							applyScale = false;
						}

						// The gizmo follows the current selection.
						GizmoObject.Instance.Selection = runtime.SelectedLevelObject.gameObject;
						_objectProperties.SetActive(true);

						if (Client.Game.Model.LevelObjectsModel.Cities.TryGetValue(levelObject.RuntimeId, out var cityModel))
						{
							applyScale = false;

							// Quest slots up to the city's quest count are filled from the model.
							// The remaining slots are reset to the first resource option and a
							// count of "0".
							for (var i = 0; i < cityModel.Quests.Count; ++i)
							{
								_questResources[i].SetValueSilently(Array.IndexOf(_resourceValues, cityModel.Quests[i].ResourceType));
								_questCounts[i].SetValueSilently(cityModel.Quests[i].Count.ToString(CultureInfo.InvariantCulture));
							}

							for (var i = cityModel.Quests.Count; i < _questCounts.Length; ++i)
							{
								_questResources[i].SetValueSilently(0);
								_questCounts[i].SetValueSilently(0.ToString(CultureInfo.InvariantCulture));
							}

							_cityProperties.SetActive(true);
						}
						else
						{
							_cityProperties.SetActive(false);
						}

						if (Client.Game.Model.LevelObjectsModel.Productions.TryGetValue(levelObject.RuntimeId, out var productionModel))
						{
							var timeBased = levelObject.GetComponent<ProductionObject>().Parameters.TimeBasedProduction;
							var productionParams = levelObject.GetComponent<ProductionObject>().Parameters;
							// These mechanics hide both production panels. HyperloopFlag is tested
							// with HasFlag, so any value containing that bit counts, while the
							// other mechanics must match exactly.
							var skipProduction = productionParams.SpecialMechanics.HasFlag(ProductionObjectSpecialMechanics.HyperloopFlag)
							                     || productionParams.SpecialMechanics == ProductionObjectSpecialMechanics.OneWayDrivethrough
							                     || productionParams.SpecialMechanics == ProductionObjectSpecialMechanics.CloningFacility
							                     || productionParams.SpecialMechanics == ProductionObjectSpecialMechanics.FastTrack
							                     || productionParams.SpecialMechanics == ProductionObjectSpecialMechanics.Gates; 
							// For a Decompositor the roles are inverted. The requirement rows list
							// what it decomposes into, and the custom resource dropdown shows what
							// it requires.
							var noConsumption = productionParams.SpecialMechanics == ProductionObjectSpecialMechanics.Decompositor;

							applyScale = false;

							if (skipProduction)
							{
								_productionProperties.SetActive(false);
								_productionRequirementPanel.SetActive(false);
							}
							else
							{
								_productionProperties.SetActive(true);
								_timeToProduce.PropertyName = productionModel.TimeToProduce.Name;
								_incompliteProduction.PropertyName = productionModel.Incomplete.Name;
								_completeProductionPrice.PropertyName = productionModel.BuildPrice.Name;
								_initialResources.PropertyName = productionModel.ProducedResources.Name;
								_storeSize.PropertyName = productionModel.StoreSize.Name;
								_radiusSlider.PropertyName = productionModel.Radius.Name;
								_radiusText.PropertyName = productionModel.Radius.Name;
								if (!noConsumption)
								{
									// For a Decompositor this dropdown is instead set later from
									// RequiredResources.
									_customResource.SetValueSilently(Array.IndexOf(_resourceValues, productionModel.ProducingResource.V));
								}
								
								var allowChangeProducingResources = productionParams.AllowChangeProducingResources
								                                    || noConsumption;
								
								_customResourcePanel.SetActive(allowChangeProducingResources);
								_timeToProducePanel.SetActive(true);
								_initialResourcesPanel.SetActive(true);
								_storeSizePanel.SetActive(true);

								// Time-based objects relabel store size as "Delay", and the
								// mechanic-specific labelling below is skipped.
								if (timeBased)
								{
									_storeSizeLabel.text = "Delay";
								}
								else
								{
									if (productionParams.SpecialMechanics == ProductionObjectSpecialMechanics.PaidDrivethrough)
									{
										_storeSizeLabel.text = "Fee";
										_timeToProducePanel.SetActive(false);
										_initialResourcesPanel.SetActive(false);
									}
									else if (productionParams.SpecialMechanics == ProductionObjectSpecialMechanics.IncrementalPaidDrivethrough)
									{
										_storeSizeLabel.text = "Fee";
										_initialResourcesPanel.SetActive(false);
									}
									else
									{
										_storeSizeLabel.text = "Store size";
										_timeToProduceLabel.text = "Time to produce";
									}

									// EmbargoStation hides the time, initial resource and store
									// panels, and the custom resource becomes the forbidden one.
									if (productionParams.SpecialMechanics == ProductionObjectSpecialMechanics.EmbargoStation)
									{
										_timeToProducePanel.SetActive(false);
										_initialResourcesPanel.SetActive(false);
										_storeSizePanel.SetActive(false);
										_customResourceLabel.text = "Forbidden";
									}
									else
									{
										_customResourceLabel.text = "Producing";
									}
								}

								// This runs after the branch above, so Market and
								// IncrementalPaidDrivethrough labels override what that branch
								// set. For example, a Market shows "Product price" and "Max carts"
								// instead of "Time to produce" and "Store size".
								if (productionParams.SpecialMechanics == ProductionObjectSpecialMechanics.Market)
								{
									_timeToProduceLabel.text = "Product price";
									_storeSizeLabel.text = "Max carts";
								}
								else if (productionParams.SpecialMechanics == ProductionObjectSpecialMechanics.IncrementalPaidDrivethrough)
								{
									_timeToProduceLabel.text = "Max fee";
								}
								else
								{
									_timeToProduceLabel.text = "Time to produce";
								}
								
								var customRequirement = productionParams.SpecialMechanics == ProductionObjectSpecialMechanics.CustomRequirements
												  || productionParams.SpecialMechanics == ProductionObjectSpecialMechanics.TimeFreeze
												  || productionParams.SpecialMechanics == ProductionObjectSpecialMechanics.Booster;

								// The requirement panel is shown for the three custom-requirement
								// mechanics and for Decompositor, which reuses the same rows.
								_productionRequirementPanel.SetActive(customRequirement || noConsumption);
								
								if (customRequirement)
								{
									// Rows up to the RequiredResources count are checked, set and
									// enabled. Rows past it are unchecked, reset to the first
									// option and disabled.
									for (var i = 0; i < productionModel.RequiredResources.Count; ++i)
									{
										_productionRequirementToggle[i].SetValueSilently(true);
										_productionRequirementValue[i].SetValueSilently(Array.IndexOf(_resourceValues, productionModel.RequiredResources[i]));
										_productionRequirementValue[i].interactable = true;
									}
									
									for (var i = productionModel.RequiredResources.Count; i < _productionRequirementToggle.Length; ++i)
									{
										_productionRequirementToggle[i].SetValueSilently(false);
										_productionRequirementValue[i].SetValueSilently(0);
										_productionRequirementValue[i].interactable = false;
									}
									
									foreach (var label in _requiresLabels)
									{
										label.text = "Requires";
									}
								}

								if (noConsumption)
								{
									// The same row layout is used, filled from ProducingResources
									// instead.
									for (var i = 0; i < productionModel.ProducingResources.Count; ++i)
									{
										_productionRequirementToggle[i].SetValueSilently(true);
										_productionRequirementValue[i].SetValueSilently(Array.IndexOf(_resourceValues, productionModel.ProducingResources[i]));
										_productionRequirementValue[i].interactable = true;
									}
									
									for (var i = productionModel.ProducingResources.Count; i < _productionRequirementToggle.Length; ++i)
									{
										_productionRequirementToggle[i].SetValueSilently(false);
										_productionRequirementValue[i].SetValueWithoutNotify(0);
										_productionRequirementValue[i].interactable = false;
									}
									
									foreach (var label in _requiresLabels)
									{
										label.text = "Decomposes to";
									}

									_producesLabel.text = "Requires";
									
									// Picks the first required resource that is neither
									// Electricity nor Workers, since those two are shown by their
									// own toggles. If none exists, FirstOrDefault yields the
									// enum's default value.
									_customResource.SetValueSilently(Array.IndexOf(_resourceValues, productionModel.RequiredResources.FirstOrDefault(r => r != ResourceType.Electricity && r != ResourceType.Workers)));
									
									_requiresWorkersToggle.gameObject.SetActive(true);
									_requiresElecticityToggle.gameObject.SetActive(true);

									_requiresWorkersToggle.SetValueSilently(productionModel.RequiredResources.Contains(ResourceType.Workers));
									_requiresElecticityToggle.SetValueSilently(productionModel.RequiredResources.Contains(ResourceType.Electricity));
								}
								else
								{
									_producesLabel.text = "Produces";
									_requiresWorkersToggle.gameObject.SetActive(false);
									_requiresElecticityToggle.gameObject.SetActive(false);
								}
								
								// The radius slider appears only for Booster objects.
								_radiusSliderPanel.SetActive(productionParams.SpecialMechanics == ProductionObjectSpecialMechanics.Booster);
							}
						}
						else
						{
							_productionProperties.SetActive(false);
							_productionRequirementPanel.SetActive(false);
						}

						// The deletable panel is shown only when custom settings are on. The price
						// field additionally needs the object to be non-permanent, and the
						// don't-block panel needs it to be permanent.
						if (applyScale)
						{
							_customSettingsPanel.SetActive(true);
							_enableCustomSettingsToggle.PropertyName = levelObjectModel.CustomSettings.Name;

							_deletableRailsPanel.SetActive(levelObjectModel.CustomSettings.V);
							_deletableToggle.PropertyName =	levelObjectModel.IsPermanent.Name;
							_deletablePriceField.gameObject.SetActive(levelObjectModel.CustomSettings.V && !levelObjectModel.IsPermanent.V);
							_deletablePriceField.PropertyName = levelObjectModel.DestroyFee.Name;

							_dontBlockRailsPanel.SetActive(levelObjectModel.CustomSettings.V && levelObjectModel.IsPermanent.V);
							_dontBlockRailsToggle.PropertyName = levelObjectModel.DoNotBlockDeletion.Name;
						}
						else
						{
							_customSettingsPanel.SetActive(false);
						}
					}
					else
					{
						// With no valid selection, the gizmo is cleared and the property panels
						// are hidden.
						GizmoObject.Instance.Selection = null;
						_objectProperties.SetActive(false);
						_cityProperties.SetActive(false);
						_productionProperties.SetActive(false);
					}
				}

				// Also clears the gizmo outside objects mode, or when the selection was dropped
				// above.
				if (runtime.Mode != LevelEditorRuntime.LevelEditorStateMode.Objects || !runtime.SelectedLevelObject)
				{
					GizmoObject.Instance.Selection = null;
				}
			}

 			_suppressOnProductionRequirementsChange = false;
		}

		private void ShowOriginalModels()
		{
			_originalButton.interactable = false;
			_workshopButton.interactable = true;

			_workshopPanel.SetActive(false);
			_objectsList.RemoveAllChildren();

			_workshopPending.SetActive(false);


			// Built-in groups are ordered by where their name sits in LevelObject.Groups, and
			// objects within a group are ordered by name.
			foreach (var group in Client.PrefabsHolder.Prefabs.GrouppedLevelObjects.OrderBy(g => LevelObject.Groups.IndexOf(g.Name)))
			{
				// These three groups are never listed in the palette.
				if (group.Name == "Ungroupped" || group.Name == "Bridges" || group.Name == "Legacy")
				{
					continue;
				}

				var objectsGroupUi = Pool.Instantiate(Client.PrefabsHolder.Prefabs.LevelEditor.ObjectsGroupUI);

				objectsGroupUi.LevelObjects = group.LevelObjects.OrderBy(x => x.name);
				objectsGroupUi.Label = group.Name;
				// A null author marks a built-in group. Workshop groups carry their author
				// instead.
				objectsGroupUi.AuthorId = null;

				objectsGroupUi.transform.SetParent(_objectsList, false);
			}
		}

		private void ShowWorkshopModels()
		{
			// If the workshop is unavailable, nothing changes and the built-in list stays.
			if (Pellaren.Vendors.Workshop.Available)
			{
				_originalButton.interactable = true;
				_workshopButton.interactable = false;

				_workshopPanel.SetActive(true);

				ReloadWorkshopObjects();
			}
		}

		private void OnObjectsFetched(string result)
		{
			// Only a null result is acted on. Any other value leaves the handler subscribed,
			// _pending set and the pending indicator shown.
			if (result == null)
			{
				// Unsubscribing here means each reload adds the handler again for its own fetch.
				WorkshopObjectsFetcher.FetchResult -= OnObjectsFetched;
				_pending = false;

				_workshopReloadButton.interactable = true;
				_workshopPending.SetActive(false);

				// Groups the fetched workshop objects by author id, creating a list the first time
				// each author is seen.
				var groups = Prefabs.GamePrefabs.WorkshopLevelObjects.Accumulate(new Dictionary<IWorkshopAuthor, List<LevelObject>>(), (acc, obj) =>
				{
					if (!acc.TryGetValue(obj.Value.AuthorId, out var list))
					{
						list            = new List<LevelObject>();
						acc[obj.Value.AuthorId] = list;
					}

					list.Add(obj.Value);
				});

				foreach (var item in groups)
				{
					var objectsGroupUi = Pool.Instantiate(Client.PrefabsHolder.Prefabs.LevelEditor.ObjectsGroupUI);

					objectsGroupUi.LevelObjects = item.Value.OrderBy(x => x.name);
					objectsGroupUi.AuthorId = item.Key;

					objectsGroupUi.transform.SetParent(_objectsList, false);
				}
			}
		}

		private void ReloadWorkshopObjects()
		{
			// Empties the list and shows the pending state. Reload stays disabled until
			// OnObjectsFetched handles a null result.
			_objectsList.RemoveAllChildren();

			_workshopPending.SetActive(true);

			_workshopReloadButton.interactable = false;

			WorkshopObjectsFetcher.FetchResult += OnObjectsFetched;

			if (!_pending)
			{
				_pending = true;

				WorkshopObjectsFetcher.Fetch();
			}
		}

		public void OnDeleteObjectClick()
		{
			var levelObject = Client.Game.Runtime.LevelEditorRuntime.SelectedLevelObject;

			if (levelObject)
			{
				// The selection is cleared before the delete action is sent. ReduceFunds is false,
				// so deleting in the editor is not charged.
				Client.Game.Runtime.LevelEditorRuntime.SelectedLevelObject = null;

				Client.Game.ActionSender.SendAction(new DeleteLevelObjectAction
				{
					RuntimeId = levelObject.RuntimeId,
					ReduceFunds = false
				});
			}
		}

		public void OnPositionChange()
		{
			var levelObject = Client.Game.Runtime.LevelEditorRuntime.SelectedLevelObject;

			if (levelObject)
			{
				// All seven fields are parsed with the invariant culture. If any holds unparsable
				// text, such as an empty string, FormatException is caught and no change is sent
				// at all.
				try
				{
					Client.Game.ActionSender.SendAction(new ChangeLevelObjectAction
					{
						RuntimeId = levelObject.RuntimeId,
						
						Cell = new Hull.Types.Vector2I
						(
							int.Parse(_objectCellX.text, CultureInfo.InvariantCulture),
							int.Parse(_objectCellY.text, CultureInfo.InvariantCulture)
						),
						Offset = new Vector3
						(
							float.Parse(_objectOffsetX.text, CultureInfo.InvariantCulture),
							float.Parse(_objectOffsetY.text, CultureInfo.InvariantCulture),
							float.Parse(_objectOffsetZ.text, CultureInfo.InvariantCulture)
						),
						Rotation = float.Parse(_objectRotation.text, CultureInfo.InvariantCulture),
						Scale = float.Parse(_objectScale.text, CultureInfo.InvariantCulture)
					});
				}
				catch (FormatException)
				{
				}
			}
		}

		public void OnQuestResourceChange(Dropdown dropdown)
		{
			// A dropdown not found in the array gives a negative index, which SendQuestInfo
			// ignores.
			SendQuestInfo(_questResources.IndexOf(dropdown));
		}

		public void OnQuestCountChange(InputField field)
		{
			SendQuestInfo(_questCounts.IndexOf(field));
		}

		private void SendQuestInfo(int index)
		{
			if (index >= 0)
			{
				// If parsing fails, count stays 0, so an unparsable count is sent as 0.
				int.TryParse(_questCounts[index].text, out var count);

				Client.Game.ActionSender.SendAction(new SetQuestAction
				{
					CityId = Client.Game.Runtime.LevelEditorRuntime.SelectedLevelObject.RuntimeId,
					Index = index,
					Count = count,
					ResourceType = _resourceValues[_questResources[index].value]
				});
			}
		}

		public void OnPointerUp(PointerEventData eventData)
		{
			// Pointer-ups already used by another handler, clicks while a gizmo is being dragged,
			// non-left buttons and modes other than objects are all ignored.
			if (eventData.used)
			{
				return;
			}

			var runtime = Client.Game.Runtime.LevelEditorRuntime;
			var cursorRuntime = Client.Game.Runtime.CursorRuntime;
			var terrainModel = Client.Game.Model.TerrainModel;

			if (!runtime.DraggingGizmo)
			{
				if (runtime.Mode == LevelEditorRuntime.LevelEditorStateMode.Objects)
				{
					if (eventData.button == PointerEventData.InputButton.Left)
					{
						if (runtime.PlacingLevelObject != null)
						{
							// Without a cursor point nothing is added, but placement still ends
							// below unless Shift is held.
							if (cursorRuntime.CursorPoint.HasValue)
							{
								var levelObject = runtime.PlacingLevelObject;

								Client.Game.ActionSender.SendAction(new AddLevelObjectAction
								{
									PrefabId = levelObject.PrefabId,
									Position = Client.Replicas.TerrainReplica.GetPointOnSurface(terrainModel, cursorRuntime.CursorPoint.Value)
								});
							}

							// Holding either Shift key keeps the placing object, so repeated
							// clicks place several copies.
							if (!Input.GetKey(KeyCode.LeftShift) && !Input.GetKey(KeyCode.RightShift))
							{
								runtime.PlacingLevelObject = null;
								runtime.NotifyChanged();
							}

							eventData.Use();
						}
						else
						{
							// Raycasts from the mouse against the level object layer and selects
							// the LevelObject component on the hit collider's object.
							if (UnityEngine.Physics.Raycast(Client.Game.Camera.ScreenPointToRay(Input.mousePosition), out var hit, float.MaxValue, LevelObject.LayerMask))
							{
								if (!runtime.SelectedLevelObject || runtime.SelectedLevelObject != hit.collider.gameObject)
								{
									runtime.SelectedLevelObject = hit.collider.gameObject.GetComponent<LevelObject>();

									runtime.NotifyChanged();
								}

								eventData.Use();
							}
							else
							{
								// Clicking empty space clears any selection. The event is left
								// unused so other handlers can still act on it.
								if (runtime.SelectedLevelObject)
								{
									runtime.SelectedLevelObject = null;
									runtime.NotifyChanged();
								}
							}
						}
					}
				}
			}
		}

		protected override void PropertyChanged(LevelObjectsModel property, TVModel model)
		{
			// Any change to the bound model property triggers the same full refresh as a runtime
			// change.
			OnRuntimeChange();
		}

		private void Update()
		{
			// Delete and Backspace delete the selection unless LevelEditorController.FocusGrabbed
			// is set.
			if ((Input.GetKeyUp(KeyCode.Delete) || Input.GetKeyUp(KeyCode.Backspace)) && !LevelEditorController.FocusGrabbed)
			{
				OnDeleteObjectClick();
			}
		}

		public void OnListToggleClick(Button button)
		{
			if (button == _originalButton)
			{
				ShowOriginalModels();
			}
			else if (button == _workshopButton)
			{
				ShowWorkshopModels();
			}
		}

		public void OnSubscribeWorkshopClick()
		{
			// Opens the workshop listing filtered to the "levelobject" tag.
			Pellaren.Vendors.Workshop.ShowObjectsListInBrowserByTags(new[] { "levelobject" });
		}

		public void OnRefreshWorkshopClick()
		{
			ReloadWorkshopObjects();
		}

		public void OnRadiusChange()
		{
			// Sends a new UpdateBoosterRadiusAction with no fields set.
			Client.Game.ActionSender.SendAction(new UpdateBoosterRadiusAction());
		}

		public void OnProductionRequirementsChange()
		{
			// Skips calls made during OnRuntimeChange's silent refresh.
			if (_suppressOnProductionRequirementsChange)
			{
				return;
			}

			var levelObject = Client.Game.Runtime.LevelEditorRuntime.SelectedLevelObject;

			// Nothing is sent if the selected object has no production entry in the model.
			if (Client.Game.Model.LevelObjectsModel.Productions.TryGetValue(levelObject.RuntimeId, out var production))
			{
				// The custom dropdown's resource always comes first, followed by Workers and then
				// Electricity when their toggles are on. That gives at most three entries.
				var additionalResources = new List<ResourceType>(3);
				additionalResources.Add(_resourceValues[_customResource.value]);

				if (_requiresWorkersToggle.isOn)
				{
					additionalResources.Add(ResourceType.Workers);
				}

				if (_requiresElecticityToggle.isOn)
				{
					additionalResources.Add(ResourceType.Electricity);
				}

				
				// Resources lists, in row order, only the dropdowns whose toggle is on. For
				// example, toggles on, off, on with values 2, 5 and 7 send _resourceValues[2] and
				// _resourceValues[7].
				Client.Game.ActionSender.SendAction(new ChangeProductionRequirementsAction
				{
					Id = levelObject.RuntimeId,
					Resources = _productionRequirementValue.Filter((Dropdown v, int i) => _productionRequirementToggle[i].isOn).Select(v => _resourceValues[v.value]).ToArray(),
					AdditionalResources = additionalResources.ToArray()
				});
			}
		}
	}
}
