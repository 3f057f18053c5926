/*
 * Builds a catalog of thirteen tiered awards, fills it from the player's saved award file, and
 * recomputes award values from the recorded game statistics, counting A.I. and network games
 * separately. PopulateAwards drives setup: it adds every definition, loads the per-user file when
 * it exists, and registers UpdateAwardValues and, on qualifying devices, StartTransfer as catalog
 * handlers. UpdateAwardValues walks every game record to derive counts, best streaks, moon shots
 * and the span of play days. Transfer is a chain of dialogs, StartTransfer to ShowTransferChoice
 * to OnTransferChoice, that exports or imports the statistics through a Downloads file or app
 * storage depending on the device.
 */
namespace Game
{
	/// <summary>
	/// Awards.
	/// </summary>
	public class AchievementManager
	{
		/// <summary>
		/// Appended to the user key from game.GetUser().B() to name the per-user file under "Users"
		/// that PopulateAwards reads and ImportAwardsAsync passes to the catalog.
		/// </summary>
		public static readonly string AwardFileExtension = ".awd"; // Hearts Awards Data
		
		/// <summary>
		/// Taken from game.GetProgram() in the constructor; used to create the catalog and to build
		/// the user file path.
		/// </summary>
		private readonly App.Menus.HeartsForm program;
		private readonly HeartsGame game;
		/// <summary>
		/// Created once in the constructor and never replaced; every public method here works on
		/// this one instance.
		/// </summary>
		private readonly App.Cameras.AwardCatalog awards;
		
		#region CurTasks

		// "CNLS", NoLastStreak,  Complete and don't come last in a number of matches in a row.
		// "CWNS", WinStreak,     Complete and don't come last and win a number of matches in a row.
		// "CBUR", Burn,          Shoot the moon a number of times.
		// "CPLG", PlayGames,     Complete a number of matches.
		// "CDLG", DecentGames,   Don't come last across a number of matches.
		// "CWNG", WinGames,      Complete and don't come last and win a number of matches.
		// C=vs A.I.  O=vs Online

		/// <summary>
		/// Gets the award catalog.
		/// </summary>
		/// <returns></returns>
		public App.Cameras.AwardCatalog GetAwardsList()
		{
			// The condition is only logged when the catalog is missing; the field is returned
			// either way.
			Utilities.Log2.LogConditionCode(awards != null, Utilities.Log2.ErrorKind.DoesNotExist);
			return awards;
		}
		
		/// <summary>
		/// Each index constant equals the id of the matching entry in awardDefinitions, so
		/// awardDefinitions[OldTimer] is the "OTIM" entry.
		/// </summary>
		private const int AiGames = 0;
		private const int AiNotLast = 1;
		private const int AiWins = 2;
		private const int AiBurns = 3;
		private const int AiNotLastStreak = 4;
		private const int AiWinStreak = 5;
		private const int OnlineGames = 6;
		private const int OnlineNotLast = 7;
		private const int OnlineWins = 8;
		private const int OnlineBurns = 9;
		private const int OnlineNotLastStreak = 10;
		private const int OnlineWinStreak = 11;
		private const int OldTimer = 12;
		/// <summary>
		/// Equals the length of awardDefinitions; PopulateAwards loops exactly this many entries,
		/// so a new definition needs this raised too.
		/// </summary>
		private const int AwardCount = 13;
		
