/*
 * Drives a form that either registers a new network account or edits an existing one, choosing the
 * mode from the argument given to OnData. In create mode, the field command handlers set a
 * FlowStep and each OnRedraw advances it one stage. The steps move focus from email to user name
 * to password to confirmation, and they check the email and user name with AccountService and the
 * two passwords against each other. The emailChecked, userNameChecked and passwordChecked flags
 * remember passed checks so that OnCreatePressed can skip them, and the text-change callbacks
 * clear them again. OnCreatePressed then calls RegisterAccount and CompleteRegistration. In update
 * mode the inputs are deactivated, the change buttons open dialogs for the email, user name and
 * password, and the create button submits only a country change.
 */
using System;

using Engine;

using App.Widgets;
using App.Core;
using App.Cameras;
using App.Menus;
using Account;
using Utilities;

namespace Screens
{

	// Enter new account info
	public class RegistrationScreen : AccountWindowBuilder
	{


		/// <summary>
		/// Also used as the maximum length of both password inputs, that is 30 characters.
		/// </summary>
		public const int FieldRowHeight = 30;


		LaunchManager launchManager;
		App.Core.UserScreenHost screenHost;
		AccountScreens.AccountProvider accountProvider;
		AccountScreens.AccountChangedHandler accountChanged;

		/// <summary>
		/// Set by the field command handlers and advanced one stage per OnRedraw; any failed check
		/// drops it back to Idle.
		/// </summary>
		FlowStep step = FlowStep.Idle;
		// Set Account - True if we are updating the account
		bool isUpdating = false;

		string presetName = null;

		string userName = null;
		StringHolder newUserName = null;

		string password = null;
		string passwordVerify = null;

		string email = null;
		/// <summary>
		/// A flag becomes true once its check passes. The text-change callbacks clear it again, and
		/// OnData clears all three flags on every entry.
		/// </summary>
		bool emailChecked = false;

		bool userNameChecked = false;

		bool passwordChecked = false;

		StringHolder newEmail = null;

		/// <summary>
		/// Never reset by ClearFields, so after the first warning in this instance, later username
		/// change requests go straight to the input dialog.
		/// </summary>
		bool userNameWarningShown = false;

		public RegistrationScreen(App.Widgets.ScreenHost i, LaunchManager j, App.Core.UserScreenHost k, AccountScreens.AccountProvider l, AccountScreens.AccountChangedHandler m)
			: base(i)
		{
			launchManager = j;
			screenHost = k;
			accountProvider = l;
			accountChanged = m;
		}

		public enum FlowStep
		{
			Idle,
			CheckingEmail,
			EmailReady,
			ValidateEmail,
			CheckingUserName,
			UserNameReady,
			ValidateUserName,
			CheckingPassword,
			PasswordReady,
			ValidatePassword,
			ConfirmPasswordReady,
			ValidateConfirmPassword,
			SubmitPending
		}

		public override void OnEvent(InputEvent argument)
		{
		}

		private NetworkAccount GetNetworkAccount()
		{
			// Yields null when there is no provider or the provider returns no account.
			return accountProvider?.Invoke()?.iJ;
		}

