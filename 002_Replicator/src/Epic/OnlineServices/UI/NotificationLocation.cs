namespace Epic.OnlineServices.UI
{
	/// <summary>
	/// Implicit values from zero; order matters because the native side reads them by number.
	/// </summary>
	public enum NotificationLocation
	{
		/// <summary>
		/// The notification shows in the top left corner of the game.
		/// </summary>
		TopLeft,
		/// <summary>
		/// The notification shows in the top right corner of the game.
		/// </summary>
		TopRight,
		/// <summary>
		/// The notification shows in the bottom left corner of the game.
		/// </summary>
		BottomLeft,
		/// <summary>
		/// The notification shows in the bottom right corner of the game.
		/// </summary>
		BottomRight,
	}
}
