/*
 * Runs the scripted behaviour of a level object on the client. The serialized _type picks which
 * one: Init prepares it when the object is set up, and Activate runs it when the object is
 * triggered. Most behaviours change the game by sending actions through Game.ActionSender, such as
 * offsets, rails, terrain levels and deletions. Some instead edit Game.Model between BeginUpdate
 * and EndUpdate and then call SendModelChange. Ground breaking and raising read the _cells region
 * that only their Init fills, so Init must come first. Timed and looping behaviours (fog,
 * drawbridge, meteorite, terrain steps) run as coroutines on this component, and Update keeps
 * sound pitch and the drawbridge timer in step every frame.
 */
using UnityEngine;
using Hull.Types;
using Hull.Unity.Pooling;
using System.Collections.Generic;
using System.Collections;
using Hull.Unity.Animation;
using Shared.Actions;
using Shared.Model.Utils;
using Client;
using System.Linq;
using Server.ActionHandlers;
using System;
using Shared.Model;
using Shared.Actions.LevelEditor;
using Client.Replicas;
using Utilities;
using UI.ViewControllers;
using System.Globalization;
using Server.Updaters;

namespace World
{
    /// <summary>
    /// The headers group the serialized fields by the behaviour that mainly reads them, but several
    /// fields serve more than one type. For example, _helperPrefab, _animation, _animationClips,
    /// _duration and _delta are each read by several branches.
    /// </summary>
    public class LevelObjectActivator : MonoBehaviour
    {
        [SerializeField]
        private LevelObjectActivatorType _type;
        [SerializeField]
        private GameObject _helperPrefab;
        [Header("StartAnimation & FallingRock")] [SerializeField]
        private Animation _animation;
        [SerializeField]
        private AudioSource _audioSource;
        [SerializeField]
        private AudioClip[] _clips;
        [Header("Move")] [SerializeField]
        private float _duration;
        [SerializeField]
        private bool _customDuration;
        [SerializeField]
        private Vector3 _delta;
        [Header("Fog & Drawbridge & Icon")] [SerializeField]
        private float _activeTime;
        [Header("AnimationSequence")] [SerializeField]
        private AnimationClip[] _animationClips;
        [SerializeField]
        private Sprite _icon;
        [SerializeField]
        private bool _withReverse;
        [SerializeField]
        private bool _instant;
        /// <summary>
        /// Pooled copy of _helperPrefab made by InitBuildDecoration. DoBuildDecoration either hands
        /// it to LevelObjectReplica.Construct or destroys it. It stays null while editing, because
        /// Init skips creating it then.
        /// </summary>
        private GameObject _replacerObject;
        /// <summary>
        /// Last pitch written to the audio source. Update compares against it so it only writes the
        /// pitch when the value changes; it starts at 0.
        /// </summary>
        private float _pitch;
        /// <summary>
        /// Counts AnimationSequence activations. It is clamped when read, so once it passes the
        /// last clip, every later activation replays the last clip.
        /// </summary>
        private int _clipIndex;

        /// <summary>
        /// Created one frame after Init by InitDrawbridgeLater, and only outside the editor.
        /// DrawbridgeCoroutine waits for it, and Update keeps it on screen.
        /// </summary>
        private DrawbridgeVC _drawbridgeVC;
        /// <summary>
        /// Cell indices of the two end cells of the drawbridge span. Their bridge-start entries are
        /// removed again after each bridge rebuild.
        /// </summary>
        private int[] _drawbirgeCells;

        /// <summary>
        /// Static, so one value is shared by every activator. DoMove reads it only on components
        /// with _customDuration set.
        /// </summary>
        public static float CustomDuration;
        /// <summary>
        /// Region filled by InitBreakGround or InitRaiseGround. It stays null for other types, and
        /// also while editing, because those fills are skipped there.
        /// </summary>
        private HashSet<Vector2I> _cells;
        /// <summary>
        /// Stored by Init. Update reads it for AnimationSequence, so that type expects Init before
        /// its first frame.
        /// </summary>
        private LevelObjectModel _model;

        /// <summary>
        /// Prepares the behaviour once the object exists. Several types disable their MeshRenderer
        /// outside the editor, so their marker mesh is seen only while editing a level. The final
        /// StopSound ensures nothing plays until Activate starts the sound.
        /// </summary>
        public void Init(LevelObjectModel model, LevelObject levelObject, LevelObjectReplica replica)
        {
            _model = model;
            switch (_type)
            {
                case LevelObjectActivatorType.StartAnimation:
                    InitStartAnimation();
                    break;
                case LevelObjectActivatorType.Move:
                    // Move parses its height and duration from the argument string. Fog, Hidden
                    // and Meteorite call InitMove with no string, so parsing fails and the
                    // serialized values stay.
                    InitMove(model.ActiveObjectArgs.V);
                    break;
                case LevelObjectActivatorType.BreakGround:

                    // The region fill runs only in play, so while editing _cells stays unset and
                    // the mesh stays visible for placement.
                    if (!LevelLoader.IsEditing)
                    {
                        GetComponent<MeshRenderer>().enabled = false;
                        InitBreakGround(model, levelObject);
                    }
                    break;
                case LevelObjectActivatorType.Fog:
                    InitMove();
                    break;
                case LevelObjectActivatorType.Hidden:
                    InitHidden(model, levelObject);
                    break;

                case LevelObjectActivatorType.AnimationSequence:
                    InitStartAnimation();
                    break;

                case LevelObjectActivatorType.RaiseGround:
                    if (!LevelLoader.IsEditing)
                    {
                        GetComponent<MeshRenderer>().enabled = false;
                        InitRaiseGround(model, levelObject);
                    }
                    break;

                // The drawbridge setup is deferred by a frame inside InitDrawbridge, so the rails
                // and view controller do not exist when Init returns.
                case LevelObjectActivatorType.Drawbridge:
                    InitDrawbridge(model, levelObject);
                    break;

                case LevelObjectActivatorType.Meteorite:
                    InitMeteorite(model, levelObject);
                    break;

                case LevelObjectActivatorType.Icon:
                    if (!LevelLoader.IsEditing)
                        GetComponent<MeshRenderer>().enabled = false;
                    break;

                case LevelObjectActivatorType.BuildStation:
                    InitBuildStation(replica);
                    break;

                case LevelObjectActivatorType.FallingRock:
                    InitFallingRock(model);
                    break;
                case LevelObjectActivatorType.DamWaterfall:
                    InitDamWaterfall(model, levelObject);
                    break;

                case LevelObjectActivatorType.BuildDecoration:
                    InitBuildDecoration(model, levelObject);
                    break;
                
                case LevelObjectActivatorType.DestroyCounterObject:
                    if(!LevelLoader.IsEditing)GetComponent<MeshRenderer>().enabled = false;
                    break;
            }

            // Runs after every branch, so even types with no setup leave their audio stopped.
            StopSound();
        }

