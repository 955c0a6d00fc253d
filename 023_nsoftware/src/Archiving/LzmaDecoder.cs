/*
 * Decodes a stream of tagged symbols into a SlidingWindow, from which callers then read.
 * ReadHeader first reads the varint uncompressed length and raises the window's limit to it. Read
 * and ReadAsync then decode one symbol at a time until the window holds the requested count or
 * input runs out. Each symbol is either a literal run copied from the input buffer or a copy taken
 * from the window's history. The sync and async paths use the same cursor fields and differ only
 * in how they read the source.
 */
namespace Archiving {
  using System;
  using Archiving;
  
  using System.IO;
  using System.Threading;
  using System.Threading.Tasks;

sealed class LzmaDecoder : StreamWrapper{
  /// <summary>
  /// Hand-off between a decoder and FillBuffer: the decoder stores where the unread bytes begin,
  /// and FillBuffer sets it to where they begin after refilling, which is 0 on every successful
  /// return.
  /// </summary>
  private int fillStart;
  /// <summary>
  /// Exclusive end of the valid bytes in buffer, which can be shorter than the array.
  /// </summary>
  private int limit;
  /// <summary>
  /// Set once a read of the source returns no bytes; Read and ReadAsync then stop decoding.
  /// </summary>
  private bool endOfInput;
  private byte[] buffer = null;
  /// <summary>
  /// Holds the last bytes of a buffer, plus any bytes pulled in to complete a symbol, whenever
  /// fewer than five remain. Five is a tag plus the four bytes that ReadUInt32 always reads, so
  /// ReadUInt32 after a tag at index 0 stays inside the array even when limit is smaller, and the
  /// masks drop the excess.
  /// </summary>
  private byte[] carry = new byte[5];
  /// <summary>
  /// Index of the next unread byte in buffer.
  /// </summary>
  private int position = 0;
  private SlidingWindow window = new SlidingWindow();
  private StreamWrapper source = null;
  private bool flushEnabled = false;
  private long uncompressedSize = 0L;
  public LzmaDecoder(StreamWrapper source)
  {
    this.source = source;
    this.fillStart = 0;
    this.limit = 0;
    this.endOfInput = false;
  }
  /// <summary>
  /// Indexed by a tag byte. For copy tags, entry &gt;&gt; 11 is the count of bytes after the tag,
  /// entry &amp; 255 is the copy length, and entry &amp; 1792 gives offset bits added to the value
  /// read. FillBuffer applies entry &gt;&gt; 11 to every tag to decide how many bytes a symbol
  /// needs.
  /// </summary>
  private static int[] OpTable = {
1, 2052, 4097, 8193, 2, 2053, 4098, 8194, 3, 2054, 4099, 8195, 4, 2055, 4100, 8196, 5, 2056, 4101, 8197, 6, 2057, 4102, 8198, 7, 2058, 4103, 8199, 8, 2059, 4104, 8200, 9, 2308, 4105, 8201, 10, 2309, 4106, 8202, 11, 2310, 4107, 8203, 12, 2311, 4108, 8204, 13, 2312, 4109, 8205, 14, 2313, 4110, 8206, 15, 2314, 4111, 8207, 16, 2315, 4112, 8208, 17, 2564, 4113, 8209, 18, 2565, 4114, 8210, 19, 2566, 4115, 8211, 20, 2567, 4116, 8212, 21, 2568, 4117, 8213, 22, 2569, 4118, 8214, 23, 2570, 4119, 8215, 24, 2571, 4120, 8216, 25, 2820, 4121, 8217, 26, 2821, 4122, 8218, 27, 2822, 4123, 8219, 28, 2823, 4124, 8220, 29, 2824, 4125, 8221, 30, 2825, 4126, 8222, 31, 2826, 4127, 8223, 32, 2827, 4128, 8224, 33, 3076, 4129, 8225, 34, 3077, 4130, 8226, 35, 3078, 4131, 8227, 36, 3079, 4132, 8228, 37, 3080, 4133, 8229, 38, 3081, 4134, 8230, 39, 3082, 4135, 8231, 40, 3083, 4136, 8232, 41, 3332, 4137, 8233, 42, 3333, 4138, 8234, 43, 3334, 4139, 8235, 44, 3335, 4140, 8236, 45, 3336, 4141, 8237, 46, 3337, 4142, 8238, 47, 3338, 4143, 8239, 48, 3339, 4144, 8240, 49, 3588, 4145, 8241, 50, 3589, 4146, 8242, 51, 3590, 4147, 8243, 52, 3591, 4148, 8244, 53, 3592, 4149, 8245, 54, 3593, 4150, 8246, 55, 3594, 4151, 8247, 56, 3595, 4152, 8248, 57, 3844, 4153, 8249, 58, 3845, 4154, 8250, 59, 3846, 4155, 8251, 60, 3847, 4156, 8252, 2049, 3848, 4157, 8253, 4097, 3849, 4158, 8254, 6145, 3850, 4159, 8255, 8193, 3851, 4160, 8256};
  /// <summary>
  /// Index n keeps the low n bytes of a ReadUInt32 value, so index 1 leaves one byte and index 0
  /// yields 0.
  /// </summary>
  private static long[] LengthMasks = {
0L, 255L, 65535L, 16777215L, 4294967295L};
  /// <summary>
  /// Does nothing unless SetFlushEnabled(true) was called; IO failures of the source surface as
  /// ArchiveException.
  /// </summary>
  public override void Flush()
    {
    if (this.flushEnabled) {
      try {
        this.source.Flush();
      }
      catch (IOException e) {
        throw new ArchiveException(e);
      }
    }
  }
  
