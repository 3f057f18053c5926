/*
 * Keeps one seat's client-side copy of the card game in step with the server. Outgoing messages
 * are packed by SendMessage and handed to the send_message callback. Incoming ones arrive through
 * ReceiveMessage, which deserializes each type and routes it to a private handler; the handler
 * checks it against the local GameVariables, then updates them or calls a callback given to the
 * constructor. The host must call StartSetup or HandleTakeover, then UpdateState every tick.
 * UpdateState re-requests the server's variables every few seconds until they arrive and handles
 * one deferred message per call. Once the queue holds a message, later incoming ones queue behind
 * it so they run in arrival order.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;

using Utilities;
using App.Core;
using App.Menus;
using App.Cameras;
using static Game.ProtocolHelper;

using CardsCore;

namespace Game
{
    public class PlayerClient
    {
        /// <summary>
        /// Seconds, in ccore.Time units, that UpdateState waits after the last outgoing message
        /// before asking again for variables that have not arrived. ReceiveMessage also uses it as
        /// the window for dropping a repeated Message2.
        /// </summary>
        const double secs_to_get_vars_from_server = 4;
        /// <summary>
        /// Shorter retry period in seconds. CanProceedToDeal and HandleDealingDoneRequest use it to
        /// re-request variables while the local state is RoundOver.
        /// </summary>
        const double temp_vars_time_in_seconds_period = 2;
        /// <summary>
        /// Limit checked by QueueMessage before each add; once the count is above it, new messages
        /// are dropped and QueueMessage returns false.
        /// </summary>
        const int max_num_msgs = 100;

        public GameTypes.GameContext GetClientData() { return this.vars; }
        /// <summary>
        /// Returns a ref, so callers change this.vars.Variables in place rather than a copy; most
        /// methods here read and write the state only through this.
        /// </summary>
        public ref GameTypes.GameVariables GetVarsRef() { return ref this.vars.Variables; }
        /// <summary>
        /// True only when a context exists and its variables pass IsSetUp(false), which may be a
        /// looser check than the IsSetUp(true) the handlers use.
        /// </summary>
        public bool HasValidVars() { if (this.vars != null && this.vars.Variables.IsSetUp(false)) { return true; } return false; }

        public string GetClientName() { return this.name; } 

        /// <summary>
        /// Seat index, checked in the constructor to be 0 to 4 and again against NumPlayers in
        /// HandleVars. It is passed to every callback that takes a player number and to
        /// send_message_callback.
        /// </summary>
        sbyte       num;
        /// <summary>
        /// Starts as "C" plus the seat number, for example "C3". HandleVars replaces it with the
        /// player's name followed by ":C3" once variables are accepted.
        /// </summary>
        string      name;

        VersionMismatchHandler version_mismatch_callback;
        PlayerAction your_num_is_callback;

        HeartsForm  ccore;
        sbyte       verbose;

        sbyte       verbose_server;

        sbyte       verbose_card_sending;

        sbyte       verbose_play;

        MessageSender got_vars_callback;
        PlayerPredicate werdy_callback;

        RoundStateHandler got_pass_req_callback;
        PlayerQuery dealing_done_please_callback;
        PassedCardsHandler shoot_type_callback;
        PlayedCardsHandler n_cards_to_pass_callback;
        PlayerRemovedNotifier we_pass_callback;
        PlayerNotifier unpass_callback;
        ResponseValidator send_message_callback;
        PlayerStateUpdater got_whole_hand_callback;
        DataHandler replay_callback;

        /// <summary>
        /// One deferred server message, holding its type and a private copy of its bytes.
        /// </summary>
        private struct QueuedMessage
        {
            public ProtocolHelper.MessageType MessageType;
            public byte[] Payload;
        }

        /// <summary>
        /// Set by SetPendingState; while true, UpdateState sends state_if_not_ready_to_pass once
        /// variables are present, then clears it. Queued messages are tracked by queued_messages_l,
        /// not by this flag.
        /// </summary>
        private bool queueing_messages_b;
        private List<QueuedMessage> queued_messages_l;

        private GameTypes.GameContext vars;

        /// <summary>
        /// State waiting to be sent by UpdateState; reset to NotStarted after it is sent.
        /// </summary>
        private GameTypes.MainState state_if_not_ready_to_pass;

        /// <summary>
        /// One-element array so that element 0 can be passed by ref into oltv.a from UpdateState;
        /// it starts null.
        /// </summary>
        private System.Nullable<System.DateTime>[]  temp_vars_request_refuse_time = new System.Nullable<System.DateTime>[1];

        /// <summary>
        /// Despite its name, SendMessage sets this to ccore.Time on every outgoing message, so it
        /// is the time of the last send. StartSetup and HandleTakeover move it back to shorten the
        /// first retry.
        /// </summary>
        private double waiting_for_vars_since;

        /// <summary>
        /// Time HandleVars last accepted variables; 0 means none yet, or that ResetVarsTime cleared
        /// it, which turns off the repeated-Message2 filter in ReceiveMessage.
        /// </summary>
        private double got_vars_at;

        /// <summary>
        /// UpdateState does nothing and returns 0 until StartSetup or HandleTakeover sets this.
        /// </summary>
        private bool setup_b;

        private Logger2 oltv;

        /// <summary>
        /// Stores the callbacks and log levels, builds the logger and an empty game context, and
        /// clears the queue and timers. The constructor sends nothing; the first request to the
        /// server comes from StartSetup or HandleTakeover.
        /// </summary>
        public PlayerClient(HeartsForm form, sbyte client_num, VersionMismatchHandler version_mismatch, PlayerAction your_num_is, MessageSender got_vars, PlayerPredicate ready_to_pass, RoundStateHandler got_pass_req, PlayerQuery dealing_done_please, PassedCardsHandler shoot_type, PlayedCardsHandler n_cards_to_pass, PlayerRemovedNotifier we_pass, PlayerNotifier unpass, ResponseValidator send_message, PlayerStateUpdater got_whole_hand, DataHandler replay, sbyte verbose_level = 0, sbyte verbose_server_level = 0, sbyte verbose_card_sending_level = 0, sbyte verbose_play_level = 0)
        {
            ccore = form;

            got_vars_callback = got_vars;
            version_mismatch_callback = version_mismatch;

            werdy_callback = ready_to_pass;
            your_num_is_callback = your_num_is;

            got_pass_req_callback = got_pass_req;
            dealing_done_please_callback = dealing_done_please;

            shoot_type_callback = shoot_type;
            n_cards_to_pass_callback = n_cards_to_pass;
            we_pass_callback = we_pass;
            unpass_callback = unpass;
            got_whole_hand_callback = got_whole_hand;
            send_message_callback = send_message;

            replay_callback = replay;

            verbose = verbose_level;
            verbose_server = verbose_server_level;
            verbose_card_sending = verbose_card_sending_level;
            verbose_play = verbose_play_level;

            name = "C" + client_num.ToString();

            // The logger keeps the first name ("C" plus number) even after HandleVars renames this
            // client.
            oltv = new Logger2(name, new Logger2.LogSink(ccore.A), "Client::", 0, false);

            num = client_num;

            // The condition and message go to oltv.B; seat numbers outside 0 to 4 are reported
            // here, but the constructor still continues.
            oltv.B(num >= 0 && num < 5, "Bad client num.");

            vars = new GameTypes.GameContext("Client " + client_num.ToString());

            queued_messages_l = new List<QueuedMessage>();
            
            queueing_messages_b = false;

            state_if_not_ready_to_pass = GameTypes.MainState.NotStarted;

            waiting_for_vars_since = 0;
            got_vars_at = 0;

            setup_b = false;

            for (int i = 0; i < temp_vars_request_refuse_time.Length; i++)
            {
                temp_vars_request_refuse_time[i] = null;
            }

            Log("Created.", 2);
        }


        // Change at run time:
        public void SetLogLevels(System.Nullable<sbyte> vv = null, System.Nullable<sbyte> g = null,
                     System.Nullable<sbyte> h = null, System.Nullable<sbyte> i = null)
        {
            // Each argument left null keeps its current level. The arguments map in order: vv to
            // verbose, g to the server log, h to card-sending logs, i to play logs.
            if (vv != null)
            {
                verbose = (sbyte)vv;
            }
            if (g != null)
            {
                verbose_server = (sbyte)g;
            }
            if (h != null)
            {
                verbose_card_sending = (sbyte)h;
            }
            if (i != null)
            {
                verbose_play = (sbyte)i;
            }
        }

        public void StartSetup()
        {
            Log("Setup.", 1);

            // Must be set before UpdateState will do any work.
            setup_b = true;

            // Passes wait=true, so nothing is sent if the variables are already marked as set up.
            SendState(GameTypes.MainState.Dealing, true, 0);

            // Moves the timer back so the periodic resend in UpdateState fires about 1 s from now
            // instead of the full 4 s. Example: Time=10 gives 10+1-4=7, and 7+4=11.
            waiting_for_vars_since = ccore.Time + 1 - secs_to_get_vars_from_server;
        }

        public void HandleTakeover()
        {
            Log("JustTakenOverMpPlayer.", 1);

            // Same rule as StartSetup: UpdateState stays idle until this is set.
            setup_b = true;

            // Unlike StartSetup this passes wait=false, so the TakenOver state is always sent.
            // That also marks the local variables as not set up until the server answers.
            SendState(GameTypes.MainState.TakenOver, false, 0);

            // Overwrites the time SendMessage just stored, giving the same 1-second first retry
            // that StartSetup sets up.
            waiting_for_vars_since = ccore.Time + 1 - secs_to_get_vars_from_server;
        }

        /// <summary>
        /// Asks the server for its variables by sending Message1, with the wanted state in the
        /// SeatInfo PlayerNum field cast to sbyte. With wait=true the request is skipped when
        /// variables are already present.
        /// </summary>
        public void SendState(GameTypes.MainState sta, bool wait, sbyte limit = 0)
        {
            if (wait && GetVarsRef().Setup == 1)
            {// We have vars already.
                return;
            }

            // Clearing Setup marks the local copy as stale. Until the server's reply is accepted,
            // UpdateState returns 0, CanProceedToDeal returns false, and ReceiveMessage's
            // repeated-Message2 filter no longer applies.
            GetVarsRef().Setup = 0;

            SeatInfo msg = new SeatInfo();
            msg.PlayerNum = (sbyte)sta;
            msg.Limit = limit;

            SendMessage<SeatInfo>(MessageType.Message1, msg);
        }

        /// <summary>
        /// Unlike SendState, only records the state; UpdateState sends it once variables are
        /// present.
        /// </summary>
        public void SetPendingState(GameTypes.MainState sta, bool wait)
        {// Will send msg at start of next tick.
            if (wait && GetVarsRef().Setup == 1)
            {// We have vars already.
                return;
            }

            queueing_messages_b = true;

            state_if_not_ready_to_pass = sta;
        }

        /// <summary>
        /// Returns true only when variables are set up and either the main state is 0 or 1 with no
        /// queued messages, or the server is already in Passing.
        /// </summary>
        public bool CanProceedToDeal()
        {
            if (GetVarsRef().Setup != 1)
            {
                return false;
            }

            // Any state numerically above 1 blocks dealing, except Passing, which returns true
            // below.
            if ((sbyte)GetVarsRef().MainState > 1)
            {
                // While stuck in RoundOver, re-requests variables once 2 seconds have passed since
                // the last send. Example: last send at 20 means a request at any call with Time of
                // 22 or later; that send resets the timer to 22.
                if (GetVarsRef().MainState == GameTypes.MainState.RoundOver && ccore.Time >= (waiting_for_vars_since + temp_vars_time_in_seconds_period))
                {
                    Log("Requesting vars from server as waiting for deal.", 1);

                    SendState(GameTypes.MainState.Dealing, false, 0);
                }

                if (GetVarsRef().MainState == GameTypes.MainState.Passing)
                {
                    oltv.e("Server is already passing.");

                    return true;
                }

                return false;
            }

            // Dealing waits until every deferred message has been handled, so the game is not
            // dealt on top of updates still in the queue.
            if (queued_messages_l.Count > 0)
            {
                return false;
            }

            return true;
        }


        public void SendDealingDone()
        {
            Log("Dealing done.", 1);

            SendMessage(MessageType.Message4);
        }

        public void SendPassingFinished()
        {
            Log("Passing is finished.", 1);

            SendMessage(MessageType.Message9);
        }

        /// <summary>
        /// Called every tick. Returns 0 when not set up or variables are missing, 2 after handling
        /// one queued message, and 1 when variables are present and nothing was queued. Only one
        /// queued message is handled per call, so a queue of three needs three calls before it
        /// returns 1.
        /// </summary>
        public sbyte UpdateState()
        {
            if (!setup_b)
            {
                return 0;
            }

            if (queued_messages_l.Count > 0)
            {
                MessageType msg_i;
                var msg_b = DequeueMessage(out msg_i);

                if (msg_i != MessageType.None)
                {
                    Log("Processing queued message " + msg_i.ToString() + "...", 1);
                    // Passes true so ReceiveMessage handles it now instead of queueing it again
                    // behind the rest of the list.
                    ReceiveMessage(msg_i, msg_b, true);
                    Log("Done processing queued message " + msg_i.ToString() + ".", 1);
                    return 2;
                }
            }

            if (GetVarsRef().Setup != 1)
            {
                if (verbose >= 2)
                {
                    // Only runs at verbose level 2 or above; element 0 of the one-element array is
                    // passed by ref.
                    oltv.a(ref temp_vars_request_refuse_time[0], 3, "Have no vars yet.");
                }

                // Retry rule: after 4 seconds without any outgoing message, ask again. Example:
                // last send at 10, so a new request is made on the first call with Time at or past
                // 14.
                if (ccore.Time >= (waiting_for_vars_since + secs_to_get_vars_from_server))
                {
                    // wait=true here is harmless because this branch runs only while Setup is not
                    // 1.
                    SendState(GameTypes.MainState.Dealing, true, 0);
                }

                return 0;
            }

            // The pending state from SetPendingState is sent only after variables are present.
            if (queueing_messages_b)
            {
                queueing_messages_b = false;
                SendState(state_if_not_ready_to_pass, false, 0);
                state_if_not_ready_to_pass = GameTypes.MainState.NotStarted;
            }

            return 1;
        }

        /// <summary>
        /// Every outgoing message goes through here; the A and send overloads below forward to it.
        /// Returns false when no send callback was given, otherwise whatever that callback returns.
        /// </summary>
        public bool SendMessage<T>(MessageType tipo, T msg) where T: class, new()
        {// Send msg from client to server.
            if (send_message_callback == null)
            {
                oltv.S(null);
                return false;
            }

            if (verbose_server >= 2)
            {
                oltv.c("Sending " + tipo.ToString() + " to GS.");            
            }

            // Restarts the retry timers used by UpdateState, CanProceedToDeal and
            // HandleDealingDoneRequest, so any send, not just a variable request, pushes back the
            // next retry.
            waiting_for_vars_since = ccore.Time;
            // The message type is written into the packet as a single byte, so MessageType values
            // must fit in a byte.
            return send_message_callback(num, NetworkMessages.BuildPacket<T>(msg, (byte)tipo, NetworkMessages.CompressionMethod.Default));
        }

        public bool A<T>(MessageType tipo, T msg) where T : class, new() => SendMessage<T>(tipo, msg);

        public bool A(MessageType tipo) => SendMessage(tipo);

        public bool send<T>(MessageType tipo, T msg) where T : class, new() => SendMessage<T>(tipo, msg);

        public bool send(MessageType tipo) => SendMessage(tipo);

        /// <summary>Tells the server this player is ready to start playing (Message9).</summary>
        public bool sendReady() => SendMessage(MessageType.Message9);

        /// <summary>The replay recorder of this client's copy of the game.</summary>
        public ReplayController b() => vars?.Sink;

        /// <summary>
        /// Sends a message with no body by using object as the payload type and a null value.
        /// </summary>
        public bool SendMessage(MessageType tipo)
        {
            object obj = null;

            return SendMessage<object>(tipo, obj);
        }

        /// <summary>
        /// Set e to true only when handling a message taken from the queue; otherwise, whenever the
        /// queue is not empty, the message is queued to keep arrival order. Returns true when the
        /// message was handled, ignored on purpose or queued, and false for an unknown type or a
        /// body that fails to decode.
        /// </summary>
        public bool ReceiveMessage(MessageType tipo, byte[] dat, bool e = false)
        {// Handle msg from server to client. Returns false when error.
            if (verbose_server >= 2)
            {
                oltv.c("Incoming " + tipo.ToString() + " from server.");            
            }

            // Workaround: sometimes vars are sent again by the server shortly after we already got them.
            if (tipo == MessageType.Message2 && got_vars_at > 0 && GetVarsRef().Setup == 1)
            {
                // Drops a Message2 that arrives within 4 seconds of the last accepted one while
                // variables are present, but only when its ReplayStep is 0. Example: variables
                // accepted at 50, so a repeat at 53 is ignored and one at 54 is processed.
                if (ccore.Time < (got_vars_at + secs_to_get_vars_from_server))
                {
                    var vv = NetworkMessages.DeserializeStruct<GameTypes.GameVariables>(dat, out var got_vars_success);
                    if (got_vars_success)
                    {
                        if (vv.ReplayStep == 0)
                        {
                            oltv.e("Recieved server vars recently, ignoring message.");

                            return true;
                        }
                    }
                }
            }

            // This runs before the switch, so once anything is queued every type waits its turn;
            // UpdateState then feeds the messages back one per tick.
            if (!e && queued_messages_l.Count > 0)
            {
                oltv.e("Queueing message " + tipo.ToString() + " (" + queued_messages_l.Count.ToString() + ").");
                QueueMessage(tipo, dat);
                return true;
            }

            switch (tipo)
            {
                case MessageType.Message2:
                case MessageType.Message3:
                    var got_vars = NetworkMessages.DeserializeStruct<GameTypes.GameVariables>(dat, out var success);
                        
                    if (success)
                    {
                        // HandleVars's result is not checked; a decoded variables message counts
                        // as handled even when HandleVars rejects it.
                        HandleVars(tipo, in got_vars);
                        return true;
                    }
                    break;

                case MessageType.Message5:
                    var entry = NetworkMessages.DeserializeObject<PlayerEntry>(dat);
                    if (entry != null)
                    {
                        HandleReadyToPass(in entry);
                        return true;
                    }
                    break;

                case MessageType.Message7:
                    var group = NetworkMessages.DeserializeObject<CardGroupInfo>(dat);
                    if (group != null)
                    {
                        HandlePassCards(in group);
                        return true;
                    }
                    break;

                case MessageType.Message8:
                    // These types must have no body; a body is treated as a malformed message.
                    if (!NetworkMessages.HasData(dat))
                    {
                        HandleReadyToStartPlaying();
                        return true;
                    }
                    break;

                case MessageType.Message10:
                    var status = NetworkMessages.DeserializeObject<PlayerStatus>(dat);
                    if (status != null)
                    {
                        HandleReadyToPlay(in status);
                        return true;
                    }
                    break;

                case MessageType.Message12:
                    var turn = NetworkMessages.DeserializeObject<TurnPair>(dat);
                    if (turn != null)
                    {
                        HandlePassRequest(in turn);
                        return true;
                    }
                    break;

                case MessageType.Message14:
                    var result = NetworkMessages.DeserializeObject<ResultWrapper>(dat);
                    if (result != null)
                    {
                        HandleWholeVars(in result);
                        return true;
                    }
                    break;

                case MessageType.Message15:
                    var score = NetworkMessages.DeserializeObject<ScoreInfo>(dat);
                    if (score != null)
                    {
                        HandleShootType(in score);
                        return true;
                    }
                    break;

                case MessageType.Message16:
                    if (!NetworkMessages.HasData(dat))
                    {
                        HandleDealingDoneRequest();
                        return true;
                    }
                    break;

                case MessageType.Message17:
                    var deal = NetworkMessages.DeserializeObject<DealInfo>(dat);
                    if (deal != null)
                    {
                        HandleDealInfo(in deal);
                        return true;
                    }
                    break;

                case MessageType.Message20:
                    var action = NetworkMessages.DeserializeObject<ActionInfo>(dat);
                    if (action != null)
                    {
                        HandleActionInfo(in action);
                        return true;
                    }
                    break;

                case MessageType.Message21:
                    if (!NetworkMessages.HasData(dat))
                    {
                        HandleWePass();
                        return true;
                    }
                    break;

                case MessageType.Message22:
                    if (!NetworkMessages.HasData(dat))
                    {
                        HandleUnpass();
                        return true;
                    }
                    break;

                case MessageType.Message24:
                    var replay = NetworkMessages.DeserializeObject<ReplayController.ReplaySave>(dat);
                    if (replay != null)
                    {
                        HandleReplaySave(replay);
                        return true;
                    }
                    break;

                default:
                    oltv.i("Unexpected message " + tipo.ToString() + " from server.");

                    return false;
            }

            oltv.i("Problem in msg " + tipo.ToString() + " from server.");

            return false;
        }

        /// <summary>
        /// Stores a copy of the bytes, so the caller's buffer can be reused after queueing.
        /// </summary>
        private bool QueueMessage(MessageType tipo, byte[] dat)
        {
            if (queued_messages_l.Count > max_num_msgs)
            {
                oltv.i("Messages queue too big.");
                return false;
            }

            queued_messages_l.Add(new QueuedMessage {
                                     MessageType = tipo,
                                     Payload = ArrayHelper.CloneArray<byte>(dat, false) });

            return true;
        }

        /// <summary>
        /// Removes and returns the oldest entry, returning a fresh copy of its bytes. For an empty
        /// or missing payload it still reports the type through out_msg but returns null, so
        /// ReceiveMessage gets the type with null data.
        /// </summary>
        private byte[] DequeueMessage(out MessageType out_msg)
        {
            if (queued_messages_l.Count == 0)
            {
                oltv.i("No messages in queue.");
                out_msg = MessageType.None;
                return null;
            }

            out_msg = queued_messages_l[0].MessageType;

            byte[] dat = null;

            if (queued_messages_l[0].Payload != null)
            {
                dat = ArrayHelper.CopyRange<byte>(queued_messages_l[0].Payload, 0, queued_messages_l[0].Payload.Length, true, 0);
            }

            queued_messages_l.RemoveAt(0);

            if (dat == null || dat.Length == 0)
            {
                oltv.i("Data 0 length (" + out_msg + ").");
                return null;
            }

            return dat;
        }

        /// <summary>
        /// Accepts a full variables message only when it is set up, its network version matches,
        /// and this seat exists and is filled in. A seat that is not ready puts the message back in
        /// the queue to retry on a later tick.
        /// </summary>
        private bool HandleVars(MessageType msg_i, in GameTypes.GameVariables vars)
        {
            var refed_vars = vars;

            if (!refed_vars.IsSetUp(true))
            {
                return false;
            }

            // The header's version is converted to host byte order and scaled down by 1000; for
            // example, 3000 gives 3.0. It is then compared to 3 through TimeUtil.A.
            float network_version = NetworkMessages.ToHostOrder(vars.Header.NetworkVersion) / 1000f;
            if (!TimeUtil.A(network_version, 3f))
            {
                oltv.i("Network versions not the same [" + network_version.ToString() + ", " + 3f.ToString() + "].");

                // Returns true after the callback, so a version mismatch is handled by the host
                // rather than logged as a bad message.
                version_mismatch_callback(network_version, 3f);

                return true;
            }

            if (num < 0 || num >= vars.NumPlayers)
            {
                oltv.i("Ignoring as we (" + num.ToString() + ") are not in players (" + vars.NumPlayers.ToString() + ").");

                // Requeued at the back; because the queue is now not empty, ReceiveMessage queues
                // later messages behind it and UpdateState tries it again on a later tick.
                QueueMessage(msg_i, NetworkMessages.SerializeObject<GameTypes.GameVariables>(vars));
                return true;
            }

            ref readonly var our_player = ref vars.Players[num];

            if (StringUtil.A(our_player.GetName()) || our_player.Kind == GameTypes.SlotKind.Unknown)
            {
                oltv.i("Ignoring as our client not setup yet.");

                QueueMessage(msg_i, NetworkMessages.SerializeObject<GameTypes.GameVariables>(vars));
                return true;
            }

            // The host learns its seat number only once variables for that seat have been
            // accepted.
            your_num_is_callback(num);

            // Starts the 4-second window in which ReceiveMessage drops a repeated Message2.
            got_vars_at = ccore.Time;

            this.vars.Variables = vars;
            this.vars.Variables.CopyFrom(in vars);

            // The stored copy goes through ServerGame.ConvertVarsForNetwork with false before any
            // callback sees it, the same step HandleWholeVars uses.
            ServerGame.ConvertVarsForNetwork(ref this.vars.Variables, false);

            name = our_player.GetName() + ":C" + num;

            if (verbose_server > 0)
            {
                oltv.c("Got vars from server.");
            }

            // Player callbacks run before got_vars_callback, so per-player state is already
            // updated when the host is told about the new variables.
            UpdatePlayers();
            got_vars_callback(num, msg_i);
            return true;
        }

        /// <summary>
        /// The server's main state and pass state are applied only when the ready_to_pass callback
        /// agrees for this seat; either way the message counts as handled.
        /// </summary>
        private bool HandleReadyToPass(in PlayerEntry msg)
        {
            if (werdy_callback(num))
            {
                GetVarsRef().MainState = (GameTypes.MainState)msg.State;
                GetVarsRef().PassState = msg.Slot;

                if (verbose_server > 0)
                {
                    oltv.c("Got READY_TO_PASS.");
                }
            }

            return true;
        }

        /// <summary>
        /// Checks that every card in a passed group is in that player's hand, then records the
        /// group in the pass state for that player. A card not in the hand makes it reply Message23
        /// and return false, unless the whole group is a repeat of a 3-card pass already recorded.
        /// </summary>
        private bool HandlePassCards(in CardGroupInfo msg)
        {
            ref var refed_vars = ref GetVarsRef();

            if (!refed_vars.IsSetUp(true))
            {
                oltv.S(null);
                return false;
            }

            // Check sent cards make sense.
            if (!ServerGame.ValidatePassCards(in msg, refed_vars.NumPlayers, oltv))
            {
                oltv.i("Msg not ok.");
                return false;
            }

            ref var player_hand = ref refed_vars.PlayersCards[msg.PlayerNum].Hand;
            ref var player_plays = ref refed_vars.PlayersCards[msg.PlayerNum].PlayPile;

            for (int i = 0; i < player_hand.CountCards(); i++)
            {
                for (sbyte o = 0; o < msg.Group.NumCards; o++)
                {
                    if (player_hand.Cards.A(msg.Group[o]))
                    {
                        continue;
                    }

                    // A card already in the play pile may mean this pass was applied before. The
                    // repeat is accepted only for 3-card passes whose three recorded cards all
                    // appear in the new group.
                    if (player_plays.Cards.A(msg.Group[o]))
                    {
                        oltv.E("Have card " + msg.Group[o] + " already in play pile " + player_plays.Cards + " for player " + msg.PlayerNum + ".");

                        ref var passed_cards = ref GetVarsRef().PassState.Passes[msg.PlayerNum];

                        if (refed_vars.StartNumCardsToPass == 3)
                        {
                            if (msg.Group.NumCards == refed_vars.StartNumCardsToPass && passed_cards.PassedCount == refed_vars.StartNumCardsToPass)
                            {
                                if (msg.Group.A(passed_cards.CardsPassed[0]))
                                {
                                    if (msg.Group.A(passed_cards.CardsPassed[1]))
                                    {
                                        if (msg.Group.A(passed_cards.CardsPassed[2]))
                                        {
                                            oltv.c("Have those passed cards already.");

                                            return true;
                                        }
                                    }
                                }
                            }
                        }

                        if (refed_vars.StartNumCardsToPass != 3)
                        {
                            oltv.n(null);
                        }
                    }

                    oltv.i("Pass card " + o.ToString() + " (" + msg.Group[o].ToString() + ") is not in P" + msg.PlayerNum.ToString() + "'s hand " + player_hand.ToString() + ".");

                    // Replies Message23 with an empty FlagMessage before rejecting the group.
                    SendMessage<FlagMessage>(MessageType.Message23, new FlagMessage());

                    return false;
                }
            }

            // All pass cards are good.

            ref var pass = ref refed_vars.PassState.Passes[msg.PlayerNum];
            // The count is set from the message even when fewer slots are copied, because the loop
            // below skips indexes that fail ArrayUtil.A.
            pass.PassedCount = (sbyte)msg.Group.NumCards;

            for (int i = 0; i < msg.Group.NumCards; i++)
            {
                if (ArrayUtil.A<CardBasic>(pass.CardsPassed, i, true, true))
                {
                    pass.CardsPassed[i].CopyFrom(in msg.Group[i]);
                }
            }

            if (verbose_server > 0 && verbose_card_sending > 0)
            {
                oltv.c("Got " + msg.Group.NumCards.ToString() + " pass cards for player " + msg.PlayerNum.ToString() + " from server.");
            }

            return true;
        }

        /// <summary>
        /// Answers the server's Message8. In Passing it replies Message9 only if this seat has a
        /// valid entry and has already passed; in Playing or Scoring it always replies; in other
        /// states it only logs. Every path returns true.
        /// </summary>
        private bool HandleReadyToStartPlaying()
        {
            ref var ref_vars = ref GetVarsRef();

            if (verbose_server > 0)
            {
                if (verbose_card_sending > 0 || verbose_play > 0)
                {
                    oltv.c("Got IS_CLIENT_READY_TO_START_PLAYING message from server (ms: " + ref_vars.MainState.ToString() + ").");
                }
            }
            var state = ref_vars.MainState;
            if (state == GameTypes.MainState.Passing)
            {// We are still passing.
                if (ArrayUtil.A<GameTypes.PlayedCard>(ref_vars.RoundState.Players, (int)num, false, true) && ref_vars.Players[num].HasPassed)
                {
                    if (verbose_server > 0 && verbose_play > 0)
                    {
                        oltv.c("We ready in passing state and ready to start playing.");
                    }

                    SendMessage(MessageType.Message9);
                    return true;
                }

                if (verbose_server > 0 && verbose_play > 0)
                {
                    oltv.c("Not ready to start playing yet as still passing cards.");
                }
                return true;
            }

            if (state == GameTypes.MainState.Playing ||
                state == GameTypes.MainState.Scoring)
            {
                if (verbose_server > 0 && verbose_play > 0)
                {
                    oltv.c("We are ready to start playing.");
                }

                SendMessage(MessageType.Message9);
                return true;
            }

            oltv.J("Not expecting IS_CLIENT_READY_TO_START_PLAYING message in state " + ref_vars.MainState + ".");

            return true;
        }

        /// <summary>
        /// Checks the current player and leader against NumPlayers, then applies the round state if
        /// it belongs to the local round or the next one. During Passing the round number is not
        /// checked.
        /// </summary>
        private bool HandleReadyToPlay(in PlayerStatus msg)
        {
            ref var msg_vars = ref msg.Player;

            if (msg_vars.CurPlayer < 0 || msg_vars.CurPlayer >= GetVarsRef().NumPlayers)
            {
                oltv.i("Bad cur_player " + msg_vars.CurPlayer + " (" + GetVarsRef().NumPlayers + ").");

                return false;
            }

            if (msg_vars.Leader < 0 || msg_vars.Leader >= GetVarsRef().NumPlayers)
            {
                oltv.i("Bad leader " + msg_vars.Leader + " (" + GetVarsRef().NumPlayers + ").");
                                
                return false;
            }

            // Example: with a local round count of 4, rounds 4 and 5 are applied and 3 or 6 are
            // ignored, unless the state is Passing.
            if (GetVarsRef().MainState == GameTypes.MainState.Passing ||
                 msg_vars.NumRounds == GetVarsRef().RoundState.NumRounds
                  || msg_vars.NumRounds == GetVarsRef().RoundState.NumRounds + 1)
            {
                GetVarsRef().IsReadyToPlay = true;
                GetVarsRef().MainState = (GameTypes.MainState)msg.Status;
                // Replaces the whole round state with the server's copy, including the leader and
                // current player checked above.
                GetVarsRef().RoundState = msg_vars;

                if (verbose_server > 0)
                {
                    oltv.c("Got READY_TO_PLAY (leader:" + GetVarsRef().RoundState.Leader + " cur:" + GetVarsRef().RoundState.CurPlayer + ").");
                }
            }
            else
            {
                oltv.i("Ignorning READY_TO_PLAY message from server for round " + msg_vars.NumRounds + " (" + GetVarsRef().RoundState.NumRounds + ").");
            }

            return true;
        }

        /// <summary>
        /// Checks the indexes, then lets got_pass_req_callback decide; when it returns false the
        /// message counts as handled but the round state is left unchanged.
        /// </summary>
        private bool HandlePassRequest(in TurnPair msg)
        {
            ref var msg_vars = ref msg.Leader;

            if (msg_vars.CurPlayer < 0 || msg_vars.CurPlayer >= GetVarsRef().NumPlayers)
            {
                oltv.i("Bad cur_player " + msg_vars.CurPlayer + " (" + GetVarsRef().NumPlayers + ").");

                return false;
            }

            if (msg_vars.Leader < 0 || msg_vars.Leader >= GetVarsRef().NumPlayers)
            {
                oltv.i("Bad leader " + msg_vars.Leader + " (" + GetVarsRef().NumPlayers + ").");

                return false;
            }

            if (!got_pass_req_callback(num, in msg))
            {
                return true;
            }

            GetVarsRef().RoundState = msg_vars;
            // The message's Target is stored as the previous round.
            GetVarsRef().PreviousRound = msg.Target;

            return true;
        }

        /// <summary>
        /// Replaces all local variables with an end-of-round snapshot. It is accepted only in
        /// RoundOver or WaitingForShoot, and only if no player still holds cards unless the round
        /// says no point cards are left in hand. A bad state makes it reply Message23.
        /// </summary>
        private bool HandleWholeVars(in ResultWrapper msg)
        {
            if (msg.Result.MainState != GameTypes.MainState.RoundOver && msg.Result.MainState != GameTypes.MainState.WaitingForShoot)
            {
                oltv.i("Bad msg (ms:" + msg.Result.MainState.ToString() + ").");

                SendMessage<FlagMessage>(MessageType.Message23, new FlagMessage());

                return false;
            }

            if (!msg.Result.RoundState.NoPointCardsLeftInHand)
            {// Make sure no cards if playing phase.
                for (int i = 0; i < msg.Result.NumPlayers; i++)
                {
                    if (msg.Result.PlayersCards[i].Hand.CountCards() != 0)
                    {
                        oltv.i("P" + i + " num cards in hand is " + msg.Result.PlayersCards[i].Hand.CountCards() + ".");

                        return false;
                    }
                }
            }

            // Unlike HandleVars, this neither restarts got_vars_at nor calls got_vars_callback;
            // only player callbacks run.
            vars.Variables = msg.Result;
            vars.Variables.CopyFrom(in msg.Result);

            ServerGame.ConvertVarsForNetwork(ref vars.Variables, false);

            UpdatePlayers();

            return true;
        }

        /// <summary>
        /// Applies one player's shoot type. Id is the round, Count the player, and Level the new
        /// type. Worked example with a local round count of 4: Id 4 updates the current round. Id 5
        /// updates the current round when WaitingForShootType equals Count plus 1, otherwise the
        /// previous round. Any other Id is ignored.
        /// </summary>
        private bool HandleShootType(in ScoreInfo msg)
        {
            if (!ServerGame.ValidateShootType(in msg, GetVarsRef().NumPlayers, oltv))
            {
                return false;
            }

            if (msg.Id == GetVarsRef().RoundState.NumRounds
                 || (msg.Id == GetVarsRef().RoundState.NumRounds + 1 && GetVarsRef().RoundState.WaitingForShootType == msg.Count + 1))
            {
                // Writes only when the value changes, so repeats are neither written again nor
                // logged.
                if (GetVarsRef().RoundState.Players[msg.Count].ShootType != msg.Level)
                {
                    GetVarsRef().RoundState.Players[msg.Count].ShootType = msg.Level;

                    if (verbose_server > 0 && verbose_play > 0)
                    {
                        oltv.c("Updated SHOOT_TYPE for P" + msg.Count + " to " + msg.Level + ".");
                    }
                }
            }
            else if (msg.Id == GetVarsRef().RoundState.NumRounds + 1)
            {
                if (GetVarsRef().PreviousRound.Players[msg.Count].ShootType != msg.Level)
                {
                    GetVarsRef().PreviousRound.Players[msg.Count].ShootType = msg.Level;

                    if (verbose_server > 0 && verbose_play > 0)
                    {
                        oltv.c("Updated SHOOT_TYPE for P" + msg.Count + " to " + msg.Level + " (prev).");
                    }
                }
            }
            else
            {
                oltv.e("Ignoring shoot type for round " + msg.Id + " (" + GetVarsRef().RoundState.NumRounds + ").");
            }

            return true;
        }

        /// <summary>
        /// If the callback agrees, replies Message4 at once. Otherwise, while in RoundOver, asks
        /// again for variables when 2 seconds have passed since the last send, using the same rule
        /// as CanProceedToDeal.
        /// </summary>
        private bool HandleDealingDoneRequest()
        {
            if (dealing_done_please_callback(num))
            {
                if (verbose_server > 0 && verbose_play > 0)
                {
                    oltv.c("Sending DEALING_DONE as requested.");
                }

                SendDealingDone();

                return true;
            }

            if (GetVarsRef().MainState == GameTypes.MainState.RoundOver)
            {
                if (ccore.Time >= (waiting_for_vars_since + temp_vars_time_in_seconds_period))
                {
                    Log("Requesting vars from server as server wants dealing done.", 1);

                    SendState(GameTypes.MainState.Dealing, false, 0);
                }
            }

            return true;
        }

        /// <summary>
        /// Accepts only a message whose Mode equals this seat and hands it to the callback stored
        /// as shoot_type_callback.
        /// </summary>
        private bool HandleDealInfo(in DealInfo msg)
        {
            if (msg.Mode != num)
            {
                oltv.i("Got NCsP msg for player " + msg.Mode + " (" + num + ").");
                return false;
            }

            shoot_type_callback(num, in msg);

            return true;
        }

        /// <summary>
        /// Accepts only a message whose Flag equals this seat and hands it to the callback stored
        /// as n_cards_to_pass_callback.
        /// </summary>
        private bool HandleActionInfo(in ActionInfo msg)
        {
            if (msg.Flag != num)
            {
                oltv.i("Got NCP msg for player " + msg.Flag + " (" + num + ").");

                return false;
            }

            n_cards_to_pass_callback(num, in msg);

            return true;
        }

        private void HandleWePass()
        {
            we_pass_callback(num);
        }

        private void HandleUnpass()
        {
            unpass_callback(num);
        }

        /// <summary>
        /// A save with no game is rejected; otherwise it is passed through ConvertBackAll before
        /// reaching the replay callback, which may be null.
        /// </summary>
        private void HandleReplaySave(ReplayController.ReplaySave msg)
        {
            if (msg?.Game == null)
            {
                oltv.L(null);
                return;
            }

            msg.ConvertBackAll();

            replay_callback?.Invoke(msg);
        }

        /// <summary>
        /// Loads variables through the context's LoadVariables; it does not change Setup or the
        /// timers directly.
        /// </summary>
        public void UpdateVars(in GameTypes.GameVariables vars)
        {
            if (this.vars == null)
            {
                oltv.S(null);
                return;
            }

            this.vars.LoadVariables(in vars);
        }

        /// <summary>
        /// Passes each player's state by ref, so the callback may change it in place; the loop runs
        /// NumPlayers times.
        /// </summary>
        public void UpdatePlayers()
        {
            for (sbyte i = 0; i < GetVarsRef().NumPlayers; i++)
            {
                got_whole_hand_callback(i, ref GetVarsRef().Players[i]);
            }
        }

        /// <summary>
        /// After this, ReceiveMessage no longer drops a repeated Message2 until HandleVars accepts
        /// new variables.
        /// </summary>
        public void ResetVarsTime()
        {
            got_vars_at = 0;
        }

        /// <summary>
        /// The message is written only when verbose is at least v; the default level is 1.
        /// </summary>
        public void Log(string msg, int v = 1)
        {
            if (verbose >= v)
            {
                oltv.c(msg);
            }
        }

        /// <summary>
        /// Callback types taken by the constructor; most get this client's seat number as
        /// player_num.
        /// </summary>
        public delegate void PlayerAction(sbyte player_num);
        public delegate bool PlayerPredicate(sbyte player_num);
        public delegate bool PlayerQuery(sbyte player_num);
        public delegate void PlayedCardsHandler(sbyte player_num, in ActionInfo msg);
        public delegate void PlayerNotifier(sbyte player_num);
        public delegate void PlayerStateUpdater(sbyte player_num, ref GameTypes.PlayerState player);
        public delegate void VersionMismatchHandler(float got_version, float our_version);
        public delegate void MessageSender(sbyte player_num, MessageType msg_type);
        public delegate bool RoundStateHandler(sbyte player_num, in TurnPair msg);
        public delegate void PassedCardsHandler(sbyte player_num, in DealInfo msg);
        public delegate void PlayerRemovedNotifier(sbyte player_num);
        public delegate bool ResponseValidator(sbyte player_num, NetworkMessages.NetworkPacket packet);
        public delegate void DataHandler(ReplayController.ReplaySave save);
    }
}
