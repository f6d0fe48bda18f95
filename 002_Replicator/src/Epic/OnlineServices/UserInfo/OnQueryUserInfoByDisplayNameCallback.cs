using System;
using System.Runtime.InteropServices;

namespace Epic.OnlineServices.UserInfo
{
	/// <summary>
	/// Function prototype definition for callbacks passed to <see cref="UserInfoInterface.QueryUserInfoByDisplayName" />
	/// </summary>
	public delegate void OnQueryUserInfoByDisplayNameCallback(QueryUserInfoByDisplayNameCallbackInfo data);

	/// <summary>
	/// Raw-pointer native twin for the display-name query; keep Cdecl.
	/// </summary>
	[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
	internal delegate void OnQueryUserInfoByDisplayNameCallbackInternal(System.IntPtr data);
}
