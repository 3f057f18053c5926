/*
 * Moves an account from a fixed-layout legacy binary file into the current account format.
 * ImportLegacyAccount checks both paths and has LoadLegacyRecord read the bytes, through the
 * encrypted store when one is given and otherwise straight from disk. LoadLegacyRecord parses them
 * with LegacyAccountRecord and its nested LegacyExtras block. The fields are then copied into
 * NetworkAccount.AccountData and saved under the new path and store. Any failure before saving
 * returns false without calling SaveAccountData.
 */
using System;

using System.Runtime.CompilerServices;

using Utilities;



namespace Account
{
	public static class LegacyAccountMigrator
	{

		/// <summary>
		/// The copy does not pair fields by name: SecondaryId goes to Password, IsLinked to
		/// IsVerified, IsPremium to IsSynced, IsBanned to IsLocked and IsLocked to SkipPrompt;
		/// IsEnabled, Salt, Checksum and the extras' Label, Flag, Mode and Token are not carried
		/// over.
		/// </summary>
		internal static bool ImportLegacyAccount(string oldPath, global::App.Core.EncryptedStore oldStore, string newPath, global::App.Core.EncryptedStore newStore)
		{
			if (global::Utilities.StringUtil.IsNullOrEmpty(oldPath) || global::Utilities.StringUtil.IsNullOrEmpty(newPath))
			{
				Log2.LogNoteD(null);
				return false;
			}

			LegacyAccountRecord record = LoadLegacyRecord(oldPath, oldStore);
			if (record == null)
			{
				return false;
			}

			NetworkAccount.AccountData data = new NetworkAccount.AccountData();
			data.Version = record.Version;
			data.UserName = record.Username;
			data.Password = record.SecondaryId;
			data.IsVerified = record.IsLinked;
			data.AccountKind = ToAccountType(record.AccountType);
			data.IsSynced = record.IsPremium;
			data.IsLocked = record.IsBanned;
			data.SkipPrompt = record.IsLocked;
			data.ExtraId = record.ExtraId;
			// Extras is created with every record and not replaced in this file, so Details is
			// filled for every loaded record.
			if (record.Extras != null)
			{
				data.Details = new NetworkAccount.AccountDetails();
				data.Details.IsSetup2 = record.Extras.HasExtras;
				data.Details.Email = record.Extras.ExtraName;
				data.Details.CountryCode = record.Extras.Tag;
				data.Details.ExpiryDate = record.Extras.Payload;
			}
			return NetworkAccount.SaveAccountData(data, newStore, newPath);
		}



		/// <summary>
		/// Returns null for an empty path, a missing file, an unread payload, a record that fails
		/// to parse, or one whose version is not LegacyVersion.
		/// </summary>
		private static LegacyAccountRecord LoadLegacyRecord(string path, global::App.Core.EncryptedStore store)
		{
			if (path == null || StringUtil.IsNullOrEmpty(path))
			{
				Log2.LogNoteD(null);
				return null;
			}

			if (!global::App.Core.FileStore.Exists(path, false))
			{
				return null;
			}

			byte[] data;
			if (store != null)
			{
				// 336 is the same value as LegacyAccountRecord.RecordLength.
				data = store.ReadPayloadFile(path, 336);

			}
			else
			{
				data = global::App.Core.FileStore.ReadAllBytes(path);
			}

			if (data == null)
			{
				return null;
			}

			LegacyAccountRecord record = new LegacyAccountRecord();
			// After a failed parse, Version holds whatever was read before the failure (0 if
			// nothing was), and that is what the log shows.
			if (!record.ReadRecord(data) || record.Version != LegacyVersion)
			{
				Log2.LogStep(string.Format("Old account file is not valid (V:{0}).", record.Version));
				return null;
			}

			// A non-empty LegacyExtraId takes precedence: it replaces ExtraId and is cleared, so
			// ImportLegacyAccount only reads ExtraId.
			if (StringUtil.IsNotEmpty(record.LegacyExtraId))
			{
				Log2.LogInfo("Updating old extra id: " + record.LegacyExtraId);
				record.ExtraId = record.LegacyExtraId;
				record.LegacyExtraId = null;
			}

			Log2.LogSuccess("Loaded old account file for user '" + record.Username + "'.");



			return record;
		}

