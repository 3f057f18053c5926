/*
 * Composes card images by layering Elements onto an RGBA canvas in a fixed order: base layers
 * first, then icons, face art, pips, corner marks and bonus marks for ranked cards, or dedicated
 * layers for rank 0 and -1. An optional blur and an A call with a .tga path follow. Placement
 * reads shared Options, coordinate stacks and per-suit colour buffers, so these must be filled
 * before DrawCard runs. Render numbers give each suit and rank one slot, suit times RankAceHigh
 * plus rank, and both per-face loading and sheet loading key their state by them. LoadSheet must
 * run before DrawSheetCell, whose coordinates it fills.
 */
using System;
using App.Core;
using App.Widgets;
using Utilities;
using Engine;

namespace CardsCore
{
    public partial class Cards
    {
        /// <summary>
        /// Returns true only when the final buffer's A call with the output path succeeds. Ranks 1
        /// to MaxPartIndex draw a suited card, and rank 0 and rank -1 draw their own full-texture
        /// layers. Any other rank is logged and rejected after the base layers. suit is
        /// range-checked only for positive ranks, so rank 0 and -1 accept any suit value and use it
        /// only in the file name.
        /// </summary>
        public bool DrawCard(int suit, int rank)
        {
            ColourBase canvas = new ColourBase();
            ColourBase scaled = new ColourBase();
            ColourBase scaledTwice = new ColourBase();
            int i;
            CardElement element = null;
            // Margins are 3% of the width and 1% of the height. A 256 by 256 texture gives marginX
            // 7.68, halfMarginX 3.84 and innerWidth 240.64, while marginY is 2.56 and innerHeight
            // 250.88. Most element sizes below are measured in 256ths of innerWidth or
            // innerHeight.
            float marginX = TextureWidth * 0.03f;
            float marginY = TextureHeight * 0.01f;
            float halfMarginX = marginX / 2f;
            float halfMarginY = marginY / 2f;
            float innerWidth = TextureWidth - (marginX * 2f);
            float innerHeight = TextureHeight - (marginY * 2f);
            // A positive Options.BorderWidth serves as the opacity for icons, pips and corners,
            // and it is also the starting opacity for face art and bonus marks. Zero or a negative
            // value keeps full opacity 1.
            float opacity = 1f;
            if (Options.BorderWidth > 0f)
            {
                opacity = Options.BorderWidth;
            }
            // Validation covers positive ranks only: suit must be 0 to 3 and rank 1 to
            // MaxPartIndex. Zero and negative ranks skip this check and are sorted out in the
            // branch that follows canvas preparation.
            if (rank > 0)
            {
                if (suit < 0 || suit >= 4 || rank < 1 || rank > MaxPartIndex)
                {
                    Log2.LogStep(string.Concat(new string[] { "Invalid suit or rank: ", suit.ToString(), ", ", rank.ToString() }));
                    return false;
                }
            }
            // Ranks 11 and up size their face art from PaddingRect. Such cards are refused, before
            // any buffer work, when PaddingRect lacks a positive width and height.
            if (rank >= 11)
            {
                if (Options.PaddingRect.W <= 0.0 || Options.PaddingRect.H <= 0.0)
                {
                    Log2.LogStep("Problem with mcgSettings");
                    return false;
                }
            }
            // topOffset ends up as either 0 or a pixel position derived from the first bonus or
            // corner coordinate. Half of it is later added to the face and pip Y positions, which
            // pushes them down.
            int topOffset = 0;
            // singleBonus marks layouts where only non-mirrored bonus marks are drawn. It holds
            // for LayerOrder 2 always, and for LayerOrder 3 only at ranks 11 and up.
            bool singleBonus = false;
            if (Options.LayerOrder == 2 || (Options.LayerOrder == 3 && rank >= 11))
            {
                singleBonus = true;
            }
            // The offset applies when Layer is at most 1 and either LayerOrder is 0 or singleBonus
            // holds; the next check then drops the case of Layer 0 with LayerOrder 0. So Layer 1
            // with LayerOrder 0 gets an offset, and so does Layer 0 with LayerOrder 2.
            if ((Options.Layer <= 1) && ((Options.LayerOrder == 0) | singleBonus))
            {
                topOffset = 1;
            }
            if ((topOffset != 0) && (Options.Layer == 0) && (Options.LayerOrder == 0))
            {
                topOffset = 0;
            }
            // The placeholder value 1 is replaced by the larger of two candidate positions. A
            // candidate whose layer is switched off stays 0.
            if (topOffset != 0)
            {
                int bonusBottom = 0;
                int cornerBottom = 0;
                if (Options.LayerOrder > 0)
                {
                    // bonusTop subtracts half the size twice from the centre, and adding the size
                    // back leaves bonusBottom near the centre. With innerHeight 250.88 and
                    // MarginRect.H 1, bonusSize is (int)35.28 = 35. If TexV plus MarginRect.Y is
                    // 0.1 on a 256 texture, the centre is 25.6, bonusTop is (int)(25.6 - 17) - 17
                    // = -9 and bonusBottom is 26.
                    int bonusSize = (int)(36f * Options.MarginRect.H * innerHeight / 256f);
                    int bonusTop = ((int)(((BonusStack.Coords[0].TexV + Options.MarginRect.Y) * TextureHeight) - (bonusSize / 2))) - (bonusSize / 2);
                    bonusBottom = bonusSize + bonusTop;
                }
                if (Options.Layer > 0)
                {
                    // The corner size is truncated once before the OuterRect.H scale and again
                    // after it. For example, 35 times 0.5 gives 17. In the next step the minus
                    // cornerSize and plus cornerSize cancel, so cornerBottom is the truncated
                    // centre minus half the size.
                    int cornerSize = (int)(36f * innerHeight / 256f);
                    cornerSize = (int)(cornerSize * Options.OuterRect.H);
                    cornerBottom = ((int)(((CornerStack.Coords[0].TexV + Options.OuterRect.Y) * TextureHeight) - (cornerSize / 2)) - cornerSize) + cornerSize;
                }
                if (bonusBottom > cornerBottom)
                {
                    topOffset = bonusBottom;
                }
                else
                {
                    topOffset = cornerBottom;
                }
            }
            // The canvas starts as TextureWidth by TextureHeight, with HandLimit and white at zero
            // alpha passed to A. When that call returns false, every later drawing step is skipped
            // and the method ends in the failure log.
            bool created = canvas.A(TextureWidth, TextureHeight, HandLimit, new ColourRGBA(1f, 1f, 1f, 0f));
            // Base layers from Elements[0] and then Elements[1] cover the full texture for every
            // rank except -1. An element that is unloaded or has null Pixels is skipped rather
            // than treated as a failure, and only a false result from A clears created.
            // Elements[1] is still tried when Elements[0] was skipped.
            if (created && (rank != -1))
            {
                element = Elements[0];
                if (element.IsLoaded && (element.ExtraData.Pixels != null) && !canvas.A(0, 0, element.PageIndex, element.PageCount, element.ExtraData, 0, 0, TextureWidth, TextureHeight, false, false, ColourBase.TgaBlendMode.BmG, true, 1f, false))
                {
                    created = false;
                }
                else
                {
                    element = Elements[1];
                    if (element.IsLoaded && (element.ExtraData.Pixels != null) && !canvas.A(0, 0, element.PageIndex, element.PageCount, element.ExtraData, 0, 0, TextureWidth, TextureHeight, false, false, ColourBase.TgaBlendMode.Bmf, false, 1f, false))
                    {
                        created = false;
                    }
                }
            }
            if (created)
            {
                if (rank > 0)
                {
                    // Court icons are drawn for ranks 11 to MaxPartIndex when IconAlign is 1, 2 or
                    // 4, using Elements[2] with the suit's BaseColours buffer passed to A. Layer 1
                    // keeps only the first of the two LowBounds coordinates.
                    if ((rank >= 11) && (rank <= MaxPartIndex))
                    {
                        if (((Options.IconAlign == 1) || (Options.IconAlign == 2)) || (Options.IconAlign == 4))
                        {
                            element = Elements[2];
                            if (element.IsLoaded && (element.ExtraData.Pixels != null) && (BaseColours[suit].Pixels != null))
                            {
                                int iconCount = 2;
                                if (Options.Layer == 1)
                                {
                                    iconCount = 1;
                                }
                                for (i = 0; i < iconCount; i++)
                                {
                                    CardTexCoord coord = LowBounds.Coords[i];
                                    int iconWidth = (int)(48f * innerWidth * Options.IconRect.W / 256f);
                                    int iconHeight = (int)(42f * innerHeight * Options.IconRect.H / 256f);
                                    float v = coord.TexV;
                                    // The IconRect offsets are applied at half size and in
                                    // opposite directions. The first icon moves by plus half of
                                    // IconRect.Y and .X and the second by minus half, so the pair
                                    // spreads apart or closes together symmetrically.
                                    if (i == 0)
                                    {
                                        v += Options.IconRect.Y * 0.5f;
                                    }
                                    else
                                    {
                                        v -= Options.IconRect.Y * 0.5f;
                                    }
                                    float u = coord.TexU;
                                    if (i == 0)
                                    {
                                        u += Options.IconRect.X * 0.5f;
                                    }
                                    else
                                    {
                                        u -= Options.IconRect.X * 0.5f;
                                    }
                                    // Texture coordinates map into the texture shrunk by one
                                    // margin and shifted by half a margin, and the icon is then
                                    // centred on that point. For u 0.5 on a 256 texture with a
                                    // 45-pixel icon: 0.5 * 248.32 = 124.16, minus 22, plus 3.84,
                                    // gives x 106.
                                    int x = (int)((u * (TextureWidth - marginX)) - (iconWidth / 2) + halfMarginX);
                                    int y = (int)((v * (TextureHeight - marginY)) - (iconHeight / 2) + halfMarginY);
                                    // The right and bottom clamps run before the left and top
                                    // ones. An icon larger than the canvas therefore ends up
                                    // pinned at 0 rather than at a negative position. The face,
                                    // pip, corner and bonus code clamps in the same order.
                                    if ((x + iconWidth) > canvas.Width)
                                    {
                                        x = canvas.Width - iconWidth;
                                    }
                                    if ((y + iconHeight) > canvas.Height)
                                    {
                                        y = canvas.Height - iconHeight;
                                    }
                                    if (x < 0)
                                    {
                                        x = 0;
                                    }
                                    if (y < 0)
                                    {
                                        y = 0;
                                    }
                                    // TextAlign picks the blend mode: 0 gives BmI, 1 gives Bmh and
                                    // any other value gives Bmf. A positive element.Flags
                                    // overrides all of these with Bmj. The pip and corner steps
                                    // repeat this choice.
                                    ColourBase.TgaBlendMode blend = ColourBase.TgaBlendMode.Bmf;
                                    if (Options.TextAlign == 0)
                                    {
                                        blend = ColourBase.TgaBlendMode.BmI;
                                    }
                                    else if (Options.TextAlign == 1)
                                    {
                                        blend = ColourBase.TgaBlendMode.Bmh;
                                    }
                                    if (element.Flags > 0)
                                    {
                                        blend = ColourBase.TgaBlendMode.Bmj;
                                    }
                                    // With IconAlign 4, mirrored coordinates are skipped.
                                    // Otherwise IsMirrored is passed for both boolean arguments
                                    // that follow the size, as in the pip and corner calls.
                                    if (!coord.IsMirrored || (Options.IconAlign != 4))
                                    {
                                        canvas.A(quadrantX[suit], quadrantY[suit], element.PageIndex, element.PageCount, BaseColours[suit], x, y, iconWidth, iconHeight, coord.IsMirrored, coord.IsMirrored, blend, false, opacity, false);
                                    }
                                }
                            }
                        }
                    }
                    // Face art is chosen per rank from Elements: rank 11 uses index 7, 12 uses
                    // index 6, 13 uses index 5 and 1 uses index 4. Other ranks get no face art,
                    // including any court rank above 13 that MaxPartIndex allows.
                    if ((((rank == 11) || (rank == 12)) || (rank == 13)) || (rank == 1))
                    {
                        int elementIndex;
                        if (rank == 11)
                        {
                            elementIndex = 7;
                        }
                        else if (rank == 12)
                        {
                            elementIndex = 6;
                        }
                        else if (rank == 13)
                        {
                            elementIndex = 5;
                        }
                        else
                        {
                            elementIndex = 4;
                        }
                        element = Elements[elementIndex];
                        if (element.IsLoaded && (element.ExtraData.Pixels != null))
                        {
                            int srcX;
                            int srcY;
                            int faceWidth;
                            int faceHeight;
                            bool drawFace = true;
                            // Both dimensions are derived from innerHeight, scaled by
                            // PaddingRect.W and .H through MathUtil.a, and then capped at the
                            // texture size.
                            faceWidth = MathUtil.a(innerHeight * Options.PaddingRect.W);
                            faceHeight = MathUtil.a(innerHeight * Options.PaddingRect.H);
                            if (faceWidth > TextureWidth)
                            {
                                faceWidth = TextureWidth;
                            }
                            if (faceHeight > TextureHeight)
                            {
                                faceHeight = TextureHeight;
                            }
                            // align starts from RankAlign and selects the layout further down. A
                            // value of 1 draws two stacked halves, 0 draws one full-height copy,
                            // and any other value passes half of srcHeight onto the full face box.
                            sbyte align = Options.RankAlign;
                            int srcWidth = 0;
                            int srcHeight = 0;
                            // Aces get face art only when FontIndex is positive. FontIndex 1 uses
                            // the whole PageIndex and PageCount and draws for suit 1 only. Higher
                            // values use half of each as the quadrant size. Either way the ace
                            // layout is forced to align 0.
                            if (rank == 1)
                            {
                                if (Options.FontIndex > 0)
                                {
                                    if (Options.FontIndex == 1)
                                    {
                                        srcWidth = element.PageIndex;
                                        srcHeight = element.PageCount;
                                        if (suit != 1)
                                        {
                                            drawFace = false;
                                        }
                                    }
                                    else
                                    {
                                        srcWidth = element.PageIndex / 2;
                                        srcHeight = element.PageCount / 2;
                                    }
                                    align = 0;
                                }
                                else
                                {
                                    drawFace = false;
                                }
                            }
                            else
                            {
                                srcWidth = element.PageIndex;
                                srcHeight = element.PageCount;
                            }
                            // The quadrant origin follows the suit. Suits 0 and 3 start at x 0 and
                            // suits 1 and 2 at srcWidth; suits 0 and 1 start at y 0 and suits 2
                            // and 3 at srcHeight. For suit 2 with PageIndex and PageCount of 512
                            // and FontIndex 2, the quadrant is 256 by 256 at (256, 256).
                            if ((suit == 0) || (suit == 3))
                            {
                                srcX = 0;
                            }
                            else
                            {
                                srcX = srcWidth;
                            }
                            if ((suit == 0) || (suit == 1))
                            {
                                srcY = 0;
                            }
                            else
                            {
                                srcY = srcHeight;
                            }
                            // The FontIndex 1 ace of suit 1 reads from the origin and uses a fixed
                            // height of 150/256 of innerHeight, which is 147 on a 256 texture. Its
                            // faceWidth still comes from PaddingRect.
                            if (((rank == 1) && (Options.FontIndex == 1)) && (suit == 1))
                            {
                                srcX = 0;
                                srcY = 0;
                                faceHeight = (int)(150f * innerHeight / 256f);
                            }
                            // SuitAlign picks the face blend the same way TextAlign does for pips.
                            // The difference is that a positive Flags switches to BmH instead of
                            // Bmj.
                            ColourBase.TgaBlendMode blend = ColourBase.TgaBlendMode.Bmf;
                            if (Options.SuitAlign == 0)
                            {
                                blend = ColourBase.TgaBlendMode.BmI;
                            }
                            else if (Options.SuitAlign == 1)
                            {
                                blend = ColourBase.TgaBlendMode.Bmh;
                            }
                            if (element.Flags > 0)
                            {
                                blend = ColourBase.TgaBlendMode.BmH;
                            }
                            if (drawFace)
                            {
                                // PaddingRect.X and .Y shift the face by half of their fraction of
                                // the texture size. faceX is then clamped on the left first and
                                // the right second. Because faceWidth was already capped at
                                // TextureWidth, the right clamp never pushes it below 0.
                                int shiftX = MathUtil.a((TextureWidth * Options.PaddingRect.X) * 0.5f);
                                int shiftY = MathUtil.a((TextureHeight * Options.PaddingRect.Y) * 0.5f);
                                int faceX = ((TextureWidth - faceWidth) / 2) + shiftX;
                                if (faceX < 0)
                                {
                                    faceX = 0;
                                }
                                if ((faceX + faceWidth) > TextureWidth)
                                {
                                    faceX = TextureWidth - faceWidth;
                                }
                                // TextScale lowers face opacity only when it lies strictly between
                                // 0 and 1. Zero, negative values and values of 1 or more keep the
                                // base opacity.
                                float faceOpacity = opacity;
                                if ((Options.TextScale > 0f) && (Options.TextScale < 1f))
                                {
                                    faceOpacity *= Options.TextScale;
                                }
                                // Align 1 splits the face height into two halves. The top half
                                // uses the quadrant size, and the bottom half is drawn just below
                                // it with PageIndex and PageCount as sizes and both booleans true.
                                // With height 256, faceHeight 200, topOffset 26 and shiftY 0, the
                                // top is 13 + 128 - 100 = 41, so the 100-pixel halves start at 41
                                // and 141.
                                if (align == 1)
                                {
                                    if (faceHeight > canvas.Height)
                                    {
                                        faceHeight = canvas.Height;
                                    }
                                    int faceY = (topOffset / 2) + (TextureHeight / 2) - (faceHeight / 2) + shiftY;
                                    if ((faceY + faceHeight) > canvas.Height)
                                    {
                                        faceY = canvas.Height - faceHeight;
                                    }
                                    if (faceY < 0)
                                    {
                                        faceY = 0;
                                    }
                                    canvas.A(srcX, srcY, srcWidth, srcHeight, element.ExtraData, faceX, faceY, faceWidth, faceHeight / 2, false, false, blend, false, faceOpacity, false);
                                    faceY += faceHeight / 2;
                                    canvas.A(srcX, srcY, element.PageIndex, element.PageCount, element.ExtraData, faceX, faceY, faceWidth, faceHeight / 2, true, true, blend, false, faceOpacity, false);
                                }
                                else
                                {
                                    // Other alignments centre the face, add half of topOffset and
                                    // clamp. They then add shiftY and clamp again against
                                    // TextureHeight, so the shift can move the face only as far as
                                    // the texture edges.
                                    int baseY = (topOffset / 2) + ((TextureHeight - faceHeight) / 2);
                                    if ((baseY + faceHeight) > canvas.Height)
                                    {
                                        baseY = canvas.Height - faceHeight;
                                    }
                                    if (baseY < 0)
                                    {
                                        baseY = 0;
                                    }
                                    int faceY = baseY + shiftY;
                                    if (faceY < 0)
                                    {
                                        faceY = 0;
                                    }
                                    if ((faceY + faceHeight) > TextureHeight)
                                    {
                                        faceY = TextureHeight - faceHeight;
                                    }
                                    // Align 0 maps the whole quadrant onto the face box. Any other
                                    // value passes only half of srcHeight onto the same
                                    // full-height box.
                                    if (align == 0)
                                    {
                                        canvas.A(srcX, srcY, srcWidth, srcHeight, element.ExtraData, faceX, faceY, faceWidth, faceHeight, false, false, blend, false, faceOpacity, false);
                                    }
                                    else
                                    {
                                        canvas.A(srcX, srcY, srcWidth, srcHeight / 2, element.ExtraData, faceX, faceY, faceWidth, faceHeight, false, false, blend, false, faceOpacity, false);
                                    }
                                }
                            }
                        }
                    }
                    // Pips and corners use Elements[2] with the suit's BaseColours buffer, for
                    // every positive rank including court cards. Pips also need a nonzero
                    // EdgeMode. The rank indexes the chosen rule set, so each set needs an entry
                    // for every rank up to MaxPartIndex.
                    element = Elements[2];
                    if (element.IsLoaded && (element.ExtraData.Pixels != null) && (BaseColours[suit].Pixels != null))
                    {
                        if (Options.EdgeMode != 0)
                        {
                            // BaseRules is the default for any EdgeMode not matched below.
                            // Stacked2, Spread, Fanned, Compact and Single each swap in their own
                            // table.
                            TexCoordSet pips = BaseRules[rank];
                            if (Options.EdgeMode == EdgeStyle.Stacked2)
                            {
                                pips = RankRules[rank];
                            }
                            else if (Options.EdgeMode == EdgeStyle.Spread)
                            {
                                pips = SpreadStacks[rank];
                            }
                            else if (Options.EdgeMode == EdgeStyle.Fanned)
                            {
                                pips = AceRules[rank];
                            }
                            else if (Options.EdgeMode == EdgeStyle.Compact)
                            {
                                pips = CompactStacks[rank];
                            }
                            else if (Options.EdgeMode == EdgeStyle.Single)
                            {
                                pips = JackRules[rank];
                            }
                            for (i = 0; i < pips.Coords.Length; i++)
                            {
                                CardTexCoord pip = pips.Coords[i];
                                // Before scaling, a pip is 56/256 of innerWidth by 44/256 of
                                // innerHeight. On a 256 texture that is (int)52.64 = 52 by
                                // (int)43.12 = 43.
                                int pipWidth = (int)(56f * innerWidth / 256f);
                                int pipHeight = (int)(44f * innerHeight / 256f);
                                bool drawPip = true;
                                float extraY = 0f;
                                Size pipSize;
                                bool useInnerRect;
                                // An ace with a positive ShadowSize.W is sized from ShadowSize
                                // times PaddingRect.H in both directions and is placed without the
                                // InnerRect remap. Every other pip uses InnerSize and the
                                // InnerRect remap.
                                if ((rank == 1) && (Options.ShadowSize.W > 0))
                                {
                                    pipSize = Options.ShadowSize;
                                    pipSize.W *= Options.PaddingRect.H;
                                    pipSize.H *= Options.PaddingRect.H;
                                    useInnerRect = false;
                                }
                                else
                                {
                                    pipSize = Options.InnerSize;
                                    useInnerRect = true;
                                }
                                pipWidth = (int)(pipWidth * pipSize.W);
                                pipHeight = (int)(pipHeight * pipSize.H);
                                // Ace enlargement is skipped only for EdgeMode Single without a
                                // ShadowSize. Suit 1 grows by 5/2 unless Weight is 2, and other
                                // suits grow by 3/2, all in integer maths. A 52 by 43 pip becomes
                                // 130 by 107 or 78 by 64.
                                if (rank == 1)
                                {
                                    if ((Options.EdgeMode != EdgeStyle.Single) || (Options.ShadowSize.W > 0))
                                    {
                                        if ((suit == 1) && (Options.Weight != 2))
                                        {
                                            pipWidth = (pipWidth * 5) / 2;
                                            pipHeight = (pipHeight * 5) / 2;
                                        }
                                        else
                                        {
                                            pipWidth = (pipWidth * 3) / 2;
                                            pipHeight = (pipHeight * 3) / 2;
                                        }
                                    }
                                    // An ace taller than innerHeight times PaddingRect.H is scaled
                                    // down uniformly to that height. A limit of 90 and a 160 by
                                    // 120 pip give fit 0.75, which makes the pip 120 by 90.
                                    if ((Options.PaddingRect.H > 0) && (pipHeight > (innerHeight * Options.PaddingRect.H)))
                                    {
                                        float fit = (innerHeight * Options.PaddingRect.H) / ((float)pipHeight);
                                        pipWidth = (int)(pipWidth * fit);
                                        pipHeight = (int)(pipHeight * fit);
                                    }
                                    // With Weight 0, the ace pip is dropped for suit 1 and for
                                    // FontIndex 4.
                                    if (Options.Weight == 0)
                                    {
                                        if (suit == 1)
                                        {
                                            drawPip = false;
                                        }
                                        else if (Options.FontIndex == 4)
                                        {
                                            drawPip = false;
                                        }
                                    }
                                    // extraY adds GetSuitScale for the suit times innerHeight
                                    // times PaddingRect.H, plus half of PaddingRect.Y times
                                    // innerHeight. With innerHeight 250.88, a suit scale of 0 and
                                    // PaddingRect.Y 0.2, it is 25.088, which becomes 25 when
                                    // applied.
                                    float suitScale = Options.GetSuitScale((Suit)(sbyte)suit);
                                    if (suitScale != 0)
                                    {
                                        extraY = suitScale * innerHeight * Options.PaddingRect.H;
                                    }
                                    extraY += innerHeight * Options.PaddingRect.Y * ((float)0.5f);
                                }
                                if (drawPip)
                                {
                                    int pipX = (int)((pip.TexU * (TextureWidth - marginX)) - (pipWidth / 2) + halfMarginX);
                                    int pipY = (int)((pip.TexV * (TextureHeight - marginY)) - (pipHeight / 2) + halfMarginY);
                                    // The InnerRect remap first pulls positions toward the origin
                                    // by W, then recentres by half of the freed space, then shifts
                                    // by X times the free space; Y works the same way with H and
                                    // Y. For canvas 256, pipWidth 50, pipX 150, W 0.8 and X 0: 150
                                    // * 0.8 = 120, plus (int)(206 * 0.2 * 0.5) = 20, gives 140.
                                    if (useInnerRect)
                                    {
                                        pipX = (int)(pipX * Options.InnerRect.W);
                                        pipX += (int)((canvas.Width - pipWidth) * (1f - Options.InnerRect.W) * 0.5f);
                                        pipX += (int)((canvas.Width - pipWidth) * Options.InnerRect.X);
                                        pipY = (int)(pipY * Options.InnerRect.H);
                                        pipY += (int)((canvas.Height - pipHeight) * (1f - Options.InnerRect.H) * 0.5f);
                                        pipY += (int)((canvas.Height - pipHeight) * Options.InnerRect.Y);
                                    }
                                    // Every pip also gets half of topOffset, the same amount the
                                    // face art was moved down.
                                    if (topOffset != 0)
                                    {
                                        pipY += topOffset / 2;
                                    }
                                    if (extraY != 0)
                                    {
                                        pipY += (int)extraY;
                                    }
                                    // Sizes are capped at the canvas before the position clamps,
                                    // so the clamps can always fit the pip inside it.
                                    if (pipWidth > canvas.Width)
                                    {
                                        pipWidth = canvas.Width;
                                    }
                                    if (pipHeight > canvas.Height)
                                    {
                                        pipHeight = canvas.Height;
                                    }
                                    if ((pipX + pipWidth) > canvas.Width)
                                    {
                                        pipX = canvas.Width - pipWidth;
                                    }
                                    if ((pipY + pipHeight) > canvas.Height)
                                    {
                                        pipY = canvas.Height - pipHeight;
                                    }
                                    if (pipX < 0)
                                    {
                                        pipX = 0;
                                    }
                                    if (pipY < 0)
                                    {
                                        pipY = 0;
                                    }
                                    ColourBase.TgaBlendMode blend = ColourBase.TgaBlendMode.Bmf;
                                    if (Options.TextAlign == 0)
                                    {
                                        blend = ColourBase.TgaBlendMode.BmI;
                                    }
                                    else if (Options.TextAlign == 1)
                                    {
                                        blend = ColourBase.TgaBlendMode.Bmh;
                                    }
                                    if (element.Flags > 0)
                                    {
                                        blend = ColourBase.TgaBlendMode.Bmj;
                                    }
                                    canvas.A(quadrantX[suit], quadrantY[suit], element.PageIndex, element.PageCount, BaseColours[suit], pipX, pipY, pipWidth, pipHeight, pip.IsMirrored, pip.IsMirrored, blend, false, opacity, false);
                                }
                            }
                        }
                        // Corner marks run when Layer is positive, except for ranks 11 to
                        // MaxPartIndex with IconAlign 2 or more. Courts with IconAlign 1 therefore
                        // get both icons and corners. The corner step still uses Elements[2] from
                        // the pip step.
                        if (Options.Layer > 0)
                        {
                            if (rank < 11 || rank > MaxPartIndex || Options.IconAlign < 2)
                            {
                                for (i = 0; i < CornerStack.Coords.Length; i++)
                                {
                                    CardTexCoord corner = CornerStack.Coords[i];
                                    // Corner boxes are 36/256 of the inner size, scaled by
                                    // OuterRect.W and .H. The OuterRect.X and .Y offsets carry the
                                    // sign of direction, so mirrored corners move the opposite
                                    // way.
                                    int cornerWidth = (int)(36f * innerWidth / 256f);
                                    int cornerHeight = (int)(36f * innerHeight / 256f);
                                    cornerWidth = (int)(cornerWidth * Options.OuterRect.W);
                                    cornerHeight = (int)(cornerHeight * Options.OuterRect.H);
                                    int direction;
                                    if (corner.IsMirrored)
                                    {
                                        direction = -1;
                                    }
                                    else
                                    {
                                        direction = 1;
                                    }
                                    float u = corner.TexU + ((Options.OuterRect.X * ((float)1f)) * direction);
                                    float v = corner.TexV + ((Options.OuterRect.Y * ((float)1f)) * direction);
                                    // After centring on the point, the box shifts a full box size
                                    // against direction: toward lower x and y for plain corners
                                    // and higher for mirrored ones. For u 0.1 on 256 with a
                                    // 35-pixel box: (int)(25.6 - 17) = 8, minus 35, gives -27,
                                    // which the left clamp turns into 0.
                                    int cornerX = (int)((u * TextureWidth) - ((float)(cornerWidth / 2))) + (cornerWidth * -direction);
                                    int cornerY = (int)((v * TextureHeight) - ((float)(cornerHeight / 2))) + (cornerHeight * -direction);
                                    if ((cornerX + cornerWidth) > canvas.Width)
                                    {
                                        cornerX = canvas.Width - cornerWidth;
                                    }
                                    if ((cornerY + cornerHeight) > canvas.Height)
                                    {
                                        cornerY = canvas.Height - cornerHeight;
                                    }
                                    if (cornerX < 0)
                                    {
                                        cornerX = 0;
                                    }
                                    if (cornerY < 0)
                                    {
                                        cornerY = 0;
                                    }
                                    ColourBase.TgaBlendMode blend = ColourBase.TgaBlendMode.Bmf;
                                    if (Options.TextAlign == 0)
                                    {
                                        blend = ColourBase.TgaBlendMode.BmI;
                                    }
                                    else if (Options.TextAlign == 1)
                                    {
                                        blend = ColourBase.TgaBlendMode.Bmh;
                                    }
                                    if (element.Flags > 0)
                                    {
                                        blend = ColourBase.TgaBlendMode.Bmj;
                                    }
                                    // Layer 1 keeps only the non-mirrored corner. Layer 3 adds a
                                    // copy reflected across the vertical centre line: x becomes
                                    // canvas.Width minus the width minus x.
                                    if ((Options.Layer != 1) || !corner.IsMirrored)
                                    {
                                        canvas.A(quadrantX[suit], quadrantY[suit], element.PageIndex, element.PageCount, BaseColours[suit], cornerX, cornerY, cornerWidth, cornerHeight, corner.IsMirrored, corner.IsMirrored, blend, false, opacity, false);
                                    }
                                    if (Options.Layer == 3)
                                    {
                                        cornerX = ((canvas.Width - cornerWidth) - cornerX);
                                        canvas.A(quadrantX[suit], quadrantY[suit], element.PageIndex, element.PageCount, BaseColours[suit], cornerX, cornerY, cornerWidth, cornerHeight, corner.IsMirrored, corner.IsMirrored, blend, false, opacity, false);
                                    }
                                }
                            }
                        }
                    }
                    // Bonus marks come from Elements[3] with the suit's SuitColours buffer and
                    // need a positive LayerOrder. Rotation scales their opacity only when it lies
                    // strictly between 0 and 1.
                    element = Elements[3];
                    if ((element.IsLoaded && (element.ExtraData.Pixels != null) && (SuitColours[suit].Pixels != null)) && (Options.LayerOrder > 0))
                    {
                        float bonusOpacity = opacity;
                        if ((Options.Rotation > 0f) && (Options.Rotation < 1f))
                        {
                            bonusOpacity *= Options.Rotation;
                        }
                        for (i = 0; i < CornerStack.Coords.Length; i++)
                        {
                            CardTexCoord bonus = BonusStack.Coords[i];
                            // A bonus box is 42/256 of innerWidth by 36/256 of innerHeight, scaled
                            // by MarginRect W and H, and shifted half a box against direction
                            // after centring. For a non-mirrored first entry, the box bottom
                            // equals the bonusBottom used for topOffset.
                            int bonusWidth = (int)(42f * Options.MarginRect.W * innerWidth / 256f);
                            int bonusHeight = (int)(36f * Options.MarginRect.H * innerHeight / 256f);
                            int bonusDirection;
                            if (bonus.IsMirrored)
                            {
                                bonusDirection = -1;
                            }
                            else
                            {
                                bonusDirection = 1;
                            }
                            float bonusU = bonus.TexU + ((Options.MarginRect.X * ((float)1f)) * bonusDirection);
                            float bonusV = bonus.TexV + ((Options.MarginRect.Y * ((float)1f)) * bonusDirection);
                            int bonusX = (int)((bonusU * TextureWidth) - (bonusWidth / 2)) + ((bonusWidth / 2) * -bonusDirection);
                            int bonusY = (int)((bonusV * TextureHeight) - (bonusHeight / 2)) + ((bonusHeight / 2) * -bonusDirection);
                            if ((bonusX + bonusWidth) > canvas.Width)
                            {
                                bonusX = canvas.Width - bonusWidth;
                            }
                            if ((bonusY + bonusHeight) > canvas.Height)
                            {
                                bonusY = canvas.Height - bonusHeight;
                            }
                            if (bonusX < 0)
                            {
                                bonusX = 0;
                            }
                            if (bonusY < 0)
                            {
                                bonusY = 0;
                            }
                            // Shade picks the bonus blend using the same rules TextAlign uses
                            // elsewhere: 0, 1, any other value, and then the Flags override.
                            ColourBase.TgaBlendMode blend = ColourBase.TgaBlendMode.Bmf;
                            if (Options.Shade == 0)
                            {
                                blend = ColourBase.TgaBlendMode.BmI;
                            }
                            else if (Options.Shade == 1)
                            {
                                blend = ColourBase.TgaBlendMode.Bmh;
                            }
                            if (element.Flags > 0)
                            {
                                blend = ColourBase.TgaBlendMode.Bmj;
                            }
                            // singleBonus implies LayerOrder 2 or 3, so the LayerOrder 1 test
                            // never overrides it; mirrored bonus marks are skipped exactly when
                            // singleBonus holds. partX and partY are indexed by rank, not by suit.
                            if (((Options.LayerOrder == 1) || !singleBonus) || !bonus.IsMirrored)
                            {
                                canvas.A(partX[rank], partY[rank], element.PageIndex, element.PageCount, SuitColours[suit], bonusX, bonusY, bonusWidth, bonusHeight, bonus.IsMirrored, bonus.IsMirrored, blend, false, bonusOpacity, false);
                            }
                        }
                    }
                }
                else if (rank == 0)
                {
                    // Rank 0 layers Elements[8] over the whole texture. Only if Elements[8] was
                    // drawn does it add Elements[9] with BmH, which is checked for IsLoaded but
                    // not for Pixels.
                    element = Elements[8];
                    if (element.IsLoaded && (element.ExtraData.Pixels != null))
                    {
                        canvas.A(0, 0, element.PageIndex, element.PageCount, element.ExtraData, 0, 0, TextureWidth, TextureHeight, false, false, ColourBase.TgaBlendMode.Bmf, false, 1f, false);
                        element = Elements[9];
                        if (element.IsLoaded)
                        {
                            canvas.A(0, 0, element.PageIndex, element.PageCount, element.ExtraData, 0, 0, TextureWidth, TextureHeight, false, false, ColourBase.TgaBlendMode.BmH, false, 1f, false);
                        }
                    }
                }
                else if (rank == -1)
                {
                    // Rank -1 skipped the base layers earlier and gets only Elements[10], drawn
                    // with BmF.
                    element = Elements[10];
                    if (element.IsLoaded && (element.ExtraData.Pixels != null))
                    {
                        canvas.A(0, 0, element.PageIndex, element.PageCount, element.ExtraData, 0, 0, TextureWidth, TextureHeight, false, false, ColourBase.TgaBlendMode.BmF, false, 1f, false);
                    }
                }
                else
                {
                    // Ranks below -1 reach this branch after the base layers and return false.
                    Log2.LogStep("Invalid rank: " + rank.ToString());
                    return false;
                }
                // SizeScale 2 chains the step twice, from canvas to scaled to scaledTwice. The
                // file is written from the last buffer in that chain whose Pixels is non-null.
                if (SizeScale == 2)
                {
                    scaled.a(canvas, true);
                    scaledTwice.a(scaled, true);
                }
                else if (SizeScale == 1)
                {
                    scaled.a(canvas, true);
                }
                // The file name joins OutputPath, a slash, the code from GetRankSuitCode and the
                // .tga suffix. The suit and rank are cast to their enums even for rank 0 and -1.
                string fileName = OutputPath + "/" + GetRankSuitCode((Suit)(sbyte)suit, (Rank)(sbyte)rank) + ".tga";
                if (scaledTwice.Pixels != null)
                {
                    // Only positive ranks are blurred, with SizeOffset as the pass count, so a
                    // count of 0 or less leaves the pixels unchanged. BlurCanvas's result is not
                    // checked: a buffer that fails its size checks is still passed to A unblurred.
                    if (rank > 0)
                    {
                        BlurCanvas(SizeOffset, scaledTwice);
                    }
                    created = scaledTwice.A(fileName);
                }
                else if (scaled.Pixels != null)
                {
                    if (rank > 0)
                    {
                        BlurCanvas(SizeOffset, scaled);
                    }
                    created = scaled.A(fileName);
                }
                else
                {
                    if (rank > 0)
                    {
                        BlurCanvas(SizeOffset, canvas);
                    }
                    created = canvas.A(fileName);
                }
                // b is called on all three buffers at both exits, including buffers that SizeScale
                // left unused.
                if (created)
                {
                    canvas.b();
                    scaled.b();
                    scaledTwice.b();
                    return true;
                }
            }
            // Reached when the canvas A call, a base layer or the final A call returns false.
            Log2.LogStep(string.Concat(new string[] { "Problem creating card [", suit.ToString(), ", ", rank.ToString(), "]" }));
            canvas.b();
            scaled.b();
            scaledTwice.b();
            return false;
        }
        /// <summary>
        /// Smooths image in place over passes rounds of a 3x3 weighted average: corners 0.25, edges
        /// 0.5, centre 1, which totals 4 inside the image. Neighbours outside the image get weight
        /// 0, and the sum is divided by the remaining total, so border pixels are averaged over
        /// fewer samples instead of being darkened. Returns true at once when passes is 0 or less,
        /// before any checks run.
        /// </summary>
        private bool BlurCanvas(int passes, ColourBase image)
        {
            if (passes <= 0)
            {
                return true;
            }
            // Each check hands a condition and a message to Log2.IsEnabledFor and returns false
            // when that call returns false. The image must be non-null, with Pixels and a positive
            // rV. Both sides must exceed HandLimit, and it must be square with a power-of-two side
            // from 32 to 2048.
            if (!Log2.IsEnabledFor(((image != null) && (image.Pixels != null)) && (image.rV > 0), "Invalid data"))
            {
                return false;
            }
            if (!Log2.IsEnabledFor((image.Width > HandLimit) && (image.Height > HandLimit), "Invalid data dimensions"))
            {
                return false;
            }
            if (!Log2.IsEnabledFor(image.Width == image.Height, "Invalid data dimensions (2)"))
            {
                return false;
            }
            int size = image.Width;
            bool validSize = (size == 32) || (size == 64) || (size == 128) || (size == 256) || (size == 512) || (size == 1024) || (size == 2048);
            if (!Log2.IsEnabledFor(validSize, "Invalid data dimensions (2)"))
            {
                return false;
            }
            // Each pass reads only from image.Pixels and writes into a separate buffer, so every
            // neighbour value comes from the previous pass rather than from pixels already
            // smoothed in this pass. The copy back happens only after the whole buffer is filled.
            for (int i = 0; i < passes; i++)
            {
                int lastX = image.Width - 1;
                int lastY = image.Height - 1;
                // blurred is sized from rV, while indexing uses row plus x, so rV has to be at
                // least Width times Height.
                ColourBase.Pixel[] blurred = new ColourBase.Pixel[image.rV];
                for (int y = 0; y < image.Height; y++)
                {
                    // prevRow is negative on the first row and nextRow runs past the end on the
                    // last row. Both are read only behind the y > 0 and y < lastY checks.
                    int prevRow = (y - 1) * image.Width;
                    int row = y * image.Width;
                    int nextRow = (y + 1) * image.Width;
                    for (int x = 0; x < image.Width; x++)
                    {
                        ColourBase.Pixel[] neighbours = new ColourBase.Pixel[9];
                        // The weights array is rebuilt for each pixel because missing neighbours
                        // zero their entries. The top-left pixel keeps only the centre 1, right
                        // 0.5, below 0.5 and diagonal 0.25, a total of 2.25. An interior pixel
                        // keeps the full 4.
                        float[] weights = new float[] { 0.25f, 0.5f, 0.25f, 0.5f, 1f, 0.5f, 0.25f, 0.5f, 0.25f };
                        if ((x > 0) && (y > 0))
                        {
                            neighbours[0] = image.Pixels[(x - 1) + prevRow];
                        }
                        else
                        {
                            weights[0] = 0f;
                        }
                        if (y > 0)
                        {
                            neighbours[1] = image.Pixels[x + prevRow];
                        }
                        else
                        {
                            weights[1] = 0f;
                        }
                        if ((x < lastX) && (y > 0))
                        {
                            neighbours[2] = image.Pixels[(x + 1) + prevRow];
                        }
                        else
                        {
                            weights[2] = 0f;
                        }
                        if (x > 0)
                        {
                            neighbours[3] = image.Pixels[(x - 1) + row];
                        }
                        else
                        {
                            weights[3] = 0f;
                        }
                        neighbours[4] = image.Pixels[x + row];
                        if (x < lastX)
                        {
                            neighbours[5] = image.Pixels[(x + 1) + row];
                        }
                        else
                        {
                            weights[5] = 0f;
                        }
                        if ((x > 0) && (y < lastY))
                        {
                            neighbours[6] = image.Pixels[(x - 1) + nextRow];
                        }
                        else
                        {
                            weights[6] = 0f;
                        }
                        if (y < lastY)
                        {
                            neighbours[7] = image.Pixels[x + nextRow];
                        }
                        else
                        {
                            weights[7] = 0f;
                        }
                        if ((x < lastX) && (y < lastY))
                        {
                            neighbours[8] = image.Pixels[(x + 1) + nextRow];
                        }
                        else
                        {
                            weights[8] = 0f;
                        }
                        // Each channel is the weighted sum over the nine slots divided by total.
                        // Zeroed slots hold a default Pixel but contribute nothing because their
                        // weight is 0.
                        float total = (((weights[0] + weights[1]) + weights[2]) + weights[3]) + weights[4] + weights[5] + weights[6] + weights[7] + weights[8];
                        float a = (((((((neighbours[0].BmQ * weights[0]) + (neighbours[1].BmQ * weights[1])) + (neighbours[2].BmQ * weights[2])) + (neighbours[3].BmQ * weights[3])) + (neighbours[4].BmQ * weights[4])) + (neighbours[5].BmQ * weights[5])) + (neighbours[6].BmQ * weights[6]) + (neighbours[7].BmQ * weights[7]) + (neighbours[8].BmQ * weights[8])) / total;
                        float b = (((((((neighbours[0].Bmo * weights[0]) + (neighbours[1].Bmo * weights[1])) + (neighbours[2].Bmo * weights[2])) + (neighbours[3].Bmo * weights[3])) + (neighbours[4].Bmo * weights[4])) + (neighbours[5].Bmo * weights[5])) + (neighbours[6].Bmo * weights[6]) + (neighbours[7].Bmo * weights[7]) + (neighbours[8].Bmo * weights[8])) / total;
                        float g = (((((((neighbours[0].BmP * weights[0]) + (neighbours[1].BmP * weights[1])) + (neighbours[2].BmP * weights[2])) + (neighbours[3].BmP * weights[3])) + (neighbours[4].BmP * weights[4])) + (neighbours[5].BmP * weights[5])) + (neighbours[6].BmP * weights[6]) + (neighbours[7].BmP * weights[7]) + (neighbours[8].BmP * weights[8])) / total;
                        float r = (((((((neighbours[0].Bmp * weights[0]) + (neighbours[1].Bmp * weights[1])) + (neighbours[2].Bmp * weights[2])) + (neighbours[3].Bmp * weights[3])) + (neighbours[4].Bmp * weights[4])) + (neighbours[5].Bmp * weights[5])) + (neighbours[6].Bmp * weights[6]) + (neighbours[7].Bmp * weights[7]) + (neighbours[8].Bmp * weights[8])) / total;
                        // The clamps cap any float rounding at 255. The cast to byte then
                        // truncates, so an average of 127.9 is stored as 127.
                        if (a > 255f)
                        {
                            a = 255f;
                        }
                        if (b > 255f)
                        {
                            b = 255f;
                        }
                        if (g > 255f)
                        {
                            g = 255f;
                        }
                        if (r > 255f)
                        {
                            r = 255f;
                        }
                        ref ColourBase.Pixel pixel = ref blurred[row + x];
                        pixel.Bmo = (byte)b;
                        pixel.BmP = (byte)g;
                        pixel.Bmp = (byte)r;
                        pixel.BmQ = (byte)a;
                    }
                }
                // The copy back covers only the Width by Height region, so any entries of Pixels
                // beyond it are left untouched.
                for (int m = 0; m < image.Height; m++)
                {
                    for (int n = 0; n < image.Width; n++)
                    {
                        int index = (m * image.Width) + n;
                        image.Pixels[index] = blurred[index];
                    }
                }
                blurred = null;
            }
            return true;
        }
        /// <summary>
        /// Calls Log2.LogNoteM with a null argument and always returns false. ReportNotSupported
        /// does the same.
        /// </summary>
        public bool ReportNotImplemented()
        {
            Log2.LogNoteM(null);
            return false;
        }
        public bool ReportNotSupported()
        {
            Log2.LogNoteM(null);
            return false;
        }
        /// <summary>
        /// The three Log* methods ignore all their arguments and only make the same LogNoteM call.
        /// </summary>
        public void LogUnsupportedScale(float x, float y, float z, float w)
        {
            Log2.LogNoteM(null);
        }
        public void LogUnsupportedLayout(int column, int row, float left, float top, float width, float height, bool visible)
        {
            Log2.LogNoteM(null);
        }
        public void LogUnsupportedRect(int column, int row, float left, float top, float width, float height)
        {
            Log2.LogNoteM(null);
        }
        public void ClearImageBuffer()
        {
            Generator.E();
        }
        /// <summary>
        /// Clears Elements 0 to 10, the same indices DrawCard reads, and calls b on all four
        /// BaseColours and SuitColours entries. ExtraData.b runs only for loaded elements, but
        /// every element's page values and IsLoaded flag are reset. Every IsLoaded guard in
        /// DrawCard then fails until the elements are loaded again.
        /// </summary>
        public void ResetSlots()
        {
            for (int i = 0; i < 11; i++)
            {
                CardElement element = Elements[i];
                if (element.IsLoaded)
                {
                    element.ExtraData.b();
                }
                element.PageIndex = 0;
                element.PageCount = 0;
                element.IsLoaded = false;
            }
            for (int i = 0; i < 4; i++)
            {
                BaseColours[i].b();
            }
            for (int i = 0; i < 4; i++)
            {
                SuitColours[i].b();
            }
        }
        /// <summary>
        /// Needs PathSet and a non-empty OutputPath. A false result from archive.A returns with no
        /// further archive calls, while a false result from B calls c first. Names from b go
        /// through archive.A to FileStore.G until b yields null or a name without text. After that,
        /// C and c run and FileStore.M receives OutputPath.
        /// </summary>
        public bool LoadArchive()
        {
            if (!PathSet || StringUtil.IsNullOrEmpty(OutputPath))
            {
                return false;
            }
            ArchiveReader archive = new ArchiveReader();
            ArchiveReader.DirectoryFilter filter = null;
            if (!archive.A(OutputPath, filter, true))
            {
                return false;
            }
            if (!archive.B())
            {
                archive.c();
                return false;
            }
            string filename = null;
            do
            {
                filename = archive.b();
                if ((filename != null) && StringUtil.HasText(filename))
                {
                    FileStore.G(archive.A(filename), true);
                }
            }
            while ((filename != null) && StringUtil.HasText(filename));
            archive.C();
            archive.c();
            FileStore.M(OutputPath);
            return true;
        }
        /// <summary>
        /// Restores all scales to 1, clears the three providers, sets the extension back to .bmp
        /// and leaves sheet mode. UseAlphaBlend and LoadFilter keep whatever UseTgaDefaults or
        /// other code last set.
        /// </summary>
        public void ResetDefaults()
        {
            ScaleX = 1f;
            ScaleY = 1f;
            ScaleZ = 1f;
            ModelScale = 1f;
            PathProvider = null;
            XFileProvider = null;
            TextureProvider = null;
            FileExtension = ".bmp";
            IsStacked = false;
        }
        /// <summary>
        /// When skip is true, LoadCardFace returns true after the render-number check without
        /// loading any texture.
        /// </summary>
        public void SetTextureSkip(bool skip)
        {
            UseModels = skip;
        }
        /// <summary>
        /// Splits renderNum into a suit index and a remainder using a stride of RankAceHigh; for
        /// example, 2 * RankAceHigh + 5 gives suit 2, rank 5. Every multiple of RankAceHigh leaves
        /// remainder 0 and is rejected, so those slots hold no card. Out-of-range numbers are
        /// logged, remainder 0 returns false silently, and both failures set Unset.
        /// </summary>
        public bool TryGetSuitRank(int renderNum, out Suit s, out Rank r)
        {
            if (renderNum < 0 || renderNum >= DeckSize)
            {
                Log2.LogStep("Invalid render num " + renderNum.ToString() + "]");
                s = Suit.Unset;
                r = Rank.Unset;
                return false;
            }
            int suitIndex = renderNum / RankAceHigh;
            int rankIndex = renderNum - (suitIndex * RankAceHigh);
            if (rankIndex < 1)
            {
                s = Suit.Unset;
                r = Rank.Unset;
                return false;
            }
            s = (Suit)(sbyte)suitIndex;
            r = (Rank)(sbyte)rankIndex;
            return true;
        }
        /// <summary>
        /// The inverse of TryGetSuitRank: suit must be 0 to 3 and rank 1 to RankAceHigh. AceHigh is
        /// folded onto AceLow, so both aces share one slot. Invalid input is logged and returns -1,
        /// which callers test with renderNum &lt; 0.
        /// </summary>
        public static short GetRenderNumber(Suit s, Rank r)
        {
            if ((((sbyte)s < 0) || ((sbyte)s > 3)) || (((sbyte)r < 1) || (((sbyte)r) > RankAceHigh)))
            {
                Log2.LogStep("Invalid suit/rank [" + s.ToString() + "/" + r.ToString() + "]");
                return -1;
            }
            if (r == Rank.AceHigh)
            {
                r = Rank.AceLow;
            }
            return (short)((((sbyte)s) * RankAceHigh) + ((sbyte)r));
        }
        public void SetFaceProvider(PathCallback provider)
        {
            PathProvider = provider;
        }
        /// <summary>
        /// Stores the provider in XFileProvider, which ResetDefaults clears back to null.
        /// </summary>
        public void SetBackProvider(PlayRules provider)
        {
            XFileProvider = provider;
        }
        public void SetThemeSource(CardRenderer renderer)
        {
            TextureProvider = renderer;
        }
        /// <summary>
        /// Switches face files to .tga and makes LoadCardFace pass true and RenderPass.BMv to each
        /// texture's A call.
        /// </summary>
        public void UseTgaDefaults()
        {
            FileExtension = ".tga";
            UseAlphaBlend = true;
            LoadFilter = Texture.RenderPass.BMv;
        }
        /// <summary>
        /// Only positive arguments replace the current scale; 0 or a negative value keeps it.
        /// SetScales(2, 0, -1, 0.5) sets ScaleX to 2 and ModelScale to 0.5 and leaves ScaleY and
        /// ScaleZ unchanged.
        /// </summary>
        public void SetScales(float x, float y, float z, float model)
        {
            if (x > 0.0)
            {
                ScaleX = x;
            }
            if (y > 0.0)
            {
                ScaleY = y;
            }
            if (z > 0.0)
            {
                ScaleZ = z;
            }
            if (model > 0.0)
            {
                ModelScale = model;
            }
        }
        /// <summary>
        /// Loads a face for every render number that decodes to a card, skipping the remainder-0
        /// slots. It stops at the first LoadCardFace failure.
        /// </summary>
        public bool ValidateAllCards()
        {
            for (int i = 0; i < DeckSize; i++)
            {
                Suit s;
                Rank r;
                if (TryGetSuitRank(i, out s, out r) && !LoadCardFace(s, r))
                {
                    return false;
                }
            }
            return true;
        }
        /// <summary>
        /// Each call resets IsStacked to false, leaving sheet mode even when UseModels makes it
        /// skip loading. Otherwise the path comes from GetFaceTexturePath, the slot's texture gets
        /// E and then A with the path, UseAlphaBlend and LoadFilter, and DrawTexture runs on it. An
        /// empty path or a false A result is logged and returns false.
        /// </summary>
        public bool LoadCardFace(Suit s, Rank r)
        {
            int renderNum = GetRenderNumber(s, r);
            if (renderNum < 0)
            {
                Log2.LogStep("Could not get mod tex num for [" + s.ToString() + ", " + r.ToString() + "]");
                return false;
            }
            IsStacked = false;
            if (!UseModels)
            {
                string fileName = GetFaceTexturePath(s, r);
                if (StringUtil.IsNullOrEmpty(fileName))
                {
                    Log2.LogStep("Cannot get card face pic name for card [" + s.ToString() + ", " + r.ToString() + "]");
                    return false;
                }
                CardFaces[renderNum].E();
                if (!CardFaces[renderNum].A(fileName, UseAlphaBlend, LoadFilter))
                {
                    Log2.LogStep("Could not load card texture [" + s.ToString() + ":" + r.ToString() + "]");
                    return false;
                }
                DrawTexture(CardFaces[renderNum], false, false);
            }
            return true;
        }
        /// <summary>
        /// Enters sheet mode, loads str into TopTexture and computes texture coordinates for each
        /// card. Whole columns and rows come from e() and F() divided by the cell size. A result of
        /// 0 in either fails, though DrawTexture has already run by then.
        /// </summary>
        public bool LoadSheet(int cellWidth, int cellHeight, string str)
        {
            if ((cellWidth <= 0) || (cellHeight <= 0))
            {
                return false;
            }
            IsStacked = true;
            TopTexture.E();
            if (!TopTexture.A(str, true, Texture.RenderPass.BMS))
            {
                Log2.LogStep("Could not load file: " + str);
                return false;
            }
            DrawTexture(TopTexture, false, false);
            int columns = TopTexture.e() / cellWidth;
            int rows = TopTexture.F() / cellHeight;
            if ((columns <= 0) || (rows <= 0))
            {
                Log2.LogStep("Invalid picture or parameters");
                return false;
            }
            for (int i = 0; i < DeckSize; i++)
            {
                Suit s;
                Rank r;
                if (TryGetSuitRank(i, out s, out r))
                {
                    int renderNum = GetRenderNumber(s, r);
                    if (renderNum < 0)
                    {
                        Log2.LogStep("Could not get mod tex num for [" + s.ToString() + ", " + r.ToString() + "]");
                        return false;
                    }
                    // Cells are packed MaxPartIndex to a suit, unlike the RankAceHigh stride of
                    // render numbers, and are read left to right, then top to bottom. With 13
                    // columns, cell 30 lies at column 4, row 2. If e() returns 832 and cellWidth
                    // is 64, cellU is 64/832, so TU1 is 4 * 64/832.
                    int cell = ((sbyte)s * MaxPartIndex) + (((sbyte)r) - 1);
                    int column = cell % columns;
                    int row = cell / columns;
                    float cellU = ((float)cellWidth) / TopTexture.e();
                    float cellV = ((float)cellHeight) / TopTexture.F();
                    texCoordsList[renderNum].TU1 = column * cellU;
                    texCoordsList[renderNum].TV1 = row * cellV;
                    texCoordsList[renderNum].TU2 = texCoordsList[renderNum].TU1 + cellU;
                    texCoordsList[renderNum].TV2 = texCoordsList[renderNum].TV1 + cellV;
                }
            }
            return true;
        }
        /// <summary>
        /// Negative indexes are ignored. Any other index passes its texCoordsList entry to
        /// TopTexture.A; that entry holds sheet coordinates only after LoadSheet has run.
        /// </summary>
        public void DrawSheetCell(int index)
        {
            if (index >= 0)
            {
                TopTexture.A(texCoordsList[index], false);
            }
        }
    }
}
