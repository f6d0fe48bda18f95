/*
 * Handles pointer input on a placed level object. A left release builds a bridge or tunnel,
 * deletes the object or the rails under it in destroy mode, or otherwise switches the arrow at the
 * accurate cursor cell. Scrolls go to the camera, and in rail-building mode presses go to
 * RailsController so drawing can start over an object.
 */
using Client;
using Hull.Types;
using Replicator.Interface.Interaction;
using Shared.Actions;
using UI.ViewControllers;
using UnityEngine;
using UnityEngine.EventSystems;
using World;

namespace UI.Controllers
{
	public class LevelObjectController : MonoBehaviour, IPointerUpHandler, IScrollHandler, IPointerDownHandler
	{
		/// <summary>
		/// Read in Awake from the same GameObject; its RuntimeId keys the object's model.
		/// </summary>
		private LevelObject _levelObject;

		private void Awake()
		{
			_levelObject = GetComponent<LevelObject>();
		}

		public void OnPointerUp(PointerEventData eventData)
		{
			if (eventData.button == PointerEventData.InputButton.Left)
			{
				if (Game.Runtime.InterfaceRuntime.IsBuildingBridge || Game.Runtime.InterfaceRuntime.IsBuildingTunnel)
				{
					InterfaceVC.DelayAutoSwithModeOff();
					RailsController.BuildBridgeOrTunnel();
				}
				else if (!Client.LevelLoader.IsEditing && Game.Runtime.InterfaceRuntime.IsDestroying)
				{
					var levelObjectModel = Game.Model.LevelObjectsModel.Objects[_levelObject.RuntimeId];

					// Holding Shift removes the rails of the cell under the cursor instead of the
					// object; the cell is the floor of the hit point, e.g. (3.7, 1.2) gives (3,
					// 1).
					if (Input.GetKey(KeyCode.LeftShift) || Input.GetKey(KeyCode.RightShift))
					{
						var ray = CameraVC.Main.ScreenPointToRay(Input.mousePosition);
						if (Physics.Raycast(ray, out var hit, float.MaxValue, TerrainController.LayerMask))
						{
							var point = ray.GetPoint(hit.distance);
							TerrainController.DestroyRailsSafe(new Vector2I(Mathf.FloorToInt(point.x), Mathf.FloorToInt(point.z)));
						}
					}
					else if (!_levelObject.Parameters.IsPermanentChecked(levelObjectModel))
					{
						Game.ActionSender.SendAction(new DeleteLevelObjectAction { RuntimeId = _levelObject.RuntimeId, ReduceFunds = true });
						InterfaceVC.DelayAutoSwithModeOff();
						Client.Runtime.RailsRuntime.ShowDestroyGrid();
					}
				}
				else if (!Game.Runtime.InterfaceRuntime.IsDestroying)
				{
					// Если нажатие на стрелку.
					var cell = Game.Runtime.CursorRuntime.AccurateCursorCell;
					// Null until the cursor has reached a cell center, and after it leaves the
					// terrain.
					if (cell != null)
					{
						Game.ActionSender.SendAction(new SwitchArrowAction { CellX = cell.Value.X, CellY = cell.Value.Y });
						Game.SoundSource.PlayOneShot(PrefabsHolder.Prefabs.Sound.JunctionSwitch);
					}
				}
			}
		}

		public void OnScroll(PointerEventData eventData)
			=> CameraVC.Main.GetComponent<CameraVC>().OnScroll(eventData);

		public void OnPointerDown(PointerEventData eventData)
		{
			// Only presses are forwarded; drag and release reach RailsController through its own
			// handlers.
			if (Game.Runtime.InterfaceRuntime.IsBuildingRails)
				RailsController.Instance.OnPointerDown(eventData);
		}
	}
}
