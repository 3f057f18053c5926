using System;
using System.IO;
using App.Cameras;
using App.Menus;
using App.Widgets;
using CardsCore;
using Microsoft.Xna.Framework;
using ProtoBuf;
using Utilities;

namespace Game
{
    /// <summary>
    /// The Hearts controller context: the local game's server, its players (the local player and
    /// the computer players), the state the passing and playing controllers share, and the saved
    /// game.
    /// </summary>
    public class GameContext
    {
        #region Types

        public enum CompPassState
        {
            CalcCards,
            SendCard,
            AwaitingServer,
            WaitingForSync,
            CheckDone,
            Animate,
            Animating,
            Done
        }

        public enum GamePhase
        {
            Idle,
            Dealing,
            Passing,
            Playing,
            Finished,
            bMC = Passing,
            bMD = Playing
        }

        /// <summary>How the game view is kept: bMU in play, bMu loading, bMV ending, bMv starting a hand.</summary>
        public enum GameKind
        {
            bMU,
            bMu,
            bMV,
            bMv,
            Spectate
        }

        /// <summary>The kind of game; it is written to the game header (GameType).</summary>
        public enum SessionType : sbyte
        {
            None = 0,
            Quick = 1,
            Online = 2,
            Tournament = 3,
            Replay = 4
        }

        /// <summary>The kind of game as read back from a header (same values as SessionType).</summary>
        public enum PlayMode : sbyte
        {
            None = SessionType.None,
            SinglePlayer = SessionType.Quick,
            Network = SessionType.Online,
            Tournament = SessionType.Tournament,
            Replay = SessionType.Replay
        }

        public enum ReplayPage
        {
            MainInfo,
            Hands,
            Scores
        }

        public class PassingPlayerVars
        {
            public PassingController.PlayerPassState PassState;
            public sbyte SortingHandsState;
            public sbyte NumCardsPassed;
            public CompPassState CompState;
            public sbyte UndoLastPassedCard;
            public bool NeedToSendCardsToServer;
            public sbyte MpOppState;
            public sbyte RearrageHandNum = -1;
            public CardBasic[] CardsToPass = new CardBasic[GameTypes.PassCardCount];
            public CardBasic[] SortedHand = new CardBasic[GameTypes.TrickCount];
        }

        public class PassingVars
        {
            public PassingController.PassingState State;
            public sbyte HoverCard = -1;
            public Vector3 SaveHoverCardPos;
            public PassingPlayerVars[] Players = NewArray<PassingPlayerVars>();
        }

        public class PlayingPlayerVars
        {
            public string NameNew;
            public GameTypes.SlotKind Type;
            public CardBasic CardToPlay;
            public sbyte CanTakeAllTricks = -1;
            public sbyte ShootType = -1;
        }

        public class PlayingVars
        {
            public PlayingController.PlayingPhase State;
            public PlayingController.RoundPhase RoundState;
            public PlayingController.EndRoundPhase EndRoundState;
            public sbyte LocalNumPlayers;
            public sbyte LocalNumRounds;
            public sbyte LocalCurPlayer;
            public sbyte LocalLeader;
            public sbyte LocalRoundWinner;
            public PlayingPlayerVars[] Players = NewArray<PlayingPlayerVars>();
        }

        public class MainVars
        {
            public GamePhase State;
            public GameKind GameType;
            public bool GameAddedToStats;
            public bool GameOver;
            public SeatVars[] Players = NewArray<SeatVars>();
            public PassingVars PassingVars = new PassingVars();
            public PlayingVars PlayingVars = new PlayingVars();
        }

        /// <summary>The card groups of one seat at the table.</summary>
        public class PlayerCardSet
        {
            public CardGroup Hand;
            public CardGroup PassPile;
            public CardGroup ReceivedPile;
            public CardGroup TrickPile;
            public CardGroup WonPile;
            public CardGroup ScoreCards;

            public PlayerCardSet(Cards cards, int seat)
            {
                Hand = new CardGroup(cards, "Hand" + seat);
                PassPile = new CardGroup(cards, "Pass" + seat);
                ReceivedPile = new CardGroup(cards, "Received" + seat);
                TrickPile = new CardGroup(cards, "Trick" + seat);
                WonPile = new CardGroup(cards, "Won" + seat);
                ScoreCards = new CardGroup(cards, "Score" + seat);
            }

            public CardGroup bMo => Hand;
            public CardGroup bMQ => TrickPile;
            public CardGroup bMR => ScoreCards;
            public CardGroup bMq => WonPile;
            public CardGroup Passed => PassPile;
            public CardGroup Played => TrickPile;
            public CardGroup Won => WonPile;
        }

        /// <summary>The table: every seat's cards and the deck.</summary>
        public class Table
        {
            public PlayerCardSet[] Hands;
            public CardGroup Deck;

            public Table(Cards cards)
            {
                Hands = new PlayerCardSet[GameTypes.PlayerCount];
                for (int i = 0; i < Hands.Length; i++)
                {
                    Hands[i] = new PlayerCardSet(cards, i);
                }
                Deck = new CardGroup(cards, "Deck");
            }

            public PlayerCardSet[] Seats => Hands;
            public PlayerCardSet[] bMS => Hands;
            public CardGroup bMr => Deck;
        }

        /// <summary>The score shown for a seat.</summary>
        public class ScoreLabel
        {
            public short Score;

            public void SetScore(short score) => Score = score;
        }

        /// <summary>Pacing of the computer players.</summary>
        public class PlaySettings
        {
            /// <summary>Seconds between a computer player's pass attempts.</summary>
            public double PassDelay = 0.5;
        }

        /// <summary>Logging levels of the controllers (0 off, 1 normal, 2 verbose).</summary>
        public class DebugOptions
        {
            public sbyte m_sdpuLevel;
            public sbyte ahp;
            public sbyte aho;
        }

        /// <summary>What a seat's cards are doing on screen.</summary>
        public class SeatVars
        {
            public sbyte SplitHandForAnimCardNum = -1;
        }

        /// <summary>
        /// Hints shown to the player at the table: a new game shows them, each for the hand's phase
        /// (how to pass, how to play), and the second play start, the menu or the lobby game's end closes them.
        /// </summary>
        public class HintPanel
        {
            public static readonly string[][] Texts =
            {
                new[] { "Click the cards to pass", "(or Left, Right and Enter)." },
                new[] { "Click a card to play it;", "follow suit if you can." }
            };

            public bool Visible;
            private int step;

            public void Show()
            {
                Visible = true;
                step = 0;
            }

            public void A() => Visible = false;

            /// <summary>Play starts: the next hint, or none after the last.</summary>
            public void B()
            {
                step++;
                Visible = Visible && step < Texts.Length;
            }

            /// <summary>The hint for the hand's phase: passing or playing.</summary>
            public string[] Lines(bool passing) => Visible ? Texts[passing ? 0 : 1] : null;
        }

        /// <summary>The replay controls of the in-game menu (A(ReplayCommand, string) steps the viewed replay).</summary>
        public enum ReplayCommand
        {
            bmm,
            bmn,
            bmo,
            bmP,
            bmO,
            bmN
        }

        /// <summary>State of the four table effects: flash (J/i/I), timed flash (M/m/l/L), pulse (k/K/j) and burst (O/n/N).</summary>
        public struct EffectState
        {
            public Vector3 bMJ;
            public float bMi;
            public bool bMI;
            public Vector3 bMM;
            public float bMm;
            public float bMl;
            public bool bML;
            public Vector3 bMk;
            public float bMK;
            public bool bMj;
            public Vector3 bMO;
            public float bMn;
            public bool bMN;
        }

        /// <summary>The card under the pointer.</summary>
        public class HoverState
        {
            public Card Card;

            public void clearHoverCard() => Card = null;
        }

        /// <summary>The idle animation of the seats waiting for their turn.</summary>
        public class IdleState
        {
            public readonly bool[] Animating = new bool[GameTypes.PlayerCount];

            public void stopAnimationIdle(int playerNum) => Animating[playerNum] = false;

            public void startAnimationIdle(int playerNum) => Animating[playerNum] = true;
        }

        /// <summary>Computer players' pass choices, worked out from the server's state.</summary>
        public class ComputerPlayers
        {
            private readonly GameContext context;

            public ComputerPlayers(GameContext owner) => context = owner;

            /// <summary>Puts the cards the computer player of a seat passes into its passing vars.</summary>
            public bool constructCardPassingList(sbyte playerNum, bool logError)
            {
                if (!context.IsReady(logError))
                    return false;
                CardAtomGroup chosen = new HeartsPlayer(context.BuildMoveData(), HeartsPlayer.PlayerAction.PassCards, playerNum).GetPassCards();
                if (chosen == null || chosen.NumCards != context.getVars().StartNumCardsToPass)
                {
                    if (logError)
                        Log2.LogStep("Could not get cards to pass.");
                    return false;
                }
                PassingPlayerVars pass = context.State.PassingVars.Players[playerNum];
                for (int i = 0; i < chosen.NumCards; i++)
                    pass.CardsToPass[i] = new CardBasic(chosen.CardAt(i));
                return true;
            }
        }

        /// <summary>The name and log sink the controllers' loggers take.</summary>
        public class LogBase
        {
            private readonly GameContext context;

            public LogBase(GameContext owner) => context = owner;

            public string getName() => context.logName;

            public string e() => getName();

            public LogBase getSink() => this;

            public LogBase A() => this;

            public void write(Logger2 logger) => context.game?.GetProgram()?.Log(logger);

            public void A(Logger2 logger) => write(logger);
        }

        /// <summary>Hover and selection of the local player's cards.</summary>
        public class CardSelection
        {
            public bool Active;

            /// <summary>The played card has arrived: the selection ends.</summary>
            public void a(int count) => Active = false;

            public void D() => Active = true;

            public void E() => Active = false;
        }

        /// <summary>A game in progress, as written to the player's saved-game file.</summary>
        [ProtoContract]
        public class HeartsSavedGame
        {
            [ProtoMember(1)] public GameTypes.GameVariables Vars;
            [ProtoMember(2)] public SessionType Session;
            [ProtoMember(3)] public sbyte LocalPlayerNum;
            [ProtoMember(4)] public GameData.CellGrid Rules;
            [ProtoMember(5)] public long SavedAtTicks;
            [ProtoMember(6)] public ReplayController.ReplaySave Replay;
        }

        #endregion

        public const string SavedGameExtension = ".sav";
        public const float Version = 3.22f;

        private readonly HeartsGame game;
        private readonly Logger2 logger;
        private ServerGame server;
        private SessionType sessionType;
        private GameKind saveState;
        private bool gameOver;

        public sbyte m_localPlayerNum = -1;
        public readonly GameOptions Options;
        public readonly MainVars State = new MainVars();
        public Table m_table;
        public readonly ScoreLabel[] ScoreLabels = NewArray<ScoreLabel>();
        public readonly PlaySettings Settings = new PlaySettings();
        public readonly DebugOptions m_options = new DebugOptions();
        public EffectState aHh;
        public readonly HoverState m_hover = new HoverState();
        public readonly IdleState m_idle = new IdleState();
        public readonly ComputerPlayers m_compAI;
        public readonly LogBase m_logBase;
        public readonly CardSelection agz = new CardSelection();
        private readonly string logName = "HG";
        private static readonly string[] ReplaySpeedNames = { "Slow", "Medium", "Fast" };
        private static readonly float[] ReplaySpeedDelays = { 2f, 1f, 0.5f };
        private bool replayPlaying;
        private sbyte replaySpeed = 1;
        private bool replayShowHands;
        private double replayStepTime;
        private GameData.PlayerRecord computerRoster;
        private GameTypes.GameVariables noVars;
        public readonly HintPanel Hints = new HintPanel();
        public readonly HandColourizer Scores;
        public MultiplayerController aHc;
        public Card m_lastClickedCard;
        public bool m_bSortHandsFromEdge;
        public bool m_debugSortPassedCardsFromCenter;
        private PlayerClient[] clients = new PlayerClient[GameTypes.PlayerCount];
        private string statusText;
        private double[] promptTimes = new double[GameTypes.PlayerCount];
        private bool inputEnabled;
        private bool cardsMoving;

