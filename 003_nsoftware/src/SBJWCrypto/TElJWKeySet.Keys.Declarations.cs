// Minimal declaration (replaces TElJWKeySet.Declarations.cs now that TElJWKey is written): the JSON Web Key set is
// absent from the first commit.
// Only the members CryptoKeyStorage's engine (Core.Pkcs11KeyStorage.TryImportJwkSet) names: loading raises "unsupported", which
// that caller takes as "not a key set" and hands the data to the generic importer. Its entries are the written TElJWKey; the set stays empty,
// so TElJWSignature's key-set paths find no key.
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

		// The HTTP server's token validation keys (TElSimpleHTTPSServer): clearing the empty set does nothing; adding a key or
		// saving the set raises "unsupported".
		public void Clear()
		{
		}

		public void AddKey(TElJWKey Key)
		{
			throw new EElJWCryptoError("JSON Web Key sets are not in the build");
		}

		public TElJWKey this[int Index] { get { return GetKey(Index); } }

		public SBJSON.TElJsonObject SaveToJSON(bool IncludePrivate, bool IncludeUse)
		{
			throw new EElJWCryptoError("JSON Web Key sets are not in the build");
		}

		public TElJWKey GetKey(int Index)
		{
			throw new System.ArgumentOutOfRangeException("Index");
		}

		// The set is always empty: no key is found.
		public TElJWKey GetBetterKey(string KeyID, TSBJWKeyUse KeyUse, TSBJWKeyType KeyType, int Bits, int Index)
		{
			return null;
		}

		public void LoadFromJSON(SBJSON.TElJsonObject JSON, TSBJWKeyUse Use)
		{
			throw new EElJWCryptoError("JSON Web Key sets are not in the build");
		}
	}
}
