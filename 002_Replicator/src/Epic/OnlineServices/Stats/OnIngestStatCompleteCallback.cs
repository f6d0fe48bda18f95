using System;
using System.Runtime.InteropServices;

namespace Epic.OnlineServices.Stats
{
	/// <summary>
	/// Function prototype definition for callbacks passed to <see cref="StatsInterface.IngestStat" />
	/// </summary>
	public delegate void OnIngestStatCompleteCallback(IngestStatCompleteCallbackInfo data);

	/// <summary>
	/// Receives a raw pointer from native code; Cdecl must match, and the signature must stay
	/// pointer-only.
	/// </summary>
	[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
	internal delegate void OnIngestStatCompleteCallbackInternal(System.IntPtr data);
}
