/*
 * Declares a callback that lets the handler rewrite the AuthMethods string for a given UserID.
 */
namespace Collections {
	public delegate void AuthMethodsUpdateHandler(object Sender, string UserID, ref string AuthMethods);
}
