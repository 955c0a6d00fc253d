namespace App.OfficeEncryption {
/// <summary>
/// Minimal event set: errors and free-form notifications keyed by EventID.
/// </summary>
public interface ICoreEvents {
	void FireError(int ErrorCode, string Description);
	void FireNotification(string EventID, string EventParam);
}

} // end of namespace App.OfficeEncryption
