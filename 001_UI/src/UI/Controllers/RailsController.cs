/*
 * Drives rail-path painting during play (not in the level editor), along with previewing and
 * building bridges and tunnels. A pointer press goes through the base handler and then takes a
 * snapshot of the cell highlights. Update, on the Instance only, extends the path every frame,
 * accepts it on left release and cancels it on a short right click. OriginalHilights and
 * AvailableCells are static, so the snapshot is shared by every instance; UpdateAvailableCells
 * uses them to restore the cells it last marked before the base class marks new ones. Handlers on
 * the interface and cursor runtimes cancel or re-plan bridge and tunnel previews. Accepting a path
 * compares its price with the money held, charges it and deletes non-bridge objects on the path.
 */
using System;
using System.Collections.Generic;
using Client;
using Client.Runtime;
using Client.Runtime.Utils;
using Hull.Extensions;
using Hull.Types;
using Replicator.Interface.Interaction;
using Shared.Actions;
using Shared.Actions.LevelEditor;
using Shared.Model;
using Shared.Model.Utils;
using Server;
using UI.Gamepad;
using UI.ViewControllers;
using UI.Views;
using UnityEngine;
using UnityEngine.EventSystems;
using Utilities;

namespace UI.Controllers
{
  public class RailsController : AbstractRailsController
  {

    /// <summary>
    /// Copy of every cell's highlight, indexed by cell index, taken when painting begins;
    /// UpdateAvailableCells reads entries from it by cell index.
    /// </summary>
    private static readonly List<RailsRuntime.CellHilight> OriginalHilights = new List<RailsRuntime.CellHilight>();
    /// <summary>
    /// Cells marked available by the previous update; their highlights are reset from
    /// OriginalHilights before the next set is applied.
    /// </summary>
    private static readonly List<Vector2I> AvailableCells = new List<Vector2I>();

    /// <summary>
    /// Set in Awake, so the last instance to wake wins; only that instance runs the painting logic
    /// in Update.
    /// </summary>
    public static RailsController Instance { get; private set; }

    /// <summary>
    /// Where the right button went down, compared on release to tell a click from a drag.
    /// </summary>
    private Vector3 _rightMouseButtonDownPosition;

    private void Awake()
    {
      Instance = this;
    }

    protected override RailsPainter RailsPainter
    {
      get { return RailsPainter.GetPainter(false); }
    }

    protected override bool IsActive
    {
      get { return !LevelLoader.IsEditing && Game.Runtime.InterfaceRuntime.IsBuildingRails; }
    }

    protected override bool ShouldDelete
    {
      get { return false; }
    }

    public bool CanCancel
    {
      get { return Game.Runtime.InterfaceRuntime.IsBuildingRails && RailsPainter.Count > 0; }
    }

    public override void OnPointerDown(PointerEventData eventData)
    {
      base.OnPointerDown(eventData);
      // Runs after the base handler, so the Count check in SnapshotHilights sees the painter as
      // the press left it.
      SnapshotHilights();
    }

    /// <summary>
    /// Starts a path on a cell chosen with the gamepad, as a left press on it does.
    /// </summary>
    public void StartPainting(Vector2I cell)
    {
      RailsPainter.Start(Game.Model, cell.X, cell.Y);
      UpdateAvailableCells();
      SnapshotHilights();
    }

    private void SnapshotHilights()
    {
      // An empty painter takes no snapshot, so the lists keep their previous contents.
      if (RailsPainter.Count > 0)
      {
        RailsRuntime.ShowBuildingGrid(true);
        // Highlights are captured before UpdateAvailableCells runs, so later restores return cells
        // to this state.
        OriginalHilights.Clear();
        OriginalHilights.AddRange(Game.Runtime.RailsRuntime.CellHilights);
        AvailableCells.Clear();
        AvailableCells.AddRange(RailsPainter.AvailableCells);
        UpdateAvailableCells();
      }
    }

    /// <summary>
    /// Left empty: the release is handled by polling in Update through AcceptPainting.
    /// </summary>
    public override void OnPointerUp(PointerEventData eventData)
    {
    }

