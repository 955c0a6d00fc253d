/*
 * Gives a file name and a timestamp string; the handler may set the ref Skip.
 */
namespace App.Events
{
    public delegate void FileTimestampHandler(object Sender, string Filename, string Timestamp, ref bool Skip);
}
