using Client;
using Hull.Unity.Pooling;
using Shared.Actions;
using Shared.Model;
using UnityEngine;

namespace Utilities
{
	/// <summary>
	/// The client's side of spending: ChangeFunds sends the change to the server and shows it as
	/// floating text; the other members only show or format.
	/// </summary>
	public static class MoneyUtils
	{
		/// <summary>
		/// A change made by a click, shown at the mouse.
		/// </summary>
		public static void ChangeFunds(int delta)
		{
			ChangeFunds(delta, Input.mousePosition, true);
		}

		/// <summary>
		/// With visualOnly the funds were already changed on the server (an updater calls this
		/// in the middle of its update), so only the text is shown and no action is sent.
		/// </summary>
		public static void ChangeFunds(int delta, Vector3 position, bool screenSpace = false, bool visualOnly = false)
		{
			if (!visualOnly)
				Game.ActionSender.SendAction(new ChangeFundsAction { FundsDelta = delta });
			Pool.Instantiate(PrefabsHolder.Prefabs.UI.FundsChangeVC).Show(position, delta, screenSpace);
		}

		public static void NotEnoughMoney(Vector3 position, bool screenSpace = false)
		{
			Pool.Instantiate(PrefabsHolder.Prefabs.UI.FundsChangeVC).Show(position, Locale.NotEnoughFunds, screenSpace);
		}

		public static void NoFreeLocomotives(Vector3 position, bool screenSpace = false)
		{
			Pool.Instantiate(PrefabsHolder.Prefabs.UI.FundsChangeVC).Show(position, Locale.NoLocomotives, screenSpace);
		}

		/// <summary>
		/// For funds the server has already changed for a level object.
		/// </summary>
		public static void ShowFundsChangeAboveLevelObject(int amount, string levelObjectId)
		{
			Vector3 position;
			if (GetLevelObjectPosition(levelObjectId, out position))
				ChangeFunds(amount, position, false, true);
		}

		public static void ShowNotEnoughMoneyAboveLevelObject(string levelObjectId)
		{
			Vector3 position;
			if (GetLevelObjectPosition(levelObjectId, out position))
				NotEnoughMoney(position);
		}

		/// <summary>
		/// 1.5 units above the object's place, where its panel is anchored.
		/// </summary>
		private static bool GetLevelObjectPosition(string levelObjectId, out Vector3 position)
		{
			LevelObjectModel levelObject;
			LevelObjectParameters parameters = null;
			if (Game.Model.LevelObjectsModel.Objects.TryGetValue(levelObjectId, out levelObject))
				parameters = levelObject.GetParameters(Game.Controller);
			position = parameters == null ? Vector3.zero : World.LevelObject.GetPosition(Game.Model.TerrainModel, parameters,
				levelObject.Cell.V, levelObject.Rotation.V, levelObject.Offset.V) + Vector3.up * 1.5f;
			return parameters != null;
		}

		/// <summary>
		/// Groups thousands with spaces: 1250000 gives "1 250 000".
		/// </summary>
		public static string Format(int value)
		{
			return value.ToString("#,0", FormatInfo);
		}

		/// <summary>
		/// The amount with the currency sign; signed puts "+" before gains: "+$1 500", "-$300".
		/// </summary>
		public static string FormatCurrency(this int value, bool signed = false)
		{
			return (value < 0 ? "-" : signed && value > 0 ? "+" : "") + "$" + Format(Mathf.Abs(value));
		}

		private static readonly System.Globalization.NumberFormatInfo FormatInfo = new System.Globalization.NumberFormatInfo { NumberGroupSeparator = " " };
	}
}
