/*
 * Holds a level's general state as model properties: name, pause and speed, elapsed time, funds
 * and money, star time thresholds, two challenges, outcome, prohibitions, workshop identity and
 * special-mechanic settings. Money and level time are each stored in two parts and read as their
 * sum through the Money and LevelTime properties. Set copies every field from another model into
 * this one's existing properties. The two challenges are copied through their own Set.
 */
using System.IO;
using Replicator.Implementation.Model;
using UnityEngine;

namespace Shared.Model
{
	public sealed class GeneralModel : ComplexModelProperty
	{
		public readonly ModelProperty<int> Version;
		public readonly ModelProperty<string> LevelName;
		public readonly ModelProperty<bool> IsPaused;
		public readonly ModelProperty<float> LevelTimeA;
		public readonly ModelProperty<float> LevelTimeB;
		public readonly ModelProperty<int> Funds;
		public readonly ModelProperty<int> MoneyA;
		public readonly ModelProperty<int> MoneyB;
		public readonly ModelProperty<float> Speed;
		public readonly ModelProperty<string> BridgeId;
		public readonly ModelProperty<string> TunnelId;
		public readonly ModelProperty<int> Time3Stars;
		public readonly ModelProperty<int> Time2Stars;
		public readonly ModelProperty<int> Time1Star;
		public readonly ChallengeInfoProperty ChallengeA;
		public readonly ChallengeInfoProperty ChallengeB;
		public readonly ModelProperty<bool> Won;
		public readonly ModelProperty<DefeatReason> DefeatReason;
		public readonly ModelProperty<bool> BridgesProhibited;
		public readonly ModelProperty<bool> TunnelsProhibited;
		public readonly ModelProperty<ulong> PublishedFileId;
		public readonly ModelProperty<ulong> AuthorSteamId;
		public readonly ModelProperty<string> Title;
		public readonly ModelProperty<string> Description;
		public readonly ModelProperty<SpecialMechanicType> SpecialMechanic;
		public readonly ModelProperty<string> SpecialMechanicParameters;
		public readonly ModelProperty<int> TimeFrozen;

		public GeneralModel()
		{
			Version = new ModelProperty<int>();
			LevelName = new ModelProperty<string>("Untitled");
			IsPaused = new ModelProperty<bool>(true);
			Speed = new ModelProperty<float>(1f);
			LevelTimeA = new ModelProperty<float>();
			LevelTimeB = new ModelProperty<float>();
			Funds = new ModelProperty<int>(10000);
			MoneyA = new ModelProperty<int>();
			MoneyB = new ModelProperty<int>();
			BridgeId = new ModelProperty<string>();
			TunnelId = new ModelProperty<string>();
			Time3Stars = new ModelProperty<int>(180);
			Time2Stars = new ModelProperty<int>(240);
			Time1Star = new ModelProperty<int>(300);
			ChallengeA = new ChallengeInfoProperty();
			ChallengeB = new ChallengeInfoProperty();
			Won = new ModelProperty<bool>();
			DefeatReason = new ModelProperty<DefeatReason>();
			BridgesProhibited = new ModelProperty<bool>();
			TunnelsProhibited = new ModelProperty<bool>();
			PublishedFileId = new ModelProperty<ulong>();
			AuthorSteamId = new ModelProperty<ulong>();
			Title = new ModelProperty<string>();
			Description = new ModelProperty<string>();
			SpecialMechanic = new ModelProperty<SpecialMechanicType>();
			SpecialMechanicParameters = new ModelProperty<string>();
			TimeFrozen = new ModelProperty<int>();
		}

		public GeneralModel(BinaryReader reader) : base(reader)
		{
		}

		/// <summary>
		/// Money is split across MoneyA and MoneyB, and only their sum has meaning. Reads and
		/// writes go through this property rather than either part.
		/// </summary>
		public int Money
		{
			get => MoneyA.V + MoneyB.V;
			set
			{
				// Random.Range with int bounds gives 0 to 999, so each write changes the two parts
				// while their sum stays equal to value. Example: value 500 with random 200 gives
				// MoneyA 300 and MoneyB 200. Value 100 with random 700 gives MoneyA -600 and
				// MoneyB 700.
				var random = Random.Range(0, 1000);
				MoneyA.V = value - random;
				MoneyB.V = value - MoneyA.V;
			}
		}

		/// <summary>
		/// Sums the two stored parts. Nothing in this model splits a time into them.
		/// </summary>
		public float LevelTime => LevelTimeA.V + LevelTimeB.V;

		public void Set(GeneralModel other)
		{
			Version.V = other.Version.V;

			// The name is written only when it differs, so an equal name leaves the property
			// untouched.
			if (LevelName.V != other.LevelName.V)
				LevelName.V = other.LevelName.V;
			
			IsPaused.V = other.IsPaused.V;
			Speed.V = other.Speed.V;
			LevelTimeA.V = other.LevelTimeA.V;
			LevelTimeB.V = other.LevelTimeB.V;
			Funds.V = other.Funds.V;
			// Going through the Money property re-splits the other model's sum with a fresh random
			// offset. MoneyA and MoneyB are not copied as they are, and they usually differ from
			// other's parts.
			Money = other.Money;
			BridgeId.V = other.BridgeId.V;
			TunnelId.V = other.TunnelId.V;
			Time3Stars.V = other.Time3Stars.V;
			Time2Stars.V = other.Time2Stars.V;
			Time1Star.V = other.Time1Star.V;
			// Challenges are copied value by value into the existing ChallengeInfoProperty
			// objects, which stay owned by this model.
			ChallengeA.Set(other.ChallengeA);
			ChallengeB.Set(other.ChallengeB);
			Won.V = other.Won.V;
			DefeatReason.V = other.DefeatReason.V;
			BridgesProhibited.V = other.BridgesProhibited.V;
			TunnelsProhibited.V = other.TunnelsProhibited.V;
			PublishedFileId.V = other.PublishedFileId.V;
			AuthorSteamId.V = other.AuthorSteamId.V;
			Title.V = other.Title.V;
			Description.V = other.Description.V;
			SpecialMechanic.V = other.SpecialMechanic.V;
			SpecialMechanicParameters.V = other.SpecialMechanicParameters.V;
			TimeFrozen.V = other.TimeFrozen.V;
		}
	}
}
