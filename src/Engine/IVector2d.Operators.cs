namespace Engine
{
	public partial struct IVector2d
	{
		/// <summary>
		/// Scalar multiply
		/// </summary>
		/// <param name="vector"></param>
		/// <param name="scalarValue"></param>
		/// <returns>new IVector2d</returns>
        public static IVector2d operator *(IVector2d vector, int scalarValue) { return new IVector2d(vector.X * scalarValue, vector.Y * scalarValue); }

		/// <summary>
		/// Scalar divide
		/// </summary>
		/// <param name="vector"></param>
		/// <param name="scalarValue"></param>
		/// <returns>new IVector2d</returns>
        public static IVector2d operator /(IVector2d vector, int scalarValue) { return new IVector2d(vector.X / scalarValue, vector.Y / scalarValue); }

		/// <summary>
		/// Returns the string representation of the current instance.
		/// </summary>
        public override string ToString() { return X.ToString() + ", " + Y.ToString(); }
	}
}
