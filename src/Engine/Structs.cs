/*
 * Small value types for 2D engine geometry: integer, byte, float and bool vectors, float and
 * integer sizes, and float and integer rectangles stored as a top-left corner plus width and
 * height. The protobuf-tagged structs mirror types used at runtime, and implicit conversions let
 * values pass between the two forms without explicit casts. Dimension is the main rectangle type,
 * and DimensionExtensions builds inset, outset, moved, resized, scaled and aspect-fitted
 * rectangles from it. Nearly every extension takes its rectangle by readonly reference and returns
 * a new value. SetFromArray is the one that writes into the caller's variable.
 */
using Microsoft.Xna.Framework;
using Newtonsoft.Json;
using System;
using System.Reflection;
using System.Runtime.CompilerServices;
using Utilities;

namespace Engine
{
	/// <summary>
	/// Serializable mirror of IVector2d. The ProtoMember numbers are the field tags in the written
	/// data, so changing or reusing them stops earlier data from reading back into the right
	/// fields.
	/// </summary>
	[ProtoBuf.ProtoContract]
	[Obfuscation(ApplyToMembers = false)]
	public struct SerializableIVector2d
	{
		[Obfuscation]
		[ProtoBuf.ProtoMember(1)]
		public int X;
		[Obfuscation]
		[ProtoBuf.ProtoMember(2)]
		public int Y;

		public SerializableIVector2d(int x, int y)
		{
			this.X = x;
			this.Y = y;
		}

		public override string ToString()
		{
			return string.Format("[{0}, {1}]", X, Y);
		}

		/// <summary>
		/// Implicit conversions both ways copy X and Y field for field, so either type can be
		/// passed where the other is expected.
		/// </summary>
		public static implicit operator IVector2d (SerializableIVector2d v)
		{
			return new IVector2d (v.X, v.Y);
		}
		public static implicit operator SerializableIVector2d (IVector2d v)
		{
			return new SerializableIVector2d (v.X, v.Y);
		}
	}

	/// <summary>
	/// Pair of bytes, so each component only holds 0 to 255. Arithmetic done elsewhere must fit
	/// that range before it is stored here.
	/// </summary>
	[Obfuscation(ApplyToMembers = false)]
	public struct UCVector2d
	{
		[Obfuscation]
		public byte X;
		[Obfuscation]
		public byte Y;

		public UCVector2d(byte x, byte y)
		{
			this.X = x;
			this.Y = y;
		}

		public UCVector2d(byte v)
		{
			this.X = v;
			this.Y = v;
		}

		public UCVector2d(in UCVector2d v)
		{
			this.X = v.X;
			this.Y = v.Y;
		}

		public void CopyFrom(in UCVector2d v)
		{
			X = v.X;
			Y = v.Y;
		}

		public void Set (byte x, byte y)
		{
			X = x;
			Y = y;
		}

		public void Reset()
		{
			X = 0;
			Y = 0;
		}

		public void SetOne()
		{
			X = 1;
			Y = 1;
		}

		/// <summary>
		/// Compares the two components by value. Both must match for the result to be true.
		/// </summary>
		public bool IsEqualTo(UCVector2d v)
		{
			if (X == v.X && Y == v.Y)
			{
				return true;
			}

			return false;
		}

		public override string ToString()
		{
			return X.ToString() + ", " + Y.ToString();
		}
	}

	/// <summary>
	/// Two float slots that can be addressed by index through SetComponent, as well as by field
	/// name.
	/// </summary>
	[Obfuscation(ApplyToMembers =false)]
	public struct Array2
	{
		[Obfuscation]
		public float V0;
		[Obfuscation]
		public float V1;

		public Array2(float c0, float c1)
		{
			this.V0 = c0;
			this.V1 = c1;
		}

		/// <summary>
		/// Index 0 writes V0 and index 1 writes V1. Any other index logs a step and leaves both
		/// values unchanged instead of throwing.
		/// </summary>
		public void SetComponent(int index, float v)
		{
			if (index == 0)
			{
				V0 = v;
			}
			else if (index == 1)
			{
				V1 = v;
			}
			else
			{
				Log2.LogStep("Bad index: " + index.ToString());
			}
		}

		public void Set(float v0, float v1)
		{
			this.V0 = v0;
			this.V1 = v1;
		}
	}

	/// <summary>
	/// Protobuf form of Array2. The tags 1 and 2 fix the order of V0 and V1 in the written data.
	/// </summary>
	[ProtoBuf.ProtoContract]
	[Obfuscation(ApplyToMembers = false)]
	public struct SerializableArray2
	{
		[Obfuscation]
		[ProtoBuf.ProtoMember(1)]
		public float V0;
		[Obfuscation]
		[ProtoBuf.ProtoMember(2)]
		public float V1;

		public SerializableArray2(float v0, float v1)
		{
			this.V0 = v0;
			this.V1 = v1;
		}

		public override string ToString()
		{
			return string.Format("[{0}, {1}]", V0, V1);
		}

		/// <summary>
		/// Implicit conversions copy both floats, so runtime code can work with Array2 and save
		/// SerializableArray2.
		/// </summary>
		public static implicit operator Array2(SerializableArray2 v)
		{
			return new Array2(v.V0, v.V1);
		}
		public static implicit operator SerializableArray2(Array2 v)
		{
			return new SerializableArray2(v.V0, v.V1);
		}

