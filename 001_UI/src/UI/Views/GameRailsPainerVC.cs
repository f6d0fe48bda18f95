/*
 * Shows a floating price label for rail work. While enabled it listens to RailsRuntime and
 * CursorRuntime changes: rail changes show the current building price when positive, and cursor
 * moves in destroy mode show the net cost of clearing the hovered cell. The label stays hidden
 * while the level editor is editing, and each update places it at the world point from
 * PricePanelPosition projected to the screen.
 */
using System.Collections.Generic;
using Client;
using Client.Runtime;
using Client.Runtime.Utils;
using Hull.Extensions;
using Hull.Types;
using Shared.Model;
using Shared.Model.Utils;
using UI.ViewControllers;
using Utilities;
using UnityEngine;
using UnityEngine.UI;

namespace UI.Views
{
	public class GameRailsPainerVC : MonoBehaviour
	{
		[SerializeField]
		private GameObject _labelPanel;

		[SerializeField]
		private Text _value;

		#region MonoBehaviour
		private void OnEnable()
		{
			Game.Runtime.RailsRuntime	.Changed	+= OnRailsRuntimeChange;
			Game.Runtime.CursorRuntime	.Changed	+= OnCursorRuntimeChange;
			// Starts hidden on every enable until a change event shows it.
			_labelPanel.SetActive(false);
		}

		private void OnDisable()
		{
			Game.Runtime.RailsRuntime	.Changed	-= OnRailsRuntimeChange;
			Game.Runtime.CursorRuntime	.Changed	-= OnCursorRuntimeChange;
		}
		#endregion

		private void OnCursorRuntimeChange()
		{
			int price = 0;
			// Only destroy mode with a changed cursor cell is handled; other cursor changes leave
			// the label as it is.
			if(Game.Runtime.InterfaceRuntime.IsDestroying && Game.Runtime.CursorRuntime.AccurateCursorCellChanged)
			{
				bool showPanel = !LevelLoader.IsEditing;
				if(showPanel)
				{
					if(Game.Runtime.CursorRuntime.AccurateCursorCell != null)
					{
						price = GetCellClearPrice(
							false,
							Game.Runtime.CursorRuntime.AccurateCursorCell.Value
						);
					}
					// Only a zero net price hides the label; a refund larger than the fees, e.g.
					// price -10, still shows.
					showPanel = price != 0;
				}

				// With no cursor cell the label is hidden, whether editing or not.
				if(Game.Runtime.CursorRuntime.AccurateCursorCell != null)
				{
					ShowPanel(showPanel, price, PricePanelPosition);
				}
				else
				{
					ShowPanel(false, 0, Vector3.zero);
				}
			}
		}

		private void OnRailsRuntimeChange()
		{
			int price = 0;
			bool showPanel = !LevelLoader.IsEditing;
			if(showPanel)
			{
				price = RailsRuntimeUtils.CurrentBuildingPrice;
				showPanel = price > 0;
			}
			ShowPanel(showPanel, price, PricePanelPosition);
		}

		public void ShowPanel(bool showPanel, int price, Vector3 pricePanelPosition)
		{
			if(showPanel)
			{
				if(!_labelPanel.activeSelf)
				{
					_labelPanel.SetActive(true);
				}
				// The price is a cost, so it is negated for display: cost 50 shows as -50, and
				// price -10 (a refund) shows as +10.
				_value.text = MoneyUtils.FormatCurrency(-price, true);
				_labelPanel.transform.position = CameraVC.Main.WorldToScreenPoint(pricePanelPosition);
			}
			else
			{
				if(_labelPanel.activeSelf)
				{
					_labelPanel.SetActive(false);
				}
			}
		}

		/// <summary>
		/// Returns the centre of the last path cell; for bridges and tunnels it returns the
		/// midpoint of the first and last cells lifted by 0.5, e.g. (0,0,0) and (4,0,2) give
		/// (2,0.5,1). With no path it returns the cursor cell's centre, and with neither it returns
		/// (-1000,0,-1000).
		/// </summary>
		public static Vector3 PricePanelPosition
		{
			get
			{
				Vector3 position = new Vector3(-1000, 0, -1000);

				if(Game.Runtime.RailsRuntime.CurrentPath == null || Game.Runtime.RailsRuntime.CurrentPath.Count() == 0)
				{
					if(Game.Runtime.CursorRuntime.AccurateCursorCell != null)
					{
						Vector2I cursorCell = Game.Runtime.CursorRuntime.AccurateCursorCell.Value;
						position = TerrainModelUtils.GetCellCenter(Game.Model.TerrainModel, cursorCell.X, cursorCell.Y);
					}
				}
				else
				{
					Vector2I currentPathElementLast = Game.Runtime.RailsRuntime.CurrentPath.Last();
					position = TerrainModelUtils.GetCellCenter(Game.Model.TerrainModel, currentPathElementLast.X, currentPathElementLast.Y);

					if(Game.Runtime.InterfaceRuntime.IsBuildingBridge || Game.Runtime.InterfaceRuntime.IsBuildingTunnel)
					{
						Vector2I currentPathElementFirst = Game.Runtime.RailsRuntime.CurrentPath.First();
						position += TerrainModelUtils.GetCellCenter(Game.Model.TerrainModel, currentPathElementFirst.X, currentPathElementFirst.Y);
						position *= 0.5f;
						position += Vector3.up * 0.5f;
					}
				}

				return position;
			}
		}