  public void SetFlushEnabled(bool enabled)
    {
    this.flushEnabled = enabled;
  }
  
  public override int ReadByte()
    {
    throw new ArchiveException("not implemented read()");
  }
  
  /// <summary>
  /// Decodes symbols until the window holds at least count unread bytes, stopping early at end of
  /// input or when a symbol fails. The window then returns what it has, which can be fewer than
  /// count. Example: with 3 bytes waiting and count 10, decoding a literal of 8 bytes brings the
  /// total to 11 and ends the loop.
  /// </summary>
  public override int Read(byte[] buffer, int offset, int count)
    {
    while (this.window.AvailableToRead() < count) {
      if (this.endOfInput) {
        break;
      }
      if (!DecodeSymbol()) {
        break;
      }
    }
    return this.window.Read(buffer, offset, count);
  }
  
  /// <summary>
  /// Same loop as Read, except that the source reads made while decoding are awaited.
  /// </summary>
  public async override Task<int> ReadAsync(byte[] buffer, int offset, int count, CancellationToken cancellationToken)
    {
    while (this.window.AvailableToRead() < count) {
      if (this.endOfInput) {
        break;
      }
      if (!await DecodeSymbolAsync()) {
        break;
      }
    }
    return this.window.Read(buffer, offset, count);
  }
  
  /// <summary>
  /// Async twin of DecodeSymbol, with the same steps and the same cursor updates.
  /// </summary>
  private async Task<bool> DecodeSymbolAsync()
  {
    if (this.limit - this.position < 5) {
      this.fillStart = this.position;
      if (!await FillBufferAsync()) {
        return false;
      }
      this.position = this.fillStart;
    }
    int tag = this.buffer[position++] & 255;
    if ((tag & 3) == 0) {
      int length = (tag >> 2) + 1;
      if (this.window.TryWriteBlock(this.buffer, this.position, this.limit - this.position, length)) {
        this.position += length;
        return true;
      }
      if (length >= 61) {
        int extraBytes = length - 60;
        length = (int) ((ReadUInt32(this.buffer, this.position) & LengthMasks[extraBytes]) + 1);
        this.position += extraBytes;
      }
      int available = this.limit - this.position;
      while (available < length) {
        if (!this.window.Write(this.buffer, this.position, available)) {
          return false;
        }
        length -= available;
        this.buffer = new byte[1048576];
        available = await this.source.ReadAsync(this.buffer, 0, this.buffer.Length);
        if (available <= 0) {
          this.endOfInput = true;
          return false;
        }
        this.position = 0;
        this.limit = this.position + available;
      }
      if (!this.window.Write(this.buffer, this.position, length)) {
        return false;
      }
      this.position += length;
      if (this.limit - this.position < 5) {
        this.fillStart = this.position;
        if (!await FillBufferAsync()) {
          return false;
        }
        this.position = this.fillStart;
      }
    }
    else {
      int entry = OpTable[tag];
      int copyOffset = (int) (ReadUInt32(this.buffer, this.position) & LengthMasks[entry >> 11]);
      int copyLength = entry & 255;
      this.position += (entry >> 11);
      int offsetHigh = entry & 1792;
      if (!this.window.CopyFromHistory(offsetHigh + copyOffset, copyLength)) {
        return false;
      }
      if (this.limit - this.position < 5) {
        this.fillStart = this.position;
        if (!await FillBufferAsync()) {
          return false;
        }
        this.position = this.fillStart;
      }
    }
    return true;
  }
  
