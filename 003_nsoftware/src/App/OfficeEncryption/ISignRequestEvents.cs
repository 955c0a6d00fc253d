/*
 * Callbacks for a service that answers signing requests. It asks for a key secret by KeyID,
 * reports received parameters, lets FireSignRequest refuse a request through Allow, and reports
 * the finished Signature.
 */
namespace App.OfficeEncryption {
public interface ISignRequestEvents {
	void FireKeySecretNeeded(string KeyID, string[] KeySecret);
	void FireParameterReceived(string Name, string Value);
	void FireCustomParametersReceived(string Value);
	void FireSignRequest(int Meth, string HashAlgorithm, byte[] Hash, string KeyID, string Pars, string MethodPars, bool[] Allow);
	void FireSignRequestCompleted(int Meth, string HashAlgorithm, byte[] Hash, string KeyID, string Pars, string MethodPars, byte[] Signature);
	void FireError(int ErrorCode, string Description);
	/// <summary>
	/// Unlike the other external signing hooks, this one also passes MethodPars.
	/// </summary>
	void FireExternalSign(string OperationId, string HashAlgorithm, string Pars, string MethodPars, string Data, string[] SignedData);
	void FireNotification(string EventID, string EventParam);
	void FireTimestampRequest(string TSA, string TimestampRequest, string[] TimestampResponse, bool[] SuppressDefault);
	void FireTLSCertValidate(string ServerHostname, string ServerIP, bool[] Accept);
}

} // end of namespace App.OfficeEncryption
