using App.Widgets;
using App.Menus;
using App.Core;
using System.Collections.Generic;
using Engine;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Utilities;

namespace Screens
{
	/// <summary>
	/// A modal "dialog box" for displaying keyboard controls.
	/// </summary>
	public class KeyHelpScreen : App.Boards.KeysWindow
	{
		public bool ShowAllKeys;

		private LaunchManager launchManager;
		private ContentLoader contentLoader;
		private bool trackFocus;
		private KeyBindingsProvider keyBindingsProvider;
		private BackAction backAction;
		private EngineConstants.ApplyCallback applyCallback;

		public KeyHelpScreen(ScreenHost host, LaunchManager launchManager, ContentLoader contentLoader, bool trackFocus, KeyBindingsProvider keyBindingsProvider, BackAction backAction, EngineConstants.ApplyCallback applyCallback)
			: base(host)
		{
			this.launchManager = launchManager;
			this.contentLoader = contentLoader;
			this.trackFocus = trackFocus;

			this.keyBindingsProvider = keyBindingsProvider;
			this.backAction = backAction;
			this.applyCallback = applyCallback;
		}

		private List<KeyBinding> keyBindings = new List<KeyBinding>();

		public override void OnData(object data)
		{
			LocalizeKeys();

			if(backAction == null && MouseControlsButton != null)
			{
				// Extend the table over the hidden button.

				Dimension buttonBounds = MouseControlsButton.GetBounds();
				MouseControlsButton.Hide();

				Dimension tableBounds = Mappings.GetBounds();
				Mappings.SetBounds
				(
					new Dimension
					(
						tableBounds.X, tableBounds.Y,
						tableBounds.W, buttonBounds.Bottom - tableBounds.Top
					)
				);
			}

			if(backAction == null)
				MouseControlsButton?.Hide();

			Mappings.SetCellPadding(3);
			Mappings.SetBehaviour(false, false, null, false, null, null, null);
			Mappings.SetAppearance(false, null, null, null, false, null, null, false, null, null, null, null, null, null);
			Mappings.SetColumnWidths(new int[]{65, 2, 33});
			Mappings.SetColumnAlign(0, TextRenderer.HorizontalAlign.Right);
			Mappings.SetColumnColour(0, null, new ColourRGBA(1, 1, 1, 0.7f));

			if(keyBindings.Count >= 12)
				Mappings.SetAnchor(ChatSource.ButtonAnchor.Top, null, null);
			else
				Mappings.SetAnchor(ChatSource.ButtonAnchor.Centre, null, null);

			Mappings.ClearRows();
			foreach(KeyBinding binding in keyBindings)
			{
				if(StringUtil.HasText(binding.Label) && StringUtil.HasText(binding.Keys))
					Mappings.AddRow(new string[] {binding.Label + ":", null, binding.Keys}, true);
			}

			if(contentLoader != null && trackFocus)
				window.SetFocusHandler(OnFocusChanged);

			if(UnavailableNote != null)
			{
				UnavailableNote.SetVisible(ShowAllKeys);

				if(UnavailableNote.IsVisible() && MouseControlsButton != null && !MouseControlsButton.IsVisible())
				{
					if(TextBgButton?.IsVisible() ?? false)
					{
						UnavailableNote.SetAlign(TextRenderer.HorizontalAlign.Centre);
						UnavailableNote.EnableBorder(TextBgButton.HasBorder());
					}
				}
			}

			Mappings?.GetParentWindow()?.FitToContent();
			Mappings?.GetParentWindow()?.CentreOnScreen();
			Mappings?.GetParentWindow()?.StartShowAnimation(launchManager?.State?.AnimateWindows != true ? false : true, 0.1, false, 1f, false);
		}

