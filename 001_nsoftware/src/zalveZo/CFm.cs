/*
 * Decodes a compressed byte stream read from a COS source into the CFt held in decoded. K must run
 * first: it reads a varint uncompressed length and passes it to decoded.M. Then j or N decode one
 * tag per DecodeNext call until decoded holds the requested count or input ends, and Sr hands the
 * bytes out. A tag whose low two bits are zero is a literal passed on through s or SO; any other
 * tag is a back-reference passed to w. Input arrives in fresh 1 MiB arrays, and a 5-byte tagBuffer
 * holds tags that straddle two reads; the sync and async paths mirror each other.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using System.Threading;

namespace zalveZo
{
  internal sealed class CFm : COS
  {
    /// <summary>
    /// Works in both directions with FillTag: the caller stores its read position here, and FillTag
    /// writes back where the next tag starts in the buffer that is current afterwards.
    /// </summary>
    private int pendingPos;
    /// <summary>
    /// One past the last valid byte in buffer, which can be less than buffer.Length.
    /// </summary>
    private int bufferEnd;
    /// <summary>
    /// Set only when reading a fresh buffer returns no bytes; j and N then stop decoding.
    /// </summary>
    private bool endOfInput;
    private byte[] buffer = null;
    /// <summary>
    /// A tag byte plus at most four extra bytes, matching LengthMasks' largest index. ReadUInt32 at
    /// the byte after the tag touches indexes 1 to 4, so it stays inside this array even when
    /// bufferEnd is smaller.
    /// </summary>
    private byte[] tagBuffer = new byte[5];

    private int position = 0;

    private CFt decoded = new CFt();

    private COS source = null;

    /// <summary>
    /// Set by a; St closes the source only when this is true.
    /// </summary>
    private bool closeSource = false;

    private long uncompressedLength = 0;

    public CFm(COS source)
    {
      this.source = source;
      this.pendingPos = 0;
      this.bufferEnd = 0;
      this.endOfInput = false;
    }

    /// <summary>
    /// IOException from closing the source is rethrown wrapped in a CpJ.
    /// </summary>
    public override void St()
    {
      if (closeSource) {
        try {
          source.St();
        }
        catch (IOException e) {
          throw new CpJ(e);
        }

      }

    }

    public void a(bool close)
    {
      closeSource = close;
    }

    public override int Sf()
    {
      throw new CpJ("not implemented read()");
    }

    /// <summary>
    /// Example: count 100 with 30 bytes already in decoded decodes tags until X reports at least
    /// 100. At end of input or on a failed tag the loop stops, and Sr can return fewer bytes.
    /// </summary>
    public override int j(byte[] data, int offset, int count)
    {
      // read (cache) chunk of data from underlying stream to fullfil input request
      while (decoded.X() < count) {
        if (endOfInput) // EOF
          break;
        // try to decode another tag (chunk), fill buffer
        if (!DecodeNext())
          break;
      }

      return decoded.Sr(data, offset, count);
    }

    /// <summary>
    /// Same loop as j, using the async tag decoder; token is not passed on.
    /// </summary>
    public async override Task<int> N(byte[] data, int offset, int count, CancellationToken token)
    {
      // read (cache) chunk of data from underlying stream to fullfil input request
      while (decoded.X() < count) {
        if (endOfInput) // EOF
          break;
        // try to decode another tag (chunk), fill buffer 
        if (!await DecodeNextAsync())
          break;
      }

      return decoded.Sr(data, offset, count);
    }


    /// <summary>
    /// Decodes exactly one tag and advances position past it. Returns false at end of input or when
    /// decoded refuses the data.
    /// </summary>
    private async Task<bool> DecodeNextAsync()
    {
      // Makes sure the tag byte and the four bytes after it are readable before they are indexed.
      if (this.bufferEnd - this.position < 5)
      {
        this.pendingPos = this.position;
        if (!(await this.FillTagAsync())) {
          return false;
        }
        this.position = this.pendingPos;
      }
      int tag = (int) this.buffer[this.position++] & (int) byte.MaxValue;
      // Low two bits zero marks a literal; its length comes from the upper six bits.
      if ((tag & 3) == 0)
      {
        // Example: tag 60 gives (60 >> 2) + 1 = 16 literal bytes.
        int length = (tag >> 2) + 1;
        // When s accepts the literal from the bytes on hand, it is consumed in place and this tag
        // is done.
        if (this.decoded.s(this.buffer, this.position, this.bufferEnd - this.position, length))
        {
          this.position += length;
          return true;
        }
        // Lengths 61 to 64 mean 1 to 4 following bytes hold the length minus one. Example: tag 240
        // gives 61, so one extra byte is used; if that byte is 199, the literal is 200 bytes.
        if (length >= 61)
        {
          int extraBytes = length - 60;
          long literalLength = (CFm.ReadUInt32(this.buffer, this.position) & CFm.LengthMasks[extraBytes]) + 1;
          if (literalLength > int.MaxValue)
          {
            return false;
          }
          length = (int) literalLength;
          this.position += extraBytes;
        }
        // Feeds a literal that runs past the current buffer to SO piece by piece. Example: length
        // 3000 with 1000 bytes available forwards 1000, leaves 2000 and reads a new buffer.
        for (int available = this.bufferEnd - this.position; available < length; )
        {
          if (!this.decoded.SO(this.buffer, this.position, available))
          {
            return false;
          }
          length -= available;

          // A new array rather than reuse, so this also leaves tagBuffer if that was current.
          this.buffer = new byte[1048576];
          available = await this.source.qq(this.buffer, 0, this.buffer.Length);
          if (available <= 0)
          {
            this.endOfInput = true;
            return false;
          }
          this.position = 0;
          this.bufferEnd = this.position + available;
        }
        if (!this.decoded.SO(this.buffer, this.position, length))
        {
          return false;
        }

        this.position += length;
        // Refills now so the next call finds its tag and extra bytes contiguous.
        if (this.bufferEnd - this.position < 5)
        {
          this.pendingPos = this.position;
          if (!(await this.FillTagAsync()))
          {
            return false;
          }
          this.position = this.pendingPos;
        }
      }
      else
      {
        // For a copy tag, entry >> 11 is the count of extra bytes, the low 8 bits are the copy
        // length, and bits 8 to 10 (mask 1792) are added to the offset read from the extra bytes.
        int entry = CFm.TagTable[tag];
        long copyOffset = CFm.ReadUInt32(this.buffer, this.position) & CFm.LengthMasks[entry >> 11];
        int copyLength = entry & (int) byte.MaxValue;
        // Skips the extra bytes just read as the offset.
        this.position += entry >> 11;
        int highOffset = entry & 1792;
        if (!this.decoded.w(highOffset + (int) copyOffset, copyLength))
        {
          return false;
        }
        if (this.bufferEnd - this.position < 5)
        {
          this.pendingPos = this.position;
          if (!(await this.FillTagAsync()))
          {
            return false;
          }
          this.position = this.pendingPos;
        }
      }
      return true;
    }

    /// <summary>
    /// Synchronous twin of DecodeNextAsync; changes to one need the same change in the other.
    /// </summary>
    private bool DecodeNext()
    {
      if (this.bufferEnd - this.position < 5)
      {
        this.pendingPos = this.position;
        if (!this.FillTag())
        {
          return false;
        }
        this.position = this.pendingPos;
      }
      int tag = (int) this.buffer[this.position++] & (int) byte.MaxValue;
      if ((tag & 3) == 0)
      {
        int length = (tag >> 2) + 1;
        if (this.decoded.s(this.buffer, this.position, this.bufferEnd - this.position, length))
        {
          this.position += length;
          return true;
        }
        if (length >= 61)
        {
          int extraBytes = length - 60;
          long literalLength = (CFm.ReadUInt32(this.buffer, this.position) & CFm.LengthMasks[extraBytes]) + 1;
          if (literalLength > int.MaxValue)
          {
            return false;
          }
          length = (int) literalLength;
          this.position += extraBytes;
        }
        for (int available = this.bufferEnd - this.position; available < length; )
        {
          if (!this.decoded.SO(this.buffer, this.position, available))
          {
            return false;
          }
          length -= available;
          this.buffer = new byte[1048576];
          // Same as the async path but reads through source.j.
          available = this.source.j(this.buffer, 0, this.buffer.Length);
          if (available <= 0)
          {
            this.endOfInput = true;
            return false;
          }
          this.position = 0;
          this.bufferEnd = this.position + available;
        }
        if (!this.decoded.SO(this.buffer, this.position, length))
        {
          return false;
        }

        this.position += length;
        if (this.bufferEnd - this.position < 5)
        {
          this.pendingPos = this.position;
          if (!this.FillTag())
          {
            return false;
          }
          this.position = this.pendingPos;
        }
      }
      else
      {
        int entry = CFm.TagTable[tag];
        long copyOffset = CFm.ReadUInt32(this.buffer, this.position) & CFm.LengthMasks[entry >> 11];
        int copyLength = entry & (int) byte.MaxValue;
        this.position += entry >> 11;
        int highOffset = entry & 1792;
        if (!this.decoded.w(highOffset + (int) copyOffset, copyLength))
        {
          return false;
        }
        if (this.bufferEnd - this.position < 5)
        {
          this.pendingPos = this.position;
          if (!this.FillTag())
          {
            return false;
          }
          this.position = this.pendingPos;
        }
      }
      return true;
    }

    /// <summary>
    /// Must run before any read. The length is stored for R and rejected above uint.MaxValue.
    /// </summary>
    public void K()
    {
      try {
        uncompressedLength = this.ReadVarint();
        if (uncompressedLength > uint.MaxValue) {
          throw new CpJ("invalid uncompressed length");
        }
        this.decoded.M(uncompressedLength);
      }
      catch (IOException e) {
        throw new CpJ(e);
      }

    }

    /// <summary>
    /// Returns 0 until K has run.
    /// </summary>
    public long R() {
      return uncompressedLength;
    }

    /// <summary>
    /// Each byte gives 7 bits, lowest group first, and a byte below 128 ends the value. At most
    /// five bytes are read (shifts 0 to 28). Example: 0xAC then 0x02 gives 44 | (2 &lt;&lt; 7) =
    /// 300. If Sv reports 0, the bits gathered so far are returned.
    /// </summary>
    private long ReadVarint()
    {
      long result = 0;
      for (int shift = 0; shift < 32; shift += 7) {
        long available = this.source.Sv();
        if (available == 0) {
          return result;
        }
        long value = this.source.Sf();
        result |= (value & 127L) << shift;
        if (value < 128L)
          break;
      }
      return result;
    }

    /// <summary>
    /// Makes the tag at pendingPos and its extra bytes contiguous, loading a new buffer when the
    /// current one is used up.
    /// </summary>
    private async Task<bool> FillTagAsync()
    {
      int start = this.pendingPos;
      if (start == this.bufferEnd)
      {
        this.buffer = new byte[1048576];
        int read = await this.source.qq(this.buffer, 0, this.buffer.Length);
        if (read <= 0)
        {
          this.endOfInput = true;
          return false;
        }
        start = 0;
        this.bufferEnd = start + read;
      }
      int tag = (int) this.buffer[start] & (int) byte.MaxValue;
      int entry = CFm.TagTable[tag];
      // Bytes this tag occupies: the tag itself plus entry >> 11 extra bytes.
      int needed = (entry >> 11) + 1;
      int remaining = this.bufferEnd - start;
      // The tag is split across reads. The part on hand is copied into tagBuffer and exactly the
      // missing bytes are read, no more than Sv reports at a time.
      if (remaining < needed)
      {
        Array.Copy((Array) this.buffer, start, (Array) this.tagBuffer, 0, remaining);
        while (remaining < needed)
        {
          int available = this.source.Sv();
          if (available <= 0) {
            return false;
          }
          int chunk = Math.Min(needed - remaining, available);
          byte[] part = new byte[chunk];
          chunk = await this.source.qq(part, 0, part.Length);
          if (chunk <= 0) {
            return false;
          }
          Array.Copy((Array) part, 0, (Array) this.tagBuffer, remaining, chunk);
          remaining += chunk;
        }
        this.pendingPos = 0;
        this.buffer = this.tagBuffer;
        // Ending the buffer right after this tag makes the post-tag check refill before the next
        // one.
        this.bufferEnd = needed;
      }
      else if (remaining < 5)
      {
        // Enough bytes are present but fewer than 5 remain. Copying them into the 5-byte tagBuffer
        // keeps ReadUInt32's four-byte read inside an array near the end of a 1 MiB chunk.
        Array.Copy((Array) this.buffer, start, (Array) this.tagBuffer, 0, remaining);
        this.buffer = this.tagBuffer;
        this.pendingPos = 0;
        this.bufferEnd = remaining;
      }
      else {
        // Reached only after a fresh buffer was loaded, because callers call this only when fewer
        // than 5 bytes remain. The next tag is therefore at 0.
        this.pendingPos = 0;
      }
      return true;
    }

    /// <summary>
    /// Synchronous twin of FillTagAsync.
    /// </summary>
    private bool FillTag()
    {
      int start = this.pendingPos;
      if (start == this.bufferEnd)
      {
        this.buffer = new byte[1048576];
        int rsize = source.j(this.buffer, 0, this.buffer.Length);
        if (rsize <= 0)
        {
          this.endOfInput = true;
          return false;
        }

        start = 0;
        this.bufferEnd = start + rsize;
      }
      int tag = (int) this.buffer[start] & (int) byte.MaxValue;
      int entry = CFm.TagTable[tag];
      int needed = (entry >> 11) + 1;
      int remaining = this.bufferEnd - start;
      if (remaining < needed)
      {
        Array.Copy((Array) this.buffer, start, (Array) this.tagBuffer, 0, remaining);
        while (remaining < needed)
        {
          int available = this.source.Sv();
          if (available <= 0)
          {
            return false;
          }

          int chunk = Math.Min(needed - remaining, available);
          byte[] part = new byte[chunk];
          chunk = this.source.j(part, 0, part.Length);
          if (chunk <= 0)
          {
            return false;
          }
          Array.Copy((Array) part, 0, (Array) this.tagBuffer, remaining, chunk);
          remaining += chunk;
        }
        this.pendingPos = 0;
        this.buffer = this.tagBuffer;
        this.bufferEnd = needed;
      }
      else if (remaining < 5)
      {
        Array.Copy((Array) this.buffer, start, (Array) this.tagBuffer, 0, remaining);
        this.buffer = this.tagBuffer;
        this.pendingPos = 0;
        this.bufferEnd = remaining;
      }
      else {
        this.pendingPos = 0;
      }
      return true;
    }

    /// <summary>
    /// Little-endian four bytes. Callers mask the result to the number of extra bytes. Example:
    /// 0x10 0x27 masked with LengthMasks[2] gives 10000.
    /// </summary>
    private static long ReadUInt32(byte[] data, int offset)
    {
      return (((long) data[offset] & (long) byte.MaxValue) | (((long) data[offset + 1] & (long) byte.MaxValue) << 8) | (((long) data[offset + 2] & (long) byte.MaxValue) << 16) | (data[offset + 3] & (long) byte.MaxValue) << 24) & uint.MaxValue;
    }

    /// <summary>
    /// Indexed by tag byte and read only through the bit fields described at the copy branch.
    /// </summary>
    private static int[] TagTable = new int[256] {
      1,
      2052,
      4097,
      8193,
      2,
      2053,
      4098,
      8194,
      3,
      2054,
      4099,
      8195,
      4,
      2055,
      4100,
      8196,
      5,
      2056,
      4101,
      8197,
      6,
      2057,
      4102,
      8198,
      7,
      2058,
      4103,
      8199,
      8,
      2059,
      4104,
      8200,
      9,
      2308,
      4105,
      8201,
      10,
      2309,
      4106,
      8202,
      11,
      2310,
      4107,
      8203,
      12,
      2311,
      4108,
      8204,
      13,
      2312,
      4109,
      8205,
      14,
      2313,
      4110,
      8206,
      15,
      2314,
      4111,
      8207,
      16,
      2315,
      4112,
      8208,
      17,
      2564,
      4113,
      8209,
      18,
      2565,
      4114,
      8210,
      19,
      2566,
      4115,
      8211,
      20,
      2567,
      4116,
      8212,
      21,
      2568,
      4117,
      8213,
      22,
      2569,
      4118,
      8214,
      23,
      2570,
      4119,
      8215,
      24,
      2571,
      4120,
      8216,
      25,
      2820,
      4121,
      8217,
      26,
      2821,
      4122,
      8218,
      27,
      2822,
      4123,
      8219,
      28,
      2823,
      4124,
      8220,
      29,
      2824,
      4125,
      8221,
      30,
      2825,
      4126,
      8222,
      31,
      2826,
      4127,
      8223,
      32,
      2827,
      4128,
      8224,
      33,
      3076,
      4129,
      8225,
      34,
      3077,
      4130,
      8226,
      35,
      3078,
      4131,
      8227,
      36,
      3079,
      4132,
      8228,
      37,
      3080,
      4133,
      8229,
      38,
      3081,
      4134,
      8230,
      39,
      3082,
      4135,
      8231,
      40,
      3083,
      4136,
      8232,
      41,
      3332,
      4137,
      8233,
      42,
      3333,
      4138,
      8234,
      43,
      3334,
      4139,
      8235,
      44,
      3335,
      4140,
      8236,
      45,
      3336,
      4141,
      8237,
      46,
      3337,
      4142,
      8238,
      47,
      3338,
      4143,
      8239,
      48,
      3339,
      4144,
      8240,
      49,
      3588,
      4145,
      8241,
      50,
      3589,
      4146,
      8242,
      51,
      3590,
      4147,
      8243,
      52,
      3591,
      4148,
      8244,
      53,
      3592,
      4149,
      8245,
      54,
      3593,
      4150,
      8246,
      55,
      3594,
      4151,
      8247,
      56,
      3595,
      4152,
      8248,
      57,
      3844,
      4153,
      8249,
      58,
      3845,
      4154,
      8250,
      59,
      3846,
      4155,
      8251,
      60,
      3847,
      4156,
      8252,
      2049,
      3848,
      4157,
      8253,
      4097,
      3849,
      4158,
      8254,
      6145,
      3850,
      4159,
      8255,
      8193,
      3851,
      4160,
      8256
    };
    /// <summary>
    /// Index n keeps the low n bytes of ReadUInt32's result; index 0 yields 0.
    /// </summary>
    private static long[] LengthMasks = new long[5] {
      0L,
      (long) byte.MaxValue,
      (long) ushort.MaxValue,
      16777215L,
      (long) uint.MaxValue
    };
  }
}
