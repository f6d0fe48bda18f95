/*
 * Builds the server controller around one TVClient. The constructor registers every action handler
 * and model updater with the Controller base. Start is overridden to do nothing, so the base start
 * runs only when ForceStart is called. The SpecialMechanicsUpdater instance is kept in a field so
 * it can be exposed after registration. GetAffectedIndices memoizes the affected cell indices of
 * each level object by its id.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Hull;
using Hull.Extensions;

using Replicator;
using Replicator.Implementation.Controller;
using Replicator.Implementation.Model;
using Replicator.Interface.Controller;
using Replicator.Interface.Interaction;
using Replicator.Interface.Model;

using Server.ActionHandlers;
using Server.ActionHandlers.LevelEditor;
using Server.Updaters;

using Shared;
using Shared.Actions;
using Shared.Model;
using Shared.Model.Utils;

using UnityEngine;

using Object = UnityEngine.Object;

using Random = UnityEngine.Random;

namespace Server
{
    public class TVController : Controller<TVModel, TVClient>
    {
        public SpecialMechanicsUpdater SpecialMechanicsUpdater { get { return _specialMechanicsUpdater; } }

        private SpecialMechanicsUpdater _specialMechanicsUpdater;

        /// <summary>
        /// Handlers and updaters read object parameters from here, for example ColorTrainsUpdater
        /// looks up ProductionObjectParameters by prefab id, so those reads fail while it is null.
        /// </summary>
        public SynchronizeObjectParametersAction Configuration;
        
        /// <summary>
        /// Keyed by level object id. Nothing in this class removes entries, so the first array
        /// computed for an id is returned on every later call.
        /// </summary>
        private readonly Dictionary<string, int[]> _levelObjectAffectedIndiciesCache;

        /// <summary>
        /// Each read returns a newly generated GUID string, so two reads give different values.
        /// </summary>
        public static string UniqueId { get { return Guid.NewGuid().ToString(); } }

        /// <summary>
        /// Actions run at once inside SendAction, so a sender reads their result on its next line.
        /// </summary>
        public TVController(TVModel model, TVClient client) : base(model, new IClient[] { client }, true)
        {
            _levelObjectAffectedIndiciesCache = new Dictionary<string, int[]>();
            // Created before registration so the same instance both runs as an updater and is
            // returned by the property.
            _specialMechanicsUpdater = new SpecialMechanicsUpdater(model);

            RegisterActionHandler(new AddBridgeActionHandler());
            RegisterActionHandler(new AddLevelObjectActionHandler());
            RegisterActionHandler(new AddTrainActionHandler());
            RegisterActionHandler(new BridgeBuiltActionHandler());
            RegisterActionHandler(new BuildProductionActionHandler());
            RegisterActionHandler(new ChangeFundsActionHandler());
            RegisterActionHandler(new ChangeGameStatusActionHandler());
            RegisterActionHandler(new ChangeProducingResourceActionHandler());
            RegisterActionHandler(new ControlTrainActionHandler());
            RegisterActionHandler(new DispatchTrainActionHandler());
            RegisterActionHandler(new OpenGateActionHandler());
            RegisterActionHandler(new RepairTrainActionHandler());
            RegisterActionHandler(new RestartLevelActionHandler());
            RegisterActionHandler(new ScheduleTrainActionHandler());
            RegisterActionHandler(new SetNextTrainActionHandler());
            RegisterActionHandler(new SetRailsActionHandler());
            RegisterActionHandler(new SwitchArrowActionHandler());
            RegisterActionHandler(new SynchronizeObjectParametersActionHandler());
            RegisterActionHandler(new UpgradeTrainActionHandler());
            RegisterActionHandler(new ChangeLevelObjectActionHandler());
            RegisterActionHandler(new ChangeProductionRequirementsActionHandler());
            RegisterActionHandler(new DeleteLevelObjectActionHandler());
            RegisterActionHandler(new RandomizeLevelActionHandler());
            RegisterActionHandler(new RenameLevelActionHandler());
            RegisterActionHandler(new ResizeTerrainActionHandler());
            RegisterActionHandler(new SetBuildScheduleActionHandler());
            RegisterActionHandler(new SetGeneralSettingsActionHandler());
            RegisterActionHandler(new SetQuestActionHandler());
            RegisterActionHandler(new SetRewardCoefficientActionHandler());
            RegisterActionHandler(new SetTerrainLevelActionHandler());
            RegisterActionHandler(new SetTerrainTextureActionHandler());
            RegisterActionHandler(new UpdateBoosterRadiusActionHandler());

            RegisterUpdater(new GeneralUpdater());
            RegisterUpdater(new ProductionsUpdater());
            RegisterUpdater(new TrainsUpdater());
            RegisterUpdater(new ColorTrainsUpdater());
            RegisterUpdater(new ElectricityUpdater());
            RegisterUpdater(_specialMechanicsUpdater);
        }

        /// <summary>
        /// An empty override means any call to Start does nothing. ForceStart is the way to reach
        /// the base implementation.
        /// </summary>
        protected override void Start()
        {
            // autostart disabled
        }

        public void ForceStart()
        {
            base.Start();
        }

        /// <summary>
        /// The first request for an object's Id.V computes the indices from its parameters and the
        /// given model's terrain. Later requests get back the same cached array, so changing its
        /// contents changes what later callers receive.
        /// </summary>
        public int[] GetAffectedIndices(TVModel model, LevelObjectModel levelObjectModel)
        {
            int[] result;

            if(!_levelObjectAffectedIndiciesCache.TryGetValue(levelObjectModel.Id.V, out result))
            {
                result = LevelObjectModelUtils.GetAffectedCellIndices(levelObjectModel, levelObjectModel.GetParameters(this), model.TerrainModel).ToArray();
                _levelObjectAffectedIndiciesCache[levelObjectModel.Id.V] = result;
            }

            return result;
        }
    }
}
