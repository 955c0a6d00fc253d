/*
 * Declares the simplest file callback here: just the sender and one file name string.
 */
namespace Collections {
public delegate void FilenameHandler(object Sender, string Filename);

}
