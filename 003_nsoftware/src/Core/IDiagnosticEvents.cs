/*
 * Groups two callbacks: an error code with its text, and a notification.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;
namespace Core {
	 public interface IDiagnosticEvents {
		void FireError(int ErrorCode, string Description);
		void FireNotification(string EventID, string EventParam);
	}
}
