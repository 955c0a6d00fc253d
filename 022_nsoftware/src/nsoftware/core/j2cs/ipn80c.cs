/*
 * Opens a file read-only with shared read access into the inherited fp stream.
 */
namespace nsoftware.core.j2cs
{
    internal class ipn80c : ipn80l
    {
        internal ipn80c(string path)
        {
            try
            {
                fp = ipn80h.a(path, System.IO.FileMode.Open, System.IO.FileAccess.Read, System.IO.FileShare.Read);
            }
            catch (System.Exception error)
            {
                // Every failure, including a missing file, becomes an IOException that carries the
                // original as its inner exception.
                throw new System.IO.IOException(error.Message, error);
            }

        }

    }

}
