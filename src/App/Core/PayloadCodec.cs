/*
 * Moves payloads through a fixed chain of steps: encrypt with EncryptedStore, compress with Ionic
 * zlib, convert to Base64, then swap the characters that are unsafe in URLs. The decode methods
 * undo these steps in reverse order, so data is always inflated before it is decrypted. Other
 * methods skip the compression or the encryption, work on a slice of a buffer, or read Base32 text
 * through Base32Codec. Failures are sent to Log2 and come back as null or false instead of
 * propagating as exceptions.
 */
using Account;
using System;
using System.IO;
using System.Text;
using Utilities;
using Ionic.Zlib;
namespace App.Core
{
	public static class PayloadCodec
	{
		public static string EncryptAndCompress(string f, byte[] g, bool h = true)
		{
			if (StringUtil.IsNullOrEmpty(f))
			{
				Log2.LogStep("No cipher");
				return null;
			}
			if (g == null || g.Length == 0)
			{
				Log2.LogStep("No data.");
				return null;
			}
			try
			{
				// The input is copied first so that the in-place encrypt call leaves the caller's
				// array unchanged.
				byte[] array = new byte[g.Length];
				Buffer.BlockCopy(g, 0, array, 0, g.Length);
				if (!EncryptedStore.BlowfishEncryptInPlace(f, array, 0))
				{
					Log2.LogStep("Could not encrypt data.");
					return null;
				}
				// Compression comes after encryption, so DecryptBase64ToBytes must inflate before
				// it decrypts.
				byte[] array2 = PayloadCodec.CompressBytes(array);
				if (array2 == null || array2.Length == 0)
				{
					Log2.LogStep("Could not deflate data.");
					return null;
				}
				array = null;
				string text = Convert.ToBase64String(array2);
				if (text == null)
				{
					Log2.LogStep("Could not convert data to base64.");
					return null;
				}
				return PayloadCodec.MakeUrlSafe(text);
			}
			catch (Exception value)
			{
				Log2.LogException(value, null);
			}
			return null;
		}
		public static string EncryptFromBase64(string f, string g, bool h = true)
		{
			byte[] array = DataHelpers.StringToUtf8Bytes(g, true);
			if (array == null)
			{
				return null;
			}
			return PayloadCodec.EncryptAndCompress(f, array, h);
		}
		public static string EncryptAsciiText(string f, string g, bool h = true)
		{
			try
			{
				// The extra slot stays zero, so the encrypted payload ends with a terminator that
				// DecryptToString checks for and strips when h is true. A null g throws inside the
				// try block and ends as a logged null.
				byte[] array = new byte[g.Length + 1];
				Encoding.ASCII.GetBytes(g, 0, g.Length, array, 0);
				return PayloadCodec.EncryptAndCompress(f, array, h);
			}
			catch (Exception value)
			{
				Log2.LogException(value, null);
			}
			return null;
		}
		public static string ToUrlSafeBase64(byte[] f)
		{
			if (f == null || f.Length == 0)
			{
				Log2.LogStep("No data.");
				return null;
			}
			try
			{
				string text = Convert.ToBase64String(f);
				if (text == null)
				{
					Log2.LogStep("Could not convert data to base64.");
					return null;
				}
				return PayloadCodec.MakeUrlSafe(text);
			}
			catch (Exception value)
			{
				Log2.LogException(value, null);
			}
			return null;
		}
		public static string ToUrlSafeBase64(string f)
		{
			byte[] array = DataHelpers.StringToUtf8Bytes(f, true);
			if (array == null)
			{
				return null;
			}
			return PayloadCodec.ToUrlSafeBase64(array);
		}
		public static string ToUrlSafeBase642(string f)
		{
			try
			{
				byte[] array = new byte[f.Length + 1];
				Encoding.ASCII.GetBytes(f, 0, f.Length, array, 0);
				return PayloadCodec.ToUrlSafeBase64(array);
			}
			catch (Exception value)
			{
				Log2.LogException(value, null);
			}
			return null;
		}
		/// <summary>
		/// The substitution maps '+' to '-', '/' to '.' and '=' to '_'. For example, "ab+/=="
		/// becomes "ab-.__". FromUrlSafe can reverse it exactly because standard Base64 never
		/// produces those three replacement characters.
		/// </summary>
		public static string MakeUrlSafe(string f)
		{
			if (f == null)
			{
				return null;
			}
			if (f.Contains("+"))
			{
				f = f.Replace('+', '-');
			}
			if (f.Contains("/"))
			{
				f = f.Replace('/', '.');
			}
			if (f.Contains("="))
			{
				f = f.Replace('=', '_');
			}
			return f;
		}
		public static string FromUrlSafe(string f)
		{
			if (f == null)
			{
				return null;
			}
			if (f.Contains("-"))
			{
				f = f.Replace('-', '+');
			}
			if (f.Contains("."))
			{
				f = f.Replace('.', '/');
			}
			if (f.Contains("_"))
			{
				f = f.Replace('_', '=');
			}
			return f;
		}
		public static byte[] DecryptBase64ToBytes(string f, string g)
		{
			if (StringUtil.IsNullOrEmpty(f))
			{
				Log2.LogStep("No cipher");
				return null;
			}
			if (StringUtil.IsNullOrEmpty(g))
			{
				Log2.LogStep("No data.");
				return null;
			}
			try
			{
				// A malformed string makes FromBase64String throw FormatException, which the catch
				// below turns into a logged null.
				byte[] array = Convert.FromBase64String(PayloadCodec.FromUrlSafe(g));
				if (array == null || array.Length == 0)
				{
					Log2.LogStep("Could not decode data.");
					return null;
				}
				// The steps run in the opposite order from EncryptAndCompress: the data is
				// inflated first and then decrypted in place.
				byte[] array2 = PayloadCodec.DecompressBytes(array);
				if (array2 == null || array2.Length == 0)
				{
					Log2.LogStep("Could not decompress data.");
					return null;
				}
				array = null;
				if (!EncryptedStore.BlowfishDecryptInPlace(f, array2))
				{
					Log2.LogStep("Could not decrypt data.");
					return null;
				}
				return array2;
			}
			catch (Exception value)
			{
				Log2.LogException(value, null);
			}
			return null;
		}
		public static string DecryptToString(string f, string g, bool h = true)
		{
			byte[] array = PayloadCodec.DecryptBase64ToBytes(f, g);
			if (array == null)
			{
				return null;
			}
			// When h is true, the last byte must be zero and is dropped. For example, the bytes
			// 'h','i',0 give "hi". Without h, every byte is decoded.
			if (h)
			{
				if (array.Length < 1)
				{
					Log2.LogStep("No bytes.");
					return null;
				}
				if (array[array.Length - 1] != 0)
				{
					Log2.LogStep("Not null terminated.");
					return null;
				}
			}
			try
			{
				return Encoding.UTF8.GetString(array, 0, array.Length - (h ? 1 : 0));
			}
			catch (Exception value)
			{
				Log2.LogException(value, null);
			}
			return null;
		}
		/// <summary>
		/// This is the same decode path as DecryptBase64ToBytes with the decrypt step left out.
		/// </summary>
		public static byte[] DecodeAndInflate(string f)
		{
			if (StringUtil.IsNullOrEmpty(f))
			{
				Log2.LogStep("No data.");
				return null;
			}
			try
			{
				byte[] array = Convert.FromBase64String(PayloadCodec.FromUrlSafe(f));
				if (array == null || array.Length == 0)
				{
					Log2.LogStep("Could not decode data.");
					return null;
				}
				byte[] array2 = PayloadCodec.DecompressBytes(array);
				if (array2 == null || array2.Length == 0)
				{
					Log2.LogStep("Could not decompress data.");
					return null;
				}
				return array2;
			}
			catch (Exception value)
			{
				Log2.LogException(value, null);
			}
			return null;
		}
		public static string InflateToString(string f)
		{
			byte[] array = PayloadCodec.DecodeAndInflate(f);
			if (array == null)
			{
				return null;
			}
			try
			{
				return Encoding.UTF8.GetString(array, 0, array.Length);
			}
			catch (Exception value)
			{
				Log2.LogException(value, null);
			}
			return null;
		}
		/// <summary>
		/// Lowercase ASCII letters are made uppercase, and '1' and 'L' become 'I'. Any character
		/// that is still outside Alphabet after that, such as spaces, dashes or '=' padding, is
		/// dropped. Input with no valid characters returns an empty string.
		/// </summary>
		public static string NormalizeBase32(string f)
		{
			if (f == null)
			{
				Log2.LogNoteD(null);
				return null;
			}
			string text = "";
			for (int i = 0; i < f.Length; i++)
			{
				char c = f[i];
				if (c >= 'a' && c <= 'z')
				{
					// 'b' is 98, and 98 - 97 + 65 = 66, which is 'B'.
					c = (char)((int)c - 97 + 65);
				}
				if (c == '1' || c == 'L')
				{
					c = 'I';
				}
				for (int j = 0; j < 32; j++)
				{
					if (c == Base32Codec.Alphabet[j])
					{
						text += c.ToString();
						// Setting j to 32 ends the search once a match has been appended, so each
						// input character adds at most one output character.
						j = 32;
					}
				}
			}
			return text;
		}
		public static byte[] DecryptBase32(string f, string g)
		{
			if (StringUtil.IsNullOrEmpty(f))
			{
				Log2.LogStep("No cipher");
				return null;
			}
			if (g == null || StringUtil.IsNullOrEmpty(g))
			{
				Log2.LogStep("No data.");
				return null;
			}
			string text = PayloadCodec.NormalizeBase32(g);
			// Normalization can remove every character, so this empty check catches input that was
			// all separators.
			if (StringUtil.IsNullOrEmpty(text))
			{
				return null;
			}
			byte[] array = null;
			try
			{
				// Base32Codec.Decode throws on an unknown character. The exception is logged here
				// and the empty result below reports the failure.
				array = Base32Codec.Decode(text);
			}
			catch (Exception value)
			{
				Log2.LogException(value, null);
			}
			if (array == null || array.Length == 0)
			{
				Log2.LogStep("Could not decode from base 32");
				return null;
			}
			// Base32 payloads follow the same compress-after-encrypt order, so inflating comes
			// before decrypting.
			byte[] array2 = PayloadCodec.DecompressBytes(array);
			if (array2 == null || array2.Length == 0)
			{
				Log2.LogStep("Could not inflate data.");
				return null;
			}
			if (!EncryptedStore.BlowfishDecryptInPlace(f, array2))
			{
				Log2.LogStep("Could not decrypt data.");
				return null;
			}
			return array2;
		}
		/// <summary>
		/// This path does the same as EncryptAndCompress without the zlib step. DecryptFromUrlSafe
		/// reverses it.
		/// </summary>
		public static string EncryptToUrlSafe(string f, byte[] g)
		{
			if (StringUtil.IsNullOrEmpty(f))
			{
				Log2.LogStep("No cipher");
				return null;
			}
			if (g == null || g.Length == 0)
			{
				Log2.LogStep("No data.");
				return null;
			}
			try
			{
				byte[] array = new byte[g.Length];
				Buffer.BlockCopy(g, 0, array, 0, g.Length);
				if (!EncryptedStore.BlowfishEncryptInPlace(f, array, 0))
				{
					Log2.LogStep("Could not encrypt data.");
					return null;
				}
				string text = Convert.ToBase64String(array);
				if (text == null)
				{
					Log2.LogStep("Could not convert data to base64.");
					return null;
				}
				return PayloadCodec.MakeUrlSafe(text);
			}
			catch (Exception value)
			{
				Log2.LogException(value, null);
			}
			return null;
		}
		public static string EncryptAsciiToUrlSafe(string f, string g)
		{
			try
			{
				// The trailing zero byte left in the array is the terminator that
				// DecryptNullTerminated requires.
				byte[] array = new byte[g.Length + 1];
				Encoding.ASCII.GetBytes(g, 0, g.Length, array, 0);
				return PayloadCodec.EncryptToUrlSafe(f, array);
			}
			catch (Exception value)
			{
				Log2.LogException(value, null);
			}
			return null;
		}
		public static byte[] DecryptFromUrlSafe(string f, string g)
		{
			if (StringUtil.IsNullOrEmpty(f))
			{
				Log2.LogStep("No cipher");
				return null;
			}
			if (StringUtil.IsNullOrEmpty(g))
			{
				Log2.LogStep("No data.");
				return null;
			}
			try
			{
				byte[] array = Convert.FromBase64String(PayloadCodec.FromUrlSafe(g));
				if (array == null || array.Length == 0)
				{
					Log2.LogStep("Could not decode data.");
					return null;
				}
				if (!EncryptedStore.BlowfishDecryptInPlace(f, array))
				{
					Log2.LogStep("Could not decrypt data.");
					return null;
				}
				return array;
			}
			catch (Exception value)
			{
				Log2.LogException(value, null);
			}
			return null;
		}
		/// <summary>
		/// The result is accepted only if its last byte is zero. That byte is removed before the
		/// UTF-8 conversion, which matches EncryptAsciiToUrlSafe.
		/// </summary>
		public static string DecryptNullTerminated(string f, string g)
		{
			byte[] array = PayloadCodec.DecryptFromUrlSafe(f, g);
			if (array == null)
			{
				return null;
			}
			if (array.Length < 1)
			{
				Log2.LogStep("No bytes.");
				return null;
			}
			if (array[array.Length - 1] != 0)
			{
				Log2.LogStep("Not null terminated.");
				return null;
			}
			try
			{
				return Encoding.UTF8.GetString(array, 0, array.Length - 1);
			}
			catch (Exception value)
			{
				Log2.LogException(value, null);
			}
			return null;
		}
		/// <summary>
		/// Only the Base64 conversion sits inside the try block. MakeUrlSafe does no more than
		/// character replacement.
		/// </summary>
		public static string ToUrlSafeBase642(byte[] f)
		{
			if (f == null || f.Length == 0)
			{
				Log2.LogStep("No data.");
				return null;
			}
			string text;
			try
			{
				text = Convert.ToBase64String(f);
			}
			catch (Exception value)
			{
				Log2.LogException(value, null);
				return null;
			}
			return PayloadCodec.MakeUrlSafe(text);
		}
		public static string ConvertTextToUrlSafe(string f)
		{
			if (f == null || f.Length == 0)
			{
				Log2.LogStep("No text");
				return null;
			}
			byte[] array = DataHelpers.StringToAsciiBytes(f, false);
			if (array == null || array.Length == 0)
			{
				Log2.LogStep("No data");
				return null;
			}
			return PayloadCodec.ToUrlSafeBase642(array);
		}
		public static byte[] FromUrlSafeBase64(string f)
		{
			if (f == null || f.Length == 0)
			{
				Log2.LogStep("No data.");
				return null;
			}
			string s = PayloadCodec.FromUrlSafe(f);
			byte[] array;
			try
			{
				array = Convert.FromBase64String(s);
			}
			catch (Exception value)
			{
				Log2.LogException(value, null);
				return null;
			}
			// Whitespace-only input decodes to an empty array. That empty array is returned after
			// a log entry rather than null, and FromUrlSafeToText treats it as a failure.
			if (array == null || array.Length == 0)
			{
				Log2.LogStep("No decoded data.");
				return array;
			}
			return array;
		}
		public static string FromUrlSafeToText(string f)
		{
			if (f == null || f.Length == 0)
			{
				Log2.LogStep("No text");
				return null;
			}
			byte[] array = PayloadCodec.FromUrlSafeBase64(f);
			if (array == null || array.Length == 0)
			{
				Log2.LogStep("No data");
				return null;
			}
			return DataHelpers.AsciiBytesToString(array, false);
		}
		/// <summary>
		/// The output is raw compressed bytes with no Base64 step. DecryptAndInflate undoes it by
		/// inflating before decrypting.
		/// </summary>
		public static byte[] EncryptAndDeflate(string f, byte[] g, bool h = true)
		{
			if (StringUtil.IsNullOrEmpty(f))
			{
				Log2.LogStep("No cipher");
				return null;
			}
			if (g == null || g.Length == 0)
			{
				Log2.LogStep("No data.");
				return null;
			}
			// EncryptBytes returns the encrypted bytes from CloneArray, so g is passed with offset
			// 0 and compressed afterwards.
			byte[] array = PayloadCodec.EncryptBytes(f, g, 0);
			if (array == null)
			{
				return null;
			}
			byte[] array2 = PayloadCodec.CompressBytes(array);
			if (array2 == null || array2.Length == 0)
			{
				Log2.LogStep("Could not deflate data.");
				return null;
			}
			return array2;
		}
		public static byte[] Deflate(byte[] f, bool g = true)
		{
			if (f == null || f.Length == 0)
			{
				Log2.LogStep("No data.");
				return null;
			}
			try
			{
				byte[] array = PayloadCodec.CompressBytes(f);
				if (array == null || array.Length == 0)
				{
					Log2.LogStep("Could not deflate data.");
					return null;
				}
				return array;
			}
			catch (Exception value)
			{
				Log2.LogException(value, null);
			}
			return null;
		}
		public static byte[] Inflate(byte[] f)
		{
			if (f == null || f.Length == 0)
			{
				Log2.LogStep("No data.");
				return null;
			}
			byte[] array = PayloadCodec.DecompressBytes(f);
			if (array == null || array.Length == 0)
			{
				Log2.LogStep("Could not inflate data.");
				return null;
			}
			return array;
		}
		public static byte[] DecodeAndDeflate(string f)
		{
			byte[] array = DataHelpers.StringToUtf8Bytes(f, true);
			if (array == null)
			{
				return null;
			}
			return PayloadCodec.Deflate(array, true);
		}
		public static string InflateToText(byte[] f, bool g = true)
		{
			if (f == null)
			{
				Log2.LogNoteD(null);
				return null;
			}
			byte[] array = PayloadCodec.Inflate(f);
			if (array == null)
			{
				return null;
			}
			return DataHelpers.Utf8BytesToString(array, g);
		}
		/// <summary>
		/// g is the start and h the length of the compressed slice inside f. i is the number of
		/// leading zero bytes the result keeps in front of the inflated data. For example, with f
		/// of length 100, g 10, h 50 and i 4, bytes 10 to 59 are inflated into an array whose first
		/// four bytes are zero.
		/// </summary>
		public static byte[] InflateSegment(byte[] f, int g, int h, int i = 0)
		{
			if (ArrayUtil.IsNullOrEmpty<byte>(f, false))
			{
				Log2.LogStep("No data.");
				return null;
			}
			if (g < 0 || h <= 0 || i < 0)
			{
				Log2.LogNoteD(null);
				return null;
			}
			// The slice must lie inside f. With length 100 and g 60, an h of 41 is rejected and an
			// h of 40 is accepted.
			if (g + h > f.Length)
			{
				Log2.LogStep("Not enough data.");
				return null;
			}
			if (f == null || f.Length <= g)
			{
				Log2.LogStep("No data.");
				return null;
			}
			byte[] array = PayloadCodec.InflateRange(f, g, h, i);
			if (array == null || array.Length == 0)
			{
				Log2.LogStep("Could not inflate data.");
				return null;
			}
			return array;
		}
		public static string InflateToString(byte[] f)
		{
			byte[] array = PayloadCodec.Inflate(f);
			if (array == null)
			{
				return null;
			}
			try
			{
				return Encoding.UTF8.GetString(array, 0, array.Length);
			}
			catch (Exception value)
			{
				Log2.LogException(value, null);
			}
			return null;
		}
		public static byte[] DecryptAndInflate(string f, byte[] g)
		{
			if (StringUtil.IsNullOrEmpty(f))
			{
				Log2.LogStep("No cipher");
				return null;
			}
			if (g == null || g.Length == 0)
			{
				Log2.LogStep("No data.");
				return null;
			}
			byte[] array = PayloadCodec.DecompressBytes(g);
			if (array == null || array.Length == 0)
			{
				Log2.LogStep("Could not inflate data.");
				return null;
			}
			if (!EncryptedStore.BlowfishDecryptInPlace(f, array))
			{
				Log2.LogStep("Could not decrypt data.");
				return null;
			}
			return array;
		}
		public static byte[] DecryptSegment(string f, byte[] g, int h, int i, int j = 0)
		{
			if (StringUtil.IsNullOrEmpty(f))
			{
				Log2.LogStep("No cipher");
				return null;
			}
			if (ArrayUtil.IsNullOrEmpty<byte>(g, false))
			{
				Log2.LogStep("No data.");
				return null;
			}
			if (h < 0 || i <= 0 || j < 0)
			{
				Log2.LogNoteD(null);
				return null;
			}
			if (h + i > g.Length)
			{
				Log2.LogStep("Not enough data.");
				return null;
			}
			// The first j bytes of the result are reserved, and the decrypt range below skips them
			// so only the inflated bytes are decrypted.
			byte[] array = PayloadCodec.InflateRange(g, h, i, j);
			if (array == null || array.Length == 0)
			{
				Log2.LogStep("Could not uncompress data.");
				return null;
			}
			if (!EncryptedStore.BlowfishDecryptRange(f, array, j, array.Length - j))
			{
				Log2.LogStep("Could not decrypt data.");
				return null;
			}
			return array;
		}
		/// <summary>
		/// h is passed unchanged to the in-place encrypt call. When h is positive, at least one
		/// byte must remain at or after it: length 8 with h 8 fails, and h 7 passes.
		/// </summary>
		public static byte[] EncryptBytes(string f, byte[] g, int h = 0)
		{
			if (StringUtil.IsNullOrEmpty(f))
			{
				Log2.LogStep("No cipher");
				return null;
			}
			if (g == null || g.Length == 0)
			{
				Log2.LogStep("No data.");
				return null;
			}
			if (h < 0)
			{
				Log2.LogNoteD(null);
				return null;
			}
			if (h > 0 && g.Length <= h)
			{
				Log2.LogStep("Not enough data.");
				return null;
			}
			byte[] array = ArrayHelper.CloneArray<byte>(g, true);
			if (!EncryptedStore.BlowfishEncryptInPlace(f, array, h))
			{
				Log2.LogStep("Could not encrypt data.");
				return null;
			}
			return array;
		}
		/// <summary>
		/// This changes the caller's array directly and reports the result as a bool. The checks on
		/// h are the same as in EncryptBytes.
		/// </summary>
		public static bool EncryptInPlace(string f, byte[] g, int h = 0)
		{
			if (StringUtil.IsNullOrEmpty(f))
			{
				Log2.LogStep("No cipher");
				return false;
			}
			if (g == null || g.Length == 0)
			{
				Log2.LogStep("No data.");
				return false;
			}
			if (h < 0)
			{
				Log2.LogNoteD(null);
				return false;
			}
			if (h > 0 && g.Length <= h)
			{
				Log2.LogStep("Not enough data.");
				return false;
			}
			if (!EncryptedStore.BlowfishEncryptInPlace(f, g, h))
			{
				Log2.LogStep("Could not encrypt data.");
				return false;
			}
			return true;
		}
		public static byte[] DecryptBytes(string f, byte[] g)
		{
			if (StringUtil.IsNullOrEmpty(f))
			{
				Log2.LogStep("No cipher");
				return null;
			}
			if (ArrayUtil.IsNullOrEmpty<byte>(g, false))
			{
				Log2.LogStep("No data.");
				return null;
			}
			byte[] array = ArrayHelper.CloneArray<byte>(g, true);
			if (array == null)
			{
				return null;
			}
			if (!EncryptedStore.BlowfishDecryptInPlace(f, array))
			{
				Log2.LogStep("Could not decrypt data.");
				return null;
			}
			return array;
		}
		public static byte[] DecryptSegment(string f, byte[] g, int h, int i)
		{
			if (StringUtil.IsNullOrEmpty(f))
			{
				Log2.LogStep("No cipher");
				return null;
			}
			if (ArrayUtil.IsNullOrEmpty<byte>(g, false))
			{
				Log2.LogStep("No data.");
				return null;
			}
			if (h < 0 || i <= 0)
			{
				Log2.LogNoteD(null);
				return null;
			}
			// The range check happens before CopyRange, so a slice that runs past the end is
			// reported as "Not enough data" and is not copied.
			if (h + i > g.Length)
			{
				Log2.LogStep("Not enough data.");
				return null;
			}
			byte[] array = ArrayHelper.CopyRange<byte>(g, h, i, true, 0);
			if (array == null)
			{
				return null;
			}
			if (!EncryptedStore.BlowfishDecryptInPlace(f, array))
			{
				Log2.LogStep("Could not decrypt data.");
				return null;
			}
			return array;
		}
		/// <summary>
		/// Unlike the overload above, j must be at least 1. The decrypt call covers only the bytes
		/// from index j to the end of the returned array.
		/// </summary>
		public static byte[] DecryptSegment2(string f, byte[] g, int h, int i, int j)
		{
			if (StringUtil.IsNullOrEmpty(f))
			{
				Log2.LogStep("No cipher");
				return null;
			}
			if (ArrayUtil.IsNullOrEmpty<byte>(g, false))
			{
				Log2.LogStep("No data.");
				return null;
			}
			if (h < 0 || i <= 0 || j <= 0)
			{
				Log2.LogNoteD(null);
				return null;
			}
			if (h + i > g.Length)
			{
				Log2.LogStep("Not enough data.");
				return null;
			}
			byte[] array = ArrayHelper.CopyRange<byte>(g, h, i, true, j);
			if (array == null)
			{
				return null;
			}
			if (!EncryptedStore.BlowfishDecryptRange(f, array, j, array.Length - j))
			{
				Log2.LogStep("Could not decrypt data.");
				return null;
			}
			return array;
		}
		public static bool EncryptSegmentInPlace(string f, byte[] g, int h, int i)
		{
			try
			{
				// The slice is encrypted in a scratch buffer and written back only when encryption
				// succeeds, so a failure leaves g unchanged. A null g or an h and i outside the
				// array make BlockCopy throw, and that exception becomes a logged false.
				byte[] array = new byte[i];
				Buffer.BlockCopy(g, h, array, 0, i);
				if (!EncryptedStore.BlowfishEncryptInPlace(f, array, 0))
				{
					return false;
				}
				Buffer.BlockCopy(array, 0, g, h, i);
				return true;
			}
			catch (Exception value)
			{
				Log2.LogException(value, null);
			}
			return false;
		}
		private static byte[] CompressBytes(byte[] f)
		{
			// EnsureLoaded runs before every zlib call in this class, including decompression and
			// range inflation.
			ZlibLoader.EnsureLoaded();
			try
			{
				// CompressBuffer produces zlib-format output, which is why UncompressBuffer and
				// ZlibStream in Decompress mode read it back.
				return ZlibStream.CompressBuffer(f);
			}
			catch (Exception value)
			{
				Log2.LogException(value, null);
			}
			return null;
		}
		private static byte[] DecompressBytes(byte[] f)
		{
			ZlibLoader.EnsureLoaded();
			try
			{
				return ZlibStream.UncompressBuffer(f);
			}
			catch (Exception value)
			{
				Log2.LogException(value, null);
			}
			return null;
		}
		private static byte[] InflateRange(byte[] f, int g, int h, int i)
		{
			ZlibLoader.EnsureLoaded();
			try
			{
				return PayloadCodec.InflateRangeCore(f, g, h, i);
			}
			catch (Exception value)
			{
				Log2.LogException(value, null);
			}
			return null;
		}
		private static byte[] InflateRangeCore(byte[] f, int g, int h, int i)
		{
			// This MemoryStream reads the slice f[g..g+h) directly from the existing array without
			// copying it.
			using (MemoryStream memoryStream = new MemoryStream(f, g, h))
			{
				Stream stream = new ZlibStream(memoryStream, CompressionMode.Decompress);
				if (i > 0)
				{
					return PayloadCodec.ReadAllWithOffset(stream, i);
				}
				return PayloadCodec.ReadAllWithOffset(stream, 0);
			}
		}
		/// <summary>
		/// The zlib stream is read in 1024-byte chunks until Read returns 0, and the using block
		/// then disposes that stream. The collected bytes are copied into a new array after g zero
		/// bytes. For example, 2500 decompressed bytes with g 4 are read as 1024, 1024 and 452
		/// bytes, and the result is 2504 bytes long with indices 0 to 3 left at zero.
		/// </summary>
		private static byte[] ReadAllWithOffset(Stream f, int g)
		{
			byte[] array = new byte[1024];
			byte[] result;
			using (MemoryStream memoryStream = new MemoryStream())
			{
				using (f)
				{
					int count;
					while ((count = f.Read(array, 0, array.Length)) != 0)
					{
						memoryStream.Write(array, 0, count);
					}
				}
				memoryStream.Flush();
				memoryStream.Position = 0L;
				// If the decompressed length is larger than int can hold, the checked cast throws
				// OverflowException, which InflateRange catches and turns into a logged null.
				byte[] array2 = new byte[g + checked((int)memoryStream.Length)];
				memoryStream.Read(array2, g, array2.Length - g);
				result = array2;
			}
			return result;
		}
	}
}