		/// <summary>
		/// Arguments are, in order, id, four-letter key, four ascending thresholds, group, order,
		/// title and description. Online entries carry in group the id of their A.I. counterpart
		/// (OPLG has 0, the id of CPLG), while A.I. entries and OTIM use -1. The %1 and bracketed
		/// pairs in descriptions are passed to the catalog unchanged.
		/// </summary>
		private readonly AwardDefinition[] awardDefinitions = new AwardDefinition[]
		{
			new AwardDefinition(0, "CPLG", 1, 10, 50, 250, -1, 0, "A.I. Experience", "Complete %1 [game|games] against the A.I."),
			new AwardDefinition(1, "CDLG", 1, 5, 25, 100, -1, 1, "A.I. Competitor", "Don't come last in %1 [game|games] against the A.I."),
			new AwardDefinition(2, "CWNG", 1, 3, 15, 50, -1, 2, "A.I. Master", "Win %1 [game|games] against the A.I."),
			new AwardDefinition(3, "CBUR", 1, 3, 10, 25, -1, 3, "A.I. Burner", "Shoot the moon %1 [time|times] when playing the A.I."),
			new AwardDefinition(4, "CNLS", 2, 5, 10, 25, -1, 4, "A.I. Streak", "Don't come last %1 [time|times] in a row against the A.I."),
			new AwardDefinition(5, "CWNS", 2, 3, 5, 10, -1, 5, "A.I. Winning Streak", "Win %1 [game|games] in a row against the A.I."),
			new AwardDefinition(6, "OPLG", 1, 10, 50, 250, 0, 6, "Online Experience", "Complete %1 network [game|games]"),
			new AwardDefinition(7, "ODLG", 1, 5, 25, 100, 1, 7, "Online Competitor", "Don't come last in %1 network [game|games]"),
			new AwardDefinition(8, "OWNG", 1, 3, 15, 50, 2, 8, "Online Master", "Win %1 network [game|games]"),
			new AwardDefinition(9, "OBUR", 1, 3, 10, 25, 3, 9, "Online Burner", "Shoot the moon %1 [time|times] in network games"),
			new AwardDefinition(10, "ONLS", 2, 5, 10, 25, 4, 10, "Online Streak", "Don't come last %1 times in a row in network [game|games]"),
			new AwardDefinition(11, "OWNS", 2, 3, 5, 10, 5, 11, "Online Winning Streak", "Win %1 network [game|games] in a row"),
			new AwardDefinition(12, "OTIM", 7, 30, 180, 365, -1, 12, "Old Timer", "Play the game over a time of %1 [day|days]."),
		};
		
		/// <summary>
		/// One catalog entry: key wraps the four-letter code in a ScreenId, thresholds holds the
		/// four tier values in constructor order, and minValue, maxValue and extra are fixed at 0,
		/// -1 and null for every definition and forwarded as they are by PopulateAwards.
		/// </summary>
		private class AwardDefinition
		{
			public int id;
			public App.Core.ScreenId key;
			public int[] thresholds;
			public int group;
			public int order;
			public string title;
			public string description;

			public int minValue;
			public int maxValue;
			public string extra;
			public AwardDefinition(int id, string key, int first, int second, int third, int fourth, int group, int order, string title, string description)
			{
				this.id = id;
				this.key = new App.Core.ScreenId(key);
				thresholds = new int[] { first, second, third, fourth };
				this.group = group;
				this.order = order;
				this.title = title;
				this.description = description;
				minValue = 0;
				maxValue = -1;
				extra = null;
			}
		}


		#endregion
		
		/// <summary>
		/// Initializes a new instance of the <see cref="Game.AchievementManager"/> class.
		/// </summary>
		/// <param name="game"></param>
		public AchievementManager(HeartsGame game)
		{
			this.game = game;
			// The check only logs; the next line reads from game, so callers must pass a non-null
			// game.
			Utilities.Log2.LogCondition(this.game != null, "No game.");
			
			program = this.game.GetProgram();
			// The catalog is tied to the program's secondary key and created in mode bWM; the
			// other arguments stay at null, true and no float value.
			awards = new App.Cameras.AwardCatalog(program, program.GetSecondaryKey(), null, true, default(float?), new App.Cameras.AwardCatalog.AwardsMode?(App.Cameras.AwardCatalog.AwardsMode.bWM));
		}
		