        public GameContext(HeartsGame heartsGame)
        {
            game = heartsGame;
            logger = new Logger2("HG", null, "Hearts::", 0, false);
            Options = new GameOptions(this);
            m_compAI = new ComputerPlayers(this);
            m_logBase = new LogBase(this);
            m_table = new Table(game?.GetCards());
            Scores = new HandColourizer(this);
            aHc = new MultiplayerController(this);
        }

        private static T[] NewArray<T>() where T : new()
        {
            T[] items = new T[GameTypes.PlayerCount];
            for (int i = 0; i < items.Length; i++)
            {
                items[i] = new T();
            }
            return items;
        }

        #region Access

        public HeartsGame GetGame() => game;

        public HeartsGame getGame() => game;

        public HeartsGame B() => game;

        public Logger2 Logger => logger;

        public GameOptions aHB => Options;

        public GameOptions C() => Options;

        public ServerGame D() => server;

        public sbyte LocalPlayerNum => m_localPlayerNum;

        public Table Board => m_table;

        public Table aHg => m_table;

        public MainVars getState() => State;

        public MainVars GetContext() => State;

        public MainVars c() => State;

        public MainVars GetPlayerVars() => State;

        /// <summary>The server's game state; with no game, empty vars (not set up) that callers check.</summary>
        public ref GameTypes.GameVariables getVars() => ref server != null ? ref server.GetVars() : ref noVars;

        public ref GameTypes.GameVariables GetVariables() => ref getVars();

        public ref GameTypes.GameVariables e() => ref getVars();

        public bool IsReady(bool logError)
        {
            if (server == null)
            {
                if (logError)
                    Log2.LogStep("No game.");
                return false;
            }
            return server.AreVarsValid();
        }

        public bool isLocalPlayerNum(sbyte playerNum) => playerNum >= 0 && playerNum == m_localPlayerNum;

        public bool isHandVisible(sbyte playerNum) => isLocalPlayerNum(playerNum) || State.GameType == GameKind.Spectate || (replayShowHands && sessionType == SessionType.Replay);

        public bool isThreeCards() => IsReady(false) && getVars().StartNumCardsToPass == 3;

        public void A(GameKind kind) => saveState = kind;

        public GameKind d() => saveState;

        public bool IsOver() => gameOver;

        /// <summary>A colour between from and to, the nearer to to the nearer the score is to the game's limit.</summary>
        public Engine.ColourRGBA BlendScoreColour(short score, in Engine.ColourRGBA from, in Engine.ColourRGBA to)
        {
            float t = MathHelper.Clamp(score / (float)Math.Max(1, Options.GetWinScore()), 0f, 1f);
            return new Engine.ColourRGBA(MathHelper.Lerp(from.R, to.R, t), MathHelper.Lerp(from.G, to.G, t), MathHelper.Lerp(from.B, to.B, t), MathHelper.Lerp(from.A, to.A, t));
        }

        #endregion

        #region Local game

        /// <summary>
        /// Sets up a server for a game on this machine with numPlayers seats; localPlayer is the
        /// seat of the player at the screen (-1: computer players only). Every other seat is a
        /// computer player.
        /// </summary>
        public bool CreateLocalServer(HeartsForm form, SessionType type, sbyte numPlayers, sbyte localPlayer, string localName)
        {
            sessionType = type;
            gameOver = false;
            m_localPlayerNum = localPlayer;
            server = new ServerGame(form, Version, Options, SetComputerPlayer, OnDealt, SendToPlayer, OnGameOver, MakeComputerPlayer);
            if (!server.SetupVars((sbyte)type, numPlayers, localPlayer))
                return false;
            for (sbyte i = 0; i < numPlayers; i++)
            {
                // Not local: a computer player, named by SetComputerPlayer (the local seat is the player's own,
                // with the player's id, by which Replays finds the player's seat).
                string name = i == localPlayer ? localName : null;
                ushort id = i == localPlayer && game?.GetUser() != null ? game.GetUser().GetId() : (ushort)(i + 1);
                if (!server.SetPlayer(i, false, name, id, 0, 0))
                    return false;
            }
            State.State = GamePhase.Dealing;
            State.GameAddedToStats = false;
            if (!server.StartNewGame())
                return false;
            CreateLocalPlayer(form, localPlayer);
            return true;
        }

        /// <summary>
        /// A computer player: the tournament's player at the seat, else the roster player the
        /// player setup (AI players page) puts at that seat; its play weights follow the roster, its
        /// level is the options' AI level (2 when there are no options).
        /// </summary>
        private bool SetComputerPlayer(sbyte seat, string filename, GameTypes.GameContext context, out string name, out sbyte level, out sbyte style, ref HeuristicWeights weights)
        {
            // An online table seats the computer players its host chose in the pre-game (its rules settings).
            GameData.PlayerRecord setup = sessionType == SessionType.Online ? aHc.GetRules() : game?.GetGameState(false)?.AudioSettings;
            if (setup == null && computerRoster == null)
            {
                computerRoster = new GameData.PlayerRecord();
                PlayerSetup.Randomize(ref computerRoster);
            }
            setup ??= computerRoster;
            int computer = sessionType == SessionType.Online ? context.Variables.Players[seat].Wins : m_localPlayerNum < 0 ? seat : (seat - m_localPlayerNum - 1 + GameTypes.PlayerCount) % GameTypes.PlayerCount;
            // A cell the AI players page does not choose (the fourth computer of an all-computer table) takes the next roster player not already seated.
            int cell = setup.GetCell(computer);
            for (int earlier = 0; earlier < computer; earlier++)
            {
                if (setup.GetCell(earlier) == cell)
                {
                    cell = (cell + 1) % PlayerSetup.PlayerRoster.Length;
                    earlier = -1;
                }
            }
            name = TournamentSeatName(seat) ?? PlayerSetup.PlayerRoster[cell].Name;
            level = game?.GetGameState(false)?.Gameplay.AiLevel ?? 2;
            style = 0;
            PlayerSetup.ConfigureSettings(name, ref weights);
            return true;
        }

        private void OnDealt()
        {
            State.State = GamePhase.Dealing;
        }

        /// <summary>
        /// A message from the server to a seat: the computer players read the server's state, the
        /// local player's client gets it on the next step.
        /// </summary>
        private bool SendToPlayer(sbyte playerNum, NetworkMessages.NetworkPacket packet)
        {
            if (getClient(playerNum) != null)
                toLocalClient.Enqueue(packet);
            else if (server.GetVars().Players[playerNum].Kind == GameTypes.SlotKind.Secondary)
                return aHc.SendMessageToPlayer(playerNum, packet);
            return true;
        }

        /// <summary>The game has ended: it goes into the player's statistics, which update the awards.</summary>
        private void OnGameOver()
        {
            gameOver = true;
            State.State = GamePhase.Finished;
            State.GameOver = true;
            game?.GetPlayMode()?.RecordGame();
            if (sessionType == SessionType.Tournament)
                RecordTournamentResult();
            if (sessionType != SessionType.Online)
            {
                DeleteGameData(null, false);
                // A local game's replay is saved as an online game's is (the lobby sends it to the client).
                if (server.GetClientNotifier()?.IsGameReady(false) == true)
                    OnReplay(server.GetClientNotifier().CreateSaveState());
            }
            else
                aHc.NotifyGameEnded();
        }

        internal bool IsOnlineGuest() => sessionType == SessionType.Online && !aHc.IsLocalTurn();

        /// <summary>
        /// The lobby's game: the session's players take its first seats, computer players the rest.
        /// The host's machine runs the server; a guest's server only holds what the host sends.
        /// </summary>
        private bool CreateOnlineGame(MultiplayerGame2 online)
        {
            HeartsForm form = game?.GetProgram();
            sbyte humans = (sbyte)online.GetPlayerCount();
            sessionType = SessionType.Online;
            gameOver = false;
            m_localPlayerNum = online.GetLocalPlayer();
            server = new ServerGame(form, Version, Options, SetComputerPlayer, OnDealt, SendToPlayer, OnGameOver, MakeComputerPlayer);
            if (!server.SetupVars((sbyte)SessionType.Online, (sbyte)(humans + online.GetTrickCount()), m_localPlayerNum))
                return false;
            if (online.IsLocalTurn())
            {
                for (sbyte i = 0; i < server.GetVars().NumPlayers; i++)
                {
                    // A departed player's seat is found again by its user id and name (the takeover).
                    bool human = i < humans;
                    if (!server.SetPlayer(i, human, human ? online.GetPlayerName(i) : null, human ? online.GetPreGame().GetPlayerId(i).UserId : (ushort)(i + 1), 0, 0))
                        return false;
                }
                if (!server.StartNewGame())
                    return false;
            }
            State.State = GamePhase.Dealing;
            State.GameAddedToStats = false;
            CreateLocalPlayer(form, m_localPlayerNum);
            return true;
        }

        private bool MakeComputerPlayer(sbyte playerNum)
        {
            return playerNum != m_localPlayerNum;
        }

        private bool IsComputer(sbyte seat) => seat != m_localPlayerNum && server.GetVars().Players[seat].Kind != GameTypes.SlotKind.Secondary;

        /// <summary>
        /// Moves the local game on: the server's state is updated and every computer player whose
        /// turn it is acts (finishes dealing, passes, gets ready, plays once the table has followed the last play, or picks a shoot type).
        /// </summary>
        public bool Step()
        {
            if (server == null || !server.AreVarsValid())
                return false;
            if (ViewedReplay() != null)
            {
                AdvanceReplay(ref server.GetVars());
                return true;
            }
            // The lobby's game ended before the server's own end (an End agreed, aC): the table stays
            // as it was and sends nothing more, so no seat is taken back into the game.
            if (gameOver && !server.GetVars().GameOver)
                return true;
            if (IsOnlineGuest())
            {
                // The host's server runs the game: the table shows what it has sent the local client.
                PlayerClient client = getClient(m_localPlayerNum);
                if (client != null && client.HasValidVars())
                {
                    if (client.GetVarsRef().MainState == GameTypes.MainState.Scoring && (lastMainState == GameTypes.MainState.Passing || lastMainState == GameTypes.MainState.Playing))
                        FollowPasses(ref client.GetVarsRef());
                    server.UpdateVars(in client.GetVarsRef());
                }
                StepLocalPlayer(ref server.GetVars());
                if (server.GetVars().GameOver && !gameOver)
                    OnGameOver();
                return true;
            }
            server.UpdateGameState();
            ref GameTypes.GameVariables v = ref server.GetVars();
            StepLocalPlayer(ref v);
            switch (v.MainState)
            {
                case GameTypes.MainState.Dealing:
                    for (sbyte p = 0; p < v.NumPlayers; p++)
                    {
                        if (IsComputer(p) && v.Players[p].Rounds == 0)
                            server.HandleIncomingMessage(p, ProtocolHelper.MessageType.Message4, null);
                    }
                    break;
                case GameTypes.MainState.Passing:
                    State.State = GamePhase.Passing;
                    for (sbyte p = 0; p < v.NumPlayers; p++)
                    {
                        if (IsComputer(p) && v.PassState.Players[p].PassedCount < v.StartNumCardsToPass)
                            PassComputerCards(p);
                    }
                    break;
                case GameTypes.MainState.Playing:
                    for (sbyte p = 0; p < v.NumPlayers; p++)
                    {
                        if (IsComputer(p) && !v.Players[p].HasPassed)
                            server.HandleReadyToStart(p);
                    }
                    break;
                case GameTypes.MainState.Scoring:
                    State.State = GamePhase.Playing;
                    if (v.RoundState.WaitingForShootType > 0)
                    {
                        sbyte shooter = (sbyte)(v.RoundState.WaitingForShootType - 1);
                        if (IsComputer(shooter))
                            ChooseComputerShootType(shooter);
                    }
                    else if (IsComputer(v.RoundState.CurPlayer) && !v.RoundState.Players[v.RoundState.CurPlayer].HasPlayed && (playing == null || playing.IsFollowing()))
                    {
                        // A leader who can take every trick left claims them, as the seat's client does when the server asks (Message21).
                        if (v.RoundState.CurPlayer == v.RoundState.Leader && v.RoundState.Players[v.RoundState.Leader].CanTakeAllTricks == 1)
                            server.HandleTookAllTricks(v.RoundState.Leader);
                        else
                            PlayComputerCard(v.RoundState.CurPlayer);
                    }
                    break;
                case GameTypes.MainState.RoundOver:
                    if (playing == null || State.PlayingVars.State == PlayingController.PlayingPhase.Finished)
                        server.StartNextHand(true);
                    break;
            }
            return true;
        }

