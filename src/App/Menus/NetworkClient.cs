/*
 * Wraps request and response exchanges with a server over the TcpMessenger base. Each public
 * operation builds a message object, sends it through SendRequest or SendRequestAsync with a fixed
 * request id, and expects a fixed response id back. A matching reply is unpacked into the typed
 * result. Any other reply is turned by ReadError into a ResponseStatus, which reaches the caller
 * through an out parameter or a holder object. BuildStatusText then turns that status into text
 * that can be shown.
 */
using System;
using System.Threading.Tasks;

using App.Widgets;
using Game;
using Utilities;

using Messages = App.Core.Messages;

namespace App.Menus
{
    /// <summary>
    /// A single instance sends every request below through the inherited SendObject and
    /// SendObjectAsync calls.
    /// </summary>
    public class NetworkClient : TcpMessenger
    {
        /// <summary>
        /// Only identity and the optional timeout vary per instance; every other base argument is
        /// fixed here and interpreted by TcpMessenger.
        /// </summary>
        public  NetworkClient(string   identity, double? timeout = null)
        : base(false,
               identity,
               8120,
               "NewtorkEncV100",
               true,
               timeout
        )
        { }

        /// <summary>
        /// Delegates to the inherited Disconnect, so any exchange still running depends on how the
        /// base handles a closed connection.
        /// </summary>
        public void Abort() => this.Disconnect();

        /// <summary>
        /// Describes why a request did not yield its expected reply. At most one field is set by
        /// ReadError, but a hand-built instance may carry any mix.
        /// </summary>
        public class ResponseStatus
        {
            /// <summary>
            /// Set from a coded message (response id 1) that the server sent instead of the
            /// expected reply.
            /// </summary>
            public string   Info = null;
            public string   Error = null;
            /// <summary>
            /// Set only when the server answers with a version message (response id 4).
            /// </summary>
            public ushort?  ServerVersion = null;

            /// <summary>
            /// Returns true if any one of the three fields is filled. Info and Error are judged by
            /// StringUtil.a, and ServerVersion counts whenever it has a value.
            /// </summary>
            public bool     HasContent()
            {
                if (StringUtil.a(this.Info)) return true;
                if (StringUtil.a(this.Error)) return true;
                if (this.ServerVersion.HasValue) return true;

                return false;
            }

            /// <summary>
            /// Joins the filled fields in the order Info, Error, RSV. Info "full" with
            /// ServerVersion 3 yields "Info: full, RSV: 3".
            /// </summary>
            public override string  ToString()
            {
                string  bwa = "";

                if (StringUtil.a(this.Info))
                {
                    bwa     = bwa   + "Info: " + this.Info;
                }

                if (StringUtil.a(this.Error))
                {
                    // A separator is added only when StringUtil.a accepts the text built so far,
                    // so the first part written has no leading comma.
                    if (StringUtil.a(bwa)) bwa  += ", ";

                    bwa     = bwa + "Error: " + this.Error;
                }

                if (this.ServerVersion.HasValue)
                {
                    if (StringUtil.a(bwa)) bwa  += ", ";

                    bwa     = bwa + "RSV: " + this.ServerVersion;
                }

                return bwa;
            }
        }

        /// <summary>
        /// Sends one request and waits for its reply. It returns the unpacked TResponse only when
        /// the reply carries responseId. Otherwise it returns null, and error is set only when a
        /// reply with a different id arrived.
        /// </summary>
        public TResponse    SendRequest<TRequest, TResponse>(byte       requestId,
                                                             TRequest   request,
                                                             byte       responseId,
                                                         out NetworkClient.ResponseStatus  error)
            where TRequest  : class, new()
            where TResponse : class, new()
        {
            // error stays null for a null request and for a missing reply. A null result with a
            // null error therefore means nothing came back to read, not that the server refused.
            error   =   null;

            if (request == null)
            {
                Log2.LogNoteD(null);
                return  null;
            }

            // Blocks until the base delivers a response or gives up. A give-up appears as null,
            // handled just below.
            MessageServer.Response  result  =   this.SendObject<TRequest>(requestId,
                                                                          request);

            if (result == null)
            {
                Log2.LogStep("No result.");
                return  null;
            }

            // Any other id is read as a status reply, for example id 3 for a server error, rather
            // than as TResponse.
            if (result.ResponseId != responseId)
            {
                ReadError(result, out error);
                return  null;
            }

            // The unpacking is done by the base, so whether this can still yield null for a bad
            // payload depends on TcpMessenger.
            return  TcpMessenger.UnpackMessage<TResponse>(result);
        }

