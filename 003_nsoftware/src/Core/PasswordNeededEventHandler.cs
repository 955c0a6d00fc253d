/*
 * Declares a callback that names what needs a password; the handler may set the ref Cancel.
 */
using System.Runtime.CompilerServices;
namespace Core {
	 public delegate void PasswordNeededEventHandler(object Sender, string PasswordTarget, ref bool Cancel);
}