		/// <summary>
		/// Fills the award catalog.
		/// </summary>
		/// <returns></returns>
		public bool PopulateAwards()
		{
			// Call order here: e() before any entry is added, b() after all of them, settings
			// applied before the user file is read, and d() run once inside FinishAwards and again
			// at the end.
			awards.e();

			for (var index = 0; index < AwardCount; index++)
			{
				AwardDefinition definition = awardDefinitions[index];
				// A definition whose id does not match its array position is logged and skipped,
				// so the array order must follow the ids.
				if (definition.id != index) { Utilities.Log2.LogNoteH(null); continue; }
				// Each definition passes its four thresholds in ascending order plus its fixed
				// min, max and extra values, with title and description in the named slots.
				awards.A(definition.key, definition.thresholds[0], definition.thresholds[1], definition.thresholds[2], definition.thresholds[3], true, definition.minValue, definition.maxValue, definition.extra, null, definition.title, null, definition.description);
			}

			awards.b();
			ApplySettings();

			// Combines "Users" with the user key and ".awd"; ImportAwardsAsync builds the same
			// path.
			string userFile = program.A("Users", game.GetUser().B() + AwardFileExtension, true);
			// The load is skipped when no file exists, as for a player with no saved awards yet.
			if (App.Core.FileStore.h(userFile, false)) { awards.a(2.2f, userFile, true); }
			
			awards.A(new App.Cameras.AwardCatalog.AwardsUpdateHandler(UpdateAwardValues));
			FinishAwards();
			
			// CanTransferAwards returns true unconditionally, so the device test alone decides
			// whether StartTransfer is registered; on other devices only a log line is written.
			if (CanTransferAwards())
			{
				if (Utilities.DeviceDetector.IsNotHeadless() || Utilities.DeviceDetector.HasMouse() || Utilities.DeviceDetector.IsAndroid())
				{
					awards.A(new App.Cameras.AwardCatalog.AwardsTransferHandler(StartTransfer));
				}
				else
				{
					Utilities.Log2.LogStep("Awards transfer not implemented.");
				}
			}

			awards.d();
			// Returns true on every path.
			return true;
		}

		/// <summary>
		/// Applies the current game settings to the awards.
		/// </summary>
		public void ApplySettings()
		{
			// Hands one gameplay setting of the current game state to the catalog; PopulateAwards
			// calls this before reading the user file.
			awards.A(game.GetGameState(true).Gameplay.bpF);
		}

		/// <summary>
		/// Finishes the awards update.
		/// </summary>
		/// <returns></returns>
		public bool FinishAwards()
		{
			var result = awards.d();
			return result;
		}

		/// <summary>
		/// Short-named aliases that forward to FinishAwards and ApplySettings.
		/// </summary>
		public bool b() => FinishAwards();
		public void e() => ApplySettings();
		
		/// <summary>
		/// Saves the user's awards file (a new player's too) in the background.
		/// </summary>
		/// <returns></returns>
		public bool ImportAwardsAsync()
		{
			// Same path as in PopulateAwards but without its existence check; the catalog call
			// runs through TaskRunner.A<bool> and its bool is returned.
			string userFile = program.A("Users", game.GetUser().B() + AwardFileExtension, true);
			return Utilities.TaskRunner.A<bool>(() =>
			{
				return awards.A(2.2f, userFile, true);
			});
		}

