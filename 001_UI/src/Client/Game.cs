/*
 * Loads the level model for the scene's Game, sets up the replica observer, client, runtime and
 * controller, and exposes them through static accessors that resolve the single instance lazily.
 * Init builds everything in a fixed order and ends by pushing the configuration built from prefabs
 * and config.json. On the first Update the whole model is marked changed and sent, Restart
 * rebuilds the cell caches and level-object defaults for play or editing, and the controller is
 * started. OnDestroy clears the singleton and any workshop objects and painting state tied to the
 * level.
 */
using Client.Runtime;
using Hull.Unity.Pooling;
using Replicator.Implementation.View;
using Replicator.Interface.View;
using Shared.Actions;
using Shared.Model;
using Shared.Model.Utils;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;

namespace Client
{
    public sealed class Game : MonoBehaviour
    {
        [SerializeField]
        private UI.ViewControllers.GameCanvasVC _gameCanvasVC;
        [SerializeField]
        private AudioSource _soundAudioSource;
        [SerializeField]
        private Camera _camera;

        /// <summary>
        /// Levels whose stored version is above this value still load, but Init shows the
        /// update-required screen.
        /// </summary>
        public const int ActualVersion = 1;

        /// <summary>
        /// _instance is set by Init, while _bInstance only records that the lazy lookup in Instance
        /// found a Game; Awake can set the first without the second.
        /// </summary>
        private static Game _instance;
        private static bool _bInstance;

        private bool _initialized;
        private Server.TVClient _actionSender;
        private GameRuntime _runtime;
        private ModelObserver<TVModel> _modelObserver;
        private Server.TVController _controller;
        private SynchronizeObjectParametersAction _synchronizedConfiguration;

        public static string[] TrainPrefabIds { get; private set; }

        public float LevelStartTime { get; private set; }

        /// <summary>
        /// The first access with no flag set searches the scene and calls Init on the found object,
        /// which returns early if that object is already the instance. With no Game in the scene it
        /// returns null and searches again on the next access.
        /// </summary>
        public static Game Instance
        {
            get
            {
                if (!_bInstance)
                {
                    var game = FindObjectOfType<Game>();
                    if (game)
                    {
                        _bInstance = true;
                        game.Init();
                    }
                }
                return _instance;
            }
        }

        /// <summary>
        /// Each static accessor below goes through Instance, so it needs a Game in the scene and
        /// returns values that only exist after Init.
        /// </summary>
        public static TVModel Model
        {
            get { return ModelObserver.Model; }
        }

        public static GameConfiguration Settings
        {
            get { return SynchronizedConfiguration.Settings; }
        }

        public static Server.TVClient ActionSender
        {
            get { return Instance._actionSender; }
        }

        public static GameRuntime Runtime
        {
            get { return Instance._runtime; }
        }

        public static ModelObserver<TVModel> ModelObserver
        {
            get { return Instance._modelObserver; }
        }

        public static Server.TVController Controller
        {
            get { return Instance._controller; }
        }

        public static SynchronizeObjectParametersAction SynchronizedConfiguration
        {
            get { return Instance._synchronizedConfiguration; }
        }

        public static Camera Camera
        {
            get { return Instance._camera; }
        }

        public static bool Instantinated
        {
            get { return _bInstance; }
        }

        public static global::Prefabs.GamePrefabs Prefabs
        {
            get { return PrefabsHolder.Prefabs; }
        }

        public static UI.ViewControllers.GameCanvasVC GameCanvasVC
        {
            get { return Instance._gameCanvasVC; }
        }

        public static AudioSource SoundSource
        {
            get { return Instance._soundAudioSource; }
        }

        public static bool Elecrificated { get; private set; }

        public static void Save()
        {
            ModelSerializer.Save(Model);
        }

        /// <summary>
        /// When the prefab check fails, the game is loaded again with the current parameters and
        /// this object skips Init.
        /// </summary>
        private void Awake()
        {
            if (!PrefabsHolder.Check())
            {
                LevelLoader.LoadGame(LevelLoader.CurrentParameters);
                return;
            }
            Init();
        }

