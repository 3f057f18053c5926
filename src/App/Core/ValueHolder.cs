/*
 * Wraps one value of type T in a mutable holder that protobuf-net serializes as field 1. Each
 * concrete subclass is registered under its own tag, so a stored holder comes back as the same
 * subclass.
 */
using ProtoBuf;
using Engine;

namespace App.Core
{
	[ProtoContract]
	[ProtoInclude(100, typeof(BoolHolder))]
	[ProtoInclude(101, typeof(SByteHolder))]
	[ProtoInclude(102, typeof(ByteHolder))]
	[ProtoInclude(103, typeof(IntHolder))]
	[ProtoInclude(104, typeof(UIntHolder))]
	[ProtoInclude(105, typeof(ShortHolder))]
	[ProtoInclude(106, typeof(UShortHolder))]
	[ProtoInclude(107, typeof(LongHolder))]
	[ProtoInclude(108, typeof(ULongHolder))]
	[ProtoInclude(109, typeof(FloatHolder))]
	[ProtoInclude(110, typeof(DoubleHolder))]
	[ProtoInclude(111, typeof(ColourRGBHolder))]
	[ProtoInclude(112, typeof(ColourRGBAHolder))]
	public class ValueHolder<T>
	{
		public ValueHolder(T value)
		{
			_value = value;
		}
		[ProtoMember(1)] private T _value;

		public T GetValue() { return _value; }
		public T Get() => GetValue();
		public void SetValue(T value) { _value = value; }
		public void Set(T value) => SetValue(value);
		public T A() { return GetValue(); }
		public void A(T value) { SetValue(value); }
		
		public override string ToString()
		{
			// Yields null instead of throwing when T is a reference type and the held value is
			// null.
			return _value?.ToString();
		}
		/// <summary>
		/// Converting a null holder throws, since the field is read through the reference.
		/// </summary>
		public static implicit operator T(ValueHolder<T> holder) => holder._value;
	}
}