		/// <summary>
		/// Behaves like Array2.SetComponent: an index other than 0 or 1 is logged and ignored.
		/// </summary>
		public void SetComponent(int index, float v)
		{
			if (index == 0)
			{
				V0 = v;
			}
			else if (index == 1)
			{
				V1 = v;
			}
			else
			{
				Log2.LogStep("Bad index: " + index.ToString());
			}
		}
	}

	[Obfuscation(ApplyToMembers = false)]
	public struct BVector3d
	{
		[Obfuscation] public bool X;
		[Obfuscation] public bool Y;
		[Obfuscation] public bool Z;

		public BVector3d(bool x, bool y, bool z)
		{
			this.X = x;
			this.Y = y;
			this.Z = z;
		}

		public void Set(bool x, bool y, bool z)
		{
			this.X = x;
			this.Y = y;
			this.Z = z;
		}
	}


	/// <summary>
	/// Float width and height with component-wise operators. Nothing here clamps to non-negative
	/// values, so subtraction or negation can produce negative sizes.
	/// </summary>
	[Obfuscation(ApplyToMembers =false)]
	public struct Size
	{
		[Obfuscation]
		public float W;
		[Obfuscation]
		public float H;

		public Size(float w, float h)
		{
			this.W = w;
			this.H = h;
		}

		public Size(float v)
		{
			this.W = v;
			this.H = v;
		}

		public Size(in Size v)
		{
			this.W = v.W;
			this.H = v.H;
		}
		public void CopyFrom(in Size v)
		{
			this.W = v.W;
			this.H = v.H;
		}

		public void Set(float w, float h)
		{
			this.W = w;
			this.H = h;
		}

		public void SetZero()
		{
			this.W = 0;
			this.H = 0;
		}

		public void SetOne()
		{
			this.W = 1;
			this.H = 1;
		}

		/// <summary>
		/// Uses exact float equality, so sizes that differ only by rounding error compare unequal.
		/// </summary>
		public bool IsEqualTo(in Size s)
		{
			return this.W == s.W && this.H == s.H;
		}


		/// <summary>
		/// Computed members carry JsonIgnore so Newtonsoft serializes only W and H, and derived
		/// values are not written twice.
		/// </summary>
		[JsonIgnore]
		public float HalfWidth { get => W / 2; }
		[JsonIgnore]
		public float HalfHeight { get => H / 2; }

		public static Size operator -(Size v)
		{
			return new Size(-v.W, -v.H);
		}

		public static Size operator +(Size v1, float s)
		{
			return new Size(v1.W + s, v1.H + s);
		}

		public static Size operator -(Size v1, float s)
		{
			return new Size(v1.W - s, v1.H - s);
		}

		public static Size operator *(Size v1, float s)
		{
			return new Size(v1.W * s, v1.H * s);
		}

		/// <summary>
		/// Float division, so a zero divisor gives infinity or NaN instead of an exception.
		/// </summary>
		public static Size operator /(Size v1, float s)
		{
			return new Size(v1.W / s, v1.H / s);
		}

		public static Size operator +(Size v1, Size v2)
		{
			return new Size(v1.W + v2.W, v1.H + v2.H);
		}

		public static Size operator -(Size v1, Size v2)
		{
			return new Size(v1.W - v2.W, v1.H - v2.H);
		}

		public static Size operator *(Size v1, Size v2)
		{
			return new Size(v1.W * v2.W, v1.H * v2.H);
		}

		/// <summary>
		/// Divides each component by its own counterpart, for example 100 x 50 divided by 4 x 5
		/// gives 25 x 10.
		/// </summary>
		public static Size operator /(Size v1, Size v2)
		{
			return new Size(v1.W / v2.W, v1.H / v2.H);
		}

		/// <summary>
		/// Rounds each side through MathUtil.Round before formatting, for compact text such as "13
		/// x 8".
		/// </summary>
		public string ToRoundedString()
		{
			return MathUtil.Round(W).ToString() + " x " + MathUtil.Round(H).ToString();
		}

		public string ToStringOneDecimal()
		{
			return W.ToString("F1") + " x " + H.ToString("F1");
		}

		public override string ToString()
		{
			// Always three decimals, for example 12.5 x 8 prints as "12.500 x 8.000".
			return W.ToString("F3") + " x " + H.ToString("F3");
		}

		/// <summary>
		/// Shared zero-size value. Being a struct, each read hands the caller its own value, so
		/// changing it does not affect the stored field.
		/// </summary>
		public static Size Zero { get => zero; }

		private static readonly Size zero = new Size(0.0f);
	}


	/// <summary>
	/// Integer width and height, for pixel or cell counts.
	/// </summary>
	[Obfuscation(ApplyToMembers =false)]
	public struct ISize
	{
		[Obfuscation]
		public int W;
		[Obfuscation]
		public int H;

		public ISize (int w, int h)
		{
			this.W = w;
			this.H = h;
		}

		public ISize (int v)
		{
			this.W = v;
			this.H = v;
		}

		public ISize (in ISize v)
		{
			this.W = v.W;
			this.H = v.H;
		}
		public void CopyFrom (in ISize v)
		{
			this.W = v.W;
			this.H = v.H;
		}

		public void Set (int w, int h)
		{
			this.W = w;
			this.H = h;
		}

		public void SetZero ()
		{
			this.W = 0;
			this.H = 0;
		}

		public void SetOne()
		{
			this.W = 1;
			this.H = 1;
		}

		public bool IsEqualTo (in ISize s)
		{
			return this.W == s.W && this.H == s.H;
		}


