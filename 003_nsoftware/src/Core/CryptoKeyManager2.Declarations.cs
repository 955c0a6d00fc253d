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

		public byte[] ExportKeyBytes(int format, int keyType, string password)
		{
			ValueUtilities.ThrowWithCode(1048577, "Unsupported operation: the CryptoKeyManager engine is not built");
			return null;
		}
	}
}