        /// <summary>
        /// Each case either acts at once or starts a coroutine on this component. StartSound then
        /// plays from the beginning, even when the real effect is delayed by a coroutine.
        /// </summary>
        public void Activate(LevelObjectModel model, LevelObject levelObject, LevelObjectReplica replica)
        {
            switch (_type)
            {
                case LevelObjectActivatorType.StartAnimation:
                    DoStartAnimation();
                    break;

                case LevelObjectActivatorType.Move:
                    DoMove(model, levelObject, true);
                    break;

                case LevelObjectActivatorType.BreakGround:
                    DoBreakGround(model, levelObject);
                    break;

                case LevelObjectActivatorType.Fog:
                    DoFog(model, levelObject);
                    break;

                case LevelObjectActivatorType.Hidden:
                    DoHidden(model, levelObject);
                    break;

                case LevelObjectActivatorType.AnimationSequence:
                    DoAnimationSequence(model, levelObject);
                    break;

                case LevelObjectActivatorType.RaiseGround:
                    DoRaiseGround(model, levelObject);
                    break;

                case LevelObjectActivatorType.Drawbridge:
                    DoDrawbridge(model, levelObject);
                    break;

                case LevelObjectActivatorType.Meteorite:
                    DoMeteorite(model, levelObject);
                    break;

                case LevelObjectActivatorType.Icon:
                    DoIcon(model, levelObject);
                    break;

                case LevelObjectActivatorType.BuildStation:
                    DoBuildStation(replica);
                    break;

                case LevelObjectActivatorType.DamWaterfall:
                    DoDamWaterfall(model, levelObject);
                    break;

                case LevelObjectActivatorType.FallingRock:
                    DoFallingRock(model);
                    break;

                case LevelObjectActivatorType.BuildDecoration:
                    DoBuildDecoration(model, levelObject);
                    break;

                case LevelObjectActivatorType.DestroyObject:
                    DoDestroyObject(model, levelObject);
                    break;

                case LevelObjectActivatorType.ResetId:
                    DoResetId(model);
                    break;
                
                case LevelObjectActivatorType.DestroyCounterObject:
                    DoDestroyCounterObject(model, levelObject);
                    break;

            }

            StartSound();
        }

        #region BuildStation

        /// <summary>
        /// Outside the editor, sends an offset 10 units below the stored one and hides the
        /// production view, so the station is out of sight until DoBuildStation runs.
        /// </summary>
        private void InitBuildStation(LevelObjectReplica replica)
        {
            if (!LevelLoader.IsEditing)
            {
                Game.ActionSender.SendAction(new ChangeLevelObjectAction()
                {
                    RuntimeId = replica.LevelObject.RuntimeId,
                    Offset = Game.Model.LevelObjectsModel.Objects[replica.LevelObject.RuntimeId].Offset.V + Vector3.down * 10.0f
                });

                // Editing a level skips the sinking and hiding, so the station stays visible for
                // placement.
                replica.ProductionVC.Hide = true;
            }
        }

        /// <summary>
        /// Sets the offset to zero rather than adding the 10 units back, then asks for the
        /// production to be built under the same runtime id and shows its view again.
        /// </summary>
        private void DoBuildStation(LevelObjectReplica replica)
        {
            Game.ActionSender.SendAction(new ChangeLevelObjectAction()
            {
                RuntimeId = replica.LevelObject.RuntimeId,
                Offset = new Vector3(0.0f, 0.0f, 0.0f),
            });

            Game.ActionSender.SendAction(new BuildProductionAction
            {
                ProductionId = replica.LevelObject.RuntimeId
            });

            replica.ProductionVC.Hide = false;
        }

        #endregion

        /// <summary>
        /// Only StartAnimation is reset here. Coroutines started by other types keep running, and
        /// the only other effect is that the sound stops.
        /// </summary>
        public void Deactivate(LevelObjectModel model, LevelObject levelObject)
        {
            if (_type == LevelObjectActivatorType.StartAnimation)
            {
                DoStopAnimation();
            }
            StopSound();
        }

        #region Start Animation

        /// <summary>
        /// Stops any clip the Animation component started by itself, so the clip runs only when the
        /// object is activated.
        /// </summary>
        private void InitStartAnimation()
        {
            _animation.Stop();
        }

        #endregion
        
        #region FallingRock

        private void InitFallingRock(LevelObjectModel model)
        {
            // The helper object is visible only in the level editor, and hidden during play.
            _helperPrefab.SetActive(LevelLoader.IsEditing);
            _animation.Stop();
        }

        /// <summary>
        /// Parses the argument as an integer id; if parsing fails, TryParse leaves 0. Every object
        /// whose SpecialObjectId equals that id is set to 0. The ids are gathered first, so all
        /// edits happen in one BeginUpdate/EndUpdate batch that SendModelChange then publishes.
        /// </summary>
        private void DoResetId(LevelObjectModel model)
        {
            int.TryParse(model.ActiveObjectArgs.V, out int specialId);

            HashSet<string> objectsId = new HashSet<string>();
            foreach (KeyValuePair<string, LevelObjectModel> levelObject in Game.Model.LevelObjectsModel.Objects)
            {
                if (levelObject.Value.SpecialObjectId.V == specialId)
                {
                    objectsId.Add(levelObject.Key);
                }
            }

            Game.Model.BeginUpdate();
            foreach (string id in objectsId)
            {
                Game.Model.LevelObjectsModel.Objects[id].SpecialObjectId.V = 0;
            }
            Game.Model.EndUpdate();
            Game.Controller.SendModelChange();
        }

        private void DoFallingRock(LevelObjectModel model)
        {
            StartCoroutine(FallingRockCoroutine(model));
        }

        /// <summary>
        /// Waits 0.75 s into the rock animation. It then clears rails in the 3x3 block around the
        /// model's cell and drops a crater object on each of those cells that had track, all within
        /// one model update. The explosion sound follows after a short random delay.
        /// </summary>
        private IEnumerator FallingRockCoroutine(LevelObjectModel model)
        {
            _animation.Rewind();
            _animation.Play();
            yield return new WaitForSeconds(0.75f);
            Game.Model.BeginUpdate();
            // Exactly nine entries, filled row by row. For a centre of (5,5), entry 0 is (4,4),
            // entry 4 is the centre itself and entry 8 is (6,6).
            SetRailsAction.RailsData[] railsData = new SetRailsAction.RailsData[9];
            int cellIndex = 0;
            Vector2I center = model.Cell.V;
            for (int y = center.Y - 1; y <= center.Y + 1; y++)
            {
                for (int x = center.X - 1; x <= center.X + 1; x++)
                {
                    railsData[cellIndex++] = new SetRailsAction.RailsData()
                    {
                        X = x,
                        Y = y,
                        RailsMask = DirectionMask.Empty,
                    };
                    // The track check runs before SetRails at the end, so craters mark the cells
                    // that held rails at impact. Each crater gets a random rotation from 0 to 360
                    // degrees and a random shift of 0 to 0.25 units in x and z.
                    if (!Game.Model.RailsModel.Rails[TerrainModelUtils.GetCellIndex(Game.Model.TerrainModel, x, y)].IsEmpty)
                    {
                        AddLevelObjectActionHandler.AddObject(Game.Model, new AddLevelObjectAction()
                        {
                            PrefabId = Game.Controller.Configuration.CraterPrefabId,
                            Rotation = UnityEngine.Random.value * 360.0f,
                            Position = TerrainModelUtils.GetCellCenter(Game.Model.TerrainModel, x, y) + new Vector3(UnityEngine.Random.value * 0.25f, 0.0f, UnityEngine.Random.value * 0.25f),
                        },
                        Game.Controller);
                    }
                }
            }
            // Calls the handler directly on Game.Model instead of going through ActionSender, so
            // the rail clear lands in the same update batch as the craters.
            SetRailsActionHandler.SetRails(Game.Model, railsData, true, Game.Controller);
            Game.Model.EndUpdate();
            Game.Controller.SendModelChange();
            // A random wait of 0 to 0.2 s before the explosion sound.
            yield return new WaitForSeconds(UnityEngine.Random.value * 0.2f);
            Game.SoundSource.PlayOneShot(PrefabsHolder.Prefabs.Sound.Explosion);
        }

        #endregion

        private void StopSound()
        {
            if (_audioSource)
            {
                _audioSource.Stop();
            }
        }