		/// <summary>
		/// Divides by 2f so odd sizes keep the half, for example a width of 5 gives 2.5 rather than
		/// 2.
		/// </summary>
		[JsonIgnore]
		public float HalfWidth { get => W / 2f; }
		[JsonIgnore]
		public float HalfHeight { get => H / 2f; }


		public static ISize operator *(ISize v1, int s)
		{
			return new ISize (v1.W * s, v1.H * s);
		}

		/// <summary>
		/// Integer division truncates toward zero, for example 7 x 5 divided by 2 gives 3 x 2. A
		/// divisor of 0 throws DivideByZeroException.
		/// </summary>
		public static ISize operator /(ISize v1, int s)
		{
			return new ISize (v1.W / s, v1.H / s);
		}


		/// <summary>
		/// Declared here because one operand is ISize. This scales a fractional vector to pixels,
		/// for example (0.5, 0.25) times 800 x 600 gives (400, 150).
		/// </summary>
		public static Vector2 operator *(Vector2 v1, ISize s)
		{
			return new Vector2(v1.X * s.W, v1.Y * s.H);
		}

		/// <summary>
		/// Inverse of the multiply, turning a pixel position into a fraction of the size. A zero W
		/// or H gives infinity or NaN because the division is done in float.
		/// </summary>
		public static Vector2 operator /(Vector2 v1, ISize s)
		{
			return new Vector2(v1.X / s.W, v1.Y / s.H);
		}


		public override string ToString ()
		{
			return W.ToString () + " x " + H.ToString ();
		}
	}


	/// <summary>
	/// Float rectangle as top-left X, Y plus width W and height H. The four protobuf tags fix the
	/// field order in saved data. Equality, hashing and both operators all go through IsEqualTo.
	/// </summary>
	[Obfuscation(ApplyToMembers =false)]
	[ProtoBuf.ProtoContract]
	public struct Dimension
	{
		[Obfuscation]
		[ProtoBuf.ProtoMember(1)]
		public float X;
		[Obfuscation]
		[ProtoBuf.ProtoMember(2)]
		public float Y;
		[Obfuscation]
		[ProtoBuf.ProtoMember(3)]
		public float W;
		[Obfuscation]
		[ProtoBuf.ProtoMember(4)]
		public float H;


		public Dimension (float x, float y, float w, float h)
		{
			this.X = x;
			this.Y = y;
			this.W = w;
			this.H = h;
		}


		/// <summary>
		/// Fills X and Y from the position and W and H from the size.
		/// </summary>
		public Dimension (Vector2 pos, Size size)
		{
			this.X = pos.X;
			this.Y = pos.Y;
			this.W = size.W;
			this.H = size.H;
		}


		public Dimension (float x, float y, Size size)
		{
			this.X = x;
			this.Y = y;
			this.W = size.W;
			this.H = size.H;
		}


		public Dimension (in Dimension d)
		{
			this.X = d.X;
			this.Y = d.Y;
			this.W = d.W;
			this.H = d.H;
		}

		public void CopyFrom (in Dimension d)
		{
			this.X = d.X;
			this.Y = d.Y;
			this.W = d.W;
			this.H = d.H;
		}

		public void Set (float x, float y, float w, float h)
		{
			this.X = x;
			this.Y = y;
			this.W = w;
			this.H = h;
		}

		public void SetFromPositionAndSize (Vector2 pos, Size size)
		{
			this.X = pos.X;
			this.Y = pos.Y;
			this.W = size.W;
			this.H = size.H;
		}

		public void SetZero ()
		{
			this.X = 0;
			this.Y = 0;
			this.W = 0;
			this.H = 0;
		}

		/// <summary>
		/// Exact float comparison of all four fields. The == and != operators and Equals all use
		/// this method.
		/// </summary>
		public bool IsEqualTo (in Dimension other)
		{
			if (other.X == X && other.Y == Y && other.W == W && other.H == H)
			{
				return true;
			}

			return false;
		}

		#region Properties
		/// <summary>
		/// Left and Top only read. Right, Bottom, CenterX and CenterY setters move the rectangle
		/// while keeping W and H, for example setting Right to 50 on a 20-wide rectangle puts X at
		/// 30.
		/// </summary>
		[JsonIgnore]
		public float Left { get => X; }
		[JsonIgnore]
		public float Right { get => X + W; set => X = value - W; }
		[JsonIgnore]
		public float Top { get => Y; }
		[JsonIgnore]
		public float Bottom { get => Y + H; set => Y = value - H; }
		[JsonIgnore]
		public float CenterX { get => X + (W / 2); set => X = value - (W / 2); }
		[JsonIgnore]
		public float CenterY { get => Y + (H / 2); set => Y = value - (H / 2); }
		/// <summary>
		/// Built from CenterX and CenterY, so it is the midpoint even when W or H is negative.
		/// </summary>
		[JsonIgnore]
		public Vector2 Center { get => new Vector2(CenterX, CenterY); }
		[JsonIgnore]
		public Size Size { get => new Size(W, H); }
		[JsonIgnore]
		public float HalfWidth { get => W / 2f; }
		[JsonIgnore]
		public float HalfHeight { get => H / 2f; }
		#endregion


		/// <summary>
		/// Maps a fraction across the width: 0 gives the left edge, 0.5 the center and 1 the right
		/// edge. Values outside 0 to 1 extrapolate beyond the rectangle.
		/// </summary>
		public float InterpolateX (float v)
		{
			return X + (W * v);
		}

