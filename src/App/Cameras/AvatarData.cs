/*
 * Holds the avatar's settings as public fields and converts them to and from a fixed-length string
 * of letters. ToAvatarText writes a version letter and then a fixed-width chunk for each field in
 * a set order, and ParseAvatarText reads that same order back with a shared cursor, so the two
 * field lists must change together. Floats and small integers take one letter each, the expression
 * takes two, each colour three and the background code four. ValidateItems clamps the style and
 * index fields into the ranges of the static tables and style counts, and Randomise fills most
 * fields with random values.
 */
namespace App.Cameras {
    using System;
    using App.Core;
    using Utilities;
    using Engine = global::Engine;

    public class AvatarData {
        public const int VersionCount = 2;
        public const int DetailLimit = 4;
        public const int MarkLimit = 4;
        public const int HairStyleLimit = 26;
        public const int HairColourLimit = 22;
        public const int EyebrowLimit = 5;
        public const int ExpressionLimit = 77;
        public const int ShirtLimit = 15;
        /// <summary>
        /// Randomise treats hair styles at or above this value as the case in which hair colour
        /// index 0 forces a plain shirt style and pattern.
        /// </summary>
        public const int LongHairThreshold = 12;
        public const int EyeStyleLimit = 8;
        public const int MouthLimit = 5;
        public const int GlassesLimit = 2;
        public const int FaceLimit = 1;
        public const int BodyLimit = 3;
        public const int AccentLimit = 6;
        public const int PatternLimit = 1;
        public const int ItemLimit = 16;

        /// <summary>
        /// A version 1 text is 54 characters: the version letter, 40 single-letter fields, two
        /// colours of three letters, a four-letter background code and a two-letter expression (1 +
        /// 40 + 6 + 4 + 2 = 53, plus one more single-letter field counted in the encoders gives
        /// 54).
        /// </summary>
        public const int V1Length = 54;
        /// <summary>
        /// Version 2 adds four detail and mark characters and twelve underscores of padding to the
        /// 54, giving 70. ParseAvatarText rejects any text whose length does not match its version
        /// letter.
        /// </summary>
        public const int V2Length = 70;

        /// <summary>
        /// Indexed by SkinIndex. ValidateItems and Randomise bound that index by this array's
        /// length, which is 16.
        /// </summary>
        public static readonly Engine.ColourRGB[] SkinColours = new Engine.ColourRGB[] {
            new Engine.ColourRGB((byte)239, (byte)206, (byte)200),
            new Engine.ColourRGB((byte)229, (byte)198, (byte)190),
            new Engine.ColourRGB((byte)225, (byte)194, (byte)178),
            new Engine.ColourRGB((byte)222, (byte)185, (byte)166),
            new Engine.ColourRGB((byte)218, (byte)176, (byte)154),
            new Engine.ColourRGB((byte)209, (byte)162, (byte)137),
            new Engine.ColourRGB((byte)199, (byte)147, (byte)121),
            new Engine.ColourRGB((byte)190, (byte)133, (byte)104),
            new Engine.ColourRGB((byte)183, (byte)127, (byte)99),
            new Engine.ColourRGB((byte)176, (byte)121, (byte)94),
            new Engine.ColourRGB((byte)169, (byte)115, (byte)89),
            new Engine.ColourRGB((byte)154, (byte)103, (byte)80),
            new Engine.ColourRGB((byte)140, (byte)91, (byte)72),
            new Engine.ColourRGB((byte)125, (byte)79, (byte)63),
            new Engine.ColourRGB((byte)106, (byte)66, (byte)54),
            new Engine.ColourRGB((byte)87, (byte)53, (byte)45),
        };

        /// <summary>
        /// Each entry pairs a colour with a four-character code. Only the code is kept, in
        /// BackgroundCode, and it is copied as-is into the avatar text, which is why DecodeCode
        /// reads exactly four characters.
        /// </summary>
        public static readonly SkinTone[] Backgrounds = new SkinTone[] {
            new SkinTone("#090806", "BLCK"),
            new SkinTone("#3b302a", "DKBR"),
            new SkinTone("#50433d", "CHBR"),
            new SkinTone("#6a4e42", "LCBR"),
            new SkinTone("#554838", "DGBR"),
            new SkinTone("#a7856a", "LGBR"),
            new SkinTone("#b89778", "DHBL"),
            new SkinTone("#dcd0ba", "BLBL"),
            new SkinTone("#debc99", "LABL"),
            new SkinTone("#977961", "LABR"),
            new SkinTone("#e6cea8", "LIBL"),
            new SkinTone("#e5c8a8", "PGBL"),
            new SkinTone("#a56b46", "STBL"),
            new SkinTone("#91553d", "LIAU"),
            new SkinTone("#533d32", "DKAU"),
            new SkinTone("#71635a", "DKGR"),
            new SkinTone("#b7a69e", "MDGR"),
            new SkinTone("#d6c4c2", "LIGR"),
            new SkinTone("#cbbfb1", "PLBL"),
            new SkinTone("#8d4a42", "RURD"),
            new SkinTone("#b6523a", "TRCT"),
        };

