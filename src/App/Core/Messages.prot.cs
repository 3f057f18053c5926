/*
 * Protocol-buffer message contracts, nested in one static class, whose protobuf-net attributes map
 * each member onto a numbered wire field. Many record types carry a ProgramRegistry.ProgramData
 * Result that is seeded from ProgramRegistry.GetCurrent() when an instance is constructed, either
 * by a field initializer or by the parameterless constructor. Several types nest others: GroupList
 * holds DaySchedule, which holds SlotEntry; CountSummary holds VoteTally; AssignmentDetails holds
 * SeatInfo. The ToString overrides build compact log text with short tags, and VoteTally adds
 * percentage and remaining-count arithmetic over its counters.
 */
using System;
using System.Text;

using ProtoBuf;

using Utilities;


namespace App.Core {
	public static class Messages {

		/// <summary>
		/// Protobuf writes an enum as its numeric value, so these numbers, not the member names,
		/// are what travel and must stay stable.
		/// </summary>
		public enum StepCode : byte {

			Step0 = 0,
			Step1 = 1,
			Step2 = 2,
			Step3 = 3,
			Step4 = 4,
			Step5 = 5,
			Step6 = 6,
			Step7 = 7,
			Step8 = 8,
			Step9 = 9,
			Step10 = 10,
			Step11 = 11,
			Step12 = 12,
			Step13 = 13,
			Step14 = 14,
			Step15 = 15,
			Step16 = 16,
			Step17 = 17,
			Step18 = 18,
			Step19 = 19,
			Step20 = 20,
			Step21 = 21,
			Step22 = 22,
			Step23 = 23,
			Step24 = 24,
			Step25 = 25,

		}

		public enum AccountTier : int {

			Basic = 0,
			Standard = 1,
			Premium = 2,
		}

		[ProtoContract]
		public class CodedMessage {

			/// <summary>
			/// The ProtoMember numbers are the wire tags; renumbering a member makes previously
			/// encoded data decode into a different member or be skipped.
			/// </summary>
			[ProtoMember(1)]
			public byte Code;

			[ProtoMember(2)]
			public byte SubCode;

			[ProtoMember(3)]
			public string Text;


			/// <summary>
			/// SubCode wins even when Code is 0, so Code 0 with SubCode 2 gives "(0, 2): text";
			/// Code 3 with SubCode 0 gives "(3): text"; both zero gives the bare Text.
			/// </summary>
			public override string ToString() {
				if (SubCode != 0) {
					return "(" + Code.ToString() + ", " + SubCode.ToString() + "): " + Text;
				}
				if (Code != 0) {
					return "(" + Code.ToString() + "): " + Text;
				}
				return Text;
			}
		}

		[ProtoContract]
		public class OkResult {

			[ProtoMember(1)]
			public byte Code;

			[ProtoMember(2)]
			public byte SubCode;


			/// <summary>
			/// Same precedence as CodedMessage: Code 4 with SubCode 0 gives "OK (4)", and both zero
			/// gives plain "OK".
			/// </summary>
			public override string ToString() {
				if (SubCode != 0) {
					return "OK (" + Code.ToString() + ", " + SubCode.ToString() + ")";
				}
				if (Code != 0) {
					return "OK (" + Code.ToString() + ")";
				}
				return "OK";
			}
		}

		[ProtoContract]
		public class ProtocolVersion {

			[ProtoMember(1)]
			public ushort SendVersion;

			[ProtoMember(2)]
			public ushort ReceiveVersion;


			public override string ToString() {
				return String.Format("Version [ S: {0}, R: {1} ]", SendVersion, ReceiveVersion);
			}
		}

		[ProtoContract]
		public class ErrorResult {

			[ProtoMember(1)]
			public byte Code;

			[ProtoMember(2)]
			public byte SubCode;

			[ProtoMember(3)]
			public string Message;


			/// <summary>
			/// A null Message concatenates as empty, so both codes zero with no message gives
			/// "Error: ".
			/// </summary>
			public override string ToString() {
				if (SubCode != 0) {
					return "Error (" + Code.ToString() + ", " + SubCode.ToString() + "): " + Message;
				}
				if (Code != 0) {
					return "Error (" + Code.ToString() + "): " + Message;
				}
				return "Error: " + Message;
			}
		}

		[ProtoContract]
		public class AccountRecord {

			[ProtoMember(1)]
			public ProgramRegistry.ProgramData Result = ProgramRegistry.GetCurrent();

			[ProtoMember(2)]
			public string UserName;

