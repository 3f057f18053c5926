/*
 * Loads the card element images, works out the grid offsets used to cut card pieces from them, and
 * builds four tinted copies of the card base and suit sheets. BuildCardImage drives the process:
 * it calls LoadElement for each element index, LoadElement calls LoadElementTexture, and
 * LoadElementTexture uses ResolveElementFile to find the file on disk and its format. After
 * loading, BuildCardImage derives cell sizes from elements 2 and 3, fills quadrantX/Y and partX/Y,
 * and then calls ComposeSides, which uses TintImage to colour each copy. All of these methods
 * share the Elements array. Its PageIndex and PageCount hold each element's width and height after
 * loading and, for some elements, the size of one grid cell after BuildCardImage. GetElementPath
 * and GetElementDirectory reuse the same file lookup for callers outside the build.
 */
namespace CardsCore {
    using System;
    using App.Core;
    using App.Widgets;
    using Engine;
    using Utilities;

    public partial class Cards {
        /// <summary>
        /// Returns 1 when every element loaded or was replaced by a blank image, 0 when at least
        /// one blank image could not be created, and -1 when the elements are not ready or
        /// ComposeSides fails. Each call reloads every element through LoadElement, which clears
        /// old data first, so the in-place metallic change at the end does not build up over
        /// repeated calls.
        /// </summary>
        public sbyte BuildCardImage() {
            if(!this.ElementsReady) {
                Log2.LogStep("Error - Call Cards::Init() first");
                return(-1);
            }

            sbyte Yy = 1;

            // Failures of elements 5, 6, 7 and 9 get no replacement. Every other failed element
            // gets a blank image of TextureWidth by TextureHeight, so the later steps still have
            // pixels to read.
            for(int i=0; i < 11; i++) {
                if(!this.LoadElement(i)) {
                    if(i!=9) { // File could initially be empty - caller will handle.
                        if(i!=5 && i!=6 && i!=7) { // Empty PART and DIR paths are valid.
                            Log2.LogStep("Could not create element part "+i.ToString() + " - creating empty data");
                            CardElement Yz = this.Elements[i];
                            if(Yz.ExtraData.Pixels==null) {
                                Yz.ExtraData.Clear();
                            }
                            // The fill colour is white with zero alpha, so a blank element draws
                            // as fully transparent.
                            if(!Yz.ExtraData.Create(this.TextureWidth, this.TextureHeight, HandLimit, new ColourRGBA(1.0f,1.0f,1.0f,0f))) {
                                Log2.LogStep("Could not create empty tga data (part " + i.ToString() + ")");
                                Yy = 0;
                            }
                            else {
                                // A blank element records its full size and is marked loaded just
                                // like a file-backed one, so ComposeSides and the metallic step
                                // accept it.
                                Yz.PageIndex = Yz.ExtraData.Width;
                                Yz.PageCount = Yz.ExtraData.Height;
                                Yz.IsLoaded = true;
                            }
                        }
                    }
                }
            }

            // Cell sizes must be set before the offset loops below, which read PageIndex and
            // PageCount of elements 2 and 3. Elements 2, 5, 6 and 7 are split into a 2 by 2 grid
            // and element 3 into a 4 by 4 grid. For a 512 by 256 element 2, one cell is 256 by
            // 128, and integer division drops any odd pixel.
            CardElement ca = this.Elements[2];
            ca.PageIndex = ca.ExtraData.Width/2;
            ca.PageCount = ca.ExtraData.Height/2;

            CardElement cc = this.Elements[3];
            cc.PageIndex = cc.ExtraData.Width/4;
            cc.PageCount = cc.ExtraData.Height/4;

            CardElement cb = this.Elements[7];
            cb.PageIndex = cb.ExtraData.Width/2;
            cb.PageCount = cb.ExtraData.Height/2;

            CardElement cb2 = this.Elements[6];
            cb2.PageIndex = cb2.ExtraData.Width/2;
            cb2.PageCount = cb2.ExtraData.Height/2;

            CardElement cb3 = this.Elements[5];
            cb3.PageIndex = cb3.ExtraData.Width/2;
            cb3.PageCount = cb3.ExtraData.Height/2;

            // quadrantX and quadrantY hold the top-left corner of each cell of element 2, going
            // clockwise: 0 at (0,0), 1 top-right, 2 bottom-right and 3 bottom-left. With cells of
            // 256 by 128, quadrant 2 starts at (256,128).
            CardElement ca2 = this.Elements[2];
            for(int i=0; i < 4; i++) {
                int x = 0;
                int y = 0;
                if(i==0) {
                    x = 0;
                    y = 0;
                }
                if(i==1) {
                    x = ca2.PageIndex;
                    y = 0;
                }

                if(i==3) {
                    x = 0;
                    y = ca2.PageCount;
                }
                if(i==2) {
                    x = ca2.PageIndex;
                    y = ca2.PageCount;
                }
                this.quadrantX[i] = x;
                this.quadrantY[i] = y;
            }

            // partX and partY hold the top-left corner of a cell of element 3 for indices 1 to
            // MaxPartIndex, and index 0 is never written. Indices 2-5 take row 0, 6-9 row 1, and
            // 10 up to MaxPartIndex row 2, while index 1 falls to row 3. For columns, 1, 2, 6 and
            // 10 take column 0; 3, 7 and 11 take column 1; 4, 8 and 12 take column 2; any other
            // index takes column 3. With 100 by 100 cells, index 7 starts at (100,100) and index 1
            // at (0,300).
            CardElement cc2 = this.Elements[3];
            for(int i=1; i <= MaxPartIndex; i++) {
                int X, Y;
                if(i >= 2 && i <=5) {
                    Y = 0;
                }
                else if(i >=6 && i <=9) {
                    Y = cc2.PageCount;
                }
                else if(i >=10 && i <= MaxPartIndex) {
                    Y = cc2.PageCount*2;
                }
                else {
                    Y = cc2.PageCount*3;
                }

                if(i==2 || i==6 || i==10 || i==1) {
                    X = 0;
                }
                else if(i==3 || i==7 || i==11) {
                    X = cc2.PageIndex;
                }
                else if(i==4 || i==8 || i==12) {
                    X = cc2.PageIndex*2;
                }
                else {
                    X = cc2.PageIndex*3;
                }
                this.partX[i] = X;
                this.partY[i] = Y;
            }

            // ComposeSides needs elements 2 and 3 loaded. If it fails, the build ends with -1
            // before the metallic step.
            if(!this.ComposeSides()) {
                return(-1);
            }

            // METALLIC MODIFIER
            CardElement cb4 = Elements[1];

            // Element 1 is changed only when borders are shown and it has pixels. Each pixel
            // becomes its darkest channel scaled by MetallicColour, so a pixel (200,150,90) with
            // MetallicColour (1.0,0.8,0.5) becomes (90,72,45). Alpha is left as it was.
            if(this.Options.ShowBorder && cb4.IsLoaded && cb4.ExtraData.Pixels!=null) {
                for(int x=0; x < cb4.ExtraData.Width; x++) {
                    for(int y=0; y < cb4.ExtraData.Height; y++) {
                        // Pixels are stored row by row, so (x,y) sits at y*Width+x. The ref makes
                        // the change land in the element's own buffer.
                        ref ColourBase.Pixel colP = ref cb4.ExtraData.Pixels[(y*cb4.ExtraData.Width) + x];
                        byte dest = colP.R;
                        if(colP.G < dest) {
                            dest = colP.G;
                        }
                        if(colP.B < dest) {
                            dest = colP.B;
                        }
                        int R = (int)((float)dest*this.Options.MetallicColour.R);
                        int G = (int)((float)dest*this.Options.MetallicColour.G);
                        int B = (int)((float)dest*this.Options.MetallicColour.B);
                        colP.R = (byte)R;
                        colP.G = (byte)G;
                        colP.B = (byte)B;
                    }
                }
            }

            return(Yy);
        }

