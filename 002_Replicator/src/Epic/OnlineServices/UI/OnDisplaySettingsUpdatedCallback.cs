using System;
using System.Runtime.InteropServices;

namespace Epic.OnlineServices.UI
{
	/// <summary>
	/// Function prototype definition for callbacks passed to .
	/// This callback is invoked when the display settings have been updated.
	/// </summary>
	public delegate void OnDisplaySettingsUpdatedCallback(OnDisplaySettingsUpdatedCallbackInfo data);

	/// <summary>
	/// Native twin for the display-settings notification; keep the Cdecl convention and the pointer
	/// argument.
	/// </summary>
	[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
	internal delegate void OnDisplaySettingsUpdatedCallbackInternal(System.IntPtr data);
}
