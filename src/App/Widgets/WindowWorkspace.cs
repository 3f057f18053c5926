/*
 * Keeps the windows of one desktop workspace in five per-layout lists and drives focus, drawing,
 * clipping, background and input for them. Most operations act only on the list picked by the
 * current layout. RefreshFocus recomputes whether a visible dominant window exists, and focus,
 * input routing and draw order all follow that flag. Each frame, Tick updates windows and Draw
 * paints the background, then non-dominant windows, an optional shade, then dominant windows. Key,
 * character, gamepad and pointer input go to the focused window first, then fall back to a back
 * handler or the background window. SetBackground records a path, and LoadBackground loads it once
 * graphics exist.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework.Graphics;
using Engine;
using App.Core;
using Utilities;

namespace App.Widgets
{
	//	Desktop windows collection
	//	----
	public class WindowWorkspace
	{
		//	Handlers
		public delegate bool InputHandler (KeyCode keyCode);
		/// <summary>
		/// Takes no arguments. HandleInput and HandleCancel invoke it. While it is set, HandleInput
		/// and HandleButton also report some otherwise unhandled input as consumed.
		/// </summary>
		public delegate void BackHandler ();

		//	State
		bool isActive;
		/// <summary>
		/// Null when there is no background or the last load failed. SetBackground compares against
		/// it so that repeating the same settings skips a reload.
		/// </summary>
		string backgroundPath;
		bool backgroundOption;
		Texture.RenderPass backgroundPass;
		/// <summary>
		/// LoadBackground sets at most one of these two: the picture set when the path ends in
		/// "ttx", the texture otherwise.
		/// </summary>
		Texture backgroundTexture;
		PictureSetManager backgroundPictures;
		bool inputEnabled;
		/// <summary>
		/// Cast to int, it indexes WindowsByLayout, so every Layout value used must fall in 0..4.
		/// </summary>
		DisplayProfile.Layout layout;
		/// <summary>
		/// Until SetLayout runs, GetLayout reports the owner's layout, though the window lists are
		/// still indexed by layout.
		/// </summary>
		bool layoutOverridden;
		/// <summary>
		/// Recomputed only by RefreshFocus: true when any visible window in the current layout has
		/// the Dominant anchor.
		/// </summary>
		bool hasDominant;
		bool dimBackground;
		InputHandler inputHandler;
		BackHandler backHandler;
		/// <summary>
		/// In demo mode, Tick adds frame time here and cycles demoWindow. RefreshFocus resets both
		/// fields.
		/// </summary>
		float demoTimer;
		Window demoWindow;
		//	End state

		//	Elements
		public WindowManager Owner;
		public PopupCollectionManager Desktop;
		public string Name;
		/// <summary>
		/// One list per layout value. New windows are appended, so index 0 is the oldest and the
		/// last entry the newest.
		/// </summary>
		public List <Window> [] WindowsByLayout;
		/// <summary>
		/// Set by SetClip. When true, Draw and DrawCurrentWindow switch the renderer to
		/// RenderViewport and restore the previous viewport afterwards.
		/// </summary>
		public bool viewportOverridden;
		public Viewport ClipViewport, RenderViewport;
		public bool hasClipDimension;
		/// <summary>
		/// Screen rectangle that HandleInput tests the pointer against while hasClipDimension is
		/// true.
		/// </summary>
		public Dimension ClipArea;
		public bool isVisible;
		public uint Generation;
		public Window BackgroundWindow;
		public bool IsSuspended, IsLocked, IsPaused;
		//	End elements



		internal bool IsActive ()
		{
			return this.isActive;
		}
		public string Wb
		{
			get { return this.Name; }
		}
		/// <summary>
		/// Same as Activate: the other workspaces in Desktop.collections are deactivated.
		/// </summary>
		internal void C ()
		{
			this.Activate ();
		}
		internal string GetName ()
		{
			return this.Name;
		}
		internal PopupCollectionManager GetDesktop ()
		{
			return this.Desktop;
		}



		//	Accessors
		internal void SetDimBackground (
			bool dim = true)
		{
			this.dimBackground = dim;
		}
		/// <summary>
		/// The handler set here gets first chance at every key in HandleButton. With warn,
		/// replacing an existing handler logs a note.
		/// </summary>
		internal void SetInputHandler (
			InputHandler handler,
			bool warn = true)
		{
			if (
				warn == true &&
				this.inputHandler != null)
			{
				Log2.LogNoteA (null);
			}
			this.inputHandler = handler;
		}
		internal void SetBackgroundWindow (
			Window window)
		{
			this.BackgroundWindow = window;
		}
		public void SetBackHandler (
			BackHandler handler)
		{
			this.backHandler = handler;
		}
		//	End Accessors



		
		//	Methods
		public override string ToString ()
		{
			return this.Name;
		}



		/// <summary>
		/// Starts inactive, on the Desktop layout, with both viewports and the clip area covering
		/// the full display.
		/// </summary>
		internal WindowWorkspace (
			WindowManager owner,
			string name,
			PopupCollectionManager desktop)
		{
			var index = 0;

			// A null owner is only logged. Construction then continues.
			if (owner == null)
			{
				Log2.LogMessage ("Internal Error (Collection)");
			}
			this.Owner = owner;

			this.WindowsByLayout = new List <Window> [5];
			for (index = 0; index < 5; index++)
			{
				this.WindowsByLayout [index] = new List <Window> ();
			}

			this.layout = DisplayProfile.Layout.Desktop;
			this.layoutOverridden = false;

			this.ClipViewport = new Viewport (
				0,
				0,
				(int) this.Owner.Device.Display.GetSize ().W,
				(int) this.Owner.Device.Display.GetSize ().H,
				0f,
				1f);
			this.RenderViewport = new Viewport (
				0,
				0,
				(int) this.Owner.Device.Display.GetSize ().W,
				(int) this.Owner.Device.Display.GetSize ().H,
				0f,
				1f);

			this.ResetClip ();

			this.isVisible = true;
			this.Name = name;
			this.Desktop = desktop;
			// Deactivate unfocuses windows in the current layout, which is still empty here, so
			// this only clears isActive.
			this.Deactivate ();

			this.inputEnabled = true;
		}



		/// <summary>
		/// Deactivates every other workspace in the parent's collection, so activating one leaves
		/// its siblings inactive. No window is focused here.
		/// </summary>
		internal void Activate ()
		{
			foreach (WindowWorkspace workspace in this.Desktop.collections)
			{
				if (workspace != this)
				{
					workspace.Deactivate ();
				}
			}
			this.isActive = true;
		}
		/// <summary>
		/// Unfocuses only the windows of the current layout. Lists for the other layouts keep their
		/// focus state.
		/// </summary>
		internal void Deactivate ()
		{
			foreach (Window window in this.WindowsByLayout [(int) this.layout])
			{
				window.Unfocus ();
			}
			this.isActive = false;
		}
		/// <summary>
		/// Leaves the viewports untouched and only resets the input clip rectangle to the display
		/// size.
		/// </summary>
		public void ResetClip ()
		{
			this.hasClipDimension = false;
			this.ClipArea.Set (0.0f, 0.0f, (float) this.Owner.Device.Display.GetSize ().W, (float) this.Owner.Device.Display.GetSize ().H);
		}
		/// <summary>
		/// With no windows, returns false and leaves ClipArea as it was while clearing the flag.
		/// </summary>
		public bool ClipToFirstWindow ()
		{
			this.hasClipDimension = false;
			if (this.WindowsByLayout [(int) this.layout].Count == 0)
			{
				return false;
			}
			Window window = this.WindowsByLayout [(int) this.layout] [0];
			this.ClipArea.CopyFrom (in window.Bounds);
			this.hasClipDimension = true;
			return true;
		}
		/// <summary>
		/// Does nothing without a renderer. Below a shown status bar of height 40, a request (0, 0,
		/// 800, 600) becomes (0, 40, 800, 560).
		/// </summary>
		public void SetClip (
			int x,
			int y,
			int width,
			int height,
			bool belowStatusBar)
		{
			if (this.Owner.Renderer == null)
			{
				return;
			}

			if (
				belowStatusBar == true &&
				this.Owner.Metrics.StatusBar != null &&
				this.Owner.Metrics.StatusBar.IsShown () == true)
			{
				int barHeight = this.Owner.Metrics.StatusBar.GetHeight ();
				y += barHeight;
				height -= barHeight;
			}

			// A rectangle that the status bar shrinks to zero or less leaves all clip state
			// unchanged.
			if (width <= 0 || height <= 0)
			{
				return;
			}

			this.viewportOverridden = true;
			// The render viewport comes from the renderer's screen mapping, while the clip
			// viewport and area keep the raw coordinates.
			this.RenderViewport = this.Owner.Renderer.ToScreenViewport (x, y, width, height);
			this.ClipViewport = BlendModes.CreateViewport (x, y, width, height);
			this.ClipArea = new Dimension (
				(float) x,
				(float) y,
				(float) width,
				(float) height);
			this.hasClipDimension = true;
		}
		/// <summary>
		/// A null area means the full display, still shifted below the status bar when asked.
		/// </summary>
		public void SetClipArea (
			Dimension? area,
			bool belowStatusBar)
		{
			if (area.HasValue == false)
			{
				this.SetClip (0, 0, (int) this.Owner.Device.Display.GetSize ().W, (int) this.Owner.Device.Display.GetSize ().H, belowStatusBar);
				return;
			}

			this.SetClip (
				(int) area.Value.X,
				(int) area.Value.Y,
				(int) area.Value.W,
				(int) area.Value.H,
				belowStatusBar);
		}
		/// <summary>
		/// Visibility is refreshed in all five layouts, but highlights are cleared only in the
		/// current one.
		/// </summary>
		internal void SetVisible (
			bool visible)
		{
			this.isVisible = visible;
			for (var layoutIndex = 0; layoutIndex < 5; layoutIndex++)
			{
				foreach (Window window in this.WindowsByLayout [layoutIndex])
				{
					window.UpdateVisibility ();
					if (layoutIndex == (int) this.layout)
					{
						window.SetHighlighted (false);
					}
				}
			}
		}
		internal bool IsVisibleState ()
		{
			return this.isVisible;
		}



		internal void RefreshWindows ()
		{
			// Without an explicit clip, the area is re-read from the current display size before
			// the windows refresh.
			if (this.hasClipDimension == false)
			{
				this.ResetClip ();
			}
			
			for (int layoutIndex = 0; layoutIndex < 5; layoutIndex++)
			{
				foreach (Window window in this.WindowsByLayout [layoutIndex])
				{
					window.Refresh ();
				}
			}
		}



		/// <summary>
		/// Clearing backgroundPath first means every exit below except the unchanged-settings case
		/// leaves it null or newly set. An empty path or a missing file releases the current
		/// background. The true result reflects only these checks, not whether loading succeeds.
		/// </summary>
		internal bool SetBackground (
			string path,
			bool option,
			Texture.RenderPass pass = Texture.RenderPass.Default)
		{
			var previousPath = this.backgroundPath;
			var previousOption = this.backgroundOption;
			var previousPass = this.backgroundPass;

			this.backgroundPath = null;

			//	Targeting for removal
			if (
				String.IsNullOrEmpty (value: path) == true)
			{
				this.ClearBackground ();
				return true;
			}

			if (FileStore.Exists (
				path,
				false) == false)
			{
				Log2.LogStep ("File does not exist: " + path);
				this.ClearBackground ();
				return false;
			}

			// After a failed load the stored path is null, so the same path is tried again rather
			// than taken as unchanged.
			if (
				previousPath != null &&
				previousPath.Equals (path) == true &&
				previousOption == option &&
				previousPass == pass)
			{
				this.backgroundPath = path;
				return true;
			}

			this.backgroundPath = path;
			this.backgroundOption = option;
			this.backgroundPass = pass;
			// Without graphics the load waits for a later LoadBackground call, for example through
			// ValidateWindows.
			if (this.Owner.IsGraphicsCreated () == true)
			{
				this.LoadBackground ();
			}
			return true;
		}
		/// <summary>
		/// Always releases the current background before loading. No path counts as success. On
		/// failure the path is cleared, so later calls return true with nothing loaded.
		/// </summary>
		internal bool LoadBackground ()
		{
			if (this.backgroundTexture != null)
			{
				this.backgroundTexture.Release ();
				this.backgroundTexture = null;
			}
			if (this.backgroundPictures != null)
			{
				this.backgroundPictures.ReleaseAll ();
				this.backgroundPictures = null;
			}

			if (StringUtil.HasText (this.backgroundPath) == false)
			{
				return true;
			}

			// The suffix test has no dot, so any path ending in those three letters takes the
			// picture-set branch.
			if (this.backgroundPath.EndsWith ("ttx") == true)
			{
				//	Load new top-tex.
				this.backgroundPictures = new PictureSetManager (
					this.Owner.Device);
				if (this.backgroundPictures.LoadFromFile (
					FontPathResolver.GetDirectory (this.backgroundPath, true),
					FontPathResolver.GetFileName (this.backgroundPath),
					false,
					true) == false)
				{
					this.backgroundPath = null;
					this.backgroundPictures.ReleaseAll ();
					this.backgroundPictures = null;
					return false;
				}
				this.backgroundPictures.CreateGraphics (-1);
			}
			else
			{
				//	Load new texture.
				this.backgroundTexture = new Texture (
					this.Owner.Device,
					null,
					false);
				if (
					this.backgroundTexture.Load (
						this.backgroundPath,
						this.backgroundOption,
						this.backgroundPass) == false)
				{
					Log2.LogStep ("Could not load bg texture file: " + this.backgroundPath);
					this.backgroundPath = null;
					this.backgroundTexture = null;
					return false;
				}
				this.backgroundTexture.Create ();
			}
			return true;
		}
		/// <summary>
		/// Releases graphics but keeps backgroundPath, so a later LoadBackground reloads the same
		/// background. InitializeWindows and ValidateWindows rely on this.
		/// </summary>
		internal void ClearBackground ()
		{
			if (this.backgroundTexture != null)
			{
				this.backgroundTexture.Release ();
				this.backgroundTexture = null;
			}
			if (this.backgroundPictures != null)
			{
				this.backgroundPictures.ReleaseAll ();
				this.backgroundPictures = null;
			}
		}
		/// <summary>
		/// Keeps going after a failure so every window still gets a load attempt. Returns false if
		/// the background or any window failed.
		/// </summary>
		internal bool ValidateWindows ()
		{
			var valid = true;

			if (this.LoadBackground () == false)
			{
				valid = false;
			}

			foreach (Window window in this.WindowsByLayout [(int) this.layout])
			{
				if (window.LoadGraphics () == false)
				{
					valid = false;
				}
			}

			return valid;
		}
		/// <summary>
		/// Counterpart of ValidateWindows: releases the background and the current layout's window
		/// graphics without forgetting what to reload.
		/// </summary>
		internal void InitializeWindows ()
		{
			this.ClearBackground ();

			foreach (Window window in this.WindowsByLayout [(int) this.layout])
			{
				window.ReleaseGraphics ();
			}
		}
		/// <summary>
		/// A duplicate id is only logged, and the window is still added, so FindWindow then returns
		/// the older one. The new window is appended last and focused after all others are
		/// unfocused.
		/// </summary>
		public Window AddWindow (
			string id,
			in Window.WindowOptions info)
		{
			if (this.FindWindow (id, false) != null)
			{
				Log2.LogStep ("Window with id [" + id + " already exists.");
			}

			var window = new Window (
				this.Owner,
				id,
				this,
				this.layout,
				info);
			this.RefreshFocus ();

			foreach (Window other in this.WindowsByLayout [(int) this.layout])
			{
				other.Unfocus ();
			}

			this.WindowsByLayout [(int) this.layout].Add (
				item: window);
			window.Unfocus ();
			this.RefreshFocus ();

			window.Focus ();
			return window;
		}
		/// <summary>
		/// Removes without calling Close. The result is true whether or not the window was in the
		/// list, and focus is re-evaluated.
		/// </summary>
		public bool RemoveWindow (
			Window window)
		{
			if (window == null || this.WindowsByLayout [(int) this.layout] == null)
			{
				Log2.LogStep ("No window or windows.");
				return false;
			}

			try
			{
				this.WindowsByLayout [(int) this.layout].Remove (
					item: window);
			}
			catch (Exception exception)
			{
				Log2.LogException (exception, null);
				return false;
			}

			this.RefreshFocus ();
			return true;
		}
		/// <summary>
		/// Closes and removes every window stacked above the given one, keeping the window itself.
		/// With four windows and the target at index 1, excess is 2, so indices 3 and then 2 are
		/// closed. A target that is already last returns true with no change.
		/// </summary>
		internal bool CloseWindow (
			Window window)
		{
			if (window == null || this.WindowsByLayout [(int) this.layout] == null)
			{
				Log2.LogStep ("No window or windows.");
				return false;
			}

			var found = -1;

			// The loop does not stop early, so if the same window appears twice the later index is
			// used.
			for (var index = 0; index < this.WindowsByLayout [(int) this.layout].Count; index++)
			{
				if (window == this.WindowsByLayout [(int) this.layout] [index])
				{
					found = index;
				}
			}

			if (found < 0)
			{
				Log2.LogStep ("Could not find window.");
				return false;
			}

			var excess = this.WindowsByLayout [(int) this.layout].Count () - 1 - found;

			if (excess == 0)
			{
				return true;
			}

			if (excess < 0)
			{
				Log2.LogNoteH (null);
				return false;
			}

			while (excess > 0)
			{
				var last = this.WindowsByLayout [(int) this.layout].Count () - 1;
				this.WindowsByLayout [(int) this.layout] [last].Close ();
				this.WindowsByLayout [(int) this.layout].RemoveAt (
					index: last);
				excess--;
			}

			this.RefreshFocus ();
			return true;
		}
		/// <summary>
		/// Only the current layout's windows are closed and removed.
		/// </summary>
		internal void ClearWindows ()
		{
			foreach (Window window in this.WindowsByLayout [(int) this.layout])
			{
				window.Close ();
			}
			this.WindowsByLayout [(int) this.layout].Clear ();

			this.RefreshFocus ();
		}



		//	Re-evaluate focus among the windows
		internal void RefreshFocus ()
		{
			this.demoTimer = 0.0f;

			this.demoWindow = null;
			var previous = this.GetFocusedWindow ();

			this.hasDominant = false;

			foreach (Window window in this.WindowsByLayout [(int) this.layout])
			{
				window.SetHighlighted (false);
				window.ResetState (
					true,
					true,
					false);
				if (window.GetAnchor () == Window.WindowAnchor2.Dominant &&
					window.IsVisible () == true)
				{
					this.hasDominant = true;
				}
				window.UpdateLayout ();
			}

			// focusNeeded becomes true if a non-dominant window lost focus or nothing is focused.
			// The first dominant window that qualifies takes focus and clears the flag, so only
			// one is focused.
			if (this.hasDominant == true)
			{
				bool focusNeeded = false;
				foreach (Window window in this.WindowsByLayout [(int) this.layout])
				{
					if (window.GetAnchor () != Window.WindowAnchor2.Dominant &&
						window.IsFocused () &&
						window.IsVisible ())
					{
						window.Unfocus ();
						focusNeeded = true;
					}
				}

				if (this.GetFocusedWindow () == null)
				{
					focusNeeded = true;
				}

				foreach (Window window in this.WindowsByLayout [(int) this.layout])
				{
					if (focusNeeded == true &&
						window.GetAnchor () == Window.WindowAnchor2.Dominant &&
						!window.IsFocused () &&
						window.IsVisible ())
					{
						window.Focus ();
						focusNeeded = false;
					}
				}
			}
			else if (
				this.GetFocusedWindow () == null ||
				(previous != null &&
					previous.GetAnchor () == Window.WindowAnchor2.Dominant &&
					this.Owner != null))
			{
				FocusDefault ();
			}
		}



		internal void NotifyWindows ()
		{
			foreach (Window window in this.WindowsByLayout [(int) this.layout])
			{
				window.Notify ();
			}
		}



		/// <summary>
		/// Runs the auto-focus pass of UpdateFocusedWindow with AutoFocus forced on, then restores
		/// the setting. If auto-focus is off and the active workspace holds a single unfocused
		/// window, that window is focused directly.
		/// </summary>
		internal void FocusDefault ()
		{
			if (this.Owner == null)
			{
				return;
			}

			var autoFocus = this.Owner.Input.AutoFocus;
			this.Owner.Input.AutoFocus = true;
			this.UpdateFocusedWindow ();
			this.Owner.Input.AutoFocus = autoFocus;

			if (
				this.GetFocusedWindow () == null &&
				this.isActive == true &&
				this.Owner.Input.AutoFocus == false &&
				this.GetWindowCount () == 1 &&
				this.GetFirstWindow () != null)
			{
				this.GetFirstWindow ().Focus ();
			}
		}



		/// <summary>
		/// Copies the owner's layout and marks it overridden, so GetLayout stops following the
		/// owner.
		/// </summary>
		public void ApplyOwnerLayout ()
		{
			this.SetLayout (this.Owner.GetLayout ());
		}
		/// <summary>
		/// Deactivating first unfocuses the old layout's windows. Reactivating afterwards
		/// re-asserts exclusivity among sibling workspaces but focuses nothing.
		/// </summary>
		public void SetLayout (
			DisplayProfile.Layout newLayout)
		{
			var wasActive = this.isActive;
			if (this.isActive == true)
			{
				this.Deactivate ();
			}
			this.layout = newLayout;
			this.layoutOverridden = true;
			if (wasActive == true)
			{
				this.Activate ();
			}
		}
		public DisplayProfile.Layout GetLayout ()
		{
			if (this.layoutOverridden == true)
			{
				return this.layout;
			}
			if (this.Owner != null)
			{
				return this.Owner.GetLayout ();
			}
			return DisplayProfile.Layout.Desktop;
		}
		/// <summary>
		/// Returns true when any focused window's Update reports handling. Every focused window is
		/// still updated. Unfocused windows only track hover.
		/// </summary>
		internal bool Tick ()
		{
			var handled = false;

			if (this.Owner.IsDemoMode () == true)
			{
				if (this.demoWindow == null)
				{
					this.demoWindow = this.GetFirstWindow ();
				}
				this.demoTimer += 1.0f * this.Owner.Device.FrameTime;
			}

			foreach (Window window in this.WindowsByLayout [(int) this.layout])
			{
				if (window.IsFocused () == true)
				{
					if (window.Update () == true && handled == false)
					{
						handled = true;
					}
				}
				else
				{
					window.UpdateHover ();
				}

				// In demo mode, once the demo window is hidden or finished, the next window takes
				// its place. After the last one, the cycle wraps to the first window with the
				// timer at -2.0, so it waits until frame time brings the timer back to zero.
				if (
					this.Owner.IsDemoMode () == true &&
					window == this.demoWindow &&
					this.demoTimer >= 0.0f)
				{
					if (window.IsVisible () == false || window.IsFinished () == true)
					{
						this.demoTimer = 0.0f;
						this.demoWindow = window.GetNext ();
						if (this.demoWindow == null)
						{
							this.demoWindow = this.GetFirstWindow ();
							this.demoTimer = -2.0f;
						}
					}
				}
			}

			// The background picture set advances one step per tick and asks for a redraw only
			// when the animation reports a change.
			if (this.backgroundPictures != null &&
				this.backgroundPictures.AdvanceAnimation (1.0f, false) == true)
			{
				this.Owner.Device.RequestRedraw ();
			}

			return handled;
		}
		/// <summary>
		/// Unlike Tick, hover is updated for focused windows too.
		/// </summary>
		internal void UpdateWindows ()
		{
			//	Check if window hovering should be performed over a non-Normal
			//	window.
			foreach (Window window in this.WindowsByLayout [(int) this.layout])
			{
				window.UpdateHover ();
			}
		}
		/// <summary>
		/// With no windows nothing is drawn, not even the background. The renderer viewport is
		/// swapped for RenderViewport and restored afterwards. A prior non-default viewport is put
		/// back, otherwise the default is reset. Windows draw in four passes: non-dominant
		/// unfocused, non-dominant focused, then dominant unfocused and focused over an optional
		/// half-strength shade.
		/// </summary>
		internal void Draw ()
		{
			//	Check if no windows exist.
			if (this.WindowsByLayout [(int) this.layout].Count == 0)
			{
				return;
			}

			var previousViewport = new Viewport? ();

			if (this.viewportOverridden == true)
			{
				if (this.Owner.Renderer.IsViewportDefault () == false)
				{
					previousViewport = new Viewport? (this.Owner.Renderer.GetViewport ());
				}
				this.Owner.Renderer.SetViewport (in this.RenderViewport);
			}

			if (this.backgroundTexture != null &&
				this.backgroundTexture.IsLoaded () == true)
			{
				this.backgroundTexture.Draw ();
			}

			if (this.backgroundPictures != null)
			{
				// Updating the picture sets can disturb an open sprite batch, so a batch that was
				// drawing is restarted afterwards.
				var batching = this.Owner.Device.Batch.IsDrawing ();
				this.backgroundPictures.UpdateAllSets ();
				if (batching == true)
				{
					this.Owner.Device.Batch.Restart (
						false,
						false);
				}
			}

			try
			{
				//	Draw the non-dominant windows first.
				foreach (Window window in this.WindowsByLayout [(int) this.layout])
				{
					if (
						window.GetAnchor () != Window.WindowAnchor2.Dominant &&
						window.IsFocused () == false &&
						window.IsVisible ())
					{
						window.Draw ();
					}
				}

				foreach (Window window in this.WindowsByLayout [(int) this.layout])
				{
					if (
						window.GetAnchor () != Window.WindowAnchor2.Dominant &&
						window.IsFocused () == true &&
						window.IsVisible ())
					{
						window.Draw ();
					}
				}

				//	Draw the dominant windows over the rest.
				if (this.hasDominant == true)
				{
					if (this.dimBackground == true)
					{
						this.Owner.Shade.Draw (0.5f);
					}
					foreach (Window window in this.WindowsByLayout [(int) this.layout])
					{
						if (
							window.GetAnchor () == Window.WindowAnchor2.Dominant &&
							window.IsFocused () == false &&
							window.IsVisible ())
						{
							window.Draw ();
						}
					}

					foreach (Window window in this.WindowsByLayout [(int) this.layout])
					{
						if (
							window.GetAnchor () == Window.WindowAnchor2.Dominant &&
							window.IsFocused () == true)
						{
							window.Draw ();
						}
					}
				}
			}
			catch (Exception exception)
			{
				// Exceptions from window drawing are logged, so the viewport restore below still
				// runs.
				Log2.LogExceptionTrace (exception, null);
			}

			if (this.viewportOverridden == true &&
				this.Owner != null &&
				this.Owner.IsGraphicsCreated () == true)
			{
				if (previousViewport.HasValue == true)
				{
					this.Owner.Renderer.SetViewport (previousViewport.Value);
				}
				else
				{
					this.Owner.Renderer.ResetViewport ();
				}
			}
		}



		/// <summary>
		/// True only when there is a current window and it has an overlay.
		/// </summary>
		internal bool HasCurrentWindow ()
		{
			var window = this.GetCurrentWindow ();
			if (window == null)
			{
				return false;
			}
			return window.HasOverlay ();
		}
		/// <summary>
		/// Draws just the current window's overlay, using the same viewport save and restore as
		/// Draw.
		/// </summary>
		internal void DrawCurrentWindow (
			bool onlyWithOverlay)
		{
			var window = this.GetCurrentWindow ();
			if (window == null)
			{
				return;
			}

			if (
				onlyWithOverlay == true &&
				window.HasOverlay () == false)
			{
				return;
			}

			var previousViewport = new Viewport? ();

			if (this.viewportOverridden == true)
			{
				if (this.Owner.Renderer.IsViewportDefault () == false)
				{
					previousViewport = new Viewport? (this.Owner.Renderer.GetViewport ());
				}
				this.Owner.Renderer.SetViewport (in this.RenderViewport);
			}

			window.DrawOverlay ();

			if (this.viewportOverridden == true &&
				this.Owner != null &&
				this.Owner.IsGraphicsCreated () == true)
			{
				if (previousViewport.HasValue == true)
				{
					this.Owner.Renderer.SetViewport (previousViewport.Value);
				}
				else
				{
					this.Owner.Renderer.ResetViewport ();
				}
			}
		}



		internal void DisableInput ()
		{
			this.inputEnabled = false;
		}
		internal void EnableInput ()
		{
			this.inputEnabled = true;
		}



		/// <summary>
		/// Returns false when input is disabled and true at once when the focused window is
		/// capturing input. Otherwise it may pick a new focused window, releases buttons of a
		/// window that lost focus, keeps focus on a dominant window when one exists, and returns
		/// the focused window's ApplyFocus result.
		/// </summary>
		internal bool UpdateFocusedWindow ()
		{
			if (this.inputEnabled == false)
			{
				return false;
			}

			var result = false;

			var focused = this.GetFocusedWindow ();
			var previous = focused;
			if (
				focused != null &&
				focused.IsCapturingInput () == true)
			{
				return true;
			}

			if (
				this.Owner.Input.AutoFocus == true &&
				(focused == null ||
					focused.HoldsFocus () == false))
			{
				var current = focused;

				if (
					current == null ||
					current.HasFocusedElement == false)
				{
					var candidate = (Window) null;
					// Each eligible window overwrites candidate, so the last visible, focusable
					// window in the list wins. While a dominant window exists, only dominant ones
					// count.
					foreach (Window window in this.WindowsByLayout [(int) this.layout])
					{
						if (window.IsVisible ())
						{
							if (
								this.hasDominant == false ||
								window.GetAnchor () == Window.WindowAnchor2.Dominant)
							{
								if (window.CanFocus ())
								{
									candidate = window;
								}
							}
						}
					}

					// Outside the Desktop layout, a window that cannot take focus is still chosen
					// when nothing else qualifies.
					if (
						candidate == null &&
						this.layout != DisplayProfile.Layout.Desktop)
					{
						foreach (Window window in this.WindowsByLayout [(int) this.layout])
						{
							if (window.IsVisible ())
							{
								if (
									this.hasDominant == false ||
									window.GetAnchor () == Window.WindowAnchor2.Dominant)
								{
									candidate = window;
								}
							}
						}
					}

					// A null candidate leaves every window unfocused.
					foreach (Window window in this.WindowsByLayout [(int) this.layout])
					{
						if (window == candidate)
						{
							if (window.IsFocused () == false)
							{
								window.Focus ();
							}
						}
						else if (window.IsFocused () == true)
						{
							window.Unfocus ();
						}
					}
				}
			}

			focused = this.GetFocusedWindow ();
			// Clearing pressed and held buttons on the window that lost focus keeps them from
			// staying active.
			if (
				previous != null &&
				focused != previous)
			{
				foreach (ButtonContainer container in previous.Containers)
				{
					foreach (Button button in container.Buttons)
					{
						if (button.IsPressed == true)
						{
							button.IsPressed = false;
						}

						if (button.IsHeld () == true)
						{
							button.Release ();
						}
					}
				}
			}

			if (this.hasDominant == true)
			{
				if (focused != null &&
					focused.GetAnchor () != Window.WindowAnchor2.Dominant)
				{
					focused.Unfocus ();
					focused = null;
				}

				if (focused == null)
				{
					// The first dominant window in list order is focused, without a visibility
					// check.
					foreach (Window window in this.WindowsByLayout [(int) this.layout])
					{
						if (window.GetAnchor () == Window.WindowAnchor2.Dominant)
						{
							window.Focus ();
							focused = window;
							break;
						}
					}
				}
			}

			if (focused == null)
			{
				result = false;
			}
			else
			{
				result = focused.ApplyFocus ();
			}
			return result;
		}
		/// <summary>
		/// With a clip area set and the pointer outside it, only action 0 is taken, and only as a
		/// back action: the handler runs on release, and both press and release report handled.
		/// Inside the area, an eligible focused window gets the input. Otherwise a focused element
		/// is dropped or held buttons are released, and a press of action 0 focuses the first
		/// eligible window.
		/// </summary>
		internal bool HandleInput (
			sbyte action,
			bool isDown,
			byte code,
			bool repeat)
		{
			//	Check if it's permitted to input into windows and if there is
			//	any windows exist.
			if (this.inputEnabled == false)
			{
				return false;
			}

			if (this.WindowsByLayout [(int) this.layout].Count == 0)
			{
				return false;
			}

			//	Outside the clip area only the back handler takes input.
			if (this.hasClipDimension == true)
			{
				if (this.Owner.ContainsPointer (in this.ClipArea, null) == false)
				{
					if (this.GetFocusedWindow ()?.GetFocusedButton (false) == null)
					{
						if (action == 0 && this.backHandler != null)
						{
							if (isDown == false)
							{
								this.backHandler ();
							}
							return true;
						}
						return false;
					}
				}
			}

			var released = false;

			var focused = this.GetFocusedWindow ();

			if (focused != null)
			{
				//	Give the window an opportunity to handle this input.
				//	Note: not all windows will actually handle directional input, some instead
				//	put focus onto something else.  (Hierarchy direction).
				if (
					focused.CanFocus () == true &&
					(this.hasDominant == false ||
						focused.GetAnchor () == Window.WindowAnchor2.Dominant))
				{
					return focused.HandleInput (action, isDown, code, repeat, 0);
				}

				//	Lose focus from window if not handled.
				if (focused.HasFocusedElement == true)
				{
					focused.HasFocusedElement = false;
					return true;
				}
				else
				{
					foreach (ButtonContainer container in focused.Containers)
					{
						foreach (Button button in container.Buttons)
						{
							if (button.IsPressed == true)
							{
								button.IsPressed = false;
							}

							if (button.IsHeld () == true)
							{
								button.Release ();
								released = true;
							}
						}
					}
				}
			}

			// Nonzero actions and releases end here. The back handler runs only for a release of
			// action 0 with no focused button and nothing just released, yet any action in that
			// state reports handled.
			if (action != 0 || isDown == false)
			{
				if (this.backHandler != null)
				{
					if (
						this.GetFocusedWindow ()?.GetFocusedButton (false) == null &&
						released == false)
					{
						if (action == 0)
						{
							this.backHandler ();
						}
						return true;
					}
				}

				return false;
			}

			//	Auto-focus top window.
			if (focused != null &&
				focused.GetAnchor () != Window.WindowAnchor2.Dominant)
			{
				focused.Unfocus ();
			}

			// Only the first eligible window in list order takes focus, and that press is
			// consumed.
			foreach (Window window in this.WindowsByLayout [(int) this.layout])
			{
				if (this.Owner != null &&
					this.Owner.IsGraphicsCreated () == true &&
					window.CanFocus () == true &&
					(this.hasDominant == false ||
						window.GetAnchor () == Window.WindowAnchor2.Dominant))
				{
					if (window != focused &&
						focused != null &&
						focused.IsFocused () == true)
					{
						focused.Unfocus ();
					}
					window.Focus ();
					return true;
				}
			}

			if (this.backHandler != null)
			{
				return true;
			}

			return false;
		}
		/// <summary>
		/// Passes the amount to the focused window's axis handler. Returns false when input is
		/// disabled or no window is focused.
		/// </summary>
		internal bool HandleElapsed (
			float amount)
		{
			//	Check if it's permitted to input into windows and if there is
			//	any windows exist.
			if (this.inputEnabled == false)
			{
				return false;
			}

			if (
				this.GetFocusedWindow () == null)
			{
				return false;
			}

			if (
				this.GetFocusedWindow ().HandleAxis (
					amount) == true)
			{
				return true;
			}

			return false;
		}



		//	Accept input for allcontrols of windows.
		internal bool HandleButton (
			KeyCode key)
		{
			if (this.Owner == null)
			{
				Log2.LogErrorCode (Log2.ErrorKind.NotSetup);
				return false;
			}

			//	Check if it's permitted to input into windows and if there is
			//	any windows exist.
			if (
				this.inputEnabled == false)
			{
				return false;
			}

			if (this.inputHandler != null)
			{
				if (this.inputHandler (key) == true)
				{
					return true;
				}
			}

			if (key == KeyCode.Escape &&
				this.HandleBackgroundBack (false))
			{
				return true;
			}

			foreach (Window window in this.WindowsByLayout [(int) this.layout])
			{
				if (
					window.Owner == this.Owner &&
					this.Owner != null &&
					this.Owner.IsGraphicsCreated () == true &&
					window.IsFocused () == true)
				{
					if (window.HandleKey (key) == true)
					{
						return true;
					}

					if (
						this.backHandler != null &&
						key == KeyCode.Escape)
					{
						return true;
					}

					return false;
				}
			}
			return false;
		}
		/// <summary>
		/// Key-up counterpart of HandleButton. Escape goes to the background window with release
		/// set, then to the focused window, and finally runs the back handler.
		/// </summary>
		internal bool HandleCancel (
			KeyCode key)
		{
			if (this.inputEnabled == false)
			{
				return false;
			}

			if (
				key == KeyCode.Escape &&
				this.HandleBackgroundBack (
					release: true) == true)
			{
				return true;
			}

			foreach (Window window in this.WindowsByLayout [(int) this.layout])
			{
				if (
					window.Owner == this.Owner &&
					this.Owner != null &&
					this.Owner.IsGraphicsCreated () == true &&
					window.IsFocused () == true)
				{
					if (window.HandleKeyUp (key) == true)
					{
						return true;
					}

					if (
						this.backHandler != null &&
						key == KeyCode.Escape)
					{
						this.backHandler ();
						return true;
					}

					return false;
				}
			}
			return false;
		}
		/// <summary>
		/// Only the first focused window of this owner receives the character. The result is false
		/// when there is none.
		/// </summary>
		internal bool HandleCharacter (
			char character)
		{
			//	Check if it's permitted to input into windows and if there is
			//	any windows exist.
			if (this.inputEnabled == false)
			{
				return false;
			}

			foreach (Window window in this.WindowsByLayout [(int) this.layout])
			{
				if (
					window.Owner == this.Owner &&
					this.Owner != null &&
					this.Owner.IsGraphicsCreated () == true &&
					window.IsFocused () == true)
				{
					if (window.HandleChar (character) == true)
					{
						return true;
					}
					return false;
				}
			}

			return false;
		}
		/// <summary>
		/// Skipped while the owner is busy or while the focused button has its list open, so Escape
		/// is not taken by the background window then.
		/// </summary>
		bool HandleBackgroundBack (
			bool release = false)
		{
			if (this.BackgroundWindow == null)
			{
				return false;
			}

			if (this.Owner.IsBusy () == true)
			{
				return false;
			}

			if (this.GetFocusedWindow ()?.GetFocusedButton (false)?.IsListOpen () == true)
			{
				return false;
			}

			return this.BackgroundWindow.HandleBack (
				release);
		}



		/// <summary>
		/// A focused window receives the event and its result is final. With no focused window, the
		/// four directions move the pointer toward a neighbouring window on press. Both press and
		/// release of those buttons report handled.
		/// </summary>
		internal bool HandleEvent (
			WindowManager.GamepadInput input)
		{
			//	Check if it's permitted to input into windows and if there is
			//	any windows exist.
			if (this.inputEnabled == false)
			{
				return false;
			}

			foreach (Window window in this.WindowsByLayout [(int) this.layout])
			{
				if (
					window.Owner == this.Owner &&
					this.Owner != null &&
					this.Owner.IsGraphicsCreated () == true &&
					window.IsFocused () == true)
				{
					return window.HandleEvent (input);
				}
			}

			if (this.WindowsByLayout [(int) this.layout].Count == 0)
			{
				return false;
			}

			switch (input.Button)
			{
				case WindowManager.GamepadButton.Left:
					if (input.IsDown == true)
					{
						this.FocusNeighbour (dx: -1, dy: 0);
					}
					return true;
				case WindowManager.GamepadButton.Right:
					if (input.IsDown == true)
					{
						this.FocusNeighbour (dx: 1, dy: 0);
					}
					return true;
				case WindowManager.GamepadButton.Up:
					if (input.IsDown == true)
					{
						this.FocusNeighbour (dx: 0, dy: -1);
					}
					return true;
				case WindowManager.GamepadButton.Down:
					if (input.IsDown == true)
					{
						this.FocusNeighbour (dx: 0, dy: 1);
					}
					return true;
			}

			return false;
		}
		/// <summary>
		/// Measures from the pointer nudged one unit in the requested direction. Only the first
		/// nonzero axis, horizontal before vertical, filters candidates. When no window lies that
		/// way, all windows are considered.
		/// </summary>
		bool FocusNeighbour (
			sbyte dx,
			sbyte dy)
		{
			if (dx == 0 && dy == 0)
			{
				Log2.LogNoteD (null);
				return false;
			}

			//  Pick index of window ± dx, dy from the current window.
			float x = this.Owner.PointerPosition.X;
			float y = this.Owner.PointerPosition.Y;

			if (dx < 0)
			{
				x -= 1.0f;
			}
			else if (dx > 0)
			{
				x += 1.0f;
			}

			if (dy < 0)
			{
				y -= 1.0f;
			}
			else if (dy > 0)
			{
				y += 1.0f;
			}

			var candidates = new List <Window> ();

			foreach (Window window in this.WindowsByLayout [(int) this.layout])
			{
				var bounds = window.GetBounds ();
				var inDirection = true;

				if (
					dx < 0 &&
					bounds.Right > x)
				{
					inDirection = false;
				}
				else if (
					dx > 0 &&
					bounds.Left < x)
				{
					inDirection = false;
				}
				else if (
					dy < 0 &&
					bounds.Bottom > y)
				{
					inDirection = false;
				}
				else if (
					dy > 0 &&
					bounds.Top < y)
				{
					inDirection = false;
				}

				if (inDirection == true)
				{
					candidates.Add (
						item: window);
				}
			}

			//	Don't want to get stuck only considering windows in the wrong direction.
			//	Consider all windows regardless.
			if (candidates.Count () == 0)
			{
				foreach (Window window in this.WindowsByLayout [(int) this.layout])
				{
					candidates.Add (item: window);
				}
			}

			if (candidates.Count () == 0)
			{
				return false;
			}

			//  Find closest distance² in that quadrant in this order of preference!.
			float? closest = new float? ();
			Window nearest = null;

			foreach (Window candidate in candidates)
			{
				var bounds = candidate.GetBounds ();

				float distanceX = MathUtil.Abs (bounds.CenterX - x);
				if (dx != 0)
				{
					distanceX *= 1.2f;
				}

				float distanceY = MathUtil.Abs (bounds.CenterY - y);
				if (dy != 0)
				{
					distanceY *= 1.2f;
				}

				float distance = (distanceX * distanceX) + (distanceY * distanceY);
				if (closest.HasValue == true &&
					distance >= closest)
				{
					continue;
				}

				closest = new float? (distance);
				nearest = candidate;
			}

			if (nearest == null)
			{
				return false;
			}

			// Moves the pointer to the chosen window's centre instead of focusing it directly.
			this.MovePointerTo (window: nearest);
			return true;
		}
		/// <summary>
		/// Does nothing until graphics and metrics exist.
		/// </summary>
		void MovePointerTo (
			Window window)
		{
			if (this.Owner == null || this.Owner.IsGraphicsCreated () == false || this.Owner.Metrics == null)
			{
				return;
			}

			var centre = window.Bounds.Center;
			this.Owner.Metrics.MovePointer (in centre);
		}
		//	End accept input for windows.



		internal Window GetFocusedWindow ()
		{
			// The first focused window in list order, or null.
			var focused = this.WindowsByLayout [(int) this.layout].Where (
				predicate: window => window.IsFocused ()).FirstOrDefault ();
			return focused;
		}
		/// <summary>
		/// Falls back to the only window when nothing is focused. With several unfocused windows
		/// there is no current window.
		/// </summary>
		internal Window GetCurrentWindow ()
		{
			var focused = this.GetFocusedWindow ();
			if (focused != null)
			{
				return focused;
			}

			if (this.WindowsByLayout [(int) this.layout].Count == 1)
			{
				return this.WindowsByLayout [(int) this.layout] [0];
			}

			return null;
		}
		/// <summary>
		/// Searches only the current layout with an exact match on Id and returns the first window
		/// found. Empty ids and misses are logged only when report is set.
		/// </summary>
		internal Window FindWindow (
			string id,
			bool report = true)
		{
			if (String.IsNullOrEmpty (value: id) == true)
			{
				if (report == true)
				{
					Log2.LogStep ("No Window ID");
				}
				return null;
			}

			var found = this.WindowsByLayout [(int) this.layout].Where (
				predicate: window => window.Id.Equals (
					value: id)).FirstOrDefault ();
			if (found == null)
			{
				if (report == true)
				{
					Log2.LogStep (
						"Window " + id + " not found in collection " + this.Name);
				}
				return null;
			}
			return found;
		}
		public Button FindElement (
			string windowId,
			string elementId,
			bool report = true)
		{
			var window = this.FindWindow (windowId, report);
			if (window == null)
			{
				return null;
			}
			return window.FindButton (elementId, report);
		}



		public int GetWindowCount ()
		{
			return this.WindowsByLayout [(int) this.layout].Count;
		}
		public Window GetFirstWindow ()
		{
			if (this.WindowsByLayout [(int) this.layout].Count < 1)
			{
				return null;
			}

			return this.WindowsByLayout [(int) this.layout] [0];
		}
		public Window GetFirstWindowIn (
			DisplayProfile.Layout windowLayout)
		{
			if (this.WindowsByLayout [(int) windowLayout].Count < 1)
			{
				return null;
			}

			return this.WindowsByLayout [(int) windowLayout] [0];
		}
		/// <summary>
		/// Unlike GetFirstWindowIn, the index is range-checked against the five layout lists.
		/// </summary>
		public Window GetFirstWindowAt (
			int layoutIndex)
		{
			if (layoutIndex < 0 || layoutIndex >= 5)
			{
				Log2.LogStep ("Bad layout.");
				return null;
			}

			if (this.WindowsByLayout [layoutIndex].Count < 1)
			{
				return null;
			}

			return this.WindowsByLayout [layoutIndex] [0];
		}
		public Window GetWindowAt (
			int index)
		{
			if (index < 0 || index >= this.WindowsByLayout [(int) this.layout].Count)
			{
				Log2.LogStep ("No " + index.ToString () + "'th window found.");
				return null;
			}
			return this.WindowsByLayout [(int) this.layout] [index];
		}
		/// <summary>
		/// Returns the live list itself, so callers' changes affect this workspace. Returns null,
		/// not an empty list, when there are no windows.
		/// </summary>
		public List <Window> GetWindows ()
		{
			if (this.WindowsByLayout [(int) this.layout].Count < 1)
			{
				return null;
			}

			return this.WindowsByLayout [(int) this.layout];
		}
		/// <summary>
		/// Null when this workspace is last in the parent's collection or cannot be found there.
		/// </summary>
		public WindowWorkspace GetNextDesktop ()
		{
			var index = this.GetDesktopIndex ();
			if (index < 0)
			{
				return null;
			}

			if (index >= this.Desktop.collections.Count - 1)
			{
				return null;
			}

			return this.Desktop.collections [index + 1];
		}
		public WindowWorkspace GetPreviousDesktop ()
		{
			var index = this.GetDesktopIndex ();
			if (index < 0)
			{
				return null;
			}

			if (index == 0)
			{
				return null;
			}

			return this.Desktop.collections [index - 1];
		}
		/// <summary>
		/// Finds this workspace by reference in the parent's collection and returns -1, with a log
		/// entry, when it has no parent or is not listed.
		/// </summary>
		public int GetDesktopIndex ()
		{
			if (this.Desktop == null)
			{
				Log2.LogStep ("No parent.");
				return -1;
			}
			for (int index = 0;
				index < this.Desktop.collections.Count;
				index++)
			{
				if (this.Desktop.collections [index] == this)
				{
					return index;
				}
			}
			Log2.LogStep ("Could not find ourself in desktop.");
			return -1;
		}
	}
}