        /// <summary>
        /// Creates state in dependency order: the cell caches must exist before the observer and
        /// runtime, and the controller must exist before SyncConfiguration assigns its
        /// configuration.
        /// </summary>
        private void Init()
        {
            // Guards against a second Init on the same object, which happens when
            // SyncConfiguration reaches Instance after Awake has already called Init without
            // setting _bInstance.
            if (_instance == this)
                return;

            _instance = this;
            LevelStartTime = Time.realtimeSinceStartup;
            // Takes the value of flag r, with the current path as the fallback, and trims quotes
            // and spaces from both ends.
            ModelSerializer.EditorStoragePath = Flag.GetFlag("r", ModelSerializer.EditorStoragePath).Trim('"', ' ');

            var parameters = LevelLoader.CurrentParameters;
            TVModel model;
            // An asset level comes first, then a saved stream, which is rewound so it can be read
            // again, and otherwise a new model named Untitled.
            if (parameters.Level)
            {
                model = ModelSerializer.Load(parameters.Level);
            }
            else if (parameters.SavedLevel != null)
            {
                parameters.SavedLevel.Seek(0, SeekOrigin.Begin);
                model = ModelSerializer.Deserialize(parameters.SavedLevel);
            }
            else
            {
                model = ModelSerializer.Create("Untitled");
            }

            // Any object whose prefab id is not found locally and has the form ws-<number> is
            // queued for fetching from the workshop by that number; ids in other forms are left
            // alone.
            if (Pellaren.Vendors.Workshop.Available)
            {
                foreach (var pair in model.LevelObjectsModel.Objects)
                {
                    if (Prefabs.FindLevelObject(pair.Value.PrefabId.V) != null)
                        continue;

                    var parts = pair.Value.PrefabId.V.Split('-');
                    if (parts[0] == "ws")
                        UI.Controllers.LevelEditor.WorkshopObjectsFetcher.AddWorkshopObject(ulong.Parse(parts[1]), pair.Key, null);
                }
            }

            if (model.GeneralModel.Version.V > ActualVersion)
                _gameCanvasVC.ShowUpdateRequiredScreen();

            // Reorders the three star times so one star has the longest time and three stars the
            // shortest. For example, 60, 120 and 90 give max 120 and min 60, so middle = 270 - 60
            // - 120 = 90.
            var time1 = model.GeneralModel.Time1Star.V;
            var time2 = model.GeneralModel.Time2Stars.V;
            var time3 = model.GeneralModel.Time3Stars.V;
            var min = Mathf.Min(time1, time2, time3);
            var max = Mathf.Max(time1, time2, time3);
            var middle = time1 + time2 + time3 - min - max;
            model.GeneralModel.Time1Star.V = max;
            model.GeneralModel.Time2Stars.V = middle;
            model.GeneralModel.Time3Stars.V = min;

            // Sizes every per-cell cache to the terrain before any replica or Restart reads it.
            GameCaches.InitCells(model.TerrainModel.Width.V, model.TerrainModel.Height.V);

            // Replicas come from the pool and go back to it through CreateReplica and
            // DestroyReplica, using the prefabs registered below for each model type.
            _modelObserver = new ModelObserver<TVModel>(model, CreateReplica, DestroyReplica);
            _actionSender = new Server.TVClient(_modelObserver, LevelLoader.IsEditing);
            _runtime = new GameRuntime();
            _runtime.RailsRuntime.SetTerrainSize(model.TerrainModel.Width.V, model.TerrainModel.Height.V);

            _modelObserver.RegisterReplica<TerrainModel>(Prefabs.Replicas.Terrain);
            _modelObserver.RegisterReplica<LevelObjectModel>(Prefabs.Replicas.LevelObject);
            _modelObserver.RegisterReplica<RailsModel>(Prefabs.Replicas.Rails);
            _modelObserver.RegisterReplica<TrainModel>(Prefabs.Replicas.Train);

            // Bound components read these static fields, so they must be set before replicas that
            // use them are created.
            BindedComponent.ActionSender = _actionSender;
            BindedComponent.ModelObserver = _modelObserver;

            // The level counts as electrified if any production makes electricity, by its prefab
            // default or by its per-level override. Each production needs a matching object; its
            // prefab, when available locally, must be a ProductionObject prefab.
            Elecrificated = model.LevelObjectsModel.Productions.Any(p =>
                (Prefabs.LevelObjects.ContainsKey(model.LevelObjectsModel.Objects[p.Key].PrefabId.V)
                    && Prefabs.LevelObjects[model.LevelObjectsModel.Objects[p.Key].PrefabId.V].GetComponent<World.ProductionObject>().Parameters.ProducingResource == ResourceType.Electricity)
                || p.Value.ProducingResource.V == ResourceType.Electricity);

            _controller = new Server.TVController(model, _actionSender);
            SyncConfiguration();

            // Tracking starts only for workshop levels and is stopped by the matching check in
            // OnDestroy.
            if (LevelLoader.CurrentParameters.WorkshopId != 0)
                Pellaren.Vendors.Workshop.StartPlaytimeTracking(LevelLoader.CurrentParameters.WorkshopId, null);
        }

