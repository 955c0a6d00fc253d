/*
 * Four stream adapters connect the archive coders to System.IO.Stream. SegmentReadStream exposes a
 * window of a shared ReadStream, seeking the source to its own cursor before each read unless
 * seeking is deferred. ChunkWriteStream spreads one continuous written stream across the files a
 * folder lists, in FileIndices order: it opens each output from the store, checksums the bytes,
 * and records the CRC once the entry's size is reached. ChainReadStream works the other way,
 * joining per-file inputs into one readable stream and writing each file's checksum and read size
 * back onto its catalog entry. BufferedWriteStream gathers bytes in a fixed buffer and passes them
 * to a file sink or byte stream only on Flush.
 */
namespace Archive.Coders {
  internal partial class SegmentReadStream : System.IO.Stream, IOutputStream {
    /// <summary>
    /// The window runs from start to end, so offset 100 and length 50 give start=100, position=100
    /// and end=150. The source is seeked at once so that a deferred-seek read begins at the window
    /// start, and an IOException from that seek surfaces as ArchiveException.
    /// </summary>
    public SegmentReadStream(ReadStream source, long offset, long length) {
      this.source = source;
      start = offset;
      position = offset;
      end = offset + length;
      deferSeek = false;
      try {
        source.SeekTo(position);
      }
      catch (System.IO.IOException ex) {
        throw new ArchiveException(ex);
      }
    }

    /// <summary>
    /// With defer set, reads do not reposition the source and rely on it still sitting at position
    /// after the previous read, which holds only if nothing else moves the shared source in
    /// between.
    /// </summary>
    public void SetDeferSeek(bool defer) {
      deferSeek = defer;
    }

    public int RemainingLength() {
      // Bytes left in the window, for example 150 - 120 = 30.
      return (int)(end - position);
    }

    /// <summary>
    /// Returns the next byte masked to 0..255, or -1 once position reaches end.
    /// </summary>
    public int ReadSingleByte() {
      if (position == end) {
        return -1;
      }
      // position advances on every call, so with seeking deferred repeated calls still reach end
      // while the source advances by itself.
      if (!deferSeek) {
        source.SeekTo(position);
      }
      position++;
      return source.ReadSingle() & 0xFF;
    }

    public override int Read(byte[] data, int offset, int count) {
      // Clamps count to the bytes left in the window, so position 140, end 150 and count 32 read
      // at most 10.
      if (count > end - position) {
        count = (int)(end - position);
        if (count == 0) {
          // Signals end of window with 0, as expected from System.IO.Stream.Read.
          return 0;
        }
      }
      try {
        if (!deferSeek) {
          source.SeekTo(position);
        }
        // ReadBlock may return fewer bytes than requested, so only the returned count moves the
        // cursor.
        int read = source.ReadBlock(data, offset, count);
        if (read > 0) {
          // Advances by the bytes actually read, so a short read leaves the rest for the next
          // call.
          position += read;
        }
        return read;
      }
      catch (System.IO.IOException ex) {
        throw new ArchiveException(ex);
      }
    }

    /// <summary>
    /// A negative count moves nothing and returns 0, and the count is clamped to the window, so
    /// position 145, end 150 and a skip of 20 advance 5 and return 5. The source is seeked here
    /// only when seeking is deferred, because non-deferred reads seek before every read anyway.
    /// </summary>
    public long Skip(long count) {
      if (count < 0) {
        return 0L;
      }
      if (count > end - position) {
        count = end - position;
      }
      position += count;
      if (deferSeek) {
        try {
          source.SeekTo(position);
        }
        catch (System.IO.IOException ex) {
          throw new ArchiveException(ex);
        }
      }
      return count;
    }

    public long GetOffset() {
      // Window-relative offset, whereas Position reports the absolute source offset.
      return position - start;
    }

    public void ReleaseResources() {
    }

    public long GetSegmentLength() {
      return end - start;
    }

    public ArchiveCore.ByteStream ToHandle() {
      return ArchiveCore.ByteStream.FromStream(this);
    }

    public override bool CanRead {
      get {
        return true;
      }
    }

    public override bool CanSeek {
      get {
        return true;
      }
    }

