/*
 * Declares a password-request callback with writable Password and Cancel arrays, plus error and
 * notification callbacks.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;
namespace Core {
	 public interface IPasswordNeededEvents {
		void FirePasswordNeeded(string NeededFor, string[] Password, bool[] Cancel);
		void FireError(int ErrorCode, string Description);
		void FireNotification(string EventID, string EventParam);
	}
}
