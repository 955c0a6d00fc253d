/*
 * Declares a callback that passes the sender and one line of text.
 */
using System.Runtime.CompilerServices;
namespace Core {
	 public delegate void TextLineEventHandler(object Sender, string TextLine);
}