		public float InterpolateY (float v)
		{
			return Y + (H * v);
		}

		/// <summary>
		/// Moves the left edge to v while the right edge stays where it was. For example X 10, W 20
		/// (right edge 30) with v 15 gives X 15, W 15. The old Right must be read before X changes,
		/// because Right is computed from X.
		/// </summary>
		public void SetRight (float v)
		{
			float r = Right;
			X = v;
			W = r - X;
		}

		/// <summary>
		/// Keeps X and sets the width so the right edge lands on v. A v left of X gives a negative
		/// width.
		/// </summary>
		public void SetWidthToRight(float v)
		{
			W = v - X;
		}

		/// <summary>
		/// Vertical counterpart of SetRight: moves Y to v and keeps the bottom edge fixed by
		/// reading Bottom first.
		/// </summary>
		public void SetBottom (float v)
		{
			float b = Bottom;
			Y = v;
			H = b - Y;
		}

		public void SetHeightToBottom(float v)
		{
			H = v - Y;
		}

		/// <summary>
		/// CenterX is read before W is replaced, so the new width is spread evenly around the old
		/// center.
		/// </summary>
		public void SetWidthAroundCenterX (float width)
		{
			this.X = this.CenterX - width / 2;
			this.W = width;
		}

		/// <summary>
		/// Keeps the right edge and sets a new width, moving X to match. Right is evaluated with
		/// the old W before W is assigned.
		/// </summary>
		public void SetLeftFromRight (float width)
		{
			this.X = this.Right - width;
			this.W = width;
		}

		public void SetHeightAroundCenterY (float height)
		{
			this.Y = this.CenterY - height / 2;
			this.H = height;
		}

		public override string ToString ()
		{
			return string.Format ("{0},{1} {2}x{3}", X, Y, W, H);
		}

		/// <summary>
		/// Rounds each field with System.Math.Round, which rounds halves to even by default, so 2.5
		/// becomes 2 and 3.5 becomes 4.
		/// </summary>
		public string ToRoundedString()
		{
			return string.Format("{0},{1} {2}x{3}", System.Math.Round(X), System.Math.Round(Y), System.Math.Round(W), System.Math.Round(H));
		}

		public static bool operator == (in Dimension value1, in Dimension value2)
		{
			return value1.IsEqualTo (in value2);
		}

		public static bool operator != (in Dimension value1, in Dimension value2)
		{
			return !value1.IsEqualTo (in value2);
		}

		/// <summary>
		/// Only another boxed Dimension can be equal. A null or any other type gives false.
		/// </summary>
		public override bool Equals (object o)
		{
			if (o != null && o.GetType () == this.GetType ())
			{
				return this.IsEqualTo ((Dimension)o);
			}
			else
			{
				return false;
			}
			
		}

		/// <summary>
		/// Sums the fields and truncates to int, so equal rectangles give equal hashes. Different
		/// rectangles with the same rounded sum, such as 1,0,0,0 and 0,1,0,0, share a hash.
		/// </summary>
		public override int GetHashCode ()
		{
			return (int)(X + Y + W + H);
		}



		/// <summary>
		/// Adds field by field, including W and H, so this both moves and resizes the rectangle.
		/// </summary>
		public static Dimension operator +(in Dimension d1, in Dimension d2)
		{
			return new Dimension (d1.X + d2.X, d1.Y + d2.Y, d1.W + d2.W, d1.H + d2.H);
		}

		public static Dimension operator -(in Dimension d1, in Dimension d2)
		{
			return new Dimension (d1.X - d2.X, d1.Y - d2.Y, d1.W - d2.W, d1.H - d2.H);
		}
	}
}

namespace Utilities
{
	/// <summary>
	/// Extension methods for Engine.Dimension. Most take the rectangle with 'in this' and return a
	/// new rectangle, leaving the caller's value as it was.
	/// </summary>
	public static class DimensionExtensions
	{
		#region Dimension extensions

		/// <summary>
		/// Takes 'ref this', so it writes into the caller's variable. It needs exactly four values
		/// in X, Y, W, H order. A null array or any other length is logged, returns false and
		/// leaves the rectangle unchanged.
		/// </summary>
		public static bool SetFromArray (ref this Engine.Dimension dim, float[] v)
		{
			if (v == null)
			{
				Log2.LogStep ("No array.");
				return false;
			}

			if (v.Length != 4)
			{
				Log2.LogStep (string.Format ("Array has length of {0}.", v.Length));
				return false;
			}

			dim.X = v[0];
			dim.Y = v[1];
			dim.W = v[2];
			dim.H = v[3];

			return true;
		}

		#region Dimension Inflation Extensions

		/// <summary>
		/// Shrinks by the same amount on every side, so W and H each lose twice the amount. Nothing
		/// clamps the result, so deflating a 10-wide rectangle by 6 gives a width of -2.
		/// </summary>
		public static Engine.Dimension Deflate (in this Engine.Dimension d, float all)
		{
			return new Engine.Dimension (d.X + all, d.Y + all, d.W - all - all, d.H - all - all);
		}

		public static Engine.Dimension Deflate (in this Engine.Dimension d, Vector2 v)
		{
			return new Engine.Dimension (d.X + v.X, d.Y + v.Y, d.W - v.X - v.X, d.H - v.Y - v.Y);
		}

		public static Engine.Dimension Deflate (in this Engine.Dimension d, float horizontal, float vertical)
		{
			return new Engine.Dimension (d.X + horizontal, d.Y + vertical, d.W - horizontal - horizontal, d.H - vertical - vertical);
		}

