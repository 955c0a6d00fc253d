/*
 * Sets the base stream from ExpiryInfo._6mC called with Open mode, read access and ReadWrite
 * sharing. An IOException is rethrown as is, and any other failure is wrapped in a new
 * IOException.
 */
using System;
using System.IO;

namespace Asn1Support {
    internal class FileReadStream : ByteStream {
        internal FileReadStream(ExpiryInfo file) : this(file._3lf()) {
        }

        internal FileReadStream(string fileName) {
            try {
                baseStream = ExpiryInfo._6mC(fileName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
            }
            catch (IOException) {
                throw;
            }
            catch (Exception ex) {
                throw new IOException(ex.Message, ex);
            }
        }
    }
}
