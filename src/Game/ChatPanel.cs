/*
 * Runs an in-game chat panel. It keeps a history of sent and received lines and the line being
 * typed, and from them derives the rows that are laid out and drawn. Input arrives as key and
 * character events through HandleInput, as events from attached buttons through RouteBubbleEvent,
 * as text from a system dialog, or through the ChatSession popup. CommitInput turns the typed line
 * into a message through SendMessage, which invokes the MessageSink and can echo the line back
 * through AddChatLine. AddChatLine appends to `lines`, trims, and calls RebuildVisibleLines, which
 * wraps, trims and positions rows either for the overlay or for the ChatSource list. Tick fades
 * old rows and refreshes the typing label, Draw renders, and Relayout must run after any scale or
 * display change so that line height and column widths are recomputed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Engine;
using Microsoft.Xna.Framework;

namespace Game
{
    /// <summary>
    /// All state is held in instance fields that the public methods change in place. The history,
    /// the visible rows, the input line and the renderer scale are shared by nearly every method,
    /// so the order of calls matters: measuring and drawing set the renderer scale before they use
    /// it.
    /// </summary>
    public class ChatPanel
    {
        /// <summary>
        /// Caps several things at once: RebuildVisibleLines trims history to 40 lines, the backdrop
        /// gets 40 quads, AddChatLine keeps the visible rows below 39 before it adds one, and
        /// overlay wrapping splits long texts into chunks of this many characters.
        /// </summary>
        private const int MaxLines = 40;
        /// <summary>
        /// Used by WrapInput as the limit on where the last space may sit before it searches
        /// backwards from index 99 instead.
        /// </summary>
        private const int MaxLineLength = 100;
        /// <summary>
        /// Maximum text length passed to the system chat dialog opened by OpenChatWindow.
        /// </summary>
        private const int MaxDialogLength = 256;
        /// <summary>
        /// Seconds handed to display.A together with typingNoticeTimer, so that non-forced typing
        /// notices are sent at most this often.
        /// </summary>
        private const double TypingNoticeInterval = 6d;
        private readonly Utilities.DisplayProfile display;
        private readonly Utilities.TextRenderer textRenderer;
        private readonly App.Widgets.WindowManager windowManager;
        private readonly MultiplayerSession2.PreGameProvider preGameProvider;
        /// <summary>
        /// Maps a channel id to a speech bubble; only AddChatLine uses it, and only when the mode
        /// is not Standard.
        /// </summary>
        private readonly ChatPanel.SpeakerLookup speakerLookup;

        /// <summary>
        /// Committed lines in the order they were added, oldest at index 0, one entry per message
        /// and never wrapped. GetLineName and GetLineText index into this list.
        /// </summary>
        private readonly List<ChatPanel.ChatLine> lines;

        // Screen space accumulated text set to draw.
        private readonly List<ChatPanel.ChatLine> visibleLines;

        /// <summary>
        /// Set only in the constructor, to true, so LayoutLines stacks rows downward from topOffset
        /// and the bottomLimit checks in RebuildVisibleLines, CommitInput and AddChatLine apply.
        /// </summary>
        private readonly bool topDown;
        /// <summary>
        /// Drawn in front of the typed text; Relayout measures its width to place the input text
        /// after it.
        /// </summary>
        private readonly Utilities.LocalizedText promptText;
        /// <summary>
        /// Drawn at cursorX with a pulsing alpha while typing; its measured width also widens the
        /// input box in Draw.
        /// </summary>
        private readonly Utilities.LocalizedText cursorText;
        /// <summary>
        /// Receives every outgoing message and every typing notice; when it is null, messages are
        /// only echoed locally.
        /// </summary>
        private ChatPanel.MessageSink messageSink;
        /// <summary>
        /// When true, SendMessage also adds the sender's own message to the panel through
        /// AddChatLine.
        /// </summary>
        private bool echoOwnMessages;
        /// <summary>
        /// True between BeginTyping and EndTyping; HandleKey and HandleChar ignore input while it
        /// is false.
        /// </summary>
        private bool isTyping;
        /// <summary>
        /// Channel id stamped onto outgoing messages; -1 means input is closed, as IsInputClosed
        /// reports.
        /// </summary>
        private int channelId;
        private ChatPanel.ChatMode2 mode;
        /// <summary>
        /// In AddChatLine the matching speaker's bubble gets alpha 0.6 instead of 0.9 before
        /// bubbleAlpha is applied.
        /// </summary>
        private System.Nullable<int> highlightedSpeaker;
        /// <summary>
        /// When true, AddChatLine passes the channel modulo the connection sound count to the
        /// pre-game provider instead of -1.
        /// </summary>
        private bool rotateSlots;
        /// <summary>
        /// Names of remote players currently typing with the time they were last seen; null when
        /// nobody is listed.
        /// </summary>
        private List<ChatPanel.TypingEntry> typingEntries;
        /// <summary>
        /// Time at which typing last ended, so IsTypingOrRecent(true) can report a 0.5 second grace
        /// period.
        /// </summary>
        private double typingEndedAt;
        private ChatPanel.ChatLine inputLine;
        /// <summary>
        /// Allows key nM to open typing when the panel is not already typing.
        /// </summary>
        private bool enterOpensInput;
        /// <summary>
        /// Screen X of the cursor glyph, recomputed by UpdateCursor from inputTextX plus the width
        /// of the typed text.
        /// </summary>
        private float cursorX;
        /// <summary>
        /// Bottom edge used to draw the prompt, the input text and the cursor.
        /// </summary>
        private float baselineY;
        /// <summary>
        /// Allows key nM to open the chat session popup when enterOpensInput is false.
        /// </summary>
        private bool enterOpensSession;
        /// <summary>
        /// Character index of the cursor in the input text, capped at 99 by HandleChar.
        /// </summary>
        private int cursorIndex;
        private float textX;
        private float inputTextX;
        private float originX;
        private float topOffset;
        private float lineHeight;
        /// <summary>
        /// Holds the largest Layout.Height among visible rows, which MeasureLine fills with the
        /// width of the name; LayoutLines derives the name column from it.
        /// </summary>
        private float maxNameWidth;
        private float nameColumnWidth;
        private float nameRightX;
        /// <summary>
        /// Rows whose bottom edge reaches this Y are dropped in top-down layout.
        /// </summary>
        private float bottomLimit;
        /// <summary>
        /// Set by SetInputText so that the next Tick runs WrapInput on the replaced text.
        /// </summary>
        private bool pendingWrap;
        private string playerName;
        /// <summary>
        /// Records that OpenChatWindow opened the window, so that the dialog close callback or
        /// Relayout closes it again through P().
        /// </summary>
        private bool windowOpenedByChat;
        /// <summary>
        /// Holds the text typed into the system dialog until OnChatDialogClosed reads it.
        /// </summary>
        private Engine.StringHolder dialogText;
        /// <summary>
        /// Copy of the input line taken by AddChatLine, so that the line being typed survives a new
        /// row being added.
        /// </summary>
        private ChatPanel.ChatLine savedInputLine;
        private App.Menus.ChatSource chatSource;
        private App.Widgets.Button typingLabel;
        private App.Widgets.Button inputButton;
        private App.Widgets.Button sendButton;
        /// <summary>
        /// Selects the overlay path: only in overlay mode does RebuildVisibleLines fill
        /// visibleLines, Draw draw them over a backdrop, and Tick use the shorter fade delay.
        /// </summary>
        private bool overlayMode;
        private App.Widgets.Backdrop backdrop;
        /// <summary>
        /// Multiplier set by SetScale to 0.5 to 1.5; it scales both line height and the renderer
        /// text scale.
        /// </summary>
        private float textScale;
        private float backdropAlpha;
        /// <summary>
        /// Fill colour for every backdrop quad; its alpha is 0.6 times backdropAlpha.
        /// </summary>
        private Engine.ColourRGBA backdropColour;
        /// <summary>
        /// Bubble size passed to SpeechBubble.Say, set by SetScale to 0.6 to 2.1.
        /// </summary>
        private float bubbleScale;
        private float bubbleAlpha;
        /// <summary>
        /// Passed to SpeechBubble.Say; SetFadeFactor sets it to p + 0.5, within 0.5 to 1.5.
        /// </summary>
        private float fadeFactor;
        private App.Cameras.EmoticonPanel emoticonPanel;
        private App.Widgets.ChatSession chatSession;
        /// <summary>
        /// Line arrays read by StartLoad, one array per file, fed to the session later by
        /// ProcessPendingLoad.
        /// </summary>
        private List<string[]> loadedTexts;
        private string[] extraTexts;
        /// <summary>
        /// Together with loadAt, defers feeding loaded texts into the session until at least one
        /// second after StartLoad or ScheduleLoad.
        /// </summary>
        private bool loadPending;
        private DateTime loadAt;
        /// <summary>
        /// Levels above 1 log method entry and levels of 2 or more log each key and character; any
        /// non-zero level logs chat traffic.
        /// </summary>
        private sbyte debugLevel;
        /// <summary>
        /// Seconds after a row's Timestamp before it starts to fade when not in overlay mode.
        /// </summary>
        private const double FadeDelay = 120d;
        /// <summary>
        /// Shorter fade delay used in overlay mode.
        /// </summary>
        private const double OverlayFadeDelay = 25d;
        /// <summary>
        /// Seconds over which alpha falls from 1 to 0 once the delay has passed.
        /// </summary>
        private const float FadeDuration = 1f;
        /// <summary>
        /// Gap subtracted, with one line height, from the baseline to get bottomLimit in
        /// SetBaselineY.
        /// </summary>
        private const int LineGap = 5;
        /// <summary>
        /// Used both as the uniform popup scale from GetPopupScale and as the alpha of name cells
        /// in the list.
        /// </summary>
        private const float SecondaryAlpha = .7f;
        private const float FullScale = 1f;
        private const float DimAlpha = .6f;
        private const float FullAlpha = 1f;
        private const float HighlightAlpha = .6f;
        /// <summary>
        /// Extra scale applied on top of textScale whenever names are measured or drawn.
        /// </summary>
        private const float NameScale = .85f;

        /// <summary>
        /// Indexed by the layout value that display.A returns; GetTextScale multiplies the chosen X
        /// and Y by textScale and any extra factor.
        /// </summary>
        private readonly Microsoft.Xna.Framework.Vector2[] textScales = new Microsoft.Xna.Framework.Vector2[]
        {
            new Microsoft.Xna.Framework.Vector2(1f, 1f), // 0
            new Microsoft.Xna.Framework.Vector2(2.7f, 1.45f), // 1
            new Microsoft.Xna.Framework.Vector2(1.9f, 2.2f), // 2
            new Microsoft.Xna.Framework.Vector2(1.8f, 1.2f), // 3
            new Microsoft.Xna.Framework.Vector2(1.3f, 1.5f), // 4
        };

        /// <summary>
        /// Indexed the same way as textScales; Relayout multiplies the chosen entry by textScale,
        /// so 18 at scale 1.5 gives 27.
        /// </summary>
        private readonly float[] lineHeights = new float[]
        {
            18f, // 0
            18f, // 1
            27f, // 2
            17f, // 3
            20f, // 4
        };

        /// <summary>
        /// Colour for the prompt, typed text and cursor, and for whole list rows of lines marked
        /// IsUpdated.
        /// </summary>
        private readonly Engine.ColourRGBA inputColour = (Engine.ColourRGBA) Engine.Colour.CyanA3;

        /// <summary>
        /// Six entries indexed by channel % 5, with negative remainders mapped to 5; channel 7 uses
        /// entry 2 and channel -3 uses entry 5, so the last entry serves only negative channels.
        /// </summary>
        private readonly Engine.ColourRGBA[] channelColours =
        {
            (Engine.ColourRGBA) Colour.FernFrond.B(.2f),
            (Engine.ColourRGBA) Colour.DarkSlateBlue.a(.05f),
            (Engine.ColourRGBA) Colour.HippieBlue.B(.2f),
            (Engine.ColourRGBA) Engine.Colour.OrangeA3,
            (Engine.ColourRGBA) Colour.OldBrick.b(.3f),
            (Engine.ColourRGBA) Engine.Colour.Gray2,
        };

        /// <summary>
        /// Five entries indexed by channel % 4 in overlay drawing, with negative remainders mapped
        /// to 4; channel 6 uses entry 2.
        /// </summary>
        private readonly Engine.ColourRGBA[] overlayColours = new Engine.ColourRGBA[]
        {
            (Engine.ColourRGBA) Colour.FernFrond.b(.3f).a(.25f),
            (Engine.ColourRGBA) Colour.HippieBlue.B(0f),
            (Engine.ColourRGBA) Colour.OrangeA.b(.4f).B(.03f),
            (Engine.ColourRGBA) Colour.OldBrick.b(.4f).a(.2f),
            (Engine.ColourRGBA) Engine.Colour.Gray2,
        };

        /// <summary>
        /// Timer state handed by reference to display.A so that SendTypingNotice is rate-limited.
        /// </summary>
        private System.Nullable<double> typingNoticeTimer;
        /// <summary>
        /// Alternates between 0 and 1 on each label refresh to shift the trailing dots.
        /// </summary>
        private sbyte typingDots;
        /// <summary>
        /// Limits UpdateTypingLabel to one refresh per second through display.A.
        /// </summary>
        private System.Nullable<double> typingLabelTimer;
        /// <summary>
        /// Phase advanced each drawn frame to pulse the cursor alpha.
        /// </summary>
        private float cursorPhase;

        /// <summary>
        /// Takes display, renderer, window manager, pre-game provider, speaker lookup and debug
        /// level. The baseline and bottom limit are set here rather than in Reset, so
        /// ReleaseResources keeps them; bottomLimit stays 425 until SetBaselineY recomputes it,
        /// which with the default line height 18 would give 430 - 18 - 5 = 407.
        /// </summary>
        public ChatPanel(Utilities.DisplayProfile p, Utilities.TextRenderer q, App.Widgets.WindowManager r, MultiplayerSession2.PreGameProvider s, ChatPanel.SpeakerLookup t, sbyte u)
        {
            this.display = p;
            this.topDown = true;
            this.textRenderer = q;
            this.windowManager = r;
            this.preGameProvider = s;
            this.speakerLookup = t;
            this.debugLevel = u;
            this.lines = new System.Collections.Generic.List<ChatPanel.ChatLine>();
            this.visibleLines = new System.Collections.Generic.List<ChatPanel.ChatLine>();
            this.inputLine = new ChatPanel.ChatLine();
            this.promptText = new Utilities.LocalizedText("> ");
            this.cursorText = new Utilities.LocalizedText("_");
            if (this.debugLevel > 1) global::Utilities.Log2.LogSuccess(".");
            this.bottomLimit = 425f;
            this.baselineY = 430f;
            this.Reset();
        }

        /// <summary>
        /// Restores the panel defaults: empty history, a fresh input line, no sink, Standard mode
        /// and closed channel -1. It leaves chatSession, emoticonPanel, loadedTexts, rotateSlots
        /// and highlightedSpeaker alone; ReleaseResources clears the first three itself before
        /// calling it.
        /// </summary>
        private void Reset()
        {
            if (this.debugLevel > 1) global::Utilities.Log2.LogSuccess(".");
            this.isTyping = false;
            this.typingEndedAt = 0d;
            this.messageSink = null;
            this.echoOwnMessages = true;
            this.lines.Clear();
            this.visibleLines.Clear();
            this.inputLine = new ChatPanel.ChatLine();
            this.typingEntries = null;
            this.cursorIndex = 0;
            this.originX = 5f;
            this.textX = 5f;
            this.inputTextX = 10f;
            this.topOffset = 5f;
            this.textScale = 1f;
            this.backdropAlpha = 1f;
            this.backdropColour = new Engine.ColourRGBA(0f, 0f, 0f, .6f);
            this.bubbleScale = 1f;
            this.bubbleAlpha = 1f;
            this.fadeFactor = .5f;
            this.lineHeight = 18;
            this.maxNameWidth = 0f;
            this.nameColumnWidth = 50;
            this.nameRightX = 60;
            this.enterOpensInput = true;
            this.cursorX = 0f;
            this.enterOpensSession = true;
            this.pendingWrap = false;
            this.playerName = null;
            this.windowOpenedByChat = false;
            this.dialogText = null;
            this.overlayMode = false;
            this.backdrop = null;
            this.chatSource = null;
            this.typingLabel = null;
            this.inputButton = null;
            this.sendButton = null;
            this.channelId = -1;
            this.mode = ChatPanel.ChatMode2.Standard;
        }

        public void SetDebugLevel(sbyte p)
        {
            this.debugLevel = p;
        }

        /// <summary>
        /// Creates one backdrop quad per possible row, all tinted backdropColour, then LayoutLines
        /// sizes and positions as many as there are visible rows through UpdateBackdrop.
        /// </summary>
        public void RebuildBackdrop()
        {
            if (this.backdrop != null) global::Utilities.Log2.LogNoteA(null);
            this.backdrop = new App.Widgets.Backdrop(this.display, App.Widgets.Backdrop.QuadListMode.BMJ, MaxLines, null);
            for (int i = 0; i < MaxLines; i++)
            {
                this.backdrop.A(i, this.backdropColour);
            }

            this.LayoutLines();
            // Lets an emoticon panel that already exists open again once the backdrop is back.
            if (this.emoticonPanel != null) this.emoticonPanel.TryOpen();
        }

        /// <summary>
        /// Pairs with RebuildBackdrop: frees the quads and the emoticon renderer, while the
        /// emoticon panel object itself is kept.
        /// </summary>
        public void ReleaseBackdrop()
        {
            if (this.backdrop != null)
            {
                this.backdrop.C();
                this.backdrop = null;
            }

            if (this.emoticonPanel != null) this.emoticonPanel.ReleaseRenderer();
        }

        /// <summary>
        /// Input counts as closed when no channel is set or when HasPlayerName fails;
        /// ClearPlayerName causes both.
        /// </summary>
        public bool IsInputClosed()
        {
            return this.channelId < 0 || !this.HasPlayerName();
        }

        /// <summary>
        /// p is the player name, q the channel, r asks to keep the current session, and s asks to
        /// clear the history. With r true and a name already present, only the channel changes and
        /// the layout is refreshed; otherwise a non-null name replaces the stored one and, when s
        /// is true, the lines are cleared.
        /// </summary>
        public void OpenChat(string p, int q, bool r, bool s = true)
        {
            if (this.debugLevel > 1) global::Utilities.Log2.LogSuccess(".");
            this.channelId = q;
            if (r && this.HasPlayerName())
            {
                this.Relayout();
            }
            else
            {
                if (p != null)
                {
                    this.playerName = p;
                }

                if (s)
                {
                    this.ClearLines();
                }

                this.Relayout();
            }
        }

        /// <summary>
        /// Empties history and visible rows and resets the input text through CommitInput(false),
        /// which sends nothing; its row check finds no rows, so nothing more is removed.
        /// </summary>
        private void ClearLines()
        {
            this.lines.Clear();
            this.visibleLines.Clear();
            this.inputLine = new ChatPanel.ChatLine();
            this.CommitInput(false);
            this.Relayout();
        }

        /// <summary>
        /// Direct and Secondary modes both make AddChatLine speak incoming lines through speech
        /// bubbles; Secondary also hides the panel unless typing, turns off input wrapping and
        /// skips overlay rows in Draw. q picks the highlighted speaker and p clears the lines.
        /// </summary>
        public void SetModeDirect(bool p = false, System.Nullable<int> q = default(System.Nullable<int>))
        {
            this.mode = ChatPanel.ChatMode2.Direct;
            this.highlightedSpeaker = q;
            if (p) this.ClearLines();
        }

        public void SetModeSecondary(bool p = false, System.Nullable<int> q = null)
        {
            this.mode = ChatPanel.ChatMode2.Secondary;
            this.highlightedSpeaker = q;
            if (p) this.ClearLines();
        }

        /// <summary>
        /// Standard mode turns bubbles off and clears any highlighted speaker.
        /// </summary>
        public void SetModeStandard(bool p = false)
        {
            this.mode = ChatPanel.ChatMode2.Standard;
            this.highlightedSpeaker = null;
            if (p) this.ClearLines();
        }

        /// <summary>
        /// These short overloads forward to the named methods with the same arguments.
        /// </summary>
        public void A(bool p, System.Nullable<int> q) => this.SetModeDirect(p, q);

        public void a(bool p, System.Nullable<int> q) => this.SetModeSecondary(p, q);

        public void A(bool p) => this.SetModeStandard(p);

        public void A(System.Nullable<float> p) => this.SetTopOffset(p);

        public void A(App.Menus.ChatSource p, App.Widgets.Button q, App.Widgets.Button r, App.Widgets.Button s, bool t) => this.Attach(p, q, r, s, t);

        public void e() => this.Detach();

        /// <summary>
        /// Sets both Enter permissions to the same value.
        /// </summary>
        public void Enable(bool p) => this.SetInputPermissions(p, p);

        public void SetRotateSlots(bool p = true)
        {
            this.rotateSlots = p;
        }

        /// <summary>
        /// p lets key nM start typing; q lets it open the chat session popup, which is tried only
        /// when p is false.
        /// </summary>
        public void SetInputPermissions(bool p, bool q)
        {
            this.enterOpensInput = p;
            this.enterOpensSession = q;
        }

        /// <summary>
        /// Colours the button with ThemeColours.Lh when q is true and white otherwise; a null
        /// button is ignored.
        /// </summary>
        public void SetBubbleHighlight(App.Widgets.Button p, bool q)
        {
            if (p != null)
            {
                p.a(new System.Nullable<Engine.ColourRGBA>(q ? global::Utilities.ThemeColours.Lh : (Engine.ColourRGBA) Engine.Colour.White));
            }
        }

        public void SetTextX(float p)
        {
            this.textX = p;
        }

        /// <summary>
        /// Uses the current lineHeight, so calling it after Relayout keeps the bottom limit matched
        /// to the scale: a baseline of 430 with line height 27 gives 430 - 27 - 5 = 398.
        /// </summary>
        public void SetBaselineY(float p)
        {
            this.baselineY = p;
            this.bottomLimit = p - this.lineHeight - LineGap;
        }

        public float GetTopOffset() => this.topOffset;

        /// <summary>
        /// A null value restores the default offset of 5.
        /// </summary>
        public void SetTopOffset(System.Nullable<float> p)
        {
            if (p.HasValue)
            {
                this.topOffset = p.Value;
            }
            else
            {
                this.topOffset = 5f;
            }
        }

        public void SetOriginX(float p)
        {
            this.originX = p;
        }

        /// <summary>
        /// Moves the input text start and the row origin together.
        /// </summary>
        public void SetPosition(float p)
        {
            this.SetTextX(p);
            this.SetOriginX(p);
        }

        /// <summary>
        /// Sends a rate-limited typing notice first. A chat session then takes priority and its
        /// popup opens at the send button; on hybrid, phone, tablet or headless devices the system
        /// dialog opens; otherwise the typed text is committed, but only while typing.
        /// </summary>
        private void HandleSendButton()
        {
            this.SendTypingNotice(false);
            if (this.chatSession != null)
            {
                this.chatSession.A(this.sendButton, App.Widgets.ChatSession.PopupPlacement.Bnt, this.GetPopupScale(), null, false, false);
            }
            else if (global::Utilities.DeviceDetector.IsHybridPhoneOrTablet() || global::Utilities.DeviceDetector.IsHeadless())
            {
                this.OpenChatWindow();
            }
            else
            {
                if (!this.IsTypingOrRecent(false)) return;
                this.SubmitInput();
            }
        }

        /// <summary>
        /// Opens the session popup anchored to button p, or to the window manager when p is null; q
        /// is passed through. Returns false and logs when no session exists.
        /// </summary>
        public bool SendToTarget(App.Widgets.Button p, bool q)
        {
            if (this.chatSession == null)
            {
                global::Utilities.Log2.LogNoteR(null);
                return false;
            }

            if (p == null)
            {
                return this.chatSession.A(this.windowManager, App.Widgets.ChatSession.PopupPlacement.Bnt, this.GetPopupScale(), null, q, false);
            }

            return this.chatSession.A(p, App.Widgets.ChatSession.PopupPlacement.Bnt, this.GetPopupScale(), null, q, false);
        }

        /// <summary>
        /// Returns a uniform 0.7 popup scale when either display check on Layout.Unset succeeds,
        /// and null otherwise, so that the session keeps its default scale.
        /// </summary>
        private System.Nullable<Microsoft.Xna.Framework.Vector2> GetPopupScale()
        {
            if (this.display.F(Utilities.DisplayProfile.Layout.Unset)) return new Microsoft.Xna.Framework.Vector2(SecondaryAlpha);
            if (this.display.f(Utilities.DisplayProfile.Layout.Unset)) return new Microsoft.Xna.Framework.Vector2(SecondaryAlpha);
            return null;
        }

        /// <summary>
        /// Index 2 sends the owner's text from Ba() straight to the current channel when az()
        /// holds, without touching the input line. Other positive indexes submit the typed text and
        /// reopen typing. Negative indexes copy the owner's text into the input line, and index 0
        /// does nothing.
        /// </summary>
        private void HandleInputButton(App.Widgets.Button.ButtonSnapshot p)
        {
            if (p == null) return;
            if (p.Index == 2)
            {
                if (p.Owner?.az() ?? false)
                {
                    this.SendMessage(this.channelId, p.Owner.Ba(), null);
                }
            }
            else if (p.Index > 0)
            {
                if (this.IsTypingOrRecent(false))
                {
                    this.SubmitInput();
                    // SubmitInput ends typing, so this check always passes and typing reopens at
                    // once for the next message.
                    if (!this.IsTypingOrRecent(false)) this.BeginTyping();
                }
            }
            else if (p.Index < 0)
            {
                this.SetInputText(p.Owner.GetText());
            }
        }

        /// <summary>
        /// p lists file names and q, when not null, is the key for decrypting them. The session is
        /// created or reset and gets the callbacks, with HandleChatItem registered in a second
        /// call. Each file is read as lines; a missing name, a missing file or a rejected result
        /// makes the return false, but the other files still load. The texts go to the session
        /// later, through ScheduleLoad and ProcessPendingLoad.
        /// </summary>
        public bool StartLoad(string[] p, string q, App.Widgets.ChatSession.ChatTextCallback r, App.Widgets.ChatSession.ChatTextLoader s, App.Widgets.ChatSession.ChatTextFilter t, App.Widgets.ChatSession.ChatTextErrorHandler u, bool v, bool w, bool x, string[] y)
        {
            if (p == null)
            {
                global::Utilities.Log2.LogNoteD(null);
                return false;
            }

            if (this.chatSession == null)
            {
                this.chatSession = new App.Widgets.ChatSession();
            }
            else
            {
                this.chatSession.b();
            }

            this.chatSession.A(r, s, t, u, (App.Widgets.ChatSession.clm) null);
            this.chatSession.A(new App.Widgets.ChatSession.ChatTextErrorHandler(this.HandleChatItem));
            this.chatSession.A((App.Widgets.Button.DrawHandler) null);
            this.chatSession.A(v, w);
            this.chatSession.a(x);
            this.loadedTexts = new System.Collections.Generic.List<string[]>();
            bool flag = true;
            foreach (string cj in p)
            {
                if (global::Utilities.StringUtil.a(cj))
                {
                    if (global::App.Core.FileStore.h(cj, true))
                    {
                        string[] dC;
                        if (q == null)
                        {
                            dC = global::App.Core.FileStore.E(cj);
                        }
                        else
                        {
                            // Encrypted files are decrypted and inflated, decoded as UTF-8 and
                            // split on '\n'; plain files are read as lines by FileStore.E.
                            string ck = global::App.Core.DataHelpers.Utf8BytesToString(global::App.Core.PayloadCodec.DecryptAndInflate(q, global::App.Core.FileStore.H(cj)), false);
                            try
                            {
                                dC = ck?.Split('\n');
                            }
                            catch (System.Exception ex)
                            {
                                global::Utilities.Log2.LogException(ex, null);
                                dC = null;
                            }
                        }

                        // Only arrays accepted by ArrayUtil.a are kept; a rejected array counts as
                        // a failure for the return value.
                        if (global::Utilities.ArrayUtil.a<string>(dC, false))
                        {
                            this.loadedTexts.Add(dC);
                        }
                        else
                        {
                            flag = false;
                        }
                    }
                    else
                    {
                        flag = false;
                    }
                }
                else
                {
                    global::Utilities.Log2.LogStep("No filename.");
                    flag = false;
                }
            }

            // y is cloned, so later changes to the caller's array do not reach what
            // ProcessPendingLoad feeds.
            this.extraTexts = global::App.Core.ArrayHelper.CloneArray<string>(y, false);
            this.ScheduleLoad();
            return flag;
        }

        /// <summary>
        /// Each call moves the due time to one second from now in UTC, so repeated calls push the
        /// load back.
        /// </summary>
        public void ScheduleLoad()
        {
            this.loadPending = true;
            this.loadAt = System.DateTime.UtcNow.AddSeconds(1d);
        }

        /// <summary>
        /// Runs only from Tick(true), and only once loadAt has passed. A missing session or missing
        /// texts cancel the request. While chatSession.a() holds it returns with the request still
        /// pending, so it retries each tick. Any exception is logged and the request is cleared, so
        /// a failed load is not retried.
        /// </summary>
        private void ProcessPendingLoad()
        {
            if (!this.loadPending) return;
            if (System.DateTime.UtcNow < this.loadAt) return;
            if (this.chatSession == null || this.loadedTexts == null)
            {
                this.loadPending = false;
                return;
            }

            try
            {
                if (this.chatSession.a()) return;
                this.chatSession?.D();
                this.chatSession?.B(false);
                // loadedTexts is checked again before and during feeding, so that a release during
                // feeding stops the loop.
                if (this.loadedTexts == null) return;
                foreach (var texts in this.loadedTexts)
                {
                    this.chatSession?.A(texts, false);
                    if (this.loadedTexts == null) return;
                }

                // Moves items with Bnq set whose Bnr is neither "Game" nor "Main" from page cm
                // into a temporary page. The do/while repeats removal passes until a full pass
                // finds none, then the items are added back to cm in their original order, and
                // finally the "Game" page is passed to the session.
                if (this.chatSession.c())
                {
                    App.Widgets.ChatSession.ChatPage cp = new App.Widgets.ChatSession.ChatPage("GameTemp");
                    App.Widgets.ChatSession.ChatPage cm = this.chatSession.A(false);
                    for (int i = 0; i < cm.Items.Count; i++)
                    {
                        App.Widgets.ChatSession.ChatItem item = cm.Items[i];
                        if (item.Bnq != null && !global::Utilities.StringUtil.A(item.Bnr, "Game") && !global::Utilities.StringUtil.A(item.Bnr, "Main"))
                        {
                            cp.a(item);
                        }
                    }

                    bool flag;
                    do
                    {
                        flag = false;
                        for (int j = 0; j < cm.Items.Count; j++)
                        {
                            App.Widgets.ChatSession.ChatItem item = cm.Items[j];
                            if (item.Bnq != null && !global::Utilities.StringUtil.A(item.Bnr, "Game") && !global::Utilities.StringUtil.A(item.Bnr, "Main"))
                            {
                                cm.A(item.Bnq);
                                flag = true;
                            }
                        }
                    } while (flag);

                    for (int j = 0; j < cp.Items.Count; j++)
                    {
                        App.Widgets.ChatSession.ChatItem item = cp.Items[j];
                        cm.a(item);
                    }

                    this.chatSession.a(this.chatSession.A("Game", default(System.Nullable<bool>), false), false);
                    this.chatSession.a("Game", default(System.Nullable<bool>), false);
                }

                if (global::Utilities.ArrayUtil.a<string>(this.extraTexts, false))
                {
                    this.chatSession?.A(this.extraTexts, false);
                }
            }
            catch (System.Exception ex)
            {
                global::Utilities.Log2.LogException(ex, null);
            }

            this.loadPending = false;
        }

        /// <summary>
        /// Turns a session item into an outgoing message. The item's text, sound and emoticon
        /// tokens replace the input line, the cursor moves to the end, and CommitInput(true) sends
        /// it on the current channel. A null item or empty text is logged, and true is returned in
        /// every case.
        /// </summary>
        private bool HandleChatItem(App.Widgets.ChatSession.ChatItem p)
        {
            if (p == null)
            {
                global::Utilities.Log2.LogStep("No item.");
                return true;
            }
            else if (global::Utilities.StringUtil.A(p.Bnr))
            {
                global::Utilities.Log2.LogStep("No text.");
                return true;
            }

            if (this.debugLevel != 0)
            {
                global::Utilities.Log2.LogProgress("CHAT: " + p);
            }

            this.inputLine.ChannelIdValue = this.channelId;
            this.inputLine.Text = new Utilities.LocalizedText(p.Bnr);
            this.inputLine.Sound = p.BnS;
            this.inputLine.Emoticons = global::App.Cameras.EmoticonPanel.Tokenize(p.Bnr);
            this.cursorIndex = this.inputLine.Text.Value.Length;
            this.CommitInput(true);
            return true;
        }

        /// <summary>
        /// Detach runs first, so any earlier widgets are dropped even when the new arguments are
        /// null. The list is configured and filled, the typing label's texture follows J()?.g(),
        /// and the input and send buttons are kept only when n() holds. Finally the button text is
        /// synced and the rows are rebuilt.
        /// </summary>
        public void Attach(App.Menus.ChatSource p, App.Widgets.Button q, App.Widgets.Button r, App.Widgets.Button s, bool t)
        {
            this.Detach();
            this.overlayMode = t;
            if (p != null)
            {
                this.chatSource = p;
                this.chatSource.A(false, false, false, false, 0, false, 0f);
                this.chatSource.A(true, 2f, 3f, 0f, true, null, null, false, .4f, false, 0f, null, null, null);
                this.RebuildList();
            }

            if (q != null)
            {
                this.typingLabel = q;
                this.typingLabel.at();
                if (this.typingLabel.J()?.g() ?? false)
                    this.typingLabel.SetStandardTexture(App.Widgets.Renderer.StandardTexture.White);
                else
                    this.typingLabel.SetStandardTexture(App.Widgets.Renderer.StandardTexture.Black);
            }

            if (r != null && r.n())
            {
                this.inputButton = r;
                this.inputButton.SetMaxLengthIfSpecified(103);
                this.inputButton.RequestRedraw();
            }

            if (s != null && s.n())
            {
                this.sendButton = s;
            }

            this.SyncInputButton();
            this.RebuildVisibleLines();
            if (this.debugLevel > 1) global::Utilities.Log2.LogSuccess(".");
        }

        /// <summary>
        /// Clears overlayMode as well, so the following RebuildVisibleLines leaves visibleLines
        /// empty and the overlay shows only the input line.
        /// </summary>
        public void Detach()
        {
            this.chatSource = null;
            this.typingLabel = null;
            this.inputButton = null;
            this.sendButton = null;
            this.overlayMode = false;
            this.SyncInputButton();
            this.RebuildVisibleLines();
            if (this.debugLevel > 1) global::Utilities.Log2.LogSuccess(".");
        }

        /// <summary>
        /// Sizes the list columns in characters. The width per character is a 20-character sample
        /// width divided by 20, and i is the list width over that, or 50 when there is no renderer.
        /// s is the longest name plus 1 and t the longest text. When s + t exceeds i, names longer
        /// than 12 shrink first, down to 12, and any remaining excess caps the text at i minus the
        /// name width. Each line's text is then split into rows of that width.
        /// </summary>
        private void RebuildList()
        {
            if (this.chatSource == null)
            {
                global::Utilities.Log2.LogNoteF(null);
                return;
            }

            this.chatSource.A(3);
            this.chatSource.A(App.Menus.ChatSource.ButtonAnchor.Bottom, null, default(System.Nullable<float>));
            int i = 50;
            Utilities.TextRenderer bs = this.chatSource.Bn();
            if (bs != null)
            {
                this.chatSource.BO();
                float f = bs.MeasureTextWidth("AAaa AAaa AAaa AAaa ", true, true);
                i = (int) (this.chatSource.ad() / (f / 20f));
            }

            System.Nullable<int> q = null;
            System.Nullable<int> r = null;
            int s;
            bool flag = global::Utilities.ListUtil.a<ChatPanel.ChatLine>(this.lines);
            if (flag)
            {
                s = (
                        (IEnumerable<ChatPanel.ChatLine>) this.lines)
                    .Max((ChatPanel.ChatLine line) => global::Utilities.TextExtensions.Length(line.Name) + 1);
            }
            else
            {
                s = 0;
            }


            int t;
            bool flag2 = global::Utilities.ListUtil.a<ChatPanel.ChatLine>(this.lines);
            if (flag2)
            {
                t = (
                    (IEnumerable<ChatPanel.ChatLine>) this.lines).Max((ChatPanel.ChatLine p) =>
                    global::Utilities.TextExtensions.Length(p.Text));
            }
            else
            {
                t = 0;
            }

            // With i = 50, s = 20 and t = 45 the excess is 15; names can give up 8, so q = 12 and
            // 7 remain, giving r = 50 - 12 = 38. With t = 35 instead, the excess of 5 fits, so q =
            // 15 and the text keeps 35.
            if (s + t > i)
            {
                int num = s + t - i;
                int num2 = 12;
                if (s > num2)
                {
                    if (num <= s - num2)
                    {
                        q = new System.Nullable<int>(s - num);
                        num = 0;
                    }
                    else
                    {
                        q = new System.Nullable<int>(num2);
                        num -= s - num2;
                    }
                }

                if (num > 0)
                {
                    System.Nullable<int> nullable = q;
                    int value = nullable.HasValue ? nullable.GetValueOrDefault() : s;
                    r = new System.Nullable<int>(i - value);
                }
            }

            System.Nullable<int> nullable2 = q;
            int num3 = nullable2.HasValue ? nullable2.GetValueOrDefault() : s;
            System.Nullable<int> nullable3 = r;
            int num4 = nullable3.HasValue ? nullable3.GetValueOrDefault() : t;
            int value2 = num3 + num4;
            // Default percentages for the spacer, name and text columns, used when there are no
            // names or texts.
            int[] array = new int[]
            {
                5,
                25,
                75,
            };
            if (value2 > 0)
            {
                // With total 50, i 50 and name width 12 this gives 100/50 = 2, 1200/50 = 24 and
                // 3700/50 = 74, so the text column takes what is left after the name and one
                // spacer character.
                if (value2 <= i)
                {
                    int value3 = i - num3 - 1;
                    array[0] = global::Utilities.MathUtil.a(100f / value2);
                    array[1] = global::Utilities.MathUtil.a(num3 * 100f / value2);
                    array[2] = global::Utilities.MathUtil.a(value3 * 100f / value2);
                }
                else
                {
                    global::Utilities.Log2.LogNoteH(null);
                    array[0] = global::Utilities.MathUtil.a(100f / value2);
                    array[1] = global::Utilities.MathUtil.a(num3 * 100f / value2);
                    array[2] = global::Utilities.MathUtil.a(num4 * 100f / value2);
                }
            }

            this.chatSource.A(array);
            this.chatSource.A(1, Utilities.TextRenderer.HorizontalAlign.Right);
            this.chatSource.A(2, Utilities.TextRenderer.HorizontalAlign.None);
            this.chatSource.a(1, .9f);
            this.chatSource.a(2, 1f);
            this.chatSource.A(App.Menus.ChatSource.ButtonAnchor.Bottom, null, default(System.Nullable<float>));
            this.chatSource.J();
            for (int i2 = 0; i2 < this.lines.Count; i2++)
            {
                ChatPanel.ChatLine line = this.lines[i2];
                // Splits the line's text into chunks of num4 characters through EnumNameHelper.B;
                // each chunk becomes its own list row.
                string[] array2 = global::App.Core.EnumNameHelper.B(line != null ? line.Text?.Value : null, num4);
                for (int j = 0; j < array2.Length; j++)
                {
                    string text = line.Name?.Value;
                    System.Nullable<int> nullable4 = r;
                    int num5;
                    // Names are cut against r, the text width, and only when r is above 3: with r
                    // = 10, a 13-character name becomes its first 7 characters plus "...".
                    bool flag3 = (nullable4.GetValueOrDefault() > 3 & nullable4.HasValue) &&
                                 global::Utilities.StringUtil.B(text) > r.Value;
                    if (flag3)
                    {
                        text = text.Substring(0, r.Value - 3) + "...";
                    }

                    // The name appears only on a line's first chunk, and not on continuation lines
                    // after the first. Texts with emoticons leave the cell empty, and
                    // DrawEmoticonCell draws them instead.
                    num5 = this.chatSource.A(new string[]
                    {
                        "",
                        (j > 0 || line.IsContinuation && i2 > 0) ? "" : text,
                        (line.Emoticons != null) ? "" : array2[j],
                    }, true);
                    if (line.IsUpdated)
                        this.chatSource.A(num5, this.inputColour);
                    else
                    {
                        // Names get 0.7 alpha and texts full alpha in the channel colour, while
                        // lines marked IsUpdated take the input colour for the whole row.
                        int i3 = line.ChannelIdValue % 5;
                        if (i3 < 0) i3 = 5;
                        this.chatSource.A(num5, 1, this.channelColours[i3].c(SecondaryAlpha));
                        this.chatSource.A(num5, 2, this.channelColours[i3].c(1f));
                    }

                    if (line.Emoticons != null)
                    {
                        this.EnsureEmoticons();
                        this.chatSource.A(num5, 2, new App.Menus.ChatSource.CellDrawer(this.DrawEmoticonCell), line.Emoticons);
                    }
                }
            }
        }

        /// <summary>
        /// Draws the emoticon tokens stored as the cell's tag object v. The alpha is the cell
        /// colour's A, or 1 when no colour is given, times 0.8, so the tokens sit slightly dimmer
        /// than text.
        /// </summary>
        private void DrawEmoticonCell(App.Menus.ChatSource p, int q, int r, Utilities.LocalizedText s, Engine.Dimension t, System.Nullable<Engine.ColourRGBA> u, object v)
        {
            if (this.emoticonPanel == null) return;
            if (v == null) return;
            List<App.Cameras.EmoticonPanel.EmoticonToken> list = v as System.Collections.Generic.List<App.Cameras.EmoticonPanel.EmoticonToken>;
            if (global::Utilities.ListUtil.A<App.Cameras.EmoticonPanel.EmoticonToken>(list)) return;
            float num = u.HasValue ? u.Value.A : 1f;
            num *= .8f;
            this.emoticonPanel.LayoutTokens(p.Bn(), t, Utilities.TextRenderer.HorizontalAlign.None, list, num, true, true);
        }

        /// <summary>
        /// Returns true only when the button is the attached send or input button, so the caller
        /// can let other handlers see every other button.
        /// </summary>
        public bool RouteBubbleEvent(App.Widgets.Button p, App.Widgets.Button.ButtonSnapshot q)
        {
            if (p == null)
            {
                return false;
            }

            if (p == this.sendButton)
            {
                this.HandleSendButton();
                return true;
            }

            if (p == this.inputButton)
            {
                this.HandleInputButton(q);
                return true;
            }

            return false;
        }

        /// <summary>
        /// q sets whether sent messages are also echoed into this panel.
        /// </summary>
        public void SetMessageSink(ChatPanel.MessageSink p, bool q)
        {
            if (this.debugLevel > 1) global::Utilities.Log2.LogSuccess(".");
            this.messageSink = p;
            this.echoOwnMessages = q;
        }

        /// <summary>
        /// Every input path, including HandleInput, BeginTyping and OpenChatWindow, first requires
        /// this to pass.
        /// </summary>
        public bool HasPlayerName()
        {
            if (global::Utilities.StringUtil.a(this.playerName))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Also resets the channel, so IsInputClosed reports true afterwards.
        /// </summary>
        public void ClearPlayerName()
        {
            if (this.debugLevel > 1) global::Utilities.Log2.LogSuccess(".");
            this.playerName = null;
            this.channelId = -1;
        }

        /// <summary>
        /// Recomputes line height from the layout table times textScale, and closes a window opened
        /// for the chat dialog. The name column is measured at name scale from a sample string,
        /// with the prompt width giving inputTextX. Visible rows are then measured again and laid
        /// out. LayoutLines replaces the sample-based column with the widest measured name plus 10
        /// whenever any row has a name.
        /// </summary>
        public void Relayout()
        {
            if (this.debugLevel > 1) global::Utilities.Log2.LogSuccess(".");
            this.lineHeight = this.lineHeights[(int) this.display.A(Utilities.DisplayProfile.Layout.Unset)];
            this.lineHeight *= this.textScale;
            if (this.windowOpenedByChat)
            {
                this.windowOpenedByChat = false;
                if (this.windowManager != null) this.windowManager.P();
            }

            if (this.textRenderer != null)
            {
                this.SetCanvasOffset(new System.Nullable<float>(NameScale));
                this.nameColumnWidth = this.textRenderer.MeasureTextWidth("SomeName12 > ", true, true);
                this.SetCanvasOffset(null);
                float lx = this.textRenderer.MeasureTextWidth("> ", true, true);
                this.nameRightX = this.nameColumnWidth - lx;
                this.inputTextX = this.textX + lx;
            }

            for (int i = 0; i < this.visibleLines.Count; i++)
            {
                this.MeasureLine(global::Utilities.ListUtil.A<ChatPanel.ChatLine>(this.visibleLines, i, true));
            }

            if (global::Utilities.ListUtil.a<ChatPanel.ChatLine>(this.visibleLines))
            {
                this.maxNameWidth = (
                        (IEnumerable<ChatPanel.ChatLine>) this.visibleLines)
                    .Max((ChatPanel.ChatLine p) => p.Layout.Height);
            }
            else
            {
                this.maxNameWidth = 0f;
            }

            this.LayoutLines();
        }

        /// <summary>
        /// Returns true only when already typing; both a missing name and a fresh start return
        /// false. Starting resets the input line without sending, activates the input button unless
        /// it has a pending submit or J().G() holds, and sends a rate-limited typing notice.
        /// </summary>
        public bool BeginTyping()
        {
            if (this.debugLevel > 1) global::Utilities.Log2.LogSuccess(".");
            if (this.isTyping) return true;
            if (!this.HasPlayerName())
            {
                global::Utilities.Log2.LogStep("No player name set");
                return false;
            }

            this.isTyping = true;
            this.CommitInput(false);
            if (this.inputButton != null && this.inputButton.n())
            {
                if (!this.inputButton.HasPendingSubmit() && this.inputButton.J() != null)
                {
                    if (!this.inputButton.J().G()) this.inputButton.Activate(1);
                }
            }

            this.SendTypingNotice(false);
            return false;
        }

        /// <summary>
        /// Stamps the end time that IsTypingOrRecent(true) measures its grace period from.
        /// </summary>
        public void EndTyping()
        {
            if (!this.isTyping) return;
            this.isTyping = false;
            this.typingEndedAt = this.display.Time;
        }

        /// <summary>
        /// With p true, typing that ended at 10.0 still counts until display time 10.5.
        /// </summary>
        public bool IsTypingOrRecent(bool p = false)
        {
            if (this.isTyping) return true;
            if (p)
            {
                if (this.display.Time < this.typingEndedAt + 0.5) return true;
            }

            return false;
        }

        /// <summary>
        /// p forces the notice past the rate limit. The notice is a sink call on channel -1 with
        /// null text, which AddChatLine treats as activity only: it updates the typing list and
        /// adds no line.
        /// </summary>
        private void SendTypingNotice(bool p)
        {
            if (!p)
            {
                if (!this.display.A(ref this.typingNoticeTimer, TypingNoticeInterval)) return;
            }

            if (global::Utilities.StringUtil.A(this.playerName))
            {
                global::Utilities.Log2.LogNoteR(null);
                return;
            }

            global::Utilities.Log2.LogInfo("Sending chat active message.");
            this.messageSink?.Invoke(-1, this.playerName, null, default(System.Nullable<App.Widgets.ChatSession.ChatTextSetting>));
        }

        /// <summary>
        /// Removes any entry for the name first. With q true, meaning the message had text, it
        /// stops there, so a real message clears that speaker from the typing label; otherwise the
        /// name is added again with the current time. Nothing happens without an attached typing
        /// label.
        /// </summary>
        private void UpdateTyping(string p, bool q)
        {
            if (this.typingLabel == null) return;
            if (global::Utilities.StringUtil.A(p))
            {
                global::Utilities.Log2.LogNoteD(null);
                return;
            }

            if (this.typingEntries != null)
            {
                this.typingEntries.RemoveAll(entry => global::Utilities.StringUtil.A(entry.Name, p));
            }

            if (q) return;
            if (this.debugLevel != 0)
            {
                global::Utilities.Log2.LogProgress("CHAT: " + p + " is active.");
            }

            if (this.typingEntries == null)
            {
                this.typingEntries = new System.Collections.Generic.List<ChatPanel.TypingEntry>();
            }

            this.typingEntries.Add(new ChatPanel.TypingEntry()
            {
                Name = p,
                LastActive = this.display.Time,
            });
        }

        /// <summary>
        /// Refreshes at most once a second. Entries that IsStale reports are dropped; when
        /// ListUtil.A then holds, the list is reset to null and the label reads "No activity.".
        /// Otherwise the text names one or two typists or says "Some players are typing".
        /// </summary>
        private void UpdateTypingLabel()
        {
            if (this.typingLabel == null) return;
            if (!this.display.A(ref this.typingLabelTimer, 1d)) return;
            if (this.typingEntries != null)
            {
                this.typingEntries.RemoveAll(this.IsStale);
            }

            if (global::Utilities.ListUtil.A<ChatPanel.TypingEntry>(this.typingEntries))
            {
                this.typingEntries = null;
                this.typingLabel.B("No activity.");
                this.typingLabel.at();
                return;
            }

            string text;
            if (this.typingEntries.Count == 1)
            {
                text = string.Format("{0} is typing", this.typingEntries[0]);
            }
            else if (this.typingEntries.Count == 2)
            {
                text = string.Format("{0} & {1} are typing", this.typingEntries[0], this.typingEntries[1]);
            }
            else
            {
                text = "Some players are typing";
            }

            // typingDots goes 0 to 1, giving " ...", then 1 to 2 and back to 0, giving "... ", so
            // the dots shift on each refresh.
            this.typingDots++;
            if (this.typingDots > 1)
            {
                this.typingDots = 0;
            }

            if (this.typingDots == 0)
            {
                text += "... ";
            }
            else if (this.typingDots == 1)
            {
                text += " ...";
            }

            this.typingLabel.B(text);
            this.typingLabel.a(this.typingLabel.J()?.A((Engine.ColourRGBA) Engine.Colour.White4, (Engine.ColourRGBA) Engine.Colour.White1));
            this.typingLabel.n(.9f);
            this.typingLabel.m(.4f);
            // The label is first given room of the text height plus 20, and is then shrunk to text
            // height plus 10. With a list it is placed relative to the list; without one its left
            // edge is kept at 5 or more.
            float num = this.typingLabel.BP() + 10f;
            if (num > 0f)
            {
                this.typingLabel.SetHeightPreserving(num + 10f);
            }

            if (this.chatSource != null)
            {
                this.typingLabel.SetPositionRelativeTo(this.chatSource, 0f, 0f);
                if (num < this.typingLabel.ad())
                {
                    this.typingLabel.SetHeightPreserving(num);
                }
            }
            else
            {
                this.typingLabel.SetHeightPreserving(num);
                if (this.typingLabel.ae() < 5f)
                {
                    this.typingLabel.SetLeftEdge(5f);
                }
            }

            this.typingLabel.N();
        }

        /// <summary>
        /// Each frame it advances emoticon animation, runs the deferred load when p is true, and
        /// applies a wrap requested by SetInputText. A successful wrap resyncs the input button,
        /// cycling it when a submit is pending, and skips fading for that frame. Rows stay opaque
        /// until Timestamp plus the delay, then fade over one second: in overlay mode, a row
        /// stamped at 100 has alpha 0.5 at 125.5 and is removed at 126.
        /// </summary>
        public void Tick(bool p)
        {
            if (this.emoticonPanel != null) this.emoticonPanel.AdvanceFrame();
            if (p) this.ProcessPendingLoad();
            if (this.pendingWrap)
            {
                this.pendingWrap = false;
                if (this.WrapInput() > 0)
                {
                    if (this.inputButton != null)
                    {
                        if (this.inputButton.n())
                        {
                            if (this.inputButton.HasPendingSubmit())
                            {
                                this.inputButton.Deactivate(0);
                                this.SyncInputButton();
                                this.inputButton.Activate(1);
                                return;
                            }

                            this.SyncInputButton();
                        }
                    }

                    return;
                }
            }

            if (global::Utilities.ListUtil.a<ChatPanel.ChatLine>(this.visibleLines))
            {
                for (int i = 0; i < this.visibleLines.Count; i++)
                {
                    ChatPanel.ChatLine x = this.visibleLines[i];
                    double num;
                    if (this.overlayMode)
                    {
                        num = OverlayFadeDelay;
                    }
                    else
                    {
                        num = FadeDelay;
                    }

                    if (this.display.Time >= x.Layout.Timestamp + num)
                    {
                        float num2 = (float) (this.display.Time - x.Layout.Timestamp - num);
                        x.Layout.Alpha = 1f - num2 / FadeDuration;
                        if (x.Layout.Alpha <= 0f)
                        {
                            x.Layout.Alpha = 0f;
                            // Removes the oldest row, which for rows stamped in order is the one
                            // that faded first, then rebuilds. Only one row goes per tick.
                            this.RemoveOldestLine(true);
                            this.RebuildVisibleLines();
                            return;
                        }
                    }
                }
            }

            this.UpdateTypingLabel();
        }

        /// <summary>
        /// Secondary mode shows nothing unless typing, and outside overlay mode the panel needs
        /// both an attached list and active typing. Otherwise it shows while typing or while any
        /// visible row remains.
        /// </summary>
        private bool IsVisible()
        {
            if (this.mode == ChatPanel.ChatMode2.Secondary && !this.isTyping)
            {
                return false;
            }

            if (!this.overlayMode)
            {
                if (this.chatSource == null || !this.isTyping)
                {
                    return false;
                }
            }

            if (this.isTyping || this.visibleLines.Count > 0)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// The emoticon panel draws even when the chat is hidden. In overlay mode outside
        /// Secondary, the backdrop and rows are drawn with names right-aligned at nameRightX and
        /// texts from nameColumnWidth. While typing, a translucent box, the prompt, the input text
        /// and a pulsing cursor are drawn. The render state from G(true) is restored through aL()
        /// at the end.
        /// </summary>
        public void Draw()
        {
            if (this.emoticonPanel != null) this.emoticonPanel.Draw();
            if (!this.IsVisible()) return;
            if (this.textRenderer == null) return;

            bool cn = this.display.RenderState.G(true);
            if (this.overlayMode && this.mode != ChatPanel.ChatMode2.Secondary)
            {
                if (this.backdrop != null) this.backdrop.b();
            }

            this.SetCanvasOffset(null);
            App.Widgets.Renderer m = this.windowManager?.O();
            if (m != null)
            {
                if (this.isTyping || global::Utilities.TextExtensions.HasText(this.inputLine.Text))
                {
                    float padX = 3f;
                    float padY = 2f;
                    float left = this.textX - padX;
                    float top = this.baselineY - this.lineHeight - padY;
                    // The box width sums the prompt, input and cursor widths cached by
                    // UpdateCursor, falls back to 10 when any is missing, then scales and pads: 10
                    // + 50 + 6 = 66 at X scale 1.5 gives 99 + 6 = 105.
                    System.Nullable<float> width = this.promptText.MeasuredWidth + this.inputLine.Text.MeasuredWidth + this.cursorText.MeasuredWidth;
                    if (width == null)
                    {
                        width = 10f;
                    }

                    width = width * this.textRenderer.GetScaleX() + padX + padX;
                    float height = this.lineHeight + padY + padY;
                    m.A(App.Widgets.Renderer.StandardTexture.White, App.Widgets.Renderer.State.Normal,
                        new Engine.Dimension(left, top, width.Value, height),
                        Engine.ColourRGBA.a(.5f));
                }
            }

            this.textRenderer.BeginDrawingWithHost(1, true);
            if (this.overlayMode && this.mode != ChatPanel.ChatMode2.Secondary)
            {
                // The first drawn row always shows its name, even when it continues an earlier
                // message whose first row has scrolled out.
                bool flag = true;
                for (int i = 0; i < this.visibleLines.Count; i++)
                {
                    ChatPanel.ChatLine line = this.visibleLines[i];
                    int j = line.ChannelIdValue % 4;
                    if (j < 0) j = 4;
                    // Rows more than one line above the top are skipped; each row is centred
                    // vertically on half a line height below its Y.
                    if (line.Layout.Y >= -this.lineHeight)
                    {
                        float num7 = line.Layout.Y + this.lineHeight / 2f;
                        float num8 = line.Layout.Alpha * this.backdropAlpha;
                        if (!line.IsContinuation | flag)
                        {
                            this.SetCanvasOffset(new System.Nullable<float>(NameScale));
                            this.textRenderer.SetColourScaled(this.overlayColours[j], .6f * num8);
                            this.textRenderer.DrawTextWithWidth(this.originX + this.nameRightX, num7, Utilities.TextRenderer.HorizontalAlign.Right, Utilities.TextRenderer.VerticalAlign.Middle, line.Name, false);
                        }

                        System.Nullable<float> nullable2 = null;
                        this.SetCanvasOffset(nullable2);
                        this.textRenderer.SetColourScaled(this.overlayColours[j], 1f * num8);
                        if (line.Emoticons == null)
                        {
                            this.textRenderer.DrawTextWithWidth(this.originX + this.nameColumnWidth, num7, Utilities.TextRenderer.HorizontalAlign.None, Utilities.TextRenderer.VerticalAlign.Middle, line.Text, false);
                        }
                        else
                        {
                            this.EnsureEmoticons();
                            // The text batch is closed before emoticons are laid out in a square
                            // of 0.7 times the scaled text height, and reopened afterwards.
                            this.textRenderer.EndDrawing();
                            float num9 = this.textRenderer.TextHeight() * this.textRenderer.GetScaleY() * .7f;
                            Engine.Dimension t = new Engine.Dimension(this.originX + this.nameColumnWidth, num7 - num9 / 2f, num9,
                                num9);
                            this.emoticonPanel.LayoutTokens(this.textRenderer, t, Utilities.TextRenderer.HorizontalAlign.None, line.Emoticons, num8, true, true);
                            this.textRenderer.BeginDrawingWithHost(1, true);
                        }

                        flag = false;
                    }
                }
            }

            if (this.isTyping)
            {
                Engine.ColourRGBA kc = this.inputColour.c(.6f);
                this.textRenderer.SetColourValue(kc);
                this.textRenderer.DrawTextWithWidth(this.textX, this.baselineY, Utilities.TextRenderer.HorizontalAlign.None, Utilities.TextRenderer.VerticalAlign.Bottom, this.promptText, false);
                kc.A = 1f;
                this.textRenderer.SetColourValue(kc);
                this.textRenderer.DrawTextWithWidth(this.inputTextX, this.baselineY, Utilities.TextRenderer.HorizontalAlign.None, Utilities.TextRenderer.VerticalAlign.Bottom, this.inputLine.Text, false);
            }

            if (this.isTyping)
            {
                // The alpha comes from TimeUtil.A advancing cursorPhase by seven times the frame
                // delta, scaled by 0.5 and offset by 0.3.
                float num10 = global::Utilities.TimeUtil.A(ref this.cursorPhase, this.display.DeltaSeconds * 7f) * 0.5f + 0.3f;
                this.textRenderer.SetColourComponents(this.inputColour.R, this.inputColour.G, this.inputColour.B, num10);
                this.textRenderer.DrawTextWithWidth(this.cursorX, this.baselineY, Utilities.TextRenderer.HorizontalAlign.None, Utilities.TextRenderer.VerticalAlign.Bottom, this.cursorText, false);
            }

            this.textRenderer.EndDrawing();
            if (cn) this.display.RenderState.aL();
        }

        /// <summary>
        /// Sets the renderer's text scale to the layout scale times textScale, times p when given.
        /// The renderer is shared, so name code sets NameScale and body code resets with null
        /// before measuring or drawing.
        /// </summary>
        public void SetCanvasOffset(System.Nullable<float> p = null)
        {
            Utilities.TextRenderer bs = this.textRenderer;
            if (bs == null) return;
            Microsoft.Xna.Framework.Vector2 scale = this.GetTextScale(p);
            bs.SetScaleVectorInUnits(scale);
        }

        /// <summary>
        /// With table entry (1, 1), textScale 1.5 and p = 0.85, the result is (1.275, 1.275).
        /// </summary>
        private Microsoft.Xna.Framework.Vector2 GetTextScale(System.Nullable<float> p = null)
        {
            Microsoft.Xna.Framework.Vector2 al = this.textScales[(int) this.display.A(Utilities.DisplayProfile.Layout.Unset)];
            if (!p.HasValue)
            {
                p = new System.Nullable<float>(this.textScale);
            }
            else
            {
                p = new System.Nullable<float>(this.textScale * p.Value);
            }

            return new Microsoft.Xna.Framework.Vector2(al.X * p.Value, al.Y * p.Value);
        }

        /// <summary>
        /// Both inputs must lie in 0 to 1, otherwise the call is logged and changes nothing.
        /// textScale becomes p + 0.5 (0.5 to 1.5) and bubbleScale 1.5q + 0.6 (0.6 to 2.1); Relayout
        /// then applies them.
        /// </summary>
        public void SetScale(float p, float q)
        {
            if (p < 0f || p > 1f)
            {
                global::Utilities.Log2.LogNoteD(null);
                return;
            }

            if (q < 0f || q > 1f)
            {
                global::Utilities.Log2.LogNoteD(null);
                return;
            }

            this.textScale = p * 1f + 0.5f;
            this.bubbleScale = q * 1.5f + 0.6f;
            this.Relayout();
        }

        /// <summary>
        /// Inputs outside 0 to 1 are ignored. backdropAlpha maps to 0.3 to 1, the quad colour to
        /// 0.6 times that (0.18 to 0.6), and bubbleAlpha to 0.2 to 1. Existing quads are recoloured
        /// at once.
        /// </summary>
        public void SetBackdropAlpha(float p, float q)
        {
            if (p < 0f || p > 1f)
            {
                global::Utilities.Log2.LogNoteD(null);
                return;
            }

            if (q < 0f || q > 1f)
            {
                global::Utilities.Log2.LogNoteD(null);
                return;
            }

            this.backdropAlpha = p * .7f + 0.3f;
            this.backdropColour = new Engine.ColourRGBA(0f, 0f, 0f, this.backdropAlpha * .6f);
            this.bubbleAlpha = q * 0.8f + 0.2f;
            if (this.backdrop != null)
            {
                for (int i = 0; i < MaxLines; i++)
                {
                    this.backdrop.A(i, this.backdropColour);
                }
            }
        }

        /// <summary>
        /// Both branches give p + 0.5: 0.2 gives 0.7 and 0.8 gives (0.3) + 1 = 1.3, so the result
        /// runs smoothly from 0.5 to 1.5.
        /// </summary>
        public void SetFadeFactor(float p)
        {
            if (p < 0f || p > 1f)
            {
                global::Utilities.Log2.LogNoteD(null);
                return;
            }

            if (p <= .5f)
            {
                this.fadeFactor = p + .5f;
                return;
            }

            this.fadeFactor = (p - .5f) * 1f + 1f;
        }

        /// <summary>
        /// Needs a window manager and a player name. When windowManager.p() fails, the window is
        /// opened through C(true) and marked so that it is closed again later. The dialog writes
        /// into a fresh dialogText of up to 256 characters, and a typing notice is forced.
        /// </summary>
        public void OpenChatWindow()
        {
            if (this.debugLevel > 1) global::Utilities.Log2.LogSuccess(".");
            if (this.windowManager == null)
            {
                global::Utilities.Log2.LogStep("No mwin");
                return;
            }

            if (!this.HasPlayerName())
            {
                global::Utilities.Log2.LogStep("No player name set");
                return;
            }

            this.windowOpenedByChat = false;
            if (!this.windowManager.p())
            {
                this.windowOpenedByChat = true;
                this.windowManager.C(true);
            }

            this.dialogText = new Engine.StringHolder("");
            this.windowManager.A(App.Widgets.Button.ClickMode.None, false, true);
            this.windowManager.A((string) null, (string) null, this.dialogText, new App.Widgets.WindowManager.DialogCallback(this.OnChatDialogClosed), MaxDialogLength, (App.Widgets.WindowManager.DialogCancelHandler) null, null, null);
            this.SendTypingNotice(true);
        }

        /// <summary>
        /// Closes a window the chat opened, then ignores empty text. Otherwise typing starts if
        /// needed and each character goes through HandleChar, so control characters, leading
        /// spaces, the 99-character cap and wrapping all apply; key mJ then sends and ends typing.
        /// Text already typed is kept, and the dialog text is inserted at the cursor.
        /// </summary>
        private void OnChatDialogClosed(App.Widgets.WindowManager.DialogResult p)
        {
            if (this.windowOpenedByChat && this.windowManager != null) this.windowManager.P();
            if (this.dialogText == null || global::Utilities.StringUtil.A(this.dialogText.Value))
            {
                return;
            }

            if (!this.IsTypingOrRecent(false))
            {
                this.BeginTyping();
            }

            for (int i = 0; i < this.dialogText.Value.Length; i++)
            {
                this.HandleChar(this.dialogText.Value[i]);
            }

            this.HandleKey(Utilities.KeyCode.mJ);
        }

        /// <summary>
        /// Toggles the emoticon panel: an open panel is hidden, otherwise it opens at the button's
        /// ah() and aI() and reports choices to OnEmoticonChosen.
        /// </summary>
        public void ShowBubble(App.Widgets.Button p)
        {
            if (p == null)
            {
                global::Utilities.Log2.LogNoteD(null);
                return;
            }

            this.EnsureEmoticons();
            if (this.emoticonPanel.IsOpen())
            {
                this.emoticonPanel.Hide(true);
                return;
            }

            this.emoticonPanel.Show(p.ah(), p.aI(),
                new App.Cameras.EmoticonPanel.EmoticonHandler(this.OnEmoticonChosen));
        }

        /// <summary>
        /// Created lazily, because rows, cells and bubbles only need it once an emoticon appears.
        /// </summary>
        private void EnsureEmoticons()
        {
            if (this.emoticonPanel != null) return;
            this.emoticonPanel = new App.Cameras.EmoticonPanel(this.display, false);
        }

        public App.Cameras.EmoticonPanel GetEmoticons()
        {
            this.EnsureEmoticons();
            return this.emoticonPanel;
        }

        /// <summary>
        /// Without a player name nothing is consumed. An active session, where chatSession.a()
        /// holds, takes every event. Key nM first tries to open typing or the session popup,
        /// depending on the permissions; other key events go to HandleKey, BJV events are swallowed
        /// while typing, and BJy characters are typed.
        /// </summary>
        public bool HandleInput(in Utilities.InputEvents.InputEvent e)
        {
            if (!this.HasPlayerName())
            {
                return false;
            }

            if (this.chatSession?.a() ?? false)
            {
                return this.chatSession.A(e);
            }

            if (e.Kind == Utilities.InputEvents.InputKind.BJv)
            {
                if (e.Key == Utilities.KeyCode.nM)
                {
                    if (this.enterOpensInput)
                    {
                        if (!this.IsTypingOrRecent(false))
                        {
                            this.BeginTyping();
                            return true;
                        }
                    }
                    else
                    {
                        if (this.enterOpensSession && this.chatSession != null)
                        {
                            if (!this.chatSession.a())
                            {
                                this.SendToTarget(null, false);
                                return true;
                            }
                        }
                    }
                }

                return this.HandleKey(e.Key);
            }
            else if (e.Kind == Utilities.InputEvents.InputKind.BJV)
            {
                if (this.isTyping) return true;
                return false;
            }
            else if (e.Kind == Utilities.InputEvents.InputKind.BJy)
            {
                if (this.isTyping)
                {
                    this.HandleChar(e.BjC);
                    return true;
                }

                return false;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Returns false while no emoticon panel exists, so callers can pass the event on.
        /// </summary>
        public bool HandleEmoticonInput(in Utilities.InputEvents.InputEvent e)
        {
            if (this.emoticonPanel == null)
            {
                return false;
            }

            return this.emoticonPanel.HandleInput(e);
        }

        /// <summary>
        /// Consumes every key while typing. Key mJ sends and ends typing, MU deletes, mh drops the
        /// oldest row, and mK ends typing and discards the text. The cursor position is recomputed
        /// after any key.
        /// </summary>
        private bool HandleKey(Utilities.KeyCode p)
        {
            if (!this.isTyping)
            {
                return false;
            }

            if (this.debugLevel >= 2)
            {
                global::Utilities.Log2.LogSuccess(string.Format("{0} - {1}", p, (int) p));
            }

            if (p == Utilities.KeyCode.mJ)
            {
                this.CommitInput(true);
                this.EndTyping();
            }
            else if (p == Utilities.KeyCode.MU)
            {
                // A cursor beyond the text is logged and clamped. At the end of the text the last
                // character is removed; otherwise the character at the cursor is removed and the
                // cursor steps left, so "abc" with cursor 1 becomes "ac" with cursor 0.
                if (this.cursorIndex > 0)
                {
                    ChatPanel.ChatLine x = this.inputLine;
                    string text = x.Text?.Value;
                    if (global::Utilities.StringUtil.a(text))
                    {
                        if (this.cursorIndex > text.Length)
                        {
                            global::Utilities.Log2.LogStep(string.Format("Cur char was {0} ({1}).", this.cursorIndex, text.Length));
                            this.cursorIndex = text.Length;
                        }

                        if (this.cursorIndex == text.Length)
                        {
                            if (text.Length > 1)
                            {
                                text = text.Substring(0, text.Length - 1);
                            }
                            else
                            {
                                text = "";
                            }

                            this.cursorIndex = text.Length;
                        }
                        else
                        {
                            try
                            {
                                text = text.Remove(this.cursorIndex, 1);
                                if (this.cursorIndex > 0)
                                {
                                    this.cursorIndex--;
                                }
                            }
                            catch (System.Exception ex)
                            {
                                global::Utilities.Log2.LogException(ex, null);
                            }
                        }

                        x.Text.SetValue(text);
                        // Marking the line updated and restamping it keeps it at full alpha in the
                        // list and resets its fade.
                        x.IsUpdated = true;
                        x.Layout.Timestamp = this.display.Time;
                        this.SyncInputButton();
                    }
                }
            }
            else if (p == Utilities.KeyCode.mh)
            {
                this.RemoveOldestLine(true);
            }
            else if (p == Utilities.KeyCode.mK)
            {
                this.EndTyping();
                this.CommitInput(false);
            }

            this.UpdateCursor();
            return true;
        }

        /// <summary>
        /// Saves the renderer scale, measures the typed text at body scale to place the cursor,
        /// caches the text's measured width for the input box in Draw, and restores the saved
        /// scale.
        /// </summary>
        private void UpdateCursor()
        {
            if (this.textRenderer != null)
            {
                float num;
                float num2;
                this.textRenderer.GetScaleValues(out num, out num2);
                this.SetCanvasOffset(null);
                this.cursorX = this.inputTextX +
                           this.textRenderer.MeasureTextWidth(this.inputLine.Text?.Value, true, true);
                this.inputLine.Text?.MeasureWidth(this.textRenderer);
                this.textRenderer.SetScale(num, num2);
            }
        }

        /// <summary>
        /// Characters below space are swallowed. WrapInput returning 2 means the 99-character limit
        /// is reached with no space to break at, so the character is dropped. A leading space is
        /// refused, and the cursor never passes 99. The character is inserted at the cursor, or
        /// appended when the cursor is past the end.
        /// </summary>
        private bool HandleChar(char p)
        {
            if (!this.isTyping)
            {
                return false;
            }

            if (this.debugLevel >= 2)
            {
                global::Utilities.Log2.LogSuccess(string.Format("{0} - {1}", p, (int) p));
            }

            if (p < ' ')
            {
                return true;
            }

            if (this.WrapInput() == 2)
            {
                return true;
            }

            if (this.cursorIndex <= 0 && p == ' ')
            {
                return true;
            }

            if (this.cursorIndex >= 99)
            {
                this.cursorIndex = 99;
                return true;
            }

            ChatPanel.ChatLine x = this.inputLine;
            string text = x.Text?.Value;
            int num = 0;
            if (global::Utilities.StringUtil.a(text))
            {
                num = text.Length;
            }

            try
            {
                if (this.cursorIndex > num)
                {
                    text += p.ToString();
                }
                else
                {
                    text = text.Insert(this.cursorIndex, p.ToString());
                }

                this.cursorIndex++;
            }
            catch (System.Exception ex)
            {
                global::Utilities.Log2.LogException(ex, null);
            }

            x.IsUpdated = true;
            x.Layout.Timestamp = this.display.Time;
            this.inputLine.Text.SetValue(text);
            this.UpdateCursor();
            this.SyncInputButton();
            this.SendTypingNotice(false);
            return true;
        }

        /// <summary>
        /// Returns 0 when no wrap is needed (Secondary mode or cursor below 99), 1 after wrapping,
        /// and 2 when the text has no usable space. On a wrap, the text before the last space is
        /// sent and the word after it carries into the new input line, with the cursor at its end.
        /// </summary>
        private sbyte WrapInput()
        {
            if (this.mode == ChatPanel.ChatMode2.Secondary)
            {
                return 0;
            }

            if (this.cursorIndex < 99)
            {
                return 0;
            }

            ChatPanel.ChatLine line = this.inputLine;
            System.Nullable<int> value = line.Text?.Value?.LastIndexOf(' ');
            System.Nullable<int> nullable = value;
            int num = MaxLineLength;
            if (nullable.GetValueOrDefault() >= num & nullable.HasValue)
            {
                try
                {
                    // When the last space sits at index 100 or later, the search runs backwards
                    // from index 99 over 99 characters, down to index 1.
                    value = new System.Nullable<int>((line.Text.Value).LastIndexOf(' ', 99, 99));
                }
                catch (System.Exception ex)
                {
                    global::Utilities.Log2.LogException(ex, null);
                }
            }

            // With a last space at 93 in "... hello world", "... hello" is sent and "world"
            // remains with the cursor at 5; with no space, LastIndexOf gives -1 and the method
            // returns 2.
            if (value.HasValue && value.Value >= 0)
            {
                string text = null;
                try
                {
                    text = line.Text?.Value.Substring(value.Value + 1);
                }
                catch (System.Exception ex)
                {
                    global::Utilities.Log2.LogException(ex, null);
                }

                line.Text.SetValue(line.Text.Value.Substring(0, value.Value));
                this.CommitInput(true);
                // Read again because CommitInput can echo through AddChatLine, which replaces
                // inputLine with a copy.
                line = this.inputLine;
                line.Text.SetValue(line.Text.Value + text);
                this.cursorIndex = this.cursorIndex + text.Length;
                return 1;
            }

            return 2;
        }

        /// <summary>
        /// Mirrors the typed text into the attached input button, or clears it; buttons for which
        /// n() fails are left alone.
        /// </summary>
        private void SyncInputButton()
        {
            if (this.inputButton == null || !this.inputButton.n())
            {
                return;
            }

            if (this.inputLine.Text == null || global::Utilities.TextExtensions.Length(this.inputLine.Text) <= 0)
            {
                this.inputButton.SetText("", false);
                return;
            }

            this.inputButton.SetText(this.inputLine.Text.Value, false);
        }

        /// <summary>
        /// Trims history to 40 lines from the front and refills visibleLines only in overlay mode.
        /// Texts shorter than 40 characters are copied as they are, and longer ones are split into
        /// 40-character chunks, the later chunks marked continued and wrapped. Rows are laid out,
        /// then dropped from the top while the checked row reaches bottomLimit. With an attached
        /// list, the list is rebuilt, and its position is restored through B(num) or reset through
        /// O().
        /// </summary>
        private void RebuildVisibleLines()
        {
            while (this.lines.Count > MaxLines)
            {
                this.lines.RemoveAt(0);
            }

            this.visibleLines.Clear();
            if (this.overlayMode)
            {
                if (global::Utilities.ListUtil.a<ChatPanel.ChatLine>(this.lines))
                {
                    int i = MaxLines;
                    for (int j = 0; j < this.lines.Count; j++)
                    {
                        ChatPanel.ChatLine line = this.lines[j];
                        if (global::Utilities.TextExtensions.Length(line.Text) < i)
                        {
                            this.visibleLines.Add(new ChatPanel.ChatLine(line));
                        }
                        else
                        {
                            string[] array = global::App.Core.EnumNameHelper.B(line.Text.Value, i);
                            for (int k = 0; k < array.Length; k++)
                            {
                                ChatPanel.ChatLine part = new ChatPanel.ChatLine(line);
                                part.Text = new Utilities.LocalizedText(array[k]);
                                if (k > 0)
                                {
                                    part.IsContinuation = true;
                                    part.Layout.IsWrapped = true;
                                }
                                else
                                {
                                    part.Layout.IsWrapped = false;
                                }

                                this.MeasureLine(part);
                                this.visibleLines.Add(part);
                            }
                        }
                    }
                }

                while (this.visibleLines.Count > MaxLines)
                {
                    this.visibleLines.RemoveAt(0);
                }

                this.LayoutLines();
                // With defaults 5, 18 and 425, the row at index 22 ends at 5 + 396 + 18 = 419 and
                // fits, while the row at index 23 would end at 437; so at most 23 rows remain.
                while (this.topDown && global::Utilities.ListUtil.a<ChatPanel.ChatLine>(this.visibleLines) &&
                       global::Utilities.ListUtil.a<ChatPanel.ChatLine>(this.visibleLines, true)?.Layout.Y + this.lineHeight >= this.bottomLimit)
                {
                    this.visibleLines.RemoveAt(0);
                    this.LayoutLines();
                }
            }

            if (this.chatSource != null)
            {
                this.chatSource.Y();
                int num = this.chatSource.P();
                bool flag = false;
                // When lines.Count - 2 is at most p(), O() is called after the rebuild; otherwise
                // the value saved from P() is handed back through B.
                if (this.lines.Count - 2 <= this.chatSource.p())
                {
                    flag = true;
                }

                this.RebuildList();
                if (flag)
                {
                    this.chatSource.O();
                }
                else
                {
                    this.chatSource.B(num);
                }

                this.chatSource.E(true);
            }
        }

        /// <summary>
        /// Top-down rows sit at topOffset plus lineHeight times their index, so 5, 23 and 41 for
        /// the first three at height 18. The widest name gives the name column plus 10, with names
        /// right-aligned 6 before the text.
        /// </summary>
        private void LayoutLines()
        {
            this.maxNameWidth = 0f;
            for (int i = 0; i < this.visibleLines.Count; i++)
            {
                ChatPanel.ChatLine line = this.visibleLines[i];
                if (this.topDown)
                {
                    line.Layout.Y = this.topOffset + this.lineHeight * i;
                }
                else
                {
                    line.Layout.Y = this.bottomLimit - this.lineHeight * (this.visibleLines.Count - 1 - i);
                }

                if (line.Layout.Height > this.maxNameWidth)
                {
                    this.maxNameWidth = line.Layout.Height;
                }
            }

            if (this.textRenderer != null)
            {
                if (this.maxNameWidth > 0f)
                {
                    this.nameColumnWidth = this.maxNameWidth + 10f;
                    this.nameRightX = this.nameColumnWidth - 6f;
                }
            }

            this.UpdateBackdrop();
        }

        /// <summary>
        /// Shows one quad per visible row, spanning the name column, the text width and 4 more, and
        /// one line high.
        /// </summary>
        private void UpdateBackdrop()
        {
            if (this.backdrop == null) return;
            this.backdrop.A(this.visibleLines.Count);

            for (int i = 0; i < this.visibleLines.Count; i++)
            {
                ChatPanel.ChatLine x = this.visibleLines[i];
                if (i < MaxLines)
                {
                    Engine.Dimension q = new Engine.Dimension(this.originX, x.Layout.Y, this.nameColumnWidth + x.Layout.Width + 4f,
                        this.lineHeight);
                    this.backdrop.A(i, q);
                }
            }
        }

        /// <summary>
        /// With p true, non-empty input is sent first. A row is then freed when the visible rows
        /// are full or the next row would reach bottomLimit; with defaults, 5 + 18 × 24 = 437 frees
        /// a row once 23 are visible. Finally the input text is cleared and restamped and the
        /// cursor reset.
        /// </summary>
        private void CommitInput(bool p)
        {
            if (this.debugLevel > 1) global::Utilities.Log2.LogSuccess(p.ToString());
            if (p)
            {
                Utilities.LocalizedText br = this.inputLine.Text;
                bool bs;
                if (br == null)
                {
                    bs = false;
                }
                else
                {
                    bs = (
                        global::Utilities.TextExtensions.Length(br) > 0);
                }

                if (bs)
                {
                    this.SendMessage(this.inputLine.ChannelIdValue, this.inputLine.Text?.Value, this.inputLine.Sound);
                }
            }

            if (this.visibleLines.Count >= MaxLines || this.topDown && this.topOffset + this.lineHeight * (this.visibleLines.Count + 1) >= this.bottomLimit)
            {
                this.RemoveOldestLine(true);
            }

            this.inputLine.Text = new Utilities.LocalizedText("");
            this.inputLine.Layout.Timestamp = this.display.Time;
            this.inputLine.Layout.Alpha = 1f;
            this.inputLine.IsUpdated = true;
            this.LayoutLines();
            this.cursorIndex = 0;
            this.UpdateCursor();
            this.SyncInputButton();
        }

        /// <summary>
        /// Empty text is never sent. The sink gets the channel, player name, text and optional
        /// setting; with echo on, the text is added locally as an updated line, with the typing and
        /// bubble handling active.
        /// </summary>
        private void SendMessage(int p, string q, System.Nullable<App.Widgets.ChatSession.ChatTextSetting> r)
        {
            if (global::Utilities.StringUtil.A(q))
            {
                return;
            }

            this.messageSink?.Invoke(p, this.playerName, q, r);
            if (this.echoOwnMessages)
            {
                if (global::Utilities.StringUtil.A(q, this.inputLine.Text?.Value))
                {
                    string text = this.inputLine.Text?.Value;
                    this.AddChatLine(p, this.playerName, text, r, true, false);
                }
                else
                {
                    this.AddChatLine(p, this.playerName, q, r, true, false);
                }
            }
        }

        /// <summary>
        /// Records the row Ys and removes the first visible row, and removes the first history line
        /// too unless that row was a wrapped chunk, so a multi-row message leaves history with its
        /// first chunk. When the row that ListUtil.A returns no longer matches the first history
        /// line, another line is dropped and everything is rebuilt. Otherwise each remaining row
        /// takes its predecessor's Y, moving up one slot. p false skips layout so that callers can
        /// batch removals.
        /// </summary>
        private void RemoveOldestLine(bool p = true)
        {
            if (this.debugLevel > 1) global::Utilities.Log2.LogSuccess(".");
            if (this.visibleLines.Count <= 0) return;
            float[] array = new float[this.visibleLines.Count];
            for (int i = 0; i < this.visibleLines.Count; i++)
            {
                array[i] = this.visibleLines[i].Layout.Y;
            }

            if (!this.visibleLines[0].Layout.IsWrapped && this.lines.Count > 0)
            {
                this.lines.RemoveAt(0);
            }

            this.visibleLines.RemoveAt(0);
            if (global::Utilities.ListUtil.a<ChatPanel.ChatLine>(this.lines) && global::Utilities.ListUtil.a<ChatPanel.ChatLine>(this.visibleLines) &&
                !global::Utilities.ListUtil.A<ChatPanel.ChatLine>(this.visibleLines, true).Layout.IsWrapped &&
                !global::Utilities.TextExtensions.SameText(global::Utilities.ListUtil.A<ChatPanel.ChatLine>(this.visibleLines, true).Text, this.lines[0].Text))
            {
                global::Utilities.Log2.LogStep("Texts problem.");
                this.lines.RemoveAt(0);
                this.RebuildVisibleLines();
                return;
            }

            for (int j = 0; j < this.visibleLines.Count; j++)
            {
                this.visibleLines[j].Layout.Y = array[j];
            }

            if (p) this.LayoutLines();
        }

        /// <summary>
        /// p is the channel, q the speaker, r the text, s a bubble setting, t marks the line as
        /// updated, and u skips the typing list, sounds and bubbles. A null speaker is ignored, and
        /// empty text only updates the typing list. The input line is saved, rows are trimmed below
        /// 39, and the new line is built, measured and added to history. The input line is then
        /// restored below the rows and everything is rebuilt.
        /// </summary>
        public void AddChatLine(int p, string q, string r, System.Nullable<App.Widgets.ChatSession.ChatTextSetting> s, bool t, bool u = false)
        {
            if (q == null)
            {
                return;
            }

            if (!u)
            {
                this.UpdateTyping(q, global::Utilities.StringUtil.a(r));
            }

            if (global::Utilities.StringUtil.A(r))
            {
                return;
            }

            if (this.debugLevel != 0)
            {
                global::Utilities.Log2.LogProgress("CHAT: " + q + ": '" + r + "' (LP:" + global::Utilities.BoolFormatter.b(t) + ")");
            }

            if (!u)
            {
                int num;
                if (this.rotateSlots)
                {
                    // With rotateSlots, channel 5 and three sounds pass 2; otherwise -1 is passed,
                    // and after the line is added -1 is passed again.
                    num = p % MultiplayerSounds.GetConnectionSoundCount();
                }
                else
                {
                    num = -1;
                }

                this.preGameProvider?.Invoke()?.a(num);
            }

            if (this.mode != ChatPanel.ChatMode2.Standard)
            {
                if (this.speakerLookup != null)
                {
                    if (!u)
                    {
                        App.Cameras.SpeechBubble cj = this.speakerLookup(p);
                        if (cj != null)
                        {
                            // The highlighted speaker's bubble uses 0.6 and others use 0.9, times
                            // bubbleAlpha: 0.9 × 0.6 = 0.54 at the default-minimum setting of 0.6.
                            float num2 = (this.highlightedSpeaker.GetValueOrDefault() == p & this.highlightedSpeaker.HasValue)
                                ? .6f
                                : .9f;
                            cj.Say(r, null, 0.0, this.bubbleScale, num2 * this.bubbleAlpha, s == null, this.fadeFactor,
                                this.overlayMode && this.mode == ChatPanel.ChatMode2.Standard);
                            // The setting picks a bubble animation: Bnx opens, BnY closes, and Bny
                            // and BnZ pulse the upper or lower part.
                            if (s.HasValue)
                            {
                                switch (s.Value)
                                {
                                    case App.Widgets.ChatSession.ChatTextSetting.Bnx:
                                        cj.StartOpening();
                                        break;
                                    case App.Widgets.ChatSession.ChatTextSetting.BnY:
                                        cj.StartClosing();
                                        break;
                                    case App.Widgets.ChatSession.ChatTextSetting.Bny:
                                        cj.StartUpperPulse(1f, 1f);
                                        break;
                                    case App.Widgets.ChatSession.ChatTextSetting.BnZ:
                                        cj.StartLowerPulse(1f, 1f);
                                        break;
                                }
                            }
                        }
                    }
                }
            }

            this.savedInputLine = new ChatPanel.ChatLine(this.inputLine);
            while (this.visibleLines.Count >= MaxLines - 1)
            {
                this.RemoveOldestLine(false);
            }

            ChatPanel.ChatLine x = new ChatPanel.ChatLine();
            x.ChannelIdValue = p;
            x.Name = (
                    global::Utilities.StringUtil.a(q)
                )
                ? new Utilities.LocalizedText(q)
                : null;
            x.Text = new Utilities.LocalizedText(r);
            x.Emoticons = App.Cameras.EmoticonPanel.Tokenize(r);
            x.Layout.Y = this.savedInputLine.Layout.Y;
            x.Layout.Alpha = 1f;
            x.Layout.Timestamp = this.display.Time;
            x.IsUpdated = t;
            // A line from the same speaker as the last visible row continues it and keeps its
            // column; a new speaker flips the column between 0 and 1, so speakers A, A, B get
            // columns 0, 0, 1.
            if (this.visibleLines.Count > 0)
            {
                Utilities.LocalizedText bs = x.Name;
                bool bt;
                if (bs == null)
                {
                    bt = false;
                }
                else
                {
                    bt = (
                        global::Utilities.StringUtil.A(bs.Value,
                            global::Utilities.ListUtil.a<ChatPanel.ChatLine>(this.visibleLines, true)?.Name?.Value));
                }

                if (bt)
                {
                    x.IsContinuation = true;
                    x.Layout.Column = global::Utilities.ListUtil.a<ChatPanel.ChatLine>(this.visibleLines, true).Layout.Column;
                }
                else
                {
                    x.IsContinuation = false;
                    x.Layout.Column = (sbyte) (1 - global::Utilities.ListUtil.a<ChatPanel.ChatLine>(this.visibleLines, true).Layout.Column);
                }
            }
            else
            {
                x.IsContinuation = false;
                x.Layout.Column = 0;
            }

            if (this.textRenderer != null)
            {
                this.MeasureLine(x);
            }
            else
            {
                x.Layout.Width = 0f;
                x.Layout.Height = 0f;
            }

            this.lines.Add(new ChatPanel.ChatLine(x));
            int num3 = this.visibleLines.Count + 1;
            // Frees another row when the added line would fill the rows: with defaults, 5 + 18 ×
            // (num3 + 2) reaches 425 once num3 is 22, that is with 21 rows already visible.
            if (num3 >= MaxLines || this.topDown && this.topOffset + this.lineHeight * (num3 + 2) >= this.bottomLimit)
            {
                this.RemoveOldestLine(true);
            }

            this.inputLine = new ChatPanel.ChatLine(this.savedInputLine);
            if (this.topDown)
            {
                this.inputLine.Layout.Y = this.topOffset + this.lineHeight * num3;
            }

            this.SyncInputButton();
            this.RebuildVisibleLines();
            if (!u)
            {
                this.preGameProvider?.Invoke()?.a(-1);
            }
        }

        /// <summary>
        /// Width is the text width at body scale; emoticon rows add each token's width, counting
        /// each emoticon as the width of "hh ". Height stores the name width at name scale. The
        /// renderer is left at name scale, so Draw and UpdateCursor reset it before body text.
        /// </summary>
        private void MeasureLine(ChatPanel.ChatLine p)
        {
            if (this.textRenderer == null)
            {
                return;
            }

            if (p == null)
            {
                global::Utilities.Log2.LogNoteD(null);
                return;
            }

            this.SetCanvasOffset(null);
            if (global::Utilities.ListUtil.a<App.Cameras.EmoticonPanel.EmoticonToken>(p.Emoticons))
            {
                p.Layout.Width = 0f;
                foreach (App.Cameras.EmoticonPanel.EmoticonToken token in p.Emoticons)
                {
                    if (token.EmoticonCode != null)
                    {
                        p.Layout.Width += this.textRenderer.MeasureTextWidth("hh ", true, true);
                    }
                    else
                    {
                        p.Layout.Width += this.textRenderer.MeasureTextWidth(token.Text?.Value, true, true);
                    }
                }
            }
            else
            {
                p.Layout.Width = this.textRenderer.MeasureTextWidth(p.Text?.Value, true, true);
            }

            this.SetCanvasOffset(new System.Nullable<float>(NameScale));
            p.Layout.Height = this.textRenderer.MeasureTextWidth(p.Name?.Value, true, true);
        }

        /// <summary>
        /// Does nothing unless typing; otherwise sends the text and closes input.
        /// </summary>
        private void SubmitInput()
        {
            if (this.isTyping)
            {
                this.CommitInput(true);
                this.EndTyping();
            }
        }

        /// <summary>
        /// Null or empty text discards any typing. Other text starts typing if needed and replaces
        /// the input line whole, with one leading space stripped and the cursor at the end. The
        /// input line is placed below the visible rows, and the wrap is deferred to the next Tick.
        /// </summary>
        public void SetInputText(string p)
        {
            if (p == null || global::Utilities.StringUtil.A(p))
            {
                if (!this.isTyping) return;
                this.CommitInput(false);
                this.EndTyping();
                return;
            }

            if (!this.isTyping)
            {
                this.BeginTyping();
            }

            this.inputLine.Layout.Y = this.topOffset + this.lineHeight * this.visibleLines.Count;
            this.inputLine.Layout.Timestamp = this.display.Time;
            this.inputLine.Layout.Alpha = 1f;
            this.inputLine.IsUpdated = true;
            if (p[0] != ' ')
            {
                this.inputLine.Text = new Utilities.LocalizedText(p);
                this.cursorIndex = p.Length;
            }
            else
            {
                if (p.Length > 1)
                {
                    this.inputLine.Text = new Utilities.LocalizedText(p.Substring(1));
                    this.cursorIndex = global::Utilities.TextExtensions.Length(this.inputLine.Text);
                }
            }

            this.UpdateCursor();
            this.pendingWrap = true;
        }

        public int GetLineCount()
        {
            if (this.lines == null)
            {
                global::Utilities.Log2.LogNoteH(null);
                return 0;
            }

            return this.lines.Count;
        }

        /// <summary>
        /// Valid indexes run from 0 to Count inclusive: with 3 history lines, 0 to 2 read history
        /// and 3 reads the input line.
        /// </summary>
        public string GetLineName(int p)
        {
            if (p < 0 || p > this.lines.Count)
            {
                global::Utilities.Log2.LogNoteF(null);
                return null;
            }

            if (p == this.lines.Count)
            {
                return this.inputLine.Name?.Value;
            }

            return this.lines[p].Name?.Value;
        }

        public string GetLineText(int p)
        {
            if (p < 0 || p > this.lines.Count)
            {
                global::Utilities.Log2.LogNoteF(null);
                return null;
            }

            if (p == this.lines.Count)
            {
                return this.inputLine.Text?.Value;
            }

            return this.lines[p].Text?.Value;
        }

        /// <summary>
        /// Drops the session, the loaded texts and the emoticon panel, which Reset does not clear,
        /// then resets the rest.
        /// </summary>
        public void ReleaseResources()
        {
            if (this.debugLevel > 1) global::Utilities.Log2.LogSuccess(".");
            if (this.chatSession != null)
            {
                this.chatSession.b();
                this.chatSession = null;
            }

            if (this.loadedTexts != null)
            {
                this.loadedTexts.Clear();
                this.loadedTexts = null;
            }

            if (this.emoticonPanel != null)
            {
                this.emoticonPanel.ReleaseRenderer();
                this.emoticonPanel = null;
            }

            this.Reset();
        }

        /// <summary>
        /// An entry is stale when its last activity is earlier than display.C(7d).
        /// </summary>
        private bool IsStale(ChatPanel.TypingEntry p)
        {
            return p.LastActive < this.display.C(7d);
        }

        /// <summary>
        /// Sends the emoticon's text on the current channel. Positive emoticons carry Bnx and
        /// negative ones BnY, and the negative check runs last, so it wins if both apply. When
        /// echoed in a bubble mode, the setting picks the bubble animation.
        /// </summary>
        private void OnEmoticonChosen(App.Cameras.EmoticonPanel.Emoticon p)
        {
            string text = App.Cameras.EmoticonPanel.EmoticonToText(p);
            System.Nullable<App.Widgets.ChatSession.ChatTextSetting> setting = null;
            if (App.Cameras.EmoticonPanel.IsPositive(p))
            {
                setting = new System.Nullable<App.Widgets.ChatSession.ChatTextSetting>(App.Widgets.ChatSession.ChatTextSetting.Bnx);
            }

            if (App.Cameras.EmoticonPanel.IsNegative(p))
            {
                setting = new System.Nullable<App.Widgets.ChatSession.ChatTextSetting>(App.Widgets.ChatSession.ChatTextSetting.BnY);
            }

            this.SendMessage(this.channelId, text, setting);
        }

        /// <summary>
        /// Standard keeps chat in the panel; the other two also route incoming lines to speech
        /// bubbles, as described at SetModeDirect.
        /// </summary>
        public enum ChatMode2
        {
            Direct,
            Secondary,
            Standard,
        }

        /// <summary>
        /// Returns the bubble for a channel id, or null, in which case no bubble is shown.
        /// </summary>
        public delegate App.Cameras.SpeechBubble SpeakerLookup(int p0);

        /// <summary>
        /// One chat row. The copy constructor copies the members through CopyMembers and then gives
        /// Name and Text new LocalizedText objects built from the source's, so editing a copy's
        /// text leaves the source unchanged.
        /// </summary>
        private class ChatLine
        {
            public int ChannelIdValue;
            public Utilities.LocalizedText Name;
            public Utilities.LocalizedText Text;
            public System.Collections.Generic.List<App.Cameras.EmoticonPanel.EmoticonToken> Emoticons;
            public System.Nullable<App.Widgets.ChatSession.ChatTextSetting> Sound;
            /// <summary>
            /// Set for the player's own and edited lines; the list then draws the whole row in the
            /// input colour.
            /// </summary>
            public bool IsUpdated;
            /// <summary>
            /// Set when a line repeats the previous speaker, or for a wrapped chunk after the
            /// first; such rows omit the name.
            /// </summary>
            public bool IsContinuation;
            public ChatPanel.LineLayout Layout;

            public ChatLine()
            {
            }

            public ChatLine(ChatPanel.ChatLine p)
            {
                // A null source is logged and leaves every member at its default.
                if (p == null)
                {
                    global::Utilities.Log2.LogNoteD(null);
                    return;
                }

                global::App.Core.DataHelpers.CopyMembers<ChatPanel.ChatLine>(this, p);
                this.Name = new Utilities.LocalizedText(p.Name);
                this.Text = new Utilities.LocalizedText(p.Text);
            }

            public override string ToString()
            {
                return string.Format("{0} > {1}", this.Name, this.Text);
            }
        }

        /// <summary>
        /// Per-row layout: LayoutLines sets Y, Tick lowers Alpha, AddChatLine alternates Column
        /// between speakers, and RebuildVisibleLines marks chunks after the first as IsWrapped.
        /// </summary>
        public struct LineLayout
        {
            public bool IsWrapped;
            public double Timestamp; // When added.
            public float Alpha;
            public float Y;
            public sbyte Column;
            public float Width;
            public float Height; // Name width.
        }

        /// <summary>
        /// Arguments are the channel, the sender name, the text (null for a typing notice) and an
        /// optional bubble setting.
        /// </summary>
        public delegate void MessageSink(int p0, string p1, string p2, System.Nullable<App.Widgets.ChatSession.ChatTextSetting> p3);

        /// <summary>
        /// ToString returns the name, which lets UpdateTypingLabel format entries directly into the
        /// label text.
        /// </summary>
        private class TypingEntry
        {
            public double LastActive;
            public string Name;
            public override string ToString()
            {
                return this.Name;
            }
        }
    }
}
