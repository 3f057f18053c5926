using System;
using System.Runtime.InteropServices;
using System.Text;

namespace App.Core
{
	/// <summary>
	/// The program's text clipboard: the system clipboard through SDL (which MonoGame loads);
	/// text SDL refuses stays inside the program.
	/// </summary>
	public static class Clipboard
	{
		private static string text;

		[DllImport("libSDL2-2.0.so.0")]
		private static extern int SDL_SetClipboardText(byte[] utf8);

		[DllImport("libSDL2-2.0.so.0")]
		private static extern IntPtr SDL_GetClipboardText();

		[DllImport("libSDL2-2.0.so.0")]
		private static extern int SDL_HasClipboardText();

		[DllImport("libSDL2-2.0.so.0")]
		private static extern void SDL_free(IntPtr memory);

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
			text = Sdl(() => SDL_SetClipboardText(Encoding.UTF8.GetBytes(value + "\0")), -1) == 0 ? null : value;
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
			return !string.IsNullOrEmpty(text ?? SystemText());
		}

		/// <summary>
		/// The clipboard text, cut to maxLength characters when that is not negative.
		/// </summary>
		public static string GetText(int maxLength)
		{
			string value = text ?? SystemText();
			if (value == null || maxLength < 0 || value.Length <= maxLength)
			{
				return value;
			}
			return value.Substring(0, maxLength);
		}

		private static string SystemText()
		{
			if (Sdl(SDL_HasClipboardText, 0) == 0)
			{
				return null;
			}
			IntPtr utf8 = SDL_GetClipboardText();
			string value = Marshal.PtrToStringUTF8(utf8);
			SDL_free(utf8);
			return value;
		}

		private static int Sdl(Func<int> call, int missing)
		{
			try
			{
				return call();
			}
			catch (DllNotFoundException)
			{
				return missing;
			}
		}
	}
}
