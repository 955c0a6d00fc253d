/*
 * Interface for raising an error with code and description, or a notification.
 */
namespace Core
{
	public interface IBasicEvents2
	{
		void FireError(int ErrorCode, string Description);
		void FireNotification(string EventID, string EventParam);
	}
}
