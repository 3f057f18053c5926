/*
 * Keeps data encrypted under a 16-byte password key. Encrypt puts a fresh random 16-byte salt in
 * front of the output, and ProcessStream XORs the data with AES-encrypted, counting copies of that
 * salt. Decrypt splits the salt off again and runs the same transform, so both directions share
 * one code path. Every higher-level helper (strings, base64, structs, protobuf objects, JSON,
 * deflated JSON, files) builds its result through Encrypt or Decrypt and returns null, false or
 * default on any failure instead of throwing. A password must be set, through the constructor or
 * SetPassword, before any instance method can produce data; the static Blowfish helpers and
 * ToCompressedJson/DecompressObject need no instance or password.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using System.Collections.Generic;

using Newtonsoft.Json;

using Simias.Encryption;
using Utilities;

namespace App.Core
{
	/// <summary>
	/// Instance state is only the key buffer and its ready flag, so one instance can serve many
	/// calls as long as SetPassword is not called at the same time.
	/// </summary>
	public class EncryptedStore
	{
		#region Public Members

		/// <summary>
		/// Length of the salt prefix on every encrypted buffer; reads of a known payload size add
		/// it, e.g. a 40-byte payload occupies 56 bytes.
		/// </summary>
		public const int KeyLength = BLOCK_SIZE;

		#endregion
		#region Private Members

		private const int PASSWORD_LENGTH = BLOCK_SIZE;
		/// <summary>
		/// Sixteen bytes is the AES block size that ProcessStream demands of the salt, and it also
		/// fixes the key length, so the key is always AES-128.
		/// </summary>
		private const int BLOCK_SIZE = 16;
		private bool password_initialized = false;
		/// <summary>
		/// Holds the password characters as bytes, zero-filled past the password's length, and is
		/// passed straight to AES as the key.
		/// </summary>
		private byte[] password = new byte[PASSWORD_LENGTH];

		#endregion
		#region Constructor

		public EncryptedStore(string _password, bool _obfuscate)
		{
			// Each ASCII byte is lowered by 2 before use, e.g. the input "ce" (99, 101) becomes
			// "ac" (97, 99).
			if (_obfuscate)
			{
				var password_bytes = Encoding.ASCII.GetBytes(_password);
				for (int i = 0; i < password_bytes.Length; i++)
				{
					password_bytes[i] = (byte)(password_bytes[i] - 2);
				}
				var deobfuscated_password = Encoding.ASCII.GetString(password_bytes);
				// The constructor discards SetPassword's result, so an invalid password still
				// yields an instance; IsReady is the way to tell.
				SetPassword(deobfuscated_password);
			}
			else
			{
				SetPassword(_password);
			}
		}

		#endregion
		#region Initialize Password

		/// <summary>
		/// Whether the password has been set.
		/// </summary>
		/// <returns>True if the password has been set.</returns>
		public bool IsReady()
		{
			// Stays false until some SetPassword call succeeds; a later failed call does not clear
			// it.
			return password_initialized;
		}

		/// <summary>
		/// Sets the password to be used for subsequent encryption/decryption.
		/// Security of cipher is dependent on secrecy of password.
		/// The longer and more irregular the password, the more secure the cipher.
		/// </summary>
		/// <param name="_password">Password, 16 characters or less.</param>
		/// <returns>True if the password has been successfully initialized.</returns>
		public bool SetPassword(string _password)
		{
			// Check password.
			if (_password == null || StringUtil.IsEmpty(_password) || _password.Length > PASSWORD_LENGTH)
			{
				// Rejecting here returns before any byte is touched, so an earlier valid password
				// and its ready flag stay in effect.
				Log2.LogStep("Invalid password");
				return false;
			}
			// Reset password.
			for (int i = 0; i < PASSWORD_LENGTH; ++i)
			{
				// Clearing first is needed because a shorter new password would otherwise keep the
				// tail of the old one, e.g. "abcdef" then "xy" would leave 'c' to 'f' in slots 2
				// to 5.
				password[i] = 0;
			}
			// Copy password.
			for (int i = 0; i < _password.Length; ++i)
			{
				// Convert.ToByte on a char above 255 throws OverflowException, which is not caught
				// here; ASCII characters map to their codes, e.g. "abc" gives 97, 98, 99 followed
				// by 13 zeros.
				password[i] = Convert.ToByte(_password[i]);
			}
			// Mark as initialized.
			password_initialized = true;
			return true;
		}

		#endregion
		#region Encrypt Bytes

		/// <summary>
		/// Encrypts the given data.
		/// </summary>
		/// <param name="_data">The data to encrypt.</param>
		/// <returns>Encrypted data or null. The first 16 bytes is a salt, the rest is the encrypted data.</returns>
		public byte[] Encrypt(byte[] _data)
		{
			// Ensure that password has been set.
			if (!password_initialized)
			{
				// Not-ready, null and empty input each log and return null before any randomness
				// or allocation happens.
				Log2.LogNoteR(null);
				return null;
			}
			// Verify data.
			if (_data == null)
			{
				Log2.LogNoteD(null);
				return null;
			}
			if (_data.Length == 0)
			{
				Log2.LogNoteK(null);
				return null;
			}
			try
			{
				// Generate random salt.
				byte[] salt = new byte[KeyLength];
				// A new random salt per call means encrypting the same data twice gives different
				// bytes each time.
				using (var rng = RandomNumberGenerator.Create())
				{
					rng.GetBytes(salt);
				}
				// Encrypt.
				byte[] encrypted = _EncryptBytes(_data, salt);
				// Copy the salt and the encrypted data to a destination array.
				byte[] destination = new byte[KeyLength + encrypted.Length];
				// Output layout is salt then ciphertext of equal length to the input, since the
				// XOR transform adds no padding: 5 input bytes give 21 output bytes.
				Buffer.BlockCopy(salt, 0, destination, 0, salt.Length);
				Buffer.BlockCopy(encrypted, 0, destination, KeyLength, encrypted.Length);
				// success.
				return destination;
			}
			catch (Exception e)
			{
				// Any exception from the transform, such as the salt-size check in ProcessStream,
				// is logged and turned into a null result.
				Log2.LogException(e, null);
				return null;
			}
		}

		#endregion
		#region Decrypt Bytes

		/// <summary>
		/// Decrypts the given data with the preset password.
		/// </summary>
		/// <param name="_data">The data to decrypt. Format for the data is: 16 bytes salt + encrypted data.</param>
		/// <returns>Decrypted data or null.</returns>
		public byte[] Decrypt(byte[] _data)
		{
			// Ensure that password has been set.
			if (!password_initialized)
			{
				Log2.LogNoteR(null);
				return null;
			}
			// Verify data.
			if (_data == null)
			{
				Log2.LogNoteD(null);
				return null;
			}
			if (_data.Length == 0)
			{
				Log2.LogNoteK(null);
				return null;
			}
			try
			{
				// Get the salt from the first KeyLength bytes.
				byte[] salt = new byte[KeyLength];
				// Input shorter than 16 bytes makes the next array size negative, which throws and
				// ends in the catch below as null.
				Buffer.BlockCopy(_data, 0, salt, 0, salt.Length);
				// Get the encrypted data from the rest.
				byte[] encrypted = new byte[_data.Length - KeyLength];
				// Input of exactly 16 bytes leaves an empty ciphertext, so the result is an empty
				// array rather than null.
				Buffer.BlockCopy(_data, KeyLength, encrypted, 0, encrypted.Length);
				// Decrypt.
				return _DecryptBytes(encrypted, salt);
			}
			catch (Exception e)
			{
				Log2.LogException(e, null);
				return null;
			}
		}

		#endregion
		#region Encrypt Strings

		/// <summary>
		/// Encrypts the given string.
		/// </summary>
		/// <param name="_string">The string to encrypt.</param>
		/// <returns>Encrypted data or null.</returns>
		public byte[] EncryptString(string _string)
		{
			// Text is turned into UTF-8 bytes by DataHelpers, so the result has the same
			// salt-plus-data layout as Encrypt.
			return Encrypt(DataHelpers.StringToUtf8Bytes(_string, true));
		}

		/// <summary>
		/// Decrypts the given data and returns it as a string.
		/// </summary>
		/// <param name="_data">The data to decrypt.</param>
		/// <returns>Decrypted string or null.</returns>
		public string DecryptToString(byte[] _data)
		{
			var decrypted = Decrypt(_data);
			if (decrypted == null)
			{
				return null;
			}
			// A null from Decrypt is returned as null here without calling the UTF-8 conversion.
			return DataHelpers.Utf8BytesToString(decrypted, true);
		}

		/// <summary>
		/// Encrypts the given string with the preset password
		/// and then encodes the resulting data to a base 64 string.
		/// </summary>
		/// <param name="_string">The string to encrypt.</param>
		/// <param name="_encode">Set to true to make the base 64 string URL-safe.</param>
		/// <returns>Encrypted and encoded string or null.</returns>
		public string EncryptToBase64(string _string, bool _encode)
		{
			// Encrypt.
			byte[] encrypted = Encrypt(DataHelpers.StringToUtf8Bytes(_string, true));
			if (encrypted == null)
			{
				return null;
			}
			// Convert to base 64 string.
			var base64 = Convert.ToBase64String(encrypted);
			if (base64 == null)
			{
				Log2.LogStep("Could not convert data to base64.");
				return null;
			}
			if (!_encode)
			{
				return base64;
			}
			// Only the base64 text is made URL-safe; DecryptFromBase64 must be called with its
			// flag set to undo this.
			return PayloadCodec.MakeUrlSafe(base64);
		}

		#endregion
		#region Decrypt Strings

		/// <summary>
		/// Decrypts the given data with the preset password and then encodes the resulting data to a UTF8 string.
		/// </summary>
		/// <param name="_string">The encoded string to decrypt (base64).</param>
		/// <param name="_decode">True to convert from the URL-safe form first.</param>
		/// <returns>The resulting string or null.</returns>
		public string DecryptFromBase64(string _string, bool _decode)
		{
			try
			{
				string base64;
				if (_decode)
				{
					// The flag must match the one given to EncryptToBase64, or the base64 decode
					// below can fail.
					base64 = PayloadCodec.FromUrlSafe(_string);
				}
				else
				{
					base64 = _string;
				}
				// Invalid base64 throws FormatException, which the catch turns into null.
				var data = Convert.FromBase64String(base64);
				if (data == null || data.Length == 0)
				{
					Log2.LogStep("Could not decode data.");
					return null;
				}
				return DataHelpers.Utf8BytesToString(Decrypt(data), true);
			}
			catch (Exception e)
			{
				Log2.LogException(e, null);
				return null;
			}
		}

		#endregion
		#region Encrypt Bytes

		/// <summary>
		/// Encrypts the given data using the preset password.
		/// </summary>
		/// <param name="_data">The data to encrypt.</param>
		/// <param name="_salt">The salt (size must match block size).</param>
		/// <returns>The encrypted data.</returns>
		private byte[] _EncryptBytes(byte[] _data, byte[] _salt)
		{
			using (var data = new MemoryStream(_data))
			using (MemoryStream encrypted_data_stream = new MemoryStream())
			{
				// Because the transform XORs with a keystream, encrypting and decrypting are the
				// same operation given the same key, salt and counting direction.
				ProcessStream(password, _salt, data, encrypted_data_stream, true);
				encrypted_data_stream.Flush();
				return encrypted_data_stream.ToArray();
			}
		}

		#endregion
		#region Decrypt Bytes

		/// <summary>
		/// Decrypts the given data using the preset password.
		/// </summary>
		/// <param name="_data">The data to decrypt.</param>
		/// <param name="_salt">The salt (size must match block size).</param>
		/// <returns>The decrypted data.</returns>
		private byte[] _DecryptBytes(byte[] _data, byte[] _salt)
		{
			using (var data = new MemoryStream(_data))
			using (MemoryStream decrypted_data_stream = new MemoryStream())
			{
				// The counting direction must equal the one in _EncryptBytes (both true); a
				// different direction would give another keystream after the first 16 bytes.
				ProcessStream(password, _salt, data, decrypted_data_stream, true);
				decrypted_data_stream.Flush();
				return decrypted_data_stream.ToArray();
			}
		}

		#endregion
		#region Save Encrypted File

		/// <summary>
		/// Encrypts the given data using the preset password and writes it to the file.
		/// </summary>
		/// <param name="_file">The file to write to.</param>
		/// <param name="_data">The data to encrypt.</param>
		/// <returns>True if successful.</returns>
		public bool WriteEncrypted(FileStore _file, byte[] _data)
		{
			// Null file or null/empty data is refused before encrypting, so no random salt is
			// drawn for bad input.
			if (_file == null)
			{
				Log2.LogNoteD(null);
				return false;
			}
			if (_data == null || _data.Length == 0)
			{
				Log2.LogNoteD(null);
				return false;
			}
			// Encrypt.
			var encrypted = Encrypt(_data);
			if (encrypted == null)
			{
				return false;
			}
			// Write to file.
			if (!_file.Write(encrypted, 0, null))
			{
				return false;
			}
			return true;
		}

		/// <summary>
		/// Encrypts the given data using the preset password and saves it to file.
		/// </summary>
		/// <returns>True if successful.</returns>
		public bool WriteEncryptedFile(string _path, byte[] _data)
		{
			if (StringUtil.IsEmpty(_path))
			{
				Log2.LogNoteD(null);
				return false;
			}
			if (_data == null || _data.Length == 0)
			{
				Log2.LogNoteD(null);
				return false;
			}
			// Encrypt.
			var encrypted = Encrypt(_data);
			if (encrypted == null)
			{
				return false;
			}
			// The whole salt-plus-ciphertext buffer is written as the file's content.
			if (!FileStore.WriteAllBytes(_path, encrypted, false))
			{
				return false;
			}
			return true;
		}

		/// <summary>
		/// Saves a struct type to file in an encrypted format.
		/// </summary>
		/// <typeparam name="T">Must be a struct.</typeparam>
		/// <returns>True if successful.</returns>
		public bool SaveStruct<T>(string _path, T _struct) where T : struct
		{
			if (StringUtil.IsEmpty(_path))
			{
				Log2.LogNoteD(null);
				return false;
			}
			// Create file.
			FileStore file = new FileStore();
			// The file is created before anything is encrypted, so each later failure disposes it
			// and deletes the path so that no partial file remains.
			if (!file.Create(_path, false))
			{
				return false;
			}
			byte[] buffer = DataHelpers.StructToBytes(_struct);
			if (buffer == null)
			{
				file.Dispose();
				FileStore.DeletePath(_path, true);
				return false;
			}
			byte[] encrypted = Encrypt(buffer);
			if (encrypted == null)
			{
				file.Dispose();
				FileStore.DeletePath(_path, true);
				return false;
			}
			if (!file.Write(encrypted, 0, null))
			{
				file.Dispose();
				FileStore.DeletePath(_path, true);
				return false;
			}
			// Success.
			file.Dispose();
			return true;
		}

		/// <summary>
		/// Encrypt the given struct and write it to the file.
		/// </summary>
		/// <typeparam name="T">Must be a struct.</typeparam>
		/// <returns>True if successful.</returns>
		public bool WriteStruct<T>(FileStore _file, T _struct) where T : struct
		{
			if (_file == null)
			{
				Log2.LogNoteD(null);
				return false;
			}
			// The written record is the struct size plus 16 salt bytes, the same count that
			// ReadStruct reads back.
			byte[] buffer = DataHelpers.StructToBytes(_struct);
			if (buffer == null)
			{
				return false;
			}
			byte[] encrypted = Encrypt(buffer);
			if (encrypted == null)
			{
				return false;
			}
			if (!_file.Write(encrypted, 0, null))
			{
				return false;
			}
			return true;
		}

		/// <summary>
		/// Serialize, encrypt and return data for the given object.
		/// </summary>
		/// <returns>Encrypted data or null.</returns>
		public byte[] EncryptObject<T>(T _obj) where T : new()
		{
			if (_obj == null)
			{
				Log2.LogNoteD(null);
				return null;
			}
			// Serialization comes before encryption; a null from either step ends the method with
			// null.
			var serialized = DataHelpers.SerializeProto(_obj, true);
			if (serialized == null)
			{
				return null;
			}
			var encrypted = Encrypt(serialized);
			if (encrypted == null)
			{
				return null;
			}
			return encrypted;
		}

		/// <summary>
		/// Decrypt and deserialize the given data.
		/// </summary>
		/// <returns>The object or the default value.</returns>
		public T DecryptObject<T>(byte[] _data, out bool _ok) where T : new()
		{
			// The out flag starts false and only DataHelpers.TryDeserializeProto can set it, so
			// every early return reports failure.
			_ok = false;
			if (_data == null)
			{
				Log2.LogNoteD(null);
				return default(T);
			}
			var decrypted = Decrypt(_data);
			if (decrypted == null)
			{
				return default(T);
			}
			return DataHelpers.TryDeserializeProto<T>(decrypted, out _ok, true);
		}

		/// <summary>
		/// Serializes and encrypts the given object and saves it to file.
		/// </summary>
		/// <returns>True if successful.</returns>
		public bool SaveObjectFile<T>(string _path, T _obj) where T : new()
		{
			if (StringUtil.IsEmpty(_path))
			{
				Log2.LogNoteD(null);
				return false;
			}
			// Encrypting before creating the file means a serialize or encrypt failure leaves no
			// file at all.
			var encrypted = EncryptObject<T>(_obj);
			if (encrypted == null)
			{
				return false;
			}
			FileStore file = new FileStore();
			if (!file.Create(_path, false))
			{
				return false;
			}
			if (!file.Write(encrypted, 0, null))
			{
				file.Dispose();
				return false;
			}
			file.Dispose();
			return true;
		}

		public bool SaveObjectFileNamed<T>(string _name, string _path, T _obj) where T : new()
		{
			if (StringUtil.IsEmpty(_path))
			{
				Log2.LogNoteD(null);
				return false;
			}
			// Forwards to SaveObjectFile after the same path check.
			return SaveObjectFile<T>(_path, _obj);
		}

		/// <summary>
		/// Serializes and encrypts the given object and writes it to the file.
		/// </summary>
		/// <returns>True if successful.</returns>
		public bool WriteObject<T>(FileStore _file, T _obj) where T : new()
		{
			if (_file == null)
			{
				Log2.LogNoteD(null);
				return false;
			}
			if (_obj == null)
			{
				Log2.LogNoteD(null);
				return false;
			}
			// Same serialize-then-encrypt steps as EncryptObject, but writes into an already open
			// FileStore.
			var data = DataHelpers.SerializeProto(_obj, true);
			if (data == null)
			{
				return false;
			}
			var encrypted = Encrypt(data);
			if (encrypted == null)
			{
				return false;
			}
			if (!_file.Write(encrypted, 0, null))
			{
				return false;
			}
			return true;
		}

		#endregion
		#region Load Encrypted File

		/// <summary>
		/// Reads and decrypts data from the file (first KeyLength bytes is the salt).
		/// </summary>
		/// <returns>Decrypted data or null.</returns>
		public byte[] ReadPayload(FileStore _file, int _length)
		{
			// Validate parameters.
			if (_file == null)
			{
				Log2.LogNoteD(null);
				return null;
			}
			if (_length <= 0)
			{
				Log2.LogNoteD(null);
				return null;
			}
			// Read data from file.
			var data = _file.ReadAllBytes(_length + KeyLength);
			if (data == null)
			{
				return null;
			}
			// Decrypt.
			return Decrypt(data);
		}

		/// <summary>
		/// Reads and decrypts data from the file at the path (first KeyLength bytes is the salt).
		/// </summary>
		/// <returns>Decrypted data or null.</returns>
		public byte[] ReadPayloadFile(string _path, int _length)
		{
			// Validate parameters.
			if (StringUtil.IsEmpty(_path))
			{
				Log2.LogNoteD(null);
				return null;
			}
			FileStore file = new FileStore();
			if (!file.Open(_path, true))
			{
				return null;
			}
			// Read from file.
			var data = file.ReadAllBytes(_length + KeyLength);
			if (data == null)
			{
				file.Dispose();
				return null;
			}
			file.Dispose();
			// Decrypt and return.
			return Decrypt(data);
		}

		/// <summary>
		/// Loads and decrypts the whole file at the path (first KeyLength bytes is the salt).
		/// </summary>
		/// <returns>Decrypted data or null.</returns>
		public byte[] ReadFileDecrypted(string _name, string _path)
		{
			// Validate parameters.
			if (StringUtil.IsEmpty(_path))
			{
				Log2.LogNoteD(null);
				return null;
			}
			// The whole file is read, so its first 16 bytes must be the salt written by Encrypt.
			var data = FileStore.LoadBytes(_path);
			if (data == null)
			{
				return null;
			}
			return Decrypt(data);
		}

		/// <summary>
		/// Reads and decrypts a struct from the file.
		/// </summary>
		/// <typeparam name="T">Must be a struct.</typeparam>
		/// <returns>True if successful.</returns>
		public bool ReadStruct<T>(FileStore _file, ref T _struct) where T : struct
		{
			if (_file == null)
			{
				Log2.LogNoteD(null);
				return false;
			}
			// The byte count comes from the struct type's size, so the file must hold exactly one
			// record laid out as WriteStruct wrote it.
			int? bufferSize = DataHelpers.TryGetStructSize(_struct);
			if (!bufferSize.HasValue)
			{
				return false;
			}
			var data = _file.ReadAllBytes(bufferSize.Value + KeyLength);
			if (data == null)
			{
				return false;
			}
			var decrypted = Decrypt(data);
			if (decrypted == null)
			{
				return false;
			}
			if (!DataHelpers.FillStructFromBytes(decrypted, ref _struct, 0))
			{
				return false;
			}
			return true;
		}

		/// <summary>
		/// Decrypts the given struct.
		/// </summary>
		/// <typeparam name="T">Must be a struct.</typeparam>
		/// <returns>The struct or null.</returns>
		public async Task<T?> ReadStructAsync<T>(FileStore _file, int? _length) where T : struct
		{
			if (_file == null || !_length.HasValue || _length.Value <= 0)
			{
				Log2.LogNoteD(null);
				return null;
			}
			// The length is the payload size without the salt; 16 is added here, e.g. 24 reads 40
			// bytes.
			var data = await _file.ReadAllBytesAsync(_length.Value + KeyLength);
			if (data == null)
			{
				return null;
			}
			var decrypted = Decrypt(data);
			if (decrypted == null)
			{
				return null;
			}
			return DataHelpers.BytesToStruct<T>(decrypted, 0);
		}

		/// <summary>
		/// Decrypts the given struct.
		/// </summary>
		/// <typeparam name="T">Must be a struct.</typeparam>
		/// <returns>True if successful.</returns>
		public bool ReadStructFile<T>(string _path, ref T _struct) where T : struct
		{
			if (StringUtil.IsEmpty(_path))
			{
				Log2.LogNoteD(null);
				return false;
			}
			// The size is computed before opening the file, so an unsized struct fails without
			// touching the disk.
			int? bufferSize = DataHelpers.TryGetStructSize(_struct);
			if (!bufferSize.HasValue)
			{
				return false;
			}
			FileStore file = new FileStore();
			if (!file.Open(_path, true))
			{
				return false;
			}
			var data = file.ReadAllBytes(bufferSize.Value + KeyLength);
			if (data == null)
			{
				file.Dispose();
				return false;
			}
			file.Dispose();
			// Decrypt.
			var decrypted = Decrypt(data);
			if (decrypted == null)
			{
				return false;
			}
			if (!DataHelpers.FillStructFromBytes(decrypted, ref _struct, 0))
			{
				return false;
			}
			return true;
		}

		/// <summary>
		/// Decrypts and deserializes the given data.
		/// </summary>
		/// <returns>The object or the default value.</returns>
		public T LoadObject<T>(string _path) where T : new()
		{
			if (StringUtil.IsEmpty(_path))
			{
				Log2.LogNoteD(null);
				return default(T);
			}
			// Loads the whole file, decrypts it and deserializes protobuf data; any failed step
			// returns default(T).
			var data = FileStore.LoadBytes(_path);
			if (data == null)
			{
				return default(T);
			}
			var decrypted = Decrypt(data);
			if (decrypted == null)
			{
				return default(T);
			}
			return DataHelpers.DeserializeProto<T>(decrypted, true);
		}

		/// <summary>
		/// Decrypts and deserializes the given data.
		/// </summary>
		/// <returns>The object or the default value.</returns>
		public async Task<T> LoadObjectAsync<T>(string _path) where T : new()
		{
			if (StringUtil.IsEmpty(_path))
			{
				Log2.LogNoteD(null);
				return default(T);
			}
			// Only the file read is awaited; decryption and deserialization run synchronously
			// after it.
			var data = await FileStore.LoadBytesAsync(_path);
			if (data == null)
			{
				return default(T);
			}
			var decrypted = Decrypt(data);
			if (decrypted == null)
			{
				return default(T);
			}
			return DataHelpers.DeserializeProto<T>(decrypted, true);
		}

		public T LoadObjectNamed<T>(string _name, string _path) where T : new()
		{
			if (StringUtil.IsEmpty(_path))
			{
				Log2.LogNoteD(null);
				return default(T);
			}
			// Same steps as LoadObject for the given path.
			var data = FileStore.LoadBytes(_path);
			if (data == null)
			{
				return default(T);
			}
			var decrypted = Decrypt(data);
			if (decrypted == null)
			{
				return default(T);
			}
			return DataHelpers.DeserializeProto<T>(decrypted, true);
		}

		#endregion
		#region Json

		/// <summary>
		/// Serializes the given object to JSON and encrypts it.
		/// </summary>
		/// <returns>Encrypted data or null.</returns>
		public byte[] ToEncryptedJson<T>(T _obj)
		{
			if (_obj == null)
			{
				Log2.LogNoteD(null);
				return null;
			}
			try
			{
				// The JSON text goes through EncryptString, so the output is salt plus encrypted
				// UTF-8 JSON.
				string json = FileStore.JsonCodec.Serialize<T>(_obj);
				return EncryptString(json);
			}
			catch (Exception e)
			{
				Log2.LogException(e, null);
				return null;
			}
		}

		/// <summary>
		/// Decrypts the given data and deserializes it from JSON.
		/// </summary>
		/// <returns>The object or the default value.</returns>
		public T DeserializeJson<T>(byte[] _data, out bool _ok)
		{
			_ok = false;
			if (_data == null)
			{
				Log2.LogNoteD(null);
				return default(T);
			}
			// A decrypt failure yields null, which the empty check below catches before any JSON
			// parsing.
			string json = DecryptToString(_data);
			if (StringUtil.IsEmpty(json))
			{
				return default(T);
			}
			try
			{
				// The flag is set before parsing and reset in the catch, so it ends true only when
				// DeserializeObject did not throw, even if it returned null.
				_ok = true;
				return JsonConvert.DeserializeObject<T>(json);
			}
			catch (Exception e)
			{
				Log2.LogException(e, null);
				_ok = false;
				return default(T);
			}
		}

		/// <summary>
		/// Serializes the given object to JSON, encrypts it and saves it to file.
		/// </summary>
		/// <returns>True if successful.</returns>
		public bool SaveJsonFile<T>(string _path, T _obj)
		{
			if (StringUtil.IsEmpty(_path))
			{
				Log2.LogNoteD(null);
				return false;
			}
			// Stored bytes are the ToEncryptedJson output, which LoadObjectFromFile reads back.
			var encrypted = ToEncryptedJson<T>(_obj);
			if (encrypted == null)
			{
				return false;
			}
			if (!FileStore.WriteAllBytes(_path, encrypted, false))
			{
				return false;
			}
			return true;
		}

		/// <summary>
		/// Serializes the given object to JSON, encrypts it and saves it to file.
		/// </summary>
		/// <returns>True if successful.</returns>
		public async Task<bool> SaveJsonFileAsync<T>(string _path, T _obj)
		{
			if (StringUtil.IsEmpty(_path))
			{
				Log2.LogNoteD(null);
				return false;
			}
			// Encryption runs synchronously; only the write is awaited.
			var encrypted = ToEncryptedJson<T>(_obj);
			if (encrypted == null)
			{
				return false;
			}
			if (!await FileStore.WriteAllBytesAsync(_path, encrypted))
			{
				return false;
			}
			return true;
		}

		public bool SaveJsonFileNamed<T>(string _name, string _path, T _obj)
		{
			if (StringUtil.IsEmpty(_path))
			{
				Log2.LogNoteD(null);
				return false;
			}
			// Forwards to SaveJsonFile after the same path check.
			return SaveJsonFile<T>(_path, _obj);
		}

		public async Task<bool> SaveJsonFileNamedAsync<T>(string _name, string _path, T _obj)
		{
			if (StringUtil.IsEmpty(_path))
			{
				Log2.LogNoteD(null);
				return false;
			}
			// Forwards to SaveJsonFileAsync after the same path check.
			return await SaveJsonFileAsync<T>(_path, _obj);
		}

		/// <summary>
		/// Loads, decrypts and deserializes a JSON object from file.
		/// </summary>
		/// <returns>The object or the default value.</returns>
		public T LoadObjectFromFile<T>(string _path, out bool _ok)
		{
			_ok = false;
			if (StringUtil.IsEmpty(_path))
			{
				Log2.LogNoteD(null);
				return default(T);
			}
			// The whole file goes to DeserializeJson, which decrypts it and sets the out flag.
			var data = FileStore.LoadBytes(_path);
			if (data == null)
			{
				return default(T);
			}
			return DeserializeJson<T>(data, out _ok);
		}

		public T LoadObjectFromNamedFile<T>(string _name, string _path, out bool _ok)
		{
			_ok = false;
			if (StringUtil.IsEmpty(_path))
			{
				Log2.LogNoteD(null);
				return default(T);
			}
			// Same steps as LoadObjectFromFile for the given path.
			var data = FileStore.LoadBytes(_path);
			if (data == null)
			{
				return default(T);
			}
			return DeserializeJson<T>(data, out _ok);
		}

		#endregion
		#region Compressed

		/// <summary>
		/// Checks whether the file at the path holds an encrypted payload of the given length.
		/// </summary>
		/// <returns>Null if the size could not be read, otherwise whether the size matches.</returns>
		public bool? CheckPayloadValue(string _path, uint _length)
		{
			long? size = FileStore.GetSize(_path, true);
			if (!size.HasValue)
			{
				return null;
			}
			// The expected file size is the payload length plus the 16-byte salt, e.g. 100 gives
			// 116.
			long expected = _length + 16u;
			if (size.Value != expected)
			{
				return false;
			}
			return true;
		}

		/// <summary>
		/// Compresses and encrypts the given data and saves it to file.
		/// </summary>
		/// <returns>True if successful.</returns>
		public bool WriteCompressedFile(string _path, byte[] _data, bool _option = true)
		{
			if (StringUtil.IsEmpty(_path))
			{
				Log2.LogNoteD(null);
				return false;
			}
			if (ArrayUtil.IsNullOrEmpty<byte>(_data, false))
			{
				Log2.LogNoteK(null);
				return false;
			}
			// Compression runs before encryption, so ReadCompressedFile must decrypt before it
			// inflates.
			var compressed = PayloadCodec.Deflate(_data, _option);
			if (compressed == null)
			{
				return false;
			}
			var encrypted = Encrypt(compressed);
			if (encrypted == null)
			{
				return false;
			}
			if (!FileStore.WriteAllBytes(_path, encrypted, false))
			{
				return false;
			}
			return true;
		}

		/// <summary>
		/// Loads, decrypts and decompresses the file at the path.
		/// </summary>
		/// <returns>The data or null.</returns>
		public byte[] ReadCompressedFile(string _path, out bool _ok)
		{
			_ok = false;
			if (!FileStore.Exists(_path, false))
			{
				return null;
			}
			// A null from LoadBytes reaches Decrypt, which logs it and returns null, so no
			// separate check is needed.
			var decrypted = Decrypt(FileStore.LoadBytes(_path));
			if (decrypted == null)
			{
				return null;
			}
			var data = PayloadCodec.Inflate(decrypted);
			if (data == null)
			{
				return null;
			}
			_ok = true;
			return data;
		}

		/// <summary>
		/// Serializes the given object to JSON and compresses it.
		/// </summary>
		/// <returns>Compressed data or null.</returns>
		public static byte[] ToCompressedJson<T>(T _obj)
		{
			if (_obj == null)
			{
				Log2.LogNoteD(null);
				return null;
			}
			string json;
			try
			{
				// The serializer's exceptions are caught here; the later steps signal failure by
				// returning null.
				json = JsonConvert.SerializeObject(_obj);
			}
			catch (Exception e)
			{
				Log2.LogException(e, null);
				return null;
			}
			var data = DataHelpers.StringToUtf8Bytes(json, false);
			if (data == null)
			{
				return null;
			}
			return PayloadCodec.Deflate(data, true);
		}

		/// <summary>
		/// Serializes the given object to compressed JSON and encrypts it.
		/// </summary>
		/// <returns>Encrypted data or null.</returns>
		public byte[] EncryptCompressedObject<T>(T _obj)
		{
			// The layout is salt plus encrypted deflated UTF-8 JSON, the inverse of
			// LoadCompressedObjectFile.
			var compressed = ToCompressedJson<T>(_obj);
			if (compressed == null)
			{
				return null;
			}
			return Encrypt(compressed);
		}

		/// <summary>
		/// Saves the given object to file as encrypted, compressed JSON.
		/// </summary>
		/// <returns>True if successful.</returns>
		public bool SaveEncryptedObjectFile<T>(string _path, T _obj)
		{
			if (StringUtil.IsEmpty(_path))
			{
				Log2.LogNoteD(null);
				return false;
			}
			// Writes the EncryptCompressedObject output as the whole file.
			var encrypted = EncryptCompressedObject<T>(_obj);
			if (encrypted == null)
			{
				return false;
			}
			if (!FileStore.WriteAllBytes(_path, encrypted, false))
			{
				return false;
			}
			return true;
		}

		/// <summary>
		/// Saves the given object to file as encrypted, compressed JSON.
		/// </summary>
		/// <returns>True if successful.</returns>
		public async Task<bool> SaveEncryptedObjectFileAsync<T>(string _path, T _obj)
		{
			if (StringUtil.IsEmpty(_path))
			{
				Log2.LogNoteD(null);
				return false;
			}
			// Only the file write is awaited; JSON, compression and encryption run before it.
			var encrypted = EncryptCompressedObject<T>(_obj);
			if (encrypted == null)
			{
				return false;
			}
			if (!await FileStore.WriteAllBytesAsync(_path, encrypted))
			{
				return false;
			}
			return true;
		}

		/// <summary>
		/// Decompresses the given data and deserializes it from JSON.
		/// </summary>
		/// <returns>The object or the default value.</returns>
		public static T DecompressObject<T>(byte[] _data, out bool _ok)
		{
			_ok = false;
			if (_data == null)
			{
				Log2.LogNoteD(null);
				return default(T);
			}
			// Steps undo ToCompressedJson in reverse: inflate, UTF-8 decode, then parse the JSON.
			var data = PayloadCodec.Inflate(_data);
			if (data == null)
			{
				return default(T);
			}
			string json = DataHelpers.Utf8BytesToString(data, false);
			if (json == null)
			{
				return default(T);
			}
			try
			{
				T obj = JsonConvert.DeserializeObject<T>(json);
				// The flag is set only after parsing succeeds, so each return before this point
				// reports failure.
				_ok = true;
				return obj;
			}
			catch (Exception e)
			{
				Log2.LogStep("Data not valid.");
				Log2.LogException(e, null);
				return default(T);
			}
		}

		/// <summary>
		/// Loads an object from a file of encrypted, compressed JSON.
		/// </summary>
		/// <returns>The object or the default value.</returns>
		public T LoadCompressedObjectFile<T>(string _path, out bool _ok)
		{
			_ok = false;
			if (!FileStore.Exists(_path, false))
			{
				return default(T);
			}
			// The file is decrypted first and then handed to DecompressObject, whose flag decides
			// whether the object is returned.
			var decrypted = Decrypt(FileStore.LoadBytes(_path));
			if (decrypted == null)
			{
				return default(T);
			}
			bool valid;
			T obj = DecompressObject<T>(decrypted, out valid);
			if (!valid)
			{
				return default(T);
			}
			_ok = true;
			return obj;
		}

		#endregion
		#region Blowfish

		/// <summary>
		/// Encipher data in place, using Blowfish algorithm.
		/// </summary>
		/// <returns>True if successful.</returns>
		public static bool BlowfishEncryptInPlace(string _key, byte[] _data, int _offset = 0)
		{
			var data = _data;
			// The offset must leave at least one byte; a negative offset is not checked here.
			if (data == null || data.Length <= _offset)
			{
				Log2.LogStep("No data.");
				return false;
			}
			var key = _key;
			// The key must have at least 8 characters and is passed to Blowfish as ASCII bytes.
			if (key == null || key.Length < 8)
			{
				Log2.LogStep("Invalid key.");
				return false;
			}
			try
			{
				// Instantiate Blowfish with the key.
				Blowfish Blowfish = new Blowfish(Encoding.ASCII.GetBytes(key));
				// Align data to multiples of 8.
				int datalen = data.Length - _offset;
				// The length passed to the cipher is rounded down to a multiple of 8, e.g. 21
				// bytes after the offset give 16, and the last 5 lie outside that range.
				int paddedDataLen = datalen - (datalen % 8);
				Blowfish.Encipher(data, paddedDataLen, _offset);
				return true;
			}
			catch (Exception e)
			{
				Log2.LogException(e, null);
				return false;
			}
		}

		/// <summary>
		/// Deciphers in place from index 0, with the same length rounding as the encrypt helper,
		/// e.g. 21 bytes give 16.
		/// </summary>
		public static bool BlowfishDecryptInPlace(string _key, byte[] _data)
		{
			var data = _data;
			if (ArrayUtil.IsNullOrEmpty<byte>(data, false))
			{
				Log2.LogStep("No data.");
				return false;
			}
			var key = _key;
			if (key == null || key.Length < 8)
			{
				Log2.LogStep("Invalid key.");
				return false;
			}
			int datalen = data.Length;
			try
			{
				// Instantiate Blowfish with the key.
				Blowfish Blowfish = new Blowfish(Encoding.ASCII.GetBytes(key));
				// Align data to multiples of 8.
				int paddedDataLen = datalen - (datalen % 8);
				// The key rule matches BlowfishEncryptInPlace, so data enciphered with a key there
				// is deciphered with the same key here.
				Blowfish.Decipher(data, paddedDataLen, 0);
				return true;
			}
			catch (Exception e)
			{
				Log2.LogException(e, null);
				return false;
			}
		}

		/// <summary>
		/// Decipher a range of data in place, using Blowfish algorithm.
		/// </summary>
		/// <returns>True if successful.</returns>
		public static bool BlowfishDecryptRange(string _key, byte[] _data, int _offset, int _length)
		{
			var data = _data;
			if (ArrayUtil.IsNullOrEmpty<byte>(data, false))
			{
				Log2.LogNoteK(null);
				return false;
			}
			if (_offset < 0 || _length <= 0)
			{
				Log2.LogNoteD(null);
				return false;
			}
			// The range must lie inside the array, e.g. offset 4 and length 20 need at least 24
			// bytes.
			if (_offset + _length > data.Length)
			{
				Log2.LogStep("Not enough data.");
				return false;
			}
			var key = _key;
			if (key == null || key.Length < 8)
			{
				Log2.LogStep("Invalid key.");
				return false;
			}
			try
			{
				// Instantiate Blowfish with the key.
				Blowfish Blowfish = new Blowfish(Encoding.ASCII.GetBytes(key));
				// Align data to multiples of 8.
				int paddedDataLen = _length - (_length % 8);
				// The length is rounded down to whole 8-byte blocks, e.g. length 20 deciphers 16
				// bytes starting at the offset.
				Blowfish.Decipher(data, paddedDataLen, _offset);
				return true;
			}
			catch (Exception e)
			{
				Log2.LogException(e, null);
				return false;
			}
		}

		#endregion
		#region Advanced Encrypter

		/// <summary>
		/// Transform an input stream into an encrypted or decrypted output stream
		/// by XORing it with an encrypted, incrementing salt.
		/// </summary>
		/// <param name="_key">The password key.</param>
		/// <param name="_salt">The salt to use.</param>
		/// <param name="_input">Raw input stream.</param>
		/// <param name="_output">Transformed output stream.</param>
		/// <param name="_saltUp">Whether to increment the salt from its first or its last byte.</param>
		public static void ProcessStream(byte[] _key, byte[] _salt, Stream _input, Stream _output, bool _saltUp)
		{
			// Declare a new Rijndael object to generate a new current encryption value.
			AesManaged RijndaelProvider = new AesManaged();
			// ECB with no padding turns the block transform into a plain single-block AES call,
			// which is what keystream generation needs.
			RijndaelProvider.Mode = CipherMode.ECB;
			RijndaelProvider.Padding = PaddingMode.None;
			// The salt must match the block size.
			int BLOCK_SIZE = RijndaelProvider.BlockSize / 8; // 128 / 8 = 16 bytes
			// The thrown ArgumentException is caught by Encrypt and Decrypt, which then return
			// null.
			if (_salt.Length != BLOCK_SIZE)
				throw new ArgumentException(string.Format("Salt size must be same as block size (actual: {0}, expected: {1})",
					_salt.Length, BLOCK_SIZE));
			// Copy the salt so we don't modify it when incrementing.
			byte[] salt = (byte[])_salt.Clone();
			// The buffer of encrypted salt values that are waiting to be used.
			Queue<byte> encryptBuffer = new Queue<byte>();
			// We know what the IV is so we don't have to encrypt it.
			byte[] IV = new byte[BLOCK_SIZE];
			// Make a new encryptor.
			ICryptoTransform encryptor = RijndaelProvider.CreateEncryptor(_key, IV);
			// Read all the data.
			int inputByte;
			// Input is read one byte at a time until ReadByte returns -1, so an empty stream
			// writes nothing.
			while ((inputByte = _input.ReadByte()) != -1)
			{
				byte decodedByte;
				// Generate more data if we need it (that is, if the encryption buffer is empty).
				if (encryptBuffer.Count == 0)
				{
					// Generate more data.
					byte[] encryptedData = new byte[BLOCK_SIZE];
					// Each refill encrypts the current counter value into 16 keystream bytes; e.g.
					// 40 input bytes use three counter values, and 8 keystream bytes go unused.
					encryptor.TransformBlock(salt, 0, salt.Length, encryptedData, 0);
					// Increment the salt.
					if (_saltUp)
					{
						// Counting up from byte 0 carries into the next byte on wrap, e.g. FF 00 …
						// becomes 00 01 ….
						for (int i = 0; i < salt.Length; i++)
						{
							if (++salt[i] != 0)
								break;
						}
					}
					else
					{
						// Counting from the last byte carries toward index 0, e.g. … 00 FF becomes
						// … 01 00.
						for (int i = salt.Length - 1; i >= 0; i--)
						{
							if (++salt[i] != 0)
								break;
						}
					}
					// Add all the data we just generated to the buffer.
					foreach (byte b in encryptedData)
						encryptBuffer.Enqueue(b);
				}
				// Dequeue the first encrypted salt value in the buffer.
				decodedByte = encryptBuffer.Dequeue();
				// Do the actual encryption/decryption by XORing the data with the encrypted salt value and write it to the output.
				_output.WriteByte((byte)((byte)inputByte ^ decodedByte));
			}
		}

		#endregion
	

		// Names the callers use
		public byte[] A<T>(T _obj) where T : new() => EncryptObject(_obj);
		/// <summary>
		/// These members forward to the named methods with no checks of their own.
		/// </summary>
		public T A<T>(byte[] _data, out bool _ok) where T : new() => DecryptObject<T>(_data, out _ok);
		public bool a<T>(string _path, T _obj) where T : new() => SaveObjectFile(_path, _obj);
		public T B<T>(string _path) where T : new() => LoadObject<T>(_path);
		public T Deserialize_FromFile<T>(string _path) where T : new() => LoadObject<T>(_path);
	}
}
