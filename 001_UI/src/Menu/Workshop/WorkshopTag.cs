/*
 * String constants naming workshop tags, grouped under a static class; the values are lowercase,
 * and PassengerFlow's value contains a space.
 */
namespace Menu.Workshop {
	public static class WorkshopTag {
		public const string Level = "level";
		public const string Featured = "featured";
		public const string LevelObject = "levelobject";
		public const string Small = "small";
		public const string Large = "large";
		public const string Medium = "medium";
		public const string PassengerFlow = "passenger flow";
	}
}