        private void OnDestroy()
        {
            global::Prefabs.GamePrefabs.ClearWorkshopLevelObjects();
            Utilities.RailsPainter.BridgePainter.CancelBridge();
            Utilities.RailsPainter.TunnelPainter.CancelBridge();

            // The static references are cleared only if this object owns them, so destroying a
            // second Game leaves the first one in place.
            if (_instance == this)
            {
                _instance = null;
                _bInstance = false;
            }

            if (LevelLoader.CurrentParameters.WorkshopId != 0)
                Pellaren.Vendors.Workshop.StopPlaytimeTracking(LevelLoader.CurrentParameters.WorkshopId, null);
        }

        /// <summary>
        /// Replicas are components taken from the pool, so they go back to it instead of being
        /// destroyed directly.
        /// </summary>
        private void DestroyReplica(IReplicaView replica)
        {
            Pool.Destroy((Component)replica);
        }

        private IReplicaView CreateReplica(object replicaInfo)
        {
            return (IReplicaView)Pool.Instantiate((Component)replicaInfo);
        }

        /// <summary>
        /// Builds the parameter tables that the client and controller share, keyed by prefab id,
        /// and must run after the controller exists because it assigns Controller.Configuration at
        /// the end.
        /// </summary>
        private static void SyncConfiguration()
        {
            var settings = new GameConfiguration();
            // A missing file keeps the defaults from GameConfiguration, and any read or parse
            // error is swallowed with the same result; fields present in the JSON overwrite the
            // defaults.
            try
            {
                if (File.Exists("config.json"))
                    JsonUtility.FromJsonOverwrite(File.ReadAllText("config.json"), settings);
            }
            catch
            {
            }

            // Six train slots, each an index into EngineObjects read from stored data under
            // EnginePrefab0 to EnginePrefab5, with defaults 0, 10, 20, 30, 40 and 50.
            TrainPrefabIds = new[]
            {
                Prefabs.EngineObjects[PersistentData.GetInt("EnginePrefab0", 0)].PrefabId,
                Prefabs.EngineObjects[PersistentData.GetInt("EnginePrefab1", 10)].PrefabId,
                Prefabs.EngineObjects[PersistentData.GetInt("EnginePrefab2", 20)].PrefabId,
                Prefabs.EngineObjects[PersistentData.GetInt("EnginePrefab3", 30)].PrefabId,
                Prefabs.EngineObjects[PersistentData.GetInt("EnginePrefab4", 40)].PrefabId,
                Prefabs.EngineObjects[PersistentData.GetInt("EnginePrefab5", 50)].PrefabId,
            };

            // Dictionaries are filled by assignment, so a later prefab with the same id replaces
            // an earlier entry.
            var levelObjectParameters = new Dictionary<string, LevelObjectParameters>();
            var productionParameters = new Dictionary<string, ProductionObjectParameters>();
            var cityParameters = new Dictionary<string, CityObjectParameters>();
            var engineParameters = new Dictionary<string, EngineParameters>();
            var vagonParameters = new Dictionary<string, VagonParameters>();
            var vagonPrefabIds = new Dictionary<ResourceType, string>();
            var tenderPrefabIds = new Dictionary<string, string>();
            var cityUpgrades = new Dictionary<string, string>();

            foreach (var pair in Prefabs.LevelObjects)
            {
                var levelObject = pair.Value;
                levelObjectParameters[levelObject.PrefabId] = levelObject.Parameters;

                var production = levelObject.GetComponent<World.ProductionObject>();
                if (production)
                    productionParameters[levelObject.PrefabId] = production.Parameters;

                var city = levelObject.GetComponent<World.CityObject>();
                if (city)
                {
                    cityParameters[levelObject.PrefabId] = city.Parameters;
                    if (city.Upgrade)
                        cityUpgrades[levelObject.PrefabId] = city.Upgrade.GetComponent<World.LevelObject>().PrefabId;
                }
            }

            foreach (var engine in Prefabs.EngineObjects)
            {
                if (engine != null)
                    engineParameters[engine.PrefabId] = engine.Parameters;
            }

            foreach (var vagon in Prefabs.VagonObjects)
            {
                vagonParameters[vagon.PrefabId] = vagon.Parameters;
                // A tender is looked up by its engine's prefab id and is not registered for its
                // carried resource; any other wagon becomes the wagon for the resource it carries.
                if (vagon.TenderForEngine)
                    tenderPrefabIds[vagon.TenderForEngine.PrefabId] = vagon.PrefabId;
                else
                    vagonPrefabIds[vagon.Parameters.CarriedResource] = vagon.PrefabId;

                // The Workers wagon also serves Engineers; this runs for tenders too.
                if (vagon.Parameters.CarriedResource == ResourceType.Workers)
                    vagonPrefabIds[ResourceType.Engineers] = vagon.PrefabId;
            }

            // Resources left without a wagon fall back to the first wagon prefab, so every
            // ResourceType value has an entry and VagonObjects must not be empty.
            var defaultVagon = Prefabs.VagonObjects[0];
            foreach (ResourceType resource in System.Enum.GetValues(typeof(ResourceType)))
            {
                if (vagonPrefabIds.ContainsKey(resource))
                    continue;

                vagonPrefabIds[resource] = defaultVagon.PrefabId;
                vagonParameters[defaultVagon.PrefabId] = defaultVagon.Parameters;
            }

            Instance._synchronizedConfiguration = new SynchronizeObjectParametersAction
            {
                LevelObjectParameters = levelObjectParameters,
                ProductionObjectParameters = productionParameters,
                CityObjectParameters = cityParameters,
                EngineObjectParameters = engineParameters,
                VagonObjectParameters = vagonParameters,
                VagonObjectPrefabIds = vagonPrefabIds,
                TenderObjectPrefabIds = tenderPrefabIds,
                CityUpgrades = cityUpgrades,
                TrainPrefabIds = TrainPrefabIds,
                LongNonControllableTrainPrefabId = Prefabs.LongNonControllableTrain.PrefabId,
                ShortNonControllableTrainPrefabId = Prefabs.ShortNonControllableTrain.PrefabId,
                HogwartsTrainPrefabId = Prefabs.HogwartsExpress.PrefabId,
                HogwartsVagonPrefabId = Prefabs.HogwartsVagon.PrefabId,
                UshuaiaTrainPrefabId = Prefabs.UshuaiaEngine.PrefabId,
                WorkersVagonsPrefabIds = Prefabs.WorkersVagonsPrefabs.Select(v => v.PrefabId).ToArray(),
                Settings = settings,
                CraterPrefabId = Prefabs.Crater.PrefabId,
            };

            // The configuration is sent through the client and also set on the controller, which
            // Restart reads for production defaults.
            ActionSender.SendAction(SynchronizedConfiguration);
            Controller.Configuration = Instance._synchronizedConfiguration;
        }