    public override bool CanWrite {
      get {
        return false;
      }
    }

    public override void Flush() {
    }

    public override long Length {
      get {
        return end - start;
      }
    }

    /// <summary>
    /// Position is the absolute source offset, the same value passed to SeekTo, not an offset
    /// inside the window.
    /// </summary>
    public override long Position {
      get {
        return position;
      }
      set {
        position = value;
      }
    }

    /// <summary>
    /// Begin sets an absolute source offset, Current moves relative to the cursor, and End counts
    /// from the window end, so End with -10 and end 150 gives 140. Any other origin leaves position
    /// unchanged.
    /// </summary>
    public override long Seek(long offset, System.IO.SeekOrigin origin) {
      switch (origin) {
        case System.IO.SeekOrigin.Begin: {
          position = offset;
          break;
        }
        case System.IO.SeekOrigin.Current: {
          position += offset;
          break;
        }
        case System.IO.SeekOrigin.End: {
          position = end + offset;
          break;
        }
      }
      return position;
    }

    public override void SetLength(long value) {
      throw new System.NotSupportedException("no need to implement");
    }

    public override void Write(byte[] data, int offset, int count) {
      throw new System.NotSupportedException("no need to implement");
    }
  }
  internal partial class ChunkWriteStream : System.IO.Stream, IInputStream {
    /// <summary>
    /// No file is opened here, so the first write opens the first non-empty file lazily.
    /// </summary>
    public ChunkWriteStream(Folder folder, ChunkCatalog catalog, IPropertyStore store) {
      checksum = new Checksums.ChecksumState();
      this.store = store;
      this.folder = folder;
      this.catalog = catalog;
      return;
    }

    // Copy: write data
    public void WriteSingleByte(int value) {
      // With no file open, empty entries are closed out first and then the next file is opened.
      // When the byte completes fileSize, the file is finished and any empty entries after it are
      // closed out too, so their CRCs are recorded even if no further data arrives.
      if (! fileOpen) {
        SkipEmptyFiles();
        BeginNextFile();
      }
      if (currentOutput != null) {
        currentOutput.WriteValue(value);
      }
      checksum.UpdateByte((byte)value);
      fileWritten++;
      totalWritten++;
      if (fileWritten == fileSize) {
        FinishFile();
        SkipEmptyFiles();
      }
    }

    /// <summary>
    /// Each pass writes min(count, bytes left in the current file). For files of 3 and 5 bytes, a
    /// 6-byte write puts 3 bytes in the first file and finishes it, then opens the second file on
    /// the next pass and writes 3 bytes there, leaving 2 still expected.
    /// </summary>
    public override void Write(byte[] data, int offset, int count) {
      int pos = offset;
      while (count != 0) {
        // Once every listed file has been written, the remaining bytes are ignored and the method
        // returns.
        if (fileCursor >= folder.FileIndices.Size()) {
          return;
        }
        if (fileOpen) {
          long remaining = fileSize - fileWritten;
          long chunk = (count < remaining ? count : remaining);
          if (currentOutput != null) {
            try {
              currentOutput.WriteBlock(data, pos, (int)chunk);
            }
            catch (System.IO.IOException ex) {
              throw new ArchiveException(ex);
            }
          }

          // The checksum and the store receive the same chunk, so the CRC saved in FinishFile
          // describes exactly what the store got.
          checksum.Update(data, (uint)pos, (uint)chunk);
          int fileIndex = folder.FileIndices.Get(fileCursor);
          store.WriteData(fileIndex, data, pos, (int)chunk);
          pos += (int)chunk;
          fileWritten += chunk;
          totalWritten += chunk;
          remaining -= chunk;
          count -= (int)chunk;
          if (remaining == 0L) {
            FinishFile();
            SkipEmptyFiles();
          }
          continue;
        }

        // Reached only while no file is open. If the cursor runs past the list here, the next loop
        // pass returns at the top check.
        SkipEmptyFiles();
        BeginNextFile();
      }
    }

