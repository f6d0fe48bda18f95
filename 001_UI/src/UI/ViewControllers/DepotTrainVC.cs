namespace UI.ViewControllers
{
	using Hull.Extensions;
	using Hull.Unity.Animation;
	using Hull.Unity.Types;

	using Replicator.Implementation.View;

	using Client;
	using Shared.Model;
	using Shared.Model.Utils;
	using Shared.Actions;

	using UI.Gamepad;
	
	using UnityEngine;
	using UnityEngine.UI;

	using Utilities;
	using World;

	/// <summary>
	/// Вью контроллер локомотива, хранит в себе ссылки на префаб локомотива
	/// </summary>
	public class DepotTrainVC : CachedComponentsBehaviour
	{
		/// <summary>
		/// Коэффициент перевода скорости в км/ч для тултипов
		/// </summary>
		private const float SpeedToKPH = 100f;

		/// <summary>
		/// Панель с иконкой локомотива
		/// </summary>
		[SerializeField]
		private RectTransform _trainPanel;

		/// <summary>
		/// Иконка локомотива
		/// </summary>
		[SerializeField]
		private Image _trainIcon;

		// Вторая иконка для плавной смены иконки локомотива
		[SerializeField]
		private Image _secondaryTrainIcon;

		/// <summary>
		/// Количество заработанных вагонов
		/// </summary>
		[SerializeField]
		private ProductionRequiredResourceVC _resourceVC;

		/// <summary>
		/// Группа кнопок
		/// </summary>
		[SerializeField]
		private CanvasGroup _buttonPanel;

		/// <summary>
		/// Кнопка апгрейда локомотива
		/// </summary>
		[SerializeField]
		private GameObject _upgradeButton;

		/// <summary>
		/// Кнопка ремонта локомотива
		/// </summary>
		[SerializeField]
		private GameObject _repairButton;

		/// <summary>
		/// Цена на кнопке ремонта или апгрейда
		/// </summary>
		[SerializeField]
		private Text _priceText;

		/// <summary>
		/// Кнопка выбора локомотива
		/// </summary>
		[SerializeField]
		private Button _selectButton;

		/// <summary>
		/// Иконка монетки для цены на кнопке
		/// </summary>
		[SerializeField]
		private Image _coinIcon;

		/// <summary>
		/// Тултип с информацией о текущем локомотиве (скорость и количество вагонов)
		/// </summary>
		[SerializeField]
		private Tooltip _currentEngineTooltip;

		/// <summary>
		/// Тултип с информацией про апгрейднутый локомотив (скорость и количество вагонов)
		/// </summary>
		[SerializeField]
		private Tooltip _upgradeEngineTooltip;
		
		/// <summary>
		/// Кнопка геймпада Y для выбора локомотива
		/// </summary>
		[SerializeField]
		private GameObject _gamepadButtonNextTrain;
		
		/// <summary>
		/// Кнопка геймпада X для ремонта/апгрейда локомотива
		/// </summary>
		[SerializeField]
		private GameObject _gamepadButtonUpgradeRepair;

		// Горячая клавиша
		[CacheComponent, SerializeField, HideInInspector]
		private Hotkey _hotkey;

		// Кнопка починки
		public GameObject RepairButton
		{
			get
			{
				return this._repairButton;
			}
		}

		// Кнопка апгрейда
		public GameObject UpgradeButton
		{
			get
			{
				return this._upgradeButton;
			}
		}

		/// <summary>
		/// Смещение панели с иконкой с анимацией, когда локомотив выбран
		/// </summary>
		private const float TrainPanelDispatchedOffset = 245f;

		/// <summary>
		/// Цена на кнопке, если она является кнопкой апгрейда
		/// </summary>
		private int _upgradePrice;

		/// <summary>
		/// Корутина выполняющая анимацию панели с иконкой локомотива
		/// </summary>
		private Coroutine _transitionRoutine;

		/// <summary>
		/// Иконка на слеудующую в очереди
		/// </summary>
		private Sprite _pendingIconSprite;

		private int _trainId;

		/// <summary>
		/// Идентификатор локомотива
		/// </summary>
		public int TrainId
		{
			get
			{
				return _trainId;
			}

			set
			{
				_trainId = value;

				// Обновление хоткея
				if (_hotkey)
				{
					// Hotkeys are one-based while train ids are zero-based: TrainId 0 binds F1,
					// Keypad1 and the name Train1, TrainId 2 binds F3.
					_hotkey.Default = "F" + (this.TrainId + 1).ToString();
					_hotkey.Alternative = "Keypad" + (this.TrainId + 1).ToString();
					_hotkey.Name = "Train" + (this.TrainId + 1).ToString();
				}
			}
		}

		private void OnEnable()
		{
			// Reparenting into the depot layer on every enable puts this tile after the add-train
			// button and selector, so those two are pushed back to the end to stay last in sibling
			// order.
			this.transform.SetParent(Client.Game.GameCanvasVC.DepotLayer, false);

			Client.Game.GameCanvasVC.DepotVC.AddTrainTransform.SetAsLastSibling();
			Client.Game.GameCanvasVC.DepotVC.SelectorTransform.SetAsLastSibling();
		}
		
		/// <summary>
		/// Completes an interrupted icon crossfade: the pending sprite becomes the main icon at
		/// full opacity and the secondary icon is cleared. Does nothing when no crossfade is
		/// pending.
		/// </summary>
		private void ApplyPendingIcon()
		{
			if (_pendingIconSprite != null)
			{
				_trainIcon.sprite = _pendingIconSprite;
				_trainIcon.color = Color.white;

				_secondaryTrainIcon.color = new Color(1, 1, 1, 0);
				_secondaryTrainIcon.sprite = null;

				_pendingIconSprite = null;
			}
		}

		/// <summary>
		/// Обновление отображения
		/// </summary>
		/// <param name="trainModel">Модель локомотива</param>
		public void UpdateUI(TrainModel trainModel, bool force = false)
		{
			// Если локомотив был выбран в депо
			if (force || trainModel.Engine.IsDispatched.IsChanged)
			{
				if (trainModel.Engine.IsDispatched.V)
				{
					// A running tween is stopped before a new one starts, and any half-finished
					// icon crossfade is completed at once, so the icon is never left faded or
					// showing the secondary sprite.
					if (this._transitionRoutine != null)
					{
						StopCoroutine(this._transitionRoutine);

						ApplyPendingIcon();
					}

					// Over 2 seconds the panel slides from x=0 to x=245 and the buttons fade out.
					// The routine handle is cleared only when t reaches 1, so a non-null handle
					// means the tween is still running.
					this._transitionRoutine = StartCoroutine(new Tweener(
						2f,
						delegate(float t)
						{
							// Смещаем панельку с иконкой с анимацией
							Vector2 position = this._trainPanel.anchoredPosition;
							position.x = Mathf.Lerp(0, TrainPanelDispatchedOffset, t);
							this._trainPanel.anchoredPosition = position;

							// Уменьшаем прозрачность чтобы поменять кнопки на иконку загрузки вагонов
							this._buttonPanel.alpha = Mathf.Lerp(1, 0, t);

							if (t >= 1)
							{
								this._transitionRoutine = null;
							}
						},
						Easing.ExpoEaseInOut
					));

					// Выключаем кнопки
					this._buttonPanel.interactable = this._buttonPanel.blocksRaycasts = false;

					// Показываем иконку загрузки вагонов
					this._resourceVC.gameObject.SetActive(true);

					this._resourceVC.ResourceType = trainModel.ResourceType.V;
					this._resourceVC.Value = trainModel.RewardedVagonsCount.V;

					// Делаем кнопку выбора локомотива недоступной
					this._selectButton.interactable = false;
				}
				else
				{
					// Если это просто свитч - анимируем тайлик
					if (this.gameObject.activeInHierarchy && !force)
					{
						// The slide back only runs when the panel is actually offset. A
						// non-dispatched tile already at x=0 is not animated.
						if (this._trainPanel.anchoredPosition.x > 0)
						{
							if (this._transitionRoutine != null)
							{
								StopCoroutine(this._transitionRoutine);

								ApplyPendingIcon();
							}

							this._transitionRoutine = StartCoroutine(new Tweener(
								0.5f,
								delegate(float t)
								{
									// Смещаем панельку с иконкой с анимацией
									Vector2 position = this._trainPanel.anchoredPosition;
									position.x = Mathf.Lerp(TrainPanelDispatchedOffset, 0, t);
									this._trainPanel.anchoredPosition = position;

									// Возвращаем прозрачность кнопок
									this._buttonPanel.alpha = Mathf.Lerp(0, 1, t);

									if (t >= 1)
									{
										this._transitionRoutine = null;
									}
								},
								Easing.ExpoEaseOut
							));
						}
					}
					else
					{
						// On forced refresh, or when inactive (coroutines cannot start on an
						// inactive object), the panel snaps to rest with no animation.
						this._trainPanel.anchoredPosition = new Vector2(0, this._trainPanel.anchoredPosition.y);
						this._buttonPanel.alpha = 1;
					}

					// Включаем кнопки обратно
					this._buttonPanel.interactable = this._buttonPanel.blocksRaycasts = true;

					// Делаем кнопку выбора локомотива доступными
					this._selectButton.interactable = true;
				}
			}

			// Если была изменена сломанность локомотива или иконка (таким же образом извещается изменение уровня локомотива)
			if (force || trainModel.IsBroken.IsChanged || trainModel.Engine.PrefabId.IsChanged)
			{
				EngineObject trainPrefab = PrefabsHolder.Prefabs.FindEngineObject(trainModel.Engine.PrefabId.V);
				// The repair cost is the engine price times the repair coefficient, truncated to
				// int. With price 1000 and coefficient 0.3 the cost is 300. OnRepairButtonClick
				// charges the same figure.
				int trainPrice = Client.Game.Settings.GetEnginePrice(trainPrefab.Parameters);

				// Если локомотив сломан - показываем кнопку ремонта, иначе - кнопку улучшения
				if (trainModel.IsBroken.V)
				{
					this._repairButton.SetActive(true);

					this._upgradeButton.SetActive(false);

					// Выставляем цену на кнопку ремонта
					this._priceText.text = MoneyUtils.FormatCurrency(
                        (int)(trainPrice * Client.Game.Settings.EngineRepairCoefficient)
					);

					// Показываем иконку монетки
					this._coinIcon.enabled = true;

					// Преобразуем иконку в серую
					this._trainIcon.color = new Color(0.5f, 0.5f, 0.5f, 0.5f);
				}
				else
				{
					this._repairButton.SetActive(false);

					this._upgradeButton.SetActive(true);

					// Преобразуем иконку в цветную
					this._trainIcon.color = Color.white;

					// Индекс текущего локомотива в списке локомотивов
					int engineIndex = Client.Game.TrainPrefabIds.IndexOf(trainModel.Engine.PrefabId.V);

					// Если уровень локомотива - не максимально возможный, то показываем кнопку апгрейда
					if (engineIndex < Client.Game.Model.TrainsModel.MaximumTrainEpoch.V - 1)
					{
						// Апгрейд стоит половину цены текущего локомотива
						this._upgradePrice = Client.Game.Settings.GetEnginePrice(trainPrefab.Parameters) / 2;

						// Показываем кнопку
						this._upgradeButton.SetActive(true);

						// Выставляем на кнопку цену
						this._priceText.text = MoneyUtils.FormatCurrency(this._upgradePrice);

						// Показываем иконку монетки
						this._coinIcon.enabled = true;
					}
					else
					{
						// Если апгрейд невозможен - выключаем кнопку (почему-то мы не можем выключить родителя, потому приходится так наковыриваться с иконкой и ценой)
						this._upgradeButton.SetActive(false);

						// Убираем цену
						this._priceText.text = "";

						// Убираем иконку монетки
						this._coinIcon.enabled = false;
					}

					// Обновляем тултипы со скоростью в км/ч и количеством вагонов
					if (force || trainModel.Engine.PrefabId.IsChanged)
					{
						this._currentEngineTooltip.SetParams(
							Mathf.RoundToInt(trainPrefab.Parameters.Speed * SpeedToKPH),
							Client.Game.SynchronizedConfiguration.Settings.GetMaxVagons(trainPrefab.Parameters)
						);

						// The upgrade tooltip is refreshed only when a next engine exists in the
						// list, so on the last engine it keeps its previous values.
						if (engineIndex + 1 < Client.Game.TrainPrefabIds.Length)
						{
							string nextEngineId = Client.Game.TrainPrefabIds[engineIndex + 1];
							EngineObject notWinterTrain = PrefabsHolder.Prefabs.FindEngineObject(nextEngineId);

							if (notWinterTrain)
							{
								this._upgradeEngineTooltip.SetParams(
									Mathf.RoundToInt(notWinterTrain.Parameters.Speed * SpeedToKPH),
									Client.Game.SynchronizedConfiguration.Settings.GetMaxVagons(notWinterTrain.Parameters)
								);
							}
						}
					}
				}

				// Если иконки нет / отображение отключено - просто ставим иконку
				if (this._trainIcon.sprite == null || !this.gameObject.activeInHierarchy)
				{
					this._trainIcon.sprite = trainPrefab.Icon;
				}
				else if (this._trainIcon.sprite != trainPrefab.Icon)
				{
					// Crossfade over 0.5 s: the main icon fades out while the secondary icon,
					// holding the new sprite, fades in. At t=1 the new sprite moves to the main
					// icon and the secondary is cleared. _pendingIconSprite lets an interrupting
					// tween finish the swap.
					this._secondaryTrainIcon.sprite = trainPrefab.Icon;
					this._pendingIconSprite = trainPrefab.Icon;
					
					var c0 = Color.white;
					var c1 = new Color(1f, 1f, 1f, 0f);
					
					if (this._transitionRoutine != null)
					{
						StopCoroutine(this._transitionRoutine);

						// Завершаем прерванную анимацию панели сразу в конечное положение
						bool isDispatched = trainModel.Engine.IsDispatched.V;
						this._trainPanel.anchoredPosition = new Vector2(isDispatched ? TrainPanelDispatchedOffset : 0, this._trainPanel.anchoredPosition.y);
						this._buttonPanel.alpha = isDispatched ? 0 : 1;
					}
					
					this._transitionRoutine = StartCoroutine(new Tweener(
						0.5f,
						delegate(float t)
						{
							var c = Color.Lerp(c0, c1, t);
							var c2 = Color.Lerp(c1, c0, t);

							this._trainIcon.color = c;
							this._secondaryTrainIcon.color = c2;

							if (t >= 1)
							{
								this._trainIcon.sprite = trainPrefab.Icon;
								this._trainIcon.color = c0;

								this._secondaryTrainIcon.color = c1;
								this._secondaryTrainIcon.sprite = null;

								this._pendingIconSprite = null;

								this._transitionRoutine = null;
							}
						},
						null
					));
				}
			}
		}

		private void Update()
		{
			// Является ли этот локомотив выбранным
			bool isNextTrain = Client.Game.Model.TrainsModel.NextTrain.V == this.TrainId;
			
			// The Y prompt appears on the train that the previous-direction search from the
			// selected train returns, and never on the selected train itself.
			bool isPreviousTrain = GamepadInfo.IsAlive && !isNextTrain && 
			                       TrainModelUtils.NextTrainId(Client.Game.Model.TrainsModel, Client.Game.Model.TrainsModel.NextTrain.V, true) == this.TrainId; 
			
			this._gamepadButtonNextTrain.SetActive(isPreviousTrain);
			this._gamepadButtonUpgradeRepair.SetActive(GamepadInfo.IsAlive & isNextTrain && (this._upgradeButton.activeSelf || this._repairButton.activeSelf));
		}

		/// <summary>
		/// Нажата кнопка апгрейда
		/// </summary>
		public void OnUpgradeButtonClick()
		{
			// Достаточно ли средств
			if (Client.Game.Model.GeneralModel.Money >= this._upgradePrice)
			{
				// Money is deducted locally before the action is sent, and the UI is then redrawn
				// with force so the button and price update at once.
				MoneyUtils.ChangeFunds(-this._upgradePrice);
				Client.Game.ActionSender.SendAction(new UpgradeTrainAction {TrainId = this.TrainId});

				this.UpdateUI(Client.Game.Model.TrainsModel.Trains[this._trainId], true);
			}
			else
			{
				MoneyUtils.NotEnoughMoney(Input.mousePosition, true);
			}
		}

		/// <summary>
		/// Нажата кнопка ремонта
		/// </summary>
		public void OnRepairButtonClick()
		{
			TrainModel trainModel = Client.Game.Model.TrainsModel.Trains[this.TrainId];

			EngineObject trainPrefab = PrefabsHolder.Prefabs.FindEngineObject(trainModel.Engine.PrefabId.V);
			int trainPrice = (int)(Client.Game.Settings.GetEnginePrice(trainPrefab.Parameters) * Client.Game.Settings.EngineRepairCoefficient);

			if (Client.Game.Model.GeneralModel.Money >= trainPrice)
			{
				MoneyUtils.ChangeFunds(-trainPrice);
				Client.Game.ActionSender.SendAction(new RepairTrainAction {TrainId = this.TrainId});

				this.UpdateUI(Client.Game.Model.TrainsModel.Trains[this._trainId], true);
			}
			else
			{
				MoneyUtils.NotEnoughMoney(Input.mousePosition, true);
			}
		}

		/// <summary>
		/// Кнопка выбора локомотива
		/// </summary>
		public void OnSelectButtonClick()
		{
			var trainModel = Client.Game.Model.TrainsModel.Trains[this.TrainId];

			// Не можем отправить локомотив если он сломан или уже выбран
			if (!trainModel.IsBroken.V && !trainModel.Engine.IsDispatched.V)
			{
				Client.Game.ActionSender.SendAction(new SetNextTrainAction { TrainId = this.TrainId});

				return;
			}

			// Нельзя выполнить действие
			Client.Game.SoundSource.PlayOneShot(PrefabsHolder.Prefabs.Sound.MoneyNotEnough);
		}
	}
}