		private void LocalizeKeys()
		{
			if(keyBindingsProvider != null)
				keyBindings = keyBindingsProvider();

			if(keyBindings == null)
				keyBindings = new List<KeyBinding>();

			string controlKey = Localization.Find("Misc_ControlKey")?.Value;
			string commandKey = Localization.Find("Misc_MacCommandKey")?.Value;
			string shiftKey = Localization.Find("Misc_ShiftKey")?.Value;
			string tabKey = Localization.Find("Misc_TabKey")?.Value;
			string escapeKey = Localization.Find("Misc_EscapeKey")?.Value;
			string numberKeys = Localization.Find("Misc_NumberKeys")?.Value;

			foreach(KeyBinding binding in keyBindings)
			{
				if(StringUtil.HasText(binding.Keys))
				{
					string replaced = EnumNameHelper.ReplaceWord(binding.Keys, "control", commandKey, false, true);
					if(StringUtil.HasText(replaced))
						binding.Keys = replaced;

					replaced = EnumNameHelper.ReplaceWord(binding.Keys, "shift", shiftKey, false, true);
					if(StringUtil.HasText(replaced))
						binding.Keys = replaced;

                    replaced = EnumNameHelper.ReplaceWord(binding.Keys, "number keys", numberKeys, false, true);
                    if(StringUtil.HasText(replaced))
						binding.Keys = replaced;

					replaced = EnumNameHelper.ReplaceWord(binding.Keys, "tab", tabKey, false, true);
					if(StringUtil.HasText(replaced))
					binding.Keys = replaced;

					replaced = EnumNameHelper.ReplaceWord(binding.Keys, "escape", escapeKey, false, true);
					if(StringUtil.HasText(replaced))
						binding.Keys = replaced;
				}
			}
		}

		// Utility methods for returning common sets of labels.

		public static KeyBinding CreateFullscreenKeyBinding()
		{
			return new KeyBinding(Localization.Get("Keys_ToggleMode", "Toggle Fullscreen Mode", false).Value, Localization.Get("Misc_AltAndEnter", "Alt + Enter", false).Value);
		}

		public static KeyBinding CreateMainMenuKeyBinding()
		{
			return new KeyBinding(Localization.Get("Keys_MainMenu", "Main Menu", false).Value, Localization.Get("Misc_EscapeKey", "Escape", false).Value);
		}

		public static KeyBinding CreateCameraKeyBinding()
		{
			return new KeyBinding(Localization.Get("Keys_Cameras", "Select Camera", false).Value, Localization.Get("Misc_NumberKeys", "Number Keys", false).Value);
		}

		public static KeyBinding CreateOptionsKeyBinding(string keys = "O")
		{
			return new KeyBinding(Localization.Get("Keys_MainOptions", "Show Options", false).Value, keys);
		}

		public static KeyBinding CreateBoardKeyBinding()
		{
			return new KeyBinding(Localization.Get("Keys_Boards", "Select Board", false).Value, Localization.Get("Misc_ControlAndNumberKeys", "Control + Number Keys", false).Value);
		}

		public static KeyBinding CreateEditBoardKeyBinding()
		{
			return new KeyBinding(Localization.Get("Keys_EditBoard", "Edit Created Board", false).Value, Localization.Get("Misc_ShiftKey", "Shift", false).Value + " + B");
		}

		public static KeyBinding CreateEditDeckKeyBinding()
		{
			return new KeyBinding(Localization.Get("Keys_EditDeck", "Edit Created Card Deck", false).Value, Localization.Get("Misc_ShiftKey", "Shift", false).Value + " + D");
		}

		public override void OnEvent(InputEvent inputEvent)
		{
		}

		public override void OnRedraw()
		{
		}

		public override bool OnCommand(Button button, Button.ButtonSnapshot snapshot)
		{
			if(MainWindow != null && MainWindow.IsCloseButton(button))
				RequestBack();
			else if(button == MouseControlsButton)
			{
				if(backAction != null)
					backAction();
			}
			else
				return false;

			return true;
		}

		public void TryAllow(bool force, out bool handled)
		{
			handled = true;
		}

		public void RequestBack()
		{
			if(applyCallback == null || !applyCallback())
				window.CloseDialog();
		}

        private void OnFocusChanged(Button previous, Button next, bool changed)
        {
			if(previous == Mappings || next == Mappings)
			{
				contentLoader.RecordFocus(previous, next, FocusHistory.EntryKind.Table);
			}
        }

		public class KeyBinding
		{
			public KeyBinding(LocalizedText label, LocalizedText keys)
			{
				Label = label?.Value;
				Keys = keys?.Value;
			}

			public KeyBinding(LocalizedText label, string keys)
			{
				Label = label?.Value;
				Keys = keys;
			}

			public KeyBinding(string label, LocalizedText keys)
			{
				Label = label;
				Keys = keys?.Value;
			}

			public KeyBinding(string label, string keys)
			{
				Label = label;
				Keys = keys;
			}

			public string Label;
			public string Keys;
		}

		public delegate void BackAction();
		public delegate List<KeyBinding> KeyBindingsProvider();
	}
}
