/*
 * Keeps a fixed table of 222 countries (name, two-character code, atlas cell) and draws their
 * flags from one texture laid out as a 16-by-16 grid of cells. Static helpers translate between
 * names, codes and table indexes, with fallbacks that send "United Kingdom" and "UK" to the entry
 * coded "GB". An instance owns the flag texture, and TryLoadFlag (directly or through CanShow and
 * IsVisibleTo) must succeed before any draw method produces output, because the draw methods
 * return silently otherwise. The positioned draw methods size a flag with ComputeFlagSize, place
 * it relative to a button rectangle and hand off to DrawFlag, which finds the atlas cell through
 * GetFlagTexCoords.
 */
using System;
using App.Core;
using App.Widgets;
using Engine;
using Utilities;

namespace App.Menus
{
	public class CountryFlagDisplay
	{
		/// <summary>
		/// Cells per row of the flag atlas; GetFlagTexCoords also uses it as the row limit, so only
		/// cells 0 to 255 can be addressed.
		/// </summary>
		public const int COUNTRY_FLAG_COLUMNS = 16;
		/// <summary>
		/// Number of entries the lookups scan in Countries, so the table must hold at least this
		/// many rows or the loops index past its end; valid country indexes are 0 to 221.
		/// </summary>
		public const int CountryCount = 222;
		/// <summary>
		/// Index of the generic flag, drawn from atlas cell 223 (row 13, column 15); index 222 lies
		/// between the last country and this value and is rejected by GetFlagTexCoords.
		/// </summary>
		public const int UnknownFlagIndex = 223;

		public bool Visible = true;
		public float Opacity;
		public float Brightness;
		/// <summary>
		/// Source of Oq, ar() and ScreenMetrics for the local-country lookup and the sizing code.
		/// </summary>
		private readonly DisplayProfile Game;
		/// <summary>
		/// Created on demand by TryLoadFlag and set back to null by any failed load or by
		/// ReleaseFlag; every draw path checks it first.
		/// </summary>
		private Texture mFlagsTexture;
		/// <summary>
		/// Optional path override; FlagPath falls back to DefaultFlagPath only when this is null.
		/// </summary>
		private readonly string mFilename;
		/// <summary>
		/// Returned in place of a code whenever a lookup fails.
		/// </summary>
		public static readonly string UnknownCodeLabel = "??";

		/// <summary>
		/// Compared with host.J() in IsVisibleTo.
		/// </summary>
		public static readonly ScreenId CountryKey = new ScreenId("mCTY");

		public const string DefaultFlagPath = "Content/Common/Misc/CountryFlags.xnb";
		public const int StandardBorderSize = 2;
		public const int ThickBorderSize = 3;
		public const float LargeAspectRatio = 0.8f;
		public const float SmallAspectRatio = 0.5f;
		public const float UnitScale = 1f;

		/// <summary>
		/// Stores the profile and optional path without loading anything; the texture is first
		/// created by TryLoadFlag.
		/// </summary>
		public CountryFlagDisplay(DisplayProfile e, string f = null)
		{
			this.Game = e;
			this.mFilename = f;
		}

		/// <summary>
		/// Overwrites all three fields together; called with only the flag, it also sets Opacity
		/// and Brightness to 0.
		/// </summary>
		public void SetVisibility(bool e, float f = 0f, float g = 0f)
		{
			this.Visible = e;
			this.Opacity = f;
			this.Brightness = g;
		}

		/// <summary>
		/// An empty but non-null mFilename is returned as is, not replaced by the default.
		/// </summary>
		public string FlagPath()
		{
			if (this.mFilename != null)
				return this.mFilename;

			return DefaultFlagPath;
		}

		/// <summary>
		/// Returns true without touching the texture unless CountryKey.a() is true, host is
		/// non-null, host.I().j() is true and host.J() equals CountryKey; only then does the answer
		/// depend on CanShow, so this check can start a texture load.
		/// </summary>
		public bool IsVisibleTo(WindowManager host)
		{
			if (!CountryKey.a())
				return true;

			if (host == null || !host.I().j() || host.J() != CountryKey)
				return true;

			return this.CanShow();

		}

		/// <summary>
		/// Discards the out flag from TryLoadFlag, so callers learn only whether the texture is
		/// usable, not whether this call loaded it.
		/// </summary>
		public bool CanShow()
		{
			if (!this.TryLoadFlag(out _))
				return false;

			return true;
		}