        private void PassComputerCards(sbyte seat)
        {
            CardAtomGroup chosen = new HeartsPlayer(BuildMoveData(), HeartsPlayer.PlayerAction.PassCards, seat).GetPassCards();
            if (chosen == null)
            {
                Log2.LogStep("Could not get cards to pass.");
                return;
            }
            ProtocolHelper.CardGroupInfo msg = new ProtocolHelper.CardGroupInfo();
            msg.PlayerNum = seat;
            msg.Group = new CardBasicGroup(chosen.NumCards, null, false);
            for (int i = 0; i < chosen.NumCards; i++)
            {
                msg.Group.AddCard(new CardBasic(chosen.CardAt(i)), false);
            }
            server.HandlePassCards(seat, in msg);
        }

        private void PlayComputerCard(sbyte seat)
        {
            ref GameTypes.GameVariables v = ref server.GetVars();
            CardAtom chosen = new HeartsPlayer(BuildMoveData(), HeartsPlayer.PlayerAction.PlayCard, seat).ChooseCardToPlay();
            if (chosen == null)
            {
                Log2.LogStep("Could not get card to play.");
                return;
            }
            ProtocolHelper.CardPlay msg = new ProtocolHelper.CardPlay();
            msg.Seat = seat;
            msg.Turn = v.RoundState.NumRounds;
            msg.Card = new CardBasic(chosen);
            server.HandlePlayCard(seat, in msg);
        }

        private void ChooseComputerShootType(sbyte seat)
        {
            ref GameTypes.GameVariables v = ref server.GetVars();
            sbyte? type = new HeartsPlayer(BuildMoveData(), HeartsPlayer.PlayerAction.ChooseShoot, seat).ChooseScoreDirection();
            ProtocolHelper.ScoreInfo msg = new ProtocolHelper.ScoreInfo();
            msg.Id = v.RoundState.NumRounds;
            msg.Count = seat;
            msg.Level = type ?? 0;
            server.HandleShootTypeMessage(seat, in msg);
        }

        /// <summary>The server's state as a computer player sees it.</summary>
        internal HeartsPlayer.GameInput BuildMoveData()
        {
            ref GameTypes.GameVariables v = ref server.GetVars();
            HeartsPlayer.GameInput input = new HeartsPlayer.GameInput
            {
                playerCount = v.NumPlayers,
                leaderIndex = v.RoundState.LeaderIndex,
                startingPlayer = v.RoundState.StartingPlayer,
                passRules = new HeartsPlayer.PassRules() { passCount = v.StartNumCardsToPass },
                options = MakePlayerOptions(),
                playerInfos = new HeartsPlayer.PlayerInfo[v.NumPlayers],
                deck = Atoms(v.StartDeck.Cards),
                hands = new CardAtomGroup[v.NumPlayers],
                passedCards = new CardAtomGroup[v.NumPlayers],
                playedCards = new CardAtomGroup[v.NumPlayers],
                wonCards = new CardAtomGroup[v.NumPlayers],
                scoreCards = new CardAtomGroup[v.NumPlayers],
                trickHistory = new System.Collections.Generic.List<HeartsPlayer.TrickRecord>(),
                debugMode = false,
                debugPlayer = null,
                verboseLog = false,
                resetPassing = false,
                resetHands = false,
                resetOwnHand = true
            };
            for (sbyte p = 0; p < v.NumPlayers; p++)
            {
                ref GameTypes.PlayerPiles piles = ref v.PlayersCards[p];
                input.hands[p] = Atoms(piles.Hand.Cards);
                input.passedCards[p] = Atoms(piles.PassPile.Cards);
                input.playedCards[p] = Atoms(piles.PlayPile.Cards);
                input.wonCards[p] = Atoms(piles.WinPile.Cards);
                input.scoreCards[p] = Atoms(piles.WinPile.Cards);
                input.playerInfos[p] = new HeartsPlayer.PlayerInfo()
                {
                    name = v.Players[p].GetName(),
                    score = v.Players[p].Score,
                    stats = v.Players[p].Details
                };
                if (v.PassState.Players[p].Target >= 0)
                    input.playerInfos[p].passTarget = v.PassState.Players[p].Target;
            }
            for (int t = 0; t < v.RoundState.NumTricks; t++)
            {
                GameTypes.TrickState trick = v.RoundState.Tricks[t];
                HeartsPlayer.TrickRecord record = new HeartsPlayer.TrickRecord()
                {
                    leader = trick.Leader,
                    winner = trick.Winner,
                    cards = new CardAtomGroup((string)null)
                };
                for (int c = 0; c < trick.Cards.NumCards; c++)
                {
                    record.cards.AddCard(in trick.Cards[c], false);
                }
                input.trickHistory.Add(record);
            }
            return input;
        }

        private HeartsPlayer.PlayerOptions MakePlayerOptions()
        {
            return new HeartsPlayer.PlayerOptions()
            {
                gameLength = (short)Options.GetWinScore(),
                extendedScoring = Options.IsBonusEnabled() > 0,
                strictHeartsLead = Options.GetFlagW() > 0,
                queenIsPoint = Options.GetFlagX() > 0,
                pointsOnFirstTrick = Options.GetFlagY() > 0,
                bonusCard = Options.GetSpecialCard(),
                twoOfClubsStarts = Options.IsZeroFlag(),
                shootRule = (HeartsPlayer.ShootRule)Options.GetFlagR(),
            };
        }

        private static CardAtomGroup Atoms(CardBasicGroup group)
        {
            return new CardAtomGroup(group.ToCardArray(), (sbyte)group.NumCards);
        }

        #endregion

        #region Session

        public DebugOptions aHi => m_options;

        public HighlightEffect aHC;

        public SessionType GetSessionType() => sessionType;

        /// <summary>
        /// The kind of the next session, set before its table is entered: after a replay the table's menu is built for a
        /// game again (InGameMenu.Attach) and an outside replay (the Tutorial) is over.
        /// </summary>
        public void SetSessionType(SessionType type)
        {
            sessionType = type;
            if (type != SessionType.Replay && saveState == GameKind.bMv)
            {
                saveState = GameKind.bMU;
                game?.GetStateMachine()?.H()?.J();
            }
        }

        /// <summary>Gets the table ready for a new game of the given kind.</summary>
        public bool PrepareSession(SessionType type)
        {
            sessionType = type;
            gameOver = false;
            State.State = GamePhase.Idle;
            State.GameOver = false;
            State.GameAddedToStats = false;
            Scores.Clear();
            return true;
        }

        /// <summary>
        /// Starts a new game: a saved game is replaced. Online games are run by the lobby's server,
        /// so only local games get a server here.
        /// </summary>
        public bool StartSession(bool newGame, string fileName, bool online)
        {
            if (online)
            {
                return aHc.CurrentGame != null && CreateOnlineGame(aHc.CurrentGame);
            }
            if (!newGame && LoadGameFile(fileName))
            {
                return true;
            }
            DeleteGameData(fileName, false);
            return CreateLocalServer(game?.GetProgram(), sessionType == SessionType.None ? SessionType.Quick : sessionType, 4, 0, game?.GetUser()?.B());
        }

        /// <summary>Carries on the saved game, or the game in progress.</summary>
        public bool ResumeSession(bool loadSaved)
        {
            if (server != null && !gameOver)
            {
                return true;
            }
            return loadSaved && LoadGameFile(null);
        }

        public void BeginSession()
        {
            if (server == null && (sessionType == SessionType.Quick || sessionType == SessionType.Tournament))
                StartSession(true, null, false);
            inputEnabled = true;
            State.State = server == null ? GamePhase.Idle : GamePhase.Dealing;
        }

        /// <summary>Leaves the game in progress (it stays in its saved file).</summary>
        public void ResetSession()
        {
            server = null;
            gameOver = false;
            inputEnabled = false;
            State.State = GamePhase.Idle;
        }

        public bool IsLoaded(bool logError) => IsReady(logError);

        public bool IsInProgress(string fileName, bool logError, bool includeOnline)
        {
            if (server != null && !gameOver)
                return includeOnline || sessionType != SessionType.Online;
            return DoesGameExist(fileName, logError, includeOnline);
        }

        public bool IsMatchInProgress(string fileName, bool logError, bool includeOnline)
        {
            return sessionType == SessionType.Tournament && IsInProgress(fileName, logError, includeOnline);
        }

        public bool EndMatch(string fileName, bool logError)
        {
            ResetSession();
            return DeleteGameData(fileName, logError);
        }

        public bool Reset(string fileName, bool logError)
        {
            ResetSession();
            return DeleteGameData(fileName, logError);
        }

        #endregion

        #region Players and table

        public bool setPlayerDone(sbyte playerNum)
        {
            if (playerNum < 0)
            {
                for (int i = 0; i < promptTimes.Length; i++)
                    promptTimes[i] = 0;
                return true;
            }
            promptTimes[playerNum] = 0;
            return true;
        }

        public void resetPromptTimer(sbyte playerNum)
        {
            double now = game?.GetProgram()?.CurrentTime ?? 0;
            if (playerNum < 0)
            {
                for (int i = 0; i < promptTimes.Length; i++)
                    promptTimes[i] = now;
                return;
            }
            promptTimes[playerNum] = now;
        }

        public void setStatusText(string text, string detail)
        {
            statusText = detail == null ? text : text + " " + detail;
        }

        public string getStatusText() => statusText;

        public void internalError()
        {
            Log2.LogStep("Internal error; the game asks the server again.");
            J();
        }

        /// <summary>Asks the server for the whole game state again.</summary>
        public void J()
        {
            server?.RequestSync();
        }

        public bool areAllPlayersSet(bool logError)
        {
            if (!IsReady(logError))
                return false;
            ref GameTypes.GameVariables v = ref getVars();
            for (int i = 0; i < v.NumPlayers; i++)
            {
                if (v.Players[i].Kind == GameTypes.SlotKind.Unknown)
                {
                    if (logError)
                        Log2.LogStep("Player " + i + " is not set.");
                    return false;
                }
            }
            return true;
        }

        /// <summary>Seconds a card move takes when a group of num cards is animated.</summary>
        public float avgTimerForAnims(int num) => 0.25f + 0.02f * Math.Max(0, num);

        public void requestAllCardsInMotion(bool immediate, bool relayout)
        {
            cardsMoving = !immediate;
            if (relayout)
                q();
        }

        public void endMeldingOfCardsManually()
        {
            cardsMoving = false;
        }

        public void b(bool moving) => cardsMoving = moving;

        /// <summary>Whether the table's cards are on the move (a move asked for and still running).</summary>
        public bool ae() => cardsMoving && (game?.GetCards()?.isAnyAnimGoingOn() ?? false);

