/*
 * Turns a line of text into a stream of amplitude values, one value per NextValue call. The text
 * is split on spaces into words, and each word plays its syllables as triangular pulses whose
 * height depends on its vowels. NextValue takes samples from the current word until that word
 * reports it is done, then returns 0 through a 0.1 s wall-clock pause before the next word starts.
 * The out flag becomes true once the last word finishes. Pulse timing comes from the profile's
 * DeltaSeconds, and the pause timing comes from DateTime.UtcNow.
 */
namespace App.Cameras {
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using App.Core;
    using Utilities;

    internal class SyllableSequence {
        private DisplayProfile _profile;

        private class SyllableWord {
            private DisplayProfile _profile;
            private string _text;
            private int _syllables;
            private int _current;
            private float _phase;
            private float _amplitude;

            /// <summary>
            /// An empty word keeps zero syllables, so NextSample reports it finished at once. A
            /// word made only of punctuation counts zero syllables, is given one, and returns
            /// before an amplitude is set, so it plays as one silent pulse. Otherwise the first
            /// vowel found, checked in the order o, u, a, sets the peak: "quota" gets 1, "run" gets
            /// 0.8 and "bit" gets 0.4.
            /// </summary>
            public SyllableWord(DisplayProfile _profile, string _s) {
                this._profile = _profile;
                if (StringUtil.IsEmpty(_s)) {
                    Log2.LogNoteD(null);
                    return;
                }

                this._text = _s;

                this._syllables = SyllableSequence.CountSyllables(_s);

                if (this._syllables <= 0) {
                    this._syllables = 1;
                    return;
                }

                this._current = 0;
                this._phase = 0;
                string ed = _s.ToLower();
                if (ed.Contains('o')) {
                    this._amplitude = 1;
                    return;
                }

                if(ed.Contains('u')) {
                    this._amplitude = 0.8f;
                    return;
                }

                if (ed.Contains('a')) {
                    this._amplitude = 0.6f;
                    return;
                }

                this._amplitude = 0.4f;
                return;
            }

            /// <summary>
            /// Each call advances the phase by 6 * DeltaSeconds and traces a triangle that rises
            /// from 0 to the amplitude at phase 0.5 and falls back; at amplitude 1 and phase 0.25
            /// it returns 0.5. When the phase reaches 1 it resets, moves to the next syllable and
            /// returns 0, and it sets _res once all syllables are spent. With a DeltaSeconds of
            /// 1/60, each syllable takes about ten calls.
            /// </summary>
            public float NextSample(out bool _res) {
                if (this._syllables == 0) {
                    _res = true;
                    return(0f);
                }
                _res = false;

                this._phase += 6f * _profile.DeltaSeconds;
                if (this._phase >= 1f) {
                    this._phase = 0;
                    this._current++;
                    if (this._current >= this._syllables) {
                        _res = true;
                        return(0f);
                    }
                    return(0f);
                }

                if (this._phase >= 0.5f) {
                    return((1f - this._phase) * 2f * this._amplitude);
                }

                return(this._phase * 2f * this._amplitude);
            }

            public override string ToString() {
                return(this._text);
            }
        }

        private List<SyllableWord> _words;
        private int _index;
        /// <summary>
        /// While this is set and not yet reached, NextValue returns silence between words.
        /// </summary>
        private System.DateTime? _until;

        /// <summary>
        /// Splitting on single spaces leaves empty entries where spaces repeat, and HasText filters
        /// those out. Empty input leaves the word list null, so NextValue reports done on its first
        /// call.
        /// </summary>
        public SyllableSequence(DisplayProfile _profile, string _s) {
            this._profile = _profile;
            if (StringUtil.IsEmpty(_s)) {
                Log2.LogNoteD(null);
                return;
            }

            if (EnumNameHelper.NeedsTrim(_s, false, true)) {
                _s = _s.Trim();
            }
            string[] s = _s.Split(' ');
            if (null == s || s.Length == 0) {
                Log2.LogStep("No words.");
                return;
            }
            this._words = new List<SyllableWord>();
            for (int i = 0; i < s.Length; i++) {
                if (StringUtil.HasText(s[i])) {
                    this._words.Add(new SyllableWord(this._profile, s[i]));
                }
            }
            this._index = 0;
            return;
        }

        /// <summary>
        /// _res becomes true when there are no words or when the last word has just finished. When
        /// any other word finishes, this returns 0 and starts a 0.1 s pause, and the next word's
        /// samples begin on the first call after the pause ends.
        /// </summary>
        public float NextValue(out bool _res) {
            if (!ListUtil.HasItems(this._words)) {
                _res = true;
                return(0f);
            }
            _res = false;
            if (this._until.HasValue) {
                if (System.DateTime.UtcNow < this._until.Value) {
                    return(0f);
                }
                this._until = null;
            }
            if (!ListUtil.IsValidIndex(this._words, this._index, false, false)) {
                Log2.LogHint("Words problem.");
                this._index = this._words.Count;
                _res = true;
                return(0f);
            }
            bool ok;
            float re = this._words[this._index].NextSample(out ok);
            if (ok) {
                this._index++;
                if (this._index >= this._words.Count) {
                    _res = true;
                    return(0f);
                }
                this._until = System.DateTime.UtcNow.AddSeconds(0.1);
                return(0f);
            }
            return(re);
        }

        /// <summary>
        /// Lowercases the text, drops punctuation and whitespace, and counts groups of vowels,
        /// treating y as a vowel. A trailing e is not counted, but a final "le" after a consonant
        /// counts again, and the result is raised to at least 1 unless nothing is left. For
        /// example, "make" counts a and e, then drops the e to give 1, and "table" goes from 2 to 1
        /// and back to 2.
        /// </summary>
        private static int CountSyllables(string _s) {
            if (StringUtil.IsEmpty(_s)) {
                return(0);
            }

            _s = _s.ToLower();

            System.Text.StringBuilder pc = new System.Text.StringBuilder();
            foreach (char ch in _s) {
                if (char.IsPunctuation(ch) || char.IsWhiteSpace(ch)) {
                } else {
                    pc.Append(ch);
                }
            }
            string s = pc.ToString();
            if (StringUtil.IsEmpty(s)) {
                return(0);
            }
            int re = 0;
            string vowels = "aeiouy";
            if (vowels.Contains(s[0])) {
                re++;
            }
            for (int i = 1; i < s.Length; i++) {
                if (vowels.Contains(s[i]) && !vowels.Contains(s[i - 1])) {
                    re++;
                }
            }
            if (s.EndsWith("e")) {
                re--;
            }
            if (s.EndsWith("le") && s.Length >= 3 && !vowels.Contains(s[s.Length - 3])) {
                re++;
            }
            if (0 == re) {
                re++;
            }
            return(re);
        }
    }
}
