/*
 * Declares a callback that names a file and gives its size as a long and an integer data source.
 */
using System.Runtime.CompilerServices;
namespace Core {
	 public delegate void FileDataSourceEventHandler(object Sender, string FileName, long FileSize, int DataSource);
}