    // Move to next file to copy
    private void BeginNextFile() {
      // The per-file counter and checksum are reset before the range check. Past the end of the
      // list nothing is opened and fileOpen stays false.
      fileWritten = 0;
      checksum.Reset();
      if (fileCursor >= folder.FileIndices.Size()) {
        return;
      }

      int fileIndex = folder.FileIndices.Get(fileCursor);
      ArchiveEntry entry = catalog.GetEntry(fileIndex);
      fileSize = entry.size;
      // If OpenOutput returns null, Write skips WriteBlock, but the checksum and store.WriteData
      // still receive the data.
      currentOutput = store.OpenOutput(fileIndex, entry.isDirectory);
      fileOpen = true;
    }

    // Finalize copying a file.
    private void FinishFile() {
      // Indexes FileIndices at fileCursor, so it must run while the cursor is in range. It saves
      // the CRC first, then advances the cursor.
      int fileIndex = folder.FileIndices.Get(fileCursor);
      store.SetCrc(fileIndex, (int)checksum.GetValue());
      currentOutput = null;
      fileCursor++;
      fileWritten = 0;
      fileSize = 0;
      fileOpen = false;
      return;
    }

    // Skip empty files
    private void SkipEmptyFiles() {
      // Each empty entry is opened and immediately finished, so it gets an output and a CRC of an
      // empty checksum. For sizes [0,0,4] and cursor 0, the loop stops with the cursor at 2.
      while (fileCursor < folder.FileIndices.Size()) {
        int fileIndex = folder.FileIndices.Get(fileCursor);
        if (catalog.GetEntry(fileIndex).size != 0) {
          break;
        }

        BeginNextFile();
        FinishFile();
      }
    }

    // Dispose
    public void Reset() {
      // After disposing, the cursor and per-file counters are rewound so the folder can be written
      // from its first file again. totalWritten is left as is.
      try {
        Dispose();
      }
      catch (System.IO.IOException ex) {
        throw new ArchiveException(ex);
      }

      currentOutput = null;
      fileCursor = 0;
      fileWritten = 0;
      fileSize = 0;
      fileOpen = false;
    }

    public long GetDeclaredLength() {
      return declaredLength;
    }

    public void SetDeclaredLength(long length) {
      declaredLength = length;
    }

    public ArchiveCore.ByteStream ToHandle() {
      return ArchiveCore.ByteStream.FromStream(this);
    }

    public int GetBufferedCount() {
      // Nothing is held back, because bytes go straight to the output and store.
      return 0;
    }

    public long GetWritePosition() {
      return totalWritten;
    }

    public override void Flush() {
    }

    public override bool CanRead {
      get {
        return false;
      }
    }

    public override bool CanSeek {
      get {
        return false;
      }
    }

    public override bool CanWrite {
      get {
        return true;
      }
    }

    public override long Length {
      get {
        return GetDeclaredLength();
      }
    }

    public override long Position {
      get {
        return GetWritePosition();
      }
      // Assignments are ignored, and the getter reports total bytes written.
      set {
      }
    }

    public override long Seek(long offset, System.IO.SeekOrigin origin) {
      throw new System.NotSupportedException("no need to implement");
    }

    public override void SetLength(long value) {
      throw new System.NotSupportedException("no need to implement");
    }

    public override int Read(byte[] data, int offset, int count) {
      throw new System.NotSupportedException("no need to implement");
    }
  }
  internal partial class ChainReadStream : System.IO.Stream, IOutputStream, IChunkSource {
    public ChainReadStream(Folder folder, ChunkCatalog catalog, IStreamFactory factory) {
      // The one-byte buffer lets ReadNextByte reuse the block Read path.
      singleByte = new byte[1];
      checksum = new Checksums.ChecksumState();
      this.factory = factory;
      this.folder = folder;
      this.catalog = catalog;
    }

    public int ReadNextByte() {
      int read = Read(singleByte, 0, 1);
      // A zero-length Read, meaning no more files, becomes -1.
      return read > 0 ? singleByte[0] & 0xFF : -1;
    }