        /// <summary>
        /// The async twin of SendRequest. Async methods cannot take out parameters, so a status is
        /// written into holder.Status instead. A null return with holder.Status still null means
        /// the request or holder was null, or no reply came.
        /// </summary>
        public async    Task<TResponse>  SendRequestAsync<TRequest, TResponse>(byte       requestId,
                                                                               TRequest   request,
                                                                               byte       responseId,
                                                                               Models     holder)
            where TRequest  : class, new()
            where TResponse : class, new()
        {
            if (request == null)
            {
                Log2.LogNoteD(null);
                return  null;
            }

            // holder must exist before sending, because ReadError writes its Status field when an
            // unexpected id arrives.
            if (holder == null)
            {
                Log2.LogNoteR(null);
                return  null;
            }

            // Awaiting here lets the caller continue while the base waits for the reply.
            MessageServer.Response  result  =   await this.SendObjectAsync<TRequest>(requestId,
                                                                                     request);

            if (result == null)
            {
                Log2.LogStep("No result.");
                return  null;
            }

            if (result.ResponseId != responseId)
            {
                // Overwrites any Status the holder already held, so one holder reports only the
                // latest failure.
                ReadError(result, out holder.Status);
                return  null;
            }

            return  TcpMessenger.UnpackMessage<TResponse>(result);
        }

        /// <summary>
        /// Sends a RoomAssignment under id 10 and expects a VoteTally under id 11.
        /// </summary>
        public Messages.VoteTally   JoinRoom(NetworkMessages.Room    room,
                                             bool       turnMade,
                                             bool       lastMove,
                                             string     note,
                                         out NetworkClient.ResponseStatus  error)
        {
            var request = new Messages.RoomAssignment()
                {
                    Venue       = room,
                    Note        = note,
                    IsTurnMade  = turnMade,
                    IsLastMove  = lastMove
                };

            // The ids 10 and 11 must match what the server uses for this exchange; any other reply
            // id goes to ReadError.
            return this.SendRequest<Messages.RoomAssignment, Messages.VoteTally>(10,
                                                                                 request,
                                                                                 11,
                                                                                 out error);
        }

        /// <summary>
        /// Books a room with id 12 and expects a CountSummary with id 13. IsTurnMade and IsLastMove
        /// are left at their defaults.
        /// </summary>
        public Messages.CountSummary    EnterRoom(NetworkMessages.Room    room,
                                                  string     note,
                                                  bool       confirmed,
                                              out NetworkClient.ResponseStatus  error)
        {
            var request = new Messages.RoomBooking()
                {
                    Venue       = room,
                    Note        = note,
                    IsConfirmed = confirmed
                };

            return this.SendRequest<Messages.RoomBooking, Messages.CountSummary>(12,
                                                                                 request,
                                                                                 13,
                                                                                 out error);
        }

        /// <summary>
        /// Uses the same ids 12 and 13 as EnterRoom and also fills IsTurnMade and IsLastMove, so
        /// the server gets both flags on the same message type.
        /// </summary>
        public Messages.CountSummary    EnterRoomWithOptions(NetworkMessages.Room    room,
                                                             bool       turnMade,
                                                             bool       lastMove,
                                                             string     note,
                                                             bool       confirmed,
                                                         out NetworkClient.ResponseStatus  error)
        {
            var request = new Messages.RoomBooking()
                {
                    Venue       = room,
                    IsTurnMade  = turnMade,
                    IsLastMove  = lastMove,
                    Note        = note,
                    IsConfirmed = confirmed
                };

            return this.SendRequest<Messages.RoomBooking, Messages.CountSummary>(12,
                                                                                 request,
                                                                                 13,
                                                                                 out error);
        }

