using System;
using System.Runtime.InteropServices;

namespace Epic.OnlineServices.TitleStorage
{
	/// <summary>
	/// Function prototype definition for callbacks passed to <see cref="TitleStorageInterface.ReadFile" />
	/// </summary>
	public delegate void OnReadFileCompleteCallback(ReadFileCallbackInfo data);

	[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
	internal delegate void OnReadFileCompleteCallbackInternal(System.IntPtr data);
}