        /// <summary>
        /// Indexed by ShirtColourIndex and bounded by this array's length, which is 8. The first
        /// entry is darkened once, when the static array is built.
        /// </summary>
        public static readonly Engine.ColourRGB[] ShirtColours = new Engine.ColourRGB[] {
            new Engine.ColourRGB((byte)93, (byte)136, (byte)214).Darken(0.3f),
            new Engine.ColourRGB((byte)128, (byte)173, (byte)225),
            new Engine.ColourRGB((byte)167, (byte)169, (byte)183),
            new Engine.ColourRGB((byte)158, (byte)177, (byte)146),
            new Engine.ColourRGB((byte)169, (byte)166, (byte)120),
            new Engine.ColourRGB((byte)184, (byte)152, (byte)112),
            new Engine.ColourRGB((byte)180, (byte)123, (byte)69),
            new Engine.ColourRGB((byte)139, (byte)103, (byte)76),
        };

        /// <summary>
        /// Indexed by PaletteIndex, which ValidateItems and Randomise bound by this array's length,
        /// which is 20.
        /// </summary>
        public static readonly Engine.ColourRGB[] PaletteColours = new Engine.ColourRGB[] {
            new Engine.ColourRGB("000000"),
            new Engine.ColourRGB("a8bcc4"),
            new Engine.ColourRGB("da1e8d"),
            new Engine.ColourRGB("f56cfd"),
            new Engine.ColourRGB("f21668"),
            new Engine.ColourRGB("d63a1c"),
            new Engine.ColourRGB("414141"),
            new Engine.ColourRGB("6f7255"),
            new Engine.ColourRGB("b2b2b2"),
            new Engine.ColourRGB("c59920"),
            new Engine.ColourRGB("a0971e"),
            new Engine.ColourRGB("f7cb2c"),
            new Engine.ColourRGB("d7672c"),
            new Engine.ColourRGB("f7a881"),
            new Engine.ColourRGB("f59941"),
            new Engine.ColourRGB("f05a44"),
            new Engine.ColourRGB("fdf2cb"),
            new Engine.ColourRGB("ec2225"),
            new Engine.ColourRGB("2e7495"),
            new Engine.ColourRGB("d8b898"),
        };

        /// <summary>
        /// After any successful ParseAvatarText this is 2, because version 1 input is upgraded
        /// during the parse.
        /// </summary>
        public int Version;
        /// <summary>
        /// The size and amount floats survive the text form only in the range 0..2, and only in
        /// steps of 0.04 (see EncodeFloat).
        /// </summary>
        public float Face;
        public int SkinIndex;
        public float EyeSize;
        public float NoseSize;
        public int DetailStyle;
        public float DetailAmount;
        public int MarkStyle;
        public float MarkAmount;
        public int HairStyle;
        /// <summary>
        /// Each colour is written as three characters, one for each channel, through EncodeFloat.
        /// </summary>
        public Engine.ColourRGB PrimaryColour;
        public int HairColourIndex;
        public Engine.ColourRGB SecondaryColour;
        public float MouthSize;
        public int EyebrowStyle;
        public float ChinSize;
        /// <summary>
        /// Should hold one of the Backgrounds codes. ToAvatarText writes its string form, and the
        /// fixed lengths assume that form is four characters long.
        /// </summary>
        public ScreenId BackgroundCode;
        public float EarSize;
        public float CheekSize;
        /// <summary>
        /// Can reach 77, which is past the 0..50 range of a single letter. It is the only field
        /// written as two characters, by EncodeWide.
        /// </summary>
        public int Expression;
        public bool HasGlasses;
        public int ShirtStyle;
        public int ShirtPattern;
        public float LipWidth;
        public float LipHeight;
        public int TopStyle;
        public int GlassesStyle;
        public int ShirtColourIndex;
        public int EyeStyle;
        public float EyeOpenness;
        public float EyeTilt;
        public float EyeSpacing;
        public float ArmLength;
        public float LegLength;
        public int BootStyle;
        public float HandSize;
        public float FootSize;
        public int HatStyle;
        public float HatSize;
        public float ShoeSize;
        public float BeltSize;
        public int AccentStyle;
        public float AccentSize;
        public float ScarfSize;
        public float CollarSize;
        public float CuffSize;
        public int PatternStyle;
        public int PaletteIndex;
        public float StripeSize;
        public float StripeWidth;

