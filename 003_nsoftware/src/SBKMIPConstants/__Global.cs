// Written from its callers (the KMIP objects, messages and servers): the absent __Global of SBKMIPConstants, with the
// values of the KMIP specification (Encoding Option, Credential Type, Operation, Batch Error Continuation Option, Attestation Type enumerations).
namespace SBKMIPConstants
{
	public class __Global
	{
		public const int SB_KMIP_ENCODING_OPTION_NO_ENCODING = 1;
		public const int SB_KMIP_ENCODING_OPTION_TTLV_ENCODING = 2;

		public const int SB_KMIP_CREDENTIAL_TYPE_DEVICE = 2;

		public const int SB_KMIP_OPERATION_CREATE = 1;

		public const int SB_KMIP_BATCH_ERROR_CONTINUATION_OPTION_CONTINUE = 1;
		public const int SB_KMIP_BATCH_ERROR_CONTINUATION_OPTION_STOP = 2;
		public const int SB_KMIP_BATCH_ERROR_CONTINUATION_OPTION_UNDO = 3;

		public const int SB_KMIP_ATTESTATION_TYPE_TPM_QUOTE = 1;
	}
}
