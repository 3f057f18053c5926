/*
 * Holds a text string with an optional substitute and a cached width for drawing it through a
 * TextRenderer. Translate builds the substitute when the renderer reports unsupported characters.
 * MeasureWidth caches the width of whichever string GetDisplayText would return, and SetValue
 * clears both caches. Only Value carries ProtoMember, so the substitute and width are not
 * serialized and must be rebuilt.
 */
namespace Utilities
{
    using App.Core;
    using System;
    using ProtoBuf;

    [ProtoContract]
    public class LocalizedText : Object
    {
        /// <summary>
        /// Cached result of MeasureWidth; null until measured, after SetValue, or when measured
        /// with a null renderer.
        /// </summary>
        public float? MeasuredWidth;
        private string value;
        private string translated;

        [ProtoMember(1)]
        public String Value
        {
            get { return value; }
            private set { this.value = value; }
        }

        public String CRz => Value;

        public String Text => Value;

        public LocalizedText()
        {}
        public LocalizedText(string text)
        {
            Value = text;
        }

        /// <summary>
        /// A null source gives a null Value instead of throwing.
        /// </summary>
        public LocalizedText(LocalizedText other)
        {
            Value = other?.Value;
        }

        public void SetValue(string text)
        {
            Value = text;
            MeasuredWidth = null;
            translated = null;
        }

        public float? MeasureWidth(TextRenderer textRenderer)
        {
            if (textRenderer == null)
            {
                return (MeasuredWidth = null);
            }
            if (translated != null)
            {
                return (MeasuredWidth = textRenderer.MeasureTextWidth(translated, false, true));
            }
            return (MeasuredWidth = textRenderer.MeasureTextWidth(Value, false, true));
        }

        /// <summary>
        /// The substitute is cleared first, so the early returns (null renderer, null Value, or
        /// fully supported text) leave GetDisplayText returning Value. MeasuredWidth is refreshed
        /// only when a substitution was made.
        /// </summary>
        public void Translate(TextRenderer textRenderer, bool logUnsupported)
        {
            translated = null;
            if (textRenderer == null)
            {
                return;
            }
            if (Value == null)
            {
                return;
            }
            if (textRenderer.HasUnsupportedChars(Value) == false)
            {
                return;
            }
            if (logUnsupported)
            {
                Log2.LogStep("Text has unsupported characters: " + Value);
            }
            translated = textRenderer.SubstituteText(Value);
            // When StringUtil.A holds for the substitute and Value, the substitute is dropped and
            // Value is shown.
            if (translated != null && StringUtil.A(translated, Value))
            {
                translated = null;
            }
            MeasureWidth(textRenderer);
        }

        public String GetDisplayText()
        {
            if (translated == null)
            {
                return Value;
            }
            return translated;
        }

        public override string ToString()
        {
            return Value;
        }
    }
}