        /// <summary>
        /// The defaults give a version 2 avatar whose BackgroundCode matches the third Backgrounds
        /// entry. Every float default is 0, 0.5 or 1, so each one encodes without a '?'.
        /// </summary>
        public AvatarData() {
            this.Version = 2;
            this.Face = 1f;
            this.SkinIndex = 1;
            this.EyeSize = 0f;
            this.NoseSize = 0f;
            this.DetailStyle = 0;
            this.DetailAmount = 0.5f;
            this.MarkStyle = 0;
            this.MarkAmount = 0.5f;
            this.HairStyle = 1;
            this.HairColourIndex = 0;
            this.PrimaryColour = Engine.Colour.SlateGray;
            this.SecondaryColour = Engine.Colour.SlateBlue;
            this.MouthSize = 1f;
            this.EyebrowStyle = 2;
            this.ChinSize = 1f;
            this.BackgroundCode = new ScreenId("CHBR");
            this.EarSize = 0f;
            this.CheekSize = 0f;
            this.Expression = 7;
            this.HasGlasses = false;
            this.ShirtStyle = 0;
            this.ShirtPattern = 0;
            this.LipWidth = 0.5f;
            this.LipHeight = 1f;
            this.EyeStyle = 0;
            this.EyeOpenness = 0.5f;
            this.EyeTilt = 0f;
            this.EyeSpacing = 1f;
            this.TopStyle = 0;
            this.GlassesStyle = 0;
            this.ShirtColourIndex = 0;
            this.ArmLength = 1f;
            this.LegLength = 1f;
            this.BootStyle = 0;
            this.HandSize = 1f;
            this.FootSize = 1f;
            this.HatStyle = 0;
            this.HatSize = 1f;
            this.ShoeSize = 1f;
            this.BeltSize = 1f;
            this.AccentStyle = 0;
            this.AccentSize = 1f;
            this.ScarfSize = 1f;
            this.CollarSize = 1f;
            this.CuffSize = 1f;
            this.PatternStyle = 0;
            this.PaletteIndex = 0;
            this.StripeSize = 1f;
            this.StripeWidth = 1f;
        }

        /// <summary>
        /// The name is not part of the avatar text, so the text methods neither write it nor
        /// restore it.
        /// </summary>
        public string Name;

        public void SetName(string name) {
            this.Name = name;
        }

        /// <summary>
        /// Clamps each style and index field into its allowed range and returns false if any field
        /// had to change. Every clamp runs whatever the earlier results were, so one bad field
        /// never stops the rest from being fixed. The float fields, the colours and BackgroundCode
        /// are not checked, and ParseAvatarText does not call this method itself.
        /// </summary>
        public bool ValidateItems() {
            bool ok = true;
            if (!ClampItem(ref this.SkinIndex, SkinColours.Length, 0)) {
                ok = false;
            }
            if (!ClampItem(ref this.DetailStyle, 5, 0)) {
                ok = false;
            }
            if (!ClampItem(ref this.MarkStyle, 5, 0)) {
                ok = false;
            }
            // Hair styles count from 1, so the allowed range here is 1..26: a value of 0 becomes 1
            // and a value of 30 becomes 26.
            if (!ClampItem(ref this.HairStyle, 27, 1)) {
                ok = false;
            }
            if (!ClampItem(ref this.HairColourIndex, 23, 0)) {
                ok = false;
            }
            if (!ClampItem(ref this.EyebrowStyle, 5, 0)) {
                ok = false;
            }
            if (!ClampItem(ref this.Expression, 78, 0)) {
                ok = false;
            }
            if (!ClampItem(ref this.GlassesStyle, 2, 0)) {
                ok = false;
            }
            if (!ClampItem(ref this.TopStyle, 5, 0)) {
                ok = false;
            }
            if (!ClampItem(ref this.ShirtColourIndex, ShirtColours.Length, 0)) {
                ok = false;
            }
            if (!ClampItem(ref this.EyeStyle, 8, 0)) {
                ok = false;
            }
            if (!ClampItem(ref this.ShirtStyle, ItemLimit, 0)) {
                ok = false;
            }
            if (!ClampItem(ref this.ShirtPattern, 13, 0)) {
                ok = false;
            }
            if (!ClampItem(ref this.BootStyle, 3, 0)) {
                ok = false;
            }
            if (!ClampItem(ref this.HatStyle, 6, 0)) {
                ok = false;
            }
            // With a limit of 1, the only value left in range is 0.
            if (!ClampItem(ref this.AccentStyle, 1, 0)) {
                ok = false;
            }
            if (!ClampItem(ref this.PatternStyle, ItemLimit, 0)) {
                ok = false;
            }
            if (!ClampItem(ref this.PaletteIndex, PaletteColours.Length, 0)) {
                ok = false;
            }
            return(ok);
        }

