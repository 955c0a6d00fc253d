/*
 * Only error codes and notification pairs pass through this callback contract.
 */
namespace App.OfficeEncryption {
public interface IDiagnosticEvents {
	void FireError(int ErrorCode, string Description);
	void FireNotification(string EventID, string EventParam);
}

} // end of namespace App.OfficeEncryption