  /// <summary>
  /// Decodes one symbol. It returns false when input has ended, when a refill cannot complete a
  /// symbol, or when the window rejects a write or copy. The opening refill ensures that the tag
  /// and the four bytes after it can be read, or else that buffer is the carry array.
  /// </summary>
  private bool DecodeSymbol()
  {
    if (this.limit - this.position < 5) {
      this.fillStart = this.position;
      if (!FillBuffer()) {
        return false;
      }
      this.position = this.fillStart;
    }
    // A tag whose low two bits are 0 starts a literal, and its upper six bits give the length
    // minus one, so tag 8 means 3 literal bytes.
    int tag = this.buffer[position++] & 255;
    if ((tag & 3) == 0) {
      int length = (tag >> 2) + 1;
      // When the window takes the short literal straight from the remaining buffer, only the
      // cursor has to move.
      if (this.window.TryWriteBlock(this.buffer, this.position, this.limit - this.position, length)) {
        this.position += length;
        return true;
      }
      // Lengths 61 to 64 mean the real length minus one follows in 1 to 4 little-endian bytes.
      // Example: tag 240 gives 61, so one byte follows, and if that byte is 41 the literal is 42
      // bytes long.
      if (length >= 61) {
        int extraBytes = length - 60;
        length = (int) ((ReadUInt32(this.buffer, this.position) & LengthMasks[extraBytes]) + 1);
        this.position += extraBytes;
      }
      // A literal can run past the buffer. Each pass writes what is left, loads a fresh buffer
      // from the source and carries on with the rest; an empty read marks end of input.
      int available = this.limit - this.position;
      while (available < length) {
        if (!this.window.Write(this.buffer, this.position, available)) {
          return false;
        }
        length -= available;
        this.buffer = new byte[1048576];
        available = this.source.Read(this.buffer, 0, this.buffer.Length);
        if (available <= 0) {
          this.endOfInput = true;
          return false;
        }
        this.position = 0;
        this.limit = this.position + available;
      }
      if (!this.window.Write(this.buffer, this.position, length)) {
        return false;
      }
      this.position += length;
      // Refills after the symbol so that the next call starts with at least five readable bytes or
      // with the carry array.
      if (this.limit - this.position < 5) {
        this.fillStart = this.position;
        if (!FillBuffer()) {
          return false;
        }
        this.position = this.fillStart;
      }
    }
    else {
      // A copy tag takes its offset from the table bits plus the masked bytes after the tag, takes
      // its length from the entry, and hands both to the window's CopyFromHistory.
      int entry = OpTable[tag];
      int copyOffset = (int) (ReadUInt32(this.buffer, this.position) & LengthMasks[entry >> 11]);
      int copyLength = entry & 255;
      // The cursor skips only the bytes that the mask kept, not all four that were read.
      this.position += (entry >> 11);
      int offsetHigh = entry & 1792;
      if (!this.window.CopyFromHistory(offsetHigh + copyOffset, copyLength)) {
        return false;
      }
      if (this.limit - this.position < 5) {
        this.fillStart = this.position;
        if (!FillBuffer()) {
          return false;
        }
        this.position = this.fillStart;
      }
    }
    return true;
  }
  
  /// <summary>
  /// Must run before the first Read so that the window's limit covers the declared size; IO
  /// failures become ArchiveException.
  /// </summary>
  public void ReadHeader()
  {
    try {
      this.uncompressedSize = ReadUncompressedLength();
      this.window.ExtendLimit(this.uncompressedSize);
    }
    catch (IOException e) {
      throw new ArchiveException(e);
    }
  }
  
  public long GetUncompressedSize()
    {
    return this.uncompressedSize;
  }
  
  /// <summary>
  /// Reads a little-endian varint made of 7-bit groups, at most five bytes long (shifts 0 to 28),
  /// which ends at the first byte below 128. Example: bytes 172 then 2 give 44 + (2 &lt;&lt; 7) =
  /// 300. If the source reports no bytes available, the value read so far is returned.
  /// </summary>
  private long ReadUncompressedLength()
    {
    long result = 0L;
    for (int shift = 0; shift < 32; shift += 7) {
      long available = this.source.Available();
      if (available == 0L) {
        return result;
      }
      long value = this.source.ReadByte();
      result |= (value & 127) << shift;
      if (value < 128) {
        break;
      }
    }
    return result;
  }
  
