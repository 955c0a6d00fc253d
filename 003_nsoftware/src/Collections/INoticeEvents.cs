/*
 * Has the same members as IAlertEvents, but a class must declare each interface separately.
 */
namespace Collections {
	public interface INoticeEvents {
		void FireError(int ErrorCode, string Description);
		void FireNotification(string EventID, string EventParam);
	}
}
