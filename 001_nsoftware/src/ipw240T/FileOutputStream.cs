namespace ipw240T
{
    using System;
    using System.IO;

    internal sealed class FileOutputStream : XXt
    {
        internal FileOutputStream(XXN file)
            : this(file.kV(), false)
        {
        }

        internal FileOutputStream(XXN file, bool append)
            : this(file.kJ(), append)
        {
        }

        internal FileOutputStream(string path)
            : this(path, false)
        {
        }

        /// <summary>
        /// Defaults to FileShare.None, so no other handle may open the file while this stream holds
        /// it.
        /// </summary>
        internal FileOutputStream(string path, bool append)
            : this(path, append, FileShare.None)
        {
        }

        internal FileOutputStream(string path, bool append, FileShare share)
        {
            try
            {
                // With append false, FileMode.Create empties an existing file; with append true,
                // FileMode.Append writes after its end and creates it if absent.
                this.F = XXN.w(path, append ? FileMode.Append : FileMode.Create, FileAccess.Write, share);
            }
            catch (Exception e)
            {
                // Any failure is rethrown as IOException wrapping the original, so callers need
                // catch only that type.
                throw new IOException(e.Message, e);
            }
        }
    }
}
