/*
 * Turns left-button press, drag and release into rail editing for a subclass that supplies the
 * RailsPainter and the active and delete flags. A press either sends a rails-clearing action for
 * the cursor cell or starts the painter there. A drag extends the painter's path as the cursor
 * reaches the center of a new cell. A release merges the painted masks from
 * RailsRuntime.BuildingRails into the model rails, sends one SetRailsAction for the changed cells
 * and may switch arrows at the path ends. UpdateAvailableCells publishes the painter's state to
 * RailsRuntime after each of the painter-changing steps.
 */
using System.Collections.Generic;
using Client;
using Client.Runtime;
using Client.Runtime.Utils;
using Hull.Types;
using Replicator.Interface.Interaction;
using Shared.Actions;
using Shared.Model;
using Shared.Model.Utils;
using UnityEngine;
using UnityEngine.EventSystems;
using Utilities;
using World;

namespace UI.Controllers
{
	public abstract class AbstractRailsController : MonoBehaviour, IPointerDownHandler, IDragHandler, IPointerUpHandler
	{
		/// <summary>
		/// Shared by all three handlers; Count &gt; 0 means a path is being drawn, which OnDrag and
		/// OnPointerUp require before they act.
		/// </summary>
		protected abstract RailsPainter RailsPainter { get; }
		protected abstract bool IsActive { get; }
		protected abstract bool ShouldDelete { get; }

		public virtual void OnPointerDown(PointerEventData eventData)
		{
			if (IsActive && eventData.button == PointerEventData.InputButton.Left)
			{
				// Процесс удаления напрямую начинается с нажатия ЛКМ.
				if (ShouldDelete)
				{
					if (Game.Runtime.CursorRuntime.CursorCell != null)
					{
						// Просто посылаем действие удаления рельсов.
						var sender = Game.ActionSender;
						// Deletion is expressed as setting the cursor cell's mask to the empty
						// default DirectionMask.
						var action = new SetRailsAction
						{
							Rails = new[] { new SetRailsAction.RailsData { RailsMask = default(DirectionMask), X = Game.Runtime.CursorRuntime.CursorCell.Value.X, Y = Game.Runtime.CursorRuntime.CursorCell.Value.Y } },
							InitiatedByUser = true,
						};

						sender.SendAction(action);
						// Marks the event as consumed so other handlers skip it.
						eventData.Use();
					}
				}
				// Начинаем строить рельсы при условии, что есть возможность.
				else if (Game.Runtime.CursorRuntime.CursorCell != null)
				{
					RailsPainter.Start(Game.Model, Game.Runtime.CursorRuntime.CursorCell.Value.X, Game.Runtime.CursorRuntime.CursorCell.Value.Y);
					UpdateAvailableCells();
					eventData.Use();
				}
			}
		}

		public virtual void OnDrag(PointerEventData eventData)
		{
			// Input.GetMouseButton(0) limits extending the path to left-button drags.
			if (IsActive && RailsPainter.Count > 0 && Input.GetMouseButton(0))
			{
				// AccurateCursorCellChanged is set by CursorController only when the cursor enters
				// the center zone of a different cell, so crossing cell corners does not add
				// cells.
				if (Game.Runtime.CursorRuntime.AccurateCursorCellChanged)
				{
					if (Game.Runtime.CursorRuntime.AccurateCursorCell != null)
					{
						var count = RailsPainter.Count;
						RailsPainter.MoveTo(Game.Model, Game.Runtime.CursorRuntime.AccurateCursorCell.Value.X, Game.Runtime.CursorRuntime.AccurateCursorCell.Value.Y);
						// The sound plays only if MoveTo changed the path length.
						if (count != RailsPainter.Count)
							Game.SoundSource.PlayOneShot(PrefabsHolder.Prefabs.Sound.Rails);
					}

					UpdateAvailableCells();
				}
			}
		}

