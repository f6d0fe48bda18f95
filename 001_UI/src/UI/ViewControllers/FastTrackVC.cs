namespace UI.ViewControllers
{
	using Client;
	using Shared.Model;
	using UnityEngine;
	using World;

	/// <summary>
	/// Вью контроллер указателя на быстрый путь
	/// </summary>
	public class FastTrackVC : MonoBehaviour
	{
		/// <summary>
		/// Объект быстрого пути если его можно ускорить
		/// </summary>
		[SerializeField]
		private GameObject _boostable;
		
		/// <summary>
		/// Объект быстрого пути, если он ускоряется
		/// </summary>
		[SerializeField]
		private GameObject _boosted;

		/// <summary>
		/// Центр знака для оверлея
		/// </summary>
		public Transform Center
		{
			// Overlays point at the boostable sign, whether or not it is currently shown.
			get { return this._boostable.transform; }
		}

		private void OnEnable()
		{
			this.transform.SetParent(Client.Game.GameCanvasVC.ProductionsLayer, false);
		}
		
		/// <summary>
		/// Обновление отображения в соответствии с моделью
		/// </summary>
		/// <param name="productionModelProperty">Модель</param>
		public void UpdateUI(ProductionModel productionModelProperty, ProductionObject productionObject)
		{
			// Отображение возможности ускорения и текущего ускорения
			_boostable.SetActive(productionModelProperty.Boostable.V);
			// Any positive boost value counts as boosted. Zero or negative counts as not boosted.
			_boosted.SetActive((productionModelProperty.BoostValue.V > 0));
		}
	}
}
