/*
 * Buffers single bytes in a 1000-byte array and forwards them, along with bulk data, to whichever
 * of an output stream and a blob copier is present. Pending bytes are always written out before
 * newer data, so byte order is kept. When there is only an output stream and its inputStream can
 * seek, positions can be recorded under names, jumped to, and returned from. The shared state is
 * poscopy, the count of pending bytes, and pos, the position saved before a jump.
 */
using System;
using System.IO;
using System.Threading.Tasks;

namespace zalveZo {
  internal sealed class CCallbackBuffer : CByteSink
  {
    /// <summary>
    /// Parallel lists: entry i of offsets is the stream position recorded for entry i of names.
    /// </summary>
    internal CObjectList names = new CObjectList();
    internal CObjectList offsets = new CObjectList();
    /// <summary>
    /// Position saved by SeekName before it jumps, and restored by SeekBack.
    /// </summary>
    internal long pos = 0;
    internal byte[] buffer = new byte[1000];
    /// <summary>
    /// Number of bytes in buffer not yet forwarded.
    /// </summary>
    internal int poscopy = 0;
    bool readonly_;
    

    public void SetReadOnly(bool value) {
      readonly_ = value;
    }
    

    private COutputStream outputStream;
    private CBlobCopier blobCopier;

    public CCallbackBuffer(COutputStream outputStream, CBlobCopier blobCopier) {
      this.outputStream = outputStream;
      this.blobCopier = blobCopier;
    }

    /// <summary>
    /// Calling with length 0 and null data only drains the pending buffer, which Finish, AddName
    /// and the seek methods rely on.
    /// </summary>
    public void ProcessBytes(byte[] data, int offset, int length)
    {
      if (poscopy != 0)
      {
        if (outputStream != null) outputStream.Write(buffer, 0, poscopy);
        if (blobCopier != null) blobCopier.Write(buffer, 0, poscopy);
        poscopy = 0;
      }
      if (length != 0)
      {
        if (outputStream != null) outputStream.Write(data, offset, length);
        if (blobCopier != null) blobCopier.Write(data, offset, length);
      }
    }

    /// <summary>
    /// Only the output stream is awaited; the blob copier is still written synchronously.
    /// </summary>
    public async Task ProcessBytesAsync(byte[] data, int offset, int length)
    {
      if (poscopy != 0)
      {
        if (outputStream != null) await outputStream.WriteAsync(buffer, 0, poscopy);
        if (blobCopier != null) blobCopier.Write(buffer, 0, poscopy);
        poscopy = 0;
      }
      if (length != 0)
      {
        if (outputStream != null) await outputStream.WriteAsync(data, offset, length);
        if (blobCopier != null) blobCopier.Write(data, offset, length);
      }
    }

    public void Finish()
    {
      ProcessBytes(null, 0, 0);
      if (outputStream != null) outputStream.Flush();
    }

    public async Task FinishAsync()
    {
      await ProcessBytesAsync(null, 0, 0);
      if (outputStream != null) await outputStream.FlushAsync();
    }

    /// <summary>
    /// Drains pending bytes, but flushes the device only when read-only was set, so otherwise
    /// nothing is flushed.
    /// </summary>
    public void FinishWithFlush()
    {
      ProcessBytes(null, 0, 0);
      if (outputStream != null)
        if (readonly_) outputStream.FlushDevice();
    }

    public void PutByte(int b)
    {
      // A full buffer is sent whole before storing, so the 1001st byte triggers a write of the
      // first 1000.
      if (poscopy == buffer.Length)
      {
        if (outputStream != null) outputStream.Write(buffer, 0, buffer.Length);
        if (blobCopier != null) blobCopier.Write(buffer, 0, buffer.Length);
        poscopy = 0;
      }
      buffer[poscopy++] = (byte) b;
    }

    public void AddName(string name)
    {
      if (outputStream != null && blobCopier == null && outputStream.inputStream.CanSeek)
      {
        // Draining first makes the recorded Position include bytes already passed to PutByte.
        ProcessBytes(null, 0, 0);
        names.Add(name);
        offsets.Add(outputStream.inputStream.Position);
      }
    }

    public bool SeekName(string name)
    {
      if ((blobCopier == null && outputStream != null && outputStream.inputStream.CanSeek) == false)
        return false;
      ProcessBytes(null, 0, 0);
      // Saved even when no name matches, so SeekBack returns here.
      pos = outputStream.inputStream.Position;
      // Searching from the end makes the latest of duplicate names win.
      for (int i = names.Count() - 1; i >= 0; i--)
      {
        if (((string)names.Get(i)).Equals((string) name))
        {
          outputStream.inputStream.Seek((long) offsets.Get(i), SeekOrigin.Begin);
          return true;
        }
      }
      return false;
    }

    /// <summary>
    /// pos stays 0 if SeekName never passed its check, so this then seeks to the start.
    /// </summary>
    public void SeekBack()
    {
      if ((blobCopier == null && outputStream != null && outputStream.inputStream.CanSeek) == false)
        return;
      ProcessBytes(null, 0, 0);
      outputStream.inputStream.Seek(pos, SeekOrigin.Begin);
    }

    /// <summary>
    /// True whenever any of the conditions that AddName and SeekName require fails.
    /// </summary>
    public bool CannotSeek()
    {
      if (blobCopier == null && outputStream != null && outputStream.inputStream.CanSeek)
        return false;
      return true;
    }
  }

}
