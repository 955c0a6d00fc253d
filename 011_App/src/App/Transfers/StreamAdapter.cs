using System;
using System.IO;

namespace App.Transfers
{
  /// <summary>
  /// A stream given to the engine (SetUploadStream/SetDownloadStream) or opened by it.
  /// </summary>
  class StreamAdapter
  {
    public Stream A;

    public StreamAdapter(Stream stream)
    {
      A = stream;
    }

    public static explicit operator StreamAdapter(Stream stream)
    {
      return stream == null ? null : new StreamAdapter(stream);
    }

    public bool J() { return A.CanSeek; }

    /// <summary>Length of the stream; IOException when it cannot tell.</summary>
    public long t()
    {
      if (!A.CanSeek)
        throw new IOException("The stream length is not known.");
      return A.Length;
    }

    /// <summary>Moves to position: a seek, or reading up to it when the stream cannot seek.</summary>
    public void Z(long position)
    {
      if (A.CanSeek)
      {
        A.Seek(position, SeekOrigin.Begin);
        return;
      }
      byte[] skip = new byte[8192];
      while (position > 0)
      {
        int count = A.Read(skip, 0, (int) Math.Min(skip.Length, position));
        if (count <= 0)
          throw new IOException("End of stream before the start position.");
        position -= count;
      }
    }

    /// <summary>Reads up to count bytes; the end of the stream before any byte is an error.</summary>
    public int M(byte[] buffer, int offset, int count)
    {
      int read = A.Read(buffer, offset, count);
      if (read <= 0 && count > 0)
        throw new IOException("Unexpected end of stream.");
      return read;
    }

    public virtual void W(byte[] buffer, int offset, int count) { A.Write(buffer, offset, count); }
    public virtual void U() { A.Flush(); }
    public virtual void O() { A.Close(); }
  }

  /// <summary>A local file opened for reading.</summary>
  class FileReaderStream : StreamAdapter
  {
    public FileReaderStream(String path) : base(new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
    {
    }

    /// <summary>Fills as much of buffer as the file has left; 0 at its end.</summary>
    public int Wi(byte[] buffer)
    {
      return A.Read(buffer, 0, buffer.Length);
    }
  }

  /// <summary>A local file by path.</summary>
  class LocalFile
  {
    private String path;

    public LocalFile(String path)
    {
      this.path = path;
    }

    /// <summary>A new empty file with a unique name in dir (the system temp folder when empty).</summary>
    public static LocalFile j(String dir)
    {
      String file = Path.Combine(String.IsNullOrEmpty(dir) ? Path.GetTempPath() : dir, Path.GetRandomFileName());
      File.Create(file).Close();
      return new LocalFile(file);
    }

    public String t() { return path; }
    public bool q() { return File.Exists(path); }
    public long h() { return File.Exists(path) ? new FileInfo(path).Length : 0; }
    public void X() { File.Create(path).Close(); }
    public void f() { File.Delete(path); }
  }
}
