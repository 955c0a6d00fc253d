/*
 * Error, notification and progress callbacks; progress reports Total and Current and accepts
 * cancellation through Cancel.
 */
namespace App.OfficeEncryption {
public interface IProgressEvents {
	void FireError(int ErrorCode, string Description);
	void FireProgress(long Total, long Current, bool[] Cancel);
	void FireNotification(string EventID, string EventParam);
}

} // end of namespace App.OfficeEncryption