        /// <summary>
        /// Sends a RoomEntry carrying the room and note under id 14 and expects a GroupList under
        /// id 15.
        /// </summary>
        public Messages.GroupList   PostRoomMessage(NetworkMessages.Room    room,
                                                    string     note,
                                                out NetworkClient.ResponseStatus  error)
        {
            var request = new Messages.RoomEntry()
                {
                    Venue   = room,
                    Note    = note
                };

            return this.SendRequest<Messages.RoomEntry, Messages.GroupList>(14,
                                                                            request,
                                                                            15,
                                                                            out error);
        }

        /// <summary>
        /// Pairs the reply of ExchangeSessionAsync with the status of that exchange, since the
        /// async method cannot return an out value.
        /// </summary>
        public class Diagnostics2
        {
            public  Messages.RankingList    Response = null;
            public  NetworkClient.ResponseStatus  Status = null;
        }

        /// <summary>
        /// Packs the arguments into an AssignmentDetails and sends it under id 16, expecting a
        /// RankingList under id 17. The parameters map onto differently named fields: isServer to
        /// IsAgeGated, allowUnititializedVersion to IsQueued, sirver to Venue, control to Location.
        /// </summary>
        public async    Task<Diagnostics2>    ExchangeSessionAsync(Messages.Priority    user,
                                                Messages.Priority    response,
                                                bool        isServer,
                                                bool        allowUnititializedVersion,
                                                NetworkMessages.Room     sirver,
                                                string      control,
                                                Messages.SeatInfo[] users)
        {
            Messages.AssignmentDetails            request       =   new Messages.AssignmentDetails() {
                    Category = user,
                    Mode = response,
                    IsAgeGated = isServer,
                    IsQueued = allowUnititializedVersion,
                    Venue = sirver,
                    Location = control,
                    Seats = users
                };

            // Status starts as an empty ResponseStatus, so callers never see null here. HasContent
            // returning false then means no failure was recorded.
            Diagnostics2              result  =   new Diagnostics2() { Status = new ResponseStatus() };
            // A fresh holder per call keeps failures of concurrent exchanges apart.
            Models     hidden  =   new NetworkClient.Models();

            var             hack0   =   await SendRequestAsync<Messages.AssignmentDetails, Messages.RankingList>(16, request, 17, hidden);
            result.Response      =   hack0;

            // The empty default is replaced only when SendRequestAsync recorded a status reply.
            if (hidden.Status != null)
            {
                result.Status  = hidden.Status;
            }

            return  result;
        }

        /// <summary>
        /// Carries the status out of SendRequestAsync in place of an out parameter.
        /// </summary>
        public class Models
        {
            public ResponseStatus   Status = null;
        }

        /// <summary>
        /// Passes a caller-built RequestInfo under id 18 and expects a TextValue under id 19. A
        /// null request returns null without contacting the server.
        /// </summary>
        public Messages.TextValue     SubmitMessage(Messages.RequestInfo    request,
                               out NetworkClient.ResponseStatus     error)
        {
            return this.SendRequest<Messages.RequestInfo, Messages.TextValue>(18,
                                      request,
                                      19,
                                      out error);
        }

        /// <summary>
        /// Same pattern with a BookingInfo under id 20 and a LabelValue under id 21.
        /// </summary>
        public Messages.LabelValue     SubmitPayload(Messages.BookingInfo    request,
                          out NetworkClient.ResponseStatus     error)
        {
            return this.SendRequest<Messages.BookingInfo, Messages.LabelValue>(20,
                                      request,
                                      21,
                                      out error);
        }

        /// <summary>
        /// Sends only UserName under id 22, while the expected reply id is 24.
        /// </summary>
        public Messages.TicketOptions     RequestByName(string id,
                           out NetworkClient.ResponseStatus    error)
        {
            var request = new Messages.LoginInfo()
                {
                    UserName = id
                };

            // Reply id 24 is shared with RequestByNameFlag and RequestWithOptions, so all three
            // receive the same TicketOptions type.
            return this.SendRequest<Messages.LoginInfo, Messages.TicketOptions>(22,
                                      request,
                                      24,
                                      out error);
        }