		/// <summary>
		/// Each edge moves inward by its own amount. For example 0,0 100x50 with left 5, top 2,
		/// right 10, bottom 3 gives 5,2 85x45.
		/// </summary>
		public static Engine.Dimension DeflateByEdges (in this Engine.Dimension d, float left, float top, float right, float bottom)
		{
			return new Engine.Dimension (d.X + left, d.Y + top, d.W - left - right, d.H - top - bottom);
		}

		/// <summary>
		/// Moves the origin by the margin's Left and Top and removes its TotalWidth and TotalHeight
		/// from the size.
		/// </summary>
		public static Engine.Dimension DeflateByMargin (in this Engine.Dimension d, in Engine.Margin margin)
		{
			return new Engine.Dimension (d.X + margin.Left, d.Y + margin.Top, d.W - margin.TotalWidth,	d.H - margin.TotalHeight);
		}

		public static Engine.Dimension DeflateHorizontal (in this Engine.Dimension d, float all)
		{
			return new Engine.Dimension (d.X + all, d.Y, d.W - all - all, d.H);
		}

		public static Engine.Dimension DeflateVertical (in this Engine.Dimension d, float all)
		{
			return new Engine.Dimension (d.X, d.Y + all, d.W, d.H - all - all);
		}

		/// <summary>
		/// Mirror of Deflate: moves the origin out by the amount and adds twice the amount to each
		/// dimension.
		/// </summary>
		public static Engine.Dimension Inflate (in this Engine.Dimension d, float all)
		{
			return new Engine.Dimension (d.X - all, d.Y - all, d.W + all + all, d.H + all + all);
		}

		public static Engine.Dimension Inflate (in this Engine.Dimension d, Vector2 v)
		{
			return new Engine.Dimension (d.X - v.X, d.Y - v.Y, d.W + v.X + v.X, d.H + v.Y + v.Y);
		}

		public static Engine.Dimension Inflate (in this Engine.Dimension d, float horizontal, float vertical)
		{
			return new Engine.Dimension (d.X - horizontal, d.Y - vertical, d.W + horizontal + horizontal, d.H + vertical + vertical);
		}

		public static Engine.Dimension InflateByEdges (in this Engine.Dimension d, float left, float top, float right, float bottom)
		{
			return new Engine.Dimension (d.X - left, d.Y - top, d.W + left + right, d.H + top + bottom);
		}

		public static Engine.Dimension InflateByMargin (in this Engine.Dimension d, in Engine.Margin margin)
		{
			return new Engine.Dimension (d.X - margin.Left, d.Y - margin.Top, d.W + margin.TotalWidth,	d.H + margin.TotalHeight);
		}

		/// <summary>
		/// Deflate by percentage. Percentage should be a fraction (0-1).
		/// </summary>
		public static Engine.Dimension DeflateRelative (in this Engine.Dimension d, float all)
		{
			// Each side moves in by the fraction times that axis length. For example 0.1 on
			// 200x100 takes 20 from each horizontal side and 10 from each vertical side, giving
			// 160x80.
			float horizontal = all * d.W;
			float vertical = all * d.H;

			return new Engine.Dimension (d.X + horizontal, d.Y + vertical, d.W - horizontal - horizontal, d.H - vertical - vertical);
		}

		/// <summary>
		/// Deflate by percentage. Percentage should be a fraction (0-1).
		/// </summary>
		public static Engine.Dimension DeflateRelative (in this Engine.Dimension d, Vector2 v)
		{
			float horizontal = v.X * d.W;
			float vertical = v.Y * d.H;

			return new Engine.Dimension (d.X + horizontal, d.Y + vertical, d.W - horizontal - horizontal, d.H - vertical - vertical);
		}

		/// <summary>
		/// Deflate by percentage. Percentage should be a fraction (0-1).
		/// </summary>
		public static Engine.Dimension DeflateRelative (in this Engine.Dimension d, float horizontal, float vertical)
		{
			horizontal *= d.W;
			vertical *= d.H;

			return new Engine.Dimension (d.X + horizontal, d.Y + vertical, d.W - horizontal - horizontal, d.H - vertical - vertical);
		}

		/// <summary>
		/// Deflate by percentage. Percentage should be a fraction (0-1).
		/// </summary>
		public static Engine.Dimension DeflateRelative (in this Engine.Dimension d, float left, float top, float right, float bottom)
		{
			// Left and right are scaled by the width and top and bottom by the height, all from
			// the original size, before the edges are moved.
			left *= d.W;
			top *= d.H;
			right *= d.W;
			bottom *= d.H;

			return new Engine.Dimension (d.X + left, d.Y + top, d.W - left - right, d.H - top - bottom);
		}

		/// <summary>
		/// Inflate by percentage. Percentage should be a fraction (0-1).
		/// </summary>
		public static Engine.Dimension InflateRelative (in this Engine.Dimension d, float all)
		{
			// Fraction of each axis added to every side, for example 0.1 on 200x100 gives 240x120
			// with the origin moved by -20, -10.
			float horizontal = all * d.W;
			float vertical = all * d.H;

			return new Engine.Dimension (d.X - horizontal, d.Y - vertical, d.W + horizontal + horizontal, d.H + vertical + vertical);
		}

