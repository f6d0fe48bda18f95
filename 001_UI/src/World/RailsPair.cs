/*
 * Manages the rail meshes and the optional arrow on one map cell, identified by X, Y and Index.
 * Property setters only record changes and mark the cell dirty; the next Update reconciles the
 * children with the combined Mask of placed and building directions. It destroys pooled
 * RailsObject children whose mask is no longer covered, refreshes those whose building state or
 * surface heights changed, and instantiates pieces for directions not yet represented. The arrow
 * exists only when the split rail and building parts overlap and nothing is being built. Disabling
 * clears all children and the blocked flag; enabling forces a rebuild.
 */
using Client;
using Hull.Types;
using Hull.Unity.Extensions;
using Hull.Unity.Pooling;
using UnityEngine;
using Utilities;

namespace World
{
    [DisallowMultipleComponent]
    [AddComponentMenu("Train Valley 2/Rails Pair")]
    public class RailsPair : MonoBehaviour
    {
        /// <summary>
        /// Lookup tables indexed by RailsUtils.GetRailIndex: Angles gives the Y rotation in degrees
        /// applied to a created piece, and ModelIndices picks the prefab kind in CreateRails and
        /// CreateArrow (0 straight, 1 diagonal, 2 turn left, 3 turn right).
        /// </summary>
        private readonly static float[] Angles = { 270, 90, 270, 0, 0, 0, 90, 90, 180, 180, 90, 0 };
        private readonly static int[] ModelIndices = { 2, 0, 3, 3, 0, 2, 3, 2, 2, 3, 1, 1 };

        [SerializeField] private RailsObject _railsStraightPrefab;
        [SerializeField] private RailsObject _railsDiagonalPrefab;
        [SerializeField] private RailsObject _railsTurnLeftPrefab;
        [SerializeField] private RailsObject _railsTurnRightPrefab;
        [SerializeField] private RailsObject _railsStraightAltPrefab;
        [SerializeField] private RailsObject _railsDiagonalAltPrefab;
        [SerializeField] private RailsObject _railsTurnLeftAltPrefab;
        [SerializeField] private RailsObject _railsTurnRightAltPrefab;
        [SerializeField] private ArrowObject _arrowStraightPrefab;
        [SerializeField] private ArrowObject _arrowDiagonalPrefab;
        [SerializeField] private ArrowObject _arrowTurnLeftPrefab;
        [SerializeField] private ArrowObject _arrowTurnRightPrefab;

        private DirectionMask _railsMask;
        private DirectionMask _buildingMask;
        private Direction _buildingDirection;

        private Vector4I _surfaceLevels;

        private DirectionMask _arrowMask;
        private ArrowObject _arrow;
        private float _buildTime;

        private bool _isDirty;
        private bool _blocked;

        /// <summary>
        /// Index addresses GameCaches.NonSmokeCells; X and Y are the cell coordinates used by the
        /// alternate-model checker and for the arrow's Cell.
        /// </summary>
        public int Index;
        public int X;
        public int Y;

        /// <summary>
        /// Union of placed and in-progress directions; children whose mask falls outside it are
        /// removed in Update.
        /// </summary>
        public DirectionMask Mask
        {
            get { return _railsMask | _buildingMask; }
        }

        /// <summary>
        /// Each setter here and below marks the cell dirty only on a real change, so assigning the
        /// same value again costs no rebuild.
        /// </summary>
        public DirectionMask RailsMask
        {
            get { return _railsMask; }
            set
            {
                if (_railsMask != value)
                {
                    _railsMask = value;
                    _isDirty = true;
                }
            }
        }

        public DirectionMask BuildingMask
        {
            get { return _buildingMask; }
            set
            {
                if (_buildingMask != value)
                {
                    _buildingMask = value;
                    _isDirty = true;
                }
            }
        }

        public Direction BuildingDirection
        {
            get { return _buildingDirection; }
            set
            {
                if (_buildingDirection != value)
                {
                    _buildingDirection = value;
                    _isDirty = true;
                }
            }
        }

