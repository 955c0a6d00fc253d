/*
 * Declares a callback that delivers the sender and the text of one cookie.
 */
using System.Runtime.CompilerServices;
namespace Core {
	 public delegate void CookieEventHandler(object Sender, string CookieText);
}