		/// <summary>
		/// Inflate by percentage. Percentage should be a fraction (0-1).
		/// </summary>
		public static Engine.Dimension InflateRelative (in this Engine.Dimension d, Vector2 v)
		{
			float horizontal = v.X * d.W;
			float vertical = v.Y * d.H;

			return new Engine.Dimension (d.X - horizontal, d.Y - vertical, d.W + horizontal + horizontal, d.H + vertical + vertical);
		}

		/// <summary>
		/// Inflate by percentage. Percentage should be a fraction (0-1).
		/// </summary>
		public static Engine.Dimension InflateRelative (in this Engine.Dimension d, float horizontal, float vertical)
		{
			horizontal *= d.W;
			vertical *= d.H;

			return new Engine.Dimension (d.X - horizontal, d.Y - vertical, d.W + horizontal + horizontal, d.H + vertical + vertical);
		}

		/// <summary>
		/// Inflate by percentage. Percentage should be a fraction (0-1).
		/// </summary>
		public static Engine.Dimension InflateRelative (in this Engine.Dimension d, float left, float top, float right, float bottom)
		{
			left *= d.W;
			top *= d.H;
			right *= d.W;
			bottom *= d.H;

			return new Engine.Dimension (d.X - left, d.Y - top, d.W + left + right, d.H + top + bottom);
		}

		#endregion

		#region Position

		/// <summary>
		/// Moves the origin only. Width and height stay the same.
		/// </summary>
		public static Engine.Dimension Translate (in this Engine.Dimension d, in Vector2 v)
		{
			return new Engine.Dimension (d.X + v.X, d.Y + v.Y, d.W, d.H);
		}

		public static Engine.Dimension Translate (in this Engine.Dimension d, float x, float y)
		{
			return new Engine.Dimension (d.X + x, d.Y + y, d.W, d.H);
		}

		#endregion

		#region Size

		/// <summary>
		/// Adds to W and H only, so the rectangle grows right and down from a fixed top-left
		/// corner.
		/// </summary>
		public static Engine.Dimension Grow (in this Engine.Dimension d, float w, float h)
		{
			return new Engine.Dimension (d.X, d.Y, d.W + w, d.H + h);
		}

		public static Engine.Dimension Grow (in this Engine.Dimension d, in Engine.Size s)
		{
			return new Engine.Dimension (d.X, d.Y, d.W + s.W, d.H + s.H);
		}

		public static Engine.Dimension Grow (in this Engine.Dimension d, in Vector2 v)
		{
			return new Engine.Dimension (d.X, d.Y, d.W + v.X, d.H + v.Y);
		}

		public static Engine.Dimension GrowHeight (in this Engine.Dimension d, float h)
		{
			return new Engine.Dimension (d.X, d.Y, d.W, d.H + h);
		}

		#endregion

		#region Width and Height

		/// <summary>
		/// Absolute width and height placed around the old center, for example center 50,50 with
		/// 20x10 gives 40,45 20x10.
		/// </summary>
		public static Engine.Dimension SetSizeAroundCenter (in this Engine.Dimension d, float w, float h)
		{
			return new Engine.Dimension (d.CenterX - w / 2, d.CenterY - h / 2, w, h);
		}

		public static Engine.Dimension SetWidthAroundCenter (in this Engine.Dimension d, float w)
		{
			return new Engine.Dimension (d.CenterX - w / 2, d.Y, w, d.H);
		}

		/// <summary>
		/// Keeps the right edge at X + W and puts the new width to its left.
		/// </summary>
		public static Engine.Dimension SetWidthFromRight (in this Engine.Dimension d, float w)
		{
			return new Engine.Dimension (d.X + d.W - w, d.Y, w, d.H);
		}

		public static Engine.Dimension SetHeight (in this Engine.Dimension d, float h)
		{
			return new Engine.Dimension (d.X, d.Y, d.W, h);
		}

		/// <summary>
		/// Keeps the bottom edge and puts the new height above it.
		/// </summary>
		public static Engine.Dimension SetHeightFromBottom (in this Engine.Dimension d, float h)
		{
			return new Engine.Dimension (d.X, d.Y + d.H - h, d.W, h);
		}

		/// <summary>
		/// Moves the top edge to y while the bottom stays fixed, so the height becomes the old
		/// Bottom minus y.
		/// </summary>
		public static Engine.Dimension SetTop (in this Engine.Dimension d, float y)
		{
			return new Engine.Dimension (d.X, y, d.W, d.Bottom - y);
		}

		#endregion

		#region Width and Height by percentage

		/// <summary>
		/// Unlike SetSizeAroundCenter, w and h here are fractions of the current size. For example
		/// 0.5, 0.5 on 0,0 100x60 gives 25,15 50x30.
		/// </summary>
		public static Engine.Dimension SetSizeAroundCenter2 (in this Engine.Dimension d, float w, float h)
		{
			float w1 = d.W * w;
			float h1 = d.H * h;
			return new Engine.Dimension (d.CenterX - w1 / 2, d.CenterY - h1 / 2, w1, h1);
		}

		public static Engine.Dimension ScaleBy (in this Engine.Dimension d, float wh) => ScaleUniformAroundCenter (in d, wh);
		/// <summary>
		/// Same result as ScaleBy: both forward to ScaleUniformAroundCenter.
		/// </summary>
		public static Engine.Dimension G (in this Engine.Dimension d, float wh) => ScaleUniformAroundCenter (in d, wh);

