/*
 * Declares error and notification callbacks plus a document-loaded callback whose Cancel array the
 * implementer can set.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;
namespace Core {
	 public interface IDocumentEvents {
		void FireError(int ErrorCode, string Description);
		void FireNotification(string EventID, string EventParam);
		void FireDocumentLoaded(bool[] Cancel);
	}
}
