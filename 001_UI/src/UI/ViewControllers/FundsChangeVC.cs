namespace UI.ViewControllers
{
	using System.Collections;

	using Hull.Unity.Animation;
	using Hull.Unity.Pooling;

	using Client;
	using UnityEngine;
	using UnityEngine.UI;

	/// <summary>
	/// Вью контроллер изменения количества монет в виде текстового эффекта
	/// </summary>
	public class FundsChangeVC : MonoBehaviour
	{
		/// <summary>
		/// Цвет текста при положительном изменении
		/// </summary>
		[SerializeField]
		private Color PositiveColor;

		/// <summary>
		/// Цвет текста при отрицательном изменении
		/// </summary>
		[SerializeField]
		private Color NegativeColor;

		/// <summary>
		/// Текстовый контрол
		/// </summary>
		[SerializeField]
		private Text _text;

		/// <summary>
		/// Время последнего проиграного звука
		/// </summary>
		/// <remarks>Общий статический параметр на все эффекты</remarks>
		private static float _lastSoundTime;

		/// <summary>
		/// Показ текста
		/// </summary>
		/// <param name="position">Позиция</param>
		/// <param name="value">Значение изменения монет</param>
		/// <param name="screenSpace">Мировые координаты или экранные?</param>
		public void Show(Vector3 position, int value, bool screenSpace)
		{
			// A zero change shows nothing and plays no sound.
			if (value != 0)
			{
				this._text.text = Utilities.MoneyUtils.FormatCurrency(value, true);

				this.transform.SetParent(Client.Game.GameCanvasVC.PopupsLayer, false);

				Vector3 start = screenSpace ? position : CameraVC.Main.WorldToScreenPoint(position);
				// Gains drift 25 px up and losses 25 px down. Clamp reduces any amount to its
				// sign.
				Vector3 end = start + Vector3.up * Mathf.Clamp(value, -1, 1) * 25;
				
				this.transform.position = start;

				// The coroutine runs on the game instance rather than on this pooled object, so it
				// survives this object being disabled.
				Client.Game.Instance.StartCoroutine(
					this.MoveCoroutine(start, end, value > 0 ? this.PositiveColor : this.NegativeColor, new Color(0, 0, 0, 0))
				);

				// Проигрываем звук можно не чаще чем раз в 0.25 секунды
				if (_lastSoundTime + 0.25f < Time.realtimeSinceStartup)
				{
					Client.Game.SoundSource.PlayOneShot(value > 0 ? PrefabsHolder.Prefabs.Sound.MoneyAdd : PrefabsHolder.Prefabs.Sound.MoneyReduce);

					// Запоминаем время проигрывания звука
					_lastSoundTime = Time.realtimeSinceStartup;
				}
			}
		}

		/// <summary>
		/// Text message variant: it always drifts down in the negative colour and always plays the
		/// not-enough-money sound, with no throttle.
		/// </summary>
		public void Show(Vector3 position, string value, bool screenSpace)
		{
			this._text.text = value;

			this.transform.SetParent(Client.Game.GameCanvasVC.PopupsLayer, false);

			var start = screenSpace ? position : CameraVC.Main.WorldToScreenPoint(position);
			var end = start + Vector3.down * 25;

			this.transform.position = start;

			Client.Game.Instance.StartCoroutine(
				this.MoveCoroutine(start, end, this.NegativeColor, new Color(0, 0, 0, 0))
			);

			Client.Game.SoundSource.PlayOneShot(PrefabsHolder.Prefabs.Sound.MoneyNotEnough);
		}
		
		/// <summary>
		/// Корутина - плавное перемещение, смена цвета и возвращение в пул
		/// </summary>
		/// <param name="start">Начальная позиция</param>
		/// <param name="end">Конечная позиция</param>
		/// <param name="startColor">Цвет текста в начале</param>
		/// <param name="endColor">Цвет текста в конце</param>
		/// <returns>Объект корутины</returns>
		public IEnumerator MoveCoroutine(Vector3 start, Vector3 end, Color startColor, Color endColor)
		{
			this.transform.position = start;

			yield return new Tweener(
				3f,
				delegate (float t)
				{
					this.transform.position = Vector3.Lerp(start, end, t);
					this._text.color = Color.Lerp(startColor, endColor, t);
				},
				Easing.CubicEaseIn
			);
			
			// After the 3 s fade the object goes back to the pool.
			Pool.Destroy(this);
		}
	}
}