		/// <summary>
		/// didInitialiseLoading is true only when this call ran the load and it succeeded; an
		/// existing texture whose G() is true is reused and reports false. Any failure nulls the
		/// field, so the next call starts over with a new Texture.
		/// </summary>
		public bool TryLoadFlag(out bool didInitialiseLoading)
		{
			if (this.mFlagsTexture != null && this.mFlagsTexture.G())
			{
				didInitialiseLoading = false;
				return true;
			}

			// Returns false before any Texture is built; clearing the field also drops a texture
			// kept from an earlier call.
			if (StringUtil.A(this.FlagPath()))
			{
				Log2.LogNoteH(null);
				this.mFlagsTexture = null;
				didInitialiseLoading = false;
				return false;
			}
			// A texture kept from an earlier call whose G() was false is reused, and the load is
			// run on it again.
			if (this.mFlagsTexture == null)
				this.mFlagsTexture = new Texture(this.Game, "CountryFlags", false);
			if (!this.mFlagsTexture.A(this.FlagPath(), true, Texture.RenderPass.BMS))
			{
				this.mFlagsTexture = null;
				didInitialiseLoading = false;
				return false;
			}

			didInitialiseLoading = true;
			return true;
		}

		/// <summary>
		/// Drops the reference only; the next TryLoadFlag builds a new Texture.
		/// </summary>
		public void ReleaseFlag()
		{
			this.mFlagsTexture = null;
		}

		public int FindLocalCountryIndex()
		{
			// UK merging is on, so a "UK" value yields 60, the row coded "GB"; no match logs and
			// gives -1.
			int num1 = CodeToIndex(this.Game.Oq, true);
			if (num1 < 0)
			{
				Log2.LogStep("Could not get local country pos");
				return -1;
			}

			return num1;
		}

		public string GetLocalCountryName()
		{
			int num1 = this.FindLocalCountryIndex();

			// Same literal the static lookups return for an unknown country.
			if (num1 < 0)
				return "(Unknown Country)";

			return CountryFlagDisplay.Countries[num1].Name;
		}

		/// <summary>
		/// Forwards to GetLocalCountryCode.
		/// </summary>
		public string c() => GetLocalCountryCode();

		public string GetLocalCountryCode()
		{
			int num1 = this.FindLocalCountryIndex();

			if (num1 < 0)
				return UnknownCodeLabel;


			return CountryFlagDisplay.Countries[num1].Code;
		}

		public static int GetCountryCount()
		{
			return CountryFlagDisplay.CountryCount;
		}

		public static string GetCountryName(int i)
		{
			// The bound is CountryCount, so UnknownFlagIndex also maps to "(Unknown Country)".
			if (i < 0 || i >= CountryFlagDisplay.CountryCount)
				return "(Unknown Country)";

			return CountryFlagDisplay.Countries[i].Name;
		}

		public static string GetCountryCode(int i)
		{
			if (i < 0 || i >= CountryFlagDisplay.CountryCount)
				return UnknownCodeLabel;

			return CountryFlagDisplay.Countries[i].Code;
		}

		/// <summary>
		/// Linear scan comparing names with StringUtil.A, first match wins. Null input, or input
		/// for which StringUtil.A(e) is true, logs and returns "??" without scanning.
		/// </summary>
		public static string NameToCode(string e)
		{
			if (e == null || StringUtil.A(e))
			{
				Log2.LogNoteD(null);
				return UnknownCodeLabel;
			}


			for (int i = 0; i < CountryFlagDisplay.CountryCount; i++)
			{
				if (StringUtil.A(CountryFlagDisplay.Countries[i].Name, e))
					return CountryFlagDisplay.Countries[i].Code;
			}
			// Reached only after the scan fails: "United Kingdom" is retried as "England", whose
			// row carries code "GB"; the recursion stops because "England" is in the table.
			if (StringUtil.A(e, "United Kingdom"))
			{
				return NameToCode("England");
			}

			Log2.LogCritical("Name [" + e + " not found.");
			return UnknownCodeLabel;
		}

		/// <summary>
		/// Reverse of NameToCode with the same null handling; an unmatched code gives "(Unknown
		/// Country)".
		/// </summary>
		public static string CodeToName(string e)
		{
			if (e == null || StringUtil.A(e))
			{
				Log2.LogNoteD(null);
				return "(Unknown Country)";
			}

			for (int i = 0; i < CountryFlagDisplay.CountryCount; i++)
			{
				if (StringUtil.A(CountryFlagDisplay.Countries[i].Code, e))
					return CountryFlagDisplay.Countries[i].Name;
			}
			// "UK" is retried as "GB", so CodeToName("UK") returns "England".
			if (StringUtil.A(e, "UK"))
			{
				return CodeToName("GB");
			}

			Log2.LogCritical("Code [" + e + "] not found.");
			return "(Unknown Country)";
		}

		/// <summary>
		/// Same search and "United Kingdom" fallback as NameToCode, but yields the table index (60
		/// for the fallback) or -1.
		/// </summary>
		public static int NameToIndex(string e)
		{
			if (e == null || StringUtil.A(e))
			{
				Log2.LogNoteD(null);
				return -1;
			}

			for (int i = 0; i < CountryFlagDisplay.CountryCount; i++)
			{
				if (StringUtil.A(e, CountryFlagDisplay.Countries[i].Name))
					return i;
			}
			if (StringUtil.A(e, "United Kingdom"))
			{
				return NameToIndex("England");
			}

			Log2.LogCritical("Name [" + e + " not found.");
			return -1;
		}

