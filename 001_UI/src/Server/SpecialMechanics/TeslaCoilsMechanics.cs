/*
 * Runs a timed Tesla coil event on levels that carry the coil and lightning objects. Reset finds
 * those objects and reads the interval from the level parameters. If that fails, UpdateModel still
 * advances its schedule but never starts the animation. Each time the interval elapses, a
 * coroutine lights the coils and, after a delay, makes three lightning strikes. Each strike
 * removes rails from a random eligible cell and leaves a crater object there. Every group of model
 * changes is wrapped in BeginUpdate/EndUpdate and followed by SendModelChange so clients see each
 * step.
 */
using Hull.Extensions;
using Hull.Types;
using System;
using System.Collections;
using System.Collections.Generic;
using Client;
using Server.ActionHandlers;
using Shared.Actions;
using Shared.Model;
using Shared.Model.Utils;
using Replicator.Interface.Controller;
using Shared;
using UnityEngine;

namespace Server.SpecialMechanics
{
    public class TeslaCoilsMechanics : ISpecialMechanic, IModelUpdater<TVController, TVModel, TVClient>
    {
        /// <summary>
        /// Level time of the next strike; advanced by a fixed interval, so the cadence does not
        /// drift with frame timing.
        /// </summary>
        private float _nextTime;
        /// <summary>
        /// All objects whose SpecialObjectId is 1; they are flagged on for the whole sequence.
        /// </summary>
        private LevelObjectModel[] _coils;
        /// <summary>
        /// The single object with SpecialObjectId 2, moved onto each struck cell and parked at
        /// Vector2I.Zero afterwards.
        /// </summary>
        private LevelObjectModel _lightning;
        private float _interval;

        public void UpdateModel(TVModel model, TVController controller, float dt)
        {
            // At most one event starts per call. If level time jumps past several intervals, the
            // missed ones fire on the following calls.
            if (_nextTime <= model.GeneralModel.LevelTime)
            {
                _nextTime += _interval;

                if (_coils != null && _lightning != null)
                {
                    Game.Instance.StartCoroutine(Animation(model, controller));
                }
            }
        }

        /// <summary>
        /// Every wait is measured against the model's level time, not real time: 5 seconds of
        /// build-up, then three rounds of 1.25 seconds before the hit and 1.75 seconds after it.
        /// </summary>
        private IEnumerator Animation(TVModel model, TVController controller)
        {
            model.BeginUpdate();

            foreach (var coil in _coils)
            {
                coil.SpecialObjectTriggered.V = true;
            }

            model.EndUpdate();
            controller.SendModelChange();

            var time = model.GeneralModel.LevelTime + 5f;
            while (time > model.GeneralModel.LevelTime)
            {
                yield return null;
            }

            var rails = new List<int>();

            for (int i = 0; i < 3; i++)
            {
                rails.Clear();
                // Eligible cells have rails and no undeletable, bridge or tunnel directions. The
                // list is rebuilt each round because earlier strikes change the rails.
                for (int index = 0; index < model.RailsModel.Rails.Count; index++)
                {
                    if (model.RailsModel.Rails[index] != DirectionMask.Empty &&
                        model.RailsModel.Undeletable[index] == DirectionMask.Empty &&
                        model.RailsModel.Bridges[index] == DirectionMask.Empty &&
                        model.RailsModel.Tunnels[index] == DirectionMask.Empty)
                    {
                        rails.Add(index);
                    }
                }

                var rails1 = rails;
                var blockedCells =
                    model.RailsModel.BlockedCells.Map(c => model.TerrainModel.GetCell(c)).ToArray();

                // Iterates backwards so RemoveAt does not skip entries. Cells with squared
                // distance under 9 from any blocked cell are dropped: an offset of (2,2) gives 8
                // and is removed, (3,0) gives 9 and stays.
                for (int j = rails1.Count - 1; j >= 0; j--)
                {
                    var rail = rails1[j];
                    var cell = model.TerrainModel.GetCell(rail);
                    foreach (var blockedCell in blockedCells)
                    {
                        int dx = cell.X - blockedCell.X;
                        int dy = cell.Y - blockedCell.Y;

                        if (dx * dx + dy * dy < 3 * 3)
                        {
                            rails1.RemoveAt(j);
                            break;
                        }
                    }
                }

                // With no eligible cell the round makes no strike but still waits the 1.75
                // seconds.
                if (rails.Count > 0)
                {
                    var railIndex = UnityEngine.Random.Range(0, rails.Count);

                    model.BeginUpdate();
                    _lightning.Cell.V = model.TerrainModel.GetCell(rails[railIndex]);
                    _lightning.SpecialObjectTriggered.V = true;
                    model.EndUpdate();
                    controller.SendModelChange();

                    time = model.GeneralModel.LevelTime + 1.25f;
                    while (time > model.GeneralModel.LevelTime)
                    {
                        yield return null;
                    }

                    // Clearing the rail mask and placing the crater share one update, so clients
                    // get both in a single model change. The crater gets a random rotation and an
                    // offset of up to 0.25 in x and z from the cell center.
                    model.BeginUpdate();
                    SetRailsActionHandler.SetRails(model,
                        new[]
                        {
                            new SetRailsAction.RailsData()
                            {
                                RailsMask = DirectionMask.Empty,
                                X = _lightning.Cell.V.X,
                                Y = _lightning.Cell.V.Y,
                            }
                        },
                        true,
                        controller);
                    AddLevelObjectActionHandler.AddObject(model, new AddLevelObjectAction()
                    {
                        PrefabId = controller.Configuration.CraterPrefabId,
                        Rotation = UnityEngine.Random.value * 360,
                        Position = model.TerrainModel.GetCellCenter(_lightning.Cell.V.X, _lightning.Cell.V.Y)
                            + new Vector3(UnityEngine.Random.value * 0.25f, 0, UnityEngine.Random.value * 0.25f)
                    }, controller);
                    model.EndUpdate();
                    controller.SendModelChange();

                    Game.SoundSource.PlayOneShot(PrefabsHolder.Prefabs.Sound.Explosion);
                }

                time = model.GeneralModel.LevelTime + 1.75f;
                while (time > model.GeneralModel.LevelTime)
                {
                    yield return null;
                }
            }

            model.BeginUpdate();
            foreach (var coil in _coils)
            {
                coil.SpecialObjectTriggered.V = false;
            }
            _lightning.Cell.V = Vector2I.Zero;
            model.EndUpdate();
            controller.SendModelChange();
        }

        /// <summary>
        /// Must run before UpdateModel can start any animation. First throws when no object has
        /// SpecialObjectId 2, and the catch then clears both references so the mechanic stays idle.
        /// </summary>
        public void Reset(TVModel model)
        {
            try
            {
                _coils = model.LevelObjectsModel.Objects
                    .Filter(kvp => kvp.Value.SpecialObjectId.V == 1).Map(kvp => kvp.Value).ToArray();
                _lightning = model.LevelObjectsModel.Objects
                    .Filter(kvp => kvp.Value.SpecialObjectId.V == 2).Map(kvp => kvp.Value).First();
                // The level parameter is a whole number of seconds; a non-integer string throws
                // and leaves the mechanic idle.
                _interval = int.Parse(model.GeneralModel.SpecialMechanicParameters.V);
                // The first event is due once level time reaches one interval.
                _nextTime = _interval;
            }
            catch
            {
                //maybe this mechanic is used by another level, or parameters are wrong.
                _coils = null;
                _lightning = null;
            }
        }
    }
}