        /// <summary>
        /// Forces _value into the range _min.._limit - 1 and logs each correction. The lower check
        /// runs first. With _min 0 and _limit 5, a value of -3 becomes 0 and a value of 9 becomes
        /// 4, and both cases return false.
        /// </summary>
        private static bool ClampItem(ref int _value, int _limit, int _min = 0) {
            bool ok = true;
            if (_value < _min) {
                Log2.LogStep("Fixing invalid item value: " + _value.ToString());
                _value = _min;
                ok = false;
            }
            if (_value >= _limit) {
                Log2.LogStep("Fixing invalid item value: " + _value.ToString());
                _value = _limit - 1;
                ok = false;
            }
            return(ok);
        }

        /// <summary>
        /// Draws new values for the style, index, colour and size fields, then applies a few rules
        /// that depend on those draws. Version and Name are left as they were, and no clamping runs
        /// afterwards.
        /// </summary>
        public void Randomise() {
            this.HairStyle = TimeUtil.RandomIndex(HairStyleLimit, false) + 1;
            this.HairColourIndex = TimeUtil.RandomIndex(23, false);
            // Each of the two colours is a random colour that is darkened by 0.3 and then
            // lightened by 0.2, in that order.
            Engine.ColourRGB colour = TimeUtil.RandomColour();
            colour = colour.Darken(0.3f);
            this.PrimaryColour = colour.Lighten(0.2f);
            colour = TimeUtil.RandomColour();
            colour = colour.Darken(0.3f);
            this.SecondaryColour = colour.Lighten(0.2f);
            this.EyebrowStyle = TimeUtil.RandomIndex(5, false);
            this.DetailStyle = TimeUtil.RandomIndex(5, false);
            this.MarkStyle = TimeUtil.RandomIndex(5, false);
            this.Expression = TimeUtil.RandomIndex(78, false);
            this.ShirtStyle = TimeUtil.RandomIndex(ItemLimit, false);
            this.ShirtPattern = TimeUtil.RandomIndex(13, false);
            this.LipWidth = TimeUtil.RandomRange(0f, 1f, false);
            this.LipHeight = TimeUtil.RandomRange(0f, 1f, false);
            this.EyeStyle = TimeUtil.RandomIndex(8, false);
            this.EyeOpenness = TimeUtil.RandomRange(0f, 1f, false);
            this.EyeTilt = TimeUtil.RandomRange(0f, 1f, false);
            this.EyeSpacing = TimeUtil.RandomRange(0f, 2f, false);
            this.TopStyle = TimeUtil.RandomIndex(5, false);
            this.GlassesStyle = TimeUtil.RandomIndex(2, false);
            this.BootStyle = TimeUtil.RandomIndex(3, false);
            this.HatStyle = TimeUtil.RandomIndex(6, false);
            this.AccentStyle = TimeUtil.RandomIndex(1, false);
            this.PatternStyle = TimeUtil.RandomIndex(17, false);
            this.PaletteIndex = TimeUtil.RandomIndex(PaletteColours.Length, false);
            this.StripeSize = TimeUtil.RandomRange(0f, 1f, false);
            this.StripeWidth = TimeUtil.RandomRange(0f, 2f, false);
            this.SkinIndex = TimeUtil.RandomIndex(SkinColours.Length, false);
            this.EyeSize = TimeUtil.RandomRange(0f, 1f, false);
            this.NoseSize = TimeUtil.RandomRange(0f, 1f, false);
            this.DetailAmount = TimeUtil.RandomRange(0f, 1f, false);
            this.MarkAmount = TimeUtil.RandomRange(0f, 1f, false);
            this.BackgroundCode = Backgrounds[TimeUtil.RandomIndex(Backgrounds.Length, false)].Code;
            this.EarSize = TimeUtil.RandomRange(0f, 1f, false);
            this.CheekSize = TimeUtil.RandomRange(0f, 1f, false);
            this.HasGlasses = TimeUtil.RandomBool();
            this.ShirtColourIndex = TimeUtil.RandomIndex(ShirtColours.Length, false);
            this.MouthSize = TimeUtil.RandomRange(0f, 2f, false);
            this.Face = TimeUtil.RandomRange(0f, 2f, false);
            this.ArmLength = TimeUtil.RandomRange(0f, 2f, false);
            this.LegLength = TimeUtil.RandomRange(0f, 2f, false);
            this.HandSize = TimeUtil.RandomRange(0f, 2f, false);
            this.FootSize = TimeUtil.RandomRange(0f, 2f, false);
            this.HatSize = TimeUtil.RandomRange(0f, 2f, false);
            this.ShoeSize = TimeUtil.RandomRange(0f, 2f, false);
            this.BeltSize = TimeUtil.RandomRange(0f, 2f, false);
            this.AccentSize = TimeUtil.RandomRange(0f, 2f, false);
            this.ScarfSize = TimeUtil.RandomRange(0f, 2f, false);
            this.CollarSize = TimeUtil.RandomRange(0f, 2f, false);
            this.CuffSize = TimeUtil.RandomRange(0f, 2f, false);
            this.ChinSize = TimeUtil.RandomRange(0f, 2f, false);

            // Shirt style and pattern go back to 0 when the expression is above 45, or when a hair
            // style of 12 or more has hair colour index 0. This has to come after the random draws
            // above so that it overrides them.
            if (this.Expression > 45 || (this.HairStyle >= LongHairThreshold && this.HairColourIndex == 0)) {
                this.ShirtStyle = 0;
                this.ShirtPattern = 0;
            }
            // Each OneIn check can set to zero a field that was just drawn, so 0 turns up for
            // marks, patterns and the palette index more often than a plain draw alone would give.
            if (TimeUtil.OneIn(2)) {
                this.MarkStyle = 0;
            }
            if (TimeUtil.OneIn(2)) {
                this.PatternStyle = 0;
            }
            // The OneIn call is evaluated before the pattern test, so it is made even when the
            // pattern is below 7.
            if (TimeUtil.OneIn(20) && this.ShirtPattern >= 7) {
                this.ShirtPattern = 0;
            }
            if (TimeUtil.OneIn(20) && this.ShirtStyle >= 13) {
                this.ShirtStyle = 0;
            }
            if (TimeUtil.OneIn(2)) {
                this.PaletteIndex = 0;
            }
        }

