// Moved unchanged out of EventContracts.cs (a file of many interfaces, not built), so that the MessageTimestamper engine can build on it.
namespace App.Events {
	public interface ITimestampEvents {
		void FireTLSCertValidate(string ServerHostname, string ServerIP, bool[] Accept);
		void FireError(int ErrorCode, string Description);
		void FireExternalSign(string OperationId, string HashAlgorithm, string Pars, string Data, string[] SignedData);
		void FireNotification(string EventID, string EventParam);
		/// <summary>
		/// TimestampResponse and SuppressDefault are filled in by element for the caller to read.
		/// </summary>
		void FireTimestampRequest(string TSA, string TimestampRequest, string[] TimestampResponse, bool[] SuppressDefault);
	}
}
