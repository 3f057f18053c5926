/*
 * Wraps the game server's account, ranking, room and score requests in static methods. Each method
 * opens a NetworkClient, sends one request, releases the client and turns the reply into a bool, a
 * result object or an error string. Most account calls go through CallServer, which takes a
 * delegate that builds the request message and maps a missing reply, a missing success flag or a
 * failed action to error text. The room, status and score calls repeat the same CreateClient,
 * request, ReleaseClient sequence inline. Failures meant for the player go to
 * AccountProviders.ReportAccount or WindowManager.SetPopupStrings, and the rest are only logged.
 * SetSortOrder stores the sort key and direction in static fields that SortKeyComparer reads, so
 * every sort uses the values last set.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading.Tasks;

using App.Core;
using App.Menus;
using App.Widgets;
using Game;
using Utilities;

using Room = Game.NetworkMessages.Room;

#pragma warning disable 162
#pragma warning disable 219

namespace Account {
	public static class AccountService {
		
		/// <summary>
		/// Sort key read by SortKeyComparer.Compare. Only SetSortOrder writes it, and it replaces
		/// negative keys with Default. Because the field is static, the last caller's key applies
		/// to every later comparison.
		/// </summary>
		private static SortKey sortKey;
		/// <summary>
		/// Direction flag read by the comparer. With 0, Default sorts ascending and the other keys
		/// descending, and 1 flips both. Any other value makes every numeric comparison fall
		/// through to second minus first, which is descending.
		/// </summary>
		private static sbyte sortReverse;
		
		#region Server based accounts

		/// <summary>
		/// Always returns false here, and every request built below copies its result into
		/// IsTrusted.
		/// </summary>
		private static bool UseDebugServer() {
			return false;
		}

		/// <summary>
		/// Host passed to every NetworkClient that CreateClient builds. How it resolves is left to
		/// Utilities.Http.ServerHost.
		/// </summary>
		private static String GetServerHost() {
			return Utilities.Http.ServerHost("www.game-server.example");
		}
		
		/// <summary>
		/// Looks up an account by exactly one of name, email or key and returns the Restricted
		/// value from the server's reply. It returns null with error set when the count of filled
		/// arguments is not one, when the email is rejected, or when CallServer fails.
		/// </summary>
		private static bool? CheckAccount(String name, String email, String key, out String error) {
			sbyte hasName = 0;
			sbyte hasEmail = 0;
			sbyte hasKey = 0;
			
			if(StringUtil.IsNotEmpty(name)) {
				hasName = 1;
			}
			if(StringUtil.IsNotEmpty(email)) {
				hasEmail = 1;
			}
			if(StringUtil.IsNotEmpty(key)) {
				hasKey = 1;
			}
			
			// Each non-empty field counts as 1. Passing none (sum 0), or both name and email (sum
			// 2), fails with the bad-parameters code before any network work.
			if(hasName + hasEmail + hasKey != 1) {
				Log2.LogNoteD(null);
				error = "IUNEA_BAD_PARAMETERS";
				return null;
			}
			
			// An email is only sent to the server if AccountProviders.ReadStoredFlag accepts it.
			// Otherwise the invalid-email code is returned.
			if(hasEmail == 1 && !AccountProviders.ReadStoredFlag(email)) {
				Log2.LogStep("Invalid email.");
				error = "IUNEA_INVALID_EMAIL";
				return null;
			}
			
			// The trailing true is allowFailure. A reply whose success flag is false therefore
			// still comes back as a result here instead of becoming an error.
			Messages.AccountSummary result = CallServer<Messages.AccountSummary>(delegate(NetworkClient client, out NetworkClient.ResponseStatus status, out bool? success, out string message) {
				Messages.AccountRecord request = new Messages.AccountRecord() {
					Tier = Messages.AccountTier.Basic,
					UserName = name,
					Email = email,
					ExtraId = key,
					IsTrusted = UseDebugServer(),
				};
				
				return client.FetchDocument(request, out status, out success, out message);
			}, out error, true);
			
			if(result == null) {
				Log2.LogStep(error);
				return null;
			}
			
			return result.Restricted.Value;
		}
		
		/// <summary>
		/// Each wrapper fills exactly one of the three slots, so CheckAccount's one-field rule
		/// holds whenever the argument is non-empty. An empty argument makes the count 0 and yields
		/// the bad-parameters code.
		/// </summary>
		public static bool? CheckAccountByName(String name, out String error) {
			return CheckAccount(name, null, null, out error);
		}
		
		/// <summary>
		/// Email-only variant; the email is also subject to the ReadStoredFlag check.
		/// </summary>
		public static bool? CheckAccountByEmail(String email, out String error) {
			return CheckAccount(null, email, null, out error);
		}
		
		/// <summary>
		/// Key-only variant; the key is sent as ExtraId in the request.
		/// </summary>
		public static bool? CheckAccountByKey(String key, out String error) {
			return CheckAccount(null, null, key, out error);
		}
		
		/// <summary>
		/// Returns null when the name is acceptable, otherwise a message for the player. Local
		/// checks run first: the name must be non-empty and pass FileSystem2.ValidateName with 20
		/// as its second argument. After that, a Standard-tier lookup of the name runs on the
		/// server.
		/// </summary>
		public static String ValidateUserName(String name) {
			if(StringUtil.IsNullOrEmpty(name)) {
				return "The name was not valid.";
			}
			String reason;
			// The reason text produced by ValidateName is embedded in the returned message.
			if(!FileSystem2.ValidateName(name, 20, null, out reason, false)) {
				return "The name is not ok (" + reason + ").";
			}
			
			String error;
			// allowFailure is false here, so a false success flag from the server counts as a
			// rejection. The server's message, or CallServer's fallback text, is returned as-is.
			if(CallServer<Messages.AccountSummary>(delegate(NetworkClient client, out NetworkClient.ResponseStatus status, out bool? success, out string message) {
				Messages.AccountRecord request = new Messages.AccountRecord() {
					Tier = Messages.AccountTier.Standard,
					UserName = name,
					IsTrusted = UseDebugServer(),
				};
				
				return client.FetchDocument(request, out status, out success, out message);
			}, out error, false) == null) {
				return error;
			}
			
			return null;
		}
		
		/// <summary>
		/// Creates an account on the server after checking the arguments required for the account
		/// type. It returns true only when the reply has an empty Email field and Restricted equal
		/// to true. userExists is copied from the reply's IsEmailVerified as soon as a reply
		/// arrives, even if the method then returns false.
		/// </summary>
		public static bool RegisterAccount(NetworkAccount.AccountType type, String name, String password, String authId, String email, String countryCode, String avatarText, out bool userExists, WindowManager window, bool showPopups) {
			
			userExists = false;
		
			//
			// Validate parameters.
			//
			switch(type) {
			
				// Guest accounts need a name, a password and an email, and must not carry an
				// authId.
				case NetworkAccount.AccountType.Guest: {
					if(StringUtil.IsNullOrEmpty(name)) {
						Log2.LogNoteD(null);
						return false;
					}
					if(!StringUtil.IsNotEmpty(password)) {
						Log2.LogNoteD(null);
						return false;
					}
					if(StringUtil.IsNullOrEmpty(email)) {
						Log2.LogNoteD(null);
						return false;
					}
					if(authId != null) {
						Log2.LogNoteD(null);
						return false;
					}
				}
				break;

				// Platform accounts need a name and an authId. Any non-null password, even an
				// empty string, is refused, and the email is not checked.
				case NetworkAccount.AccountType.iOSGameCenter:
				case NetworkAccount.AccountType.Android:
				case NetworkAccount.AccountType.AndroidAmazon:
				case NetworkAccount.AccountType.Steam: {
					if(StringUtil.IsNullOrEmpty(name)) {
						Log2.LogNoteD(null);
						return false;
					}
					if(StringUtil.IsNullOrEmpty(authId)) {
						Log2.LogNoteD(null);
						return false;
					}
					if(password != null) {
						Log2.LogNoteD(null);
						return false;
					}
				}
				break;
			
				// Every other account type is refused before any popup or network work.
				default: {
					Log2.LogStep("Unsupported account type: " + type.ToString());
					return false;
				}
			}

			//
			// Check for popups.
			//
			
			if(showPopups) {
				// Popups are switched off rather than failing when the window cannot show them.
				// The later ReportAccount calls then get showPopups false, and window may be null.
				if(window == null || !window.IsSetup() || window.IsTerminating()) {
					Log2.LogStep("Cannot show popups");
					showPopups = false;
				}
			}
			
			//
			// Validate modifiable fields.
			//
			
			if(StringUtil.IsNullOrEmpty(countryCode)) {
				// countryCode is required for every account type, while a missing avatarText only
				// logs a hint.
				Log2.LogStep("No country code.");
				AccountProviders.ReportAccount(window, showPopups, "An internal error occurred.");
				return false;
			}
			if(StringUtil.IsNullOrEmpty(avatarText)) {
				Log2.LogHint("No avatar text.");
			}
			// Only Guest accounts send a hash; for platform types passwordHash stays null.
			String passwordHash = null;
			if(type == NetworkAccount.AccountType.Guest) {
				passwordHash = AccountProviders.BuildPasswordHash(password);
				if(passwordHash == null) {
					Log2.LogStep("Error processing password.");
					AccountProviders.ReportAccount(window, showPopups, "There was an error processing your password.");
					return false;
				}
			}
			// ValidateUserName makes its own server round trip before the registration request.
			String nameError = ValidateUserName(name);
			if(nameError != null) {
				Log2.LogStep("Invalid userName [" + nameError + "].");
				AccountProviders.ReportAccount(window, showPopups, nameError);
				return false;
			}

			//
			// Send create user request.
			//
			
			if(showPopups) {
				// window is non-null here, because showPopups stayed true only after the window
				// passed the checks above.
				window.SetPopupStrings(null, "Contacting server...");
			}

			String connectError;
			NetworkClient client = CreateClient(out connectError);
			if(client == null) {
				AccountProviders.ReportAccount(window, showPopups, "Error from server: " + connectError);
				return false;
			}
			
			NetworkClient.ResponseStatus status;
			// The reply is read only after the client is released, which is safe because every
			// value needed is already in the outputs.
			Messages.AccountSummary response = client.RegisterUser(name, email, authId, countryCode, avatarText, passwordHash, UseDebugServer(), out status);
			
			ReleaseClient(client);
			
			if(response == null) {
				// No response.
				AccountProviders.ReportAccount(window, showPopups, NetworkClient.BuildStatusText(status));
				return false;
			}

			userExists = response.IsEmailVerified;
			// A non-empty Email field in the reply is treated as a message to show the player, and
			// registration counts as failed.
			if(StringUtil.IsNotEmpty(response.Email)) {
				AccountProviders.ReportAccount(window, showPopups, response.Email);
				return false;
			}

			// A null or false Restricted value also fails, with a fixed server error text.
			if(response.Restricted != true) {
				Log2.LogStep("Internal Error (AR)");
				AccountProviders.ReportAccount(window, showPopups, "Server Error: AR");
				return false;
			}
			
			return true;
		}

		/// <summary>
		/// Checks credentials on the client side. It fetches the Premium-tier profile for the name
		/// or email and compares the password with the stored hash through
		/// AccountProviders.VerifyPassword. It returns true only when the profile exists, has a
		/// hash, and the password matches.
		/// </summary>
		public static bool LogIn(WindowManager window, String nameOrEmail, String password, bool showPopups) {
			
			//
			// Check for popups.
			//
			
			if(showPopups) {
				if(window == null || !window.IsSetup() || window.IsTerminating()) {
					Log2.LogStep("Cannot show popups");
					showPopups = false;
				}
			}

			//
			// Validate parameters.
			//

			if(StringUtil.IsNullOrEmpty(nameOrEmail) || StringUtil.IsNullOrEmpty(password)) {
				AccountProviders.ReportAccount(window, showPopups, "The name, email or password entered was not valid.");
				return false;
			}
			// Every password character must lie in 33 to 126. A space (32), a control character or
			// a non-ASCII letter such as 'é' (233) rejects the password before any server call.
			foreach(char character in password) {
				if((int)character <= 32 || (int)character >= 127) {
					AccountProviders.ReportAccount(window, showPopups, "Invalid password entered.");
					return false;
				}
			}
			
			String name, email;
			// nameOrEmail is known to be non-empty here, so this succeeds, and exactly one of name
			// and email is set.
			if(!SplitIdentifier(nameOrEmail, out name, out email)) {
				return false;
			}
			
			Messages.AccountSummary response;
			String error;
			response = CallServer<Messages.AccountSummary>(delegate(NetworkClient client, out NetworkClient.ResponseStatus status, out bool? success, out string message) {
				Messages.AccountRecord request = new Messages.AccountRecord() {
					Tier = Messages.AccountTier.Premium,
					UserName = name,
					Email = email,
					IsEnabled = true,
					IsTrusted = UseDebugServer(),
				};
			
				return client.FetchDocument(request, out status, out success, out message);
			}, out error, false);
			
			// Connection and server failures are wrapped in the longer help text from
			// GetConnectionErrorMessage.
			if(response == null) {
				AccountProviders.ReportAccount(window, showPopups, GetConnectionErrorMessage(error));
				return false;
			}
			// A reply without a Profile means no account matches the name or email.
			if(response.Profile == null) {
				// User does not exist.
				AccountProviders.ReportAccount(window, showPopups, "The name or email entered is not associated with an account.");
				return false;
			}
			// An account without a stored hash cannot sign in with a password. When AuthType
			// parses, the player is told which provider to connect through instead.
			if(StringUtil.IsNullOrEmpty(response.Profile.PasswordHash)) {
				NetworkAccount.AccountType? accountType = AccountProviders.ParseAccountType(response.Profile.AuthType);
				if(accountType != null) {
					AccountProviders.ReportAccount(window, showPopups, "This account needs to be connected using " + AccountProviders.GetProviderDescription(accountType.Value) + ".");
				} else {
					AccountProviders.ReportAccount(window, showPopups, "This account is not setup correctly.");
				}
				return false;
			}
			
			if(!AccountProviders.VerifyPassword(password, response.Profile.PasswordHash)) {
				// Password incorrect.
				AccountProviders.ReportAccount(window, showPopups, "The password entered was not correct.");
				return false;
			}
			
			return true;
		}

		/// <summary>
		/// Puts the raw reason in brackets between fixed advice lines, separated by blank lines.
		/// </summary>
		public static String GetConnectionErrorMessage(String reason) {
			return "Could not connect to the server.\n\n[ " + reason + " ]\n\nPlease ensure that your internet connection is ok\nand the game is not blocked by a firewall.";
		}
		
		/// <summary>
		/// Treats the identifier as an email when TimeUtil.IsEmailAddress accepts it, otherwise as
		/// a name. On success exactly one output is non-null. False comes back only for null or
		/// empty input, with both outputs null.
		/// </summary>
		public static bool SplitIdentifier(String identifier, out String name, out String email) {
		
			if(StringUtil.IsNullOrEmpty(identifier)) {
				Log2.LogNoteD(null);
				name = null;
				email = null;
				return false;
			}
		
			if(TimeUtil.IsEmailAddress(identifier, -1)) {
				// Assumed to be valid email.
				email = identifier;
				name = null;
			} else {
				name = identifier;
				email = null;
			}
			
			return true;
		}

		/// <summary>
		/// Does the same Premium-tier lookup as LogIn with IsLocked also set, and returns the
		/// profile's Tier as rank. rank stays 0 whenever the method returns false.
		/// </summary>
		public static bool GetUserRank(String nameOrEmail, out sbyte rank) {
			
			rank = 0;
			
			String name, email;
			if(!SplitIdentifier(nameOrEmail, out name, out email)) {
				return false;
			}
			
			Messages.AccountSummary response;
			String error;
			// allowFailure is false, so a false success flag becomes an error that is only logged.
			response = CallServer<Messages.AccountSummary>(delegate(NetworkClient client, out NetworkClient.ResponseStatus status, out bool? success, out string message) {
				Messages.AccountRecord request = new Messages.AccountRecord() {
					Tier = Messages.AccountTier.Premium,
					UserName = name,
					Email = email,
					IsEnabled = true,
					IsLocked = true,
					IsTrusted = UseDebugServer(),
				};
			
				return client.FetchDocument(request, out status, out success, out message);
			}, out error, false);
			
			if(response == null) {
				Log2.LogStep(error);
				return false;
			}
			if(response.Profile == null) {
				// User does not exist.
				Log2.LogStep("The user was not found.");
				return false;
			}
			
			// Tier is only meaningful when the method returns true.
			rank = response.Profile.Tier;
			
			return true;
		}

		/// <summary>
		/// Sends the token and code as a MemberRecord, with the code carried in Alias. The window
		/// is optional; when one is given it shows progress and then the error text on failure.
		/// </summary>
		public static bool SubmitVerificationCode(WindowManager window, String token, String code) {
			if(token == null || StringUtil.IsNullOrEmpty(token) || code == null || StringUtil.IsNullOrEmpty(code)) {
				Log2.LogNoteD(null);
				return false;
			}
			
			if(window != null) {
				window.SetPopupStrings(null, "Contacting server...");
			}
			
			String error;
			if(CallServer<Messages.OptionalFlag>(delegate(NetworkClient client, out NetworkClient.ResponseStatus status, out bool? success, out string message) {
				Messages.MemberRecord request = new Messages.MemberRecord() {
					Identity = new Messages.UserIdentity(token),
					Alias = code,
					IsLocked = true,
					IsTrusted = UseDebugServer(),
				};
			
				return client.FetchFile(request, out status, out success, out message);
			}, out error, false) == null) {
				if(window != null) {
					window.SetPopupStrings(error);
				}
				return false;
			}
			return true;
		}

		/// <summary>
		/// Rejects the change locally when newEmail is empty or either address fails
		/// AccountProviders.ReadStoredFlag. An empty oldEmail skips its own check. In the request,
		/// the old address travels in Note and the new one in Phone.
		/// </summary>
		public static bool ChangeEmail(WindowManager window, String name, String oldEmail, String newEmail) {
			if(newEmail == null || StringUtil.IsNullOrEmpty(newEmail)) {
				Log2.LogNoteD(null);
				return false;
			}
			if(oldEmail != null && StringUtil.IsNotEmpty(oldEmail)) {
				if(!AccountProviders.ReadStoredFlag(oldEmail)) {
					Log2.LogNoteH(null);
					if(window != null) {
						window.SetPopupStrings("Your old email address is not valid.");
					}
					return false;
				}
			}
			if(!AccountProviders.ReadStoredFlag(newEmail)) {
				Log2.LogNoteH(null);
				if(window != null) {
					window.SetPopupStrings("Your new email address is not valid.");
				}
				return false;
			}
			
			if(window != null) {
				window.SetPopupStrings(null, "Contacting server...");
			}
			
			String error;
			if(CallServer<Messages.OptionalFlag>(delegate(NetworkClient client, out NetworkClient.ResponseStatus status, out bool? success, out string message) {
				Messages.MemberRecord request = new Messages.MemberRecord() {
					Identity = new Messages.UserIdentity(name),
					Note = oldEmail,
					Phone = newEmail,
					IsLocked = true,
					IsTrusted = UseDebugServer(),
				};
			
				return client.FetchFile(request, out status, out success, out message);
			}, out error, false) == null) {
				if(window != null) {
					window.SetPopupStrings(error);
				}
				return false;
			}
			
			return true;
		}
		
		/// <summary>
		/// Asks the server to resend verification. Both name and email are required, and the email
		/// goes in the Country field of the request.
		/// </summary>
		public static bool ResendVerificationEmail(WindowManager window, String name, String email) {
			if(name == null || StringUtil.IsNullOrEmpty(name) || email == null || StringUtil.IsNullOrEmpty(email)) {
				Log2.LogNoteD(null);
				return false;
			}
			
			if(window != null) {
				window.SetPopupStrings(null, "Contacting server...");
			}
			String error;
			if(CallServer<Messages.OptionalFlag>(delegate(NetworkClient client, out NetworkClient.ResponseStatus status, out bool? success, out string message) {
				Messages.MemberRecord request = new Messages.MemberRecord() {
					Identity = new Messages.UserIdentity(name),
					Country = email,
					IsLocked = true,
					IsTrusted = UseDebugServer(),
				};
			
				return client.FetchFile(request, out status, out success, out message);
			}, out error, false) == null) {
				if(window != null) {
					window.SetPopupStrings(error);
				}
				return false;
			}
			return true;
		}

		/// <summary>
		/// Splits the identifier the same way LogIn does and sends the password in Address. The
		/// outcome only reaches the log and the bool result.
		/// </summary>
		public static bool ChangePassword(String nameOrEmail, String password) {
			
			if(nameOrEmail == null || StringUtil.IsNullOrEmpty(nameOrEmail) || password == null || StringUtil.IsNullOrEmpty(password)) {
				Log2.LogNoteD(null);
				return false;
			}
			
			String name, email;
			SplitIdentifier(nameOrEmail, out name, out email);
			String error;
			if(CallServer<Messages.OptionalFlag>(delegate(NetworkClient client, out NetworkClient.ResponseStatus status, out bool? success, out string message) {
				Messages.MemberRecord request = new Messages.MemberRecord() {
					Identity = new Messages.UserIdentity(name, email, null),
					Address = password,
					IsLocked = true,
					IsTrusted = UseDebugServer(),
				};
			
				return client.FetchFile(request, out status, out success, out message);
			}, out error, false) == null) {
				Log2.LogStep(error);
				return false;
			}
			return true;
		}

		/// <summary>
		/// Same pattern as ChangePassword, but the identity is built from the name alone and the
		/// password travels in Region.
		/// </summary>
		public static bool ResetPassword(String name, String password) {
			
			if(StringUtil.IsNullOrEmpty(name) || StringUtil.IsNullOrEmpty(password)) {
				Log2.LogNoteD(null);
				return false;
			}
			
			String error;
			if(CallServer<Messages.OptionalFlag>(delegate(NetworkClient client, out NetworkClient.ResponseStatus status, out bool? success, out string message) {
				Messages.MemberRecord request = new Messages.MemberRecord() {
					Identity = new Messages.UserIdentity(name),
					Region = password,
					IsLocked = true,
					IsTrusted = UseDebugServer(),
				};
			
				return client.FetchFile(request, out status, out success, out message);
			}, out error, false) == null) {
				Log2.LogStep(error);
				return false;
			}
			return true;
		}

		/// <summary>
		/// Fetches a player's options by name and copies IsEnabled, Level, Limit and Quota into the
		/// outputs. On any failure the outputs keep false, null, 0 and null, and error holds either
		/// the connect error or the status text.
		/// </summary>
		public static bool GetPlayerStatus(String name, out bool enabled, out CalendarDate? level, out sbyte limit, out byte? quota, out String error) {
			enabled = false;
			level = null;
			limit = 0;
			quota = null;
			
			NetworkClient client = CreateClient(out error);
			if(client == null) {
				return false;
			}
			
			Messages.TicketOptions options;
			NetworkClient.ResponseStatus status;
			options = client.RequestByName(name, out status);
			
			ReleaseClient(client);
			
			if(options == null) {
				error = NetworkClient.BuildStatusText(status);
				return false;
			}
			
			enabled = options.IsEnabled;
			level = options.Level;
			limit = options.Limit;
			quota = options.Quota;
			
			error = null;
			return true;
		}

		/// <summary>
		/// Works like GetPlayerStatus but also sends flag, and it does not report Quota.
		/// </summary>
		public static bool GetPlayerStatusWithFlag(String name, bool flag, out bool enabled, out CalendarDate? level, out sbyte limit, out String error) {
			enabled = false;
			level = null;
			limit = 0;
			
			NetworkClient client = CreateClient(out error);
			if(client == null) {
				return false;
			}
			
			Messages.TicketOptions options;
			NetworkClient.ResponseStatus status;
			options = client.RequestByNameFlag(name, flag, out status);

			ReleaseClient(client);
			
			if(options == null) {
				error = NetworkClient.BuildStatusText(status);
				return false;
			}
			
			enabled = options.IsEnabled;
			level = options.Level;
			limit = options.Limit;
			error = null;
			
			return true;
		}
		
		/// <summary>
		/// Sends the new values and reports back what the server returns. The outputs come from the
		/// reply, not from the new* arguments, so callers see the stored state.
		/// </summary>
		public static bool UpdatePlayerStatus(String name, bool flag, CalendarDate? newLevel, bool newEnabled, sbyte newLimit, out bool enabled, out CalendarDate? level, out sbyte limit, out String error) {
			
			enabled = false;
			level = null;
			limit = 0;

			NetworkClient client = CreateClient(out error);
			if(client == null) {
				return false;
			}
			
			Messages.TicketOptions options;
			NetworkClient.ResponseStatus status;
			options = client.RequestWithOptions(name, flag, newLevel, newEnabled, newLimit, out status);

			ReleaseClient(client);
			
			if(options == null) {
				error = NetworkClient.BuildStatusText(status);
				return false;
			}
			
			enabled = options.IsEnabled;
			level = options.Level;
			limit = options.Limit;
			error = null;
			
			return true;
		}

		/// <summary>
		/// Plain copy of the profile fields that GetUserInfo hands back.
		/// </summary>
		public class UserInfo2 {
			public String Nickname;
			public String CountryCode;
			public String AvatarUrl;
			public String RankIndex;
			public String Bio;
			public sbyte Tier;
			
			public UserInfo2() {
				
			}
			
		}
		
		/// <summary>
		/// Looks up a profile either by name or email split from nameOrEmail, or by userName sent
		/// as ExtraId. On call errors it returns null with notFound false. When the server has no
		/// such profile it returns null with notFound true.
		/// </summary>
		public static UserInfo2 GetUserInfo(String nameOrEmail, String userName, out bool notFound, bool logNotFound = true) {
			
			notFound = false;
			
			//
			// Perform the query.
			//
			
			String name = null, email = null;
			// Splitting happens only when userName is empty. If both arguments are empty, name,
			// email and ExtraId all go out null and the server decides the result.
			if(StringUtil.IsNotEmpty(nameOrEmail) && StringUtil.IsNullOrEmpty(userName) && !SplitIdentifier(nameOrEmail, out name, out email)) {
				return null;
			}

			Messages.AccountSummary response;
			String error;
			response = CallServer<Messages.AccountSummary>(delegate(NetworkClient client, out NetworkClient.ResponseStatus status, out bool? success, out string message) {
				Messages.AccountRecord request = new Messages.AccountRecord() {
					Tier = Messages.AccountTier.Premium,
					UserName = name,
					Email = email,
					ExtraId = userName,
					IsTrusted = UseDebugServer(),
				};

				return client.FetchDocument(request, out status, out success, out message);
			}, out error, false);

			if(response == null) {
				Log2.LogStep(error);
				return null;
			}
			if(response.Profile == null) {
				// User does not exist... this is not an error.
				if(logNotFound) {
					Log2.LogStep("User not found.");
				}
				notFound = true;
				return null;
			}
			
			return new UserInfo2() {
				Nickname = response.Profile.Nickname,
				CountryCode = response.Profile.CountryCode,
				AvatarUrl = response.Profile.AvatarUrl,
				RankIndex = response.Profile.RankIndex,
				Bio = response.Profile.Bio,
				Tier = response.Profile.Tier,
			};
		}

		#endregion

		/// <summary>
		/// Requires at least one of a new name or a new password. The token, name and password are
		/// all packed into one UserIdentity.
		/// </summary>
		internal static bool UpdateProfile(String token, String name, String password) {
			if(StringUtil.IsNullOrEmpty(name) && StringUtil.IsNullOrEmpty(password)) {
				Log2.LogNoteD(null);
				return false;
			}
		
			String error;
			if(CallServer<Messages.OptionalFlag>(delegate(NetworkClient client, out NetworkClient.ResponseStatus status, out bool? success, out string message) {
				Messages.MemberRecord request = new Messages.MemberRecord() {
					Identity = new Messages.UserIdentity(token, name, password),
					IsActive = true,
					IsLocked = true,
					IsTrusted = UseDebugServer(),
				};
			
				return client.FetchFile(request, out status, out success, out message);
			}, out error, false) == null) {
				Log2.LogStep(error);
				return false;
			}
			
			return true;
		}
		
		/// <summary>
		/// Returns true when the locked Premium-tier lookup of the name comes back with a true
		/// success flag. The profile itself is not inspected, and failures go to ReportAccount.
		/// </summary>
		public static bool ValidateAccount(String name, WindowManager window, bool showPopups) {
			String error;
			if(CallServer<Messages.AccountSummary>(delegate(NetworkClient client, out NetworkClient.ResponseStatus status, out bool? success, out string message) {
				
				Messages.AccountRecord request = new Messages.AccountRecord() {
					Tier = Messages.AccountTier.Premium,
					UserName = name,
					IsLocked = true,
					IsTrusted = UseDebugServer(),
				};
			
				return client.FetchDocument(request, out status, out success, out message);
			}, out error, false) == null) {
				AccountProviders.ReportAccount(window, showPopups, error);
				return false;
			}
			
			return true;
		}

		/// <summary>
		/// Returns null with an error text unless LoginSession.GetSecondaryFlag is true. Otherwise
		/// it returns the tally from client.JoinRoom, or null with the status text.
		/// </summary>
		public static Messages.VoteTally GetRatings(Room room, bool first, bool second, String key, out String error) {
			
			if(!LoginSession.GetSecondaryFlag()) {
				error = "Ratings are not avaiable.";
				return null;
			}
			
			NetworkClient client = CreateClient(out error);
			if(client == null) {
				return null;
			}
		
			Messages.VoteTally tally;
			NetworkClient.ResponseStatus status;
			tally = client.JoinRoom(room, first, second, key, out status);
		
			ReleaseClient(client);

			if(tally == null) {
				error = NetworkClient.BuildStatusText(status);
				return null;
			}
			
			error = null;
			return tally;
		}
		
		/// <summary>
		/// Replaces ranking.Records with one RankingData per day and one RankingEntry per slot from
		/// the server's day list. An empty or missing day list still succeeds and leaves Records as
		/// it was.
		/// </summary>
		public static bool LoadGames(String name, NetworkAccount.RoomRanking ranking, out String error) {
			
			if(!LoginSession.GetQuaternaryFlag()) {
				error = "Games are not stored.";
				return false;
			}
			
			if(StringUtil.IsNullOrEmpty(name) || ranking == null) {
				error = "Internal Error (BP)";
				return false;
			}
			
			NetworkClient client = CreateClient(out error);
			if(client == null) {
				return false;
			}
		
			Messages.GroupList groups;
			NetworkClient.ResponseStatus status;
			groups = client.PostRoomMessage(ranking.Room, name, out status);
		
			ReleaseClient(client);

			if(groups == null) {
				error = NetworkClient.BuildStatusText(status);
				return false;
			}
			
			error = null;
			// error is cleared before this early success so that callers see null on both true
			// paths.
			if(ArrayUtil.IsNullOrEmpty<Messages.DaySchedule>(groups.Days, false)) {
				return true;
			}
			
			ranking.Records = new NetworkAccount.RankingData[groups.Days.Length];
			for(int dayIndex = 0; dayIndex < ranking.Records.Length; dayIndex++) {
				Messages.DaySchedule day = groups.Days[dayIndex];
				// Days without slots get a zero-length Entries array, and the same count is stored
				// in Type.
				sbyte count = ArrayUtil.HasItems<Messages.SlotEntry>(day.Slots, false) ? (sbyte)day.Slots.Length : (sbyte)0;
				ranking.Records[dayIndex] = new NetworkAccount.RankingData() {
					Timestamp = new BlockExpiry(day.Date),
					Type = count,
					Entries = new NetworkAccount.RankingEntry[count],
				};
				
				for(sbyte slotIndex = 0; slotIndex < count; slotIndex++) {
					ranking.Records[dayIndex].Entries[slotIndex] = new NetworkAccount.RankingEntry(day.Slots[slotIndex]);
				}
			}
			
			return true;
		}
		
		/// <summary>
		/// Shape of the request lambdas: each sends one message on the given client and reports the
		/// status, a success flag and a server message through its out parameters.
		/// </summary>
		private delegate T ServerCall<T>(NetworkClient client, out NetworkClient.ResponseStatus status, out bool? success, out String message);
		/// <summary>
		/// Opens a client, runs call, releases the client, then checks the results in order. A null
		/// reply uses the status text. A null success flag uses the message or a fixed text. A
		/// false flag fails only when allowFailure is false. On success it returns the reply with
		/// error null.
		/// </summary>
		private static T CallServer<T>(ServerCall<T> call, out String error, bool allowFailure = false) where T : class {
			if(call == null) {
				error = "No callback.";
				return null;
			}
			
			// When the connection fails, error already holds CreateClient's message.
			NetworkClient client = CreateClient(out error);
			if(client == null) {
				return null;
			}
		
			T response;
			NetworkClient.ResponseStatus status;
			bool? success;
			String message;
			
			response = call(client, out status, out success, out message);
			
			ReleaseClient(client);
			
			if(response == null) {
				// Internal error.
				if(status != null) {
					error = NetworkClient.BuildStatusText(status);
				} else {
					error = "No response information received.";
				}
				return null;
			}
			
			if(success == null) {
				error = StringUtil.IsNotEmpty(message) ? message : "No result received.";
				return null;
			}
			
			// For example, success false with an empty message and allowFailure false gives "The
			// action failed.", while the same reply with allowFailure true is returned unchanged.
			if(success != true && allowFailure == false) {
				error = StringUtil.IsNotEmpty(message) ? message : "The action failed.";
				return null;
			}
			
			error = null;
			return response;
		}
		
		/// <summary>
		/// Builds and connects a new client on every call, so no connection is shared between
		/// requests. It returns null with the connect error when Connect reports false.
		/// </summary>
		public static NetworkClient CreateClient(out String error) {
			NetworkClient client = new NetworkClient(GetServerHost(), null);
			
			if(client.Connect(out error, LoginSession.VerboseMode, false) == false) {
				return null;
			}
			
			return client;
		}
		
		/// <summary>
		/// Accepts null. Callers invoke it once they hold the reply, so the connection is aborted
		/// before the reply is examined.
		/// </summary>
		public static void ReleaseClient(NetworkClient client) {
			client?.Abort();
		}

		/// <Summary>
		/// Returns null if unable to succesfully perform the request.
		/// </Summary>
		public static Messages.CountSummary StartSession(Room room, bool first, bool second, String key, bool third, out String error) {
			// error stays null when the secondary flag is off. A null result with a null error
			// therefore means the feature is unavailable, not a server failure.
			error = null;
			
			if(!LoginSession.GetSecondaryFlag()) {
				Log2.LogNoteP(null);
				return null;
			}
			
			NetworkClient client;
			String connectError;
			client = CreateClient(out connectError);
			if(client == null) {
				error = "Server Error: " + connectError;
				return null;
			}
			
			Messages.CountSummary summary;
			NetworkClient.ResponseStatus status;
			summary = client.EnterRoomWithOptions(room, first, second, key, third, out status);
			ReleaseClient(client);
			
			if(summary == null) {
				error = NetworkClient.BuildStatusText(status);
				return null;
			}
			
			return summary;
		}

		/// <Summary>
		/// Returns null if unable to succesfully perform the request.
		/// </Summary>
		public static Messages.CountSummary JoinSession(Room room, String key, bool flag, out String error) {
			// Same contract as StartSession, but it enters the room with key and flag only.
			error = null;
			
			if(!LoginSession.GetSecondaryFlag()) {
				Log2.LogNoteP(null);
				return null;
			}
			
			NetworkClient client;
			String connectError;
			client = CreateClient(out connectError);
			if(client == null) {
				error = "Server Error: " + connectError;
				return null;
			}
			
			Messages.CountSummary summary;
			NetworkClient.ResponseStatus status;
			summary = client.EnterRoom(room, key, flag, out status);
			ReleaseClient(client);
			
			if(summary == null) {
				error = NetworkClient.BuildStatusText(status);
				return null;
			}
			
			return summary;
		}

		/// <summary>
		/// Stores key and reverse in the static fields and then sorts summary.Tallies in place with
		/// SortKeyComparer. A null summary or empty tallies leaves the fields unchanged.
		/// </summary>
		public static void SetSortOrder(Messages.CountSummary summary, SortKey key, sbyte reverse) {
			
			if(summary == null) {
				Log2.LogNoteD(null);
				return;
			}
			if(ArrayUtil.IsNullOrEmpty<Messages.VoteTally>(summary.Tallies, false)) {
				// No listings.
				return;
			}
			
			sortKey = key;
			sortReverse = reverse;
			
			// Negative keys fall back to Default. Keys above Rank are kept and sort by Label
			// alone, because no case in the comparer matches them.
			if((int)sortKey < 0) {
				sortKey = SortKey.Default;
			}
			Array.Sort<Messages.VoteTally>(summary.Tallies, new SortKeyComparer());
		}
		
		/// <summary>
		/// Posts a score for a room that is set up, taking both priorities from LoginSession's
		/// indices. A non-null Label in the reply is a server message, and the submission counts as
		/// failed.
		/// </summary>
		public static bool SubmitScore(String queueName, Room room, float score, bool passwordSet) {
			if(queueName == null || StringUtil.IsNullOrEmpty(queueName)) {
				Log2.LogNoteD(null);
				return false;
			}
			// With ?., a null room yields null, which is not true, so it fails this check.
			if(room?.IsSetup(true) != true) {
				Log2.LogNoteD(null);
				return false;
			}
			
			NetworkClient client;
			String connectError;
			client = CreateClient(out connectError);
			if(client == null) {
				Log2.LogStep("Server Error: " + connectError);
				return false;
			}
			
			Messages.BookingInfo info = new Messages.BookingInfo() {
				Venue = room,
				QueueName = queueName,
				Urgency = (Messages.Priority)LoginSession.PrimaryIndex,
				Severity = (Messages.Priority)LoginSession.SecondaryIndex,
				Score = score,
				IsPasswordSet = passwordSet,
			};
			
			Messages.LabelValue response;
			NetworkClient.ResponseStatus status;
			response = client.SubmitPayload(info, out status);
			
			ReleaseClient(client);
			
			if(response == null) {
				Log2.LogStep(NetworkClient.BuildStatusText(status));
				return false;
			}
			if(response.Label != null) {
				Log2.LogStep("Msg: " + response.Label);
				return false;
			}
			
			return true;
		}
		
		/// <summary>
		/// Sends every player's score fields in one exchange. It returns the server's rankings only
		/// when there is exactly one ranking per player. Server errors come back inside
		/// RankingsResult, while bad arguments or a failed connection return null.
		/// </summary>
		public static async Task<RankingsResult> GetRankingsAsync(Room room, String key, MultiplayerSession2.SortableScore[] players, bool unrated = false, bool sortByDefault = false) {
			if(room?.IsSetup(true) != true || players == null || players.Length == 0) {
				Log2.LogNoteD(null);
				return null;
			}
			
			String connectError;
			NetworkClient client = CreateClient(out connectError);
			if(client == null) {
				Log2.LogStep("Server error: " + connectError);
				return null;
			}
			
			Messages.SeatInfo[] seats = new Messages.SeatInfo[players.Length];
			for(int index = 0; index < players.Length; index++) {
				seats[index] = new Messages.SeatInfo() {
					Name = players[index].playerName,
					Row = players[index].userId,
					Column = players[index].score,
					Grade = players[index].result,
					Standing = players[index].playerRecord,
					Score = players[index].scoreFlagA,
					Slot = players[index].scoreFlagB,
				};
			}
			
			// A game is rated only when LoginSession.QuaternaryFlag is set and the caller did not
			// ask for unrated.
			bool rated = LoginSession.QuaternaryFlag && !unrated;
			// sortByDefault sends -1, cast through sbyte, as the primary priority instead of
			// LoginSession.PrimaryIndex.
			int primaryIndex = sortByDefault ? -1 : LoginSession.PrimaryIndex;
			
			NetworkClient.Diagnostics2 reply = await client.ExchangeSessionAsync((Messages.Priority)(sbyte)primaryIndex, (Messages.Priority)LoginSession.SecondaryIndex, rated, true, room, key, seats);
			
			if(reply == null) {
				return new RankingsResult() { Error = "An internal error occurred." };
			}
			if(reply.Response == null) {
				return new RankingsResult() { Error = NetworkClient.BuildStatusText(reply.Status) };
			}
			if(reply.Response.Error != null) {
				return new RankingsResult() { Error = reply.Response.Error };
			}
			// The count must match the number of players sent; for example, 4 players with 3
			// rankings returns this error.
			if(ArrayUtil.Count<NetworkMessages.MatchInfo>(reply.Response.Rankings, false) != players.Length) {
				return new RankingsResult() { Error = "Incorrect rankings result returned." };
			}
			
			ReleaseClient(client);
			return new RankingsResult() { Rankings = reply.Response.Rankings };
		}
		
		/// <summary>
		/// Every construction in GetRankingsAsync sets exactly one of Rankings and Error.
		/// </summary>
		public class RankingsResult {
			public NetworkMessages.MatchInfo[] Rankings;
			public String Error;
		}

		/// <summary>
		/// Sends one Choice per player plus a copy of the tags. It returns true without contacting
		/// the server when fewer than minimumPlayers are present, for example 2 players against a
		/// minimum of 3.
		/// </summary>
		public static bool SubmitGameResult(String userName, NetworkMessages.GameType gameType, String[] tags, List<ClientSession.PlayerEntry> players, int minimumPlayers) {
			if(players == null || tags == null || tags.Length == 0) {
				Log2.LogNoteD(null);
				return false;
			}
			if(players.Count == 0) {
				Log2.LogNoteF(null);
				return false;
			}
			if(players.Count < minimumPlayers) {
				// Minimum not met.
				return true;
			}
			
			NetworkClient client;
			String connectError;
			client = CreateClient(out connectError);
			if(client == null) {
				Log2.LogStep("Server error: " + connectError);
				return false;
			}
			Messages.RequestInfo request = new Messages.RequestInfo() {
				UserName = userName,
				Purpose = (sbyte)(byte)gameType,
			};
			request.Choices = new Messages.Choice[players.Count];
			for(int index = 0; index < request.Choices.Length; index++) {
				request.Choices[index] = new Messages.Choice() {
					Weight = players[index].IDs,
					Label = players[index].IDPlayer,
				};
			}
			// The request gets its own copy of tags through ArrayHelper.CloneArray.
			request.Tags = ArrayHelper.CloneArray<String>(tags, true);

			Messages.TextValue response;
			NetworkClient.ResponseStatus status;
			response = client.SubmitMessage(request, out status);
			
			ReleaseClient(client);
			
			if(response == null) {
				Log2.LogStep(NetworkClient.BuildStatusText(status));
				return false;
			}
			// A non-null Text in the reply is a server message and marks the submission as failed.
			if(response.Text != null) {
				Log2.LogStep("Msg: " + response.Text);
				return false;
			}

			return true;
		}
		
		/// <summary>
		/// Orders tallies by the static sortKey. Equal values, and keys without a case
		/// (DefaultReversed and anything above Rank), fall back to comparing Label. The Label order
		/// is reversed only for DefaultReversed with sortReverse 1.
		/// </summary>
		public class SortKeyComparer : IComparer<Messages.VoteTally> {
			public int Compare(Messages.VoteTally first, Messages.VoteTally second) {
				switch(sortKey) {
					case SortKey.Default:
						// Default is the only key sorted ascending; with sortReverse 0, rank 1
						// sorts before rank 2.
						if(first.Rank != second.Rank) {
							return CompareValues(first.Rank, second.Rank, true);
						}
						break;
					case SortKey.Score:
						// Score, Wins, Losses and Draws sort descending by default, so with
						// sortReverse 0 the highest value comes first.
						if(first.Total != second.Total) {
							return CompareValues(first.Total, second.Total, false);
						}
						break;
					case SortKey.Wins:
						if(first.RoundedYesPercent() != second.RoundedYesPercent()) {
							return CompareValues(first.RoundedYesPercent(), second.RoundedYesPercent(), false);
						}
						break;
					case SortKey.Losses:
						if(first.RoundedNoPercent() != second.RoundedNoPercent()) {
							return CompareValues(first.RoundedNoPercent(), second.RoundedNoPercent(), false);
						}
						break;
					case SortKey.Draws:
						if(first.RoundedRemainingPercent() != second.RoundedRemainingPercent()) {
							return CompareValues(first.RoundedRemainingPercent(), second.RoundedRemainingPercent(), false);
						}
						break;
					case SortKey.Rank:
						if(first.Count != second.Count) {
							// The Rank key compares Count, not the Rank field that Default uses.
							return CompareValues((int)first.Count, (int)second.Count, false);
						}
						break;
				}
				if(sortKey == SortKey.DefaultReversed && sortReverse == 1) {
					return second.Label.CompareTo(first.Label);
				}
				return first.Label.CompareTo(second.Label);
			}
			
			/// <summary>
			/// With ascending true and sortReverse 0 the result is first minus second, so 3 and 5
			/// give -2 and 3 sorts first. sortReverse 1 flips that, and for descending keys the
			/// default is second minus first.
			/// </summary>
			private static int CompareValues(int first, int second, bool ascending) {
				if(ascending && sortReverse == 0) {
					return first - second;
				}
				if(!ascending && sortReverse == 1) {
					return first - second;
				}
				return second - first;
			}
			
			/// <summary>
			/// The unsigned version subtracts in uint and then casts to int. For example, 3 and 5
			/// give 4294967294, which casts to -2, the same sign as the int version.
			/// </summary>
			private static int CompareValues(uint first, uint second, bool ascending) {
				if(ascending && sortReverse == 0) {
					return (int)(first - second);
				}
				if(!ascending && sortReverse == 1) {
					return (int)(first - second);
				}
				return (int)(second - first);
			}
		}
		
		/// <summary>
		/// Values below 0 are replaced by Default in SetSortOrder.
		/// </summary>
		public enum SortKey : int {
			Default = 0,
			DefaultReversed = 1,
			Score = 2,
			Wins = 3,
			Losses = 4,
			Draws = 5,
			Rank = 6,
		}
	}
}
