/*
 * Declares a callback passing a file name and its timestamp as strings, both by value.
 */
namespace Collections {
public delegate void FileTimestampHandler(object Sender, string Filename, string Timestamp);

}
