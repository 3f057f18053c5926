namespace Game
{
	/// <summary>
	/// Array extension methods.
	/// </summary>
	public static class ArrayExtensions
	{
		/// <summary>
		/// Copies a structure array to a structure array.
		/// </summary>
		/// <param name="destination"></param>
		/// <param name="source"></param>
		/// <returns></returns>
		public static bool CopyFrom<T>(this T[] destination, T[] source) where T : struct
		{
			// Returns false and leaves the destination untouched when the source is null or the
			// lengths differ, so callers never get a partial copy.
			if (source == null)
			{
				Utilities.Log2.LogStep("No array");
				return false;
			}
			if (destination.Length != source.Length)
			{
				Utilities.Log2.LogStep(string.Format("Dest length {0} != Src length {1}", destination.Length, source.Length));
				return false;
			}
			for (var x = 0; x < source.Length; x++)
			{
				// Only value types are allowed, so each element is copied by plain assignment.
				destination[x] = source[x];
			}
			return true;
		}
	}
}