        /// <summary>
        /// Prepares the model and caches for a fresh start, with one branch for play and another
        /// for the level editor; productions with no required resources get the defaults from the
        /// configuration in both cases.
        /// </summary>
        private static void Restart()
        {
            Server.UserStat.Cleanup();

            // BeginUpdate and EndUpdate bracket each batch of model edits.
            Model.BeginUpdate();
            foreach (var pair in Model.LevelObjectsModel.Productions)
            {
                var production = pair.Value;
                if (production.RequiredResources.Count != 0)
                    continue;

                var prefabId = Model.LevelObjectsModel.Objects[pair.Key].PrefabId.V;
                ProductionObjectParameters parameters;
                if (Controller.Configuration.ProductionObjectParameters.TryGetValue(prefabId, out parameters))
                    production.RequiredResources.AddRange(parameters.RequiredResources);
            }
            Model.EndUpdate();

            // Play mode: cells outside the camera safe area become unbuildable, bridge and tunnel
            // start cells are found, and the restart action is sent before rails are read for the
            // flood cache.
            if (!LevelLoader.IsEditing)
            {
                for (int i = 0; i < GameCaches.CellsCount; i++)
                {
                    if (UI.ViewControllers.CameraVC.IsCellOutsideSafeArea(TerrainModelUtils.GetCell(Model.TerrainModel, i), false))
                        GameCaches.SetNotBuildable(i);
                }

                GameCaches.RecalculateBridgeAndTunnelStartCells();
                ActionSender.SendAction(default(RestartLevelAction));

                // A cell holding any rail after the restart is marked as one that cannot flood,
                // which SetFlooded respects.
                for (int i = 0; i < GameCaches.NonFlooodable.Length; i++)
                    GameCaches.NonFlooodable[i] = !Model.RailsModel.Rails[i].IsEmpty;

                Model.BeginUpdate();
                foreach (var pair in Model.LevelObjectsModel.Objects)
                {
                    var levelObject = pair.Value;
                    var parameters = levelObject.GetParameters(Controller);
                    if (parameters == null)
                        continue;

                    var isProductionOrTunnel = Model.LevelObjectsModel.Productions.ContainsKey(pair.Key) || parameters.IsTunnel;
                    // An object counts as permanent only when it is permanent and does not waive
                    // deletion blocking; its cells become unbuildable, and production or tunnel
                    // cells are also flagged as non-smoke.
                    var isPermanent = parameters.IsPermanentChecked(levelObject) && !parameters.DoNotBlockDeletionChecked(levelObject);
                    if (isPermanent || isProductionOrTunnel)
                    {
                        foreach (var cell in LevelObjectModelUtils.GetAffectedCells(levelObject, parameters, Model.TerrainModel))
                        {
                            var index = TerrainModelUtils.GetCellIndex(Model.TerrainModel, cell.X, cell.Y);
                            if (isProductionOrTunnel)
                                GameCaches.NonSmokeCells[index] = true;
                            if (isPermanent)
                                GameCaches.SetNotBuildable(index);
                        }
                    }

                    // Objects with rails restricted under their surface have those rails flooded
                    // at once.
                    if (parameters.RailsRestrictedUderSurface)
                        LevelObjectModelUtils.MakeRailsFloodedUnderLevelObject(Model, parameters, levelObject);
                }
                Model.EndUpdate();
                return;
            }

            // Editor mode: start cells are reset to empty sets, bridges and tunnels are
            // recalculated, and each object without custom settings gets its permanence, destroy
            // fee and deletion flag back from its prefab parameters.
            GameCaches.BridgeStartCellIndices = new HashSet<int>();
            GameCaches.TunnelStartCellIndices = new HashSet<int>();

            Model.BeginUpdate();
            RailsModelUtils.RecalculateBridgesAndTunnels(true, Model, Controller);
            foreach (var pair in Model.LevelObjectsModel.Objects)
            {
                var levelObject = pair.Value;
                var parameters = levelObject.GetParameters(Controller);
                if (parameters == null || levelObject.CustomSettings.V)
                    continue;

                levelObject.IsPermanent.V = parameters.IsPermanent;
                levelObject.DestroyFee.V = parameters.DestroyFee;
                levelObject.DoNotBlockDeletion.V = parameters.DoNotBlockDeletion;
            }
            Model.EndUpdate();
        }

