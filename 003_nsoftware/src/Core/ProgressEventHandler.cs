/*
 * Declares a callback with total and current counts and a ref Cancel that the handler may set.
 */
using System.Runtime.CompilerServices;
namespace Core {
	 public delegate void ProgressEventHandler(object Sender, long Total, long Current, ref bool Cancel);
}