		/// <summary>
		/// Table index for a code, or -1 for null input, input for which StringUtil.A is true, or
		/// no match.
		/// </summary>
		public static int CodeToIndex(string e, bool combineUKWithGB = true)
		{
			if (e == null || StringUtil.A(e))
			{
				Log2.LogNoteD(null);
				return -1;
			}

			for (int i = 0; i < CountryFlagDisplay.CountryCount; i++)
			{
				if (StringUtil.A(CountryFlagDisplay.Countries[i].Code, e))
					return i;
			}
			// Reached only when the scan found nothing: with combineUKWithGB, "UK" resolves to
			// GB's index 60; without it, to UnknownFlagIndex, so CodeToIndex("UK", false) is 223
			// and the generic flag is drawn.
			if (StringUtil.A(e, "UK"))
			{
				if (combineUKWithGB)
					return CodeToIndex("GB", true);

				return UnknownFlagIndex;

			}

			Log2.LogCritical("Code [" + e + " not found.");
			return -1;
		}

		/// <summary>
		/// Draws one atlas cell into dim. Returns silently if the texture is null or its G() is
		/// false, if countryIndex is outside 0..223, or if GetFlagTexCoords rejects it (as it does
		/// for 222).
		/// </summary>
		public void DrawFlag(int countryIndex, in Dimension dim, float? alpha = null, float? scaleOrRGB = null)
		{
			if (this.mFlagsTexture == null || !this.mFlagsTexture.G())
				return;

			if (countryIndex < 0 || countryIndex > UnknownFlagIndex)
				return;

			if (!this.GetFlagTexCoords(countryIndex, out TexCoords coords))
				return;


			// scaleOrRGB (default 1) fills the first three arguments of A and alpha (default 1)
			// the fourth; alpha 0.5 alone gives A(1, 1, 1, 0.5).
			if (alpha != null || scaleOrRGB != null)
			{
				float scale = scaleOrRGB != null ? scaleOrRGB.Value : 1f;

				this.mFlagsTexture.A(scale, scale, scale, alpha != null ? alpha.Value : 1f);
			}

			this.mFlagsTexture.B(in dim);
			this.mFlagsTexture.B(in coords, false);


			// Restores A(1, 1, 1, 1) only when this call changed it, so a value set earlier by
			// DrawFlagScaled stays in effect across a plain DrawFlag.
			if (alpha != null || scaleOrRGB != null)
			{
				this.mFlagsTexture.A(1f, 1f, 1f, 1f);
			}
		}


		/// <summary>
		/// Same guards as DrawFlag, but takes the rectangle as four floats through a() and never
		/// calls A, so whatever A state is current applies.
		/// </summary>
		public void DrawFlagWithColour(int countryIndex, float x, float y, float width, float height)
		{
			if (this.mFlagsTexture == null || !this.mFlagsTexture.G())
				return;

			if (countryIndex < 0 || countryIndex > UnknownFlagIndex)
				return;

			if (!this.GetFlagTexCoords(countryIndex, out TexCoords coords))
				return;

			this.mFlagsTexture.a(x, y, width, height);
			this.mFlagsTexture.B(in coords, false);
		}


		/// <summary>
		/// Sets A without checking G(), then draws with no optional values so DrawFlag leaves that
		/// state in place; the caller must call ResetTint afterwards, as the inset methods do.
		/// </summary>
		public void DrawFlagScaled(int countryIndex, in Dimension dim, float alpha, float? scale = null)
		{
			if (this.mFlagsTexture == null)
				return;

			// A scale of 1 or more, or none, is passed as 1, so values above 1 never reach A.
			if (scale != null && scale < 1f)
				this.mFlagsTexture.A(scale.Value, scale.Value, scale.Value, alpha);
			else
				this.mFlagsTexture.A(1f, 1f, 1f, alpha);


			this.DrawFlag(countryIndex, in dim);
		}

		/// <summary>
		/// Puts A back to (1, 1, 1, 1); does nothing when no texture exists.
		/// </summary>
		public void ResetTint()
		{
			if (this.mFlagsTexture == null)
				return;

			this.mFlagsTexture.A(1f, 1f, 1f, 1f);
		}

