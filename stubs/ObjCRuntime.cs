// Stands in for ObjCRuntime of the macOS host bindings (Xamarin.Mac / .NET for macOS): only
// NativeHandle, the type of an object's native handle (Foundation.NSString.Handle), which converts
// to IntPtr for native calls.
using System;

namespace ObjCRuntime
{
	public readonly struct NativeHandle
	{
		private readonly IntPtr handle;

		public NativeHandle(IntPtr handle)
		{
			this.handle = handle;
		}

		public static implicit operator IntPtr(NativeHandle value)
		{
			return value.handle;
		}
	}
}
