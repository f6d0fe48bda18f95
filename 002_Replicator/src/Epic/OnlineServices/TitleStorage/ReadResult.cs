namespace Epic.OnlineServices.TitleStorage
{
	/// <summary>
	/// Read result options for file data callback
	/// </summary>
	public enum ReadResult
	{
		/// <summary>
		/// Continue processing the read operation
		/// </summary>
		RrContinuereading = 1,
		/// <summary>
		/// Call complete method with an error that the read operation failed
		/// </summary>
		RrFailrequest = 2,
		/// <summary>
		/// Call complete method with an error that the read operation was cancelled
		/// </summary>
		RrCancelrequest = 3,
	}
}
