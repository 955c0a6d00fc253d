/*
 * Declares a callback that carries the sender and one file name.
 */
using System.Runtime.CompilerServices;
namespace Core {
	 public delegate void FileEventHandler(object Sender, string Filename);
}