			[ProtoMember(3)]
			public string Email;

			[ProtoMember(4)]
			public string ExtraId;

			[ProtoMember(5)]
			public AccountTier Tier;

			[ProtoMember(6)]
			public bool IsEnabled;

			[ProtoMember(7)]
			public bool IsLocked;

			[ProtoMember(8)]
			public bool IsTrusted;


			public override string ToString() {
				return String.Format("[{0}], UN: {1}, EM: {2}, EID: {3}, AC: {4}", Result, UserName, Email, ExtraId, Tier);
			}
		}

		[ProtoContract]
		public class AccountSummary {

			[ProtoMember(1)]
			public ProgramRegistry.ProgramData Result = ProgramRegistry.GetCurrent();

			[ProtoMember(2)]
			public string UserName;

			[ProtoMember(3)]
			public AccountTier Tier;

			/// <summary>
			/// Nullable, so "not known" stays distinct from false; a null value formats as an empty
			/// slot after "AR: ".
			/// </summary>
			[ProtoMember(4)]
			public bool? Restricted;

			[ProtoMember(5)]
			public string Email;

			[ProtoMember(6)]
			public bool IsEmailVerified;

			[ProtoMember(7)]
			public ProfileData Profile;


			public override string ToString() {
				return String.Format("[{0}], UN: {1}, AC: {2}, AR: {3}, EM: {4}", Result, UserName, Tier, Restricted, Email);
			}
		}

		/// <summary>
		/// Tags start at 2 and jump from 7 to 13; the numbers must be kept exactly as they are for
		/// existing encoded data to map back onto these members.
		/// </summary>
		[ProtoContract]
		public class ProfileData {

			[ProtoMember(2)]
			public string Nickname;

			[ProtoMember(3)]
			public string AvatarUrl;

			[ProtoMember(4)]
			public string RankIndex;

			[ProtoMember(5)]
			public string Bio;

			[ProtoMember(6)]
			public string AuthType;

			[ProtoMember(7)]
			public sbyte Tier;

			[ProtoMember(13)]
			public string PasswordHash;

			[ProtoMember(14)]
			public string CountryCode;

		}

		[ProtoContract]
		public class UserIdentity {

			public UserIdentity() {
			}

			public UserIdentity(string user) {
				UserName = user;
			}

			public UserIdentity(string user, string email, string extra) {
				UserName = user;
				Email = email;
				ExtraId = extra;
			}


			[ProtoMember(1)]
			public string UserName;

			[ProtoMember(2)]
			public string Email;

			[ProtoMember(3)]
			public string ExtraId;


			/// <summary>
			/// Tests UserName, Email and ExtraId in that order with StringUtil.a and returns true
			/// on the first that passes; reaching Email or ExtraId means the UserName test already
			/// failed, which is why those paths log a hint before accepting.
			/// </summary>
			public bool IsValid() {
				if (StringUtil.a(UserName)) {
					return true;
				}
				if (StringUtil.a(Email)) {
					Log2.LogHint("Email set but no username: " + Email);
					return true;
				}
				if (StringUtil.a(ExtraId)) {
					Log2.LogHint("Extra id set but no username: " + ExtraId);
					return true;
				}
				return false;
			}

			/// <summary>
			/// Each present field appends "TAG: value, " and the last two characters are cut; with
			/// only Email "x@y" the text "EM: x@y, " becomes "EM: x@y". Nothing appended leaves
			/// length 0, giving "(no id)".
			/// </summary>
			public override string ToString() {
				string text = "";
				if (StringUtil.a(UserName)) {
					text += "UN: " + UserName + ", ";
				}
				if (StringUtil.a(Email)) {
					text += "EM: " + Email + ", ";
				}
				if (StringUtil.a(ExtraId)) {
					text += "EID: " + ExtraId + ", ";
				}
				if (text.Length > 2) {
					return text.Substring(0, text.Length - 2);
				}
				return "(no id)";
			}
		}

		[ProtoContract]
		public class MemberRecord {

			/// <summary>
			/// Seeds Result like the other record types; anything assigned afterwards replaces it.
			/// </summary>
			public MemberRecord() {
				Result = ProgramRegistry.GetCurrent();
			}


			[ProtoMember(1)]
			public ProgramRegistry.ProgramData Result;

			[ProtoMember(2)]
			public UserIdentity Identity;

			[ProtoMember(3)]
			public string Alias;

			[ProtoMember(4)]
			public string Note;

			[ProtoMember(5)]
			public string Phone;

