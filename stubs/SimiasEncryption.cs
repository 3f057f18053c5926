// Stands in for Simias.Encryption.Blowfish (the Blowfish cipher of the Novell Simias code base), as
// App/Core/EncryptedStore.cs enciphers and deciphers byte ranges in place with it. Hands on to
// BouncyCastle.Cryptography's BlowfishEngine: ECB over 8-byte blocks, big-endian halves, as
// the original. BouncyCastle takes keys of 4 to 56 bytes; another length throws ArgumentException.
using System;
using Org.BouncyCastle.Crypto.Engines;
using Org.BouncyCastle.Crypto.Parameters;

namespace Simias.Encryption
{
	public class Blowfish
	{
		private const int BlockSize = 8;

		private readonly BlowfishEngine encipherEngine = new BlowfishEngine();
		private readonly BlowfishEngine decipherEngine = new BlowfishEngine();

		public Blowfish(byte[] key)
		{
			encipherEngine.Init(true, new KeyParameter(key));
			decipherEngine.Init(false, new KeyParameter(key));
		}

		/// <summary>
		/// Enciphers length bytes of data from offset on, in place; length must be a multiple of 8.
		/// </summary>
		public void Encipher(byte[] data, int length, int offset)
		{
			Process(encipherEngine, data, length, offset);
		}

		/// <summary>
		/// Deciphers length bytes of data from offset on, in place; length must be a multiple of 8.
		/// </summary>
		public void Decipher(byte[] data, int length, int offset)
		{
			Process(decipherEngine, data, length, offset);
		}

		private static void Process(BlowfishEngine engine, byte[] data, int length, int offset)
		{
			if (length % BlockSize != 0)
			{
				throw new ArgumentException("Invalid length: " + length + " is not a multiple of " + BlockSize + ".", nameof(length));
			}
			for (int i = offset; i < offset + length; i += BlockSize)
			{
				engine.ProcessBlock(data, i, data, i);
			}
		}
	}
}
