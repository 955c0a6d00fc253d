/*
 * Opens a file for writing, either appending to it or creating and truncating it, and reports any
 * failure to open as an IOException.
 */
namespace norviNor
{
    using System;
    using System.IO;

    internal sealed class FileOutputStream : Vhl
    {
        internal FileOutputStream(VOO file) : this(file.h(), false) { }

        internal FileOutputStream(VOO file, bool append) : this(file.O(), append) { }

        internal FileOutputStream(string path) : this(path, false) { }

        /// <summary>
        /// FileShare.None is the default, so no other handle can open the file while this stream
        /// holds it.
        /// </summary>
        internal FileOutputStream(string path, bool append) : this(path, append, FileShare.None) { }

        internal FileOutputStream(string path, bool append, FileShare share)
        {
            try
            {
                // FileMode.Create truncates an existing file, while FileMode.Append keeps its
                // content and writes after it.
                g = VOO.x(path, append ? FileMode.Append : FileMode.Create, FileAccess.Write, share);
            }
            catch (Exception e)
            {
                // The original exception is kept as InnerException.
                throw new IOException(e.Message, e);
            }
        }
    }
}