			[ProtoMember(6)]
			public string Address;

			[ProtoMember(7)]
			public string Country;

			[ProtoMember(8)]
			public string Region;

			[ProtoMember(9)]
			public bool IsActive;

			[ProtoMember(10)]
			public bool IsLocked;

			[ProtoMember(11)]
			public bool IsTrusted;


			public override string ToString() {
				return String.Format("[{0}], {1}", Result, Identity);
			}
		}

		[ProtoContract]
		public class OptionalFlag {

			public OptionalFlag() {
			}

			/// <summary>
			/// The string goes into Reason and Value is set to false rather than left null.
			/// </summary>
			public OptionalFlag(string user) {
				Value = false;
				Reason = user;
			}

			public OptionalFlag(bool minimal, string gid = null) {
				Value = minimal;
				Reason = gid;
			}


			/// <summary>
			/// Nullable so an unset flag can be told apart from an explicit false.
			/// </summary>
			[ProtoMember(1)]
			public bool? Value;

			[ProtoMember(2)]
			public string Reason;

			[ProtoMember(3)]
			public bool? Fallback;
		}

		[ProtoContract]
		public class Participant {

			public Participant() {
				Result = ProgramRegistry.GetCurrent();
			}


			[ProtoMember(1)]
			public ProgramRegistry.ProgramData Result;

			[ProtoMember(2)]
			public string UserName;

			[ProtoMember(3)]
			public string Email;

			[ProtoMember(4)]
			public string ExtraId;

			[ProtoMember(5)]
			public string CountryCode;

			[ProtoMember(6)]
			public string Avatar;

			[ProtoMember(7)]
			public bool IsVerified;

			[ProtoMember(8)]
			public string AvatarUrl;


			public override string ToString() {
				// Avatar is left out of the text; AvatarUrl is passed through StringUtil.b before
				// formatting.
				return String.Format("[{0}], UN: {1}, EM: {2}, EID: {3}, CC: {4}, AV: {5}", Result, UserName, Email, ExtraId, CountryCode, StringUtil.b(AvatarUrl));
			}
		}

		[ProtoContract]
		public class RoomAssignment {

			public RoomAssignment() {
				Result = ProgramRegistry.GetCurrent();
			}


			[ProtoMember(1)]
			public ProgramRegistry.ProgramData Result;

			[ProtoMember(2)]
			public Game.NetworkMessages.Room Venue;

			[ProtoMember(3)]
			public string Note;

			[ProtoMember(4)]
			public bool IsTurnMade;

			[ProtoMember(5)]
			public bool IsLastMove;


			public override string ToString() {
				// The tags are appended only when set: both flags true gives "[result], R: venue,
				// TM, LM".
				return String.Format("[{0}], R: {1}", Result, Venue) + (IsTurnMade ? ", TM" : "") + (IsLastMove ? ", LM" : "");
			}
		}

		[ProtoContract]
		public class RoomBooking {

			public RoomBooking() {
				Result = ProgramRegistry.GetCurrent();
			}


			[ProtoMember(1)]
			public ProgramRegistry.ProgramData Result;

			[ProtoMember(2)]
			public Game.NetworkMessages.Room Venue;

			[ProtoMember(3)]
			public string Note;

			[ProtoMember(4)]
			public bool IsConfirmed;

			[ProtoMember(5)]
			public bool IsTurnMade;

			[ProtoMember(6)]
			public bool IsLastMove;


			public override string ToString() {
				// IsConfirmed is not part of this text; only the turn and last-move flags add
				// tags.
				return String.Format("[{0}], R: {1}", Result, Venue) + (IsTurnMade ? ", TM" : "") + (IsLastMove ? ", LM" : "");
			}
		}

		[ProtoContract]
		public class CountSummary {

			/// <summary>
			/// Each count is nullable, so zero and "not supplied" are distinct values.
			/// </summary>
			[ProtoMember(1)]
			public int? Total;

			[ProtoMember(2)]
			public int? Reserved;

			[ProtoMember(3)]
			public int? Available;

			[ProtoMember(4)]
			public int? Limit;

			[ProtoMember(5)]
			public VoteTally[] Tallies;
		}

		[ProtoContract]
		public class VoteTally {

			public VoteTally() {
			}

			/// <summary>
			/// Label is assigned after DataHelpers.CopyMembers, so the copy ends up with other's
			/// Label whatever that call copies; a null other fails no later than the Label read.
			/// </summary>
			public VoteTally(VoteTally other) {
				DataHelpers.CopyMembers<VoteTally>(this, other);
				Label = other.Label;
			}


