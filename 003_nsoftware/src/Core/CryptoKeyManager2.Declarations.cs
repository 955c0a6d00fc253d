// Minimal declaration (issue 21): the members of the CryptoKeyManager engine Core.SshKeyManager names (ImportFromKeyMaterial).
// The first-commit Core/CryptoKeyManager2.cs (3,480 lines, the CryptoKeyManager component's engine) stays out of the build:
// its component is not brought in. The key is held; exporting it raises "unsupported".
namespace Core
{
	public class CryptoKeyManager2 : ProviderSettings
	{
		public CryptoKeyManager2(object owner, object context) : base(owner, context)
		{
		}

		public CryptoKey2 KeyMaterial { get; set; }

		// CryptoKeyStorage's engine (Core.Pkcs11KeyStorage) imports through these; the importer is in the engine not built.
		public void ImportKeyBytes(byte[] data, int format, string algorithm, string curve, string schemeParams, int keyType, string password)
		{
			ValueUtilities.ThrowWithCode(1048577, "Unsupported operation: the CryptoKeyManager engine is not built");
		}

		public void ImportKeyFromFile(string fileName, int format, string algorithm, string curve, string schemeParams, int keyType, string password)
		{
			ValueUtilities.ThrowWithCode(1048577, "Unsupported operation: the CryptoKeyManager engine is not built");
		}

		public void ImportKeyFromStream(System.IO.Stream stream, int format, string algorithm, string curve, string schemeParams, int keyType, string password)
		{
			ValueUtilities.ThrowWithCode(1048577, "Unsupported operation: the CryptoKeyManager engine is not built");
		}

		public byte[] ExportKeyBytes(int format, int keyType, string password)
		{
			ValueUtilities.ThrowWithCode(1048577, "Unsupported operation: the CryptoKeyManager engine is not built");
			return null;
		}
	}
}
