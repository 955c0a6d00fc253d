/*
 * Extends IRenderEvents with external signing, external decryption, timestamp requests and a
 * widget pre-render hook whose AddAnother and ResetAnother arrays the implementer may set.
 */
namespace App.OfficeEncryption {
public interface IRenderingEvents : IRenderEvents {
	void FireExternalSign(string OperationId, string HashAlgorithm, string Pars, string Data, string[] SignedData);
	void FireExternalDecrypt(string OperationId, string Algorithm, string Pars, string EncryptedData, string[] Data);
	void FireTimestampRequest(string TSA, string TimestampRequest, string[] TimestampResponse, bool[] SuppressDefault);
	void FirePreRenderWidget(bool[] AddAnother, bool[] ResetAnother);
}

} // end of namespace App.OfficeEncryption
