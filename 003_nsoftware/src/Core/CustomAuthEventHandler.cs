/*
 * Declares a callback for a user's custom authentication method. AuthMethodPars and AuthMethodData
 * are ref strings that the handler may replace.
 */
using System.Runtime.CompilerServices;
namespace Core {
	 public delegate void CustomAuthEventHandler(object Sender, string UserID, string AuthMethod, ref string AuthMethodPars, ref string AuthMethodData);
}
