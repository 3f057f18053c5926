/*
 * Sets up a widget manager's skin. LoadButtonTextures loads one image under the name "Buttons" and
 * registers many named pieces that refer to it, each with draw settings and sometimes colours.
 * LoadTextFonts registers 25 named text styles on one font id. ApplyDefaultLayout writes fixed
 * numbers into five entries of the manager's SkinOptions.BTX table. The class stores nothing
 * itself: all three methods write only into the WindowManager they are given, and each returns
 * false at once when that manager is null. The texture method keeps going after a failed step,
 * logging it and clearing its result, so one bad piece does not stop the rest.
 */
namespace Game
{
	/// <summary>
	/// Static and without fields: every value set here lives in the WindowManager passed to each
	/// method, so calling a method again with the same manager simply makes the same calls on it
	/// again.
	/// </summary>
	public static class SkinLoader
	{
		#region Public Methods

		/// <summary>Loads the standard button textures from "path". "winSel", when set, is the texture file name to use
		/// instead of the default one.</summary>
		public static bool LoadButtonTextures(App.Widgets.WindowManager mwin, string path = null, string winSel = null)
		{
			// Checked before any member access; without it the first use of mwin.Textures would
			// throw instead of returning false with a log line.
			if (mwin == null)
			{ Utilities.Log2.LogStep("No mwin"); return false; }
            // All button pieces are registered through Textures, so a missing Textures fails the whole load up
            // front rather than failing each step one by one.
            if (mwin.Textures == null)
            { Utilities.Log2.LogStep("No mwin textures"); return false; }
			// Adds a trailing slash unless the path already ends in either kind of separator, so
			// the file name can be joined by plain concatenation: "skins" becomes "skins/", while
			// "skins/" and "skins\" stay as they are. A null path is left null, and because C#
			// treats a null operand of string + as empty, the joined name is then just the file
			// name.
			if (path != null && path.EndsWith("\\") == false && path.EndsWith("/") == false)
				path += "/";
			// Starts true and is only ever set to false below. A failing step logs and clears it
			// but does not return, so all later pieces are still attempted. The caller learns only
			// that at least one step failed, not which one.
			bool ret = true;
			// Uses winSel when Utilities.StringUtil.a accepts it, and
			// ButtonDefaults.DefaultButtonFile otherwise. With neither path nor winSel given, the
			// file requested is "ButtonsBright_HQ.png". The next call loads that file under the
			// name "Buttons", the source name that every piece below passes. If that load fails,
			// the pieces are still attempted against that name.
			string buttonsFile = Utilities.StringUtil.a(winSel) ? winSel : ButtonDefaults.DefaultButtonFile;

			// Load texture.
			if (!mwin.Textures.A("Buttons", path + buttonsFile, true, App.Widgets.Texture.RenderPass.BMS))
			{ Utilities.Log2.LogStep("Could not load texture 'BUTTONS'"); ret = false; }

			// Create textbuts.
			if (mwin.Textures.A("Back1", "Buttons", new Engine.TexCoords(0.25f, 0.00f, 0.50f, 0.25f), "",
				new Engine.TexCoords(0.0f, 0.0f, 0.0f, 0.0f), "", new Engine.TexCoords(0.0f, 0.0f, 0.0f, 0.0f),
				"", new Engine.TexCoords(0.0f, 0.0f, 0.0f, 0.0f)) == null)
			{ Utilities.Log2.LogStep("Could not load texbut 'Back1'"); ret = false; }
			// Back1 shows the pattern that every piece below follows. First comes a registration
			// taking the source name and four coordinate slots, checked for null. Then comes the
			// step logged as draw style (name, integer, two floats, integer, two floats) and the
			// step logged as draw extra (three floats), both checked as bool. The later calls find
			// the piece by the string "Back1", so renaming it means changing all three calls and
			// their log texts.
			if (!mwin.Textures.A("Back1", 2, 0.22f, 10.9f, 2, 0.239f, 9.8f))
			{ Utilities.Log2.LogStep("Could not set texbut draw style 'Back1'"); ret = false; }
			// StdButtonBack further down repeats these exact coordinates, draw style and extra
			// values in its own calls.
			if (!mwin.Textures.A("Back1", 8.4f, 5.3f, 4.4f))
			{ Utilities.Log2.LogStep("Could not set texbut draw extra 'Back1'"); ret = false; }

			// Back1NoHead reuses Back1's coordinates, except that its second value starts at
			// 0.0625 instead of 0.00.
			if (mwin.Textures.A("Back1NoHead", "Buttons", new Engine.TexCoords(0.25f, 0.0625f, 0.50f, 0.25f), "",
				new Engine.TexCoords(0.0f, 0.0f, 0.0f, 0.0f), "", new Engine.TexCoords(0.0f, 0.0f, 0.0f, 0.0f),
				"", new Engine.TexCoords(0.0f, 0.0f, 0.0f, 0.0f)) == null)
			{ Utilities.Log2.LogStep("Could not load texbut 'Back1NoHead'"); ret = false; }
			// Differs from Back1's draw style only in the fifth argument, 0.309 against 0.239.
			if (!mwin.Textures.A("Back1NoHead", 2, 0.22f, 10.9f, 2, 0.309f, 9.8f))
			{ Utilities.Log2.LogStep("Could not set texbut draw style 'Back1NoHead'"); ret = false; }
			// Matches Back1's extra values except the middle one, which is 0.0 instead of 5.3.
			if (!mwin.Textures.A("Back1NoHead", 8.4f, 0.0f, 4.4f))
			{ Utilities.Log2.LogStep("Could not set texbut draw extra 'Back1NoHead'"); ret = false; }

			// Back2's four coordinates each differ from Back1's by at most 0.006: 0.2560 against
			// 0.25, 0.0035 against 0.00, 0.495 against 0.50 and 0.245 against 0.25.
			if (mwin.Textures.A("Back2", "Buttons", new Engine.TexCoords(0.2560f, 0.0035f, 0.495f, 0.245f), "",
				new Engine.TexCoords(0.0f, 0.0f, 0.0f, 0.0f), "", new Engine.TexCoords(0.0f, 0.0f, 0.0f, 0.0f),
				"", new Engine.TexCoords(0.0f, 0.0f, 0.0f, 0.0f)) == null)
			{ Utilities.Log2.LogStep("Could not load texbut 'Back2'"); ret = false; }
			// Back2 passes the same pair (0.18, 12) in both halves of its draw style. Title below
			// uses the same first half and the same extra values (4, 2, 2).
			if (!mwin.Textures.A("Back2", 2, 0.18f, 12f, 2, 0.18f, 12f))
			{ Utilities.Log2.LogStep("Could not set texbut draw style 'Back2'"); ret = false; }
			if (!mwin.Textures.A("Back2", 4f, 2f, 2f))
			{ Utilities.Log2.LogStep("Could not set texbut draw extra 'Back2'"); ret = false; }

			// Back3's coordinates are within 0.0002 of the ones StdWinBack registers later (0.5,
			// 0.055, 0.75, 0.239).
			if (mwin.Textures.A("Back3", "Buttons", new Engine.TexCoords(0.50f, 0.0552f, 0.75f, 0.239f), "",
				new Engine.TexCoords(0.0f, 0.0f, 0.0f, 0.0f), "", new Engine.TexCoords(0.0f, 0.0f, 0.0f, 0.0f),
				"", new Engine.TexCoords(0.0f, 0.0f, 0.0f, 0.0f)) == null)
			{ Utilities.Log2.LogStep("Could not load texbut 'Back3'"); ret = false; }
			// The last three arguments (2, 0.122, 5.5) are also used by StdWinBack, and the extra
			// values on the next call equal StdWinBack's too.
			if (!mwin.Textures.A("Back3", 2, 0.125f, 9.8f, 2, 0.122f, 5.5f))
			{ Utilities.Log2.LogStep("Could not set texbut draw style 'Back3'"); ret = false; }
			if (!mwin.Textures.A("Back3", 7.2f, 2.5f, 1.1f))
			{ Utilities.Log2.LogStep("Could not set texbut draw extra 'Back3'"); ret = false; }

			// Back4's first and third values differ by 0.108 (0.6170 minus 0.509) and its second
			// and fourth by 0.1055, much smaller spans than the 0.25 of Back1.
			if (mwin.Textures.A("Back4", "Buttons", new Engine.TexCoords(0.509f, 0.760f, 0.6170f, 0.8655f), "",
				new Engine.TexCoords(0.0f, 0.0f, 0.0f, 0.0f), "", new Engine.TexCoords(0.0f, 0.0f, 0.0f, 0.0f),
				"", new Engine.TexCoords(0.0f, 0.0f, 0.0f, 0.0f)) == null)
			{ Utilities.Log2.LogStep("Could not load texbut 'Back4'"); ret = false; }
			if (!mwin.Textures.A("Back4", 2, 0.165f, 7.1f, 2, 0.168f, 4.0f))
			{ Utilities.Log2.LogStep("Could not set texbut draw style 'Back4'"); ret = false; }
			if (!mwin.Textures.A("Back4", 2.8f, 1.5f, 1.8f))
			{ Utilities.Log2.LogStep("Could not set texbut draw extra 'Back4'"); ret = false; }

			// Black and the later StdBlack pass the same coordinates (0.649, 0.774, 0.726, 0.851).
			// HorzLine's coordinates differ from these by at most 0.0012, and Black2's four values
			// all fall between them.
			if (mwin.Textures.A("Black", "Buttons", new Engine.TexCoords(0.649f, 0.774f, 0.726f, 0.851f), "",
				new Engine.TexCoords(0.0f, 0.0f, 0.0f, 0.0f), "", new Engine.TexCoords(0.0f, 0.0f, 0.0f, 0.0f),
				"", new Engine.TexCoords(0.0f, 0.0f, 0.0f, 0.0f)) == null)
			{ Utilities.Log2.LogStep("Could not load texbut 'Black'"); ret = false; }
			// Black passes 3 as its third and sixth arguments, where StdBlack passes 1.2, so the
			// two entries are set up differently even though they share coordinates.
			if (!mwin.Textures.A("Black", 2, 0.08f, 3f, 2, 0.09f, 3f))
			{ Utilities.Log2.LogStep("Could not set texbut draw style 'Black'"); ret = false; }
			// All three extra values are zero here, as they are for Black2, Heading, HorzLine and
			// Start.
			if (!mwin.Textures.A("Black", 0f, 0f, 0f))
			{ Utilities.Log2.LogStep("Could not set texbut draw extra 'Black'"); ret = false; }

			if (mwin.Textures.A("Black2", "Buttons", new Engine.TexCoords(0.6615f, 0.784f, 0.7105f, 0.841f), "",
				new Engine.TexCoords(0.0f, 0.0f, 0.0f, 0.0f), "", new Engine.TexCoords(0.0f, 0.0f, 0.0f, 0.0f),
				"", new Engine.TexCoords(0.0f, 0.0f, 0.0f, 0.0f)) == null)
			{ Utilities.Log2.LogStep("Could not load texbut 'Black2'"); ret = false; }
			// Black2 is the only piece before the standard ones whose draw style passes integer 1
			// in both integer positions with every float zero.
			if (!mwin.Textures.A("Black2", 1, 0f, 0f, 1, 0f, 0f))
			{ Utilities.Log2.LogStep("Could not set texbut draw style 'Black2'"); ret = false; }
			if (!mwin.Textures.A("Black2", 0f, 0f, 0f))
			{ Utilities.Log2.LogStep("Could not set texbut draw extra 'Black2'"); ret = false; }

			// Box's coordinates (0.0, 0.0, 0.25, 0.25) are Back1's shifted by 0.25 in the first
			// and third values. Its draw style equals Back1's exactly, but its extra values (4.5,
			// 2.4, 2.5) are smaller.
			if (mwin.Textures.A("Box", "Buttons", new Engine.TexCoords(0.0f, 0.0f, 0.25f, 0.25f), "",
				new Engine.TexCoords(0.0f, 0.0f, 0.0f, 0.0f), "", new Engine.TexCoords(0.0f, 0.0f, 0.0f, 0.0f),
				"", new Engine.TexCoords(0.0f, 0.0f, 0.0f, 0.0f)) == null)
			{ Utilities.Log2.LogStep("Could not load texbut 'Box'"); ret = false; }
			if (!mwin.Textures.A("Box", 2, 0.22f, 10.9f, 2, 0.239f, 9.8f))
			{ Utilities.Log2.LogStep("Could not set texbut draw style 'Box'"); ret = false; }
			if (!mwin.Textures.A("Box", 4.5f, 2.4f, 2.5f))
			{ Utilities.Log2.LogStep("Could not set texbut draw extra 'Box'"); ret = false; }

			if (mwin.Textures.A("Heading", "Buttons", new Engine.TexCoords(0.001f, 0.3145f, 0.249f, 0.369f), "",
				new Engine.TexCoords(0.0f, 0.0f, 0.0f, 0.0f), "", new Engine.TexCoords(0.0f, 0.0f, 0.0f, 0.0f),
				"", new Engine.TexCoords(0.0f, 0.0f, 0.0f, 0.0f)) == null)
			{ Utilities.Log2.LogStep("Could not load texbut 'Heading'"); ret = false; }
			// Heading mixes integer 2 in the first half with 1 in the second, the same mix used by
			// HorzLine, StdListOpenMain and StdTabPanelHeading.
			if (!mwin.Textures.A("Heading", 2, 0.04f, 3f, 1, 0.18f, 3f))
			{ Utilities.Log2.LogStep("Could not set texbut draw style 'Heading'"); ret = false; }
			if (!mwin.Textures.A("Heading", 0f, 0f, 0f))
			{ Utilities.Log2.LogStep("Could not set texbut draw extra 'Heading'"); ret = false; }

			if (mwin.Textures.A("HorzLine", "Buttons", new Engine.TexCoords(0.65f, 0.7747f, 0.7248f, 0.8501f), "",
				new Engine.TexCoords(0.0f, 0.0f, 0.0f, 0.0f), "", new Engine.TexCoords(0.0f, 0.0f, 0.0f, 0.0f),
				"", new Engine.TexCoords(0.0f, 0.0f, 0.0f, 0.0f)) == null)
			{ Utilities.Log2.LogStep("Could not load texbut 'HorzLine'"); ret = false; }
			if (!mwin.Textures.A("HorzLine", 2, 0.139f, 7.6f, 1, 0.03f, 1f))
			{ Utilities.Log2.LogStep("Could not set texbut draw style 'HorzLine'"); ret = false; }
			if (!mwin.Textures.A("HorzLine", 0f, 0f, 0f))
			{ Utilities.Log2.LogStep("Could not set texbut draw extra 'HorzLine'"); ret = false; }
			// Colour steps for pieces set up by name pass the name string and a renderer state.
			// HorzLine gets only Normal, with the first three values at 1 and the fourth at 0.303.
			// A failure here logs and clears ret like every other step.
			if (!mwin.Textures.A("HorzLine", App.Widgets.Renderer.State.Normal, 1f, 1f, 1f, 0.303f))
			{ Utilities.Log2.LogStep("Could not set colour 'HorzLine'"); ret = false; }

			// Main and Panel are the only pieces before the standard ones that pass "Buttons" in
			// all four slots. Main's four regions share the first and third values (0.752, 0.998).
			// Their second value steps by exactly 0.0625: 0.005, 0.0675, 0.130, 0.1925.
			if (mwin.Textures.A("Main", "Buttons", new Engine.TexCoords(0.752f, 0.005f, 0.998f, 0.058f), "Buttons",
				new Engine.TexCoords(0.752f, 0.0675f, 0.998f, 0.1205f), "Buttons",
				new Engine.TexCoords(0.752f, 0.130f, 0.998f, 0.183f), "Buttons",
				new Engine.TexCoords(0.752f, 0.1925f, 0.998f, 0.246f)) == null)
			{ Utilities.Log2.LogStep("Could not load texbut 'Main'"); ret = false; }
			if (!mwin.Textures.A("Main", 2, 0.11f, 6f, 2, 0.28f, 4f))
			{ Utilities.Log2.LogStep("Could not set texbut draw style 'Main'"); ret = false; }
			if (!mwin.Textures.A("Main", 6f, 1.75f, 1.75f))
			{ Utilities.Log2.LogStep("Could not set texbut draw extra 'Main'"); ret = false; }
			// Main gets two colours, Normal at 0.874 and Pressed at 0.81 in the first three
			// values. Both failures log the same text "Could not set colour 'Main'", so the log
			// does not say which state failed.
			if (!mwin.Textures.A("Main", App.Widgets.Renderer.State.Normal, 0.874f, 0.874f, 0.874f, 1f))
			{ Utilities.Log2.LogStep("Could not set colour 'Main'"); ret = false; }
			if (!mwin.Textures.A("Main", App.Widgets.Renderer.State.Pressed, 0.81f, 0.81f, 0.81f, 1f))
			{ Utilities.Log2.LogStep("Could not set colour 'Main'"); ret = false; }

			// Panel's first and fourth slots repeat the same region (0.501, 0.375, 0.749, 0.436).
			// The second and third slots start at 0.313 and 0.440 in the second value, so three
			// different regions are used in all.
			if (mwin.Textures.A("Panel", "Buttons", new Engine.TexCoords(0.501f, 0.375f, 0.749f, 0.436f), "Buttons",
				new Engine.TexCoords(0.502f, 0.313f, 0.749f, 0.374f), "Buttons",
				new Engine.TexCoords(0.501f, 0.440f, 0.749f, 0.499f), "Buttons",
				new Engine.TexCoords(0.501f, 0.375f, 0.749f, 0.436f)) == null)
			{ Utilities.Log2.LogStep("Could not load texbut 'Panel'"); ret = false; }
			if (!mwin.Textures.A("Panel", 2, 0.04f, 4f, 2, 0.07f, 2f))
			{ Utilities.Log2.LogStep("Could not set texbut draw style 'Panel'"); ret = false; }
			if (!mwin.Textures.A("Panel", 2f, 1.8f, 1.8f))
			{ Utilities.Log2.LogStep("Could not set texbut draw extra 'Panel'"); ret = false; }
			// Only the Disabled state gets a colour for Panel, at 0.475 in each of the first three
			// values.
			if (!mwin.Textures.A("Panel", App.Widgets.Renderer.State.Disabled, 0.475f, 0.475f, 0.475f, 1f))
			{ Utilities.Log2.LogStep("Could not set colour 'Panel'"); ret = false; }

			// Start's coordinates (0.879, 0.752, 0.997, 0.870) span 0.118 both between the first
			// and third values and between the second and fourth.
			if (mwin.Textures.A("Start", "Buttons", new Engine.TexCoords(0.879f, 0.752f, 0.997f, 0.870f), "",
				new Engine.TexCoords(0.0f, 0.0f, 0.0f, 0.0f), "", new Engine.TexCoords(0.0f, 0.0f, 0.0f, 0.0f),
				"", new Engine.TexCoords(0.0f, 0.0f, 0.0f, 0.0f)) == null)
			{ Utilities.Log2.LogStep("Could not load texbut 'Start'"); ret = false; }
			// The first half is 2, 0.12, 3, the second half is 0 with zeros, and the extra values
			// on the next call are all zero.
			if (!mwin.Textures.A("Start", 2, 0.12f, 3f, 0, 0f, 0f))
			{ Utilities.Log2.LogStep("Could not set texbut draw style 'Start'"); ret = false; }
			if (!mwin.Textures.A("Start", 0f, 0f, 0f))
			{ Utilities.Log2.LogStep("Could not set texbut draw extra 'Start'"); ret = false; }

			// Title, Heading and StdButtonHide share first and third values near 0.001 and 0.249
			// and differ in the second and fourth: 0.254 to 0.310, 0.3145 to 0.369 and 0.438 to
			// 0.498.
			if (mwin.Textures.A("Title", "Buttons", new Engine.TexCoords(0.001f, 0.254f, 0.249f, 0.310f), "",
				new Engine.TexCoords(0.0f, 0.0f, 0.0f, 0.0f), "", new Engine.TexCoords(0.0f, 0.0f, 0.0f, 0.0f),
				"", new Engine.TexCoords(0.0f, 0.0f, 0.0f, 0.0f)) == null)
			{ Utilities.Log2.LogStep("Could not load texbut 'Title'"); ret = false; }
			if (!mwin.Textures.A("Title", 2, 0.18f, 12f, 2, 0.25f, 5f))
			{ Utilities.Log2.LogStep("Could not set texbut draw style 'Title'"); ret = false; }
			if (!mwin.Textures.A("Title", 4f, 2f, 2f))
			{ Utilities.Log2.LogStep("Could not set texbut draw extra 'Title'"); ret = false; }

			// TitleInv's second value (0.311) is larger than its fourth (0.251), the reverse of
			// Title's order (0.254 then 0.310). Its first and third values (0.020, 0.230) also lie
			// between Title's.
			if (mwin.Textures.A("TitleInv", "Buttons", new Engine.TexCoords(0.020f, 0.311f, 0.230f, 0.251f), "",
				new Engine.TexCoords(0.0f, 0.0f, 0.0f, 0.0f), "", new Engine.TexCoords(0.0f, 0.0f, 0.0f, 0.0f),
				"", new Engine.TexCoords(0.0f, 0.0f, 0.0f, 0.0f)) == null)
			{ Utilities.Log2.LogStep("Could not load texbut 'TitleInv'"); ret = false; }
			if (!mwin.Textures.A("TitleInv", 0, 0.04f, 3f, 0, 0f, 0f))
			{ Utilities.Log2.LogStep("Could not set texbut draw style 'TitleInv'"); ret = false; }
			// 0.001 is the only extra first value anywhere in this method that is above zero and
			// below 1.
			if (!mwin.Textures.A("TitleInv", 0.001f, 0f, 0f))
			{ Utilities.Log2.LogStep("Could not set texbut draw extra 'TitleInv'"); ret = false; }

			// Textures.StdTex.WinBack
			mwin.Textures.A(App.Widgets.Renderer.StandardTexture.WinBack);
			// Each standard piece from here on is set up in up to five steps. First, an unchecked
			// call takes only the StandardTexture value (StdOverlay later); its result is ignored,
			// so it never affects ret. Next, a checked registration ties that value to a string
			// name and the four source slots. Then draw style and extra look the piece up by that
			// string. Some pieces end with colour calls, which use the enum value instead.
			// Renaming a piece means changing the string in the registration, both follow-up calls
			// and the log texts.
			if (!mwin.Textures.A(App.Widgets.Renderer.StandardTexture.WinBack, "StdWinBack",
				"Buttons", new Engine.TexCoords(0.5f, 0.055f, 0.75f, 0.239f), "",
				new Engine.TexCoords(0.0f, 0.0f, 0.0f, 0.0f), "", new Engine.TexCoords(0.0f, 0.0f, 0.0f, 0.0f),
				"", new Engine.TexCoords(0.0f, 0.0f, 0.0f, 0.0f)))
			{ Utilities.Log2.LogStep("Could not load 'StdWinBack'"); ret = false; }
			// StdWinBack's draw style differs from Back3's only in the second and third values
			// (0.142 and 10.4 against 0.125 and 9.8). The extras on the next line are the same
			// 7.2, 2.5, 1.1.
			if (!mwin.Textures.A("StdWinBack", 2, 0.142f, 10.4f, 2, 0.122f, 5.5f))
			{ Utilities.Log2.LogStep("Could not set draw style 'StdWinBack'"); ret = false; }
			if (!mwin.Textures.A("StdWinBack", 7.2f, 2.5f, 1.1f))
			{ Utilities.Log2.LogStep("Could not set draw extra 'StdWinBack'"); ret = false; }

			// Textures.StdTex.WinTitle
			mwin.Textures.A(App.Widgets.Renderer.StandardTexture.WinTitle);
			// StdWinTitle shares StdWinBack's first and third values (0.5, 0.75). Its fourth
			// value, 0.054, sits just below StdWinBack's second value, 0.055.
			if (!mwin.Textures.A(App.Widgets.Renderer.StandardTexture.WinTitle, "StdWinTitle",
				"Buttons", new Engine.TexCoords(0.5f, 0.005f, 0.75f, 0.054f), "",
				new Engine.TexCoords(0.0f, 0.0f, 0.0f, 0.0f), "", new Engine.TexCoords(0.0f, 0.0f, 0.0f, 0.0f),
				"", new Engine.TexCoords(0.0f, 0.0f, 0.0f, 0.0f)))
			{ Utilities.Log2.LogStep("Could not load 'StdWinTitle'"); ret = false; }
			if (!mwin.Textures.A("StdWinTitle", 2, 0.102f, 8.3f, 2, 0.447f, 6.1f))
			{ Utilities.Log2.LogStep("Could not set draw style 'StdWinTitle'"); ret = false; }
			// The extra values 8.1, 4.3, 2.2 are set after the draw style, the same
			// style-then-extra order every piece in this method uses.
			if (!mwin.Textures.A("StdWinTitle", 8.1f, 4.3f, 2.2f))
			{ Utilities.Log2.LogStep("Could not set draw extra 'StdWinTitle'"); ret = false; }

			// Textures.StdTex.ButtonHide
			mwin.Textures.A(App.Widgets.Renderer.StandardTexture.ButtonHide);
			// StdButtonHide passes the same region in all four slots, so its slots do not differ
			// at all. The three colour calls below are the only per-state settings given for it.
			if (!mwin.Textures.A(App.Widgets.Renderer.StandardTexture.ButtonHide, "StdButtonHide", "Buttons",
				new Engine.TexCoords(0.001f, 0.438f, 0.249f, 0.498f), "Buttons",
				new Engine.TexCoords(0.001f, 0.438f, 0.249f, 0.498f), "Buttons",
				new Engine.TexCoords(0.001f, 0.438f, 0.249f, 0.498f), "Buttons",
				new Engine.TexCoords(0.001f, 0.438f, 0.249f, 0.498f)))
			{ Utilities.Log2.LogStep("Could not load 'StdButtonHide'"); ret = false; }
			// Integer 2 with 0.09 and 6 in the first half and 0 with zeros in the second, the same
			// layout of values as Start.
			if (!mwin.Textures.A("StdButtonHide", 2, 0.09f, 6f, 0, 0f, 0f))
			{ Utilities.Log2.LogStep("Could not set draw style 'StdButtonHide'"); ret = false; }
			if (!mwin.Textures.A("StdButtonHide", 0f, 0f, 0f))
			{ Utilities.Log2.LogStep("Could not set draw extra 'StdButtonHide'"); ret = false; }
			// Normal is 0.865 in each of the first three values and Disabled is 0.452. Pressed
			// (0.974, 0.962, 1) is the only Pressed colour in this method whose first three values
			// are not all equal. All three failures log the same text.
			if (!mwin.Textures.A(App.Widgets.Renderer.StandardTexture.ButtonHide, App.Widgets.Renderer.State.Normal, 0.865f, 0.865f, 0.865f, 1f))
			{ Utilities.Log2.LogStep("Could not set standard texbut colour 'Textures.StdTex.ButtonHide'."); ret = false; }
			if (!mwin.Textures.A(App.Widgets.Renderer.StandardTexture.ButtonHide, App.Widgets.Renderer.State.Pressed, 0.974f, 0.962f, 1f, 1f))
			{ Utilities.Log2.LogStep("Could not set standard texbut colour 'Textures.StdTex.ButtonHide'."); ret = false; }
			if (!mwin.Textures.A(App.Widgets.Renderer.StandardTexture.ButtonHide, App.Widgets.Renderer.State.Disabled, 0.452f, 0.452f, 0.452f, 1f))
			{ Utilities.Log2.LogStep("Could not set standard texbut colour 'Textures.StdTex.ButtonHide'."); ret = false; }

			// Textures.StdTex.ButtonBack
			mwin.Textures.A(App.Widgets.Renderer.StandardTexture.ButtonBack);
			// Registered under the ButtonBack enum value and the name "StdButtonBack". Its values
			// are separate literals from Back1's, so an edit meant for both must be made in both
			// blocks.
			if (!mwin.Textures.A(App.Widgets.Renderer.StandardTexture.ButtonBack, "StdButtonBack",
				"Buttons", new Engine.TexCoords(0.250f, 0.000f, 0.50f, 0.250f), "",
				new Engine.TexCoords(0.0f, 0.0f, 0.0f, 0.0f), "", new Engine.TexCoords(0.0f, 0.0f, 0.0f, 0.0f),
				"", new Engine.TexCoords(0.0f, 0.0f, 0.0f, 0.0f)))
			{ Utilities.Log2.LogStep("Could not load 'StdButtonBack'"); ret = false; }
			if (!mwin.Textures.A("StdButtonBack", 2, 0.22f, 10.9f, 2, 0.239f, 9.8f))
			{ Utilities.Log2.LogStep("Could not set draw style 'StdButtonBack'"); ret = false; }
			if (!mwin.Textures.A("StdButtonBack", 8.4f, 5.3f, 4.4f))
			{ Utilities.Log2.LogStep("Could not set draw extra 'StdButtonBack'"); ret = false; }

			// Textures.StdTex.ButtonBack2
			mwin.Textures.A(App.Widgets.Renderer.StandardTexture.ButtonBack2);
			// StdButtonBack2 uses nearly the same coordinates as Back3 and StdWinBack (second
			// value 0.056, fourth 0.240). Its draw style, 0.114 and 4.1 then 0.114 and 2.6, is its
			// own.
			if (!mwin.Textures.A(App.Widgets.Renderer.StandardTexture.ButtonBack2, "StdButtonBack2",
				"Buttons", new Engine.TexCoords(0.5f, 0.056f, 0.75f, 0.240f), "",
				new Engine.TexCoords(0.0f, 0.0f, 0.0f, 0.0f), "", new Engine.TexCoords(0.0f, 0.0f, 0.0f, 0.0f),
				"", new Engine.TexCoords(0.0f, 0.0f, 0.0f, 0.0f)))
			{ Utilities.Log2.LogStep("Could not load 'StdButtonBack2'"); ret = false; }
			if (!mwin.Textures.A("StdButtonBack2", 2, 0.114f, 4.1f, 2, 0.114f, 2.6f))
			{ Utilities.Log2.LogStep("Could not set draw style 'StdButtonBack2'"); ret = false; }
			if (!mwin.Textures.A("StdButtonBack2", 6.1f, 2.4f, 1.6f))
			{ Utilities.Log2.LogStep("Could not set draw extra 'StdButtonBack2'"); ret = false; }

			// Textures.StdTex.LeftArrow
			mwin.Textures.A(App.Widgets.Renderer.StandardTexture.LeftArrow);
			// The left and right arrows pass one region in all four slots: (0.502, 0.882, 0.618,
			// 0.994) here and (0.631, 0.882, 0.748, 0.994) for the right arrow. The two differ
			// only in the first and third values.
			if (!mwin.Textures.A(App.Widgets.Renderer.StandardTexture.LeftArrow, "StdLeftArrow",
				"Buttons", new Engine.TexCoords(0.502f, 0.882f, 0.618f, 0.994f), "Buttons",
				new Engine.TexCoords(0.502f, 0.882f, 0.618f, 0.994f), "Buttons",
				new Engine.TexCoords(0.502f, 0.882f, 0.618f, 0.994f), "Buttons",
				new Engine.TexCoords(0.502f, 0.882f, 0.618f, 0.994f)))
			{ Utilities.Log2.LogStep("Could not load 'StdLeftArrow'"); ret = false; }
			// Integer 1 with zero floats, then 0 with zero floats, followed by all-zero extra
			// values, exactly as StdRightArrow below.
			if (!mwin.Textures.A("StdLeftArrow", 1, 0f, 0f, 0, 0f, 0f))
			{ Utilities.Log2.LogStep("Could not set draw style 'StdLeftArrow'"); ret = false; }
			if (!mwin.Textures.A("StdLeftArrow", 0f, 0f, 0f))
			{ Utilities.Log2.LogStep("Could not set draw extra 'StdLeftArrow'"); ret = false; }
			// The two side arrows are the only pieces in this method that get colours for all four
			// states: Normal, High, Pressed and Disabled. High is 1, 1, 1, 1 for both.
			if (!mwin.Textures.A(App.Widgets.Renderer.StandardTexture.LeftArrow, App.Widgets.Renderer.State.Normal, 0.829f, 0.829f, 0.829f, 1f))
			{ Utilities.Log2.LogStep("Could not set standard texbut colour 'Textures.StdTex.LeftArrow'."); ret = false; }
			if (!mwin.Textures.A(App.Widgets.Renderer.StandardTexture.LeftArrow, App.Widgets.Renderer.State.High, 1f, 1f, 1f, 1f))
			{ Utilities.Log2.LogStep("Could not set standard texbut colour 'Textures.StdTex.LeftArrow'."); ret = false; }
			if (!mwin.Textures.A(App.Widgets.Renderer.StandardTexture.LeftArrow, App.Widgets.Renderer.State.Pressed, 0.846f, 0.846f, 0.846f, 1f))
			{ Utilities.Log2.LogStep("Could not set standard texbut colour 'Textures.StdTex.LeftArrow'."); ret = false; }
			if (!mwin.Textures.A(App.Widgets.Renderer.StandardTexture.LeftArrow, App.Widgets.Renderer.State.Disabled, 0.558f, 0.558f, 0.558f, 1f))
			{ Utilities.Log2.LogStep("Could not set standard texbut colour 'Textures.StdTex.LeftArrow'."); ret = false; }

			// Textures.StdTex.RightArrow
			mwin.Textures.A(App.Widgets.Renderer.StandardTexture.RightArrow);
			// Apart from its first and third coordinate values, its name and three colour levels,
			// every call in this block matches the left-arrow block.
			if (!mwin.Textures.A(App.Widgets.Renderer.StandardTexture.RightArrow, "StdRightArrow",
				"Buttons", new Engine.TexCoords(0.631f, 0.882f, 0.748f, 0.994f), "Buttons",
				new Engine.TexCoords(0.631f, 0.882f, 0.748f, 0.994f), "Buttons",
				new Engine.TexCoords(0.631f, 0.882f, 0.748f, 0.994f), "Buttons",
				new Engine.TexCoords(0.631f, 0.882f, 0.748f, 0.994f)))
			{ Utilities.Log2.LogStep("Could not load 'StdRightArrow'"); ret = false; }
			if (!mwin.Textures.A("StdRightArrow", 1, 0f, 0f, 0, 0f, 0f))
			{ Utilities.Log2.LogStep("Could not set draw style 'StdRightArrow'"); ret = false; }
			if (!mwin.Textures.A("StdRightArrow", 0f, 0f, 0f))
			{ Utilities.Log2.LogStep("Could not set draw extra 'StdRightArrow'"); ret = false; }
			// The right arrow's levels are 0.883, 0.892 and 0.533 for Normal, Pressed and
			// Disabled, against the left arrow's 0.829, 0.846 and 0.558.
			if (!mwin.Textures.A(App.Widgets.Renderer.StandardTexture.RightArrow, App.Widgets.Renderer.State.Normal, 0.883f, 0.883f, 0.883f, 1f))
			{ Utilities.Log2.LogStep("Could not set standard texbut colour 'Textures.StdTex.RightArrow'."); ret = false; }
			if (!mwin.Textures.A(App.Widgets.Renderer.StandardTexture.RightArrow, App.Widgets.Renderer.State.High, 1f, 1f, 1f, 1f))
			{ Utilities.Log2.LogStep("Could not set standard texbut colour 'Textures.StdTex.RightArrow'."); ret = false; }
			if (!mwin.Textures.A(App.Widgets.Renderer.StandardTexture.RightArrow, App.Widgets.Renderer.State.Pressed, 0.892f, 0.892f, 0.892f, 1f))
			{ Utilities.Log2.LogStep("Could not set standard texbut colour 'Textures.StdTex.RightArrow'."); ret = false; }
			if (!mwin.Textures.A(App.Widgets.Renderer.StandardTexture.RightArrow, App.Widgets.Renderer.State.Disabled, 0.533f, 0.533f, 0.533f, 1f))
			{ Utilities.Log2.LogStep("Could not set standard texbut colour 'Textures.StdTex.RightArrow'."); ret = false; }

			// Textures.StdTex.UpArrow
			mwin.Textures.A(App.Widgets.Renderer.StandardTexture.UpArrow);
			// The up and down arrows name "Buttons" only in the first slot and pass "" with zeros
			// in the other three, unlike the side arrows. Neither gets a colour call.
			if (!mwin.Textures.A(App.Widgets.Renderer.StandardTexture.UpArrow, "StdUpArrow",
				"Buttons", new Engine.TexCoords(0.751f, 0.876f, 0.874f, 0.999f), "",
				new Engine.TexCoords(0.0f, 0.0f, 0.0f, 0.0f), "", new Engine.TexCoords(0.0f, 0.0f, 0.0f, 0.0f),
				"", new Engine.TexCoords(0.0f, 0.0f, 0.0f, 0.0f)))
			{ Utilities.Log2.LogStep("Could not load 'StdUpArrow'"); ret = false; }
			// Both integers are 0, every float is zero and the extra values are zero too, the same
			// as StdDownArrow.
			if (!mwin.Textures.A("StdUpArrow", 0, 0f, 0f, 0, 0f, 0f))
			{ Utilities.Log2.LogStep("Could not set draw style 'StdUpArrow'"); ret = false; }
			if (!mwin.Textures.A("StdUpArrow", 0f, 0f, 0f))
			{ Utilities.Log2.LogStep("Could not set draw extra 'StdUpArrow'"); ret = false; }

			// Textures.StdTex.DownArrow
			mwin.Textures.A(App.Widgets.Renderer.StandardTexture.DownArrow);
			// The down arrow differs from the up arrow only in the first and third values (0.876,
			// 0.999 against 0.751, 0.874). Both use 0.876 and 0.999 as the second and fourth.
			if (!mwin.Textures.A(App.Widgets.Renderer.StandardTexture.DownArrow, "StdDownArrow",
				"Buttons", new Engine.TexCoords(0.876f, 0.876f, 0.999f, 0.999f), "",
				new Engine.TexCoords(0.0f, 0.0f, 0.0f, 0.0f), "", new Engine.TexCoords(0.0f, 0.0f, 0.0f, 0.0f),
				"", new Engine.TexCoords(0.0f, 0.0f, 0.0f, 0.0f)))
			{ Utilities.Log2.LogStep("Could not load 'StdDownArrow'"); ret = false; }
			if (!mwin.Textures.A("StdDownArrow", 0, 0f, 0f, 0, 0f, 0f))
			{ Utilities.Log2.LogStep("Could not set draw style 'StdDownArrow'"); ret = false; }
			if (!mwin.Textures.A("StdDownArrow", 0f, 0f, 0f))
			{ Utilities.Log2.LogStep("Could not set draw extra 'StdDownArrow'"); ret = false; }

			// Textures.StdTex.ScrollButton
			mwin.Textures.A(App.Widgets.Renderer.StandardTexture.ScrollButton);
			// StdScrollButton and StdVScrollButton pass the same region (0.5, 0.500, 0.625, 0.625)
			// in all four slots and the same draw style (0.31 and 0.310 are equal floats). They
			// differ in the extra values: 8.6, 1.5, 1.5 here against 1.4, 3, 3.
			if (!mwin.Textures.A(App.Widgets.Renderer.StandardTexture.ScrollButton, "StdScrollButton", "Buttons",
				new Engine.TexCoords(0.5f, 0.500f, 0.625f, 0.625f),
				"Buttons", new Engine.TexCoords(0.5f, 0.500f, 0.625f, 0.625f),
				"Buttons", new Engine.TexCoords(0.5f, 0.500f, 0.625f, 0.625f),
				"Buttons", new Engine.TexCoords(0.5f, 0.500f, 0.625f, 0.625f)))
			{ Utilities.Log2.LogStep("Could not load 'StdScrollButton'"); ret = false; }
			if (!mwin.Textures.A("StdScrollButton", 2, 0.313f, 9.8f, 2, 0.31f, 7.9f))
			{ Utilities.Log2.LogStep("Could not set draw style 'StdScrollButton'"); ret = false; }
			if (!mwin.Textures.A("StdScrollButton", 8.6f, 1.5f, 1.5f))
			{ Utilities.Log2.LogStep("Could not set draw extra 'StdScrollButton'"); ret = false; }
			// In the first three values Normal is 0.933, Pressed 0.907 and Disabled 0.716.
			// StdVScrollButton uses 0.931, 0.909 and 0.706.
			if (!mwin.Textures.A(App.Widgets.Renderer.StandardTexture.ScrollButton, App.Widgets.Renderer.State.Normal, 0.933f, 0.933f, 0.933f, 1f))
			{ Utilities.Log2.LogStep("Could not set standard texbut colour 'Textures.StdTex.ScrollButton'."); ret = false; }
			if (!mwin.Textures.A(App.Widgets.Renderer.StandardTexture.ScrollButton, App.Widgets.Renderer.State.Pressed, 0.907f, 0.907f, 0.907f, 1f))
			{ Utilities.Log2.LogStep("Could not set standard texbut colour 'Textures.StdTex.ScrollButton'."); ret = false; }
			if (!mwin.Textures.A(App.Widgets.Renderer.StandardTexture.ScrollButton, App.Widgets.Renderer.State.Disabled, 0.716f, 0.716f, 0.716f, 1f))
			{ Utilities.Log2.LogStep("Could not set standard texbut colour 'Textures.StdTex.ScrollButton'."); ret = false; }

			// Textures.StdTex.ScrollBack
			mwin.Textures.A(App.Widgets.Renderer.StandardTexture.ScrollBack);
			// Only the first and fourth slots name "Buttons", both with (0.750, 0.000, 1.000,
			// 0.125); the second and third pass "" and zeros. StdVScrollBack, StdCheckButton and
			// StdUnCheckButton use the same first-and-fourth layout.
			if (!mwin.Textures.A(App.Widgets.Renderer.StandardTexture.ScrollBack, "StdScrollBack",
				"Buttons", new Engine.TexCoords(0.750f, 0.000f, 1.000f, 0.125f), "",
				new Engine.TexCoords(0.0f, 0.0f, 0.0f, 0.0f), "", new Engine.TexCoords(0.0f, 0.0f, 0.0f, 0.0f),
				"Buttons", new Engine.TexCoords(0.750f, 0.000f, 1.000f, 0.125f)))
			{ Utilities.Log2.LogStep("Could not load 'StdScrollBack'"); ret = false; }
			// StdScrollBack and StdVScrollBack share this draw style. Their extra values differ in
			// the second and third positions: 3, 3 here against 3.5, 3.5.
			if (!mwin.Textures.A("StdScrollBack", 2, 0.138f, 7.3f, 2, 0.258f, 6.2f))
			{ Utilities.Log2.LogStep("Could not set draw style 'StdScrollBack'"); ret = false; }
			if (!mwin.Textures.A("StdScrollBack", 8.4f, 3f, 3f))
			{ Utilities.Log2.LogStep("Could not set draw extra 'StdScrollBack'"); ret = false; }
			// Only Disabled is coloured: 0.443 here and 0.447 for StdVScrollBack.
			if (!mwin.Textures.A(App.Widgets.Renderer.StandardTexture.ScrollBack, App.Widgets.Renderer.State.Disabled, 0.443f, 0.443f, 0.443f, 1f))
			{ Utilities.Log2.LogStep("Could not set standard texbut colour 'Textures.StdTex.ScrollBack'."); ret = false; }

			// Textures.StdTex.VScrollButton
			mwin.Textures.A(App.Widgets.Renderer.StandardTexture.VScrollButton);
			if (!mwin.Textures.A(App.Widgets.Renderer.StandardTexture.VScrollButton, "StdVScrollButton", "Buttons",
				new Engine.TexCoords(0.5f, 0.500f, 0.625f, 0.625f),
				"Buttons", new Engine.TexCoords(0.5f, 0.500f, 0.625f, 0.625f),
				"Buttons", new Engine.TexCoords(0.5f, 0.500f, 0.625f, 0.625f),
				"Buttons", new Engine.TexCoords(0.5f, 0.500f, 0.625f, 0.625f)))
			{ Utilities.Log2.LogStep("Could not load 'StdVScrollButton'"); ret = false; }
			if (!mwin.Textures.A("StdVScrollButton", 2, 0.313f, 9.8f, 2, 0.310f, 7.9f))
			{ Utilities.Log2.LogStep("Could not set draw style 'StdVScrollButton'"); ret = false; }
			if (!mwin.Textures.A("StdVScrollButton", 1.4f, 3f, 3f))
			{ Utilities.Log2.LogStep("Could not set draw extra 'StdVScrollButton'"); ret = false; }
			if (!mwin.Textures.A(App.Widgets.Renderer.StandardTexture.VScrollButton, App.Widgets.Renderer.State.Normal, 0.931f, 0.931f, 0.931f, 1f))
			{ Utilities.Log2.LogStep("Could not set standard texbut colour 'Textures.StdTex.VScrollButton'."); ret = false; }
			if (!mwin.Textures.A(App.Widgets.Renderer.StandardTexture.VScrollButton, App.Widgets.Renderer.State.Pressed, 0.909f, 0.909f, 0.909f, 1f))
			{ Utilities.Log2.LogStep("Could not set standard texbut colour 'Textures.StdTex.VScrollButton'."); ret = false; }
			if (!mwin.Textures.A(App.Widgets.Renderer.StandardTexture.VScrollButton, App.Widgets.Renderer.State.Disabled, 0.706f, 0.706f, 0.706f, 1f))
			{ Utilities.Log2.LogStep("Could not set standard texbut colour 'Textures.StdTex.VScrollButton'."); ret = false; }

			// Textures.StdTex.VScrollBack
			mwin.Textures.A(App.Widgets.Renderer.StandardTexture.VScrollBack);
			// Same coordinates as StdScrollBack. The first slot writes 0.75 and the fourth 0.750,
			// which are equal floats.
			if (!mwin.Textures.A(App.Widgets.Renderer.StandardTexture.VScrollBack, "StdVScrollBack",
				"Buttons", new Engine.TexCoords(0.75f, 0.000f, 1.000f, 0.125f), "",
				new Engine.TexCoords(0.0f, 0.0f, 0.0f, 0.0f), "", new Engine.TexCoords(0.0f, 0.0f, 0.0f, 0.0f),
				"Buttons", new Engine.TexCoords(0.750f, 0.000f, 1.000f, 0.125f)))
			{ Utilities.Log2.LogStep("Could not load 'StdVScrollBack'"); ret = false; }
			if (!mwin.Textures.A("StdVScrollBack", 2, 0.138f, 7.3f, 2, 0.258f, 6.2f))
			{ Utilities.Log2.LogStep("Could not set draw style 'StdVScrollBack'"); ret = false; }
			if (!mwin.Textures.A("StdVScrollBack", 8.4f, 3.5f, 3.5f))
			{ Utilities.Log2.LogStep("Could not set draw extra 'StdVScrollBack'"); ret = false; }
			if (!mwin.Textures.A(App.Widgets.Renderer.StandardTexture.VScrollBack, App.Widgets.Renderer.State.Disabled, 0.447f, 0.447f, 0.447f, 1f))
			{ Utilities.Log2.LogStep("Could not set standard texbut colour 'Textures.StdTex.VScrollBack'."); ret = false; }

			// Textures.StdTex.ListOpenMain
			mwin.Textures.A(App.Widgets.Renderer.StandardTexture.ListOpenMain);
			if (!mwin.Textures.A(App.Widgets.Renderer.StandardTexture.ListOpenMain, "StdListOpenMain",
				"Buttons", new Engine.TexCoords(0.75f, 0.063f, 1.00f, 0.063f), "",
				new Engine.TexCoords(0.0f, 0.0f, 0.0f, 0.0f), "", new Engine.TexCoords(0.0f, 0.0f, 0.0f, 0.0f),
				"", new Engine.TexCoords(0.0f, 0.0f, 0.0f, 0.0f)))
			{ Utilities.Log2.LogStep("Could not load 'StdListOpenMain'"); ret = false; }
			// Shares the first half and the last two values with StdScrollBack (0.138, 7.3 and
			// 0.258, 6.2) but passes integer 1 in the second half. Its extras on the next line are
			// 8.4, 0, 0.
			if (!mwin.Textures.A("StdListOpenMain", 2, 0.138f, 7.3f, 1, 0.258f, 6.2f))
			{ Utilities.Log2.LogStep("Could not set draw style 'StdListOpenMain'"); ret = false; }
			if (!mwin.Textures.A("StdListOpenMain", 8.4f, 0f, 0f))
			{ Utilities.Log2.LogStep("Could not set draw extra 'StdListOpenMain'"); ret = false; }

			// Textures.StdTex.ListOpenTop
			mwin.Textures.A(App.Widgets.Renderer.StandardTexture.ListOpenTop);
			// StdListOpenTop (0.75, 0.000, 1.00, 0.063) and StdListOpenBot (0.75, 0.063, 1.00,
			// 0.125) meet at 0.063. Together they span the same values as StdScrollBack's single
			// region (0.750, 0.000, 1.000, 0.125).
			if (!mwin.Textures.A(App.Widgets.Renderer.StandardTexture.ListOpenTop, "StdListOpenTop",
				"Buttons", new Engine.TexCoords(0.75f, 0.000f, 1.00f, 0.063f), "",
				new Engine.TexCoords(0.0f, 0.0f, 0.0f, 0.0f), "", new Engine.TexCoords(0.0f, 0.0f, 0.0f, 0.0f),
				"", new Engine.TexCoords(0.0f, 0.0f, 0.0f, 0.0f)))
			{ Utilities.Log2.LogStep("Could not load 'StdListOpenTop'"); ret = false; }
			// Top and Bot use identical draw style and extra values, so a change meant for both
			// has to be made in both blocks.
			if (!mwin.Textures.A("StdListOpenTop", 2, 0.138f, 7.3f, 2, 0.490f, 5.6f))
			{ Utilities.Log2.LogStep("Could not set draw style 'StdListOpenTop'"); ret = false; }
			if (!mwin.Textures.A("StdListOpenTop", 8.4f, 4.900f, 4.800f))
			{ Utilities.Log2.LogStep("Could not set draw extra 'StdListOpenTop'"); ret = false; }

			// Textures.StdTex.ListOpenBot
			mwin.Textures.A(App.Widgets.Renderer.StandardTexture.ListOpenBot);
			if (!mwin.Textures.A(App.Widgets.Renderer.StandardTexture.ListOpenBot, "StdListOpenBot",
				"Buttons", new Engine.TexCoords(0.75f, 0.063f, 1.00f, 0.125f), "",
				new Engine.TexCoords(0.0f, 0.0f, 0.0f, 0.0f), "", new Engine.TexCoords(0.0f, 0.0f, 0.0f, 0.0f),
				"", new Engine.TexCoords(0.0f, 0.0f, 0.0f, 0.0f)))
			{ Utilities.Log2.LogStep("Could not load 'StdListOpenBot'"); ret = false; }
			if (!mwin.Textures.A("StdListOpenBot", 2, 0.138f, 7.3f, 2, 0.490f, 5.6f))
			{ Utilities.Log2.LogStep("Could not set draw style 'StdListOpenBot'"); ret = false; }
			if (!mwin.Textures.A("StdListOpenBot", 8.4f, 4.900f, 4.800f))
			{ Utilities.Log2.LogStep("Could not set draw extra 'StdListOpenBot'"); ret = false; }

			// Textures.StdTex.ListOpenSel
			mwin.Textures.A(App.Widgets.Renderer.StandardTexture.ListOpenSel);
			// StdListOpenSel takes (0.625, 0.375, 0.75, 0.5), the region that StdTextEdit and
			// StdChoice use in their third slot. Its extras match Top and Bot, and its draw style
			// differs from theirs only in the fifth argument (0.173 against 0.490).
			if (!mwin.Textures.A(App.Widgets.Renderer.StandardTexture.ListOpenSel, "StdListOpenSel",
				"Buttons", new Engine.TexCoords(0.625f, 0.375f, 0.75f, 0.5f), "",
				new Engine.TexCoords(0.0f, 0.0f, 0.0f, 0.0f), "", new Engine.TexCoords(0.0f, 0.0f, 0.0f, 0.0f),
				"", new Engine.TexCoords(0.0f, 0.0f, 0.0f, 0.0f)))
			{ Utilities.Log2.LogStep("Could not load 'StdListOpenSel'"); ret = false; }
			if (!mwin.Textures.A("StdListOpenSel", 2, 0.138f, 7.3f, 2, 0.173f, 5.6f))
			{ Utilities.Log2.LogStep("Could not set draw style 'StdListOpenSel'"); ret = false; }
			if (!mwin.Textures.A("StdListOpenSel", 8.4f, 4.900f, 4.800f))
			{ Utilities.Log2.LogStep("Could not set draw extra 'StdListOpenSel'"); ret = false; }

			// Textures.StdTex.CheckButton
			mwin.Textures.A(App.Widgets.Renderer.StandardTexture.CheckButton);
			// StdCheckButton (0.75, 0.500, 0.875, 0.625) and StdUnCheckButton (0.625, 0.500,
			// 0.750, 0.625) differ only in the first and third values. Both share the draw style
			// 1, 0.337, 9.8, 1, 0.331, 7.9 and all-zero extras.
			if (!mwin.Textures.A(App.Widgets.Renderer.StandardTexture.CheckButton, "StdCheckButton", "Buttons",
				new Engine.TexCoords(0.75f, 0.500f, 0.875f, 0.625f),
				"", new Engine.TexCoords(0.0f, 0.0f, 0.0f, 0.0f),
				"", new Engine.TexCoords(0.0f, 0.0f, 0.0f, 0.0f),
				"Buttons", new Engine.TexCoords(0.75f, 0.500f, 0.875f, 0.625f)))
			{ Utilities.Log2.LogStep("Could not load 'StdCheckButton'"); ret = false; }
			if (!mwin.Textures.A("StdCheckButton", 1, 0.337f, 9.8f, 1, 0.331f, 7.9f))
			{ Utilities.Log2.LogStep("Could not set draw style 'StdCheckButton'"); ret = false; }
			if (!mwin.Textures.A("StdCheckButton", 0f, 0f, 0f))
			{ Utilities.Log2.LogStep("Could not set draw extra 'StdCheckButton'"); ret = false; }
			// Only Disabled is coloured: 0.519 for the checked piece and 0.463 for the unchecked
			// one.
			if (!mwin.Textures.A(App.Widgets.Renderer.StandardTexture.CheckButton, App.Widgets.Renderer.State.Disabled, 0.519f, 0.519f, 0.519f, 1f))
			{ Utilities.Log2.LogStep("Could not set standard texbut colour 'Textures.StdTex.CheckButton'."); ret = false; }

			// Textures.StdTex.UncheckButton
			mwin.Textures.A(App.Widgets.Renderer.StandardTexture.UncheckButton);
			// The enum member is UncheckButton, but the string is "StdUnCheckButton" with a
			// capital C. The style and extra calls below repeat that exact spelling.
			if (!mwin.Textures.A(App.Widgets.Renderer.StandardTexture.UncheckButton, "StdUnCheckButton", "Buttons",
				new Engine.TexCoords(0.625f, 0.500f, 0.750f, 0.625f),
				"", new Engine.TexCoords(0.0f, 0.0f, 0.0f, 0.0f),
				"", new Engine.TexCoords(0.0f, 0.0f, 0.0f, 0.0f),
				"Buttons", new Engine.TexCoords(0.625f, 0.500f, 0.750f, 0.625f)))
			{ Utilities.Log2.LogStep("Could not load 'StdUnCheckButton'"); ret = false; }
			if (!mwin.Textures.A("StdUnCheckButton", 1, 0.337f, 9.8f, 1, 0.331f, 7.9f))
			{ Utilities.Log2.LogStep("Could not set draw style 'StdUnCheckButton'"); ret = false; }
			if (!mwin.Textures.A("StdUnCheckButton", 0f, 0f, 0f))
			{ Utilities.Log2.LogStep("Could not set draw extra 'StdUnCheckButton'"); ret = false; }
			if (!mwin.Textures.A(App.Widgets.Renderer.StandardTexture.UncheckButton, App.Widgets.Renderer.State.Disabled, 0.463f, 0.463f, 0.463f, 1f))
			{ Utilities.Log2.LogStep("Could not set standard texbut colour 'Textures.StdTex.UncheckButton'."); ret = false; }

			// Textures.StdTex.TabPanelHeading
			mwin.Textures.A(App.Widgets.Renderer.StandardTexture.TabPanelHeading);
			if (!mwin.Textures.A(App.Widgets.Renderer.StandardTexture.TabPanelHeading, "StdTabPanelHeading",
				"Buttons", new Engine.TexCoords(0.732f, 0.018f, 0.516f, 0.043f), "Buttons",
				new Engine.TexCoords(0.732f, 0.018f, 0.516f, 0.043f), "Buttons",
				new Engine.TexCoords(0.732f, 0.018f, 0.516f, 0.043f), "Buttons",
				new Engine.TexCoords(0.732f, 0.018f, 0.516f, 0.043f)))
			{ Utilities.Log2.LogStep("Could not load 'StdTabPanelHeading'"); ret = false; }
			// Integer 2 then 1, like Heading. The extra values are zero, and only Disabled is
			// coloured, at 0.690 and 0.69, which are the same float written two ways.
			if (!mwin.Textures.A("StdTabPanelHeading", 2, 0.1f, 7f, 1, 0.104f, 3.6f))
			{ Utilities.Log2.LogStep("Could not set draw style 'StdTabPanelHeading'"); ret = false; }
			if (!mwin.Textures.A("StdTabPanelHeading", 0f, 0f, 0f))
			{ Utilities.Log2.LogStep("Could not set draw extra 'StdTabPanelHeading'"); ret = false; }
			if (!mwin.Textures.A(App.Widgets.Renderer.StandardTexture.TabPanelHeading, App.Widgets.Renderer.State.Disabled, 0.690f, 0.69f, 0.69f, 1f))
			{ Utilities.Log2.LogStep("Could not set standard texbut colour 'Textures.StdTex.TabPanelHeading'."); ret = false; }

			// Textures.StdTex.TabPanelVertDiv
			mwin.Textures.A(App.Widgets.Renderer.StandardTexture.TabPanelVertDiv);
			// The unused slots are written as 0.000 rather than 0.0, which are the same float
			// values.
			if (!mwin.Textures.A(App.Widgets.Renderer.StandardTexture.TabPanelVertDiv, "StdTabPanelVertDiv",
				"Buttons", new Engine.TexCoords(0.503f, 0.122f, 0.526f, 0.220f), "",
				new Engine.TexCoords(0.000f, 0.000f, 0.000f, 0.000f), "", new Engine.TexCoords(0.000f, 0.000f, 0.000f, 0.000f),
				"", new Engine.TexCoords(0.000f, 0.000f, 0.000f, 0.000f)))
			{ Utilities.Log2.LogStep("Could not load 'StdTabPanelVertDiv'"); ret = false; }
			// It is the only piece here whose first half is 0, 0, 0 while the second half is not
			// (1, 0.21, 4). The Normal colour below keeps the first three values at 1 and sets the
			// fourth to 0.339.
			if (!mwin.Textures.A("StdTabPanelVertDiv", 0, 0f, 0f, 1, 0.21f, 4f))
			{ Utilities.Log2.LogStep("Could not set draw style 'StdTabPanelVertDiv'"); ret = false; }
			if (!mwin.Textures.A("StdTabPanelVertDiv", 0f, 0f, 0f))
			{ Utilities.Log2.LogStep("Could not set draw extra 'StdTabPanelVertDiv'"); ret = false; }
			if (!mwin.Textures.A(App.Widgets.Renderer.StandardTexture.TabPanelVertDiv, App.Widgets.Renderer.State.Normal, 1f, 1f, 1f, 0.339f))
			{ Utilities.Log2.LogStep("Could not set standard texbut colour 'Textures.StdTex.TabPanelVertDiv'."); ret = false; }

			// Textures.StdTex.TabPanelRowBack1
			mwin.Textures.A(App.Widgets.Renderer.StandardTexture.TabPanelRowBack1);
			// The four tab-panel row pieces and StdPanel share one draw style (2, 0.09, 4, 2,
			// 0.208, 2) and the extras 1.3, 0, 0; only their coordinates and colours differ. With
			// first and third values 0.516 and 0.609, RowBack1, RowBack2 and RowSel use
			// second-to-fourth ranges of 0.253 to 0.281, 0.287 to 0.315 and 0.322 to 0.349.
			if (!mwin.Textures.A(App.Widgets.Renderer.StandardTexture.TabPanelRowBack1, "StdTabPanelRowBack1",
				"Buttons", new Engine.TexCoords(0.516f, 0.253f, 0.609f, 0.281f), "",
				new Engine.TexCoords(0.0f, 0.0f, 0.0f, 0.0f), "", new Engine.TexCoords(0.0f, 0.0f, 0.0f, 0.0f),
				"", new Engine.TexCoords(0.0f, 0.0f, 0.0f, 0.0f)))
			{ Utilities.Log2.LogStep("Could not load 'StdTabPanelRowBack1'"); ret = false; }
			if (!mwin.Textures.A("StdTabPanelRowBack1", 2, 0.09f, 4f, 2, 0.208f, 2f))
			{ Utilities.Log2.LogStep("Could not set draw style 'StdTabPanelRowBack1'"); ret = false; }
			if (!mwin.Textures.A("StdTabPanelRowBack1", 1.3f, 0f, 0f))
			{ Utilities.Log2.LogStep("Could not set draw extra 'StdTabPanelRowBack1'"); ret = false; }

			// Textures.StdTex.TabPanelRowBack2
			mwin.Textures.A(App.Widgets.Renderer.StandardTexture.TabPanelRowBack2);
			if (!mwin.Textures.A(App.Widgets.Renderer.StandardTexture.TabPanelRowBack2, "StdTabPanelRowBack2",
				"Buttons", new Engine.TexCoords(0.516f, 0.287f, 0.609f, 0.315f), "",
				new Engine.TexCoords(0.0f, 0.0f, 0.0f, 0.0f), "", new Engine.TexCoords(0.0f, 0.0f, 0.0f, 0.0f),
				"", new Engine.TexCoords(0.0f, 0.0f, 0.0f, 0.0f)))
			{ Utilities.Log2.LogStep("Could not load 'StdTabPanelRowBack2'"); ret = false; }
			if (!mwin.Textures.A("StdTabPanelRowBack2", 2, 0.09f, 4f, 2, 0.208f, 2f))
			{ Utilities.Log2.LogStep("Could not set draw style 'StdTabPanelRowBack2'"); ret = false; }
			if (!mwin.Textures.A("StdTabPanelRowBack2", 1.3f, 0f, 0f))
			{ Utilities.Log2.LogStep("Could not set draw extra 'StdTabPanelRowBack2'"); ret = false; }

			// Textures.StdTex.TabPanelRowSel
			mwin.Textures.A(App.Widgets.Renderer.StandardTexture.TabPanelRowSel);
			if (!mwin.Textures.A(App.Widgets.Renderer.StandardTexture.TabPanelRowSel, "StdTabPanelRowSel",
				"Buttons", new Engine.TexCoords(0.516f, 0.322f, 0.609f, 0.349f), "",
				new Engine.TexCoords(0.0f, 0.0f, 0.0f, 0.0f), "", new Engine.TexCoords(0.0f, 0.0f, 0.0f, 0.0f),
				"", new Engine.TexCoords(0.0f, 0.0f, 0.0f, 0.0f)))
			{ Utilities.Log2.LogStep("Could not load 'StdTabPanelRowSel'"); ret = false; }
			if (!mwin.Textures.A("StdTabPanelRowSel", 2, 0.09f, 4f, 2, 0.208f, 2f))
			{ Utilities.Log2.LogStep("Could not set draw style 'StdTabPanelRowSel'"); ret = false; }
			if (!mwin.Textures.A("StdTabPanelRowSel", 1.3f, 0f, 0f))
			{ Utilities.Log2.LogStep("Could not set draw extra 'StdTabPanelRowSel'"); ret = false; }

			// Textures.StdTex.TabPanelRowEmpty
			mwin.Textures.A(App.Widgets.Renderer.StandardTexture.TabPanelRowEmpty);
			// RowEmpty reuses RowBack1's coordinates exactly. It differs from RowBack1 only by the
			// Normal colour set below, 0.379 in each of the first three values.
			if (!mwin.Textures.A(App.Widgets.Renderer.StandardTexture.TabPanelRowEmpty, "StdTabPanelRowEmpty",
				"Buttons", new Engine.TexCoords(0.516f, 0.253f, 0.609f, 0.281f), "",
				new Engine.TexCoords(0.0f, 0.0f, 0.0f, 0.0f), "", new Engine.TexCoords(0.0f, 0.0f, 0.0f, 0.0f),
				"", new Engine.TexCoords(0.0f, 0.0f, 0.0f, 0.0f)))
			{ Utilities.Log2.LogStep("Could not load 'StdTabPanelRowEmpty'"); ret = false; }
			if (!mwin.Textures.A("StdTabPanelRowEmpty", 2, 0.09f, 4f, 2, 0.208f, 2f))
			{ Utilities.Log2.LogStep("Could not set draw style 'StdTabPanelRowEmpty'"); ret = false; }
			if (!mwin.Textures.A("StdTabPanelRowEmpty", 1.3f, 0f, 0f))
			{ Utilities.Log2.LogStep("Could not set draw extra 'StdTabPanelRowEmpty'"); ret = false; }
			if (!mwin.Textures.A(App.Widgets.Renderer.StandardTexture.TabPanelRowEmpty, App.Widgets.Renderer.State.Normal, 0.379f, 0.379f, 0.379f, 1f))
			{ Utilities.Log2.LogStep("Could not set standard texbut colour 'Textures.StdTex.TabPanelRowEmpty'."); ret = false; }

			// Textures.StdTex.BackHeading
			mwin.Textures.A(App.Widgets.Renderer.StandardTexture.BackHeading);
			if (!mwin.Textures.A(App.Widgets.Renderer.StandardTexture.BackHeading, "StdBackHeading",
				"Buttons", new Engine.TexCoords(0.000f, 0.256f, 0.249f, 0.329f), "",
				new Engine.TexCoords(0.0f, 0.0f, 0.0f, 0.0f), "", new Engine.TexCoords(0.0f, 0.0f, 0.0f, 0.0f),
				"", new Engine.TexCoords(0.0f, 0.0f, 0.0f, 0.0f)))
			{ Utilities.Log2.LogStep("Could not load 'StdBackHeading'"); ret = false; }
			// This is the only draw style in this method that passes 3 as its second integer.
			if (!mwin.Textures.A("StdBackHeading", 2, 0.180f, 6.9f, 3, 0.49f, 3.1f))
			{ Utilities.Log2.LogStep("Could not set draw style 'StdBackHeading'"); ret = false; }
			// 2f + 2.011f is a constant sum the compiler folds to 4.011f, so this call is the same
			// as passing 4.011f. StdBackMain uses the same sum.
			if (!mwin.Textures.A("StdBackHeading", 2f + 2.011f, 1.2f, 0.0f))
			{ Utilities.Log2.LogStep("Could not set draw extra 'StdBackHeading'"); ret = false; }

			// Textures.StdTex.BackMain
			mwin.Textures.A(App.Widgets.Renderer.StandardTexture.BackMain);
			if (!mwin.Textures.A(App.Widgets.Renderer.StandardTexture.BackMain, "StdBackMain",
				"Buttons", new Engine.TexCoords(0.000f, 0.057f, 0.249f, 0.246f), "",
				new Engine.TexCoords(0.0f, 0.0f, 0.0f, 0.0f), "", new Engine.TexCoords(0.0f, 0.0f, 0.0f, 0.0f),
				"", new Engine.TexCoords(0.0f, 0.0f, 0.0f, 0.0f)))
			{ Utilities.Log2.LogStep("Could not load 'StdBackMain'"); ret = false; }
			// Both halves pass 6.9 as their third value. The extras are 4.011, 0.0 and 1.9, where
			// StdBackHeading's are 4.011, 1.2 and 0.0.
			if (!mwin.Textures.A("StdBackMain", 2, 0.180f, 6.9f, 2, 0.252f, 6.9f))
			{ Utilities.Log2.LogStep("Could not set draw style 'StdBackMain'"); ret = false; }
			if (!mwin.Textures.A("StdBackMain", 2f + 2.011f, 0.0f, 1.9f))
			{ Utilities.Log2.LogStep("Could not set draw extra 'StdBackMain'"); ret = false; }

			// Textures.StdTex.PushButton
			mwin.Textures.A(App.Widgets.Renderer.StandardTexture.PushButton);
			// Main and StdPushButton are the only pieces that pass four different regions. Here
			// all four use first and third values of 0.75 and 1.000, and the second value runs
			// 0.000, 0.125, 0.375, 0.250 across the slots. The first slot equals StdScrollBack's
			// region.
			if (!mwin.Textures.A(App.Widgets.Renderer.StandardTexture.PushButton, "StdPushButton",
				"Buttons", new Engine.TexCoords(0.75f, 0.000f, 1.000f, 0.125f),
				"Buttons", new Engine.TexCoords(0.75f, 0.125f, 1.000f, 0.250f),
				"Buttons", new Engine.TexCoords(0.75f, 0.375f, 1.000f, 0.500f),
				"Buttons", new Engine.TexCoords(0.75f, 0.250f, 1.000f, 0.375f)))
			{ Utilities.Log2.LogStep("Could not load 'StdPushButton'"); ret = false; }
			// Shares the second and fifth values (0.138, 0.258) with StdScrollBack, but its third
			// and sixth are 9.5 and 7.1 instead of 7.3 and 6.2.
			if (!mwin.Textures.A("StdPushButton", 2, 0.138f, 9.5f, 2, 0.258f, 7.1f))
			{ Utilities.Log2.LogStep("Could not set draw style 'StdPushButton'"); ret = false; }
			// Each of these three extras is larger than the same position in every other piece
			// except StdOutline.
			if (!mwin.Textures.A("StdPushButton", 9.9f, 5.6f, 5.0f))
			{ Utilities.Log2.LogStep("Could not set draw extra 'StdPushButton'"); ret = false; }
			// Only Pressed is coloured, at 0.810, the same value as Main's Pressed colour written
			// with an extra zero.
			if (!mwin.Textures.A(App.Widgets.Renderer.StandardTexture.PushButton, App.Widgets.Renderer.State.Pressed, 0.810f, 0.810f, 0.810f, 1f))
			{ Utilities.Log2.LogStep("Could not set standard texbut colour 'Textures.StdTex.PushButton'."); ret = false; }

			// Textures.StdTex.TextEdit
			mwin.Textures.A(App.Widgets.Renderer.StandardTexture.TextEdit);
			// StdTextEdit and StdChoice register the same four slots: (0.5, 0.375, 0.625, 0.5),
			// except the third, which moves to 0.625 and 0.75 in the first and third values. They
			// also use identical style and extra values, so only their colours tell them apart.
			if (!mwin.Textures.A(App.Widgets.Renderer.StandardTexture.TextEdit, "StdTextEdit",
				"Buttons", new Engine.TexCoords(0.5f, 0.375f, 0.625f, 0.5f),
				"Buttons", new Engine.TexCoords(0.5f, 0.375f, 0.625f, 0.5f),
				"Buttons", new Engine.TexCoords(0.625f, 0.375f, 0.75f, 0.5f),
				"Buttons", new Engine.TexCoords(0.5f, 0.375f, 0.625f, 0.5f)))
			{ Utilities.Log2.LogStep("Could not load 'StdTextEdit'"); ret = false; }
			if (!mwin.Textures.A("StdTextEdit", 2, 0.156f, 6.5f, 2, 0.153f, 4.7f))
			{ Utilities.Log2.LogStep("Could not set draw style 'StdTextEdit'"); ret = false; }
			if (!mwin.Textures.A("StdTextEdit", 4.9f, 3.0f, 3.0f))
			{ Utilities.Log2.LogStep("Could not set draw extra 'StdTextEdit'"); ret = false; }
			// High uses unequal first values (0.900, 0.965, 1) and Disabled uses 0.625 in each;
			// StdChoice uses 0.757, 0.78, 0.869 and 0.859 instead.
			if (!mwin.Textures.A(App.Widgets.Renderer.StandardTexture.TextEdit, App.Widgets.Renderer.State.High, 0.900f, 0.965f, 1f, 1f))
			{ Utilities.Log2.LogStep("Could not set standard texbut colour 'Textures.StdTex.TextEdit'."); ret = false; }
			if (!mwin.Textures.A(App.Widgets.Renderer.StandardTexture.TextEdit, App.Widgets.Renderer.State.Disabled, 0.625f, 0.625f, 0.625f, 1f))
			{ Utilities.Log2.LogStep("Could not set standard texbut colour 'Textures.StdTex.TextEdit'."); ret = false; }

			// Textures.StdTex.Choice
			mwin.Textures.A(App.Widgets.Renderer.StandardTexture.Choice);
			// Apart from the enum value, the name and the colour values, every argument in this
			// block matches the StdTextEdit block above.
			if (!mwin.Textures.A(App.Widgets.Renderer.StandardTexture.Choice, "StdChoice",
				"Buttons", new Engine.TexCoords(0.5f, 0.375f, 0.625f, 0.5f), "Buttons",
				new Engine.TexCoords(0.5f, 0.375f, 0.625f, 0.5f), "Buttons",
				new Engine.TexCoords(0.625f, 0.375f, 0.75f, 0.5f), "Buttons",
				new Engine.TexCoords(0.5f, 0.375f, 0.625f, 0.5f)))
			{ Utilities.Log2.LogStep("Could not load 'StdChoice'"); ret = false; }
			if (!mwin.Textures.A("StdChoice", 2, 0.156f, 6.5f, 2, 0.153f, 4.7f))
			{ Utilities.Log2.LogStep("Could not set draw style 'StdChoice'"); ret = false; }
			if (!mwin.Textures.A("StdChoice", 4.9f, 3.0f, 3.0f))
			{ Utilities.Log2.LogStep("Could not set draw extra 'StdChoice'"); ret = false; }
			if (!mwin.Textures.A(App.Widgets.Renderer.StandardTexture.Choice, App.Widgets.Renderer.State.High, 0.757f, 0.78f, 0.869f, 1f))
			{ Utilities.Log2.LogStep("Could not set standard texbut colour 'Textures.StdTex.Choice'."); ret = false; }
			if (!mwin.Textures.A(App.Widgets.Renderer.StandardTexture.Choice, App.Widgets.Renderer.State.Disabled, 0.859f, 0.859f, 0.859f, 1f))
			{ Utilities.Log2.LogStep("Could not set standard texbut colour 'Textures.StdTex.Choice'."); ret = false; }

			// Textures.StdTex.Panel
			mwin.Textures.A(App.Widgets.Renderer.StandardTexture.Panel);
			// The first and fourth slots use RowBack1's region (but with 0.254 instead of 0.253 in
			// the second value), and the second and third use RowSel's region. The draw style and
			// extras match the row pieces.
			if (!mwin.Textures.A(App.Widgets.Renderer.StandardTexture.Panel, "StdPanel",
				"Buttons", new Engine.TexCoords(0.516f, 0.254f, 0.609f, 0.281f), "Buttons",
				new Engine.TexCoords(0.516f, 0.322f, 0.609f, 0.349f), "Buttons",
				new Engine.TexCoords(0.516f, 0.322f, 0.609f, 0.349f), "Buttons",
				new Engine.TexCoords(0.516f, 0.254f, 0.609f, 0.281f)))
			{ Utilities.Log2.LogStep("Could not load 'StdPanel'"); ret = false; }
			if (!mwin.Textures.A("StdPanel", 2, 0.09f, 4f, 2, 0.208f, 2f))
			{ Utilities.Log2.LogStep("Could not set draw style 'StdPanel'"); ret = false; }
			if (!mwin.Textures.A("StdPanel", 1.3f, 0.0f, 0.0f))
			{ Utilities.Log2.LogStep("Could not set draw extra 'StdPanel'"); ret = false; }
			// Pressed is 0.897, and Disabled is 0.475, the same value the earlier Panel piece
			// uses.
			if (!mwin.Textures.A(App.Widgets.Renderer.StandardTexture.Panel, App.Widgets.Renderer.State.Pressed, 0.897f, 0.897f, 0.897f, 1f))
			{ Utilities.Log2.LogStep("Could not set standard texbut colour 'Textures.StdTex.Panel'."); ret = false; }
			if (!mwin.Textures.A(App.Widgets.Renderer.StandardTexture.Panel, App.Widgets.Renderer.State.Disabled, 0.475f, 0.475f, 0.475f, 1f))
			{ Utilities.Log2.LogStep("Could not set standard texbut colour 'Textures.StdTex.Panel'."); ret = false; }

			// Textures.StdTex.Black
			mwin.Textures.A(App.Widgets.Renderer.StandardTexture.Black);
			// StdBlack and StdWhite have identical draw styles and all-zero extras and differ in
			// the first and third values (0.649 and 0.726 against 0.774 and 0.851). Neither sets a
			// colour.
			if (!mwin.Textures.A(App.Widgets.Renderer.StandardTexture.Black, "StdBlack",
				"Buttons", new Engine.TexCoords(0.649f, 0.774f, 0.726f, 0.851f), "",
				new Engine.TexCoords(0.0f, 0.0f, 0.0f, 0.0f), "", new Engine.TexCoords(0.0f, 0.0f, 0.0f, 0.0f),
				"", new Engine.TexCoords(0.0f, 0.0f, 0.0f, 0.0f)))
			{ Utilities.Log2.LogStep("Could not load 'StdBlack'"); ret = false; }
			if (!mwin.Textures.A("StdBlack", 2, 0.08f, 1.2f, 2, 0.080f, 1.2f))
			{ Utilities.Log2.LogStep("Could not set draw style 'StdBlack'"); ret = false; }
			if (!mwin.Textures.A("StdBlack", 0f, 0f, 0f))
			{ Utilities.Log2.LogStep("Could not set draw extra 'StdBlack'"); ret = false; }

			// Textures.StdTex.White
			mwin.Textures.A(App.Widgets.Renderer.StandardTexture.White);
			// The second and fourth values, 0.774 and 0.851, are shared with StdBlack, Black and
			// StdProgress.
			if (!mwin.Textures.A(App.Widgets.Renderer.StandardTexture.White, "StdWhite",
				"Buttons", new Engine.TexCoords(0.774f, 0.774f, 0.851f, 0.851f), "",
				new Engine.TexCoords(0.0f, 0.0f, 0.0f, 0.0f), "", new Engine.TexCoords(0.0f, 0.0f, 0.0f, 0.0f),
				"", new Engine.TexCoords(0.0f, 0.0f, 0.0f, 0.0f)))
			{ Utilities.Log2.LogStep("Could not load 'StdWhite'"); ret = false; }
			if (!mwin.Textures.A("StdWhite", 2, 0.08f, 1.2f, 2, 0.080f, 1.2f))
			{ Utilities.Log2.LogStep("Could not set draw style 'StdWhite'"); ret = false; }
			if (!mwin.Textures.A("StdWhite", 0f, 0f, 0f))
			{ Utilities.Log2.LogStep("Could not set draw extra 'StdWhite'"); ret = false; }

			// Textures.StdTex.Progress
			mwin.Textures.A(App.Widgets.Renderer.StandardTexture.Progress);
			// StdProgress's first and third values (0.790, 0.823) lie between StdWhite's. Its draw
			// style puts 1 with zeros first and 2, 0.080, 1.0 second.
			if (!mwin.Textures.A(App.Widgets.Renderer.StandardTexture.Progress, "StdProgress",
				"Buttons", new Engine.TexCoords(0.790f, 0.774f, 0.823f, 0.851f), "",
				new Engine.TexCoords(0.0f, 0.0f, 0.0f, 0.0f), "", new Engine.TexCoords(0.0f, 0.0f, 0.0f, 0.0f),
				"", new Engine.TexCoords(0.0f, 0.0f, 0.0f, 0.0f)))
			{ Utilities.Log2.LogStep("Could not load 'StdProgress'"); ret = false; }
			if (!mwin.Textures.A("StdProgress", 1, 0f, 0f, 2, 0.080f, 1.0f))
			{ Utilities.Log2.LogStep("Could not set draw style 'StdProgress'"); ret = false; }
			if (!mwin.Textures.A("StdProgress", 0f, 0f, 0f))
			{ Utilities.Log2.LogStep("Could not set draw extra 'StdProgress'"); ret = false; }

			// Textures.StdTex.Outline
			mwin.Textures.A(App.Widgets.Renderer.StandardTexture.Outline);
			// One region, (0.875, 0.500, 1.000, 0.625), is passed in all four slots. The extra
			// values on the later call, 17.4, 9.4 and 9.5, are the largest given to any extra call
			// in this method.
			if (!mwin.Textures.A(App.Widgets.Renderer.StandardTexture.Outline, "StdOutline", "Buttons",
				new Engine.TexCoords(0.875f, 0.500f, 1.000f, 0.625f),
				"Buttons", new Engine.TexCoords(0.875f, 0.500f, 1.000f, 0.625f),
				"Buttons", new Engine.TexCoords(0.875f, 0.500f, 1.000f, 0.625f),
				"Buttons", new Engine.TexCoords(0.875f, 0.500f, 1.000f, 0.625f)))
			{ Utilities.Log2.LogStep("Could not load 'StdOutline'"); ret = false; }
			if (!mwin.Textures.A("StdOutline", 2, 0.376f, 10.1f, 2, 0.299f, 7.4f))
			{ Utilities.Log2.LogStep("Could not set draw style 'StdOutline'"); ret = false; }
			if (!mwin.Textures.A("StdOutline", 17.4f, 9.4f, 9.5f))
			{ Utilities.Log2.LogStep("Could not set draw extra 'StdOutline'"); ret = false; }

			// Textures.StdOverlay.Menu
			mwin.Textures.A(App.Widgets.Renderer.StdOverlay.Menu);
			// The overlay pieces switch from StandardTexture to the StdOverlay enum but keep the
			// same steps. Each names "Buttons" only in its first slot, with a region about 0.125
			// wide in the first and third values.
			if (!mwin.Textures.A(App.Widgets.Renderer.StdOverlay.Menu, "StdOverlayMenu",
				"Buttons", new Engine.TexCoords(0.125f, 0.875f, 0.250f, 1f), "",
				new Engine.TexCoords(0.0f, 0.0f, 0.0f, 0.0f), "", new Engine.TexCoords(0.0f, 0.0f, 0.0f, 0.0f),
				"", new Engine.TexCoords(0.0f, 0.0f, 0.0f, 0.0f)))
			{ Utilities.Log2.LogStep("Could not load 'StdOverlayMenu'"); ret = false; }
			// Menu, Info and X pass 1, 0, 0 in both halves; every other overlay passes zeros
			// throughout.
			if (!mwin.Textures.A("StdOverlayMenu", 1, 0f, 0f, 1, 0f, 0f))
			{ Utilities.Log2.LogStep("Could not set draw style 'StdOverlayMenu'"); ret = false; }
			if (!mwin.Textures.A("StdOverlayMenu", 0f, 0f, 0f))
			{ Utilities.Log2.LogStep("Could not set draw extra 'StdOverlayMenu'"); ret = false; }
			// Overlays that get a colour get Normal only, with the first three values at 1 and the
			// fourth at 0.803 (Menu, Close) or 0.797 (Settings, Prev, Next, Heart, World, Face).
			// Info, Question, Correct, X, Star, Trophy, Card and Refresh get no colour call.
			if (!mwin.Textures.A(App.Widgets.Renderer.StdOverlay.Menu, App.Widgets.Renderer.State.Normal, 1f, 1f, 1f, 0.803f))
			{ Utilities.Log2.LogStep("Could not set standard texbut colour 'Textures.StdOverlay.Menu'."); ret = false; }

			// Textures.StdOverlay.Settings
			mwin.Textures.A(App.Widgets.Renderer.StdOverlay.Settings);
			// Settings (0.000 to 0.125) and Menu (0.125 to 0.250) share the 0.875 to 1.000 range
			// in the second and fourth values with Close and Info.
			if (!mwin.Textures.A(App.Widgets.Renderer.StdOverlay.Settings, "StdOverlaySettings",
				"Buttons", new Engine.TexCoords(0.000f, 0.875f, 0.125f, 1.000f), "",
				new Engine.TexCoords(0.0f, 0.0f, 0.0f, 0.0f), "", new Engine.TexCoords(0.0f, 0.0f, 0.0f, 0.0f),
				"", new Engine.TexCoords(0.0f, 0.0f, 0.0f, 0.0f)))
			{ Utilities.Log2.LogStep("Could not load 'StdOverlaySettings'"); ret = false; }
			if (!mwin.Textures.A("StdOverlaySettings", 0, 0f, 0f, 0, 0f, 0f))
			{ Utilities.Log2.LogStep("Could not set draw style 'StdOverlaySettings'"); ret = false; }
			if (!mwin.Textures.A("StdOverlaySettings", 0f, 0f, 0f))
			{ Utilities.Log2.LogStep("Could not set draw extra 'StdOverlaySettings'"); ret = false; }
			if (!mwin.Textures.A(App.Widgets.Renderer.StdOverlay.Settings, App.Widgets.Renderer.State.Normal, 1f, 1f, 1f, 0.797f))
			{ Utilities.Log2.LogStep("Could not set standard texbut colour 'Textures.StdOverlay.Settings'."); ret = false; }

			// Textures.StdOverlay.Close
			mwin.Textures.A(App.Widgets.Renderer.StdOverlay.Close);
			// Close (0.25, 0.875, 0.375, 1) and X (0.247, 0.875, 0.375, 1) differ only in the
			// first value, by 0.003.
			if (!mwin.Textures.A(App.Widgets.Renderer.StdOverlay.Close, "StdOverlayClose",
				"Buttons", new Engine.TexCoords(0.25f, 0.875f, 0.375f, 1f), "",
				new Engine.TexCoords(0.0f, 0.0f, 0.0f, 0.0f), "", new Engine.TexCoords(0.0f, 0.0f, 0.0f, 0.0f),
				"", new Engine.TexCoords(0.0f, 0.0f, 0.0f, 0.0f)))
			{ Utilities.Log2.LogStep("Could not load 'StdOverlayClose'"); ret = false; }
			if (!mwin.Textures.A("StdOverlayClose", 0, 0f, 0f, 0, 0f, 0f))
			{ Utilities.Log2.LogStep("Could not set draw style 'StdOverlayClose'"); ret = false; }
			if (!mwin.Textures.A("StdOverlayClose", 0f, 0f, 0f))
			{ Utilities.Log2.LogStep("Could not set draw extra 'StdOverlayClose'"); ret = false; }
			if (!mwin.Textures.A(App.Widgets.Renderer.StdOverlay.Close, App.Widgets.Renderer.State.Normal, 1f, 1f, 1f, 0.803f))
			{ Utilities.Log2.LogStep("Could not set standard texbut colour 'Textures.StdOverlay.Close'."); ret = false; }

			// Textures.StdOverlay.Prev
			mwin.Textures.A(App.Widgets.Renderer.StdOverlay.Prev);
			// Prev and Next use second and fourth values of 0.750 and 0.875, with first values
			// 0.000 and 0.125. Settings and Menu use 0.875 to 1.000 instead.
			if (!mwin.Textures.A(App.Widgets.Renderer.StdOverlay.Prev, "StdOverlayPrev",
				"Buttons", new Engine.TexCoords(0.000f, 0.750f, 0.125f, 0.875f), "",
				new Engine.TexCoords(0.0f, 0.0f, 0.0f, 0.0f), "", new Engine.TexCoords(0.0f, 0.0f, 0.0f, 0.0f),
				"", new Engine.TexCoords(0.0f, 0.0f, 0.0f, 0.0f)))
			{ Utilities.Log2.LogStep("Could not load 'StdOverlayPrev'"); ret = false; }
			if (!mwin.Textures.A("StdOverlayPrev", 0, 0f, 0f, 0, 0f, 0f))
			{ Utilities.Log2.LogStep("Could not set draw style 'StdOverlayPrev'"); ret = false; }
			if (!mwin.Textures.A("StdOverlayPrev", 0f, 0f, 0f))
			{ Utilities.Log2.LogStep("Could not set draw extra 'StdOverlayPrev'"); ret = false; }
			if (!mwin.Textures.A(App.Widgets.Renderer.StdOverlay.Prev, App.Widgets.Renderer.State.Normal, 1f, 1f, 1f, 0.797f))
			{ Utilities.Log2.LogStep("Could not set standard texbut colour 'Textures.StdOverlay.Prev'."); ret = false; }

			// Textures.StdOverlay.Next
			mwin.Textures.A(App.Widgets.Renderer.StdOverlay.Next);
			if (!mwin.Textures.A(App.Widgets.Renderer.StdOverlay.Next, "StdOverlayNext",
				"Buttons", new Engine.TexCoords(0.125f, 0.750f, 0.250f, 0.875f), "",
				new Engine.TexCoords(0.0f, 0.0f, 0.0f, 0.0f), "", new Engine.TexCoords(0.0f, 0.0f, 0.0f, 0.0f),
				"", new Engine.TexCoords(0.0f, 0.0f, 0.0f, 0.0f)))
			{ Utilities.Log2.LogStep("Could not load 'StdOverlayNext'"); ret = false; }
			if (!mwin.Textures.A("StdOverlayNext", 0, 0f, 0f, 0, 0f, 0f))
			{ Utilities.Log2.LogStep("Could not set draw style 'StdOverlayNext'"); ret = false; }
			if (!mwin.Textures.A("StdOverlayNext", 0f, 0f, 0f))
			{ Utilities.Log2.LogStep("Could not set draw extra 'StdOverlayNext'"); ret = false; }
			if (!mwin.Textures.A(App.Widgets.Renderer.StdOverlay.Next, App.Widgets.Renderer.State.Normal, 1f, 1f, 1f, 0.797f))
			{ Utilities.Log2.LogStep("Could not set standard texbut colour 'Textures.StdOverlay.Next'."); ret = false; }

			// Textures.StdOverlay.Info
			mwin.Textures.A(App.Widgets.Renderer.StdOverlay.Info);
			if (!mwin.Textures.A(App.Widgets.Renderer.StdOverlay.Info, "StdOverlayInfo",
				"Buttons", new Engine.TexCoords(0.375f, 0.875f, 0.5f, 1f), "",
				new Engine.TexCoords(0.0f, 0.0f, 0.0f, 0.0f), "", new Engine.TexCoords(0.0f, 0.0f, 0.0f, 0.0f),
				"", new Engine.TexCoords(0.0f, 0.0f, 0.0f, 0.0f)))
			{ Utilities.Log2.LogStep("Could not load 'StdOverlayInfo'"); ret = false; }
			if (!mwin.Textures.A("StdOverlayInfo", 1, 0f, 0f, 1, 0f, 0f))
			{ Utilities.Log2.LogStep("Could not set draw style 'StdOverlayInfo'"); ret = false; }
			if (!mwin.Textures.A("StdOverlayInfo", 0f, 0f, 0f))
			{ Utilities.Log2.LogStep("Could not set draw extra 'StdOverlayInfo'"); ret = false; }

			// Textures.StdOverlay.Question
			mwin.Textures.A(App.Widgets.Renderer.StdOverlay.Question);
			if (!mwin.Textures.A(App.Widgets.Renderer.StdOverlay.Question, "StdOverlayQuestion",
				"Buttons", new Engine.TexCoords(0.375f, 0.750f, 0.497f, 0.875f), "",
				new Engine.TexCoords(0.0f, 0.0f, 0.0f, 0.0f), "", new Engine.TexCoords(0.0f, 0.0f, 0.0f, 0.0f),
				"", new Engine.TexCoords(0.0f, 0.0f, 0.0f, 0.0f)))
			{ Utilities.Log2.LogStep("Could not load 'StdOverlayQuestion'"); ret = false; }
			if (!mwin.Textures.A("StdOverlayQuestion", 0, 0f, 0f, 0, 0f, 0f))
			{ Utilities.Log2.LogStep("Could not set draw style 'StdOverlayQuestion'"); ret = false; }
			if (!mwin.Textures.A("StdOverlayQuestion", 0f, 0f, 0f))
			{ Utilities.Log2.LogStep("Could not set draw extra 'StdOverlayQuestion'"); ret = false; }

			// Textures.StdOverlay.Correct
			mwin.Textures.A(App.Widgets.Renderer.StdOverlay.Correct);
			// Correct (first value 0.250) and Question (0.375) share the 0.750 to 0.875 range with
			// Prev and Next.
			if (!mwin.Textures.A(App.Widgets.Renderer.StdOverlay.Correct, "StdOverlayCorrect",
				"Buttons", new Engine.TexCoords(0.250f, 0.750f, 0.375f, 0.875f), "",
				new Engine.TexCoords(0.0f, 0.0f, 0.0f, 0.0f), "", new Engine.TexCoords(0.0f, 0.0f, 0.0f, 0.0f),
				"", new Engine.TexCoords(0.0f, 0.0f, 0.0f, 0.0f)))
			{ Utilities.Log2.LogStep("Could not load 'StdOverlayCorrect'"); ret = false; }
			if (!mwin.Textures.A("StdOverlayCorrect", 0, 0f, 0f, 0, 0f, 0f))
			{ Utilities.Log2.LogStep("Could not set draw style 'StdOverlayCorrect'"); ret = false; }
			if (!mwin.Textures.A("StdOverlayCorrect", 0f, 0f, 0f))
			{ Utilities.Log2.LogStep("Could not set draw extra 'StdOverlayCorrect'"); ret = false; }

			// Textures.StdOverlay.X
			mwin.Textures.A(App.Widgets.Renderer.StdOverlay.X);
			// X's range 0.247 to 0.375 in the first and third values overlaps Close's 0.25 to
			// 0.375. Each is registered separately under its own enum value.
			if (!mwin.Textures.A(App.Widgets.Renderer.StdOverlay.X, "StdOverlayX",
				"Buttons", new Engine.TexCoords(0.247f, 0.875f, 0.375f, 1f), "",
				new Engine.TexCoords(0.0f, 0.0f, 0.0f, 0.0f), "", new Engine.TexCoords(0.0f, 0.0f, 0.0f, 0.0f),
				"", new Engine.TexCoords(0.0f, 0.0f, 0.0f, 0.0f)))
			{ Utilities.Log2.LogStep("Could not load 'StdOverlayX'"); ret = false; }
			if (!mwin.Textures.A("StdOverlayX", 1, 0f, 0f, 1, 0f, 0f))
			{ Utilities.Log2.LogStep("Could not set draw style 'StdOverlayX'"); ret = false; }
			if (!mwin.Textures.A("StdOverlayX", 0f, 0f, 0f))
			{ Utilities.Log2.LogStep("Could not set draw extra 'StdOverlayX'"); ret = false; }

			// Textures.StdOverlay.Star
			mwin.Textures.A(App.Widgets.Renderer.StdOverlay.Star);
			// Star, Trophy, Heart and World use second and fourth values of 0.625 and 0.750, with
			// first values 0.000, 0.125, 0.25 and 0.375. Face, Card and Refresh use 0.500 to
			// 0.625, with 0.000, 0.125 and 0.250.
			if (!mwin.Textures.A(App.Widgets.Renderer.StdOverlay.Star, "StdOverlayStar",
				"Buttons", new Engine.TexCoords(0.000f, 0.625f, 0.125f, 0.750f), "",
				new Engine.TexCoords(0.0f, 0.0f, 0.0f, 0.0f), "", new Engine.TexCoords(0.0f, 0.0f, 0.0f, 0.0f),
				"", new Engine.TexCoords(0.0f, 0.0f, 0.0f, 0.0f)))
			{ Utilities.Log2.LogStep("Could not load 'StdOverlayStar'"); ret = false; }
			if (!mwin.Textures.A("StdOverlayStar", 0, 0f, 0f, 0, 0f, 0f))
			{ Utilities.Log2.LogStep("Could not set draw style 'StdOverlayStar'"); ret = false; }
			if (!mwin.Textures.A("StdOverlayStar", 0f, 0f, 0f))
			{ Utilities.Log2.LogStep("Could not set draw extra 'StdOverlayStar'"); ret = false; }

			// Textures.StdOverlay.Trophy
			mwin.Textures.A(App.Widgets.Renderer.StdOverlay.Trophy);
			if (!mwin.Textures.A(App.Widgets.Renderer.StdOverlay.Trophy, "StdOverlayTrophy",
				"Buttons", new Engine.TexCoords(0.125f, 0.625f, 0.250f, 0.750f), "",
				new Engine.TexCoords(0.0f, 0.0f, 0.0f, 0.0f), "", new Engine.TexCoords(0.0f, 0.0f, 0.0f, 0.0f),
				"", new Engine.TexCoords(0.0f, 0.0f, 0.0f, 0.0f)))
			{ Utilities.Log2.LogStep("Could not load 'StdOverlayTrophy'"); ret = false; }
			if (!mwin.Textures.A("StdOverlayTrophy", 0, 0f, 0f, 0, 0f, 0f))
			{ Utilities.Log2.LogStep("Could not set draw style 'StdOverlayTrophy'"); ret = false; }
			if (!mwin.Textures.A("StdOverlayTrophy", 0f, 0f, 0f))
			{ Utilities.Log2.LogStep("Could not set draw extra 'StdOverlayTrophy'"); ret = false; }

			// Textures.StdOverlay.Heart
			mwin.Textures.A(App.Widgets.Renderer.StdOverlay.Heart);
			if (!mwin.Textures.A(App.Widgets.Renderer.StdOverlay.Heart, "StdOverlayHeart",
				"Buttons", new Engine.TexCoords(0.25f, 0.625f, 0.375f, 0.75f), "",
				new Engine.TexCoords(0.0f, 0.0f, 0.0f, 0.0f), "", new Engine.TexCoords(0.0f, 0.0f, 0.0f, 0.0f),
				"", new Engine.TexCoords(0.0f, 0.0f, 0.0f, 0.0f)))
			{ Utilities.Log2.LogStep("Could not load 'StdOverlayHeart'"); ret = false; }
			if (!mwin.Textures.A("StdOverlayHeart", 0, 0f, 0f, 0, 0f, 0f))
			{ Utilities.Log2.LogStep("Could not set draw style 'StdOverlayHeart'"); ret = false; }
			if (!mwin.Textures.A("StdOverlayHeart", 0f, 0f, 0f))
			{ Utilities.Log2.LogStep("Could not set draw extra 'StdOverlayHeart'"); ret = false; }
			if (!mwin.Textures.A(App.Widgets.Renderer.StdOverlay.Heart, App.Widgets.Renderer.State.Normal, 1f, 1f, 1f, 0.797f))
			{ Utilities.Log2.LogStep("Could not set standard texbut colour 'Textures.StdOverlay.Heart'."); ret = false; }

			// Textures.StdOverlay.World
			mwin.Textures.A(App.Widgets.Renderer.StdOverlay.World);
			if (!mwin.Textures.A(App.Widgets.Renderer.StdOverlay.World, "StdOverlayWorld",
				"Buttons", new Engine.TexCoords(0.375f, 0.625f, 0.500f, 0.750f), "",
				new Engine.TexCoords(0.0f, 0.0f, 0.0f, 0.0f), "", new Engine.TexCoords(0.0f, 0.0f, 0.0f, 0.0f),
				"", new Engine.TexCoords(0.0f, 0.0f, 0.0f, 0.0f)))
			{ Utilities.Log2.LogStep("Could not load 'StdOverlayWorld'"); ret = false; }
			if (!mwin.Textures.A("StdOverlayWorld", 0, 0f, 0f, 0, 0f, 0f))
			{ Utilities.Log2.LogStep("Could not set draw style 'StdOverlayWorld'"); ret = false; }
			if (!mwin.Textures.A("StdOverlayWorld", 0f, 0f, 0f))
			{ Utilities.Log2.LogStep("Could not set draw extra 'StdOverlayWorld'"); ret = false; }
			if (!mwin.Textures.A(App.Widgets.Renderer.StdOverlay.World, App.Widgets.Renderer.State.Normal, 1f, 1f, 1f, 0.797f))
			{ Utilities.Log2.LogStep("Could not set standard texbut colour 'Textures.StdOverlay.World'."); ret = false; }

			// Textures.StdOverlay.Card
			mwin.Textures.A(App.Widgets.Renderer.StdOverlay.Card);
			if (!mwin.Textures.A(App.Widgets.Renderer.StdOverlay.Card, "StdOverlayCard",
				"Buttons", new Engine.TexCoords(0.125f, 0.500f, 0.250f, 0.625f), "",
				new Engine.TexCoords(0.0f, 0.0f, 0.0f, 0.0f), "", new Engine.TexCoords(0.0f, 0.0f, 0.0f, 0.0f),
				"", new Engine.TexCoords(0.0f, 0.0f, 0.0f, 0.0f)))
			{ Utilities.Log2.LogStep("Could not load 'StdOverlayCard'"); ret = false; }
			if (!mwin.Textures.A("StdOverlayCard", 0, 0f, 0f, 0, 0f, 0f))
			{ Utilities.Log2.LogStep("Could not set draw style 'StdOverlayCard'"); ret = false; }
			if (!mwin.Textures.A("StdOverlayCard", 0f, 0f, 0f))
			{ Utilities.Log2.LogStep("Could not set draw extra 'StdOverlayCard'"); ret = false; }

			// Textures.StdOverlay.Face
			mwin.Textures.A(App.Widgets.Renderer.StdOverlay.Face);
			if (!mwin.Textures.A(App.Widgets.Renderer.StdOverlay.Face, "StdOverlayFace",
				"Buttons", new Engine.TexCoords(0.000f, 0.500f, 0.125f, 0.625f), "",
				new Engine.TexCoords(0.0f, 0.0f, 0.0f, 0.0f), "", new Engine.TexCoords(0.0f, 0.0f, 0.0f, 0.0f),
				"", new Engine.TexCoords(0.0f, 0.0f, 0.0f, 0.0f)))
			{ Utilities.Log2.LogStep("Could not load 'StdOverlayFace'"); ret = false; }
			if (!mwin.Textures.A("StdOverlayFace", 0, 0f, 0f, 0, 0f, 0f))
			{ Utilities.Log2.LogStep("Could not set draw style 'StdOverlayFace'"); ret = false; }
			if (!mwin.Textures.A("StdOverlayFace", 0f, 0f, 0f))
			{ Utilities.Log2.LogStep("Could not set draw extra 'StdOverlayFace'"); ret = false; }
			if (!mwin.Textures.A(App.Widgets.Renderer.StdOverlay.Face, App.Widgets.Renderer.State.Normal, 1f, 1f, 1f, 0.797f))
			{ Utilities.Log2.LogStep("Could not set standard texbut colour 'Textures.StdOverlay.Face'."); ret = false; }

			// Textures.StdOverlay.Refresh
			mwin.Textures.A(App.Widgets.Renderer.StdOverlay.Refresh);
			// Refresh is the last piece. Like Face and Card, it passes all-zero draw style and
			// extra values.
			if (!mwin.Textures.A(App.Widgets.Renderer.StdOverlay.Refresh, "StdOverlayRefresh",
				"Buttons", new Engine.TexCoords(0.250f, 0.500f, 0.375f, 0.625f), "",
				new Engine.TexCoords(0.0f, 0.0f, 0.0f, 0.0f), "", new Engine.TexCoords(0.0f, 0.0f, 0.0f, 0.0f),
				"", new Engine.TexCoords(0.0f, 0.0f, 0.0f, 0.0f)))
			{ Utilities.Log2.LogStep("Could not load 'StdOverlayRefresh'"); ret = false; }
			if (!mwin.Textures.A("StdOverlayRefresh", 0, 0f, 0f, 0, 0f, 0f))
			{ Utilities.Log2.LogStep("Could not set draw style 'StdOverlayRefresh'"); ret = false; }
			if (!mwin.Textures.A("StdOverlayRefresh", 0f, 0f, 0f))
			{ Utilities.Log2.LogStep("Could not set draw extra 'StdOverlayRefresh'"); ret = false; }

			// True only if every checked registration, style, extra and colour step succeeded. The
			// unchecked enum-only calls before each standard piece can fail without changing it.
			return ret;
		}
		/// <summary>Sets the standard text fonts.</summary>
		public static bool LoadTextFonts(App.Widgets.WindowManager mwin, int fontid = -1)
		{
			// Returns false before any style is registered when the manager or its Fonts is missing.
			if (mwin == null)
			{ Utilities.Log2.LogStep("No mwin"); return false; }
            // Each call below passes the caller's fontid unchanged (-1 when none is given),
            // together with a style name, two numbers and a ColourRGBA.
            if (mwin.Fonts == null)
            { Utilities.Log2.LogStep("No mwin fonts"); return false; }

			// Twenty-five styles are registered in all. In 21 of them the two numbers are equal;
			// Thin (0.75, 0.9), Low (0.7, 0.6), GetFile (0.6, 0.9) and Thin2 (0.80, 1.0) pass
			// different ones.
			mwin.Fonts.A(fontid, "Buttons", 1.0f, 1.0f, new Engine.ColourRGBA(0f, 0f, 0f, 0.800f));
			mwin.Fonts.A(fontid, "Title", 1.2f, 1.2f, new Engine.ColourRGBA(0f, 0f, 0f, 0.800f));
			// Most colours here have first three values of 0 and differ only in the fourth: 0.700,
			// 0.740, 0.800, or 1 for GetFile.
			mwin.Fonts.A(fontid, "Small", 0.9f, 0.9f, new Engine.ColourRGBA(0f, 0f, 0f, 0.740f));
			mwin.Fonts.A(fontid, "Small2", 0.80f, 0.80f, new Engine.ColourRGBA(0f, 0f, 0f, 0.740f));
			mwin.Fonts.A(fontid, "Heading1", 1.6f, 1.6f, new Engine.ColourRGBA(0f, 0f, 0f, 0.800f));
			mwin.Fonts.A(fontid, "Heading2", 1.3f, 1.3f, new Engine.ColourRGBA(0f, 0f, 0f, 0.800f));
			mwin.Fonts.A(fontid, "Thin", 0.75f, 0.9f, new Engine.ColourRGBA(0f, 0f, 0f, 0.700f));
			mwin.Fonts.A(fontid, "Low", 0.7f, 0.6f, new Engine.ColourRGBA(0f, 0f, 0f, 0.700f));
			mwin.Fonts.A(fontid, "Small3", 0.71f, 0.71f, new Engine.ColourRGBA(0f, 0f, 0f, 0.740f));
			// SmallWhite, Thin2 and VerySmall are the three styles whose first three colour values
			// are all 1.
			mwin.Fonts.A(fontid, "SmallWhite", 0.8f, 0.8f, new Engine.ColourRGBA(1f, 1f, 1f, 0.82f));
			mwin.Fonts.A(fontid, "GetFile", 0.6f, 0.9f, new Engine.ColourRGBA(0f, 0f, 0f, 1f));
			// The names are distinct strings. "Heading", "Heading1", "Heading2", "Heading3" and
			// "Heading 2 Yellow" are five separate entries, and names containing spaces are passed
			// exactly as written.
			mwin.Fonts.A(fontid, "Heading", 1.8f, 1.8f, new Engine.ColourRGBA(0f, 0f, 0f, 0.800f));
			mwin.Fonts.A(fontid, "Thin2", 0.80f, 1.0f, new Engine.ColourRGBA(1f, 1f, 1f, 0.700f));

			// Yellow uses 0.76, 0.71 and Small Yellow 0.81, 0.71 in the first two values, while
			// Heading 2 Yellow uses 0.69, 0.67; each is a separate entry.
			mwin.Fonts.A(fontid, "Yellow", 1.0f, 1.0f, new Engine.ColourRGBA(0.76f, 0.71f, 0f, 0.800f));

			mwin.Fonts.A(fontid, "Heading 2 Yellow", 1.3f, 1.3f, new Engine.ColourRGBA(0.69f, 0.67f, 0f, 0.800f));
			// ButtonsXL is the only style whose first three colour values are equal and strictly
			// between 0 and 1 (0.09 each).
			mwin.Fonts.A(fontid, "ButtonsXL", 1.5f, 1.5f, new Engine.ColourRGBA(0.09f, 0.09f, 0.09f, 0.700f));
			mwin.Fonts.A(fontid, "VerySmall", 0.70f, 0.70f, new Engine.ColourRGBA(1f, 1f, 1f, 0.700f));
			// 1.85 is the largest pair of numbers passed here, just above Heading's 1.8.
			mwin.Fonts.A(fontid, "HeadingLargeGreen", 1.85f, 1.85f, new Engine.ColourRGBA(0f, 0.64f, 0.08f, 0.8f));
			// Heading3, Heading 2 Orange and Heading 2 Blue all pass 1.15, 1.15 and differ only in
			// colour.
			mwin.Fonts.A(fontid, "Heading3", 1.15f, 1.15f, new Engine.ColourRGBA(0f, 0f, 0f, 0.800f));
			mwin.Fonts.A(fontid, "Heading 2 Orange", 1.15f, 1.15f, new Engine.ColourRGBA(1.00f, 0.68f, 0.24f, 0.8f));
			mwin.Fonts.A(fontid, "Small Gray", 0.8f, 0.8f, new Engine.ColourRGBA(0.54f, 0.53f, 0.50f, 0.8f));
			mwin.Fonts.A(fontid, "Heading 2 Blue", 1.15f, 1.15f, new Engine.ColourRGBA(0.36f, 0.74f, 1f, 0.8f));
			mwin.Fonts.A(fontid, "Small Yellow", 0.9f, 0.9f, new Engine.ColourRGBA(0.81f, 0.71f, 0f, 0.8f));
			mwin.Fonts.A(fontid, "Blue", 1.0f, 1.0f, new Engine.ColourRGBA(0.00f, 0.36f, 0.65f, 0.8f));
			// The last style registered. No log line is written for any individual style, only for
			// the two null cases at the top.
			mwin.Fonts.A(fontid, "Orange", 1.0f, 1.0f, new Engine.ColourRGBA(0.95f, 0.56f, 0f, 0.8f));

			// Always true once the checks pass. The results of the Fonts.A calls are not checked.
			return true;
		}
        /// <summary>
        /// Fills the default size and spacing table for the five layouts in BTX[0] to BTX[4], then
        /// returns true. Only mwin is checked. SkinOptions and BTX are used without a check, and BTX must
        /// hold at least five entries.
        /// </summary>
        public static bool ApplyDefaultLayout(App.Widgets.WindowManager mwin)
        {
            // Check parameters.
            if (mwin == null)
                return false;

            // Writes straight into mwin.SkinOptions, setting BTk to true and BTL to 0 on every
            // call and replacing any values stored there before.
            mwin.SkinOptions.BTk = true;
            mwin.SkinOptions.BTL = 0;
            // Each of the five entries gets the same 35 assignments in the same order (BSx and BsD
            // count twice, for X and Y), so the blocks can be compared line by line. Several names
            // differ only in letter case, such as BSZ and BSz, BsE and Bse, or BTC and BTc. C#
            // treats these as separate members, so a wrong capital writes a different field
            // without any error.
            mwin.SkinOptions.BTX[0].BSw = 30f;
            // BSx is 50 by 20 here, and 140 by 36, 100 by 50, 90 by 25 and 80 by 30 in entries 1
            // to 4.
            mwin.SkinOptions.BTX[0].BSx.X = 50f;
            mwin.SkinOptions.BTX[0].BSx.Y = 20f;
            // BsD is zero only in entry 0; entries 1 to 4 use 2.5/1.5, 1.7/1.8, 1.87/1.05 and
            // 1.4/1.4.
            mwin.SkinOptions.BTX[0].BsD.X = 0f;
            mwin.SkinOptions.BTX[0].BsD.Y = 0f;
            // In every entry BSZ is at least BSx.X and BSz is at least BSx.Y. Here that is 60
            // against 50 and 20 against 20; in entry 4 it is 80 against 80 and 35 against 30.
            mwin.SkinOptions.BTX[0].BSZ = 60f;
            mwin.SkinOptions.BTX[0].BSz = 20f;
            mwin.SkinOptions.BTX[0].Bsd = 4.5f;
            // BsE is 0.01 in entry 0 and 0 in the other four.
            mwin.SkinOptions.BTX[0].BsE = 0.01f;
            mwin.SkinOptions.BTX[0].Bse = 7.1f;
            // Bsf and BsG are equal in every entry except entry 3, which has 25 and 20.
            mwin.SkinOptions.BTX[0].Bsf = 12f;
            mwin.SkinOptions.BTX[0].BsG = 12f;
            // Bsg, BsK, Bsk and BsA are 3 in all five entries. Bsa is 3 in entries 0, 3 and 4 and
            // 6 in entries 1 and 2.
            mwin.SkinOptions.BTX[0].Bsg = 3f;
            mwin.SkinOptions.BTX[0].BsH = 14f;
            mwin.SkinOptions.BTX[0].Bsh = 27.1f;
            mwin.SkinOptions.BTX[0].BsI = 12.3f;
            mwin.SkinOptions.BTX[0].Bsi = 24.8f;
            mwin.SkinOptions.BTX[0].BsJ = 13.7f;
            mwin.SkinOptions.BTX[0].Bsj = 17f;
            mwin.SkinOptions.BTX[0].BsK = 3f;
            mwin.SkinOptions.BTX[0].Bsk = 3f;
            mwin.SkinOptions.BTX[0].BsM = 12f;
            mwin.SkinOptions.BTX[0].Bsm = 15.6f;
            mwin.SkinOptions.BTX[0].BsN = 3f;
            mwin.SkinOptions.BTX[0].Bsn = 12f;
            mwin.SkinOptions.BTX[0].BsO = 12f;
            mwin.SkinOptions.BTX[0].Bso = 1f;
            mwin.SkinOptions.BTX[0].BsP = 3f;
            mwin.SkinOptions.BTX[0].Bsp = 5.5f;
            mwin.SkinOptions.BTX[0].BsA = 3f;
            mwin.SkinOptions.BTX[0].Bsa = 3f;
            // BTC to BTd close each block. BTD and BTd are nonzero only in entry 0 (3, 5) and
            // entry 2 (4, 5).
            mwin.SkinOptions.BTX[0].BTC = 25f;
            mwin.SkinOptions.BTX[0].BTc = 30f;
            mwin.SkinOptions.BTX[0].BTD = 3f;
            mwin.SkinOptions.BTX[0].BTd = 5f;
            // Entry 1 starts here. It holds the largest BSZ (150) and Bsh (75) of the five
            // entries.
            mwin.SkinOptions.BTX[1].BSw = 50f;
            mwin.SkinOptions.BTX[1].BSx.X = 140f;
            mwin.SkinOptions.BTX[1].BSx.Y = 36f;
            mwin.SkinOptions.BTX[1].BsD.X = 2.5f;
            mwin.SkinOptions.BTX[1].BsD.Y = 1.5f;
            mwin.SkinOptions.BTX[1].BSZ = 150f;
            mwin.SkinOptions.BTX[1].BSz = 45f;
            mwin.SkinOptions.BTX[1].Bsd = 10f;
            mwin.SkinOptions.BTX[1].BsE = 0f;
            mwin.SkinOptions.BTX[1].Bse = 2f;
            mwin.SkinOptions.BTX[1].Bsf = 30f;
            mwin.SkinOptions.BTX[1].BsG = 30f;
            mwin.SkinOptions.BTX[1].Bsg = 3f;
            mwin.SkinOptions.BTX[1].BsH = 27.1f;
            mwin.SkinOptions.BTX[1].Bsh = 75f;
            mwin.SkinOptions.BTX[1].BsI = 40f;
            mwin.SkinOptions.BTX[1].Bsi = 30.1f;
            mwin.SkinOptions.BTX[1].BsJ = 42.1f;
            mwin.SkinOptions.BTX[1].Bsj = 30.2f;
            mwin.SkinOptions.BTX[1].BsK = 3f;
            mwin.SkinOptions.BTX[1].Bsk = 3f;
            mwin.SkinOptions.BTX[1].BsM = 23.2f;
            mwin.SkinOptions.BTX[1].Bsm = 25.5f;
            mwin.SkinOptions.BTX[1].BsN = 5.8f;
            mwin.SkinOptions.BTX[1].Bsn = 25.3f;
            mwin.SkinOptions.BTX[1].BsO = 13.5f;
            mwin.SkinOptions.BTX[1].Bso = 5.7f;
            mwin.SkinOptions.BTX[1].BsP = 5.2f;
            mwin.SkinOptions.BTX[1].Bsp = 6f;
            mwin.SkinOptions.BTX[1].BsA = 3f;
            mwin.SkinOptions.BTX[1].Bsa = 6f;
            mwin.SkinOptions.BTX[1].BTC = 30f;
            mwin.SkinOptions.BTX[1].BTc = 30f;
            mwin.SkinOptions.BTX[1].BTD = 0f;
            mwin.SkinOptions.BTX[1].BTd = 0f;
            // Entry 2 holds the largest BSw (55), BSz (50), BTC (45) and BTc (60) of the five
            // entries.
            mwin.SkinOptions.BTX[2].BSw = 55f;
            mwin.SkinOptions.BTX[2].BSx.X = 100f;
            mwin.SkinOptions.BTX[2].BSx.Y = 50f;
            mwin.SkinOptions.BTX[2].BsD.X = 1.7f;
            mwin.SkinOptions.BTX[2].BsD.Y = 1.8f;
            mwin.SkinOptions.BTX[2].BSZ = 120f;
            mwin.SkinOptions.BTX[2].BSz = 50f;
            mwin.SkinOptions.BTX[2].Bsd = 5f;
            mwin.SkinOptions.BTX[2].BsE = 0f;
            mwin.SkinOptions.BTX[2].Bse = 6f;
            mwin.SkinOptions.BTX[2].Bsf = 30f;
            mwin.SkinOptions.BTX[2].BsG = 30f;
            mwin.SkinOptions.BTX[2].Bsg = 3f;
            mwin.SkinOptions.BTX[2].BsH = 35f;
            mwin.SkinOptions.BTX[2].Bsh = 45.1f;
            mwin.SkinOptions.BTX[2].BsI = 40f;
            mwin.SkinOptions.BTX[2].Bsi = 40.9f;
            mwin.SkinOptions.BTX[2].BsJ = 42.2f;
            mwin.SkinOptions.BTX[2].Bsj = 49.8f;
            mwin.SkinOptions.BTX[2].BsK = 3f;
            mwin.SkinOptions.BTX[2].Bsk = 3f;
            mwin.SkinOptions.BTX[2].BsM = 16.7f;
            mwin.SkinOptions.BTX[2].Bsm = 32.1f;
            mwin.SkinOptions.BTX[2].BsN = 3f;
            mwin.SkinOptions.BTX[2].Bsn = 18.3f;
            mwin.SkinOptions.BTX[2].BsO = 14.3f;
            mwin.SkinOptions.BTX[2].Bso = 3.6f;
            mwin.SkinOptions.BTX[2].BsP = 5f;
            mwin.SkinOptions.BTX[2].Bsp = 3f;
            mwin.SkinOptions.BTX[2].BsA = 3f;
            mwin.SkinOptions.BTX[2].Bsa = 6f;
            mwin.SkinOptions.BTX[2].BTC = 45f;
            mwin.SkinOptions.BTX[2].BTc = 60f;
            mwin.SkinOptions.BTX[2].BTD = 4f;
            mwin.SkinOptions.BTX[2].BTd = 5f;
            // Entry 3 is the only entry whose BsD values carry two decimal places (1.87, 1.05).
            mwin.SkinOptions.BTX[3].BSw = 35f;
            mwin.SkinOptions.BTX[3].BSx.X = 90f;
            mwin.SkinOptions.BTX[3].BSx.Y = 25f;
            mwin.SkinOptions.BTX[3].BsD.X = 1.87f;
            mwin.SkinOptions.BTX[3].BsD.Y = 1.05f;
            mwin.SkinOptions.BTX[3].BSZ = 100f;
            mwin.SkinOptions.BTX[3].BSz = 30f;
            mwin.SkinOptions.BTX[3].Bsd = 7f;
            mwin.SkinOptions.BTX[3].BsE = 0f;
            mwin.SkinOptions.BTX[3].Bse = 6.6f;
            mwin.SkinOptions.BTX[3].Bsf = 25f;
            mwin.SkinOptions.BTX[3].BsG = 20f;
            mwin.SkinOptions.BTX[3].Bsg = 3f;
            mwin.SkinOptions.BTX[3].BsH = 20f;
            mwin.SkinOptions.BTX[3].Bsh = 44.3f;
            mwin.SkinOptions.BTX[3].BsI = 28.9f;
            mwin.SkinOptions.BTX[3].Bsi = 40.1f;
            mwin.SkinOptions.BTX[3].BsJ = 30.1f;
            mwin.SkinOptions.BTX[3].Bsj = 20.7f;
            mwin.SkinOptions.BTX[3].BsK = 3f;
            mwin.SkinOptions.BTX[3].Bsk = 3f;
            mwin.SkinOptions.BTX[3].BsM = 20.6f;
            mwin.SkinOptions.BTX[3].Bsm = 16.1f;
            mwin.SkinOptions.BTX[3].BsN = 5f;
            mwin.SkinOptions.BTX[3].Bsn = 17.3f;
            mwin.SkinOptions.BTX[3].BsO = 9.8f;
            mwin.SkinOptions.BTX[3].Bso = 4.1f;
            mwin.SkinOptions.BTX[3].BsP = 5.7f;
            mwin.SkinOptions.BTX[3].Bsp = 6f;
            mwin.SkinOptions.BTX[3].BsA = 3f;
            mwin.SkinOptions.BTX[3].Bsa = 3f;
            mwin.SkinOptions.BTX[3].BTC = 25f;
            mwin.SkinOptions.BTX[3].BTc = 25f;
            mwin.SkinOptions.BTX[3].BTD = 0f;
            mwin.SkinOptions.BTX[3].BTd = 0f;
            // Entry 4 is the only one where BSZ equals BSx.X, both 80.
            mwin.SkinOptions.BTX[4].BSw = 40f;
            mwin.SkinOptions.BTX[4].BSx.X = 80f;
            mwin.SkinOptions.BTX[4].BSx.Y = 30f;
            mwin.SkinOptions.BTX[4].BsD.X = 1.4f;
            mwin.SkinOptions.BTX[4].BsD.Y = 1.4f;
            mwin.SkinOptions.BTX[4].BSZ = 80f;
            mwin.SkinOptions.BTX[4].BSz = 35f;
            mwin.SkinOptions.BTX[4].Bsd = 5f;
            mwin.SkinOptions.BTX[4].BsE = 0f;
            mwin.SkinOptions.BTX[4].Bse = 6f;
            mwin.SkinOptions.BTX[4].Bsf = 20f;
            mwin.SkinOptions.BTX[4].BsG = 20f;
            mwin.SkinOptions.BTX[4].Bsg = 3f;
            mwin.SkinOptions.BTX[4].BsH = 25f;
            mwin.SkinOptions.BTX[4].Bsh = 45.1f;
            mwin.SkinOptions.BTX[4].BsI = 20f;
            mwin.SkinOptions.BTX[4].Bsi = 30.2f;
            mwin.SkinOptions.BTX[4].BsJ = 22f;
            mwin.SkinOptions.BTX[4].Bsj = 30.1f;
            mwin.SkinOptions.BTX[4].BsK = 3f;
            mwin.SkinOptions.BTX[4].Bsk = 3f;
            mwin.SkinOptions.BTX[4].BsM = 16f;
            mwin.SkinOptions.BTX[4].Bsm = 32.5f;
            mwin.SkinOptions.BTX[4].BsN = 3f;
            mwin.SkinOptions.BTX[4].Bsn = 13.6f;
            mwin.SkinOptions.BTX[4].BsO = 11.2f;
            mwin.SkinOptions.BTX[4].Bso = 3.3f;
            mwin.SkinOptions.BTX[4].BsP = 5.1f;
            mwin.SkinOptions.BTX[4].Bsp = 3f;
            mwin.SkinOptions.BTX[4].BsA = 3f;
            mwin.SkinOptions.BTX[4].Bsa = 3f;
            mwin.SkinOptions.BTX[4].BTC = 30f;
            mwin.SkinOptions.BTX[4].BTc = 40f;
            mwin.SkinOptions.BTX[4].BTD = 0f;
            mwin.SkinOptions.BTX[4].BTd = 0f;

            // Always true once mwin is not null. The assignments above have no checks of their
            // own, so a null SkinOptions or a BTX too short for index 4 throws rather than
            // returning false.
            return true;
        }

		#endregion Public Methods
        #region Private Constants

        /// <summary>
        /// Holds the image name LoadButtonTextures falls back to when StringUtil.a does not accept
        /// winSel. It is appended to the normalised path.
        /// </summary>
        private static class ButtonDefaults
        {
            /// <summary>
            /// With path "skins" and no winSel, the file requested becomes
            /// "skins/ButtonsBright_HQ.png".
            /// </summary>
            public const string DefaultButtonFile = "ButtonsBright_HQ.png";
        }

        #endregion Private Constants
    }
}
