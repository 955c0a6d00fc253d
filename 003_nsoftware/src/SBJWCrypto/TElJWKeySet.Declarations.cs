// Minimal declaration (issue 21): the JSON Web Key set is absent from the first commit (the JWK units rest on the absent JSON DOM).
// Only the members CryptoKeyStorage's engine (Core.Pkcs11KeyStorage.TryImportJwkSet) names: loading raises "unsupported", which
// that caller takes as "not a key set" and hands the data to the generic importer. Its entries are declared with the
// TSBJWKeyType form this caller compares (TElJWKey's declaration gives the SBJWKUtils integer form CryptoKey2 reads).
namespace SBJWCrypto
{
	public class TElJWKeySet : SBBaseClasses.TSBDisposableBase
	{
		public TElJWKeySet(SBBaseClasses.TSBComponentBase AOwner) : base()
		{
		}

		public int Count { get { return 0; } }

		public void LoadFromString(string Value, string Password, TSBJWKeyUse Use)
		{
			throw new EElJWCryptoError("JSON Web Key sets are not in the build");
		}

		public Entry GetKey(int Index)
		{
			throw new System.ArgumentOutOfRangeException("Index");
		}

		public class Entry
		{
			public TSBJWKeyType KeyType { get { return TSBJWKeyType.jwkUnknown; } }

			public void SaveToKeyMaterial(SBCustomCrypto.TElKeyMaterial KeyMaterial, bool IncludePrivate)
			{
				throw new EElJWCryptoError("JSON Web Key sets are not in the build");
			}
		}
	}
}
