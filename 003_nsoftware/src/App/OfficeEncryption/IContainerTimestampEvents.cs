/*
 * Extends the container callbacks with external signing and timestamp requests, whose responses
 * come back through string arrays.
 */
using Core;
namespace App.OfficeEncryption {
public interface IContainerTimestampEvents : IContainerEvents {
	void FireExternalSign(string OperationId, string HashAlgorithm, string Pars, string Data, string[] SignedData);
	void FireTimestampRequest(string TSA, string TimestampRequest, string[] TimestampResponse, bool[] SuppressDefault);
}

} // end of namespace App.OfficeEncryption