        /// <summary>
        /// Builds four copies of element 2 into BaseColours and four of element 3 into SuitColours,
        /// one pair per index 0 to 3, and tints each pair with that index's colour. Returns false
        /// when either element is not loaded or any Create fails; copies made before the failure
        /// stay in place.
        /// </summary>
        public bool ComposeSides() {
            CardElement CD = this.Elements[2];
            CardElement Cg = this.Elements[3];

            if(!CD.IsLoaded || CD.ExtraData.Pixels==null || !Cg.IsLoaded || Cg.ExtraData.Pixels==null) {
                Log2.LogStep("Elements not ok");
                return(false);
            }
            
            ColourBase CC = CD.ExtraData;
            ColourBase Ch = Cg.ExtraData;

            // Each copy starts black and opaque from Create, and the element's pixels are then
            // copied over it at the same size.
            for(int i=0;i < 4; i++) {
                if(!this.BaseColours[i].Create(CC.Width, CC.Height, HandLimit, new ColourRGBA(0f,0f,0f, 1.0f))) {
                    return(false);
                }

                for(int v=0; v < CC.Height; v++) {
                    for(int u=0; u < CC.Width; u++) {
                        this.BaseColours[i].Pixels[(v*CC.Width)+u] = CC.Pixels[(v*CC.Width)+u];
                    }
                }

                if(!this.SuitColours[i].Create(Ch.Width, Ch.Height, HandLimit, new ColourRGBA(0f,0f,0f, 1.0f))) {
                    return(false);
                }

                for(int v=0; v < Ch.Height; v++) {
                    for(int u=0; u < Ch.Width; u++) {
                        this.SuitColours[i].Pixels[(v*Ch.Width)+u] = Ch.Pixels[(v*Ch.Width)+u];
                    }
                }

                // As the branches are written, index 0 takes HeartsColour and 1 takes
                // DiamondsColour. Index 2 takes ClubsColour and index 3 SpadesColour, falling back
                // to HeartsColour and DiamondsColour when UseFourSuitColours is false.
                ColourRGB cAB = Colour.Black;

                // The indices follow the suit order: 0 hearts, 1 spades, 2 diamonds and 3 clubs, coloured
                // by HeartsColour, DiamondsColour, ClubsColour and SpadesColour (the settings file's
                // MCG_HEARTS_COL, MCG_SPADES_COL, MCG_DIAMONDS_COL, MCG_CLUBS_COL). Without four suit
                // colours, 2 reuses the hearts colour and 3 the spades colour.
                if(i==0 || (i==2 && !this.UseFourSuitColours())) {
                    cAB = this.Options.HeartsColour;
                }
                else if(i==2) {
                    cAB = this.Options.ClubsColour;
                }
                else if(i==1 || (i==3 && !this.UseFourSuitColours())) {
                    cAB = this.Options.DiamondsColour;
                }
                else if(i==3) {
                    cAB = this.Options.SpadesColour;
                }

                // When highlighted, the base copies keep the element's own colours and only the
                // suit copies are tinted.
                if(!this.Options.IsHighlighted) {
                    this.TintImage(cAB, CC, ref this.BaseColours[i]);
                }

                // TintImage reads the original element data rather than the copy, so a tint never
                // stacks on an earlier one.
                this.TintImage(cAB, Ch, ref this.SuitColours[i]);
            }

            return(true);
        }

