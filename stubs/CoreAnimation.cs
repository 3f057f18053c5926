// Stands in for CoreAnimation of the macOS host bindings (Xamarin.Mac / .NET for macOS): CALayer,
// the backing layer of an AppKit.NSView (NSView.Layer), whose background colour is set.
using CoreGraphics;

namespace CoreAnimation
{
	public class CALayer
	{
		public CGColor BackgroundColor;
	}
}
