using App.Boards;
using App.Core;
using App.Menus;
using App.Widgets;
using Utilities;

namespace App.Cameras
{
	/// <summary>
	/// The new-contact screen (CONL): the request names the contact list; OK adds the entered
	/// contact to it, saves it, and tells the caller.
	/// </summary>
	public class ScreenSession : ContactsNewScreen
	{
		public class ScreenRequest
		{
			public ContactList Contacts;
		}

		public delegate void ScreenCallback(bool added);

		private readonly ContactList defaultContacts;
		private ScreenRequest request;
		private ScreenCallback callback;

		public ScreenSession(ScreenHost host, LaunchManager launcher, ContactList contacts, EncryptedStore store) : base(host)
		{
			defaultContacts = contacts ?? new ContactList(host?.GetWindow()?.B(), store);
		}

		/// <summary>
		/// Keeps the handler told when the screen closes.
		/// </summary>
		public void InitAppState(ScreenCallback callback)
		{
			this.callback = callback;
		}

		/// <summary>
		/// Clears the fields for a new entry.
		/// </summary>
		public void ShowUpdate()
		{
			FirstNameField?.SetText("");
			LastNameField?.SetText("");
			EmailField?.SetText("");
		}

		public override void OnData(object e)
		{
			request = e as ScreenRequest;
			base.OnData(e);
		}

		public override bool OnCommand(Button e, Button.ButtonSnapshot f)
		{
			if (e != null && e == PasteEmailButton)
			{
				if (Clipboard.HasText())
				{
					EmailField?.SetText(Clipboard.GetText(-1));
				}
				return true;
			}
			if (e != null && e == OkButton)
			{
				string first = FirstNameField?.GetText()?.Trim();
				string email = EmailField?.GetText()?.Trim();
				if (StringUtil.IsEmpty(first) || !Validation.IsValidEmail(email))
				{
					RequiredLabel?.Show();
					return true;
				}
				ContactList contacts = request?.Contacts ?? defaultContacts;
				contacts.Add(new ContactList.Contact { FirstName = first, LastName = LastNameField?.GetText()?.Trim(), Email = email });
				contacts.Save();
				Close(true);
				return true;
			}
			if (e != null && e.IsCloseButton())
			{
				Close(false);
				return true;
			}
			return base.OnCommand(e, f);
		}

		private void Close(bool added)
		{
			ScreenCallback done = callback;
			callback = null;
			screen?.Back();
			done?.Invoke(added);
		}
	}
}