		/// <summary>
		/// Centres the flag on the button both ways, and yOffset is unused here. Example: a button
		/// centred at (50, 20) with a 35x28 flag gives the origin (32.5, 6).
		/// </summary>
		public void DrawFlagCentred(int countryIndex, in Dimension buttonDim, bool arePrimary)
		{
			if (countryIndex < 0)
				return;

			this.ComputeFlagSize(buttonDim.Size, arePrimary, out Size flagSize, out float yOffset);

			Dimension dimension = new Dimension(buttonDim.CenterX - flagSize.HalfWidth, buttonDim.CenterY - flagSize.HalfHeight, flagSize);

			this.DrawFlag(countryIndex, in dimension);
		}

		/// <summary>
		/// Places the flag yOffset in from the button's left edge, centred vertically.
		/// </summary>
		public void DrawFlagLeftAligned(int countryIndex, in Dimension buttonDim, bool s)
		{
			if (countryIndex < 0)
				return;

			this.ComputeFlagSize(buttonDim.Size, s, out Size flagSize, out float yOffset);

			Dimension dimension = new Dimension(buttonDim.X + yOffset, buttonDim.CenterY - flagSize.HalfHeight, flagSize);

			this.DrawFlag(countryIndex, in dimension);
		}

		/// <summary>
		/// Places the flag so its right edge sits yOffset to the left of buttonDim.X, outside the
		/// button, centred vertically.
		/// </summary>
		public void DrawFlagRightAligned(int countryIndex, in Dimension buttonDim, bool s)
		{
			if (countryIndex < 0)
				return;

			this.ComputeFlagSize(buttonDim.Size, s, out Size flagSize, out float yOffset);

			Dimension dimension = new Dimension(buttonDim.X - yOffset - flagSize.W, buttonDim.CenterY - flagSize.HalfHeight, flagSize);

			this.DrawFlag(countryIndex, in dimension);
		}

		/// <summary>
		/// The flag's right edge ends yOffset plus extraXShift inside the button's right edge. An
		/// alpha other than 1 goes through DrawFlagScaled at scale 1, then ResetTint, so later
		/// draws are unaffected.
		/// </summary>
		public void DrawFlagInsetRight(int countryIndex, in Dimension buttonDim, bool s, float extraXShift = 0f, float? alpha = null)
		{
			if (countryIndex < 0)
				return;

			this.ComputeFlagSize(buttonDim.Size, s, out Size flagSize, out float yOffset);

			Dimension dimension = new Dimension(buttonDim.Right - flagSize.W - yOffset - extraXShift, buttonDim.CenterY - flagSize.HalfHeight, flagSize);

			if (alpha != null && alpha != 1f)
			{
				this.DrawFlagScaled(countryIndex, in dimension, alpha.Value);
				this.ResetTint();
			}
			else
				this.DrawFlag(countryIndex, in dimension);
		}

		/// <summary>
		/// The flag's left edge starts yOffset plus extraXShift to the right of buttonDim.Right,
		/// outside the button; alpha is handled as in DrawFlagInsetRight.
		/// </summary>
		public void DrawFlagInsetLeft(int countryIndex, in Dimension buttonDim, bool s, float extraXShift = 0f, float? alpha = null)
		{
			if (countryIndex < 0)
				return;

			this.ComputeFlagSize(buttonDim.Size, s, out Size flagSize, out float yOffset);

			Dimension dimension = new Dimension(buttonDim.Right + yOffset + extraXShift, buttonDim.CenterY - flagSize.HalfHeight, flagSize);

			if (alpha != null && alpha != 1f)
			{
				this.DrawFlagScaled(countryIndex, in dimension, alpha.Value);
				this.ResetTint();
			}
			else
				this.DrawFlag(countryIndex, in dimension);
		}

