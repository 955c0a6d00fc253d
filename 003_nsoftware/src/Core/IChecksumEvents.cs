// Absent from the first commit, written from its callers: the events Core.AuthenticodeSigner2 raises on its owner
// (the AuthenticodeSigner component implements them).
namespace Core
{
	public interface IChecksumEvents
	{
		void FireChainElementDownload(int Kind, string CertRDN, string CACertRDN, string Location, int[] Action);
		void FireChainElementNeeded(int Kind, string CertRDN, string CACertRDN);
		void FireChainValidationProgress(string EventKind, string CertRDN, string CACertRDN, int[] Action);
		void FireError(int ErrorCode, string Description);
		void FireExternalSign(string OperationId, string HashAlgorithm, string Pars, string Data, string[] SignedData);
		void FireNotification(string EventID, string EventParam);
		void FireStart(int SpecifiedChecksum, int ActualChecksum, bool IsSigned, bool[] Cancel);
		void FireTimestampRequest(string TSA, string TimestampRequest, string[] TimestampResponse, bool[] SuppressDefault);
		void FireTLSCertNeeded(string Host, string CANames);
		void FireTLSCertValidate(string ServerHost, string ServerIP, bool[] Accept);
		void FireTLSEstablished(string Host, string Version, string Ciphersuite, byte[] ConnectionId, bool[] Abort);
		void FireTLSHandshake(string Host, bool[] Abort);
		void FireTLSShutdown(string Host);
	}
}
