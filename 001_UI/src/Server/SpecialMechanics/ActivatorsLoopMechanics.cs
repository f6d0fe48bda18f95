/*
 * Triggers groups of level objects on a repeating timetable. Reset parses the parameter string
 * into a start delay, a loop length and one time per group, with group i holding the objects whose
 * special id is i + 1. UpdateModel places level time within the current loop and triggers each
 * group once per loop when its time is reached.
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
    public class ActivatorsLoopMechanics : ISpecialMechanic, IModelUpdater<TVController, TVModel, TVClient>
    {
        int _delay, _loop;
        int[] _timers;
        bool[] _timersPassed;
        LevelObjectModel[][] _targetLevelObjects;

        int _cycle;

        public void UpdateModel(TVModel model, TVController controller, float dt)
        {
            // With delay 5, loop 10 and level time 27.5, pseudoTime is 2.5 and newCycle is 2.
            // Before the delay has passed the remainder is negative, so no non-negative timer
            // fires.
            float pseudoTime = (model.GeneralModel.LevelTime - _delay) % _loop;

            int newCycle = (int)((model.GeneralModel.LevelTime - _delay) / _loop);
            // Entering a new loop re-arms every group, so each one fires once per loop.
            if (newCycle != _cycle)
            {
                _cycle = newCycle;

                if (_timersPassed != null)
                {
                    for (int i = 0; i < _timersPassed.Length; i++)
                        _timersPassed[i] = false;
                }
            }

            if (_timers != null && _timersPassed != null && _targetLevelObjects != null)
            {
                for (int i = 0; i < _timers.Length; i++)
                {
                    if (_timers[i] <= pseudoTime && !_timersPassed[i])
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
                // Ve Special Mechanic Parameters je uložen string ze kterého se zde získá zpoždění, délka smyčky a časy aktivace pro jednotlivé special objekty
                List<int> parsedParameters = model.GeneralModel.SpecialMechanicParameters.V.Split(';').Map(int.Parse).ToList();

                // For "5;10;0;4" the delay is 5, the loop is 10, and the groups with special ids 1
                // and 2 fire 0 and 4 seconds into each loop.
                _delay = parsedParameters[0];
                _loop = parsedParameters[1];
                parsedParameters.RemoveRange(0, 2);

                _timers = parsedParameters.ToArray();
                _timersPassed = new bool[_timers.Length];

                _targetLevelObjects = new LevelObjectModel[_timers.Length][];

                for (int i = 1; i <= _targetLevelObjects.Length; i++)
                {
                    _targetLevelObjects[i - 1] = model.LevelObjectsModel.Objects
                        .Filter((kvp) => kvp.Value.SpecialObjectId.V == i)
                        .Map((kvp) => kvp.Value)
                        .ToArray();
                }
            }
            catch
            {
                // If parsing throws, fields not yet assigned keep their earlier values, and while
                // any of them is null UpdateModel triggers nothing.
                Debug.LogError("Timers are not set correctly for Activators Loop Mechanics");
            }
        }
    }
}
