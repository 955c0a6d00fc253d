/*
 * Delegate whose ref string Valid lets a handler hand a verdict back to the caller.
 */
namespace Core
{
	public delegate void AuthenticationEventHandler(object Sender, string UserID, string AuthMethod, string AuthToken, string AuthMethodData, ref string Valid);
}
