namespace Engine
{
	/// <summary>
	/// A rectangle of texture space: (TU1, TV1) top left to (TU2, TV2) bottom right, 0 to 1.
	/// </summary>
	[ProtoBuf.ProtoContract]
	public struct TexCoords
	{
		[ProtoBuf.ProtoMember(1)] public float TU1;
		[ProtoBuf.ProtoMember(2)] public float TV1;
		[ProtoBuf.ProtoMember(3)] public float TU2;
		[ProtoBuf.ProtoMember(4)] public float TV2;

		public TexCoords(float tu1, float tv1, float tu2, float tv2)
		{
			TU1 = tu1;
			TV1 = tv1;
			TU2 = tu2;
			TV2 = tv2;
		}

		/// <summary>true gives the whole texture (0,0)-(1,1), false an empty rectangle.</summary>
		public TexCoords(bool full)
		{
			TU1 = TV1 = 0f;
			TU2 = TV2 = full ? 1f : 0f;
		}

		public TexCoords(in TexCoords tc)
		{
			this = tc;
		}

		public void CopyFrom(in TexCoords tc)
		{
			this = tc;
		}

		public void Clear()
		{
			TU1 = TV1 = TU2 = TV2 = 0f;
		}

		public override string ToString()
		{
			return string.Format("[{0}, {1}, {2}, {3}]", TU1, TV1, TU2, TV2);
		}
	}
}