			[ProtoMember(1)]
			public string Label;

			[ProtoMember(2)]
			public int Rank;

			[ProtoMember(3)]
			public ushort Count;

			[ProtoMember(4)]
			public uint Total;

			[ProtoMember(5)]
			public uint Yes;

			[ProtoMember(6)]
			public uint No;


			/// <summary>
			/// Total is unsigned, so the guard only catches zero and avoids dividing by it; Yes 1
			/// of Total 3 gives about 33.33.
			/// </summary>
			public float YesPercent() {
				if (Total <= 0U) {
					return 0.0f;
				}
				return (float)Yes * 100.0f / (float)Total;
			}

			public int RoundedYesPercent() {
				// Math.Round rounds halves to even: Yes 5 of Total 8 gives 62.5, which becomes 62,
				// not 63.
				return (int)Math.Round((double)YesPercent());
			}

			/// <summary>
			/// Returns an empty string, not "0%", when there is no total, so callers can tell "no
			/// data" from a real zero.
			/// </summary>
			public string YesPercentText() {
				if (Total <= 0U) {
					return "";
				}
				return RoundedYesPercent().ToString() + "%";
			}

			public float NoPercent() {
				if (Total <= 0U) {
					return 0.0f;
				}
				return (float)No * 100.0f / (float)Total;
			}

			public int RoundedNoPercent() {
				return (int)Math.Round((double)NoPercent());
			}

			public string NoPercentText() {
				if (Total <= 0U) {
					return "";
				}
				return RoundedNoPercent().ToString() + "%";
			}

			/// <summary>
			/// Returns the unanswered share of Total, clamped at zero.
			/// </summary>
			public uint Remaining() {
				if (Total <= 0U) {
					return 0U;
				}
				// Total 10 with Yes 4 and No 3 gives 3; Yes 6 and No 7 gives 13 > 10, which is
				// logged as "6 + 7 > 10." and returns 0 instead of underflowing.
				uint answered = Yes + No;
				if (answered > Total) {
					Log2.LogStep(string.Format("{0} + {1} > {2}.", Yes, No, Total));
					return 0U;
				}
				return Total - answered;
			}

			/// <summary>
			/// Builds on Remaining(), so the clamp applies here too: 3 left of 10 gives 30.
			/// </summary>
			public float RemainingPercent() {
				if (Total <= 0U) {
					return 0.0f;
				}
				return (float)Remaining() * 100.0f / (float)Total;
			}

			public int RoundedRemainingPercent() {
				return (int)Math.Round((double)RemainingPercent());
			}

			public string RemainingPercentText() {
				if (Total <= 0U) {
					return "";
				}
				return RoundedRemainingPercent().ToString() + "%";
			}

			/// <summary>
			/// With no total only label and count are shown; otherwise Rank is shown one-based, so
			/// Rank 0, Label "A", Count 5 and 1 of 3 yes gives "1: A, 5, 33%".
			/// </summary>
			public override string ToString() {
				if (Total == 0U) {
					return string.Format("{0}: {1}", Label, Count);
				}
				return string.Format("{0}: {1}, {2}, {3}", Rank + 1, Label, Count, YesPercentText());
			}

			/// <summary>
			/// Counts Label as UTF-16 bytes plus a flat 14; Label "abc" gives 6 + 14 = 20, and a
			/// null Label gives 14.
			/// </summary>
			internal int EstimatedSize() {
				return ((Label != null) ? Encoding.Unicode.GetByteCount(Label) : 0) + 14;
			}
		}

		[ProtoContract]
		public class RoomEntry {

			public RoomEntry() {
				Result = ProgramRegistry.GetCurrent();
			}


			[ProtoMember(1)]
			public ProgramRegistry.ProgramData Result;

			[ProtoMember(2)]
			public Game.NetworkMessages.Room Venue;

			[ProtoMember(3)]
			public string Note;


			public override string ToString() {
				return String.Format("[{0}], R:{1}", Result, Venue);
			}
		}

		[ProtoContract]
		public class GroupList {

			/// <summary>
			/// Outer container of the schedule tree: days, each holding its own slots.
			/// </summary>
			[ProtoMember(1)]
			public DaySchedule[] Days;
		}

		[ProtoContract]
		public class DaySchedule {

			[ProtoMember(1)]
			public SlotEntry[] Slots;

			[ProtoMember(2)]
			public DateTime Date;
		}

