using System;
using System.Runtime.InteropServices;

namespace Epic.OnlineServices.TitleStorage
{
	/// <summary>
	/// Function prototype definition for callbacks passed to <see cref="TitleStorageInterface.ReadFile" />
	/// </summary>
	public delegate void OnFileTransferProgressCallback(FileTransferProgressCallbackInfo data);

	/// <summary>
	/// Raw-pointer form of the progress callback; keep Cdecl so native calls unwind correctly.
	/// </summary>
	[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
	internal delegate void OnFileTransferProgressCallbackInternal(System.IntPtr data);
}
