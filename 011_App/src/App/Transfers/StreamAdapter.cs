using System;
using System.IO;

namespace App.Transfers
{
  /// <summary>
  /// A stream given to the engine (SetUploadStream/SetDownloadStream) or opened by it.
  /// </summary>
  class StreamAdapter
  {
    public Stream BaseStream;

    public StreamAdapter(Stream stream)
    {
      BaseStream = stream;
    }

    public static explicit operator StreamAdapter(Stream stream)
    {
      return stream == null ? null : new StreamAdapter(stream);
    }

    public bool CanSeek() { return BaseStream.CanSeek; }

    /// <summary>Length of the stream; IOException when it cannot tell.</summary>
    public long GetLength()
    {
      if (!BaseStream.CanSeek)
        throw new IOException("The stream length is not known.");
      return BaseStream.Length;
    }

    /// <summary>Moves to position: a seek, or reading up to it when the stream cannot seek.</summary>
    public void SeekTo(long position)
    {
      if (BaseStream.CanSeek)
      {
        BaseStream.Seek(position, SeekOrigin.Begin);
        return;
      }
      byte[] skip = new byte[8192];
      while (position > 0)
      {
        int count = BaseStream.Read(skip, 0, (int) Math.Min(skip.Length, position));
        if (count <= 0)
          throw new IOException("End of stream before the start position.");
        position -= count;
      }
    }

    /// <summary>Reads up to count bytes; the end of the stream before any byte is an error.</summary>
    public int Read(byte[] buffer, int offset, int count)
    {
      int read = BaseStream.Read(buffer, offset, count);
      if (read <= 0 && count > 0)
        throw new IOException("Unexpected end of stream.");
      return read;
    }

    public virtual void Write(byte[] buffer, int offset, int count) { BaseStream.Write(buffer, offset, count); }
    public virtual void Flush() { BaseStream.Flush(); }
    public virtual void Close() { BaseStream.Close(); }
  }

  /// <summary>A local file opened for reading.</summary>
  class FileReaderStream : StreamAdapter
  {
    public FileReaderStream(String path) : base(new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
    {
    }

    /// <summary>Fills as much of buffer as the file has left; 0 at its end.</summary>
    public int FillBuffer(byte[] buffer)
    {
      return BaseStream.Read(buffer, 0, buffer.Length);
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
    public static LocalFile CreateTemp(String dir)
    {
      String file = Path.Combine(String.IsNullOrEmpty(dir) ? Path.GetTempPath() : dir, Path.GetRandomFileName());
      File.Create(file).Close();
      return new LocalFile(file);
    }

    public String GetPath() { return path; }
    public bool Exists() { return File.Exists(path); }
    public long GetLength() { return File.Exists(path) ? new FileInfo(path).Length : 0; }
    public void Create() { File.Create(path).Close(); }
    public void Delete() { File.Delete(path); }
  }
}
