/*
 * Mirrors one LevelObjectModel from the replicated game model into a pooled scene object, plus at
 * most one production-style view controller and, independently, a city view controller.
 * ReplicaAdded looks up and instantiates the prefab, picks controllers from the object's
 * components, registers property views on the matching production and city models, and pushes
 * their current state once. PropertyChanged, ProductionPropertyChanged and CityPropertyChanged
 * then apply later model changes, including the construction scaffold shown while a production is
 * incomplete. Update redraws UI each frame from the cached ProductionModel and pins controllers
 * above the object on screen. ReplicaRemoved unregisters the views and returns every pooled
 * object.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Hull.Extensions;
using Hull.Types;
using Hull.Unity.Pooling;
using Replicator.Implementation.Model;
using Replicator.Implementation.View;
using World;
using UI.ViewControllers;
using Shared.Model;
using Shared.Model.Utils;
using Shared.Actions;
using UnityEngine;
using Random = UnityEngine.Random;

namespace Client.Replicas
{
    /// <summary>
    /// Each controller field has a bool partner that is set true when the controller is taken from
    /// the pool and false when it is returned; dispatch, per-frame and cleanup code test the flag
    /// rather than the reference.
    /// </summary>
    public sealed class LevelObjectReplica
    :  TVReplica<LevelObjectModel>
    {
        private LevelObject _levelObject;
        /// <summary>
        /// Update does nothing while this is false, which is the case when the prefab lookup failed
        /// in ReplicaAdded.
        /// </summary>
        private bool _bLevelObject;

        private ProductionVC _productionVC;
        private bool _bProductionVC;

        private ColorStationVC _colorStationVC;
        private bool _bColorStationVC;

        private CityVC _cityVC;
        private bool _bCityVC;

        private DrawbridgeVC _drawbridgeVC;
        private bool _bDrawbridgeVC;

        private FastTrackVC _fastTrackVC;
        private bool _bFastTrackVC;

        /// <summary>
        /// Null when the level object has no ProductionObject component; for those objects
        /// ReplicaAdded creates no production controller.
        /// </summary>
        private ProductionObject _productionObject;
        private CityObject _cityObject;

        /// <summary>
        /// Created lazily in ReplicaAdded and set to null on removal, so a later add builds a fresh
        /// view.
        /// </summary>
        private PropertyView<TVModel, ProductionModel> _productionPropertyView;
        private PropertyView<TVModel, CityModel> _cityPropertyView;

        /// <summary>
        /// Non-null only while the matching property view is registered; the name is the key passed
        /// back to RemovePropertyView.
        /// </summary>
        private string _productionModelName;
        private string _cityModelName;

        /// <summary>
        /// Scaffold object shown while the production is incomplete; while it exists, Place
        /// positions it instead of the level object.
        /// </summary>
        private GameObject _productionConstruction;
        /// <summary>
        /// Latest ProductionModel, assigned only in the color-station and production branches of
        /// ProductionPropertyChanged; Update and Construct read it.
        /// </summary>
        private ProductionModel _productionModelProperty;
        
        public ProductionVC ProductionVC => _productionVC;
        public DrawbridgeVC DrawbridgeVC => _drawbridgeVC;
        public FastTrackVC FastTrackVC => _fastTrackVC;
        /// <summary>
        /// Yields one frame so the delete action is not sent from inside the ReplicaAdded call that
        /// found the prefab missing.
        /// </summary>
        private IEnumerator DeleteMissingObject(string id)
        {
            yield return null;
            ActionSender.SendAction(new DeleteLevelObjectAction{ RuntimeId = id });
        }

        protected override void ReplicaAdded(LevelObjectModel property, TVModel model)
        {
            // If no prefab matches, the model entry is deleted and _levelObject stays unset, so
            // PropertyChanged and Update skip this replica.
            var levelObjectPrefab = PrefabsHolder.Prefabs.FindLevelObject(property.PrefabId.V);
            if (levelObjectPrefab == null)
            {
                StartCoroutine(DeleteMissingObject(property.Id.V));
                return;
            }
            _levelObject = Pool.Instantiate(levelObjectPrefab);
            _bLevelObject = true;
            _levelObject.RuntimeId = property.Id.V;
            // In the level editor a newly added object becomes the selection.
            if (LevelLoader.IsEditing)
            {
                Runtime.LevelEditorRuntime.SelectedLevelObject = _levelObject;
                Runtime.LevelEditorRuntime.NotifyChanged();
            }

            // Must run after _levelObject is assigned, because PropertyChanged returns at once
            // without it; this applies the initial placement, trigger state and water metadata.
            PropertyChanged(property, model);


            _productionObject = _levelObject.GetComponent<ProductionObject>();
            // OneWayDrivethrough productions are handled like plain objects: no controller and no
            // production property view.
            if(_productionObject && _productionObject.Parameters.SpecialMechanics != ProductionObjectSpecialMechanics.OneWayDrivethrough)
            {
                // Exactly one of four controllers is chosen by SpecialMechanics; anything other
                // than ColorStation, Gates or FastTrack gets the generic ProductionVC.
                if(_productionObject.Parameters.SpecialMechanics == ProductionObjectSpecialMechanics.ColorStation)
                {
                    _colorStationVC = Pool.Instantiate(PrefabsHolder.Prefabs.UI.ColorStationVC);
                    _bColorStationVC = true;
                    _colorStationVC.ProductionId = property.Id.V;
                    _colorStationVC.LevelObject = _levelObject;
                }
                else if(_productionObject.Parameters.SpecialMechanics == ProductionObjectSpecialMechanics.Gates)
                {
                    _drawbridgeVC = Pool.Instantiate(PrefabsHolder.Prefabs.UI.DrawbridgeVC);
                    _bDrawbridgeVC = true;
                    _drawbridgeVC.ProductionId = property.Id.V;
                }
                else if(_productionObject.Parameters.SpecialMechanics == ProductionObjectSpecialMechanics.FastTrack)
                {
                    _fastTrackVC = Pool.Instantiate(PrefabsHolder.Prefabs.UI.FastTrackVC);
                    _bFastTrackVC = true;
                }
                else
                {
                    _productionVC = Pool.Instantiate(PrefabsHolder.Prefabs.UI.ProductionVC);
                    _bProductionVC = true;
                    _productionVC.ProductionId = property.Id.V;
                    _productionVC.LevelObject = _levelObject;
                }

                if(_productionPropertyView == null)
                {
                    _productionPropertyView = new PropertyView<TVModel, ProductionModel>(ProductionPropertyChanged);
                }

                // The production entry is looked up under the same id as the level object.
                var productionModelProperty = model.LevelObjectsModel.Productions[property.Id.V];
                // After registering, the handler is called once by hand to fill the UI.
                // UpdateIncompleteProduction is called directly because the handler only reacts
                // when Incomplete.IsChanged, which may not hold for the initial state.
                Game.ModelObserver.AddPropertyView(productionModelProperty.Name, _productionPropertyView);
                ProductionPropertyChanged(productionModelProperty, model);
                UpdateIncompleteProduction(productionModelProperty, model);
                _productionModelName = productionModelProperty.Name;
            }
            else
            {
                // Clearing the name makes ReplicaRemoved skip unregistering a production view.
                _productionModelName = null;
                _productionModelProperty = null;
            }

            // Checked separately from the production branch, so one object can carry both a
            // production controller and a city controller.
            _cityObject = _levelObject.GetComponent<CityObject>();
            if(_cityObject)
            {
                _cityVC = Pool.Instantiate(PrefabsHolder.Prefabs.UI.CityVC);
                _bCityVC = true;
                _cityVC.CityId = property.Id.V;
                _cityVC.LevelObject = _levelObject;

                if(_cityPropertyView == null)
                {
                    _cityPropertyView = new PropertyView<TVModel, CityModel>(CityPropertyChanged);
                }

                var cityModelProperty = model.LevelObjectsModel.Cities[property.Id.V];
                Game.ModelObserver.AddPropertyView(cityModelProperty.Name, _cityPropertyView);
                CityPropertyChanged(cityModelProperty, model);
                _cityModelName = cityModelProperty.Name;
            }
            else
            {
                _cityModelName = null;
            }

            var levelObjectActivator = _levelObject.GetComponent<LevelObjectActivator>();
            if(levelObjectActivator)
            {
                levelObjectActivator.Init(property, _levelObject, this);
            }

            var collider = _levelObject.GetComponent<Collider>();
            if(collider)
            {
                // Enabled in the editor, for bridges, and for any object that is neither
                // permanent, marked do-not-block-deletion, nor immutable.
                collider.enabled = LevelLoader.IsEditing || _levelObject.Parameters.IsBridge
                    || (!_levelObject.Parameters.IsPermanentChecked(property)
                        && !_levelObject.Parameters.DoNotBlockDeletionChecked(property)
                        && !_levelObject.Parameters.IsImmutable);
            }
            // Only the first Animation found is randomized: the root, otherwise the first direct
            // child that has one.
            var animation = _levelObject.GetComponent<Animation>();
            if(animation)
            {
                RandomizeAnimation(animation);
                return;
            }

            foreach(Transform t in _levelObject.transform)
            {
                animation = t.GetComponent<Animation>();
                if(animation)
                {
                    RandomizeAnimation(animation);
                    return;
                }
            }
        }

        /// <summary>
        /// Only clips already playing forward (speed above 0) are changed. Speed becomes 0.8 +
        /// value × 0.4, a range of 0.8 to 1.2 (value 0.5 gives 1.0), and the start phase is random,
        /// so copies of one prefab do not animate in step.
        /// </summary>
        private void RandomizeAnimation(Animation anim)
        {
            if(!anim.clip) { return; }
            if(anim[anim.clip.name].speed > 0)
            {
                anim[anim.clip.name].speed = 0.8f + Random.value * 0.4f;
                anim[anim.clip.name].normalizedTime = Random.value;
            }
        }

        /// <summary>
        /// Property views are unregistered first, then every pooled controller, the level object
        /// and any remaining scaffold are returned to the pool.
        /// </summary>
        protected override void ReplicaRemoved(TVModel model)
        {
            if(_productionModelName != null)
            {
                Game.ModelObserver.RemovePropertyView(_productionModelName, _productionPropertyView);
                _productionPropertyView = null;
                _productionModelName = null;
                _productionModelProperty = null;
            }
            // _cityModelName is not cleared here; the next ReplicaAdded overwrites it.
            if(_cityModelName != null)
            {
                Game.ModelObserver.RemovePropertyView(_cityModelName, _cityPropertyView);
                _cityPropertyView = null;
            }
            if(_bProductionVC)
            {
                Pool.Destroy(_productionVC);
                _productionVC = null;
                _bProductionVC = false;
            }
            if(_bDrawbridgeVC)
            {
                Pool.Destroy(_drawbridgeVC);
                _drawbridgeVC = null;
                _bDrawbridgeVC = false;
            }
            if(_bFastTrackVC)
            {
                Pool.Destroy(_fastTrackVC);
                _fastTrackVC = null;
                _bFastTrackVC = false;
            }
            if(_bColorStationVC)
            {
                Pool.Destroy(_colorStationVC);
                _colorStationVC = null;
                _bColorStationVC = false;
            }
            if(_bCityVC)
            {
                Pool.Destroy(_cityVC);
                _cityVC = null;
                _bCityVC = false;
            }
            if(_levelObject)
            {
                Pool.Destroy(_levelObject);
                _levelObject = null;
                _bLevelObject = false;
            }
            // A scaffold handed to Construct has already been nulled here, so that coroutine stays
            // responsible for destroying it.
            if(_productionConstruction)
            {
                Pool.Destroy(_productionConstruction);
                _productionConstruction = null;
            }
        }

        protected override void PropertyChanged(LevelObjectModel property, TVModel model)
        {
            // No scene object means the prefab was missing; nothing to update.
            if(!_levelObject) { return; }

            // A prefab change swaps the pooled instance and refreshes _productionObject only;
            // controllers and property views created in ReplicaAdded are kept as they were.
            if(property.PrefabId.IsChanged)
            {
                if(!_levelObject || _levelObject.PrefabId != property.PrefabId.V)
                {
                    if(_levelObject)
                    {
                        Pool.Destroy(_levelObject);
                    }
                    var levelObjectPrefab = PrefabsHolder.Prefabs.FindLevelObject(property.PrefabId.V);
                    _levelObject = Pool.Instantiate(levelObjectPrefab);
                    _bLevelObject = (transform && true);
                    _levelObject.RuntimeId = property.Id.V;
                    _productionObject = _levelObject.GetComponent<ProductionObject>();
                }
            }

            // Edges of the trigger flag are forwarded to the object's activator, if it has one.
            if(property.SpecialObjectTriggered.IsChanged)
            {
                var activator = _levelObject.GetComponent<LevelObjectActivator>();
                if(activator)
                {
                    if(property.SpecialObjectTriggered.V)
                    {
                        activator.Activate(property, _levelObject, this);
                    }
                    else
                    {
                        activator.Deactivate(property, _levelObject);
                    }
                }
            }
            
            // Placement is reapplied on every property change, not only when Cell, Rotation,
            // Offset or Scale change.
            Place(property, model);

            // Water is rebuilt only when metadata changed and the prefab is keyed to WaterColor.
            if(property.Metadata.IsChanged && _levelObject.Parameters.MetaKey == MetaKey.WaterColor)
            {
                var waterObject = _levelObject.GetComponent<WaterObject>();
                if(waterObject != null)
                {
                    waterObject.Build(property.Metadata.V);
                }
            }
        }


        /// <summary>
        /// Routes each ProductionModel change to whichever controller ReplicaAdded created; only
        /// one of the four production flags is set per replica.
        /// </summary>
        private void ProductionPropertyChanged(ProductionModel property, TVModel model)
        {
            if(_bColorStationVC)
            {
                _productionModelProperty = property;
                _colorStationVC.UpdateUI(property, _productionObject);
                // Only changes are handled here; the initial Incomplete state is applied in
                // ReplicaAdded.
                if(property.Incomplete.IsChanged)
                {
                    UpdateIncompleteProduction(property, model);
                }
            }
            
            if(_bDrawbridgeVC)
            {
                _drawbridgeVC.UpdateUI(property, _productionObject);
            }
            
            if(_bFastTrackVC)
            {
                _fastTrackVC.UpdateUI(property, _productionObject);
            }

            if(_bProductionVC)
            {
                _productionModelProperty = property;
                _productionVC.UpdateUI(property, _productionObject);
                if(property.Incomplete.IsChanged)
                {
                    UpdateIncompleteProduction(property, model);
                }
                
                if(property.IsProducing.IsChanged || property.IsEnergized.IsChanged)
                {   
                    // AnimationEnabled is still the old value at this point, so the block runs
                    // only when production starts while the animation is off. It clears rails and
                    // undeletable marks on every affected cell, plus one cell found from the
                    // dispatch position, marks each cell buildable, then queues deletion of the
                    // object.
                    if(_productionObject.Parameters.SpecialMechanics == ProductionObjectSpecialMechanics.ExplodingMountain)
                    {
                        if(!_productionObject.AnimationEnabled && property.IsProducing.V)
                        {
                            List<int> affected = model.LevelObjectsModel.Objects[_levelObject.RuntimeId].GetAffectedCellIndices(_levelObject.Parameters, model.TerrainModel).ToList();
                            Vector2I dispatchPosition;
                            Direction dispatchDirection;
                            model.GetDispatchPosition(Controller, _levelObject.RuntimeId, out dispatchPosition, out dispatchDirection);
                            // Moves ExitLength steps along dispatchDirection.Negative.Delta: with
                            // delta (-1,0) and ExitLength 2, position (5,3) becomes (3,3).
                            dispatchPosition = dispatchPosition + dispatchDirection.Negative.Delta * _productionObject.Parameters.ExitLength;
                            affected.Add(Model.TerrainModel.GetCellIndex(dispatchPosition));
                            ActionSender.SendAction(new SetRailsAction
                            {
                                InitiatedByUser = false,
                                Rails = affected.Select(c => 
                                {   GameCaches.SetBuildable(c);     
                                    var cell = Model.TerrainModel.GetCell(c);
                                    return new SetRailsAction.RailsData
                                    {
                                        X = cell.X,
                                        Y = cell.Y,
                                        Undeletable = DirectionMask.Empty,
                                        RailsMask = DirectionMask.Empty,
                                        SetUndeletable = true
                                    };
                                }).ToArray()
                            });
                            // The object deletes itself 2.5 seconds later via SelfDestroy.
                            StartCoroutine(SelfDestroy(2.5f));
                        }
                        _productionObject.AnimationEnabled = property.IsProducing.V;
                    }
                    else if(_productionObject.Parameters.SpecialMechanics != ProductionObjectSpecialMechanics.Market)
                    {
                        // The animation runs while producing, if electricity is not required or
                        // the production is energized. For example, producing with Electricity
                        // required but not energized gives false. Market objects are left
                        // untouched.
                        _productionObject.AnimationEnabled = 
                            property.IsProducing.V 
                            && (!_productionModelProperty.RequiredResources.Contains(ResourceType.Electricity) 
                                || property.IsEnergized.V);
                    }
                }
                // This runs after the block above, so when Blocked changes in the same update its
                // value wins for these two mechanics.
                if(_productionObject.Parameters.SpecialMechanics == ProductionObjectSpecialMechanics.PaidDrivethrough
                    || _productionObject.Parameters.SpecialMechanics == ProductionObjectSpecialMechanics.IncrementalPaidDrivethrough)
                {
                    if(property.Blocked.IsChanged)
                    {
                        _productionObject.AnimationEnabled = property.Blocked.V;
                    }
                }
                if(_productionObject.Parameters.TimeBasedProduction)
                {
                    // For time-based production the controller hides once TimeToProduce reaches 0
                    // or less.
                    _productionVC.Hide = property.TimeToProduce.V <= 0;
                }
                
            }
        }

        /// <summary>
        /// The level object stays active until the next frame, then is hidden while its scaffold is
        /// shown.
        /// </summary>
        private IEnumerator HideNextFrame()
        {
            yield return null;
            _levelObject.gameObject.SetActive(false);

        }

        /// <summary>
        /// Plays the construction effect in four quarters of its normalized time: wait, sink the
        /// scaffold 2 units, swap in the object and rise it 2 units, wait, then destroy the effect.
        /// Each frame the animation speed is reset to the game speed, so at speed 0 the coroutine
        /// waits.
        /// </summary>
        public static IEnumerator Construct(LevelObject levelObject, GameObject constructionObject, ProductionObject productionObject = null, ProductionModel productionModelProperty = null)
        {
            // The object jumps to the scaffold's position, because Place moved the scaffold and
            // not the object while it existed.
            levelObject.transform.position = constructionObject.transform.position;

            var construction = Pool.Instantiate(PrefabsHolder.Prefabs.Construction);

            var anim = construction.GetComponent<Animation>();
            // The state of the effect's default clip drives every phase below.
            var construct = anim[anim.clip.name];

            construction.transform.position = levelObject.transform.position;
            do
            {
                construct.speed = Model.GeneralModel.Speed.V;
                yield return null;
            }
            while(construct.normalizedTime < 0.25f);



            var sp = constructionObject.transform.position;
            var ep = sp + Vector3.down * 2f;

            do
            {
                construct.speed = Model.GeneralModel.Speed.V;
                // Maps 0.25 to 0.5 onto 0 to 1: normalizedTime 0.375 gives p 0.5, one unit down.
                // Vector3.Lerp clamps p, so overshooting the phase lands on the end point.
                var p = (construct.normalizedTime - 0.25f) * 4f;
                constructionObject.transform.position = Vector3.Lerp(sp, ep, p);
                yield return null;
            }
            while(construct.normalizedTime < 0.5f);

            Pool.Destroy(constructionObject);
            levelObject.gameObject.SetActive(true);

            // productionModelProperty is read in both branches below. Each pair assigns both clips
            // in turn: Customs that is not producing ends on Clips[1]; CountedDrivethrough ends on
            // Clips[1] when nothing was produced, otherwise on Clips[0].
            if(productionObject != null)
            {
                if(productionObject.Parameters.SpecialMechanics == ProductionObjectSpecialMechanics.Customs)
                {
                    if(!productionModelProperty.IsProducing.V)
                    {
                        productionObject.Clip = productionObject.Clips[0];
                        productionObject.Clip = productionObject.Clips[1];
                    }
                }
                if(productionObject.Parameters.SpecialMechanics == ProductionObjectSpecialMechanics.CountedDrivethrough)
                {
                    if(productionModelProperty.ProducedResources.V == 0)
                    {
                        productionObject.Clip = productionObject.Clips[0];
                        productionObject.Clip = productionObject.Clips[1];
                    }
                    else
                    {
                        productionObject.Clip = productionObject.Clips[1];
                        productionObject.Clip = productionObject.Clips[0];
                    }
                }
            }

            // Reversed range: the object starts 2 units below its final position and rises into
            // it.
            ep = levelObject.transform.position;
            sp = ep + Vector3.down * 2f;

            do
            {
                construct.speed = Model.GeneralModel.Speed.V;
                var p = (construct.normalizedTime - 0.5f) * 4f;
                levelObject.transform.position = Vector3.Lerp(sp, ep, p);
                yield return null;
            }
            while(construct.normalizedTime < 0.75f);
            // The last frame of the loop may stop short of p = 1, so the final position is set
            // exactly.
            levelObject.transform.position = ep;

            do
            {
                construct.speed = Model.GeneralModel.Speed.V;
                yield return null;
            }
            while(construct.normalizedTime < 1f);

            Pool.Destroy(construction);

        }

        /// <summary>
        /// Has no effect in the editor. When incomplete and no scaffold exists, a scaffold is
        /// spawned matching the object's position, yaw and scale, and the object is hidden. When
        /// complete and a scaffold exists, Construct animates the handover; the field is cleared so
        /// ReplicaRemoved does not destroy a scaffold the coroutine still uses. Repeated calls in
        /// the same state do nothing.
        /// </summary>
        private void UpdateIncompleteProduction(ProductionModel property, TVModel model)
        {
            if(!LevelLoader.IsEditing)
            {
                if(property.Incomplete.V)
                {
                    if(!_productionConstruction)
                    {
                        _productionConstruction = Pool.Instantiate(_productionObject.ConstructionPrefab);
                        _productionConstruction.transform.position = _levelObject.transform.position;
                        var euler = _productionConstruction.transform.eulerAngles;
                        euler.y = _levelObject.transform.eulerAngles.y;
                        _productionConstruction.transform.eulerAngles = euler;
                        _productionConstruction.transform.localScale = _levelObject.transform.localScale;

                        StartCoroutine(HideNextFrame());
                    }
                }
                else
                {
                    if(_productionConstruction)
                    {
                        StartCoroutine(Construct(_levelObject, _productionConstruction, _productionObject, _productionModelProperty));
                        _productionConstruction = null;
                    }
                }
            }
        }

        /// <summary>
        /// City changes only refresh the city controller's UI.
        /// </summary>
        private void CityPropertyChanged(CityModel property, TVModel model)
        {
            if(_bCityVC)
            {
                _cityVC.UpdateUI(property);
            }
        }

        public void Place(LevelObjectModel property, TVModel model)
        {
            if(_levelObject)
            {
                // While a scaffold exists it takes the placement and the hidden object stays where
                // it is.
                if(_productionConstruction)
                {
                    LevelObject.Place(_productionConstruction.transform, _levelObject.Parameters, model.TerrainModel, property.Cell.V, property.Rotation.V, property.Offset.V, property.Scale.V);
                }
                else
                {
                    LevelObject.Place(_levelObject.transform, _levelObject.Parameters, model.TerrainModel, property.Cell.V, property.Rotation.V, property.Offset.V, property.Scale.V);
                }
                if(LevelLoader.IsEditing)
                {
                    // Warns in the editor when any affected cell lies outside the camera safe
                    // area; the scan stops at the first such cell, and no cells means no warning.
                    // Only one controller shows it, in the order production, color station, city.
                    if(_bProductionVC || _bCityVC || _bColorStationVC)
                    {
                        bool outside = false;
                        foreach(var pos in property.GetAffectedCells(_levelObject.Parameters, model.TerrainModel))
                        {
                            outside = CameraVC.IsCellOutsideSafeArea(pos, true);
                            if(outside)
                            {
                                break;
                            }
                        }

                        if(_bProductionVC)
                        {
                            _productionVC.WarningVisible = outside;
                        }
                        else if(_bColorStationVC)
                        {
                            _colorStationVC.WarningVisible = outside;
                        }
                        else
                        {
                            _cityVC.WarningVisible = outside;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Runs every frame: refreshes controller UI from the cached ProductionModel, then places
        /// each controller at the screen point 1.5 units above the object and keeps it inside the
        /// safe area.
        /// </summary>
        public void Update()
        {
            if(_bColorStationVC && _productionModelProperty != null)
            {
                _colorStationVC.UpdateUI(_productionModelProperty, _productionObject);
            }
            
            if(_bProductionVC && _productionModelProperty != null)
            {
                _productionVC.UpdateUI(_productionModelProperty, _productionObject);
            }

            if(_bDrawbridgeVC && _productionModelProperty != null)
            {
                _drawbridgeVC.UpdateUI(_productionModelProperty, _productionObject);
            }
            
            if(_bFastTrackVC && _productionModelProperty != null)
            {
                _fastTrackVC.UpdateUI(_productionModelProperty, _productionObject);
            }

            if(_bLevelObject)
            {
                if(_bProductionVC || _bCityVC || _bColorStationVC || _bDrawbridgeVC || _bFastTrackVC)
                {
                    var uiPos = CameraVC.Main.WorldToScreenPoint(_levelObject.transform.position + Vector3.up * 1.5f);
                    if(_bProductionVC)
                    {
                        _productionVC.transform.position = uiPos;
                        GameCanvasVC.SafeArea.PlaceInside(_productionVC.transform as RectTransform); // Use heirarchy position to tell if lower right stack
                    }
                    
                    if(_bDrawbridgeVC)
                    {
                        _drawbridgeVC.transform.position = uiPos;
                        GameCanvasVC.SafeArea.PlaceInside(_drawbridgeVC.transform as RectTransform); // Use heirarchy position to tell if lower right stack
                    }
                    
                    if(_bFastTrackVC)
                    {
                        _fastTrackVC.transform.position = uiPos;
                        GameCanvasVC.SafeArea.PlaceInside(_fastTrackVC.transform as RectTransform); // Use heirarchy position to tell if lower right stack
                    }
                    
                    if(_bColorStationVC)
                    {
                        _colorStationVC.transform.position = uiPos;
                        GameCanvasVC.SafeArea.PlaceInside(_colorStationVC.transform as RectTransform);
                    }
                    
                    if(_bCityVC)
                    {
                        _cityVC.transform.position = uiPos;
                        GameCanvasVC.SafeArea.PlaceInside(_cityVC.transform as RectTransform);
                    }
                }
                if(_productionObject != null
                    && _productionObject.Parameters.SpecialMechanics == ProductionObjectSpecialMechanics.CloningFacility)
                {
                    // The cloning facility's animation is synced each frame from the global model,
                    // not through the property view.
                    var model = Game.ModelObserver.Model.LevelObjectsModel.Productions[_levelObject.RuntimeId];
                    if(_productionObject.AnimationEnabled != model.IsProducing.V)
                    {
                        _productionObject.AnimationEnabled = model.IsProducing.V;
                    }
                }
            }
        }


        public LevelObject LevelObject => _levelObject;
        
        /// <summary>
        /// WaitForSeconds uses scaled time. _levelObject is read only after the wait, so it must
        /// still be set when the delay ends.
        /// </summary>
        private IEnumerator SelfDestroy(float delay)
        {
            yield return new WaitForSeconds(delay);
            ActionSender.SendAction(new DeleteLevelObjectAction{ RuntimeId = _levelObject.RuntimeId, Force=true });
        }
    }
}