		public override void OnData(object argument)
		{
			// A matching change marker switches to update mode and drops any preset name and the
			// password text. Any other argument accepted by StringUtil.a becomes the preset name
			// in create mode. A null argument leaves isUpdating as it was, which ClearFields last
			// set to false.
			if (argument != null && StringUtil.A((string)argument,"_^_Change_#_"))
			{
				isUpdating = true;

				presetName = null;
				password = null;
				passwordVerify = null;
			}
			else if (argument != null && StringUtil.a((string)argument))
			{
				isUpdating = false;
				presetName = (string)argument;
			}

			// Cached checks are dropped on each entry, so values kept from an earlier visit are
			// checked again before registration.
			emailChecked = false;
			userNameChecked = false;
			passwordChecked = false;

			MainWindow?.Z();
			MainWindow?.Y();
			if (Display.F(DisplayProfile.Layout.Unset))
			{
				MainWindow?.d("Create a Network Account");
			}


			if (isUpdating)
			{
				EmailInput.SetTextureName("Back4");
				UserNameInput.SetTextureName("Back4");
				PasswordInput.SetTextureName("Back4");
				PasswordVerifyInput.SetTextureName("Back4");

				CreateButton.B("Update");

				MainWindow?.E("AccProfile_Title");
				LoginBackground?.C("AccProfile_Title");
			}

			// Without an overlay the labels, inputs and step are left untouched; only the mode and
			// the cleared flags above have been applied.
			if (launchManager?.Overlay == null)
			{
				Log2.LogNoteR(null);
				return;
			}

			UserNameLabel.B(Localization.D("UserNew_NameText")?.ToString() + ":");
			UserNameLabel.i();
			CountryLabel.B(Localization.D("UserNew_CountryText")?.ToString() + ":");
			CountryLabel.i();
			EmailLabel.B(Localization.D("ContactsNew_EMail")?.ToString() + ":");
			EmailLabel.i();



			NetworkAccount.AccountData tUser;


			// When the account is set up, the email and user name come from its data. If ExtraId
			// passes StringUtil.a, the email change button and the password controls are disabled
			// as well.
			if ((isUpdating && this.GetNetworkAccount()?.IsUserSetup() == true))
			{
				tUser = this.GetNetworkAccount().GetAccountData();
				email = tUser.Details.ayl;
				userName = tUser.UserName;
				if (StringUtil.a(tUser.ExtraId))
				{
					EmailChangeButton.Deactivate();
					PasswordLabel.at();
					PasswordInput.at();
					PasswordVerifyInput.at();
					PasswordChangeButton.at();
					PasswordChangeButton.Deactivate();
				}
			}




			EmailInput.SetInputMode(Button.ClickMode.All);
			EmailInput.SetMaxLength(100);
			EmailInput.SetTextWithSettings(email, OnEmailChanged, null);

			UserNameInput.SetMaxLength(20);
			UserNameInput.SetTextWithSettings(userName, OnUserNameChanged, null);
			UserNameInput.SetDisplayOnly();

			PasswordInput.SetMaxLength(FieldRowHeight);
			PasswordInput.SetTextWithSettings(password, OnPasswordChanged, null);
			PasswordInput.SetFormatted();

			PasswordVerifyInput.SetMaxLength(FieldRowHeight);
			PasswordVerifyInput.SetTextWithSettings(passwordVerify, OnPasswordVerifyChanged, null);
			PasswordVerifyInput.SetFormatted();



			CountryInput.SetListByNameProvider(CountryFlagDisplay.GetCountryCount(), (index, button) => CountryFlagDisplay.GetCountryName(index));
			// An account being updated shows its stored country code; otherwise the overlay
			// supplies the local country index.
			if ((isUpdating && this.GetNetworkAccount()?.IsUserSetup() == true))
			{
				CountryInput.SelectItem(CountryFlagDisplay.CodeToIndex(this.GetNetworkAccount().GetAccountData().Details.ayM, true));
			}
			else
			{
				CountryInput.SelectItem(launchManager.Overlay.FindLocalCountryIndex());
			}
			CountryInput.A(DrawCountryFlag, 0, null);



			if (BackButton?.n() == true)
			{
				BackButton.aU();
			}


			// Step starts at Idle. The last line sets CheckingEmail when StringUtil.A(email)
			// holds, and the next OnRedraw then focuses the email input.
			step = FlowStep.Idle;
			TryCommitProfile();
			UpdateButtonStates();
			MainWindow.aX();
			MainWindow.A(launchManager?.State?.CCv == true, 0.1, false, 1f, false);
			if (launchManager?.State?.CCv == true)
			{
				TitleImage?.ClearAnimation();
			}




			if (StringUtil.A(email))	step = FlowStep.CheckingEmail;

		}


		/// <summary>
		/// Called by AccountScreens.ValidateCurrentScreen; it returns false without touching the
		/// title image when the user select screen's e() is false.
		/// </summary>
		public bool TryCommitProfile()
		{
			if (!screenHost.GetUserSelectScreen().e())	return false;
			screenHost.GetUserSelectScreen().A(TitleImage, false);
			return true;
		}

