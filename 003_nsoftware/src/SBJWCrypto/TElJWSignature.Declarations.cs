// Minimal declaration (issue 21): the first-commit TElJWSignature/TElJWCryptoBase stay out (they rest on the absent JSON DOM);
// TElJWKey and TElJWEncryption are absent; only the members Core.JwsHashFunction and Core.CryptoEngine name. The settings are held; loading a key and signing raise
// "unsupported": the JWS path is not in the build.
namespace SBJWCrypto
{
	public class TElJWSignature : SBBaseClasses.TSBDisposableBase
	{
		public TSBJWSignAlgorithm Algorithm;
		public byte[] Payload;
		public SBJSON.TElJsonObject ProtectedHeader, UnprotectedHeader;
		public SBJSON.TElJsonArray ProtectedHeaders, UnprotectedHeaders;
		public string KeyHeaderParams, UnprotectedHeaderParams;

		public bool DetachedContent;
		public TSBJWValidationResult[] ValidationResults = new TSBJWValidationResult[0];

		public void Validate(string SignedText, TElJWKey Key)
		{
			throw new EElJWCryptoError("JWS validation is not in the build");
		}

		public string SignToCompact(TElJWKey Key)
		{
			throw new EElJWCryptoError("JWS signing is not in the build");
		}

		public SBJSON.TElJsonObject SignToJSON(TElJWKey Key)
		{
			throw new EElJWCryptoError("JWS signing is not in the build");
		}
	}

	// Core.CryptoEngine's JWE settings are held; encrypting and decrypting raise "unsupported".
	public class TElJWEncryption : SBBaseClasses.TSBDisposableBase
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

	public class TElJWKey : SBBaseClasses.TSBDisposableBase
	{
		public TSBJWKeyUse KeyUse;

		public TElJWKey(TElJWSignature Owner)
		{
		}

		public TElJWKey(TElJWEncryption Owner)
		{
		}

		public void AssignFromKeyMaterial(SBCustomCrypto.TElKeyMaterial KeyMaterial)
		{
			LoadFromKeyMaterial(KeyMaterial);
		}

		public void LoadFromKeyMaterial(SBCustomCrypto.TElKeyMaterial KeyMaterial)
		{
			throw new EElJWCryptoError("JWS keys are not in the build");
		}

		// No web key is ever loaded here (LoadFromKeyMaterial raises), so its contents are never there to read or save.
		public int KeyType
		{
			get { throw new EElJWCryptoError("JWS keys are not in the build"); }
		}

		public string KeyID
		{
			get { throw new EElJWCryptoError("JWS keys are not in the build"); }
		}

		public void SaveToKeyMaterial(SBCustomCrypto.TElKeyMaterial KeyMaterial, bool IncludePrivate)
		{
			throw new EElJWCryptoError("JWS keys are not in the build");
		}
	}
}
