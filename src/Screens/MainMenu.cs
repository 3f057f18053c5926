/*
 * Builds an eight-button info menu (tutorial, help, tips, credits, titles, links, logs, back) and
 * sends each button to its screen or dialog. The Titles button, kept in a field, blinks on each
 * OnRelease while the titles notice level in settings is 0; opening Titles sets that level to 15,
 * which ends the blinking. One ContactOptions instance is created on first need and shared by the
 * Titles page and GetAdBanner. How to Play and Tips & Tricks share one help state, told apart by
 * the tips mode set just before the switch.
 */
using Utilities;
using Game;
using App.Menus;

using App.Core;
using App.Widgets;
using App.Cameras;
using App.Boards;
namespace Screens  {
public class MainMenu : ButtonScreenBase {
	private Button titlesButton;
	private float titlesBlinkTime;
	private ContactOptions contactOptions;

	public MainMenu(HeartsGame game, GameScreen screen, ScreenId id) : base(game, screen, id) {
	}

	internal override int GetIndex() {
		// Matches the eight indices, 0 to 7, added in AcceptInput.
		return 8;
	}

	internal override bool AcceptInput(ButtonGrid nmChooser) {
		App.Menus.MainMenuScreen.AddMenuButton((DisplayProfile)Handle, nmChooser, 0, "Tutorial", new Button.ListSource2(Initialize), 0);
		App.Menus.MainMenuScreen.AddMenuButton((DisplayProfile)Handle, nmChooser, 1, "How to Play", new Button.ListSource2(TryLoad), 0);
		App.Menus.MainMenuScreen.AddMenuButton((DisplayProfile)Handle, nmChooser, 2, "Tips & Tricks", new Button.ListSource2(EnsureLoaded), 0);
		App.Menus.MainMenuScreen.AddMenuButton((DisplayProfile)Handle, nmChooser, 3, "Credits", new Button.ListSource2(Unload), 0);
		// Kept so OnRelease can animate it; OnRestart clears it.
		titlesButton = App.Menus.MainMenuScreen.AddMenuButton((DisplayProfile)Handle, nmChooser, 4, "Titles", new Button.ListSource2(GetPageModel), 0);
		App.Menus.MainMenuScreen.AddMenuButton((DisplayProfile)Handle, nmChooser, 5, "Links", new Button.ListSource2(ShowLinks), 0);
		App.Menus.MainMenuScreen.AddMenuButton((DisplayProfile)Handle, nmChooser, 6, "Logs", new Button.ListSource2(ShowLogs), 0);
		// The cast reaches the base Unload, while the Credits button uses this class's hiding
		// Unload.
		App.Menus.MainMenuScreen.AddBackButton((DisplayProfile)Handle, nmChooser, 7, new Button.ListSource2(((ButtonScreenBase)this).Unload), 0, "Back");
		return true;
	}

	internal override void OnRelease() {
		// Time advances at half of DeltaTime and wraps after 4, giving four phases. From 0 to 2
		// the button shows "Titles" with highlight alpha rising and then falling; from 2 to 4 it
		// shows the localized caption the same way. For example, t=1.25 gives alpha 2−1.25 = 0.75,
		// and t=3.5 gives 4−3.5 = 0.5.
		if (Context.GetGameState(true).Settings.TitlesNoticeLevel == 0 && titlesButton != null) {
			titlesBlinkTime += 0.5f * Handle.DeltaTime;
			if (titlesBlinkTime > 4f) {
				titlesBlinkTime = 0f;
			}
			if (titlesBlinkTime < 2f) {
				titlesButton.SetText("Titles");
				if (titlesBlinkTime < 1f) {
					titlesButton.SetHighlight(0f, 0f, 0f, titlesBlinkTime);
					return;
				}
				titlesButton.SetHighlight(0f, 0f, 0f, 2f - titlesBlinkTime);
				return;
			}
			// Each half of the cycle sets its own label, so the two labels alternate.
			titlesButton.SetCaption(Localization.GetTokenEntry("Main_OtherGames_New"));
			if (titlesBlinkTime < 3f) {
				titlesButton.SetHighlight(0f, 0f, 0f, titlesBlinkTime - 2f);
				return;
			}
			titlesButton.SetHighlight(0f, 0f, 0f, 4f - titlesBlinkTime);
		}
	}

	internal void f() => Initialize();

	internal new void Initialize() {
		// Starts the tutorial as a replay of a fixed resource.
		Context.GetStateMachine().GetReplayPlayer().Play(ResourcePaths.TutorialReplayPath);
	}

	internal new void TryLoad() {
		// How to Play uses tips mode false; EnsureLoaded sets true before the same HelpState.
		Context.GetStateMachine().GetHelpScreen().SetTipsMode(false);
		base.ChangeToNewState(GameScreen.HelpState, null);
	}

