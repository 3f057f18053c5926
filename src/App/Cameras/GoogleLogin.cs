/*
 * Signs a user in through Google's OAuth 2.0 installed-application flow and reads their basic
 * profile. SignInAsync asks GoogleWebAuthorizationBroker for the email and profile scopes, builds
 * an Oauth2Service on the resulting credential and copies the userinfo reply into a UserProfile.
 * Failures return null instead of throwing, whether the wait outlives the timeout or an exception
 * is raised, which is logged.
 */
namespace App.Cameras {
	using System;
	using System.Threading;
	using System.Threading.Tasks;

	using Google.Apis.Auth.OAuth2;
	using Google.Apis.Oauth2.v2;
    using Google.Apis.Oauth2.v2.Data;
    using Google.Apis.Services;

    using Utilities;

    public class GoogleLogin
    {
		public class UserProfile {
			public string UserId;
			public string Email;
			public string Name;
			public string Locale;
			public string GivenName;
			public string FamilyName;
			public string Gender;
			public string ProfileLink;
			public bool? VerifiedEmail;
				
			/// <summary>
			/// A profile is valid only with email, user id and name all present, checked in that
			/// order so that only the first missing one is logged.
			/// </summary>
			public bool IsValid(bool showError = true) {
				if(StringUtil.IsEmpty(this.Email)) {
					if(showError)
						Log2.LogStep("No email.");
					return false;
				}
				if(StringUtil.IsEmpty(this.UserId)) {
					if(showError)
						Log2.LogStep("No Id.");
					return false;
				}
				if(StringUtil.IsEmpty(this.Name)) {
					if(showError)
						Log2.LogStep("No name.");
					return false;
				}
				return true;
			}

			public override string ToString() {
				return this.Email + ", " + this.Name + " (" + this.GivenName + ", "
					+ this.FamilyName + ")";
			}
		}

		/// <summary>
		/// secondsToConnect limits how long the user has to finish authorizing and defaults to 120.
		/// </summary>
		public static async Task<UserProfile> SignInAsync(
			string clientId, 
			string clientSecret,
			string appName,
			double secondsToConnect = 120) {
			try {
				var cts = new CancellationTokenSource();
				cts.CancelAfter(TimeSpan.FromSeconds(secondsToConnect));
				var cancellationToken = cts.Token;

				var secrets = new ClientSecrets {
					ClientId = clientId,
					ClientSecret = clientSecret
				};
				var scopes = new[] {
					Oauth2Service.Scope.UserinfoEmail,
					Oauth2Service.Scope.UserinfoProfile,
				};

				// Note we pass a cancellation token argument. If the user 
				// never authenticates, the attempt is cancelled. 
				var credential = 
					await GoogleWebAuthorizationBroker.AuthorizeAsync(
						secrets,
                        scopes,
						"user",
						cancellationToken,
						null);

				// Checks if we killed the session because of user 
				// inactivity. If so, return null. 
				if(cancellationToken.IsCancellationRequested) {
					Log2.LogStep("Cancelled.");
					return null;
				}

    			var initializer = new BaseClientService.Initializer {
					HttpClientInitializer = credential,
        			ApplicationName = appName,
                };
                var service = new Oauth2Service(initializer);

				// Execute sends the userinfo request synchronously with the authorized credential.
				var me = service.Userinfo.Get().Execute();
				var r = new UserProfile {
					Email = me.Email,
					Name = me.Name,
					FamilyName = me.FamilyName,
					GivenName = me.GivenName,
					Gender = me.Gender,
					Locale = me.Locale,
					VerifiedEmail = me.VerifiedEmail,
					UserId = me.Id
				};
				return r;
			} catch(Exception ex) {
				Log2.LogException(ex, null);
				return null;
			}
		}
    }
}
