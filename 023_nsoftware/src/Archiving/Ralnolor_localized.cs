/*
 * Buffers archive data either in memory or in a temporary file, and exposes it through one-way
 * Stream adapters. TempBufferStream picks its backing store in the constructor: a non-empty path
 * selects a temp file that is created lazily, and anything else selects a ByteBuffer. Writes
 * append to that store, add to a running byte count and pass every chunk to a ChecksumCalculator.
 * Reads advance a separate positionIO cursor. ReadStreamView and WriteStreamView forward calls to
 * one shared TempBufferStream and reject seeking, resizing and the opposite direction.
 */
using System;
using System.Runtime.InteropServices;
using System.IO;
using System.Xml.Serialization;
using System.Xml.Schema;
using System.Windows.Forms;
using System.Threading;
using Microsoft.Win32;

#pragma warning disable 1591

namespace Archiving {
  #region Managed IO Implementations.

  /// <summary>
  /// Holds no state of its own, so its reads advance the positionIO cursor of the wrapped
  /// TempBufferStream, which it shares with any direct caller of that buffer.
  /// </summary>
  internal sealed class ReadStreamView : System.IO.Stream {
    private TempBufferStream _stream = null;

    internal ReadStreamView(TempBufferStream  data) {
      _stream = data;
    }

    // override Read
    public override int Read([In, Out] byte[] buffer, int offset, int count) {
      return _stream.Read(buffer, offset, count);
    }
    // overrideReadAsync
    public async override System.Threading.Tasks.Task<int> ReadAsync(Byte[] buffer, int offset, int count, System.Threading.CancellationToken  cancellationToken) {
      return await _stream.ReadAsync(buffer, offset, count);
    }  

    public override bool CanRead {
      get { return true; }
    }

    public override bool CanSeek {
      get { return false; }
    }

    public override bool CanWrite {
      get { return false; }
    }

    public override void Flush() {
    }

    public override long Length {
      // GetPosition returns the size set through SetLength when that is positive, and otherwise
      // the total bytes written.
      get { return _stream.GetPosition(); }
    }

    public override long Position {
      get {
        // Returns the buffer's read cursor; the setter ignores its value because seeking is not
        // supported.
        return _stream.GetPosition2();
      }
      set {
      }
    }

    public override long Seek(long offset, System.IO.SeekOrigin origin) {
      throw new System.NotSupportedException("Not Support seek");
    }

    public override void SetLength(long value) {
      throw new System.NotSupportedException("Not Support set length");
    }

    public override void Write(byte[] buffer, int offset, int count) {
      throw new System.NotSupportedException("Not Support write");
    }
  }

  /// <summary>
  /// Every write goes through TempBufferStream.Write or WriteBytesAsync, so bytes written here are
  /// counted and checksummed the same way as direct writes.
  /// </summary>
  internal sealed class WriteStreamView : System.IO.Stream {
    private TempBufferStream _stream = null;

    internal WriteStreamView(TempBufferStream os) {
      _stream = os;
    }

    public override void Write(byte[] buffer, int offset, int count) {
      _stream.Write(buffer, offset, count);
    }

    public async override System.Threading.Tasks.Task WriteAsync(Byte[] buffer, int offset, int count, System.Threading.CancellationToken  cancellationToken) {
      await _stream.WriteBytesAsync(buffer, offset, count);
    }  

    public override bool CanRead {
      get { return false; }
    }

    public override bool CanSeek {
      get { return false; }
    }

    public override bool CanWrite {
      get { return true; }
    }

    public override void Flush() {
    }

    public override long Length {
      get {
        return _stream.GetPosition();
      }
    }

    public override long Position {
      get {
        // Reports totalBytes, the count of all bytes accepted by the buffer so far.
        return _stream.GetLength();
      }
      set {
      }
    }

    public override int Read(byte[] buffer, int offset, int count) {
      throw new System.NotSupportedException("Not support read");
    }

    public override long Seek(long offset, System.IO.SeekOrigin origin) {
      throw new System.NotSupportedException("Not support seek");
    }

    public override void SetLength(long value) {
      throw new System.NotSupportedException("Not support set length");
    }
  }
  #endregion // Managed IO Implementations.
  internal sealed class TempBufferStream : IInputStream2, IOutputStream2 {
    /// <summary>
    /// Set by SetLength; when positive it replaces totalBytes as the result of GetPosition.
    /// </summary>
    long inLen;
    ChecksumCalculator summary = new ChecksumCalculator();
    long totalBytes = 0; // written size
    /// <summary>
    /// Read cursor, kept apart from the write count; Close resets it to 0.
    /// </summary>
    long positionIO = 0;
    ByteBuffer memData = null;
    ReadWriteStream fileIO = null;
    ArchiveFile ioTemp = null;
    ArchiveFile tempPath = null;
    /// <summary>
    /// Fixed in the constructor, it decides for every later Read, Write, GetBuffer and
    /// GetTempFileStream call whether the file or memData is used.
    /// </summary>
    Boolean writeToTempFile = false;
    /// <summary>
    /// Both views are created on first request and then reused, so repeated GetStream calls return
    /// the same object.
    /// </summary>
    ReadStreamView inStream = null;
    WriteStreamView outStream = null;

