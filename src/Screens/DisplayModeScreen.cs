/*
 * Lets the user choose windowed or exclusive fullscreen mode, a fullscreen resolution from the
 * graphics display mode list and an antialiasing sample count. OnEnter records the starting
 * windowed flag, mode index and antialiasing index. After each click, RefreshControls compares the
 * current selections with those values to decide whether Apply is enabled. ApplyDisplaySettings
 * wraps the change between Module.KeepDisplay(false) and, through CloseScreen, KeepDisplay(true),
 * and applies either windowed or fullscreen settings through graphics.
 */
using System;
using System.Linq;
using System.Runtime.CompilerServices;
using App.Core;
using App.Widgets;
using App.Boards;
using Utilities;
using Game;
using App.Menus;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Screens
{
	public class DisplayModeScreen : SettingsScreenBase
	{
		/// <summary>
		/// Sample counts by list index; index 0 means antialiasing off, and index 2, for example,
		/// is labelled On: 4x4.
		/// </summary>
		private static readonly int[] antialiasingSamples = { 0, 2, 4, 8 };

		private readonly LaunchManager launchManager;
		private bool hasChanges;
		private bool wasWindowed;
		private int initialModeIndex;
		private int initialAntialiasingIndex;
		private int antialiasingIndex;

		public DisplayModeScreen(ScreenHost managerRT, LaunchManager sharedUIData)
			: base(managerRT)
		{
			launchManager = sharedUIData;
		}

		public override void OnEvent(InputEvent rtPopup) { }

		/// <summary>
		/// Find best matching mode index. Returns -1 if none.
		/// </summary>
		private int FindDisplayModeIndex(int w, int h, SurfaceFormat? sf, bool fallbackToNearestSize)
		{
			// An exact size and format match returns at once. Otherwise the last size match with a
			// different format wins, and only after that the nearest size by squared distance. A
			// null format never equals a mode's format.
			int sizeMatchIndex = -1;
			SurfaceFormat? sizeMatchFormat = null;

			int fallbackIndex = -1;
			int fallbackNorm = 0;

			for (int i = 0; i < graphics.GetDisplayModes().Count(); i++)
			{
				DisplayMode mode = graphics.GetDisplayModes().ElementAt(i);
				if (mode.Width == w && mode.Height == h)
				{
					// Exact match.
					if (mode.Format == sf)
					{
						return i;
					}

					sizeMatchIndex = i;
					sizeMatchFormat = mode.Format;
				}
				else
				{
					// Size approximating.
					var dX = mode.Width - w;
					var dY = mode.Height - h;
					// Example: for a 1280 x 720 target, a 1280 x 800 mode scores 6400 and a 1366 x
					// 768 mode scores 86 squared plus 48 squared, which is 9700, so 1280 x 800 is
					// kept. On a tie, a later mode replaces the kept one only if its format
					// matches.
					var norm = dX * dX + dY * dY;
					if (fallbackIndex < 0 || norm < fallbackNorm)
					{
						fallbackIndex = i;
						fallbackNorm = norm;
					}
					else if (norm == fallbackNorm)
					{
						// Prefer if format match is better.
						if (mode.Format == sf)
						{
							fallbackIndex = i;
						}
					}
				}
			}

			if (sizeMatchIndex >= 0)
			{
				Log2.LogHint("Match for format not found. Using match for format " + sizeMatchFormat + ".");
				return sizeMatchIndex;
			}

			// Returns -1 when nearest-size fallback is off or the mode list is empty.
			if (fallbackToNearestSize == false || fallbackIndex < 0)
			{
				Log2.LogStep("Mode not found: " + w + " x " + h
					+ " [" + sf.ToString() + "]");
				return -1;
			}

			Log2.LogHint("Exact match not found for size " + w + "x" + h + ". Using nearest.");
			return fallbackIndex;
		}

		private int FindCurrentDisplayModeIndex()
		{
			// Matches the current back buffer size and format, falling back to the nearest size.
			return FindDisplayModeIndex(graphics.GraphicsDevice.PresentationParameters.BackBufferWidth,
					graphics.GraphicsDevice.PresentationParameters.BackBufferHeight,
					graphics.GraphicsDevice.PresentationParameters.BackBufferFormat,
					true);
		}

		public override void OnEnter(object tag)
		{
			// Without a module the screen returns before filling any list or computing the initial
			// indexes.
			if (launchManager.Module == null)
			{
				Log2.LogNoteR(null);
				return;
			}

			launchManager.Module.OpenChanges();
			launchManager.Module.Reload(false);

			wasWindowed = graphics.Options.IsWindowed;

			windowModeList.SetTextProvider(2, new WindowManager.ControlCallbackTarget(GetWindowModeLabel));
			windowModeList.SetSelection(graphics.Options.IsWindowed, 0);
			resolutionList.SetListByNameProvider(graphics.GetDisplayModes().Count(), new WindowManager.DialogSelectHandler(GetDisplayModeLabel));
			// While windowed, the back buffer has the window's size, so the stored fullscreen
			// width, height and format are matched instead.
			if (graphics.Options.IsWindowed)
			{
				initialModeIndex = FindDisplayModeIndex(launchManager.Module.Settings.FSW, launchManager.Module.Settings.FSH, launchManager.Module.Settings.FSFormat, true);
			}
			else
			{
				initialModeIndex = FindCurrentDisplayModeIndex();
			}
			resolutionList.SelectItemAt(initialModeIndex, false);
			hasChanges = false;

			initialAntialiasingIndex = FindAntialiasingIndex();
			antialiasingIndex = initialAntialiasingIndex;

			windowModeList?.GetWindow()?.ResetNavigationPosition();
			windowModeList?.GetWindow()?.ShowMenuNode();

			// The backdrop is shown only while the launch manager's state reports busy; a null
			// manager or state counts as not busy.
			windowModeList?.GetWindow()?.SetBackdropVisible(launchManager?.State?.IsBusy == true, 0.1, false, 1f, false);

			RefreshControls();
		}

		/// <summary>
		/// Returns the index of the current multisample count, or 0 (Off) when that count is not in
		/// the list.
		/// </summary>
		private int FindAntialiasingIndex()
		{
			for (int i = 0; i < antialiasingSamples.Length; i++)
			{
				if (graphics.GetMultiSampleCount() == antialiasingSamples[i])
				{
					return i;
				}
			}
			return 0;
		}

		/// <summary>
		/// Index 1 labels the windowed entry; every other index, including 0, labels the fullscreen
		/// one.
		/// </summary>
		private LocalizedText GetWindowModeLabel(int index, Button button)
		{
			if (index == 1)
			{
				return Localization.Get("Startup_Windowed");
			}
			else
			{
				return Localization.Get("Startup_FullScreen");
			}
		}

		public void RefreshControls()
		{
			// hasChanges is recomputed from scratch. A changed windowed choice, a different
			// resolution while the game is currently fullscreen, or a different antialiasing index
			// each set it, and Apply is enabled only then.
			hasChanges = false;

			bool windowedSelected = windowModeList.GetBool();
			if (windowedSelected != wasWindowed)
			{
				hasChanges = true;
			}
			// The resolution list can be used only while fullscreen is selected.
			resolutionList.SetEnabled(!windowedSelected);

			if (resolutionList.GetSelectedIndex2() != initialModeIndex && graphics.Options.IsWindowed == false)
			{
				// Setting exclusive fullscreen size.
				hasChanges = true;
			}

			resolutionLabel.SetCaption("");
			resolutionLabel.Deactivate();
			resolutionLabel.Invalidate();
			resolutionHint.Invalidate();

			// Clamps the index to the range 0 to 3 before rebuilding the list, so the selection
			// cannot index past antialiasingSamples.
			if (antialiasingIndex < 0)
			{
				antialiasingIndex = 0;
			}
			if (antialiasingIndex >= antialiasingSamples.Length)
			{
				antialiasingIndex = antialiasingSamples.Length - 1;
			}
			antialiasingList.SetListByNameProvider(antialiasingSamples.Length, new WindowManager.DialogSelectHandler(GetAntialiasingLabel));
			antialiasingList.SelectItemAt(antialiasingIndex, false);
			antialiasingList.Activate();

			if (antialiasingIndex != initialAntialiasingIndex)
			{
				hasChanges = true;
			}

			applyButton.SetEnabled(hasChanges);
		}

		public string GetDisplayModeLabel(int index, Button button)
		{
			try
			{
				DisplayMode mode = graphics.GetDisplayModes().ElementAt(index);
				// The format is appended only for formats other than Color, so a Color mode reads
				// 1920 x 1080. Any exception, such as an out-of-range index, is logged and yields
				// an empty label.
				if (mode.Format != SurfaceFormat.Color)
				{
					return mode.Width + " x " + mode.Height + "  [" + mode.Format + "]";
				}
				return mode.Width + " x " + mode.Height;
			}
			catch (Exception ex)
			{
				Log2.LogException(ex, null);
				return "";
			}
		}

		public string GetAntialiasingLabel(int index, Button button)
		{
			if (index < 0 || index >= antialiasingSamples.Length)
			{
				return "?";
			}
			if (index == 0)
			{
				return Localization.GetOrDefault("Common_Off", "Off", false)?.Value;
			}
			return Localization.GetOrDefault("Common_On", "On", false)?.Value + ": " + antialiasingSamples[index] + "x" + antialiasingSamples[index];
		}

		public override void OnExit()
		{
		}

		/// <summary>
		/// Handle click events. Return true if event was handled.
		/// </summary>
		public override bool HandleControlClick(Button button, Button.ButtonSnapshot snapshot)
		{
			// A click on the window's back button discards pending changes; the method returns
			// false only for buttons this screen does not handle.
			if (button == windowModeList)
			{
				OnFullscreenToggled();
			}
			else if (button == resolutionList)
			{
				RefreshControls();
			}
			else if (button == antialiasingList)
			{
				OnAntialiasingSliderChanged(snapshot);
			}
			else if (button == antialiasingHelp)
			{
				ShowAntialiasingHelp();
			}
			else if (button == applyButton)
			{
				ApplyDisplaySettings();
			}
			else if (button != null && button.GetWindow() != null && button.GetWindow().IsBackButton(button))
			{
				ClearChanges();
			}
			else
			{
				return false;
			}
			return true;
		}

		public void OnFullscreenToggled()
		{
			RefreshControls();
		}

		public void OnAntialiasingSliderChanged(Button.ButtonSnapshot snapshot)
		{
			// Snapshots of kind 0 are ignored; any other kind reads the new selection and
			// refreshes the controls.
			if (snapshot.Kind == 0)
			{
				return;
			}
			antialiasingIndex = antialiasingList.GetSelectedIndex2();
			RefreshControls();
		}

		public void ShowAntialiasingHelp()
		{
			Dialogs.ShowMessage(Localization.Get("Startup_Antialiasing").Value,
				Localization.Get("Startup_AntialiasingMessage").Value);
		}

		public void ApplyDisplaySettings()
		{
			if (hasChanges == false)
			{
				return;
			}
			if (graphics.Options == null)
			{
				return;
			}

			// KeepDisplay(false) here is paired with KeepDisplay(true) in CloseScreen.
			launchManager.Module.OpenChanges();
			launchManager.Module.KeepDisplay(false);

			// Choosing windowed while already windowed changes only the sample count; coming from
			// fullscreen, the stored window position and size are applied.
			if (windowModeList.GetBool())
			{
				if (graphics.Options.IsWindowed)
				{
					graphics.SetMultiSampleCount(antialiasingSamples[antialiasingIndex], true);
					CloseScreen();
					return;
				}

				graphics.ApplyWindowed(launchManager.Module.Settings.WX, launchManager.Module.Settings.WY,
					launchManager.Module.Settings.WW, launchManager.Module.Settings.WH,
					null, antialiasingSamples[antialiasingIndex]);
				CloseScreen();
				return;
			}

			var index = resolutionList.GetSelectedIndex2();

			// An invalid index is logged and returns before CloseScreen, so KeepDisplay stays
			// false.
			if (index < 0 || index >= graphics.GetDisplayModes().Count())
			{
				Log2.LogStep("Bad item " + index);
				return;
			}

			DisplayMode mode = graphics.GetDisplayModes().ElementAt(index);
			graphics.ApplyFullscreen(mode.Width, mode.Height, mode.Format, antialiasingSamples[antialiasingIndex]);
			CloseScreen();
		}

		public void CloseScreen()
		{
			// KeepDisplay(true) runs even when the early return below skips OnData.
			launchManager.Module.KeepDisplay(true);
			if (Dialogs.IsReady() == false || windowModeList == null)
			{
				return;
			}

			((Control)this).OnData(null);
		}

		public void OnToggle(bool tag, out bool ocAllow)
		{
			ocAllow = true;
			ClearChanges();
		}

		public void ClearChanges()
		{
			hasChanges = false;
		}
	}
}