    /// <summary>
    /// Count of enabled instances, shared by all of them; the handlers are added only when the
    /// count rises from zero.
    /// </summary>
    private static int _subscribed;

    private void OnEnable()
    {
      if (_subscribed == 0)
      {
        Game.Runtime.InterfaceRuntime.Changed += OnInterfaceRuntimeChange;
        Game.Runtime.CursorRuntime.Changed += OnCursorRuntimeChange;
      }
      _subscribed++;
    }

    private void OnDisable()
    {
      // Unsubscribing is skipped when Game no longer exists, but the count is still lowered.
      if (Game.Instantinated)
      {
        Game.Runtime.InterfaceRuntime.Changed -= OnInterfaceRuntimeChange;
        Game.Runtime.CursorRuntime.Changed -= OnCursorRuntimeChange;
      }
      _subscribed--;
    }

    private void OnInterfaceRuntimeChange()
    {
      // Leaving bridge mode drops any planned bridge; available cells are recomputed only when
      // CancelBridge returns true.
      if (!Game.Runtime.InterfaceRuntime.IsBuildingBridge && RailsPainter.BridgePainter.CancelBridge())
      {
        UpdateAvailableCells();
      }
      // The tunnel painter is also a BridgePainter, so it uses the same CancelBridge call.
      if (!Game.Runtime.InterfaceRuntime.IsBuildingTunnel && RailsPainter.TunnelPainter.CancelBridge())
      {
        UpdateAvailableCells();
      }
    }

    private void OnCursorRuntimeChange()
    {
      bool building = Game.Runtime.InterfaceRuntime.IsBuildingBridge;
      // A preview is only re-planned in bridge or tunnel mode, outside the editor, when the
      // accurate cursor cell has changed and has a value.
      if (!building && !Game.Runtime.InterfaceRuntime.IsBuildingTunnel) return;
      if (LevelLoader.IsEditing) return;
      if (!Game.Runtime.CursorRuntime.AccurateCursorCellChanged) return;
      if (!Game.Runtime.CursorRuntime.AccurateCursorCell.HasValue) return;
      // Each kind has its own cached set of start cells. Over a valid start a structure is
      // planned; anywhere else the preview is cleared, and the path and price are republished.
      HashSet<int> validCellIndices = building ? GameCaches.BridgeStartCellIndices : GameCaches.TunnelStartCellIndices;
      BridgePainter painter = building ? RailsPainter.BridgePainter : RailsPainter.TunnelPainter;
      var cell = Game.Runtime.CursorRuntime.AccurateCursorCell.Value;
      var cellIndex = TerrainModelUtils.GetCellIndex(Game.Model.TerrainModel, cell);
      if (validCellIndices.Contains(cellIndex))
      {
        // The second argument means tunnel, so !building selects the tunnel when bridge mode is
        // off.
        PlanBridge(cell, !building);
      }
      else
      {
        painter.CancelBridge();
        Game.Runtime.RailsRuntime.CurrentPath = painter.Path;
        RailsRuntimeUtils.UpdateBuildPrice();
        Game.Runtime.RailsRuntime.NotifyChanged();
      }
    }

    /// <summary>
    /// Plans a bridge or tunnel from cell using the prefab named by the model's BridgeId or
    /// TunnelId, then publishes the planned path as the current path and recomputes its price.
    /// </summary>
    public static void PlanBridge(Vector2I cell, bool tunnel)
    {
      var bridgePainter = tunnel ? RailsPainter.TunnelPainter : RailsPainter.BridgePainter;
      string bridgeId = tunnel ? Game.Model.GeneralModel.TunnelId.V : Game.Model.GeneralModel.BridgeId.V;
      bridgePainter.PlanBridge(Game.Model, PrefabsHolder.Prefabs.FindBridgeObject(bridgeId, tunnel), cell);
      Game.Runtime.RailsRuntime.CurrentPath = bridgePainter.Path;
      RailsRuntimeUtils.UpdateBuildPrice();
      Game.Runtime.RailsRuntime.NotifyChanged();
    }