        /// <summary>
        /// Serialize and A both forward to ToAvatarText, and Deserialize forwards to
        /// ParseAvatarText. A null version means version 2.
        /// </summary>
        public string Serialize(int? _version) => ToAvatarText(_version);
        public string A(int? _version) => ToAvatarText(_version);
        public bool Deserialize(string _text) => ParseAvatarText(_text);

        /// <summary>
        /// Builds the text by appending one fixed-width chunk per field, in the order that
        /// ParseAvatarText reads. Version 1 returns 54 characters starting with 'A', and version 2
        /// returns 70 starting with 'B'. Any other version is logged and returns null. Field values
        /// out of range are written as '?' instead of failing the call.
        /// </summary>
        public string ToAvatarText(int? _version = null) {
            if (!_version.HasValue) {
                _version = 2;
            }

            string rt = "";
            if (_version == 1) {
                rt += "A";
            } else if (_version == 2) {
                rt += "B";
            } else {
                Log2.LogNoteM(null);
                return(null);
            }

            rt += EncodeFloat(this.Face).ToString();
            rt += EncodeInt(this.SkinIndex).ToString();
            rt += EncodeFloat(this.EyeSize).ToString();
            rt += EncodeFloat(this.NoseSize).ToString();
            rt += EncodeInt(this.HairStyle).ToString();
            // In version 1 output, any hair colour index of 13 or more is written as 10, so that
            // value does not survive a round trip. Version 2 writes the real index.
            if (_version == 1 && this.HairColourIndex >= 13) {
                rt += EncodeInt(10).ToString();
            } else {
                rt += EncodeInt(this.HairColourIndex).ToString();
            }
            rt += EncodeColour(this.PrimaryColour);
            rt += EncodeColour(this.SecondaryColour);
            rt += EncodeFloat(this.MouthSize).ToString();
            rt += EncodeInt(this.EyebrowStyle).ToString();
            rt += EncodeFloat(this.ChinSize).ToString();
            // Copied as-is. The length checks below assume exactly four characters.
            rt += EncodeCode(this.BackgroundCode);
            rt += EncodeFloat(this.EarSize).ToString();
            rt += EncodeFloat(this.CheekSize).ToString();
            // Two characters: 77 splits into 1 and 27 and is written as "bC".
            rt += EncodeWide(this.Expression);
            rt += EncodeBool(this.HasGlasses).ToString();
            rt += EncodeInt(this.ShirtStyle).ToString();
            rt += EncodeInt(this.ShirtPattern).ToString();
            rt += EncodeFloat(this.LipWidth).ToString();
            rt += EncodeFloat(this.LipHeight).ToString();
            rt += EncodeInt(this.EyeStyle).ToString();
            rt += EncodeFloat(this.EyeOpenness).ToString();
            rt += EncodeFloat(this.EyeTilt).ToString();
            rt += EncodeFloat(this.EyeSpacing).ToString();
            rt += EncodeInt(this.TopStyle).ToString();
            rt += EncodeInt(this.GlassesStyle).ToString();
            rt += EncodeInt(this.ShirtColourIndex).ToString();
            rt += EncodeFloat(this.ArmLength).ToString();
            rt += EncodeFloat(this.LegLength).ToString();
            rt += EncodeInt(this.BootStyle).ToString();
            rt += EncodeFloat(this.HandSize).ToString();
            rt += EncodeFloat(this.FootSize).ToString();
            rt += EncodeInt(this.HatStyle).ToString();
            rt += EncodeFloat(this.HatSize).ToString();
            rt += EncodeFloat(this.ShoeSize).ToString();
            rt += EncodeFloat(this.BeltSize).ToString();
            rt += EncodeInt(this.AccentStyle).ToString();
            rt += EncodeFloat(this.AccentSize).ToString();
            rt += EncodeFloat(this.ScarfSize).ToString();
            rt += EncodeFloat(this.CollarSize).ToString();
            rt += EncodeFloat(this.CuffSize).ToString();
            rt += EncodeInt(this.PatternStyle).ToString();
            rt += EncodeInt(this.PaletteIndex).ToString();
            rt += EncodeFloat(this.StripeSize).ToString();
            rt += EncodeFloat(this.StripeWidth).ToString();

            // Version 2 appends the detail and mark fields and then twelve underscores of padding,
            // which the parser never reads.
            if (_version == 2) {
                rt += EncodeInt(this.DetailStyle).ToString();
                rt += EncodeFloat(this.DetailAmount).ToString();
                rt += EncodeInt(this.MarkStyle).ToString();
                rt += EncodeFloat(this.MarkAmount).ToString();
                rt += "____________";
                // A length mismatch is only logged, and the text is still returned.
                if (rt.Length != V2Length) {
                    Log2.LogStep(string.Format("Length is {0} not {1}.", rt.Length, V2Length));
                }
            } else if (rt.Length != V1Length) {
                Log2.LogStep(string.Format("Length is {0} not {1}.", rt.Length, V1Length));
            }

            return(rt);
        }