        /// <summary>
        /// Runs its body once, on the first frame, after all Awake calls have built the model and
        /// controller.
        /// </summary>
        private void Update()
        {
            if (_initialized)
                return;

            _initialized = true;

            var model = ModelObserver.Model;
            var parameters = LevelLoader.CurrentParameters;

            // Marking the root and all children changed lets SendModelChange send the full model
            // instead of only later edits.
            model.BeginUpdate();
            model.IsChanged = true;
            model.MarkChildrenChanged();
            model.EndUpdate();

            _controller.SendModelChange();

            if (parameters.IsEditor)
            {
                // Preview starts paused or running according to the stored option, then clears the
                // editor mode and selection so the preview plays like a level.
                if (parameters.IsPreview)
                {
                    ActionSender.SendAction(new ChangeGameStatusAction
                    {
                        IsPaused = PersistentData.GetInt("Options:StartPaused", 0) == 1,
                        SuppressTriggerEvent = true,
                    });
                    Restart();
                    Runtime.LevelEditorRuntime.Mode = LevelEditorRuntime.LevelEditorStateMode.None;
                    Runtime.LevelEditorRuntime.SelectedLevelObject = null;
                    Runtime.LevelEditorRuntime.NotifyChanged();
                    Runtime.InterfaceRuntime.NotifyChanged();
                }
                else if (parameters.SavedLevel != null)
                {
                    // An editor session reopened from a saved stream restores the last editor
                    // mode; a fresh one opens in OpenLevel mode.
                    _runtime.LevelEditorRuntime.Mode = UI.Controllers.LevelEditor.LevelEditorController.LastMode;
                    _gameCanvasVC.LevelEdtitorCanvas.SetActive(true);
                    Restart();
                }
                else
                {
                    _runtime.LevelEditorRuntime.Mode = LevelEditorRuntime.LevelEditorStateMode.OpenLevel;
                    _gameCanvasVC.LevelEdtitorCanvas.SetActive(true);
                    Restart();
                }
            }
            else
            {
                // In play, objectives are shown and the game stays paused until the player
                // continues.
                Restart();
                ShowObjectives();
                _actionSender.SendAction(new ChangeGameStatusAction
                {
                    IsPaused = true,
                    SuppressTriggerEvent = true,
                });
            }

            // The controller starts last, after Restart has filled the caches and configuration.
            _controller.ForceStart();
        }

