/*
 * Declares a callback whose handler answers through the ref Proceed flag for the named tar file.
 */
namespace Collections {
public delegate void TarFileHandler(object Sender, string TarFilename, ref bool Proceed);

}
