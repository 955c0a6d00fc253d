// Absent from the first commit: the event sink of the OCSP server engine (Core.OcspServerComponent), written from
// its calls there; the public component that would implement it (the CamelCase OCSPServer) is in no file.
namespace Core
{
	public interface IServerEvents
	{
		void FireAccept(string RemoteAddress, int RemotePort, bool[] Accept);
		void FireAuthAttempt(long ConnectionId, string HTTPMethod, string URI, string AuthMethod, string Username, string Password, bool[] Allow);
		void FireConnect(long ConnectionId, string RemoteAddress, int RemotePort);
		void FireDisconnect(long ConnectionId);
		void FireError(long ConnectionId, int ErrorCode, bool Fatal, bool Remote, string Description);
		void FireNotification(string EventID, string EventParam);
		void FireStatusRequest(long ConnectionId, string HashAlgorithm, byte[] IssuerNameHash, byte[] IssuerKeyHash, byte[] CertificateSerial, int[] CertStatus, int[] Reason, string[] RevocationTime, string[] ThisUpdate, string[] NextUpdate);
		void FireTLSCertValidate(long ConnectionId, bool[] Accept);
		void FireTLSEstablished(long ConnectionId);
		void FireTLSShutdown(long ConnectionId);
	}
}
