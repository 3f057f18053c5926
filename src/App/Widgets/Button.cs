/*
 * Holds the core state of a GUI button: construction against a WindowManager host, its rectangles,
 * its text slots and its visibility and lock flags. Callers set a parent-relative rectangle,
 * Bounds2. UpdateLayout2 turns it into a screen rectangle (Bounds), a clipped draw rectangle
 * (Extent), a content margin (Gap) and an on-screen flag, then runs per-kind refresh work and
 * calls Host.ab(). Position and size setters funnel into UpdateLayout2 through SetPosition,
 * SetBoundsRaw or SetBoundsFrom. Text lives in two LocalizedText slots, primary and secondary, set
 * directly or from a localisation key; OriginalTexts records the text as it was before a host-side
 * apply, so Suspend can restore it. Many one-line aliases forward to these methods.
 */
using System;
using Engine;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Utilities;
using App.Core;

namespace App.Widgets
{
    public partial class Button
    {
        /// <summary>
        /// SetKind accepts only kinds whose integer value lies from 0 to KindCount - 1, that is 0
        /// to 18; any other value is stored as ButtonKind.Invalid.
        /// </summary>
        public const int KindCount = 19;

        /// <summary>
        /// Returned by both HasFinished and IsDone. ResetState3 clears it, and UpdateByKind sets it
        /// directly for the Blank, Word and Space kinds.
        /// </summary>
        internal bool IsInitialised;
        /// <summary>
        /// Read by GetAttached and its aliases. Hide calls Release first while this is set.
        /// </summary>
        private bool IsHovered;
        internal bool IsPressed;
        /// <summary>
        /// Returned by GetEnabled. GetClippedBounds falls back to the plain screen Bounds while it
        /// is false. ResetState3 clears it and Construct sets it again.
        /// </summary>
        internal bool IsActive2;
        internal bool isLockRequested;
        /// <summary>
        /// The visibility flag behind GetVisible, Show and Hide. ResetState3 clears it, and
        /// Construct sets it once the host is known.
        /// </summary>
        internal bool IsAvailable;
        /// <summary>
        /// Backs SetLocked, GetLocked and the IsReady alias. Construct starts it true, so a new
        /// button reports locked until SetLocked(false) is called.
        /// </summary>
        private bool isDirty;
        private bool interactable;
        private bool IsSelectable;
        /// <summary>
        /// Once set, together with IsHeightAuto, ApplySizeOverrides takes the width from Bo().BSZ
        /// instead of any value passed in. It stays set until SetAutoWidth(false) or ClearAutoSize.
        /// </summary>
        private bool hasStandardWidth;
        /// <summary>
        /// When set, ApplySizeOverrides takes the height from Bo().BSz, and UpdateLayout2 also
        /// rescales the screen height and re-centres it.
        /// </summary>
        private bool IsHeightAuto;
        internal bool IsActive4;
        /// <summary>
        /// Reset to 0 by ResetState3, by Construct and by every UpdateByKind call. Otherwise it
        /// changes only through SetOpacityValue.
        /// </summary>
        internal float Opacity;
        internal float Zoom;
        internal bool IsOnScreen;
        internal bool IsChecked;
        internal float Offset;
        internal Button.LabelStyle TextureCache;
        internal Button.LayoutOptions Range;
        internal Renderer.State? PendingState;
        internal bool CanScrollBack;
        internal bool CanScrollForward;

        internal Button.DrawHandler ActionTarget;
        internal int ActionIndex;
        internal object ActionData;
        internal Button.DrawHandler DataTarget;
        internal int DataIndex;
        internal object DataValue;
        internal bool IsSuspended;
        internal bool IsLocked;
        internal bool IsMeasured;
        internal Button.BlinkTimer Animation;
        internal Engine.ColourRGBA? OverlayColour;
        private DateTime lastEventTime;
        private bool isArmed;

        public string Label;
        public DisplayProfile Display;
        public WindowManager Host;
        public Window Controller;
        public ButtonContainer Group;
        public bool IsRoot;
        /// <summary>
        /// Bounds2 is the parent-relative rectangle that every setter writes. Bounds is the screen
        /// rectangle that UpdateLayout2 derives from it, and Extent is Bounds clipped to the parent
        /// and grown by draw offsets.
        /// </summary>
        public Dimension Bounds2;
        public Dimension Bounds;
        public Dimension Extent;
        public Button.ButtonKind Kind;
        public float TextScaleX;
        public float TextScaleY;
        public Engine.ColourRGBA BaseColour;
        public bool HasTint;
        public bool IsBold;
        public Engine.ColourRGBA Tint;
        public bool HasFill;
        public Engine.ColourRGBA ShadowColour;
        public Engine.ColourRGBA Fill;
        public string FontName;
        public int Layer;
        /// <summary>
        /// Index 0 is the primary text, which GetDisplayText reads; index 1 is the secondary text.
        /// OriginalTexts uses the same indices and holds the text from before the last host-side
        /// apply.
        /// </summary>
        public LocalizedText[] Buffers = new LocalizedText[2];
        public TextRenderer.HorizontalAlign Alignment;
        public string[] OriginalTexts = new string[2];
        public bool IsWrapped;
        public bool WrapText;
        /// <summary>
        /// Overwritten on every UpdateLayout2, either by ContentWidthOverride or by
        /// ComputeContentWidth. ClampExtents uses it as the inset when it is given a negative one.
        /// </summary>
        public float Gap;
        public float? ContentWidthOverride;
        public bool IsLocalised;
        public string LocalisationKey;
        public int ListId;
        public int LocalisationCount;

        /// <summary>
        /// A delegate chain that AddActivatedHandler and RemoveActivatedHandler update through a
        /// compare-and-swap loop, with no lock.
        /// </summary>
        private Button.FocusHandler toggleHandler;
        private Dimension baseBounds;
        private Dimension scratchBounds;
        private Microsoft.Xna.Framework.Vector2 dragOffset;
        private bool isRefreshing;

        internal Button.ChoiceSettings Choice;
        internal Button.ActionHandler GridSource;
        internal Button.ListSource2 ListSource;
        internal Button.ContextHandler OnPressController;
        internal Button.ChangedHandler OnPressSelf;
        internal Button.AnalogHandler2 AnalogHandler;
        internal bool NeedsRefresh;
        internal int[] Offsets = new int[2];

        private Button.ButtonCallback UpdateHandler;
        internal Button.KeyHandler2 KeyHandler;
        internal bool SendOnChange;
        internal Button.InputFilterHandler InputHandler;
        internal int ActiveCount;
        internal int PendingCount;
        internal Button.ValueBinding Binding = new Button.ValueBinding { Alignment = Button.BindingKind.First };
        internal Button ParentButton;
        internal sbyte Alignment2;
        internal float CachedStartX;

        private Button.ClipboardData[] snapshots = new Button.ClipboardData[4];
        private const int InitialRepeatMs = 0x190;
        internal float CachedEndX;
        private const int MaxRepeats = 5;
        private const int RepeatStepMs = 70;
        private const double ScrollStartDelay = 0.1;
        private DateTime? NextRepeatTime;
        private Button.InputState listState;
        private double lastScrollTime;
        private bool IsBusy;
        private bool IsPinned;
        private const float DefaultScale = 1f;
        private const double SampleInterval = 0.005;
        private const int MaxOverscroll = 100;
        private const float OutlineWidth = 2f;
        private const float ScrollSpring = 12f;
        internal Button.ControlState Pager;
        internal Button.ElementOptions Picture;
        private const int ArcSegments = 0x40;
        internal bool HasNormalTextures;
        internal bool UsesDefaultTexture;
        internal WindowManager.TextureStates NormalTextures;
        internal bool HasOverlayTextures;
        internal WindowManager.TextureStates OverlayTextures;
        public string TextureName;
        public int DrawLayer;
        public string OverlayName;
        public int OverlayIndex;
        /// <summary>
        /// Construct sets activationBase to 1 plus DataHelpers.RandomBelow(32765), and sets
        /// activationCount one above it.
        /// </summary>
        private short activationBase;
        private short activationCount;
        private const double blinkInterval = 0.3;
        internal bool IsActive3;
        internal Button.EditState State;
        private double lastBlinkTime;
        private StringHolder pendingHolder;

        public void SetOpacityValue(float opacity)
        {
            this.Opacity = opacity;
        }

        public void Touch()
        {

        }

