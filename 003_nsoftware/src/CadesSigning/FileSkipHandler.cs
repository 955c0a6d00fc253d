/*
 * A callback per file name and timestamp; the handler may set the ref Skip flag.
 */
namespace CadesSigning
{
    public delegate void FileSkipHandler(object Sender, string Filename, string Timestamp, ref bool Skip);
}
