using System;
using System.Runtime.InteropServices;

namespace Epic.OnlineServices.TitleStorage
{
	/// <summary>
	/// Function prototype definition for callbacks passed to <see cref="TitleStorageInterface.QueryFileList" />
	/// </summary>
	public delegate void OnQueryFileListCompleteCallback(QueryFileListCallbackInfo data);

	/// <summary>
	/// Native twin for the file-list result; the pointer argument and Cdecl must match the C
	/// prototype.
	/// </summary>
	[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
	internal delegate void OnQueryFileListCompleteCallbackInternal(System.IntPtr data);
}
