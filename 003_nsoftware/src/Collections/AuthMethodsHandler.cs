/*
 * Declares a notification callback carrying a user, an auth method and the remaining methods, all
 * as strings.
 */
namespace Collections {
	public delegate void AuthMethodsHandler(object Sender, string UserID, string AuthMethod, string RemainingAuthMethods);
}
