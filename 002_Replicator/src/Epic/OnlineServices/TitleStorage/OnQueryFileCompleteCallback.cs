using System;
using System.Runtime.InteropServices;

namespace Epic.OnlineServices.TitleStorage
{
	/// <summary>
	/// Function prototype definition for callbacks passed to <see cref="TitleStorageInterface.QueryFile" />
	/// </summary>
	public delegate void OnQueryFileCompleteCallback(QueryFileCallbackInfo data);

	/// <summary>
	/// Native twin taking the result pointer; must stay Cdecl.
	/// </summary>
	[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
	internal delegate void OnQueryFileCompleteCallbackInternal(System.IntPtr data);
}
