/*
 * Opens a file for writing, either truncating or appending, and turns any failure into an
 * IOException.
 */
namespace ralvanex {
    using System;
    using System.IO;

    internal sealed class FileOutputStream : LXX {
        internal FileOutputStream(string path) : this(path, false) { }
        internal FileOutputStream(string path, bool append) : this(path, append, System.IO.FileShare.None) { }
        internal FileOutputStream(string path, bool append, System.IO.FileShare share) {
            try {
                this.y = LnK.g(path, (append ? FileMode.Append : FileMode.Create), FileAccess.Write, share);
            } catch (System.Exception e) {
                // Wrapping keeps the original exception as the inner one while callers catch only
                // IOException.
                throw new System.IO.IOException(e.Message, e);
            }
        }
    }

}