    /// <summary>
    /// A null or empty path leaves tempPath null and allocates memData; any other path leaves
    /// memData null and defers file creation until the first file access.
    /// </summary>
    public TempBufferStream(String str) {
      if (str != null && str.Length > 0) {
        tempPath = new ArchiveFile(str);
        writeToTempFile = true;
      } else {
        memData = new ByteBuffer();
        writeToTempFile = false;
      }
    }

    /// <summary>
    /// Creates the file stream on the first call and caches it in fileIO; in memory mode it returns
    /// null.
    /// </summary>
    public ReadWriteStream GetTempFileStream() {
      if (writeToTempFile) {
        if (fileIO == null) {
          fileIO = CreateTempFileStream(tempPath);
        }
      }
      return fileIO;
    }

    private ReadWriteStream CreateTempFileStream(ArchiveFile tempPath) {
      try {
        // ioTemp is kept so that Close can call mP on it after closing fileIO.
        ioTemp = ArchiveFile.y("sevenzTemp", "tmpfile", tempPath);
        return new ReadWriteStream(ioTemp, "rw");
      } catch (System.IO.IOException ex) {
        // IOException is wrapped in ArchiveException, as on every file-mode path of this class.
        throw new ArchiveException(ex);
      }
    }

    public int Read(byte[] data, int offset, int len) {
      // Starting at -1 means a path that reads nothing returns 0 and leaves positionIO unchanged.
      long size = -1;

      if (writeToTempFile) {
        try {
          // s(0) is called only while positionIO is still 0; once a read has returned bytes, later
          // reads skip this call.
          if (positionIO <= 0) {
            GetTempFileStream().s(0);
          }
          size = GetTempFileStream().y(data, offset, len);
        }
        catch (System.IO.IOException ex) {
          throw new ArchiveException(ex);
        }
      } else {
        // Example: with q() at 10, positionIO 6 and len 8, size is min(4, 8) = 4. memData.s is
        // called with 6 and 10, its first 4 bytes go to data starting at offset, and positionIO
        // becomes 10.
        long avaliableDataSize =
          memData.q() - positionIO;
        if (avaliableDataSize > 0) {
          size = System.Math.Min(avaliableDataSize, len);
          if (size > 0) {
            byte[] tmpData = memData.s(
              (int)positionIO,
              (int)(positionIO + size));
            for (int i = 0; i < size; ++i)
              data[offset + i] = tmpData[i];
          }
        }
      }

      if (size > 0)
        positionIO += size;

      // Any negative size, including the initial -1, is returned as 0.
      if (size < 0)
        return 0;
      return (int)size;
    }

    /// <summary>
    /// Follows the same steps and cursor rules as Read, but awaits the file read.
    /// </summary>
    public async System.Threading.Tasks.Task<int> ReadAsync(byte[] data, int offset, int len) {
      long size = -1;

      if (writeToTempFile) {
        try {
          if (positionIO <= 0) {
            GetTempFileStream().s(0);
          }
          size = await GetTempFileStream().s(data, offset, len);
        }
        catch (System.IO.IOException ex) {
          throw new ArchiveException(ex);
        }
      } else {
        long avaliableDataSize =
          memData.q() - positionIO;
        if (avaliableDataSize > 0) {
          size = System.Math.Min(avaliableDataSize, len);
          if (size > 0) {
            byte[] tmpData = memData.s(
              (int)positionIO,
              (int)(positionIO + size));
            for (int i = 0; i < size; ++i)
              data[offset + i] = tmpData[i];
          }
        }
      }

      if (size > 0)
        positionIO += size;

      if (size < 0)
        return 0;

      return (int)size;
    }

    /// <summary>
    /// Appends len bytes of buf, starting at offset, to the active store; memData.M receives an end
    /// index (offset + len), not a count.
    /// </summary>
    public void Write(byte[] buf, int offset, int len) {
      if (writeToTempFile) {
        try {
          GetTempFileStream().c(buf, offset, len);
        } catch (System.IO.IOException ex) {
          throw new ArchiveException(ex);
        }
      } else {
        try {
          memData.M(buf, offset, offset + len);
        }
        catch (System.Exception) {
          // Any exception from the in-memory append becomes ArchiveException code 153, which
          // points the user to the TempPath setting.
          throw new ArchiveException(153, "Out of memory, please set TempPath config.");
        }
      }
      // Counting and checksumming happen only after the store accepts the bytes, so a failed write
      // changes neither.
      totalBytes += len;
      summary.d(buf, (uint)offset, (uint)len);
    }

