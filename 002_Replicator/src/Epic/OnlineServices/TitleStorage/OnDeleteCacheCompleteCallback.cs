using System;
using System.Runtime.InteropServices;

namespace Epic.OnlineServices.TitleStorage
{
	/// <summary>
	/// Function prototype definition for callbacks passed to <see cref="TitleStorageInterface.DeleteCache" />
	/// </summary>
	public delegate void OnDeleteCacheCompleteCallback(DeleteCacheCallbackInfo data);

	/// <summary>
	/// Native twin of the delete-cache callback; Cdecl and the single pointer argument must match
	/// the C side.
	/// </summary>
	[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
	internal delegate void OnDeleteCacheCompleteCallbackInternal(System.IntPtr data);
}
