/*
 * Triggers groups of level objects as quests in chosen cities are completed. Reset finds the
 * cities named by special ids in the parameter string, counts their quests with a positive count,
 * and gathers objects for special ids 1 up to that total, dropping ids with no objects.
 * UpdateModel compares the live count with the last one handled; on a difference it triggers the
 * next group and lowers the handled count by one.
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
    public class QuestCompletionsMechanics : ISpecialMechanic, IModelUpdater<TVController, TVModel, TVClient>
    {
        int _totalQuestCount;
        int _lastQuestCount;

        CityModel[] _cityModels;
        List<LevelObjectModel[]> _targetLevelObjects;

        bool _rocketLevel;

        public void UpdateModel(TVModel model, TVController controller, float dt)
        {
            if (_cityModels.Length > 0 && _targetLevelObjects.Count > 0)
            {
                int questCount = _cityModels.Sum(so => so.Quests.Count(q => q.Count > 0));
                if (_lastQuestCount != questCount)
                {
                    // With a total of 3, the first completion gives group 0, then 1 and 2. Groups
                    // are list positions after empty ids are dropped, and only one step is taken
                    // per frame.
                    int groupNumber = _totalQuestCount - _lastQuestCount;
                    // On a level with a rocket, completions past the last group re-trigger that
                    // group instead of being skipped.
                    if (_rocketLevel)
                        groupNumber = Mathf.Clamp(groupNumber, 0, _targetLevelObjects.Count - 1);
                    if (groupNumber >= 0 && groupNumber < _targetLevelObjects.Count)
                    {
                        foreach (LevelObjectModel levelObjectModel in _targetLevelObjects[groupNumber])
                        {
                            if (levelObjectModel.Model != null)
                                levelObjectModel.SpecialObjectTriggered.V = true;
                        }
                    }
                    _lastQuestCount--;
                }
            }
        }

        public void Reset(TVModel model)
        {
            // Unity's object-to-bool conversion makes this true when a Rocket exists in the scene.
            _rocketLevel = UnityEngine.Object.FindObjectOfType<Utilities.Rocket>();

            try
            {
                _cityModels =  model.GeneralModel.SpecialMechanicParameters.V.Split(';').Select(int.Parse)
                    .Select(id => {
                        string key = model.LevelObjectsModel.Objects.First(lo => lo.Value.SpecialObjectId.V == id).Key;
                        return model.LevelObjectsModel.Cities[key];
                    }).ToArray();

                _lastQuestCount = _totalQuestCount = _cityModels.Sum(so => so.Quests.Count(q => q.Count > 0));

                _targetLevelObjects = new List<LevelObjectModel[]>();
                for (int i = 1; i <= _totalQuestCount; i++)
                {
                    LevelObjectModel[] group = model.LevelObjectsModel.Objects
                    .Where(kvp => kvp.Value.SpecialObjectId.V == i)
                    .Select(kvp => kvp.Value)
                    .ToArray();

                    if (group.Length > 0)
                        _targetLevelObjects.Add(group);
                }
            }
            catch (Exception e)
            {
                Debug.LogError(e);
                Debug.LogError("City Id is not set correctly for Quest Completions Mechanics");
                // Empty collections keep UpdateModel's length checks working after a failed parse.
                _cityModels = new CityModel[0];
                _targetLevelObjects = new List<LevelObjectModel[]>();
            }
        }
    }
}
