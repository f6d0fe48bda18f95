using System;
using System.Runtime.InteropServices;

namespace Epic.OnlineServices.UI
{
	/// <summary>
	/// Function prototype definition for callbacks passed to <see cref="UIInterface.ShowFriends" />
	/// </summary>
	public delegate void OnShowFriendsCallback(ShowFriendsCallbackInfo data);

	/// <summary>
	/// Native twin of the show-friends callback; Cdecl must match the C side.
	/// </summary>
	[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
	internal delegate void OnShowFriendsCallbackInternal(System.IntPtr data);
}
