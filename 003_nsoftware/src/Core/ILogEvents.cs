/*
 * Declares the same two callbacks as IDiagnosticEvents: an error code with its text, and a
 * notification.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;
namespace Core {
	 public interface ILogEvents {
		void FireError(int ErrorCode, string Description);
		void FireNotification(string EventID, string EventParam);
	}
}
