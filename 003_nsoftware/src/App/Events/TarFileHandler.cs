/*
 * Gives a tar file name; the handler may set the ref Proceed, which the raiser reads back.
 */
namespace App.Events
{
    public delegate void TarFileHandler(object Sender, string TarFilename, ref bool Proceed);
}