        /// <summary>
        /// Writes a tinted version of origData into the destination image: dark pixels take the
        /// colour col and white pixels stay white. Both images must be non-null and match in width,
        /// height and depth; otherwise it logs and returns false without writing anything.
        /// </summary>
        public bool TintImage(in ColourRGB col, in ColourBase origData, ref ColourBase an) {
            if(origData==null || an==null) {
                Log2.LogNoteR(null);
                return(false);
            }

            if(an.Width != origData.Width || an.Height != origData.Height || an.Depth != origData.Depth) {
                Log2.LogNoteD(null);
                return(false);
            }

            // The pixels are first copied across, and the loop below then overwrites every channel
            // of each pixel.
            for(int i=0; i < origData.Height; i++) {
                for(int j=0; j < origData.Width; j++) {
                    an.Pixels[(i*origData.Width)+j] = origData.Pixels[(i*origData.Width)+j];
                }
            }

            // Each colour channel is scaled to 0-255, capped at 255 and then inverted, so ch1-ch3
            // hold how much of each channel is taken away at full darkness. For col (1.0,0.2,0.0),
            // ch1-ch3 become 0, 204 and 255.
            int ch1 = (int)(255f*col.R);
            if(ch1 > 255) {
                ch1 = 255;
            }

            int ch2 = (int)(255f*col.G);
            if(ch2 > 255) {
                ch2 = 255;
            }

            int ch3 = (int)(255f*col.B);
            if(ch3 > 255) {
                ch3 = 255;
            }

            ch1 = 255 - ch1;
            ch2 = 255 - ch2;
            ch3 = 255 - ch3;

            for(int i=0; i < origData.Height; i++) {
                for(int j=0; j < origData.Width; j++) {
                    int index = (i*origData.Width)+j;
                    ref ColourBase.Pixel pCC = ref origData.Pixels[index];
                    // The darkest channel, inverted, measures how dark the pixel is: white gives 0
                    // and black gives 255.
                    byte dest = pCC.R;
                    if(pCC.G < pCC.R) {
                        dest = pCC.G;
                    }
                    if(pCC.B < dest) {
                        dest = pCC.B;
                    }
                    dest = (byte)(255-dest);

                    // Output is 255 minus darkness times the inverted channel over 255. With col
                    // (1.0,0.2,0.0), a black pixel gives (255,51,0), which is the colour itself. A
                    // pixel whose darkest channel is 128 has darkness 127 and gives (255,154,128),
                    // and white stays (255,255,255).
                    an.Pixels[index].R = (byte)(255 - (byte)((int)(dest * ch1)/255));
                    an.Pixels[index].G = (byte)(255 - (byte)((int)(dest * ch2)/255));
                    an.Pixels[index].B = (byte)(255 - (byte)((int)(dest * ch3)/255));
                    // Alpha is taken straight from the source pixel, so the tint keeps the
                    // element's transparency.
                    an.Pixels[index].A = (pCC).A;
                }
            }
            return(true);
        }

