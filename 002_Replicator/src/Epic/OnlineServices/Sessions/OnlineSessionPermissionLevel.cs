namespace Epic.OnlineServices.Sessions
{
	/// <summary>
	/// Values are implicit from zero in declaration order, so reordering changes what the native
	/// layer receives.
	/// </summary>
	public enum OnlineSessionPermissionLevel
	{
		/// <summary>
		/// The session will be advertised and available to join by anyone via .
		/// The presence connection information will be set when creating the session.
		/// After the session is created with this level, the permission does not need to be specified when updating.
		/// </summary>
		PublicAdvertised,
		/// <summary>
		/// The session will not be advertised and only joinable by friends of the session owner via .
		/// The presence connection information is set by the owner when creating and updating the session.
		/// After the session is created with this level, the permission does not need to be specified when updating.
		/// </summary>
		JoinViaPresence,
		/// <summary>
		/// The session will not be advertised and can only be joined via InviteID. This will invalidate previous invites.
		/// The presence connection information is set by the owner when creating and updating the session.
		/// Changing the permission level to this value is the only way to change the session invite ID.
		/// </summary>
		InviteOnly,
	}
}