    public override void UpdateAvailableCells()
    {
      RailsRuntime railsRuntime = Game.Runtime.RailsRuntime;
      TerrainModel terrainModel = Game.Model.TerrainModel;

      // Each cell marked last time gets its snapshotted highlight back before the base class marks
      // the new set.
      foreach (var cell in AvailableCells)
      {
        int cellIndex = terrainModel.GetCellIndex(cell.X, cell.Y);
        railsRuntime.CellHilights[cellIndex] = OriginalHilights[cellIndex];
      }

      RailsRuntimeUtils.UpdateBuildPrice();

      base.UpdateAvailableCells();
      AvailableCells.Clear();
      // Stored so the next call knows which cells to restore.
      AvailableCells.AddRange(RailsPainter.AvailableCells);

      // The gamepad targets are rebuilt from scratch, one RailsPathSelectable for each available
      // cell.
      if (GamepadInfo.IsAlive)
      {
        GamepadController.ClearSelectables(GamepadController.SelectionMode.RailPathPoint);
        foreach (var cell in AvailableCells)
        {
          GamepadController.RegisterSelectable(GamepadController.SelectionMode.RailPathPoint, new RailsPathSelectable(cell), false);
        }
      }
    }

    /// <summary>
    /// Builds the previewed bridge or tunnel; does nothing when there is no path. If money covers
    /// the price, it charges the player, deletes the non-bridge objects in the way and stores the
    /// accepted start cells. It then leaves both modes and refreshes the path and price. Otherwise
    /// it shows the not-enough-money feedback.
    /// </summary>
    public static void BuildBridgeOrTunnel()
    {
      IEnumerable<Vector2I> path = Game.Runtime.RailsRuntime.CurrentPath;
      if (path == null || path.Count() <= 0) return;

      int destactionPrice = RailsRuntimeUtils.CurrentRailsDestructionsPrice;
      int finalPrice = RailsRuntimeUtils.CurrentBuildingPrice;
      if (finalPrice <= Game.Model.GeneralModel.Money)
      {
        // The destruction price is added back: a build price of 500 with 40 for destruction
        // changes funds by -460.
        MoneyUtils.ChangeFunds(-finalPrice + destactionPrice, GameRailsPainerVC.PricePanelPosition);
        // Two cells are left out of the reported count, so a 7-cell path reports RailsCount 5.
        Game.ActionSender.SendAction(new BridgeBuiltAction { RailsCount = path.Count() - 2 });
        if (Game.Runtime.InterfaceRuntime.IsBuildingTunnel)
        {
          int count = path.Count();
          // A tunnel keeps only its first two and last two cells, so with 8 cells indices 0, 1, 6
          // and 7 are checked for objects to delete.
          path = path.Filter((cell, i) => i == 0 || i == 1 || i == count - 1 || i == count - 2);
        }
        foreach (var obj in Game.Model.GetObjectsOnCells(Game.Controller, path))
        {
          if (!obj.GetParameters(Game.Controller).IsBridge)
          {
            Game.ActionSender.SendAction(new DeleteLevelObjectAction { RuntimeId = obj.Id.V, ReduceFunds = true });
          }
        }
        int[] cellIndices;
        // The choice of painter must come before the flags are cleared below.
        if (Game.Runtime.InterfaceRuntime.IsBuildingBridge)
        {
          cellIndices = RailsPainter.BridgePainter.AcceptBridge();
        }
        else
        {
          cellIndices = RailsPainter.TunnelPainter.AcceptBridge();
        }
        Game.Runtime.InterfaceRuntime.IsBuildingBridge = false;
        Game.Runtime.InterfaceRuntime.IsBuildingTunnel = false;
        Game.Runtime.InterfaceRuntime.NotifyChanged();
        RailsRuntime.ClearHighlights();
        Game.Runtime.RailsRuntime.CurrentPath = Game.Runtime.InterfaceRuntime.IsBuildingBridge ? RailsPainter.BridgePainter.Path : RailsPainter.TunnelPainter.Path;
        RailsRuntimeUtils.UpdateBuildPrice();
        Game.Runtime.RailsRuntime.NotifyChanged();
        foreach (var cellIndex in cellIndices)
        {
          // Records the accepted start cells in the placed bridge-or-tunnel set.
          GameCaches.PlacedBridgeOrTunnelStartCellIndices.Add(cellIndex);
        }
      }
      else
      {
        MoneyUtils.NotEnoughMoney(GameRailsPainerVC.PricePanelPosition);
      }
    }

