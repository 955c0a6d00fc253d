// Minimal declaration (issue 21): only the members Core/NativePgpKey.cs (its file constructor) names. The first-commit
// Core/KeyManager.cs (the PGPKeyManager engine) stays out: it needs the absent signature classes (TElPGPSignature on its
// subpackets), PgpUserCollection, NativeSignatureList and IKeyPassphraseEvents. Importing raises "unsupported".
namespace Core
{
	public class KeyManager : System.IDisposable
	{
		public KeyManager(object owner, object context) { }

		public NativePgpKey Key { get { return null; } }

		public void ImportFromFile(string fileName) { ValueUtilities.ThrowWithCode(1048581, "The PGP key manager is not in the build"); }

		public void Dispose() { }
	}
}
