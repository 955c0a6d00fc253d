/*
 * Declares a callback for one file. DataSource, LocalPath and Skip are ref, so the handler can
 * change them before the caller continues.
 */
using System.Runtime.CompilerServices;
namespace Core {
	 public delegate void FileTransferEventHandler(object Sender, string FileName, long FileSize, ref int DataSource, ref string LocalPath, ref bool Skip);
}
