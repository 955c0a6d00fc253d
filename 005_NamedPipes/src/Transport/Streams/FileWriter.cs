using System.IO;

namespace Transport.Streams {
  // Appending file writer used for session recording.
  internal class FileWriter {
    private FileStream file;
    public FileWriter(string path, bool append, FileShare share) {
      file = new FileStream(path, append ? FileMode.Append : FileMode.Create, FileAccess.Write, share);
    }
    // write
    public void WriteAndFlush(byte[] a) { file.Write(a, 0, a.Length); file.Flush(); }
    // close
    public void Close() { file.Close(); }
  }
}
