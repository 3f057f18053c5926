using System;
using System.Collections.Generic;
using System.IO;
using App.Core;
using Utilities;

namespace App.Cameras
{
	/// <summary>
	/// The e-mail contacts a player recommends the game to, kept in an encrypted file.
	/// </summary>
	public class ContactList
	{
		public const string FileName = "Contacts.dat";

		public class Contact
		{
			public string FirstName;
			public string LastName;
			public string Email;
			public bool Verified;
			public string VerifyCode;

			public string DisplayName
			{
				get { return StringUtil.HasText(LastName) ? FirstName + " " + LastName : FirstName; }
			}

			/// <summary>
			/// The code sent with the first mail; made once and kept with the contact.
			/// </summary>
			public string GetVerifyCode()
			{
				if (StringUtil.IsEmpty(VerifyCode))
				{
					VerifyCode = new Random().Next(1000, 10000).ToString();
				}
				return VerifyCode;
			}

			public string GetLabel(bool withEmail)
			{
				return withEmail && StringUtil.HasText(Email) ? DisplayName + " <" + Email + ">" : DisplayName;
			}
		}

		private readonly DisplayProfile profile;
		private readonly EncryptedStore store;
		private List<Contact> contacts = new List<Contact>();

		public ContactList(DisplayProfile profile, EncryptedStore store)
		{
			this.profile = profile;
			this.store = store;
		}

		public string GetPath()
		{
			return profile?.A("Users", FileName, true);
		}

		/// <summary>
		/// Reads the contacts; the handler is told whether they were read.
		/// </summary>
		public bool Load(bool replace, bool log, bool notify, Action<bool> loaded)
		{
			bool ok = false;
			string path = GetPath();
			byte[] data = store != null && path != null ? FileStore.LoadBytes(path) : null;
			if (data != null)
			{
				List<Contact> read = store.DeserializeJson<List<Contact>>(data, out ok);
				if (ok && read != null && (replace || contacts.Count == 0))
				{
					contacts = read;
				}
			}
			else if (log)
			{
				Log2.LogStep("No contacts.");
			}
			if (notify)
			{
				loaded?.Invoke(ok);
			}
			return ok;
		}

		public bool Save()
		{
			return store != null && GetPath() != null && store.SaveJsonFile(GetPath(), contacts);
		}

		public int Count()
		{
			return contacts.Count;
		}

		public int VerifiedCount()
		{
			return contacts.FindAll(c => c.Verified).Count;
		}

		public Contact GetContact(int index)
		{
			return index >= 0 && index < contacts.Count ? contacts[index] : null;
		}

		public void Add(Contact contact)
		{
			contacts.Add(contact);
		}

		public void RemoveAt(int index)
		{
			if (index >= 0 && index < contacts.Count)
			{
				contacts.RemoveAt(index);
			}
		}
	}
}
