/*
 * Wraps a RecommendScreen so callers can register it with the screen host once and later open it
 * with recommendation data. Show must succeed before Open can work, because Open refers to the
 * screen only through the shared identifier. A rejected registration drops the screen, and every
 * later Show or Open then logs and returns false.
 */
using Microsoft.Xna.Framework;
using Engine;
using Microsoft.Xna.Framework.Graphics;
using App.Widgets;
using Microsoft.Xna.Framework.Input;
using Screens;
using Utilities;
using App.Core;
using App.Cameras;

namespace App.Menus
{
	public class RecommendLauncher
	{
		/// <summary>
		/// This is the key under which Show registers the screen and Open later opens it, so both
		/// calls must use the same value.
		/// </summary>
		public readonly static ScreenId identifier =
			new ScreenId ("RECM");

		private ScreenHost screenHost;
		private RecommendScreen screen;

		public RecommendLauncher (ScreenHost host, LaunchManager launchManager,
			ScreenController2 controller, RecommendScreen.SenderEmailGetter senderEmailGetter,
			ContactOptions.AppInfo appInfo, float scale, EncryptedStore store,
			ContactList contacts)
		{
			screenHost = host;
			screen = new RecommendScreen (host,
				launchManager, controller, senderEmailGetter,
				appInfo, scale, store, contacts);
		}

		public bool Show ()
		{
			if (screenHost == null || screen == null) {
				Log2.LogNoteR (null);
				return false;
			}

			if (!screenHost.AddScreen (identifier, screen)) {
				screen = null;
				return false;
			}

			return true;
		}

		public bool Open (RecommendScreen.RecommendData data, RecommendScreen.CloseHandler closeHandler = null)
		{
			if (screen == null || screenHost == null) {
				Log2.LogNoteR (null);
				return false;
			}

			if (!screenHost.IsOpen()) {
				Log2.LogStep ("Screens are not on.");

				return false;
			}

			// A null handler leaves any handler set earlier in place.
			if (closeHandler != null) {
				screen.SetCloseHandler (closeHandler);
			}

			screenHost.OpenScreen (identifier, data);

			return true;
		}
	}
}
