// Written from its callers (absent from the first commit): the rest of the decryptor's key unwrapping (the
// class is partial): the AES/Camellia/SEED key wrap of RFC 3394 (key unwrap with the default IV A6A6A6A6A6A6A6A6), and
// the unit's 3DES key-wrap IV (RFC 3217).
using SBXMLDefs;

namespace SBXMLEnc
{
	public partial class TElXMLDecryptor
	{
		protected internal byte[] KeyWrap_AES_CAMELLIA_SEED_Decrypt(int Algorithm, byte[] Data, byte[] KeyEncryptionKey)
		{
			int n = LengthOf(Data) / 8 - 1;
			if (LengthOf(Data) % 8 != 0 || n < 2)
				throw new EElXMLDecryptionError(XMLDERR_INVALID_KEYWRAP_DATA, "The length of the encrypted data in Key Wrap must be 16, 24, 32 and etc. bytes.");
			SBSymmetricCrypto.TElSymmetricCrypto crypto = new SBSymmetricCrypto.TElSymmetricCrypto(Algorithm, SBSymmetricCrypto.TSBSymmetricCryptoMode.cmECB, FCryptoProviderManager, null);
			SBSymmetricCrypto.TElSymmetricKeyMaterial key = new SBSymmetricCrypto.TElSymmetricKeyMaterial(FCryptoProviderManager, null);
			try
			{
				crypto.Padding = SBSymmetricCrypto.TSBSymmetricCipherPadding.cpNone;
				key.Key = KeyEncryptionKey;
				crypto.KeyMaterial = key;
				byte[] a = new byte[8];
				System.Array.Copy(Data, a, 8);
				byte[][] r = new byte[n][];
				for (int i = 0; i < n; i++)
				{
					r[i] = new byte[8];
					System.Array.Copy(Data, 8 * (i + 1), r[i], 0, 8);
				}
				byte[] b = new byte[16];
				for (int j = 5; j >= 0; j--)
					for (int i = n; i >= 1; i--)
					{
						long t = (long)n * j + i;
						for (int k = 0; k < 8; k++)
							b[k] = (byte)(a[k] ^ (byte)(t >> (8 * (7 - k))));
						System.Array.Copy(r[i - 1], 0, b, 8, 8);
						byte[] o = new byte[16];
						int size = 16;
						crypto.Decrypt(b, 0, 16, ref o, 0, ref size);
						System.Array.Copy(o, a, 8);
						System.Array.Copy(o, 8, r[i - 1], 0, 8);
					}
				for (int k = 0; k < 8; k++)
					if (a[k] != 0xA6)
						throw new EElXMLDecryptionError(XMLDERR_INVALID_KEYWRAP_DATA, "The encrypted data in Key Wrap is corrupted or Key Encryption Key (KEK) is incorrect.");
				byte[] Result = new byte[8 * n];
				for (int i = 0; i < n; i++)
					System.Array.Copy(r[i], 0, Result, 8 * i, 8);
				return Result;
			}
			finally
			{
				crypto.Free();
				key.Free();
			}
		}
	}

	public class __Global
	{
		public static readonly byte[] KeyWrap_TripleDES_IV = new byte[] { 0x4A, 0xDD, 0xA2, 0x2C, 0x79, 0xE8, 0x21, 0x05 };
	}
}