		/// <summary>
		/// Multiplies both sides by one factor and keeps the center. Factors above 1 enlarge the
		/// rectangle, and negative factors give negative sizes.
		/// </summary>
		public static Engine.Dimension ScaleUniformAroundCenter (in this Engine.Dimension d, float wh)
		{
			float w1 = d.W * wh;
			float h1 = d.H * wh;
			return new Engine.Dimension (d.CenterX - w1 / 2, d.CenterY - h1 / 2, w1, h1);
		}

		/// <summary>
		/// Scales both sides by fractions and keeps the left edge and vertical center.
		/// </summary>
		public static Engine.Dimension ScaleFromLeftCenter (in this Engine.Dimension d, float w, float h)
		{
			float w1 = d.W * w;
			float h1 = d.H * h;
			return new Engine.Dimension (d.X, d.CenterY - h1 / 2, w1, h1);
		}

		public static Engine.Dimension ScaleFromRightCenter (in this Engine.Dimension d, float w, float h)
		{
			float w1 = d.W * w;
			float h1 = d.H * h;
			return new Engine.Dimension (d.Right - w1, d.CenterY - h1 / 2, w1, h1);
		}

		/// <summary>
		/// Scales width and height by fractions, centers horizontally and keeps the top edge.
		/// </summary>
		public static Engine.Dimension ScaleWidthAroundCenter (in this Engine.Dimension d, float w, float h)
		{
			float w1 = d.W * w;
			float h1 = d.H * h;
			return new Engine.Dimension (d.CenterX - w1 / 2, d.Y, w1, h1);
		}

		/// <summary>
		/// Scales both sides, keeps the horizontal center and puts the new bottom on the old
		/// Bottom.
		/// </summary>
		public static Engine.Dimension ScaleFromBottomCenter (in this Engine.Dimension d, float w, float h)
		{
			float w1 = d.W * w;
			float h1 = d.H * h;
			return new Engine.Dimension (d.CenterX - w1 / 2, d.Bottom - h1, w1, h1);
		}

		public static Engine.Dimension ScaleFromBottomCenter (in this Engine.Dimension d, float wh)
		{
			return ScaleFromBottomCenter (in d, wh, wh);
		}

		public static Engine.Dimension ScaleFromTopLeft (in this Engine.Dimension d, float w, float h)
		{
			float w1 = d.W * w;
			float h1 = d.H * h;
			return new Engine.Dimension (d.X, d.Y, w1, h1);
		}

		/// <summary>
		/// Keeps the top and right edges, so the scaled rectangle stays in the top-right corner.
		/// </summary>
		public static Engine.Dimension ScaleFromTopRight (in this Engine.Dimension d, float w, float h)
		{
			float w1 = d.W * w;
			float h1 = d.H * h;
			return new Engine.Dimension (d.Right - w1, d.Y, w1, h1);
		}

		/// <summary>
		/// Scales only the width around the horizontal center. Y and H stay the same.
		/// </summary>
		public static Engine.Dimension ScaleWidthAroundCenter (in this Engine.Dimension d, float w)
		{
			float w1 = w * d.W;
			return new Engine.Dimension (d.CenterX - w1 / 2, d.Y, w1, d.H);
		}

		/// <summary>
		/// Scales only the height, keeping the bottom edge fixed.
		/// </summary>
		public static Engine.Dimension ScaleHeightFromBottom (in this Engine.Dimension d, float h)
		{
			float h1 = h * d.H;
			return new Engine.Dimension (d.X, d.Bottom - h1, d.W, h1);
		}

		public static Engine.Dimension ScaleAroundCenter (in this Engine.Dimension d, float percent)
		{
			return SetSizeAroundCenter2 (in d, percent, percent);
		}

		#endregion

		#region Aspect ratio

		/// <summary>
		/// Set the AspectRatio.
		/// </summary>
		/// <param name="ratio">Width divided by height</param>
		public static Engine.Dimension FitToAspectRatio (in this Engine.Dimension d, float ratio)
		{
			// A rectangle with no positive area is returned unchanged, since there is nothing to
			// fit into.
			if (d.W <= 0 || d.H <= 0)
			{
				return d;
			}

			// A ratio of zero or less is logged and the input is returned unchanged.
			if (ratio <= 0)
			{
				Log2.LogNoteD (null);
				return d;
			}

			// Starts from a copy and shrinks first by width and then by height until both fit. For
			// example 0,0 300x100 with ratio 2 gives 600x300, then 300x150, then 200x100, which is
			// then centered at 150,50.
			Engine.Dimension tmp = d;
			tmp.W = d.W * ratio;
			tmp.H = d.W;
			if (tmp.W > d.W)
			{
				tmp.W = d.W;
				tmp.H = d.W / ratio;
			}
			if (tmp.H > d.H)
			{
				tmp.H = d.H;
				tmp.W = d.H * ratio;
			}
			// Centering runs after the final W and H are set, because the CenterX and CenterY
			// setters subtract half the current size.
			tmp.CenterX = d.CenterX;
			tmp.CenterY = d.CenterY;
			return tmp;
		}

