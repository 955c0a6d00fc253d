/*
 * Opens a file for writing, either truncating or appending, and keeps the stream for this
 * IMibSource.
 */
namespace MibParsing {
    sealed internal class AppendableFileWriter : IMibSource {
        internal AppendableFileWriter(string path) : this(path, false) {
        }

        internal AppendableFileWriter(string path, bool append) : this(path, append, System.IO.FileShare.None) {
        }

        internal AppendableFileWriter(string path, bool append, System.IO.FileShare share) {
            try {
                // Append positions writes at the file's end, while Create truncates any existing
                // file.
                Stream = FileProbe.Open(path, append ? System.IO.FileMode.Append : System.IO.FileMode.Create, System.IO.FileAccess.Write, share);
            } catch (System.Exception exp) {
                // Every failure from opening surfaces as an IOException, with the original
                // exception kept as its inner exception.
                throw new System.IO.IOException(exp.Message, exp);
            }
        }
    }
}
