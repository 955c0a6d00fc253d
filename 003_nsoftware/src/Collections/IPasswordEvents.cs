/*
 * The password request returns its answer through the Password array, or cancels through Cancel.
 */
namespace Collections {
	public interface IPasswordEvents {
		void FirePasswordNeeded(string NeededFor, string[] Password, bool[] Cancel);
		void FireError(int ErrorCode, string Description);
		void FireNotification(string EventID, string EventParam);
	}
}