	internal new void EnsureLoaded() {
		Context.GetStateMachine().GetHelpScreen().SetTipsMode(true);
		base.ChangeToNewState(GameScreen.HelpState, null);
	}

	internal new void Unload() {
		CreditsScreen credits = Context.GetStateMachine().GetScreenFactory().GetCreditsScreen(false);
		// The logo is placed using the menu's button size and panel padding.
		credits.SetTexture(Context.GetStateMachine().GetTextures().GetMenuTextures().GetLogo(), App.Menus.MainMenuScreen.GetButtonSize((DisplayProfile)Handle), App.Menus.MainMenuScreen.GetPanelPadding((DisplayProfile)Handle));
		// The credits are cleared before the version credit is added on each visit.
		credits.ClearCredits();
		credits.AddVersionCredit(GameInfo.GetTitle(), GameInfo.GetVersionMajor());
		// These calls run on the credits screen in this order, before the switch to the Credits
		// state.
		credits.TryLoad();
		credits.EnsureLoaded();
		credits.Unload();
		credits.GetResources();
		credits.GetHost();
		credits.FindWindow(false);
		base.ChangeToNewState(ActionIds.Credits, null);
	}

	internal new void GetPageModel() {
		EnsureContactOptions();
		// Reset runs on every visit, reusing the single instance.
		contactOptions.Reset();
		MainMenuScreen otherGames = Context.GetStateMachine().GetOtherGamesScreen();
		Log2.LogCondition(otherGames != null, "No game ads CC.");
		otherGames.SetAppInfo(contactOptions);
		otherGames.EnablePaging();
		otherGames.SetNoteHidden(false);
		contactOptions.Load("http://www.cardstudio.example/hearts/iga/", "Hearts_MAC", Context.GetUser().GetName(true));
		// Setting 15 stops the blinking in OnRelease, which animates only at level 0.
		if (Context.GetGameState(true).Settings.TitlesNoticeLevel != 15) {
			Context.GetGameState(true).Settings.TitlesNoticeLevel = 15;
		}
		if (Context.GetGameState(true).Settings.TitlesPage == null) {
			// The holder is created once, starting at 0, and lives in settings, so every visit
			// passes the same holder.
			Context.GetGameState(true).Settings.TitlesPage = new Engine.IntHolder(0);
		}
		contactOptions.SetPageHolder(Context.GetGameState(true).Settings.TitlesPage);
		base.ChangeToNewState(GameScreen.AdsState, null);
	}

	private void EnsureContactOptions() {
		if (contactOptions != null) {
			return;
		}
		// Created lazily, once, then reused by every caller.
		contactOptions = new ContactOptions(Handle, ContactOptions.AppInfo.Hearts, false, RecommendLauncher.identifier);
	}

	/// <summary>
	/// The source of the online chat's canned texts (HeartsGame hands i().a to the chat).
	/// </summary>
	public MainMenu i() => this;

	/// <summary>
	/// The lines of the chat texts page of that name (Assets/Common/ChatTexts/Name.txt), or null.
	/// </summary>
	public string[] a(string name) {
		string path = DeviceDetector.AssetsFolder + "/Common/ChatTexts/" + name + ".txt";
		// Because of &&, FileStore.h is never called when the name has no text.
		return StringUtil.HasText(name) && FileStore.h(path, false) ? FileStore.E(path) : null;
	}

	public ContactOptions GetAdBanner() {
		EnsureContactOptions();
		return contactOptions;
	}

	private void ShowLinks() {
		// The order matters: LinksDialogCallback maps Button1 to the home page and Button2 to the
		// forums, and Cancel does nothing.
		ViewInfo.SetButtonTexts("Home Page", "Forums", "Cancel");
		ViewInfo.ShowChoice("Visit CardStudio.example", "Press a button to visit the official website for the game:", new WindowManager.DialogCallback(this.LinksDialogCallback));
	}

	private void ShowLogs() {
		base.ChangeToNewState(ActionIds.Logs, null);
	}

	internal override void OnRestart() {
		// Dropping the reference stops the blinking until AcceptInput stores a new button.
		titlesButton = null;
	}

	private void LinksDialogCallback(WindowManager.DialogResult nSource) {
		// Both links open an external browser on a site path; any other result does nothing.
		if (nSource == WindowManager.DialogResult.Button1) {
			BrowserHelper.Open((DisplayProfile)Handle, ViewInfo, null, "hearts", BrowserHelper.BrowserMode.Site, BrowserHelper.BrowserTarget.External);
			return;
		}
		if (nSource == WindowManager.DialogResult.Button2) {
			BrowserHelper.Open((DisplayProfile)Handle, ViewInfo, null, "hearts/forum", BrowserHelper.BrowserMode.Site, BrowserHelper.BrowserTarget.External);
		}
	}
}
}
