/*
 * Declares the callback shape for one authentication attempt: sender, user, method tried and
 * methods still remaining.
 */
using System.Runtime.CompilerServices;
namespace Core {
	 public delegate void AuthAttemptEventHandler(object Sender, string UserID, string AuthMethod, string RemainingAuthMethods);
}
