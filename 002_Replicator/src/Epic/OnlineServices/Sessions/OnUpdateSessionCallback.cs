using System;
using System.Runtime.InteropServices;

namespace Epic.OnlineServices.Sessions
{
	/// <summary>
	/// Function prototype definition for callbacks passed to .
	/// <seealso cref="SessionsInterface.UpdateSession" />
	/// </summary>
	public delegate void OnUpdateSessionCallback(UpdateSessionCallbackInfo data);

	/// <summary>
	/// Native-side twin of the public delegate; Cdecl must match the C calling convention, or the
	/// stack is corrupted on return.
	/// </summary>
	[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
	internal delegate void OnUpdateSessionCallbackInternal(System.IntPtr data);
}
