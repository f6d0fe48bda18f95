namespace UI.ViewControllers
{
	using Hull.Extensions;

	using Shared.Model;
	using Client;
	using Shared.Actions;

	using UnityEngine;
	using UnityEngine.EventSystems;
	using UnityEngine.UI;

	using World;

	/// <summary>
	/// Вью контроллер подкменого моста
	/// </summary>
	public class DrawbridgeVC : MonoBehaviour
	{
		/// <summary>
		/// Картинка, показываемая когда мост открыт
		/// </summary>
		[SerializeField]
		private Image _openImage;

		/// <summary>
		/// Картинка, показываемая когда мост закрыт
		/// </summary>
		[SerializeField]
		private Image _closedImage;

		/// <summary>
		/// Графика прогресса к закрытию моста
		/// </summary>
		[SerializeField]
		private Image _progressBar;
		[SerializeField]
		private Sprite[] _progressSprites;
		
		/// <summary>
		/// Центр иконки прогресса для указывания на него частицами
		/// </summary>
		public Transform Center
		{
			get { return this._progressBar.transform; }
		}

		/// <summary>
		/// Идентификатор соответствующей модели
		/// </summary>
		[System.NonSerialized]
		public string ProductionId;

		private void OnEnable()
		{
			this.transform.SetParent(Client.Game.GameCanvasVC.ProductionsLayer, false);
		}

		/// <summary>
		/// Изменение состояния
		/// </summary>
		/// <param name="open">Открыт ли мост?</param>
		/// <param name="progress">Прогресс, в процентах</param>
		public void SetState(bool open, float progress)
		{
			this._openImage.gameObject.SetActive(open);
			this._closedImage.gameObject.SetActive(!open);

			// Прогресс
			this._progressBar.sprite = _progressSprites[Mathf.RoundToInt(progress * (_progressSprites.Length-1))];
		}

		/// <summary>
		/// Коллбэк нажатия на кнопку
		/// </summary>
		/// <param name="a">Дата нажатия</param>
		public void OnClick(BaseEventData a)
		{
			if (!string.IsNullOrEmpty(this.ProductionId))
			{
				// Only a closed bridge responds to a click, so clicking an open one does nothing.
				if (this._closedImage.gameObject.activeSelf)
				{
					Client.Game.SoundSource.PlayOneShot(PrefabsHolder.Prefabs.Sound.DrawBridge);
					Client.Game.ActionSender.SendAction(new OpenGateAction {Id = this.ProductionId});
				}
			}
		}

		/// <summary>
		/// Обновление отображения
		/// </summary>
		/// <param name="productionModel">Модель</param>
		/// <param name="productionObject">Префаб</param>
		public void UpdateUI(ProductionModel productionModel, ProductionObject productionObject)
		{
			SetState(productionModel.IsProducing.V, 1f);

			// Проигрываем анимацию
			int clipIndex = productionModel.IsProducing.V ? 0 : 1;
			// Clip 0 plays while producing and clip 1 otherwise. The clip changes only when it
			// differs, and a switch to clip 1 is held back while the model is blocked.
			if (productionObject.Clips.IndexOf(productionObject.Clip) != clipIndex)
			{
				if (clipIndex == 0 || !productionModel.Blocked.V)
				{
					productionObject.RewindAnimation(true);
					productionObject.Clip = productionObject.Clips[clipIndex];
				}
			}
		}
	}
}
