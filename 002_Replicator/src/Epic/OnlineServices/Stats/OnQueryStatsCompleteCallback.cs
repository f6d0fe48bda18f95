using System;
using System.Runtime.InteropServices;

namespace Epic.OnlineServices.Stats
{
	/// <summary>
	/// Function prototype definition for callbacks passed to <see cref="StatsInterface.QueryStats" />
	/// </summary>
	public delegate void OnQueryStatsCompleteCallback(OnQueryStatsCompleteCallbackInfo data);

	/// <summary>
	/// Native twin taking the raw result pointer; the calling convention must stay Cdecl.
	/// </summary>
	[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
	internal delegate void OnQueryStatsCompleteCallbackInternal(System.IntPtr data);
}