        /// <summary>
        /// Loads element partNum (0 to 10) and sets PageIndex and PageCount to its width and
        /// height. It returns true with IsLoaded left false in three cases: element 4 when
        /// FontIndex is 0, elements 5, 6 and 7 with an empty path, and element 9 when its file
        /// cannot be loaded. Earlier data is cleared first, so a failed reload leaves the element
        /// empty rather than stale.
        /// </summary>
        public bool LoadElement(int partNum) {

            if(partNum < 0 || partNum >= 11) {
                return(false);
            }

            CardElement pF1 = this.Elements[partNum];

            if(pF1.IsLoaded) {
                pF1.ExtraData.Clear();
                pF1.PageIndex = 0;
                pF1.PageCount = 0;
                pF1.IsLoaded = false;
            }

            if(partNum==4 && this.Options.FontIndex==0) {
                return(true);
            }

            if(StringUtil.IsEmpty(pF1.PrimaryFileName)) {
                if(partNum==5 || partNum==6 || partNum==7) { // Empty PART and DIR paths are valid.
                    return(true);
                }
            }
            if(!this.LoadElementTexture(partNum)) {
                if(partNum==9) { // This file is optional :( It may not exist.
                    return(true);
                }

                Log2.LogStep("Could not load element "+partNum.ToString() + " ("+pF1.PrimaryFileName+").");
                return(false);
            }

            // Even a successful load is rejected if it left no pixels or a zero size. The data is
            // then cleared so the element stays unloaded.
            if(pF1.ExtraData.Pixels==null || pF1.ExtraData.Width <= 0 || pF1.ExtraData.Height <= 0) {
                Log2.LogStep("Invalid tga data");
                pF1.ExtraData.Clear();
                pF1.PageIndex = 0;
                pF1.PageCount = 0;
                return(false);
            }

            pF1.PageIndex = pF1.ExtraData.Width;
            pF1.PageCount = pF1.ExtraData.Height;
            pF1.IsLoaded = true;
            return(true);
        }