        /// <summary>
        /// Reads the fields in the same order that ToAvatarText writes them, moving the cursor si
        /// forward through each decoder. It returns false only for null or empty text, an unknown
        /// first letter, or a length that does not match the version. All of these are checked
        /// before any field is assigned, so a rejected string leaves the object unchanged.
        /// Characters that fail to decode are logged and read as zero or false, and the parse still
        /// returns true.
        /// </summary>
        public bool ParseAvatarText(string _text) {
            if (null == _text) {
                Log2.LogStep("No avatar text.");
                return(false);
            }
            if (StringUtil.IsEmpty(_text)) {
                Log2.LogNoteK(null);
                return(false);
            }

            // si skips the version letter just below, so the first field is read from index 1.
            int si = 0;
            int version;
            if (_text[0] == 'A') {
                version = 1;
            } else if (_text[0] == 'B') {
                version = 2;
            } else {
                Log2.LogStep("Bad version: " + _text[0].ToString());
                return(false);
            }
            si++;

            // The length is checked before decoding, so on accepted input the decoders never reach
            // their own end-of-string guards.
            if (version == 1 && _text.Length != V1Length) {
                Log2.LogStep("Length (v1) is: " + _text.Length.ToString());
                return(false);
            }
            if (version == 2 && _text.Length != V2Length) {
                Log2.LogStep("Length (v2) is: " + _text.Length.ToString());
                return(false);
            }

            this.Version = version;
            this.Face = DecodeFloat(_text, ref si);
            this.SkinIndex = DecodeInt(_text, ref si);
            this.EyeSize = DecodeFloat(_text, ref si);
            this.NoseSize = DecodeFloat(_text, ref si);
            this.HairStyle = DecodeInt(_text, ref si);
            this.HairColourIndex = DecodeInt(_text, ref si);
            this.PrimaryColour = DecodeColour(_text, ref si);
            this.SecondaryColour = DecodeColour(_text, ref si);
            this.MouthSize = DecodeFloat(_text, ref si);
            this.EyebrowStyle = DecodeInt(_text, ref si);
            this.ChinSize = DecodeFloat(_text, ref si);
            this.BackgroundCode = DecodeCode(_text, ref si);
            this.EarSize = DecodeFloat(_text, ref si);
            this.CheekSize = DecodeFloat(_text, ref si);
            this.Expression = DecodeWide(_text, ref si);
            this.HasGlasses = DecodeBool(_text, ref si);
            this.ShirtStyle = DecodeInt(_text, ref si);
            this.ShirtPattern = DecodeInt(_text, ref si);
            this.LipWidth = DecodeFloat(_text, ref si);
            this.LipHeight = DecodeFloat(_text, ref si);
            this.EyeStyle = DecodeInt(_text, ref si);
            this.EyeOpenness = DecodeFloat(_text, ref si);
            this.EyeTilt = DecodeFloat(_text, ref si);
            this.EyeSpacing = DecodeFloat(_text, ref si);
            this.TopStyle = DecodeInt(_text, ref si);
            this.GlassesStyle = DecodeInt(_text, ref si);
            this.ShirtColourIndex = DecodeInt(_text, ref si);
            this.ArmLength = DecodeFloat(_text, ref si);
            this.LegLength = DecodeFloat(_text, ref si);
            this.BootStyle = DecodeInt(_text, ref si);
            this.HandSize = DecodeFloat(_text, ref si);
            this.FootSize = DecodeFloat(_text, ref si);
            this.HatStyle = DecodeInt(_text, ref si);
            this.HatSize = DecodeFloat(_text, ref si);
            this.ShoeSize = DecodeFloat(_text, ref si);
            this.BeltSize = DecodeFloat(_text, ref si);
            this.AccentStyle = DecodeInt(_text, ref si);
            this.AccentSize = DecodeFloat(_text, ref si);
            this.ScarfSize = DecodeFloat(_text, ref si);
            this.CollarSize = DecodeFloat(_text, ref si);
            this.CuffSize = DecodeFloat(_text, ref si);
            this.PatternStyle = DecodeInt(_text, ref si);
            this.PaletteIndex = DecodeInt(_text, ref si);
            this.StripeSize = DecodeFloat(_text, ref si);
            this.StripeWidth = DecodeFloat(_text, ref si);

            // After the shared fields, si is 54. EncodeInt writes '?' for an out-of-range
            // DetailStyle, and a '?' at this position makes the parser skip the four detail and
            // mark characters and treat the text as version 1.
            if (version >= 2 && si < _text.Length - 4 && _text[si] == '?') {
                Log2.LogStep(string.Format("Version is {0} but chars are not set. Setting to V1.", version));
                si += 4;
                version = 1;
            } else if (version >= 2) {
                this.DetailStyle = DecodeInt(_text, ref si);
                this.DetailAmount = DecodeFloat(_text, ref si);
                this.MarkStyle = DecodeInt(_text, ref si);
                this.MarkAmount = DecodeFloat(_text, ref si);
            }

            // Version 1 input, including version 2 text treated as version 1, is upgraded: Version
            // becomes 2 and the detail and mark fields get the same defaults the constructor uses.
            if (version < 2) {
                if (version == 1) {
                    this.Version = 2;
                    this.DetailStyle = 0;
                    this.DetailAmount = 0.5f;
                    this.MarkStyle = 0;
                    this.MarkAmount = 0.5f;
                } else {
                    Log2.LogStep(string.Format("Conversion from V{0} to V{1} is not supported.", version, 2));
                }
            }

            return(true);
        }

