namespace Engine
{
	/// <summary>A bool stored in one byte (0 false, anything else true).</summary>
	[ProtoBuf.ProtoContract]
	public struct BoolOneByte
	{
		[ProtoBuf.ProtoMember(1)] public byte Value;

		public BoolOneByte(bool value)
		{
			Value = value ? (byte)1 : (byte)0;
		}

		public static implicit operator bool(BoolOneByte b)
		{
			return b.Value != 0;
		}

		public static implicit operator BoolOneByte(bool b)
		{
			return new BoolOneByte(b);
		}

		public override string ToString()
		{
			return ((bool)this).ToString();
		}
	}
}
