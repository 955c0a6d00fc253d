using System;
using System.IO;

namespace ipc220B
{
    /// <summary>
    /// All constructors chain to the four-argument one; by default the file is overwritten and not
    /// shared.
    /// </summary>
    internal sealed class FileOutputStream : QEE
    {
        /// <summary>
        /// Initializes a new instance of the current class for the specified file.
        /// </summary>
        internal FileOutputStream(Qkf file) : this(file.x(), false) { }

		/// <summary>
        /// Initializes a new instance of the current class for the specified file.
        /// </summary>
        /// <param name="filename">The file to open.</param>
        internal FileOutputStream(string filename) : this(filename, false) { }

        /// <summary>
        /// Initializes a new instance for the specified file with the option to append or overwrite.
        /// </summary>
        /// <param name="filename">The file to open.</param>
        /// <param name="append">True to append, false to overwrite.</param>
        internal FileOutputStream(string filename, bool append) : this(filename, append, FileShare.None)
        {
        }

		/// <summary>
        /// Initializes a new instance for the specified file with the option to append or overwrite.
        /// </summary>
        /// <param name="filename">The file to open.</param>
        /// <param name="append">True to append, false to overwrite.</param>
		/// <param name="fileShare">Specifies the type of access other threads have to the file.</param>
        internal FileOutputStream(string filename, bool append, FileShare fileShare)
        {
            try
            {
                // Append keeps existing contents and writes at the end, which .NET permits only
                // with write access; Create truncates or creates the file.
                this.P = Qkf.G(filename, append ? FileMode.Append : FileMode.Create, FileAccess.Write, fileShare);
            }
            catch(Exception e)
            {
                // Every failure, including argument or permission errors, surfaces as IOException,
                // keeping the original message and exception as inner cause.
                throw new IOException(e.Message, e);
            }
        }
    }
}