        public sbyte cardClickedIdx(CardGroup group)
        {
            if (group == null || m_lastClickedCard == null)
                return -1;
            for (int i = 0; i < group.GetNumCards(); i++)
            {
                if (group.Cards[i] != null && group.Cards[i].Matches(m_lastClickedCard.Suit, m_lastClickedCard.Rank))
                    return (sbyte)i;
            }
            return -1;
        }

        public void dumpState()
        {
            if (!IsReady(false))
                return;
            ref GameTypes.GameVariables v = ref getVars();
            for (int i = 0; i < v.NumPlayers; i++)
                Log2.LogInfo($"P{i}: hand {v.PlayersCards[i].Hand} pass {v.PlayersCards[i].PassPile} won {v.PlayersCards[i].WinPile}");
        }

        /// <summary>The client of a seat played from this machine.</summary>
        public PlayerClient getClient(sbyte playerNum) => playerNum >= 0 && playerNum < clients.Length ? clients[playerNum] : null;

        public PlayerClient C(sbyte playerNum) => getClient(playerNum);

        public bool b(sbyte playerNum) => getClient(playerNum) != null;

        public bool E(sbyte playerNum) => isHandVisible(playerNum);

        /// <summary>Whether the card has already been won in a trick this hand.</summary>
        public bool A(in CardBasic card)
        {
            if (!IsReady(false))
                return false;
            ref GameTypes.GameVariables v = ref getVars();
            for (int i = 0; i < v.NumPlayers; i++)
            {
                if (v.PlayersCards[i].WinPile.Cards.ContainsCard(card))
                    return true;
            }
            return false;
        }

        public void A(sbyte dealerNum) => getVars().Dealer = dealerNum;

        /// <summary>Whether cards going from a seat's score pile to the deck turn to the deck's angle.</summary>
        public bool? d(sbyte seat) => m_table.Deck.GroupData.Angle != m_table.Hands[seat].ScoreCards.GroupData.Angle;

        /// <summary>The seat has played its card.</summary>
        public void D(sbyte seat) => setPlayerDone(seat);

        /// <summary>Starts a round: the current player's prompt starts.</summary>
        public void c(sbyte curPlayer) => resetPromptTimer(curPlayer);

        /// <summary>Shows a message at the table (null clears it).</summary>
        public void C(string message) => setStatusText(message, null);

        /// <summary>Sets the card under the pointer; selected 0 forgets the clicked card.</summary>
        public void A(sbyte hoverCard, sbyte selected)
        {
            State.PassingVars.HoverCard = hoverCard;
            if (selected == 0)
                m_lastClickedCard = null;
        }

        /// <summary>Turns the table's input on or off (cards, menu, buttons).</summary>
        public void A(bool cards, bool menu, bool buttons) => inputEnabled = cards || menu || buttons;

        /// <summary>Sets the table's groups from the server's cards: each seat's hand and piles (while dealing, the won piles are left to be gathered into the deck).</summary>
        public void s()
        {
            if (!IsReady(false))
                return;
            ref GameTypes.GameVariables v = ref getVars();
            for (sbyte i = 0; i < v.NumPlayers; i++)
            {
                CopyGroup(m_table.Hands[i].Hand, in v.PlayersCards[i].Hand.Cards, isHandVisible(i));
                CopyGroup(m_table.Hands[i].PassPile, in v.PlayersCards[i].PassPile.Cards, isHandVisible(i));
                CopyGroup(m_table.Hands[i].TrickPile, in v.PlayersCards[i].PlayPile.Cards, true);
                if (v.MainState != GameTypes.MainState.Dealing)
                    CopyGroup(m_table.Hands[i].WonPile, in v.PlayersCards[i].WinPile.Cards, false);
            }
        }

        /// <summary>Makes a table group hold the given cards, face up or down.</summary>
        public static void CopyGroup(CardGroup group, in CardBasicGroup cards, bool faceUp)
        {
            if (group == null || cards == null)
            {
                Log2.LogNoteD(null);
                return;
            }
            group.B(false);
            while (group.GetNumCards() > 0)
                group.RemoveCard(group.GetNumCards() - 1, false);
            group.allocate(cards.MaxCards);
            for (int i = 0; i < cards.NumCards; i++)
                group.add(new Card(in cards[i], faceUp), false, false, true);
            group.Layout();
        }

        public static void A(CardGroup group, in CardBasicGroup cards, bool faceUp) => CopyGroup(group, in cards, faceUp);

        /// <summary>Lays the table's groups out again.</summary>
        public void q()
        {
            PlaceGroups();
            foreach (PlayerCardSet seat in m_table.Hands)
            {
                seat.Hand.Layout();
                seat.PassPile.Layout();
                seat.ReceivedPile.Layout();
                seat.TrickPile.Layout();
                seat.WonPile.Layout();
                seat.ScoreCards.Layout();
            }
            m_table.Deck.Layout();
        }

        /// <summary>
        /// Places every seat's hand and piles where the layout values put them (layout units,
        /// projected onto the table), turned towards the middle; the local player sits at the
        /// bottom (place 0), the others follow round the table.
        /// </summary>
        private void PlaceGroups()
        {
            Cards cards = game?.GetCards();
            HeartsGame.LayoutVars lv = game?.GetLayoutVars();
            if (cards == null || lv == null || game.GetProgram()?.RenderState == null)
                return;
            int numPlayers = IsReady(false) ? getVars().NumPlayers : lv.PlayersHandPosFour.Length;
            bool four = numPlayers != 3;
            int local = Math.Max(0, (int)m_localPlayerNum);
            GameTypes.PassDirection pass = IsReady(false) ? getVars().PassState.PassDirection : GameTypes.PassDirection.Left;
            int all = GameTypes.DeckSize;
            for (int i = 0; i < m_table.Hands.Length; i++)
            {
                PlayerCardSet seat = m_table.Hands[i];
                bool shown = i < numPlayers;
                int at = shown ? (i - local + numPlayers) % numPlayers : 0;
                Vector2[] passPos = four ? (pass == GameTypes.PassDirection.Right ? lv.PassPilePosRightFour : pass == GameTypes.PassDirection.Across ? lv.PassPilePosOppFour : lv.PassPilePosLeftFour)
                    : (pass == GameTypes.PassDirection.Right ? lv.PassPilePosRightThree : lv.PassPilePosLeftThree);
                float[] passAng = four ? (pass == GameTypes.PassDirection.Right ? lv.PassPileAngRightFour : pass == GameTypes.PassDirection.Across ? lv.PassPileAngOppFour : lv.PassPileAngLeftFour)
                    : (pass == GameTypes.PassDirection.Right ? lv.PassPileAngRightThree : lv.PassPileAngLeftThree);
                float spread = four ? lv.PlayersHandSpreadUpFour[at] : lv.PlayersHandSpreadUpThree[at];
                Place(cards, seat.Hand, "Hand" + i, GameTypes.TrickCount, shown, at == 0, four ? lv.PlayersHandPosFour[at] : lv.PlayersHandPosThree[at],
                    four ? lv.PlayersHandAngFour[at] : lv.PlayersHandAngThree[at], at == 0 ? CardGroup.AlignType.HorzSpreadFan1 : CardGroup.AlignType.HorzFromCenter, spread);
                Place(cards, seat.PassPile, "Pass" + i, GameTypes.PassCardCount, shown, at == 0, passPos[at], passAng[at], CardGroup.AlignType.HorzFromCenter, spread);
                Place(cards, seat.ReceivedPile, "Received" + i, GameTypes.PassCardCount, shown, at == 0, passPos[at], passAng[at], CardGroup.AlignType.HorzFromCenter, spread);
                Place(cards, seat.TrickPile, "Trick" + i, GameTypes.PlayerCount, shown, true, four ? lv.PlayPilePosFour[at] : lv.PlayPilePosThree[at],
                    four ? lv.PlayPileAngFour[at] : lv.PlayPileAngThree[at], CardGroup.AlignType.OnTop, 0f);
                Place(cards, seat.WonPile, "Won" + i, all, shown, false, four ? lv.WinPilePosFour[at] : lv.WinPilePosThree[at],
                    four ? lv.WinPileAngFour[at] : lv.WinPileAngThree[at], CardGroup.AlignType.Stacked, 0f);
                Place(cards, seat.ScoreCards, "Score" + i, all, shown, true, four ? lv.ScorePilePosFour[at] : lv.ScorePilePosThree[at],
                    four ? lv.ScorePileAngFour[at] : lv.ScorePileAngThree[at], CardGroup.AlignType.HorzFromCenter, lv.ScorePilesSpreads[0]);
            }
            Place(cards, m_table.Deck, "Deck", all, true, false, new Vector2(Metrics.LayoutWidth / 2f, Metrics.LayoutHeight / 2f), 0f, CardGroup.AlignType.Stacked, 0f);
        }

        /// <summary>
        /// Sets a group at a layout position (layout units, y down) and angle (degrees, clockwise
        /// on the screen), its cards spaced by spread layout units, all projected onto the table.
        /// </summary>
        private void Place(Cards cards, CardGroup group, string name, int maxCards, bool visible, bool faceUp, Vector2 pos, float angle, CardGroup.AlignType align, float spread)
        {
            Vector2 scale = game.GetProgram().RenderState.MP;
            Vector2 pixels = pos * scale;
            Vector2 next = (pos + new Vector2(spread, 0f)) * scale;
            if (!cards.TryProject(in pixels, 0f, out Vector3 world) || !cards.TryProject(in next, 0f, out Vector3 step))
                return;
            group.A(cards, name, maxCards, 0, visible, faceUp, world.X, world.Y, world.Z, faceUp, align, GameTypes.TrickCount,
                Vector3.Distance(world, step), 0f, 1f, -MathHelper.ToRadians(angle), false, 0, -1);
        }

        public void G() => q();

        public void T() => q();

        /// <summary>Moves the local game on (called every frame): the cards' moves go on, then the game.</summary>
        public void ai()
        {
            aHc.Update();
            // After the game is over the table goes on: the last hand is tallied and the final scores shown.
            if (server == null)
                return;
            game?.GetCards()?.UpdateAll();
            Step();
            if (game != null)
                UpdateScoreLabels();
        }

        /// <summary>A new game or a changed score: the seats' score labels and the standings (Scores) are set again.</summary>
        private void UpdateScoreLabels()
        {
            if (!IsReady(false))
                return;
            ref GameTypes.GameVariables v = ref server.GetVars();
            bool changed = Scores.GetEntry(0).Name == null;
            for (int p = 0; p < v.NumPlayers; p++)
                changed |= ScoreLabels[p].Score != v.Players[p].Score;
            if (changed)
                Scores.Refresh();
        }

        public void N()
        {
            m_lastClickedCard = null;
            State.PassingVars.HoverCard = -1;
        }

        public void P()
        {
            ResetSession();
            Scores.Clear();
        }

        /// <summary>Loads the table's assets: the sprites of the table effects.</summary>
        public bool aA()
        {
            aHC = new HighlightEffect(this);
            return aHC.LoadSprites();
        }

        public void ab()
        {
            N();
        }

        public void A(bool quitting, string fileName)
        {
            if (server != null && !gameOver && sessionType != SessionType.Online && sessionType != SessionType.Replay)
                SaveGameFile(fileName);
            if (quitting)
                ResetSession();
        }

        public void A()
        {
            if (server != null && !gameOver && sessionType != SessionType.Online && sessionType != SessionType.Replay)
                SaveGameFile(null);
        }

        /// <summary>A new game is asked for: the game in progress and its saved file go.</summary>
        public bool A(bool newGame, string fileName, bool logError, bool includeOnline)
        {
            if (!newGame || (sessionType == SessionType.Online && !includeOnline))
                return false;
            ResetSession();
            return !DoesGameExist(fileName, false, includeOnline) || DeleteGameData(fileName, logError);
        }

        /// <summary>Whether the local game is ready.</summary>
        public bool A(bool logError) => IsReady(logError);

