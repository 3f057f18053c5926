using System;
using System.IO;
using App.Menus;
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

        /// <summary>A game in progress, as written to the player's saved-game file.</summary>
        [ProtoContract]
        public class HeartsSavedGame
        {
            [ProtoMember(1)] public GameTypes.GameVariables Vars;
            [ProtoMember(2)] public SessionType Session;
            [ProtoMember(3)] public sbyte LocalPlayerNum;
            [ProtoMember(4)] public GameData.CellGrid Rules;
            [ProtoMember(5)] public long SavedAtTicks;
        }

        #endregion

        public const string SavedGameFileName = "Hearts.sav";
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

        public GameContext(HeartsGame heartsGame)
        {
            game = heartsGame;
            logger = new Logger2("HG", null, "Hearts::", 0, false);
            Options = new GameOptions(this);
            m_table = new Table(game?.GetCards());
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

        public sbyte aHH => m_localPlayerNum;

        public Table Board => m_table;

        public Table aHg => m_table;

        public MainVars getState() => State;

        public MainVars GetContext() => State;

        public MainVars c() => State;

        public MainVars GetPlayerVars() => State;

        public ref GameTypes.GameVariables getVars() => ref server.GetVars();

        public ref GameTypes.GameVariables GetVariables() => ref server.GetVars();

        public ref GameTypes.GameVariables e() => ref server.GetVars();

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

        public bool isHandVisible(sbyte playerNum) => isLocalPlayerNum(playerNum) || State.GameType == GameKind.Spectate;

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
                string name = i == localPlayer ? localName : null;
                if (!server.SetPlayer(i, true, name, (ushort)(i + 1), 0, 0))
                    return false;
            }
            State.State = GamePhase.Dealing;
            State.GameAddedToStats = false;
            return server.StartNewGame();
        }

        private bool SetComputerPlayer(sbyte seat, string filename, GameTypes.GameContext context, out string name, out sbyte level, out sbyte style, ref HeuristicWeights weights)
        {
            name = ComputerNames[seat % ComputerNames.Length];
            level = 2;
            style = 0;
            weights = default(HeuristicWeights);
            return true;
        }

        private static readonly string[] ComputerNames = { "Emma", "Jack", "Olivia", "Ben", "Mia" };

        private void OnDealt()
        {
            State.State = GamePhase.Dealing;
        }

        /// <summary>Messages for the computer players are not needed: they read the server's state.</summary>
        private bool SendToPlayer(sbyte playerNum, NetworkMessages.NetworkPacket packet)
        {
            return true;
        }

        private void OnGameOver()
        {
            gameOver = true;
            State.State = GamePhase.Finished;
        }

        private bool MakeComputerPlayer(sbyte playerNum)
        {
            return playerNum != m_localPlayerNum;
        }

        private bool IsComputer(sbyte seat) => seat != m_localPlayerNum;

        /// <summary>
        /// Moves the local game on: the server's state is updated and every computer player whose
        /// turn it is acts (finishes dealing, passes, gets ready, plays or picks a shoot type).
        /// </summary>
        public bool Step()
        {
            if (server == null || !server.AreVarsValid())
                return false;
            server.UpdateGameState();
            ref GameTypes.GameVariables v = ref server.GetVars();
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
                    else if (IsComputer(v.RoundState.CurPlayer) && !v.RoundState.Players[v.RoundState.CurPlayer].HasPlayed)
                    {
                        PlayComputerCard(v.RoundState.CurPlayer);
                    }
                    break;
                case GameTypes.MainState.RoundOver:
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
                options = new HeartsPlayer.PlayerOptions()
                {
                    gameLength = (short)Options.GetWinScore(),
                    extendedScoring = Options.IsBonusEnabled() > 0,
                    strictHeartsLead = Options.GetFlagW() > 0,
                    queenIsPoint = Options.GetFlagX() > 0,
                    pointLeadBlocked = Options.GetFlagY() > 0,
                    bonusCard = Options.GetSpecialCard(),
                    twoOfClubsStarts = Options.IsZeroFlag(),
                    shootRule = (HeartsPlayer.ShootRule)Options.GetFlagR(),
                },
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

        private static CardAtomGroup Atoms(CardBasicGroup group)
        {
            return new CardAtomGroup(group.ToCardArray(), (sbyte)group.NumCards);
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
            return server.ReplaceVars(in saved.Vars);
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
