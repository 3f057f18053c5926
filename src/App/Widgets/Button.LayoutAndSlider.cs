/*
 * Lays out and draws a Button in three roles: a ring gauge, a rectangle positioned against its
 * container or sibling buttons, and a two-ended range slider with a scroll-bar look. The ring path
 * runs through SetArc or SetColours, which store values in TextureCache and call RebuildMeshes;
 * that method fills three triangle meshes, and DrawMeshes later draws them. Layout methods all
 * reduce to reading GetDimension, changing one or two fields and writing it back with
 * SetDimension, so each keeps the other edges where they were. The slider state lives in the
 * fields of Range: SetRange fixes the bounds, and pointer, key and binding input all pass through
 * ClampAndSetRange. ClampAndSetRange keeps the selection legal, refreshes the label, writes bound
 * holders and raises notifications.
 */
using System;
using System.Collections.Generic;
using Utilities;

namespace App.Widgets
{
    public partial class Button
    {
        // ====================================
        // methods
        // ====================================

        public void ResetRingStyle()
        {
            // Height acts as the arc's maximum and Width as its value, so these defaults draw the
            // foreground ring half full (0.5 / 1). No rebuild is called here, so the change shows
            // on the next RebuildMeshes.
            TextureCache.Height = 1f;
            TextureCache.Width = 0.5f;
            TextureCache.ForeColour = Host.Theme.ArcForeColour;
            TextureCache.BackColour = Host.Theme.ArcBackColour;
            TextureCache.BorderColour = Host.Theme.ArcBorderColour;
        }

        /// <summary>
        /// A null argument leaves that colour as it was. The meshes are rebuilt even when all three
        /// are null.
        /// </summary>
        public void SetColours(Nullable<Engine.ColourRGBA> foreColour, Nullable<Engine.ColourRGBA> backColour, Nullable<Engine.ColourRGBA> borderColour)
        {
            if (foreColour.HasValue)
            {
                TextureCache.ForeColour = foreColour.Value;
            }

            if (backColour.HasValue)
            {
                TextureCache.BackColour = backColour.Value;
            }

            if (borderColour.HasValue)
            {
                TextureCache.BorderColour = borderColour.Value;
            }

            RebuildMeshes();
        }

        /// <summary>
        /// Accepts only 0 &lt;= value &lt;= maximum with maximum &gt; 0. Anything else returns
        /// before storing or rebuilding, so the previous arc stays on screen. For example,
        /// SetArc(3, 4) stores Width 3 and Height 4, which draws three quarters of a turn.
        /// </summary>
        public void SetArc(float value, float maximum)
        {
            if (maximum < value)
            {
                return;
            }

            if (maximum <= 0f)
            {
                return;
            }

            if (value < 0f)
            {
                return;
            }

            TextureCache.Width = value;
            TextureCache.Height = maximum;

            RebuildMeshes();
        }

