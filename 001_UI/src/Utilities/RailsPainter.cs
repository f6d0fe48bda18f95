/*
 * Lets the player drag a rail path across the terrain grid one neighbouring cell at a time, and
 * previews it through Game.Runtime.RailsRuntime's BuildingRails, BuildingDirection and BuildTime
 * arrays. Start seeds the path, MoveTo extends, truncates or restarts it, and Finish drops it. All
 * three share _path and _availableCells, so MoveTo needs a prior Start. Each step is checked by
 * the static CanBuild, which looks at existing rails, bridges and buildable flags, and at slope
 * through CanBuildOnSurface.
 */
using System.Collections.Generic;
using Client;
using Client.Runtime.Utils;
using Hull.Extensions;
using Hull.Types;
using JetBrains.Annotations;
using Shared.Model;
using Shared.Model.Utils;
using UnityEngine;

namespace Utilities
{
    public class RailsPainter
    {
        /// <summary>
        /// Read only by Start for the first cell; MoveToOneCell passes false for every later step.
        /// </summary>
        private readonly bool _canStartBuildEverywhere;

        [CanBeNull] private static RailsPainter _painter;

        [CanBeNull] private static RailsPainter _editorPainter;

        /// <summary>
        /// Keeps one lazily created instance per flag value, so callers using the same flag share
        /// one path and one preview.
        /// </summary>
        public static RailsPainter GetPainter(bool canStartBuildEverywhere)
        {
            if (canStartBuildEverywhere)
            {
                if (_editorPainter == null)
                    _editorPainter = new RailsPainter(true);

                return _editorPainter;
            }

            if (_painter == null)
                _painter = new RailsPainter(false);

            return _painter;
        }

        /// <summary>
        /// Path cells in order from the start; each is one Direction.Delta step from the one before
        /// it.
        /// </summary>
        private readonly List<Vector2I> _path = new List<Vector2I>();
        /// <summary>
        /// Neighbours the path may enter next; Start and MoveToOneCell rebuild this list.
        /// </summary>
        private readonly List<Vector2I> _availableCells = new List<Vector2I>();

        private RailsPainter(bool canStartBuildEverywhere)
        {
            _canStartBuildEverywhere = canStartBuildEverywhere;
        }

        public IEnumerable<Vector2I> AvailableCells
        {
            get { return _availableCells; }
        }

        public int Count
        {
            get { return _path.Count; }
        }

        /// <summary>
        /// True only when the path holds at least two cells.
        /// </summary>
        public bool IsPainging
        {
            get { return _path.Count - 1 > 0; }
        }

        /// <summary>
        /// The start cell joins the path only if some neighbour passes CanBuild; otherwise both
        /// lists stay empty.
        /// </summary>
        public void Start(TVModel model, int x, int y)
        {
            Finish(model);

            var start = new Vector2I(x, y);
            foreach (var dir in Direction.All)
            {
                if (CanBuild(model, x, y, dir, _canStartBuildEverywhere))
                    _availableCells.Add(start + dir.Delta);
            }

            if (_availableCells.Count == 0)
                return;

            AddCellToPath(model, start);
        }