		public void CancelProfile()
		{
			screenHost.GetUserSelectScreen().G();
		}

		/// <summary>
		/// Update mode deactivates all four inputs, so text can only change through the
		/// change-button dialogs.
		/// </summary>
		private void UpdateButtonStates()
		{
			if (isUpdating)
			{
				EmailChangeButton?.N();
				UserNameChangeButton?.N();
				PasswordChangeButton.N();
				EmailInput?.Deactivate();
				UserNameInput?.Deactivate();
				PasswordInput?.Deactivate();
				PasswordVerifyInput?.Deactivate();
			}
			else
			{
				EmailChangeButton?.at();
				UserNameChangeButton?.at();
				PasswordChangeButton?.at();
			}
		}

		/// <summary>
		/// Draws the flag for the currently selected list index between the Present and Bp calls;
		/// nothing is drawn without an overlay.
		/// </summary>
		private void DrawCountryFlag(Button sprite,in Dimension area,Renderer.State state,ColourRGBA? colour,int spriteId,object sd)
		{
			if (launchManager?.Overlay == null)
			{
				Log2.LogNoteR(null);
				return;
			}

			sprite.Present();
			launchManager.Overlay.DrawFlagInsetLeft(sprite.GetSelectedIndex2(), area, false, 0f, colour?.A);
			sprite.Bp();
		}


		/// <summary>
		/// Each redraw advances the flow by at most one stage. For example, pressing the email
		/// input from Idle sets ValidateEmail. The next redraw runs CheckEmail and on success moves
		/// to CheckingUserName, and the redraw after that sets UserNameReady and focuses the user
		/// name input.
		/// </summary>
		public override void OnRedraw()
		{
			if (DeviceDetector.IsHybridPhoneOrTablet())	return;
			if (window.aN())	return;
			if (isUpdating)	return; // Already have an account, can't update here

			switch (step)
			{
				case FlowStep.CheckingEmail:
					step = FlowStep.EmailReady;
					if (!DeviceDetector.IsHybridPhoneOrTablet() && EmailInput != null && !EmailInput.IsActive())
					{
						EmailInput.CentreAndActivate();
					}
				break;

				case FlowStep.ValidateEmail:
					if (StringUtil.A(email) || !CheckEmail(email))	// Check email is valid and available
					{
						step = FlowStep.Idle;
						return;
					}
					emailChecked = true;
					step = FlowStep.CheckingUserName;
					UpdateButtonStates();
				break;

				case FlowStep.CheckingUserName:
					step = FlowStep.UserNameReady;
					if (!DeviceDetector.IsHybridPhoneOrTablet() && UserNameInput != null && !UserNameInput.IsActive())
					{
						UserNameInput.CentreAndActivate();
					}
				break;

				case FlowStep.ValidateUserName:
					if (StringUtil.A(userName) || !CheckUserName())	// Check username is valid and available
					{
						step = FlowStep.Idle;
						return;
					}
					userNameChecked = true;
					step = FlowStep.CheckingPassword;
					UpdateButtonStates();
				break;

				case FlowStep.CheckingPassword:
					step = FlowStep.PasswordReady;
					if (!DeviceDetector.IsHybridPhoneOrTablet() && PasswordInput != null && !PasswordInput.IsActive())
					{
						PasswordInput.CentreAndActivate();
					}
				break;

				// No check happens at this stage; it only moves focus to the confirmation input,
				// and both passwords are checked together at ValidateConfirmPassword.
				case FlowStep.ValidatePassword:
					step = FlowStep.ConfirmPasswordReady;
					if (!DeviceDetector.IsHybridPhoneOrTablet() && PasswordVerifyInput != null && !PasswordVerifyInput.IsActive())
					{
						PasswordVerifyInput.CentreAndActivate();
					}
				break;

				case FlowStep.ValidateConfirmPassword:
					if (StringUtil.A(password) || !CheckPasswords())	// Check passwords are valid and matching
					{
						step = FlowStep.Idle;
						return;
					}
					passwordChecked = true;
					step = FlowStep.SubmitPending;
					UpdateButtonStates();
				break;
			}
		}



