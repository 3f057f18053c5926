/*
 * Keeps a list of timed message boxes stacked at the right of the screen, each built from a
 * wrapped message and an optional title. AddNotification places a new box just below the last one,
 * or at topMargin when ListUtil.A(items) holds. UpdateItems slides the stack up toward topMargin
 * and drops items whose timer reports expiry. DrawItems paints each box and its text with the
 * opacity its timer reports. The list is created on the first add and set back to null when its
 * last item is removed, so every reader checks for null.
 */
using System;
using System.Collections.Generic;
using Engine;
using Utilities;

namespace App.Widgets
{
    public class NotificationPanel
    {
        public class NotificationItem
        {
            public NotificationLine titleLine;

            public NotificationLine[] messageLines;

            public Dimension bounds;
            public float textScale;

            public ColourRGBA? backgroundColour;

            public ColourRGBA? textColour;

            public ColourRGBA? accentColour;
            private TimeUtil.Timer2 timer;
            /// <summary>
            /// Builds the lines and their vertical positions. The box height is 6 + lines × fh + 6,
            /// plus fh + 7 with a title. Example: three lines, fh 10 and a title give 59, with the
            /// first message line at PosY + 28. The boxHeight argument is used as the wrap width
            /// and the box width. The box sits 2 units from the right screen edge.
            /// </summary>
            internal NotificationItem(DisplayProfile Fonts, TextRenderer drawer, float PosY, float boxHeight, float fontScale, string text, string caption)
            {
                textScale = fontScale;

                if (StringUtil.a(caption) && drawer != null)
                {
                    var fh = drawer.TextHeight() * textScale;
                    titleLine = new NotificationLine { text = new LocalizedText(caption), yPosition = PosY + 6 + fh / 2 };
                }

                var lines = TextWrapper.WrapText(text, boxHeight, textScale, drawer);
                // When the ArrayUtil.a test fails or drawer is null, messageLines stays null and
                // bounds is left unset.
                if (ArrayUtil.a(lines, false) && drawer != null)
                {
                    messageLines = new NotificationLine[lines.Length];
                    for (int i = 0; i < lines.Length; i++)
                    {
                        messageLines[i] = new NotificationLine { text = lines[i] };
                    }

                    var fh = drawer.TextHeight() * textScale;
                    var newHeight = 6 + (messageLines.Length * fh) + 6;
                    var dposY = 0f;
                    if (titleLine != null)
                    {
                        dposY = fh + 7;
                        newHeight += dposY;
                    }
                    bounds = new Dimension(Fonts.ScreenMetrics.a().W - boxHeight - 2, PosY, boxHeight, newHeight);

                    var linePos = PosY + 6 + fh / 2 + dposY;
                    foreach (var line in messageLines)
                    {
                        line.yPosition = linePos;
                        linePos += fh;
                    }
                }

                timer = new TimeUtil.Timer2(Fonts) { BHl = 1.0f, BHM = 1.0f, BHN = 5 };
            }

            internal bool IsExpired()
            {
                return timer.B();
            }

            /// <summary>
            /// The opacity is read from the timer's BHQ and applied to every colour in DrawItems.
            /// </summary>
            internal float GetOpacity()
            {
                return timer.BHQ;
            }

            internal string GetTitle()
            {
                var busCaption = titleLine;
                if (busCaption == null)
                {
                    return null;
                }

                var caption = busCaption.text;
                if (caption == null)
                {
                    return null;
                }

                return TextExtensions.Text(caption);
            }

            internal string GetMessage()
            {
                if (messageLines == null)
                {
                    return null;
                }

                // Joins the lines with single spaces and drops the trailing space. HasNotification
                // compares these exact strings.
                var r = "";
                foreach (var t in messageLines)
                {
                    // A line with null text contributes only a space. Lines "Saved" and "game"
                    // give "Saved game".
                    r += (t.text == null ? null : TextExtensions.Text(t.text)) + " ";
                }

                if (r.EndsWith(" "))
                {
                    r = r.Substring(0, r.Length - 1);
                }

                return r;
            }

            /// <summary>
            /// Shifts the box and every line up by the same distance, so text stays inside its box.
            /// </summary>
            internal void MoveBy(float distance)
            {
                bounds.Y -= distance;
                if (messageLines != null)
                {
                    foreach (var line in messageLines)
                    {
                        line.yPosition -= distance;
                    }
                }

                if (titleLine != null)
                {
                    titleLine.yPosition -= distance;
                }
            }

            public class NotificationLine
            {
                public LocalizedText text;
                public float yPosition;
            }
        }

        private DisplayProfile profile;
        private WindowManager windowManager;
        private int whiteTexture;
        private List<NotificationItem> items;
        /// <summary>
        /// One box width per layout value. AddNotification indexes it, so that value must be 0 to
        /// 4.
        /// </summary>
        private float[] widths;
        /// <summary>
        /// Used as the base text scale for new items, not as an alpha.
        /// </summary>
        public float itemAlpha = 0.9f;

        public float topMargin = 3;

        public float spacing = 1;

        public float maxSlideSpeed = 200;

        public NotificationPanel(WindowManager manager)
        {
            windowManager = manager;
            profile = windowManager.Profile;
            whiteTexture = -1;
            widths = new float[] { 170, 200, 180, 270, 180 };
        }

        private TextRenderer GetTextRenderer()
        {
            var bz = windowManager.Fonts;
            return bz?.A(true);
        }