        public bool a(string fileName, bool logError) => DoesGameExist(fileName, logError, false);

        public void f()
        {
            q();
        }

        /// <summary>Whether the game is over (HeartsGame.HasSavedState: no End Game, no takeover, back to the pre-game table).</summary>
        public bool E() => gameOver;

        /// <summary>Draws the cards of the table: shadows first, then every card of every group, then the moving cards.</summary>
        public void ad()
        {
            Cards cards = game?.GetCards();
            if (cards == null || server == null)
                return;
            foreach (CardGroup group in AllGroups())
                cards.DrawGroupCards(group);
            foreach (CardGroup group in AllGroups())
            {
                if (!group.L() || group.GroupData.Align == CardGroup.AlignType.Stacked)
                    continue;
                for (int i = 0; i < group.GetNumCards(); i++)
                    cards.DrawCard(group, i, in group.Cards[i]);
            }
            foreach (Cards.CardPile pile in cards.Piles)
            {
                for (int i = 0; pile.IsLocked && i < pile.GetCount(); i++)
                    cards.ApplyCardState(pile, in pile.Cards[i]);
            }
            cards.ApplyStackTransform(m_table.Deck);
        }

        /// <summary>Draws the glow on the card under the pointer.</summary>
        public void aD()
        {
            Cards cards = game?.GetCards();
            if (cards == null || server == null)
                return;
            // While playing, only a card the player may play glows (the card selection).
            if (State.PassingVars.HoverCard >= 0 && m_localPlayerNum >= 0 && (agz.Active || !IsReady(false) || getVars().MainState != GameTypes.MainState.Scoring))
                cards.DrawGlow(m_table.Hands[m_localPlayerNum].Hand, State.PassingVars.HoverCard, State.PassingVars.HoverCard);
            DrawLabels();
        }

        /// <summary>
        /// Draws each seat's name and score (its score label, on a box coloured by the standings)
        /// at the seat's name place, the status text above the local player's name and the hints
        /// of the player at the screen in the top left corner (layout units).
        /// </summary>
        private void DrawLabels()
        {
            HeartsGame.LayoutVars lv = game.GetLayoutVars();
            TextRenderer text = game.GetWindowInfo();
            App.Widgets.Texture box = game.scoreBgTexture;
            if (lv == null || text == null || box == null || !IsReady(false))
                return;
            ref GameTypes.GameVariables v = ref getVars();
            float height = lv.NameStatusBgDim.H;
            text.SetUniformScaleInUnits(text.TextHeight() > 0f ? height * 0.7f / text.TextHeight() : 1f);
            System.Collections.Generic.List<(Engine.Dimension Area, string Text)> labels = new System.Collections.Generic.List<(Engine.Dimension, string)>();
            int local = Math.Max(0, (int)m_localPlayerNum);
            ClientSession seats = aHc.CurrentGame?.GetPreGame();
            for (int p = 0; p < v.NumPlayers; p++)
            {
                int at = (p - local + v.NumPlayers) % v.NumPlayers;
                Vector2 pos = v.NumPlayers != 3 ? lv.NamePosFour[at] : lv.NamePosThree[at];
                string label = v.Players[p].GetName() + "  " + ScoreLabels[p].Score;
                float width = Math.Max(lv.NameStatusBgDim.W, text.MeasureTextWidth(label, true) + height);
                labels.Add((new Engine.Dimension(pos.X - width / 2f, pos.Y - height / 2f, width, height), label));
                box.A(SeatColour((sbyte)p, v.NumPlayers));
                box.A(labels[labels.Count - 1].Area, true);
                // An online seat's speech bubble stands on its picture place over the name (the local seat's over its status line).
                seats?.GetSpeechBubble((sbyte)p, false)?.LayoutBubble(at == 0 ? game.GetLayoutData().bottomBounds.Translate(pos.X, pos.Y - height * 1.75f) : game.GetLayoutData().topBounds.Translate(in pos));
            }
            Vector2 localPos = v.NumPlayers != 3 ? lv.NamePosFour[0] : lv.NamePosThree[0];
            if (!string.IsNullOrEmpty(statusText))
            {
                float width = text.MeasureTextWidth(statusText, true) + height;
                labels.Add((new Engine.Dimension(MathHelper.Clamp(localPos.X - width / 2f, 0f, Metrics.LayoutWidth - width), localPos.Y - height * 1.75f, width, height), statusText));
                box.A(new Engine.ColourRGBA(0f, 0f, 0f, 0.6f));
                box.A(labels[labels.Count - 1].Area, true);
            }
            string[] hints = getClient(m_localPlayerNum) != null && sessionType != SessionType.Replay ? Hints.Lines(v.MainState == GameTypes.MainState.Passing) : null;
            if (hints != null)
            {
                float width = 0f;
                foreach (string line in hints)
                    width = Math.Max(width, text.MeasureTextWidth(line, true) + height);
                box.A(new Engine.ColourRGBA(0f, 0f, 0f, 0.6f));
                box.A(new Engine.Dimension(8f, 8f, width, height * hints.Length), true);
                for (int i = 0; i < hints.Length; i++)
                    labels.Add((new Engine.Dimension(8f, 8f + height * i, width, height), hints[i]));
            }
            text.BeginDrawing(1, true);
            text.SetColourValue(new Engine.ColourRGBA(1f, 1f, 1f, 1f));
            foreach ((Engine.Dimension area, string label) in labels)
                text.DrawTextCentred(area.X + area.W / 2f, area.Y + area.H / 2f, new LocalizedText(label), false);
            text.EndDrawing();
            for (sbyte p = 0; p < v.NumPlayers; p++)
                seats?.GetSpeechBubble(p, false)?.DrawBubble(true);
        }

        /// <summary>The colour the standings give a seat (HandColourizer's entry for it).</summary>
        private Engine.ColourRGBA SeatColour(sbyte seat, int numPlayers)
        {
            for (int i = 0; i < numPlayers; i++)
            {
                HandColourizer.SortEntry entry = Scores.GetEntry(i);
                if (entry.Name != null && entry.Slot == seat)
                    return entry.Colour;
            }
            return (Engine.ColourRGBA)InGameMenu.DarkGreyColour;
        }

        /// <summary>Draws the table effects (flashes and pulses).</summary>
        public void aE()
        {
            if (server != null)
                aHC?.Draw();
        }

        private System.Collections.Generic.IEnumerable<CardGroup> AllGroups()
        {
            foreach (PlayerCardSet seat in m_table.Hands)
            {
                yield return seat.Hand;
                yield return seat.PassPile;
                yield return seat.ReceivedPile;
                yield return seat.TrickPile;
                yield return seat.WonPile;
                yield return seat.ScoreCards;
            }
            yield return m_table.Deck;
        }

        /// <summary>Marks the local player's turn as taken (the prompt stops).</summary>
        public void i() => setPlayerDone(m_localPlayerNum);

        /// <summary>Shows the status message for a kind of game view.</summary>
        public void a(GameKind kind) => State.GameType = kind;

        /// <summary>The hints panel (the in-game menu hides it).</summary>
        public HintPanel aHb => Hints;

        /// <summary>Takes the table back after a menu: the cards are laid out again.</summary>
        public void ah() => q();

        /// <summary>The table is left for the menus: the game in progress is saved, so Continue Game carries it on.</summary>
        public void z() => A();

        /// <summary>The lobby's game is starting: the local game gives way.</summary>
        public void o() => ResetSession();

        /// <summary>The lobby's game has ended: the table takes no card, asks for none and shows no hint to play one.</summary>
        public void aC()
        {
            E(false);
            C(null);
            Hints.A();
            State.State = GamePhase.Finished;
        }

        /// <summary>Whether every player of the lobby's game is ready: the table takes input again (aC is the not-ready side).</summary>
        public void E(bool ready)
        {
            gameOver = !ready;
            inputEnabled = ready;
        }

        /// <summary>Whether a player may connect: a new one only before the game starts, a returning one until it is over.</summary>
        public bool B(bool reconnecting) => reconnecting ? !gameOver : State.State == GamePhase.Idle;

        /// <summary>Whether a departed player's seat can be taken over now: not the local seat, and no cards on the move.</summary>
        public bool a(sbyte player) => player >= 0 && player < GameTypes.PlayerCount && player != m_localPlayerNum && !ae();

        /// <summary>The departed player ran the game: a server on this machine carries it on from the local player's copy.</summary>
        public bool A(int player)
        {
            PlayerClient client = getClient(m_localPlayerNum);
            HeartsForm form = game?.GetProgram();
            if (player == m_localPlayerNum || client == null || !client.HasValidVars() || form == null)
                return false;
            ref GameTypes.GameVariables v = ref client.GetVarsRef();
            ServerGame taken = new ServerGame(form, Version, Options, SetComputerPlayer, OnDealt, SendToPlayer, OnGameOver, MakeComputerPlayer);
            if (!taken.SetupVars((sbyte)sessionType, v.NumPlayers, m_localPlayerNum) || !taken.ReplaceVars(in v))
                return false;
            server = taken;
            return true;
        }

        /// <summary>The pointer moved (centred on the window, -1 to 1, y up): the card of the local player's hand under it becomes the hover card.</summary>
        public void A(in Vector2 cursor)
        {
            pointer = cursor;
            Cards cards = game?.GetCards();
            Vector2 pixels = new Vector2((cursor.X + 1f) / 2f * Metrics.LayoutWidth, (1f - cursor.Y) / 2f * Metrics.LayoutHeight) * (game?.GetProgram().RenderState?.MP ?? Vector2.One);
            if (!inputEnabled || cards == null || m_localPlayerNum < 0 || !cards.TryProject(in pixels, 0f, out Vector3 point))
                return;
            bool passingNow = passing != null && IsReady(false) && getVars().MainState == GameTypes.MainState.Passing;
            // The card the passing controller raised also counts at its resting place.
            sbyte hover = CardAt(cards, m_table.Hands[m_localPlayerNum].Hand, in point, passingNow ? State.PassingVars.HoverCard : (sbyte)-1, in State.PassingVars.SaveHoverCardPos);
            if (passingNow)
            {
                // The passing controller raises the card under the pointer, and a passed card
                // under it can be taken back.
                CardGroup pile = m_table.Hands[m_localPlayerNum].PassPile;
                sbyte passed = CardAt(cards, pile, in point);
                m_lastClickedCard = hover >= 0 ? m_table.Hands[m_localPlayerNum].Hand.Cards[hover] : passed >= 0 ? pile.Cards[passed] : null;
                passing.CheckHoverPass();
            }
            SetPointerCard(hover);
        }

        private static sbyte CardAt(Cards cards, CardGroup group, in Vector3 point, sbyte raised = -1, in Vector3 rest = default)
        {
            float halfWidth = cards.GetCardWidth() / 2f;
            float halfHeight = cards.GetCardHeight() / 2f;
            sbyte hit = -1;
            for (int i = 0; i < group.GetNumCards(); i++)
            {
                Vector3 at = Vector3.Transform(group.Cards[i].Position, group.FN);
                if (Math.Abs(point.X - at.X) <= halfWidth && Math.Abs(point.Y - at.Y) <= halfHeight)
                    hit = (sbyte)i;
            }
            // The raised card also counts at its resting place (the topmost card hit wins, as above).
            Vector3 home = Vector3.Transform(rest, group.FN);
            if (raised > hit && raised < group.GetNumCards() && Math.Abs(point.X - home.X) <= halfWidth && Math.Abs(point.Y - home.Y) <= halfHeight)
                hit = raised;
            return hit;
        }

        /// <summary>
        /// The card under the pointer: while passing, the passing controller raises the clicked
        /// card itself; while playing, it is the card the playing controller plays.
        /// </summary>
        private void SetPointerCard(sbyte index)
        {
            pointerCard = index;
            if (!IsReady(false) || (passing != null && getVars().MainState == GameTypes.MainState.Passing))
                return;
            State.PassingVars.HoverCard = index;
            if (playing != null && getVars().MainState == GameTypes.MainState.Scoring)
                playing.PlayHoveredCard();
        }

