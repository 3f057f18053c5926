/*
 * Shows the user's contacts as a table with buttons on each row to send a recommendation email,
 * remove the contact and, when verification is shown, enter the code from that email to mark the
 * contact verified. Populate applies the RecommendData, starts loading contacts and builds the
 * table, and the load callback rebuilds it when loading finishes. Row handlers store the row index
 * in fields that the later dialog callbacks read back. After a verify or a remove, the list is
 * saved and Populate is rerun with null. Close releases a list the screen created itself and
 * reports to the close handler whether mail was sent.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;
using Utilities;
using Engine;
using App.Core;
using App.Widgets;
using App.Cameras;
using App.Boards;
using Microsoft.Xna.Framework.Content;
using App.Menus;

namespace Screens
{
	public class RecommendScreen : TableScreen
	{
		public class RecommendData
		{
			public string sender;
			public string alias;
			public bool verificationEnabled;
			public ContactList contacts;
			public bool showVerify;
			public int? verifiedTotal;
			public string recipient;
		}

		public delegate string SenderEmailGetter ();

		public delegate void CloseHandler (bool sent);

		private LaunchManager launchManager;
		private ScreenController2 controller;
		private SenderEmailGetter senderEmailGetter;
		private CloseHandler closeHandler;
		private EncryptedStore store;
		private ContactList contacts;
		/// <summary>
		/// True only when Populate had to create the list itself because neither the constructor
		/// nor the data supplied one; Close then drops it.
		/// </summary>
		private bool ownsContacts;
		private bool showVerify;
		private int? verifiedTotal;
		private string recipient;
		private Button[] recommendButtons;
		private Button[] verifyButtons;
		private Button[] removeButtons;
		/// <summary>
		/// Time of the last successful send; together with sentCount it throttles
		/// SendRecommendation.
		/// </summary>
		private DateTime? lastSent;
		private int sentCount;
		private StringHolder codeHolder;
		/// <summary>
		/// OnVerifyClicked and OnRemoveClicked save the row index here and in removeIndex, because
		/// the dialog callbacks receive only the dialog result and need it to find the contact.
		/// </summary>
		private int verifyIndex;
		private int removeIndex;

		public RecommendScreen (ScreenHost host, LaunchManager launchManager, ScreenController2 controller, SenderEmailGetter senderEmailGetter, ContactOptions.AppInfo appInfo, float scale, EncryptedStore store, ContactList contacts
			) : base (host)
		{
			this.launchManager = launchManager;
			this.controller = controller;
			this.senderEmailGetter = senderEmailGetter;
			this.contacts = contacts;
			this.store = store;

			RecommendationMailer.SetAppInfo (appInfo, scale);
		}

		public override void Populate (object data)
		{
			if (controller == null) {
				Log2.LogNoteR (null);
				window.GoBack ();
				return;
			}

			// Null data, as passed when the screen repopulates itself, keeps the earlier
			// showVerify, verifiedTotal and recipient; any exception while applying data is logged
			// and population continues.
			if (data != null) {
				try {
					var recommendData = data as RecommendData;

					RecommendationMailer.SetRecommendText (
						recommendData.sender, null,
						recommendData.verificationEnabled);

					// A list given at construction wins over one in the data; a different list in
					// the data is only logged.
					if (contacts == null && recommendData.contacts != null) {
						contacts = recommendData.contacts;
					} else if (contacts != null && recommendData.contacts != null
						&& recommendData.contacts != contacts) {
						Log2.LogStep ("Different contacts!");
					}

					showVerify = recommendData.showVerify;
					verifiedTotal = recommendData.verifiedTotal;
					recipient = recommendData.recipient;
				} catch (Exception e) {
					Log2.LogException (e, null);
				}
			}

			// Falls back to a fresh list backed by the store; ownsContacts marks it for release in
			// Close.
			if (contacts == null) {
				contacts = new ContactList (game, store);
				ownsContacts = true;
			}

			// The table is built right away from whatever the list holds now, and OnContactsLoaded
			// rebuilds it when loading completes.
			contacts.Load (true, true, true,
				OnContactsLoaded);

			frame?.BeginLayout ();

			BuildList ();
			UpdateVerifyStatus ();

			frame?.EndLayout (true, false);

			// The frame opens modally only when the launch manager reports a modal state; with no
			// launch manager it is non-modal.
			frame? .Open (launchManager != null
				? launchManager.State?.IsModal == true
				: false, 0.1, false, 1f, false);
		}

		private void OnContactsLoaded (bool loaded)
		{
			// A failed load leaves the table as first built, and a screen with no table is
			// skipped.
			if (!loaded) {
				return;
			}

			if (table == null) {
				return;
			}

			BuildList ();
			UpdateVerifyStatus ();
		}

		private void BuildList ()
		{
			if (table == null) {
				return;
			}

			table.Configure (
				true,
				false,
				true,
				true,
				2,
				false,
				0f);

			// Columns are 0 remove, 1 name, 2 recommend and, with verification, 3 verify; every
			// width set sums to 100, for example 5+68+15+12 or 8+70+22.
			if (contacts != null && contacts.Count() > 0) {
				table.ShowHeader (false);

				if (showVerify) {
					table.SetColumnCount (4);

					if (DeviceDetector.IsHybridPhoneActive () && game.IsPortrait ()) {
						table.SetColumnWidths (new int[] { 10, 50, 24, 16 });
					} else if (DeviceDetector.IsHybridPhoneActive () && game.IsLandscape ()) {
						table.SetColumnWidths (new int[] { 12, 55, 18, 15 });
					} else {
						table.SetColumnWidths (new int[] { 5, 68, 15, 12 });
					}

					table.SetColumnAligns (new TextRenderer.HorizontalAlign[] { TextRenderer.HorizontalAlign.Centre,
						TextRenderer.HorizontalAlign.None, TextRenderer.HorizontalAlign.Centre, TextRenderer.HorizontalAlign.Centre });
				} else {
					table.SetColumnCount (3);
					table.SetColumnWidths (new int[] { 8, 70, 22 });
					table.SetColumnAligns (new TextRenderer.HorizontalAlign[] { TextRenderer.HorizontalAlign.Centre, TextRenderer.HorizontalAlign.None, TextRenderer.HorizontalAlign.Centre });
				}

				table.SetAnchor (ChatSource.ButtonAnchor.Top);

				int numContacts = contacts.Count ();

				// Arrays are indexed by row, and each button passes its row as the index to its
				// handler, so handlers look contacts up by position.
				recommendButtons = new Button[numContacts];
				removeButtons = new Button[numContacts];

				if (showVerify) {
					verifyButtons = new Button[numContacts];
				} else {
					verifyButtons = null;
				}

				for (int i = 0; i < numContacts; i++) { 
					var namePersonString
						= contacts.GetContact (i).GetLabel (true);

					var nameSearchString2 = namePersonString;

					// Names are shortened only on a hybrid phone, to a limit of 20 in portrait and
					// 28 in landscape; other devices show the full label.
					if (StringUtil.HasText (nameSearchString2)) {
						if (DeviceDetector.IsHybridPhoneActive () && game.IsPortrait ()) {
							EnumNameHelper.Truncate (ref nameSearchString2, 20, true);
						} else if (DeviceDetector.IsHybridPhoneActive () && game.IsLandscape ()) {
							EnumNameHelper.Truncate (ref nameSearchString2, 28, true);
						}
					}

					// Button cells start as empty strings and are filled by SetCell below; four
					// texts are passed even in the three-column layout.
					table.AddRow (new string[] { "",
						nameSearchString2, "", "" },
						true);

					recommendButtons[i] = new Button (window,
						"Rec_" + i.ToString(),
						null, Button.ButtonKind.Word,
						"MWIN_TEXBUT_DEFAULT",
						Localization.Lookup ("Recommend_Recommend", "Recommend"
							, false)?.Text,
						0f, 0f, 1f, 1f);

					recommendButtons[i].SetActionHandler ((manager, snapshot, index, extra) =>
						{
							SendRecommendation (manager, snapshot, index, extra);
						}, i, -1, false);

					recommendButtons[i].SetNextButton (infoButton);

					removeButtons[i] = new Button (window,
						"Del_" + i.ToString(),
						null, Button.ButtonKind.Word,
						"MWIN_TEXBUT_DEFAULT",
						"-",
						0f, 0f, 1f, 1f);

					removeButtons[i].SetActionHandler ((manager, snapshot, index, extra) => {
						OnRemoveClicked (manager, snapshot, index, extra);
					}, i, -1, false);

					removeButtons[i].SetNextButton (infoButton);

					if (showVerify) {
						verifyButtons[i] = new Button (window,
							"Ver_" + i.ToString(),
							null, Button.ButtonKind.Word,
							"MWIN_TEXBUT_DEFAULT",
							Localization.Lookup ("Recommend_Verify",
							"Verify", false)?.Text,
							0f, 0f, 1f, 1f);

						verifyButtons[i].SetActionHandler ((manager, snapshot, index, extra) => {
							OnVerifyClicked (manager, snapshot, index, extra);
						}, i, -1, false);

						verifyButtons[i].SetNextButton (infoButton);
					}

					// The j loop picks a button and a column: j=0 puts recommend in column 2, j=1
					// puts remove in column 0 and j=2 puts verify in column 3. Without
					// verification buttonEnd is 2, so the null verifyButtons array is never read.
					var buttonEnd = 3;
					var buttonStart = 1;
					var newLeft = 2;
					var newLeft2 = 0;
					var left = 2;
					var left2 = 3;

					if (!showVerify) {
						buttonEnd = 2;
					}

					for (int j = 0; j < buttonEnd; j++) {
						var button = recommendButtons[i];
						var mainColumn = left;

						if (j == newLeft) {
							button = verifyButtons[i];
							mainColumn = left2;
						}

						if (j == buttonStart) {
							button = removeButtons[i];
							mainColumn = newLeft2;
						}

						button.SetScaleRange (0.5f, 0.7f);
						button.SetTextScale (0.7f);

						var tempVector2 = new Vector2 (5, 2);

						table.SetCell (i, mainColumn, button,
							tempVector2);

						// A verified contact's verify button becomes a plain highlighted
						// "Verified!" label with no texture or source.
						if (j == newLeft && contacts.GetContact (i).Verified) {
							button.SetCaption (Localization.Lookup ("Recommend_Verified",
								"Verified!", false));
							button.ClearTexture ();
							button.SetTextColour (ThemeColours.Highlight);
							button.ClearSource ();
						}
					}
				} //for
			} else {
				// With an empty or missing list, the table shows a single centred message row and
				// is disabled below.
				table.SetColumnCount (1);
				table.ShowHeader (false);
				table.SetAnchor (ChatSource.ButtonAnchor.Middle);

				table.AddRow (new[] { Localization.Lookup ("Recommend_NoContacts",
					"(no contacts)", false)?.Text }, true);

				recommendButtons = null;
				verifyButtons = null;
			}

			table.SetEnabled (contacts != null && contacts.Count() > 0);
			table.Refresh (false);
		}

		private void UpdateVerifyStatus ()
		{
			// contacts can be null here when Close dropped an owned list before loading finished.
			if (showVerify && contacts != null && contacts.Count() > 0) {
				// The info button, which explains the requirement, appears only when a recipient
				// was supplied.
				infoButton?.SetVisible (StringUtil.HasText (recipient));

				statusLabel?.Show ();

				var msg = Localization.Format
					("Recommend_NumVerified", contacts.VerifiedCount().ToString());

				// Uses built-in text when the localized format yields nothing.
				if (StringUtil.IsBlank (msg)) {
					msg = "Verfied contacts: " + contacts.VerifiedCount().ToString();
				}

				statusLabel?.SetText (msg);
			} else {
				infoButton?.Hide ();
				statusLabel?.Hide ();
			}
		}

		public override void Reset ()
		{
		}

		/// <summary>
		/// Returns false for any other button, including the row buttons, which act through the
		/// handlers set in BuildList.
		/// </summary>
		public override bool HandleClick (Button button, Button.ButtonSnapshot snapshot)
		{
			if (button.IsCloseButton ()) {
				Close ();

			} else if (button == contactsButton) {
				OpenContacts ();

			} else if (button == infoButton) {
				ShowRequirement ();

			} else {
				return false;
			}

			return true;
		}

		public void SetCloseHandler (CloseHandler handler)
		{
			closeHandler = handler;
		}

		private void OpenContacts ()
		{
			// Passes the current list to the controller in a screen request and commits it at
			// once.
			var s2 = new ScreenSession.ScreenRequest () {
								Contacts = contacts,
							};

			controller.SendAndCommit (s2, null);
		}

		public void SendRecommendation (WindowManager manager, Button.ButtonSnapshot snapshot, int index, int extra)
		{
			if (contacts == null) {
				Log2.LogNoteH (null);
				return;
			}

			// sentCount starts at 0 and grows only on success, so six sends go through before the
			// limit message. A send less than 10 seconds after the last success is refused.
			if (sentCount > 5) {
				window.ShowMessage ("You have sent the maximum number of recommendations.");
				return;
			}

			if (lastSent.HasValue) {
				if (DateTime.Now < lastSent.Value.AddSeconds (10)) {
					window.ShowMessage ("Please wait a bit before sending again.");
					return;
				}
			}

			window.ShowProgress (null, Localization.Lookup ("Common_PleaseWait",
				"Please wait...", false)?.Text);

			// The sender address is fetched at send time and is null when no getter was supplied.
			var senderEmail = senderEmailGetter?.Invoke ();

			var contact = contacts.GetContact (index);

			if (contact == null) {
				return;
			}

			var contactDisplayName = contact.DisplayName;

			if (!StringUtil.HasText (contact.Email)) {
				window.ShowMessage ("This contact has no email address.");
				return;
			}

			var recipientEmail = contact.Email;
			var contactFirstName = contact.FirstName;

			var verifyCode = (string) null;

			// A code is attached only when verification is shown and the contact is still
			// unverified.
			if (showVerify && !contact.Verified) {
				verifyCode = contact.GetVerifyCode();
			}

			if (!RecommendationMailer.SendRecommendation (senderEmail,
				null,
				recipientEmail,
				contactFirstName,
				contactDisplayName,
				verifyCode)) {

				// The mailer is reset after both failure and success, before any message is shown.
				RecommendationMailer.Reset ();

				window.ShowMessage ("A problem occurred during sending.");
				return;
			}

			RecommendationMailer.Reset ();

			string messageText = Localization.Lookup ("Recommend_SentOk", "Your recommendation was sent " +
				"successfully.", false)?.Text;

			if (StringUtil.HasText (verifyCode)) {
				messageText += "\n\n" +
					Localization.Lookup ("Recommend_SentCode",
					"A code to verify this contact was send with the " +
					"recommendation email.", false)?.Text;
			}

			window.ShowNotice (Localization.Lookup ("Upgrades_Thanks", "Thanks!", false)?.Text,
				messageText);

			// Only a successful send updates the throttle state.
			lastSent = DateTime.Now;
			sentCount++;
		}

		private void OnVerifyClicked (WindowManager manager, Button.ButtonSnapshot snapshot, int index, int extra)
		{
			if (contacts == null) {
				Log2.LogNoteH (null);
				return;
			}

			//show text field
			codeHolder = new StringHolder ();
			// OnCodeEntered reads this fresh holder and verifyIndex when the dialog closes.
			verifyIndex = index;

			window.SetClickMode (Button.ClickMode.Word, false, false);

			// Input is capped at 4 characters and filtered by IsValidCode.
			window.ShowTextInput (null,
				Localization.Lookup ("Recommend_EnterCode",
				"Enter the code in the email your friend received from " +
				"your recommendation", false)?.Text + ":",
				codeHolder,
				OnCodeEntered,
				4,
				IsValidCode);
		}

		private void OnCodeEntered (WindowManager.DialogResult result)
		{
			// A blank entry returns without a message, whatever the dialog result.
			if (StringUtil.IsBlank (codeHolder.Value)) {
				return;
			}

			var cntc = contacts.GetContact (verifyIndex);

			if (cntc == null) {
				return;
			}

			// On a match, the verified flag is saved and Populate(null) redraws the row as
			// verified.
			if (!StringUtil.Matches (codeHolder.Value, cntc.GetVerifyCode())) {
				window.ShowError (Localization.Lookup ("Common_Sorry", "Sorry", false),
					Localization.Lookup (
					"Recommend_BadCode", "The verification code is not " +
					"correct.", false));

				return;
			}

			cntc.Verified = true;

			contacts.Save ();

			Populate (null);

			window.ShowNotice (Localization.Lookup ("Recommend_" +
				"VerifiedOk", "Verification successful!", false));
		}

		private bool IsValidCode (string code)
		{
			// Accepts up to four characters, all ASCII digits: "0427" passes, "12a" and "12345"
			// fail, and an empty string passes here.
			if (code.Length > 4) {
				return false;
			}

			for (int i = 0; i < code.Length; i++) {
				if (code[i] < '0' || code[i] > '9') {
					return false;
				}
			}

			return true;
		}

		private void ShowRequirement ()
		{
			// verifiedTotal is nullable, so null prints as nothing and, because null never equals
			// 1, takes the plural. With 3 and recipient "X", this reads "You need to have 3
			// verified contacts to X."
			window.ShowMessage (
				"You need to have " +
				verifiedTotal.ToString() + " verified contact" +
				(verifiedTotal == 1 ? "" : "s") +
				" to " + recipient +
				"." +
				"\n\n" +
				"To verify a contact, first recommend the game to them by " +
				"clicking \"Reccommend\"." +
				"\n\n" +
				"Then click \"Verify\" and enter the verification code that " +
				"appears in the email your friend receives from " +
				"the recommendation.");
		}

		private void OnRemoveClicked (WindowManager manager, Button.ButtonSnapshot snapshot, int index, int extra)
		{
			// The index is held until the confirm dialog answers.
			removeIndex = index;
			window.ShowConfirm (null, "Do you want to remove this contact?", OnRemoveConfirmed);
		}

		private void OnRemoveConfirmed (WindowManager.DialogResult result)
		{
			// Any answer other than Yes leaves the list untouched.
			if (result != WindowManager.DialogResult.Yes) {
				return;
			}

			if (contacts == null) {
				Log2.LogNoteH (null);
				return;
			}

			var cntc = contacts.GetContact (removeIndex);

			if (cntc == null) {
				return;
			}

			// Removal shifts later contacts down by one, so Populate rebuilds the table to
			// renumber the row buttons.
			contacts.RemoveAt (removeIndex);
			contacts.Save ();

			Populate (null);
		}

		public void Close ()
		{
			// Only a list this screen created is dropped; a shared list stays for the next
			// Populate.
			if (ownsContacts) {
				contacts = null;
				ownsContacts = false;
			}

			window.GoBack ();

			// The handler runs once with the mailer's sent flag and is then cleared, so a later
			// close reports nothing unless SetCloseHandler is called again.
			if (closeHandler != null) {
				closeHandler (RecommendationMailer.WasSent ());
				closeHandler = null;
			}
		}
	}
}
