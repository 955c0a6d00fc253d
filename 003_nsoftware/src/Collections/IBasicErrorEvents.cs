/*
 * Has the same two members as IAlertEvents, though the compiler treats the types as unrelated.
 */
namespace Collections {
public interface IBasicErrorEvents {
	void FireError(int ErrorCode, string Description);
	void FireNotification(string EventID, string EventParam);
}

}
