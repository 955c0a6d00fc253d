/*
 * Sets a write-only base stream from ExpiryInfo._6mC, using Append mode when append is set and
 * Create otherwise, with no sharing unless a FileShare is given. Every failure, IOException
 * included, is rethrown wrapped in a new IOException.
 */
using System;
using System.IO;

namespace Asn1Support {
    internal class FileWriteStream : ByteStream {
        /// <summary>
        /// Takes the name from _kMC, while the append overload takes it from _3lf.
        /// </summary>
        internal FileWriteStream(ExpiryInfo file) : this(file._kMC(), false) {
        }

        internal FileWriteStream(ExpiryInfo file, bool append) : this(file._3lf(), append) {
        }

        internal FileWriteStream(string fileName) : this(fileName, false) {
        }

        internal FileWriteStream(string fileName, bool append) : this(fileName, append, FileShare.None) {
        }

        internal FileWriteStream(string fileName, bool append, FileShare share) {
            try {
                baseStream = ExpiryInfo._6mC(fileName, append ? FileMode.Append : FileMode.Create, FileAccess.Write, share);
            }
            catch (Exception ex) {
                throw new IOException(ex.Message, ex);
            }
        }
    }
}