        /// <summary>
        /// Maps 0..2 to one letter at a resolution of 1/25. Values below 1 map to 'a' plus
        /// floor(value * 25), and values from 1 to 2 map to 'A' plus floor((value - 1) * 25). For
        /// example, 0.5 gives floor(12.5) = 12, which is 'm', and DecodeFloat reads that back as
        /// 0.48. A value of 1 gives 'A', 2 gives 'Z', and values outside 0..2 give '?'.
        /// </summary>
        private static char EncodeFloat(float _no) {
            if (_no < 0f || _no > 2f) {
                Log2.LogStep("Bad value: " + _no.ToString());
                return('?');
            }

            if (_no < 1f) {
                return((char)(MathUtil.FloorToInt(_no * 25f) + 'a'));
            }

            return((char)(MathUtil.FloorToInt((_no - 1f) * 25f) + 'A'));
        }

        /// <summary>
        /// Maps 0..24 to 'a'..'y' and 25..50 to 'A'..'Z'. For example, 7 gives 'h' and 30 gives
        /// 'F'. Values outside 0..50 give '?'.
        /// </summary>
        private static char EncodeInt(int _no) {
            if (_no < 0 || _no > 50) {
                Log2.LogStep("Bad value: " + _no.ToString());
                return('?');
            }

            if (_no < 25) {
                return((char)(_no + 'a'));
            }

            return((char)(_no - 25 + 'A'));
        }

        private static char EncodeBool(bool _no) {
            if (_no) {
                return('Y');
            }

            return('N');
        }

        /// <summary>
        /// Splits the value into a base-50 pair and writes each part with EncodeInt. For example,
        /// 77 becomes high 1 and low 27, written as 'b' then 'C'. Values of 2550 or more push the
        /// high part past 50, so it is written as '?'.
        /// </summary>
        private static string EncodeWide(int _no) {
            int high = _no / 50;
            int low = _no - high * 50;
            return(EncodeInt(high).ToString() + EncodeInt(low).ToString());
        }

