using System;
using System.Runtime.InteropServices;

namespace Epic.OnlineServices.UserInfo
{
	/// <summary>
	/// Function prototype definition for callbacks passed to <see cref="UserInfoInterface.QueryUserInfoByExternalAccount" />
	/// </summary>
	public delegate void OnQueryUserInfoByExternalAccountCallback(QueryUserInfoByExternalAccountCallbackInfo data);

	/// <summary>
	/// Raw-pointer native twin for the external-account query; keep it Cdecl to match native code.
	/// </summary>
	[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
	internal delegate void OnQueryUserInfoByExternalAccountCallbackInternal(System.IntPtr data);
}
