using System;
using System.Collections.Generic;
using System.Linq;

using Hull;
using Hull.Extensions;

using Replicator;
using Replicator.Implementation.Controller;
using Replicator.Implementation.Interaction;
using Replicator.Implementation.Model;
using Replicator.Interface.Controller;
using Replicator.Interface.Model;

using Server.Updaters;
using Server.Validators;

using Shared;
using Shared.Actions;
using Shared.Model;
using Shared.Model.Utils;

using UnityEngine;

using Object = UnityEngine.Object;

using Command = Shared.Model.Command;
using Random = UnityEngine.Random;

namespace Server
{
    public class TVController : Controller<TVModel, TVClient>
    {
        public SpecialMechanicsUpdater SpecialMechanicsUpdater { get { return _specialMechanicsUpdater; } }

        private SpecialMechanicsUpdater _specialMechanicsUpdater;

        public SynchronizeObjectParametersAction Configuration;
        
        private readonly Dictionary<string, int[]> _levelObjectAffectedIndiciesCache;

        /// <summary>
        /// Produces a new GUID on every read, so two reads never return the same id.
        /// </summary>
        public static string UniqueId { get { return Guid.NewGuid().ToString(); } }

        /// <summary>
        /// Left empty so the controller runs only when ForceStart is called.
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
        /// Affected cell indices are cached per level object id. A change to the object's
        /// parameters or to the terrain is not picked up for an id already in the cache.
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