    /// <summary>
    /// Async counterpart of Write, with the same counting and checksum steps after the awaited
    /// append.
    /// </summary>
    public async System.Threading.Tasks.Task WriteBytesAsync(byte[] buf, int offset, int len) {
      if (writeToTempFile) {
        try {
          await GetTempFileStream().X(buf, offset, len);
        } catch (System.IO.IOException ex) {
          throw new ArchiveException(ex);
        }
      } else {
        try {
          memData.M(buf, offset, offset + len);
        }
        catch (System.Exception) {
          throw new ArchiveException(153, "Out of memory, please set TempPath config.");
        }
      }
      totalBytes += len;
      summary.d(buf, (uint)offset, (uint)len);
    }

    public long GetLength() {
      return totalBytes;
    }

    public int GetStatus() {
      // Returns summary.s() from the ChecksumCalculator that every write feeds, cast to int.
      return (int)(summary.s());
    }

    /// <summary>
    /// Drops fileIO, so a later file access in temp-file mode creates a fresh temp file. memData
    /// stays allocated, and totalBytes and inLen are kept; only the read cursor is reset.
    /// </summary>
    public void Close() {
      if (fileIO != null) {
        try {
          fileIO.M();
          fileIO = null;
          ioTemp.mP();
          ioTemp = null;
        }
        catch (System.IO.IOException ex) {
          throw new ArchiveException(ex);
        }
      }

      if (memData != null) {
        memData.M();
      }
      positionIO = 0;
    }

    /// <summary>
    /// Example: after 100 bytes are written with inLen 0 this returns 100; after SetLength(40) it
    /// returns 40.
    /// </summary>
    public long GetPosition() {
      if (inLen > 0)
        return inLen;
      else
        return totalBytes;
    }

    public void SetLength(long sz) {
      inLen = sz;
    }

    public byte[] GetBuffer() { // get buffer
      // In temp-file mode memData is null, so this throws instead of dereferencing it.
      if (writeToTempFile == true) {
        throw new ArchiveException("Not to support get buffer when it uses temp file.");
      }
      return memData.s();
    }

    public byte[] ToArray() { // get copy buffer
      // Returns null in temp-file mode, where memData is never created.
      if (memData != null) {
        return memData.h();
      } else {
        return null;
      }
    }

    public StreamWrapper GetStream() {
      if (inStream == null) {
        inStream = new ReadStreamView(this);
      }
      return (StreamWrapper)(System.IO.Stream)inStream;
    }

    /// <summary>
    /// Explicit interface member: the same object hands out a read view through the public
    /// GetStream and a write view only when called through IOutputStream2.
    /// </summary>
    StreamWrapper IOutputStream2.GetStream() {
      if (outStream == null) {
        outStream = new WriteStreamView(this);
      }
      return (StreamWrapper)(System.IO.Stream)outStream;
    }

    public long GetPosition2() {
      return positionIO;
    }

    public void Flush() {
    }
  }

  internal sealed class CodecNames // helper
  {
    /// <summary>
    /// Exact-match lookup from numeric codec id to display name; any unknown id yields an empty
    /// string.
    /// </summary>
    public static String GetCodecName(long _k) {
      if (_k == 3)
        return "Delta";
      if (_k == 196865)
        return "Lzma";
      if (_k == 50528515)
        return "BCJ";
      if (_k == 50528539)
        return "BCJ2";
      if (_k == 50528773)
        return "PPC";
      if (_k == 50529025)
        return "Alpha";
      if (_k == 50529281)
        return "IA64";
      if (_k == 50529537)
        return "ARM";
      if (_k == 50529797)
        return "M68";
      if (_k == 50530049)
        return "ARMT";
      if (_k == 50530309)
        return "Sparc";
      if (_k == 197633)
        return "PPMD";
      if (_k == 229121)
        return "Experimental";
      if (_k == 262658)
        return "BZip2";
      if (_k == 0)
        return "Copy";
      if (_k == 262408)
        return "Deflate";
      if (_k == 116459265)
        return "AES256";
      if (_k == 33)
        return "Lzma2";
      return "";
    }
  }
  #region Extra Classes
  /// <summary>
  /// Plain holder of four public, mutable ints set by the constructor.
  /// </summary>
  internal sealed class IntQuad {
    public int First;
    public int Second;
    public int Third;
    public int Fourth;

    public IntQuad(int first, int second, int third, int fourth) {
      this.First = first;
      this.Second = second;
      this.Third = third;
      this.Fourth = fourth;
    }
  }
  #endregion // Extra Classes
}

#pragma warning restore 1591