  /// <summary>
  /// Async twin of FillBuffer; only the source reads are awaited, and Available is still queried
  /// synchronously.
  /// </summary>
  private async Task<bool> FillBufferAsync()
  {
    int start = this.fillStart;
    if (start == this.limit) {
      this.buffer = new byte[1048576];
      int bytesRead = await this.source.ReadAsync(this.buffer, 0, this.buffer.Length);
      if (!(bytesRead > 0)) {
        this.endOfInput = true;
        return false;
      }
      start = 0;
      this.limit = start + bytesRead;
    }
    int tag = this.buffer[start] & 255;
    int entry = OpTable[tag];
    int needed = (entry >> 11) + 1;
    int remaining = this.limit - start;
    if (remaining < needed) {
      System.Array.Copy(this.buffer, start, this.carry, 0, remaining);
      while (remaining < needed) {
        int available = this.source.Available();
        if (!(available > 0)) {
          return false;
        }
        int chunkSize = System.Math.Min(needed - remaining, available);
        byte[] chunk = new byte[chunkSize];
        await this.source.ReadAsync(chunk, 0, chunk.Length);
        Array.Copy(chunk, 0, this.carry, remaining, chunkSize);
        remaining += chunkSize;
      }
      this.fillStart = 0;
      this.buffer = this.carry;
      this.limit = needed;
    }
    else if (remaining < 5) {
      System.Array.Copy(this.buffer, start, this.carry, 0, remaining);
      this.buffer = this.carry;
      this.fillStart = 0;
      this.limit = remaining;
    }
    else {
      this.fillStart = 0;
    }
    return true;
  }
  
  /// <summary>
  /// Moves the bytes from fillStart to the front of buffer. Callers enter only when fewer than five
  /// bytes remain. If start equals limit, a fresh buffer is read from the source. Otherwise the
  /// leftovers move into carry, and if they are fewer than the tag's symbol needs, the rest is
  /// pulled from the source in chunks no larger than Available reports. On success the next tag
  /// sits at buffer[0].
  /// </summary>
  private bool FillBuffer()
  {
    int start = this.fillStart;
    if (start == this.limit) {
      this.buffer = new byte[1048576];
      int bytesRead = this.source.Read(this.buffer, 0, this.buffer.Length);
      if (!(bytesRead > 0)) {
        this.endOfInput = true;
        return false;
      }
      start = 0;
      this.limit = start + bytesRead;
    }
    int tag = this.buffer[start] & 255;
    int entry = OpTable[tag];
    // needed is the tag plus the bytes that follow it according to OpTable. Example: with
    // remaining 2 and needed 3, one more byte goes into carry[2] and limit becomes 3.
    int needed = (entry >> 11) + 1;
    int remaining = this.limit - start;
    if (remaining < needed) {
      System.Array.Copy(this.buffer, start, this.carry, 0, remaining);
      while (remaining < needed) {
        int available = this.source.Available();
        // Returns false without setting endOfInput when the source has nothing available to
        // complete the symbol.
        if (!(available > 0)) {
          return false;
        }
        int chunkSize = System.Math.Min(needed - remaining, available);
        byte[] chunk = new byte[chunkSize];
        this.source.Read(chunk, 0, chunk.Length);
        Array.Copy(chunk, 0, this.carry, remaining, chunkSize);
        remaining += chunkSize;
      }
      this.fillStart = 0;
      this.buffer = this.carry;
      this.limit = needed;
    }
    else if (remaining < 5) {
      System.Array.Copy(this.buffer, start, this.carry, 0, remaining);
      this.buffer = this.carry;
      this.fillStart = 0;
      this.limit = remaining;
    }
    else {
      // Reached only after a fresh buffer was loaded, and its data already starts at 0.
      this.fillStart = 0;
    }
    return true;
  }
  
  /// <summary>
  /// Assembles four bytes from index in little-endian order and masks the result to 32 bits, so the
  /// sign of the int shift does not spread into the long; index + 3 must lie inside data.
  /// </summary>
  private static long ReadUInt32(byte[] data, int index)
    {
    return (data[index] & 255 | (data[index + 1] & 255) << 8 | (data[index + 2] & 255) << 16 | (data[index + 3] & 255) << 24) & 0xFFFFFFFFL;
  }
}
} // end of namespace Archiving