        /// <summary>
        /// Fills the element's ExtraData from its file and records the format in Flags: 1 for TGA,
        /// 2 for PNG and 0 for the rest. TGA files are read directly, while other formats go
        /// through a temporary Texture whose pixels are copied into ExtraData. Returns false on an
        /// empty path (logged for all elements but 9), an unresolved file, an unknown format, or
        /// any load or copy failure.
        /// </summary>
        public bool LoadElementTexture(int partNum) {
            if(partNum < 0 || partNum >= 11) {
                return(false);
            }

            CardElement pF1 = this.Elements[partNum];
            if(StringUtil.IsEmpty(pF1.PrimaryFileName)) {
                // The 'Jumbed Overlay' is optional :(
                if(partNum!=9) {
                    Log2.LogStep("Invalid fileName in element " + partNum.ToString());
                }
                return(false);
            }

            string partFN;
            Texture.TextureFormat EXT;

            partFN = this.ResolveElementFile(pF1.PrimaryFileName, pF1.AltFileName, false, out EXT);
            if(partFN == null) {
                Log2.LogStep("Could not load element " + partNum.ToString() + " <" + pF1.PrimaryFileName + ">");
                return(false);
            }
            if(EXT == Texture.TextureFormat.Unknown) {
                Log2.LogStep("Unknown extension in file: " + pF1.PrimaryFileName);
                return(false);
            }

            pF1.Flags = 0;

            if(EXT == Texture.TextureFormat.Tga) {
                pF1.Flags = 1;
                if(!pF1.ExtraData.LoadTga(partFN, true)) {
                    return(false);
                }

                // Scale it based on the user preference scaling.
                float explode = 1.0f;
                // BorderWidth scales TGA elements when it is above zero, and otherwise the factor
                // is 1.0. Element 0 is never scaled.
                if(this.Options.BorderWidth > 0f) {
                    explode = this.Options.BorderWidth;
                }
                if(partNum!=0) {
                    pF1.ExtraData.ApplyScaling(explode);
                }
                return(true);
            }

            // Element 0 uses the Background pass and the others the Standard pass, except that PNG
            // always uses the Alpha pass, even for element 0. GIF files replace pixels on copy
            // instead of blending, and they load with the Linear pass below.
            Texture.RenderPass FILTERMODE = Texture.RenderPass.Standard;
            ColourBase.TgaBlendMode BLENDMODE = ColourBase.TgaBlendMode.Blend;

            if(partNum==0) {
                FILTERMODE = Texture.RenderPass.Background;
            }
            if(EXT == Texture.TextureFormat.Png) {
                pF1.Flags = 2;
                FILTERMODE = Texture.RenderPass.Alpha;
            }
            if(EXT == Texture.TextureFormat.Gif) {
                pF1.Flags = 0;
                BLENDMODE = ColourBase.TgaBlendMode.Replace;
            }

            bool Yy;
            // The Texture only serves to decode the file; it is released once its pixels are in
            // ExtraData or when Create or the copy fails.
            Texture C1h = new Texture(this.GameProgram, null, false);

            // GIF is a GIF :((
            if(EXT == Texture.TextureFormat.Gif) {
                Yy = C1h.Load(partFN, false, Texture.RenderPass.Linear);
            }
            else {
                Yy = C1h.Load(partFN, true, FILTERMODE);
            }

            if(!Yy) {
                Log2.LogStep("Could not load element texture <"+partFN+">");
                return(false);
            }

            if(!C1h.IsReady()) {
                Log2.LogStep("Could not load element texture <"+partFN+">");
                return(false);
            }

            if(!pF1.ExtraData.Create(C1h.GetWidth(), C1h.GetHeight(), HandLimit)) {
                C1h.Release();
                Log2.LogStep("Could not create tga data <"+partFN+">");
                return(false);
            }

            // The whole texture is copied from the origin into ExtraData, which was created at the
            // texture's own size just above.
            if(!pF1.ExtraData.CopyFrom(0, 0, C1h.GetWidth(), C1h.GetHeight(), C1h, 0, 0, pF1.ExtraData.Width, pF1.ExtraData.Height, false, false, BLENDMODE, 0f)) {
                C1h.Release();
                Log2.LogStep("Could not fill tga data <"+partFN+">");
                return(false);
            }
            C1h.Release();

            // Apply the user preference scaling.
            if(partNum!=0 && EXT != Texture.TextureFormat.Png && EXT != Texture.TextureFormat.Gif) {
                pF1.ExtraData.ApplyScaling();
            }


            return(true);
        }