    /// <summary>
    /// A call returns bytes from at most one file, because it breaks after the first successful
    /// read, so it can return fewer than count even when more files follow. A zero read or a
    /// completed file finishes that file, and the loop then opens the next one.
    /// </summary>
    public override int Read(byte[] data, int offset, int count) {
      int result = 0;
      while (count > 0) {
        if (fileCursor >= folder.FileIndices.Size()) {
          break;
        }

        if (fileOpen) {
          if (currentInput == null) {
            break;
          }

          int read = 0;
          // Capped at what is left of the file, so fileSize 10, fileRead 7 and count 8 request 3.
          long toRead = fileSize - fileRead;
          if (toRead > count) {
            toRead = count;
          }

          try {
            read = currentInput.ReadBlock(data, offset, (int)toRead);
            if (read > 0) {
              checksum.Update(data, (uint)offset, (uint)read);
              fileRead += read;
              totalRead += read;
            }
          }
          catch (System.IO.IOException ex) {
            throw new ArchiveException(ex);
          }

          // A zero read before fileSize is reached also finishes the file, so the size recorded on
          // the entry is what was actually read.
          if (read <= 0 || fileRead >= fileSize) {
            FinishFile();
          }

          if (read <= 0) {
            continue;
          }

          result = read;
          // The factory is notified only of bytes returned to the caller.
          factory.NotifyRead(data, offset, result);
          break;
        }

        OpenNextFile();
      }

      return result;
    }

    // Finalize extracting a file.
    private void FinishFile() {
      // Each finished file adds its read count to totalLength, which Length reports.
      totalLength += fileRead;
      if (currentInput != null) {
        try {
          fileOpen = false;
          currentInput.Close();
          currentInput = null;
          if (fileCursor >= 0 && fileCursor < folder.FileIndices.Size()) {
            // The entry receives the checksum in index, isAnti set to true, and size replaced by
            // the byte count read. The cursor advances whether or not an input was open.
            ArchiveEntry entry = catalog.GetEntry(folder.FileIndices.Get(fileCursor));
            entry.index = (int)checksum.GetValue();
            entry.isAnti = true;
            entry.size = fileRead;
          }
        }
        catch (System.IO.IOException ex) {
          throw new ArchiveException(ex);
        }
      }

      fileCursor++;
      fileSize = 0;
      fileRead = 0;
    }

    public long GetPosition() {
      return totalRead;
    }

    public long GetTotalLength() {
      return totalLength;
    }

    public ArchiveCore.ByteStream ToHandle() {
      return ArchiveCore.ByteStream.FromStream(this);
    }

    public void FinishChunk() {
      // Ends the current file early. Its unread bytes are not counted in totalLength or in the
      // entry size.
      FinishFile();
    }

    // Move to next file to extract.
    private void OpenNextFile() {
      // entry.content is preferred, otherwise the factory opens a stream by folderIndex. Entries
      // for which neither yields a stream are passed over by advancing the cursor.
      checksum.Reset();
      fileRead = 0;
      fileSize = 0;
      while (fileCursor < folder.FileIndices.Size()) {
        ArchiveEntry entry = catalog.GetEntry(folder.FileIndices.Get(fileCursor));
        if (entry.content != null) {
          currentInput = entry.content;
        }
        else {
          currentInput = factory.OpenStream(entry.folderIndex);
        }
        if (currentInput != null) {
          fileOpen = true;
          fileSize = entry.size;
          break;
        }
        fileCursor++;
      }
      return;
    }

    public override bool CanRead {
      get {
        return true;
      }
    }

    public override bool CanSeek {
      get {
        return false;
      }
    }

    public override bool CanWrite {
      get {
        return false;
      }
    }

    public override void Flush() {
    }

    public override long Length {
      get {
        return GetTotalLength();
      }
    }

    public override long Position {
      get {
        return GetPosition();
      }
      set {
      }
    }

    public override long Seek(long offset, System.IO.SeekOrigin origin) {
      throw new System.NotSupportedException("no need to implement");
    }

    public override void SetLength(long value) {
      throw new System.NotSupportedException("no need to implement");
    }

    public override void Write(byte[] data, int offset, int count) {
      throw new System.NotSupportedException("no need to implement");
    }