		/// <summary>
		/// Returns true when a control was handled. When the country list is still open, the
		/// country branch is skipped and the remaining branches, including av() and aX(), are
		/// tried.
		/// </summary>
		public override bool OnCommand(Button sprite,Button.ButtonSnapshot i)
		{
			if (sprite == null)
			{
				return false;
			}
			else if (sprite == EmailInput)
			{
				OnEmailCommand(i);
			}
			else if (sprite == EmailChangeButton)
			{
				RequestEmailChange();
			}
			else if (sprite == UserNameInput)
			{
				OnUserNameCommand(i);
			}
			else if (sprite == UserNameChangeButton)
			{
				RequestUserNameChange();
			}
			else if (sprite == PasswordInput)
			{
				OnPasswordCommand(i);
			}
			else if (sprite == PasswordVerifyInput)
			{
				OnPasswordVerifyCommand(i);
			}
			else if (sprite == PasswordChangeButton)
			{
				RequestPasswordChange();
			}
			else if (sprite == CreateButton)
			{
				OnCreatePressed();
			}
			else if (sprite == CountryInput && !sprite.IsListOpen())
			{
				UpdateButtonStates();
			}
			else if (sprite == BackButton)
			{
				CloseScreen();
			}
			else if (sprite.av())
			{
				CloseScreen();
			}
			else if (sprite.aX())
			{
				CloseScreen();
			}
			else
			{
				return false;
			}

			return true;
		}

		/// <summary>
		/// An unchanged email in update mode passes with no server call. Otherwise the format is
		/// checked first and then the server is queried. A null result means a connection problem,
		/// with the message taken from err when it is present. False means the email is in use and
		/// shows the sign-in offer, and true means the email is accepted.
		/// </summary>
		bool CheckEmail(string p)
		{




			if (isUpdating && p == email)	return true;



			window.c(null,"Checking email...");
			if (!AccountProviders.ReadStoredFlag(p))
			{
				window.ap();
				window.A("The email entered is not valid.",2);
				return false;
			}

			bool? res = AccountService.CheckAccountByEmail(p,out string err);
			window.ap();
			if (res == null)
			{
				if (StringUtil.a(err))
				{
					window.c(AccountService.GetConnectionErrorMessage(err));
				}
				else
				{
					window.c("A problem occurred trying to connect to the server.");
				}
				return false;
			}

			if (res == false)
			{
				ShowEmailInUse();
				return false;
			}


			return true;
		}
		void ShowEmailInUse()
		{
			window.B("Email already in use","You may have registered already.\nDo you wish to sign-in instead?",OnEmailInUseResult);
		}
		/// <summary>
		/// Acts only on OK. It closes this screen first, which clears the fields, and then moves to
		/// the login screen only when window.J() returns the network sign-in id.
		/// </summary>
		void OnEmailInUseResult(WindowManager.DialogResult sta)
		{
			if (sta != WindowManager.DialogResult.OK_)	return;

			CloseScreen();
			if (window.J() == AccountScreens.NetworkSignInScreenId)
			{
				if (!AccountProviders.ReadStoredFlag(email))
				{
					Log2.LogStep("email was not valid.");
					email = null;
				}
				window.A(AccountScreens.LoginScreenId,email);
			}
		}




		/// <summary>
		/// A fresh holder is made for each request, and the dialog's limit of 100 matches the email
		/// input.
		/// </summary>
		void RequestEmailChange()
		{
			newEmail = new StringHolder();
			window.A(Button.ClickMode.All,false,false);
			window.A(null,"Enter your new email address:",newEmail,OnNewEmailEntered,100);
		}
		/// <summary>
		/// Cancel, an empty entry or the current email ends the request silently. The new address
		/// passes CheckEmail with a server query, because it differs from the stored one, before
		/// ChangeEmail is sent. The holder is cleared only on success.
		/// </summary>
		void OnNewEmailEntered(WindowManager.DialogResult kind)
		{
			if (kind != WindowManager.DialogResult.OK_)	return;

			if (newEmail == null)	return;
			if (StringUtil.A(newEmail.Value))	return;
			if (StringUtil.A(newEmail.Value,email))return;

			if (!CheckEmail(newEmail.Value))	return;	// Checks provided email


			if (!AccountService.ChangeEmail(window,userName,email,newEmail.Value))	return;	// Requests email update


			newEmail = null;
			window.C("An email has been sent to your new email address.\n\nFollow the instructions in the email to change your email address.\n\nIf you do not receive the email soon, check your Spam, Junk or Bulk mail folders.");
		}