		/// <summary>
		/// Set the AspectRatio.
		/// </summary>
		/// <param name="ratio">Width divided by height</param>
		public static Engine.Dimension FitToAspectRatioBottom (in this Engine.Dimension d, float ratio)
		{
			// Same guards as FitToAspectRatio: no positive area, or a ratio of zero or less,
			// returns the input unchanged.
			if (d.W <= 0 || d.H <= 0)
			{
				return d;
			}

			if (ratio <= 0)
			{
				Log2.LogNoteD (null);
				return d;
			}

			// Same fitting steps as FitToAspectRatio, but the result is centered horizontally and
			// its bottom is aligned with the original bottom.
			Engine.Dimension tmp = d;
			tmp.W = d.W * ratio;
			tmp.H = d.W;
			if (tmp.W > d.W)
			{
				tmp.W = d.W;
				tmp.H = d.W / ratio;
			}
			if (tmp.H > d.H)
			{
				tmp.H = d.H;
				tmp.W = d.H * ratio;
			}
			tmp.CenterX = d.CenterX;
			// The Bottom setter uses the final H, so it must run after the size is settled.
			tmp.Bottom = d.Bottom;
			return tmp;
		}

		#endregion

		#region Set

		/// <summary>
		/// A null argument keeps the field as it is. A value is added to the field, for example x 5
		/// on X 10 gives 15.
		/// </summary>
		public static Engine.Dimension AdjustBy (in this Engine.Dimension dimension, float? x, float? y, float? w, float? h)
		{
			return new Engine.Dimension (x.HasValue ? dimension.X + x.Value : dimension.X,
				y.HasValue ? dimension.Y + y.Value : dimension.Y,
				w.HasValue ? dimension.W + w.Value : dimension.W,
				h.HasValue ? dimension.H + h.Value : dimension.H);
		}

		/// <summary>
		/// Like AdjustBy, but a value replaces the field instead of being added to it. A null
		/// argument still keeps the field.
		/// </summary>
		public static Engine.Dimension SetOptional (in this Engine.Dimension dimension, float? x,
																float? y,
																float? w,
																float? h)
		{
			return new Engine.Dimension (x.HasValue ? x.Value : dimension.X,
				y.HasValue ? y.Value : dimension.Y,
				w.HasValue ? w.Value : dimension.W,
				h.HasValue ? h.Value : dimension.H);
		}

		#endregion

		#region ContainsPoint

		/// <summary>
		/// Left and top edges are inclusive and right and bottom are exclusive, so for X 0, W 10
		/// the point 0 is inside and 10 is not. A rectangle with zero or negative width or height
		/// contains no points.
		/// </summary>
		public static bool ContainsPoint (in this Engine.Dimension d, in Vector2 p)
		{
			if (p.X >= d.X && p.Y >= d.Y && p.X < d.Right && p.Y < d.Bottom)
			{
				return true;
			}

			return false;
		}

		/// <summary>
		/// Compares the integer coordinates against the float edges, with the same inclusive and
		/// exclusive edges as the Vector2 overload.
		/// </summary>
		public static bool ContainsPoint (in this Engine.Dimension d, in Engine.IVector2d p)
		{
			if (p.X >= d.X && p.Y >= d.Y && p.X < d.Right && p.Y < d.Bottom)
			{
				return true;
			}

			return false;
		}

		public static bool ContainsPoint (in this Engine.Dimension d, float x, float y)
		{
			if (x >= d.X && y >= d.Y && x < d.Right && y < d.Bottom)
			{
				return true;
			}

			return false;
		}

		#endregion

		#endregion
	}
}

namespace Engine
{
	/// <summary>
	/// Integer rectangle, convertible to a float Dimension through ToDimension. It can be built
	/// from an XNA Rectangle's X, Y, Width and Height.
	/// </summary>
	[Obfuscation(ApplyToMembers =false)]
	public struct IDimension
	{
		[Obfuscation]
		public int X;
		[Obfuscation]
		public int Y;
		[Obfuscation]
		public int W;
		[Obfuscation]
		public int H;

		public IDimension (int x, int y, int w, int h)
		{
			this.X = x;
			this.Y = y;
			this.W = w;
			this.H = h;
		}

		public IDimension (in IDimension d)
		{
			this.X = d.X;
			this.Y = d.Y;
			this.W = d.W;
			this.H = d.H;
		}

		public IDimension (in Microsoft.Xna.Framework.Rectangle r)
		{
			X = r.X;
			Y = r.Y;
			W = r.Width;
			H = r.Height;
		}

		public void CopyFrom (in IDimension d)
		{
			this.X = d.X;
			this.Y = d.Y;
			this.W = d.W;
			this.H = d.H;
		}

		public void Set (int x, int y, int w, int h)
		{
			this.X = x;
			this.Y = y;
			this.W = w;
			this.H = h;
		}

		public void SetZero ()
		{
			this.X = 0;
			this.Y = 0;
			this.W = 0;
			this.H = 0;
		}

		/// <summary>
		/// Each int is widened to float. Values beyond 2^24 can lose precision in the conversion.
		/// </summary>
		public Dimension ToDimension ()
		{
			return new Dimension (X, Y, W, H);
		}

		#region Properties

		/// <summary>
		/// Integer edges. There are no setters, so moves go through Set or the fields directly.
		/// </summary>
		[JsonIgnore]
		public int Left { get => X; }
		[JsonIgnore]
		public int Right { get => X + W; }
		[JsonIgnore]
		public int Top { get => Y; }
		[JsonIgnore]
		public int Bottom { get => Y + H; }
		/// <summary>
		/// Integer division truncates, so X 10, W 5 gives CenterX 12, not 12.5.
		/// </summary>
		[JsonIgnore]
		public int CenterX { get => X + (W / 2); }
		[JsonIgnore]
		public int CenterY { get => Y + (H / 2); }

		#endregion

		public override string ToString ()
		{
			return X.ToString () + "," + Y.ToString () + " " + W.ToString () + "x" + H.ToString ();
		}
	}
}
