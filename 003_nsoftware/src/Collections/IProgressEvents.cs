/*
 * Declares error and notification callbacks plus a progress callback the implementer may cancel.
 */
namespace Collections {
public interface IProgressEvents {
	void FireError(int ErrorCode, string Description);
	void FireProgress(long Total, long Current, bool[] Cancel);
	void FireNotification(string EventID, string EventParam);
}

}