        /// <summary>
        /// Writes three characters, one for each channel in R, G, Blue order, each through
        /// EncodeFloat. Only channel values within 0..2 avoid a '?'.
        /// </summary>
        private static string EncodeColour(Engine.ColourRGB _colour) {
            return(EncodeFloat(_colour.R).ToString() + EncodeFloat(_colour.G).ToString() + EncodeFloat(_colour.Blue).ToString());
        }

        private static string EncodeCode(ScreenId _code) {
            return(_code.ToString());
        }

        /// <summary>
        /// Reverses EncodeFloat: 'a'..'z' give (ch - 'a') / 25, and 'A'..'Z' give 1 + (ch - 'A') /
        /// 25. The cursor moves before the character is checked, so a bad character such as '?'
        /// reads as 0 and the fields after it stay aligned.
        /// </summary>
        private static float DecodeFloat(string _s, ref int _si) {
            if (null == _s || _si < 0 || _si >= _s.Length) {
                Log2.LogNoteD(null);
                return(0f);
            }
            char ch = _s[_si++];
            if (ch >= 'a' && ch <= 'z') {
                return((ch - 'a') / 25f);
            }
            if (ch >= 'A' && ch <= 'Z') {
                return((ch - 'A') / 25f + 1f);
            }
            Log2.LogStep("Bad char: " + ch.ToString());
            return(0f);
        }

        /// <summary>
        /// Lowercase letters give 0..25 and uppercase letters give 25..50, so 'F' reads as 30. As
        /// in DecodeFloat, a bad character still uses up its position and yields 0.
        /// </summary>
        private static int DecodeInt(string _s, ref int _si) {
            if (null == _s || _si < 0 || _si >= _s.Length) {
                Log2.LogNoteD(null);
                return(0);
            }
            char ch = _s[_si++];
            if (ch >= 'a' && ch <= 'z') {
                return(ch - 'a');
            }
            if (ch >= 'A' && ch <= 'Z') {
                return(ch - 'A' + 25);
            }
            Log2.LogStep("Bad char: " + ch.ToString());
            return(0);
        }

        private static bool DecodeBool(string _s, ref int _si) {
            if (null == _s || _si < 0 || _si >= _s.Length) {
                Log2.LogNoteD(null);
                return(false);
            }
            char ch = _s[_si++];
            if (ch == 'Y') {
                return(true);
            }
            if (ch == 'N') {
                return(false);
            }
            Log2.LogStep("Bad char: " + ch.ToString());
            return(false);
        }

        /// <summary>
        /// Needs two characters left. It rebuilds the value as high * 50 + low, so "bC" gives 1 *
        /// 50 + 27 = 77.
        /// </summary>
        private static int DecodeWide(string _s, ref int _si) {
            if (null == _s || _si < 0 || _si >= _s.Length - 1) {
                Log2.LogNoteD(null);
                return(0);
            }
            int high = DecodeInt(_s, ref _si);
            int low = DecodeInt(_s, ref _si);
            return(high * 50 + low);
        }

        /// <summary>
        /// Needs three characters left. Otherwise it returns black and does not move the cursor.
        /// </summary>
        private static Engine.ColourRGB DecodeColour(string _s, ref int _si) {
            if (null == _s || _si < 0 || _si >= _s.Length - 2) {
                Log2.LogNoteD(null);
                return(Engine.Colour.Black);
            }
            float r = DecodeFloat(_s, ref _si);
            float g = DecodeFloat(_s, ref _si);
            float b = DecodeFloat(_s, ref _si);
            return(new Engine.ColourRGB(r, g, b));
        }

        /// <summary>
        /// Takes the next four characters as they are, with no check on the letters, and builds a
        /// ScreenId from them. With fewer than four characters left, it returns a zero id and
        /// leaves the cursor where it was.
        /// </summary>
        private static ScreenId DecodeCode(string _s, ref int _si) {
            if (null == _s || _si < 0 || _si >= _s.Length - 3) {
                Log2.LogNoteD(null);
                return((ScreenId)0u);
            }
            string code = _s.Substring(_si, 4);
            _si = _si + 4;
            return(new ScreenId(code));
        }

        /// <summary>
        /// Pairs a colour parsed from a hex string with a ScreenId built from a code string. bUB
        /// and bUb return the same two fields. Backgrounds is built with the string constructor.
        /// </summary>
        public struct SkinTone {
            public Engine.ColourRGB Colour;
            public ScreenId Code;
            public Engine.ColourRGB bUB => Colour;
            public ScreenId bUb => Code;

            public SkinTone(Engine.ColourRGB _colour, ScreenId _code) {
                this.Colour = _colour;
                this.Code = _code;
            }

            public SkinTone(string _colour, string _code) {
                this.Colour = new Engine.ColourRGB(_colour);
                this.Code = new ScreenId(_code);
            }
        }
    }
}
