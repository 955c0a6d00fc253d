/*
 * Passes one file name string with the sender; nothing flows back.
 */
namespace App.Events
{
    public delegate void FilenameHandler(object Sender, string Filename);
}
