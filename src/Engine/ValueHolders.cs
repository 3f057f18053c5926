/*
 * Declares concrete protobuf-net holder subclasses for booleans, numbers and colours, plus a
 * separate string holder and a null-tolerant accessor for it. Each typed holder only forwards its
 * value to the generic base, which stores it and handles serialization. StringHolder does not
 * derive from the generic base, so it is not among the base's registered subtypes and is
 * serialized on its own.
 */
using System.Reflection;
using ProtoBuf;
using App.Core;

namespace Engine
{
	//PreDefined Holder Classes ------------------------
	
	
	[ProtoContract][Obfuscation(Exclude = false)] public class BoolHolder    : ValueHolder<bool>  { public BoolHolder   (bool   value = default) : base(value) {} public BoolHolder  () : base(false) {} }
	/// <summary>
	/// With both constructors present, a call with no arguments binds to the parameterless
	/// overload, because C# prefers a candidate that needs no default arguments; both start at zero
	/// or false anyway.
	/// </summary>
	[ProtoContract][Obfuscation(Exclude = false)] public class SByteHolder   : ValueHolder<sbyte> { public SByteHolder  (sbyte  value = default) : base(value) {} public SByteHolder () : base(0) {} }
	[ProtoContract][Obfuscation(Exclude = false)] public class ByteHolder    : ValueHolder<byte>  { public ByteHolder   (byte   value = default) : base(value) {} public ByteHolder  () : base(0) {} }
	[ProtoContract][Obfuscation(Exclude = false)] public class IntHolder     : ValueHolder<int>   { public IntHolder    (int    value = default) : base(value) {} public IntHolder   () : base(0) {} }
	[ProtoContract][Obfuscation(Exclude = false)] public class UIntHolder    : ValueHolder<uint>  { public UIntHolder   (uint   value = default) : base(value) {} public UIntHolder  () : base(0) {} }
	[ProtoContract][Obfuscation(Exclude = false)] public class ShortHolder   : ValueHolder<short> { public ShortHolder  (short  value = default) : base(value) {} public ShortHolder () : base(0) {} }
	[ProtoContract][Obfuscation(Exclude = false)] public class UShortHolder  : ValueHolder<ushort>{ public UShortHolder (ushort value = default) : base(value) {} public UShortHolder() : base(0) {} }
	[ProtoContract][Obfuscation(Exclude = false)] public class LongHolder    : ValueHolder<long>  { public LongHolder   (long   value = default) : base(value) {} public LongHolder  () : base(0) {} }
	[ProtoContract][Obfuscation(Exclude = false)] public class ULongHolder   : ValueHolder<ulong> { public ULongHolder  (ulong  value = default) : base(value) {} public ULongHolder () : base(0) {} }
	[ProtoContract][Obfuscation(Exclude = false)] public class FloatHolder   : ValueHolder<float> { public FloatHolder  (float  value = default) : base(value) {} public FloatHolder () : base(0) {} }
	[ProtoContract][Obfuscation(Exclude = false)] public class DoubleHolder  : ValueHolder<double>{ public DoubleHolder (double value = default) : base(value) {} public DoubleHolder() : base(0) {} }
	/// <summary>
	/// Both colour constructors start from default(ColourRGB), just as the numeric holders start at
	/// zero.
	/// </summary>
	[ProtoContract][Obfuscation(Exclude = false)] public class ColourRGBHolder  : ValueHolder<ColourRGB>  { public ColourRGBHolder (ColourRGB  value = default) : base(value) {} public ColourRGBHolder () : base(default(ColourRGB)) {} }
	[ProtoContract][Obfuscation(Exclude = false)] public class ColourRGBAHolder : ValueHolder<ColourRGBA>{ public ColourRGBAHolder(ColourRGBA value = default) : base(value) {} public ColourRGBAHolder() : base(default(ColourRGBA)) {} }
	
	[ProtoContract][Obfuscation(Exclude = false)]
	public class StringHolder
	{
		public StringHolder(string s) { Value = s; }
		/// <summary>
		/// Leaves Value null until it is assigned or filled by deserialization.
		/// </summary>
		public StringHolder() { }
		[ProtoMember(1)]public string Value;

		public override string ToString()
		{
			// An unset holder returns null here rather than text.
			return Value;
		}
	}
}

namespace App.Core
{
	public static class StringHolderExtensions
	{
		public static string GetText(this Engine.StringHolder holder)
		{
			// An extension method can be called on a null reference, so this check lets callers
			// read from an absent holder and get null instead of an exception.
			if (holder == null) return null;
			return holder.Value;
		}
	}
}