		/// <summary>
		/// changed is set true before anything else, so even the early return for missing
		/// statistics reports a change. In each two-element array below, index 0 holds A.I. games
		/// and index 1 network games.
		/// </summary>
		private void UpdateAwardValues(out bool changed)
		{
			changed = true;

			App.Cameras.GameStatistics statistics = game.GetPlayMode();
			if (statistics == null) { Utilities.Log2.LogNoteH(null); return; }

			App.Cameras.GameStatistics.GameType previousType = statistics.GetGameType();
			// Records are read with the game type set to -1; the earlier type is restored
			// afterwards only when it was not negative.
			statistics.LoadGamesOfType((App.Cameras.GameStatistics.GameType)(-1));

			uint[] games = new uint[2]; // games
			uint[] wins = new uint[2]; // wins
			uint[] notLast = new uint[2]; // not last

			uint[] maxWinStreak = new uint[2]; // max winning streak
			uint[] maxNotLastStreak = new uint[2]; // max not last streak
			uint[] burns = new uint[2]; // burns
			
			// Running streaks, reset to 0 by a loss or a last place; the max arrays keep the best
			// value reached.
			uint[] winStreak = new uint[2]; // winning streaks
			uint[] notLastStreak = new uint[2]; // not last streaks
			
			App.Core.CalendarDate firstDate = default(App.Core.CalendarDate);
			App.Core.CalendarDate lastDate = default(App.Core.CalendarDate);

			var records = statistics.GetGames();
			
			for (var x = 0; x < records.Count; x++)
            {
				App.Cameras.GameStatistics.GameRecord record = records[x];

				int kind = -1; // 0 = vs A.I.,  1 = Online

				// Mode 0 counts as A.I. and the three multiplayer types as online; any other mode
				// leaves kind at -1, so that record adds to no counter but still widens the date
				// range below.
				switch ((sbyte)record.GameMode)
				{
					case 0:
						kind = 0;
						break;
					case (sbyte)App.Cameras.GameStatistics.GameType.MpNormalOld:
					case (sbyte)App.Cameras.GameStatistics.GameType.MpCasual:
					case (sbyte)App.Cameras.GameStatistics.GameType.MpCompetitive:
						kind = 1;
						break;
				}

				if (kind >= 0)
				{
					games[kind]++;

					// A positive standing counts as both a win and a not-last finish, 0 only as
					// not last, and a negative standing resets both streaks. Example: standings 1,
					// 0, -1, 1, 1 give games 5, wins 3, notLast 4, best win streak 2 and best
					// not-last streak 2.
					sbyte standing = statistics.GetPlayerStanding(record, record.UserPlayerIndex); // -1 if we came last
					
					if (standing > 0) // Game won
					{
						wins[kind]++;

						winStreak[kind]++;
						if (winStreak[kind] > maxWinStreak[kind]) { maxWinStreak[kind] = winStreak[kind]; }
					}
					else // Game lost, reset streak
					{
						winStreak[kind] = 0;
					}
					
					if (standing >= 0) // Game didn't come last
					{
						notLast[kind]++;

						notLastStreak[kind]++;
						if (notLastStreak[kind] > maxNotLastStreak[kind]) { maxNotLastStreak[kind] = notLastStreak[kind]; }
					}
					else // Came last, reset streak
					{
						notLastStreak[kind] = 0;
					}

					// Adds the bqI field of the user's own player entry for each counted record,
					// as the moon-shot total.
					burns[kind] += record.Players[record.UserPlayerIndex].bqI; // shoot the moon
				}

				// A Year of 0 marks that no date has been seen yet; the first record sets both
				// ends and later records only widen them.
				if (firstDate.Year == 0)
				{
					firstDate = record.Date; lastDate = record.Date;
				}
				else
				{
					if (record.Date < firstDate) { firstDate = record.Date; }
					if (record.Date > lastDate) { lastDate = record.Date; }
				}

			}

			if ((sbyte)previousType >= 0) { statistics.LoadGamesOfType(previousType); }

			uint days = 1;
			// days starts at 1 and grows once for each lastDate.B(-1) step taken until lastDate is
			// no longer after firstDate; with no records both dates stay default and days remains
			// 1.
			while (lastDate > firstDate) { lastDate = lastDate.B(-1); days++; } // Calculate days playing

			// count rises after each of the thirteen lookups whether or not the award was found,
			// so it always ends at 13.
			int count = 0;

			// Each value goes to the award found by its definition's key; a key the catalog does
			// not return is skipped without a log.
			var award = awards.A(awardDefinitions[0].key, true);
			if (award != null) { award.A(games[0]); } // games
			count++;
			
			award = awards.A(awardDefinitions[1].key, true);
			if (award != null) { award.A(notLast[0]); } // not last
			count++;
			
			award = awards.A(awardDefinitions[2].key, true);
			if (award != null) { award.A(wins[0]); } // wins
			count++;
			
			award = awards.A(awardDefinitions[4].key, true);
			if (award != null) { award.A(maxNotLastStreak[0]); } // not last streak
			count++;

			award = awards.A(awardDefinitions[5].key, true);
			if (award != null) { award.A(maxWinStreak[0]); } // win streak
			count++;

			award = awards.A(awardDefinitions[3].key, true);
			if (award != null) { award.A(burns[0]); } // burns
			count++;

// Multi-player

			award = awards.A(awardDefinitions[6].key, true);
			if (award != null) { award.A(games[1]); } // games
			count++;

			award = awards.A(awardDefinitions[7].key, true);
			if (award != null) { award.A(notLast[1]); } // not last
			count++;

			award = awards.A(awardDefinitions[8].key, true);
			if (award != null) { award.A(wins[1]); } // wins
			count++;

			// The named constants and the literal indices address the same array;
			// OnlineNotLastStreak is 10, the "ONLS" entry.
			award = awards.A(awardDefinitions[OnlineNotLastStreak].key, true);
			if (award != null) { award.A(maxNotLastStreak[1]); } // not last streak
			count++;

			award = awards.A(awardDefinitions[OnlineWinStreak].key, true);
			if (award != null) { award.A(maxWinStreak[1]); } // win streak
			count++;

// Burns

			award = awards.A(awardDefinitions[9].key, true);
			if (award != null) { award.A(burns[1]); } // burns
			count++;

			// Receives the day span computed above, which covers records of every mode, not only
			// counted ones.
			award = awards.A(awardDefinitions[OldTimer].key, true);
			if (award != null) { award.A(days); } // old timer
			count++;

			// Only logs when the thirteen updates do not match the catalog's c() value; nothing
			// else changes.
			if (count != awards.c()) { Utilities.Log2.LogStep(string.Format("Tasks not aligned ({0} not {1}).", count, awards.c())); }
		}

