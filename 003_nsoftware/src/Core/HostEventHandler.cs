/*
 * Declares a callback that receives only a host string, with no sender argument.
 */
using System.Runtime.CompilerServices;
namespace Core {
	 public delegate void HostEventHandler(string Host);
}