        /// <summary>
        /// Collects the player's stars, challenge flags and best result for the current level and
        /// shows them on the victory screen in objectives mode.
        /// </summary>
        private void ShowObjectives()
        {
            var savedData = SavedData.Load("SavedData.Default");
            int timeStars = 0;
            bool challengeA = false;
            bool challengeB = false;
            var general = Model.GeneralModel;
            var result = default(HighScores.LevelResult);
            var current = LevelLoader.CurrentParameters;

            // Built-in levels, with workshop id zero, take stars from saved data and the best
            // result from local high scores.
            if (current.WorkshopId == 0)
            {
                savedData.GetStarsCount(current.Bundle, current.LevelIndex, out timeStars, out challengeA, out challengeB);
                result = HighScores.GetBest(HighScores.GetLevelId(current.Bundle, current.LevelIndex));
            }
            else
            {
                // When the saved total for the bundle and index equals 5, the best local result is
                // uploaded with a mask built from 3 time stars and both challenges.
                if (LevelLoader.IsLPT && savedData.GetTotalStarsCount(current.Bundle, current.LevelIndex) == 5)
                {
                    var levelId = HighScores.GetLevelId(current.Bundle, current.LevelIndex);
                    var best = HighScores.GetBest(levelId);
                    HighScores.UploadScore(levelId, best, SavedData.BuildStarsMask(3, true, true));
                }

                // If no workshop object matches the id, the zero stars and default result set
                // above are shown.
                var workshopObject = Pellaren.Vendors.Workshop.WorkshopObjects.FirstOrDefault(o => o.Id == LevelLoader.CurrentParameters.WorkshopId);
                if (workshopObject != null)
                {
                    var score = workshopObject.UserScore;
                    timeStars = score.TimeStars;
                    challengeA = score.ChallengeA;
                    challengeB = score.ChallengeB;
                    result = score.Result;
                }
            }

            // The current challenge progress is passed as 0 and the same result fills both result
            // arguments.
            _gameCanvasVC.VictoryScreenVC.Show(
                UI.ViewControllers.VictoryScreenVC.Mode.Objectives,
                current.Name,
                timeStars,
                general.ChallengeA.Type.V, general.ChallengeA.Argument.V, 0, challengeA,
                general.ChallengeB.Type.V, general.ChallengeB.Argument.V, 0, challengeB,
                general.Time1Star.V, general.Time2Stars.V, general.Time3Stars.V,
                null,
                result, result,
                current.WorkshopId,
                current.Info,
                current.Author);
        }
    }
}
