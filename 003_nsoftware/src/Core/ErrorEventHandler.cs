/*
 * Declares a callback that carries an integer error code and its text description, with no sender.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;
namespace Core {
	 public delegate void ErrorEventHandler(int ErrorCode, string Description);
}