		[ProtoContract]
		public class SlotEntry {

			[ProtoMember(1)]
			public string Label;

			[ProtoMember(2)]
			public short Offset;

			[ProtoMember(3)]
			public bool IsBooked;

			[ProtoMember(4)]
			public bool IsOpen;

			[ProtoMember(5)]
			public bool IsReserved;

			[ProtoMember(6)]
			public bool IsPublic;
		}

		/// <summary>
		/// No member has value 1; a received 1 still casts into this type but has no name and
		/// prints as the number.
		/// </summary>
		public enum Priority : sbyte {

			Low = -1,
			Normal = 0,
			High = 2,
			Critical = 3,
		}

		[ProtoContract]
		public class AssignmentDetails {

			public AssignmentDetails() {
				Result = ProgramRegistry.GetCurrent();
			}


			[ProtoMember(1)]
			public ProgramRegistry.ProgramData Result;

			[ProtoMember(2)]
			public Priority Category;

			[ProtoMember(3)]
			public Priority Mode;

			[ProtoMember(4)]
			public bool IsAgeGated;

			[ProtoMember(5)]
			public bool IsQueued;

			[ProtoMember(6)]
			public Game.NetworkMessages.Room Venue;

			[ProtoMember(7)]
			public string Location;

			[ProtoMember(8)]
			public SeatInfo[] Seats;


			/// <summary>
			/// Each seat adds "[ seat ], ", the trailing ", " is cut and " )" closes the group; two
			/// seats give " ([ a ], [ b ] )".
			/// </summary>
			public override string ToString() {
				string seatsText = "";
				if (ArrayUtil.a<SeatInfo>(Seats, false)) {
					seatsText = " (";
					foreach (SeatInfo seat in Seats) {
						seatsText = seatsText + "[ " + seat + " ], ";
					}
					seatsText = seatsText.Substring(0, seatsText.Length - 2);
					seatsText += " )";
				}
				// The AG and AQ tags follow "MN: x " directly, so a gated entry reads "MN: x ,
				// AG".
				return string.Format("[ {0} ] ", Result) + string.Format("AT: {0} ", Category) + string.Format("MN: {0} ", Mode) + (IsAgeGated ? ", AG" : "") + (IsQueued ? ", AQ" : "") + string.Format(", RM: {0}", Venue) + ", RL: " + Location + seatsText;
			}
		}

		[ProtoContract]
		public class SeatInfo {

			[ProtoMember(1)]
			public string Name;

			[ProtoMember(2)]
			public ushort Row;

			[ProtoMember(3)]
			public short Column;

			[ProtoMember(4)]
			public sbyte Score;

			[ProtoMember(5)]
			public sbyte Slot;

			[ProtoMember(6)]
			public sbyte Grade;

			[ProtoMember(7)]
			public Game.NetworkMessages.MatchInfo Standing;


			/// <summary>
			/// Row is printed in brackets, Column under "SC" and Grade under "FG"; Score and Slot
			/// are not shown, and Standing is appended only when it is not null.
			/// </summary>
			public override string ToString() {
				return string.Format("{0} [{1}], SC: {2}, FG: {3}", new object[] {
					this.Name,
					this.Row,
					this.Column,
					this.Grade
				}) + ((this.Standing != null) ? string.Format(", R: {0}", this.Standing) : "");
			}
		}

		[ProtoContract]
		public class RankingList {

			[ProtoMember(1)]
			public Game.NetworkMessages.MatchInfo[] Rankings;

			[ProtoMember(2)]
			public string Error;


			/// <summary>
			/// Starts from the ToString() count text and returns it unchanged on the Error or
			/// ArrayUtil.A branch; otherwise each entry is appended and the trailing ", " is cut,
			/// so two entries give "2 rankings: [ a ], [ b ]".
			/// </summary>
			public string Summary() {
				string summary = ToString();
				if (StringUtil.a(Error)) {
					return summary;
				}
				if (ArrayUtil.A<Game.NetworkMessages.MatchInfo>(Rankings, false)) {
					return summary;
				}
				summary += ": ";
				foreach (Game.NetworkMessages.MatchInfo entry in Rankings) {
					summary += string.Format("[ {0} ], ", entry);
				}
				summary = summary.Substring(0, summary.Length - 2);
				return summary;
			}

