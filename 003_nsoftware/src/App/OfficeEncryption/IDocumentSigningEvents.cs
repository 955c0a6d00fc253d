/*
 * Signing callbacks over IDocumentEvents: cancel after load, return an externally made signature,
 * or answer a timestamp request with a response and a SuppressDefault flag.
 */
namespace App.OfficeEncryption {
public interface IDocumentSigningEvents : IDocumentEvents {
	void FireDocumentLoaded(bool[] Cancel);
	void FireExternalSign(string OperationId, string HashAlgorithm, string Pars, string Data, string[] SignedData);
	void FireTimestampRequest(string TSA, string TimestampRequest, string[] TimestampResponse, bool[] SuppressDefault);
}

} // end of namespace App.OfficeEncryption
