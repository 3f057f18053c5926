/*
 * Shows the chat appearance settings for either the lobby or play and writes each change straight
 * into the Options object passed in. The constructor places the window the same way as the blocked
 * players menu, titles it by mode, and binds five 0–100 sliders, each storing its value into a
 * matching Options field. A place selector writes a different Options field depending on the mode.
 * Each slider's list source also calls OnSettingsChanged, which hands the edited Options to the
 * done callback. Closing the window calls the exit callback.
 */
using System.Collections.Generic;

using Engine;
using Utilities;
using Game;
using App.Menus;
using App.Widgets;
using App.Boards;

using Options = Game.MultiplayerSession2.Options;

namespace Account
{
	public class ChatSettingsMenu
	{
		WindowManager _windowManager;
		ChatSettingsPanel _menuScreen;
		Options _options;
		bool _isLobby;
		/// <summary>
		/// Receives the same Options instance this menu edits, not a copy.
		/// </summary>
		public delegate void ChatSettingsChangedHandler (Options options);
		ChatSettingsChangedHandler _doneDelegate;
		public delegate void ChatSettingsClosedCallback ();
		ChatSettingsClosedCallback _exitDelegate;

		public ChatSettingsMenu (WindowManager windowManager, Button scrCut, Options options,
			bool isLobby, ChatSettingsChangedHandler doneDelegate, ChatSettingsClosedCallback exitDelegate)
		{
			// On this early return every field stays null, and OnSettingsChanged only logs.
			if (windowManager == null || options == null) {
				Log2.LogNoteD (null);
				return;
			}
			_windowManager = windowManager;
			_options = options;
			_isLobby = isLobby;
			_doneDelegate = doneDelegate;
			_exitDelegate = exitDelegate;

			_menuScreen = new ChatSettingsPanel (_windowManager.GetScreenHost ());
			_menuScreen.OnHostReady (_windowManager);
			// The panel only builds the window: this menu gives its buttons their commands, which the
			// window refuses while the panel (whose OnCommand takes none) stands as its owner.
			_menuScreen.ChatSettingsWindow.SetOwner (null);
			_windowManager.GetWorkspaces ().SetTransition (null);
			_menuScreen.ChatSettingsWindow.ResetPosition ();
			_menuScreen.ChatSettingsWindow.ResetSize ();
			if (scrCut != null) {
				Dimension menuDim = _menuScreen.ChatSettingsWindow.GetDimension ();
				Dimension dimRef = scrCut.GetDimension ();
				// Same placement as the blocked players menu: pinned 5 units from the left or
				// aligned to the button's right, bottom 5 units above the button, and Y clamped at
				// 0.
				if (dimRef.X <= menuDim.CenterX)
					menuDim.X = 5.0f;
				else
					menuDim.Right = dimRef.Right;
				menuDim.Bottom = dimRef.Top - 5.0f + _menuScreen.ChatSettingsWindow.GetYOffset ();
				if (menuDim.Y < 0)
					menuDim.Y = 0;
				_menuScreen.ChatSettingsWindow.ScreenCut (menuDim, true);
			} else
				_menuScreen.ChatSettingsWindow.ScreenCut (true, true);
			_menuScreen.ChatSettingsWindow.Layout ();
			_menuScreen.ChatSettingsWindow.Title (_isLobby ? "Lobby Chat Settings" : "Play Chat Settings");
			_menuScreen.ChatSettingsWindow.HelpAction (new Button.ContextHandler (OnShowHelp));
			_menuScreen.ChatSettingsWindow.ExitCancelAction (new Button.ContextHandler (OnClosePressed));
			_menuScreen.ChatOptionsCollection.SetBackHandler (new WindowWorkspace.BackHandler (OnExitAction));

			_menuScreen.AvChatSizeControl.SetListSource (new Button.ListSource2 (OnSettingsChanged));
			_menuScreen.AvChatAlphaControl.SetListSource (new Button.ListSource2 (OnSettingsChanged));
			_menuScreen.AvChatDurationControl.SetListSource (new Button.ListSource2 (OnSettingsChanged));
			_menuScreen.ListChatSizeControl.SetListSource (new Button.ListSource2 (OnSettingsChanged));
			_menuScreen.ListChatAlphaControl.SetListSource (new Button.ListSource2 (OnSettingsChanged));

			// Each value handler stores slider.GetSByte2() into its Options field as the slider
			// moves, so changes apply at once with no confirm step.
			_menuScreen.AvChatSizeControl.SetIntRange (0, 100, 0, 0);
			_menuScreen.AvChatSizeControl.SetValueWithHandler (_options.AvatarChatTextsSize_100,
				new SliderControl.ValueChangedHandler (slider => _options.AvatarChatTextsSize_100 = slider.GetSByte2 ()), false);
			_menuScreen.AvChatAlphaControl.SetIntRange (0, 100, 0, 0);
			_menuScreen.AvChatAlphaControl.SetValueWithHandler (_options.AvatarChatTextsAlpha_100,
				new SliderControl.ValueChangedHandler (slider => _options.AvatarChatTextsAlpha_100 = slider.GetSByte2 ()), false);
			_menuScreen.AvChatDurationControl.SetIntRange (0, 100, 0, 0);
			_menuScreen.AvChatDurationControl.SetValueWithHandler (_options.AvatarChatTextsTimeShown_100,
				new SliderControl.ValueChangedHandler (slider => _options.AvatarChatTextsTimeShown_100 = slider.GetSByte2 ()), false);
			_menuScreen.ListChatSizeControl.SetIntRange (0, 100, 0, 0);
			_menuScreen.ListChatSizeControl.SetValueWithHandler (_options.ListsChatTextsSize_100,
				new SliderControl.ValueChangedHandler (slider => _options.ListsChatTextsSize_100 = slider.GetSByte2 ()), false);
			_menuScreen.ListChatAlphaControl.SetIntRange (0, 100, 0, 0);
			_menuScreen.ListChatAlphaControl.SetValueWithHandler (_options.ListsChatTextsAlpha_100,
				new SliderControl.ValueChangedHandler (slider => _options.ListsChatTextsAlpha_100 = slider.GetSByte2 ()), false);

			// The help button also gets a list source that shows a shorter message, separate from
			// OnShowHelp registered through HelpAction above.
			_menuScreen.ChatSettingsWindow.HelpButton ().SetListSource (new Button.ListSource2 (() =>
				_windowManager.ShowMessage ("These options control how the chat texts appear in the speech bubbles and on the playing screen.")));
			// The lobby offers two places stored in ChatPlaceLobby and deactivates the list size
			// and alpha sliders. Play offers three places stored in ChatPlacePlay. The label's
			// GetSByte value is cast directly to ChatPlaceSetting.
			if (_isLobby) {
				_menuScreen.PlaceLabel.SetStringArray (new string[] { "List & Avatar", "List Only" });
				_menuScreen.PlaceLabel.SetValueWithFlag (_options.ChatPlaceLobby,
					new Button.ButtonCallback (button => _options.ChatPlaceLobby = (Options.ChatPlaceSetting)button.GetSByte ()), false);
				_menuScreen.ListChatAlphaControl.Deactivate ();
				_menuScreen.ListChatSizeControl.Deactivate ();
			} else {
				_menuScreen.PlaceLabel.SetStringArray (new string[] { "Both", "Screen", "Avatars" });
				_menuScreen.PlaceLabel.SetValueWithFlag (_options.ChatPlacePlay,
					new Button.ButtonCallback (button => _options.ChatPlacePlay = (Options.ChatPlaceSetting)button.GetSByte ()), false);
			}
		}

