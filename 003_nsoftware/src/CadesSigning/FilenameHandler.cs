/*
 * A notification with sender and file name; it has the same shape as FileLoadedHandler.
 */
namespace CadesSigning
{
    public delegate void FilenameHandler(object Sender, string Filename);
}
