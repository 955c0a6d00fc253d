// Minimal declaration (issue 21): TElJWEncryption is absent from the first commit; only the members Core.CryptoEngine names.
// The settings are held; encrypting and decrypting raise "unsupported".
namespace SBJWCrypto
{
	public class TElJWEncryption : TElJWCryptoBase
	{
		public TSBJWKeyAlgorithm KeyAlgorithm;
		public TSBJWEncAlgorithm EncAlgorithm;
		public TSBJWCompression Compression;
		public byte[] AddAuthData, Plaintext;
		public TSBJWDecryptionResult[] Results = new TSBJWDecryptionResult[0];

		public string EncryptToCompact(TElJWKey Key)
		{
			throw new EElJWCryptoError("JWE encryption is not in the build");
		}

		public SBJSON.TElJsonObject EncryptToJSON(TElJWKey Key)
		{
			throw new EElJWCryptoError("JWE encryption is not in the build");
		}

		public bool TryDecrypt(string Text, TElJWKey Key)
		{
			throw new EElJWCryptoError("JWE decryption is not in the build");
		}
	}
}
