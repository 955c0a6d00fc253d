// Minimal declaration (issue 21): the OpenPGP key classes SBXMLEnc's key lookup names (a PGP key as the key-encryption
// key). The first-commit SBPGPKeys classes stay out of the build: exporting a key's material raises "unsupported".
namespace SBPGPKeys
{
	public class TElPGPCustomPublicKey
	{
		public SBPublicKeyCrypto.TElPublicKeyMaterial ExportKeyMaterial() { throw new System.NotSupportedException("SBPGPKeys is not in the build"); }
	}

	public class TElPGPPublicKey : TElPGPCustomPublicKey
	{
		public TElPGPCustomSecretKey SecretKey;
	}

	public class TElPGPPublicSubkey : TElPGPCustomPublicKey
	{
		public TElPGPCustomSecretKey SecretKey;
	}

	public class TElPGPSecretKey : TElPGPCustomSecretKey
	{
		public TElPGPCustomPublicKey PublicKey;
	}

	public class TElPGPSecretSubkey : TElPGPCustomSecretKey
	{
		public TElPGPCustomPublicKey PublicKey;
	}
}
