/*
 * Lets the user block other players from chat or from sending invites, and unblock them, by
 * editing the BlockedPlayers list of the Options object passed in. The constructor copies the
 * candidate players, places the window next to an optional button, hooks up the add, remove, help
 * and close actions, and fills a three-column list. Adding a block is a chain of dialogs, each
 * continuing in the previous dialog's callback: in the lobby a question picks the block kind, then
 * the user selects a player not yet blocked for that kind, then a period. A static list of recent
 * chat blocks and unblocks, shared by every instance, stops a player being chat-blocked again
 * within SecsBeforeAllowedAgain seconds. Closing the window invokes the done callback.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Engine;
using Utilities;
using Game;
using App.Core;
using App.Menus;
using App.Widgets;

using Options = Game.MultiplayerSession2.Options;

namespace Account
{
	public class BlockedPlayersMenu
	{
		public delegate void BlockedPlayersClosedCallback ();

		/// <summary>
		/// Holds a name, user id and time stamp, and is used both for candidate players and for
		/// records in _recentChatBlocks.
		/// </summary>
		public class BlockedPlayerEntry
		{
			public string Name;
			public ushort UserId;
			public DateTime BlockedAt;

			/// <summary>
			/// A null source is logged and leaves the fields at their defaults: a null name, id 0
			/// and DateTime.MinValue.
			/// </summary>
			public BlockedPlayerEntry (BlockedPlayerEntry sourcePlayer)
			{
				if (sourcePlayer == null) {
					Log2.LogNoteD (null);
					return;
				}

				Name = sourcePlayer.Name;
				UserId = sourcePlayer.UserId;
				BlockedAt = sourcePlayer.BlockedAt;
			}

			public BlockedPlayerEntry (string userName, ushort userId)
			{
				Name = userName;
				UserId = userId;
				// Stored in UTC so the age check in OnPlayerSelected, which compares against
				// DateTime.UtcNow, is consistent.
				BlockedAt = DateTime.UtcNow;
			}

			/// <summary>
			/// Matches only when both the user id and the name agree. BlockedAt is ignored, so a
			/// fresh entry matches an older record of the same player.
			/// </summary>
			public bool MatchesEntry (BlockedPlayerEntry b)
			{
				if (b == null) {
					Log2.LogNoteD (null);
					return false;
				}

				if (b.UserId != UserId)
					return false;
				if (!StringUtil.AreEqual (b.Name, Name))
					return false;

				return true;
			}

			/// <summary>
			/// Same rule as MatchesEntry, but against an options record, comparing its UserName.
			/// </summary>
			public bool MatchesPlayer (Options.BlockedPlayer bp)
			{
				if (bp == null) {
					Log2.LogNoteD (null);
					return false;
				}

				if (bp.UserId != UserId)
					return false;
				if (!StringUtil.AreEqual (bp.UserName, Name))
					return false;

				return true;
			}
		}

		/// <summary>
		/// Entries in _recentChatBlocks older than this many seconds are pruned before each
		/// chat-block check. Any entry still present refuses a new chat block for that player.
		/// </summary>
		const double SecsBeforeAllowedAgain = 60.0;
		WindowManager _windowManager;
		BlockedPlayersScreen _menuScreen;
		Options _options;
		List<BlockedPlayerEntry> _blockablePlayers;
		bool _isLobby;
		NetworkMessages.ByteSettings _blockSettings;
		BlockedPlayersClosedCallback _doneDelegate;
		/// <summary>
		/// Static, so it outlives each menu and is shared by all of them. It stays null until the
		/// first chat block or unblock.
		/// </summary>
		static List<BlockedPlayerEntry> _recentChatBlocks;

		public BlockedPlayersMenu (WindowManager windowManager, Button scrCut, Options options,
			bool isLobby, NetworkMessages.ByteSettings blockSettings,
			List<BlockedPlayerEntry> blockablePlayers, BlockedPlayersClosedCallback doneDelegate)
		{
			// On this early return every field stays null, and the later handlers log and return
			// when they find _options missing.
			if (windowManager == null || options == null) {
				Log2.LogNoteD (null);
				return;
			}
			_windowManager = windowManager;
			_options = options;
			_isLobby = isLobby;
			_blockSettings = blockSettings;
			_doneDelegate = doneDelegate;

			_blockablePlayers = new List<BlockedPlayerEntry> ();
			if (blockablePlayers != null) {
				// Each entry is copied into a new list, so later changes to the caller's list or
				// its entries do not reach this menu.
				foreach (var bp in blockablePlayers)
					_blockablePlayers.Add (new BlockedPlayerEntry (bp));
			}

			_menuScreen = new BlockedPlayersScreen (_windowManager.GetScreenHost ());
			_menuScreen.OnHostReady (_windowManager);
			// The panel only builds the window: this menu gives its buttons their commands, which the
			// window refuses while the panel (whose OnCommand takes none) stands as its owner.
			_menuScreen.Window.SetOwner (null);
			_windowManager.GetWorkspaces ().SetTransition (null);
			_menuScreen.Window.ResetPosition ();
			_menuScreen.Window.ResetSize ();
			if (scrCut != null) {
				Dimension menuDim = _menuScreen.Window.GetDimension ();
				Dimension dimRef = scrCut.GetDimension ();
				// If the button's left edge is at or left of the window's center, the window is
				// pinned 5 units from the left; otherwise its right edge lines up with the
				// button's. The bottom sits 5 units above the button's top, plus the window's Y
				// offset, and Y is clamped at 0. Example: a button top of 400 with offset 0 gives
				// a bottom of 395.
				if (dimRef.X <= menuDim.CenterX)
					menuDim.X = 5.0f;
				else
					menuDim.Right = dimRef.Right;
				menuDim.Bottom = dimRef.Top - 5.0f + _menuScreen.Window.GetYOffset ();
				if (menuDim.Y < 0)
					menuDim.Y = 0;
				_menuScreen.Window.ScreenCut (menuDim, true);
			} else
				_menuScreen.Window.ScreenCut (true, true);
			_menuScreen.Window.Layout ();
			_menuScreen.Window.HelpAction (new Button.ContextHandler (OnHelp));
			_menuScreen.Window.ExitCancelAction (new Button.ContextHandler (OnClose));
			_menuScreen.PlayersCollection.SetBackHandler (new WindowWorkspace.BackHandler (OnExitAction));

			ChatSource playersList = _menuScreen.PlayersList;
			playersList.SetOptions (true, null, null, null, null, null, null);
			playersList.SetAppearance (null, null, null, null, null, null, null, null, null, null, null, null, null, null);
			playersList.SetColumnCount (3);
			playersList.SetColumnTitles (new string[] { "Player", "Chat", "Invites" });
			playersList.SetColumnWidths (new int[] { 40, 30, 30 });

			_menuScreen.AddButton.SetListSource (new Button.ListSource2 (OnNewPlayerAction));
			_menuScreen.RemoveButton.SetListSource (new Button.ListSource2 (OnRemoveAction));
			// Add is enabled only when there are candidates, and Remove only when blocks exist.
			_menuScreen.AddButton.SetEnabled (ListUtil.HasItems (_blockablePlayers));
			_menuScreen.RemoveButton.SetEnabled (ListUtil.HasItems (_options.BlockedPlayers));
			UpdateBlockedListsInMenu ();
		}

		/// <summary>
		/// Rebuilds the rows from BlockedPlayers in list order, with Yes/No for chat and invites.
		/// Row index therefore equals the index into BlockedPlayers, which OnRemoveAction relies
		/// on.
		/// </summary>
		void UpdateBlockedListsInMenu ()
		{
			if (_options == null) {
				Log2.LogNoteR (null);
				return;
			}
			if (_menuScreen?.PlayersList == null) {
				Log2.LogNoteH (null);
				return;
			}
			ChatSource playersList = _menuScreen.PlayersList;
			playersList.Clear ();
			List<Options.BlockedPlayer> blockedPlayers = _options.BlockedPlayers;
			if (ListUtil.IsNullOrEmpty (blockedPlayers))
				return;
			for (int i = 0; i < blockedPlayers.Count; i++) {
				Options.BlockedPlayer bp = blockedPlayers [i];
				playersList.AddRow (new string[] { bp.UserName, BoolFormatter.ToYesNo (bp.BlockChat),
					BoolFormatter.ToYesNo (bp.BlockInvites) }, true);
			}
		}

		void OnNewPlayerAction ()
		{
			if (_options == null) {
				Log2.LogNoteR (null);
				return;
			}
			// Only the lobby offers both kinds. MessageBoxOK maps the first button (Accept) to a
			// chat block and the second (Alternative) to an invite block. Outside the lobby a chat
			// block starts directly.
			if (_isLobby) {
				_windowManager.SetDialogButtonTexts ("Chat", "Invites", "Cancel");
				_windowManager.ShowQuestion ("Block Player",
					"Block a player from chatting or from sending invites?",
					new WindowManager.DialogCallback (MessageBoxOK));
				return;
			}
			AddChatBlock ();
		}

		void AddChatBlock ()
		{
			AddBlock (true);
		}

		void AddInviteBlock ()
		{
			AddBlock (false);
		}

		/// <summary>
		/// A candidate is skipped only if an existing record already blocks the same kind, so a
		/// player blocked for chat still appears when blocking invites.
		/// </summary>
		void AddBlock (bool isChatBlock)
		{
			List<BlockedPlayerEntry> players = new List<BlockedPlayerEntry> ();
			foreach (var bp in _blockablePlayers) {
				bool goingToBlock = false;
				if (ListUtil.HasItems (_options.BlockedPlayers)) {
					foreach (var bp1 in _options.BlockedPlayers) {
						if (bp1.Is (bp.Name, bp.UserId)) {
							if ((isChatBlock && bp1.BlockChat) ||
								(!isChatBlock && bp1.BlockInvites)) {
								goingToBlock = true;
								break;
							}
						}
					}
				}
				if (!goingToBlock)
					players.Add (new BlockedPlayerEntry (bp));
			}
			if (ListUtil.IsNullOrEmpty (players)) {
				_windowManager.ShowMessage ("All players are already blocked.");
				return;
			}
			// The selection dialog writes the chosen index into selIndex, and the callback reads
			// it to fetch the player. A null player makes OnPlayerSelected return.
			IntHolder selIndex = new IntHolder (0);
			_windowManager.ShowSelection ("Select a Player", null, players.Count, -3,
				200.0f, 200.0f, new WindowManager.DialogSelectHandler ((index, button) => players [index].Name),
				true, true, selIndex, null, null,
				new WindowManager.DialogCallback (result => OnPlayerSelected (result,
					ListUtil.GetAt (players, selIndex.GetValue (), true), isChatBlock)));
		}

		void OnPlayerSelected (WindowManager.DialogResult result, BlockedPlayerEntry player, bool isChatBlock)
		{
			if (player == null || result != WindowManager.DialogResult.Accept)
				return;
			// Defaults of 7 days for chat and 30 for invites apply when there are no settings.
			// With settings, MinFrame gives the chat cap and MaxFrame the invite cap.
			byte daysToBlockChat = 7;
			byte daysToBlockInvites = 30;
			byte? daysToBlock;
			if (isChatBlock)
				daysToBlock = _blockSettings != null ? _blockSettings.MinFrame : daysToBlockChat;
			else
				daysToBlock = _blockSettings != null ? _blockSettings.MaxFrame : daysToBlockInvites;
			// A missing or zero cap is logged and replaced by the default for the block kind.
			if (!daysToBlock.HasValue || daysToBlock <= 0) {
				Log2.LogStep ("Bad numDaysToBlock value: " + daysToBlock.ToString ());
				daysToBlock = isChatBlock ? daysToBlockChat : daysToBlockInvites;
			}

			// Stale entries are pruned first, so only blocks or unblocks within the last
			// SecsBeforeAllowedAgain seconds refuse the request.
			if (isChatBlock && _recentChatBlocks != null) {
				_recentChatBlocks.RemoveAll (bp => bp.BlockedAt <= DateTime.UtcNow.AddSeconds (-SecsBeforeAllowedAgain));
				if (_recentChatBlocks.Any (bp => bp.MatchesEntry (player))) {
					_windowManager.ShowMessage ("You need to wait some time before\nyou can block this player again.");
					return;
				}
			}

			string msg;
			if (isChatBlock)
				msg = "This will force '" + player.Name + "' to use the menus for\nchatting when you are present.";
			else
				msg = "This will stop '" + player.Name + "' from sending\nnetwork game requests to you.";
			WindowManager.DialogListItem metrics = _windowManager.GetListItemMetrics ();
			// The choices are 1 hour (value 0) and 1 day, then 7 days if the cap is at least 14,
			// then the cap itself if it is above 1. A cap of 30 gives 1 hour, 1 day, 7 days and 30
			// days. A cap of 7 gives 1 hour, 1 day and 7 days. A cap of 1 gives only the first
			// two.
			List<ValueTuple<string, int>> blockingTextsValues = new List<ValueTuple<string, int>> () {
				("Block for 1 hour", 0),
				("Block for 1 day", 1)
			};
			if (daysToBlock >= 14)
				blockingTextsValues.Add (("Block for 7 days", 7));
			if (daysToBlock > 1)
				blockingTextsValues.Add (($"Block for {daysToBlock} days", daysToBlock.Value));
			int numChoices = blockingTextsValues.Count;
			IntHolder selIndex = new IntHolder (0);
			// The dialog's height is the list row height times the number of choices, so every
			// choice shows.
			_windowManager.ShowSelection ("Block '" + player.Name + "'",
				msg, numChoices, numChoices, 300.0f, metrics.Height * numChoices,
				new WindowManager.DialogSelectHandler ((index, button) => blockingTextsValues [index].Item1),
				true, true, selIndex, null, null,
				new WindowManager.DialogCallback (r => OnBlockPeriodChosen (r, player, isChatBlock,
					blockingTextsValues, selIndex)));
		}

		void OnBlockPeriodChosen (WindowManager.DialogResult result, BlockedPlayerEntry player, bool isChatBlock,
			List<ValueTuple<string, int>> blockingTextsValues, IntHolder selIndex)
		{
			if (result != WindowManager.DialogResult.Accept)
				return;
			if (_options.BlockedPlayers == null)
				_options.BlockedPlayers = new List<Options.BlockedPlayer> ();
			Options.BlockedPlayer existingBlockedPlayer =
				_options.BlockedPlayers.Where (bp => bp.Is (player.Name, player.UserId)).FirstOrDefault ();

			BlockExpiry blockPeriod;
			// Index 0 means one hour. Any other index adds the Item2 day count of the chosen
			// entry.
			if (selIndex.GetValue () == 0)
				blockPeriod = BlockExpiry.Now ().AddHours (1);
			else
				blockPeriod = BlockExpiry.Now ().AddDays (blockingTextsValues [selIndex.GetValue ()].Item2);
			// A new record blocks only the chosen kind. Only a new chat block is logged in
			// _recentChatBlocks, replacing any older entry for the same player. For an existing
			// record the chosen flag is turned on with the new expiry, and the other kind is left
			// as it was.
			if (existingBlockedPlayer == null)
			{
				_options.BlockedPlayers.Add (new Options.BlockedPlayer (player.Name, player.UserId,
					isChatBlock, !isChatBlock, blockPeriod, null));
				if (isChatBlock) {
					if (_recentChatBlocks == null)
						_recentChatBlocks = new List<BlockedPlayerEntry> ();
					else
						_recentChatBlocks.RemoveAll (bp => bp.MatchesEntry (player));
					_recentChatBlocks.Add (new BlockedPlayerEntry (player.Name, player.UserId));
				}
			}
			else if (isChatBlock) {
				existingBlockedPlayer.BlockChat = true;
				existingBlockedPlayer.ChatBlockedUntilNew = blockPeriod;
			} else {
				existingBlockedPlayer.BlockInvites = true;
				existingBlockedPlayer.InvitesBlockedUntilNew = blockPeriod;
			}

			UpdateBlockedListsInMenu ();
		}

		/// <summary>
		/// Maps the selected row to the same index in BlockedPlayers. With a single row and no
		/// selection, that row is used.
		/// </summary>
		void OnRemoveAction ()
		{
			if (_options == null) {
				Log2.LogNoteR (null);
				return;
			}
			if (ListUtil.IsNullOrEmpty (_options.BlockedPlayers)) {
				Log2.LogNoteH (null);
				return;
			}
			ChatSource playersList = _menuScreen.PlayersList;
			if (playersList == null || playersList.GetCount () <= 0)
				return;
			int blockedPlayerIndex = playersList.GetSelectedIndex ();
			if (blockedPlayerIndex < 0 && playersList.GetCount () == 1)
				blockedPlayerIndex = 0;
			if (blockedPlayerIndex < 0) {
				_windowManager.ShowMessage ("Select a player to unblock.");
				return;
			}
			Options.BlockedPlayer blockedPlayer = ListUtil.GetAt (_options.BlockedPlayers, blockedPlayerIndex, true);
			if (blockedPlayer == null)
				return;

			_windowManager.ShowConfirmation (null, "Unblock player '" + blockedPlayer.UserName + "' ?",
				new WindowManager.DialogCallback (result => OnRemoveBlockedPlayerConfirmation (result, blockedPlayer)));
		}

		/// <summary>
		/// Removes every record that matches the player. The player is then logged in
		/// _recentChatBlocks, so a new chat block is refused for SecsBeforeAllowedAgain seconds
		/// after unblocking.
		/// </summary>
		void OnRemoveBlockedPlayerConfirmation (WindowManager.DialogResult result, Options.BlockedPlayer blockedPlayer)
		{
			if (result != WindowManager.DialogResult.Accept)
				return;
			_options.BlockedPlayers.RemoveAll (bp => bp.Is (blockedPlayer));
			if (_recentChatBlocks == null)
				_recentChatBlocks = new List<BlockedPlayerEntry> ();
			else
				_recentChatBlocks.RemoveAll (bp => bp.MatchesPlayer (blockedPlayer));
			_recentChatBlocks.Add (new BlockedPlayerEntry (blockedPlayer.UserName, blockedPlayer.UserId));
			UpdateBlockedListsInMenu ();
		}

		void OnHelpAction ()
		{
			_windowManager.ShowInfo ("Blocked Players",
				"Here you control which players have\nrestricted chat when you are present,\nand those that cannot send you\ninvites to join network games.");
		}

		/// <summary>
		/// Once this has run, _menuScreen is null, so later calls log and return without invoking
		/// the done callback again.
		/// </summary>
		void OnExitAction ()
		{
			if (_menuScreen == null || _windowManager == null) {
				Log2.LogNoteF (null);
				return;
			}
			// The workspace is closed by the collection's name and refreshed only while the window
			// manager runs; otherwise this is just logged and cleanup continues.
			if (_windowManager?.IsRunning () ?? false)
			{
				_windowManager.GetWorkspaces ().Close (_menuScreen.PlayersCollection?.Name);
				_windowManager.GetWorkspaces ().Refresh ();
			}
			else
				Log2.LogNoteE (null);
			_menuScreen.OnLoad ();
			_menuScreen = null;
			_doneDelegate?.Invoke ();
		}

		void OnHelp (Window sender)
		{
			OnHelpAction ();
		}

		void OnClose (Window sender)
		{
			OnExitAction ();
		}

		/// <summary>
		/// Cancel or any other result adds nothing.
		/// </summary>
		void MessageBoxOK (WindowManager.DialogResult optype)
		{
			if (optype == WindowManager.DialogResult.Accept)
				AddChatBlock ();
			else if (optype == WindowManager.DialogResult.Alternative)
				AddInviteBlock ();
		}
	}
}
