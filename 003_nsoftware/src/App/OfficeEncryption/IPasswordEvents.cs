/*
 * Requests a password for NeededFor; the implementer fills Password or sets Cancel, both passed as
 * arrays.
 */
namespace App.OfficeEncryption {
public interface IPasswordEvents {
	void FirePasswordNeeded(string NeededFor, string[] Password, bool[] Cancel);
	void FireError(int ErrorCode, string Description);
	void FireNotification(string EventID, string EventParam);
}

} // end of namespace App.OfficeEncryption
