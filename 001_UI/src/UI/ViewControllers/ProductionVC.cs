/*
 * Drives one production station's on-screen widget on the game canvas from a ProductionModel and
 * its ProductionObject. UpdateUI is the central entry point: each call stores the model and
 * object, works out the station's special mechanics, and refreshes labels, icons, progress
 * sprites, required-resource slots, decompositor switch buttons and the dispatch state, mostly
 * only where the model's values report IsChanged. The click handlers, the gamepad action and the
 * pointer hover handlers read the state that UpdateUI leaves behind (_canDispatch, _isSpecial,
 * _productionModel) and send build, dispatch or resource-change actions. Pointer hover calls
 * UpdateUI again so the required-resources panel can follow the hover flag. UpdateTooltip and
 * Update also rely on UpdateUI having already set _productionObject.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Client;
using Hull.Extensions;
using Hull.Unity.Extensions;
using Hull.Unity.Pooling;
using Shared.Actions;
using Shared.Model;
using UI.Gamepad;
using UI.Views;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Utilities;
using World;

namespace UI.ViewControllers {
    public class ProductionVC : AbstractProductionCounterVC, IPointerEnterHandler, IPointerExitHandler, ISelectableWithGamepad {
        [SerializeField] private Transform _resourcesPanel;
        [SerializeField] private Image _progressBar;
        [SerializeField] private Sprite[] _progressSprites;
        [SerializeField] private Button _buildButton;
        [SerializeField] private GameObject _marketLabel;
        [SerializeField] private Text _marketLabelText;
        [SerializeField] private Text _buildPriceText;
        [SerializeField] private Image _productionIcon;
        [SerializeField] private Tooltip _tooltip;
        [SerializeField] private Text _maxValueText;
        [SerializeField] private Image _dispatchableIcon;
        [SerializeField] private Image _paidDrivethroughIcon;
        [SerializeField] private Image _incrementalPaidDrivethroughIcon;
        [SerializeField] private Image _incrementalProgressBar;
        [SerializeField] private Image _mainIcon;
        [SerializeField] private Sprite _normalBg;
        [SerializeField] private Sprite _specialBg;
        [SerializeField] private Sprite _normalFill;
        [SerializeField] private Sprite _specialFill;
        [SerializeField] private Color32 _normalColor;
        [SerializeField] private Color32 _specialColor;
        [SerializeField] private GameObject _outsideOfSafeAreaWarning;
        [SerializeField] private GameObject _forbiddenCircle;
        [SerializeField] private GameObject _gamepadSelector;
        [SerializeField] private GamepadButtonView _gamepadButton;
        [SerializeField] private GamepadButtonView _decompositorGamepadButton;
        [SerializeField] private GameObject _decompositorPanel;
        [SerializeField] private SwitchDecompositorVC _decompositionButtonPrefab;
        [SerializeField] private GameObject _boostableIcon;
        [SerializeField] private GameObject _boostedIcon;

        /// <summary>
        /// Set from outside. In level-editing mode, clicks select this object in the editor instead
        /// of acting on the station.
        /// </summary>
        [HideInInspector]
        public LevelObject LevelObject;

        /// <summary>
        /// True for time-based stations, which use a radial filler and cannot be dispatched from
        /// here. Set only in UpdateUI's default visual branch.
        /// </summary>
        private bool _isSpecial;
        /// <summary>
        /// Starts at -1 so the first progress index computed in UpdateUI always differs from it and
        /// assigns a sprite.
        /// </summary>
        private int _progressSpriteIndex = -1;
        /// <summary>
        /// Set to false at the start of each UpdateUI refresh. It is set to true again only for
        /// Booster, TimeFreeze and the last counter fallback, and the base class reads it through
        /// ShowOnlyStoreCapatity.
        /// </summary>
        private bool _showOnlyStoreCapatity;
        protected override bool ShowOnlyStoreCapatity => _showOnlyStoreCapatity;
        /// <summary>
        /// Cached copy of the model's required resources. UpdateUI compares it with the model on
        /// every call and rebuilds the slot views only when the two differ or the cache is null.
        /// </summary>
        private ResourceType[] _requiredResources;
        private IList<ProductionRequiredResourceVC> _requiredResourceVCs;
        /// <summary>
        /// Scratch counts with one entry per required-resource slot. They are cleared and refilled
        /// from StoredResources on every UpdateUI call.
        /// </summary>
        private int[] _requiredResourceValues;
        private bool _canDispatch;
        private bool _canChooseProduction;
        private ProductionModel _productionModel;
        private ProductionObject _productionObject;
        private bool _hovered;
        /// <summary>
        /// Baseline store size for the incremental paid drive-through progress. It is captured on
        /// the first UpdateUI call where StoreSize is nonzero and is never overwritten after that.
        /// </summary>
        private int _initialStoreSize;
        [NonSerialized] public string ProductionId;
        /// <summary>
        /// Starts true. The first UpdateUI in which dispatching is unavailable therefore hides the
        /// dispatch icon and refreshes the tooltip, while a first call where it is available leaves
        /// the icon as it was.
        /// </summary>
        private bool _canDispatchApplied = true;

        /// <summary>
        /// The tooltip is refreshed only when the flag actually changes. The "/max" label is shown
        /// while the counter is not fulfilled and hidden once it is.
        /// </summary>
        protected override bool Fullfilled {
            get => base.Fullfilled;
            set {
                if (base.Fullfilled != value) {
                    base.Fullfilled = value;
                    UpdateTooltip();
                }

                // SetActive is called only when the label's current state matches the new value,
                // that is, when it is showing the wrong state.
                if (_maxValueText.gameObject.activeSelf == value)
                    _maxValueText.gameObject.SetActive(!value);
            }
        }

        /// <summary>
        /// Rewrites the "/N" text only on a real change. For example, a store size going from 5 to
        /// 8 makes the label "/8".
        /// </summary>
        public override int MaxValue {
            get => base.MaxValue;
            set {
                if (base.MaxValue != value) {
                    _maxValueText.text = $"/{value}";
                    base.MaxValue = value;
                }
            }
        }

        /// <summary>
        /// A Customs station refreshes its tooltip even when the resource type is unchanged, as
        /// long as the tooltip key is not yet "Customs".
        /// </summary>
        public override ResourceType ResourceType {
            get => base.ResourceType;
            set {
                if (base.ResourceType != value) {
                    base.ResourceType = value;
                    UpdateTooltip();
                } else if (_productionObject.Parameters.SpecialMechanics == ProductionObjectSpecialMechanics.Customs &&
                           _tooltip.Key != "Customs")
                    UpdateTooltip();
            }
        }

        /// <summary>
        /// The value label is always shown. HideValueLabel below decides when to suppress it.
        /// </summary>
        public override bool AlwaysShowValueLabel => true;

        /// <summary>
        /// Each enable moves the widget under the canvas productions layer, subscribes to locale
        /// changes and registers with gamepad station selection, starting unselected. OnDisable
        /// undoes the subscription and registration, so disabling the object through Hide in
        /// UpdateUI also removes it from gamepad selection.
        /// </summary>
        private void OnEnable() {
            transform.SetParent(Game.GameCanvasVC.ProductionsLayer, false);
            Localized.LocaleChanged += OnLocaleChange;
            GamepadController.RegisterSelectable(GamepadController.SelectionMode.Stations, this);
            Selected = false;
        }

        private void OnDisable() {
            Localized.LocaleChanged -= OnLocaleChange;
            GamepadController.UnregisterSelectable(GamepadController.SelectionMode.Stations, this);
        }

        private void OnLocaleChange() {
            UpdateTooltip();
        }

        /// <summary>
        /// Picks a localization key from the station's special mechanics. Ordinary producers fall
        /// through to the last branch, which uses the "Release" variant only when the station is
        /// dispatchable and a next train exists (NextTrain is not -1). Resource names are localized
        /// by appending "Res" to the enum name.
        /// </summary>
        private void UpdateTooltip() {
            if (_tooltip)
                if (_productionObject.Parameters.SpecialMechanics == ProductionObjectSpecialMechanics.Customs)
                    _tooltip.SetKey("Customs");
                else if (_productionObject.Parameters.SpecialMechanics == ProductionObjectSpecialMechanics.PaidDrivethrough)
                    _tooltip.SetKey("PaidDrivethrough");
                 else if (_productionObject.Parameters.SpecialMechanics == ProductionObjectSpecialMechanics.IncrementalPaidDrivethrough)
                    _tooltip.SetKey("ProgressivePaidDrivethrough");
                else if (_productionObject.Parameters.SpecialMechanics == ProductionObjectSpecialMechanics.TimeFreeze)
                    _tooltip.SetKey("Inhibitor");
                else if (_productionObject.Parameters.SpecialMechanics == ProductionObjectSpecialMechanics.Booster)
                    _tooltip.SetKey("Booster");
                else if (_productionObject.Parameters.SpecialMechanics == ProductionObjectSpecialMechanics.CountedDrivethrough)
                    _tooltip.SetKey("CountedDrivethrough");
                else if (_productionObject.Parameters.SpecialMechanics == ProductionObjectSpecialMechanics.Gates)
                    _tooltip.SetKey("Gates");
                else if (_productionObject.Parameters.SpecialMechanics == ProductionObjectSpecialMechanics.CloningFacility)
                    _tooltip.SetKey("Replicator");
                else if (_productionObject.Parameters.SpecialMechanics == ProductionObjectSpecialMechanics.ExplodingMountain) {
                    // The exploding-mountain tooltip names only the first required resource.
                    ResourceType required = _productionObject.Parameters.RequiredResources[0];
                    string requiredName = Localized.Localize(required + "Res");
                    _tooltip.SetKey("TooltipRequires", requiredName);
                } else if (_productionObject.Parameters.SpecialMechanics == ProductionObjectSpecialMechanics.EmbargoStation) {
                    string n = Localized.Localize(ResourceType + "Res");
                    _tooltip.SetKey("TooltipEmbargo", n);
                } else if (_productionObject.Parameters.SpecialMechanics == ProductionObjectSpecialMechanics.Warehouse) {
                    string n = Localized.Localize(ResourceType + "Res");
                    // The warehouse tooltip passes the current and maximum counter values as
                    // format arguments.
                    _tooltip.SetKey("TooltipStores", n, Value, MaxValue);
                } else {
                    string n = Localized.Localize(ResourceType + "Res");
                    int nextTrainId = Game.Model.TrainsModel.NextTrain.V;
                    if (_canDispatch && nextTrainId != -1)
                        _tooltip.SetKey("TooltipProducesRelease", n, Value, MaxValue);
                    else
                        _tooltip.SetKey("TooltipProduces", n, Value, MaxValue);
                }
        }

        public Image ProductionIcon => _productionIcon;

        public Button BuildButton => _buildButton;
        public ProductionObject ProductionObject => _productionObject;
        public ProductionModel ProductionModel => _productionModel;

        /// <summary>
        /// Toggles the warning object shown when the station lies outside the safe area.
        /// </summary>
        public bool WarningVisible {
            get => _outsideOfSafeAreaWarning.activeSelf;
            set => _outsideOfSafeAreaWarning.SetActive(value);
        }

        /// <summary>
        /// hoverChanged is true only for calls from the pointer handlers. It forces the
        /// build/resources panel block below to run even when no model value changed.
        /// </summary>
        public void UpdateUI(ProductionModel productionModel, ProductionObject productionObject,
            bool hoverChanged = false) {
            // A zero store size is not captured, so the baseline keeps being retried on later
            // calls until StoreSize is nonzero.
            if (_initialStoreSize == 0)
                _initialStoreSize = productionModel.StoreSize.V;

            _productionModel = productionModel;
            _productionObject = productionObject;

            // A market counts as special only once it is built. Incomplete markets show no price
            // label.
            bool isSpecialMarket =
                _productionObject.Parameters.SpecialMechanics == ProductionObjectSpecialMechanics.Market &&
                !productionModel.Incomplete.V;
            bool isSpecialPayThroughdive =
                _productionObject.Parameters.SpecialMechanics == ProductionObjectSpecialMechanics.PaidDrivethrough;
            bool isIncrementalSpecialPayThroughdive = _productionObject.Parameters.SpecialMechanics ==
                                                      ProductionObjectSpecialMechanics.IncrementalPaidDrivethrough;

            // One-way drive-throughs, fast tracks and gates stop here, so none of the later
            // visuals, dispatch state or the Hide-based activation at the end are updated for
            // them.
            if (_productionObject.Parameters.SpecialMechanics == ProductionObjectSpecialMechanics.OneWayDrivethrough)
                return;
            if (_productionObject.Parameters.SpecialMechanics == ProductionObjectSpecialMechanics.FastTrack) return;
            if (_productionObject.Parameters.SpecialMechanics == ProductionObjectSpecialMechanics.Gates) return;
            // The forbidden circle is only ever switched on here and never off.
            if (_productionObject.Parameters.SpecialMechanics == ProductionObjectSpecialMechanics.EmbargoStation)
                _forbiddenCircle.SetActive(true);

            // The market label is shown for both paid drive-through kinds and for a built market.
            // It is re-evaluated whenever its visibility disagrees with the market state or
            // completion changes.
            if (isSpecialMarket != _marketLabel.activeSelf || productionModel.Incomplete.IsChanged)
                _marketLabel.gameObject.SetActive(isSpecialPayThroughdive || isIncrementalSpecialPayThroughdive ||
                                                  isSpecialMarket && !productionModel.Incomplete.V);

            // For a market, TimeToProduce holds the price: it is shown as currency here and
            // deducted in OnDispatchButtonClick.
            if (isSpecialMarket)
                if (productionModel.TimeToProduce.IsChanged || productionModel.Incomplete.IsChanged)
                    _marketLabelText.text = productionModel.TimeToProduce.V.FormatCurrency();

            // Paid drive-throughs replace the main icon and counter with their own icon and price
            // label. Both blocks run again whenever completion changes, so that later steps cannot
            // leave the counter visible.
            if (isSpecialPayThroughdive != _paidDrivethroughIcon.gameObject.activeSelf ||
                productionModel.Incomplete.IsChanged) {
                _paidDrivethroughIcon.gameObject.SetActive(isSpecialPayThroughdive);
                _marketLabel.gameObject.SetActive(isSpecialPayThroughdive || isIncrementalSpecialPayThroughdive ||
                                                  isSpecialMarket && !productionModel.Incomplete.V);
                _mainIcon.gameObject.SetActive(!isSpecialPayThroughdive && !isIncrementalSpecialPayThroughdive);
                _counter.gameObject.SetActive(false);
            }
            if (isIncrementalSpecialPayThroughdive != _incrementalPaidDrivethroughIcon.gameObject.activeSelf ||
                productionModel.Incomplete.IsChanged) {
                _incrementalPaidDrivethroughIcon.gameObject.SetActive(isIncrementalSpecialPayThroughdive);
                _marketLabel.gameObject.SetActive(isSpecialPayThroughdive || isIncrementalSpecialPayThroughdive ||
                                                  isSpecialMarket && !productionModel.Incomplete.V);
                _mainIcon.gameObject.SetActive(!isSpecialPayThroughdive && !isIncrementalSpecialPayThroughdive);
                _counter.gameObject.SetActive(false);
            }


            // Both paid drive-through kinds show StoreSize as their price.
            if (isSpecialPayThroughdive)
                if (productionModel.StoreSize.IsChanged || productionModel.Incomplete.IsChanged)
                    _marketLabelText.text = productionModel.StoreSize.V.FormatCurrency();

            if (isIncrementalSpecialPayThroughdive)
                if (productionModel.StoreSize.IsChanged || productionModel.Incomplete.IsChanged)
                    _marketLabelText.text = productionModel.StoreSize.V.FormatCurrency();

            int producedResources = 0;

            // A decompositor keeps several output types in one store, so its count is the number
            // of stored entries equal to the current producing resource. For example, stored [A,
            // B, A] with A producing gives 2.
            bool isDecompositor = productionObject.Parameters.SpecialMechanics == ProductionObjectSpecialMechanics.Decompositor;
            if (isDecompositor) {
                foreach (var resourceType in productionModel.StoredProducedResources) {
                    if (resourceType == productionModel.ProducingResource.V)
                        producedResources++;
                }
            } else {
                producedResources = productionModel.ProducedResources.V;
            }

            // Dispatching requires finished goods, a built and unblocked station, a resource other
            // than electricity, and none of the mechanics that never release trains. Time-based
            // stations are excluded as well.
            _canDispatch =
                !isSpecialPayThroughdive &&
                !isIncrementalSpecialPayThroughdive && 
                ResourceType != ResourceType.Electricity &&
                               !productionModel.Blocked.V &&
                               producedResources > 0 && !productionModel.Incomplete.V &&
                               productionObject.Parameters.SpecialMechanics !=
                               ProductionObjectSpecialMechanics.Customs &&
                               productionObject.Parameters.SpecialMechanics !=
                               ProductionObjectSpecialMechanics.ExplodingMountain &&
                               productionObject.Parameters.SpecialMechanics !=
                               ProductionObjectSpecialMechanics.CountedDrivethrough &&
                               productionObject.Parameters.SpecialMechanics !=
                               ProductionObjectSpecialMechanics.TimeFreeze &&
                               productionObject.Parameters.SpecialMechanics !=
                               ProductionObjectSpecialMechanics.CloningFacility &&
                               !productionObject.Parameters.TimeBasedProduction;

            // A decompositor offers a choice of output only while it holds stored products.
            _canChooseProduction = isDecompositor && _productionModel.StoredProducedResources.Count > 0;

            // A market additionally needs enough money to cover its price.
            if (isSpecialMarket) _canDispatch = _canDispatch && !(Game.Model.GeneralModel.Money < productionModel.TimeToProduce.V);
            MaxValue = productionModel.StoreSize.V;
            Value = producedResources;

            // The shown resource is fixed from the station parameters unless the parameters allow
            // changing it, a custom resource has been produced, or the station is a decompositor.
            ResourceType producingResource = productionModel.ProducingResource.V;
            if (!productionObject.Parameters.AllowChangeProducingResources &&
                !productionModel.CustomResouceProduced.V && !isDecompositor)
                producingResource = productionObject.Parameters.ProducingResource;
            // Customs, TimeFreeze and Booster keep their current ResourceType instead of taking
            // the producing resource.
            if (productionObject.Parameters.SpecialMechanics != ProductionObjectSpecialMechanics.Customs &&
                productionObject.Parameters.SpecialMechanics != ProductionObjectSpecialMechanics.TimeFreeze &&
                productionObject.Parameters.SpecialMechanics != ProductionObjectSpecialMechanics.Booster)
                ResourceType = producingResource;

            // Cloning and exploding-mountain stations show a fixed icon with no counter and no
            // progress bar.
            if (productionObject.Parameters.SpecialMechanics == ProductionObjectSpecialMechanics.CloningFacility) {
                _productionIcon.color = _normalColor;
                _productionIcon.sprite = _normalBg;

                _counter.gameObject.SetActive(false);
                _progressBar.gameObject.SetActive(false);

                _resourceIcon.sprite = Client.PrefabsHolder.Prefabs.UI.ResourceIcons[(int) ResourceIcon.Cloning];
            } else if (productionObject.Parameters.SpecialMechanics == ProductionObjectSpecialMechanics.ExplodingMountain) {
                _productionIcon.color = _normalColor;
                _productionIcon.sprite = _normalBg;

                _counter.gameObject.SetActive(false);
                _progressBar.gameObject.SetActive(false);

                _resourceIcon.sprite = Client.PrefabsHolder.Prefabs.UI.ResourceIcons[(int)ResourceIcon.Dynamite];
            } else if (productionObject.Parameters.SpecialMechanics == ProductionObjectSpecialMechanics.Booster) {
                _productionIcon.color = _normalColor;
                _productionIcon.sprite = _normalBg;

                _resourceIcon.sprite =
                    Client.PrefabsHolder.Prefabs.UI.ResourceIcons[
                        (int)(productionModel.IsProducing.V ? ResourceIcon.Booster : ResourceIcon.Booster2)];
            } else if (productionObject.Parameters.SpecialMechanics == ProductionObjectSpecialMechanics.TimeFreeze) {
                _productionIcon.color = _normalColor;
                _productionIcon.sprite = _normalBg;
                _resourceIcon.sprite = Client.PrefabsHolder.Prefabs.UI.ResourceIcons[(int)ResourceIcon.TimerInhibitor];
            } else {
                // In the default branch, time-based production draws a radial fill from the top
                // with no counter or bar. Ordinary production uses a horizontal left-to-right fill
                // and shows the progress bar.
                _isSpecial = productionObject.Parameters.TimeBasedProduction;

                if (_isSpecial) {
                    _productionIcon.color = _specialColor;
                    _productionIcon.sprite = _specialBg;
                    _filler.sprite = _specialFill;
                    _filler.fillMethod = Image.FillMethod.Radial360;
                    _filler.fillOrigin = (int) Image.Origin360.Top;
                    _counter.gameObject.SetActive(false);
                    _progressBar.gameObject.SetActive(false);
                } else {
                    _productionIcon.color = _normalColor;
                    _productionIcon.sprite = _normalBg;
                    _filler.sprite = _normalFill;
                    _filler.fillMethod = Image.FillMethod.Horizontal;
                    _filler.fillOrigin = (int) Image.OriginHorizontal.Left;
                    _progressBar.gameObject.SetActive(true);
                }
            }

            // Every customs slot displays the producing resource rather than its own entry.
            // Clearing the cache when the producing resource changes forces the rebuild below.
            if (productionObject.Parameters.SpecialMechanics == ProductionObjectSpecialMechanics.Customs)
                if (productionModel.ProducingResource.IsChanged)
                    _requiredResources = null;

            bool requiredResourceVCsDirty = false;
            // On a rebuild, existing slot views are removed and one pooled slot is created per
            // required resource, in model order. The counts array is then resized to match.
            if (_requiredResources == null ||
                !_requiredResources.AreEqual(productionModel.RequiredResources.Value)) {
                requiredResourceVCsDirty = true;
                _requiredResources = productionModel.RequiredResources.ToArray();
                _resourcesPanel.RemoveAllChildren();
                _requiredResourceVCs = _requiredResources.Map(rt => {
                    ProductionRequiredResourceVC productionRequiredResourceVC =
                        Pool.Instantiate(Client.PrefabsHolder.Prefabs.UI.ProductionRequiredResourceVC);
                    if (productionObject.Parameters.SpecialMechanics == ProductionObjectSpecialMechanics.Customs)
                        productionRequiredResourceVC.ResourceType = productionModel.ProducingResource.V;
                    else
                        productionRequiredResourceVC.ResourceType = rt;
                    productionRequiredResourceVC.transform.SetParent(_resourcesPanel, false);
                    return productionRequiredResourceVC;
                }).ToArray();
                _requiredResourceValues = new int[_requiredResourceVCs.Count];
            }

            // Each stored resource is counted into one matching slot. The search index i persists
            // between stored items, so duplicate required types are filled in turn. For example,
            // required [Coal, Coal, Iron] with stored [Coal, Coal] gives counts [1, 1, 0] rather
            // than [2, 0, 0].
            Array.Clear(_requiredResourceValues, 0, _requiredResourceValues.Length);
            int i = -1;
            foreach (ResourceType rt in productionModel.StoredResources) {
                int j = 0;
                // The bound of StoredResources.Count times the slot count covers at least one full
                // cycle of slots. A stored resource with no matching slot therefore stops after
                // that bound and adds nothing.
                while (j++ < productionModel.StoredResources.Count * _requiredResourceValues.Length) {
                    i++;
                    if (i >= _requiredResourceValues.Length) i = 0;
                    if (rt == _requiredResourceVCs[i].ResourceType) {
                        _requiredResourceValues[i]++;
                        break;
                    }
                }
            }

            // An electricity slot shows 1 or 0 for the energized state. Every other slot shows its
            // count against the store size.
            for (int j = 0; j < _requiredResourceValues.Length; j++) {
                if (_requiredResourceVCs[j].ResourceType == ResourceType.Electricity) {
                    _requiredResourceVCs[j].Value =
                        productionModel.IsEnergized.V ? 1 : 0;
                } else {
                    _requiredResourceVCs[j].MaxValue = productionModel.StoreSize.V;
                    _requiredResourceVCs[j].Value = _requiredResourceValues[j];
                }
            }

            _showOnlyStoreCapatity = false;
            // Runs only when hover, completion, build price or the slot layout changed. This keeps
            // per-frame calls from overriding the counter repeatedly.
            if (hoverChanged || productionModel.Incomplete.IsChanged || productionModel.BuildPrice.IsChanged ||
                requiredResourceVCsDirty)
                if (productionModel.Incomplete.V) {
                    _counter.gameObject.SetActive(false);
                    _buildButton.gameObject.SetActive(true);
                    _resourcesPanel.gameObject.SetActive(_hovered);
                    _buildPriceText.text = productionModel.BuildPrice.V.FormatCurrency();
                } else {
                    _buildButton.gameObject.SetActive(false);
                    _resourcesPanel.gameObject.SetActive(true);
                    if (productionObject.Parameters.SpecialMechanics == ProductionObjectSpecialMechanics.Customs &&
                        productionModel.ProducingResource.V == ResourceType.Electricity) {
                        _counter.gameObject.SetActive(false);
                    } else if (productionObject.Parameters.SpecialMechanics == ProductionObjectSpecialMechanics.Booster) {
                        // Booster and TimeFreeze show only store capacity and pass -1 as the
                        // value.
                        _showOnlyStoreCapatity = true;
                        Value = -1;
                    } else if (productionObject.Parameters.SpecialMechanics == ProductionObjectSpecialMechanics.TimeFreeze) {
                        _showOnlyStoreCapatity = true;
                        Value = -1;
                    } else if (ResourceType != ResourceType.Electricity &&
                               productionObject.Parameters.SpecialMechanics !=
                               ProductionObjectSpecialMechanics.Customs &&
                               productionObject.Parameters.SpecialMechanics !=
                               ProductionObjectSpecialMechanics.EmbargoStation) {
                        // The counter is first set to -1, so the next assignment never repeats the
                        // previous value when the produced count is non-negative. Any
                        // change-dependent handling in the Value setter therefore runs again.
                        Value = -1;
                        Value = productionModel.ProducedResources.V;
                    } else if (productionObject.Parameters.SpecialMechanics ==
                               ProductionObjectSpecialMechanics.EmbargoStation || _requiredResourceVCs.Count == 0) {
                        _counter.gameObject.SetActive(false);
                    } else {
                        _showOnlyStoreCapatity = true;
                        Value = -1;
                        Value = productionModel.ProducedResources.V;
                    }
                }

            // The progress bar is made transparent while idle. The resource icon is switched for
            // electricity, customs and counted drive-through only when producing state or
            // completion changes.
            if (productionModel.IsProducing.IsChanged || productionModel.Incomplete.IsChanged) {
                _progressBar.color = productionModel.IsProducing.V ? Color.white : new Color(0f, 0f, 0f, 0f);

                if (ResourceType == ResourceType.Electricity) {
                    _resourceIcon.sprite =
                        Client.PrefabsHolder.Prefabs.UI.ResourceIcons[
                            (int) (productionModel.IsProducing.V
                                ? ResourceIcon.Electricity
                                : ResourceIcon.ElectricityOff)];
                } else if (productionObject.Parameters.SpecialMechanics == ProductionObjectSpecialMechanics.Customs) {
                    _resourceIcon.sprite =
                        Client.PrefabsHolder.Prefabs.UI.ResourceIcons[
                            (int) (productionModel.IsProducing.V ? ResourceIcon.DollarOn : ResourceIcon.DollarOff)];
                } else if (productionObject.Parameters.SpecialMechanics ==
                           ProductionObjectSpecialMechanics.CountedDrivethrough) {
                    // The sprite and sound change only when the on/off state actually flips.
                    Sprite newSprite =
                        Client.PrefabsHolder.Prefabs.UI.ResourceIcons[
                            (int) (productionModel.ProducedResources.V > 0 ? ResourceIcon.DollarOn : ResourceIcon.DollarOff)];
                    if (_resourceIcon.sprite != newSprite) {
                        _resourceIcon.sprite = newSprite;
                        // Flips that happen within the first half second of level time make no
                        // sound, which covers the state set up when the level starts.
                        if (Game.Model.GeneralModel.LevelTime > 0.5)
                            Game.SoundSource.PlayOneShot(productionModel.ProducedResources.V > 0
                                ? Game.Prefabs.Sound.CountedDrivethroughOn
                                : Game.Prefabs.Sound.CountedDrivethroughOff);
                    }
                }
            }

            // Customs uses clip 0 while producing and clip 1 while idle.
            if (productionObject.Parameters.SpecialMechanics == ProductionObjectSpecialMechanics.Customs) {
                if (productionModel.IsProducing.IsChanged || productionModel.Incomplete.IsChanged)
                    _productionObject.Clip = _productionObject.Clips[productionModel.IsProducing.V ? 0 : 1];
            }

            // Each change in a warehouse's stored count restarts its animation, unless the
            // animation is already playing.
            if (productionObject.Parameters.SpecialMechanics == ProductionObjectSpecialMechanics.Warehouse)
                if (productionModel.ProducedResources.IsChanged) {
                    _productionObject.AnimationEnabled = true;
                    if (!_productionObject.AnimationPlaying)
                        _productionObject.RewindAnimation();
                }

            // Counted drive-through clips follow the produced count, but only while the station is
            // not blocked.
            if (productionObject.Parameters.SpecialMechanics == ProductionObjectSpecialMechanics.CountedDrivethrough)
                if (productionModel.ProducedResources.IsChanged || productionModel.Blocked.IsChanged ||
                    productionModel.Incomplete.IsChanged)
                    if (!productionModel.Blocked.V)
                        _productionObject.Clip =
                            _productionObject.Clips[productionModel.ProducedResources.V != 0 ? 0 : 1];
            // Progress is the fraction of production time elapsed, clamped to 0..1 and 0 while
            // idle or when TimeToProduce is not positive. For example, 3 of 4 with five progress
            // sprites gives round(0.75 × 4) = index 3.
            float progress = Mathf.Clamp01(
                productionModel.IsProducing.V && productionModel.TimeToProduce.V > 0
                    ? productionModel.ProductionTime.V / productionModel.TimeToProduce.V
                    : 0f);

            if (_isSpecial)
                _filler.fillAmount = progress;
            else if (isIncrementalSpecialPayThroughdive)
            {
                // Incremental paid drive-through progress measures how far StoreSize has moved
                // from its baseline toward TimeToProduce. For example, baseline 100, StoreSize
                // 150, target 200 and five sprites give round(0.5 × 4) = 2.
                int index = Mathf.RoundToInt((float)(productionModel.StoreSize.V - _initialStoreSize) / (float)(productionModel.TimeToProduce.V - _initialStoreSize) * (_progressSprites.Length - 1));
                if (index != _progressSpriteIndex)
                {
                    _progressSpriteIndex = index;
                    // Clamping keeps an index outside the range on one of the end sprites. The
                    // stored index is the unclamped value.
                    _incrementalProgressBar.sprite = _progressSprites[Mathf.Clamp(index, 0, _progressSprites.Length - 1)];
                }
            }
            else
            {
                int index = Mathf.RoundToInt(progress * (_progressSprites.Length - 1));
                if (index != _progressSpriteIndex) {
                    _progressSpriteIndex = index;
                    _progressBar.sprite = _progressSprites[Mathf.Clamp(index, 0, _progressSprites.Length - 1)];
                }
            }

            // The icon and tooltip reflect dispatchability only while a next train exists. They
            // are touched only when this combined state changes.
            bool canDispatch = _canDispatch && !(Game.Model.TrainsModel.NextTrain.V == -1);
            if (_canDispatchApplied != canDispatch) {
                _dispatchableIcon.gameObject.SetActive(canDispatch);
                _canDispatchApplied = canDispatch;
                UpdateTooltip();
            }


            // The switch panel appears only for a decompositor with more than one output type.
            bool decompositorActive = isDecompositor && productionModel.ProducingResources.Count > 1;
            if (_decompositorPanel.activeSelf != decompositorActive)
                _decompositorPanel.SetActive(decompositorActive);

            if (isDecompositor) {
                Transform pv = _decompositorPanel.transform;
                // The panel keeps exactly one pooled switch button per output type other than the
                // current one. Buttons are added or removed at the end to match.
                while (pv.childCount < productionModel.ProducingResources.Count - 1) {
                    SwitchDecompositorVC d = Pool.Instantiate(_decompositionButtonPrefab);
                    d.transform.SetParent(pv.transform, false);
                    d.ProductionVC = this;
                }

                while (pv.childCount > productionModel.ProducingResources.Count - 1) {
                    Transform child = pv.GetChild(pv.childCount - 1);
                    child.SetParent(null, false);
                    Pool.Destroy(child.gameObject);
                }

                // Output types are visited starting after the current one and wrapping around to
                // just before it. Buttons are filled from the last child backwards. For example,
                // outputs [A, B, C] with B current put C on child 1 and A on child 0.
                var producingCounter = pv.childCount - 1;
                var currentIndex = _productionModel.ProducingResources.IndexOf(_productionModel.ProducingResource.V);
                for (var divideIndex = 0; divideIndex < 2; divideIndex++) {
                    var j = divideIndex == 0 ? currentIndex + 1: 0;
                    while (j < (divideIndex == 0 ? productionModel.ProducingResources.Count : currentIndex)) {
                        ResourceType rt = productionModel.ProducingResources[j];
                        var storedResources = 0;
                        for (var k = 0; k < productionModel.StoredProducedResources.Count; k++) {
                            if (productionModel.StoredProducedResources[k] == rt) {
                                storedResources += 1;
                            }
                        }
                        
                        // An entry equal to the current resource sets this counter's own value
                        // instead of filling a button.
                        if (rt == productionModel.ProducingResource.V)
                            Value = storedResources;
                        else if (producingCounter >= 0) {
                            SwitchDecompositorVC d = pv.GetChild(producingCounter).GetComponent<SwitchDecompositorVC>();
                            producingCounter--;
                            d.ResourceType = rt;
                            // Buttons of an unbuilt decompositor show zero.
                            d.Value = productionModel.Incomplete.V ? 0 : storedResources;
                            d.MaxValue = productionModel.StoreSize.V;
                        }
                        j++;
                    }
                }
            }

            _boostableIcon.SetActive(productionModel.Boostable.V);
            _boostedIcon.SetActive(productionModel.BoostValue.V > 0);

            // A hidden station is deactivated on every call, which also triggers OnDisable.
            gameObject.SetActive(!Hide);
        }

        /// <summary>
        /// Outside the editor, dispatching works only for dispatchable, non-time-based stations.
        /// Without a free locomotive (a negative NextTrain) a notice is shown at the pointer
        /// instead.
        /// </summary>
        public void OnDispatchButtonClick() {
            if (LevelLoader.IsEditing) {
                Game.Runtime.LevelEditorRuntime.SelectedLevelObject = LevelObject;
            } else {
                if (_canDispatch && !_isSpecial) {
                    if (Game.Model.TrainsModel.NextTrain.V >= 0) {
                        // A market charges its price locally and plays its animation before the
                        // dispatch action is sent.
                        if (_productionObject.Parameters.SpecialMechanics == ProductionObjectSpecialMechanics.Market) {
                            MoneyUtils.ChangeFunds(-_productionModel.TimeToProduce.V);
                            _productionObject.AnimationEnabled = true;
                            if (!_productionObject.AnimationPlaying)
                                _productionObject.RewindAnimation();
                        }

                        Game.ActionSender.SendAction(new DispatchTrainAction {
                            ProductionId = ProductionId
                        });
                    } else {
                        MoneyUtils.NoFreeLocomotives(Input.mousePosition, true);
                    }
                }
            }
        }

        /// <summary>
        /// The build price is read from the level model by ProductionId. Funds are deducted locally
        /// before the build action is sent, and a shortfall shows a notice at the pointer.
        /// </summary>
        public void OnBuidButtonClick() {
            if (LevelLoader.IsEditing) {
                Game.Runtime.LevelEditorRuntime.SelectedLevelObject = LevelObject;
            } else {
                int price = Game.Model.LevelObjectsModel.Productions[ProductionId].BuildPrice.V;
                if (Game.Model.GeneralModel.Money >= price) {
                    MoneyUtils.ChangeFunds(-price);
                    Game.ActionSender.SendAction(new BuildProductionAction {
                        ProductionId = ProductionId
                    });
                } else {
                    MoneyUtils.NotEnoughMoney(Input.mousePosition, true);
                }
            }
        }

        /// <summary>
        /// Hover matters only for unbuilt stations, whose required-resources panel follows
        /// _hovered. Those stations refresh immediately with hoverChanged set.
        /// </summary>
        public void OnPointerEnter(PointerEventData eventData) {
            _hovered = true;
            if (_productionObject != null && _productionObject != null && _productionModel.Incomplete.V)
                UpdateUI(_productionModel, _productionObject, true);
        }

        public void OnPointerExit(PointerEventData eventData) {
            _hovered = false;
            if (_productionObject != null && _productionObject != null && _productionModel.Incomplete.V)
                UpdateUI(_productionModel, _productionObject, true);
        }

        /// <summary>
        /// The value label is hidden for time-based stations and for unbuilt ones.
        /// </summary>
        public override bool HideValueLabel => _isSpecial || _productionModel.Incomplete.V;

        /// <summary>
        /// Selection state is the visibility of the gamepad selector highlight.
        /// </summary>
        public bool Selected {
            get => _gamepadSelector.activeSelf;
            set => _gamepadSelector.SetActive(value);
        }

        /// <summary>
        /// The resources panel position is reported as this station's location for gamepad
        /// selection.
        /// </summary>
        public Vector2 Position => _resourcesPanel.position;

        /// <summary>
        /// The alternative action cycles a decompositor to its next output type. For example,
        /// outputs [A, B, C] with C current give (2 + 1) % 3 = 0, which is A. A current resource
        /// not found in the list gives -1 + 1 = 0. The primary action builds an unbuilt station and
        /// otherwise tries to dispatch.
        /// </summary>
        public void OnGamepadAction(bool alternative) {
            if (alternative) {
                if (_productionObject.Parameters.SpecialMechanics == ProductionObjectSpecialMechanics.Decompositor) {
                    var currentIndex = _productionModel.ProducingResources.IndexOf(_productionModel.ProducingResource.V);
                    currentIndex = (currentIndex + 1) % _productionModel.ProducingResources.Count;
                    Game.ActionSender.SendAction(new ChangeProducingResourceAction {ProductionId = ProductionId, Resource = _productionModel.ProducingResources[currentIndex]});
                }
            } else {
                if (_productionModel.Incomplete.V)
                    OnBuidButtonClick();
                else
                    OnDispatchButtonClick();
            }
        }

        /// <summary>
        /// A station counts as actionable when it can be built, dispatched or given a new output
        /// choice.
        /// </summary>
        public bool Active => _productionModel.Incomplete.V || _canDispatch || _canChooseProduction;

        public bool Hide { get; set; }

        /// <summary>
        /// Each frame, the gamepad prompt is shown only on a selected, actionable station. The
        /// decompositor prompt additionally requires a decompositor that has been built.
        /// </summary>
        void Update() {
            _gamepadButton.gameObject.SetActive(Selected && Active);
            bool isDecompositor = _productionObject.Parameters.SpecialMechanics == ProductionObjectSpecialMechanics.Decompositor;
            _decompositorGamepadButton.gameObject.SetActive(Selected && Active && isDecompositor && !_productionModel.Incomplete.V);
        }
    }
}