        /// <summary>
        /// Random.Range with int bounds excludes the upper bound, so any index from 0 to Length-1
        /// can be chosen. Resetting time to 0 restarts the clip even if the same one was already
        /// playing.
        /// </summary>
        private void StartSound()
        {
            if (_audioSource)
            {
                if (_clips.Length > 0)
                {
                    _audioSource.clip = _clips[UnityEngine.Random.Range(0, _clips.Length)];
                }
                _audioSource.time = 0f;
                _audioSource.Play();
            }
        }

        #region StartAnimation

        private void DoStartAnimation()
        {
            // Rewinding first makes a repeat activation restart the clip from the beginning
            // instead of continuing it.
            _animation.Rewind();
            _animation.Play();
        }

        /// <summary>
        /// Rewind followed by Sample applies the first frame's pose before Stop. Without Sample,
        /// the object would freeze in whatever pose it had reached.
        /// </summary>
        private void DoStopAnimation()
        {
            _animation.Rewind();
            _animation.Sample();
            _animation.Stop();
        }

        #endregion

        #region Move

        /// <summary>
        /// The argument format is "height;duration" in invariant-culture floats; for example,
        /// "2;1.5" gives _delta.y = 2 and _duration = 1.5. All values are parsed before any is
        /// assigned, so a bad number changes nothing. A single value like "2" sets _delta.y and
        /// then fails on the index, which keeps the old duration. Any exception, including a null
        /// string, is swallowed.
        /// </summary>
        private void InitMove(string metadata = null)
        {
            try
            {
                float[] args = metadata.Split(';').Select(s => float.Parse(s, CultureInfo.InvariantCulture)).ToArray();
                _delta.y = args[0];
                _duration = args[1];
            }
            catch { }

            // In play, an object that will rise is first lowered by the whole _delta, so the later
            // DoMove brings it back to its placed offset. Only y is tested, so a sideways or
            // downward delta leaves the object where it was placed.
            if (!LevelLoader.IsEditing && _delta.y > 0)
            {
                var id = GetComponent<LevelObject>().RuntimeId;
                Game.ActionSender.SendAction(new ChangeLevelObjectAction()
                {
                    RuntimeId = id,
                    Offset = Game.Model.LevelObjectsModel.Objects[id].Offset.V - _delta
                });
            }
        }

        /// <summary>
        /// Tweens the model offset from its current value to that value plus _delta, sending a
        /// ChangeLevelObjectAction on every tween callback. The start and end are captured now, so
        /// later changes to _delta do not alter a running tween. It returns the coroutine so
        /// DoHiddenCoroutine can wait on it.
        /// </summary>
        private Coroutine DoMove(LevelObjectModel model, LevelObject levelObject, bool unFlood)
        {
            if (_customDuration)
            {
                _duration = CustomDuration;
            }

            Vector3 startPosition = model.Offset.V;
            Vector3 endPosition = startPosition + _delta;
            // The fraction of the tween per unit of the largest delta component, so the checks
            // below run about once per unit moved. A delta of (0,4,0) gives 0.25, so checks fire
            // after t passes 0.25, 0.5 and 0.75, and at 1. A zero delta divides to float infinity,
            // leaving only the t >= 1 check.
            float oneCell = 1f / Mathf.Max(Mathf.Abs(_delta.x), Mathf.Abs(_delta.y), Mathf.Abs(_delta.z));
            float nextStep = oneCell;
            return StartCoroutine(new Tweener(_duration, (float t) =>
            {
                Game.ActionSender.SendAction(new ChangeLevelObjectAction()
                {
                    RuntimeId = model.Id.V,
                    Offset = Vector3.Lerp(startPosition, endPosition, t)
                });

                // nextStep advances by one step per callback, so a frame that jumps past several
                // steps catches up on later callbacks. The t >= 1 clause guarantees a final pass;
                // with a delta of 1, nextStep is exactly 1 and t never exceeds it.
                if (t > nextStep || t >= 1f)
                {
                    nextStep += oneCell;
                    // Flooding is recomputed only for objects flagged as restricting rails under
                    // their surface, and only when the caller asks. Move passes true; Fog, Hidden
                    // and Meteorite pass false.
                    if (levelObject.Parameters.RailsRestrictedUderSurface && unFlood)
                    {
                        Game.Model.BeginUpdate();
                        LevelObjectModelUtils.RecalculateFloodedCells(Game.Model, Game.Controller);
                        Game.Model.EndUpdate();
                        Game.Controller.SendModelChange();

                        // If the player is in rail-building mode and the painter is not
                        // mid-stroke, the building grid is redrawn so it shows the new flooded
                        // cells.
                        if (Game.Runtime.InterfaceRuntime.IsBuildingRails && !RailsPainter.GetPainter(false).IsPainging)
                        {
                            Client.Runtime.RailsRuntime.ShowBuildingGrid(false);
                        }
                    }

                    // The flip happens on the final check, so the next DoMove starts from here and
                    // heads back.
                    if (t >= 1f && _withReverse)
                    {
                        _delta = -_delta;
                    }
                }
            }, null));
        }

        #endregion

        #region Break Ground

        /// <summary>
        /// Breadth-first flood fill from the object's cell across 4-neighbours, collecting each
        /// reached cell in _cells. list1 is the frontier being built and list2 the one being
        /// expanded. Swapping and clearing reuses the two lists instead of allocating one per ring.
        /// </summary>
        private void InitBreakGround(LevelObjectModel model, LevelObject levelObject)
        {
            TerrainModel terrain = Game.Model.TerrainModel;

            Vector2I cell = model.Cell.V;
            int level = TerrainModelUtils.GetLevel(terrain, cell.X, cell.Y);

            _cells = new HashSet<Vector2I>();

            List<Vector2I> list1 = new List<Vector2I>();
            List<Vector2I> list2 = new List<Vector2I>();

            list1.Add(cell);
            _cells.Add(cell);

            // _cells.Add returns false for a cell already seen, so each cell enters a frontier at
            // most once and the loop ends when a ring adds nothing.
            while (list1.Count > 0)
            {
                List<Vector2I> tmp = list2;
                list2 = list1;
                list1 = tmp;
                list1.Clear();

                foreach (Vector2I parentCell in list2)
                {
                    foreach (Direction direction in Direction.All4)
                    {
                        Vector2I checkCell = parentCell + direction.Delta;
                        // This fill has no size cap. Neighbours are clamped to the map as in the
                        // raise-ground fill, as GetLevel gives off-map cells the edge's level.
                        checkCell.X = Mathf.Clamp(checkCell.X, 0, terrain.Width.V - 1);
                        checkCell.Y = Mathf.Clamp(checkCell.Y, 0, terrain.Height.V - 1);
                        // For example, with a start level of 3, neighbours at levels 2 or 3 join
                        // the region and a level-4 neighbour blocks the fill there.
                        if (TerrainModelUtils.GetLevel(terrain, checkCell.X, checkCell.Y) <= level && _cells.Add(checkCell))
                        {
                            list1.Add(checkCell);
                        }
                    }
                }
            }
        }

        #endregion

        #region Raise Ground