        /// <summary>
        /// Differs from RequestByName by request id 23 and by sending sendUpdate in IsPasswordSet.
        /// </summary>
        public Messages.TicketOptions     RequestByNameFlag(string id, bool sendUpdate,
                           out NetworkClient.ResponseStatus    error)
        {
            var request = new Messages.LoginInfo()
                {
                    IsPasswordSet = sendUpdate,
                    UserName = id
                };

            return this.SendRequest<Messages.LoginInfo, Messages.TicketOptions>(23,
                                      request,
                                      24,
                                      out error);
        }

        /// <summary>
        /// Builds a TicketRecord from the arguments, mapping removeRoom to IsVerified, team to
        /// Edition, playerChange to IsTrial and playerPosition to TicketType. It is sent under id
        /// 25 with the shared reply id 24.
        /// </summary>
        public  Messages.TicketOptions    RequestWithOptions(string       id,
                                     bool       removeRoom,
                                     App.Core.CalendarDate? team,
                                     bool          playerChange,
                                     sbyte      playerPosition,
                                 out NetworkClient.ResponseStatus error)
        {
            var         request   =   new Messages.TicketRecord() {
                    UserName = id,
                    IsVerified = removeRoom,
                    Edition = team,
                    IsTrial = playerChange,
                    TicketType = playerPosition
                };

            return this.SendRequest<Messages.TicketRecord, Messages.TicketOptions>(25,
                                      request,
                                      24,
                                      out error);
        }

        /// <summary>
        /// Turns a reply whose id was not the expected one into a ResponseStatus. Known ids 1, 3
        /// and 4 are unpacked into their message types; every path assigns error exactly once
        /// before returning.
        /// </summary>
        private static 
                void    ReadError(MessageServer.Response   result,
                          out NetworkClient.ResponseStatus    error)
        {
            // Both senders already return before calling here when the result is null, so this
            // branch only applies to other callers.
            if (result == null)
            {
                Log2.LogStep("No message.");
                error   =   new NetworkClient.ResponseStatus() {
                        Error = "No data returned from the server."
                    };
                
                return;
            }

            // Id 1 carries a CodedMessage whose Text becomes Info. If unpacking fails, a fixed
            // Error text is used instead.
            if (result.ResponseId == 1)
            {
                var message = TcpMessenger.UnpackMessage<Messages.CodedMessage>(result);

                if (message != null)
                {
                    Log2.LogSuccess("Message: " + message);
                    error   =   new NetworkClient.ResponseStatus() {
                            Info = message.Text
                        };

                    return;
                }

                error   =   new NetworkClient.ResponseStatus() {
                        Error = "An invalid message was received from the server."
                    };

                return;
            }

            // Id 3 carries an ErrorResult whose Message becomes Error; a failed unpack falls back
            // to a generic error text.
            if (result.ResponseId == 3)
            {
                var message = TcpMessenger.UnpackMessage<Messages.ErrorResult>(result);

                if (message != null)
                {
                    Log2.LogStep("Result: " + message);
                    error   =   new NetworkClient.ResponseStatus() {
                            Error = message.Message
                        };

                    return;
                }
                else
                {
                    error   =   new NetworkClient.ResponseStatus() {
                            Error = "An error message was received from the server."
                        };

                    return;
                }
            }

            // Id 4 carries a ProtocolVersion, and only its SendVersion is kept, in ServerVersion,
            // with no text.
            if (result.ResponseId == 4)
            {
                var message = TcpMessenger.UnpackMessage<Messages.ProtocolVersion>(result);

                if (message != null)
                {
                    Log2.LogStep("Bad version: " + message);
                    error   =   new NetworkClient.ResponseStatus() {
                            ServerVersion = message.SendVersion
                        };

                    return;
                }
                else
                {
                    error   =   new NetworkClient.ResponseStatus() {
                            Error = "An bad version message was received from the server."
                        };

                    return;
                }
            }

            // Any other id, including an id the caller did expect under a different request, ends
            // here with the id embedded in the error text.
            Log2.LogStep("Got unexpected message id: " + result.ResponseId);
            error   =   new NetworkClient.ResponseStatus() {
                    Error = "Unexpected message (" + result.ResponseId + ") received from the server."
                };
        }

