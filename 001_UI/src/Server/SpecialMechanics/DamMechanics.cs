/*
 * Triggers objects by special id at listed level times, and one id may have several times. Reset
 * parses groups separated by '|'. Each group is an id, a colon and semicolon-separated times, and
 * Reset turns them into one flat timer list with a matching list of target objects. UpdateModel
 * then triggers each entry once, when level time reaches its time.
 */
using System;
using System.Collections.Generic;
using Shared.Model;
using UnityEngine;
using Replicator.Interface.Controller;
using Hull;
using Hull.Extensions;

namespace Server.SpecialMechanics
{
    public class DamMechanics : ISpecialMechanic, IModelUpdater<TVController, TVModel, TVClient>
    {
        int[] _timers;
        bool[] _timersPassed;
        LevelObjectModel[][] _targetLevelObjects;

        public void UpdateModel(TVModel model, TVController controller, float dt)
        {
            float levelTime = model.GeneralModel.LevelTime;

            if (_timers != null && _timersPassed != null && _targetLevelObjects != null)
            {
                for (int i = 0; i < _timers.Length; i++)
                {
                    // Entries for the same id fire separately, so the same objects are set
                    // triggered again at each later time.
                    if (_timers[i] <= levelTime && !_timersPassed[i])
                    {
                        _timersPassed[i] = true;

                        foreach (LevelObjectModel levelObjectModel in _targetLevelObjects[i])
                        {
                            levelObjectModel.SpecialObjectTriggered.V = true;
                        }
                    }
                }
            }
        }

        public void Reset(TVModel model)
        {
            try
            {
                string[] splittedByGroup = model.GeneralModel.SpecialMechanicParameters.V.Split('|');
                List<int> timers = new List<int>();
                List<LevelObjectModel[]> targetLevelObjects = new List<LevelObjectModel[]>();

                foreach (string splitted in splittedByGroup)
                {
                    // For "3:10;20|4:15" the timers become 10, 20 and 15. The first two target
                    // objects with special id 3 and the last targets those with id 4.
                    string[] splittedByObjectsId = splitted.Split(':');
                    int id = int.Parse(splittedByObjectsId[0]);
                    foreach (int time in splittedByObjectsId[1].Split(';').Map(int.Parse))
                    {
                        timers.Add(time);
                        targetLevelObjects.Add(model.LevelObjectsModel.Objects
                            .Filter((kvp) => kvp.Value.SpecialObjectId.V == id)
                            .Map((kvp) => kvp.Value)
                            .ToArray());
                    }
                }
                // Results are built in locals and assigned only after all parsing succeeds, so a
                // malformed string leaves the previous timers in place.
                _timers = timers.ToArray();
                _timersPassed = new bool[_timers.Length];

                _targetLevelObjects = targetLevelObjects.ToArray();
            }
            catch
            {
                Debug.LogError("Timers are not set correctly for Dam Mechanics");
            }
        }
    }
}
