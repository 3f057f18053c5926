/*
 * Runs the server side of a Hearts-style trick-taking game. Each seat's hands, piles, pass
 * choices, trick history and scores live in one GameVariables struct, which every method reaches
 * by ref through GetVars. The host calls SetupVars, then SetPlayer for each seat, then
 * StartNewGame, which rotates the dealer, sets pass targets and shuffles. The host then calls
 * UpdateGameState repeatedly. It moves MainState from Dealing through Passing, Playing and Scoring
 * as HandleIncomingMessage records client actions, and ResolveTrick, EndHand and ScoreHand close
 * tricks and hands. A position count taken on each update detects stalls, and Unfreeze then
 * resends what the lagging seat needs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Account;
using App.Cameras;
using App.Core;
using App.Menus;
using CardsCore;
using Utilities;

namespace Game
{
	/// <summary>
	/// Client input enters through HandleIncomingMessage, whose handlers check the seat, the
	/// MainState and the round or turn before touching the shared variables. Every outgoing packet
	/// in this class leaves through sendHandler.
	/// </summary>
	public class ServerGame
	{
		#region Variables Unsaved

		/// <summary>
		/// Created in the constructor with form.A as its sink. The null-guard paths in the
		/// accessors below call it, so it must exist before any of them run.
		/// </summary>
		private Logger2 log = null;
		private HeartsForm form = null;
		/// <summary>
		/// Float game version from the host. SetupVars stores it in the header as an integer in
		/// thousandths.
		/// </summary>
		private float gameVersion = 0f;

		/// <summary>
		/// The shared game state. It is created once in the constructor and never replaced as an
		/// object in this class, so the ref that GetVars returns always points into the same
		/// context.
		/// </summary>
		private GameTypes.GameContext game = null;
		private GameOptions options = null;

		/// <summary>
		/// The host's own seat, -1 until SetupVars runs. SetPlayer gives this seat the Empty kind
		/// whatever its other arguments say.
		/// </summary>
		private sbyte localPlayerNum = -1;
		/// <summary>
		/// Stall window in seconds of form.Time. When the position count has not changed for this
		/// long, UpdateGameState calls Unfreeze and re-arms the window.
		/// </summary>
		private double freezeSeconds = 15.0;		// Seconds.
		/// <summary>
		/// One send time per seat, sized to match the five-entry player arrays. Every send stamps
		/// form.Time, and full resends zero the entry first.
		/// </summary>
		private double[] lastSendTimes = new double[5];
		/// <summary>
		/// form.Time of the last sync actually sent, 0 if none has been sent yet. RequestSync
		/// refuses a new sync within seven seconds of it.
		/// </summary>
		private double lastSyncTime = 0.0;		// Last time synced.
		/// <summary>
		/// form.Time at which an unchanged position count is treated as a stall.
		/// </summary>
		private double nextUnfreezeTime = 0.0;		// Time of new position count.
		/// <summary>
		/// Set by RequestSync and consumed at the start of the next UpdateGameState, so several
		/// sync requests made before that call collapse into a single resend.
		/// </summary>
		private bool syncPending = false;
		/// <summary>
		/// Position count seen on the previous update. A different value means progress and resets
		/// the stall window.
		/// </summary>
		private uint lastPosCount = 0;
		/// <summary>
		/// Two slots passed by ref to log.a together with a 1.0 interval. Slot 0 is used for the
		/// dealing wait message, and slot 1 is shared by all the other wait messages.
		/// </summary>
		private System.DateTime?[] lastLogTimes = new DateTime?[2];

		private sbyte debugLevel = 0;
		/// <summary>
		/// logLevel gates LogMessage and most diagnostic output. itKey, together with logLevel or
		/// setupOut, gates the hand and trick trace. passUnfreeze gates the unfreeze trace.
		/// </summary>
		private sbyte logLevel = 0;
		private sbyte setupOut = 0;
		private sbyte evLevel = 0;
		private sbyte itKey = 0;
		private sbyte passUnfreeze = 0;

		/// <summary>
		/// Callbacks supplied by the host. setPlayerHandler fills in Primary seats in SetPlayer,
		/// and dealtHandler runs after a new hand has been shuffled and sent. sendHandler delivers
		/// every packet, gameOverHandler runs when ScoreHand ends the game, and computerHandler
		/// completes ConvertToComputerPlayer.
		/// </summary>
		private SetPlayerHandler setPlayerHandler = null;
		private DealtHandler dealtHandler = null;
		private SendHandler sendHandler = null;
		private GameOverHandler gameOverHandler = null;
		private ComputerHandler computerHandler = null;

		private const double LogInterval = 1.0;
		private const double FreezeSeconds = 15.0;
		/// <summary>
		/// These are the same numbers UpdateGameState assigns as literal bases for the position
		/// count: Dealing 100, Passing 200, Playing 300, Scoring 400, RoundOver 600,
		/// WaitingForShoot 700 and Replaying 900. Unfreeze decodes the stage from the range the
		/// count falls in.
		/// </summary>
		private const int PosUnset = 0;
		private const int PosDealing = 100;
		private const int PosPassing = 200;
		private const int PosReadyToPlay = 300;
		private const int PosPlaying = 400;
		private const int PosNextHand = 600;
		private const int PosGameOver = 700;
		private const int PosGameEnding = 800;
		private const int PosGameQuit = 900;

		#endregion
		#region Functions 1

		// ---------------------------------------------------------
		public GameTypes.GameContext GetServerState()
		{
			// Returns the live context object itself, so callers see, and can change, the same
			// state this class uses.
			return game;
		}
		public ref GameTypes.GameVariables GetVars()
		{
			// Returns a ref into game.Variables. Every method here works through this ref, or
			// through a ref local taken from it, so writes update the shared state in place rather
			// than a struct copy.
			return ref game.Variables;
		}
		// ---------------------------------------------------------
		public void UpdateVars(in GameTypes.GameVariables vars)
		{
			// Logs and does nothing when no context exists yet.
			if(game == null)
				{ log.S(); return; }

			game.LoadVariables(in vars);

			return;
		}
		// ---------------------------------------------------------
		public bool AreVarsValid()
		{
			// The null-conditional makes a missing context read as false; otherwise the answer is
			// IsSetUp(false).
			if(game?.Variables.IsSetUp(false) == true)
				{ return true; }
			return false;
		}
		// ---------------------------------------------------------

		#endregion
		#region Functions 2

		// ---------------------------------------------------------
		public ServerGame(HeartsForm hostForm, float version, GameOptions gameOptions,
			SetPlayerHandler setPlayer, DealtHandler dealt, SendHandler send,
			GameOverHandler gameOver, ComputerHandler computer,
			sbyte DebugLevel=0, sbyte LogLevel=0, sbyte SetupOut=0, sbyte Ev=0,
			sbyte ItKey=0, sbyte PassUnfreeze=0)
		{
			form = hostForm;
			gameVersion = version;
			options = gameOptions;

			setPlayerHandler = setPlayer;
			dealtHandler = dealt;
			sendHandler = send;
			gameOverHandler = gameOver;
			computerHandler = computer;

			debugLevel = DebugLevel;
			logLevel = LogLevel;
			setupOut = SetupOut;
			evLevel = Ev;
			itKey = ItKey;
			passUnfreeze = PassUnfreeze;

			// The logger must be built before the LogMessage call at the end of the constructor.
			// The host form must be non-null, because its A member is used as the log sink.
			log = new Logger2("S", new Logger2.LogSink(form.A), "Server::", 0, false);

			// A fresh context labelled "Server". SetupVars later initializes its variables before
			// a game can start.
			game = new GameTypes.GameContext("Server");

			//---------------------------

			for(sbyte p = 0; p < 5; p++)
				{
					// All five slots are cleared, not just the seated players, because the player
					// arrays always hold five entries and the seat count is not known until
					// SetupVars runs.
					GetVars().Players[p].Kind = GameTypes.SlotKind.Unknown;
					GetVars().Players[p].PreviousKind = GameTypes.SlotKind.Unknown;
				}

			// Restates the field initializers so the stall detector starts clean: no send times,
			// position count 0, and the default freeze window.
			localPlayerNum = -1;

			for(int i = 0; i < 5; i++)
				{ lastSendTimes[i] = 0.0; }
			lastPosCount = 0;
			nextUnfreezeTime = 0.0;
			freezeSeconds = FreezeSeconds;
			syncPending = false;
			lastSyncTime = 0.0;

			LogMessage("Created", 2);

			return;
		}
		// ---------------------------------------------------------
		public void SetDebugLevels(sbyte? _DebugLevel=null, sbyte? LogLevel=null,
			sbyte? SetupOut=null, sbyte? Ev=null, sbyte? PassUnfreeze=null)
		{
			// Each non-null argument sets one field, and null leaves that field unchanged. The
			// mapping is _DebugLevel to logLevel, LogLevel to setupOut, SetupOut to evLevel, Ev to
			// itKey, and PassUnfreeze to passUnfreeze.
			if(_DebugLevel != null)
				{ logLevel = (sbyte) _DebugLevel; }
			if(LogLevel != null)
				{ setupOut = (sbyte) LogLevel; }
			if(SetupOut != null)
				{ evLevel = (sbyte) SetupOut; }
			if(Ev != null)
				{ itKey = (sbyte) Ev; }
			if(PassUnfreeze != null)
				{ passUnfreeze = (sbyte) PassUnfreeze; }

			return;
		}
		// ---------------------------------------------------------
		public bool SetupVars(sbyte g, sbyte n, sbyte l)
		{
			// Must run before SetPlayer and StartNewGame. It wipes the variables with Initialize,
			// clears every seat's kind, and sets Setup to 1, the flag those methods require. g, n
			// and l end up as GameType, NumPlayers and LocalPlayerNum. n is not range-checked
			// here, but StartNewGame later rejects anything outside 1 to 4.
			LogMessage($"Setup> gt: {g}, np: {n}, lpn: {l}.", 1);

			ref GameTypes.GameVariables v = ref GetVars();

			localPlayerNum = l;

			v.Initialize();

			for(sbyte p = 0; p < 5; p++)
				{
					v.Players[p].Kind = GameTypes.SlotKind.Unknown;
					v.Players[p].PreviousKind = GameTypes.SlotKind.Unknown;
				}

			v.Setup = 1;

			// Stored in thousandths as an integer, so version 1.25 becomes 1250; the cast
			// truncates any further digits.
			v.Header.GameVersion = (int) (gameVersion*1000F);
			v.Header.NetworkVersion = 3000;
			v.Header.GameStartTimeUtc = BlockExpiry.d();
			v.Header.GameType = g;
			v.Header.LocalPlayerNum = l;

			v.NumPlayers = n;

			return true;
		}
		// ---------------------------------------------------------
		public ReplayController GetClientNotifier()
		{
			// Returns game.Sink, or null when no notifier is attached. Callers use ?. on the
			// result, so replay updates are simply skipped in that case.
			if(game == null)
				{ log.S(); return null; }
			if(game.Sink == null)
				{ log.M(); return null; }

			return game.Sink;
		}
		// ---------------------------------------------------------
		public bool IsClientNotifierReady()
		{
			if(game == null)
				{ log.S(); return false; }
			if(game.Sink == null)
				{ log.M(); return false; }

			var cz = GetClientNotifier();
			if(cz == null)
				{ return false; }

			// The result is cz.IsViewingReplay(), so this is true only while that notifier reports
			// it is viewing a replay.
			return cz.IsViewingReplay();
		}
		// -----------------------------------------------
		public bool SetPlayer(sbyte i, bool local, string n0, ushort id,
			sbyte typ, sbyte from, string filename = null)
		{
			// Requires SetupVars first and a seat below NumPlayers. from selects the mode. 0 is a
			// fresh setup that resets the slot and records PreviousKind. Any other value updates a
			// seat that is expected to be set up already, and 2 also changes how Wins is chosen
			// below.
			if(GetVars().Setup != 1)
				{ log.i("Vars are not setup."); return false; }
			if(i < 0 || i >= GetVars().NumPlayers)
				{ log.i($"Bad player num {i} ({GetVars().NumPlayers})."); return false; }

			ref GameTypes.PlayerState pi = ref GetVars().Players[i];

			if(from == 0 && pi.Kind != GameTypes.SlotKind.Unknown)
				{ log.i($"Warning: Player {i} was already setup (t:{pi.Kind})."); }
			if(from != 0 && pi.Kind == GameTypes.SlotKind.Unknown)
				{ log.i($"Warning: Player {i} was not setup."); }
			if(from == 0)
				{ GetVars().Players[i].Reset(); }

			// The seat kind is decided by position and the local flag, not by typ. The host seat
			// is Empty, other seats with local true are Secondary, and the rest are Primary, which
			// is the kind ConvertToComputerPlayer gives to computer seats.
			if(i == localPlayerNum)
				{ pi.Kind = GameTypes.SlotKind.Empty; }
			else if(local)
				{ pi.Kind = GameTypes.SlotKind.Secondary; }
			else
				{ pi.Kind = GameTypes.SlotKind.Primary; }
			// PreviousKind is captured only on a fresh setup. Rank, set next from typ, is later
			// cast to the shuffle method whenever this seat deals.
			if(from == 0)
				{ pi.PreviousKind = pi.Kind; }

			//--------

			pi.Rank = typ;

			//--------

			if(pi.Kind == GameTypes.SlotKind.Primary)
				{
					// In mode 2, a Primary seat takes the smallest Wins value from 0 to 5 not
					// already held by another Primary seat. For example, if other seats hold 0 and
					// 2, this seat gets 1. If all six values are taken it stays 0, and values
					// outside 0 to 5 on other seats are ignored.
					if(from == 2)
						{
							sbyte z = 0;
							var va = new bool[6];
							for(sbyte x = 0; x < 6; x++)
								{ va[x] = false; }
							for(sbyte x = 0; x < GetVars().NumPlayers; x++)
								{
									if(x == i || GetVars().Players[x].Kind != GameTypes.SlotKind.Primary)
										{ continue; }
									if(GetVars().Players[x].Wins < 0 || GetVars().Players[x].Wins
												>= 6)
										{ continue; }
									va[GetVars().Players[x].Wins] = true;
								}
							for(sbyte x = 0; x < 6; x++)
								{
									if(va[x])
										{ continue; }
									z = x;
									break;
								}
							pi.Wins = z;
						}
					else if(filename == null)
						{
							// Without a file, Wins counts the Primary seats before this one, so
							// with Primary seats 0 and 2, a Primary seat 3 gets 2. With a file,
							// Wins is -1, as it is for non-Primary seats.
							sbyte z = 0;
							for(sbyte x = 0; x < i; x++)
								{ if(GetVars().Players[x].Kind == GameTypes.SlotKind.Primary){ z++; } }
							pi.Wins = z;
						}
					else
						{ pi.Wins = -1; }
				}	
			else
				{ pi.Wins = -1; }

			// The name from n0 is applied only when it passes StringUtil.a. Empty and Secondary
			// seats fall back to default names below when it fails StringUtil.A.
			if(n0 != null && StringUtil.a(n0))
				{ pi.SetName(n0); }

			pi.Id = id;

			// The host seat gets Losses 1, which the log line below shows as AIL.
			if(pi.Kind == GameTypes.SlotKind.Empty)
				{
					if(n0 == null || StringUtil.A(n0))
						{ log.i("Name should be set."); pi.SetName("You"); }
					pi.Losses = 1;
				}
			else if(pi.Kind == GameTypes.SlotKind.Primary)
				{
					// The host callback supplies the name, Losses and Ties, and may update Details
					// by ref. If it returns false, the seat keeps whatever name was set above.
					if(setPlayerHandler(i, filename, game, out string nm, out sbyte ai, out sbyte joy, ref pi.Details) == true)
						{
							pi.SetName(nm);
							pi.Losses = ai;
							pi.Ties = joy;
						}
				}
			else if(pi.Kind == GameTypes.SlotKind.Secondary)
				{
					if(n0 == null || StringUtil.A(n0))
						{ log.i("Name should be set."); pi.SetName("Opponent"); }
				}
			else
				{
					log.i($"Bad player type {pi.Kind} for player {i}.");
					return false;
				}
				
			LogMessage($"Player {i}>  Name: [{pi.GetName()}]  Type: {pi.Kind}"
				+ $"  AIL: {pi.Losses}  CPI: {pi.Wins}.", 1);

			return true;
		}
		// -----------------------------------------------
		public sbyte? LookupPlayerNumber(ushort id, string n0)
		{
			// Returns null without searching for id 0, a null name, a name failing StringUtil.A,
			// or variables that are not yet valid. Otherwise it returns the seat found by
			// FindPlayer.
			if(id == 0 || n0 == null || StringUtil.A(n0))
				{ log.L(); return null; }

			if(AreVarsValid() != true)
				{ log.S(); return null; }

			ref GameTypes.GameVariables v = ref GetVars();

			return v.FindPlayer(id, n0);
		}
		// ---------------------------------------------------------
		public bool ConvertToComputerPlayer(sbyte i)
		{
			// Only a Secondary seat can be converted. The kind is switched before the state
			// handling, so the callback and the resend below already see a Primary seat.
			if(GetVars().Setup != 1)
				{ log.i("Vars are not setup."); return false; }
			if(i < 0 || i >= GetVars().NumPlayers)
				{ log.i($"Bad player num {i} ({GetVars().NumPlayers})."); return false; }

			ref GameTypes.PlayerState pi = ref GetVars().Players[i];

			if(pi.Kind != GameTypes.SlotKind.Secondary)
				{ log.i($"Player {i} has type {pi.Kind}."); return false; }

			pi.Kind = GameTypes.SlotKind.Primary;

			// During Passing, every seat's pass pile goes back to its hand and PassedCount is
			// zeroed, so all seats pass again. During Scoring or WaitingForShoot, play simply
			// continues.
			if(GetVars().MainState != GameTypes.MainState.Dealing)
				{
					if(GetVars().MainState == GameTypes.MainState.Passing)
						{ ReturnPassCards(ref GetVars()); }	// Pass cards again.
					else if(GetVars().MainState == GameTypes.MainState.Scoring)
						{ }				// In middle of playing. Just continue.
					else if(GetVars().MainState == GameTypes.MainState.WaitingForShoot)
						{ }
					else
						{ log.p(); }
				}	

			//--------

			if(computerHandler(i) != true)
				{ return false; }

			// A forced resend to every seat, so all clients learn the seat's new kind.
			SendVarsToAllPlayers();

			LogMessage($"Player {i} is now a computer player.", 1);

			return true;
		}
		// ---------------------------------------------------------
		public void SendVarsToAllPlayers()
		{
			//--------------

			for(sbyte p = 0; p < GetVars().NumPlayers; p++)
				{
					// force is true, so SendVarsToClient skips its PlayerNum checks and sends
					// Message3. PlayerNum carries the current MainState for information only.
					lastSendTimes[p] = 0.0;

					var msgx = new ProtocolHelper.SeatInfo();
					msgx.PlayerNum = (sbyte) GetVars().MainState;

					SendVarsToClient(p, msgx, true);
				}

			//--------------

			return;
		}
		// ---------------------------------------------------------
		public bool ReplaceVars(in GameTypes.GameVariables vars)
		{
			// Accepts any nonzero Setup, whereas most methods here require Setup to be exactly 1.
			if(vars.Setup == 0)
				{ log.i("Vars are not setup."); return false; }

			// Assignment followed by CopyFrom, the pattern this class uses for every copy of the
			// variables. Every client then gets a forced resend.
			game.Variables = vars;
			game.Variables.CopyFrom(in vars);

			SendVarsToAllPlayers();

			return true;
		}
		// ---------------------------------------------------------
		//		New game
		// ---------------------------------------------------------
		public bool StartNewGame()
		{
			LogMessage("New game.", 1);

			ref GameTypes.GameVariables v = ref GetVars();
			if(v.Setup != 1)
				{ log.i("Vars are not setup."); return false; }
			// Only 1 to 4 seats are accepted. The dealer is then drawn at random, but
			// SetupForNewHand advances it once before dealing, so with 4 seats a draw of 3 makes
			// seat 0 the first dealer.
			if(v.NumPlayers < 1 || v.NumPlayers >= 5)
				{ log.i($"Bad num players {v.NumPlayers}."); return false; }

			//-------

			v.Dealer = (sbyte)(RandomHelper.NextInt()%v.NumPlayers);

			// Option Q picks the opening pass direction: 1 gives None, 2 gives Left, anything else
			// gives Random. None and Left never change afterwards. Random is advanced before the
			// first deal, so it becomes Right on hand one.
			if(options.GetFlagQ() == 1)
				{ v.PassState.PassDirection = GameTypes.PassDirection.None; }
			else if(options.GetFlagQ() == 2)
				{ v.PassState.PassDirection = GameTypes.PassDirection.Left; }
			else
				{ v.PassState.PassDirection = GameTypes.PassDirection.Random; }
				
			// Cards per seat are 13 with 4 seats and 17 otherwise. With 3 seats, SetupForNewDeal
			// removes the two of diamonds so the remaining 51 cards split 17 each. Three cards are
			// passed in every case.
			if(v.NumPlayers == 3)
				{ v.StartNumCardsPerPlayer = 17; v.StartNumCardsToPass = 3; }
			else if(v.NumPlayers == 4)
				{ v.StartNumCardsPerPlayer = 13; v.StartNumCardsToPass = 3; }
			else
				{ v.StartNumCardsPerPlayer = 17; v.StartNumCardsToPass = 3; }	// Just in case.

			// Clears the 50-hand history: PlayerBurned is set to -1 (no shooter), and score and
			// history are zeroed for all five slots.
			for(short x = 0; x < 50; x++)
				{ v.PlayerBurned[x] = -1; }

			for(sbyte p = 0; p < 5; p++)
				{
					v.Players[p].Score = 0;
					for(short x = 0; x < 50; x++)
						{ v.Players[p].ScoreHistory[x] = 0; }
				}

			GetClientNotifier()?.ApplyAction(in v);

			//--------------

			SetupForNewHand();

			LogMessage("New game done.", 1);

			return true;
		}
		// ---------------------------------------------------------
		//		New hand (aka, SetupForNewHand)
		// ---------------------------------------------------------
		private void SetupForNewHand()
		{
			// Called by StartNewGame and StartNextHand. Prepares each hand in a fixed order: clear
			// per-seat deal and pass state, rotate the dealer and pass direction, set pass
			// targets, build and shuffle the deck, then enter Dealing and send the state to every
			// seat.
			ref GameTypes.GameVariables v = ref game.Variables;

			LogMessage("SetupForNewHand.", 1);

			//-------

			for(int i = 0; i < v.NumPlayers; i++)
				{
					// Rounds tracks the deal for each seat. It is 0 until the client reports
					// dealing done with Message4, 1 after that, and 2 once UpdateGameState has
					// dealt the hands.
					v.Players[i].Rounds = 0;

					v.PassState.Players[i] = default(GameTypes.CardPassInfo);
					v.PassState.Players[i].Initialize();
				}
			// Cleared so SendReadyToPlay refuses until StartPlaying sets it again.
			v.IsReadyToPlay = false;

			// ---

			v.Dealer++;
			// Rotates the dealer by one seat, wrapping at NumPlayers: with 4 seats, dealer 3
			// becomes 0.
			if(v.Dealer >= v.NumPlayers)
				{ v.Dealer -= v.NumPlayers; }

			// None and Left stay fixed. Otherwise Random becomes Right, Across with 3 seats
			// becomes Random, and any other direction steps to the next enum value.
			if(v.PassState.PassDirection != GameTypes.PassDirection.None
					&& v.PassState.PassDirection != GameTypes.PassDirection.Left)
				{
					if(v.PassState.PassDirection == GameTypes.PassDirection.Random)
						{ v.PassState.PassDirection = GameTypes.PassDirection.Right; }
					else if(v.PassState.PassDirection == GameTypes.PassDirection.Across && v.NumPlayers == 3)
						{ v.PassState.PassDirection = GameTypes.PassDirection.Random; }
					else
						{ v.PassState.PassDirection = v.PassState.PassDirection + 1; }
				}

			// Pass target per seat: None and Right pass to i+1, Left and Across to i-1, Keep with
			// 4 seats to i+2, and anything else to -1. With 4 seats, Right sends seat 3 to 0, Left
			// sends seat 0 to 3, and Keep sends seat 3 to 1.
			for(sbyte i = 0; i < v.NumPlayers; i++)
				{
					sbyte z;

					if(v.PassState.PassDirection == GameTypes.PassDirection.None
							|| v.PassState.PassDirection == GameTypes.PassDirection.Right)
						{ z = (sbyte)(i + 1); }
					else if(v.PassState.PassDirection == GameTypes.PassDirection.Left
							|| v.PassState.PassDirection == GameTypes.PassDirection.Across)
						{ z = (sbyte)(i - 1); if(z < 0){ z += v.NumPlayers; } }
					else if(v.PassState.PassDirection == GameTypes.PassDirection.Keep && v.NumPlayers == 4)
						{ z = (sbyte)(i + 2); }
					else
						{ z = -1; }

					if(z >= v.NumPlayers)
						{ z -= v.NumPlayers; }

					v.PassState.Players[i].TargetPlayer = z;
				}

			// ---

			v.MainState = GameTypes.MainState.NotStarted;
			// PrepareDeck reports whether the deck came from recorded starting hands. That flag
			// goes to SetupForNewDeal, which passes its negation to the shuffle.
			PrepareDeck(out bool res);
			SetupForNewDeal(res);

			// Dealing is set before the notifier call and the sends below, so both already see the
			// new state. The position count then waits for every seat's dealing-done message.
			v.MainState = GameTypes.MainState.Dealing;

			// ---

			GetClientNotifier()?.ApplyActionKeepingView(in v);

			//--------

			for(sbyte i = 0; i < v.NumPlayers; i++)
				{
					// Sends the new state to every seat without force, so SendVarsToClient applies
					// its PlayerNum rules to the Dealing value. dealtHandler runs only after all
					// seats have been sent.
					lastSendTimes[i] = 0.0;

					var msgx = new ProtocolHelper.SeatInfo();
					msgx.PlayerNum = (sbyte) GameTypes.MainState.Dealing;

					SendVarsToClient(i, msgx, false);
				}

			//--------

			dealtHandler();

			return;
		}
		// =========================================================
		private void PrepareDeck(out bool ok)
		{
			// Prefers to rebuild the deck from a recorded Round3's starting hands when the
			// notifier's game is ready and holds one. Its tricks must validate, it must have a
			// hand for every seat with StartNumCardsPerPlayer cards each, and the hands together
			// must form a standard deck for this seat count. ok is true only on that path.
			ref GameTypes.GameVariables vars = ref game.Variables;

			//-------

			var anc = GetClientNotifier()?.IsGameReady(false);
			if(anc == true
					&& ListUtil.a<Round3>(GetClientNotifier().GetGame().aMn))
				{
					var zdf = ListUtil.a<Round3>(GetClientNotifier().GetGame().aMn, true);
					if(zdf?.ValidateTricks(true) == true
							&& ArrayUtil.B<CardsCore.CardBasicGroup>(zdf.StartingHands, false) >= vars.NumPlayers)
						{
							bool okx = true;
							for(sbyte i = 0; i < vars.NumPlayers; i++)
								{
									var cg = zdf.StartingHands[i];
									int ct = CardBasicGroupExtensions.CountCards(cg, false);
									if(ct != vars.StartNumCardsPerPlayer)
										{
											log.i($"Start cards count for p{i} is {ct}."); 
											okx = false;
										}
								}

							if(okx == true)
								{
									// The recorded hands are appended in seat order, and the
									// result is kept only if it forms a standard deck.
									vars.StartDeck.Cards.Clear(true);

									for(sbyte i = 0; i < vars.NumPlayers; i++)
										{ vars.StartDeck.Cards.TryAddAll(zdf.StartingHands[i]); }

									if(CardBasicGroupExtensions.IsStandardDeck(vars.StartDeck.Cards, true, vars.NumPlayers))
										{ ok = true; return; }
								}
						}
				}

			// Any failed check ends up here with a fresh 52-card deck. The result of the check
			// that follows is not used.
			ok = false;

			CardBasicGroupExtensions.FillStandardDeck(vars.StartDeck.Cards, 52, true);
			CardBasicGroupExtensions.IsStandardDeck(vars.StartDeck.Cards, true, null);

			return;
		}
		// =========================================================
		public static short[] ComputeScores(in GameTypes.GameVariables vars, GameOptions ra)
		{
			// Points taken so far this hand, per seat, read from the recorded tricks rather than
			// the win piles. Outside Scoring and WaitingForShoot, or with null options, every
			// entry is 0. With the bonus option off, a seat that won one trick holding the queen
			// of spades and two hearts gets 13+1+1 = 15.
			short[] il = new short[vars.NumPlayers];

			if(ra == null)
				{
					Log2.LogNoteD();
					return il;
				}

			for(int i = 0; i < vars.NumPlayers; i++)
				{
					short su = 0;

					if(vars.MainState == GameTypes.MainState.Scoring
							|| vars.MainState == GameTypes.MainState.WaitingForShoot)
						{
							for(int c = 0; c < vars.RoundState.NumPrevTricks; c++)
								{
									ref readonly GameTypes.TrickState q = ref vars.RoundState.PrevTricks[c];
									if(i != q.Winner)
										{ continue; }
									for(int i0 = 0; i0 < vars.NumPlayers; i0++)
										{ su += GetCardPoints(ra, in q.Cards[i0]); }
								}
						}

					il[i] = su;
				}

			return il;
		}
		// =========================================================
		private void SetupForNewDeal(bool first)
		{
			//--------------

			ref GameTypes.GameVariables v = ref game.Variables;

			//--------------

			if(ArrayUtil.A<GameTypes.PlayerState>(v.Players, (int) v.Dealer, false, true))
				{
					// The dealer's Rank, copied from typ in SetPlayer, selects the shuffle method.
					// The method the shuffle reports actually using is stored in the dealer's
					// Team.
					CardsCore.Cards.ShuffleMethod yio =
						(CardsCore.Cards.ShuffleMethod) v.Players[v.Dealer].Rank;

					LogMessage($"SetupForNewDeal (D: {v.Dealer}, SM: {yio}, LH:{BoolFormatter.B(first)}).", 1);

					CardBasicGroupExtensions.ShuffleWithMethod(v.StartDeck.Cards, yio,
						out CardsCore.Cards.ShuffleMethod mth, !first, 1, 4, 3, false);

					v.Players[v.Dealer].Team = (sbyte) mth;
				}
			else
				{
					// When the dealer index fails the ArrayUtil.A check, the deck is shuffled with
					// the default method and no Team is written.
					log.i("No dealer player.");
					CardBasicGroupExtensions.ShuffleWithMethod(v.StartDeck.Cards,
						default(CardsCore.Cards.ShuffleMethod), out _, false, 1, 4, 3, false);
				}

			//-------

			if(v.NumPlayers == 3)
				{
					// With 3 seats, the two of diamonds is taken out so 51 cards remain, 17 each.
					// It is swapped into the last position and then removed, so the card that
					// stood last takes its place and the rest keep their order. A deck already at
					// 0 or 51 cards is left alone.
					ref GameTypes.DeckGroupState v3 = ref v.StartDeck;
					if(v3.CountCards() == 52)
						{
							sbyte ps = -1;
							// The loop has no break, so the last match wins; a standard deck holds
							// only one two of diamonds.
							for(sbyte i = 0; i < v3.CountCards(); i++)
								{
									if(v3.Cards[i].HasSuitAndRank(CardsCore.Cards.Suit.Diamonds, CardsCore.Cards.Rank.Two))
										{ps = i; continue;}
								}

							if(ps >= 0)
								{
									if(ps < v3.CountCards()-1)
										{
											ref CardsCore.CardBasic cx = ref v3.Cards[v3.CountCards()-1];
											v3.Cards[ps].Suit = cx.Suit;
											v3.Cards[ps].Rank = cx.Rank;
											cx.Suit = CardsCore.Cards.Suit.Diamonds;
											cx.Rank = CardsCore.Cards.Rank.Two;
										}

									v3.Cards.RemoveLast(true);
								}
							else
								{ log.i("Card not found"); }
						}
					else if(v3.CountCards() != 0 && v3.CountCards() != 51)
						{ log.i("Card in deal: " + v3.CountCards()); }
				}

			//-------

			return;
		}
		// ---------------------------------------------------------
		private bool DealHands()
		{
			//-------

			// Move deck into hands

			if(game.Variables.NumPlayers < 0 && game.Variables.NumPlayers > 5)
				{ log.i($"Bad num players {game.Variables.NumPlayers}."); return false; }

			// Dealing needs a full deck: 52 cards, or 51 with 3 seats. Any other count is an
			// error, except that hands already holding StartNumCardsPerPlayer each mean a repeated
			// call, which reports success.
			if(game.Variables.StartDeck.CountCards() != 52 && game.Variables.StartDeck.CountCards() != 51)
				{
					bool filled = true;
					for(int i = 0; i < game.Variables.NumPlayers; i++)
						{
							if(game.Variables.PlayersCards[i].Hand.CountCards()
										!= game.Variables.StartNumCardsPerPlayer)
								{ filled = false; }
						}
					if(filled == true)
						{ log.E("Hands filled already."); return true; }

					//---

					log.i(game.Variables.StartDeck.CountCards() + " card(s) in deck.");

					return false;	// Want to know on client end.
				}

			// Every pile must be empty before dealing, so any card left over from the last hand
			// stops the deal.
			for(int i = 0; i < game.Variables.NumPlayers; i++)
				{
					ref GameTypes.PlayerPiles q = ref game.Variables.PlayersCards[i];

					if(q.Hand.CountCards() != 0)
						{
							log.i("Bad num cards ("
								+ q.Hand.CountCards() + ") in hand of player "
								+ i + ".");
							return false;
						}

					if(q.PassPile.CountCards() != 0)
						{
							log.i("Pass pile for player " + i
								+ " not empty (" + q.PassPile.CountCards() + ").");
							return false;
						}

					if(q.PlayPile.A() != 0)
						{
							log.i("Play pile for player " + i
								+ " not empty (" + q.PlayPile.A() + ").");
							return false;
						}

					if(q.WinPile.A() != 0)
						{
							log.i("Win pile for player " + i
								+ " not empty (" + q.WinPile.A() + ").");
							return false;
						}
				}

			// Dealing starts with the seat after the dealer and takes cards from the end of the
			// deck, one per seat in turn. With 4 seats and dealer 1, the last card goes to seat 2,
			// the next to seat 3, then 0, then 1, giving 13 each.
			sbyte px = (sbyte)(game.Variables.Dealer + 1);
			if(px >= game.Variables.NumPlayers)
				{ px = 0; }

			for(int i = game.Variables.StartDeck.CountCards()-1; i >= 0; i--)
				{
					game.Variables.PlayersCards[px].Hand.Cards.AddCard(in game.Variables.StartDeck.Cards[i], false);
					px++;
					if(px >= game.Variables.NumPlayers)
						{ px = 0; }
				}

			// Every hand must end with exactly StartNumCardsPerPlayer cards.
			for(int i = 0; i < game.Variables.NumPlayers; i++)
				{
					ref GameTypes.PlayerPiles q = ref game.Variables.PlayersCards[i];

					if(q.Hand.CountCards() != game.Variables.StartNumCardsPerPlayer)
						{
							log.i("Bad num cards ("
								+ q.Hand.CountCards() + ") in hand of player "
								+ i + ".");
							return false;
						}
				}

			// The deck is emptied so VerifyHandsAndPasses, which requires an empty deck, can pass,
			// and so a repeated call falls into the already-dealt check.
			game.Variables.StartDeck.Cards.Clear(true);

			//-------
			// This is mostly for debugging.

			if(logLevel >= 2 && DebugSettings.A())
				{
					for(int i = 0; i < game.Variables.NumPlayers; i++)
						{
							ref GameTypes.PlayerPiles q = ref game.Variables.PlayersCards[i];
							ref GameTypes.PlayerState pi = ref game.Variables.Players[i];

							string ld = "";
							if(ld != null)
								{
									ld = "   ";

									LogMessage("Player " + i + " "
										+ pi.GetName() + " Hand:", 1);

									for(int o = 0; o < q.Hand.CountCards(); o++)
										{
											ld += q.Hand.Cards[o].ToString();
											if(o < q.Hand.CountCards()-1)
												{ ld += " "; }
										}

									LogMessage(ld, 1);
								}
						}
				}

			//-------

			return true;
		}

		#endregion
		#region Functions 9

		// =========================================================
		public static bool SortCardGroup(CardsCore.CardBasicGroup cards)
		{
			// Sorts in place by suit ascending and, within a suit, by rank descending, using
			// neighbour swaps. After any swap the scan restarts from the first card. Returns false
			// for null, invalid or oversized groups, and true for an empty one.
			if(cards == null)
				{
					Log2.LogNoteD();
					return false;
				}

			if(cards.Validate() != true)
				{ return false; }

			// Groups with MaxCards above 17 are refused, because the inner loop ends a pass by
			// setting i to 17, which only works up to that size.
			if(cards.MaxCards > 17)
				{
					Log2.LogStep($"Hands max cards not ok ({cards.MaxCards}).");
					return false;
				}

			if(cards.NumCards == 0)
				{ return true; }

			bool done = false;
			while(done != true)
				{
					done = true;

					for(sbyte i = 0; i < cards.NumCards; i++)
						{
							var ec = cards[i].Suit;
							var ek = cards[i].Rank;

							var sd = CardsCore.Cards.Suit.Unset;
							var sy = CardsCore.Cards.Rank.Unset;
							var wd = CardsCore.Cards.Suit.Unset;
							var wx = CardsCore.Cards.Rank.Unset;
							if(i > 0)
								{ sd = cards[i-1].Suit; }
							if(i > 0)
								{ sy = cards[i-1].Rank; }
							if(i < cards.NumCards-1)
								{ wd = cards[i+1].Suit; }
							if(i < cards.NumCards-1)
								{ wx = cards[i+1].Rank; }

							// cm is the neighbour to swap with. It is the next card if this card's
							// suit is higher, or if the suit is the same and this rank is lower;
							// otherwise it is the previous card in the mirror cases. The >= 0
							// tests skip missing neighbours, which relies on Unset comparing below
							// zero. Two cards of one suit with ranks 4 then 9 are swapped to 9, 4.
							sbyte cm = -1;
							if(wd >= 0 && ec > wd)
								{ cm = (sbyte)(i+1); }
							else if(wd >= 0 && ec == wd && ek < wx)
								{ cm = (sbyte)(i+1); }
							else if(sd >= 0 && ec < sd)
								{ cm = (sbyte)(i-1); }
							else if(sd >= 0 && ec == sd && ek > sy)
								{ cm = (sbyte)(i-1); }

							if(cm >= 0)
								{
									cards[i].Suit = cards[cm].Suit;
									cards[i].Rank = cards[cm].Rank;

									cards[cm].Suit = ec;
									cards[cm].Rank = ek;

									done = false;
									// Setting i to 17 leaves the for loop, and done being false
									// makes the while loop scan again from the first card.
									i = 17;
								}
						}
				}

			return true;
		}
		// ---------------------------------------------------------
		public static void ReturnPassCards(ref GameTypes.GameVariables vars)
		{
			// Undoes passing for every seat: each pass pile goes back to its hand and PassedCount
			// drops to 0. The CardsPassed entries are left as they are.
			for(sbyte i = 0; i < vars.NumPlayers; i++)
				{
					ref GameTypes.PlayerPiles q = ref vars.PlayersCards[i];

					for(int c = 0; c < q.PassPile.CountCards(); c++)
						{ q.Hand.Cards.AddCard(in q.PassPile.Cards[c], false); }
					q.PassPile.Cards.Clear(true);
					vars.PassState.Players[i].PassedCount = 0;
				}

			return;
		}
		// =========================================================
		public static bool ClearPlayPiles(ref GameTypes.GameVariables vars)
		{
			// Puts the cards of an unfinished trick back in their hands, clears HasPlayed and sets
			// the turn back to the leader, so the trick is replayed from its start.
			bool ok = true;

			for(sbyte i = 0; i < vars.NumPlayers; i++)
				{
					ref GameTypes.PlayerPiles q = ref vars.PlayersCards[i];

					for(int p = 0, ct = q.PlayPile.A(); p < ct; p++)
						{ q.Hand.Cards.AddCard(in q.PlayPile.bHL[p], false); }
					q.PlayPile.bHL.Clear(true);

					vars.RoundState.Players[i].HasPlayed = false;
				}

			vars.RoundState.CurPlayer = vars.RoundState.Leader;

			// From Scoring onward, all hands must be the same size afterwards. A mismatch returns
			// false, but the cards already moved stay moved.
			if(vars.MainState >= GameTypes.MainState.Scoring && vars.NumPlayers > 1)
				{
					for(sbyte i = 1; i < vars.NumPlayers; i++)
						{
							if(vars.PlayersCards[i].Hand.CountCards()
									!= vars.PlayersCards[i-1].Hand.CountCards())
								{
									Log2.LogStep("Hands problem ["
										+ vars.PlayersCards[i].Hand.CountCards() + " != "
										+ vars.PlayersCards[i-1].Hand.CountCards() + "]");
									ok = false;
								}
						}
				}

			return ok;
		}

		#endregion
		#region Functions 10

		// =========================================================
		public bool UpdateGameState()
		{
			// Advances the game by one step; the host calls it repeatedly. Nothing happens until
			// SetupVars has set Setup to 1.
			if(GetVars().Setup != 1)
				{ return false; }

			ref GameTypes.GameVariables v = ref GetVars();

			// Position count: each state sets its base and adds its progress. Any progress changes
			// the value, and a value unchanged for freezeSeconds counts as a stall.
			uint? posCt = 0;

			//--------------

			if(syncPending == true)
				{
					LogMessage("Syncing.", 1);

					syncPending = false;

					lastSyncTime = form.Time;

					for(sbyte p = 0; p < v.NumPlayers; p++)
						{
							lastSendTimes[p] = 0.0;
							var zc = new ProtocolHelper.SeatInfo();
							zc.PlayerNum = 8;
							SendVarsToClient(p, zc, false);
						}
				}

			//-------

			switch(v.MainState)
				{
					case GameTypes.MainState.NotStarted:
						log.i("Not setup");
						return false;

					// Dealing: CheckPlayersReady adds 1 per seat whose Rounds is 1, so 4 seats
					// with three reported give 103. Once every seat has reported, the hands are
					// dealt and the game moves to Passing.
					case GameTypes.MainState.Dealing:
						posCt = 100;
						if(CheckPlayersReady(ref posCt) != true)
							{
								if(logLevel >= 2)
									{
										log.a(ref lastLogTimes[0], 1.0,
											$"Waiting for dealing to complete ({posCt}).");
									}
							}
						else
							{
								LogMessage("Dealing finished.", 1);

								// A failed deal puts the game into GameOver, which this method
								// treats as an error state and never advances from.
								if(DealHands() != true)
									{
										log.i("Could not fill hands from deal.");
										v.MainState = GameTypes.MainState.GameOver;
										return false;
									}

								// Rounds 2 marks the deal as done. HasPassed serves as the
								// ready-to-play flag (HandleReadyToStart sets it and
								// AllPlayersReady tests it), so it is cleared for every seat here.
								for(int i = 0; i < v.NumPlayers; i++)
									{
										v.Players[i].Rounds = 2;
										v.Players[i].HasPassed = false;
									}

								GetClientNotifier()?.ApplyToRound(in v);

								//-------

								v.MainState = GameTypes.MainState.Passing;

								// The pass state, with targets and direction, is broadcast
								// together with the new Passing state.
								var msgx = new ProtocolHelper.PlayerEntry(); 
								msgx.State = (sbyte) v.MainState;
								msgx.Slot = v.PassState;
								msgx.Slot.CopyFrom(in v.PassState);
								BroadcastMessage(ProtocolHelper.MessageType.Message5, msgx);
							}
						break;

					//-------

					case GameTypes.MainState.Passing:
						// Passing: base 200 plus every seat's PassedCount, so 4 seats with two of
						// them having passed 3 cards give 206. Random means this hand has no
						// passing, so the game goes straight to Playing.
						posCt = 200;
						if(v.PassState.PassDirection == GameTypes.PassDirection.Random)
							{
								LogMessage("No passing needed.", 1);
								v.MainState = GameTypes.MainState.Playing;
							}
						else
							{
								bool allDone = true;
								for(sbyte i = 0; i < v.NumPlayers; i++)
									{
										ref GameTypes.CardPassInfo bf = ref v.PassState.Players[i];
										posCt = posCt + (byte)bf.PassedCount;
										if(bf.PassedCount < v.StartNumCardsToPass)
											{ allDone = false; }
									}
								if(allDone == true)
									{
										LogMessage("Passing finished.", 1);

										v.MainState = GameTypes.MainState.Playing;
									}
								else
									{
										if(logLevel >= 2)
											{
												log.a(ref lastLogTimes[1], 1.0,
													$"Waiting for passing to complete ({posCt}).");
											}
									}
							}
						break;
					case GameTypes.MainState.Playing:
						// Playing waits for every seat's ready message. The count stays 300
						// throughout, so a stall is measured only by time, and Unfreeze then
						// prompts the seats that are not yet ready.
						posCt = 300;
						if(AllPlayersReady() == true)
							{
								LogMessage("All players are ready to play.", 1);

								// Passed cards are moved to their targets only now, after every
								// seat is ready. A failure sends the game to GameOver.
								if(v.PassState.PassDirection != GameTypes.PassDirection.Random)
									{
										bool bY = VerifyHandsAndPasses();
										if(bY != true)
											{
												log.i("Could not move passed cards.");
												v.MainState = GameTypes.MainState.GameOver;
												return false;
											}
									}
							
								GetClientNotifier()?.NotifyRound(in v);

								// Scoring is the trick-play state. It is set before StartPlaying
								// because StartPlaying broadcasts the MainState.
								v.MainState = GameTypes.MainState.Scoring;

								StartPlaying();
							}
						else
							{
								if(logLevel >= 2)
									{
										log.a(ref lastLogTimes[1], 1.0,
											$"Waiting to be ready to play ({posCt}).");
									}
							}
						break;

					//-------

					case GameTypes.MainState.Scoring:
						// Scoring: base 400 plus 2 for each card gone from a hand and 1 for each
						// card on a play pile. With 13 cards and 4 seats, after one full trick and
						// two cards of the next, 6 cards are gone and 2 are on piles: 400 + 12 + 2
						// = 414.
						posCt = 400;
						for(sbyte p = 0; p < v.NumPlayers; p++)
							{
								posCt += (uint)((v.StartNumCardsPerPlayer
									- v.PlayersCards[p].Hand.CountCards())*2);
							}
						for(sbyte p = 0; p < v.NumPlayers; p++)
							{
								posCt += (uint)v.PlayersCards[p].PlayPile.A();
							}
						// When the round state asks for it, the trick is closed here and the turn
						// state is broadcast to all. CheckTrickComplete clears the request first,
						// so it is tried only once.
						if(v.RoundState.CheckForRoundDone == true)
							{
								if(CheckTrickComplete() == true)
									{ BroadcastTurnState(); }
							}
						if(v.MainState != GameTypes.MainState.Scoring)
							{}
						else
							{
								if(logLevel >= 2)
									{
										log.a(ref lastLogTimes[1], 1.0,
											$"Waiting for playing to complete ({posCt}).");
									}
							}
						break;

					//-------

					case GameTypes.MainState.RoundOver:
						// RoundOver waits for the host to call StartNextHand. Its count never
						// changes, so every freezeSeconds Unfreeze resends the end-of-hand
						// variables. WaitingForShoot and Replaying likewise keep a fixed count,
						// but Unfreeze only logs for them.
						posCt = 600;
						if(logLevel >= 2)
							{
								log.a(ref lastLogTimes[1], 1.0,
									$"Waiting to start next hand ({posCt}).");
							}
						break;
					case GameTypes.MainState.WaitingForShoot:
						posCt = 700;
						if(logLevel >= 2)
							{
								log.a(ref lastLogTimes[1], 1.0,
									$"Game is over ({posCt}).");
							}
						break;
					case GameTypes.MainState.Replaying:
						posCt = 900;
						if(logLevel >= 2)
							{
								log.a(ref lastLogTimes[1], 1.0,
									$"Game was quit ({posCt}).");
							}
						break;
					// GameOver returns before the stall check, with the count still 0.
					case GameTypes.MainState.GameOver:	// Game error.
						if(logLevel >= 2)
							{
								log.a(ref lastLogTimes[1], 1.0,
									$"Game error ({posCt}).");
							}
						return false;

					//-------

					default:
						log.i($"Bad main state {v.MainState}.");
						return false;
				}

			// Any change re-arms the stall window. An unchanged count past nextUnfreezeTime calls
			// Unfreeze, and a failure there also requests a sync. The window is re-armed either
			// way, so a stuck game gets a resend every freezeSeconds: a count stuck at 206 from
			// time 100 triggers UnfreezePassing at 115 and again at 130.
			if(posCt != lastPosCount)
				{
					lastPosCount = (uint) posCt;
					nextUnfreezeTime = form.Time + freezeSeconds;
				}
			else
				{
					if(form.Time >= nextUnfreezeTime)
						{
							bool kth = Unfreeze((uint) posCt);
							if(kth != true)
								{
									log.i("Cannot un-Freeze.");
									RequestSync();
								}
							nextUnfreezeTime = form.Time + freezeSeconds;
						}
				}

			return true;
		}
		// =========================================================
		public bool CheckPlayersReady(ref uint? CurPos)
		{
			// With CurPos set, only Rounds 1 counts as ready, and each such seat adds 1 to CurPos.
			// With CurPos null, Rounds 2 also counts as ready. No seats at all returns false.
			if(GetVars().NumPlayers <= 0)
				{ log.i("No players."); return false; }

			bool allDone = true;
			for(sbyte p = 0; p < GetVars().NumPlayers; p++)
				{
					ref GameTypes.PlayerState pi = ref GetVars().Players[p];

					if(pi.Rounds == 1 || (pi.Rounds == 2 && CurPos == null))
						{
							if(CurPos != null)
								{ CurPos+=1; }
						}
					else
						{ allDone = false; }
				}

			return allDone;
		}
		// =========================================================
		private bool Unfreeze(uint curPos)
		{
			// Splits the count back into stage and progress by range, testing the highest bases
			// first, and passes only the progress on: 414 becomes UnfreezePlaying(14). Counts of
			// 700 and above only log. Anything below 100 returns false, so the caller requests a
			// sync.
			if(curPos >= 800)
				{
					if(logLevel >= 2)
						{
							log.c($"(Unfreeze) Game is ending ({curPos-800}).");
						}

					return true;
				}
			if(curPos >= 700)
				{
					if(logLevel >= 2)
						{
							log.c($"(Unfreeze) Game is over ({curPos-700}).");
						}

					return true;
				}
			if(curPos >= 600)
				{
					UnfreezeNextHand(curPos - 600);

					return true;
				}
			if(curPos >= 400)
				{
					return UnfreezePlaying(curPos - 400);
				}
			if(curPos >= 300)
				{
					return UnfreezeReadyToPlay(curPos - 300);
				}
			else if(curPos >= 200)
				{
					return UnfreezePassing(curPos - 200);
				}
			else if(curPos >= 100)
				{
					return UnfreezeDealing(curPos - 100);
				}

			log.i("Unset ("+curPos+")."); return false;
		}
		// =========================================================
		private bool UnfreezeDealing(uint ct)
		{
			// Resends Message16 to every seat that has not yet reported dealing done, that is,
			// seats with Rounds 0.
			log.E("(DealingUnfreeze) Frozen while dealing (" + ct + ").");

			for(sbyte p = 0; p < GetVars().NumPlayers; p++)
				{
					if(GetVars().Players[p].Rounds == 0)
						{ SendSignalToClient(p, ProtocolHelper.MessageType.Message16); }
				}

			return true;
		}
		// =========================================================
		private bool UnfreezeNextHand(uint ELCount)
		{
			// Rebroadcasts the end-of-hand variables as Message14, the same message ScoreHand
			// sends. The conversion to network byte order is done on msgx.Result's copy, so
			// GetVars() keeps host order.
			log.E("(NextHandUnfreeze) Frozen while waiting for next hand (" + ELCount + ").");
			var msgx = new ProtocolHelper.ResultWrapper();

			msgx.Result = GetVars(); msgx.Result.CopyFrom(in GetVars());		// Send a copy.
			GameTypes.GameVariables vars = msgx.Result;
			ConvertVarsForNetwork(ref vars, true);
			msgx.Result = vars;

			BroadcastMessage(ProtocolHelper.MessageType.Message14, msgx);

			return true;
		}

		#endregion
		#region Functions 11

		// =========================================================
		public void RequestSync()
		{
			// Only schedules a sync; UpdateGameState sends it on its next call. Requests are
			// dropped while one is pending or within 7 seconds of the last sync: after a sync at
			// 20.0, a request at 25.0 is ignored and one at 27.0 is accepted.
			if(syncPending == true)
				{
					if(logLevel >= 2)
						{ log.e("Going to sync already."); }

					return;
				}

			// ------------------

			if(lastSyncTime > 0.0 && form.Time < lastSyncTime + 7.0)
				{
					if(logLevel >= 2)
						{ log.e("Sync'd recently."); }

					return;
				}

			LogMessage("Going to sync soon.", 2);

			syncPending = true;

			return;
		}
		// =========================================================
		public void LogMessage(string msg, int DbP=1)
		{
			// Emits msg only when logLevel is at least DbP, so level-2 messages need logLevel 2.
			if(logLevel >= DbP)
				{ log.c(msg); }
		}
		// =========================================================
		public bool VerifyHandsAndPasses()
		{
			// Moves each seat's passed cards to its target's hand, checking counts before and
			// after. It returns false at the first problem, which can leave cards partly moved,
			// and the caller then sets GameOver. With 4 seats, 13 cards and 3 passed, each seat
			// holds 10 cards plus a pile of 3 midway, and 13 at the end.
			ref GameTypes.GameVariables v = ref GetVars();

			//------

			// Verify what we have.

			if(v.StartDeck.CountCards() != 0)
				{
					log.i("Still " + v.StartDeck.CountCards() + " card(s) in deck.");
					return false;
				}

			// Before anything moves: hand plus pass pile must equal a full hand, play and win
			// piles must be empty, and each seat must have passed exactly StartNumCardsToPass
			// cards.
			for(int i = 0; i < v.NumPlayers; i++)
				{
					ref GameTypes.PlayerPiles q = ref v.PlayersCards[i];

					if((q.Hand.CountCards() + q.PassPile.CountCards())
							!= v.StartNumCardsPerPlayer)
						{
							log.i("Bad num cards ("
								+ q.Hand.CountCards() + "+"
								+ q.PassPile.CountCards() + ") in hand of player "
								+ i + ".");
							return false;
						}

					if(q.PlayPile.A() != 0)
						{
							log.i("Play pile for player " + i
								+ " not empty (" + q.PlayPile.A() + ").");
							return false;
						}

					if(q.WinPile.A() != 0)
						{
							log.i("Win pile for player " + i
								+ " not empty (" + q.WinPile.A() + ").");
							return false;
						}

					if(v.PassState.Players[i].PassedCount != v.StartNumCardsToPass)
						{
							log.i("Bad num passed cards ("
								+ v.PassState.Players[i].PassedCount + ") for player "
								+ i + ".");
							return false;
						}
				}

			for(int i = 0; i < v.NumPlayers; i++)
				{
					ref GameTypes.PlayerPiles q = ref v.PlayersCards[i];
					ref GameTypes.CardPassInfo bf = ref v.PassState.Players[i];

					// Passed cards still in the hand are first moved to the pass pile, so both
					// ways of recording a pass end up the same. A passed card found in neither
					// place is an error.
					for(int p = 0; p < bf.PassedCount; p++)
						{
							CardsCore.CardBasic c = bf.CardsPassed[p];

							if(!q.PassPile.Cards.ContainsCard(c))
								{
									if(!q.Hand.Cards.ContainsCard(c))
										{
											log.i($"Card {c} is not in player {i}'s hand.");
											return false;
										}

									q.Hand.Cards.Remove(c, true);
									q.PassPile.Cards.AddCard(in c, false);
								}
						}
				}

			for(int i = 0; i < v.NumPlayers; i++)
				{
					ref GameTypes.PlayerPiles q = ref v.PlayersCards[i];
					ref GameTypes.CardPassInfo bf = ref v.PassState.Players[i];

					//-----

					if(q.PassPile.CountCards() != bf.PassedCount)
						{
							log.i("Num cards in pass pile for player "
								+ i + " is " + q.PassPile.CountCards() + " not " + bf.PassedCount
								+ ".");
							return false;
						}

					// After that step, each pass pile holds exactly the passed cards and each hand
					// holds the rest, e.g. 13 - 3 = 10.
					int bb = (v.StartNumCardsPerPlayer - bf.PassedCount);
					if(q.Hand.CountCards() != bb)
						{
							log.i("Num cards (" + q.Hand.CountCards()
								+ ") in hand != " + bb + " for player "
								+ i + ".");
							return false;
						}
				}

			//-------------

			for(int i = 0; i < v.NumPlayers; i++)
				{
					ref GameTypes.PlayerPiles q = ref v.PlayersCards[i];
					ref GameTypes.CardPassInfo bf = ref v.PassState.Players[i];

					for(int p = 0; p < bf.PassedCount; p++)
						{
							CardsCore.CardBasic c = bf.CardsPassed[p];

							if(!q.PassPile.Cards.ContainsCard(c))
								{
									log.i($"Card {c} is not in player {i}'s pass pile.");
									return false;
								}

							q.PassPile.Cards.Remove(c, true);

							// Each card goes to the seat that SetupForNewHand stored in
							// TargetPlayer.
							int tgt = bf.TargetPlayer;
							v.PlayersCards[tgt].Hand.Cards.AddCard(in c, false);
						}
				}

			//-------

			for(int i = 0; i < v.NumPlayers; i++)
				{
					// Afterwards every pass pile must be empty and every hand full again.
					ref GameTypes.PlayerPiles q = ref v.PlayersCards[i];

					if(q.PassPile.CountCards() != 0)
						{
							log.i("Still " + q.PassPile.CountCards()
								+ " cards in pass pile for player " + i + ".");
							return false;
						}

					if(q.Hand.CountCards() != v.StartNumCardsPerPlayer)
						{
							log.i("Num cards (" + q.Hand.CountCards()
								+ ") in hand != " + v.StartNumCardsPerPlayer + " for player "
								+ i + ".");
							return false;
						}
				}

			//-------

			return true;
		}
		// =========================================================
		public void NotifyClientReady(sbyte pn)
		{
			// Has the same effect as a ready message from that seat's client.
			LogMessage($"Client {pn} is ready to starting playing.", 1);

			HandleReadyToStart(pn);

			return;
		}
		// =========================================================
		public bool AllPlayersReady()
		{
			// HasPassed here is the ready-to-play flag set by HandleReadyToStart, not a record of
			// passing.
			ref GameTypes.GameVariables v = ref GetVars();

			for(sbyte p = 0; p < v.NumPlayers; p++)
				{
					if(v.Players[p].HasPassed == false)
						{ return false; }
				}

			return true;
		}
		// =========================================================
		public void StartPlaying()
		{
			// Starts trick play for the hand in this order: reset the round state, choose the
			// leader, check whether the leader can claim, then broadcast Message10 with the round
			// state.
			ref GameTypes.GameVariables v = ref GetVars();

			ResetRoundState(ref v);

			ref GameTypes.RoundState vP = ref v.RoundState;

			// With IsZeroFlag, the holder of the two of clubs leads, or seat 0 if no hand has it;
			// the loops end early by moving c and p past their limits. Otherwise the seat after
			// the dealer leads, so dealer 3 of 4 gives leader 0.
			if(options.IsZeroFlag() == true)
				{
					vP.Leader = 0;		// Default.

					for(sbyte p = 0; p < v.NumPlayers; p++)
						{
							ref GameTypes.PlayerPiles q = ref v.PlayersCards[p];

							for(int c = 0; c < q.Hand.CountCards(); c++)
								{
									CardsCore.CardBasic n = q.Hand.Cards[c];
									if(n.Suit == CardsCore.Cards.Suit.Clubs
											&& n.Rank == CardsCore.Cards.Rank.Two)
										{
											vP.Leader = p;
											c = q.Hand.CountCards();
											p = v.NumPlayers;
										}
								}
						}
				}
			else
				{
					vP.Leader = (sbyte)(v.Dealer + 1);
					if(vP.Leader >= v.NumPlayers)
						{ vP.Leader -= v.NumPlayers; }
				}
				
			// CurPlayer must equal Leader before CheckShootTheMoon runs, because that method
			// returns 0 otherwise.
			vP.CurPlayer = vP.Leader;
				
			vP.Players[vP.CurPlayer].CanTakeAllTricks = CheckShootTheMoon();
			vP.NoPointCardsLeftInHand = false;

			//-------

			v.IsReadyToPlay = true;

			var msgx = new ProtocolHelper.PlayerStatus();
			msgx.Status = (sbyte) v.MainState;

			msgx.Player = vP; msgx.Player.CopyFrom(in vP);

			BroadcastMessage(ProtocolHelper.MessageType.Message10, msgx);

			return;
		}
		// =========================================================
		public static void ResetRoundState(ref GameTypes.GameVariables vars)
		{
			// Resets both the current and the previous round. Each is defaulted and initialized,
			// then its trick history, winner and per-seat play data are cleared. H starts as a ref
			// to RoundState and is re-pointed to PreviousRound on the second pass.
			vars.RoundState = default(GameTypes.RoundState);
			vars.RoundState.Initialize();
			vars.PreviousRound = default(GameTypes.RoundState);
			vars.PreviousRound.Initialize();

			for(int ix = 0; ix < 2; ix++)
				{
					ref GameTypes.RoundState H = ref vars.RoundState;
					if(ix == 1)
						{ H = ref vars.PreviousRound; }

					H.RoundWinner = -1;
					H.NumPrevTricks = 0;
					for(int d = 0; d < 17; d++)
						{
							for(int e = 0; e < 5; e++)
								{ H.PrevTricks[d].Cards.Clear(true); }
						}
					for(int p = 0; p < 5; p++)
						{
							ref GameTypes.PlayedCard pp = ref H.Players[p];
							pp.HasPlayed = false;
							pp.CardPlayed.Clear();
							// -1 means not yet worked out for CanTakeAllTricks, and not yet chosen
							// for ShootType.
							pp.CanTakeAllTricks = -1;
							pp.ShootType = -1;
						}
				}

			return;
		}
		// =========================================================
		public bool PlayCard(in ProtocolHelper.CardPlay msg)
		{
			// Records one card for the seat whose turn it is and passes the turn on. When the turn
			// comes back to the leader, the trick is checked. Duplicate and out-of-turn cards
			// return true, so they are ignored rather than treated as errors.
			ref GameTypes.GameVariables v = ref GetVars();

			ref GameTypes.RoundState vt = ref v.RoundState;

			// msg.Seat indexes the piles directly; HandlePlayCard has already range-checked it.
			ref GameTypes.PlayerPiles q = ref v.PlayersCards[msg.Seat];

			if(q.PlayPile.A() > 0)	// Not == 0.
				{
					log.i($"Already have play card for player {msg.Seat}.");
					return true;	// Not false. Want it back.
				}

			// ------

			if(msg.Seat != vt.CurPlayer)
				{
					log.i($"Expecting a card for player {vt.CurPlayer}"
						+ $" not player {msg.Seat}.");
					return true;	// See just above.
				}

			// ---

			if(q.Hand.Cards.Remove(msg.Card, true) != true)
				{
					// The card is not in the hand. The earlier check leaves the play pile empty at
					// this point. If the card is found nowhere among the hands, play piles and win
					// piles, it is taken as already played and recorded below. If it exists
					// anywhere, the play is rejected.
					if(q.PlayPile.A() == 1
							&& q.PlayPile.bHL.ContainsCard(msg.Card))
						{
							log.i("*** NOT VERIFIED ***");

							log.i("Card " + msg.Card + " is already in player "
								+ msg.Seat + " 's play pile."
								+ " Continuing...");

							q.PlayPile.bHL.Clear(true);
						}
					else if(q.PlayPile.A() == 0)
						{
							log.i("*** NOT VERIFIED ***");

							for(int i = 0; i < v.NumPlayers; i++)
								{
									ref GameTypes.PlayerPiles qx = ref v.PlayersCards[i];
									CardBasicGroupExtensions.PrintWithLabel(qx.Hand.Cards, $"S> (H{i})", true);
									CardBasicGroupExtensions.PrintWithLabel(qx.PlayPile.bHL, $"S> (P{i})", true);
									CardBasicGroupExtensions.PrintWithLabel(qx.WinPile.bHl, $"S> (W{i})", true);
								}

							var zc = false;
							for(int i = 0; i < v.NumPlayers; i++)
								{
									ref GameTypes.PlayerPiles ty = ref v.PlayersCards[i];
									if(ty.Hand.Cards.ContainsCard(msg.Card) == true)
										{ zc = true; }
									if(ty.PlayPile.bHL.ContainsCard(msg.Card) == true)
										{ zc = true; }
									if(ty.WinPile.bHl.ContainsCard(msg.Card) == true)
										{ zc = true; }
								}
							if(zc == true)
								{
									log.i($"Card {msg.Card} exists already "
										+ $"(P{msg.Seat}).");

									return false;
								}

							log.i($"Card {msg.Card} seems to have been"
								+ $" already played by player {msg.Seat}."
								+ " Continuing...");
						}
					else
						{
							log.i("Play card " + msg.Card 
								+ " not in player " + msg.Seat + "'s hand.");

							CardBasicGroupExtensions.PrintWithLabel(q.Hand.Cards, "S> (H)", false);
							CardBasicGroupExtensions.PrintWithLabel(q.PlayPile.bHL, "S> (p)", false);

							return false;
						}
				}
			// The play pile, CardPlayed and HasPlayed all record the play.
			q.PlayPile.bHL.AddCard(in msg.Card, false);
			vt.Players[msg.Seat].CardPlayed = msg.Card;
			vt.Players[msg.Seat].HasPlayed = true;

			GetClientNotifier()?.PlayCard(msg.Seat, msg.Card, vt.Leader);

			// ---

			vt.CurPlayer++;
			// The turn passes to the next seat with wrap-around. With 4 seats and leader 2 the
			// order is 2, 3, 0, 1, and when it returns to 2 every seat has played.
			if(vt.CurPlayer >= v.NumPlayers)
				{ vt.CurPlayer = 0; }

			if(vt.CurPlayer == vt.Leader)
				{ CheckTrickComplete(); }

			return true;
		}
		// =========================================================
		private bool CheckTrickComplete()
		{
			ref GameTypes.GameVariables v = ref GetVars();
			ref GameTypes.RoundState vP = ref v.RoundState;
			
			// Cleared first, so a failed check is not retried by UpdateGameState.
			vP.CheckForRoundDone = false;

			if(vP.CurPlayer != vP.Leader)
				{
					log.i($"CurPlayer is not leader ({vP.CurPlayer} != {vP.Leader}).");
					return false;
				}

			// Every seat must have HasPlayed set and a valid card before the trick is resolved.
			bool allIn = true;
			for(sbyte p = 0; p < v.NumPlayers; p++)
				{
					ref GameTypes.PlayedCard pp = ref vP.Players[p];
					if(pp.HasPlayed == false || pp.CardPlayed.IsInvalid() == true)
						{ allIn = false; break; }
				}
			if(allIn == false)
				{
					log.i("All players have not played yet.");
					return false;
				}

			//-------

			return ResolveTrick();
		}
		// =========================================================
		public bool ResolveTrick()
		{
			//--------

			ref GameTypes.GameVariables v = ref GetVars();
			ref GameTypes.RoundState vP = ref v.RoundState;

			// isHand is true while any card lies on a play pile.
			bool isHand = false;
			for(int i = 0; i < v.NumPlayers; i++)
				{
					if(v.PlayersCards[i].PlayPile.A() > 0)
						{ isHand = true; break; }
				}

			// With nothing on the table and every hand empty, the hand is already over.
			bool isHandDone = false;
			if(isHand == false)
				{
					isHandDone = true;
					for(int i = 0; i < v.NumPlayers; i++)
						{
							if(v.PlayersCards[i].Hand.CountCards() > 0)
								{
									isHandDone = false;
									break;
								}
						}
				}

			if(isHandDone != true)
				{
					// A normal trick, or any state without a standing claim, needs exactly one
					// card on each play pile and equal hand sizes; unequal hands also request a
					// sync. A claim with nothing on the table skips these checks.
					if(isHand == true
							|| vP.Players[vP.Leader].CanTakeAllTricks != 1)	// Take all.
						{
							for(int i = 0; i < v.NumPlayers; i++)
								{
									if(v.PlayersCards[i].PlayPile.A() != 1)
										{
											log.i(v.PlayersCards[i].PlayPile.A() + " cards in player "
												+ i + " 's play pile");
											return false;
										}
									if(i > 0 && v.PlayersCards[i].Hand.CountCards() != v.PlayersCards[i-1].Hand.CountCards())
										{
											log.i("All players do not have the"
												+ " same number of cards in their hands.");
											RequestSync();
											return false;
										}
								}
						}
				}

			//-------

			bool kth = false;
			if(isHandDone == true)
				{
					if(vP.RoundWinner < 0)
						{
							log.i("Round winner is not set.");
							return false;
						}
				}
			else
				{
					// Any nonzero CanTakeAllTricks takes the claim path, where the current player
					// wins every remaining trick without play.
					if(vP.Players[vP.Leader].CanTakeAllTricks != 0)
						{
							kth = true;

							// The size of CurPlayer's hand sets the number of remaining tricks.
							// Trick i takes card i from every hand, and each trick is led and won
							// by CurPlayer. With 3 cards left and 4 seats, three 4-card tricks are
							// recorded.
							ref GameTypes.HandGroupState vtc = ref v.PlayersCards[v.RoundState.CurPlayer].Hand;
		
							for(int i = 0; i < vtc.CountCards(); i++)
								{
									ref GameTypes.TrickState w = ref vP.PrevTricks[vP.NumPrevTricks];
		
									w.Leader = vP.CurPlayer;
									w.Winner = vP.CurPlayer;
		
									w.Cards.Clear(true);
									for(int p = 0; p < v.NumPlayers; p++)
										{
											CardsCore.CardBasic bj =
												v.PlayersCards[p].Hand.Cards[i];
		
											w.Cards.AddCard(in bj, false);
										}
									vP.NumPrevTricks++;
								}
		
							// The cards on the table, then all cards still in hands, go to the
							// claimer's win pile. Each hand is emptied by removing its first card
							// ct times.
							if(isHand == true)
								{
									for(int i = 0; i < v.NumPlayers; i++)
										{
											ref GameTypes.PlayerPiles r = ref v.PlayersCards[i];
											CardsCore.CardBasic bj = r.PlayPile.bHL[0];
											r.PlayPile.bHL.Remove(bj, true);
											v.PlayersCards[vP.CurPlayer].WinPile.bHl.AddCard(in bj, false);
										}
								}
		
							for(int p = 0; p < v.NumPlayers; p++)
								{
									ref GameTypes.PlayerPiles q = ref v.PlayersCards[p];
									int ct = q.Hand.CountCards();
									for(int i = 0; i < ct; i++)
										{
											CardsCore.CardBasic bi = q.Hand.Cards[0];
											q.Hand.Cards.Remove(bi, true);
											v.PlayersCards[vP.CurPlayer].WinPile.bHl.AddCard(in bi, false);
										}
								}
		
							vP.RoundWinner = vP.CurPlayer;
						}
					else
						{
							// Normal trick: the leader's card sets the suit, and the highest rank
							// of that suit wins; other suits never win. If the leader plays the
							// clubs 5 and the others play the clubs 9, hearts ace and clubs jack,
							// the clubs jack wins.
							CardsCore.Cards.Suit da =
								v.PlayersCards[vP.Leader].PlayPile.bHL[0].Suit;
		
							vP.RoundWinner = -1;
							CardsCore.Cards.Rank vd = CardsCore.Cards.Rank.Unset;
							for(sbyte p = 0; p < v.NumPlayers; p++)
								{
									CardsCore.CardBasic c = v.PlayersCards[p].PlayPile.bHL[0];
									if(c.Suit == da && c.Rank > vd)
										{
											vd = c.Rank;
											vP.RoundWinner = p;
										}
								}

							if(vP.RoundWinner < 0)
								{
									log.N();
									return false;
								}
		
							// The trick is recorded in PrevTricks, which ComputeScores reads, and
							// all played cards go to the winner's win pile.
							ref GameTypes.TrickState w = ref vP.PrevTricks[vP.NumPrevTricks];
		
							w.Leader = vP.Leader;
							w.Winner = vP.RoundWinner;
		
							w.Cards.Clear(true);
							for(sbyte p = 0; p < v.NumPlayers; p++)
								{
									w.Cards.AddCard(in v.PlayersCards[p].PlayPile.bHL[0], false);
								}
							vP.NumPrevTricks++;
		
							for(int i = 0; i < v.NumPlayers; i++)
								{
									ref GameTypes.PlayerPiles r = ref v.PlayersCards[i];
									CardsCore.CardBasic i0 = r.PlayPile.bHL[0];
									r.PlayPile.bHL.Remove(i0, true);
									v.PlayersCards[vP.RoundWinner].WinPile.bHl.AddCard(in i0, false);
								}
						}

					if(kth != true)
						{
							// While seat 0 still holds 2 or more cards, the remaining hands are
							// searched for point cards: hearts, the queen of spades, and
							// IsSpecialBasic cards. The loops end at the first one found by moving
							// c and p past their limits.
							if(v.PlayersCards[0].Hand.CountCards() >= 2)
								{
									vP.NoPointCardsLeftInHand = true;
									for(int p = 0; p < v.NumPlayers; p++)
										{
											for(int c = 0; c < v.PlayersCards[p].Hand.CountCards(); c++)
												{
													CardsCore.CardBasic pc = v.PlayersCards[p].Hand.Cards[c];
													bool isPoint = false;
													if(pc.Suit == CardsCore.Cards.Suit.Hearts)
														{ isPoint = true; }
													else if(pc.Suit == CardsCore.Cards.Suit.Spades
															&& pc.Rank == CardsCore.Cards.Rank.Queen)
														{ isPoint = true; }
													else if(options.IsSpecialBasic(pc))
														{ isPoint = true; }

													if(isPoint)
														{
															vP.NoPointCardsLeftInHand = false;
															c = 52;
															p = v.NumPlayers;
														}
												}
										}
								}

							// With no point cards left, every remaining card goes to its holder's
							// own win pile, and the hand ends below without being played out.
							if(vP.NoPointCardsLeftInHand == true)
								{
									if(logLevel > 0 && itKey > 0)
										{
											log.F("No point cards left in hand.");
										}

									for(int p = 0; p < v.NumPlayers; p++)
										{
											ref GameTypes.PlayerPiles q = ref v.PlayersCards[p];
											int ct = q.Hand.CountCards();
											for(int i = 0; i < ct; i++)
												{
													CardsCore.CardBasic bi = q.Hand.Cards[0];
													q.Hand.Cards.Remove(bi, true);
													q.WinPile.bHl.AddCard(in bi, false);
												}
										}
								}
						}
				}

			//-------

			GetClientNotifier()?.ApplyWithFlags(in v, kth, vP.NoPointCardsLeftInHand);

			//-------

			if(isHandDone == true)
				{
					if(logLevel > 0 && itKey > 0)
						{
							log.F("Round " + vP.NumRounds + " done (hand complete).");
						}
				}
			else
				{
					if(kth == true)
						{
							if(logLevel > 0 && itKey > 0)
								{
									log.F("Round " + vP.NumRounds + " done (took all tricks).");
								}
						}
					else if(vP.NoPointCardsLeftInHand == true)
						{
							if(logLevel > 0 && itKey > 0)
								{
									log.F("Round " + vP.NumRounds + " done (no point cards left).");
								}
						}
					else
						{
							if(vP.RoundWinner < 0)
								{
									log.i("Round winner is not set.");
									RequestSync();
									return false;
								}

							//---

							v.PreviousRound = v.RoundState;
							// The finished round is copied to PreviousRound before the winner
							// becomes leader, so clients receive both the new round and the last
							// trick.
							v.PreviousRound.CopyFrom(in v.RoundState);

							vP.Leader = vP.RoundWinner;
							vP.CurPlayer = vP.Leader;
							vP.RoundWinner = -1;
							vP.NumRounds++;

							//---

							for(int i = 0; i < v.NumPlayers; i++)
								{
									ref GameTypes.PlayedCard pp = ref vP.Players[i];
									pp.HasPlayed = false;
									pp.CardPlayed.Clear();
								}

							if(logLevel > 0 && itKey > 0)
								{
									log.F($"Round {vP.NumRounds-1}"
										+ $" done (next round leader {vP.Leader}).");
								}
						}
				}

			// The hand ends when it was already done, when seat 0 has no cards left, or when no
			// point cards remain.
			if(isHandDone == true
					|| v.PlayersCards[0].Hand.CountCards() <= 0
					|| vP.NoPointCardsLeftInHand == true)
				{
					if(EndHand() != true)
						{ return false; }
					return true;
				}

			if(kth != true)
				{
					// The new leader's claim eligibility is worked out again after every normal
					// trick; after a claim it is left as it is.
					vP.Players[vP.Leader].CanTakeAllTricks = CheckShootTheMoon();
				}

			return true;
		}
		// =========================================================
		public sbyte CheckShootTheMoon()
		{
			//--------

			ref GameTypes.GameVariables v = ref GetVars();
			// Returns 1 when the leader may claim every remaining trick, otherwise 0. The leader
			// must be a valid seat whose turn it is.
			ref GameTypes.RoundState vP = ref v.RoundState;

			//--------

			if(vP.Leader < 0 || vP.Leader >= v.NumPlayers)
				{
					log.i($"Bad leader {vP.Leader} ({v.NumPlayers}).");
					return 0;
				}
			if(vP.Leader != vP.CurPlayer)
				{
					log.i($"Leader {vP.Leader} is not current player {vP.CurPlayer}.");
					return 0;
				}

			//-------

			for(int i = 0; i < v.NumPlayers; i++)
				{
					// No hand may still hold the queen of spades.
					ref GameTypes.HandGroupState vtd = ref v.PlayersCards[i].Hand;
					for(int d = 0; d < vtd.CountCards(); d++)
						{
							if(vtd.Cards[d].HasSuitAndRank(CardsCore.Cards.Suit.Spades
								, CardsCore.Cards.Rank.Queen) == true)
									{ return 0; }
						}
				}

			// No claim while FindShooter finds exactly one seat holding point cards taken so far.
			if(FindShooter() >= 0)
				{ return 0; }

			ref GameTypes.HandGroupState vL = ref v.PlayersCards[vP.Leader].Hand;
			// The leader needs at least 3 cards, and no other seat may hold a higher card in any
			// suit the leader holds. A leader with the spades ace and the diamonds king and queen
			// qualifies only if nobody else holds the diamonds ace.
			if(vL.CountCards() < 3)
				{ return 0; }
				
			for(int i = 0; i < vL.CountCards(); i++)
				{
					for(int p = 0; p < v.NumPlayers; p++)
						{
							if(p == vP.Leader)
								{ continue; }

							ref GameTypes.HandGroupState vtf = ref v.PlayersCards[p].Hand;
							for(int d = 0; d < vtf.CountCards(); d++)
								{
									if(vtf.Cards[d].Suit == vL.Cards[i].Suit
											&& vtf.Cards[d].Rank > vL.Cards[i].Rank)
										{ return 0; }
								}
						}
				}

			if(logLevel > 0 && itKey > 0)
				{
					log.F("Leader " + vP.Leader + " can take all remaining tricks.");
				}

			return 1;
		}
		// =========================================================
		public bool EndHand()
		{
			// Closes a hand. All hands must be empty unless the no-point-cards ending applied.
			// When exactly one seat took point cards and option R is 2, scoring waits for that
			// seat to choose a shoot type; otherwise the hand is scored now.
			ref GameTypes.GameVariables v = ref GetVars();
			ref GameTypes.RoundState vP = ref v.RoundState;

			//-------
			// Check state

			if(vP.NoPointCardsLeftInHand != true)
				{
					for(int p = 0; p < v.NumPlayers; p++)
						{
							if(v.PlayersCards[p].Hand.CountCards() > 0)
								{
									log.i("P" + p + " still has "
										+ v.PlayersCards[p].Hand.CountCards() + " cards in hand.");
									return false;
								}
						}
				}
				
			//--------

			if(logLevel > 0 && itKey > 0)
				{
					log.F("*********");
					log.F("Hand over");
					log.F("*********");
				}
				
			//--------

			sbyte shr = FindShooter();
			if(shr >= 0 && options.GetFlagR() == 2)
				{
					vP.Players[shr].ShootType = -1;
					// Stores the seat plus one, so that 0 keeps meaning not waiting.
					// HandleShootType later checks for the same value and then calls ScoreHand.
					vP.WaitingForShootType = (sbyte)(shr + 1);

					if(logLevel > 0 && itKey > 0)
						{
							LogMessage("Waiting for shoot type from player " + shr + ".", 1);
						}

					return true;
				}
				
			//-------

			vP.WaitingForShootType = 0;
			
			ScoreHand();

			return true;
		}
		// =========================================================
		public bool HandleTookAllTricks(int client)
		{
			ref GameTypes.RoundState vP = ref GetVars().RoundState;

			// The claim is accepted only from the current leader, and only while CanTakeAllTricks
			// is exactly 1; ResolveTrick then takes the claim path. Its result is not checked, and
			// this method returns true.
			if(client != vP.Leader)
				{
					log.i($"Client ({client}) was not leader ({vP.Leader}).");
					return false;
				}
			if(vP.Players[vP.Leader].CanTakeAllTricks != 1)
				{
					log.i($"Leader ({vP.Leader}) cannot take all tricks ({vP.Players[vP.Leader].CanTakeAllTricks}).");
					return false;
				}

			if(setupOut > 0 && itKey > 0)
				{ LogMessage("Leader " + vP.Leader + " took all tricks.", 1); }

			ResolveTrick();

			return true;
		}
		// =========================================================
		public bool HandleShootType(in ProtocolHelper.ScoreInfo msg)
		{
			ref GameTypes.RoundState vt = ref GetVars().RoundState;

			// Messages up to one round away from NumRounds are accepted, so with NumRounds 12, ids
			// 11, 12 and 13 pass. Other ids are ignored but still return true.
			if(msg.Id != vt.NumRounds
				&& msg.Id != vt.NumRounds + 1
				&& msg.Id != vt.NumRounds - 1)
				{
					log.E("Ignoring shoot type for round "
						+ msg.Id + " (" + vt.NumRounds + ").");
		
					return true;
				}

			if(vt.WaitingForShootType <= 0)
				{
					log.i("Not waiting for shoot type.");
					return false;
				}

			// msg.Count is the seat and msg.Level the shoot type. The seat must match the one
			// EndHand is waiting for.
			if(vt.WaitingForShootType != msg.Count + 1)
				{
					log.i($"Waiting for shoot type for P{vt.WaitingForShootType-1}"
						+ $" not P{msg.Count}.");
					return false;
				}

			vt.Players[msg.Count].ShootType = msg.Level;

			vt.WaitingForShootType = 0;

			// A message tagged with the previous round also updates PreviousRound.
			if(msg.Id == vt.NumRounds-1)
				{
					GetVars().PreviousRound.Players[msg.Count].ShootType = msg.Level;
					GetVars().PreviousRound.WaitingForShootType = 0;
				}

			if(setupOut > 0 && itKey > 0)
				{
					log.F($"S: Got shoot type {msg.Level} for P{msg.Count}.");
				}

			//-------

			ScoreHand();

			return true;
		}
		// =========================================================
		public bool ScoreHand()
		{
			//--------

			ref GameTypes.GameVariables v = ref GetVars();

			// Trims the history first, so the slot at NumHandScoresRecorded exists and starts at
			// zero.
			TrimTrickHistory(ref v);

			//--------

			sbyte cu = FindShooter();
			sbyte shr = -1;
			// No single shooter: each seat scores the points in its own win pile, including -10
			// for each special card.
			if(cu < 0)
				{
					v.PlayerBurned[v.NumHandScoresRecorded] = -1;

					for(int p = 0; p < v.NumPlayers; p++)
						{
							for(int u = 0; u < v.PlayersCards[p].WinPile.A(); u++)
								{
									v.Players[p].ScoreHistory[v.NumHandScoresRecorded]
										+= GetCardPoints(options, in v.PlayersCards[p].WinPile.bHl[u]);
								}
						}
				}
			else
				{
					if(logLevel > 0 && itKey > 0)
						{ LogMessage($"P{cu} shot the moon.", 1); }

					v.PlayerBurned[v.NumHandScoresRecorded] = cu;
						
					// ------

					shr = options.GetFlagR();
					// The shoot type comes from option R, or from the shooter's choice when R is 2
					// (0 if none was made). Type 0 adds the shooter's non-special points to every
					// other seat, and any other type subtracts them from the shooter. With the
					// bonus option off and 26 points taken, type 0 gives each other seat 26, while
					// other types give the shooter -26.
					if(shr == 2)
						{
							shr = v.RoundState.Players[cu].ShootType;

							if(shr < 0)
								{
									log.i("Shoot type not set.");
									shr = 0;
								}
						}

					// ------

					if(shr == 0)
						{
							for(int i = 0; i < v.NumPlayers; i++)
								{
									if(i != cu)
										{
											for(int u = 0; u < v.PlayersCards[cu].WinPile.A(); u++)
												{
													if(options.IsSpecialBasic(v.PlayersCards[cu].WinPile.bHl[u]) != true)
														{
															v.Players[i].ScoreHistory[v.NumHandScoresRecorded]
																+= GetCardPoints(options, in v.PlayersCards[cu].WinPile.bHl[u]);
														}
												}
										}
								}
						}
					else
						{
							for(int i = 0; i < v.PlayersCards[cu].WinPile.A(); i++)
								{
									if(options.IsSpecialBasic(v.PlayersCards[cu].WinPile.bHl[i]) != true)
										{
											v.Players[cu].ScoreHistory[v.NumHandScoresRecorded] -=
												GetCardPoints(options, in v.PlayersCards[cu].WinPile.bHl[i]);
										}
								}
						}

					// With option Z set, special cards are still scored for whoever holds them
					// after a shoot.
					if(options.GetFlagZ() > 0)
						{
							for(int i = 0; i < v.NumPlayers; i++)
								{
									for(int i0 = 0; i0 < v.PlayersCards[i].WinPile.A(); i0++)
										{
											if(options.IsSpecialBasic(v.PlayersCards[i].WinPile.bHl[i0]) == true)
												{
													v.Players[i].ScoreHistory[v.NumHandScoresRecorded]
														+= GetCardPoints(options, in v.PlayersCards[i].WinPile.bHl[i0]);
												}
										}
								}
						}
				}

			// txd holds this hand's score for each seat. It is added to each running Score and
			// also passed to the notifier.
			short[] txd = new short[v.NumPlayers];

			for(sbyte i = 0; i < v.NumPlayers; i++)
				{
					txd[i] = v.Players[i].ScoreHistory[v.NumHandScoresRecorded];
					v.Players[i].Score += txd[i];
				}

			// NumHandScoresRecorded moves to the next history slot and is capped by
			// TrimTrickHistory; NumHandScoresCounter only grows.
			v.NumHandScoresRecorded++;
			v.NumHandScoresCounter++;

			v.RoundState.NoPointCardsLeftInHand = false;

			// ---

			var cz = GetClientNotifier();
			// The notifier gets null when there is no shooter and when there is no shoot type.
			if(cz != null)
				{
					sbyte? csx;
					if(cu < 0)
						{ csx = null; }
					else
						{ csx = cu; }
					sbyte? csxx;
					if(shr < 0)
						{ csxx = null; }
					else
						{ csxx = shr; }
					cz.ApplyWithLimits(in v, csx, csxx, txd);
				}

			// ---

			CheckGameOver();

			// A finished game moves to WaitingForShoot, which UpdateGameState logs as game over,
			// and gameOverHandler is called. Otherwise the game moves to RoundOver and waits for
			// StartNextHand.
			if(v.GameOver == true)
				{
					GetClientNotifier()?.ApplyToGame(in v);

					v.MainState = GameTypes.MainState.WaitingForShoot;

					if(logLevel > 0 && itKey > 0)
						{
							log.F("*********");
							log.F("GAME OVER");
							log.F("*********");
						}

					gameOverHandler();
				}
			else
				{
					v.MainState = GameTypes.MainState.RoundOver;
				}

			// ---

			var msgx = new ProtocolHelper.ResultWrapper();

			// Clients get a network-order copy of the hand's final variables as Message14.
			msgx.Result = v; msgx.Result.CopyFrom(in v);
			GameTypes.GameVariables vPxx = msgx.Result;
			ConvertVarsForNetwork(ref vPxx, true);
			msgx.Result = vPxx;

			BroadcastMessage(ProtocolHelper.MessageType.Message14, msgx);

			return true;
		}
		// =========================================================
		public static void TrimTrickHistory(ref GameTypes.GameVariables vars)
		{
			//-------

			if(vars.NumHandScoresRecorded >= 50)
				{
					// Keeps the history index within 0 to 49. Once 50 hands are stored, entries
					// shift down by one, the oldest is dropped, and slot 49 is cleared. The slot
					// at NumHandScoresRecorded is then reset for the coming hand, so 50 becomes 49
					// and ScoreHand fills slot 49.
					vars.NumHandScoresRecorded = 50;

					for(int i = 1; i < 50; i++)
						{
							vars.PlayerBurned[i-1] = vars.PlayerBurned[i];
							for(int x = 0; x < 5; x++)
								{
									vars.Players[x].ScoreHistory[i-1] = vars.Players[x].ScoreHistory[i];
								}
						}
					vars.NumHandScoresRecorded = 49;
					vars.PlayerBurned[49] = -1;
					for(int y = 0; y < 5; y++)
						{
							vars.Players[y].ScoreHistory[49] = 0;
						}
				}
			vars.PlayerBurned[vars.NumHandScoresRecorded] = -1;
			for(int x = 0; x < vars.NumPlayers; x++)
				{
					vars.Players[x].ScoreHistory[vars.NumHandScoresRecorded] = 0;
				}

			return;
		}
		// =========================================================
		public sbyte FindShooter()
		{
			ref GameTypes.GameVariables vars = ref GetVars();

			// Counts the seats whose win pile holds at least one card worth positive points; the
			// inner loop stops at the first such card. Returns that seat when exactly one seat
			// qualifies, and -1 when none or several do. Special cards, worth -10, never count.
			int ctx = 0;
			sbyte p = -1;
			for(sbyte x = 0; x < vars.NumPlayers; x++)
				{
					for(int d = 0; d < vars.PlayersCards[x].WinPile.A(); d++)
						{
							if(GetCardPoints(options, in vars.PlayersCards[x].WinPile.bHl[d]) > 0)
							{
								ctx++;
								p = x;
								d = 52;
							}
						}
				}

			if(ctx > 1)
				{ return -1; }

			return p;
		}
		// =========================================================
		public static short GetCardPoints(GameOptions ra, in CardsCore.CardBasic c)
		{
			if(ra == null)
				{
					Log2.LogNoteD();
					return 0;
				}

			// Special cards score -10. With the bonus option, hearts score their Rank value and
			// the queen of spades scores 25. Otherwise each heart scores 1 and the queen 13, so a
			// full set is 26. All other cards score 0, as does every card when options is null.
			if(ra.IsSpecialBasic(c) == true)
				{ return -10; }

			if(ra.IsBonusEnabled() > 0)
				{
					if(c.Suit == CardsCore.Cards.Suit.Hearts){ return (sbyte) c.Rank; }

					var vw = c;
					if(vw.HasSuitAndRank(CardsCore.Cards.Suit.Spades, CardsCore.Cards.Rank.Queen))
						{ return 25; }
				}
			else
				{
					if(c.Suit == CardsCore.Cards.Suit.Hearts){ return 1; }

					var vw = c;
					if(vw.HasSuitAndRank(CardsCore.Cards.Suit.Spades, CardsCore.Cards.Rank.Queen))
						{ return 13; }
				}

			return 0;
		}

		#endregion
		#region Functions 20

		// =========================================================
		public bool StartNextHand(bool doit)
		{
			ref GameTypes.GameVariables v = ref GetVars();

			// ------

			if(v.MainState != GameTypes.MainState.RoundOver)
				{
					// Works only from RoundOver. doit false suppresses the log line for the
					// wrong-state case.
					if(!doit)
						{ return false; }

					log.i("Main state is " + v.MainState + ".");
					return false;
				}

			//-------

			for(sbyte p = 0; p < 5; p++)
				{
					// Win piles and pass info are cleared for all five slots, because DealHands
					// refuses to deal while any pile still holds cards.
					v.PlayersCards[p].WinPile.bHl.Clear(true);

					v.PassState.Players[p] = default(GameTypes.CardPassInfo);
					v.PassState.Players[p].Initialize();
				}

			SetupForNewHand();

			return true;
		}
		// =========================================================
		public bool CheckGameOver()
		{
			ref GameTypes.GameVariables v = ref GetVars();

			//-------

			int z = options.GetWinScore();

			// The game ends once any Score reaches the win score from options.
			bool aSS = false;

			for(int p = 0; p < v.NumPlayers; p++)
				{
					if(v.Players[p].Score >= z)
						{ aSS = true; }
				}
			if(aSS != true)
				{ return false; }

			// ---

			int vgs;
			int vgb;
			// vgb comes back as the lowest score and vgs as the highest. Seats with the lowest
			// score are the winners and seats with the highest are the losers, so ties give
			// several of each. Scores 102, 40, 40 and 77 with target 100 make seats 1 and 2
			// winners and seat 0 the loser.
			GetScoreExtremes(out vgs, out vgb);

			//--------

			v.NumGameWinners = 0;
			v.NumGameLosers = 0;
			for(sbyte p = 0; p < v.NumPlayers; p++)
				{
					if(v.Players[p].Score == vgb)
						{
							v.GameWinners[v.NumGameWinners] = p;
							v.NumGameWinners++;
						}
					if(v.Players[p].Score == vgs)
						{
							v.GameLosers[v.NumGameLosers] = p;
							v.NumGameLosers++;
						}
				}

			v.GameOver = true;

			//--------

			return true;
		}
		// =========================================================
		private void GetScoreExtremes(out int vgs, out int vgb)
		{
			ref GameTypes.GameVariables vars = ref GetVars();

			// Seat 0 seeds both values, so negative scores are handled correctly.
			vgb = 0;
			vgs = 0;
			for(int i = 0; i < vars.NumPlayers; i++)
				{
					if(i == 0 || vars.Players[i].Score < vgb)
						{ vgb = vars.Players[i].Score; }
					if(i == 0 || vars.Players[i].Score > vgs)
						{ vgs = vars.Players[i].Score; }
				}

			return;
		}
		// =========================================================
		public bool IsLowestScorePlayer(sbyte client){ return IsLowestScore(GetVars(), client); }
		public static bool IsLowestScore(in GameTypes.GameVariables vars, sbyte client)
		{
			// The local copy is used only for IsSetUp(true). Returns false for an invalid setup or
			// an out-of-range seat; otherwise true when the seat ties for the lowest score.
			var vd = vars;

			if(vd.IsSetUp(true) != true)
				{
					Log2.LogNoteH();
					return false;
				}

			if(client < 0 || client >= vars.NumPlayers)
				{ Log2.LogStep("Bad player: " + client); return false; }

			int vgb = 0;
			for(int i = 0; i < vars.NumPlayers; i++)
				{
					if(i == 0 || vars.Players[i].Score < vgb)
						{ vgb = vars.Players[i].Score; }
				}

			if(vars.Players[client].Score == vgb)
				{ return true; }

			return false;
		}
		// ---------------------------------------------------------
		public bool IsHighestScorePlayer(sbyte client){ return IsHighestScore(GetVars(), client); }
		public static bool IsHighestScore(in GameTypes.GameVariables vars, sbyte client)
		{
			// Works like IsLowestScore, but for the highest score.
			var vd = vars;

			if(vd.IsSetUp(true) != true)
				{
					Log2.LogNoteH();
					return false;
				}

			if(client < 0 || client >= vars.NumPlayers)
				{ Log2.LogStep($"Bad player: {client}"); return false; }

			int vgs = 0;
			for(int i = 0; i < vars.NumPlayers; i++)
				{
					if(i == 0 || vars.Players[i].Score > vgs)
						{ vgs = vars.Players[i].Score; }
				}

			if(vars.Players[client].Score == vgs)
				{ return true; }

			return false;
		}
		// ---------------------------------------------------------
		public float GetHighestScoreRatio()
			{ return ComputeHighestScoreRatio(GetVars(), options.GetWinScore()); }
		public static float ComputeHighestScoreRatio(in GameTypes.GameVariables vars, int rac)
		{
			var vd = vars;

			if(vd.IsSetUp(true) != true)
				{
					Log2.LogNoteH();
					return 0F;
				}

			// Highest score divided by the win score, so 75 of 100 gives 0.75; values above 1 are
			// possible once a score passes the target. Returns 0 for a bad setup or a win score
			// that is not positive.
			if(rac <= 0)
				{ Log2.LogStep("Bad game length."); return 0F; }

			int vgs = 0;
			for(int i = 0; i < vars.NumPlayers; i++)
				{
					if(i == 0 || vars.Players[i].Score > vgs)
						{ vgs = vars.Players[i].Score; }
				}

			var val = (float)vgs/(float)rac;

			return val;
		}
		// ---------------------------------------------------------
		public bool UnfreezePassing(uint ELCount)
		{
			ref GameTypes.GameVariables v = ref GetVars();

			//-------

			ref GameTypes.PassRoundState vN = ref v.PassState;

			if(passUnfreeze > 0)
				{ log.E("(PassUnfreeze) Frozen while passing (" + ELCount + ")."); }

			// A Random-direction hand has nothing to pass, so this returns false and the caller
			// requests a sync.
			if(vN.PassDirection == GameTypes.PassDirection.Random) // Hold
				{
					log.i("No passing to be done.");
					return false;
				}

			//-------

			for(sbyte p = 0; p < v.NumPlayers; p++)
				{
					// Finds the first seat still short of StartNumCardsToPass. Every seat before
					// it has its passes rebroadcast as Message7, and that seat is sent its hand
					// and pass pile as Message17. Only that first seat is handled per stall, and
					// if none is found the method returns false.
					if(vN.Players[p].PassedCount < v.StartNumCardsToPass)
						{
							if(passUnfreeze > 0)
								{ log.E($"(PassUnfreeze) Player {p} has passed {vN.Players[p].PassedCount} card(s)."); }

							if(p > 0)
								{
									for(sbyte i = 0; i < p; i++)
										{
											var msgx = new ProtocolHelper.CardGroupInfo();
											msgx.CreateGroup();
											msgx.PlayerNum = i;
											msgx.Group = new CardsCore.CardBasicGroup(
												vN.Players[i].CardsPassed, vN.Players[i].PassedCount);
											BroadcastMessage(ProtocolHelper.MessageType.Message7, msgx);
										}
								}

							var msgxx = new ProtocolHelper.DealInfo(); 
							msgxx.Mode = p;
							msgxx.Hand.Cards = new CardsCore.CardBasicGroup(
								v.PlayersCards[p].Hand.Cards);
							msgxx.Trick.Cards = new CardsCore.CardBasicGroup(
								v.PlayersCards[p].PassPile.Cards);
							SendToClient(p, ProtocolHelper.MessageType.Message17, msgxx);

							return true;
						}
				}

			log.i("Did not handle un-Freeze (pass).");

			return false;
		}
		// ---------------------------------------------------------
		public bool UnfreezeReadyToPlay(uint ELCount)
		{
			//-------

			if(passUnfreeze > 0)
				{ log.E("(ReadyToStartPlayingUnfreeze) Frozen while waiting to play (" + ELCount + ")."); }

			log.E("(ReadyToStartPlayingUnfreeze) Asking all if ready to start playing.");

			// Message8 goes only to seats whose ready flag, HasPassed, is still false.
			for(sbyte tad = 0; tad < GetVars().NumPlayers; tad++)
				{
					if(GetVars().Players[tad].HasPassed == false)
						{
							SendSignalToClient(tad, ProtocolHelper.MessageType.Message8);
						}
				}

			return true;
		}
		// ---------------------------------------------------------
		public bool SendPassCardsTo(sbyte ky)
		{
			ref GameTypes.GameVariables v = ref GetVars();

			//-------

			ref GameTypes.PassRoundState vN = ref v.PassState;

			// Answers a client's request for pass cards by sending ky the pass groups of seats
			// from 0 upward, stopping at the first seat that has not finished passing. Returns
			// false if a send failed or the hand has no passing.
			if(vN.PassDirection == GameTypes.PassDirection.Random) // Hold
				{
					log.i("No passing to be done.");
					return false;
				}

			if(logLevel > 0)
				{
					LogMessage($"Sending pass cards to player {ky} as requested.", 1);
				}

			bool ok = true;
			for(sbyte p = 0; p < v.NumPlayers; p++)
				{
					if(vN.Players[p].PassedCount >= v.StartNumCardsToPass)
						{
							var msgx = new ProtocolHelper.CardGroupInfo();
							msgx.CreateGroup();
							msgx.PlayerNum = p;
							msgx.Group = new CardsCore.CardBasicGroup(
								vN.Players[p].CardsPassed);
							if(SendToClient(ky, ProtocolHelper.MessageType.Message7, msgx) != true)
								{ ok = false; }
						}
					else
						{
							return ok;
						}
				}

			return ok;
		}
		// =========================================================
		public bool UnfreezePlaying(uint ELCount)
		{
			if(passUnfreeze > 0)
				{ log.E("(PlayUnfreeze) Frozen while playing (" + ELCount + ")."); }

			ref GameTypes.GameVariables v = ref GetVars();

			//-------

			ref GameTypes.RoundState vP = ref v.RoundState;

			// A pending shoot-type choice is handled first: Message22 goes to the waiting seat,
			// which is stored as seat plus one.
			if(vP.WaitingForShootType > 0)
				{
					if(passUnfreeze > 0)
						{ log.E("(PlayUnfreeze) Waiting for shoot type."); }
					SendSignalToClient((sbyte)(vP.WaitingForShootType-1), ProtocolHelper.MessageType.Message22);
					return true;
				}

			if(vP.Leader < 0)
				{ log.i("Leader not set."); return false; }

			// With no tricks left, or after the no-point-cards ending, the final variables are
			// rebroadcast as Message14 and false is returned, so the caller also requests a sync.
			if(vP.NumRounds >= v.StartNumCardsPerPlayer || vP.NoPointCardsLeftInHand == true)
				{
					if(passUnfreeze > 0)
						{ log.E($"(PlayUnfreeze) No rounds left to play [{vP.NoPointCardsLeftInHand}]."); }

					var msgx = new ProtocolHelper.ResultWrapper();

					msgx.Result = v;
					msgx.Result.CopyFrom(in v);
					GameTypes.GameVariables vPxx = msgx.Result;
					ConvertVarsForNetwork(ref vPxx, true);
					msgx.Result = vPxx;

					BroadcastMessage(ProtocolHelper.MessageType.Message14, msgx);

					return false;
				}

			//-------

			// Is leader able to take all tricks?

			if(vP.Players[vP.Leader].CanTakeAllTricks == 1)
				{
					// No need for request to clients.
					if(passUnfreeze > 0)
						{ log.E("(PlayUnfreeze) Waiting for leader to take all tricks."); }
					// A leader who is able to claim is prompted with Message21 instead of being
					// sent its hand.
					SendSignalToClient(vP.Leader, ProtocolHelper.MessageType.Message21);
					return true;
				}

			//------

			for(sbyte tad = 0; tad < v.NumPlayers; tad++)
				{
					// Seats are checked in turn order from the leader, so with leader 3 of 4 the
					// order is 3, 0, 1, 2. For the first seat that has not yet played, the turn
					// state is broadcast to everyone, and that seat is sent its own hand and the
					// round number as Message20.
					sbyte ub = (sbyte)(vP.Leader + tad);
					if(ub >= v.NumPlayers)
						{ ub -= v.NumPlayers; }

					if(vP.Players[ub].HasPlayed == false)
						{
							if(passUnfreeze > 0)
								{ log.E("(PlayUnfreeze) Player " + ub + " has not played in round "
									+ vP.NumRounds + "."); }

							var msgxz = new ProtocolHelper.TurnPair();

							// Make copies
							msgxz.Leader = v.RoundState; msgxz.Leader.CopyFrom(in v.RoundState);
							msgxz.Target = v.PreviousRound; msgxz.Target.CopyFrom(in v.PreviousRound);
							BroadcastMessage(ProtocolHelper.MessageType.Message12, msgxz);

							var msgx = new ProtocolHelper.ActionInfo();

							msgx.Kind = vP.NumRounds;
							msgx.Flag = ub;
							msgx.Pile.Cards = new CardsCore.CardBasicGroup(
								v.PlayersCards[ub].Hand.Cards);

							SendToClient(ub, ProtocolHelper.MessageType.Message20, msgx);

							return true;
						}
				}

			log.i("Did not handle un-Freeze (play).");
			return false;
		}
		// ---------------------------------------------------------
		public bool SendReadyToPlay(sbyte p)
		{
			ref GameTypes.GameVariables v = ref GetVars();

			// Works only after StartPlaying has run; repeats the Message10 start message to one
			// seat.
			if(v.IsReadyToPlay != true)
				{ log.i("We are not ready to play yet."); return false; }

			var msgx = new ProtocolHelper.PlayerStatus();
			msgx.Status = (sbyte) v.MainState;

			msgx.Player = v.RoundState; msgx.Player.CopyFrom(in v.RoundState);

			SendToClient(p, ProtocolHelper.MessageType.Message10, msgx);

			if(logLevel > 0)
				{
					LogMessage($"Sending ready to play message to player {p} as requested.", 1);
				}

			return true;
		}
		// =========================================================
		private bool CheckIntegrity(out bool ok)
		{
			//--------

			ref GameTypes.GameVariables v = ref GetVars();
			// ok is the serious-problem flag that SendVarsToClient checks, and the return value
			// reports problems that were not repaired. Invalid variables count as serious.
			if(AreVarsValid() != true)
				{ log.S(); ok = true; return false; }

			//-------

			bool allOk = true;
			ok = false;

			// From Passing to RoundOver by enum value, a seat with no cards in its hand, play pile
			// or win pile is serious, unless the win piles together hold 51 or more cards, since
			// then the hand has been played out.
			if((sbyte) v.MainState >= (sbyte) GameTypes.MainState.Passing
					&& (sbyte) v.MainState <= (sbyte) GameTypes.MainState.RoundOver)
				{
					for(int i = 0; i < v.NumPlayers; i++)
						{
							ref GameTypes.PlayerPiles q = ref v.PlayersCards[i];
							if(q.Hand.CountCards() + q.PlayPile.A() + q.WinPile.A() <= 0)
								{
									if(v.PlayersCards.Sum(x => x.WinPile.A()) < 51)
										{
											log.i($"Player {i} has no cards.");
											ok = true;
											return false;
										}
								}
						}
				}

			if(v.MainState == GameTypes.MainState.Passing)
				{
					for(int i = 0; i < v.NumPlayers; i++)
						{
							ref GameTypes.PlayerPiles q = ref v.PlayersCards[i];
							ref GameTypes.CardPassInfo bf = ref v.PassState.Players[i];

							// During Passing, a seat whose pass pile count does not match
							// PassedCount is repaired by moving the recorded cards from hand to
							// pass pile, but only when every one of them is still in the hand.
							// Otherwise the mismatch is reported.
							if(bf.PassedCount != q.PassPile.CountCards() && bf.PassedCount > 0)
								{
									// Passed cards but don't have them in pass pile.

									bool kth = true;
									for(int p = 0; p < bf.PassedCount; p++)
										{
											CardsCore.CardBasic zz = bf.CardsPassed[p];
											if(q.Hand.Cards.ContainsCard(zz) != true)
												{ kth = false; }
										}
									if(kth == true)
										{
											log.E("(Integrity) Moving " + bf.PassedCount
												+ " card(s) from hand to pass pile"
												+ " for player " + i + ".");

											for(int p = 0; p < bf.PassedCount; p++)
												{
													CardsCore.CardBasic zz = bf.CardsPassed[p];
													if(q.Hand.Cards.Remove(zz, true) == true)
														{
															q.PassPile.Cards.AddCard(in zz, false);
														}
												}
										}
									else
										{
											log.E("(Integrity) Player " + i + " has passed "
												+ bf.PassedCount + " cards"
												+ " but has " + q.PassPile.CountCards() + " in pass pile.");

											allOk = false;
										}
								}

							// ------

							bool aof = true;
							// Each recorded card is then compared with the pass pile in order;
							// mismatches are only logged.
							if(bf.PassedCount == q.PassPile.CountCards())
								{
									for(int p = 0; p < bf.PassedCount; p++)
										{
											if(bf.CardsPassed[p].IsSameAs(in q.PassPile.Cards[p]) != true)
												{
													log.E("(Integrity) CardsToPass(" + p
														+ ") is " + bf.CardsPassed[p]
														+ " not " + q.PassPile.Cards[p] + "."); 
													aof = false;
												} 
										}
								}
							else
								{ aof = false; }
							if(aof != true)
								{
									log.E("(Integrity) (NOT) Aligning cards passed"
										+ " with pass pile for player " + i + ".");
								}
						}
				}

			//-------

			return allOk;
		}

		#endregion
		#region Messages

		// =========================================================
		public bool HandleIncomingMessage(sbyte client, ProtocolHelper.MessageType msgType, byte[] data)
		{
			ref GameTypes.GameVariables v = ref GetVars();

			// The sending seat must be in range before any handler runs. Each case returns true
			// once its payload has been read and handled. A payload that fails to deserialize, or
			// data on a signal-only message, falls through to the error log and returns false.
			if(client < 0 || client >= v.NumPlayers)
				{
					log.i($"Bad client num {client} ({v.NumPlayers}) for msg {msgType}.");
					return false;
				}

			if(logLevel >= 2)
				{ LogMessage($"Incoming {msgType} from C{client}.", 1); }

			switch(msgType)
				{
					case ProtocolHelper.MessageType.Message1:
						{
							var msgx = NetworkMessages.DeserializeObject<ProtocolHelper.SeatInfo>(data);
							if(msgx != null)
								{
									SendVarsToClient(client, msgx, false);
									return true;
								}
						}
						break;

					// Dealing done: Rounds goes from 0 to 1; repeat or late messages are ignored.
					case ProtocolHelper.MessageType.Message4:
						if(!NetworkMessages.HasData(data))
							{
								if(v.Players[client].Rounds == 1)
									{
										LogMessage("Ignoring finished dealing message [p " + client + "] as have already.", 1);
										return true;
									}
								if(v.Players[client].Rounds != 0)
									{
										log.i($"Got dealing done from client {client} when var is {v.Players[client].Rounds}.");
										return true;
									}
								v.Players[client].Rounds = 1;
								return true;
							}
						break;

					case ProtocolHelper.MessageType.Message6:
						{
							var msgx = NetworkMessages.DeserializeObject<ProtocolHelper.CardGroupInfo>(data);
							if(msgx != null)
								{
									HandlePassCards(client, in msgx);
									return true;
								}
						}
						break;

					case ProtocolHelper.MessageType.Message9:
						if(!NetworkMessages.HasData(data))
							{
								HandleReadyToStart(client);
								return true;
							}
						break;

					case ProtocolHelper.MessageType.Message11:
						{
							var msgx = NetworkMessages.DeserializeObject<ProtocolHelper.CardPlay>(data);
							if(msgx != null)
								{
									HandlePlayCard(client, in msgx);
									return true;
								}
						}
						break;

					case ProtocolHelper.MessageType.Message13:
						if(!NetworkMessages.HasData(data))
							{
								HandleTookAllTricks((int) client);
								return true;
							}
						break;

					case ProtocolHelper.MessageType.Message15:
						{
							var msgx = NetworkMessages.DeserializeObject<ProtocolHelper.ScoreInfo>(data);
							if(msgx != null)
								{
									HandleShootTypeMessage(client, in msgx);
									return true;
								}
						}
						break;

					case ProtocolHelper.MessageType.Message18:
						if(!NetworkMessages.HasData(data))
							{
								SendPassCardsTo(client);
								return true;
							}
						break;

					case ProtocolHelper.MessageType.Message19:
						if(!NetworkMessages.HasData(data))
							{
								SendReadyToPlay(client);
								return true;
							}
						break;

					case ProtocolHelper.MessageType.Message25:
						{
							var msgx = NetworkMessages.DeserializeObject<ProtocolHelper.NumberMessage>(data);
							if(msgx != null)
								{
									HandleRevealedHandScore(client, in msgx);
									return true;
								}
						}
						break;

					case ProtocolHelper.MessageType.Message23:
						if(NetworkMessages.DeserializeObject<ProtocolHelper.FlagMessage>(data) != null)
							{
								RequestSync();
								return true;
							}
						break;

					default:
						// Message types from 100 to 199 are dropped with only a log line;
						// PosDealing is used here only as the number 100.
						if((byte) msgType >= PosDealing && (byte) msgType <= 199)
							{
								log.E($"Ignoring MpPmg message {msgType} from client {client}.");
							}
						else
							{
								log.i($"Unexpected message {msgType} from client {client}.");
							}
						return false;
				}

			log.i($"Error in message {msgType} from client {client}.");
			return false;
		}
		// =========================================================
		public bool SendToClient<T>(sbyte client, ProtocolHelper.MessageType msgType, T msg) where T : new()
		{
			if(logLevel >= 2)
				{ LogMessage($"Sending {msgType} to C{client}", 1); }

			lastSendTimes[client] = form.Time;

			if(client < 0 || client >= GetVars().NumPlayers)
				{
					log.i("Bad client num " + client + " (" + GetVars().NumPlayers
						+ ") for msg " + msgType + ".");
					return false;
				}

			// The payload is packed with automatic compression. A null packet fails without
			// calling sendHandler; otherwise the result is whatever sendHandler returns.
			NetworkMessages.NetworkPacket packet = NetworkMessages.BuildPacket<T>(msg, (byte) msgType,
				NetworkMessages.CompressionMethod.Auto);
			if(packet == null)
				{ return false; }

			return sendHandler(client, packet);
		}
		// ---------------------------------------------------------
		public bool SendSignalToClient(sbyte client, ProtocolHelper.MessageType msgType)
		{
			// A signal is a message with a null payload.
			return SendToClient<object>(client, msgType, null);
		}
		// ---------------------------------------------------------
		public bool BroadcastMessage<T>(ProtocolHelper.MessageType msgType, T msg) where T : new()
		{
			if(logLevel >= 2)
				{ LogMessage($"Sending {msgType} to all clients.", 1); }

			bool ok = true;
			// A packet is built for each seat, and a failure for one seat sets the result to false
			// without stopping the sends to the rest.
			for(sbyte p = 0; p < GetVars().NumPlayers; p++)
				{
					lastSendTimes[p] = form.Time;

					NetworkMessages.NetworkPacket packet = NetworkMessages.BuildPacket<T>(msg, (byte) msgType,
						NetworkMessages.CompressionMethod.Auto);
					if(packet == null)
						{ ok = false; }
					else if(sendHandler(p, packet) != true)
						{ ok = false; }
				}

			return ok;
		}
		// ---------------------------------------------------------
		public bool BroadcastSignal(ProtocolHelper.MessageType msgType)
		{
			return BroadcastMessage<object>(msgType, null);
		}
		// =========================================================
		public bool SendVarsToClient(sbyte client, ProtocolHelper.SeatInfo msg, bool force)
		{
			ref GameTypes.GameVariables v = ref GetVars();

			if(client < 0 || client >= v.NumPlayers)
				{
					log.i("Bad client num " + client + " (" + v.NumPlayers + ").");
					return false;
				}

			// Without force, msg.PlayerNum says why the client asked. 1 needs at least Dealing, 2
			// at least Passing and 4 at least Scoring; a request that arrives too early is skipped
			// but reported as success. 8 and 99 are always sent with a log line, 98 is sent
			// silently, and other values are refused.
			if(!force)
				{
					if(msg.PlayerNum == 1)
						{
							if((sbyte) v.MainState < (sbyte) GameTypes.MainState.Dealing)
								{
									if(logLevel >= 2)
										{ log.e("Not sending server vars as deal not ready yet [client:" + client + "]."); }
									return true;
								}
						}
					else if(msg.PlayerNum == 2)
						{
							if((sbyte) v.MainState < (sbyte) GameTypes.MainState.Passing)
								{
									if(logLevel >= 2)
										{ log.e("Not sending server vars as not passing cards yet [client:" + client + "]."); }
									return true;
								}
						}
					else if(msg.PlayerNum == 4)
						{
							if((sbyte) v.MainState < (sbyte) GameTypes.MainState.Scoring)
								{
									if(logLevel >= 2)
										{ log.e("Not sending server vars as not playing yet [client:" + client + "]."); }
									return true;
								}
						}
					else if(msg.PlayerNum == 8)
						{
							if(logLevel > 0)
								{ log.e("Sending server vars due to game error [client:" + client + "]."); }
						}
					else if(msg.PlayerNum == 99)
						{
							if(logLevel > 0)
								{ log.e("Sending server vars to taken over client (not verified correctly) [client:" + client + "]."); }
						}
					else if(msg.PlayerNum != 98)
						{
							log.i($"Unexpected for what in message [client:{msg.PlayerNum}], {client}].");
							return false;
						}
				}

			// Runs before every send and may repair pass piles as it goes; only a serious problem
			// stops the send.
			CheckIntegrity(out bool serious);
			if(serious)
				{
					log.i("Serious problem.");
					return false;
				}

			// The copy carries msg.Limit as ReplayStep and is converted to network byte order.
			// Forced sends use Message3, requested ones Message2.
			GameTypes.GameVariables vars = game.Variables;
			vars.CopyFrom(in game.Variables);
			vars.ReplayStep = msg.Limit;
			ConvertVarsForNetwork(ref vars, true);

			bool ok = true;
			ProtocolHelper.MessageType msgType;
			if(force)
				{ msgType = ProtocolHelper.MessageType.Message3; }
			else
				{ msgType = ProtocolHelper.MessageType.Message2; }

			if(SendToClient<GameTypes.GameVariables>(client, msgType, vars) != true)
				{ ok = false; }

			if(logLevel >= 2)
				{ LogMessage($"Sent server vars to client {client}.", 1); }

			return ok;
		}
		// =========================================================
		public static void ConvertVarsForNetwork(ref GameTypes.GameVariables vars, bool toNetwork)
		{
			// Swaps the byte order of the multi-byte fields between host and network form: the
			// versions, the start year, both hand counters, and each of the five seats' score and
			// 50-entry history. It is applied only to copies about to be sent, and toNetwork false
			// reverses it.
			if(toNetwork)
				{
					vars.Header.GameVersion = NetworkMessages.ToNetworkOrder(vars.Header.GameVersion);
					vars.Header.NetworkVersion = NetworkMessages.ToNetworkOrder(vars.Header.NetworkVersion);
					vars.Header.GameStartTimeUtc.Date.Year = NetworkMessages.ToNetworkOrder(vars.Header.GameStartTimeUtc.Date.Year);
					vars.NumHandScoresRecorded = NetworkMessages.ToNetworkOrder(vars.NumHandScoresRecorded);
					vars.NumHandScoresCounter = NetworkMessages.ToNetworkOrder(vars.NumHandScoresCounter);
					for(sbyte p = 0; p < 5; p++)
						{
							ref GameTypes.PlayerState pi = ref vars.Players[p];
							pi.Score = NetworkMessages.ToNetworkOrder(pi.Score);
							for(short x = 0; x < 50; x++)
								{ pi.ScoreHistory[x] = NetworkMessages.ToNetworkOrder(pi.ScoreHistory[x]); }
						}
					return;
				}

			vars.Header.GameVersion = NetworkMessages.ToHostOrder(vars.Header.GameVersion);
			vars.Header.NetworkVersion = NetworkMessages.ToHostOrder(vars.Header.NetworkVersion);
			vars.Header.GameStartTimeUtc.Date.Year = NetworkMessages.ToHostOrder(vars.Header.GameStartTimeUtc.Date.Year);
			vars.NumHandScoresRecorded = NetworkMessages.ToHostOrder(vars.NumHandScoresRecorded);
			vars.NumHandScoresCounter = NetworkMessages.ToHostOrder(vars.NumHandScoresCounter);
			for(sbyte p = 0; p < 5; p++)
				{
					ref GameTypes.PlayerState pi = ref vars.Players[p];
					pi.Score = NetworkMessages.ToHostOrder(pi.Score);
					for(short x = 0; x < 50; x++)
						{ pi.ScoreHistory[x] = NetworkMessages.ToHostOrder(pi.ScoreHistory[x]); }
				}
		}
		// =========================================================
		public bool HandlePassCards(sbyte client, in ProtocolHelper.CardGroupInfo msg)
		{
			ref GameTypes.GameVariables v = ref GetVars();

			// The message must pass ValidatePassCards. A seat that has already said it is ready
			// gets a warning. Playing drops back to Passing, so UpdateGameState waits for the
			// passes again, and any state other than Dealing or Passing ignores the message.
			if(ValidatePassCards(in msg, v.NumPlayers, log) != true)
				{ log.i("Msg not ok."); return false; }

			if(ArrayUtil.A<GameTypes.PlayedCard>(v.RoundState.Players, (int) client, false, true)
					&& v.Players[client].HasPassed)
				{
					log.i($"Client {client} was ready to start playing but is still sending pass cards.");
				}

			if(v.MainState == GameTypes.MainState.Playing)
				{
					log.h("Going back to pass state (from waiting to play) as still getting pass cards.");
					GetVars().MainState = GameTypes.MainState.Passing;
				}
			else if(v.MainState != GameTypes.MainState.Dealing
					&& v.MainState != GameTypes.MainState.Passing)
				{
					log.i("Got pass cards but main state is " + v.MainState + ".");
					return true;
				}

			ref GameTypes.PlayerPiles q = ref v.PlayersCards[msg.PlayerNum];

			ref GameTypes.HandGroupState hand = ref q.Hand;
			// When the hand holds cards, every card in the message must be in it; when the pass
			// pile holds cards, every card must be there too. Any miss undoes all of that seat's
			// passing and requests a sync.
			for(int r = 0; r < hand.CountCards(); r++)
				{
					for(sbyte s = 0; s < msg.Group.NumCards; s++)
						{
							if(!hand.Cards.ContainsCard(msg.Group[s]))
								{
									log.i(string.Format("Pass card {0} ({1}) is not in P{2}'s hand ({3}).",
										s, msg.Group[s], msg.PlayerNum, hand.Cards));
									UndoPassing(msg.PlayerNum, msg.Group);
									return false;
								}
						}
				}

			ref GameTypes.PassPileGroupState pile = ref q.PassPile;
			for(int r = 0; r < pile.CountCards(); r++)
				{
					for(sbyte s = 0; s < msg.Group.NumCards; s++)
						{
							if(!pile.Cards.ContainsCard(msg.Group[s]))
								{
									log.i(string.Format("Pass card {0} {1} ({2}) is not in P{3}'s pass pile {4}.",
										s, msg.Group[s], msg.Group.ToCardListString(), msg.PlayerNum,
										pile.Cards.ToCardListString()));
									UndoPassing(msg.PlayerNum, msg.Group);
									return false;
								}
						}
				}

			// The count and the cards are recorded for the seat, and the message is rebroadcast so
			// every client sees the pass.
			ref GameTypes.CardPassInfo bf = ref v.PassState.Players[msg.PlayerNum];
			bf.PassedCount = (sbyte) msg.Group.NumCards;
			for(int x = 0; x < msg.Group.NumCards; x++)
				{
					if(ArrayUtil.A<CardsCore.CardBasic>(bf.CardsPassed, x, true, true))
						{ bf.CardsPassed[x].CopyFrom(in msg.Group[x]); }
				}

			if(logLevel >= 1)
				{
					LogMessage($"Incoming pass cards {msg.Group} for player {msg.PlayerNum} from client {client}.", 1);
				}

			BroadcastMessage(ProtocolHelper.MessageType.Message7, msg);

			return true;
		}
		// ---------------------------------------------------------
		private void UndoPassing(sbyte player, CardsCore.CardBasicGroup cards)
		{
			// Returns the seat's pass pile to its hand, clears its pass info and the ready-to-play
			// flag, and requests a sync so clients get the corrected state.
			log.E($"Undoing all passing for player {player}.");

			ref GameTypes.GameVariables v = ref GetVars();
			ref GameTypes.PlayerPiles q = ref v.PlayersCards[player];
			ref GameTypes.CardPassInfo bf = ref v.PassState.Players[player];

			q.Hand.Cards.TryAddAll(q.PassPile.Cards);
			q.PassPile.Cards.Clear(true);
			bf.ClearCards();
			v.IsReadyToPlay = false;

			RequestSync();
		}
		// ---------------------------------------------------------
		public static bool ValidatePassCards(in ProtocolHelper.CardGroupInfo msg, sbyte numPlayers, Logger2 logger)
		{
			// Checks the message's own IsValid, the seat range, the group's Validate and every
			// card's Describe; the first failure returns false.
			if(!msg.IsValid(numPlayers))
				{ return false; }

			if(msg.PlayerNum < 0 || msg.PlayerNum >= numPlayers)
				{
					logger.i("Bad player num " + msg.PlayerNum + " (" + numPlayers + ").");
					return false;
				}

			if(msg.Group?.Validate() != true)
				{
					logger.i("Bad card group.");
					return false;
				}

			for(sbyte n = 0; n < msg.Group.NumCards; n++)
				{
					CardsCore.CardBasic c = msg.Group[n];
					if(!c.Describe(true, true, true))
						{
							logger.i($"Bad cards {n} ({c}).");
							return false;
						}
				}

			return true;
		}
		// =========================================================
		public bool HandleReadyToStart(sbyte client)
		{
			ref GameTypes.GameVariables v = ref GetVars();

			// During Passing or Playing the seat's ready flag is set once, and repeats are only
			// logged. Ready messages in any other state are ignored, and the method always returns
			// true.
			if(v.MainState == GameTypes.MainState.Passing
					|| v.MainState == GameTypes.MainState.Playing)
				{
					if(!v.Players[client].HasPassed)
						{
							LogMessage($"Client {client} is ready to start playing.", 1);
							v.Players[client].HasPassed = true;
						}
					else
						{
							LogMessage($"Client {client} was already ready to start playing.", 1);
						}
					return true;
				}

			if(v.MainState == GameTypes.MainState.Scoring && v.RoundState.NumRounds == 0)
				{
					log.e($"Ignorning ready to start playing message from client {client} as starting to play.");
					return true;
				}

			log.i($"Ignorning ready to start playing message from client {client} as main state is {v.MainState}.");
			return true;
		}
		// =========================================================
		public bool HandlePlayCard(sbyte client, in ProtocolHelper.CardPlay msg)
		{
			ref GameTypes.GameVariables v = ref GetVars();

			// A malformed card message returns false. A valid one that arrives in the wrong state,
			// round or turn is ignored and returns true. The turn state is broadcast only after
			// PlayCard succeeds.
			if(!ValidatePlayCard(in msg, (int) v.NumPlayers, log))
				{ return false; }

			if(v.MainState != GameTypes.MainState.Scoring)
				{
					log.i($"Ignorning cpc message from client {client} as main state is {v.MainState}.");
					return true;
				}

			if(msg.Turn != v.RoundState.NumRounds)
				{
					log.i($"Ignorning cpc message from client {client} for round {msg.Turn} ({v.RoundState.NumRounds}).");
					return true;
				}

			if(msg.Seat != v.RoundState.CurPlayer)
				{
					log.i($"Ignorning cpc message from client {client} as player {msg.Seat} is not current ({v.RoundState.CurPlayer}).");
					return true;
				}

			if(!PlayCard(in msg))
				{ return false; }

			BroadcastTurnState();

			return true;
		}
		// ---------------------------------------------------------
		private void BroadcastTurnState()
		{
			ref GameTypes.GameVariables v = ref GetVars();

			// Copies of the current and previous round go out together as Message12.
			var msgx = new ProtocolHelper.TurnPair();
			msgx.Leader = v.RoundState; msgx.Leader.CopyFrom(in v.RoundState);
			msgx.Target = v.PreviousRound; msgx.Target.CopyFrom(in v.PreviousRound);

			BroadcastMessage(ProtocolHelper.MessageType.Message12, msgx);
		}
		// ---------------------------------------------------------
		public static bool ValidatePlayCard(in ProtocolHelper.CardPlay msg, int numPlayers, Logger2 logger)
		{
			// Checks the seat range and the card's Describe.
			if(msg.Seat < 0 || msg.Seat >= numPlayers)
				{
					logger.i("Bad player num " + msg.Seat + " (" + numPlayers + ").");
					return false;
				}

			if(!msg.Card.Describe(true, true, true))
				{
					logger.i($"Bad card ({(int) msg.Card.Suit}, {(int) msg.Card.Rank}) in cpc message from player {msg.Seat}.");
					return false;
				}

			return true;
		}
		// =========================================================
		public bool HandleShootTypeMessage(sbyte client, in ProtocolHelper.ScoreInfo msg)
		{
			if(!ValidateShootType(in msg, (int) GetVars().NumPlayers, log))
				{ return false; }

			// The message is rebroadcast only after the shoot type has been accepted.
			if(!HandleShootType(in msg))
				{ return false; }

			BroadcastMessage(ProtocolHelper.MessageType.Message15, msg);

			return true;
		}
		// ---------------------------------------------------------
		public static bool ValidateShootType(in ProtocolHelper.ScoreInfo msg, int numPlayers, Logger2 logger)
		{
			// The round id must not be negative, Count must be a valid seat, and Level must be 0,
			// 1 or 2.
			if(msg.Id < 0)
				{
					logger.i("Bad round num " + msg.Id + ".");
					return false;
				}

			if(msg.Count < 0 || msg.Count >= numPlayers)
				{
					logger.i("Bad burner " + msg.Count + " (" + numPlayers + ").");
					return false;
				}

			if(msg.Level < 0 || msg.Level >= 3)
				{
					logger.i("Bad shoot type " + msg.Level + " in message (burner " + msg.Count + ").");
					return false;
				}

			return true;
		}
		// =========================================================
		public bool HandleRevealedHandScore(sbyte client, in ProtocolHelper.NumberMessage msg)
		{
			ref GameTypes.GameVariables v = ref GetVars();

			// The seat comes from msg.Number and must pass the ArrayUtil.A check. Its Seat counter
			// then rises by one, capped at 127, and is logged as RevealedHandScoresCount.
			if(!ArrayUtil.A<GameTypes.PlayerState>(v.Players, (int) msg.Number, false, true))
				{ return false; }

			ref GameTypes.PlayerState pi = ref v.Players[msg.Number];
			if(pi.Seat < 127)
				{ pi.Seat++; }

			if(logLevel >= 1)
				{
					LogMessage($"RevealedHandScoresCount for P{msg.Number} is now {pi.Seat}.", 1);
				}

			return true;
		}

		#endregion

		// ---------------------------------------------------------
		public delegate bool SetPlayerHandler(sbyte i, string filename, GameTypes.GameContext context, out string nm, out sbyte ai, out sbyte joy, ref HeuristicWeights ai0);
		// ---------------------------------------------------------
		public delegate void DealtHandler();
		// ---------------------------------------------------------
		public delegate bool SendHandler(sbyte pn, NetworkMessages.NetworkPacket msgx);
		// ---------------------------------------------------------
		public delegate void GameOverHandler();
		// ---------------------------------------------------------
		public delegate bool ComputerHandler(sbyte pn);
		// ---------------------------------------------------------
		public delegate bool ReadyHandler();
		// ---------------------------------------------------------
	}
}