        /// <summary>
        /// The argument format is "target;duration;steps"; for example, "5;3;6" gives target level
        /// 5, 3 seconds and 6 steps. Parsing is all-or-nothing, but a short list can set the first
        /// values before the index fails. Any exception leaves the remaining serialized values.
        /// </summary>
        private void InitRaiseGround(LevelObjectModel model, LevelObject levelObject)
        {
            try
            {
                float[] args = model.ActiveObjectArgs.V.Split(';').Select(s => float.Parse(s, CultureInfo.InvariantCulture)).ToArray();
                _delta.x = args[0];
                _duration = args[1];
                _delta.z = args[2];
            }
            catch { }

            TerrainModel terrain = Game.Model.TerrainModel;

            Vector2I cell = model.Cell.V;
            // The target is stored as a float in _delta.x and truncated here, so 4.9 becomes 4.
            int targetLevel = (int)_delta.x;
            int level = TerrainModelUtils.GetLevel(terrain, cell.X, cell.Y);
            bool isUp = level > targetLevel; //Если уже повышен, копаем вниз.

            _cells = new HashSet<Vector2I>();

            List<Vector2I> list1 = new List<Vector2I>();
            List<Vector2I> list2 = new List<Vector2I>();

            list1.Add(cell);
            _cells.Add(cell);

            // The loop also stops once a frontier grows past 256 cells. That frontier's cells are
            // already in _cells but are not expanded, so a large area is taken only partly.
            while (list1.Count > 0 && list1.Count <= 256)
            {
                List<Vector2I> tmp = list2;
                list2 = list1;
                list1 = tmp;
                list1.Clear();

                foreach (Vector2I parentCell in list2)
                {
                    foreach (Direction direction in Direction.All4)
                    {
                        Vector2I checkCell = parentCell + direction.Delta;
                        // Neighbours are clamped to the inclusive range 0..Width-1 and 0..Height-1,
                        // so a cell on the edge maps back onto an edge coordinate rather than
                        // leaving the map.
                        checkCell.X = Mathf.Clamp(checkCell.X, 0, terrain.Width.V - 1);
                        checkCell.Y = Mathf.Clamp(checkCell.Y, 0, terrain.Height.V - 1);
                        // When the start is above the target, the fill grows over neighbours at or
                        // above the start level; otherwise it grows over neighbours at or below
                        // it. With start 6 and target 4, the connected area at level 6 or higher
                        // is selected.
                        if (isUp)
                        {
                            if (TerrainModelUtils.GetLevel(terrain, checkCell.X, checkCell.Y) >= level && _cells.Add(checkCell))
                            {
                                list1.Add(checkCell);
                            }
                        }
                        else
                        {
                            if (TerrainModelUtils.GetLevel(terrain, checkCell.X, checkCell.Y) <= level && _cells.Add(checkCell))
                            {
                                list1.Add(checkCell);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Clears rails on every cell of the region, marks the cells unbuildable and drops their
        /// bridge and tunnel start markers. It then shows the helper at the region's average cell,
        /// deletes objects standing on the region, and starts lowering the terrain in steps. It
        /// needs the _cells that InitBreakGround filled.
        /// </summary>
        private void DoBreakGround(LevelObjectModel model, LevelObject levelObject)
        {
            TerrainModel terrain = Game.Model.TerrainModel;

            SetRailsAction.RailsData[] rd = new SetRailsAction.RailsData[_cells.Count];
            int index = 0;
            Vector2I center = Vector2I.Zero;
            foreach (Vector2I cell in _cells)
            {
                center += cell;
                int cellIndex = TerrainModelUtils.GetCellIndex(terrain, cell);
                // Bridge start markers are removed for the cell and its four neighbours, one step
                // along the row and one Width across rows. On a 10-wide map, cell index 23 clears
                // 23, 22, 24, 13 and 33.
                Client.GameCaches.BridgeStartCellIndices.Remove(cellIndex);
                Client.GameCaches.BridgeStartCellIndices.Remove(cellIndex - 1);
                Client.GameCaches.BridgeStartCellIndices.Remove(cellIndex + 1);
                Client.GameCaches.BridgeStartCellIndices.Remove(cellIndex - Client.Game.Model.TerrainModel.Width.V);
                Client.GameCaches.BridgeStartCellIndices.Remove(cellIndex + Client.Game.Model.TerrainModel.Width.V);
                Client.GameCaches.TunnelStartCellIndices.Remove(cellIndex);
                Client.GameCaches.SetNotBuildable(cellIndex);
                rd[index++] = new SetRailsAction.RailsData()
                {
                    X = cell.X,
                    Y = cell.Y,
                    RailsMask = DirectionMask.Empty,
                };
            }
            // The guard avoids dividing by zero on an empty region. For cells (2,3), (4,3) and
            // (3,6), the sum (9,12) divided by 3 gives (3,4).
            if (_cells.Count > 0)
            {
                center /= _cells.Count;
                Pool.Instantiate(_helperPrefab).transform.position = TerrainModelUtils.GetCellCenter(Game.Model.TerrainModel, center.X, center.Y);
                Game.SoundSource.PlayOneShot(PrefabsHolder.Prefabs.Sound.VolcanoExplosion);
            }

            Game.ActionSender.SendAction(new SetRailsAction()
            {
                Rails = rd,
                InitiatedByUser = false
            });

            IEnumerable<LevelObjectModel> objects = LevelObjectModelUtils.GetObjectsOnCells(Game.Model, Game.Controller, _cells);
            HashSet<string> deletedIds = new HashSet<string>();
            HashSet<int> deletedLinkIds = new HashSet<int>();
            // Objects with a non-zero SpecialObjectId are kept. For a positive LinkedObjectsId,
            // only the first object met is queued and later ones with that id are skipped.
            // deletedIds also drops an object returned twice.
            foreach (LevelObjectModel objectModel in objects)
            {
                if (objectModel.SpecialObjectId.V != 0)
                {
                    continue;
                }

                if (objectModel.LinkedObjectsId.V > 0 && deletedLinkIds.Contains(objectModel.LinkedObjectsId.V))
                {
                    continue;
                }

                if (!deletedIds.Contains(objectModel.Id.V))
                {
                    deletedIds.Add(objectModel.Id.V);
                    if (objectModel.LinkedObjectsId.V != 0)
                    {
                        deletedLinkIds.Add(objectModel.LinkedObjectsId.V);
                    }
                }
            }

            foreach (string id in deletedIds)
            {
                // Forced deletion without a refund, one action per collected id.
                Game.ActionSender.SendAction(new DeleteLevelObjectAction()
                {
                    RuntimeId = id,
                    ReduceFunds = false,
                    Force = true
                });
            }

            StartCoroutine(BreakCoroutine(_cells));
        }

        /// <summary>
        /// Runs (int)_delta.z steps spread evenly over _duration, each adding a random amount to
        /// every region cell's level. With _delta = (-2, 0, 4) and a 2 s duration, there are four
        /// steps 0.5 s apart. Each step adds a float from -2 to 0 truncated toward zero, so -2, -1
        /// or 0. A step count of 0 skips the loop but still recalculates power.
        /// </summary>
        private IEnumerator BreakCoroutine(HashSet<Vector2I> cells)
        {
            int iterations = (int)_delta.z;
            float delay = _duration / iterations;
            TerrainModel tm = Game.Model.TerrainModel;
            for (int i = 0; i < iterations; ++i)
            {
                Game.ActionSender.SendAction(new SetTerrainLevelAction()
                {
                    Level = cells.Select(v => new SetTerrainLevelAction.LevelData { X = v.X, Y = v.Y, Level = tm.Levels[TerrainModelUtils.GetVertexIndex(tm, v.X, v.Y)] + (int)UnityEngine.Random.Range(_delta.x, _delta.y) }).ToArray(),
                });
                yield return new WaitForSeconds(delay);
            }
            ElectricityUpdater.RecalculateEnergized();
        }

        private void DoRaiseGround(LevelObjectModel model, LevelObject levelObject)
        {
            StartCoroutine(RaiseCoroutine(_cells));
        }

        /// <summary>
        /// Moves the region one level per step toward the target, snapping to it on the last step,
        /// and keeps objects and rails following the surface. With 3 steps, target 5 and a cell at
        /// level 2, the cell goes to 3, then 4, then 5. A cell starting at 9 goes to 8, then 7,
        /// then snaps to 5.
        /// </summary>
        private IEnumerator RaiseCoroutine(HashSet<Vector2I> cells)
        {
            int iterations = (int)_delta.z;
            int targetLevel = (int)_delta.x;
            float delay = _duration / iterations;
            TerrainModel tm = Game.Model.TerrainModel;
            List<LevelObjectModel> objects = LevelObjectModelUtils.GetObjectsOnCells(Game.Model, Game.Controller, _cells).ToList();
            List<Vector3> waterPositions = new List<Vector3>();

            // Bridges on the region are deleted first. The backward loop with swap-removal means
            // the element moved into slot i has already been checked. waterPositions is filled
            // afterwards, so its order matches the surviving objects.
            for (int i = objects.Count - 1; i >= 0; --i)
            {
                LevelObjectModel lom = objects[i];
                if (lom.GetParameters(Game.Controller).IsBridge)
                {
                    Game.ActionSender.SendAction(new DeleteLevelObjectAction()
                    {
                        RuntimeId = lom.Id.V,
                        ReduceFunds = false,
                        Force = true
                    });
                    objects[i] = objects[objects.Count - 1];
                    objects.RemoveAt(objects.Count - 1);
                }
            }

            foreach (LevelObjectModel lom in objects)
            {
                var param = lom.GetParameters(Game.Controller);
                if (param.MetaKey == MetaKey.WaterColor)
                {
                    // Water objects record their world position once, before any level change, so
                    // each step can refit them to the same spot.
                    var position = LevelObject.GetPosition(Game.Model.TerrainModel, param, lom.Cell.V, lom.Rotation.V, lom.Offset.V);
                    waterPositions.Add(position);
                }
            }

            // i counts down, so i == 0 is the last pass, which forces every cell onto the target
            // level.
            for (int i = iterations - 1; i >= 0; --i)
            {
                Game.ActionSender.SendAction(new SetTerrainLevelAction()
                {
                    Level = cells.Select(v =>
                    {
                        int level = tm.Levels[TerrainModelUtils.GetVertexIndex(tm, v.X, v.Y)];
                        if (level != targetLevel)
                        {
                            if (i == 0)
                            {
                                level = targetLevel;
                            }
                            else if (level < targetLevel)
                            {
                                level += 1;
                            }
                            else if (level > targetLevel)
                            {
                                level -= 1;
                            }
                        }
                        return new SetTerrainLevelAction.LevelData { X = v.X, Y = v.Y, Level = level };
                    }).ToArray(),
                });

                // The surface caches use a vertex grid one wider than the cell grid. Each cell
                // resets the entries at (x,y), (x-1,y), (x,y-1) and (x-1,y-1) to the minimum
                // values. On a 10-wide map, cell (3,2) touches indices 25, 24, 14 and 13.
                int tmpPointLine = Game.Model.TerrainModel.Width.V + 1;
                foreach (Vector2I cell in _cells)
                {
                    int index = cell.X + cell.Y * tmpPointLine;
                    Client.GameCaches.SurfaceLevels[index].X = int.MinValue;
                    Client.GameCaches.SurfacePoints[index].y = float.MinValue;
                    index = cell.X - 1 + cell.Y * tmpPointLine;
                    Client.GameCaches.SurfaceLevels[index].X = int.MinValue;
                    Client.GameCaches.SurfacePoints[index].y = float.MinValue;
                    index = cell.X + (cell.Y - 1) * tmpPointLine;
                    Client.GameCaches.SurfaceLevels[index].X = int.MinValue;
                    Client.GameCaches.SurfacePoints[index].y = float.MinValue;
                    index = cell.X - 1 + (cell.Y - 1) * tmpPointLine;
                    Client.GameCaches.SurfaceLevels[index].X = int.MinValue;
                    Client.GameCaches.SurfacePoints[index].y = float.MinValue;
                }

                // Every object is sent again at its cell. Water objects instead get the best cell
                // and offset for their stored world position; wp walks waterPositions in the order
                // they were added.
                int wp = 0;
                foreach (LevelObjectModel modelItem in objects)
                {
                    LevelObjectParameters param = modelItem.GetParameters(Game.Controller);
                    if (param.MetaKey == MetaKey.WaterColor)
                    {
                        var position = waterPositions[wp++];
                        LevelObjectModelUtils.GetBestPosition(Game.Model.TerrainModel, param, position, modelItem.Rotation.V, false, out Vector2I cell, out Vector3 offset);
                        Game.ActionSender.SendAction(new ChangeLevelObjectAction()
                        {
                            RuntimeId = modelItem.Id.V,
                            Cell = cell,
                            Offset = offset
                        });
                    }
                    else
                    {
                        Game.ActionSender.SendAction(new ChangeLevelObjectAction()
                        {
                            RuntimeId = modelItem.Id.V,
                            Cell = modelItem.Cell.V
                        });
                    }
                }

                // Rails use the cell grid, Width per row, unlike the vertex grid above. Each
                // non-empty mask on the region is sent again unchanged after each level step.
                int pointLine = Game.Model.TerrainModel.Width.V;
                List<SetRailsAction.RailsData> rails = new List<SetRailsAction.RailsData>();
                foreach (Vector2I cell in _cells)
                {
                    int cellIndex = cell.X + cell.Y * pointLine;
                    DirectionMask mask = Game.Model.RailsModel.Rails[cellIndex];
                    if (!mask.IsEmpty)
                    {
                        rails.Add(new SetRailsAction.RailsData()
                        {
                            X = cell.X,
                            Y = cell.Y,
                            RailsMask = mask
                        });
                    }
                }

                Game.ActionSender.SendAction(new SetRailsAction()
                {
                    Rails = rails.ToArray()
                });

                Game.SoundSource.PlayOneShot(PrefabsHolder.Prefabs.Sound.ArtificialIsland);
                yield return new WaitForSeconds(delay);
            }

            // Once all steps are done, the bridge and tunnel start cells, the power network and
            // the flooded cells are recomputed for the new terrain.
            Client.GameCaches.RecalculateBridgeAndTunnelStartCells();
            ElectricityUpdater.RecalculateEnergized();

            Game.Model.BeginUpdate();
            LevelObjectModelUtils.RecalculateFloodedCells(Game.Model, Game.Controller);
            Game.Model.EndUpdate();
            Game.Controller.SendModelChange();

            // The region's bounding box, grown by one cell on each side, limits the track cleanup.
            // Cells spanning x 3 to 5 and y 2 to 4 give the box (2,1) to (6,5).
            Vector2I min = new Vector2I(int.MaxValue, int.MaxValue);
            Vector2I max = new Vector2I(int.MinValue, int.MinValue);
            foreach (Vector2I cell in _cells)
            {
                min.X = Math.Min(cell.X, min.X);
                min.Y = Math.Min(cell.Y, min.Y);
                max.X = Math.Max(cell.X, max.X);
                max.Y = Math.Max(cell.Y, max.Y);
            }

            min.X--;
            min.Y--;
            max.X++;
            max.Y++;

            LevelObjectModelUtils.RemoveBrokenTracks(min, max);

            // Same grid refresh as in DoMove, and the rail highlights are also cleared.
            if (Game.Runtime.InterfaceRuntime.IsBuildingRails && !RailsPainter.GetPainter(false).IsPainging)
            {
                Client.Runtime.RailsRuntime.ClearHighlights(true, Client.Runtime.RailsRuntime.CellHilight.None);
                Client.Runtime.RailsRuntime.ShowBuildingGrid(false);
            }
        }

        #endregion

        #region Fog

        /// <summary>
        /// Only the affected cells lower than the fog object's own cell count as entrances, and
        /// only those are slowed.
        /// </summary>
        private void DoFog(LevelObjectModel model, LevelObject levelObject)
        {
            Vector2I[] cells = LevelObjectModelUtils.GetAffectedCells(model, levelObject.Parameters, Game.Model.TerrainModel);

            int maxLevel = TerrainModelUtils.GetLevel(Game.Model.TerrainModel, model.Cell.V.X, model.Cell.V.Y);

            Vector2I[] entrances = cells.Where(c => TerrainModelUtils.GetLevel(Game.Model.TerrainModel, c.X, c.Y) < maxLevel).ToArray();

            StartCoroutine(FogCoroutine(model, levelObject, entrances));
        }

        /// <summary>
        /// Loops forever. It moves in, adds the entrances to the slowed cells and waits _activeTime
        /// of level time. It then removes them, moves back and waits _activeTime again. Phases
        /// count Game.Model.GeneralModel.LevelTime, not real seconds.
        /// </summary>
        private IEnumerator FogCoroutine(LevelObjectModel model, LevelObject levelObject, IEnumerable<Vector2I> cells)
        {
            while (true)
            {
                DoMove(model, levelObject, false);
                TrainsUpdater.SlowedCells.AddRange(cells);
                float time = Game.Model.GeneralModel.LevelTime + _activeTime;
                while (time > Game.Model.GeneralModel.LevelTime)
                {
                    yield return null;
                }
                // One Remove per cell undoes one entry from the AddRange, so entries for the same
                // cell added by other sources remain.
                foreach (Vector2I cell in cells)
                {
                    TrainsUpdater.SlowedCells.Remove(cell);
                }
                // DoMove captures its end position immediately, so flipping _delta around the call
                // reverses only that tween and leaves _delta as it was.
                _delta = -_delta;
                DoMove(model, levelObject, false);
                _delta = -_delta;
                time = Game.Model.GeneralModel.LevelTime + _activeTime;
                while (time > Game.Model.GeneralModel.LevelTime)
                {
                    yield return null;
                }
            }
        }

        #endregion

        #region Hidden

        /// <summary>
        /// InitMove with no string keeps the serialized delta and, for an upward delta, lowers the
        /// object in play. The affected cells are marked buildable while it is hidden.
        /// </summary>
        private void InitHidden(LevelObjectModel model, LevelObject levelObject)
        {
            InitMove();

            foreach (int index in LevelObjectModelUtils.GetAffectedCellIndices(model, levelObject.Parameters, Game.Model.TerrainModel))
            {
                Client.GameCaches.SetBuildable(index);
            }
        }

        private void DoHidden(LevelObjectModel model, LevelObject levelObject)
        {
            StartCoroutine(DoHiddenCoroutine(model, levelObject));
        }

        /// <summary>
        /// Yields on the Tweener coroutine, so the permanent change happens only after the object
        /// has finished moving. Permanent objects then make their cells unbuildable and clear any
        /// rails on them.
        /// </summary>
        private IEnumerator DoHiddenCoroutine(LevelObjectModel model, LevelObject levelObject)
        {
            yield return DoMove(model, levelObject, false);

            TerrainModel terrainModel = Game.Model.TerrainModel;

            if (levelObject.Parameters.IsPermanent)
            {
                Vector2I[] cells = LevelObjectModelUtils.GetAffectedCells(model, levelObject.Parameters, terrainModel);
                if (cells.Length > 0)
                {
                    foreach (Vector2I cell in cells)
                    {
                        Client.GameCaches.SetNotBuildable(TerrainModelUtils.GetCellIndex(terrainModel, cell));
                    }

                    Game.ActionSender.SendAction(new SetRailsAction()
                    {
                        Rails = cells.Select(c => new SetRailsAction.RailsData()
                        {
                            X = c.X,
                            Y = c.Y,
                            RailsMask = DirectionMask.Empty,
                        }).ToArray()
                    });
                }
            }
        }

        #endregion

        #region AnimationSequence

        /// <summary>
        /// With three clips, activations one to three play clips 0, 1 and 2, and the fourth and
        /// later ones replay clip 2.
        /// </summary>
        private void DoAnimationSequence(LevelObjectModel model, LevelObject levelObject)
        {
            _animation.clip = _animationClips[Mathf.Clamp(_clipIndex, 0, _animationClips.Length - 1)];
            _animation.Rewind();
            _animation.Play();

            _clipIndex++;
        }

        #endregion

        #region Drawbridge

        private void InitDrawbridge(LevelObjectModel model, LevelObject levelObject)
        {
            StartCoroutine(InitDrawbridgeLater(model, levelObject));
        }

        /// <summary>
        /// Waits one frame before setting up. The direction comes from the first two affected
        /// cells, so the span needs at least two. The mask allows travel both ways along that
        /// direction.
        /// </summary>
        private IEnumerator InitDrawbridgeLater(LevelObjectModel model, LevelObject levelObject)
        {
            yield return null;
            if (!LevelLoader.IsEditing)
            {
                Vector2I[] cells = LevelObjectModelUtils.GetAffectedCells(model, levelObject.Parameters, Game.Model.TerrainModel);
                Vector2I minCell = cells[0];
                Vector2I maxCell = cells[0];
                Vector2I delta = cells[0] - cells[1];
                Direction direction = Direction.FromDelta(delta.Clamped());
                DirectionMask mask = direction | direction.Negative;
                for (int i = 1; i < cells.Length; ++i)
                {
                    Client.GameCaches.BridgeStartCellIndices.Remove(TerrainModelUtils.GetCellIndex(Game.Model.TerrainModel, cells[i]));
                    // For a straight span only one coordinate varies, so these tests pick its
                    // lowest and highest cells as the ends.
                    if (cells[i].X < minCell.X || cells[i].Y < minCell.Y)
                    {
                        minCell = cells[i];
                    }
                    if (cells[i].X > maxCell.X || cells[i].Y > maxCell.Y)
                    {
                        maxCell = cells[i];
                    }
                }

                _drawbirgeCells = new int[] { TerrainModelUtils.GetCellIndex(Game.Model.TerrainModel, minCell), TerrainModelUtils.GetCellIndex(Game.Model.TerrainModel, maxCell) };

                // For cells (3,4), (3,5), (3,6), the direction delta is (0,-1), so the rails go on
                // (3,3) and (3,7), one cell past each end.
                minCell += direction.Delta;
                maxCell -= direction.Delta;
                foreach (int cell in _drawbirgeCells)
                {
                    Client.GameCaches.BridgeStartCellIndices.Remove(cell);
                }
                Game.ActionSender.SendAction(new SetRailsAction()
                {
                    Rails = new SetRailsAction.RailsData[]
                    {
                        new SetRailsAction.RailsData()
                        {
                            // Both rails are set undeletable with the same two-way mask, so the
                            // approach track at each end cannot be removed.
                            X = minCell.X,
                            Y = minCell.Y,
                            Undeletable = mask,
                            RailsMask = mask,
                            SetUndeletable = true,
                        },
                        new SetRailsAction.RailsData()
                        {
                            X = maxCell.X,
                            Y = maxCell.Y,
                            Undeletable = mask,
                            RailsMask = mask,
                            SetUndeletable = true,
                        },
                    }
                });

                // _drawbirgeCells is assigned before this, so once the view controller exists, the
                // end indices exist too. The view controller starts in the off state at full
                // progress.
                _drawbridgeVC = Pool.Instantiate(PrefabsHolder.Prefabs.UI.DrawbridgeVC);
                _drawbridgeVC.SetState(false, 1.0f);
            }
        }

        /// <summary>
        /// Finds the span ends the same way as InitDrawbridgeLater and passes them to the loop.
        /// </summary>
        private void DoDrawbridge(LevelObjectModel model, LevelObject levelObject)
        {
            Vector2I[] cells = LevelObjectModelUtils.GetAffectedCells(model, levelObject.Parameters, Game.Model.TerrainModel);
            Vector2I minCell = cells[0];
            Vector2I maxCell = cells[0];
            for (int i = 1; i < cells.Length; ++i)
            {
                if (cells[i].X < minCell.X || cells[i].Y < minCell.Y)
                {
                    minCell = cells[i];
                }
                if (cells[i].X > maxCell.X || cells[i].Y > maxCell.Y)
                {
                    maxCell = cells[i];
                }
            }

            StartCoroutine(DrawbridgeCoroutine(model, levelObject, new Vector2I[] { minCell, maxCell }));
        }

        /// <summary>
        /// Waits for the view controller, which also means the end indices are set. It then
        /// alternates forever between a bridge phase and a no-bridge phase of _activeTime each.
        /// Each switch plays a clip, updates AdvancedBridges under this object's runtime id,
        /// rebuilds bridges silently and recalculates power.
        /// </summary>
        private IEnumerator DrawbridgeCoroutine(LevelObjectModel model, LevelObject levelObject, Vector2I[] cells)
        {
            while (!_drawbridgeVC)
            {
                yield return null;
            }

            while (true)
            {
                _animation.clip = _animationClips[0];
                _animation.Rewind(_animationClips[0].name);
                _animation.Play(_animationClips[0].name);

                Client.GameCaches.AdvancedBridges[levelObject.RuntimeId] = cells;
                Client.Game.ActionSender.SendAction(new AddBridgeAction() { Silent = true });
                Client.Game.SoundSource.PlayOneShot(Client.PrefabsHolder.Prefabs.Sound.DrawBridge);

                ElectricityUpdater.RecalculateEnergized();
                // The silent AddBridgeAction rebuild runs first, and then the end cells'
                // bridge-start markers are removed again.
                foreach (int index in _drawbirgeCells)
                {
                    Client.GameCaches.BridgeStartCellIndices.Remove(index);
                }

                float time = Game.Model.GeneralModel.LevelTime + _activeTime;
                while (time > Game.Model.GeneralModel.LevelTime)
                {
                    // Progress is the fraction of the phase elapsed. With _activeTime 10 and 4 s
                    // left, it shows 0.6.
                    _drawbridgeVC.SetState(true, 1.0f - (time - Game.Model.GeneralModel.LevelTime) / _activeTime);
                    yield return null;
                }

                _animation.clip = _animationClips[1];
                _animation.Rewind(_animationClips[1].name);
                _animation.Play(_animationClips[1].name);

                Client.GameCaches.AdvancedBridges.Remove(levelObject.RuntimeId);
                Client.Game.ActionSender.SendAction(new AddBridgeAction() { Silent = true });
                Client.Game.SoundSource.PlayOneShot(Client.PrefabsHolder.Prefabs.Sound.DrawBridge);

                ElectricityUpdater.RecalculateEnergized();
                foreach (int index in _drawbirgeCells)
                {
                    Client.GameCaches.BridgeStartCellIndices.Remove(index);
                }

                time = Game.Model.GeneralModel.LevelTime + _activeTime;
                while (time > Game.Model.GeneralModel.LevelTime)
                {
                    _drawbridgeVC.SetState(false, 1.0f - (time - Game.Model.GeneralModel.LevelTime) / _activeTime);
                    yield return null;
                }
            }
        }

        #endregion

        #region Meteorite

        /// <summary>
        /// InitMove with no string keeps the serialized delta, and the water object is built with
        /// an empty argument.
        /// </summary>
        private void InitMeteorite(LevelObjectModel model, LevelObject levelObject)
        {
            InitMove();
            levelObject.GetComponent<WaterObject>().Build("");
        }

        private void DoMeteorite(LevelObjectModel model, LevelObject levelObject)
        {
            Vector2I[] cells = LevelObjectModelUtils.GetAffectedCells(model, levelObject.Parameters, Game.Model.TerrainModel);

            int maxLevel = TerrainModelUtils.GetLevel(Game.Model.TerrainModel, model.Cell.V.X, model.Cell.V.Y);

            Vector2I[] entrances = cells.Where(c => TerrainModelUtils.GetLevel(Game.Model.TerrainModel, c.X, c.Y) < maxLevel).ToArray();

            StartCoroutine(MeteoriteCoroutine(model, levelObject, entrances));
        }

        /// <summary>
        /// The rocks are found once, at the start. Each active phase lasts _activeTime of level
        /// time and is followed by an idle phase three times as long. Junctions are the entrance
        /// cells whose rails pass RailsUtils.IsValidPair, recomputed at the start of each active
        /// phase.
        /// </summary>
        private IEnumerator MeteoriteCoroutine(LevelObjectModel model, LevelObject levelObject, IEnumerable<Vector2I> cells)
        {
            MeteoriteRock[] meteoriteRocks = FindObjectsOfType<MeteoriteRock>();
            while (true)
            {
                foreach (MeteoriteRock rock in meteoriteRocks)
                {
                    rock.StartAnimation();
                }
                DoMove(model, levelObject, false);
                Vector2I[] junctions = cells.Where(cell => RailsUtils.IsValidPair(RailsModelUtils.GetRails(Game.Model.TerrainModel, Game.Model.RailsModel, cell))).ToArray();
                float time = Game.Model.GeneralModel.LevelTime + _activeTime;
                while (time > Game.Model.GeneralModel.LevelTime)
                {
                    if (junctions.Length > 0)
                    {
                        // Roughly every 1 to 5 real seconds, one random junction is switched. The
                        // phase ends on level time, so the last wait can run past it.
                        Vector2I cell = junctions[UnityEngine.Random.Range(0, junctions.Length)];
                        Game.SoundSource.PlayOneShot(PrefabsHolder.Prefabs.Sound.JunctionSwitch);
                        Game.ActionSender.SendAction(new SwitchArrowAction()
                        {
                            CellX = cell.X,
                            CellY = cell.Y,
                        });
                    }
                    yield return new WaitForSeconds(UnityEngine.Random.Range(1.0f, 5.0f));
                }

                foreach (MeteoriteRock rock in meteoriteRocks)
                {
                    rock.StopAnimation();
                }
                _delta = -_delta;
                DoMove(model, levelObject, false);
                _delta = -_delta;
                time = Game.Model.GeneralModel.LevelTime + _activeTime * 3.0f;
                while (time > Game.Model.GeneralModel.LevelTime)
                {
                    yield return null;
                }
            }
        }

        #endregion

        #region Update

        private void Update()
        {
            if (_audioSource)
            {
                // Pitch is 0 when the clip is not playing or the game is paused, and equals the
                // game speed otherwise. At speed 2, sounds play twice as fast and an octave
                // higher.
                float pitch = _audioSource.isPlaying ? (Game.Model.GeneralModel.IsPaused.V ? 0.0f : Game.Model.GeneralModel.Speed.V) : 0.0f;
                if (_pitch != pitch)
                {
                    _audioSource.pitch = pitch;
                    _pitch = pitch;
                }
            }

            if (_type == LevelObjectActivatorType.AnimationSequence)
            {
                // For AnimationSequence, the triggered flag is cleared inside a model update on
                // the first frame it is seen set.
                if (_model.SpecialObjectTriggered.V)
                {
                    Game.Model.BeginUpdate();
                    _model.SpecialObjectTriggered.V = false;
                    Game.Model.EndUpdate();
                }
            }

            if (_type == LevelObjectActivatorType.Drawbridge)
            {
                if (_drawbridgeVC)
                {
                    // The timer sits 1.5 units above the object, projected to the screen and
                    // pushed inside the canvas safe area.
                    Vector3 screenPosition = CameraVC.Main.WorldToScreenPoint(gameObject.transform.position + Vector3.up * 1.5f);
                    _drawbridgeVC.transform.position = screenPosition;
                    Game.GameCanvasVC.SafeArea.PlaceInside(_drawbridgeVC.transform as RectTransform);
                }
            }
        }

        #endregion

        #region Icon

        /// <summary>
        /// The icon's time comes from the argument as an integer, so "12" gives 12. A value like
        /// "12.5" fails to parse and falls back to _duration.
        /// </summary>
        private void DoIcon(LevelObjectModel model, LevelObject levelObject)
        {
            ActivityIconVC icon = Pool.Instantiate(PrefabsHolder.Prefabs.UI.ActivityIconVC);
            float time = _duration;
            try { time = int.Parse(model.ActiveObjectArgs.V); }
            catch { }

            StartCoroutine(icon.Activate(time, _icon, levelObject.transform));
        }
        #endregion

        #region Waterfall
        /// <summary>
        /// The editor shows clip 1. In play, clip 0 is rewound, started and stopped at once, so it
        /// becomes the current clip without playing.
        /// </summary>
        private void InitDamWaterfall(LevelObjectModel model, LevelObject levelObject)
        {
            if (LevelLoader.IsEditing)
            {
                _animation.clip = _animationClips[1];
                _animation.Rewind(_animationClips[1].name);
                _animation.Play(_animationClips[1].name);
            }
            else
            {
                _animation.clip = _animationClips[0];
                _animation.Rewind(_animationClips[0].name);
                _animation.Play(_animationClips[0].name);
                _animation.Stop(_animationClips[0].name);
            }
        }

        /// <summary>
        /// Unlike the other parsers, this one has no try: a bad argument throws, and neither the
        /// rail change nor the animation starts. The rail entries carry only coordinates; every
        /// other field keeps its default.
        /// </summary>
        private void DoDamWaterfall(LevelObjectModel model, LevelObject levelObject)
        {
            float time = float.Parse(model.ActiveObjectArgs.V, CultureInfo.InvariantCulture);
            Vector2I[] cells = LevelObjectModelUtils.GetAffectedCells(model, levelObject.Parameters, Game.Model.TerrainModel);

            SetRailsAction.RailsData[] rd = new SetRailsAction.RailsData[cells.Length];
            for (int i = 0; i < cells.Length; i++)
            {
                rd[i] = new SetRailsAction.RailsData()
                {
                    X = cells[i].X,
                    Y = cells[i].Y,
                };
            }

            StartCoroutine(DamWaterfallCoroutine(time, rd));
        }

        /// <summary>
        /// targetTime counts from activation in level time, so the 2.467 s wait is part of the
        /// delay. If the delay is shorter than that wait, clip 2 replaces clip 1 in the same frame.
        /// </summary>
        private IEnumerator DamWaterfallCoroutine(float delay, SetRailsAction.RailsData[] rd)
        {
            float targetTime = Game.Model.GeneralModel.LevelTime + delay;

            _animation.clip = _animationClips[0];
            _animation.Rewind(_animationClips[0].name);
            _animation.Play(_animationClips[0].name);

            yield return new WaitForSeconds(2.467f);

            Game.ActionSender.SendAction(new SetRailsAction()
            {
                Rails = rd,
                InitiatedByUser = false
            });

            _animation.clip = _animationClips[1];
            _animation.Rewind(_animationClips[1].name);
            _animation.Play(_animationClips[1].name);

            while (targetTime > Game.Model.GeneralModel.LevelTime)
            {
                yield return null;
            }

            _animation.clip = _animationClips[2];
            _animation.Rewind(_animationClips[2].name);
            _animation.Play(_animationClips[2].name);
        }
        #endregion

        #region Decoration

        /// <summary>
        /// In play, a pooled copy of the helper is placed with this object's position, rotation and
        /// scale, and the object itself is hidden until built.
        /// </summary>
        private void InitBuildDecoration(LevelObjectModel model, LevelObject levelObject)
        {
            if (!LevelLoader.IsEditing)
            {
                if (_helperPrefab)
                {
                    _replacerObject = Pool.Instantiate(_helperPrefab);
                    _replacerObject.transform.position = transform.position;
                    _replacerObject.transform.eulerAngles = transform.eulerAngles;
                    _replacerObject.transform.localScale = transform.localScale;
                }
                gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Shows the object again. Unless _instant is set, it drops the object 2 units and runs the
        /// replica construction with the replacement object. Otherwise it releases that object
        /// straight away.
        /// </summary>
        private void DoBuildDecoration(LevelObjectModel model, LevelObject levelObject)
        {
            gameObject.SetActive(true);
            if (!_instant)
            {
                gameObject.transform.position += Vector3.down * 2.0f;
                StartCoroutine(LevelObjectReplica.Construct(levelObject, _replacerObject, null, null));
            }
            else if (_replacerObject)
            {
                Pool.Destroy(_replacerObject);
                _replacerObject = null;
            }
        }

        #endregion

        #region DestroyObject

        /// <summary>
        /// Deletes this object's own model with force and no refund. The recalculation runs on
        /// Game.Instance, so it does not depend on this component surviving the deletion.
        /// </summary>
        private void DoDestroyObject(LevelObjectModel model, LevelObject levelObject)
        {
            Game.ActionSender.SendAction(new DeleteLevelObjectAction()
            {
                RuntimeId = model.Id.V,
                ReduceFunds = false,
                Force = true
            });

            Game.SoundSource.PlayOneShot(PrefabsHolder.Prefabs.Sound.Explosion);

            Game.Instance.StartCoroutine(RecalcElectricityDelayed());
        }

        /// <summary>
        /// Deletes every object whose SpecialObjectId matches the parsed argument. If parsing
        /// fails, the id is 0 and every object with a SpecialObjectId of 0 matches. Ids are
        /// collected first, so no deletion is sent while the dictionary is being enumerated.
        /// </summary>
        private void DoDestroyCounterObject(LevelObjectModel model, LevelObject levelObject)
        {
            int.TryParse(model.ActiveObjectArgs.V, out int specialId);

            HashSet<string> objectsId = new HashSet<string>();
            foreach (KeyValuePair<string, LevelObjectModel> levelObject1 in Game.Model.LevelObjectsModel.Objects)
            {
                if (levelObject1.Value.SpecialObjectId.V == specialId)
                {
                    objectsId.Add(levelObject1.Key);
                }
            }

            foreach (string id in objectsId)
            {
                Game.ActionSender.SendAction(new DeleteLevelObjectAction()
                {
                    RuntimeId = id,
                    ReduceFunds = false,
                    Force = true
                });
            }

            Game.Instance.StartCoroutine(RecalcElectricityDelayed());
        }

        /// <summary>
        /// Waits one real second after the deletions before recalculating which cells are powered.
        /// </summary>
        private IEnumerator RecalcElectricityDelayed()
        {
            yield return new WaitForSeconds(1.0f);
            ElectricityUpdater.RecalculateEnergized();
        }

        #endregion
    }
}