		/// <summary>
		/// In update mode the user name is never checked here. A name shorter than 3 characters
		/// fails with no message after the stored-flags check.
		/// </summary>
		bool CheckUserName()
		{
			if (isUpdating)	return true;


			window.c(null,"Checking username...");
			if (!AccountProviders.ReadStoredFlags(userName,out bool tooLong,out bool tooShort))
			{
				window.ap();
				if (tooLong)
				{
					window.A("Username is too long.",2);
				}
				else if (tooShort)
				{
					window.A("Username is too short.",2);
				}
				else
				{
					window.A("Invalid username.",2);
				}
				return false;
			}
			if (userName.Length < 3)
			{
				window.ap();
				return false;
			}
			

			bool? res = AccountService.CheckAccountByName(userName,out string err);
			window.ap();
			if (res == null)
			{
				if (StringUtil.a(err))
				{
					window.c(AccountService.GetConnectionErrorMessage(err));
				}
				else
				{
					window.c("A problem occurred trying to connect to the server.");
				}
				return false;
			}

			if (res == false)
			{
				window.ap();
				window.A("That user name is already taken.",3);
				return false;
			}

			return true;
		}




		/// <summary>
		/// A mismatch is reported before the password rules are tested.
		/// </summary>
		bool CheckPasswords()
		{
			if (!StringUtil.A(password,passwordVerify))
			{
				window.ap();
				window.A("The passwords do not match.",2);
				return false;
			}

			if (!AccountProviders.ReadStoredFlagsWithMask(password,4,out bool tooLong))
			{
				window.ap();
				if (tooLong)
				{
					window.A("Password too short.",2);
				}
				else
				{
					window.A("Invalid password.",2);
				}
				return false;
			}

			return true;
		}

