// Minimal declaration (issue 21): only the members Core/CommonHelpers.cs (the helper class every CamelCase component
// reaches through Core.ValueUtilities) names. The first-commit classes of this unit stay out of the build.
namespace SBPGPKeys
{
	public class TElPGPCustomSecretKey
	{
		public string Passphrase = "";

		public bool PassphraseValid() { throw new System.NotSupportedException("SBPGPKeys is not in the build"); }

		public SBPublicKeyCrypto.TElPublicKeyMaterial ExportKeyMaterial(bool Public) { throw new System.NotSupportedException("SBPGPKeys is not in the build"); }
	}
}