		/// <summary>
		/// Only forwards the edited Options; the values are already written by the slider handlers.
		/// </summary>
		void OnSettingsChanged ()
		{
			if (_options == null) {
				Log2.LogNoteR (null);
				return;
			}
			_doneDelegate?.Invoke (_options);
		}

		void OnHelpAction ()
		{
			_windowManager.ShowInfo ("Chat Settings",
				"These control how chat texts appear in the game.\n\nNote that there are seperate settings used for\nchats in the Lobby and those shown when playing.");
		}

		/// <summary>
		/// Same close sequence as the blocked players menu. Once _menuScreen is cleared, later
		/// calls log and return without invoking the exit callback again.
		/// </summary>
		void OnExitAction ()
		{
			if (_menuScreen == null || _windowManager == null) {
				Log2.LogNoteF (null);
				return;
			}
			if (_windowManager?.IsRunning () ?? false) {
				_windowManager.GetWorkspaces ().Close (_menuScreen.ChatOptionsCollection?.Name);
				_windowManager.GetWorkspaces ().Refresh ();
			} else
				Log2.LogNoteE (null);
			_menuScreen.OnLoad ();
			_menuScreen = null;
			_exitDelegate?.Invoke ();
		}

		void OnShowHelp (Window sender)
		{
			OnHelpAction ();
		}

		void OnClosePressed (Window sender)
		{
			OnExitAction ();
		}
	}
}
