/*
 * Holds one challenge's state as five model properties: its type, an integer argument, integer and
 * float progress, and an achieved flag. The parameterless constructor creates them empty, and Set
 * copies each value from another instance into this instance's existing properties instead of
 * replacing them.
 */
using System.IO;
using Replicator.Implementation.Model;

namespace Shared.Model
{
	public class ChallengeInfoProperty : ComplexModelProperty
	{
		public readonly ModelProperty<ChallengeType> Type;
		public readonly ModelProperty<int> Argument;
		public readonly ModelProperty<int> Progress;
		public readonly ModelProperty<float> FProgress;
		public readonly ModelProperty<bool> Achieved;

		public ChallengeInfoProperty()
		{
			Type = new ModelProperty<ChallengeType>();
			Argument = new ModelProperty<int>();
			Progress = new ModelProperty<int>();
			FProgress = new ModelProperty<float>();
			Achieved = new ModelProperty<bool>();
		}

		public ChallengeInfoProperty(BinaryReader reader) : base(reader)
		{
		}

		public void Set(ChallengeInfoProperty other)
		{
			Type.V = other.Type.V;
			Argument.V = other.Argument.V;
			Progress.V = other.Progress.V;
			FProgress.V = other.FProgress.V;
			Achieved.V = other.Achieved.V;
		}
	}
}