		/// <summary>
		/// Legacy Unknown and any out-of-range value become None and legacy None becomes Guest;
		/// e.g. legacy Facebook (2) becomes Discord and legacy Apple (5) becomes Google, the
		/// members to which AccountProviders gives those display names.
		/// </summary>
		private static NetworkAccount.AccountType ToAccountType(LegacyAccountType legacyType)
		{
			switch (legacyType)
			{
				case LegacyAccountType.Unknown: return NetworkAccount.AccountType.None;
				case LegacyAccountType.None: return NetworkAccount.AccountType.Guest;
				case LegacyAccountType.Facebook: return NetworkAccount.AccountType.Discord;
				case LegacyAccountType.Google: return NetworkAccount.AccountType.Facebook;
				case LegacyAccountType.Steam: return NetworkAccount.AccountType.Steam;
				case LegacyAccountType.Apple: return NetworkAccount.AccountType.Google;
				default: return NetworkAccount.AccountType.None;
			}
		}

		private class LegacyAccountRecord
		{

			/// <summary>
			/// Reads fields strictly in file order, so this sequence is the file layout and must
			/// not be reordered; the string limits are the widths passed to ReadString, and the
			/// extras block is cut out by ExtrasLength and parsed separately. Any exception from
			/// the reader is logged and returns false.
			/// </summary>
			public bool ReadRecord(byte[] data)
			{
				global::App.Core.ByteArrays.BinaryRecordReader reader = new global::App.Core.ByteArrays.BinaryRecordReader(data);
				try
				{

					this.Version = reader.ReadInt();
					Username = reader.ReadString(MaxUserNameLength);
					SecondaryId = reader.ReadString(MaxSecondaryIdLength);
					LegacyExtraId = reader.ReadString(MaxLegacyExtraIdLength);
					IsLinked = reader.ReadBool();
					Extras.ReadExtras(reader.ReadBytes(LegacyExtras.ExtrasLength));
					IsEnabled = reader.ReadBool();
					AccountType = (LegacyAccountType)reader.ReadValue();
					IsPremium = reader.ReadBool();
					IsBanned = reader.ReadBool();
					IsLocked = reader.ReadBool();
					ExtraId = reader.ReadString(MaxExtraIdLength);
					Salt = reader.ReadBytes(10);
					Checksum = reader.ReadBytes(2);


					return reader.EndRead();
				}
				catch (Exception ex)
				{
					Log2.LogException(ex, null);
					return false;
				}
			}

			public int Version;
			public string Username;
			public string SecondaryId;
			public string LegacyExtraId;
			public LegacyExtras Extras = new LegacyExtras();
			public bool IsLinked;
			public bool IsEnabled;
			public LegacyAccountType AccountType;
			public bool IsPremium;
			public bool IsBanned;
			public bool IsLocked;
			public string ExtraId;
			public byte[] Salt;
			public byte[] Checksum;

			public const int RecordLength = 336;

		}

		private class LegacyExtras
		{

			/// <summary>
			/// Parses the extras bytes with a reader of their own, in the same strict field order.
			/// </summary>
			public bool ReadExtras(byte[] data)
			{
				global::App.Core.ByteArrays.BinaryRecordReader reader = new global::App.Core.ByteArrays.BinaryRecordReader(data);
				try
				{

					this.HasExtras = reader.ReadBool();
					this.ExtraName = reader.ReadString(MaxExtraNameLength);
					this.Tag = reader.ReadString(MaxTagLength);
					this.Label = reader.ReadString(5);
					this.Flag = reader.ReadSByte();
					this.Payload = reader.ReadDate();
					this.Mode = reader.ReadSByte();
					this.Token = reader.ReadBytes(56);
					return reader.EndRead();
				}
				catch (Exception ex)
				{
					Log2.LogException(ex, null);
					return false;
				}
			}

			public bool HasExtras;
			public string ExtraName;
			public string Tag;
			public string Label;
			public sbyte Flag;
			public global::App.Core.CalendarDate Payload;
			public sbyte Mode;
			public byte[] Token;

			public const int ExtrasLength = 173;

		}

		/// <summary>
		/// Values as stored in the file's account-type field, which ReadRecord reads with ReadValue
		/// and casts.
		/// </summary>
		private enum LegacyAccountType
		{
			Unknown = 0,
			None = 1,
			Facebook = 2,
			Google = 3,
			Steam = 4,
			Apple = 5
		}

        /// <summary>
        /// The only record version that LoadLegacyRecord accepts.
        /// </summary>
        private const int LegacyVersion = 100;
		private const int MaxExtraNameLength = 100;
		private const int MaxSecondaryIdLength = 49;
		private const int MaxExtraIdLength = 50;
		private const int MaxUserNameLength = 20;
		private const int MaxTagLength = 3;
		private const int MaxLegacyExtraIdLength = 22;
	}

}
