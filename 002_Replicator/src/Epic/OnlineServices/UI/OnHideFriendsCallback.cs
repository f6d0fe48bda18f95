using System;
using System.Runtime.InteropServices;

namespace Epic.OnlineServices.UI
{
	/// <summary>
	/// Function prototype definition for callbacks passed to <see cref="UIInterface.HideFriends" />
	/// </summary>
	public delegate void OnHideFriendsCallback(HideFriendsCallbackInfo data);

	/// <summary>
	/// Native twin of the hide-friends callback; Cdecl must match the C side.
	/// </summary>
	[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
	internal delegate void OnHideFriendsCallbackInternal(System.IntPtr data);
}
