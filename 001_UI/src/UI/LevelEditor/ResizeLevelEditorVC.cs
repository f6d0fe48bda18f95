/*
 * Shows a resize dialog whose slider starts at the terrain's current width, with zero offsets.
 * Confirming sends one ResizeTerrainAction and closes the panel.
 */
using System.Globalization;
using Client;
using Shared.Actions.LevelEditor;
using UnityEngine;
using UnityEngine.UI;

namespace UI.LevelEditor
{
	public class ResizeLevelEditorVC : MonoBehaviour
	{
		[SerializeField]
		private Slider _size;

		[SerializeField]
		private Text _sizeValue;
		
		[SerializeField]
		private InputField _offsetX;
		
		[SerializeField]
		private InputField _offsetY;

		private void OnEnable()
		{
			_size.value = Game.Model.TerrainModel.Width.V;
			_offsetX.text = "0";
			_offsetY.text = "0";
		}

		public void OnSizeChange()
		{
			_sizeValue.text = _size.value.ToString(CultureInfo.InvariantCulture);
		}

		public void OnCancelClick()
		{
			gameObject.SetActive(false);
		}
		
		public void OnResizeClick()
		{
			// The slider value is truncated to int. Offset text that is not an integer makes
			// int.Parse throw, so no action is sent and the panel stays open.
			Game.ActionSender.SendAction(new ResizeTerrainAction
			{
				Size = (int) _size.value,
				OffsetX = int.Parse(_offsetX.text),
				OffsetY = int.Parse(_offsetY.text),
			});
			
			OnCancelClick();
		}
	}
}
