using Utilities;

namespace App.Widgets
{
	/// <summary>
	/// Message boxes on the program's window manager (the last one made), for code that has none
	/// at hand.
	/// </summary>
	public static class Dialogs
	{
		public static bool IsReady ()
		{
			return WindowManager.Active != null && WindowManager.Active.IsRunning ();
		}
		public static void ShowMessage (
			string text)
		{
			ShowMessage (null, text);
		}
		public static void ShowMessage (
			string title,
			string text)
		{
			if (IsReady () == false)
			{
				Log2.LogStep ("No window manager for message: " + text);
				return;
			}
			WindowManager.Active.ShowMessage (title, text, null);
		}
		public static void ShowError (
			string text)
		{
			ShowMessage (null, text);
		}
		public static void ShowUnavailable ()
		{
			ShowMessage (null, "This option is not available here.");
		}
		public static void CloseCurrent ()
		{
			if (IsReady ())
			{
				WindowManager.Active.CloseDialog ();
			}
		}
		//	Phone layouts count as small screens.
		public static bool IsSmallScreen ()
		{
			if (IsReady () == false)
			{
				return false;
			}
			DisplayProfile.Layout layout = WindowManager.Active.b ();
			return layout == DisplayProfile.Layout.PhonePortrait || layout == DisplayProfile.Layout.PhoneLandscape;
		}
	}
}
