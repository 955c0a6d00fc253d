/*
 * Minimal signing contract: errors, notifications and an external signing hook returning
 * SignedData through an array.
 */
namespace App.OfficeEncryption {
public interface ISigningOperationEvents {
	void FireError(int ErrorCode, string Description);
	void FireNotification(string EventID, string EventParam);
	void FireExternalSign(string OperationId, string HashAlgorithm, string Pars, string Data, string[] SignedData);
}

} // end of namespace App.OfficeEncryption