    public long GetChunkLength(int index) {
      // Bounds are checked against the whole catalog, not the folder's list. After FinishFile, the
      // size returned is the count actually read.
      if (index < 0 || index >= catalog.Size()) {
        throw new ArchiveException("Index out of range");
      }
      return catalog.GetEntry(index).size;
    }
  }
  internal partial class BufferedWriteStream : System.IO.Stream, IInputStream {
    public BufferedWriteStream(ArchiveCore.FileSink2 sink, IStreamFactory factory) {
      // In the sink constructor useByteStream is false, so Flush writes to fileSink.
      checksum = new Checksums.ChecksumState();
      singleByte = new byte[1];
      buffer = new byte[bufferSize];
      fileSink = sink;
      useByteStream = false;
      this.factory = factory;
      return;
    }

    public BufferedWriteStream(ArchiveCore.ByteStream target, IStreamFactory factory) {
      checksum = new Checksums.ChecksumState();
      singleByte = new byte[1];
      buffer = new byte[bufferSize];
      this.target = target;
      // A null target makes Flush skip the write while still checksumming, notifying and clearing
      // the buffer.
      useByteStream = true;
      this.factory = factory;
    }

    public long GetDeclaredLength() {
      return declaredLength;
    }

    public void SetDeclaredLength(long length) {
      declaredLength = length;
    }

    public ArchiveCore.ByteStream ToHandle() {
      return ArchiveCore.ByteStream.FromStream(this);
    }

    public int GetChecksum() {
      // Covers only flushed bytes, so Flush must be called first to include buffered data.
      return (int)checksum.GetValue();
    }

    public long GetWritePosition() {
      // Counts every accepted byte, including those still buffered, so it can be ahead of what
      // reached the output.
      return written;
    }

    public void WriteSingleByte(int value) {
      written++;
      // The buffer is flushed only when the next byte needs room, so the final bytes stay buffered
      // until an explicit Flush.
      if (buffered >= bufferSize) {
        Flush();
      }
      buffer[buffered] = (byte)(value & 0xFF);
      buffered++;
    }

    /// <summary>
    /// written grows by the full count up front. With bufferSize - 2 bytes already buffered, a
    /// 5-byte write fills the last 2 slots, flushes on the next pass, and starts a new buffer with
    /// 3 bytes.
    /// </summary>
    public override void Write(byte[] data, int offset, int count) {
      written += count;
      int pos = offset;
      while (count > 0) {
        if (buffered >= bufferSize) {
          Flush();
        }
        int free = bufferSize - buffered;
        int chunk = (free < count ? free : count);
        for (int i = 0; i < chunk; i++) {
          buffer[buffered + i] = data[pos + i];
        }
        pos += chunk;
        buffered += chunk;
        count -= chunk;
      }
    }

    public override void WriteByte(byte value) {
      WriteSingleByte(value);
    }

    public void FlushBuffer() {
      Flush();
    }

    public override void Flush() {
      // The checksum, the notification and the reset of buffered happen only after the write
      // succeeds, so after an IOException the bytes stay buffered and are not checksummed.
      try {
        if (useByteStream) {
          if (target != null) {
            target.WriteBlock(buffer, 0, buffered);
          }
        }
        else {
          fileSink.WriteBlock(buffer, 0, buffered);
        }
        checksum.Update(buffer, 0, (uint)buffered);
        if (factory != null) {
          factory.NotifyWritten(buffer, 0, buffered);
        }
        buffered = 0;
      }
      catch (System.IO.IOException ex) {
        throw new ArchiveException(ex);
      }
    }

    public override bool CanRead {
      get {
        return false;
      }
    }

    public override bool CanSeek {
      get {
        return false;
      }
    }

    public override bool CanWrite {
      get {
        return true;
      }
    }

    public override long Length {
      get {
        return GetDeclaredLength();
      }
    }

    public override long Position {
      // Assignments are ignored, and the getter reports the written count.
      get {
        return GetWritePosition();
      }
      set {
      }
    }

    public override long Seek(long offset, System.IO.SeekOrigin origin) {
      throw new System.NotSupportedException("no need to implement");
    }

    public override void SetLength(long value) {
      throw new System.NotSupportedException("no need to implement");
    }

    public override int Read(byte[] data, int offset, int count) {
      throw new System.NotSupportedException("no need to implement");
    }
  }
}
