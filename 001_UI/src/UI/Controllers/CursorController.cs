/*
 * Each frame raycasts the mouse onto the terrain layer and writes the hit point, the cell under it
 * and the last cell whose center was reached into the shared CursorRuntime. Change flags are set
 * and listeners notified only when the hit point moves or the cursor first leaves the terrain.
 */
using Hull.Types;
using Shared.Model;
using UnityEngine;
using World;
using Vector2I = Hull.Types.Vector2I;

namespace UI.Controllers
{
	public class CursorController : MonoBehaviour
	{
		/// <summary>
		/// Squared radius 0.4 around a cell center that counts as an accurate hit.
		/// </summary>
		public const float AccurateCellRadiusSq = 0.4f * 0.4f;

		private void Update()
		{
			RaycastHit hit;
			var runtime = Client.Game.Runtime.CursorRuntime;
			if (Physics.Raycast(ViewControllers.CameraVC.Main.ScreenPointToRay(Input.mousePosition), out hit, float.MaxValue, TerrainObject.LayerMask))
			{
				// Вычиисляем положение и клетку.
				if (hit.point != runtime.CursorPoint)
				{
					runtime.PrevCursorPoint = runtime.CursorPoint;
					runtime.CursorPoint = hit.point;

					var pos = hit.point - Vector3.one * 0.5f;
					// Example: hit (3.7, y, 1.2) gives pos (3.2, 0.7) and cell (3, 1).
					var cell = new Vector2I(Mathf.RoundToInt(pos.x), Mathf.RoundToInt(pos.z));

					// Вычисляем локальные координаты относительно центра клетки.
					var normPos = new Vector3(cell.X, pos.y, cell.Y);
					// The y of normPos is pos.y, so the offset is horizontal only; for the example
					// it is (0.2, 0, -0.3), squared 0.13 < 0.16, an accurate hit.
					pos -= normPos;

					// Штука, для которой сделан CursorRuntime.AccurateCursorCell -- точное определение расположения в центре клетки.
					var posSq = pos.sqrMagnitude;
					// The accurate cell is kept when the cursor leaves a center zone; the flag is
					// true only on entering a different cell's zone.
					runtime.AccurateCursorCellChanged = posSq < AccurateCellRadiusSq && runtime.AccurateCursorCell != cell;
					if (runtime.AccurateCursorCellChanged)
						runtime.AccurateCursorCell = cell;

					// Не совсем понятно зачем это нужно.
					runtime.CursorCellChanged = !runtime.CursorCell.HasValue || runtime.CursorCell.Value != cell;
					if (runtime.CursorCellChanged)
						runtime.CursorCell = cell;

					runtime.NotifyChanged();
				}
			}
			else if (runtime.CursorPoint != null)
			{
				runtime.CursorCellChanged = runtime.CursorCell != null;
				runtime.CursorCell = null;
				runtime.CursorPoint = null;
				runtime.PrevCursorPoint = null;

				runtime.AccurateCursorCellChanged = runtime.AccurateCursorCell != null;
				runtime.AccurateCursorCell = null;

				runtime.NotifyChanged();
			}
		}
	}
}
