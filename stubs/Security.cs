// Stands in for Security of the macOS host bindings (Xamarin.Mac / .NET for macOS): the login
// keychain's generic passwords, as Utilities/KeychainStore.cs keeps a secret there (SecRecord,
// SecKeyChain.QueryAsData/Add/Update). The records are kept for real, in one file only the user
// may read: LocalApplicationData/Keychains/login.keychain, one record a line (kind, service,
// account and data, each Base64), so a stored value is there on the next start.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using Foundation;

namespace Security
{
	public enum SecKind
	{
		GenericPassword,
	}

	public enum SecStatusCode
	{
		Success = 0,
		DuplicateItem = -25299,
		ItemNotFound = -25300,
	}

	public class SecRecord
	{
		public SecRecord(SecKind secKind)
		{
			Kind = secKind;
		}

		internal SecKind Kind;

		public string Service;

		public string Account;

		public NSData ValueData;
	}

	public static class SecKeyChain
	{
		private static readonly object fileLock = new object();

		/// <summary>
		/// The data of the first record that matches the query, or null when none does.
		/// </summary>
		public static NSData QueryAsData(SecRecord query)
		{
			lock (fileLock)
			{
				SecRecord found = Find(Load(), query);
				return found?.ValueData;
			}
		}

		public static SecStatusCode Add(SecRecord record)
		{
			lock (fileLock)
			{
				List<SecRecord> records = Load();
				if (Find(records, record) != null)
				{
					return SecStatusCode.DuplicateItem;
				}
				records.Add(new SecRecord(record.Kind) { Service = record.Service, Account = record.Account, ValueData = record.ValueData });
				Save(records);
				return SecStatusCode.Success;
			}
		}

		/// <summary>
		/// Gives every record that matches the query the service, account and data set in attributes.
		/// </summary>
		public static SecStatusCode Update(SecRecord query, SecRecord attributesToUpdate)
		{
			lock (fileLock)
			{
				List<SecRecord> records = Load();
				bool any = false;
				foreach (SecRecord record in records)
				{
					if (!Matches(record, query))
					{
						continue;
					}
					record.Service = attributesToUpdate.Service ?? record.Service;
					record.Account = attributesToUpdate.Account ?? record.Account;
					record.ValueData = attributesToUpdate.ValueData ?? record.ValueData;
					any = true;
				}
				if (!any)
				{
					return SecStatusCode.ItemNotFound;
				}
				Save(records);
				return SecStatusCode.Success;
			}
		}

		/// <summary>
		/// Same kind, and the same service and account where the query names them.
		/// </summary>
		private static bool Matches(SecRecord record, SecRecord query)
		{
			return record.Kind == query.Kind
				&& (query.Service == null || query.Service == record.Service)
				&& (query.Account == null || query.Account == record.Account);
		}

		private static SecRecord Find(List<SecRecord> records, SecRecord query)
		{
			return records.Find(r => Matches(r, query));
		}

		private static string FilePath()
		{
			string dataFolder = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
			if (string.IsNullOrEmpty(dataFolder))
			{
				throw new IOException("No local data folder for the keychain.");
			}
			return Path.Combine(dataFolder, "Keychains", "login.keychain");
		}

		private static List<SecRecord> Load()
		{
			var records = new List<SecRecord>();
			string path = FilePath();
			if (!File.Exists(path))
			{
				return records;
			}
			foreach (string line in File.ReadAllLines(path))
			{
				string[] fields = line.Split('\t');
				if (fields.Length != 4 || !Enum.TryParse(fields[0], out SecKind kind))
				{
					continue;
				}
				records.Add(new SecRecord(kind)
				{
					Service = Encoding.UTF8.GetString(Convert.FromBase64String(fields[1])),
					Account = Encoding.UTF8.GetString(Convert.FromBase64String(fields[2])),
					ValueData = NSData.FromArray(Convert.FromBase64String(fields[3])),
				});
			}
			return records;
		}

		/// <summary>
		/// Writes a new file beside the old one and moves it over, so a failed write leaves the old records.
		/// </summary>
		private static void Save(List<SecRecord> records)
		{
			string path = FilePath();
			string folder = Path.GetDirectoryName(path);
			var text = new StringBuilder();
			foreach (SecRecord record in records)
			{
				text.Append(record.Kind).Append('\t')
					.Append(Convert.ToBase64String(Encoding.UTF8.GetBytes(record.Service ?? ""))).Append('\t')
					.Append(Convert.ToBase64String(Encoding.UTF8.GetBytes(record.Account ?? ""))).Append('\t')
					.Append(Convert.ToBase64String(record.ValueData?.ToArray() ?? Array.Empty<byte>())).Append('\n');
			}
			string temp = path + ".new";
			Directory.CreateDirectory(folder);
			File.WriteAllText(temp, "");
			if (!OperatingSystem.IsWindows())
			{
				// Only the user may read the records; the mode is set before they are written.
				File.SetUnixFileMode(temp, UnixFileMode.UserRead | UnixFileMode.UserWrite);
			}
			File.WriteAllText(temp, text.ToString());
			File.Move(temp, path, true);
		}
	}
}