		/// <summary>
		/// Picks a base size and padding by device, builds the flag size, shrinks it to fit the
		/// padded button and, when primary, scales it to fill that space. yOffset acts as
		/// horizontal padding: twice it is taken off the button width, and the callers use it as an
		/// x inset.
		/// </summary>
		public void ComputeFlagSize(Size buttonSize, bool primary, out Size flagSize, out float yOffset)
		{
			float size;
			try
			{
				// Base sizes are 60 when the hybrid phone is active, 40 for other hybrid phone or
				// tablet cases and 35 otherwise; ar() does not change them, and yOffset is 5 in
				// each branch.
				if (DeviceDetector.IsHybridPhoneOrTablet())
				{
					if (DeviceDetector.IsHybridPhoneActive())
					{
						if (this.Game.ar())
						{
							size = 60f;
							yOffset = 5f;

						}
						else
						{
							size = 60f;
							yOffset = 5f;
						}
					}
					else if (this.Game.ar())
					{
						size = 40f;
						yOffset = 5f;

					}
					else
					{
						size = 40f;
						yOffset = 5f;
					}

				}
				else
				{
					size = 35f;
					yOffset = 5f;
				}
			}
			catch (Exception ex)
			{
				Log2.LogException(ex, null);
				size = 20f;
				yOffset = 2f;
			}

			// The width also scales by ScreenMetrics.SN, but the height does not. The three branches set
			// height to 0.8, 0.5 or 1 times the base size.
			if (DeviceDetector.IsHybridDesktopOrOff())
				flagSize = new Size(size * this.Game.ScreenMetrics.SN, size * LargeAspectRatio);

			else if (this.Game.ar())
				flagSize = new Size(size * this.Game.ScreenMetrics.SN, size * SmallAspectRatio);

			else
				flagSize = new Size(size * this.Game.ScreenMetrics.SN, size * UnitScale);


			// Example: desktop, SN 1 and base 35 give a 35x28 flag; a 30x20 button loses 10 to
			// padding, leaving 20x20, so the width check scales by 20/35 to 20x16, which already
			// fits the height.
			buttonSize.W -= yOffset * 2f;
			if (buttonSize.W > 0f && buttonSize.H > 0f)
			{
				// Each check scales both sides by the same ratio, keeping the flag's proportions,
				// and the loop runs twice; it is skipped entirely when the padded width or the
				// height is not positive.
				for (int i = 0; i < 2; i++)
				{
					if (flagSize.W > buttonSize.W)
					{
						float num1 = buttonSize.W / flagSize.W;
						flagSize.W *= num1;
						flagSize.H *= num1;
					}
					if (flagSize.H > buttonSize.H)
					{
						float num2 = buttonSize.H / flagSize.H;
						flagSize.W *= num2;
						flagSize.H *= num2;
					}
				}
			}
			// Primary flags are then scaled up or down to touch the padded button, first by the
			// width ratio and otherwise by the height ratio, each accepted within 0.001. Example:
			// a 20x16 flag in a 40x20 space gives 40x32 by width (too tall), then 25x20 by height,
			// which is used; if neither fits, the shrunk size stays and a step is logged.
			if (primary)
			{
				float num3 = 0.001f;
				float num4 = buttonSize.W / flagSize.W;
				float num5 = buttonSize.H / flagSize.H;
				Size size1 = new Size(flagSize.W * num4, flagSize.H * num4);
				Size size2 = new Size(flagSize.W * num5, flagSize.H * num5);
				if (size1.W <= buttonSize.W + num3 && size1.H <= buttonSize.H + num3)
				{
					flagSize = size1;
				}
				else if (size2.W <= buttonSize.W + num3 && size2.H <= buttonSize.H + num3)
				{
					flagSize = size2;
				}
				else
					Log2.LogStep("Could not fill to max size.");
			}
		}

		/// <summary>
		/// Maps a country index to its atlas cell through SpriteIndex, or UnknownFlagIndex to cell
		/// 223, and returns UV corners in 0..1 with each cell 1/16 wide and high. Example: index
		/// 208 has SpriteIndex 208, giving row 13 and column 0, so U runs 0 to 0.0625 and V 0.8125
		/// to 0.875.
		/// </summary>
		public bool GetFlagTexCoords(int index, out TexCoords coords)
		{
			coords = default(TexCoords);

			if (index < 0)
				return false;

			int fillableIndex;
			if (index < CountryCount)
				fillableIndex = Countries[index].SpriteIndex;
			else if (index == UnknownFlagIndex)
				fillableIndex = UnknownFlagIndex;
			else
				return false;


			int texRow = fillableIndex / COUNTRY_FLAG_COLUMNS;
			int texCol = fillableIndex - (texRow * COUNTRY_FLAG_COLUMNS);
			// Rejects cells outside the 16x16 grid, such as a negative SpriteIndex or one of 256
			// or more, leaving coords at default.
			if (texCol < 0 || texCol >= COUNTRY_FLAG_COLUMNS || texRow < 0 || texRow >= COUNTRY_FLAG_COLUMNS)
				return false;

			float width = 1f / (float)COUNTRY_FLAG_COLUMNS;
			float height = 1f / (float)COUNTRY_FLAG_COLUMNS;
			coords.TU1 = texCol * width;
			coords.TV1 = texRow * height;
			coords.TU2 = coords.TU1 + width;
			coords.TV2 = coords.TV1 + height;

			return true;
		}

		/// <summary>
		/// Returns the texture only when it exists and its G() is true; otherwise logs and returns
		/// null, so callers must check for null.
		/// </summary>
		public Texture GetFlagSprite()
		{
			if (this.mFlagsTexture == null)
			{
				Log2.LogNoteF(null);
				return null;
			}
			else if (!this.mFlagsTexture.G())
			{
				Log2.LogNoteR(null);
				return null;
			}

			return this.mFlagsTexture;
		}


		/// <summary>
		/// One table row: display name, two-character code and atlas cell. The row's position in
		/// Countries is the country index used across the class, while SpriteIndex alone picks the
		/// flag image.
		/// </summary>
		public struct CountryEntry
		{
			public string Name;
			public string Code;
			public short SpriteIndex;
			public CountryEntry(string name, string code, short index)
			{
				this.Name = name;
				this.Code = code;
				this.SpriteIndex = index;
			}
		}

