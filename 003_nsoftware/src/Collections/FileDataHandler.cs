/*
 * Same signature as FileInfoHandler; one method fits both, but an instance of one type can't be
 * assigned to the other.
 */
namespace Collections {
	public delegate void FileDataHandler(object Sender, string FileName, long FileSize, int DataSource);
}
