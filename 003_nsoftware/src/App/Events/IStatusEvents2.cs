// Moved unchanged out of EventContracts.cs (a file of many interfaces, not built), so that UserManager can build on it.
namespace App.Events {
	public interface IStatusEvents2 {
		void FireError(int ErrorCode, string Description);
		void FireNotification(string EventID, string EventParam);
	}
}
