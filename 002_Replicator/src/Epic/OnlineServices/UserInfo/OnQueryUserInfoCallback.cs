using System;
using System.Runtime.InteropServices;

namespace Epic.OnlineServices.UserInfo
{
	/// <summary>
	/// Function prototype definition for callbacks passed to <see cref="UserInfoInterface.QueryUserInfo" />
	/// </summary>
	public delegate void OnQueryUserInfoCallback(QueryUserInfoCallbackInfo data);

	/// <summary>
	/// Native twin for the user-info query result; the Cdecl convention must stay unchanged.
	/// </summary>
	[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
	internal delegate void OnQueryUserInfoCallbackInternal(System.IntPtr data);
}
