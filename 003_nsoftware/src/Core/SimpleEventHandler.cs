/*
 * Declares a callback that receives only the sender object.
 */
using System.Runtime.CompilerServices;
namespace Core {
	 public delegate void SimpleEventHandler(object Sender);
}