		public virtual void OnPointerUp(PointerEventData eventData)
		{
			var terrainModel = Game.Model.TerrainModel;
			var railsModel = Game.Model.RailsModel;

			// Закончили рисовать рельсы и есть что нарисовать.
			if (IsActive && RailsPainter.Count > 0)
			{
				var rails = new List<SetRailsAction.RailsData>();
				var models = Game.Model.RailsModel;
				var masks = Game.Runtime.RailsRuntime.BuildingRails;

				var i = 0;
				var railsStartIndex = -1;
				var railsEndIndex = -1;

				// Заполняем массив времени частиц вкл. Отсчет ведётся с момента Start.
				foreach (var position in RailsPainter.Path)
				{
					// Each path cell starts its effect 0.125 s after the previous one, e.g. the
					// fourth cell (i = 3) gets timeSinceLevelLoad + 0.375.
					Game.Runtime.RailsRuntime.BuildTime[TerrainModelUtils.GetCellIndex(terrainModel, position.X, position.Y)] = Time.timeSinceLevelLoad + i * 0.25f * 0.5f;
					// The first path cell gives the start index and the last the end index; for a
					// one-cell path both are the same cell.
					if (railsStartIndex == -1) railsStartIndex = TerrainModelUtils.GetCellIndex(terrainModel, position);
					railsEndIndex = TerrainModelUtils.GetCellIndex(terrainModel, position);
					++i;
				}

				// Накладываем рисуемую последовательность рельс на уже существующие.
				for (var index = 0; index < masks.Length; ++index)
				{
					var current = models.Rails[index];
					var painted = masks[index];
					var total = current | painted;

					// Если рельсы отличаются от рисуемых.
					if (models.Rails[index] != total)
					{
						var cell = TerrainModelUtils.GetCell(terrainModel, index);

						// Автоматическая фиксация рельсов (чтобы была возможность перекрашивать).
						if (RailsModelUtils.ShouldReplaceRails(terrainModel, railsModel, cell, current, painted))
							total = painted;

						rails.Add(new SetRailsAction.RailsData { X = cell.X, Y = cell.Y, RailsMask = total });

						// Переключаем в начале и конце рельс, если текущее состояние не совпадает с нарисованным направлением.
						if (index == railsStartIndex || index == railsEndIndex)
						{
							var arrowState = RailsModelUtils.GetArrowState(terrainModel, railsModel, cell);
							RailsUtils.SplitMask(total, out var front, out var back);
							// An arrow switch is sent when the half of the merged mask picked by
							// the arrow state (back if true, front if false) equals the rails that
							// were there before painting; it goes out before the SetRailsAction
							// sent below.
							if ((arrowState && back == current) || (!arrowState && front == current))
								Game.ActionSender.SendAction(new SwitchArrowAction { CellX = cell.X, CellY = cell.Y });
						}
					}
				}

				// Called only after Path and BuildingRails have been read above.
				RailsPainter.Finish(Game.Model);

				RailsRuntimeUtils.UpdateBuildPrice();
				UpdateAvailableCells();

				// The null check lets this method be called without a pointer event.
				if (eventData != null)
					eventData.Use();

				// Nothing is sent if no cell changed.
				if (rails.Count > 0)
					Game.ActionSender.SendAction(new SetRailsAction { Rails = rails.ToArray(), InitiatedByUser = true });
			}
		}

		/// <summary>
		/// Marks each available cell as CanBuildRails while active, but clears no earlier
		/// highlights; the path is published and listeners notified even when inactive.
		/// </summary>
		public virtual void UpdateAvailableCells()
		{
			var runtime = Game.Runtime.RailsRuntime;
			var terrainModel = Game.Model.TerrainModel;

			if (IsActive)
			{
				foreach (var position in RailsPainter.AvailableCells)
					runtime.CellHilights[TerrainModelUtils.GetCellIndex(terrainModel, position.X, position.Y)] = RailsRuntime.CellHilight.CanBuildRails;
			}

			runtime.CurrentPath = RailsPainter.Path;
			runtime.NotifyChanged();
		}
	}
}
