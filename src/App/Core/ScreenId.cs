using System;
using ProtoBuf;

namespace App.Core
{
	/// <summary>
	/// A four-character id ("GAME") packed into a uint, first character in the high byte. 0 is no id.
	/// </summary>
	[ProtoContract]
	public struct ScreenId : IEquatable<ScreenId>
	{
		public static readonly ScreenId None = default(ScreenId);

		[ProtoMember(1)] private uint value;

		public ScreenId(string code)
		{
			value = 0;
			for (int i = 0; !string.IsNullOrEmpty(code) && i < 4; i++)
			{
				value = (value << 8) | (byte)(i < code.Length ? code[i] : ' ');
			}
		}

		public ScreenId(uint value)
		{
			this.value = value;
		}

		public bool IsValid()
		{
			return value != 0;
		}

		public bool a()
		{
			return IsValid();
		}

		public void A()
		{
			value = 0;
		}

		public static explicit operator uint(ScreenId id)
		{
			return id.value;
		}

		public static explicit operator ScreenId(uint value)
		{
			return new ScreenId(value);
		}

		public static bool operator ==(ScreenId x, ScreenId y)
		{
			return x.value == y.value;
		}

		public static bool operator !=(ScreenId x, ScreenId y)
		{
			return x.value != y.value;
		}

		public bool Equals(ScreenId other)
		{
			return value == other.value;
		}

		public override bool Equals(object obj)
		{
			return obj is ScreenId && Equals((ScreenId)obj);
		}

		public override int GetHashCode()
		{
			return (int)value;
		}

		public override string ToString()
		{
			return new string(new char[] { (char)(value >> 24), (char)((value >> 16) & 0xFF), (char)((value >> 8) & 0xFF), (char)(value & 0xFF) });
		}
	}
}
