// Written from its callers (the KMIP objects, messages and servers): the absent __Global of SBKMIPConstants, with the
// values of the KMIP specification (Encoding Option, Credential Type enumerations).
namespace SBKMIPConstants
{
	public class __Global
	{
		public const int SB_KMIP_ENCODING_OPTION_NO_ENCODING = 1;
		public const int SB_KMIP_ENCODING_OPTION_TTLV_ENCODING = 2;

		public const int SB_KMIP_CREDENTIAL_TYPE_DEVICE = 2;
	}
}
