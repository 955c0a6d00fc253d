/*
 * Declares a notification carrying only the sender; NotifyHandler has exactly the same signature.
 */
using System.Security;

namespace Collections {
	public delegate void SimpleNotifyHandler(object Sender);
}