        public Vector4I SurfaceLevels
        {
            get { return _surfaceLevels; }
            set
            {
                if (_surfaceLevels != value)
                {
                    _surfaceLevels = value;
                    _isDirty = true;
                }
            }
        }

        public DirectionMask ArrowMask
        {
            get { return _arrowMask; }
            set
            {
                if (_arrowMask != value)
                {
                    _arrowMask = value;
                    _isDirty = true;
                }
            }
        }

        public float BuildTime
        {
            get { return _buildTime; }
            set
            {
                if (_buildTime != value)
                {
                    _buildTime = value;
                    _isDirty = true;
                }
            }
        }

        public bool Blocked
        {
            get { return _blocked; }
            set
            {
                if (_blocked != value)
                {
                    _blocked = value;
                    _isDirty = true;
                }
            }
        }

        private void Update()
        {
            if (_isDirty)
            {
                _isDirty = false;
                var buildingAnglesUpdate = false;
                var oldMask = new DirectionMask();
                for (int i = transform.childCount - 1; i >= 0; i--)
                {
                    var child = transform.GetChild(i).GetComponent<RailsObject>();
                    if (child)
                    {
                        // A child counts as building when every direction of its mask is in the
                        // building mask; e.g. a child N|S with building mask N|S|E is building,
                        // but with building mask N alone it is not.
                        var oldBuilding = (_buildingMask & child.Mask) == child.Mask;
                        // A child is kept only if all its directions are still in Mask; oldMask
                        // collects the directions of kept children so they are not created again
                        // below.
                        if ((child.Mask & Mask) != child.Mask)
                            Pool.Destroy(child);
                        else
                        {
                            buildingAnglesUpdate = child.SurfacePoints != _surfaceLevels;
                            oldMask |= child.Mask;
                            // Only children whose building state flipped or whose stored surface
                            // heights differ from the cell's are rebuilt.
                            if (child.Building != oldBuilding || buildingAnglesUpdate)
                            {
                                child.Building = oldBuilding;
                                child.SurfacePoints = _surfaceLevels;
                                child.BuildTime = BuildTime;
                                child.RebuildMesh();
                            }
                        }
                    }
                }

                DirectionMask oldRailsMask, oldBuildingMask;
                // Splits the combined mask into a rail part and a building part; each part becomes
                // its own piece unless kept children already cover it.
                RailsUtils.SplitMask(Mask, out oldRailsMask, out oldBuildingMask);
                // checker = X + Y*Width + Y%3. E.g. X=2, Y=1, Width=10 gives 13, which is not
                // divisible by 7, 11, 17 or 3, so alt is true and the plain prefab is used,
                // because CreateRails receives !alt. Cells flagged in NonSmokeCells always get alt
                // true.
                var checker = X + Y * Game.Model.TerrainModel.Width.V + Y % 3;
                var alt = Client.GameCaches.NonSmokeCells[Index] ||
                          ((checker % 7 != 0) &&
                           (checker % 11 != 0) &&
                           (checker % 17 != 0) &&
                           (checker % 3 != 0));
                // A part is created only when it has a direction not covered by a kept child; its
                // building flag is true when the whole part lies in the building mask.
                if (!oldRailsMask.Without(oldMask).IsEmpty)
                    CreateRails(oldRailsMask, (_buildingMask & oldRailsMask) == oldRailsMask, !alt);
                if (!oldBuildingMask.Without(oldMask).IsEmpty)
                    CreateRails(oldBuildingMask, (_buildingMask & oldBuildingMask) == oldBuildingMask, !alt);

                // The arrow needs both parts to be non-empty and overlapping, with no building in
                // progress.
                if (!oldRailsMask.IsEmpty && !oldBuildingMask.IsEmpty && !(oldRailsMask & oldBuildingMask).IsEmpty && _buildingMask.IsEmpty)
                {
                    // Recreated when it is missing, when its mask differs from ArrowMask, or when
                    // the last child checked in the loop had stale surface heights.
                    if ((_arrow == null || _arrow.Mask != _arrowMask) || buildingAnglesUpdate)
                    {
                        if (_arrow != null)
                        {
                            Pool.Destroy(_arrow);
                            _arrow = null;
                        }
                        CreateArrow(_arrowMask);
                    }

                    if (_arrow != null && _arrow.Blocked != _blocked)
                    {
                        _arrow.Blocked = _blocked;
                        _arrow.RebuildMesh();
                    }
                }
                else
                {
                    if (_arrow != null)
                    {
                        Pool.Destroy(_arrow);
                        _arrow = null;
                    }
                }
            }
        }

