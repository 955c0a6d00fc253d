// Written from its caller (SBMSKeyBlob.EncodeRSAPublicKey): the ASN.1 universal tag enumeration is absent from the first commit.
// Only the member called.
namespace SBASN1
{
	public enum TSBASN1CommonTags
	{
		SB_ASN1_SEQUENCE = 0x30
	}
}
