/*
 * Converts between bytes and text over the 32-character Alphabet, five bits per character. Encode
 * splits the byte stream into 5-bit groups and pads with '=' to a multiple of eight characters,
 * and Decode strips that padding and packs the groups back into bytes.
 */
using System;
namespace App.Core
{
	public static class Base32Codec
	{
		public static readonly char[] Alphabet;
		public static byte[] Decode(string e)
		{
			if (string.IsNullOrEmpty(e))
			{
				throw new ArgumentNullException("input");
			}
			e = e.TrimEnd(new char[]
			{
				'='
			});
			int num = e.Length * 5 / 8;
			byte[] array = new byte[num];
			byte b = 0;
			byte b2 = 8;
			int num2 = 0;
			int num3 = 0;
			string text = e;
			for (int i = 0; i < text.Length; i++)
			{
				char e2 = text[i];
				int num4 = Base32Codec.CharToValue(e2);
				// b2 counts the free bits left in byte b. Starting from 8, the first value is
				// shifted left 3, which leaves 3 bits free.
				if (b2 > 5)
				{
					num2 = num4 << (int)(b2 - 5);
					b |= (byte)num2;
					b2 -= 5;
				}
				else
				{
					num2 = num4 >> (int)(5 - b2);
					b |= (byte)num2;
					array[num3++] = b;
					// Addition binds before the shift, so the value's unused low bits move to the
					// top of the next byte.
					b = (byte)(num4 << 3 + (int)b2);
					b2 += 3;
				}
			}
			if (num3 != num)
			{
				array[num3] = b;
			}
			return array;
		}
		public static string Encode(byte[] e)
		{
			if (e == null || e.Length == 0)
			{
				throw new ArgumentNullException("input");
			}
			int num = (int)(Math.Ceiling((double)e.Length / 5.0) * 8.0);
			char[] array = new char[num];
			byte b = 0;
			byte b2 = 5;
			int num2 = 0;
			byte[] array2 = e;
			for (int i = 0; i < array2.Length; i++)
			{
				byte b3 = array2[i];
				b |= (byte)(b3 >> (int)(8 - b2));
				array[num2++] = Base32Codec.ValueToChar(b);
				// When fewer than four bits are still wanted, a whole second 5-bit group fits in
				// this same byte.
				if (b2 < 4)
				{
					b = (byte)(b3 >> (int)(3 - b2) & 31);
					array[num2++] = Base32Codec.ValueToChar(b);
					b2 += 5;
				}
				b2 -= 3;
				b = (byte)(b3 << (int)b2 & 31);
			}
			if (num2 != num)
			{
				array[num2++] = Base32Codec.ValueToChar(b);
				while (num2 != num)
				{
					array[num2++] = '=';
				}
			}
			return new string(array);
		}
		private static int CharToValue(char e)
		{
			for (int i = 0; i < Base32Codec.Alphabet.Length; i++)
			{
				if (e == Base32Codec.Alphabet[i])
				{
					return i;
				}
			}
			throw new ArgumentException("Character '" + e + "' is not a Base32 character.", "c");
		}
		private static char ValueToChar(byte e)
		{
			if (e < 0 || (int)e >= Base32Codec.Alphabet.Length)
			{
				throw new ArgumentException("Byte " + e.ToString() + " is not a value Base32 value.", "b");
			}
			return Base32Codec.Alphabet[(int)e];
		}
		static Base32Codec()
		{
			Base32Codec.Alphabet = "ABCDEFGHIJKMNPQRSTUVWXYZ23456789".ToCharArray();
		}
	}
}