        /// <summary>
        /// Renders a status as lines in the order Info, unsupported-version notice, ERROR line.
        /// Info "Room full" with Error "Timeout" gives "Room full\nERROR: Timeout".
        /// </summary>
        public static string BuildStatusText(NetworkClient.ResponseStatus  errors)
        {
            // A null status or one that StringUtil.A accepts for both texts and that has no
            // version gives null, not an empty string. Callers must check for null before
            // displaying.
            if (errors == null || (StringUtil.A(errors.Info) && StringUtil.A(errors.Error) && errors.ServerVersion == null))
            {
                Log2.LogStep("Nothing to show.");
                return null;
            }

            string  ret = "";

            if (StringUtil.a(errors.Info))
            {
                ret     =   ret   +   errors.Info + "\n";
            }

            // The numeric version only goes to the log; the user sees a fixed sentence.
            if (errors.ServerVersion.HasValue)
            {
                Log2.LogInfo("Server version: " + errors.ServerVersion);
                ret     +=   "This version is not supported by the server.\n";
            }

            // This test is a plain null check rather than StringUtil.a, so any non-null Error is
            // written out.
            if (errors.Error != null)
            {
                Log2.LogStep(errors.Error);
                ret     =   ret   +   "ERROR: " +  errors.Error + "\n";
            }

            // Each part ends in a newline; trimming removes the last one so no blank line trails
            // the text.
            return ret.Trim(new char[] {'\n'});
        }

        /// <summary>
        /// Sends an AccountRecord under id 5 and expects an AccountSummary under id 6. It also
        /// copies two of its fields into the extra out parameters.
        /// </summary>
        public Messages.AccountSummary     FetchDocument(Messages.AccountRecord  request,
                                     out NetworkClient.ResponseStatus error,
                                     out bool?     supported,
                                     out string    notSupported)
        {
            // Both extras are set before sending, so on any failure they stay null alongside the
            // null result.
            supported       =   null;
            notSupported    =   null;

            var         result  =   this.SendRequest<Messages.AccountRecord, Messages.AccountSummary>(5,
                                                       request,
                                                       6,
                                                       out error);

            if (result == null) return null;

            // supported comes from Restricted and notSupported from Email, exactly as read from
            // the reply.
            supported       =   result.Restricted;
            notSupported    =   result.Email;

            return  result;
        }

        /// <summary>
        /// Same pattern as FetchDocument with a MemberRecord under id 7 and an OptionalFlag under
        /// id 8.
        /// </summary>
        public Messages.OptionalFlag     FetchFile(Messages.MemberRecord request,
                                       out NetworkClient.ResponseStatus   error,
                                       out bool?       supported,
                                       out string  notSupported)
        {
            supported       =   null;
            notSupported    =   null;

            var         result  =   this.SendRequest<Messages.MemberRecord, Messages.OptionalFlag>(7,
                                                       request,
                                                       8,
                                                       out error);

            if (result == null) return null;

            // Here the extras come from the reply's Value and Reason fields.
            supported       =   result.Value;
            notSupported    =   result.Reason;

            return  result;
        }

        /// <summary>
        /// Registers a user by sending a Participant under id 9, all fields copied from the
        /// arguments.
        /// </summary>
        public Messages.AccountSummary     RegisterUser(string userName,
                                            string email,
                                            string extraId,
                                            string countryCode,
                                            string avatarUrl,
                                            string avatar,
                                            bool isVerified,
                                     out NetworkClient.ResponseStatus error)
        {
            var         message =   new Messages.Participant() {
                    UserName = userName,
                    Email = email,
                    ExtraId = extraId,
                    CountryCode = countryCode,
                    Avatar = avatar,
                    IsVerified = isVerified,
                        AvatarUrl = avatarUrl
                };

            // The expected reply id 6 is the same one FetchDocument expects, so both return an
            // AccountSummary.
            var         result  =   this.SendRequest<Messages.Participant, Messages.AccountSummary>(9,
                                                       message,
                                                       6,
                                                       out error);

            return  result;
        }
    }
}
