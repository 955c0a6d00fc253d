/*
 * Opens a file for writing as a byte stream; every constructor chains to the last one, which picks
 * append or create mode and by default shares nothing.
 */
using System;
using FileWriting;

namespace FileWriting {
    internal class FileSink : ByteStream {
        internal FileSink(FilePath path) : this(path.GetPath(), false) {
        }

        /// <summary>
        /// Resolves the path with GetFullPath, whereas the single-argument overload uses GetPath.
        /// </summary>
        internal FileSink(FilePath path, bool append) : this(path.GetFullPath(), append) {
        }

        internal FileSink(String path) : this(path, false) {
        }

        internal FileSink(String path, bool append) : this(path, append, System.IO.FileShare.None) {
        }

        internal FileSink(String path, bool append, System.IO.FileShare share) {
            try {
                // Append keeps existing content, and Create starts the file empty.
                baseStream = FilePath.OpenFile(path, (append ? System.IO.FileMode.Append : System.IO.FileMode.Create),
                                          System.IO.FileAccess.Write, share);
            } catch (System.Exception ce) {
                // Callers see any failure as an IOException that keeps the original message and
                // cause.
                throw (new System.IO.IOException(ce.Message, ce));
            }
        }
    }
}
