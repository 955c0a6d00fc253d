/*
 * Declares the error and notification pair plus a cancellable document-loaded callback.
 */
namespace Collections {
public interface IDocumentLoadEvents {
	void FireError(int ErrorCode, string Description);
	void FireNotification(string EventID, string EventParam);
	void FireDocumentLoaded(bool[] Cancel);
}

}