        public void MoveTo(TVModel model, int x, int y)
        {
            var cell = new Vector2I(x, y);
            var index = _path.IndexOf(cell);

            // Пробуем интерполировать
            if (index == -1)
            {
                if (!MoveToOneCell(model, x, y))
                {
                    // Greedy fallback: each round enters the available cell that is strictly
                    // closer to the target, by squared distance, than the path end. Example: end
                    // (2,2) and target (5,2) score 9; (3,2) scores 4 and (3,3) scores 5, so (3,2)
                    // is entered, and the loop repeats until nothing can be entered.
                    Vector2I last;
                    do
                    {
                        last = _path.Last();
                        var minDstSq = (last.X - x) * (last.X - x) + (last.Y - y) * (last.Y - y);
                        foreach (var available in _availableCells)
                        {
                            var dx1 = available.X - x;
                            var dy1 = available.Y - y;
                            var dstSq = dx1 * dx1 + dy1 * dy1;
                            if (dstSq < minDstSq)
                            {
                                last = available;
                                minDstSq = dstSq;
                            }
                        }
                    } while (MoveToOneCell(model, last.X, last.Y));

                    return;
                }
            }
            else
            {
                // Пробуем сделать шаг назад
                var prev = _path[index];
                // Hitting the start cell rebuilds the path, so its candidates again come from
                // every direction.
                if (index == 0)
                {
                    ClearPath(model);
                    Start(model, prev.X, prev.Y);
                }
                else
                {
                    // Must run before RemoveRange, since HideBuildingRails clears only cells still
                    // in _path.
                    HideBuildingRails(model.TerrainModel);
                    _path.RemoveRange(index, _path.Count - index);
                    _availableCells.Clear();
                    // prev is the first removed cell; as the sole candidate it is re-entered from
                    // the new end. Example: path A,B,C,D with the pointer on C removes C and D,
                    // then re-adds C after B with fresh candidates.
                    _availableCells.Add(prev);
                    MoveToOneCell(model, prev.X, prev.Y);
                }
            }
        }

        /// <summary>
        /// Succeeds only for an available cell whose index fits BuildingRails. The entered cell
        /// gets its merged rails plus the entry side, and the new candidates are straight ahead
        /// plus the NextCCW and NextCW turns that pass CanBuild. Candidates are cleared before the
        /// index check, so a failed check leaves none.
        /// </summary>
        private bool MoveToOneCell(TVModel model, int x, int y)
        {
            var cell = new Vector2I(x, y);
            if (_availableCells.Contains(cell))
            {
                var last = _path[_path.Count - 1];
                var dir = Direction.FromDelta(cell - last);
                var ccw = dir.NextCCW;
                var cw = dir.NextCW;

                _availableCells.Clear();

                var railsModel = model.RailsModel;
                var terrainModel = model.TerrainModel;
                var newRail = dir.Negative;
                var index = terrainModel.GetCellIndex(x, y);
                var mask = cell.GetMergedRails(railsModel, terrainModel);
                mask |= newRail;

                if (index >= 0 && index < Game.Runtime.RailsRuntime.BuildingRails.Length)
                {
                    // Provisional; AddCellToPath then redraws the whole path.
                    Game.Runtime.RailsRuntime.BuildingRails[index] = mask;

                    if (CanBuild(model, x, y, dir, false))
                        _availableCells.Add(cell + dir.Delta);
                    if (CanBuild(model, x, y, ccw, false))
                        _availableCells.Add(cell + ccw.Delta);
                    if (CanBuild(model, x, y, cw, false))
                        _availableCells.Add(cell + cw.Delta);
                    AddCellToPath(model, new Vector2I(x, y));
                    return true;
                }
            }

            return false;
        }

        public static readonly BridgePainter BridgePainter = new BridgePainter();
        public static readonly TunnelPainter TunnelPainter = new TunnelPainter();

        public void Finish(TVModel model)
        {
            ClearPath(model);
            _availableCells.Clear();
        }

        [NotNull]
        public IList<Vector2I> Path => _path;

        private void ClearPath(TVModel model)
        {
            HideBuildingRails(model.TerrainModel);
            _path.Clear();
        }