		/// <summary>
		/// Flushes the awards and returns true.
		/// </summary>
		/// <returns></returns>
		public bool FlushAwards()
		{
			// Returns true whatever F() does.
			awards.F(); return true;
		}

		/// <summary>
		/// Clears all cached Tasks.
		/// </summary>
		public void ResetAwards()
		{
			awards.f();
		}

		/// <summary>
		/// Unconditionally true; PopulateAwards consults this method, not SupportsTransfer, which
		/// returns false.
		/// </summary>
		internal static bool CanTransferAwards()
		{
			return true;
		}
		
		internal void StartTransfer()
		{
			// The same guards are repeated in ShowTransferChoice, which runs later as a dialog
			// callback.
			if (game == null || !game.HasUser() || awards == null) { Utilities.Log2.LogNoteR(null); return; }
			if (game.GetMenu() == null || !game.GetMenu().p() || game.GetMenu().aN()) { Utilities.Log2.LogNoteE(null); return; }

			// The callback ShowTransferChoice does not read the result it gets, so closing this
			// dialog always leads to the Export/Import question.
			game.GetMenu().A("Trasferring Awards, Trophies & Statistics",
				"You can transfer your awards, trophies and statistics between apps.\n" +
				"\n" +
				"First, on the app that has your data, you export your data.\n" +
				"\n" +
				"Then, in the app you want your data in, you import your data.",
				ShowTransferChoice);
		}

