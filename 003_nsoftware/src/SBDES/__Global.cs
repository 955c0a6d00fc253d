// Written from its callers (the first-commit TElBuiltInDESSymmetricCrypto/TElBuiltIn3DESSymmetricCrypto in SBCryptoProvBuiltInSym):
// the SBDES unit is absent from the first commit. DES itself is BouncyCastle's DesEngine; a "schedule" here holds the direction
// (1 = encrypt, 0 = decrypt) and the 8-byte key as two big-endian words, and a block is two big-endian 32-bit halves.
using Org.BouncyCastle.Crypto.Engines;
using Org.BouncyCastle.Crypto.Parameters;

namespace SBDES
{
	public partial class __Global
	{
		static uint[] Schedule(byte[] Key, bool Encrypt)
		{
			return new uint[] { Encrypt ? 1u : 0u, BE(Key, 0), BE(Key, 4) };
		}

		static uint BE(byte[] B, int I)
		{
			return (uint)(B[I] << 24 | B[I + 1] << 16 | B[I + 2] << 8 | B[I + 3]);
		}

		static void PutBE(uint V, byte[] B, int I)
		{
			B[I] = (byte)(V >> 24); B[I + 1] = (byte)(V >> 16); B[I + 2] = (byte)(V >> 8); B[I + 3] = (byte)V;
		}

		public static void ExpandKeyForEncryption(byte[] Key, ref uint[] ExpandedKey)
		{
			ExpandedKey = Schedule(Key, true);
		}

		public static void ExpandKeyForDecryption(byte[] Key, ref uint[] ExpandedKey)
		{
			ExpandedKey = Schedule(Key, false);
		}

		/// <summary>One DES operation on the block (B0, B1) in the schedule's direction.</summary>
		public static void Encrypt(ref uint B0, ref uint B1, uint[] ExpandedKey)
		{
			byte[] Key = new byte[8], Block = new byte[8];
			PutBE(ExpandedKey[1], Key, 0); PutBE(ExpandedKey[2], Key, 4);
			PutBE(B0, Block, 0); PutBE(B1, Block, 4);
			DesEngine Engine = new DesEngine();
			Engine.Init(ExpandedKey[0] == 1, new KeyParameter(Key));
			Engine.ProcessBlock(Block, 0, Block, 0);
			B0 = BE(Block, 0); B1 = BE(Block, 4);
		}

		/// <summary>Three DES operations in turn (EDE with schedules built encrypt/decrypt/encrypt, or the reverse for decryption).</summary>
		public static void EncryptEDE(ref uint B0, ref uint B1, uint[] Key1, uint[] Key2, uint[] Key3)
		{
			Encrypt(ref B0, ref B1, Key1);
			Encrypt(ref B0, ref B1, Key2);
			Encrypt(ref B0, ref B1, Key3);
		}
	}
}
