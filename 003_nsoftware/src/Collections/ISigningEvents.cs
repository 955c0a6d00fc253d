/*
 * Declares the callbacks for a signing service: key secrets, received parameters, sign requests
 * and their completion, external signing, timestamp requests and TLS certificate checks.
 * KeySecret, Allow, SignedData, TimestampResponse, SuppressDefault and Accept are arrays the
 * implementer writes to.
 */
namespace Collections {
	public interface ISigningEvents {
		void FireKeySecretNeeded(string KeyID, string[] KeySecret);
		void FireParameterReceived(string Name, string Value);
		void FireCustomParametersReceived(string Value);
		void FireSignRequest(int Meth, string HashAlgorithm, byte[] Hash, string KeyID, string Pars, string MethodPars, bool[] Allow);
		void FireSignRequestCompleted(int Meth, string HashAlgorithm, byte[] Hash, string KeyID, string Pars, string MethodPars, byte[] Signature);
		void FireError(int ErrorCode, string Description);
		/// <summary>
		/// Unlike the other FireExternalSign variants in this document, this one also passes
		/// MethodPars.
		/// </summary>
		void FireExternalSign(string OperationId, string HashAlgorithm, string Pars, string MethodPars, string Data, string[] SignedData);
		void FireNotification(string EventID, string EventParam);
		void FireTimestampRequest(string TSA, string TimestampRequest, string[] TimestampResponse, bool[] SuppressDefault);
		void FireTLSCertValidate(string ServerHostname, string ServerIP, bool[] Accept);
	}
}
