namespace App.Core
{
	/// <summary>
	/// The program's text clipboard: copy and paste between its text fields.
	/// </summary>
	public static class Clipboard
	{
		private static string text;

		/// <summary>
		/// Whether the clipboard can be written.
		/// </summary>
		public static bool A()
		{
			return true;
		}

		/// <summary>
		/// Puts text on the clipboard; empty text is refused.
		/// </summary>
		public static bool A(string value)
		{
			if (string.IsNullOrEmpty(value))
			{
				return false;
			}
			text = value;
			return true;
		}

		public static bool IsAvailable()
		{
			return A();
		}

		public static bool SetText(string value)
		{
			return A(value);
		}

		public static bool HasText()
		{
			return !string.IsNullOrEmpty(text);
		}

		/// <summary>
		/// The clipboard text, cut to maxLength characters when that is not negative.
		/// </summary>
		public static string GetText(int maxLength)
		{
			if (text == null || maxLength < 0 || text.Length <= maxLength)
			{
				return text;
			}
			return text.Substring(0, maxLength);
		}
	}
}