    /// <summary>
    /// Left empty: Update calls base.OnDrag(null) every frame instead.
    /// </summary>
    public override void OnDrag(PointerEventData eventData)
    {
    }

    private void Update()
    {
      if (this == Instance)
      {
        // Extends the path every frame with no event data.
        base.OnDrag(null);
        if (Input.GetMouseButtonUp(0))
        {
          AcceptPainting();
          return;
        }
        
        if (Input.GetMouseButtonDown(1))
        {
          _rightMouseButtonDownPosition = Input.mousePosition;
          return;
        }

        if (Input.GetMouseButtonUp(1))
        {
          // A right release within 10 pixels of the press (squared distance under 100) counts as a
          // click and cancels; a longer drag leaves the path alone.
          if ((Input.mousePosition - _rightMouseButtonDownPosition).sqrMagnitude < 10 * 10)
          {
            CancelPainting();
          }
        }
      }
    }

    /// <summary>
    /// In rail mode only, discards the path, runs the base release, refreshes the price and hides
    /// the building grid.
    /// </summary>
    public void CancelPainting()
    {
      if (Game.Runtime.InterfaceRuntime.IsBuildingRails)
      {
        RailsPainter.Finish(Game.Model);

        base.OnPointerUp(null);

        RailsRuntimeUtils.UpdateBuildPrice();
        InterfaceVC.DelayAutoSwithModeOff();
        RailsRuntime.ShowBuildingGrid(false);
      }
    }

    public void AcceptPainting()
    {
      // Plain rail acceptance applies only outside bridge and tunnel modes while the painter
      // reports painting.
      if (!Game.Runtime.InterfaceRuntime.IsBuildingBridge && !Game.Runtime.InterfaceRuntime.IsBuildingTunnel && RailsPainter.IsPainging)
      {
        InterfaceVC.DelayAutoSwithModeOff();
        int destactionPrice = RailsRuntimeUtils.CurrentRailsDestructionsPrice;
        int finalPrice = RailsRuntimeUtils.CurrentBuildingPrice;
        if (finalPrice <= Game.Model.GeneralModel.Money)
        {
          // A free path leaves funds unchanged.
          if (finalPrice > 0)
          {
            MoneyUtils.ChangeFunds(-finalPrice + destactionPrice, GameRailsPainerVC.PricePanelPosition);
          }
          foreach (var obj in Game.Model.GetObjectsOnCells(Game.Controller, Game.Runtime.RailsRuntime.CurrentPath))
          {
            if (!obj.GetParameters(Game.Controller).IsBridge)
            {
              Game.ActionSender.SendAction(new DeleteLevelObjectAction { RuntimeId = obj.Id.V, ReduceFunds = true });
            }
          }
          // Adds the length of the accepted path to the track-tile statistic.
          UserStat.Add(UserStat.Stat.TrackTiles, Game.Runtime.RailsRuntime.CurrentPath.Count());
        }
        else
        {
          // When money is short the path is finished and the price recomputed before the base
          // release runs.
          MoneyUtils.NotEnoughMoney(GameRailsPainerVC.PricePanelPosition);
          RailsPainter.Finish(Game.Model);
          RailsRuntimeUtils.UpdateBuildPrice();
        }

        base.OnPointerUp(null);

        RailsRuntime.ShowBuildingGrid(false);
        InterfaceVC.DelayAutoSwithModeOff();
      }

      // Runs whether or not the block above did; any cells still in the painter are discarded and
      // the grid is hidden.
      if (RailsPainter.Count > 0)
      {
        RailsPainter.Finish(Game.Model);
        RailsRuntimeUtils.UpdateBuildPrice();
        RailsRuntime.ShowBuildingGrid(false);
        InterfaceVC.DelayAutoSwithModeOff();
      }
    }

  }
}
