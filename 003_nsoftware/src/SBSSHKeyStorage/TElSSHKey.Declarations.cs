// Minimal declarations: the TElSSHKey members the first-commit partials and Core.SshKeyManager name for the key
// forms this build does not read or write: security-key (SK) and ML-DSA keys. The parsers answer "not this form" (false);
// the generator raises the unit's "unsupported format" error.
using SBBaseClasses;

namespace SBSSHKeyStorage
{
	public partial class TElSSHKey
	{
		static ESecureBlackboxError Unsupported(string What)
		{
			return new ESecureBlackboxError(ErrorUnsupportedKeyFormat, "Unsupported key format: " + What);
		}

		protected internal bool ParsePublicKeyMLDSA(byte[] Blob, int Size) { return false; }
		protected internal bool ParsePublicKeyECDSASK(byte[] Blob, int Size) { return false; }
		protected internal bool ParsePublicKeyEdDSASK(byte[] Blob, int Size) { return false; }

		public void GenerateMLDSA(int ParamSet) { throw Unsupported("ML-DSA"); }
	}
}