		/// <summary>
		/// This handler and the three like it ignore input in update mode and when the index is
		/// negative. A validation request is accepted only from Idle or from that field's Ready
		/// step; in any other step only the buttons refresh, so an earlier field cannot be
		/// rechecked mid-flow.
		/// </summary>
		private void OnEmailCommand(Button.ButtonSnapshot i)
		{
			if (isUpdating)	return;

			if (i.Index < 0)	return;
			switch (step)
			{
				case FlowStep.Idle:
				case FlowStep.EmailReady:
					step = FlowStep.ValidateEmail;
					break;
				default:
					UpdateButtonStates();
				break;
			}
		}
		private void OnUserNameCommand(Button.ButtonSnapshot i)
		{
			if (isUpdating)	return;

			if (i.Index < 0)	return;
			switch (step)
			{
				case FlowStep.Idle:
				case FlowStep.UserNameReady:
					step = FlowStep.ValidateUserName;
					break;
				default:
					UpdateButtonStates();
				break;
			}
		}
		/// <summary>
		/// The first press only shows the warning and returns. OK on that dialog opens the name
		/// input, and later presses skip the warning entirely.
		/// </summary>
		private void RequestUserNameChange()
		{
			if (!isUpdating)	return;
			
			if (!userNameWarningShown)
			{
				window.B(null,"You can only do this once.\n\nContinue?",OnUserNameWarningResult);
				userNameWarningShown = true;
				return;
			}
			OnUserNameWarningResult(WindowManager.DialogResult.OK_);
		}
		private void OnUserNameWarningResult(WindowManager.DialogResult kind)
		{
			if (kind != WindowManager.DialogResult.OK_)	return;
			

			newUserName = new StringHolder();
			window.A(Button.ClickMode.None,false,true);
			window.A(null,"Enter your desired user name:",newUserName,OnNewUserNameEntered,20);
		}
		/// <summary>
		/// The account check runs before the dialog result, so a missing account is logged even on
		/// cancel. A non-null string from ValidateUserName is the error text. Only after
		/// SubmitVerificationCode succeeds are the account data, the change notification, the input
		/// and the button updated.
		/// </summary>
		private void OnNewUserNameEntered(WindowManager.DialogResult kind)
		{
			if (!(this.GetNetworkAccount()?.IsUserSetup() == true))
			{
				Log2.LogNoteH(null);
				return;
			}

			if (kind != WindowManager.DialogResult.OK_)	return;

			
			if (newUserName == null)	return;
			if (StringUtil.A(newUserName.Value))	return;
			if (StringUtil.A(newUserName.Value,userName))return;

			string err = AccountService.ValidateUserName(newUserName.Value);
			if (err != null)
			{
				window.b("Username Not OK",err);
				return;
			}
			
			if (!AccountService.SubmitVerificationCode(window,userName,newUserName.Value))	return;

			this.GetNetworkAccount().GetAccountData().UserName	= newUserName.Value;
			accountChanged?.Invoke(true);

			userName = newUserName.Value;
			if (UserNameInput != null)
			{
				UserNameInput.SetText(userName, false);
			}
			if (UserNameChangeButton != null)
			{
				UserNameChangeButton.Deactivate();
			}
			newUserName = null;

			window.A();
			window.C("Your username has been updated.");
		}
		private void OnPasswordCommand(Button.ButtonSnapshot i)
		{
			if (isUpdating)	return;

			if (i.Index < 0)	return;
			switch (step)
			{
				case FlowStep.Idle:
				case FlowStep.PasswordReady:
					step = FlowStep.ValidatePassword;
					break;
				default:
					UpdateButtonStates();
				break;
			}
		}
		private void OnPasswordVerifyCommand(Button.ButtonSnapshot i)
		{
			if (isUpdating)	return;

			if (i.Index < 0)	return;
			switch (step)
			{
				case FlowStep.Idle:
				case FlowStep.ConfirmPasswordReady:
					step = FlowStep.ValidateConfirmPassword;
					break;
				default:
					UpdateButtonStates();
				break;
			}
		}
		/// <summary>
		/// The stored password text is discarded before the user confirms. On OK the change
		/// continues in a browser.
		/// </summary>
		private void RequestPasswordChange()
		{
			if (!isUpdating)	return;

			
			password = null;
			window.b(null, "You need to go online to change your password.\n\nContinue?",OnPasswordChangeResult);
		}
		private void OnPasswordChangeResult(WindowManager.DialogResult kind)
		{
			if (kind != WindowManager.DialogResult.OK_)	return;

			BrowserHelper.a(Display,window,null,"http://www.gamesite.example/network",BrowserHelper.BrowserMode.bVN,BrowserHelper.BrowserTarget.bVP);
		}
		/// <summary>
		/// In update mode only the country can change. In create mode each field must be filled and
		/// must pass its check unless that check is cached, in the order email, user name,
		/// password. The country comes from the selected list entry, or from the account's iI when
		/// no list or launch manager exists.
		/// </summary>
		private void OnCreatePressed()
		{
			// Update existing
			if (isUpdating)
			{
				UpdateCountry(false);
				return;
			}

			if (window.aN())	return;

			// Check all fields are filled in
			if (StringUtil.A(email))
			{
				window.c("Please enter an email.");
				return;
			}
			else if (!emailChecked)
			{
				if (!CheckEmail(email))	return;
				emailChecked = true;
			}

			if (StringUtil.A(userName))
			{
				window.c("Please enter a name.");
				return;
			}
			else if (!userNameChecked)
			{
				if (!CheckUserName())	return;
				userNameChecked = true;
			}

			if (StringUtil.A(password))
			{
				window.c("Please enter a password.");
				return;
			}
			else if (!passwordChecked)
			{
				if (!CheckPasswords())	return;
				passwordChecked = true;
			}


			string cou;
			if (CountryInput != null && launchManager != null)
			{
				cou		= CountryFlagDisplay.GetCountryCode(CountryInput.GetSelectedIndex2());
			}
			else
			{
				cou		= accountProvider.Invoke()?.iI;
			}

			bool uniErr = false;
			if (!AccountService.RegisterAccount(
				NetworkAccount.AccountType.Guest,
				userName,password,null,email,cou,null,
				out uniErr,
				window,
				true))
			{
				// uniErr leads to the email-in-use offer instead of the generic failure message.
				// The generic message is shown only when window.aN() is false.
				if (uniErr == true)
				{
					if (window.aN())
					{
						window.aS();
					}
					
					ShowEmailInUse();
					return;
				}
				else
				{
					if (!window.aN())
					{
						window.ap();
						window.A("Sorry","Could not complete registration.",2);
					}
					return;
				}
			}

			CompleteRegistration(WindowManager.DialogResult.OK_);
		}


