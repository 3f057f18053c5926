namespace Engine
{
	/// <summary>
	/// Space kept inside or around a rectangle on each side. CRy and CRZ are the horizontal and
	/// vertical totals under the names older callers use.
	/// </summary>
	public struct Margin
	{
		public float Left;
		public float Top;
		public float Right;
		public float Bottom;

		public Margin(float all) : this(all, all, all, all)
		{
		}

		/// <summary>x on the left and right, y on the top and bottom.</summary>
		public Margin(float x, float y) : this(x, y, x, y)
		{
		}

		public Margin(float left, float top, float right, float bottom)
		{
			Left = left;
			Top = top;
			Right = right;
			Bottom = bottom;
		}

		public float Horizontal { get { return Left + Right; } }
		public float Vertical { get { return Top + Bottom; } }
		public float TotalWidth { get { return Horizontal; } }
		public float TotalHeight { get { return Vertical; } }
		public float CRy { get { return Horizontal; } }
		public float CRZ { get { return Vertical; } }
	}
}