			/// <summary>
			/// Checks run in order Error, null array, ArrayUtil.A, then count, so an error message
			/// hides any rankings; exactly one entry uses the singular "1 ranking".
			/// </summary>
			public override string ToString() {
				if (StringUtil.a(Error)) {
					return "Error: " + Error;
				}
				if (Rankings == null) {
					return "(not set)";
				}
				if (ArrayUtil.A<Game.NetworkMessages.MatchInfo>(Rankings, false)) {
					return "No rankings";
				}
				if (Rankings.Length == 1) {
					return "1 ranking";
				}
				return string.Format("{0} rankings", Rankings.Length);
			}

			public RankingList() {
			}
		}

		[ProtoContract]
		public class RequestInfo {

			public RequestInfo() {
				Result = ProgramRegistry.GetCurrent();
			}


			[ProtoMember(1)]
			public ProgramRegistry.ProgramData Result;

			[ProtoMember(2)]
			public string UserName;

			[ProtoMember(3)]
			public sbyte Purpose;

			[ProtoMember(4)]
			public string[] Tags;

			[ProtoMember(5)]
			public Choice[] Choices;
		}

		[ProtoContract]
		public class Choice {

			[ProtoMember(1)]
			public sbyte Weight;

			[ProtoMember(2)]
			public string Label;
		}

		[ProtoContract]
		public class TextValue {

			public TextValue() {
			}

			public TextValue(string user) {
				Text = user;
			}


			[ProtoMember(1)]
			public string Text;
		}

		[ProtoContract]
		public class BookingInfo {

			public BookingInfo() {
				Result = ProgramRegistry.GetCurrent();
			}


			[ProtoMember(1)]
			public ProgramRegistry.ProgramData Result;

			[ProtoMember(2)]
			public Game.NetworkMessages.Room Venue;

			[ProtoMember(3)]
			public string QueueName;

			[ProtoMember(4)]
			public Priority Urgency;

			[ProtoMember(5)]
			public Priority Severity;

			[ProtoMember(6)]
			public float Score;

			[ProtoMember(7)]
			public bool IsPasswordSet;


			public override string ToString() {
				// The "GC" tag prints Score; Urgency and Severity are not part of this text.
				return string.Format("{0}, R: {1}, QN: {2}, GC: {3}, PW: {4}.", new object[] {
					this.Result,
					this.Venue,
					this.QueueName,
					this.Score,
					this.IsPasswordSet
				});
			}
		}

		[ProtoContract]
		public class LabelValue {

			public LabelValue() {
			}

			public LabelValue(string user) {
				Label = user;
			}


			[ProtoMember(1)]
			public string Label;
		}

		[ProtoContract]
		public class LoginInfo {

			public LoginInfo() {
				Result = ProgramRegistry.GetCurrent();
			}


			[ProtoMember(1)]
			public ProgramRegistry.ProgramData Result;

			[ProtoMember(2)]
			public string UserName;

			[ProtoMember(3)]
			public bool IsPasswordSet;


			public override string ToString() {
				// IsPasswordSet is passed through BoolFormatter.B before it appears under "EP".
				return string.Format("[{0}], UN: {1}, EP: {2}", Result, UserName, BoolFormatter.B(IsPasswordSet));
			}
		}

		[ProtoContract]
		public class TicketRecord {

			public TicketRecord() {
				Result = ProgramRegistry.GetCurrent();
			}


			[ProtoMember(1)]
			public ProgramRegistry.ProgramData Result;

			[ProtoMember(2)]
			public string UserName;

			[ProtoMember(3)]
			public bool IsVerified;

			[ProtoMember(4)]
			public CalendarDate? Edition;

			[ProtoMember(5)]
			public bool IsTrial;

			[ProtoMember(6)]
			public sbyte TicketType;


			public override string ToString() {
				// Edition is paired with the verified flag and TicketType with the trial flag, so
				// "ED: x (v)" and "T: n (t)" each show two members; a null Edition leaves its slot
				// empty.
				return string.Format("[{0}], UN: {1}, ED: {2} ({3}), T: {4} ({5}).", new object[] {
					this.Result,
					this.UserName,
					this.Edition,
					BoolFormatter.B(this.IsVerified),
					this.TicketType,
					this.IsTrial
				});
			}
		}

		[ProtoContract]
		public class TicketOptions {

			[ProtoMember(1)]
			public bool IsEnabled;

			/// <summary>
			/// Nullable Level and Quota let "not set" be kept apart from a default value.
			/// </summary>
			[ProtoMember(2)]
			public CalendarDate? Level;

			[ProtoMember(3)]
			public sbyte Limit;

			[ProtoMember(4)]
			public byte? Quota;
		}
	}
}
