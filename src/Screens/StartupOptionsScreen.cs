/*
 * Shows a startup options screen with one setting, whether to always load the last user, plus a
 * group of lanButtons. OnHostReady builds the window only if the base setup succeeds. OnEnter
 * binds the setting's list to the module settings, and each toggle writes the setting and saves it
 * at once. Clicking any of the lanButtons runs lanCallback.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using App.Core;
using App.Widgets;
using Utilities;
using Game;
using App.Menus;

namespace Screens
{
	public class StartupOptionsScreen : App.Boards.ScreenBase
	{
		private readonly LaunchManager launchManager;
		private readonly EngineConstants.ApplyCallback lanCallback;

		public override void OnExit()
		{
		}

		public override void OnEvent(InputEvent rtPopup)
		{
		}

		/// <summary>
		/// The &amp;&amp; operator skips CreateStartupWindow when base.OnHostReady returns false.
		/// </summary>
		public override bool OnHostReady(WindowManager host) => base.OnHostReady(host) && CreateStartupWindow(host);

		public StartupOptionsScreen(ScreenHost managerRT, LaunchManager sharedUIData, EngineConstants.ApplyCallback topic)
			: base(managerRT)
		{
			launchManager = sharedUIData;
			lanCallback = topic;
		}

		public override void OnEnter(object tag)
		{
			alwaysContinueList?.SetToken(2, "Common_NoYesList");

			// Without a module, the label, list and help button are deactivated instead of bound
			// to a setting.
			if (launchManager.Module != null)
			{
				alwaysContinueList?.SetValueWithFlag<bool>(launchManager.Module.Settings.AlwaysLoadLastUser, new Button.ButtonCallback(b => OnToggle(b.GetBool(), out _)), false);
			}
			else
			{
				alwaysContinueLabel?.Deactivate();
				alwaysContinueList?.Deactivate();
				alwaysContinueHelp?.Deactivate();
			}

			alwaysContinueList?.GetWindow()?.ResetNavigationPosition();
			alwaysContinueList?.GetWindow()?.ShowMenuNode();

			if (DeviceDetector.IsHybridPhoneOrTablet())
			{
				ArrangeControlGroups();
			}
		}

		private void ArrangeControlGroups()
		{
			// Controls are grouped only on a phone in landscape, never on desktop, in portrait or
			// while a hybrid tablet is active.
			if (!DeviceDetector.IsHybridPhoneOrTablet())
			{
				return;
			}
			if (!displayProfile.IsLandscape())
			{
				return;
			}
			if (DeviceDetector.IsHybridTabletActive())
			{
				return;
			}

			List<Window.ControlGroupItem> groups = new List<Window.ControlGroupItem>();
			groups.Add(new Window.ControlGroupItem(alwaysContinueLabel, alwaysContinueList, alwaysContinueHelp));

			Window window = alwaysContinueList.Controller;
			if (window == null)
			{
				Log2.LogNoteH(null);
				return;
			}
			// Existing groups are cleared before the single label, list and help group is set; a
			// null controller is logged and leaves the groups as they were.
			window.ClearGroups();
			window.SetGroups(groups);
		}

		/// <summary>
		/// Handle click events. Return true if event was handled.
		/// </summary>
		public override bool HandleControlClick(Button button, Button.ButtonSnapshot snapshot)
		{
			if (button == alwaysContinueHelp)
			{
				ShowAlwaysStartMessage();
			}
			else if (lanButtons != null && lanButtons.Contains(button))
			{
				ApplyAndClose();
			}
			else
			{
				return false;
			}
			return true;
		}

		public void ShowAlwaysStartMessage()
		{
			Dialogs.ShowMessage(Localization.Get("Startup_AlwaysStartWithCurrentPlayer").Value, Localization.Get("Startup_AlwaysStartWithCurrentPlayerMessage").Value);
		}

		public void OnToggle(bool tag, out bool ocAllow)
		{
			ocAllow = true;
			launchManager.Module.Settings.AlwaysLoadLastUser = tag;
			launchManager.Module.Save(true);
		}

		public void ApplyAndClose()
		{
			// A missing callback, or one that returns false, shows the unavailable dialog; a true
			// result shows nothing here.
			if (lanCallback == null || !lanCallback())
			{
				Dialogs.ShowUnavailable();
			}
		}
	}
}
