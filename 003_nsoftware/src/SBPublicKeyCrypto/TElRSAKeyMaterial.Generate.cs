// Written from its callers (TElPublicKeyMaterial.Generate, as certificate, request and key generation call it):
// the RSA key material's key generation is absent. As its first-commit sibling TElECKeyMaterial: the provider key generates.
namespace SBPublicKeyCrypto
{
	public partial class TElRSAKeyMaterial
	{
		protected internal override void InternalGenerate(int Bits)
		{
			FCryptoKey.Generate(Bits, null, null, null);
		}
	}
}
