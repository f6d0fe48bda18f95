using System;
using System.Runtime.InteropServices;

namespace Epic.OnlineServices.Sessions
{
	/// <summary>
	/// Function prototype definition for callbacks passed to <see cref="SessionSearch.Find" />
	/// </summary>
	public delegate void SessionSearchOnFindCallback(SessionSearchFindCallbackInfo data);

	/// <summary>
	/// Native form takes a raw pointer to the result struct; keep Cdecl to match the C side.
	/// </summary>
	[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
	internal delegate void SessionSearchOnFindCallbackInternal(System.IntPtr data);
}
