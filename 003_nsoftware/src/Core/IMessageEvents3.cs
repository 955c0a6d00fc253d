/*
 * Declares only the two-argument error callback and the notification callback.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;
namespace Core {
	 public interface IMessageEvents3 {
		void FireError(int ErrorCode, string Description);
		void FireNotification(string EventID, string EventParam);
	}
}
