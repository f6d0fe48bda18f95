/*
 * Triggers objects linked to each city's quest completions by a special-id offset. Reset groups
 * every object with a nonzero special id by that id. It also records, for each city whose object
 * has a nonzero special id, the current count of its quests with a positive count. On each change,
 * UpdateModel triggers the untriggered objects whose id is the city's own id plus the number of
 * completions handled so far.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Shared.Model;
using UnityEngine;
using Replicator.Interface.Controller;
using Hull;

namespace Server.SpecialMechanics
{
    public class QuestLinkMechanics : ISpecialMechanic, IModelUpdater<TVController, TVModel, TVClient>
    {
        Dictionary<int, List<LevelObjectModel>> _targetLevelObjects;
        List<QuestCounter> _cities;

        public void UpdateModel(TVModel model, TVController controller, float dt)
        {
            // A city with special id 10 fires group 11 at its first completion and group 12 at its
            // second. The stored count moves by one per frame, so completions that happen together
            // take several frames.
            foreach (var city in _cities)
            {
                int count = city.City.Quests.Count(q => q.Count > 0);
                if(count != city.NumQuests)
                {
                    city.NumQuests--;
                    city.Index += 1;
                    // The city's id is read through Client.Game.Model rather than through the
                    // model argument.
                    int id = Client.Game.Model.LevelObjectsModel.Objects[city.Id].SpecialObjectId.V + city.Index;
                    if (_targetLevelObjects.TryGetValue(id, out var objs))
                    {
                        foreach (var o in objs)
                        {
                            if (!o.SpecialObjectTriggered.V && o.SpecialObjectId.V == id)
                                o.SpecialObjectTriggered.V = true;
                        }
                    }
                }
            }
        }

        public void Reset(TVModel model)
        {
            try
            {
                _targetLevelObjects = model.LevelObjectsModel.Objects
                .Where(o => o.Value.SpecialObjectId.V != 0)
                .Aggregate(new Dictionary<int, List<LevelObjectModel>>(),
                (s, o) =>
                {
                    if (!s.TryGetValue(o.Value.SpecialObjectId.V, out var list))
                        s[o.Value.SpecialObjectId.V] = list = new List<LevelObjectModel>();
                    list.Add(o.Value);
                    return s;
                });

                _cities = model.LevelObjectsModel.Cities
                    .Where((o) => model.LevelObjectsModel.Objects[o.Key].SpecialObjectId.V != 0)
                      .Select((o) => new QuestCounter() { City = o.Value, NumQuests = o.Value.Quests.Count(q => q.Count > 0), Id = o.Key }).ToList();
            }
            catch (Exception e)
            {
                Debug.LogError(e);
                Debug.LogError("City Id is not set correctly for Quest Completions Mechanics");
            }
        }

        class QuestCounter
        {
            /// <summary>
            /// Number of completions handled so far for this city.
            /// </summary>
            public int Index;
            public int NumQuests;
            public CityModel City;
            /// <summary>
            /// Key shared by the Objects and Cities dictionaries.
            /// </summary>
            public string Id;
        }
    }
}
