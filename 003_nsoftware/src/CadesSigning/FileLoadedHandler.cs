/*
 * A notification callback that passes the sender and a single file name.
 */
namespace CadesSigning
{
    public delegate void FileLoadedHandler(object Sender, string Filename);
}
