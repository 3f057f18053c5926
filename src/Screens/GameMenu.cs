/*
 * Builds the game menu's button list and sends each button to a game, tournament, trophy or replay
 * action. GetIndex counts the buttons that AcceptInput adds, so the two must change together.
 * Continue Game appears only while a Hearts game exists, and Continue Tournament only while the
 * saved tournament is valid. Starting over existing data goes through a confirmation dialog whose
 * callback acts only on Button1. Several methods are declared new, so calls made through a
 * ButtonScreenBase reference, such as the casts for Options and Back, reach the base members
 * instead.
 */
using System;

using Utilities;
using Game;
using App.Menus;

using App.Core;
using App.Widgets;
using App.Cameras;
using App.Boards;
namespace Screens  {
public class GameMenu : ButtonScreenBase  {
public GameMenu(HeartsGame game, GameScreen screen, ScreenId id) : base(game, screen, id) {
}
internal override void PrepareInput() {
}
internal override int GetIndex() {
	// Six buttons are fixed and up to two are optional. With no game and a valid tournament this
	// gives 0+0+1+1+1+4 = 7.
	return	0+
	(Context.GetHeartsGame().DoesGameExist(null, false, false) ? 1 : 0)+
	1+
	(GetTournament()?.IsValid(false) ?? false ? 1 : 0)+
	1+
	4;
}
internal override bool AcceptInput(ButtonGrid nmChooser) {
	// nIndex grows only when a button is added, so indices stay contiguous; with no game, New Game
	// takes index 0.
	int nIndex = 0;
	if (Context.GetHeartsGame().DoesGameExist(null, false, false)) {
		// this.Unload resolves to the hiding Unload below, which continues the saved game.
		App.Menus.MainMenuScreen.AddMenuButton((DisplayProfile)Handle, nmChooser, nIndex++, "Continue Game", new Button.ListSource2(this.Unload), 0);
	}
	App.Menus.MainMenuScreen.AddMenuButton((DisplayProfile)Handle, nmChooser, nIndex++, "New Game", new Button.ListSource2(this.NewRegularGame), 0);
	if (Context.GetSavedGameStore()?.IsValid(false) ?? false) {
		App.Menus.MainMenuScreen.AddMenuButton((DisplayProfile)Handle, nmChooser, nIndex++, "Continue Tournament", new Button.ListSource2(this.ContinueTournament), 0);
	}
	App.Menus.MainMenuScreen.AddMenuButton((DisplayProfile)Handle, nmChooser, nIndex++, "New Tournament", new Button.ListSource2(this.NewTutorialGame), 0);
	App.Menus.MainMenuScreen.AddMenuButton((DisplayProfile)Handle, nmChooser, nIndex++, "Trophies", new Button.ListSource2(this.ShowTrophies), 0);
	App.Menus.MainMenuScreen.AddMenuButton((DisplayProfile)Handle, nmChooser, nIndex++, "Replays", new Button.ListSource2(this.Replays), 0);
	// The cast selects ButtonScreenBase's EnsureLoaded and Unload, not the hiding versions in this
	// class.
	App.Menus.MainMenuScreen.AddMenuButton((DisplayProfile)Handle, nmChooser, nIndex++, "Options", new Button.ListSource2(((ButtonScreenBase)this).EnsureLoaded), 0);
	App.Menus.MainMenuScreen.AddBackButton((DisplayProfile)Handle, nmChooser, nIndex++, new Button.ListSource2(((ButtonScreenBase)this).Unload), 0, "Back");

	return true;
}
internal override void OnShown() {
}
internal override void OnLeave() {
}
internal override void OnRelease() {
}
internal override void OnGesture(InputEvent nEvent) {
}
private void NewRegularGame() {
	// Without an existing game it goes straight to TryLoad; otherwise the dialog decides.
	if (Context.GetHeartsGame().DoesGameExist(null, false, false)) {
		GUI().ShowConfirmation("NEW GAME", "This will end the current game. Continue?",
			new WindowManager.DialogCallback(this.NewGameDialogCallback));
	} else {
		TryLoad();
	}
}
/// <summary>
/// Deletes the game data; callers that change state right after pass false to skip Update.
/// </summary>
internal new void FindWindow(bool bShouldCallUpdate=true) {
	Context.GetHeartsGame().DeleteGameData(null, false);
	if (bShouldCallUpdate) {
		Update();
	}
}
internal new void TryLoad() {
	RealContinueRegularGame();
}
void RealContinueRegularGame() {
	// Deleting here means the new-game state always starts without game data, even when FindWindow
	// already deleted it.
	Context.GetHeartsGame().DeleteGameData(null, false);
	base.ChangeToNewState(GameScreen.NewGameState, null);
}
public void OnNewGameConfirmed(WindowManager.DialogResult nSource) {
	RealContinueRegularGame();
}
internal new void Unload() {
	ContinueSavedGame();
}
private void ContinueSavedGame() {
	// ResetGameState is handed to the queued quick-session transition as its after-callback.
	Context.GetStateMachine().GetMenuScreen().QueueTransition(GameContext.SessionType.Quick, true, null, new App.Menus.MainMenuScreen.AfterCallback(ResetGameState));
}
internal void ResetGameState() {
	Context.GetHelpOverlay().Close();
	Context.GetHeartsGame().Scores.Clear();
	Context.GetLayoutManager().Reset();
}
internal Tournament i() => GetTournament();
internal void A(bool update) => FindWindow(update);
/// <summary>
/// Rebuilds the buttons, so Continue Game goes once the game has ended.
/// </summary>
internal void j() => Update();
internal Tournament GetTournament() {
	return Context.GetSavedGameStore();
}
private void NewTutorialGame() {
	if (Context.GetSavedGameStore()?.IsValid(false) ?? false) {
		GUI().ShowConfirmation("NEW TOURANMENT", "This will end the current tournament.\n\nAre you sure you want to continue?",
			new WindowManager.DialogCallback(this.NewTutorialGameCallback));
	} else {
		StartTournament(true);
	}
}
/// <summary>
/// Serializes the current tournament, if any, before opening setup, whose completion callback
/// refreshes the screens.
/// </summary>
internal void StartTournament(bool bSerialize = true) {
	if (bSerialize) {
		GetTournament()?.Serialize();
	}
	TournamentSetupScreen setup = Context.GetStateMachine().GetTournamentMenus().GetSetupScreen();
	setup.SetCompletionCallback(new Action(OnTournamentSetupDone));
	setup.Open(true, default(float?), null);
}
internal void ContinueTournament() {
	// Comparing with != true treats a missing tournament the same as an invalid one.
	if (GetTournament()?.IsValid(false) != true) {
		Log2.LogStep("Tournament is not setup.");
		return;
	}
	base.ChangeToNewState(CabinetSession.ManageSessionMode, null);
}
internal void ShowTrophies() {
	// With no users store it logs and stays; otherwise the store is passed as the new state's
	// argument.
	if (Context.GetUsersStore() == null) {
		Log2.LogNoteR(null);
		return;
	}
	ChangeToNewState(ReplayViewer.Key, Context.GetUsersStore());
}
internal override void OnRestart() {
}
private void Replays() {
	// base selects ButtonScreenBase's FindWindow, not the one here that deletes game data.
	base.FindWindow(true);
}
private void NewGameDialogCallback(WindowManager.DialogResult nSource) {
	if (nSource != WindowManager.DialogResult.Button1) {
		return;
	}
	// false skips Update, since TryLoad deletes the data again and changes state anyway.
	FindWindow(false);
	TryLoad();
}
private void NewTutorialGameCallback(WindowManager.DialogResult nSource) {
	if (nSource != WindowManager.DialogResult.Button1) {
		return;
	}
	// Update runs after Close, so it sees the closed tournament before setup opens.
	GetTournament()?.Close();
	Update();
	StartTournament(true);
}
private void OnTournamentSetupDone() {
	base.GetScreens().Refresh();
	// OnRestart is empty in this class, so the refresh is the only effect here.
	OnRestart();
}
}
}
