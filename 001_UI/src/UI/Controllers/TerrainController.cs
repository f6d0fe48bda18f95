/*
 * Handles pointer input on the terrain mesh. On a left release the mouse ray is cast against the
 * object's own MeshCollider and the hit is floored to a grid cell. In destroy mode the rails on
 * that cell are removed. Otherwise a junction that is a valid pair and not blocked is switched.
 * Failing that, a pending bridge or tunnel is built when one of those modes is on. Scrolling is
 * passed to the camera. The layer index and mask are looked up once and cached.
 */
using System.Collections.Generic;
using Client;
using Client.Runtime.Utils;
using Hull.Types;
using Shared.Actions;
using Shared.Model.Utils;
using UI.ViewControllers;
using UnityEngine;
using UnityEngine.EventSystems;

namespace UI.Controllers
{

  [RequireComponent(typeof (MeshCollider))]
  public class TerrainController : MonoBehaviour, IScrollHandler, IPointerUpHandler
  {

    #region Properties [2]

    public static int Layer
    {
      get
      {
        // -1 marks "not yet looked up"; the first read resolves the value and later reads reuse
        // it.
        if (_layer == -1)
        {
          _layer = UnityEngine.LayerMask.NameToLayer("Terrain");
        }
        return _layer;
      }
    }

    public static int LayerMask
    {
      get
      {
        if (_layerMask == -1)
        {
          _layerMask = UnityEngine.LayerMask.GetMask("Terrain");
        }
        return _layerMask;
      }
    }

    #endregion Properties [2]

    #region Methods [4]

    private static int _layer = -1;
    private static int _layerMask = -1;

    private Collider _collider;

    private void Awake()
    {
      // Puts this object on the Terrain layer that Layer and LayerMask refer to.
      gameObject.layer = Layer;
      _collider = GetComponent<MeshCollider>();
    }

    public void OnPointerUp(PointerEventData eventData)
    {
      if (eventData.button == PointerEventData.InputButton.Left)
      {
        var ray = CameraVC.Main.ScreenPointToRay(Input.mousePosition);

        RaycastHit hit;
        // The ray is tested only against this collider, so other objects in between do not stop
        // the hit.
        if (_collider.Raycast(ray, out hit, float.MaxValue))
        {
          Vector3 point = ray.GetPoint(hit.distance);
          // The cell comes from the floor of world x and z: a hit at (3.7, y, 5.2) gives cell (3,
          // 5).
          var cell = new Vector2I(Mathf.FloorToInt(point.x), Mathf.FloorToInt(point.z));
          if (Game.Runtime.InterfaceRuntime.IsDestroying && !LevelLoader.IsEditing)
          {
            DestroyRailsSafe(cell);
          }
          else
          {
              int cellIndex = Game.Model.TerrainModel.GetCellIndex(cell.X, cell.Y);
              // Switching needs a rails mask that is a valid pair and a cell that is not in
              // BlockedCells.
              if (Utilities.RailsUtils.IsValidPair(RailsModelUtils.GetRails(Game.Model.TerrainModel, Game.Model.RailsModel, cell)) && !Game.Model.RailsModel.BlockedCells.Contains(cellIndex))
              {
                  Game.ActionSender.SendAction(new SwitchArrowAction { CellX = cell.X, CellY = cell.Y });
                  Game.SoundSource.PlayOneShot(PrefabsHolder.Prefabs.Sound.JunctionSwitch);
              }
              else
          {
              if (Game.Runtime.InterfaceRuntime.IsBuildingBridge || Game.Runtime.InterfaceRuntime.IsBuildingTunnel)
          {
            InterfaceVC.DelayAutoSwithModeOff();
            RailsController.BuildBridgeOrTunnel();
          }
        }
      }
        }
      }
    }

    /// <summary>
    /// Removes the rails on cell with one SetRailsAction. The cell is set to its undeletable mask.
    /// Each neighbour it connects to loses its link back when that neighbour is a valid pair and
    /// what remains is still a valid rail. The refund is paid only when nothing on the cell is
    /// undeletable.
    /// </summary>
    public static void DestroyRailsSafe(Vector2I cell)
    {
      DirectionMask rails = RailsModelUtils.GetRails(Game.Model.TerrainModel, Game.Model.RailsModel, cell);
      if (Utilities.RailsUtils.IsValidRail(rails) || Utilities.RailsUtils.IsValidPair(rails))
      {
        List<SetRailsAction.RailsData> railsData = new List<SetRailsAction.RailsData>();

        var undeletableMask = RailsModelUtils.GetUndeletable(Game.Model.TerrainModel, Game.Model.RailsModel, cell);
        if (undeletableMask.IsEmpty)
        {
          Utilities.MoneyUtils.ChangeFunds(Game.Settings.RailsRefund, TerrainModelUtils.GetCellCenter(Game.Model.TerrainModel, cell.X, cell.Y));
        }

        railsData.Add(new SetRailsAction.RailsData { RailsMask = undeletableMask, X = cell.X, Y = cell.Y });
        // Each pass takes one direction off the mask, so the loop visits every connection once.
        while (!rails.IsEmpty)
        {
          Direction direction = rails.FirstDirection;
          rails = rails.Without(direction);
          var anotherCell = cell + direction.Delta;

          // The neighbour's link back to this cell points the opposite way.
          direction = direction.Negative;
          var anotherRails = RailsModelUtils.GetRails(Game.Model.TerrainModel, Game.Model.RailsModel, anotherCell);
          // Any other neighbour is left as it is, and the neighbour also stays unchanged if
          // removing the link would not leave a valid rail.
          if (anotherRails.Contains(direction) && Utilities.RailsUtils.IsValidPair(anotherRails))
          {
            DirectionMask newRails = anotherRails.Without(direction);
            if (Utilities.RailsUtils.IsValidRail(newRails))
            {
              railsData.Add(new SetRailsAction.RailsData { RailsMask = newRails, X = anotherCell.X, Y = anotherCell.Y });
            }
          }
        }
        Game.ActionSender.SendAction(new SetRailsAction { Rails = railsData.ToArray(), InitiatedByUser = true });
        Game.Runtime.InterfaceRuntime.NotifyChanged();
      }
    }

    public void OnScroll(PointerEventData eventData)
    {
      CameraVC.Main.GetComponent<CameraVC>().OnScroll(eventData);
    }

    #endregion Methods [4]

  }

}
