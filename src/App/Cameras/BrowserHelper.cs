using System;
using System.Diagnostics;
using System.Runtime.InteropServices;
using App.Widgets;
using Utilities;

namespace App.Cameras
{
	/// <summary>
	/// Opens a web page in the system's browser. Paths without a scheme are taken relative to the
	/// game's site ("hearts/...") or the network site ("network/...").
	/// </summary>
	public static class BrowserHelper
	{
		public const string SiteUrl = "http://www.cardstudio.example/";
		public const string NetworkSiteUrl = "http://www.gamesite.example/";

		public enum BrowserMode
		{
			bVn,
			bVN,
			bVO,
			Standard,
			Direct,
			External,
			Site,
			Account,
			Info
		}

		public enum BrowserTarget
		{
			bVP,
			Default,
			External,
			NewWindow,
			SameWindow
		}

		public static string GetFullUrl(string url)
		{
			if (StringUtil.IsEmpty(url) || url.Contains("://"))
			{
				return url;
			}
			string path = url.TrimStart('/');
			return (path.StartsWith("network", StringComparison.OrdinalIgnoreCase) ? NetworkSiteUrl : SiteUrl) + path;
		}

		/// <summary>
		/// Opens the page; false when there is no URL or the opener could not be started. The
		/// message, when given, is logged as the reason.
		/// </summary>
		public static bool OpenUrl(DisplayProfile profile, WindowManager windows, string message, string url, BrowserMode mode, BrowserTarget target)
		{
			string full = GetFullUrl(url);
			if (StringUtil.IsEmpty(full))
			{
				Log2.LogNoteD(null);
				return false;
			}
			if (message != null)
			{
				Log2.LogStep(message + " " + full);
			}
			try
			{
				ProcessStartInfo start;
				if (RuntimeInformation.IsOSPlatform(OSPlatform.Windows))
				{
					start = new ProcessStartInfo(full) { UseShellExecute = true };
				}
				else
				{
					start = new ProcessStartInfo(RuntimeInformation.IsOSPlatform(OSPlatform.OSX) ? "open" : "xdg-open", full) { UseShellExecute = false };
				}
				using (Process.Start(start))
				{
				}
				return true;
			}
			catch (Exception e)
			{
				Log2.LogException(e, full);
				return false;
			}
		}

		public static bool Open(DisplayProfile profile, WindowManager windows, string message, string url, BrowserMode mode, BrowserTarget target) => OpenUrl(profile, windows, message, url, mode, target);

		public static bool A(DisplayProfile profile, WindowManager windows, string message, string url, BrowserMode mode, BrowserTarget target) => OpenUrl(profile, windows, message, url, mode, target);

		public static bool a(DisplayProfile profile, WindowManager windows, string message, string url, BrowserMode mode, BrowserTarget target) => OpenUrl(profile, windows, message, url, mode, target);
	}
}
