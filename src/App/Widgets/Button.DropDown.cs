/*
 * Handles two jobs: dispatching a button press, and running the drop-down list behaviour of
 * list-kind (Dash) buttons, plus typed value bindings and a three-field save/restore. Activate
 * takes a snapshot in slot 2, raises an update, and only proceeds while that snapshot still
 * validates. Then it hands the press to the controller's handler or to the first assigned
 * callback. The list methods share one listState: ReleaseCount is the item count, PressCount the
 * committed selection and AnchorIndex the hovered row while open. The item source is exactly one
 * of the Layout provider, the Segments array, the Theme name provider or the IsHeld token flag,
 * because each setter clears the others. OpenList, UpdateScroll, MoveSelection and CloseList
 * recompute the visible window through LayoutList, and they report changes by passing a request
 * with Kind and StartIndex set to Activate.
 */
using System;
using System.Collections.Generic;
using App.Core;
using Engine;
using Utilities;

namespace App.Widgets
{
	public partial class Button
	{
		/// <summary>
		/// Returns true when the press was dispatched, or when the button stopped validating after
		/// a handler ran. Returns false when nothing could take the press or the button was no
		/// longer ready before dispatch. An optional snapshot is forwarded as the request; without
		/// one, a fresh CreateRequest() is built at each dispatch point.
		/// </summary>
		internal bool Activate(Button.ButtonSnapshot snapshot = null) {
			// A Colon-kind child of an Open-kind parent takes the parent path. There the
			// controller handler runs first and the callback chain below still follows.
			bool viaParent = false;
			if (this.Kind == Button.ButtonKind.Colon && this.ParentButton != null && this.ParentButton.Kind == Button.ButtonKind.Open) {
				viaParent = true;
			}
			// The controller path applies only when e(false) yields a handler object; otherwise
			// control drops straight to the callback chain at the bottom.
			if (this.Controller != null && this.Controller.e(false) != null) {
				bool handled = false;
				if (viaParent) {
					if (snapshot != null) {
						handled = this.Controller.e(true).A(this, snapshot);
					}
					else {
						handled = this.Controller.e(true).A(this, this.CreateRequest());
					}
					// After the controller call on the parent path, execution continues to the
					// callback chain only while IsReadyToPress holds.
					if (!this.IsReadyToPress()) {
						return false;
					}
				}
				else {
					// A callback assigned alongside a controller is only logged here; this branch
					// returns before reaching the callback chain.
					if (this.HasSource(true)) {
						Log2.LogStep("Callback will not be called as controller is set.");
					}
					// The snapshot is taken before RaiseUpdate so the check afterwards can tell
					// whether the update moved or removed this button. If it did, the press counts
					// as consumed and true is returned without dispatch.
					this.SetSnapshot((sbyte)2);
					this.RaiseUpdate();
					if (!this.IsSnapshotValid((sbyte)2)) {
						return true;
					}
					// Retaken so the post-dispatch check compares against the state after the
					// update rather than before it.
					this.SetSnapshot((sbyte)2);
					if (snapshot != null) {
						handled = this.Controller.e(true).A(this, snapshot);
					}
					else {
						handled = this.Controller.e(true).A(this, this.CreateRequest());
					}
					// Word-kind buttons raise the BRm notice only when the controller reports the
					// press as handled.
					if (handled && this.Kind == Button.ButtonKind.Word) {
						this.RaiseEvent(WindowManager.ButtonNotice.BRm);
					}
					// If the handler invalidated the button, Host.ab() is skipped and false is
					// returned.
					if (!this.IsSnapshotValid((sbyte)2)) {
						return false;
					}
					this.Host.ab();
					return true;
				}
			}
			// Shared tail for the parent path and for buttons without a controller handler. It
			// snapshots, updates and rechecks before trying the callbacks.
			this.SetSnapshot((sbyte)2);
			this.RaiseUpdate();
			if (viaParent) {
				if (!this.IsReadyToPress()) {
					return false;
				}
			}
			else if (!this.IsSnapshotValid((sbyte)2)) {
				return false;
			}
			// Only the first non-null callback runs, in the order GridSource, ListSource,
			// OnPressController, OnPressSelf. Each raises BRm first for Word-kind buttons, and
			// GridSource also receives the two Offsets entries.
			if (this.GridSource != null) {
				if (this.Kind == Button.ButtonKind.Word) {
					this.RaiseEvent(WindowManager.ButtonNotice.BRm);
				}
				if (snapshot != null) {
					this.GridSource(this.Host, snapshot, this.Offsets[0], this.Offsets[1]);
				}
				else {
					this.GridSource(this.Host, this.CreateRequest(), this.Offsets[0], this.Offsets[1]);
				}
			}
			else if (this.ListSource != null) {
				if (this.Kind == Button.ButtonKind.Word) {
					this.RaiseEvent(WindowManager.ButtonNotice.BRm);
				}
				this.ListSource();
			}
			else if (this.OnPressController != null) {
				if (this.Kind == Button.ButtonKind.Word) {
					this.RaiseEvent(WindowManager.ButtonNotice.BRm);
				}
				this.OnPressController(this.Controller);
			}
			else if (this.OnPressSelf != null) {
				if (this.Kind == Button.ButtonKind.Word) {
					this.RaiseEvent(WindowManager.ButtonNotice.BRm);
				}
				this.OnPressSelf(this);
			}
			else {
				// No callback assigned, so the press is reported as unhandled.
				return false;
			}
			// If the callback invalidated the button, Host.ab() is skipped, but true is still
			// returned because a callback did run.
			if (!this.IsSnapshotValid((sbyte)2)) {
				return true;
			}
			this.Host.ab();
			return true;
		}
		internal void SetStateListener(Button.KeyHandler2 handler) { 	this.KeyHandler = handler; 	}
		/// <summary>
		/// Captures only Alignment2, CachedStartX and CachedEndX; RestoreState writes the same
		/// three fields back.
		/// </summary>
		public Button.SavedState SaveState() {
			return new Button.SavedState { Direction = this.Alignment2, Position = this.CachedStartX, Velocity = this.CachedEndX };
		}
		/// <summary>
		/// A null state changes nothing, and logs only when warn is true.
		/// </summary>
		public void RestoreState(Button.SavedState state, bool warn = true) {
			if (state == null) {
				if (warn) {
					Log2.LogNoteR(null);
				}
				return;
			}
			this.Alignment2 = state.Direction;
			this.CachedStartX = state.Position;
			this.CachedEndX = state.Velocity;
		}
		/// <summary>
		/// Every numeric Bind* method follows one pattern: reject a null holder or a zero
		/// multiplier with a log and false, otherwise record the binding kind, the holder and the
		/// multiplier. Each call overwrites the binding kind, so only the last successful Bind*
		/// call decides which holder field is in effect.
		/// </summary>
		public bool BindInt(Engine.IntHolder holder, int multiplier = 1) {
			if (holder == null) {
				Log2.LogNoteD(null);
				return false;
			}
			if (multiplier == 0) {
				Log2.LogStep("Zero val passed as mult");
				return false;
			}
			// Third marks the int binding; the other Bind* methods each use their own BindingKind
			// value.
			this.Binding.Alignment = Button.BindingKind.Third;
			this.Binding.IntValue = holder;
			this.Binding.IntCache = multiplier;
			return true;
		}
		/// <summary>
		/// Same checks as BindInt, storing into the unsigned int fields under BindingKind.Box.
		/// </summary>
		public bool BindUInt(Engine.UIntHolder holder, uint multiplier = 1) {
			if (holder == null) {
				Log2.LogNoteD(null);
				return false;
			}
			if (multiplier == 0) {
				Log2.LogStep("Zero val passed as mult");
				return false;
			}
			this.Binding.Alignment = Button.BindingKind.Box;
			this.Binding.UIntValue = holder;
			this.Binding.UIntCache = multiplier;
			return true;
		}
		/// <summary>
		/// Same checks as BindInt, storing into the short fields under BindingKind.Fourth.
		/// </summary>
		public bool BindShort(Engine.ShortHolder holder, short multiplier = 1) {
			if (holder == null) {
				Log2.LogNoteD(null);
				return false;
			}
			if (multiplier == 0) {
				Log2.LogStep("Zero val passed as mult");
				return false;
			}
			this.Binding.Alignment = Button.BindingKind.Fourth;
			this.Binding.ShortValue = holder;
			this.Binding.ShortCache = multiplier;
			return true;
		}
		/// <summary>
		/// Same checks as BindInt, storing into the ushort fields under BindingKind.FourthAlt.
		/// </summary>
		public bool BindUShort(Engine.UShortHolder holder, ushort multiplier = 1) {
			if (holder == null) {
				Log2.LogNoteD(null);
				return false;
			}
			if (multiplier == 0) {
				Log2.LogStep("Zero val passed as mult");
				return false;
			}
			this.Binding.Alignment = Button.BindingKind.FourthAlt;
			this.Binding.UShortValue = holder;
			this.Binding.UShortCache = multiplier;
			return true;
		}
		/// <summary>
		/// Same checks as BindInt, storing into the long fields under BindingKind.Fifth.
		/// </summary>
		public bool BindLong(Engine.LongHolder holder, long multiplier = 1) {
			if (holder == null) {
				Log2.LogNoteD(null);
				return false;
			}
			if (multiplier == 0) {
				Log2.LogStep("Zero val passed as mult");
				return false;
			}
			this.Binding.Alignment = Button.BindingKind.Fifth;
			this.Binding.LongValue = holder;
			this.Binding.LongCache = multiplier;
			return true;
		}
		/// <summary>
		/// Same checks as BindInt, storing into the ulong fields under BindingKind.FifthAlt.
		/// </summary>
		public bool BindULong(Engine.ULongHolder holder, ulong multiplier = 1) {
			if (holder == null) {
				Log2.LogNoteD(null);
				return false;
			}
			if (multiplier == 0) {
				Log2.LogStep("Zero val passed as mult");
				return false;
			}
			this.Binding.Alignment = Button.BindingKind.FifthAlt;
			this.Binding.ULongValue = holder;
			this.Binding.ULongCache = multiplier;
			return true;
		}
		/// <summary>
		/// Bool, sbyte and byte bindings take no multiplier, so only the null check applies.
		/// </summary>
		public bool BindBool(Engine.BoolHolder holder) {
			if (holder == null) {
				Log2.LogNoteD(null);
				return false;
			}
			this.Binding.Alignment = Button.BindingKind.FirstAlt;
			this.Binding.BoolValue = holder;
			return true;
		}
		public bool BindSByte(Engine.SByteHolder holder) {
			if (holder == null) {
				Log2.LogNoteD(null);
				return false;
			}
			this.Binding.Alignment = Button.BindingKind.Second;
			this.Binding.SByteValue = holder;
			return true;
		}
		public bool BindByte(Engine.ByteHolder holder) {
			if (holder == null) {
				Log2.LogNoteD(null);
				return false;
			}
			this.Binding.Alignment = Button.BindingKind.SecondAlt;
			this.Binding.ByteValue = holder;
			return true;
		}
		/// <summary>
		/// The float multiplier goes into FloatBuffer, which BindFloatRange and BindColour also
		/// write.
		/// </summary>
		public bool BindFloat(Engine.FloatHolder holder, float multiplier = 1) {
			if (holder == null) {
				Log2.LogNoteD(null);
				return false;
			}
			if (multiplier == 0) {
				Log2.LogStep("Zero val passed as mult");
				return false;
			}
			this.Binding.Alignment = Button.BindingKind.Sixth;
			this.Binding.FloatValue = holder;
			this.Binding.FloatBuffer = multiplier;
			return true;
		}
		/// <summary>
		/// Both holders must be non-null. They go into FloatCache and FloatSource and share one
		/// multiplier.
		/// </summary>
		public bool BindFloatRange(Engine.FloatHolder first, Engine.FloatHolder second, float multiplier = 1) {
			if (first == null || second == null) {
				Log2.LogNoteD(null);
				return false;
			}
			if (multiplier == 0) {
				Log2.LogStep("Zero val passed as mult");
				return false;
			}
			this.Binding.Alignment = Button.BindingKind.SixthAlt;
			this.Binding.FloatCache = first;
			this.Binding.FloatSource = second;
			this.Binding.FloatBuffer = multiplier;
			return true;
		}
		/// <summary>
		/// The colour binding always resets FloatBuffer to 1, replacing any multiplier left by a
		/// float binding.
		/// </summary>
		public bool BindColour(Engine.ColourRGBHolder holder) {
			if (holder == null) {
				Log2.LogNoteD(null);
				return false;
			}
			this.Binding.Alignment = Button.BindingKind.Seventh;
			this.Binding.ColourValue = holder;
			this.Binding.FloatBuffer = 1;
			return true;
		}
		/// <summary>
		/// Slots 0 to 3 are accepted. A slot outside that range is logged and leaves the stored
		/// snapshots untouched.
		/// </summary>
		private void SetSnapshot(sbyte slot) {
			if (slot < 0 || slot >= 4) {
				Log2.LogNoteH(null);
				return;
			}
			// Each call replaces the slot with a new record holding the current Host and Label, so
			// an earlier snapshot in the slot is discarded.
			this.snapshots[slot] = new Button.ClipboardData { BpX = this.Host, Bpy = this.Label };
			if (this.Controller != null) {
				this.snapshots[slot].BpY = this.Controller.yN;
			}
			else if (!this.Q()) {
				Log2.LogStep("No window.");
			}
			// The two controller-derived strings are filled only when a controller (and its yn)
			// exists; otherwise they stay unset. When Q() is false, a log marks the missing piece.
			if (this.Controller != null && this.Controller.yn != null) {
				this.snapshots[slot].Bpx = this.Controller.yn.Wb;
				return;
			}
			if (!this.Q()) {
				Log2.LogStep("No collection.");
			}
		}
		/// <summary>
		/// Validates in order: slot range, host objects present, snapshot fields present, same
		/// host, host passes p(), lookup back to this button when Q() is false, and finally
		/// IsReadyToPress. The first failing step returns false.
		/// </summary>
		private bool IsSnapshotValid(sbyte slot) {
			if (slot < 0 || slot >= 4) {
				Log2.LogNoteH(null);
				return false;
			}
			if (this.Host == null || this.Host.Profile == null || this.Host.WJ == null) {
				return false;
			}
			Button.ClipboardData snapshot = this.snapshots[slot];
			// When Q() is false, both controller strings must pass StringUtil.A as well, because
			// the lookup below needs them. When Q() is true, only the host reference is required.
			if (!this.Q()) {
				if (snapshot.BpX == null || StringUtil.A(snapshot.Bpx) || StringUtil.A(snapshot.BpY)) {
					Log2.LogNoteR(null);
					return false;
				}
			}
			else if (snapshot.BpX == null) {
				Log2.LogNoteR(null);
				return false;
			}
			// A button moved to a different host since the snapshot fails here.
			if (snapshot.BpX != this.Host) {
				return false;
			}
			if (!snapshot.BpX.p()) {
				return false;
			}
			// The host is asked to find a button by the stored strings and label; the result must
			// be this same instance, not merely an equal one.
			if (!this.Q()) {
				Button found = snapshot.BpX.A(snapshot.Bpx, snapshot.BpY, snapshot.Bpy, false);
				if (found == null) {
					return false;
				}
				if (found != this) {
					return false;
				}
			}
			if (!this.IsReadyToPress()) {
				return false;
			}
			return true;
		}
		/// <summary>
		/// Ready only while armed and while activationCount is exactly one above activationBase.
		/// For example, base 4 needs count 5; counts 4 or 6 both fail.
		/// </summary>
		private bool IsReadyToPress() {
			if (!this.isArmed || this.activationCount != this.activationBase + 1) {
				return false;
			}
			return true;
		}
		/// <summary>
		/// Every list method dereferences listState without a null check, so this must have run
		/// before any of them is called.
		/// </summary>
		private void CreateListState() {
			this.listState = new Button.InputState(this);
		}
		/// <summary>
		/// Replaces the list contents with the first count texts. It refuses non-list buttons, a
		/// null or empty array, or fewer texts than count, and in each of those cases the previous
		/// contents stay.
		/// </summary>
		public void SetListTexts(int count, LocalizedText[] texts, bool copy = true) {
			if (this.Kind != Button.ButtonKind.Dash) {
				Log2.LogStep("button not a list: " + this.Label);
				return;
			}
			else if (texts == null || texts.Length == 0) {
				Log2.LogStep("No texts:" + this.Label);
				return ;
			}
			else
				if (texts.Length < count) {
				Log2.LogStep("Not enough texts:" + this.Label);
				return ;
			}
			// Selection resets to item 0, and the provider fields are cleared so Segments becomes
			// the only source.
			this.listState.PressCount = 0;
			this.listState.ReleaseCount = count;
			this.listState.Layout = null;
			this.listState.Theme = null;
			this.listState.IsHeld = false;
			// With copy set, each text is duplicated, so later edits to the caller's array do not
			// reach the list. Without it, the caller's array is shared.
			if (copy) {
				this.listState.Segments = new LocalizedText[texts.Length];
				for (int i = 0; i < this.listState.Segments.Length; ++i) {
					this.listState.Segments[i] = new LocalizedText(texts[i]);
				}
			}
			else {
				this.listState.Segments = texts;
			}
			// Each stored text is passed to B and translated with Bn() once here, rather than at
			// draw time.
			foreach (LocalizedText text in this.listState.Segments) {
				this.B(text);
				text.Translate(this.Bn(), true);
			}
			this.C((string)null);
			this.listState.IsCaptured = false;
			this.CanScrollBack = false;
			this.CanScrollForward = false;
			// A reset closes any open list and clears both scroll flags before marking the button
			// initialised.
			this.IsInitialised = true;
		}
		/// <summary>
		/// Uses the whole array as the item count and always copies. A null array is only logged;
		/// an empty one is rejected inside SetListTexts.
		/// </summary>
		public void SetListItems(LocalizedText[] texts) {
			if (texts == null) {
				Log2.LogStep("Null texts: " + this.Label);
				return;
			}
			this.SetListTexts(texts.Length, texts, true);
		}
		/// <summary>
		/// A null array passes through SetListStringsLimited to SetListTexts, which logs and leaves
		/// the list unchanged.
		/// </summary>
		public void SetListStrings(string[] strings) {
			if (strings == null) {
				this.SetListStringsLimited(0, null);
				return;
			}
			this.SetListStringsLimited(strings.Length, strings);
		}
		/// <summary>
		/// Each string is wrapped in a new LocalizedText. copy is false because this array is
		/// already private to the list.
		/// </summary>
		public void SetListStringsLimited(int count, string[] strings) {
			if (strings == null) {
				this.SetListTexts(0, null, true);
				return;
			}
			LocalizedText[] texts = new LocalizedText[strings.Length];
			for (int i = 0; i < texts.Length; ++i) {
				texts[i] = new LocalizedText(strings[i]);
			}
			this.SetListTexts(count, texts, false);
		}
		/// <summary>
		/// Same as SetListStrings but reads from a List; the item count is the list's Count.
		/// </summary>
		public void SetListFromList(System.Collections.Generic.List<string> strings) {
			if (strings == null) {
				this.SetListStringsLimited(0, null);
				return;
			}
			LocalizedText[] texts = new LocalizedText[strings.Count];
			for (int i = 0; i < texts.Length; ++i) {
				texts[i] = new LocalizedText(strings[i]);
			}
			this.SetListTexts(texts.Length, texts, false);
		}
		/// <summary>
		/// Items are produced on demand by the provider from index and button. A count of 0 is
		/// allowed and leaves the list empty. A null provider leaves no item source.
		/// </summary>
		public void SetListByItemProvider(int count, WindowManager.ControlCallbackTarget provider) {
			LocalizedText first = null;
			if (this.Kind != Button.ButtonKind.Dash) {
				Log2.LogStep("button not a list: " + this.Label);
				return ;
			}
			else if (count < 0) {
				Log2.LogStep("invalid num entries: " + count.ToString());
				return ;
			}
			this.listState.PressCount = 0;
			this.listState.ReleaseCount = count;
			this.listState.Layout = provider;
			this.listState.Segments = null;
			this.listState.Theme = null;
			this.listState.IsHeld = false;
			this.C((string)null);
			this.listState.IsCaptured = false;
			this.CanScrollBack = false;
			this.CanScrollForward = false;
			this.IsInitialised = true;
			// Shows item 0 straight away; the selection index was already reset to 0 above.
			if (count > 0) {
				if (provider != null) {
					first = provider(0, this);
					this.A(first);
				}
			}
			return;
		}
		/// <summary>
		/// Like SetListByItemProvider, but the provider returns plain strings stored in Theme, so
		/// item 0 is shown through B rather than A.
		/// </summary>
		public void SetListByNameProvider(int count, WindowManager.DialogSelectHandler provider) {
			string first = null;
			if (this.Kind != Button.ButtonKind.Dash) {
				Log2.LogStep("button not a list: " + this.Label);
				return ;
			}
			else if (count < 0) {
				Log2.LogStep("invalid num entries: " + count.ToString());
				return ;
			}
			this.listState.PressCount = 0;
			this.listState.ReleaseCount = count;
			this.listState.Layout = null;
			this.listState.Segments = null;
			this.listState.Theme = provider;
			this.listState.IsHeld = false;
			this.C((string)null);
			this.listState.IsCaptured = false;
			this.CanScrollBack = false;
			this.CanScrollForward = false;
			this.IsInitialised = true;
			if (count > 0) {
				if (provider != null) {
					first = provider(0, this);
					this.B(first);
				}
			}
			return;
		}
		/// <summary>
		/// Unlike the provider setters, count must be at least 1 and the token must pass
		/// StringUtil.A.
		/// </summary>
		public void SetListByToken(int count, string token) {
			if (this.Kind != Button.ButtonKind.Dash) {
				Log2.LogStep("button not a list: " + this.Label);
				return ;
			}
			else if (count <= 0) {
				Log2.LogStep("invalid num: " + count.ToString());
				return ;
			}
			if (StringUtil.A(token)) {
				Log2.LogStep("Null token: " + this.Label);
				return ;
			}
			this.listState.PressCount = 0;
			this.listState.ReleaseCount = count;
			this.listState.Layout = null;
			this.listState.Segments = null;
			this.listState.Theme = null;
			// IsHeld makes item text come from Localization.a(ListId, index), with C(token) called
			// before the list is marked initialised.
			this.listState.IsHeld = true;
			this.C(token);
			this.listState.IsCaptured = false;
			this.CanScrollBack = false;
			this.CanScrollForward = false;
			this.IsInitialised = true;
			this.A(Localization.D(this.ListId));
			return;
		}
		/// <summary>
		/// The callback is invoked by DrawOpenList for each drawn row, with that row's screen
		/// rectangle.
		/// </summary>
		public void SetListCallback(Button.ExtentChangedHandler callback) { 	this.listState.Callback = callback; }
		/// <summary>
		/// Selects without notifying; SelectItemAt(index, false) then only calls NotifyChanged.
		/// </summary>
		public void SelectItem(int index) {
			this.SelectItemAt(index, false);
			return;
		}
		/// <summary>
		/// An out-of-range index is logged and ignored; the range is 0 to ReleaseCount-1. Otherwise
		/// PressCount is set and the shown text is refreshed from the active source.
		/// </summary>
		public void SelectItemAt(int index, bool notify) {
			if (this.Kind != Button.ButtonKind.Dash) {
				Log2.LogStep("button not a list: " + this.Label);
				return;
			}
			if (index < 0 || index >= this.listState.ReleaseCount) {
				Log2.LogStep("invalid pos : " + index.ToString() + " (" + this.Label + ", " + this.listState.ReleaseCount.ToString() + ")");
				return;
			}
			this.listState.PressCount = index;
			if (this.listState.Layout != null) {
				this.A(this.listState.Layout(index, this));
			}
			else if (this.listState.Segments != null) {
				this.A(this.listState.Segments[index]);
			}
			else if (this.listState.Theme != null) {
				this.B(this.listState.Theme(index, this));
			}
			else if (this.listState.IsHeld) {
				this.A(Localization.a(this.ListId, index));
			}
			// With notify and a source, an Activate request replaces NotifyChanged; the two paths
			// are exclusive.
			if (notify && this.HasSource(false)) {
				var snapshot = this.CreateRequest();
				// Kind becomes 1 when the list is closed and 0 while it is open, since the bool
				// true converts to 1.
				snapshot.Kind = Convert.ToSByte(!this.IsListOpen());
				snapshot.StartIndex = this.GetSelectedIndex2();
				this.Activate(snapshot);
				return;
			}
			this.NotifyChanged();
		}
		/// <summary>
		/// The update handler is cleared during the selection, and callback is installed
		/// afterwards, replacing whatever handler was there before.
		/// </summary>
		public void SetValue<T>(T value, Button.ButtonCallback callback, bool notify = false) {
			this.SetUpdateHandler(null);
			this.SetValueInternal<T>(value, Convert.ToSByte(notify));
			this.SetUpdateHandler(callback);
			return;
		}
		/// <summary>
		/// value must be non-null because GetType is called on it. Only byte, sbyte, short, ushort
		/// and int are accepted; a long such as 3L is logged as unsupported and nothing changes.
		/// </summary>
		private void SetValueInternal<T>(T value, sbyte notify) {
			// Switching on the runtime type code ensures the unboxing cast in each case matches
			// the exact boxed type.
			switch (System.Type.GetTypeCode(value.GetType())) {
			case TypeCode.Byte:
			{
				this.SelectItemAt((byte)(object)value, notify > 0);
				
				break;
			}
			case TypeCode.SByte:
			{
				this.SelectItemAt((sbyte)(object)value, notify > 0);
				
				break;
			}
			case TypeCode.Int16:
			{
				this.SelectItemAt((short)(object)value, notify > 0);
				
				break;
			}
			case TypeCode.UInt16:
			{
				this.SelectItemAt((ushort)(object)value, notify > 0);
				
				break;
			}
			case TypeCode.Int32:
			{
				this.SelectItemAt((int)(object)value, notify > 0);
				
				break;
			}
			default:
			{
				Log2.LogStep("Unsupported type:" + value.GetType().ToString());
				
				break;
			}}
			return;
		}
		/// <summary>
		/// A non-list button returns 0, the same as an empty list.
		/// </summary>
		public int GetItemCount() {
			if (this.Kind != Button.ButtonKind.Dash) {
				Log2.LogStep("button not a list: " + this.Label);
				return 0;
			}
			return this.listState.ReleaseCount;
		}
		/// <summary>
		/// Returns PressCount, the committed selection, not the hovered row. A non-list button
		/// returns 0.
		/// </summary>
		public int GetSelectedIndex2() {
			if (this.Kind != Button.ButtonKind.Dash) {
				Log2.LogStep("button not a list: " + this.Label);
				return 0;
			}
			return this.listState.PressCount;
		}
		/// <summary>
		/// An out-of-range value is only logged, and the cast still runs; in the default unchecked
		/// context 200 becomes -56.
		/// </summary>
		public sbyte GetSelectedSByte() {
			if (this.Kind != Button.ButtonKind.Dash) {
				Log2.LogStep("button not a list: " + this.Label);
				return 0;
			}
			else
				if (this.listState.PressCount < -128 || this.listState.PressCount > 127) {
				Log2.LogStep("Not a sbyte value: " + this.listState.PressCount.ToString());
			}
			return (sbyte)this.listState.PressCount;
		}
		/// <summary>
		/// Reads the selected text from the same source order used everywhere: Layout, Segments,
		/// Theme, then token. Returns null when no source is set.
		/// </summary>
		public string GetSelectedText() {
			if (this.Kind != Button.ButtonKind.Dash) {
				Log2.LogStep("button not a list: " + this.Label);
				return null;
			}
			if (this.listState.Layout != null) {
				return TextExtensions.Text(this.listState.Layout(this.listState.PressCount, this));
			}
			else if (this.listState.Segments != null) {
				return TextExtensions.Text(this.listState.Segments[this.listState.PressCount]);
			}
			else if (this.listState.Theme != null) {
				return this.listState.Theme(this.listState.PressCount, this);
			}
			else if (this.listState.IsHeld) {
				return TextExtensions.Text(Localization.a(this.ListId, this.listState.PressCount));
			}
			return null;
		}
		/// <summary>
		/// Returns the hovered row's text only while the list is open and AnchorIndex lies within
		/// the item count.
		/// </summary>
		private string GetHoverText() {
			if (this.Kind != Button.ButtonKind.Dash) {
				Log2.LogStep("button not a list: " + this.Label);
				return null;
			}
			else
				if (!this.listState.IsCaptured) {
				Log2.LogNoteP(null);
				return null;
			}
			else if (this.listState.AnchorIndex < 0 || this.listState.AnchorIndex >= this.listState.ReleaseCount) {
				return null;
			}
			else if (this.listState.Layout != null) {
				return TextExtensions.Text(this.listState.Layout(this.listState.AnchorIndex, this));
			}
			else if (this.listState.Segments != null) {
				return TextExtensions.Text(this.listState.Segments[this.listState.AnchorIndex]);
			}
			else if (this.listState.Theme != null) {
				return this.listState.Theme(this.listState.AnchorIndex, this);
			}
			else if (this.listState.IsHeld) {
				return TextExtensions.Text(Localization.a(this.ListId, this.listState.AnchorIndex));
			}
			return null;
		}
		/// <summary>
		/// Returns the text for index through the source order, or null for an out-of-range index
		/// or a non-list button.
		/// </summary>
		private string GetItemText(int index) {
			if (this.Kind != Button.ButtonKind.Dash) {
				Log2.LogStep("button not a list: " + this.Label);
				return null;
			}
			else if (index < 0 || index >= this.listState.ReleaseCount) {
				Log2.LogStep("Bad pos: " + index.ToString() + " (" + this.listState.ReleaseCount.ToString() + ")");
				return null;
			}
			else if (this.listState.Layout != null) {
				return TextExtensions.Text(this.listState.Layout(index, this));
			}
			else if (this.listState.Segments != null) {
				return TextExtensions.Text(this.listState.Segments[index]);
			}
			else if (this.listState.Theme != null) {
				return this.listState.Theme(index, this);
			}
			else if (this.listState.IsHeld) {
				return TextExtensions.Text(Localization.a(this.ListId, index));
			}
			return null;
		}
		/// <summary>
		/// Selects the first index whose text passes StringUtil.A against text. It returns false
		/// when nothing matches, the list is empty or no source is set.
		/// </summary>
		private bool SelectByText(string text, bool notify) {
			if (this.Kind != Button.ButtonKind.Dash) {
				Log2.LogStep("button not a list: " + this.Label);
				return false;
			}
			for (int i = 0; i < this.listState.ReleaseCount; ++i) {
				string itemText;
				if (this.listState.Layout != null) {
					itemText = TextExtensions.Text(this.listState.Layout(i, this));
				}
				else if (this.listState.Segments != null) {
					itemText = TextExtensions.Text(this.listState.Segments[i]);
				}
				else if (this.listState.Theme != null) {
					itemText = this.listState.Theme(i, this);
				}
				else if (this.listState.IsHeld) {
					itemText = TextExtensions.Text(Localization.a(this.ListId, i));
				}
				else {
					// With no source, the first iteration returns, so the scan never runs to the
					// end.
					return false;
				}
				if (StringUtil.A(itemText, text)) {
					this.SelectItemAt(i, notify);
					return true;
				}
			}
			return false;
		}
		/// <summary>
		/// Same scan as SelectByText but only reports the index, or -1. text must pass StringUtil.a
		/// first.
		/// </summary>
		public int FindItemIndex(string text) {
			if (this.Kind != Button.ButtonKind.Dash) {
				Log2.LogStep("button not a list: " + this.Label);
				return -1;
			}
			else
				if (!StringUtil.a(text)) {
				Log2.LogNoteD(null);
				return -1;
			}
			for (int i = 0; i < this.listState.ReleaseCount; ++i) {
				string itemText;
				if (this.listState.Layout != null) {
					itemText = TextExtensions.Text(this.listState.Layout(i, this));
				}
				else if (this.listState.Segments != null) {
					itemText = TextExtensions.Text(this.listState.Segments[i]);
				}
				else if (this.listState.Theme != null) {
					itemText = this.listState.Theme(i, this);
				}
				else if (this.listState.IsHeld) {
					itemText = TextExtensions.Text(Localization.a(this.ListId, i));
				}
				else {
					return -1;
				}
				if (StringUtil.A(itemText, text)) {
					return i;
				}
			}
			return -1;
		}
		/// <summary>
		/// True only for an initialised list-kind button whose list is currently captured open.
		/// </summary>
		internal bool IsListOpen() {
			if (!this.IsInitialised) {
				return false;
			}
			if (this.Kind != Button.ButtonKind.Dash) {
				return false;
			}
			return this.listState.IsCaptured;
		}
		/// <summary>
		/// Gives -1 while closed, so callers can tell "no hover" apart from row 0.
		/// </summary>
		internal int GetHoverIndex() {
			if (!this.listState.IsCaptured) {
				return -1;
			}
			return this.listState.AnchorIndex;
		}
		/// <summary>
		/// Opens at the button's position with the hover and window centre on the current
		/// selection. The scroll offset TapCount is reset, and the repeat interval restarts from
		/// InitialRepeatMs.
		/// </summary>
		internal void OpenList() {
			this.listState.IsCaptured = true;
			this.listState.Point.X = this.Bounds.X;
			this.listState.Point.Y = this.Bounds.Y;
			this.listState.AnchorIndex = this.listState.PressCount;
			this.listState.FocusIndex = this.listState.AnchorIndex;
			this.listState.StartIndex = -1;
			this.listState.EndIndex = -1;
			this.listState.TapCount = 0;
			this.listState.DefaultIndex = Button.InitialRepeatMs;
			// The opening time is kept so UpdateScroll can hold off auto-scrolling for
			// ScrollStartDelay.
			this.listState.Elapsed = this.Host.Profile.Time;
			this.LayoutList();
			// If the first layout gives a window that starts at or past the item count, the anchor
			// moves down one button height and the layout is redone. If it gives one ending before
			// row 1, the anchor moves up instead.
			if (this.listState.StartIndex >= this.listState.ReleaseCount) {
				this.listState.Point.Y += this.Bounds.H;
				this.LayoutList();
			}
			else if (this.listState.EndIndex < 1) {
				this.listState.Point.Y -= this.Bounds.H;
				this.LayoutList();
			}
			return;
		}
		/// <summary>
		/// Closing an already closed list does nothing.
		/// </summary>
		internal void CloseList(bool accept, bool notify) {
			if (!this.listState.IsCaptured) {
				return;
			}
			this.listState.IsCaptured = false;
			// Accepting commits the hovered row without notifying, then sends a single Kind 1
			// request when notify is set.
			if (accept) {
				this.SelectItemAt(this.listState.AnchorIndex, false);
				if (notify && this.HasSource(false)) {
					var snapshot = this.CreateRequest();
					snapshot.Kind = (sbyte)1;
					snapshot.StartIndex = this.GetSelectedIndex2();
					this.Activate(snapshot);
				}
			}
			else if (notify && this.HasSource(false) && this.listState.AnchorIndex != this.listState.PressCount) {
				var snapshot = this.CreateRequest();
				snapshot.Kind = (sbyte)2;
				snapshot.StartIndex = this.GetSelectedIndex2();
				this.Activate(snapshot);
			}
		}
		/// <summary>
		/// Auto-scroll tick while the list is open. Returns false when closed, or on a hybrid phone
		/// or tablet while Phase is 0; otherwise returns true.
		/// </summary>
		private bool UpdateScroll() {
			if (!this.listState.IsCaptured) {
				return false;
			}
			if (DeviceDetector.IsHybridPhoneOrTablet() && this.listState.Phase == 0) {
				return false;
			}
			if (this.Host.Profile != null) {
				this.Host.Profile.aa();
			}
			sbyte step;
			// Scrolling happens only while the hover sits on an arrow row. StartIndex-1 is the
			// up-arrow row reserved by LayoutList, and EndIndex is the down-arrow row. Any other
			// row resets the interval to InitialRepeatMs.
			if (this.listState.IsDragging && this.listState.AnchorIndex == this.listState.StartIndex - 1) {
				step = -1;
			}
			else if (this.listState.IsSwiping && this.listState.AnchorIndex == this.listState.EndIndex) {
				step = 1;
			}
			else {
				this.listState.DefaultIndex = Button.InitialRepeatMs;
				return true;
			}
			// DefaultIndex is in milliseconds and is divided by 1000 before comparing with Time;
			// an interval of 200 waits 0.2 after the last tick.
			if (this.Host.Profile.Time < this.lastScrollTime + this.listState.DefaultIndex / 1000.0) {
				return true;
			}
			// lastScrollTime is updated before the start-delay check, so the throttle keeps
			// restarting during that delay.
			this.lastScrollTime = this.Host.Profile.Time;
			if (this.Host.Profile.Time < this.listState.Elapsed + Button.ScrollStartDelay) {
				return true;
			}
			// Each step shortens the interval by RepeatStepMs, down to a floor of 5, so holding on
			// an arrow speeds up the scroll.
			this.listState.DefaultIndex -= Button.RepeatStepMs;
			if (this.listState.DefaultIndex < 5) {
				this.listState.DefaultIndex = 5;
			}
			// TapCount shifts the window by one row, and the hover moves with it. FocusIndex is
			// left alone because setFocus is false.
			this.listState.TapCount += step;
			this.MoveSelection(this.listState.AnchorIndex + step, false);
			if (this.listState.Phase == 1) {
				this.listState.Phase = 2;
			}
			this.RaiseEvent(WindowManager.ButtonNotice.BRn);
			this.LayoutList();
			return true;
		}
		/// <summary>
		/// Recomputes the visible window and the screen bands for the open list. Every band field
		/// starts at -1 so DrawOpenList skips bands not set below. Returns false when closed,
		/// empty, not a list, or zero height; an empty list is also cancelled and closed here.
		/// </summary>
		private bool LayoutList() {
			this.listState.StartX = -1;
			this.listState.EndX = -1;
			this.listState.DragX = -1;
			this.listState.IsDragging = false;
			this.listState.IsSwiping = false;
			this.listState.Scale = -1;
			this.listState.MinX = -1;
			if (!this.listState.IsCaptured) {
				return false;
			}
			if (this.listState.ReleaseCount == 0) {
				this.CloseList(false, true);
				return false;
			}
			if (this.Kind != Button.ButtonKind.Dash) {
				Log2.LogStep("Open List ID %s is not a list: " + this.Label);
				return false;
			}
			if (this.Bounds.H <= 0) {
				return false;
			}
			// rowsAbove counts whole rows that fit above the anchor. rowsBelow counts rows that
			// fit below the button row plus the button row itself. With H=20, Y=50 and screen
			// height 200, that gives 2 and (130/20)+1=7.
			int rowsAbove = (int)(this.listState.Point.Y / this.Bounds.H);
			int rowsBelow = (int)((this.Display.ScreenMetrics.a().H - this.listState.Point.Y - this.Bounds.H) / this.Bounds.H) + 1;
			// The window centre is FocusIndex+TapCount. Both counts are clamped to the list: with
			// 10 items and centre 5, rowsBelow of 7 becomes 5.
			if (this.listState.FocusIndex + this.listState.TapCount - rowsAbove < 0) {
				rowsAbove = this.listState.FocusIndex + this.listState.TapCount;
			}
			if (this.listState.FocusIndex + this.listState.TapCount + rowsBelow > this.listState.ReleaseCount) {
				rowsBelow = this.listState.ReleaseCount - (this.listState.FocusIndex + this.listState.TapCount);
			}
			// StartIndex is inclusive and EndIndex exclusive. In the example, 3 and 10: items
			// hidden above set IsDragging, and none hidden below leaves IsSwiping false.
			this.listState.StartIndex = this.listState.FocusIndex + this.listState.TapCount - rowsAbove;
			if (this.listState.StartIndex > 0) {
				this.listState.IsDragging = true;
			}
			else if (this.listState.StartIndex != 0) {
				Log2.LogStep("Internal Error 1");
			}
			this.listState.EndIndex = this.listState.FocusIndex + this.listState.TapCount + rowsBelow;
			if (this.listState.EndIndex < this.listState.ReleaseCount) {
				this.listState.IsSwiping = true;
			}
			else if (this.listState.EndIndex != this.listState.ReleaseCount) {
				Log2.LogStep("Internal Error 2");
			}
			// StartX is the main band's top y and StartY its height. In the example, 50-40=10 and
			// 7*20=140. Both are then clipped to the screen.
			this.listState.StartX = this.listState.Point.Y - rowsAbove * this.Bounds.H;
			this.listState.StartY = (this.listState.EndIndex - this.listState.StartIndex) * this.Bounds.H;
			if (this.listState.StartX < 0) {
				this.listState.StartY -= -this.listState.StartX;
				this.listState.StartX = 0;
			}
			if (this.listState.StartX + this.listState.StartY > this.Display.ScreenMetrics.a().H) {
				this.listState.StartY -= this.listState.StartX + this.listState.StartY - this.Display.ScreenMetrics.a().H;
			}
			// The extra cap bands (half a row tall) are laid out only at ends with no arrow row,
			// overlapping the main band's edge by a quarter row.
			if (!this.listState.IsDragging) {
				this.listState.EndY = this.Bounds.H / 2;
				this.listState.EndX = this.listState.StartX - this.listState.EndY / 2;
				if (this.listState.EndX < 0) {
					this.listState.EndX = 0;
				}
			}
			if (!this.listState.IsSwiping) {
				this.listState.DragY = this.Bounds.H / 2;
				this.listState.DragX = this.listState.StartX + this.listState.StartY - this.listState.DragY / 2;
				if (this.listState.DragX > this.Display.ScreenMetrics.a().H - this.listState.DragY) {
					this.listState.DragX = this.Display.ScreenMetrics.a().H - this.listState.DragY;
				}
			}
			// Speed is the highlight's y, set only when the hover lies inside the window; for
			// hover 5 in the example it is 50.
			if (this.listState.AnchorIndex >= this.listState.StartIndex && this.listState.AnchorIndex < this.listState.EndIndex) {
				this.listState.Speed = this.listState.Point.Y + (this.listState.AnchorIndex - this.listState.FocusIndex - this.listState.TapCount) * this.Bounds.H;
			}
			// When scrolling up is possible, the top row becomes the up-arrow row. It is removed
			// from the band and the item range: in the example, StartX 30, StartY 120, StartIndex
			// 4.
			if (this.listState.IsDragging) {
				this.listState.Scale = this.listState.StartX;
				this.listState.Rotation = this.Bounds.H;
				this.listState.StartX += this.Bounds.H;
				this.listState.StartY -= this.Bounds.H;
				++this.listState.StartIndex;
			}
			// Likewise the bottom row becomes the down-arrow row when scrolling down is possible,
			// so EndIndex drops by one.
			if (this.listState.IsSwiping) {
				this.listState.MinX = this.listState.StartX + this.listState.StartY - this.Bounds.H;
				this.listState.MinY = this.Bounds.H;
				this.listState.StartY -= this.Bounds.H;
				--this.listState.EndIndex;
			}
			return true;
		}
		/// <summary>
		/// Closed-state arrows sit at the right edge, inset by BsM+BsN and centred vertically, with
		/// the up arrow over the top half and the down arrow under it. The optional Tint passes
		/// through A before use.
		/// </summary>
		private void DrawClosedArrows(Renderer.State state) {
			if (!this.listState.IsCaptured) {
				this.B(state);
				WindowManager.DialogListItem metrics = this.Bo();
				float x = this.Bounds.X + this.Bounds.W - metrics.BsM - metrics.BsN;
				float y = this.Bounds.Y + this.Bounds.H / 2 - metrics.Bsm / 2;
				ColourRGBA? tint = null;
				if (this.HasTint) {
					tint = this.Tint;
				}
				tint = this.A(tint);
				this.Host.Textures.A(this.Host.Textures.a(Renderer.StandardTexture.UpArrow), state, x, y, metrics.BsM, metrics.Bsm / 2, tint);
				this.Host.Textures.A(this.Host.Textures.a(Renderer.StandardTexture.DownArrow), state, x, y + metrics.Bsm / 2, metrics.BsM, metrics.Bsm / 2, tint);
			}
			return;
		}
		private void DrawSelectedItem() {
			if (!this.listState.IsCaptured) {
				WindowManager.DialogListItem metrics = this.Bo();
				// Narrows the bounds by the arrow area while the text is drawn, then restores it
				// below. Both adjustments must stay paired or the width drifts.
				this.Bounds.W -= metrics.BsM + metrics.BsN;
				if (!this.listState.IsHeld) {
					this.Bm();
				}
				else if (this.ListId >= 0) {
					this.Host.A(this.Layer, this.Alignment, metrics.Bsd, this.Bounds, default(Engine.Dimension?), Localization.a(this.ListId, this.listState.PressCount), this.Controller.c(), true, this.WrapText);
				}
				this.Bounds.W += metrics.BsM + metrics.BsN;
			}
		}
		/// <summary>
		/// Draws nothing while closed. Bands are drawn first, then the highlight and arrows, then
		/// the rows, so text lands on top.
		/// </summary>
		private void DrawOpenList(Renderer.State state) {
			if (!this.listState.IsCaptured) {
				return;
			}
			WindowManager.DialogListItem metrics = this.Bo();
			// High is lowered to Normal for the bands. The highlight may raise the state again,
			// and that raised state is also used for the arrows drawn after it.
			if (state == Renderer.State.High) {
				state = Renderer.State.Normal;
			}
			if (this.listState.StartX >= 0 && this.listState.StartY > 0) {
				this.DrawTexture(state, Renderer.StandardTexture.ListOpenMain, this.listState.Point.X, this.listState.StartX, this.Bounds.W, this.listState.StartY);
			}
			if (this.listState.EndX >= 0) {
				this.DrawTexture(state, Renderer.StandardTexture.ListOpenTop, this.listState.Point.X, this.listState.EndX, this.Bounds.W, this.listState.EndY);
			}
			if (this.listState.DragX >= 0) {
				this.DrawTexture(state, Renderer.StandardTexture.ListOpenBot, this.listState.Point.X, this.listState.DragX, this.Bounds.W, this.listState.DragY);
			}
			if (this.listState.IsDragging) {
				this.DrawTexture(state, Renderer.StandardTexture.ListOpenMain, this.listState.Point.X, this.listState.Scale, this.Bounds.W, this.listState.Rotation);
			}
			if (this.listState.IsSwiping) {
				this.DrawTexture(state, Renderer.StandardTexture.ListOpenMain, this.listState.Point.X, this.listState.MinX, this.Bounds.W, this.listState.MinY);
			}
			// The highlight may also sit on an arrow row, one outside each end of the item range.
			if (this.listState.Speed >= 0 && this.listState.AnchorIndex >= this.listState.StartIndex - 1 && this.listState.AnchorIndex < this.listState.EndIndex + 1) {
				if (state == default(Renderer.State)) {
					state = Renderer.State.High;
				}
				this.DrawTexture(state, Renderer.StandardTexture.ListOpenSel, this.listState.Point.X, this.listState.Speed, this.Bounds.W, this.Bounds.H);
			}
			if (this.listState.IsDragging) {
				this.DrawTexture(state, Renderer.StandardTexture.UpArrow, this.listState.Point.X + this.Bounds.W / 2 - metrics.BsM / 2, this.listState.Scale + this.listState.Rotation / 2 - metrics.Bsm / 2, metrics.BsM, metrics.Bsm);
			}
			if (this.listState.IsSwiping) {
				this.DrawTexture(state, Renderer.StandardTexture.DownArrow, this.listState.Point.X + this.Bounds.W / 2 - metrics.BsM / 2, this.listState.MinX + this.listState.MinY / 2 - metrics.Bsm / 2, metrics.BsM, metrics.Bsm);
			}
			this.BO();
			for (int i = this.listState.StartIndex; i < this.listState.EndIndex; ++i) {
				// Row i is placed relative to the anchor: when i equals FocusIndex+TapCount, its
				// centre is the button's own centre.
				float rowCentre = this.listState.Point.Y + this.Bounds.H / 2 + this.Bounds.H * (i - this.listState.FocusIndex - this.listState.TapCount);
				LocalizedText text = this.GetItemAt(i);
				if (text != null) {
					this.Host.A(this.Layer, this.Alignment, metrics.Bsd, this.listState.Point.X, rowCentre, this.Bounds.W, 0, default(Engine.Dimension?), text, this.Controller.Yz, true, this.WrapText);
				}
				if (this.listState.Callback != null) {
					this.listState.Callback(i, new Engine.Dimension(this.listState.Point.X, rowCentre - this.Bounds.H / 2, this.Bounds.W, this.Bounds.H));
				}
			}
		}
		/// <summary>
		/// Resolves a row's text by the source order. When aY() is false, provider results are
		/// returned as given. When it is true, they are wrapped in a new LocalizedText and passed
		/// through B, except Segments entries, which are always returned from the array.
		/// </summary>
		private LocalizedText GetItemAt(int index) {
			LocalizedText text = null;
			
			if (!this.aY()) {
				if (this.listState.Layout != null) {
					return this.listState.Layout(index, this);
				}
				else if (this.listState.Segments != null) {
					return ArrayUtil.a<LocalizedText>(this.listState.Segments, index, true, true);
				}
				else if (this.listState.Theme != null) {
					return new LocalizedText(this.listState.Theme(index, this));
				}
				else if (this.listState.IsHeld && this.ListId >= 0) {
					return Localization.a(this.ListId, index);
				}
				return null;
			}
			else {
				if (this.listState.Layout != null) {
					text = new LocalizedText(this.listState.Layout(index, this));
				}
				else if (this.listState.Segments != null) {
					return ArrayUtil.a<LocalizedText>(this.listState.Segments, index, true, true);
				}
				else if (this.listState.Theme != null) {
					text = new LocalizedText(this.listState.Theme(index, this));
				}
				else if (this.listState.IsHeld && this.ListId >= 0) {
					text = new LocalizedText(Localization.a(this.ListId, index));
				}
				else {
					return null;
				}
				this.B(text);
				return text;
			}
		}
		/// <summary>
		/// Draws an untinted standard texture.
		/// </summary>
		private void DrawTexture(Renderer.State state, Renderer.StandardTexture texture, float x, float y, float width, float height) {
			this.Host.Textures.A(this.Host.Textures.a(texture), state, x, y, width, height, default(ColourRGBA?));
			return;
		}
		/// <summary>
		/// Moves the hover by the truncated amount (-1.7 becomes -1). The target is clamped to the
		/// arrow rows just outside the window, and focus moves too.
		/// </summary>
		private bool ScrollBy2(float amount) {
			int target = this.listState.AnchorIndex + (int)amount;
			if (target > this.listState.EndIndex) {
				target = this.listState.EndIndex;
			}
			if (target < this.listState.StartIndex - 1) {
				target = this.listState.StartIndex - 1;
			}
			return this.MoveSelection(target, true);
		}
		/// <summary>
		/// Clamps the index to 0..ReleaseCount-1 and returns false when the hover would not change.
		/// Otherwise it re-lays out the list and sends a Kind 0 request.
		/// </summary>
		private bool MoveSelection(int index, bool setFocus) {
			if (index >= this.listState.ReleaseCount) {
				index = this.listState.ReleaseCount - 1;
			}
			if (index < 0) {
				index = 0;
			}
			if (index == this.listState.AnchorIndex) {
				return false;
			}
			this.listState.AnchorIndex = index;
			if (setFocus) {
				this.listState.FocusIndex = index;
			}
			this.LayoutList();
			if (this.HasSource(false)) {
				var snapshot = this.CreateRequest();
				snapshot.Kind = 0;
				// StartIndex carries the committed selection (PressCount), not the newly hovered
				// row.
				snapshot.StartIndex = this.GetSelectedIndex2();
				this.Activate(snapshot);
			}
			return true;
		}
	}
}
