namespace Epic.OnlineServices.Sessions
{
	/// <summary>
	/// Members count from zero in order; the native side reads them by number, so keep the order.
	/// </summary>
	public enum SessionAttributeAdvertisementType
	{
		/// <summary>
		/// This attribute is available only to members of the session and will not appear in search results.
		/// </summary>
		DontAdvertise,
		/// <summary>
		/// This attribute is available to all and will appear in search results when searching on this attribute.
		/// </summary>
		Advertise,
	}
}
