namespace Utilities
{
	/// <summary>
	/// Names of the buttons in the input manager.
	/// </summary>
	public static class InputMapping
	{
		public const string Cancel = "Cancel";
	}
}
