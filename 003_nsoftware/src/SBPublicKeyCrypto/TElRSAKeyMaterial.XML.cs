// Written from its callers (TElXMLVerifier, for the plain rsa-pss signature method; TElXMLDecryptor's OAEP key transport;
// the CMS/OCSP units name them too): the hash algorithm of an RSA-PSS/OAEP key (default SHA-1, RFC 4055's default) and
// the OAEP label, held on the key material.
namespace SBPublicKeyCrypto
{
	public partial class TElRSAKeyMaterial
	{
		public int HashAlgorithm { get; set; } = SBConstants.__Global.SB_ALGORITHM_DGST_SHA1;

		public string StrLabel { get; set; } = "";
	}
}
