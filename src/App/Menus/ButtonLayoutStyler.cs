/*
 * Applies button layout and styling defaults to a WindowManager according to device type,
 * orientation and theme. ApplyButtonLayout sets the layout flags and then calls ApplyButtonStyle,
 * which picks a text colour from the theme and scale vectors from the device and orientation
 * before calling SetButtonDefaults.
 */
using System.Runtime.CompilerServices;
using App.Core;
using App.Widgets;
using Utilities;

namespace App.Menus
{
	public static class ButtonLayoutStyler
	{
		public static void ApplyButtonLayout(DisplayProfile profile, WindowManager rtUIPage)
		{
			// A null profile or window is logged and leaves the window unchanged.
			if (profile == null || rtUIPage == null)
			{
				Log2.LogNoteD(null);
				return;
			}

			// Turns off parent-size inheritance and sets its pad to 0.3, then applies text fit
			// mode 1 and rounded heights.
			rtUIPage.Layout.InheritParentSize = false;
			rtUIPage.Layout.InheritParentSizePad = 0.3f;

			if (DeviceDetector.IsHybridPhoneOrTablet())
			{
				rtUIPage.Layout.TextFitMode = 1;
				rtUIPage.Layout.RoundHeights = true;
			}
			else
			{
				rtUIPage.Layout.TextFitMode = 1;
				rtUIPage.Layout.RoundHeights = true;
			}
			ApplyButtonStyle(profile, rtUIPage);
		}

		public static void ApplyButtonStyle(DisplayProfile profile, WindowManager rtUIPage)
		{
			if (profile == null || rtUIPage == null)
			{
				Log2.LogNoteD(null);
				return;
			}

			// Text colour is black at 0.85 on a light theme and white at 0.85 otherwise.
			var c = new Engine.ColourRGBA(Engine.Colour.Black, 0.85f);
			if (rtUIPage.IsLightTheme() == false)
			{
				c = new Engine.ColourRGBA(Engine.Colour.White, 0.85f);
			}

			// Both scale vectors are 1 in landscape; in portrait they are 0.9 on an active hybrid
			// tablet and 1.1 on a phone. Other devices get 1 for the first vector and 1.1 for the
			// second.
			if (DeviceDetector.IsHybridPhoneOrTablet())
			{
				if (DeviceDetector.IsHybridTabletActive())
				{
					if (profile.IsLandscape())
					{
						rtUIPage.SetButtonDefaults("MWIN_TEXBUT_DEFAULT", "MWIN_TEXBUT_DEFAULT", "Main", "MWIN_TEXBUT_DEFAULT", "Main",
							c, new Microsoft.Xna.Framework.Vector2(1f, 1f), c, new Microsoft.Xna.Framework.Vector2(1f, 1f), TextRenderer.HorizontalAlign.Centre);
					}
					else
					{
						rtUIPage.SetButtonDefaults("MWIN_TEXBUT_DEFAULT", "MWIN_TEXBUT_DEFAULT", "Main", "MWIN_TEXBUT_DEFAULT", "Main",
							c, new Microsoft.Xna.Framework.Vector2(0.9f, 0.9f), c, new Microsoft.Xna.Framework.Vector2(0.9f, 0.9f), TextRenderer.HorizontalAlign.Centre);
					}
				}
				else
				{
					if (profile.IsLandscape())
					{
						rtUIPage.SetButtonDefaults("MWIN_TEXBUT_DEFAULT", "MWIN_TEXBUT_DEFAULT", "Main", "MWIN_TEXBUT_DEFAULT", "Main",
							c, new Microsoft.Xna.Framework.Vector2(1f, 1f), c, new Microsoft.Xna.Framework.Vector2(1f, 1f), TextRenderer.HorizontalAlign.Centre);
					}
					else
					{
						rtUIPage.SetButtonDefaults("MWIN_TEXBUT_DEFAULT", "MWIN_TEXBUT_DEFAULT", "Main", "MWIN_TEXBUT_DEFAULT", "Main",
							c, new Microsoft.Xna.Framework.Vector2(1.1f, 1.1f), c, new Microsoft.Xna.Framework.Vector2(1.1f, 1.1f), TextRenderer.HorizontalAlign.Centre);
					}
				}
			}
			else
			{
				rtUIPage.SetButtonDefaults("MWIN_TEXBUT_DEFAULT", "MWIN_TEXBUT_DEFAULT", "Main", "MWIN_TEXBUT_DEFAULT", "Main",
					c, new Microsoft.Xna.Framework.Vector2(1f, 1), c, new Microsoft.Xna.Framework.Vector2(1.1f, 1.1f), TextRenderer.HorizontalAlign.Centre);
			}
		}
	}
}