        /// <summary>
        /// Checks one segment that leaves (x,y) toward dir and enters the neighbour from its
        /// required side. Both cells must be in bounds and buildable, and their new masks must be
        /// valid and fit the slope. A bridge on either cell may only be crossed at its NextCCW4
        /// orientation.
        /// </summary>
        public static bool CanBuild(TVModel model, int x, int y, Direction dir, bool canStartEverywhere)
        {
            if (x < 0 || y < 0 || x >= model.TerrainModel.Width.V || y >= model.TerrainModel.Height.V)
                return false;

            var railsModel = model.RailsModel;
            var terrainModel = model.TerrainModel;
            var required = dir.Negative;
            var mergedRails = new Vector2I(x, y).GetMergedRails(railsModel, terrainModel);
            // With starting everywhere allowed, an empty cell counts as already holding its
            // required side, which makes newRails the straight line required | dir.
            if (mergedRails.IsEmpty)
            {
                if (canStartEverywhere)
                    mergedRails = required;
                else
                    return false;
            }

            // Example: merged N|S plus E gives N|S|E, which is neither a single rail nor a listed
            // pair, so it is refused below.
            var newRails = mergedRails | dir;

            // Нельзя строить при некорректной комбинации
            if (!RailsUtils.IsValidRail(newRails) && !RailsUtils.IsValidPair(newRails))
                return false;

            // Нельзя строить, если какая-то вершина отличается от любой другой более чем на 1
            if (!CanBuildOnSurface(model, x, y, newRails))
                return false;

            // Пытаемся обработать вторую клетку
            var delta = dir.Delta;
            var dstCell = new Vector2I(x, y);
            var srcCell = dstCell + delta;
            var indexSrc = model.TerrainModel.GetCellIndex(dstCell.X, dstCell.Y);
            var indexDst = model.TerrainModel.GetCellIndex(srcCell.X, srcCell.Y);

            // Вторая клетка должна быть внутри границ
            if (srcCell.X < 0 || srcCell.Y < 0 || srcCell.X >= model.TerrainModel.Width.V ||
                srcCell.Y >= model.TerrainModel.Height.V)
                return false;
            // Нельзя строить, если на одной из клеток не разрешено размещать
            if (GameCaches.IsNotBuildable(indexSrc) || GameCaches.IsNotBuildable(indexDst))
                return false;

            var newMergedRails = srcCell.GetMergedRails(railsModel, terrainModel);
            if (newMergedRails.IsEmpty)
                newMergedRails = dir;

            // The check below also accepts a mask that becomes a listed pair once dir is added as
            // well.
            var newRails2 = newMergedRails | required;

            // Нельзя добавлять точку, если некорректная комбинация
            if (!RailsUtils.IsValidRail(newRails2) && !RailsUtils.IsValidPair(newRails2) &&
                !RailsUtils.IsValidPair(newRails2 | dir))
                return false;
            // Refused when the neighbour already holds exactly the resulting rails while the cell
            // side is just the straight segment required | dir.
            if (newRails2 == terrainModel.GetRails(railsModel, srcCell) && newRails == (required | dir))
                return false;
            if (!CanBuildOnSurface(model, srcCell.X, srcCell.Y, newRails2))
                return false;
            if (mergedRails == newRails && newMergedRails == newRails2)
                return false; // Nothing to change

            // По мостам можно двигаться только перпендикулярно
            dstCell = new Vector2I(x, y) + delta;
            var railsB = terrainModel.GetBridgeMask(railsModel, dstCell);
            if (!railsB.IsEmpty && (required | dir) != railsB.NextCCW4)
                return false;

            dstCell = new Vector2I(x, y);
            railsB = terrainModel.GetBridgeMask(railsModel, dstCell);
            if (!railsB.IsEmpty && (required | dir) != railsB.NextCCW4)
                return false;

            if (GameCaches.CellsCount != 0 &&
                (GameCaches.IsNotBuildable(indexSrc) || GameCaches.IsNotBuildable(indexDst)))
                return false;

            return true;
        }