        /// <summary>
        /// Passes the result of the Host non-null test to Log2.LogCondition, then returns Host
        /// whatever its value.
        /// </summary>
        internal WindowManager GetScreen()
        {
            Log2.LogCondition(this.Host != null, "");
            return this.Host;
        }

        public Button.ButtonKind GetKind()
        {
            return this.Kind;
        }

        internal bool HasFinished()
        {
            return this.IsInitialised;
        }

        /// <summary>
        /// Gives the same result as HasFinished: true exactly when IsInitialised is set.
        /// </summary>
        internal bool IsDone()
        {
            if (this.IsInitialised)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Reports IsPressed, not IsInitialised; the alias L() returns the same value.
        /// </summary>
        public bool GetReady()
        {
            return this.IsPressed;
        }

        public bool GetAttached()
        {
            return this.IsHovered;
        }

        /// <summary>
        /// True calls Activate and false calls Deactivate. SetEnabled and A(bool) both arrive here.
        /// </summary>
        public void ApplyFocusState(bool active)
        {
            if (active)
            {
                this.Activate();
            }
            else
            {
                this.Deactivate();
            }
        }

        /// <summary>
        /// The mapping here is the reverse of ApplyFocusState: true calls Deactivate and false
        /// calls Activate.
        /// </summary>
        public void ApplyHoverState(bool active)
        {
            if (active)
            {
                this.Deactivate();
            }
            else
            {
                this.Activate();
            }
        }

        /// <summary>
        /// Sets only isLockRequested. The flag that SetLocked and GetLocked use is isDirty, which
        /// this method leaves unchanged.
        /// </summary>
        public void Lock()
        {
            this.isLockRequested = true;
        }

        public bool GetEnabled()
        {
            return this.IsActive2;
        }

        /// <summary>
        /// Unlike Hide, it does not check the previous state and does not call Host.ab(), so it
        /// also works on a button with no Host.
        /// </summary>
        public void Show()
        {
            this.IsAvailable = true;
            this.UpdateInteractable();
        }

        public void SetVisible(bool visible)
        {
            if (visible)
            {
                this.Show();
            }
            else
            {
                this.Hide();
            }
        }

        public bool GetVisible()
        {
            return this.IsAvailable;
        }

        public bool IsHidden()
        {
            return !this.IsAvailable;
        }

        /// <summary>
        /// The new value reaches isDirty before UpdateInteractable runs, so the recomputed state
        /// reflects it.
        /// </summary>
        public void SetLocked(bool value)
        {
            this.isDirty = value;
            this.UpdateInteractable();
        }

        public bool GetLocked()
        {
            return this.isDirty;
        }

        public void SetSelectable(bool value)
        {
            this.IsSelectable = value;
        }

        public bool GetSelectable()
        {
            return this.IsSelectable;
        }

        public void MarkRoot()
        {
            this.IsRoot = true;
        }

        public bool GetRoot()
        {
            return this.IsRoot;
        }

        /// <summary>
        /// IsSuspended is set before SyncOriginals runs. ShouldUseLocalisation therefore already
        /// returns false while SyncOriginals restores texts, so those calls skip the host-side
        /// apply.
        /// </summary>
        public void Suspend()
        {
            this.IsSuspended = true;
            this.SyncOriginals();
        }

        public void Resume()
        {
            this.IsSuspended = false;
        }

        /// <summary>
        /// Sets IsLocked, which is separate from isDirty, the flag that SetLocked and GetLocked
        /// read.
        /// </summary>
        public void MarkDirtyFlag()
        {
            this.IsLocked = true;
        }

        /// <summary>
        /// IsActive4 is also cleared by Deactivate3. ResetState3 and Construct both start it true.
        /// </summary>
        public void SetActive(bool active = true)
        {
            this.IsActive4 = active;
        }

        public void Deactivate3()
        {
            this.IsActive4 = false;
        }

        internal bool GetActive()
        {
            return this.IsActive4;
        }

        internal void SetZoom(float zoom)
        {
            this.Zoom = zoom;
        }

        internal Window GetParent()
        {
            return this.Controller;
        }

        internal ButtonContainer GetTemplate()
        {
            return this.Group;
        }

        /// <summary>
        /// Writes WrapText, which Construct first takes from host.SkinOptions.BTk. The aliases
        /// e(bool), SetWordWrap and SetWrapText all route here.
        /// </summary>
        public void SetClipToParent(bool value)
        {
            this.WrapText = value;
        }

        /// <summary>
        /// Reads only the primary slot, Buffers[0]; the secondary text is not included.
        /// </summary>
        public string GetDisplayText()
        {
            return TextExtensions.Text(this.Buffers[0]);
        }

        public void SetCaption(string text)
        {
            this.SetText(text);
        }

        public void SetTextSource(ChangedHandler handler)
        {
            this.SetTextSource(handler, false);
        }

        public override string ToString()
        {
            return this.Label;
        }

        /// <summary>
        /// Reads the current chain, combines the handler into it, and publishes the result only if
        /// toggleHandler still holds the chain that was read. If another thread swapped it in
        /// between, the loop retries with the newer chain, so no concurrent addition is lost.
        /// Combining with a null chain yields just the handler.
        /// </summary>
        public void AddActivatedHandler(FocusHandler handler)
        {
            Button.FocusHandler current = this.toggleHandler;
            Button.FocusHandler previous;
            do
            {
                previous = current;
                Button.FocusHandler combined = (Button.FocusHandler)Delegate.Combine(previous, handler);
                current = System.Threading.Interlocked.CompareExchange(ref this.toggleHandler, combined, previous);
            } while (current != previous);
        }

        /// <summary>
        /// The same retry loop as AddActivatedHandler, built on Delegate.Remove. Removing a handler
        /// that is not in the chain leaves the chain unchanged.
        /// </summary>
        public void RemoveActivatedHandler(FocusHandler handler)
        {
            Button.FocusHandler current = this.toggleHandler;
            Button.FocusHandler previous;
            do
            {
                previous = current;
                Button.FocusHandler remaining = (Button.FocusHandler)Delegate.Remove(previous, handler);
                current = System.Threading.Interlocked.CompareExchange(ref this.toggleHandler, remaining, previous);
            } while (current != previous);
        }

        /// <summary>
        /// A negative width, height, x or y is resolved inside Construct, which uses the default
        /// metrics for size and centres the button in its parent for position.
        /// </summary>
        public Button(WindowManager host, string label, ButtonContainer group, Button.ButtonKind kind, string textureName, string text, float x, float y, float width, float height)
        {
            Construct(host, label, group, kind, textureName, text, x, y, width, height);
        }

        public Button(WindowManager host, string label, ButtonContainer group, Button.ButtonKind kind, string textureName, string text, in Dimension area)
        {
            this.Construct(host, label, group, kind, textureName, text, area.X, area.Y, area.W, area.H);
        }

        /// <summary>
        /// host must be non-null, because its Profile and SkinOptions are read directly. ResetState3 runs first
        /// so every field has its default before the host-dependent fields are set.
        /// </summary>
        private void Construct(WindowManager host, string label, ButtonContainer group, Button.ButtonKind kind, string textureName, string text, float x, float y, float width, float height)
        {
            // ResetState3 must run first. It sets Host to null and clears the flags, and the lines
            // below then overwrite the host-dependent and visible state.
            this.ResetState3();
            this.Host = host;
            this.Display = host.Profile;
            this.Label = label;
            this.Group = group;
            if (this.Group != null)
            {
                this.Controller = this.Group.xU;
            }
            else
            {
                this.Controller = null;
            }
            // A button built without a group has no Controller and is marked root. Its layout then
            // uses Bounds2 directly as screen coordinates.
            if (this.Group == null)
            {
                this.IsRoot = true;
            }
            this.Kind = kind;
            this.IsActive2 = true;
            this.IsAvailable = true;
            // isDirty is the locked flag, so GetLocked returns true for a freshly built button.
            this.isDirty = true;
            this.IsSelectable = false;
            this.IsActive4 = true;
            this.Opacity = 0f;
            this.Zoom = 1f;
            this.WrapText = host.SkinOptions.BTk;
            SetTextureName(textureName);
            // For a valid kind, a negative width or height is replaced by the default from Bo()
            // before centring and SetBounds run. For ButtonKind.Invalid the negative value passes
            // through unchanged, and SetBounds then switches on the matching auto-size flag
            // instead.
            if (this.Kind != Button.ButtonKind.Invalid && this.Host != null)
            {
                WindowManager.DialogListItem metrics = this.Bo();
                if (width < 0f)
                {
                    width = metrics.BSZ;
                }
                if (height < 0f)
                {
                    height = metrics.BSz;
                }
            }
            // Negative coordinates centre the button in the parent's Size, using the already
            // resolved size. Example: Size.W 800 and width 200 give x 300.
            if (this.Controller != null)
            {
                if (x < 0f)
                {
                    x = this.Controller.Size.W / 2f - width / 2f;
                }
                if (y < 0f)
                {
                    y = this.Controller.Size.H / 2f - height / 2f;
                }
            }
            this.IsMeasured = false;
            this.b(1f, 1f);
            this.A(TextRenderer.HorizontalAlign.Centre);
            this.HasTint = false;
            this.Tint.a();
            this.HasFill = false;
            this.ShadowColour.a();
            this.Fill.a();
            this.IsBold = false;
            this.BaseColour.a();
            // Runs after the size and centring have been resolved. Because Host is set, this
            // reaches SetPosition and so runs UpdateLayout2 once before the font and kind setup
            // below.
            this.SetBounds(x, y, width, height);
            this.SetFontName("MWIN_FONT_DEFAULT");
            this.b(1f, 1f);
            this.A(TextRenderer.HorizontalAlign.Centre);
            this.UpdateByKind();
            // The primary text is set first, and the secondary slot is set to an empty string.
            // SetLocalisedText("") then takes its reset branch, leaving IsLocalised false,
            // LocalisationKey null, ListId -1 and LocalisationCount 0.
            this.SetText(text);
            this.SetSecondaryText("");
            this.SetLocalisedText("");
            this.isArmed = true;
            // The cast to short keeps the low 16 bits. activationCount starts exactly one above
            // activationBase.
            this.activationBase = (short)(1 + DataHelpers.RandomBelow(32765));
            this.activationCount = (short)(this.activationBase + 1);
        }

        /// <summary>
        /// Puts every field it names back to a starting value. EditState, ControlState,
        /// ElementOptions, LabelStyle and LayoutOptions each get a new instance on every call. Kind
        /// becomes Invalid and IsOnScreen starts true. UpdateInteractable runs last, so the derived
        /// state matches the cleared flags.
        /// </summary>
        private void ResetState3()
        {
            this.Host = null;
            this.Controller = null;
            this.Group = null;
            this.Label = null;
            this.Kind = Button.ButtonKind.Invalid;
            this.IsPressed = false;
            this.IsHovered = false;
            this.IsActive2 = false;
            this.IsAvailable = false;
            this.IsOnScreen = true;
            this.IsActive4 = true;
            this.Opacity = 0f;
            this.Zoom = 1f;
            this.ResetState2();
            this.ResetTextures();
            this.IsActive3 = false;
            this.PendingState = null;
            this.CanScrollBack = false;
            this.CanScrollForward = false;
            this.ActiveCount = 0;
            this.PendingCount = 0;
            this.Buffers[0] = null;
            this.Buffers[1] = null;
            this.OriginalTexts[0] = null;
            this.OriginalTexts[1] = null;
            this.IsWrapped = false;
            this.WrapText = false;
            this.Gap = 0f;
            this.ContentWidthOverride = null;
            this.hasStandardWidth = false;
            this.IsHeightAuto = false;
            this.ActionTarget = null;
            this.ActionIndex = 0;
            this.ActionData = null;
            this.DataTarget = null;
            this.DataIndex = 0;
            this.DataValue = null;
            this.State = new Button.EditState();
            this.listState = null;
            this.IsChecked = false;
            this.Offset = 0f;
            this.Choice = null;
            this.Pager = new Button.ControlState();
            this.Picture = new Button.ElementOptions();
            this.TextureCache = new Button.LabelStyle();
            this.Range = new Button.LayoutOptions();
            this.IsInitialised = false;
            this.UpdateInteractable();
        }

        /// <summary>
        /// Every call resets Opacity to 0 and then runs the set-up method for the current Kind.
        /// Blank, Word and Space need no set-up and are simply marked initialised. Kinds not listed
        /// here only get the Opacity reset and the final UpdateInteractable.
        /// </summary>
        public virtual void UpdateByKind()
        {
            this.Opacity = 0f;
            switch (this.Kind)
            {
                case Button.ButtonKind.Comma:
                    this.Initialise();
                    break;
                case Button.ButtonKind.Dash:
                    this.CreateListState();
                    break;
                case Button.ButtonKind.Plus:
                    this.ResetState();
                    break;
                case Button.ButtonKind.Star:
                    this.InitChoice();
                    break;
                case Button.ButtonKind.Slash:
                    this.Initialise2();
                    break;
                case Button.ButtonKind.Close:
                    this.ResetRingStyle();
                    break;
                case Button.ButtonKind.Newline:
                    this.ResetSliderState();
                    break;
                case Button.ButtonKind.Blank:
                case Button.ButtonKind.Word:
                case Button.ButtonKind.Space:
                    this.IsInitialised = true;
                    break;
            }
            this.UpdateInteractable();
        }

        /// <summary>
        /// Each check runs even after an earlier one has failed, so both texture sets are always
        /// loaded and UpdateLayout2 always runs. The result is false if any step failed. The
        /// interactability test applies only to the Close kind.
        /// </summary>
        internal virtual bool CheckAll()
        {
            bool result = true;
            if (!this.LoadTextures())
            {
                result = false;
            }
            if (!this.LoadOverlayTextures())
            {
                result = false;
            }
            if (this.Kind == Button.ButtonKind.Close && !this.CanInteract())
            {
                result = false;
            }
            this.UpdateLayout2();
            return result;
        }

        /// <summary>
        /// Releases both texture sets in every case; the cache is cleared only for the Close kind.
        /// </summary>
        internal virtual void CommitChanges()
        {
            this.ReleaseTextures();
            this.ReleaseOverlayTextures();
            if (this.Kind == Button.ButtonKind.Close)
            {
                this.ClearCache();
            }
        }

        /// <summary>
        /// Does nothing at all while Host is null. A negative width or height switches on the
        /// matching auto-size flag, but a non-negative value never switches it off. After
        /// SetWidth(-1), a later SetWidth(300) still ends with the default width until
        /// SetAutoWidth(false) or ClearAutoSize is called.
        /// </summary>
        public void SetBounds(float x, float y, float width, float height)
        {
            if (this.Host == null)
            {
                return;
            }
            if (width < 0f)
            {
                this.hasStandardWidth = true;
            }
            if (height < 0f)
            {
                this.IsHeightAuto = true;
            }
            this.ApplySizeOverrides(new float?(width), new float?(height));
            this.SetLocation(x, y);
        }

        /// <summary>
        /// An auto flag wins over any value passed in. A null argument leaves that dimension as it
        /// is. Both sides are then clamped to at least 2, so a width of 0.5 or -10 without the auto
        /// flag becomes 2.
        /// </summary>
        private void ApplySizeOverrides(float? width, float? height)
        {
            if (this.hasStandardWidth && this.Host != null)
            {
                this.Bounds2.W = this.Bo().BSZ;
            }
            else if (width.HasValue)
            {
                this.Bounds2.W = width.Value;
            }
            if (this.IsHeightAuto && this.Host != null)
            {
                this.Bounds2.H = this.Bo().BSz;
            }
            else if (height.HasValue)
            {
                this.Bounds2.H = height.Value;
            }
            if (this.Bounds2.W < 2f)
            {
                this.Bounds2.W = 2f;
            }
            if (this.Bounds2.H < 2f)
            {
                this.Bounds2.H = 2f;
            }
        }

        /// <summary>
        /// Changes only the position, then relayouts. It has no Host check of its own;
        /// UpdateLayout2 returns early when Host or Host.Textures is null.
        /// </summary>
        public void SetPosition(in Microsoft.Xna.Framework.Vector2 pos)
        {
            this.Bounds2.X = pos.X;
            this.Bounds2.Y = pos.Y;
            this.UpdateLayout2();
        }

        public void SetLocation(float x, float y)
        {
            this.SetPosition(new Microsoft.Xna.Framework.Vector2(x, y));
        }

        /// <summary>
        /// Unlike SetBounds, this neither checks Host nor turns negative sizes into auto flags. A
        /// width of -10 without the auto flag is clamped to 2 by ApplySizeOverrides.
        /// </summary>
        public void SetBoundsRaw(float x, float y, float width, float height)
        {
            this.Bounds2.X = x;
            this.Bounds2.Y = y;
            this.ApplySizeOverrides(new float?(width), new float?(height));
            this.UpdateLayout2();
        }

        /// <summary>
        /// Behaves like SetBoundsRaw, taking its four values from a Dimension.
        /// </summary>
        public void SetBoundsFrom(in Dimension area)
        {
            this.Bounds2.X = area.X;
            this.Bounds2.Y = area.Y;
            this.ApplySizeOverrides(new float?(area.W), new float?(area.H));
            this.UpdateLayout2();
        }

        /// <summary>
        /// Reapplies the current position, which does nothing but run UpdateLayout2 again.
        /// </summary>
        public void RefreshPosition()
        {
            this.SetLocation(this.Bounds2.X, this.Bounds2.Y);
        }

        public void SetBoundsFromArea(in Dimension area)
        {
            this.SetBounds(area.X, area.Y, area.W, area.H);
        }

        /// <summary>
        /// Keeps the position and routes through SetBounds, so a negative W or H in size switches
        /// on auto sizing.
        /// </summary>
        public void SetSize(in Size size)
        {
            this.SetBounds(this.Bounds2.X, this.Bounds2.Y, size.W, size.H);
        }

        /// <summary>
        /// Passing false leaves Bounds2.W at the default width it last received, because the null
        /// argument keeps the current value; only later setters change it.
        /// </summary>
        public void SetAutoWidth(bool enabled = true)
        {
            this.hasStandardWidth = enabled;
            this.ApplySizeOverrides(null, null);
            this.RefreshPosition();
        }

        public void SetAutoHeight(bool enabled = true)
        {
            this.IsHeightAuto = enabled;
            this.ApplySizeOverrides(null, null);
            this.RefreshPosition();
        }

        /// <summary>
        /// Clears both auto flags but keeps the current size, which may still hold the default
        /// values.
        /// </summary>
        public void ClearAutoSize()
        {
            this.hasStandardWidth = false;
            this.IsHeightAuto = false;
            this.ApplySizeOverrides(null, null);
            this.RefreshPosition();
        }

        public bool GetAutoWidth()
        {
            return this.hasStandardWidth;
        }

        public bool GetAutoHeight()
        {
            return this.IsHeightAuto;
        }

        /// <summary>
        /// Like the other single-value setters, this resends the current W and H through SetBounds.
        /// An auto flag that is already set therefore keeps forcing the default size.
        /// </summary>
        public void SetX(float x)
        {
            this.SetBounds(x, this.Bounds2.Y, this.Bounds2.W, this.Bounds2.H);
        }

        public void SetY(float y)
        {
            this.SetBounds(this.Bounds2.X, y, this.Bounds2.W, this.Bounds2.H);
        }

        public void SetWidth(float width)
        {
            this.SetBounds(this.Bounds2.X, this.Bounds2.Y, width, this.Bounds2.H);
        }

        public void SetHeight(float height)
        {
            this.SetBounds(this.Bounds2.X, this.Bounds2.Y, this.Bounds2.W, height);
        }

        /// <summary>
        /// A null y leaves the button untouched and does not trigger a relayout.
        /// </summary>
        public void SetYIfSpecified(float? y)
        {
            if (y == null)
            {
                return;
            }
            this.SetBounds(this.Bounds2.X, y.Value, this.Bounds2.W, this.Bounds2.H);
        }

        /// <summary>
        /// Runs two full SetBounds calls, so UpdateLayout2 runs twice, once after the X change and
        /// once after the width change.
        /// </summary>
        public void SetHorizontal(in Dimension area)
        {
            this.SetX(area.X);
            this.SetWidth(area.W);
        }

        public void SetHorizontalValues(float x, float width)
        {
            this.SetX(x);
            this.SetWidth(width);
        }

        public void SetVertical(in Dimension area)
        {
            this.SetY(area.Y);
            this.SetHeight(area.H);
        }

        /// <summary>
        /// Writing through this reference changes Bounds2 without the minimum-size clamp and
        /// without UpdateLayout2. Bounds and Extent stay stale until something relayouts, such as
        /// RefreshPosition.
        /// </summary>
        public ref Dimension GetBoundsRef()
        {
            return ref this.Bounds2;
        }

        public Dimension GetBounds()
        {
            return new Dimension(this.Bounds2);
        }

        public Microsoft.Xna.Framework.Vector2 GetPosition()
        {
            return new Microsoft.Xna.Framework.Vector2(this.Bounds2.X, this.Bounds2.Y);
        }

        public float GetX()
        {
            return this.Bounds2.X;
        }

        public float GetY()
        {
            return this.Bounds2.Y;
        }

        public float GetWidth()
        {
            return this.Bounds2.W;
        }

        public float GetHeight()
        {
            return this.Bounds2.H;
        }

        /// <summary>
        /// These getters read the parent-relative Bounds2. The GetScreen* group further down reads
        /// the screen rectangle Bounds instead.
        /// </summary>
        public float GetRight()
        {
            return this.Bounds2.X + this.Bounds2.W;
        }

        public float GetBottom()
        {
            return this.Bounds2.Y + this.Bounds2.H;
        }

        public float GetCenterX()
        {
            return this.Bounds2.X + this.Bounds2.W / 2f;
        }

        public float GetCenterY()
        {
            return this.Bounds2.Y + this.Bounds2.H / 2f;
        }

        public float GetLeft()
        {
            return this.GetX();
        }

        public void SetLeft2(float value)
        {
            this.SetX(value);
        }

        public float GetTop()
        {
            return this.GetY();
        }

        public void SetTop2(float value)
        {
            this.SetY(value);
        }

        public float GetWidthProp()
        {
            return this.GetWidth();
        }

        public void SetWidthProp(float value)
        {
            this.SetWidth(value);
        }

        public float GetHeightProp()
        {
            return this.GetHeight();
        }

        public void SetHeightProp(float value)
        {
            this.SetHeight(value);
        }

        public float GetXProp()
        {
            return this.GetX();
        }

        public void SetXProp(float value)
        {
            this.SetX(value);
        }

        public float GetYProp()
        {
            return this.GetY();
        }

        public void SetYProp(float value)
        {
            this.SetY(value);
        }

        public float GetRightProp()
        {
            return this.GetRight();
        }

        public void SetRightProp(float value)
        {
            this.SetRightX(value);
        }

        public float GetBottomProp()
        {
            return this.GetBottom();
        }

        public void SetBottomProp(float value)
        {
            this.SetBottomY(value);
        }

        public float GetCenterXProp()
        {
            return this.GetCenterX();
        }

        /// <summary>
        /// This setter calls CentreHorizontally, and SetCenterXProp below calls CentreVerticallyAt.
        /// SetCenterXValue and SetCenterYValue reach them through these two methods.
        /// </summary>
        public void SetCenterYProp(float value)
        {
            this.CentreHorizontally(value);
        }

        public float GetCenterYProp2()
        {
            return this.GetCenterY();
        }

        public void SetCenterXProp(float value)
        {
            this.CentreVerticallyAt(value);
        }

        public void SetLeftValue(float value)
        {
            this.SetXProp(value);
        }

        public void SetTopValue(float value)
        {
            this.SetYProp(value);
        }

        public void SetWidthAmount(float value)
        {
            this.SetWidthProp(value);
        }

        public void SetHeightAmount(float value)
        {
            this.SetHeightProp(value);
        }

        public void SetRightValue(float value)
        {
            this.SetRightProp(value);
        }

        public void SetBottomValue(float value)
        {
            this.SetBottomProp(value);
        }

        public void SetCenterXValue(float value)
        {
            this.SetCenterYProp(value);
        }

        public void SetCenterYValue(float value)
        {
            this.SetCenterXProp(value);
        }

        /// <summary>
        /// These getters all read the screen rectangle Bounds that UpdateLayout2 last produced, not
        /// Bounds2.
        /// </summary>
        public float GetScreenXProp()
        {
            return this.GetScreenXValue();
        }

        public float GetScreenYProp()
        {
            return this.GetScreenYValue();
        }

        public float GetScreenWidthProp()
        {
            return this.GetScreenWidthValue();
        }

        public float GetScreenHeightProp()
        {
            return this.GetScreenHeightValue();
        }

        public float GetScreenLeft()
        {
            return this.GetScreenXValue();
        }

        public float GetScreenTop()
        {
            return this.GetScreenYValue();
        }

        public float GetScreenRight()
        {
            return this.GetScreenRightValue();
        }

        public float GetScreenBottom()
        {
            return this.GetScreenBottomValue();
        }

        public float GetScreenCenterXProp()
        {
            return this.GetScreenCenterXValue();
        }

        public float GetScreenCenterYProp()
        {
            return this.GetScreenCenterYValue();
        }

        public Dimension GetScreenBounds()
        {
            return new Dimension(this.Bounds);
        }

        public ref Dimension GetScreenBoundsRef()
        {
            return ref this.Bounds;
        }

        /// <summary>
        /// Returns the plain screen Bounds when no part is given or the button is disabled. For the
        /// Star kind, X and W are narrowed to the part's span from GetPartBounds while Y and H are
        /// kept. Any other kind logs a note and returns the full Bounds.
        /// </summary>
        public Dimension GetClippedBounds(int? part)
        {
            if (part == null || !this.GetEnabled())
            {
                return this.Bounds;
            }
            if (this.Kind == Button.ButtonKind.Star)
            {
                Dimension result = this.Bounds;
                float left;
                float width;
                this.GetPartBounds(part.Value, out left, out width);
                result.X = left;
                result.W = width;
                return result;
            }
            Log2.LogNoteI(null);
            return new Dimension(this.Bounds);
        }

        public Microsoft.Xna.Framework.Vector2 GetScreenPosition()
        {
            return new Microsoft.Xna.Framework.Vector2(this.Bounds.X, this.Bounds.Y);
        }

        public float GetScreenXValue()
        {
            return this.Bounds.X;
        }

        public float GetScreenYValue()
        {
            return this.Bounds.Y;
        }

        public float GetScreenWidthValue()
        {
            return this.Bounds.W;
        }

        public float GetScreenHeightValue()
        {
            return this.Bounds.H;
        }

        public float GetScreenRightValue()
        {
            return this.Bounds.X + this.Bounds.W;
        }

        public float GetScreenBottomValue()
        {
            return this.Bounds.Y + this.Bounds.H;
        }

        public float GetScreenCenterXValue()
        {
            return this.Bounds.X + this.Bounds.W / 2f;
        }

        public float GetScreenCenterYValue()
        {
            return this.Bounds.Y + this.Bounds.H / 2f;
        }

        /// <summary>
        /// Reads Bounds2, so the values are parent-relative. The casts truncate toward zero, and
        /// right and bottom are truncated after adding. With X 10.7 and W 5.6 this gives left 10
        /// and right 16.
        /// </summary>
        public void GetIntBounds(out int left, out int top, out int right, out int bottom)
        {
            left = (int)this.Bounds2.X;
            top = (int)this.Bounds2.Y;
            right = (int)(this.Bounds2.X + this.Bounds2.W);
            bottom = (int)(this.Bounds2.Y + this.Bounds2.H);
        }

        /// <summary>
        /// Maps the range [start, start + length] out of total onto span, starting at origin +
        /// offset. With start 100, length 50, total 400, origin 0, span 800 and offset 20, the
        /// ratios are 0.25 and 0.375, so position is 220 and size is 100. The caller must ensure
        /// total is not zero.
        /// </summary>
        private void ComputeTextSlice(float start, float length, float total, float origin, float span, float offset, out float position, out float size)
        {
            float startRatio = start / total;
            float endRatio = (start + length) / total;
            float startPos = origin + offset;
            float endPos = startPos;
            startPos += startRatio * span;
            endPos += endRatio * span;
            position = startPos;
            size = endPos - startPos;
        }

        /// <summary>
        /// Turns the parent-relative Bounds2 into screen-space Bounds, then derives Extent (Bounds
        /// clipped to the parent and grown by draw offsets), Gap and IsOnScreen. If Host or Host.Textures
        /// is null, all of these keep their previous values.
        /// </summary>
        public void UpdateLayout2()
        {
            if (this.Host == null || this.Host.Textures == null)
            {
                return;
            }
            WindowManager.DialogListItem metrics = this.Bo();
            if (this.Controller != null)
            {
                // Without proportional scaling, screen X is the relative X plus the parent's yp.X
                // and yl.X; Y is built the same way below.
                this.Bounds.X = this.Bounds2.X + this.Controller.yp.X + this.Controller.yl.X;
            }
            else
            {
                this.Bounds.X = this.Bounds2.X;
            }
            if (this.Controller != null)
            {
                this.Bounds.Y = this.Bounds2.Y + this.Controller.yp.Y + this.Controller.yl.Y;
            }
            else
            {
                this.Bounds.Y = this.Bounds2.Y;
            }
            // When the parent has yr set and a positive Size.W, the horizontal placement is
            // proportional instead of a plain offset. The Size.W > 0 test also keeps
            // ComputeTextSlice from dividing by zero.
            if (this.Controller != null && this.Controller.yr && this.Controller.Size.W > 0f)
            {
                // Replaces the offset X from above with a proportional position. The width scales
                // by yp.W / Size.W, so Bounds.W can differ from Bounds2.W.
                this.ComputeTextSlice(this.Bounds2.X, this.Bounds2.W, this.Controller.Size.W, this.Controller.yp.X, this.Controller.yp.W, this.Controller.yl.X, out this.Bounds.X, out this.Bounds.W);
                // The vertical slice uses the same proportions as the horizontal one. Example:
                // Bounds2.Y 30, H 20, Size.H 300, yp.H 600, yp.Y+yl.Y 10 gives Y 70 and H 40. The
                // parent's F() and H() children keep the unscaled Y from above and their own H.
                if (this.Controller.Size.H > 0f && this != this.Controller.F() && this != this.Controller.H())
                {
                    float topRatio = this.Bounds2.Y / this.Controller.Size.H;
                    float bottomRatio = (this.Bounds2.Y + this.Bounds2.H) / this.Controller.Size.H;
                    this.Bounds.Y = this.Controller.yp.Y + this.Controller.yl.Y;
                    this.Bounds.Y += topRatio * this.Controller.yp.H;
                    float bottom = this.Controller.yp.Y + this.Controller.yl.Y;
                    bottom += bottomRatio * this.Controller.yp.H;
                    this.Bounds.H = bottom - this.Bounds.Y;
                }
                else
                {
                    // Also taken when the parent's Size.H is zero or negative. The Y from the
                    // offset step above is kept and only H is copied.
                    this.Bounds.H = this.Bounds2.H;
                }
            }
            else
            {
                // With no parent, or without proportional scaling, the size is copied unchanged
                // from Bounds2.
                this.Bounds.W = this.Bounds2.W;
                this.Bounds.H = this.Bounds2.H;
            }
            // Screen height is forced to BSz times Host.WJ.So and re-centred on the old centre. Y
            // 100 with H 20 has centre 110, so an auto height of 30 gives Y 95.
            if (this.IsHeightAuto)
            {
                float autoHeight = metrics.BSz * this.Host.WJ.So;
                if (this.Bounds.H != autoHeight)
                {
                    float centreY = this.Bounds.CenterY;
                    this.Bounds.H = autoHeight;
                    this.Bounds.Y = centreY - this.Bounds.H / 2f;
                }
            }
            // Only child buttons get the 2-pixel minimum here; a root button keeps whatever size
            // the scaling produced.
            if (this.Controller != null)
            {
                if (this.Bounds.W < 2f)
                {
                    this.Bounds.W = 2f;
                }
                if (this.Bounds.H < 2f)
                {
                    this.Bounds.H = 2f;
                }
            }
            this.Extent.CopyFrom(this.Bounds);
            if (this.Controller != null)
            {
                float clipLeft = this.Controller.yp.X;
                float clipTop = this.Controller.yp.Y;
                float clipRight = this.Controller.yp.X + this.Controller.yp.W;
                float clipBottom = this.Controller.yp.Y + this.Controller.yp.H;
                // The clip rectangle is inset by metrics.BsA / metrics.Bsa only when the parent
                // has Zc and a non-empty Options.BWT. Each axis is inset only if the parent's Size on
                // that axis is smaller than the display.
                if (this.Controller.Zc && StringUtil.HasText(this.Controller.Options.BWT))
                {
                    if (this.Controller.Size.W < this.Display.ScreenMetrics.a().W)
                    {
                        clipLeft += metrics.BsA;
                        clipRight -= metrics.BsA;
                    }
                    if (this.Controller.Size.H < this.Display.ScreenMetrics.a().H)
                    {
                        clipTop += metrics.Bsa;
                        clipBottom -= metrics.Bsa;
                    }
                }
                // Each edge is trimmed against the clip rectangle. With Extent Y 40, H 30 and a
                // clip top of 50, Y becomes 50 and H becomes 20. Trimming can leave H negative,
                // and the collapse step below then zeroes it.
                if (this.Extent.Y < clipTop)
                {
                    this.Extent.H -= clipTop - this.Extent.Y;
                    this.Extent.Y = clipTop;
                }
                if (this.Extent.Y + this.Extent.H > clipBottom)
                {
                    this.Extent.H -= this.Extent.Y + this.Extent.H - clipBottom;
                }
                // X always moves to the clip edge, but W is reduced only while it is positive, and
                // the right edge is trimmed only when W is positive.
                if (this.Extent.X < clipLeft)
                {
                    if (this.Extent.W > 0f)
                    {
                        this.Extent.W -= clipLeft - this.Extent.X;
                    }
                    this.Extent.X = clipLeft;
                }
                if (this.Extent.X + this.Extent.W > clipRight && this.Extent.W > 0f)
                {
                    this.Extent.W -= this.Extent.X + this.Extent.W - clipRight;
                }
            }
            float offsetX;
            float offsetTop;
            float offsetBottom;
            // Skipped for the Slash kind and for a negative DrawLayer. Otherwise the horizontal
            // offset widens both sides, so offsetX 4 moves X by -4 and adds 8 to W; the top and
            // bottom offsets are applied separately.
            if (this.DrawLayer >= 0 && this.Kind != Button.ButtonKind.Slash && this.Host.Textures.GetButtonOffsets(this.DrawLayer, out offsetX, out offsetTop, out offsetBottom))
            {
                this.Extent.X -= offsetX;
                this.Extent.W += offsetX * 2f;
                this.Extent.Y -= offsetTop;
                this.Extent.H += offsetTop + offsetBottom;
            }
            // If either side is empty or negative, both become 0, so nothing with zero area is
            // drawn.
            if (this.Extent.W <= 0f || this.Extent.H <= 0f)
            {
                this.Extent.W = 0f;
                this.Extent.H = 0f;
            }
            if (this.ContentWidthOverride != null)
            {
                this.Gap = this.ContentWidthOverride.Value;
            }
            else
            {
                // The texture flag passed in is true when either DrawLayer is non-negative or
                // normal textures are loaded. The width used is the unscaled Bounds2.W.
                this.Gap = Button.ComputeContentWidth(this.Kind, this.DrawLayer >= 0 || this.HasNormalTextures, this.Bounds2.W, metrics);
            }
            // The test uses Bounds, not the clipped Extent, and the comparisons are strict. A
            // button whose bottom edge is exactly 0 still counts as on screen.
            this.IsOnScreen = true;
            if (this.Bounds.Y + this.Bounds.H < 0f)
            {
                this.IsOnScreen = false;
            }
            else if (this.Bounds.Y > this.Display.ScreenMetrics.a().H)
            {
                this.IsOnScreen = false;
            }
            else if (this.Bounds.X + this.Bounds.W < 0f)
            {
                this.IsOnScreen = false;
            }
            else if (this.Bounds.X > this.Display.ScreenMetrics.a().W)
            {
                this.IsOnScreen = false;
            }
            // Runs last, after Bounds, Extent and Gap are final, so the per-kind geometry rebuilds
            // use the new values.
            this.RefreshLayout3();
        }

        /// <summary>
        /// Only the Word, Space and Colon kinds with a texture scale the margin with width. With
        /// Bsd 4, BsE 0.1 and width 200 that gives 24; every other case returns Bsd alone.
        /// </summary>
        private static float ComputeContentWidth(Button.ButtonKind kind, bool hasTexture, float width, WindowManager.DialogListItem metrics)
        {
            if ((kind == Button.ButtonKind.Word || kind == Button.ButtonKind.Space || kind == Button.ButtonKind.Colon) && hasTexture)
            {
                return metrics.Bsd + metrics.BsE * width;
            }
            return metrics.Bsd;
        }

        /// <summary>
        /// Only the Star, Slash, Close and Brace kinds rebuild extra geometry. Every kind then
        /// updates its picture bounds and calls Host.ab(), so Host must be non-null here.
        /// </summary>
        internal virtual void RefreshLayout3()
        {
            switch (this.Kind)
            {
                case Button.ButtonKind.Star:
                    this.RefreshSegments();
                    break;
                case Button.ButtonKind.Slash:
                    this.RefreshLayout2();
                    break;
                case Button.ButtonKind.Close:
                    this.RebuildMeshes();
                    break;
                case Button.ButtonKind.Brace:
                    this.RebuildGeometry();
                    break;
            }
            this.UpdatePictureBounds();
            this.Host.ab();
        }

        /// <summary>
        /// Gives 1 when there is no parent; otherwise it returns whatever Controller.n() gives.
        /// GetParentAlpha below follows the same rule with Controller.O().
        /// </summary>
        protected float GetParentScale()
        {
            if (this.Controller != null)
            {
                return this.Controller.n();
            }
            return 1f;
        }

        protected float GetParentAlpha()
        {
            if (this.Controller != null)
            {
                return this.Controller.O();
            }
            return 1f;
        }

        /// <summary>
        /// A hovered button is released even when it is already hidden. The flag change,
        /// UpdateInteractable and Host.ab() happen only when the button was visible, so repeated
        /// calls are cheap, and Host is touched only in that case.
        /// </summary>
        internal void Hide()
        {
            if (this.IsHovered)
            {
                this.Release();
            }
            if (this.IsAvailable)
            {
                this.IsAvailable = false;
                this.UpdateInteractable();
                this.Host.ab();
            }
        }

        /// <summary>
        /// This method and the four that follow log "No parent" and return false for a root button,
        /// and otherwise delegate to the Controller.
        /// </summary>
        internal bool AttachToParent()
        {
            if (this.Controller == null)
            {
                Log2.LogStep("No parent");
                return false;
            }
            this.Controller.b(this);
            return true;
        }

        internal bool SendToParentBack()
        {
            if (this.Controller == null)
            {
                Log2.LogStep("No parent");
                return false;
            }
            this.Controller.C(this);
            return true;
        }

        internal bool RegisterWithParent()
        {
            if (this.Controller == null)
            {
                Log2.LogStep("No parent");
                return false;
            }
            this.Controller.c(this);
            return true;
        }

        /// <summary>
        /// Compares this button by reference with the child that the Controller's accessor returns;
        /// without a parent the answer is false.
        /// </summary>
        internal bool IsFirstChild()
        {
            if (this.Controller == null)
            {
                Log2.LogStep("No parent");
                return false;
            }
            return this.Controller.BF() == this;
        }

        internal bool IsSecondChild()
        {
            if (this.Controller == null)
            {
                Log2.LogStep("No parent");
                return false;
            }
            return this.Controller.Bf() == this;
        }

        internal bool IsLastChild()
        {
            if (this.Controller == null)
            {
                Log2.LogStep("No parent");
                return false;
            }
            return this.Controller.BG() == this;
        }

        internal bool IsLeftChild()
        {
            if (this.Controller == null)
            {
                Log2.LogStep("No parent");
                return false;
            }
            return this.Controller.F() == this;
        }

        internal bool IsRightChild()
        {
            if (this.Controller == null)
            {
                Log2.LogStep("No parent");
                return false;
            }
            return this.Controller.H() == this;
        }

        /// <summary>
        /// A non-negative inset is used as given, and a negative one falls back to Gap. The Plus
        /// kind also loses Bso + Bsn on the right. The larger of the two insets is then applied to
        /// both sides. Example: X 0, W 100, Gap 10 and Plus with Bso + Bsn 15 give left 10 and
        /// right 75, so left becomes 25.
        /// </summary>
        public void ClampExtents(out float left, out float right, float inset)
        {
            if (inset >= 0f)
            {
                left = this.Bounds.X + inset;
                right = this.Bounds.X + this.Bounds.W - inset;
            }
            else
            {
                left = this.Bounds.X + this.Gap;
                right = this.Bounds.X + this.Bounds.W - this.Gap;
            }
            WindowManager.DialogListItem metrics = this.Bo();
            if (this.Kind == Button.ButtonKind.Plus)
            {
                right = right - (metrics.Bso + metrics.Bsn);
            }
            float leftInset = left - this.Bounds.X;
            float rightInset = this.Bounds.X + this.Bounds.W - right;
            if (leftInset > rightInset)
            {
                right = this.Bounds.X + this.Bounds.W - leftInset;
                return;
            }
            if (rightInset > leftInset)
            {
                left = this.Bounds.X + rightInset;
            }
        }

        /// <summary>
        /// Only UpdateInteractable runs here. The per-kind set-up in UpdateByKind is not repeated,
        /// so a changed kind keeps the state of its earlier set-up.
        /// </summary>
        internal bool SetKind(Button.ButtonKind kind)
        {
            if ((int)kind < 0 || (int)kind >= Button.KindCount)
            {
                Log2.LogStep("Invalid Type: " + kind.ToString());
                this.Kind = Button.ButtonKind.Invalid;
                this.UpdateInteractable();
                return false;
            }
            this.Kind = kind;
            this.UpdateInteractable();
            return true;
        }

        /// <summary>
        /// Always returns true. Layer comes from Host.A(name), so Host must be non-null.
        /// </summary>
        internal bool SetFontName(string name)
        {
            this.FontName = name;
            this.Layer = this.Host.A(name);
            return true;
        }

        /// <summary>
        /// Copies colour, boldness, alignment, text scale and font. Tint, Fill, ShadowColour,
        /// HasTint and HasFill are not copied. The copied Gap lasts only until the next
        /// UpdateLayout2 unless ContentWidthOverride is set.
        /// </summary>
        public bool CopyStyleFrom(Button other)
        {
            if (other == null)
            {
                Log2.LogNoteD(null);
                return false;
            }
            this.BaseColour = other.BaseColour;
            this.IsBold = other.IsBold;
            this.Alignment = other.Alignment;
            this.Gap = other.Gap;
            this.TextScaleX = other.TextScaleX;
            this.TextScaleY = other.TextScaleY;
            this.SetFontName(other.FontName);
            return true;
        }

        /// <summary>
        /// Setting literal text drops the localised state, but LocalisationKey and ListId keep
        /// their old values.
        /// </summary>
        public void SetText(string text)
        {
            this.IsLocalised = false;
            this.SetTextAt(0, text);
        }

        public void SetTextSource(LocalizedText text)
        {
            this.IsLocalised = false;
            this.SetSourceAt(0, text);
        }

        /// <summary>
        /// Unlike SetText, this leaves IsLocalised as it is, so a localised primary text remains
        /// marked as localised.
        /// </summary>
        public void SetSecondaryText(string text)
        {
            this.SetTextAt(1, text);
        }

        public void SetSecondarySource(LocalizedText text)
        {
            this.SetSourceAt(1, text);
        }

        public void SetTexts(string text, string secondaryText)
        {
            this.IsLocalised = false;
            this.SetTextAt(0, text);
            this.SetTextAt(1, secondaryText);
        }

        public void SetSources(LocalizedText text, LocalizedText secondaryText)
        {
            this.IsLocalised = false;
            this.SetSourceAt(0, text);
            this.SetSourceAt(1, secondaryText);
        }

        /// <summary>
        /// Wraps the string in a new LocalizedText. ApplySourceAt runs before Translate, so
        /// OriginalTexts records the text as it was before translation. Host.ab() is then called,
        /// so Host must be non-null.
        /// </summary>
        private void SetTextAt(int index, string text)
        {
            this.Buffers[index] = new LocalizedText(text);
            this.ApplySourceAt(index, this.Buffers[index]);
            this.Buffers[index].Translate(this.Bn(), true);
            this.Host.ab();
        }

        /// <summary>
        /// Accepts a null text. ApplySourceAt then stores no original, Translate is skipped, and
        /// Host.ab() still runs.
        /// </summary>
        private void SetSourceAt(int index, LocalizedText text)
        {
            this.Buffers[index] = text;
            this.ApplySourceAt(index, this.Buffers[index]);
            var value = this.Buffers[index];
            if (value != null)
            {
                value.Translate(this.Bn(), true);
            }
            this.Host.ab();
        }

        /// <summary>
        /// Reached with an empty key or no languages, it clears all localisation fields and returns
        /// false.
        /// </summary>
        public bool SetLocalisedText(string key)
        {
            if (!Localization.HasLanguages() || StringUtil.IsNullOrEmpty(key))
            {
                this.IsLocalised = false;
                this.LocalisationKey = null;
                this.ListId = -1;
                this.LocalisationCount = 0;
                return false;
            }
            this.LocalisationKey = key;
            this.ListId = Localization.FindTokenIndex(this.LocalisationKey);
            if (this.ListId >= 0)
            {
                // The index is looked up again with the overload that also fills
                // LocalisationCount, the number of sub-texts the key has.
                this.ListId = Localization.FindTokenIndex(this.LocalisationKey, out this.LocalisationCount);
            }
            else
            {
                // An unknown key recurses with null, which takes the reset branch above, and then
                // returns false.
                this.SetLocalisedText(null);
                return false;
            }
            this.IsLocalised = true;

            // Slots beyond LocalisationCount become null. A key with a single sub-text therefore
            // clears the secondary text.
            if (this.LocalisationCount >= 1)
            {
                this.Buffers[0] = Localization.FindSubText(this.LocalisationKey, 0);
            }
            else
            {
                this.Buffers[0] = null;
            }
            if (this.LocalisationCount >= 2)
            {
                this.Buffers[1] = Localization.FindSubText(this.LocalisationKey, 1);
            }
            else
            {
                this.Buffers[1] = null;
            }
            // Non-empty buffers are re-wrapped in new LocalizedText instances before ApplySourceAt
            // works on them. Unlike SetTextAt, no Translate call is made here.
            if (this.ShouldUseLocalisation())
            {
                LocalizedText first = this.Buffers[0];
                bool firstHasText;
                if (first == null)
                {
                    firstHasText = false;
                }
                else
                {
                    firstHasText = TextExtensions.HasText(first);
                }
                if (firstHasText)
                {
                    this.Buffers[0] = new LocalizedText(this.Buffers[0]);
                }
                LocalizedText second = this.Buffers[1];
                bool secondHasText;
                if (second == null)
                {
                    secondHasText = false;
                }
                else
                {
                    secondHasText = TextExtensions.HasText(second);
                }
                if (secondHasText)
                {
                    this.Buffers[1] = new LocalizedText(this.Buffers[1]);
                }
                this.ApplySourceAt(0, this.Buffers[0]);
                this.ApplySourceAt(1, this.Buffers[1]);
            }
            this.Host.ab();
            return true;
        }

        /// <summary>
        /// True only when Host.wc is set, the parent (if any) does not have Zd set, and the button
        /// is not suspended.
        /// </summary>
        internal bool ShouldUseLocalisation()
        {
            return this.Host.wc && (this.Controller == null || !this.Controller.Zd) && !this.IsSuspended;
        }

        /// <summary>
        /// The &amp;&amp; operator skips Host.A entirely whenever localisation is not in use, and
        /// the result is then false.
        /// </summary>
        internal bool TryApplySource(LocalizedText text)
        {
            return this.ShouldUseLocalisation() && this.Host.A(text);
        }

        /// <summary>
        /// Returns the input unchanged whenever localisation is not in use.
        /// </summary>
        internal string TranslateText(string text)
        {
            if (!this.ShouldUseLocalisation())
            {
                return text;
            }
            return this.Host.a(text);
        }

        /// <summary>
        /// The kinds listed here only get the host-side apply; their OriginalTexts entry is left
        /// untouched.
        /// </summary>
        private void ApplySourceAt(int index, LocalizedText text)
        {
            switch (this.Kind)
            {
                case Button.ButtonKind.Period:
                case Button.ButtonKind.Dash:
                case Button.ButtonKind.Star:
                case Button.ButtonKind.Slash:
                case Button.ButtonKind.Open:
                case Button.ButtonKind.Newline:
                case Button.ButtonKind.Mark:
                    {
                        this.TryApplySource(text);
                        return;
                    }
            }
            // The text is captured before the apply so it can be kept as the original. If the
            // apply fails or leaves no text, the stored original is cleared.
            string before = (text != null) ? TextExtensions.Text(text) : null;
            if (!this.TryApplySource(text))
            {
                this.OriginalTexts[index] = null;
                return;
            }
            string after = (text != null) ? TextExtensions.Text(text) : null;
            if (after == null)
            {
                this.OriginalTexts[index] = null;
                return;
            }
            // If the new text already equals the stored original, ignoring case, the original is
            // kept. Otherwise the pre-apply text is stored. Example: before "abc", after "xyz" and
            // no stored original stores "abc".
            if (StringUtil.EqualsIgnoreCase(after, this.OriginalTexts[index]))
            {
                return;
            }
            this.OriginalTexts[index] = before;
        }

        /// <summary>
        /// Runs over both slots. A slot is restored only when the original and the current text are
        /// both non-empty and differ exactly but match ignoring case. Any other difference is only
        /// logged.
        /// </summary>
        private void SyncOriginals()
        {
            for (int i = 0; i < 2; i++)
            {
                if (StringUtil.HasText(this.OriginalTexts[i]) && TextExtensions.HasText(this.Buffers[i]) && !StringUtil.IsEqualTo(this.OriginalTexts[i], TextExtensions.Text(this.Buffers[i])))
                {
                    if (StringUtil.EqualsIgnoreCase(this.OriginalTexts[i], TextExtensions.Text(this.Buffers[i])))
                    {
                        // The original is cleared after SetTextAt returns, because SetTextAt's own
                        // ApplySourceAt may have written that entry. If the button is localised,
                        // the key is then reapplied, which overwrites the restored buffers with
                        // the looked-up sub-texts.
                        this.SetTextAt(i, this.OriginalTexts[i]);
                        this.OriginalTexts[i] = null;
                        if (this.IsLocalised)
                        {
                            this.SetLocalisedText(this.LocalisationKey);
                        }
                    }
                    else
                    {
                        Log2.LogHint(string.Format("Orig: '{0}' but current: '{1}'.", this.OriginalTexts[i], this.Buffers[i]));
                    }
                }
            }
            // For the Star kind, the stored strings are also converted back into texts after the
            // slots are checked.
            if (this.Kind == Button.ButtonKind.Star)
            {
                this.ConvertStringsToTexts();
            }
        }

        /// <summary>
        /// The one-line aliases from here to the end forward to the methods above without adding
        /// logic. Where an alias has extra behaviour, it is noted below.
        /// </summary>
        public void C(string key) => this.SetLocalisedText(key);
        public void SetTextKey(string key) => this.SetLocalisedText(key);
        public void SetTranslationKey(string key) => this.SetLocalisedText(key);
        public void e(bool value) => this.SetClipToParent(value);
        public void SetWordWrap(bool value) => this.SetClipToParent(value);
        public void SetWrapText(bool value) => this.SetClipToParent(value);
        public void B(string text) => this.SetText(text);
        public void A(LocalizedText text) => this.SetTextSource(text);
        public void A(string text) => this.SetText(text);
        internal void B(LocalizedText text) => this.TryApplySource(text);
        internal void ApplyTextSettings(LocalizedText text) => this.TryApplySource(text);
        public void A(bool enabled) => this.ApplyFocusState(enabled);
        public void SetEnabled(bool enabled) => this.ApplyFocusState(enabled);
        public bool IsEnabled() => this.GetEnabled();
        internal bool IsReady() => this.GetLocked();
        /// <summary>
        /// Returns whether the button was visible before, then hides it.
        /// </summary>
        public bool at()
        {
            bool shown = this.GetVisible();
            this.Hide();
            return shown;
        }
        /// <summary>
        /// These three differ only in name; each calls SetShrinkToFit(true).
        /// </summary>
        public void SetSticky() => this.SetShrinkToFit(true);
        public void SetTempAlpha() => this.SetShrinkToFit(true);
        public void ShrinkToFit() => this.SetShrinkToFit(true);
        public void N() => this.Show();
        public bool n() => this.GetVisible();
        public bool IsVisible() => this.GetVisible();
        public bool IsShown() => this.GetVisible();
        /// <summary>
        /// Inverts its argument, so SetHidden(true) calls Hide and SetHidden(false) calls Show.
        /// </summary>
        public void SetHidden(bool hidden) => this.SetVisible(!hidden);
        public bool IsHeld() => this.GetAttached();
        public bool IsFocused() => this.GetAttached();
        public void Focus() => this.Press();
        public void Disable() => this.Deactivate();
        /// <summary>
        /// Switches the kind to Space through SetKind, which does not rerun UpdateByKind.
        /// </summary>
        public bool MakeLabel() => this.SetKind(Button.ButtonKind.Space);
        internal bool L() => this.GetReady();
        public Button.ButtonKind j() => this.GetKind();
        public void BringToFront() => this.AttachToParent();
        public string GetCaption() => this.GetDisplayText();
        public string U() => this.GetDisplayText();
        public void SetLabel(string text) => this.SetCaption(text);
        public void SetLabel(LocalizedText text) => this.SetCaption(text);
        public void ClearText() => this.SetCaption(string.Empty);
        public void ClearSize() => this.ClearAutoSize();
        /// <summary>
        /// Reads the screen rectangle Bounds through the ref getter, the same value the Area
        /// property below returns; it is not the parent-relative Bounds2.
        /// </summary>
        public Dimension am() => this.GetScreenBoundsRef();
        public Dimension Area => this.Bounds;
        public Window T() => this.GetParent();
        public WindowManager J() => this.GetScreen();
        public Window GetWindow() => this.GetParent();
        public Window GetFrame() => this.GetParent();
        public Window GetParentWindow() => this.GetParent();
        public float ac() => this.GetX();
        public float ae() => this.GetLeft();
        public float aD() => this.GetY();
        public float aF() => this.GetTop();
        public float ad() => this.GetWidth();
        public float aE() => this.GetHeight();
        public float af() => this.GetRight();
        public float aG() => this.GetBottom();
        public float GetBottomEdge() => this.GetBottom();
        public float aH() => this.GetCenterY();
        public float ah() => this.GetCenterX();
        public float aI() => this.GetCenterY();
        public float GetCentreY() => this.GetCenterY();
        public float GetCentreX() => this.GetCenterX();
        public float ag() => this.GetCenterX();
        public float Z() => this.GetTop();
        public float ElementTop() => this.GetY();
        public float ElementMaxWidth() => this.GetWidth();
        public void ElementMaxSize(float width) => this.SetWidth(width);
        public void ElementSetY(float y) => this.SetY(y);
        public void SetPosition(float x, float y) => this.SetLocation(x, y);
        public float GetHorizontalAnchor() => this.GetCenterX();
        public float GetVerticalAnchor() => this.GetCenterY();
        public float GetLeftAnchor() => this.GetX();
        public float GetRightAnchor() => this.GetRight();
        public Dimension x() => this.GetBounds();
        public Dimension GetDimension() => this.GetBounds();
        public void a(in Dimension area) => this.SetBoundsFromArea(in area);
        public void SetDimension(in Dimension area) => this.SetBoundsFromArea(in area);
        public void SetBounds(in Dimension area) => this.SetBoundsFromArea(in area);
        public void d(float x) => this.SetX(x);
        public void f(float x) => this.SetX(x);
        public void MoveX(float x) => this.SetX(x);
        public void SetLeftAnchor(float x) => this.SetX(x);
        public void E(float y) => this.SetY(y);
        public void G(float y) => this.SetY(y);
        public void e(float width) => this.SetWidth(width);
        public void ResizeWidth(float width) => this.SetWidth(width);
        public void F(float height) => this.SetHeight(height);
        public void ResizeHeight(float height) => this.SetHeight(height);
        public void B(float x, float width) => this.SetHorizontalValues(x, width);
        public void SetRect(float x, float y, float width, float height) => this.SetBounds(x, y, width, height);
        public void SetStandardWidth(bool enabled) => this.SetAutoWidth(enabled);

        /// <summary>
        /// Returns exactly what ComputeContentWidth returns for the same arguments.
        /// </summary>
        private static float GetOuterPadding(Button.ButtonKind kind, bool hasTexture, float width, WindowManager.DialogListItem metrics) => ComputeContentWidth(kind, hasTexture, width, metrics);
        internal bool KeepsRawStrings() => this.ShouldUseLocalisation();
        internal bool ShouldTranslate() => this.ShouldUseLocalisation();
        internal void GetTextOrigin(out float left, out float right, float inset) => this.ClampExtents(out left, out right, inset);
        internal void SetListToken(string key) => this.SetLocalisedText(key);
        internal void SetCaptionText(string text) => this.SetCaption(text);
        internal void ShowText(string text) => this.SetCaption(text);

        public void SetCaption(LocalizedText text) => this.SetTextSource(text);
        internal void TranslateText(LocalizedText text) => this.TryApplySource(text);
        internal bool aY() => this.ShouldUseLocalisation();
        internal bool Q() => this.GetRoot();

        internal string GetLabelText() => this.GetDisplayText();
        internal void SetLabelText(string text) => this.SetCaption(text);
        internal float aR() => this.GetScreenCenterXValue();
        /// <summary>
        /// Goes through SetBounds, so it is ignored while Host is null, and negative sizes switch
        /// on auto sizing.
        /// </summary>
        public void A(float x, float y, float width, float height) => this.SetBounds(x, y, width, height);
    }
}