        /// <summary>
        /// Finds the file for a base name and returns its full name with its format in EXT, or null
        /// with EXT set to Unknown. With no extension given, it logs a critical note and tries jpg,
        /// png, tga, bmp and gif in that order, each in lower case, capitalised and upper case, and
        /// the first name that exists wins. For example, with back.png and back.tga both present,
        /// base name back returns back.png. int_verbose only adds a log line when nothing is found.
        /// </summary>
        private string ResolveElementFile(string int_FN, string int_FN_Ext, bool int_verbose, out Texture.TextureFormat EXT) {
            if(StringUtil.IsEmpty(int_FN)) {
                EXT = Texture.TextureFormat.Unknown;
                return(null);
            }

            if(!StringUtil.HasText(int_FN_Ext)) {
                Log2.LogCritical("No extension specified (" + int_FN + ").");

                string U1c = int_FN + ".jpg";
                if(FileStore.Exists(U1c, false)) {
                    EXT = Texture.TextureFormat.Jpg;
                    return(U1c);
                }

                U1c = int_FN + ".Jpg";
                if(FileStore.Exists(U1c, false)) {
                    EXT = Texture.TextureFormat.Jpg;
                    return(U1c);
                }

                U1c = int_FN + ".JPG";
                if(FileStore.Exists(U1c, false)) {
                    EXT = Texture.TextureFormat.Jpg;
                    return(U1c);
                }

                U1c = int_FN + ".png";
                if(FileStore.Exists(U1c, false)) {
                    EXT = Texture.TextureFormat.Png;
                    return(U1c);
                }

                U1c = int_FN + ".Png";
                if(FileStore.Exists(U1c, false)) {
                    EXT = Texture.TextureFormat.Png;
                    return(U1c);
                }

                U1c = int_FN + ".PNG";
                if(FileStore.Exists(U1c, false)) {
                    EXT = Texture.TextureFormat.Png;
                    return(U1c);
                }

                U1c = int_FN + ".tga";
                if(FileStore.Exists(U1c, false)) {
                    EXT = Texture.TextureFormat.Tga;
                    return(U1c);
                }

                U1c = int_FN + ".Tga";
                if(FileStore.Exists(U1c, false)) {
                    EXT = Texture.TextureFormat.Tga;
                    return(U1c);
                }

                U1c = int_FN + ".TGA";
                if(FileStore.Exists(U1c, false)) {
                    EXT = Texture.TextureFormat.Tga;
                    return(U1c);
                }

                U1c = int_FN + ".bmp";
                if(FileStore.Exists(U1c, false)) {
                    EXT = Texture.TextureFormat.Bmp;
                    return(U1c);
                }

                U1c = int_FN + ".Bmp";
                if(FileStore.Exists(U1c, false)) {
                    EXT = Texture.TextureFormat.Bmp;
                    return(U1c);
                }

                U1c = int_FN + ".BMP";
                if(FileStore.Exists(U1c, false)) {
                    EXT = Texture.TextureFormat.Bmp;
                    return(U1c);
                }

                U1c = int_FN + ".gif";
                if(FileStore.Exists(U1c, false)) {
                    EXT = Texture.TextureFormat.Gif;
                    return(U1c);
                }

                U1c = int_FN + ".Gif";
                if(FileStore.Exists(U1c, false)) {
                    EXT = Texture.TextureFormat.Gif;
                    return(U1c);
                }

                U1c = int_FN + ".GIF";
                if(FileStore.Exists(U1c, false)) {
                    EXT = Texture.TextureFormat.Gif;
                    return(U1c);
                }

                if(int_verbose) {
                    Log2.LogStep("No part fileName found for: " + int_FN);
                }
                EXT = Texture.TextureFormat.Unknown;
                return(null);
            }
            else {
                // We have an extension.
                string int_FN2 = int_FN+"."+int_FN_Ext;
                if(FileStore.Exists(int_FN2, false)) {
                    if(StringUtil.EqualsNoCase(int_FN_Ext, "jpg")) {
                        EXT = Texture.TextureFormat.Jpg;
                    }
                    else if(StringUtil.EqualsNoCase(int_FN_Ext, "png")) {
                        EXT = Texture.TextureFormat.Png;
                    }
                    else if(StringUtil.EqualsNoCase(int_FN_Ext, "tga")) {
                        EXT = Texture.TextureFormat.Tga;
                    }
                    else if(StringUtil.EqualsNoCase(int_FN_Ext, "bmp")) {
                        EXT = Texture.TextureFormat.Bmp;
                    }
                    else if(StringUtil.EqualsNoCase(int_FN_Ext, "gif")) {
                        EXT = Texture.TextureFormat.Gif;
                    }
                    else {
                        Log2.LogStep("Unexpected ext: " + int_FN_Ext);
                        EXT = Texture.TextureFormat.Unknown;
                        return(null);
                    }
                    return(int_FN2);
                }
                if(int_verbose) {
                    Log2.LogStep("Part does not exist for: " + int_FN2);
                }
                EXT = Texture.TextureFormat.Unknown;
                return(null);
            }
        }