		/// <summary>
		/// The row coded "GB" is named "England", which the "United Kingdom" and "UK" fallbacks
		/// rely on. Inserting or removing a row shifts every later country index and has to be
		/// matched by CountryCount.
		/// </summary>
		public static readonly CountryEntry[] Countries = new CountryEntry[]
		{
				new CountryEntry("Afghanistan", "AF", (short)0),
				new CountryEntry("Albania", "AL", (short)1),
				new CountryEntry("Algeria", "DZ", (short)2),
				new CountryEntry("American Samoa", "AS", (short)3),
				new CountryEntry("Andorra", "AD", (short)4),
				new CountryEntry("Angola", "AO", (short)5),
				new CountryEntry("Anguilla", "AI", (short)6),
				new CountryEntry("Antarctica", "AQ", (short)7),
				new CountryEntry("Antigua & Barbuda", "AG", (short)8),
				new CountryEntry("Argentina", "AR", (short)9),
				new CountryEntry("Armenia", "AM", (short)10),
				new CountryEntry("Aruba", "AW", (short)11),
				new CountryEntry("Australia", "AU", (short)12),
				new CountryEntry("Austria", "AT", (short)13),
				new CountryEntry("Azerbaijan", "AZ", (short)14),
				new CountryEntry("Bahamas", "BS", (short)15),
				new CountryEntry("Bahrain", "BH", (short)16),
				new CountryEntry("Bangladesh", "BD", (short)17),
				new CountryEntry("Barbados", "BB", (short)18),
				new CountryEntry("Belarus", "BY", (short)19),
				new CountryEntry("Belgium", "BE", (short)20),
				new CountryEntry("Belize", "BZ", (short)21),
				new CountryEntry("Benin", "BJ", (short)22),
				new CountryEntry("Bermuda", "BM", (short)23),
				new CountryEntry("Bhutan", "BT", (short)24),
				new CountryEntry("Bolivia", "BO", (short)25),
				new CountryEntry("Bosnia & Herzegovina", "BA", (short)26),
				new CountryEntry("Botswana", "BW", (short)27),
				new CountryEntry("Brazil", "BR", (short)28),
				new CountryEntry("Brunei", "BN", (short)29),
				new CountryEntry("Bulgaria", "BG", (short)30),
				new CountryEntry("Burkina Faso", "BF", (short)31),
				new CountryEntry("Burundi", "BI", (short)32),
				new CountryEntry("Cambodia", "KH", (short)33),
				new CountryEntry("Cameroon", "CM", (short)34),
				new CountryEntry("Canada", "CA", (short)35),
				new CountryEntry("Cape Verde", "CV", (short)36),
				new CountryEntry("Cayman Islands", "KY", (short)37),
				new CountryEntry("Central African Republic", "CF", (short)38),
				new CountryEntry("Chad", "TD", (short)39),
				new CountryEntry("Chile", "CL", (short)40),
				new CountryEntry("China", "CN", (short)41),
				new CountryEntry("Colombia", "CO", (short)42),
				new CountryEntry("Comoros", "KM", (short)43),
				new CountryEntry("Congo", "CG", (short)44),
				new CountryEntry("Congo, The Democratic Republic of The", "CD", (short)45),
				new CountryEntry("Cook Islands", "CK", (short)46),
				new CountryEntry("Costa Rica", "CR", (short)47),
				new CountryEntry("Cote d'Ivoire", "CI", (short)48),
				new CountryEntry("Croatia", "HR", (short)49),
				new CountryEntry("Cuba", "CU", (short)50),
				new CountryEntry("Cyprus", "CY", (short)51),
				new CountryEntry("Czech Republic", "CZ", (short)52),
				new CountryEntry("Denmark", "DK", (short)53),
				new CountryEntry("Djibouti", "DJ", (short)54),
				new CountryEntry("Dominica", "DM", (short)55),
				new CountryEntry("Dominican Republic", "DO", (short)56),
				new CountryEntry("Ecuador", "EC", (short)57),
				new CountryEntry("Egypt", "EG", (short)58),
				new CountryEntry("El Salvador", "SV", (short)59),
				new CountryEntry("England", "GB", (short)60),
				new CountryEntry("Equatorial Guinea", "GQ", (short)61),
				new CountryEntry("Eritrea", "ER", (short)62),
				new CountryEntry("Estonia", "EE", (short)63),
				new CountryEntry("Ethiopia", "ET", (short)64),
				new CountryEntry("Fiji", "FJ", (short)65),
				new CountryEntry("Finland", "FI", (short)66),
				new CountryEntry("France", "FR", (short)67),
				new CountryEntry("Gabon", "GA", (short)68),
				new CountryEntry("Gambia", "GM", (short)69),
				new CountryEntry("Georgia", "GE", (short)70),
				new CountryEntry("Germany", "DE", (short)71),
				new CountryEntry("Ghana", "GH", (short)72),
				new CountryEntry("Gibraltar", "GI", (short)73),
				new CountryEntry("Greece", "GR", (short)74),
				new CountryEntry("Greenland", "GL", (short)75),
				new CountryEntry("Grenada", "GD", (short)76),
				new CountryEntry("Guadeloupe", "GP", (short)77),
				new CountryEntry("Guam", "GU", (short)78),
				new CountryEntry("Guatemala", "GT", (short)79),
				new CountryEntry("Guinea", "GN", (short)80),
				new CountryEntry("Guinea-Bissau", "GW", (short)81),
				new CountryEntry("Guyana", "GY", (short)82),
				new CountryEntry("Haiti", "HT", (short)83),
				new CountryEntry("Honduras", "HN", (short)84),
				new CountryEntry("Hong Kong", "HK", (short)85),
				new CountryEntry("Hungary", "HU", (short)86),
				new CountryEntry("Iceland", "IS", (short)87),
				new CountryEntry("India", "IN", (short)88),
				new CountryEntry("Indonesia", "ID", (short)89),
				new CountryEntry("Iran", "IR", (short)90),
				new CountryEntry("Iraq", "IQ", (short)91),
				new CountryEntry("Ireland", "IE", (short)92),
				new CountryEntry("Isle of Man", "IM", (short)93),
				new CountryEntry("Israel", "IL", (short)94),
				new CountryEntry("Italy", "IT", (short)95),
				new CountryEntry("Jamaica", "JM", (short)96),
				new CountryEntry("Japan", "JP", (short)97),
				new CountryEntry("Jordan", "JO", (short)98),
				new CountryEntry("Kazakhstan", "KZ", (short)99),
				new CountryEntry("Kenya", "KE", (short)100),
				new CountryEntry("Kiribati", "KI", (short)101),
				new CountryEntry("North Korea", "KP", (short)102),
				new CountryEntry("South Korea", "KR", (short)103),
				new CountryEntry("Kuwait", "KW", (short)104),
				new CountryEntry("Kyrgyzstan", "KG", (short)105),
				new CountryEntry("Laos", "LA", (short)106),
				new CountryEntry("Latvia", "LV", (short)107),
				new CountryEntry("Lebanon", "LB", (short)108),
				new CountryEntry("Lesotho", "LS", (short)109),
				new CountryEntry("Liberia", "LR", (short)110),
				new CountryEntry("Libya", "LY", (short)111),
				new CountryEntry("Liechtenstein", "LI", (short)112),
				new CountryEntry("Lithuania", "LT", (short)113),
				new CountryEntry("Luxembourg", "LU", (short)114),
				new CountryEntry("Macao", "MO", (short)115),
				new CountryEntry("Macedonia", "MK", (short)116),
				new CountryEntry("Madagascar", "MG", (short)117),
				new CountryEntry("Malawi", "MW", (short)118),
				new CountryEntry("Malaysia", "MY", (short)119),
				new CountryEntry("Maldives", "MV", (short)120),
				new CountryEntry("Mali", "ML", (short)121),
				new CountryEntry("Malta", "MT", (short)122),
				new CountryEntry("Marshall Islands", "MH", (short)123),
				new CountryEntry("Martinique", "MQ", (short)124),
				new CountryEntry("Mauritania", "MR", (short)125),
				new CountryEntry("Mauritius", "MU", (short)126),
				new CountryEntry("Mexico", "MX", (short)127),
				new CountryEntry("Micronesia", "FM", (short)128),
				new CountryEntry("Moldova", "MD", (short)129),
				new CountryEntry("Monaco", "MC", (short)130),
				new CountryEntry("Mongolia", "MN", (short)131),
				new CountryEntry("Montenegro", "ME", (short)132),
				new CountryEntry("Montserrat", "MS", (short)133),
				new CountryEntry("Morocco", "MA", (short)134),
				new CountryEntry("Mozambique", "MZ", (short)135),
				new CountryEntry("Myanmar", "MM", (short)136),
				new CountryEntry("Namibia", "NA", (short)137),
				new CountryEntry("Nauru", "NR", (short)138),
				new CountryEntry("Nepal", "NP", (short)139),
				new CountryEntry("Netherlands", "NL", (short)140),
				new CountryEntry("Netherlands Antilles", "AN", (short)141),
				new CountryEntry("New Caledonia", "NC", (short)67),
				new CountryEntry("New Zealand", "NZ", (short)143),
				new CountryEntry("Nicaragua", "NI", (short)144),
				new CountryEntry("Niger", "NE", (short)145),
				new CountryEntry("Nigeria", "NG", (short)146),
				new CountryEntry("Northern Ireland", "G2", (short)147),
				new CountryEntry("Norway", "NO", (short)148),
				new CountryEntry("Oman", "OM", (short)149),
				new CountryEntry("Pakistan", "PK", (short)150),
				new CountryEntry("Palau", "PW", (short)151),
				new CountryEntry("Palestine", "PS", (short)152),
				new CountryEntry("Panama", "PA", (short)153),
				new CountryEntry("Papua New Guinea", "PG", (short)154),
				new CountryEntry("Paraguay", "PY", (short)155),
				new CountryEntry("Peru", "PE", (short)156),
				new CountryEntry("Philippines", "PH", (short)157),
				new CountryEntry("Poland", "PL", (short)158),
				new CountryEntry("Portugal", "PT", (short)159),
				new CountryEntry("Puerto Rico", "PR", (short)160),
				new CountryEntry("Qatar", "QA", (short)161),
				new CountryEntry("Reunion", "RE", (short)162),
				new CountryEntry("Romania", "RO", (short)163),
				new CountryEntry("Russian Federation", "RU", (short)164),
				new CountryEntry("Rwanda", "RW", (short)165),
				new CountryEntry("St Kitts & Nevis", "KN", (short)166),
				new CountryEntry("St Lucia", "LC", (short)167),
				new CountryEntry("St Vincent & The Grenadines", "VC", (short)168),
				new CountryEntry("Samoa", "WS", (short)169),
				new CountryEntry("San Marino", "SM", (short)170),
				new CountryEntry("Sao Tome & Principe", "ST", (short)171),
				new CountryEntry("Saudi Arabia", "SA", (short)172),
				new CountryEntry("Scotland", "G3", (short)173),
				new CountryEntry("Senegal", "SN", (short)174),
				new CountryEntry("Serbia", "RS", (short)175),
				new CountryEntry("Seychelles", "SC", (short)176),
				new CountryEntry("Sierra Leone", "SL", (short)177),
				new CountryEntry("Singapore", "SG", (short)178),
				new CountryEntry("Slovakia", "SK", (short)179),
				new CountryEntry("Slovenia", "SI", (short)180),
				new CountryEntry("Solomon Islands", "SB", (short)181),
				new CountryEntry("Somalia", "SO", (short)182),
				new CountryEntry("South Africa", "ZA", (short)183),
				new CountryEntry("Spain", "ES", (short)184),
				new CountryEntry("Sri Lanka", "LK", (short)185),
				new CountryEntry("Sudan", "SD", (short)186),
				new CountryEntry("Suriname", "SR", (short)187),
				new CountryEntry("Swaziland", "SZ", (short)188),
				new CountryEntry("Sweden", "SE", (short)189),
				new CountryEntry("Switzerland", "CH", (short)190),
				new CountryEntry("Syria", "SY", (short)191),
				new CountryEntry("Taiwan", "TW", (short)192),
				new CountryEntry("Tajikistan", "TJ", (short)193),
				new CountryEntry("Tanzania", "TZ", (short)194),
				new CountryEntry("Thailand", "TH", (short)195),
				new CountryEntry("Timor-Leste", "TL", (short)196),
				new CountryEntry("Togo", "TG", (short)197),
				new CountryEntry("Tonga", "TO", (short)198),
				new CountryEntry("Trinidad & Tobago", "TT", (short)199),
				new CountryEntry("Tunisia", "TN", (short)200),
				new CountryEntry("Turkey", "TR", (short)201),
				new CountryEntry("Turkmenistan", "TM", (short)202),
				new CountryEntry("Turks & Caicos Islands", "TC", (short)203),
				new CountryEntry("Tuvalu", "TV", (short)204),
				new CountryEntry("Uganda", "UG", (short)205),
				new CountryEntry("Ukraine", "UA", (short)206),
				new CountryEntry("United Arab Emirates", "AE", (short)207),
				new CountryEntry("United States", "US", (short)208),
				new CountryEntry("Uruguay", "UY", (short)209),
				new CountryEntry("Uzbekistan", "UZ", (short)210),
				new CountryEntry("Vanuatu", "VU", (short)211),
				new CountryEntry("Vatican City", "VA", (short)212),
				new CountryEntry("Venezuela", "VE", (short)213),
				new CountryEntry("Viet Nam", "VN", (short)214),
				new CountryEntry("Virgin Islands, British", "VG", (short)215),
				new CountryEntry("Virgin Islands, U.S.", "VI", (short)216),
				new CountryEntry("Wales", "G4", (short)217),
				new CountryEntry("Western Sahara", "EH", (short)218),
				new CountryEntry("Yemen", "YE", (short)219),
				new CountryEntry("Zambia", "ZM", (short)220),
				new CountryEntry("Zimbabwe", "ZW", (short)221)
		};
	}
}
