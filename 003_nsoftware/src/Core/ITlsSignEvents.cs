namespace Core
{
	// Absent from the first commit; written from its callers: the events Core.SignerComponent (the MessageSigner engine) raises
	// on its owner, which implements this interface (nsoftware.SecureBlackbox.MessageSigner).
	public interface ITlsSignEvents
	{
		void FireNotification(string EventID, string EventParam);
		void FireTimestampRequest(string TSA, string TimestampRequest, string[] TimestampResponse, bool[] SuppressDefault);
		void FireTLSCertValidate(string ServerHost, string ServerIP, bool[] Accept);
	}
}
