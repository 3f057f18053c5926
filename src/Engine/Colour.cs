namespace Engine
{
	/// <summary>
	/// The named colours of the palette. Numbered variants (Gray2, GreenA3 ...) are darker shades
	/// of the unnumbered one, White1/2/4 off-whites.
	/// </summary>
	public static class Colour
	{
		public static readonly ColourRGB White = new ColourRGB((byte)255, (byte)255, (byte)255);
		public static readonly ColourRGB White1 = new ColourRGB((byte)250, (byte)250, (byte)250);
		public static readonly ColourRGB White2 = new ColourRGB((byte)245, (byte)245, (byte)245);
		public static readonly ColourRGB White4 = new ColourRGB((byte)235, (byte)235, (byte)235);
		public static readonly ColourRGB Black = new ColourRGB((byte)0, (byte)0, (byte)0);
		public static readonly ColourRGB Gray = new ColourRGB((byte)158, (byte)158, (byte)158);
		public static readonly ColourRGB Gray2 = new ColourRGB((byte)117, (byte)117, (byte)117);
		public static readonly ColourRGB Gray3 = new ColourRGB((byte)97, (byte)97, (byte)97);
		public static readonly ColourRGB Gray4 = new ColourRGB((byte)66, (byte)66, (byte)66);
		public static readonly ColourRGB SlateGray = new ColourRGB((byte)112, (byte)128, (byte)144);
		public static readonly ColourRGB LightSlateGray = new ColourRGB((byte)119, (byte)136, (byte)153);
		public static readonly ColourRGB DarkSlateGray = new ColourRGB((byte)47, (byte)79, (byte)79);
		public static readonly ColourRGB SlateBlue = new ColourRGB((byte)106, (byte)90, (byte)205);
		public static readonly ColourRGB DarkSlateBlue = new ColourRGB((byte)72, (byte)61, (byte)139);
		public static readonly ColourRGB Red = new ColourRGB((byte)255, (byte)0, (byte)0);
		public static readonly ColourRGB RedA = new ColourRGB((byte)255, (byte)82, (byte)82);
		public static readonly ColourRGB RedA2 = new ColourRGB((byte)213, (byte)0, (byte)0);
		public static readonly ColourRGB DarkRed = new ColourRGB((byte)139, (byte)0, (byte)0);
		public static readonly ColourRGB OldBrick = new ColourRGB((byte)144, (byte)30, (byte)30);
		public static readonly ColourRGB MexicanRed = new ColourRGB((byte)167, (byte)37, (byte)37);
		public static readonly ColourRGB PinkB1 = new ColourRGB((byte)248, (byte)187, (byte)208);
		public static readonly ColourRGB PinkB3 = new ColourRGB((byte)216, (byte)27, (byte)96);
		public static readonly ColourRGB OrangeA = new ColourRGB((byte)255, (byte)171, (byte)64);
		public static readonly ColourRGB OrangeA3 = new ColourRGB((byte)255, (byte)109, (byte)0);
		public static readonly ColourRGB YellowA = new ColourRGB((byte)255, (byte)255, (byte)0);
		public static readonly ColourRGB Gold = new ColourRGB((byte)255, (byte)215, (byte)0);
		public static readonly ColourRGB FuelYellow = new ColourRGB((byte)236, (byte)169, (byte)39);
		public static readonly ColourRGB SelectiveYellow = new ColourRGB((byte)255, (byte)186, (byte)0);
		public static readonly ColourRGB ParisDaisy = new ColourRGB((byte)255, (byte)244, (byte)110);
		public static readonly ColourRGB LightGoldenrodYellow = new ColourRGB((byte)250, (byte)250, (byte)210);
		public static readonly ColourRGB Beige = new ColourRGB((byte)245, (byte)245, (byte)220);
		public static readonly ColourRGB GreenA = new ColourRGB((byte)105, (byte)240, (byte)174);
		public static readonly ColourRGB GreenA2 = new ColourRGB((byte)0, (byte)230, (byte)118);
		public static readonly ColourRGB GreenA3 = new ColourRGB((byte)0, (byte)200, (byte)83);
		public static readonly ColourRGB GreenC1 = new ColourRGB((byte)200, (byte)230, (byte)201);
		public static readonly ColourRGB GreenC2 = new ColourRGB((byte)129, (byte)199, (byte)132);
		public static readonly ColourRGB GreenC3 = new ColourRGB((byte)56, (byte)142, (byte)60);
		public static readonly ColourRGB ForestGreen = new ColourRGB((byte)34, (byte)139, (byte)34);
		public static readonly ColourRGB DarkGreen = new ColourRGB((byte)0, (byte)100, (byte)0);
		public static readonly ColourRGB FernGreen = new ColourRGB((byte)79, (byte)121, (byte)66);
		public static readonly ColourRGB FernFrond = new ColourRGB((byte)101, (byte)114, (byte)32);
		public static readonly ColourRGB TeaGreen = new ColourRGB((byte)208, (byte)240, (byte)192);
		public static readonly ColourRGB Gossamer = new ColourRGB((byte)6, (byte)155, (byte)129);
		public static readonly ColourRGB AeroBlue = new ColourRGB((byte)201, (byte)255, (byte)229);
		public static readonly ColourRGB Blue = new ColourRGB((byte)0, (byte)0, (byte)255);
		public static readonly ColourRGB BlueA2 = new ColourRGB((byte)68, (byte)138, (byte)255);
		public static readonly ColourRGB CyanA3 = new ColourRGB((byte)0, (byte)229, (byte)255);
		public static readonly ColourRGB HippieBlue = new ColourRGB((byte)88, (byte)154, (byte)175);
		public static readonly ColourRGB BlizzardBlue = new ColourRGB((byte)172, (byte)229, (byte)238);
		public static readonly ColourRGB PurpleMountainsMajesty = new ColourRGB((byte)150, (byte)120, (byte)182);
	}
}