        /// <summary>
        /// Picks a prefab from ModelIndices and the alt flag, takes it from the pool, copies the
        /// cell's state into it, parents it without keeping its world position, builds its mesh and
        /// then sets only its Y euler angle from Angles. InvertAnimation is set when the index's
        /// animation direction differs from BuildingDirection.
        /// </summary>
        private void CreateRails(DirectionMask mask, bool building, bool alt)
        {
            var index = RailsUtils.GetRailIndex(mask);

            RailsObject prefab = null;
            switch (ModelIndices[index])
            {
                case 0:
                    prefab = alt ? _railsStraightAltPrefab : _railsStraightPrefab;
                    break;
                case 1:
                    prefab = alt ? _railsDiagonalAltPrefab : _railsDiagonalPrefab;
                    break;
                case 2:
                    prefab = alt ? _railsTurnLeftAltPrefab : _railsTurnLeftPrefab;
                    break;
                case 3:
                    prefab = alt ? _railsTurnRightAltPrefab : _railsTurnRightPrefab;
                    break;
            }

            var angle = Angles[index];
            var instance = Pool.Instantiate(prefab);
            instance.Mask = mask;
            instance.Building = building;
            instance.InvertAnimation = RailsUtils.AnimationDirections[index] != BuildingDirection;
            instance.SurfacePoints = _surfaceLevels;
            instance.BuildTime = BuildTime;
            instance.transform.SetParent(transform, false);
            instance.RebuildMesh();
            var angles = instance.transform.eulerAngles;
            angles.y = angle;
            instance.transform.eulerAngles = angles;
        }

        /// <summary>
        /// Uses the same selection and rotation as CreateRails, but with arrow prefabs and no alt
        /// variant; the result is stored in _arrow, which Update destroys and replaces.
        /// </summary>
        private void CreateArrow(DirectionMask mask)
        {
            var index = RailsUtils.GetRailIndex(mask);

            ArrowObject prefab = null;
            switch (ModelIndices[index])
            {
                case 0:
                    prefab = _arrowStraightPrefab;
                    break;
                case 1:
                    prefab = _arrowDiagonalPrefab;
                    break;
                case 2:
                    prefab = _arrowTurnLeftPrefab;
                    break;
                case 3:
                    prefab = _arrowTurnRightPrefab;
                    break;
            }

            var angle = Angles[index];
            _arrow = Pool.Instantiate(prefab);
            _arrow.Mask = mask;
            _arrow.SurfacePoints = _surfaceLevels;
            _arrow.transform.SetParent(transform, false);
            _arrow.Blocked = _blocked;
            _arrow.Cell = new Vector2I(X, Y);
            _arrow.RebuildMesh();
            var angles = _arrow.transform.eulerAngles;
            angles.y = angle;
            _arrow.transform.eulerAngles = angles;
        }

        private void OnEnable()
        {
            _isDirty = true;
        }

        /// <summary>
        /// Removes all children, including the arrow, and clears Blocked so a reused cell starts
        /// unblocked; OnEnable then marks it dirty so it rebuilds.
        /// </summary>
        private void OnDisable()
        {
            RemoveChildren();
            _blocked = false;
        }

        private void RemoveChildren()
        {
            // _arrow is parented to this transform, so only the reference is left to clear.
            transform.RemoveAllChildren();
            _arrow = null;
        }
    }
}