        internal void AddNotification(string message, string title = null, float? scale = null, ColourRGBA? backgroundColour = null, ColourRGBA? foregroundColour = null,
            ColourRGBA? titleColour = null)
        {
            if (items == null)
            {
                items = new List<NotificationItem>();
            }
            float top;
            if (ListUtil.A(items))
            {
                top = topMargin;
            }
            else
            {
                var last = items[items.Count - 1];
                var lastBounds = last.bounds;
                top = lastBounds.Bottom + spacing;
            }
            // The width is chosen by the int value of profile.A(Layout.Unset).
            var width = widths[(int)profile.A(DisplayProfile.Layout.Unset)];
            var itemScale = itemAlpha;
            if (scale != null)
            {
                // An optional scale multiplies the base, so 0.9 × 1.5 gives 1.35.
                itemScale *= (float)scale;
            }
            items.Add(new NotificationItem(profile, this.GetTextRenderer(), top, width, itemScale, message, title) { backgroundColour = backgroundColour, textColour = foregroundColour, accentColour = titleColour });
        }

        internal int GetCount()
        {
            if (items == null)
            {
                return 0;
            }
            return items.Count;
        }

        internal NotificationItem GetItem(int index)
        {
            if (items == null)
            {
                Log2.LogStep("No notifications.");
                return null;
            }
            return ListUtil.A(items, index, true);
        }

        /// <summary>
        /// True when an item matches both message and title under the StringUtil.A tests. Messages
        /// are compared in GetMessage's joined, space-separated form.
        /// </summary>
        internal bool HasNotification(string message, string title)
        {
            if (items == null)
            {
                return false;
            }
            foreach (var item in items)
            {
                var itemMessage = item.GetMessage();
                var itemTitle = item.GetTitle();
                if ((StringUtil.A(itemMessage) && StringUtil.A(message)) || StringUtil.A(itemMessage, message))
                {
                    if ((StringUtil.A(itemTitle) && StringUtil.A(title)) || StringUtil.A(itemTitle, title))
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Returns false when nothing is left to show. The slide upward is capped at maxSlideSpeed
        /// × DeltaSeconds per update, for example 200 × 0.016 = 3.2 units.
        /// </summary>
        internal bool UpdateItems()
        {
            if (items == null)
            {
                return false;
            }
            if (items.Count == 0)
            {
                return false;
            }
            // The slide distance comes from the first item alone and is applied to all of them.
            // After the head expires, the gap closes over later updates at the capped speed.
            var firstTop = items[0].bounds.Y;
            var slide = 0f;
            if (firstTop > topMargin)
            {
                slide = firstTop - topMargin;
            }
            if (slide > 0)
            {
                var maxSlide = maxSlideSpeed * profile.DeltaSeconds;
                if (slide > maxSlide)
                {
                    slide = maxSlide;
                }
            }
            for (int i = 0; i < items.Count; i++)
            {
                var item = items[i];
                if (slide > 0)
                {
                    item.MoveBy(slide);
                }
                if (item.IsExpired())
                {
                    // Stepping i back after RemoveAt keeps the next item from being skipped. The
                    // first item is moved before its expiry check, so expired items are moved too.
                    items.RemoveAt(i);
                    if (items.Count == 0)
                    {
                        // Reset to null so GetCount reports 0, and AddNotification starts a new
                        // list at topMargin.
                        items = null;
                        return false;
                    }
                    i--;
                }
            }
            return true;
        }

        internal bool DrawItems()
        {
            if (items == null)
            {
                return false;
            }
            var renderer = windowManager?.Textures;
            if (renderer == null)
            {
                return false;
            }
            var textRenderer = GetTextRenderer();
            if (textRenderer == null)
            {
                return false;
            }
            // The white texture index is looked up once and cached. -1 means not yet found, and
            // drawing is skipped while no texture is available.
            if (whiteTexture < 0)
            {
                whiteTexture = windowManager.Textures.a(Renderer.StandardTexture.White);
            }
            if (whiteTexture < 0)
            {
                return false;
            }
            foreach (var item in items)
            {
                var opacity = item.GetOpacity();
                ColourRGBA colour;
                if (item.backgroundColour != null)
                {
                    colour = item.backgroundColour.Value;
                    colour = colour.C(opacity);
                }
                else
                {
                    // Without a custom background, SlateGray passed through B(0.2f) is used, with
                    // the item's opacity as its alpha.
                    var grey = Colour.SlateGray;
                    grey = grey.B(0.2f);
                    colour = new ColourRGBA(in grey, opacity);
                }
                windowManager.Textures.A(whiteTexture, Renderer.State.Normal, item.bounds, colour);
                textRenderer.SetUniformScaleInUnitsAll(item.textScale);
                textRenderer.BeginDrawing(1, true);
                if (item.titleLine != null)
                {
                    if (item.accentColour != null)
                    {
                        colour = item.accentColour.Value;
                        colour = colour.C(opacity);
                        textRenderer.SetColourValue(in colour);
                    }
                    else
                    {
                        // Titles default to YellowA, and message text to White, each at 0.8 of the
                        // item's opacity.
                        textRenderer.SetColourWithAlpha(Colour.YellowA, 0.8f * opacity);
                    }
                    textRenderer.DrawTextCentred(item.bounds.Center.X, item.titleLine.yPosition, item.titleLine.text, false);
                }
                if (ArrayUtil.a(item.messageLines, false))
                {
                    if (item.textColour != null)
                    {
                        colour = item.textColour.Value;
                        colour = colour.C(opacity);
                        textRenderer.SetColourValue(in colour);
                    }
                    else
                    {
                        textRenderer.SetColourWithAlpha(Colour.White, 0.8f * opacity);
                    }
                    foreach (var line in item.messageLines)
                    {
                        textRenderer.DrawTextCentred(item.bounds.Center.X, line.yPosition, line.text, false);
                    }
                }
                textRenderer.EndDrawing();
            }
            return true;
        }
    }
}
