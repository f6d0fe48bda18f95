using System;
using System.Runtime.InteropServices;

namespace Epic.OnlineServices.TitleStorage
{
	/// <summary>
	/// Callback from <see cref="TitleStorageInterface.ReadFile" /> with pointer to file data.
	/// </summary>
	public delegate ReadResult OnReadFileDataCallback(ReadFileDataCallbackInfo data);

	/// <summary>
	/// Its return value goes straight back to native code, so only the defined ReadResult values
	/// should be returned.
	/// </summary>
	[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
	internal delegate ReadResult OnReadFileDataCallbackInternal(System.IntPtr data);
}
