/*
 * Holds a city's funds and quest list as model properties. Set copies the funds value and gives
 * this list the other model's quest list value.
 */
using System.IO;
using Replicator.Implementation.Model;

namespace Shared.Model
{
	public sealed class CityModel : ComplexModelProperty
	{
		public readonly ModelProperty<int> Funds;
		public readonly ListModelProperty<CityQuest> Quests;

		public CityModel()
		{
			Funds = new ModelProperty<int>();
			Quests = new ListModelProperty<CityQuest>();
		}

		public CityModel(BinaryReader reader) : base(reader)
		{
		}

		public void Set(CityModel other)
		{
			Funds.V = other.Funds.V;
			Quests.Value = other.Quests.Value;
		}
	}
}