        /// <summary>
        /// Returns the directory part of element 5's path, or null with a log line when that path
        /// is empty.
        /// </summary>
        public string GetElementDirectory() {
            CardElement pE = this.Elements[5];
            if(StringUtil.IsEmpty(pE.PrimaryFileName)) {
                Log2.LogStep("No fileName.");
                return(null);
            }
            return(System.IO.Path.GetDirectoryName(pE.PrimaryFileName));
        }

        /// <summary>
        /// Resolves the file for element partNum and, unless nameOnly is set, loads it into the
        /// caller's texture. nameOnly must come with a null texture and a full load with a non-null
        /// one; otherwise it logs and returns null. An empty path for element 5, 6 or 7 gives an
        /// empty string rather than null, which lets callers tell an unset optional path from a
        /// failure.
        /// </summary>
        public string GetElementPath(int partNum, Texture texture, bool nameOnly) {
            if(partNum < 0 || partNum >= 11) {
                Log2.LogStep("Invalid element num " + partNum.ToString());
                return(null);
            }

            CardElement pE = this.Elements[partNum];
            if(StringUtil.IsEmpty(pE.PrimaryFileName)) {
                if(partNum==5 || partNum==6 || partNum==7) {
                    return("");
                }
                Log2.LogStep("Invalid fileName in element " + partNum.ToString());
                return(null);
            }

            if((!nameOnly && texture == null) || (nameOnly && texture!=null)) {
                Log2.LogStep("Parameters Error");
                return(null);
            }

            string partFN;
            Texture.TextureFormat EXT;

            partFN = this.ResolveElementFile(pE.PrimaryFileName, pE.AltFileName, false, out EXT);
            if(partFN == null) {
                Log2.LogStep("Could not load element " + partNum.ToString() + " <"+pE.PrimaryFileName+">");
                return(null);
            }

            if(nameOnly) {
                return(partFN); // just return the name
            }

            bool wasValid;
            // PNG and TGA load with the Alpha pass and the true flag. Every other format loads
            // with the Linear pass and false, as GIF does in LoadElementTexture.
            if(EXT == Texture.TextureFormat.Png || EXT == Texture.TextureFormat.Tga) {
                wasValid = texture.Load(partFN, true, Texture.RenderPass.Alpha);
            }
            else {
                wasValid = texture.Load(partFN, false, Texture.RenderPass.Linear);
            }

            // The texture stays with the caller in both outcomes; only the resolved name or null
            // is returned.
            if(!wasValid) {
                return(null);
            }

            return(partFN);
        }
    }
}
