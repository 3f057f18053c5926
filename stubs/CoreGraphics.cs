// Stands in for CoreGraphics of the macOS host bindings (Xamarin.Mac / .NET for macOS): the
// geometry structs and the colour that App/Widgets/DialogWindow.Mac.cs lays its controls out with.
// Coordinates are nfloat (NFloat) as in the bindings.
using System.Runtime.InteropServices;

namespace CoreGraphics
{
	public struct CGPoint
	{
		public NFloat X;
		public NFloat Y;

		public CGPoint(NFloat x, NFloat y)
		{
			X = x;
			Y = y;
		}
	}

	public struct CGSize
	{
		public NFloat Width;
		public NFloat Height;

		public CGSize(NFloat width, NFloat height)
		{
			Width = width;
			Height = height;
		}
	}

	public struct CGRect
	{
		public NFloat X;
		public NFloat Y;
		public NFloat Width;
		public NFloat Height;

		public CGRect(NFloat x, NFloat y, NFloat width, NFloat height)
		{
			X = x;
			Y = y;
			Width = width;
			Height = height;
		}

		public CGRect(CGPoint location, CGSize size)
			: this(location.X, location.Y, size.Width, size.Height)
		{
		}

		/// <summary>
		/// The larger y edge (Y + Height); AppKit's y axis grows upwards, so this is the top.
		/// </summary>
		public NFloat Bottom
		{
			get { return Y + Height; }
		}
	}

	public class CGColor
	{
		public readonly NFloat Red;
		public readonly NFloat Green;
		public readonly NFloat Blue;

		public CGColor(NFloat red, NFloat green, NFloat blue)
		{
			Red = red;
			Green = green;
			Blue = blue;
		}
	}
}