        private sbyte pointerCard = -1;

        private Vector2 pointer;

        /// <summary>
        /// A pointer button: pressing the main button clicks the hover card. While passing, the
        /// card under the pointer is found again: a card passed has moved the hand under a still pointer.
        /// </summary>
        public void A(sbyte button, bool pressed)
        {
            if (!inputEnabled || button != 0 || !pressed)
                return;
            if (passing == null || !IsReady(false) || getVars().MainState != GameTypes.MainState.Passing)
                ClickHoverCard();
            else
                A(in pointer);
            PassInput(button, pressed);
        }

        /// <summary>A click goes to the controller of the phase: a pass selection or a card played.</summary>
        private bool PassInput(sbyte button, bool pressed)
        {
            if (!IsReady(false))
                return false;
            if (passing != null && getVars().MainState == GameTypes.MainState.Passing)
                return passing.HandleInput(button, pressed);
            if (playing != null && (getVars().MainState == GameTypes.MainState.Scoring || getVars().MainState == GameTypes.MainState.RoundOver))
                return playing.UpdateStateMachine(button, pressed);
            return false;
        }

        /// <summary>Keys at the table: left and right move along the hand, enter or space clicks the card.</summary>
        public bool A(KeyCode key)
        {
            if (!inputEnabled || m_localPlayerNum < 0)
                return false;
            int count = m_table.Hands[m_localPlayerNum].Hand.GetNumCards();
            if (count == 0)
                // No card left (a hand's scores shown): Enter and Space go on as a click does.
                return (key == KeyCode.Enter || key == KeyCode.Space) && PassInput(0, true);
            switch (key)
            {
                case KeyCode.Left:
                    SetPointerCard((sbyte)Math.Max(0, pointerCard - 1));
                    return true;
                case KeyCode.Right:
                    SetPointerCard((sbyte)Math.Min(count - 1, pointerCard + 1));
                    return true;
                case KeyCode.Enter:
                case KeyCode.Space:
                    // The card under the key pointer is hovered again: a card played clears the hover.
                    SetPointerCard((sbyte)Math.Min(pointerCard, count - 1));
                    if (!ClickHoverCard())
                        return false;
                    if (passing != null && getVars().MainState == GameTypes.MainState.Passing)
                        passing.CheckHoverPass();
                    return PassInput(0, true);
                default:
                    return false;
            }
        }

        private bool ClickHoverCard()
        {
            sbyte hover = pointerCard;
            CardGroup hand = m_table.Hands[m_localPlayerNum].Hand;
            if (hover < 0 || hover >= hand.GetNumCards())
                return false;
            m_lastClickedCard = hand.Cards[hover];
            return true;
        }

        /// <summary>The game's misc texture, whose logo strip the in-game menu shows.</summary>
        public App.Widgets.Texture aB() => game?.miscTexture;

        /// <summary>The hints panel; play starting moves it on from the passing hint.</summary>
        public HintPanel b() => Hints;

        /// <summary>A player's ranking has changed in the lobby: the table says so.</summary>
        public void UpdatePlayerRanking(ushort userId, string name, NetworkMessages.MatchInfo ranking, NetworkMessages.MatchInfo previousRanking)
        {
            if (ranking == null)
                return;
            setStatusText(name + ": " + (previousRanking?.Round ?? 0) + " -> " + ranking.Round, null);
        }

        public LogBase agY => m_logBase;

        public PlayerClient aHP => getClient(m_localPlayerNum);

        /// <summary>A replay control of the in-game menu: first step, previous/next hand, previous/next step, last step.</summary>
        public void A(ReplayCommand mode, string detail)
        {
            if (detail != null)
                setStatusText(detail, null);
            ReplayController replay = ViewedReplay();
            if (replay == null)
                return;
            ref GameTypes.GameVariables v = ref server.GetVars();
            switch (mode)
            {
                case ReplayCommand.bmm: replay.GoToStart(ref v); break;
                case ReplayCommand.bmn: replay.StepBackward(ref v); break;
                case ReplayCommand.bmo: replay.PreviousStep(ref v); break;
                case ReplayCommand.bmP: replay.NextStep(ref v); break;
                case ReplayCommand.bmO: replay.NextRound(ref v); break;
                case ReplayCommand.bmN: replay.GoToEnd(ref v); break;
            }
            KeepReplayStep(replay);
            replayStepTime = game?.GetProgram()?.CurrentTime ?? 0;
            s();
        }

        /// <summary>Replay play/pause: a click switches it, the button shows what a click does next.</summary>
        public void A(Button button, bool toggle)
        {
            if (toggle)
            {
                replayPlaying = !replayPlaying;
                replayStepTime = game?.GetProgram()?.CurrentTime ?? 0;
            }
            button?.A(replayPlaying ? "Pause" : "Play");
        }

        /// <summary>Replay speed: a click moves to the next of slow, medium and fast.</summary>
        public void a(Button button, bool toggle)
        {
            if (toggle)
                replaySpeed = (sbyte)((replaySpeed + 1) % ReplaySpeedNames.Length);
            button?.A(ReplaySpeedNames[replaySpeed]);
        }

        /// <summary>Replay: every seat's hand shown or only the viewed seat's.</summary>
        public void B(Button button, bool toggle)
        {
            if (toggle)
            {
                replayShowHands = !replayShowHands;
                s();
            }
            button?.A(replayShowHands ? "Hide" : "Show");
        }

        private ReplayController ViewedReplay()
        {
            if (server == null || !server.AreVarsValid())
                return null;
            ReplayController replay = server.GetClientNotifier();
            return replay != null && replay.IsViewingReplay() ? replay : null;
        }

        /// <summary>A playing replay moves one step on each time its delay (by speed) has passed.</summary>
        private void AdvanceReplay(ref GameTypes.GameVariables v)
        {
            ReplayController replay = replayPlaying ? ViewedReplay() : null;
            if (replay == null)
                return;
            double now = game?.GetProgram()?.CurrentTime ?? 0;
            if (now - replayStepTime < GameTypes.ReplayDelaySeconds * ReplaySpeedDelays[replaySpeed])
                return;
            replayStepTime = now;
            if (replay.CurrentStepIndex() >= replay.StepCount() - 1)
                replayPlaying = false;
            else if (replay.NextStep(ref v))
            {
                KeepReplayStep(replay);
                s();
            }
        }

        /// <summary>The step shown of a replay from the Replays screen (not an outside one, the Tutorial) is kept in the player's options, where reopening it resumes.</summary>
        private void KeepReplayStep(ReplayController replay)
        {
            OptionsManager.OptionsData options = game?.GetGameState(false);
            if (options != null && game.GetStateMachine()?.H()?.i() == false)
                options.Value.PlayerOptions_ReplayState_i32 = replay.CurrentStepIndex();
        }

        public void RequestScreenRender() => q();

        public void ClearScreensAndLoadProperBoardSetup()
        {
            N();
            // The last game's score piles and scores line go: a replay lays out only its own cards.
            foreach (PlayerCardSet seat in m_table.Hands)
                seat.ScoreCards.t();
            setStatusText("", null);
            s();
            q();
        }

        /// <summary>The viewed replay moves to the given step (the Replays screen resumes a replay where it was left).</summary>
        public void ShowReplayPage(ReplayPage page, int item)
        {
            ReplayController replay = ViewedReplay();
            if (replay != null && replay.GoToStep(ref server.GetVars(), item))
                s();
        }

        public string GetReplaysDirectory()
        {
            if (game?.GetUser() == null)
                return null;
            return game.GetProgram().A("Replays", game.GetUser().B(), true);
        }

        public string GetReplayFilePath(string fileName)
        {
            string folder = GetReplaysDirectory();
            return folder == null || fileName == null ? null : Path.Combine(folder, fileName);
        }

        /// <summary>Sets the table up from a replay, seen from the given seat.</summary>
        public bool SetupWithReplayData(ReplayController.ReplaySave replay, sbyte seat)
        {
            if (replay == null)
            {
                Log2.LogNoteD(null);
                return false;
            }
            HeartsForm form = game?.GetProgram();
            if (form == null)
                return false;
            ServerGame viewer = new ServerGame(form, Version, Options, SetComputerPlayer, OnDealt, SendToPlayer, OnGameOver, MakeComputerPlayer);
            if (!viewer.SetupVars((sbyte)SessionType.Replay, GameTypes.PlayerCount, seat))
                return false;
            ReplayController steps = viewer.GetClientNotifier();
            if (steps == null || !steps.LoadSaveState(replay))
                return false;
            steps.SetStepChanged((hand, count) => game.GetStateMachine()?.GetGameScreen()?.SetHandCount(hand, count));
            if (!steps.GoToStart(ref viewer.GetVars()))
                return false;
            sessionType = SessionType.Replay;
            saveState = GameKind.bMv;
            m_localPlayerNum = seat;
            gameOver = false;
            // An outside replay (the Tutorial) gets no controls on the table (InGameMenu.Attach): it plays by itself.
            replayPlaying = game.GetStateMachine()?.H()?.i() == true;
            server = viewer;
            return true;
        }

        /// <summary>A message for a seat played on this machine, from the lobby's server.</summary>
        public bool HandleUserMessage(sbyte player, ProtocolHelper.MessageType type, byte[] data)
        {
            if (sessionType == SessionType.Online && server != null && !IsOnlineGuest())
                return server.HandleIncomingMessage(player, type, data);
            PlayerClient client = getClient(player);
            return client != null && client.ReceiveMessage(type, data);
        }

        public bool HandleBroadcastMessage(ProtocolHelper.MessageType type, byte[] data)
        {
            bool ok = true;
            for (sbyte i = 0; i < clients.Length; i++)
            {
                if (clients[i] != null && !clients[i].ReceiveMessage(type, data))
                    ok = false;
            }
            return ok;
        }

        /// <summary>Number of hands played in the game in progress.</summary>
        public short j() => IsReady(false) ? getVars().NumHandScoresCounter : (short)0;

        /// <summary>Whether the local player has the lowest score (is winning).</summary>
        public bool? K() => IsReady(false) && m_localPlayerNum >= 0 ? ServerGame.IsLowestScore(getVars(), m_localPlayerNum) : (bool?)null;

        /// <summary>How far the game has gone towards its score limit (0..1).</summary>
        public float? k() => IsReady(false) ? server.GetHighestScoreRatio() : (float?)null;

        #endregion

        #region Local player's seat

        private PassingController passing;
        private PlayingController playing;
        private readonly System.Collections.Generic.Queue<NetworkMessages.NetworkPacket> toLocalClient = new System.Collections.Generic.Queue<NetworkMessages.NetworkPacket>();
        private GameTypes.MainState lastMainState;
        private bool readySent;

        /// <summary>
        /// The seat played at the screen gets its client (its moves go to the server through it,
        /// and the server's messages come back to it) and the passing and playing controllers.
        /// </summary>
        private void CreateLocalPlayer(HeartsForm form, sbyte seat)
        {
            clients = new PlayerClient[GameTypes.PlayerCount];
            passing = null;
            playing = null;
            toLocalClient.Clear();
            lastMainState = GameTypes.MainState.NotStarted;
            if (seat < 0 || form == null)
                return;
            clients[seat] = new PlayerClient(form, seat, OnVersionMismatch, OnSeatNumber, OnGotVars, OnReadyToPass, OnTurn, OnDealingDonePlease,
                OnPassRequest, OnPlayRequest, OnTakeAllTricks, OnShootTypeRequest, SendFromClient, OnPlayerState, OnReplay);
            if (game != null)
            {
                passing = new PassingController(this);
                playing = new PlayingController(this);
            }
            clients[seat].StartSetup();
        }

