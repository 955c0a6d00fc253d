/*
 * A notification carrying a file name and its timestamp, both as strings.
 */
namespace CadesSigning
{
    public delegate void FileTimestampHandler(object Sender, string Filename, string Timestamp);
}