        /// <summary>
        /// A corner-level spread above 1 fails and a flat cell passes. With a spread of 1, only the
        /// four straight rails can pass, each under its own corner-equality rule. Example: levels
        /// (0,0,1,1) pass N|S (X==Y, Z==W) but fail E|W (X!=Z).
        /// </summary>
        public static bool CanBuildOnSurface(TVModel model, int x, int y, DirectionMask mask)
        {
            var surfaceLevels = model.TerrainModel.GetSurfaceLevels(new Vector2I(x, y));
            var min = Mathf.Min(surfaceLevels.X, surfaceLevels.Y, surfaceLevels.Z, surfaceLevels.W);
            var max = Mathf.Max(surfaceLevels.X, surfaceLevels.Y, surfaceLevels.Z, surfaceLevels.W);
            var delta = max - min;

            if (delta > 1)
                return false;
            if (delta == 0)
                return true;

            if (!RailsUtils.IsValidRail(mask))
                return false;

            if (mask == (Direction.N | Direction.S))
                return surfaceLevels.X == surfaceLevels.Y && surfaceLevels.Z == surfaceLevels.W;
            if (mask == (Direction.E | Direction.W))
                return surfaceLevels.X == surfaceLevels.Z && surfaceLevels.Y == surfaceLevels.W;
            if (mask == (Direction.NE | Direction.SW))
                return surfaceLevels.Y == surfaceLevels.Z;
            if (mask == (Direction.NW | Direction.SE))
                return surfaceLevels.X == surfaceLevels.W;

            return false;
        }

        private void AddCellToPath(TVModel model, Vector2I cell)
        {
            _path.Add(cell);
            ShowBuildingRails(model);
        }

        /// <summary>
        /// Resets only BuildingRails; BuildingDirection and BuildTime keep their values.
        /// </summary>
        private void HideBuildingRails(TerrainModel terrainModel)
        {
            foreach (var point in _path)
            {
                var index = terrainModel.GetCellIndex(point.X, point.Y);
                Game.Runtime.RailsRuntime.BuildingRails[index] = default(DirectionMask);
            }
        }

        /// <summary>
        /// Carries curdir, the side facing the previous cell, and nextdir, the side facing the
        /// next. The last cell turns toward the first existing rail direction that forms a valid
        /// rail with curdir, and otherwise runs straight. The first cell likewise picks an existing
        /// rail that fits nextdir for its back side, and otherwise uses the opposite of nextdir.
        /// </summary>
        private void ShowBuildingRails(TVModel model)
        {
            var railsModel = model.RailsModel;
            var terrainModel = model.TerrainModel;

            var curdir = Direction.Invalid;
            for (int i = 0; i < _path.Count; i++)
            {
                var point = _path[i];
                Direction nextdir;
                if (i == _path.Count - 1)
                {
                    nextdir = curdir.Negative;
                    var rails = terrainModel.GetRails(railsModel, point);
                    while (!rails.IsEmpty)
                    {
                        var dir = rails.FirstDirection;
                        rails = rails.Without(dir);
                        if (RailsUtils.IsValidRail(dir | curdir))
                        {
                            nextdir = dir;
                            break;
                        }
                    }
                }
                else
                    nextdir = Direction.FromDelta(_path[i + 1] - point);

                if (curdir == Direction.Invalid)
                {
                    curdir = nextdir.Negative;
                    var rails = terrainModel.GetRails(railsModel, point);
                    while (!rails.IsEmpty)
                    {
                        var dir = rails.FirstDirection;
                        rails = rails.Without(dir);
                        if (RailsUtils.IsValidRail(dir | nextdir))
                        {
                            curdir = dir;
                            break;
                        }
                    }
                }

                if (curdir != Direction.Invalid && nextdir != Direction.Invalid)
                {
                    var index = terrainModel.GetCellIndex(point.X, point.Y);
                    Game.Runtime.RailsRuntime.BuildingRails[index] = curdir | nextdir;
                    Game.Runtime.RailsRuntime.BuildingDirection[index] = nextdir;
                    // Each redraw restamps every path cell with the same time.
                    Game.Runtime.RailsRuntime.BuildTime[index] = Time.timeSinceLevelLoad;
                }

                // The following cell's back side faces this one.
                curdir = nextdir.Negative;
            }
        }
    }
}