        /// <summary>The local seat's messages arrive, its controller for the server's phase moves on.</summary>
        private void StepLocalPlayer(ref GameTypes.GameVariables v)
        {
            PlayerClient client = getClient(m_localPlayerNum);
            if (client == null)
                return;
            while (toLocalClient.Count > 0)
            {
                NetworkMessages.NetworkPacket packet = NetworkMessages.ParsePacket(NetworkMessages.ToBytes(toLocalClient.Dequeue()));
                if (packet != null)
                    client.ReceiveMessage((ProtocolHelper.MessageType)packet.Priority, packet.Body);
            }
            client.UpdateState();
            if (v.MainState != lastMainState)
            {
                // A new hand is dealt: the last hand's piles are gathered into the deck, whose cards then go to the hands.
                if (v.MainState == GameTypes.MainState.Dealing)
                    playing?.DealNextCard(0);
                if (v.MainState == GameTypes.MainState.Passing)
                {
                    foreach (PlayerCardSet seat in m_table.Hands)
                        seat.ScoreCards.t();
                    m_table.Deck.t();
                    s();
                    // The passing controller counts the other seats' passed cards from none and moves
                    // those the server holds one by one, so a game carried on while passing shows
                    // them in the hands again; the player's own stay passed.
                    for (sbyte i = 0; i < v.NumPlayers; i++)
                        if (i != m_localPlayerNum)
                            TakeBackPassPile(i);
                    A(true, false, false);
                    passing?.ResetPassing();
                    KeepOwnPasses(ref v, ref client.GetVarsRef());
                }
                else if (v.MainState == GameTypes.MainState.Scoring && lastMainState != GameTypes.MainState.WaitingForShoot)
                {
                    // The deal's deck is empty once the play starts, also after a hand without passing whose
                    // short passing state came and went between two of the vars a guest's table got.
                    m_table.Deck.t();
                    s();
                    // The passing is over: its prompt goes, as the passing's last step clears it (a
                    // table whose server moves on at the last pass leaves the passing before that step).
                    setStatusText("", null);
                    playing?.InitializePlaying(false);
                }
                else if (v.MainState == GameTypes.MainState.RoundOver && State.PlayingVars.State == PlayingController.PlayingPhase.Unset)
                {
                    playing?.InitializePlaying(false);
                }
                readySent = false;
                lastMainState = v.MainState;
            }
            switch (v.MainState)
            {
                case GameTypes.MainState.Dealing:
                    if (v.Players[m_localPlayerNum].Rounds == 0 && !(game?.GetCards()?.isAnyAnimGoingOn() ?? false))
                        client.SendDealingDone();
                    break;
                case GameTypes.MainState.Passing:
                    State.State = GamePhase.Passing;
                    passing?.Update();
                    break;
                case GameTypes.MainState.Playing:
                    if (!v.Players[m_localPlayerNum].HasPassed && !readySent)
                        readySent = client.sendReady();
                    break;
                case GameTypes.MainState.Scoring:
                case GameTypes.MainState.RoundOver:
                case GameTypes.MainState.WaitingForShoot:
                    State.State = GamePhase.Playing;
                    if (v.RoundState.WaitingForShootType == m_localPlayerNum + 1)
                        SendLocalShootType(client);
                    playing?.Tick();
                    break;
            }
        }

        /// <summary>The local player took every point: the shoot type the player's hand suggests is sent through its client.</summary>
        private void SendLocalShootType(PlayerClient client)
        {
            ref GameTypes.GameVariables v = ref getVars();
            sbyte? type = new HeartsPlayer(BuildMoveData(), HeartsPlayer.PlayerAction.ChooseShoot, m_localPlayerNum).ChooseScoreDirection();
            ProtocolHelper.ScoreInfo msg = new ProtocolHelper.ScoreInfo();
            msg.Id = v.RoundState.NumRounds;
            msg.Count = m_localPlayerNum;
            msg.Level = type ?? 0;
            client.A(ProtocolHelper.MessageType.ShootType, msg);
        }

        /// <summary>A message from the local player's client to the server.</summary>
        private bool SendFromClient(sbyte playerNum, NetworkMessages.NetworkPacket packet)
        {
            if (server == null || packet == null)
                return false;
            if (IsOnlineGuest())
                return aHc.SendMessage(packet);
            NetworkMessages.NetworkPacket parsed = NetworkMessages.ParsePacket(NetworkMessages.ToBytes(packet));
            return parsed != null && server.HandleIncomingMessage(playerNum, (ProtocolHelper.MessageType)parsed.Priority, parsed.Body);
        }

        private void OnVersionMismatch(float gotVersion, float ourVersion)
        {
            Log2.LogStep("Server version " + gotVersion + " is not ours (" + ourVersion + ").");
        }

        private void OnSeatNumber(sbyte playerNum) => m_localPlayerNum = playerNum;

        /// <summary>The seat's pass pile goes back into its hand.</summary>
        private void TakeBackPassPile(sbyte seat)
        {
            for (CardGroup pile = m_table.Hands[seat].PassPile; pile.GetNumCards() > 0; pile.RemoveCard(0, false))
                m_table.Hands[seat].Hand.add(new Card(pile.Cards[0].Suit, pile.Cards[0].Rank, isHandVisible(seat)), false, false, true);
        }

        /// <summary>
        /// A game carried on, or vars sent again, while passing: the cards the player passed before
        /// the server sent its vars, which it then moved to its pass pile, as in the vars it sent the
        /// player's client, count as passed in the table's pass pile and go back into the hand of
        /// both, where their next pass looks for them.
        /// </summary>
        private void KeepOwnPasses(ref GameTypes.GameVariables v, ref GameTypes.GameVariables sent)
        {
            PassingPlayerVars pp = State.PassingVars.Players[m_localPlayerNum];
            ref GameTypes.PlayerPiles own = ref v.PlayersCards[m_localPlayerNum];
            for (pp.NumCardsPassed = 0; pp.NumCardsPassed < own.PassPile.CountCards(); pp.NumCardsPassed++)
                pp.CardsToPass[pp.NumCardsPassed] = own.PassPile.Cards[pp.NumCardsPassed];
            ReturnPassPile(ref own);
            ReturnPassPile(ref sent.PlayersCards[m_localPlayerNum]);
        }

        private static void ReturnPassPile(ref GameTypes.PlayerPiles piles)
        {
            if (piles.PassPile.CountCards() > 0 && piles.Hand.Cards.TryAddAll(piles.PassPile.Cards))
                piles.PassPile.Cards.Clear(true);
        }

        private void OnGotVars(sbyte playerNum, ProtocolHelper.MessageType type)
        {
            s();
            // Vars got while passing lay out the server's pass piles: each seat whose passes the passing
            // controller moves as the server has them takes its pile back into the hand and is followed
            // from none again, as when the passing began (StepLocalPlayer); the player's own stay passed.
            ref GameTypes.GameVariables v = ref getVars();
            for (sbyte i = 0; passing != null && v.MainState == GameTypes.MainState.Passing && i < v.NumPlayers; i++)
            {
                if (i == m_localPlayerNum)
                    continue;
                TakeBackPassPile(i);
                State.PassingVars.Players[i].NumCardsPassed = 0;
                State.PassingVars.Players[i].MpOppState = 0;
            }
            if (lastMainState == GameTypes.MainState.Passing && v.MainState == GameTypes.MainState.Passing)
                KeepOwnPasses(ref v, ref getClient(playerNum).GetVarsRef());
            q();
        }

        /// <summary>
        /// Passing may start once the client holds its dealt hand; a client that only got the deck
        /// (a guest's, before the deal) first asks the server for the vars of the passing.
        /// </summary>
        private bool OnReadyToPass(sbyte playerNum)
        {
            PlayerClient client = getClient(playerNum);
            if (client == null || client.GetVarsRef().PlayersCards[playerNum].Hand.CountCards() > 0)
                return true;
            client.SetPendingState(GameTypes.MainState.Passing, false);
            return false;
        }

        /// <summary>
        /// The server's turn state reached the local client. A guest's client gets only the round
        /// state, so the cards played since move here as the host's server moved them: from the hand
        /// to the play pile, and a taken trick from the play piles to its winner's won pile.
        /// </summary>
        private bool OnTurn(sbyte playerNum, in ProtocolHelper.TurnPair msg)
        {
            PlayerClient client = getClient(playerNum);
            if (IsOnlineGuest() && client != null && client.HasValidVars())
            {
                ref GameTypes.GameVariables v = ref client.GetVarsRef();
                if (msg.Leader.NumRounds != v.RoundState.NumRounds && msg.Target.RoundWinner >= 0)
                    FollowPlays(ref v, in msg.Target, msg.Target.RoundWinner);
                FollowPlays(ref v, in msg.Leader, -1);
            }
            return playing == null || playing.OnMessage(playerNum, "turn", in msg);
        }

        /// <summary>The round's played cards leave the hands for the play piles, or (a trick taken) for the winner's won pile.</summary>
        private static void FollowPlays(ref GameTypes.GameVariables v, in GameTypes.RoundState round, sbyte winner)
        {
            for (int p = 0; p < v.NumPlayers && round.Players != null; p++)
            {
                if (!round.Players[p].HasPlayed)
                    continue;
                CardBasic card = round.Players[p].CardPlayed;
                ref GameTypes.PlayerPiles piles = ref v.PlayersCards[p];
                bool inHand = piles.Hand.Cards.ContainsCard(card) && piles.Hand.Cards.Remove(card, true);
                if (winner < 0)
                {
                    if (inHand)
                        piles.PlayPile.bHL.AddCard(in card, false);
                }
                else if (inHand || (piles.PlayPile.bHL.ContainsCard(card) && piles.PlayPile.bHL.Remove(card, true)))
                    v.PlayersCards[winner].WinPile.bHl.AddCard(in card, false);
            }
        }

        /// <summary>The passing is over: each seat's passed cards leave its hand for the hand they were passed to, as the host's server moved them.</summary>
        private static void FollowPasses(ref GameTypes.GameVariables v)
        {
            // The hands are full until every seat's passed cards have left them (or their pass piles,
            // where the host's server holds the cards a seat passed before it sent its vars).
            System.Collections.Generic.List<(sbyte Target, CardBasic Card)> passed = new System.Collections.Generic.List<(sbyte, CardBasic)>();
            for (int p = 0; p < v.NumPlayers; p++)
            {
                GameTypes.CardPassInfo pass = v.PassState.Players[p];
                for (int i = 0; i < pass.PassedCount && pass.TargetPlayer >= 0; i++)
                {
                    CardBasic card = pass.CardsPassed[i];
                    if ((v.PlayersCards[p].Hand.Cards.ContainsCard(card) && v.PlayersCards[p].Hand.Cards.Remove(card, true))
                        || (v.PlayersCards[p].PassPile.Cards.ContainsCard(card) && v.PlayersCards[p].PassPile.Cards.Remove(card, true)))
                        passed.Add((pass.TargetPlayer, card));
                }
            }
            foreach ((sbyte target, CardBasic card) in passed)
                v.PlayersCards[target].Hand.Cards.AddCard(in card, false);
        }

        private bool OnDealingDonePlease(sbyte playerNum) => !ae();

        /// <summary>
        /// The server's pass request, while none of that seat's cards moves: the hand's last card leaves the
        /// hand as its flight to the pass spot starts and joins the pass pile only when it lands, so the two
        /// can't be held against the server's cards until then (the server asks again).
        /// </summary>
        private void OnPassRequest(sbyte playerNum, in ProtocolHelper.DealInfo msg)
        {
            if (game?.GetCards()?.isAnimGoingOn(msg.Mode) != true)
                passing?.ProcessPassMessage(in msg);
        }

        private void OnPlayRequest(sbyte playerNum, in ProtocolHelper.ActionInfo msg) => playing?.HandlePlayCardRequest(msg);

