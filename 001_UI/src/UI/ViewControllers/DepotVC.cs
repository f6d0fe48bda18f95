namespace UI.ViewControllers
{
	using System.Collections.Generic;
	using System.Linq;
	using Hull.Unity.Pooling;
	using Replicator.Implementation.View;

	using Shared.Actions;
	using Client;
	using Shared.Model;
	using Shared.Model.Utils;
	using UnityEngine;
	using UnityEngine.UI;

	using Utilities;
	using World;

	/// <summary>
	/// Вью контроллер депо - кнопки покупки локомотива + поведение 
	/// </summary>
	public class DepotVC : TypedBindedComponent<TVModel, TrainsModel>
	{
		/// <summary>
		/// Цена локомотива для покупки
		/// </summary>
		[SerializeField]
		private Text _addTrainPrice;

		[SerializeField]
		private Transform _addTrainTransform;

		[SerializeField]
		private Transform _selectorTransform;

		public Transform AddTrainTransform
		{
			get
			{
				return this._addTrainTransform;
			}
		}

		public Transform SelectorTransform
		{
			get
			{
				return this._selectorTransform;
			}
		}

		/// <summary>
		/// Цена покупки локомотива
		/// </summary>
		private int _trainPrice;

		/// <summary>
		/// Depot rows by train id
		/// </summary>
		private readonly Dictionary<int, DepotTrainVC> _rows = new Dictionary<int, DepotTrainVC>();

		private void Awake()
		{
			// Binds this component to the TrainsModel property by name, so PropertyChanged
			// receives its changes.
			PropertyName = Client.Game.Model.TrainsModel.Name;
		}

		/// <summary>
		/// Кнопка покупки поезда
		/// </summary>
		public void OnAddTrainButtonClick()
		{
			// Достаточно ли средств для покупки
			if (Client.Game.Model.GeneralModel.Money >= this._trainPrice && 
			    TrainModelUtils.GarageTrainsCount(Client.Game.Model.TrainsModel) < Client.Game.Model.TrainsModel.MaximumTrainCount.V
			)
			{
				MoneyUtils.ChangeFunds(-this._trainPrice);
				
				Client.Game.ActionSender.SendAction(new AddTrainAction());

				// The count is checked again after the send so the buy button hides as soon as the
				// garage fills.
				if (TrainModelUtils.GarageTrainsCount(Client.Game.Model.TrainsModel) >= Client.Game.Model.TrainsModel.MaximumTrainCount.V)
				{
					this._addTrainTransform.gameObject.SetActive(false);
				}
			}
			else
			{
				MoneyUtils.NotEnoughMoney(Input.mousePosition, true);
			}
		}

		/// <summary>
		/// Обработка изменения параметров депо
		/// </summary>
		/// <param name="property">Модель депо</param>
		/// <param name="model">Модель телевизора</param>
		protected override void PropertyChanged(TrainsModel property, TVModel model)
		{
			// Отвечает за цену самого первоначального локомотива
			if (Client.Game.Model.TrainsModel.InitialTrainEpoch.IsChanged)
			{
				// InitialTrainEpoch is one-based: epoch 1 maps to TrainPrefabIds[0]. The purchase
				// price is the starting engine's price.
				string trainPrefabId = Client.Game.TrainPrefabIds[Client.Game.Model.TrainsModel.InitialTrainEpoch.V - 1];
				EngineObject trainPrefab = PrefabsHolder.Prefabs.FindEngineObject(trainPrefabId);

				this._trainPrice = Client.Game.Settings.GetEnginePrice(trainPrefab.Parameters);
				this._addTrainPrice.text = MoneyUtils.FormatCurrency(this._trainPrice);
			}

			// One row per depot train (special trains have none), made when the train first
			// appears; a new row is filled in full, the others only with what changed.
			foreach (var pair in property.Trains)
			{
				if (pair.Value.IsSpecial.V)
				{
					continue;
				}

				if (this._rows.TryGetValue(pair.Key, out DepotTrainVC row))
				{
					row.UpdateUI(pair.Value);
				}
				else
				{
					row = this._rows[pair.Key] = Pool.Instantiate(PrefabsHolder.Prefabs.UI.DepotTrainVC);
					row.TrainId = pair.Key;
					row.UpdateUI(pair.Value, true);
				}
			}

			foreach (int trainId in this._rows.Keys.Where(id => !property.Trains.ContainsKey(id)).ToList())
			{
				Pool.Destroy(this._rows[trainId]);
				this._rows.Remove(trainId);
			}

			// Если мы не можем купить следующий поезд - выключаем кнопку купить
			if (TrainModelUtils.GarageTrainsCount(Client.Game.Model.TrainsModel) >= Client.Game.Model.TrainsModel.MaximumTrainCount.V)
			{
				this._addTrainTransform.gameObject.SetActive(false);
			}
			else
			{
				this._addTrainTransform.gameObject.SetActive(true);
			}
		}

		private void Update()
		{
			if (InputManager.GetKeyUp("NextTrain", KeyCode.Tab, KeyCode.None))
			{
				int nextTrainId = TrainModelUtils.NextTrainId(Client.Game.Model.TrainsModel, Client.Game.Model.TrainsModel.NextTrain.V, false);

				// -1 means there is no train to switch to, and then no action is sent.
				if (nextTrainId != -1)
				{
					Client.Game.ActionSender.SendAction(new SetNextTrainAction { TrainId = nextTrainId });
				}
			}
		}
	}
}