		/// <summary>
		/// Net cost of clearing a cell: rails there subtract Game.Settings.RailsRefund once, then
		/// the destroy fees of non-permanent objects are added; e.g. refund 10 and one object fee
		/// 25 give 15.
		/// </summary>
		public static int GetCellClearPrice(bool wholeCell, Vector2I cell)
		{
			int price = 0;

			DirectionMask rails = RailsModelUtils.GetRails(Game.Model.TerrainModel, Game.Model.RailsModel, cell);
			if(!rails.IsEmpty)
			{
				DirectionMask undeletable = DirectionMask.Empty;

				DirectionMask directed = RailsModelUtils.GetBridgeMask(Game.Model.TerrainModel, Game.Model.RailsModel, cell);
				DirectionMask directedTunnel = RailsModelUtils.GetTunnelMask(Game.Model.TerrainModel, Game.Model.RailsModel, cell);
				// Undeletable rail directions are only looked up when the cell has no bridge or
				// tunnel mask, so bridge and tunnel rails always earn the refund.
				if(directed.IsEmpty && directedTunnel.IsEmpty)
				{
					undeletable = RailsModelUtils.GetUndeletable(Game.Model.TerrainModel, Game.Model.RailsModel, cell);
				}

				if(undeletable.IsEmpty)
				{
					price -= Game.Settings.RailsRefund;
				}
			}

			// wholeCell sums every object on the cell; otherwise only the object hit by a raycast
			// from the mouse counts.
			if(wholeCell)
			{
				HashSet<int> countedLinkIds = new HashSet<int>();
				foreach(LevelObjectModel objectModel in LevelObjectModelUtils.GetObjectsOnCell(Game.Model, Game.Controller, cell))
				{
					LevelObjectParameters objectParameters = objectModel.GetParameters(Game.Controller);

					if(objectParameters.IsPermanentChecked(objectModel))
					{
						continue;
					}

					// A positive LinkedObjectsId charges the fees of every object in the level
					// with that id, not just those on the cell.
					int objectLinkedObjectsId = objectModel.LinkedObjectsId.V;
					if(objectLinkedObjectsId > 0)
					{
						if(!countedLinkIds.Add(objectLinkedObjectsId))
						{
							continue;
						}
						foreach(KeyValuePair<string, LevelObjectModel> pair in Game.Model.LevelObjectsModel.Objects)
						{
							if(pair.Value.LinkedObjectsId.V == objectLinkedObjectsId)
							{
								objectParameters = pair.Value.GetParameters(Game.Controller);
								price += objectParameters.DestroyFeeChecked(pair.Value);
							}
						}
						// Each linked group is added once per cell, however many of its objects
						// lie on it.
						continue;
					}

					price += objectParameters.DestroyFeeChecked(objectModel);
				}
			}
			else
			{
				RaycastHit hit;
				if(Physics.Raycast(CameraVC.Main.ScreenPointToRay(Input.mousePosition), out hit, float.MaxValue))
				{
					World.LevelObject levelObject = hit.collider.GetComponent<World.LevelObject>();
					if(levelObject && !string.IsNullOrEmpty(levelObject.RuntimeId))
					{
						LevelObjectModel levelObjectModel = Game.Model.LevelObjectsModel.Objects[levelObject.RuntimeId];
						LevelObjectParameters levelObjectParameters = levelObjectModel.GetParameters(Game.Controller);
						if(!levelObjectParameters.IsPermanentChecked(levelObjectModel))
						{
							int objectLinkedObjectsId = levelObjectModel.LinkedObjectsId.V;
							if(objectLinkedObjectsId > 0)
							{
								foreach(KeyValuePair<string, LevelObjectModel> pair in Game.Model.LevelObjectsModel.Objects)
								{
									if(pair.Value.LinkedObjectsId.V == objectLinkedObjectsId)
									{
										levelObjectParameters = pair.Value.GetParameters(Game.Controller);
										price += levelObjectParameters.DestroyFeeChecked(pair.Value);
									}
								}
							}
							else
							{
								price += levelObjectParameters.DestroyFeeChecked(levelObjectModel);
							}
						}
					}
				}
			}

			return price;
		}
	}
}