		private void ShowTransferChoice(App.Widgets.WindowManager.DialogResult result)
		{
			if (game == null || !game.HasUser() || awards == null) { Utilities.Log2.LogNoteR(null); return; }
			if (game.GetMenu() == null || !game.GetMenu().p() || game.GetMenu().aN()) { Utilities.Log2.LogNoteE(null); return; }
			
			// Labels are set before the question is shown; OnTransferChoice treats BSO as Export
			// and BSP as Import, and any other result, such as Cancel, does nothing beyond the
			// working message.
			game.GetMenu().a("Export", "Import", "Cancel");
			game.GetMenu().C(null, "Export your current data or\n" + "import previously exported data?\n", OnTransferChoice);
		}
		
		private void OnTransferChoice(App.Widgets.WindowManager.DialogResult choice)
		{
			App.Cameras.GameStatistics statistics = game.GetPlayMode();
			string userKey = game.GetUser().B();
			string fileDescription = "";
			string message = "";

			string dataFile = null;
			string awardsFile = null;
			string storagePath = null;
			string legacyStoragePath = null;
			game.GetMenu().c(null, "Working...");

			// Devices where IsNotHeadless is true use two fixed files in the Downloads folder; the
			// others use named storage slots, the second read only as a fallback on import.
			if (Utilities.DeviceDetector.IsNotHeadless())
			{
				dataFile = Utilities.SystemPaths.GetDownloadsFolder(true) + "/HeartsData.dat";
				awardsFile = Utilities.SystemPaths.GetDownloadsFolder(true) + "/HeartsAwards.dat";
				fileDescription = "file named \"HeartsData.Dat\" in your Downloads folder";
			}
			else
			{
				storagePath = "HA_PATH_3";
				legacyStoragePath = "HA_PATH";
			}

			// Export needs at least one recorded game of any type; each exit restores the earlier
			// type when it was not negative.
			if (choice == App.Widgets.WindowManager.DialogResult.BSO) // Export
			{
				App.Cameras.GameStatistics.GameType previousType = statistics.GetGameType();
				statistics.LoadGamesOfType((App.Cameras.GameStatistics.GameType)(-1));
				if (statistics.GameCount() == 0)
				{
					game.GetMenu().C("There is no data to export.");
					if ((sbyte)previousType >= 0) { statistics.LoadGamesOfType(previousType); }
					return;
				}

				bool exported = false;
				// Both files go through FileStore.g first and only the data file is written, by
				// TrySaveGames with the user key. Otherwise mouse or Android devices serialize the
				// games and store the bytes; any other device leaves exported false and gets the
				// failure message.
				if (Utilities.DeviceDetector.IsNotHeadless())
				{
					App.Core.FileStore.g(dataFile, true);
					App.Core.FileStore.g(awardsFile, true);

					var saved = statistics.TrySaveGames(dataFile, userKey);
					
					if (saved) { message = "Your data has been saved to a\n" + fileDescription + "."; game.GetMenu().C(message); exported = true; }
				}
				else if (Utilities.DeviceDetector.HasMouse() || Utilities.DeviceDetector.IsAndroid())
				{
					byte[] data = statistics.SerializeGames(userKey);
					if (data != null)
					{
						var stored = Utilities.SaveStorage.Save("HRTS_AWARDS_ENC", new Utilities.SaveStorage.StorageOptions(storagePath, "HA_KEY", false, false, false, true), data);
						if (stored) { game.GetMenu().C("Your data has been exported successfully."); exported = true; }
					}
				}
				
				if (!exported) { game.GetMenu().b(null, "Could not export your data."); }
				if ((sbyte)previousType >= 0) { statistics.LoadGamesOfType(previousType); }
			}
			else if (choice == App.Widgets.WindowManager.DialogResult.BSP) // Import
			{
				bool found = false;

				App.Cameras.GameStatistics.StatsFormat format = 0;
				byte[] data = null;

				// The data file is checked first and read as Version3; the awards file is the
				// fallback and read as Version2.
				if (Utilities.DeviceDetector.IsNotHeadless())
				{
					if (App.Core.FileStore.h(dataFile, false))
					{
						found = true;
						format = App.Cameras.GameStatistics.StatsFormat.Version3;
					}
					else if (App.Core.FileStore.h(awardsFile, false))
					{
						found = true;
						format = App.Cameras.GameStatistics.StatsFormat.Version2;
					}
				}

				// This test is independent of the file test above, so on a mouse or Android device
				// a storage hit also sets found and format, with the current slot taking
				// precedence over the older one.
				if (Utilities.DeviceDetector.HasMouse() || Utilities.DeviceDetector.IsAndroid())
				{
					data = Utilities.SaveStorage.Load("HRTS_AWARDS_ENC", new Utilities.SaveStorage.StorageOptions(storagePath, "HA_KEY", false, false, false, true), true);

					if (data != null)
					{
						found = true;
						format = App.Cameras.GameStatistics.StatsFormat.Version3;
					}
					else
					{
						data = Utilities.SaveStorage.Load("HRTS_AWARDS_ENC", new Utilities.SaveStorage.StorageOptions(legacyStoragePath, "HA_KEY", false, false, false, true), true);
						if (data != null)
						{
							found = true;
							format = App.Cameras.GameStatistics.StatsFormat.Version2;
						}
					}
				}

				if (found)
				{
					// Only BSO continues. The first LoadGames call reads the owner with its flags
					// off; the import proceeds only if the owner check against the current user
					// key passes, then the second call loads with flags on, TrySaveGames(null,
					// null) saves and FinishAwards runs. A failed load or save shows the problem
					// message.
					game.GetMenu().B("WARNING!", "This will overwrite all Awards, Trophies and Statistics you have in this game.\n" + "\n" + "This action cannot be undone.\n" + "\n" + "Continue?\n",
						delegate (App.Widgets.WindowManager.DialogResult confirm)
						{
							if (confirm != App.Widgets.WindowManager.DialogResult.BSO) { return; }

							App.Cameras.GameStatistics.GameType currentType = statistics.GetGameType();

							// On devices without the Downloads files both file variables are null
							// and the loaded data bytes are passed instead.
							string file = (format == App.Cameras.GameStatistics.StatsFormat.Version3 ? dataFile : awardsFile);

							string owner;
							statistics.LoadGames(format, ((App.Cameras.GameStatistics.GameType)(-1)), out owner, false, file, data, false, false);

							if (Utilities.StringUtil.A(owner, userKey))
							{
								bool failed = false;

								statistics.LoadGamesOfType((App.Cameras.GameStatistics.GameType)(-1));

								string loadedOwner;
								if (!statistics.LoadGames(format, ((App.Cameras.GameStatistics.GameType)(-1)), out loadedOwner, true, file, data, true, true)) { failed = true; }

								if (!statistics.TrySaveGames(null, null)) { failed = true; }

								FinishAwards();

								if (failed) { game.GetMenu().b(null, "There was a problem importing your data."); }
								else   { game.GetMenu().B(null, "Your data has been imported."); }
							}
							else
							{
								game.GetMenu().b(null, "This data is not for your user.");
							}

							// Unlike the export path, the type is restored here even when it is
							// negative.
							statistics.LoadGamesOfType(currentType);
						});

					// The import itself happens only inside the confirmation callback.
					return;
				}
				else
				{
					// The not-found message names the Downloads file only on devices that looked
					// for it.
					if (Utilities.DeviceDetector.IsNotHeadless())
					{
						message = "A " + fileDescription + " was not found.\n" + "\n" + "Place the previously exported file there and try again.";
						game.GetMenu().C(message);
					}
					else
					{
						game.GetMenu().C("No data was found to import.");
					}
				}
			}
			
		}

		/// <summary>
		/// Gets whether awards can be transferred by this app.
		/// </summary>
		/// <returns></returns>
		public bool SupportsTransfer()
		{
			// Returns false on every call.
			return false;
		}
	}
}
