using Engine;

namespace Utilities
{
	/// <summary>
	/// Colours the screens share for results and rankings. LM, LL and Ll are first, second and
	/// third place; LH/Lh and Li/LJ mark the most and fewest points on the two table sides, LI
	/// and Lj a level score; LK to Lk is the gold pulse; LC and Lb the expired and active
	/// subscription; Ld the table clear colour.
	/// </summary>
	public static class ThemeColours
	{
		public static readonly ColourRGBA BestText = new ColourRGBA(0.45f, 0.9f, 0.45f, 1f);
		public static readonly ColourRGBA WorstText = new ColourRGBA(1f, 0.45f, 0.4f, 1f);
		public static readonly ColourRGBA NormalText = new ColourRGBA(1f, 1f, 1f, 1f);
		public static readonly ColourRGBA Highlight = new ColourRGBA(1f, 0.85f, 0.3f, 1f);
		public static readonly ColourRGBA Lh = new ColourRGBA(1f, 0.85f, 0.3f, 1f);
		public static readonly ColourRGBA DarkSuccess = new ColourRGBA(0f, 0.5f, 0.1f, 1f);
		public static readonly ColourRGBA DarkFailure = new ColourRGBA(0.6f, 0.05f, 0.05f, 1f);
		public static readonly ColourRGBA LightSuccess = new ColourRGBA(0.5f, 1f, 0.5f, 1f);
		public static readonly ColourRGBA LightFailure = new ColourRGBA(1f, 0.5f, 0.5f, 1f);
		public static readonly ColourRGB Green = new ColourRGB(0.2f, 0.75f, 0.25f);
		public static readonly ColourRGB Red = new ColourRGB(0.85f, 0.2f, 0.2f);
		public static readonly ColourRGB LC = new ColourRGB(1f, 0.4f, 0.35f);
		public static readonly ColourRGB Lb = new ColourRGB(0.5f, 1f, 0.5f);
		public static readonly ColourRGB LI = new ColourRGB(1f, 1f, 1f);
		public static readonly ColourRGB LH = new ColourRGB(1f, 0.45f, 0.4f);
		public static readonly ColourRGB Lj = new ColourRGB(1f, 1f, 1f);
		public static readonly ColourRGB Li = new ColourRGB(1f, 0.45f, 0.4f);
		public static readonly ColourRGB LJ = new ColourRGB(0.45f, 0.9f, 0.45f);
		public static readonly ColourRGB LM = new ColourRGB(1f, 0.84f, 0f);
		public static readonly ColourRGB LL = new ColourRGB(0.75f, 0.75f, 0.78f);
		public static readonly ColourRGB Ll = new ColourRGB(0.8f, 0.5f, 0.2f);
		public static readonly ColourRGB LK = new ColourRGB(0.85f, 0.65f, 0.1f);
		public static readonly ColourRGB Lk = new ColourRGB(1f, 0.9f, 0.45f);
		public static readonly ColourRGB Ld = new ColourRGB(0.05f, 0.3f, 0.12f);
	}
}