        /// <summary>
        /// Builds three triangle fans, one per ring, each with ArcSegments triangles meeting at the
        /// centre of Bounds. Ring 0 (Overlay) is a full border disc, ring 1 (Font) is the
        /// foreground arc covering Width/Height of a turn, and ring 2 (Icon) is a full background
        /// disc. A mesh is filled only when the theme shows that ring, matching the flags
        /// DrawMeshes checks.
        /// </summary>
        public void RebuildMeshes()
        {
            // Meshes are created lazily on the first rebuild and reused afterwards. They are
            // created before the metrics check, so they exist even when geometry is skipped.
            if (TextureCache.Font == null)
            {
                TextureCache.Font = new Mesh(Display, Mesh.MeshKind.Triangles, ArcSegments, null);
            }

            if (TextureCache.Icon == null)
            {
                TextureCache.Icon = new Mesh(Display, Mesh.MeshKind.Triangles, ArcSegments, null);
            }

            if (TextureCache.Overlay == null)
            {
                TextureCache.Overlay = new Mesh(Display, Mesh.MeshKind.Triangles, ArcSegments, null);
            }

            WindowManager.DialogListItem metrics = GetMetrics();
            if (metrics == null)
            {
                return;
            }

            // Radii are recomputed for every ring. Ring 0 only loses the inset, while rings 1 and
            // 2 both lose inset plus gap. Example: Bounds.W 100, RingInset 0.05, RingGap 0.1 gives
            // radiusX 45 for ring 0 and 35 for rings 1 and 2.
            for (int ring = 0; ring < 3; ++ring)
            {
                float radiusX = 1f, radiusY = 1f;

                radiusX = (float) Bounds.W / 2f;
                radiusY = (float) Bounds.H / 2f;

                if (metrics.RingInset > 0f)
                {
                    radiusX -= (float) Bounds.W * metrics.RingInset;
                    radiusY -= (float) Bounds.H * metrics.RingInset;
                }

                if (metrics.RingGap > 0f && ring > 0)
                {
                    radiusX -= (float) Bounds.W * metrics.RingGap;
                    radiusY -= (float) Bounds.H * metrics.RingGap;
                }

                // Clamping to one unit keeps a very small or over-inset control from producing a
                // zero or negative radius.
                if (radiusX < 1f)
                {
                    radiusX = 1f;
                }

                if (radiusY < 1f)
                {
                    radiusY = 1f;
                }

                for (int segment = 0; segment < ArcSegments; ++segment)
                {
                    float fraction;
                    if (ring == 0)
                    {
                        fraction = 1f;
                    }
                    else if (ring == 1)
                    {
                        // Guards the division, so a zero maximum draws an empty foreground arc
                        // instead of a NaN fraction.
                        if (TextureCache.Height > 0f)
                        {
                            fraction = TextureCache.Width / TextureCache.Height;
                        }
                        else
                        {
                            fraction = 0f;
                        }
                    }
                    else
                    {
                        fraction = 1f;
                    }

                    // The angles start a quarter turn in (pi/2). With the sin(-a), cos(-a) mapping
                    // below, the first vertex lies at centre minus radiusX on the centre line.
                    // Increasing angle moves the vertex toward smaller y.
                    float startTurn = 0.25f;

                    // Each segment spans fraction * 2pi / ArcSegments. With fraction 0.75 and 30
                    // segments, every triangle covers 0.05pi, and together they cover 1.5pi.
                    float angleFrom = 6.2831855f * fraction * segment /
                                      ArcSegments + 6.2831855f * startTurn;
                    float angleTo = 6.2831855f * fraction * (segment + 1) /
                                    ArcSegments + 6.2831855f * startTurn;

                    // Sine gives x and cosine gives y, each scaled by its own radius, so a
                    // non-square Bounds produces an ellipse.
                    float toX = (float) System.Math.Sin(-angleTo) *
                                radiusX;
                    float toY = (float) System.Math.Cos(-angleTo) *
                                radiusY;
                    float fromX = (float) System.Math.Sin(-angleFrom) *
                                  radiusX;
                    float fromY = (float) System.Math.Cos(-angleFrom) *
                                  radiusY;

                    float x1, y1, x2, y2, x3, y3;

                    float centreX = Bounds.X + (Bounds.W / 2f);
                    float centreY = Bounds.Y + (Bounds.H / 2f);
                    x1 = centreX + fromX;
                    y1 = centreY + fromY;
                    x2 = centreX + toX;
                    y2 = centreY + toY;
                    x3 = centreX;
                    y3 = centreY;

                    // When a tint is set, only its alpha is used, multiplied into each ring
                    // colour's alpha. RGB still comes from the ring colour.
                    float alpha = 1f;
                    if (HasTint)
                    {
                        alpha = Tint.A;
                    }

                    Engine.ColourRGBA colour;
                    if (ring == 0)
                    {
                        if (Host.Theme.ShowArcBorder)
                        {
                            TextureCache.Overlay.SetTriangle(segment, x1, y1, 0f, x2, y2, 0f, x3, y3,
                                0f);
                            colour = new Engine.ColourRGBA(
                                TextureCache.BorderColour.R, TextureCache.BorderColour.G, TextureCache.BorderColour.B,
                                TextureCache.BorderColour.A * alpha);
                            TextureCache.Overlay.SetColour(segment, colour);
                        }
                    }
                    else if (ring == 1)
                    {
                        if (Host.Theme.ShowArcFore)
                        {
                            TextureCache.Font.SetTriangle(segment, x1, y1, 0f, x2, y2, 0f, x3, y3,
                                0f);
                            colour = new Engine.ColourRGBA(
                                TextureCache.ForeColour.R, TextureCache.ForeColour.G, TextureCache.ForeColour.B,
                                TextureCache.ForeColour.A * alpha);
                            TextureCache.Font.SetColour(segment, colour);
                        }
                    }
                    else
                    {
                        if (Host.Theme.ShowArcBack)
                        {
                            TextureCache.Icon.SetTriangle(segment, x1, y1, 0f, x2, y2, 0f, x3, y3,
                                0f);
                            colour = new Engine.ColourRGBA(
                                TextureCache.BackColour.R, TextureCache.BackColour.G, TextureCache.BackColour.B,
                                TextureCache.BackColour.A * alpha);
                            TextureCache.Icon.SetColour(segment, colour);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The draw order is border, then background, then foreground, so the foreground arc sits
        /// on top of the background disc.
        /// </summary>
        public void DrawMeshes(Renderer.State state)
        {
            if (Host.Theme.ArcTraceLevel >= 0)
            {
                Log2.LogNoteI(null);
            }

            if (Host.Theme.ShowArcBorder)
            {
                TextureCache.Overlay.Draw();
            }

            if (Host.Theme.ShowArcBack)
            {
                TextureCache.Icon.Draw();
            }

            if (Host.Theme.ShowArcFore)
            {
                TextureCache.Font.Draw();
            }
        }

        /// <summary>
        /// Height becomes the host metrics' StandardHeight times the controller scale. For example,
        /// 20 * 1.5 gives 30. The Y position is not changed here.
        /// </summary>
        public void FitHeightToParent()
        {
            if (Host == null || Controller == null)
            {
                Log2.LogNoteR(null);
                return;
            }

            WindowManager.DialogListItem metrics = Host.GetMetrics();
            if (metrics == null)
            {
                Log2.LogNoteH(null);
                return;
            }

            this.SetHeight(metrics.StandardHeight * Controller.GetScale());
        }

        /// <summary>
        /// Reads the bottom before resizing and restores it afterwards, so the button grows or
        /// shrinks upward. Example: bottom 200 and new height 30 give a top of 170. The null checks
        /// repeat the ones in FitHeightToParent so the bottom is never moved when the fit is
        /// skipped.
        /// </summary>
        public void FitToParentContent()
        {
            if (Host == null || Controller == null)
            {
                Log2.LogNoteR(null);
                return;
            }

            if (Host.GetMetrics() == null)
            {
                Log2.LogNoteH(null);
                return;
            }

            float bottom = GetBottom();

            FitHeightToParent();

            SetBottomY(bottom);
        }

        /// <summary>
        /// The centre is captured before the height changes. The top then uses GetHeight() rather
        /// than the argument, so it follows whatever height was actually stored. Example: centre
        /// 100 and height 40 give top 80.
        /// </summary>
        public void CentreVertically(float height)
        {
            float centre = GetCentreY();

            this.SetHeight(height);

            float top = centre - GetHeight() / 2f;

            this.SetY(top);
        }

        public void AlignRightEdge()
        {
            if (Controller == null)
            {
                Log2.LogNoteR(null);
                return;
            }

            // Controller.Area.X is subtracted, so the value passed on is an offset from the area's
            // X rather than the area's absolute centre.
            CentreHorizontally(Controller.Area.CenterX - Controller.Area.X);
        }

        public void AlignCentre()
        {
            if (Controller == null)
            {
                Log2.LogNoteR(null);
                return;
            }

            // Targets one quarter of the area's width from its Left, minus Area.X. With Area Left
            // and X both 10 and W 200, the button is centred at 50.
            CentreHorizontally(Controller.Area.Left + Controller.Area.W / 4f - Controller.Area.X);
        }

        public void AlignThreeQuarters()
        {
            if (Controller == null)
            {
                Log2.LogNoteR(null);
                return;
            }

            // The same calculation as AlignCentre, but at three quarters of the width. With Left
            // and X both 10 and W 200, the button is centred at 150.
            CentreHorizontally(Controller.Area.Left + Controller.Area.W * 3f / 4f - Controller.Area.X);
        }

        public void SetLeft(float padding = 0f)
        {
            if (Controller == null)
            {
                Log2.LogNoteR(null);
                return;
            }

            // The padding is used directly as the left X; this keeps the width and only shares the
            // controller check with its siblings.
            SetLeftX(padding);
        }

        public void AlignRightInset(float padding = 0f)
        {
            if (Controller == null)
            {
                Log2.LogNoteR(null);
                return;
            }

            // Keeps the width and moves the button so its right edge sits padding in from the
            // area's width.
            SetRightX(Controller.Area.W - padding);
        }

        public void AlignBottomInset(float padding = 0f)
        {
            if (Controller == null)
            {
                Log2.LogNoteR(null);
                return;
            }

            // Keeps the height and moves the button so its bottom sits padding above the area's
            // height.
            SetBottomY(Controller.Area.H - padding);
        }

        public void InsetBy(float padding = 0f)
        {
            if (Controller == null)
            {
                Log2.LogNoteR(null);
                return;
            }

            // Applies the padding on both sides. With an area width of 200 and padding 10, the
            // width becomes 180.
            MoveX(padding);
            ResizeWidth(Controller.Area.W - padding - padding);
        }

        public void SetRightEdge(float padding = 0f)
        {
            if (Controller == null)
            {
                Log2.LogNoteR(null);
                return;
            }

            // Keeps X and stretches the width so the right edge lands at the area width minus
            // padding.
            SetWidthTo(Controller.Area.W - padding);
        }

        public void SetBottomGap(float padding = 0f)
        {
            if (Controller == null)
            {
                Log2.LogNoteR(null);
                return;
            }

            // Keeps Y and stretches the height to leave the controller's bottom margin plus
            // padding below. Example: H 300, margin 20, padding 5 gives bottom 275.
            SetHeightTo(Controller.Area.H - Controller.GetBottomMargin() - padding);
        }

        /// <summary>
        /// Moves the top and keeps the bottom fixed. Example: Y 10 and H 50 (bottom 60), then
        /// SetTop(20), gives H 40.
        /// </summary>
        public void SetTop(float top)
        {
            Engine.Dimension dimension = GetDimension();
            float bottom = dimension.Bottom;
            dimension.Y = top;
            dimension.H = bottom - dimension.Y;
            this.SetDimension(dimension);
        }

        /// <summary>
        /// Moves the bottom edge and keeps Y. A bottom above Y gives a negative height, which is
        /// passed on unchecked.
        /// </summary>
        public void SetHeightTo(float bottom)
        {
            Engine.Dimension dimension = GetDimension();
            dimension.H = bottom - dimension.Y;
            this.SetDimension(dimension);
        }

        /// <summary>
        /// Moves the left edge while keeping the right edge, by adding the distance moved to the
        /// width. Example: X 10 and W 50, moved to left 0, gives W 60.
        /// </summary>
        public void SetLeftEdge(float left)
        {
            Engine.Dimension dimension = GetDimension();
            dimension.W += dimension.Left - left;
            dimension.X = left;
            this.SetDimension(dimension);
        }

        /// <summary>
        /// Moves the right edge and keeps X, so only the width changes.
        /// </summary>
        public void SetWidthTo(float right)
        {
            Engine.Dimension dimension = GetDimension();
            dimension.W = right - dimension.X;
            this.SetDimension(dimension);
        }

        public void SetLeftX(float x)
        {
            Engine.Dimension dimension = GetDimension();
            dimension.X = x;
            this.SetDimension(dimension);
        }

        /// <summary>
        /// Keeps the width and moves the button so its right edge lands on the given value.
        /// </summary>
        public void SetRightX(float right)
        {
            Engine.Dimension dimension = GetDimension();
            dimension.X = right - dimension.W;
            this.SetDimension(dimension);
        }

        /// <summary>
        /// Keeps the width and places the centre on the given X. Example: W 40 and centreX 100 give
        /// X 80.
        /// </summary>
        public void CentreHorizontally(float centreX)
        {
            Engine.Dimension dimension = GetDimension();
            dimension.X = centreX - (dimension.W / 2f);
            this.SetDimension(dimension);
        }

        public void SetTopY(float y)
        {
            Engine.Dimension dimension = GetDimension();
            dimension.Y = y;
            this.SetDimension(dimension);
        }

        public void SetBottomY(float bottom)
        {
            Engine.Dimension dimension = GetDimension();
            // Keeps the height and moves the button so its bottom edge lands on the given value.
            dimension.Y = bottom - dimension.H;
            this.SetDimension(dimension);
        }

        public void CentreVerticallyAt(float centreY)
        {
            Engine.Dimension dimension = GetDimension();
            // Keeps the height and places the vertical centre on the given Y.
            dimension.Y = centreY - (dimension.H / 2f);
            this.SetDimension(dimension);
        }

        /// <summary>
        /// Captures the horizontal anchor, resizes, then restores it through SetHorizontalAnchor,
        /// which re-centres the button on that value.
        /// </summary>
        public void SetWidthPreservingPosition(float width)
        {
            float anchor = GetHorizontalAnchor();

            ResizeWidth(width);

            SetHorizontalAnchor(anchor);
        }

        public void SetHeightPreserving(float height)
        {
            float anchor = GetRightAnchor();

            ResizeWidth(height);

            SetRightAnchor(anchor);
        }

        /// <summary>
        /// The vertical counterpart of SetWidthPreservingPosition: the anchor is restored through
        /// SetVerticalAnchor, which re-centres vertically.
        /// </summary>
        public void SetPositionPreserving(float height)
        {
            float anchor = GetVerticalAnchor();

            ResizeHeight(height);

            SetVerticalAnchor(anchor);
        }

        /// <summary>
        /// The width is applied before the height, and each keeps its own anchor, so the two calls
        /// do not disturb each other's axis.
        /// </summary>
        public void SetSize(float width, float height)
        {
            SetWidthPreservingPosition(width);
            SetPositionPreserving(height);
        }

        public void PlaceLeftOf(Button other, float padding)
        {
            if (other == null)
            {
                Log2.LogNoteD(null);
                return;
            }

            // Places this button's right edge padding to the left of the other button's left edge,
            // keeping this button's width.
            SetRightX(other.GetLeft() - padding);
        }

        public void PlaceRightOf(Button other, float padding)
        {
            if (other == null)
            {
                Log2.LogNoteD(null);
                return;
            }

            SetLeftX(other.GetRight() + padding);
        }

        public void PlaceBelow(Button other, float padding)
        {
            if (other == null)
            {
                Log2.LogNoteD(null);
                return;
            }

            // Places this button's top padding below the other button's bottom, keeping this
            // button's height.
            SetTopY(other.GetBottom() + padding);
        }

        public void AlignRightToParent(float padding)
        {
            // Places the right edge padding inside the right side of the controller's content
            // bounds.
            SetRightX(Controller.GetContentBounds().Right - padding);
        }

        public void AlignLeftWith(Button other, float padding = 0f)
        {
            if (other == null)
            {
                Log2.LogNoteD(null);
                return;
            }

            SetLeftX(other.GetDimension().Left + padding);
        }

        public void AlignRightWith(Button other, float padding = 0f)
        {
            if (other == null)
            {
                Log2.LogNoteD(null);
                return;
            }

            // A positive padding places this button's right edge further right than the other's. A
            // negative padding moves it inward.
            SetRightX(other.GetDimension().Right + padding);
        }

        public void AlignTopWith(Button other, float padding = 0f)
        {
            if (other == null)
            {
                Log2.LogNoteD(null);
                return;
            }

            SetTopY(other.GetDimension().Y + padding);
        }

        public void AlignBottomWith(Button other, float padding = 0f)
        {
            if (other == null)
            {
                Log2.LogNoteD(null);
                return;
            }

            SetBottomY(other.GetDimension().Bottom + padding);
        }

        public void CentreVerticallyWith(Button other, float padding = 0f)
        {
            if (other == null)
            {
                Log2.LogNoteD(null);
                return;
            }

            // Centres vertically on the other button's centre, shifted down by padding.
            CentreVerticallyAt(other.GetDimension().CenterY + padding);
        }

        public void PlaceAbove(Button other, float padding = 0f)
        {
            if (other == null)
            {
                Log2.LogNoteD(null);
                return;
            }

            this.SetWidth(other.GetWidth() + padding);
        }

        public void SetPositionRelativeTo(Button other, float deltaX = 0f, float deltaY = 0f)
        {
            if (other == null)
            {
                Log2.LogNoteD(null);
                return;
            }

            this.SetX(other.GetLeft() + deltaX);
            this.SetWidth(other.GetWidth() + deltaY);
        }

        public void PlaceAtRightBottom(Button other, float deltaX = 0f, float deltaY = 0f)
        {
            if (other == null)
            {
                Log2.LogNoteD(null);
                return;
            }

            this.SetY(other.GetTop() + deltaX);
            this.SetHeight(other.GetHeight() + deltaY);
        }

        public void CopyBoundsFrom(Button other)
        {
            if (other == null)
            {
                Log2.LogNoteD(null);
                return;
            }

            // Copies all four values in one SetDimension call.
            Engine.Dimension dimension = other.GetDimension();
            this.SetDimension(dimension);
        }

        public void CopyBoundsWithOffsets(Button other, float deltaX = 0f, float deltaY = 0f, float deltaWidth = 0f,
            float deltaHeight = 0f)
        {
            if (other == null)
            {
                Log2.LogNoteD(null);
                return;
            }

            // Four separate setters are used, so each offset applies to one field. Example:
            // deltaWidth 10 makes this button 10 wider than the other.
            this.SetX(other.GetLeft() + deltaX);
            this.SetY(other.GetTop() + deltaY);
            this.SetWidth(other.GetWidth() + deltaWidth);
            this.SetHeight(other.GetHeight() + deltaHeight);
        }

        public void AlignRightEdgeWith(Button other, float padding)
        {
            if (other == null)
            {
                Log2.LogNoteD(null);
                return;
            }

            // Keeps this button's X and stretches its right edge to padding inside the other
            // button's right edge.
            SetWidthTo(other.GetDimension().Right - padding);
        }

        public void AlignLeftEdgeWith(Button other, float padding)
        {
            if (other == null)
            {
                Log2.LogNoteD(null);
                return;
            }

            // Keeps this button's X and moves its right edge to the other button's X plus padding.
            SetWidthTo(other.GetDimension().X + padding);
        }

        /// <summary>
        /// Returns the vertical gap between the two buttons, whichever is on top. Touching edges
        /// give 0 through the first branch. Overlapping buttons also give 0, with a log line naming
        /// both labels.
        /// </summary>
        public float DistanceTo(Button other)
        {
            if (other == null)
            {
                Log2.LogNoteD(null);
                return 0f;
            }

            if (other.GetBottom() <= GetTop())
            {
                return GetTop() - other.GetBottom();
            }

            if (GetBottom() <= other.GetTop())
            {
                return other.GetTop() - GetBottom();
            }

            Log2.LogStep("Buttons overlap (" + Label + ", " + other.Label +
                         ").");
            return 0f;
        }

        /// <summary>
        /// Finds the largest right anchor among the non-null buttons, then shifts every non-null
        /// button's left anchor by the same delta (x minus that anchor). Relative spacing is kept.
        /// Example: largest right anchor 120 and x 100 give a shift of -20 for each button. A null
        /// list is logged; an empty or all-null list, or a zero delta, changes nothing.
        /// </summary>
        public static void AlignLeftEdges(List<Button> buttons, float x)
        {
            if (buttons == null)
            {
                Log2.LogNoteD(null);
                return;
            }

            float? anchor;
            anchor = null;

            foreach (Button button in buttons)
            {
                if (button != null)
                {
                    if (anchor != null)
                    {
                        float value = button.GetRightAnchor();
                        float? current = anchor;
                        // Inside this branch anchor already has a value, so the test reduces to
                        // keeping the strictly larger anchor. The first button holding the maximum
                        // wins ties.
                        if (!(value > current.GetValueOrDefault() &
                              (current != null)))
                        {
                            continue;
                        }
                    }

                    anchor = button.GetRightAnchor();
                }
            }


            if (anchor == null)
            {
                return;
            }

            float delta;
            delta = x - anchor.Value;
            if (delta == 0f)
            {
                return;
            }

            foreach (Button button in buttons)
            {
                if (button != null)
                {
                    button.SetLeftAnchor(button.GetLeftAnchor() + delta);
                }
            }
        }

        /// <summary>
        /// Moves the group as one so that its smallest left anchor lands on x. Example: left
        /// anchors 30 and 70 with x 10 give a shift of -20, and the anchors become 10 and 50. Null
        /// entries are skipped in both passes.
        /// </summary>
        public static void AlignLeftEdgesOf(Button[] buttons, float x = 0f)
        {
            if (buttons == null)
            {
                Log2.LogNoteD(null);
                return;
            }

            float? anchor;
            anchor = null;

            foreach (Button button in buttons)
            {
                if (button != null)
                {
                    if (anchor != null)
                    {
                        float value = button.GetLeftAnchor();
                        float? current = anchor;
                        if (!(value < current.GetValueOrDefault() &
                              (current != null)))
                        {
                            continue;
                        }
                    }

                    anchor = button.GetLeftAnchor();
                }
            }


            if (anchor == null)
            {
                return;
            }

            float delta;
            delta = x - anchor.Value;
            if (delta == 0f)
            {
                return;
            }

            foreach (Button button in buttons)
            {
                if (button != null)
                {
                    button.SetLeftAnchor(button.GetLeftAnchor() + delta);
                }
            }
        }

        /// <summary>
        /// Redistributes the widths of a left-to-right row in proportion to each button's text
        /// width. The row's total width and the gaps between neighbours stay as they were. Every
        /// button is checked first, and any failed check returns before a width is changed.
        /// Clearing the standard-width flag can already have happened to earlier buttons by then.
        /// </summary>
        public static void DistributeWidths(List<Button> buttons)
        {
            if (buttons == null || buttons.Count == 0)
            {
                return;
            }

            float totalTextWidth = 0f;
            float totalWidth = 0f;

            float? minLeft;
            minLeft = null;

            float? maxRight;
            maxRight = null;

            Button leftMost = null;
            Button rightMost = null;

            // Holds the gap after each button, measured before any resizing. A single button gives
            // an empty array and no gaps.
            float[] gaps = new float[buttons.Count - 1];

            for (int index = 0; index < buttons.Count; ++index)
            {
                Button button = buttons[index];
                if (button == null)
                {
                    Log2.LogStep("No button (" + index.ToString() +
                                 ").");
                    return;
                }

                if (!button.IsShown())
                {
                    Log2.LogStep("Button " + button +
                                 " is not shown.");
                    return;
                }

                if (button.hasStandardWidth)
                {
                    Log2.LogHint("Button " + button +
                                 " was using standard width.");
                    button.SetStandardWidth(false);
                }

                float width = button.GetWidth();
                float textWidth = button.GetTextWidth();

                if (width <= 0f)
                {
                    Log2.LogStep("Button " + button +
                                 " has no width.");
                    return;
                }

                if (textWidth <= 0f)
                {
                    Log2.LogStep("Button " + button +
                                 " has no text width.");
                    return;
                }

                totalWidth += width;
                totalTextWidth += textWidth;

                float left = button.GetLeft();
                if (minLeft == null || left < minLeft.Value)
                {
                    minLeft = left;
                    leftMost = button;
                }

                float right = button.GetRight();
                if (maxRight == null || right > maxRight.Value)
                {
                    maxRight = right;
                    rightMost = button;
                }

                if (index < buttons.Count - 1 && buttons[index + 1] != null)
                {
                    gaps[index] = buttons[index + 1].GetLeft() - button.GetRight();
                }
            }

            if (totalWidth <= 0f || totalTextWidth <= 0f)
            {
                Log2.LogNoteH(null);
                return;
            }

            // The row must already be ordered, with the first entry leftmost and the last
            // rightmost. Otherwise repositioning from the previous button's right edge would
            // scramble the layout.
            if (leftMost != buttons[0])
            {
                Log2.LogStep(
                    "Left-most button is not the first button.");
                return;
            }

            if (rightMost != buttons[buttons.Count - 1])
            {
                Log2.LogStep(
                    "Right-most button is not the last button.");
                return;
            }

            for (int index = 0; index < buttons.Count; ++index)
            {
                Button button = buttons[index];
                // Example: widths 100 and 100 with text widths 30 and 10 give totals 200 and 40,
                // so the new widths are 150 and 50.
                float newWidth = button.GetTextWidth() * totalWidth / totalTextWidth;
                if (newWidth <= 0f)
                {
                    Log2.LogStep("No new width for button " + button +
                                 ".");
                    return;
                }

                button.SetWidth(newWidth);

                // The first button keeps its X. Each later button starts at the previous button's
                // new right edge plus its original gap.
                if (index > 0)
                {
                    button.SetX(buttons[index - 1].GetRight() + gaps[index - 1]);
                }
            }
        }

        /// <summary>
        /// Caps every gap between consecutive buttons at maxGap and gives the removed space to the
        /// buttons as extra width, shared equally. The first button's left edge and the overall
        /// span stay unchanged. Example: three buttons with gaps 30 and 10 and maxGap 10 have 20
        /// spare, so each button grows by about 6.67.
        /// </summary>
        public static void ShareSpareWidth(List<Button> buttons, float maxGap)
        {
            if (buttons == null || buttons.Count < 2)
            {
                return;
            }

            if (maxGap <= 0f)
            {
                Log2.LogNoteD(null);
                return;
            }

            float[] gaps = new float[buttons.Count - 1];
            float[] newGaps = new float[buttons.Count - 1];

            for (int index = 0; index < buttons.Count; ++index)
            {
                Button button = buttons[index];
                if (!button.IsShown())
                {
                    Log2.LogStep("Button " + button +
                                 " is not shown.");
                    return;
                }

                if (index < buttons.Count - 1)
                {
                    gaps[index] = buttons[index + 1].GetLeft() - button.GetRight();
                }
            }

            float totalGap = 0f;
            float totalNewGap = 0f;

            for (int index = 0; index < buttons.Count - 1; ++index)
            {
                if (gaps[index] > maxGap)
                {
                    newGaps[index] = maxGap;
                }
                else
                {
                    newGaps[index] = gaps[index];
                }

                totalGap += gaps[index];
                totalNewGap += newGaps[index];
            }

            float spare;
            spare = totalGap - totalNewGap;
            // When no gap exceeds maxGap, nothing is spare and the buttons are left untouched.
            if (totalGap == totalNewGap)
            {
                return;
            }

            float extra;
            // The spare space is divided by the number of buttons, not the number of gaps, so the
            // added widths sum exactly to the removed gap space.
            extra = spare / buttons.Count;

            for (int index = 0; index < buttons.Count; ++index)
            {
                Button button = buttons[index];
                button.SetWidth(button.GetWidth() + extra);

                if (index > 0)
                {
                    button.SetX(buttons[index - 1].GetRight() + newGaps[index - 1]);
                }
            }
        }

        /// <summary>
        /// Walks GetNext links from first and includes last, then stops. If last is never met, the
        /// walk runs to the end of the chain. A null first gives an empty walk, which is logged and
        /// returned as null rather than an empty list.
        /// </summary>
        public static List<Button> CollectChain(Button first, Button last)
        {
            List<Button> buttons = new List<Button>();
            Button current = first;

            while (current != null)
            {
                buttons.Add(current);
                if (current == last)
                {
                    current = null;
                }
                else
                {
                    current = current.GetNext();
                }
            }

            if (buttons.Count == 0)
            {
                Log2.LogStep("No buttons.");
                return null;
            }

            return buttons;
        }

        /// <summary>
        /// Resets the Range fields this slider code uses as its state. Spacing and Indent are the
        /// bounds, Leading and Trailing the selected low and high, and Tracking the minimum span.
        /// RowCount and ColumnCount control label formatting, and Wrapped marks a pending pointer
        /// change. Alignment is the drag part, with -2 meaning none, Baseline is the drag offset,
        /// and Label is the cached label prefix. The defaults are bounds 0..1, selection 0.25..0.75
        /// and minimum span 0.1.
        /// </summary>
        internal void ResetSliderState()
        {
            LayoutOptions range = Range;

            range.Spacing = 0f;
            range.Indent = 1f;
            range.Leading = 0.25f;
            range.Trailing = 0.75f;
            range.Tracking = 0.1f;

            range.RowCount = 0;
            range.ColumnCount = 0;
            range.Wrapped = false;
            range.Alignment = -2;
            range.Baseline = 0f;
            range.Label = null;
        }

        public void SetRange(float minimum, float maximum, float minimumSpan)
        {
            LayoutOptions range = Range;

            // A zero minimum span defaults to a tenth of the range. For example, bounds 0..50 give
            // a minimum span of 5.
            if (minimumSpan == 0f)
            {
                minimumSpan = (maximum - minimum) / 10f;
            }

            // Rejects reversed bounds and any range not wider than the minimum span. Equal bounds
            // with a zero span fail this as 0 <= 0. The current selection is not clamped here; the
            // next ClampAndSetRange brings it inside the new bounds.
            if (maximum < minimum ||
                (maximum - minimum <= minimumSpan))
            {
                Log2.LogNoteD(null);
                return;
            }

            CanScrollBack = false;
            CanScrollForward = false;

            range.Spacing = minimum;
            range.Indent = maximum;
            range.Tracking = minimumSpan;
            IsInitialised = true;
        }

        public void SetDecimalFormat(bool showAsDecimalRange, int decimalPlaces, bool showText)
        {
            LayoutOptions range = Range;

            // Only whether ColumnCount is above zero matters later: it decides whether
            // RefreshLabel puts the cached label text before the values.
            if (!showText || !HasText())
            {
                range.ColumnCount = 0;
            }
            else
            {
                range.ColumnCount = TextExtensions.Length(Buffers[0]);
            }

            // An unsupported count is only logged and still stored. For example, 7 gives RowCount
            // 8, which RefreshLabel formats with default number formatting.
            if (decimalPlaces < 1 || decimalPlaces > 5)
            {
                Log2.LogStep(string.Format(
                    "Decimal places={0} not supported", decimalPlaces));
            }

            if (!showAsDecimalRange)
            {
                range.RowCount = 0;
            }
            else
            {
                // RowCount is decimal places plus one, so 3 places gives RowCount 4, which
                // RefreshLabel maps to "N3". RowCount 0 turns the value label off.
                range.RowCount = 1 + decimalPlaces;
            }

            RefreshLabel();
        }

        /// <summary>
        /// All changes to the selection pass through here. The selection is made ordered, clamped
        /// into the bounds and widened to at least the minimum span. It is then stored, shown in
        /// the label, written to bound holders and, when notify is set, reported through Activate.
        /// </summary>
        private void ClampAndSetRange(float low, float high, bool fromPointer, bool notify)
        {
            LayoutOptions range = Range;

            // A reversed pair collapses onto high instead of swapping, and the minimum-span step
            // below then widens it again.
            if (low > high)
            {
                low = high;
            }

            if (high < low)
            {
                high = low;
            }

            if (low < range.Spacing)
            {
                low = range.Spacing;
            }

            if (high > range.Indent)
            {
                high = range.Indent;
            }

            // The shortfall is split evenly between both ends. If one end then crosses a bound, it
            // is pinned there and the overshoot moves to the other end. Example: bounds 0..1, span
            // 0.1, low = high = 0.02 gives -0.03..0.07, then 0..0.1.
            if (high - low < range.Tracking)
            {
                float half = (range.Tracking - (high - low)) /
                             2f;
                low -= half;
                high += half;

                if (low < range.Spacing)
                {
                    high += range.Spacing - low;
                    low = range.Spacing;
                }
                else if (high > range.Indent)
                {
                    low -= high - range.Indent;
                    high = range.Indent;
                }
            }

            // An unchanged selection skips the label, the binding write and the Wrapped flag. It
            // still notifies, so a callback also sees no-op updates.
            if (range.Leading == low && range.Trailing == high)
            {
                if (notify && HasSource(false))
                {
                    ButtonSnapshot snapshot = this.CreateRequest();
                    snapshot.IsShown = fromPointer;
                    this.Activate(snapshot);
                }

                return;
            }

            range.Leading = low;
            range.Trailing = high;

            RefreshLabel();

            // Holders store values divided by FloatBuffer, the inverse of the multiplication in
            // ApplyBoundHolders. They receive GetRange's output, so a selection at minimum span is
            // written as one collapsed value for both ends.
            if (Binding.Alignment == BindingKind.SixthAlt &&
                Binding.FloatCache != null && Binding.FloatSource != null)
            {
                float boundLow, boundHigh;
                this.GetRange(out boundLow, out boundHigh);
                Binding.FloatCache.SetValue(boundLow / Binding.FloatBuffer);
                Binding.FloatSource.SetValue(boundHigh / Binding.FloatBuffer);
            }

            if (notify && HasSource(false))
            {
                ButtonSnapshot snapshot = this.CreateRequest();
                snapshot.IsShown = fromPointer;
                this.Activate(snapshot);
            }

            // Marks that the pointer changed the range. EndJump checks this flag to send one final
            // notification with fromPointer false.
            if (fromPointer)
            {
                range.Wrapped = true;
            }
        }

        public void SetRangeFromValue(MathUtil.ValueRange value, bool notify)
        {
            this.ClampAndSetRange(value.Low, value.High, false, notify);
        }

        /// <summary>
        /// Reports the selection. When the span is within a tiny tolerance of the minimum span, it
        /// returns a single value and true. That value is the lower bound if the selection touches
        /// it, the upper bound if it touches that, and otherwise the midpoint. Example: 0.4..0.5
        /// with span 0.1 inside 0..1 gives 0.45.
        /// </summary>
        private bool GetRange(out float low, out float high)
        {
            LayoutOptions range = Range;


            // The factor 1.00001 absorbs float rounding from the widening arithmetic, so a
            // selection built to exactly the minimum span is still treated as collapsed.
            if (range.Trailing - range.Leading <=
                range.Tracking * 1.00001f)
            {
                if (range.Leading == range.Spacing)
                {
                    low = (high = range.Spacing);
                }
                else if (range.Trailing == range.Indent)
                {
                    low = (high = range.Indent);
                }
                else
                {
                    float middle = range.Leading +
                                   (range.Trailing - range.Leading) /
                                   2f;
                    low = (high = middle);
                }

                return true;
            }

            low = range.Leading;
            high = range.Trailing;
            return false;
        }

        private void RefreshLabel()
        {
            LayoutOptions range = Range;

            if (range.RowCount == 0)
            {
                return;
            }

            if (!HasText())
            {
                return;
            }

            // The label prefix is re-captured only when none is cached, or when the current label
            // no longer starts with it. Once written, "prefix [..]" still starts with the prefix,
            // so later refreshes do not nest the prefix.
            if (StringUtil.IsNullOrEmpty(range.Label) ||
                !GetLabelText().StartsWith(range.Label))
            {
                range.Label = GetLabelText();
            }

            float low, high;
            bool isSingle = this.GetRange(out low, out high);

            string text;
            if (range.ColumnCount > 0)
            {
                text = range.Label + " ";
            }
            else
            {
                text = "";
            }

            string values;
            // RowCount 2 through 6 map to 1 through 5 decimals with the culture-aware N format,
            // which also adds group separators. Any other value uses default formatting. Example:
            // label "Zoom" with RowCount 3 gives "Zoom [0.25,0.75]", or "Zoom [0.45]" when
            // collapsed.
            if (!isSingle)
            {
                if (range.RowCount == 6)
                {
                    values = string.Format("[{0:N5},{1:N5}]", low, high);
                }
                else if (range.RowCount == 5)
                {
                    values = string.Format("[{0:N4},{1:N4}]", low, high);
                }
                else if (range.RowCount == 4)
                {
                    values = string.Format("[{0:N3},{1:N3}]", low, high);
                }
                else if (range.RowCount == 3)
                {
                    values = string.Format("[{0:N2},{1:N2}]", low, high);
                }
                else if (range.RowCount == 2)
                {
                    values = string.Format("[{0:N1},{1:N1}]", low, high);
                }
                else
                {
                    values = string.Format("[{0},{1}]", low, high);
                }
            }
            else
            {
                if (range.RowCount == 6)
                {
                    values = string.Format("[{0:N5}]", low);
                }
                else if (range.RowCount == 5)
                {
                    values = string.Format("[{0:N4}]", low);
                }
                else if (range.RowCount == 4)
                {
                    values = string.Format("[{0:N3}]", low);
                }
                else if (range.RowCount == 3)
                {
                    values = string.Format("[{0:N2}]", low);
                }
                else if (range.RowCount == 2)
                {
                    values = string.Format("[{0:N1}]", low);
                }
                else
                {
                    values = string.Format("[{0}]", low);
                }
            }

            text += values;

            this.SetLabelText(text);
        }

        public void BindRange(Engine.FloatHolder lowHolder, Engine.FloatHolder highHolder,
            float minimumSpan, bool invokeCallback)
        {
            // Applying the holders is skipped when binding fails, so an unbound slider keeps its
            // current range.
            if (!this.BindFloatRange(lowHolder, highHolder, minimumSpan))
            {
                return;
            }

            ApplyBoundHolders(invokeCallback);
        }

        /// <summary>
        /// Loads the range from the two bound holders, scaled up by FloatBuffer, only when the
        /// binding kind is SixthAlt. A missing holder is logged. The value goes through the same
        /// clamping as any other input, so out-of-range holder values are corrected and written
        /// back.
        /// </summary>
        public void ApplyBoundHolders(bool invokeCallback)
        {
            if (Binding.Alignment != BindingKind.SixthAlt)
            {
                return;
            }

            if (Binding.FloatCache == null ||
                Binding.FloatSource == null)
            {
                Log2.LogNoteH(null);
                return;
            }

            this.ClampAndSetRange(Binding.FloatCache.GetValue() * Binding.FloatBuffer,
                Binding.FloatSource.GetValue() * Binding.FloatBuffer, false, invokeCallback);
        }

        public void SetRangeWithStyle(float low, float high, ButtonCallback callback)
        {
            // The handler is cleared before the range is set and the given callback installed
            // after it, so the callback is in place only once the new range is stored.
            // Notification is also turned off for this call.
            this.SetUpdateHandler(null);
            this.ClampAndSetRange(low, high, false, false);
            this.SetUpdateHandler(callback);
        }

        public void SetRangeWithStyleValue(MathUtil.ValueRange value, ButtonCallback callback)
        {
            this.SetUpdateHandler(null);
            this.SetRangeFromValue(value, false);
            this.SetUpdateHandler(callback);
        }

        /// <summary>
        /// The collapse flag from GetRange is discarded, so a collapsed selection comes back with
        /// low equal to high.
        /// </summary>
        public void GetRangeValues(out float low, out float high)
        {
            this.GetRange(out low, out high);
        }

        public MathUtil.ValueRange CurrentRange()
        {
            float low, high;
            this.GetRange(out low, out high);


            return new MathUtil.ValueRange(low, high);
        }


        /// <summary>
        /// Draws a horizontal scroll bar between the start and end X from TryGetScrollBounds,
        /// vertically centred on Bounds with the metrics' bar height. The ScrollButton texture is
        /// split by U into a left cap (0..0.25), a stretched middle (0.25..0.75) and a right cap
        /// (0.75..1). Arrow icons are drawn inside the caps. The tint is passed only when HasTint
        /// is set.
        /// </summary>
        internal void DrawScrollBar(Renderer.State state)
        {
            float start, end;
            if (!(this.TryGetScrollBounds(out start, out end)))
            {
                return;
            }

            WindowManager.DialogListItem metrics = GetMetrics();
            if (metrics == null)
            {
                return;
            }

            float top = Bounds.Y + (Bounds.H / 2f) -
                        metrics.ScrollBarHeight / 2f;
            float height = metrics.ScrollBarHeight;

            if (end <= start || height <= 0f)
            {
                return;
            }

            Nullable<Engine.ColourRGBA> tint;
            tint = null;

            if (HasTint)
            {
                tint = Tint;
            }

            // The middle is drawn only when there is room between the two caps. Example: start 0,
            // end 100 and arrow width 12 give a middle at X 12 with width 76.
            if (end - start > metrics.ScrollArrowWidth * 2f)
            {
                Host.Drawer.DrawTexture(Host.Drawer.GetStandardTexture(Renderer.StandardTexture.ScrollButton), state,
                    new Engine.Dimension(start + metrics.ScrollArrowWidth, top, end - start -
                                                                                metrics.ScrollArrowWidth * 2f, height),
                    new Engine.TexCoords(0.25f, 0f, 0.75f, 1f), tint);
            }

            if (metrics.ScrollArrowWidth > 0f)
            {
                Host.Drawer.DrawTexture(Host.Drawer.GetStandardTexture(Renderer.StandardTexture.ScrollButton), state,
                    new Engine.Dimension(start, top, metrics.ScrollArrowWidth, height),
                    new Engine.TexCoords(0f, 0f, 0.25f, 1f), tint);

                Host.Drawer.DrawTexture(Host.Drawer.GetStandardTexture(Renderer.StandardTexture.ScrollButton), state,
                    new Engine.Dimension(end - metrics.ScrollArrowWidth, top,
                        metrics.ScrollArrowWidth, height),
                    new Engine.TexCoords(0.75f, 0f, 1f, 1f), tint);
            }

            // Arrow icons are inset by the padding on all four sides and are skipped when the cap
            // or the bar is 4 units or less.
            if (metrics.ScrollArrowWidth > 4f && height > 4f)
            {
                Host.Drawer.DrawTexture(Host.Drawer.GetStandardTexture(Renderer.StandardTexture.LeftArrow), state,
                    new Engine.Dimension(start + metrics.ScrollArrowPadding,
                        top + metrics.ScrollArrowPadding,
                        metrics.ScrollArrowWidth - metrics.ScrollArrowPadding - metrics.ScrollArrowPadding,
                        height - metrics.ScrollArrowPadding - metrics.ScrollArrowPadding), tint);

                Host.Drawer.DrawTexture(Host.Drawer.GetStandardTexture(Renderer.StandardTexture.RightArrow), state,
                    new Engine.Dimension(end - metrics.ScrollArrowWidth + metrics.ScrollArrowPadding,
                        top + metrics.ScrollArrowPadding,
                        metrics.ScrollArrowWidth - metrics.ScrollArrowPadding - metrics.ScrollArrowPadding,
                        height - metrics.ScrollArrowPadding - metrics.ScrollArrowPadding), tint);
            }
        }

        private void RefreshLayout()
        {
            UpdateLayout();
        }

        /// <summary>
        /// A non-zero distance or a non-default call ends any drag. Otherwise the pointer X is
        /// mapped to a value and a part. Part -1 grabs the low end, 1 the high end and 0 the whole
        /// selection. Outside that range (-2 or 2) only a message is logged and no drag starts.
        /// </summary>
        private void HandleJump(sbyte distance, bool isDefault)
        {
            if (distance != 0 || !isDefault)
            {
                EndJump();
                return;
            }

            LayoutOptions range = Range;
            float pointerX = Host.Pointer.X;
            sbyte part;

            float value = this.ValueFromPosition(pointerX, out part);

            if (part < -1 || part > 1)
            {
                if (part == -2)
                {
                    Log2.LogProgress("JUMP LEFT");
                }
                else if (part == 2)
                {
                    Log2.LogProgress("JUMP RIGHT");
                }

                return;
            }

            range.Alignment = part;
            // Stores the offset between the selection's low end and the grab point, so a middle
            // drag keeps the same spot under the pointer. Example: low 0.3 grabbed at value 0.4
            // stores -0.1.
            range.Baseline = range.Leading - value;

            Alignment2 = 1;
            ApplyJumpPosition();
        }

        /// <summary>
        /// Moves the selection to follow the pointer for the part chosen in HandleJump. An end drag
        /// moves one end and pushes it back to keep the minimum span. A middle drag translates both
        /// ends, keeping the span and stopping at the bounds. Example: 0.3..0.5 with Baseline -0.1
        /// and the pointer at 0.7 gives 0.6..0.8. Any other Alignment, such as the idle -2, changes
        /// nothing.
        /// </summary>
        private void ApplyJumpPosition()
        {
            LayoutOptions range = Range;

            float value, low, high;
            float pointerX = Host.Pointer.X;
            sbyte part;
            value = this.ValueFromPosition(pointerX, out part);

            if (range.Alignment == -1)
            {
                low = value;
                high = range.Trailing;
                if (high - low < range.Tracking)
                {
                    low = high - range.Tracking;
                }
            }
            else if (range.Alignment == 1)
            {
                low = range.Leading;
                high = value;
                if (high - low < range.Tracking)
                {
                    high = low + range.Tracking;
                }
            }
            else if (range.Alignment == 0)
            {
                float span = range.Trailing - range.Leading;
                low = value + range.Baseline;
                high = low + span;
                if (low < range.Spacing)
                {
                    low = range.Spacing;
                    high = low + span;
                }
                else if (high > range.Indent)
                {
                    high = range.Indent;
                    low = high - span;
                }
            }
            else
            {
                return;
            }

            // The pointer path marks the change with fromPointer true and always requests
            // notification.
            this.ClampAndSetRange(low, high, true, true);
        }

        private void EndJump()
        {
            LayoutOptions range = Range;
            Alignment2 = 0;

            // Without a pointer change since the last end, nothing is sent. Otherwise the current
            // range is re-applied so listeners get one final notification with fromPointer false,
            // and the flag is cleared.
            if (!range.Wrapped)
            {
                return;
            }

            this.ClampAndSetRange(range.Leading, range.Trailing, false, true);
            range.Wrapped = false;
        }

        /// <summary>
        /// Handles slider keys and returns false for unhandled ones so the caller can pass them on.
        /// Reset sends 0..0, which clamping moves to the lower bound and widens to the minimum
        /// span; with bounds 0..1 and span 0.1 that gives 0..0.1. Centre keeps the span and centres
        /// it in the bounds; with a span of 0.2 in 0..1 that gives 0.4..0.6.
        /// </summary>
        private bool HandleKey2(KeyCode key)
        {
            LayoutOptions range = Range;
            float lowStep = 0f, highStep = 0f;
            if (key == KeyCode.Reset)
            {
                this.ClampAndSetRange(0f, 0f, false, true);
                return true;
            }
            else if (key == KeyCode.Centre)
            {
                float span = range.Trailing - range.Leading;
                float low = (range.Indent - range.Spacing) /
                            2f + range.Spacing - span / 2f;
                float high = low + span;
                this.ClampAndSetRange(low, high, false, true);
                return true;
            }
            else if (Display.IsLowerEndOnly())
            {
                switch (key)
                {
                    case KeyCode.Decrease:
                        lowStep = -1f;
                        break;
                    case KeyCode.Increase:
                        lowStep = 1f;
                        break;
                    default:
                        return false;
                }
            }
            else if (Display.IsUpperEndOnly())
            {
                switch (key)
                {
                    case KeyCode.Decrease:
                        highStep = -1f;
                        break;
                    case KeyCode.Increase:
                        highStep = 1f;
                        break;
                    default:
                        return false;
                }
            }
            else
            {
                switch (key)
                {
                    case KeyCode.Decrease:
                        lowStep = -1f;
                        highStep = -1f;
                        break;
                    case KeyCode.Increase:
                        lowStep = 1f;
                        highStep = 1f;
                        break;
                    default:
                        return false;
                }
            }

            // Each key press moves by 1% of the full bounds. Depending on the display mode, only
            // the low end, only the high end, or both move. Clamping then keeps the result legal.
            float step = (range.Indent - range.Spacing) / 100f;
            this.ClampAndSetRange(range.Leading + lowStep * step, range.Trailing + highStep * step, false, true);
            return true;
        }

        /// <summary>
        /// Each of these members forwards its argument unchanged to a positioning method above.
        /// SetRightAnchor, SetHorizontalAnchor and SetVerticalAnchor are the ones the
        /// anchor-preserving resize methods use to restore position.
        /// </summary>
        public void g(float right) => SetRightX(right);
        public void k(float right) => SetRightX(right);
        public void SetRightAnchor(float right) => SetRightX(right);
        public void MoveRightTo(float right) => SetRightX(right);
        public void H(float bottom) => SetBottomY(bottom);
        public void I(float centreY) => CentreVerticallyAt(centreY);
        public void SetHorizontalAnchor(float centreX) => CentreHorizontally(centreX);
        public void CentreHorizontallyAt(float centreX) => CentreHorizontally(centreX);
        public void SetVerticalAnchor(float centreY) => CentreVerticallyAt(centreY);
        public void SetPositionY(float y) => SetTopY(y);
        public void MoveLeftTo(float x) => SetLeftX(x);
    }
}