		/// <summary>
		/// Returns false when there is no update mode or no account, or when the country is
		/// unchanged. With onlyCheckUpdate it reports a pending change without sending anything.
		/// Otherwise the account's country is set only after ResendVerificationEmail succeeds.
		/// </summary>
		private bool UpdateCountry(bool onlyCheckUpdate = false)
		{
			if (!isUpdating || this.GetNetworkAccount() == null)
			{
				Log2.LogNoteH(null);
				return false;
			}

			var udr = this.GetNetworkAccount().GetAccountData();	// Must exist if bClose
			

			string cou;
			if (CountryInput != null && launchManager != null)
			{
				cou		= CountryFlagDisplay.GetCountryCode(CountryInput.GetSelectedIndex2());
			}
			else
			{
				cou = udr.Details.ayM;
			}
			if (StringUtil.A(cou, udr.Details.ayM))	return false;


			if (onlyCheckUpdate)	return true;

			if (!AccountService.ResendVerificationEmail(window,userName,cou))	return false;

			accountProvider?.Invoke()?.b(cou);
			
			window.B(null,"Your country has been updated.");
			return true;

		}



		/// <summary>
		/// The player is set up through the launch manager's Display, using the hash of the
		/// password. Fields are cleared only when this succeeds, so after a failure the entered
		/// values remain.
		/// </summary>
		private void CompleteRegistration(WindowManager.DialogResult result = WindowManager.DialogResult.OK_)
		{
			FileSystem2 k = launchManager?.Display;
			if (k == null)
			{
				Log2.LogNoteR(null);
				return;
			}

			string cou;
			if (CountryInput != null && launchManager != null)
			{
				cou		= CountryFlagDisplay.GetCountryCode(CountryInput.GetSelectedIndex2());
			}
			else
			{
				cou		= accountProvider?.Invoke()?.iI;
			}

			if (!k.A(
				userName,presetName,NetworkAccount.AccountType.Guest,AccountProviders.BuildPasswordHash(password),null,email,cou,null,0,window
				))
			{
				window.b(null,"Your registration was successfull, but your player could not be setup for the game.");
			}
			else
			{
				ClearFields();
			}

		}


		/// <summary>
		/// The user select profile is cancelled before the fields are cleared and window.A() is
		/// called.
		/// </summary>
		void CloseScreen()
		{
			CancelProfile();

			ClearFields();

			window.A();
		}
		/// <summary>
		/// Also returns the form to create mode. The checked flags are not reset here; OnData
		/// clears them on the next entry.
		/// </summary>
		void ClearFields()
		{
			isUpdating = false;

			presetName = null;
			userName = null;
			newUserName = null;
			password = null;
			passwordVerify = null;
			email = null;
			newEmail = null;
		}



		/// <summary>
		/// These callbacks keep the fields in step with the inputs. A user name edit also clears
		/// passwordChecked, so the passwords are checked again afterwards.
		/// </summary>
		void OnEmailChanged(Button i)
		{
			email = i.GetText();
			emailChecked = false;
		}
		void OnUserNameChanged(Button i)
		{
			userName = i.GetText();
			userNameChecked = false;
			passwordChecked = false;
		}
		void OnPasswordChanged(Button i)
		{
			password = i.GetText();
			passwordChecked = false;
		}
		void OnPasswordVerifyChanged(Button i)
		{
			passwordVerify = i.GetText();
			passwordChecked = false;
		}

	}
}
