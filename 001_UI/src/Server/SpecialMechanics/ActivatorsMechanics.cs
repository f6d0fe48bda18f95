/*
 * Triggers groups of level objects once each, at fixed level times. Reset parses the
 * semicolon-separated parameter string into one activation time per group, with group i holding
 * the objects whose special id is i + 1. UpdateModel triggers each group the first time level time
 * reaches its time.
 */
using System;
using Shared.Model;
using UnityEngine;
using Replicator.Interface.Controller;
using Hull;
using Hull.Extensions;

namespace Server.SpecialMechanics
{
    public class ActivatorsMechanics : ISpecialMechanic, IModelUpdater<TVController, TVModel, TVClient>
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
                    // Only Reset clears the passed flags, so each group fires at most once between
                    // Resets, and the times need not be in order.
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
                // Ve Special Mechanic Parameters je uložen string ze kterého se zde získají časy aktivace pro jednotlivé special objeckty
                _timers = model.GeneralModel.SpecialMechanicParameters.V
                    .Split(';').Map(int.Parse).ToArray();
                // For "3;8", objects with special id 1 fire at 3 seconds and those with id 2 fire
                // at 8.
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
                // If a number fails to parse, _timers is not assigned, so the fields stay as they
                // were before this Reset.
                Debug.LogError("Timers are not set correctly for Activators Mechanics");
            }
        }
    }
}
