namespace Core
{
	// Written from its callers (Core.MailLoader raises these on its owner, which the public MailReader implements):
	// the events of a message decryption and signature check, absent from the first commit; only the members raised.
	public interface IDecryptionSignatureEvents
	{
		void FireChainValidated(string subjectRDN, int validationResult, int validationDetails);
		void FireDecryptionInfoNeeded(string issuerRDN, byte[] serialNumber, byte[] subjectKeyID);
		void FireSignatureFound(string issuerRDN, byte[] serialNumber, byte[] subjectKeyID, bool certFound, bool[] validateSignature, bool[] validateChain);
		void FireSignatureValidated(string issuerRDN, byte[] serialNumber, byte[] subjectKeyID, int validationResult);
	}
}