        private void OnTakeAllTricks(sbyte playerNum) => getClient(playerNum)?.send(ProtocolHelper.MessageType.Message13);

        private void OnShootTypeRequest(sbyte playerNum)
        {
            if (playing != null && playing.HandleShootTypeRequest(playerNum))
                SendLocalShootType(getClient(playerNum));
        }

        /// <summary>
        /// A seat of the vars the client got: the server marks its own seat as the one played at the
        /// screen and the others' as remote, so on a guest's table its own seat is the one played here
        /// and the host's is a remote one.
        /// </summary>
        private void OnPlayerState(sbyte playerNum, ref GameTypes.PlayerState player)
        {
            State.PlayingVars.Players[playerNum].NameNew = player.GetName();
            if (playerNum == m_localPlayerNum)
                player.Kind = GameTypes.SlotKind.Human;
            else if (player.Kind == GameTypes.SlotKind.Human)
                player.Kind = GameTypes.SlotKind.Secondary;
        }

        private void OnReplay(ReplayController.ReplaySave save)
        {
            string folder = GetReplaysDirectory();
            if (folder == null)
                return;
            Directory.CreateDirectory(folder);
            game.GetProgram().GetPrimaryKey().SaveObjectFile(GetReplayFilePath(game.GetUser().GetReplayPrefix() + DateTime.Now.ToString("yyyyMMdd_HHmmss") + ".rep"), save);
        }

        #endregion

        #region Tournament

        private Tournament tournamentPlaying;

        /// <summary>The players of a new tournament: the local player first, then computer players.</summary>
        public App.Cameras.Schedule.PlayerEntry[] d(int num)
        {
            App.Cameras.Schedule.PlayerEntry[] players = new App.Cameras.Schedule.PlayerEntry[num];
            for (int i = 0; i < num; i++)
            {
                players[i] = new App.Cameras.Schedule.PlayerEntry();
                players[i].Id = i;
                players[i].Name = i == 0 ? game?.GetUser()?.B() ?? "You" : PlayerSetup.PlayerRoster[(i - 1) % PlayerSetup.PlayerRoster.Length].Name;
            }
            return players;
        }

        /// <summary>A tournament player's picture: a computer player's roster portrait (the local player has none).</summary>
        public bool A(App.Cameras.Schedule.PlayerEntry player)
        {
            App.Widgets.Texture texture = A(player.Name, out Engine.TexCoords coords, out float widthPerHeight);
            player.Texture = texture;
            player.Portrait = coords;
            player.Rating = texture == null ? 0f : widthPerHeight;
            return true;
        }

        /// <summary>A computer player's portrait (its roster picture) and its width per height; null for other names.</summary>
        public App.Widgets.Texture A(string name, out Engine.TexCoords texCoords, out float widthPerHeight)
        {
            texCoords = new Engine.TexCoords(true);
            widthPerHeight = 0f;
            if (game == null || !Array.Exists(PlayerSetup.PlayerRoster, player => player.Name == name))
                return null;
            App.Widgets.Texture texture = new App.Widgets.Texture(game.GetProgram(), null, false);
            if (!PlayerSetup.LoadPlayerImageByName(name, texture) || texture.GetHeight() <= 0)
                return null;
            widthPerHeight = texture.GetWidth() / (float)texture.GetHeight();
            return texture;
        }

        /// <summary>The tournament's own data: the rules its games are played with.</summary>
        public byte[] A(Tournament tournament)
        {
            using (MemoryStream stream = new MemoryStream())
            {
                Serializer.Serialize(stream, Options.GetCurrentRules(true));
                return stream.ToArray();
            }
        }

        /// <summary>Sets the tournament's rules: the rules screen opens for the tournament's game kind.</summary>
        public void A(Tournament tournament, TournamentSetupScreen setupScreen, TournamentScreen tournamentScreen)
        {
            SetSessionType(SessionType.Tournament);
            game?.SetSaveState(GameKind.bMU);
            if (setupScreen != null)
                setupScreen.GoTo(GameScreen.RuleState, null);
            else
                tournamentScreen?.GoTo(GameScreen.RuleState, null);
        }

        /// <summary>Starts (or carries on) the local table's game of the tournament's current round.</summary>
        public bool A(Tournament tournament, bool local, Tournament.ScoreReporter setup)
        {
            App.Cameras.Schedule.Match2 table = tournament.GetLocalPlayerTable(out int? localIndex);
            if (table == null)
                return false;
            if (tournament.Data != null && tournament.Data.Length > 0)
            {
                using (MemoryStream stream = new MemoryStream(tournament.Data))
                {
                    Options.GetRules(true) = Serializer.Deserialize<GameData.CellGrid>(stream);
                }
            }
            tournamentPlaying = tournament;
            // A new round is a new game: the game left in progress and its saved file go.
            if (!local)
                A(true, null, false, false);
            MainMenuScreen menu = game?.GetStateMachine().GetMenuScreen();
            if (menu == null)
                return false;
            menu.QueueTransition(SessionType.Tournament, local, () => setup?.Invoke(GameScreen.GameState), null);
            return menu.RunPendingTransition();
        }

        /// <summary>The computer tables of the current round are played out by the simulator.</summary>
        public bool A(Tournament tournament, out bool didFill)
        {
            didFill = false;
            App.Cameras.Schedule.Round2 round = tournament.GetCurrentGame();
            if (round?.Matches == null)
                return false;
            for (int m = 1; m < round.Matches.Length; m++)
            {
                App.Cameras.Schedule.Match2 match = round.Matches[m];
                if (match.StartSide == App.Cameras.Schedule.StartSide.Neutral)
                    continue;
                sbyte count = (sbyte)match.Seats.Length;
                HeartsPlayer.PlayerInfo[] infos = new HeartsPlayer.PlayerInfo[count];
                for (int i = 0; i < count; i++)
                    infos[i] = new HeartsPlayer.PlayerInfo() { name = tournament.Players[match.Seats[i].PlayerNumber].Name, score = 0 };
                short[] scores = GameSimulator.SimulateGame(count, new HeartsPlayer.PassRules() { passCount = 3 }, MakePlayerOptions(), infos);
                if (scores == null)
                    return false;
                for (int i = 0; i < count; i++)
                    match.Seats[i].Table = scores[i];
                match.StartSide = App.Cameras.Schedule.StartSide.Neutral;
                didFill = true;
            }
            return true;
        }

        /// <summary>The tournament has been closed: its game in progress goes with it.</summary>
        public void B(Tournament tournament)
        {
            if (sessionType == SessionType.Tournament)
                ResetSession();
            if (tournamentPlaying == tournament)
                tournamentPlaying = null;
            DeleteGameData(null, false);
        }

        /// <summary>A trophy is being added: it counts in the player's statistics and awards.</summary>
        public bool A(Tournament tournament, UserCabinet.Trophy trophy)
        {
            if (gameOver)
                game?.GetPlayMode()?.RecordGame();
            return true;
        }

        /// <summary>The name of the tournament player at a seat of the local table (seat 0 is the local player).</summary>
        private string TournamentSeatName(sbyte seat)
        {
            if (sessionType != SessionType.Tournament || tournamentPlaying == null)
                return null;
            int? localIndex = null;
            App.Cameras.Schedule.Match2 table = tournamentPlaying.GetLocalPlayerTable(out localIndex);
            if (table == null || localIndex == null)
                return null;
            return tournamentPlaying.Players[table.Seats[(localIndex.Value + seat) % table.Seats.Length].PlayerNumber].Name;
        }

        /// <summary>The local table's result goes into the tournament when its game ends.</summary>
        private void RecordTournamentResult()
        {
            Tournament tournament = tournamentPlaying ?? game?.GetSavedGameStore();
            int? localIndex = null;
            App.Cameras.Schedule.Match2 table = tournament?.GetLocalPlayerTable(out localIndex);
            if (table == null || localIndex == null || !IsReady(false))
                return;
            ref GameTypes.GameVariables v = ref getVars();
            for (int k = 0; k < table.Seats.Length && k < v.NumPlayers; k++)
                table.Seats[(localIndex.Value + k) % table.Seats.Length].Table = v.Players[k].Score;
            table.StartSide = App.Cameras.Schedule.StartSide.Neutral;
            tournament.Save();
        }

        #endregion

        #region Saved game

        /// <summary>The game in progress as a saved game.</summary>
        public HeartsSavedGame SaveGame()
        {
            if (!IsReady(true))
                return null;
            HeartsSavedGame saved = new HeartsSavedGame();
            saved.Vars = server.GetVars();
            saved.Vars.CopyFrom(in server.GetVars());
            saved.Session = sessionType;
            saved.LocalPlayerNum = m_localPlayerNum;
            saved.Rules = Options.GetCurrentRules(sessionType == SessionType.Tournament);
            saved.SavedAtTicks = DateTime.UtcNow.Ticks;
            saved.Replay = server.GetClientNotifier()?.CreateSaveState();
            return saved;
        }

        /// <summary>Carries on a saved game: its state replaces the local server's.</summary>
        public bool LoadGame(HeartsSavedGame saved, HeartsForm form)
        {
            if (saved == null || saved.Vars.Setup != 1)
            {
                Log2.LogStep("No saved game.");
                return false;
            }
            sessionType = saved.Session;
            m_localPlayerNum = saved.LocalPlayerNum;
            gameOver = saved.Vars.GameOver;
            server = new ServerGame(form, Version, Options, SetComputerPlayer, OnDealt, SendToPlayer, OnGameOver, MakeComputerPlayer);
            if (!server.SetupVars((sbyte)saved.Session, saved.Vars.NumPlayers, saved.LocalPlayerNum))
                return false;
            if (!server.ReplaceVars(in saved.Vars))
                return false;
            server.GetClientNotifier()?.LoadSaveState(saved.Replay);
            CreateLocalPlayer(form, saved.LocalPlayerNum);
            return true;
        }

        private string SavedGamePath(string fileName)
        {
            if (fileName != null)
                return fileName;
            if (game?.GetUser() == null)
                return null;
            return game.GetProgram().A("Users", game.GetUser().B() + SavedGameExtension, true);
        }

        public bool DoesGameExist(string fileName, bool logError, bool includeOnline)
        {
            string path = SavedGamePath(fileName);
            bool found = path != null && File.Exists(path);
            if (!found && logError)
                Log2.LogStep("No saved game.");
            return found;
        }

        public bool DeleteGameData(string fileName, bool logError)
        {
            string path = SavedGamePath(fileName);
            if (path == null || !File.Exists(path))
            {
                if (logError)
                    Log2.LogStep("No saved game.");
                return false;
            }
            File.Delete(path);
            return true;
        }

        public bool SaveGameFile(string fileName)
        {
            string path = SavedGamePath(fileName);
            HeartsSavedGame saved = SaveGame();
            if (path == null || saved == null)
                return false;
            File.WriteAllBytes(path, WriteSavedGame(saved));
            return true;
        }

        public bool LoadGameFile(string fileName)
        {
            string path = SavedGamePath(fileName);
            if (path == null || !File.Exists(path))
                return false;
            return LoadGame(ReadSavedGame(File.ReadAllBytes(path)), game?.GetProgram());
        }

        public static byte[] WriteSavedGame(HeartsSavedGame saved)
        {
            using (MemoryStream stream = new MemoryStream())
            {
                Serializer.Serialize(stream, saved);
                return stream.ToArray();
            }
        }

        public static HeartsSavedGame ReadSavedGame(byte[] data)
        {
            if (data == null || data.Length == 0)
                return null;
            try
            {
                using (MemoryStream stream = new MemoryStream(data))
                {
                    return Serializer.Deserialize<HeartsSavedGame>(stream);
                }
            }
            catch (Exception e)
            {
                Log2.LogException(e, null);
                return null;
            }
        }

        #endregion
    }
}
