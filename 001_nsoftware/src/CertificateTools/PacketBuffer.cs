/*
 * Extends FrameBuffer with QUIC variable-length integer reading and writing, plus length-prefixed
 * byte and string helpers. The two high bits of the first byte give an encoded length of 1, 2, 4
 * or 8 bytes, and the remaining bits hold the value big-endian. Values therefore run from 0 to
 * 0x3fffffffffffffff, and negative or larger values raise NativeException.
 */
using System;

namespace CertificateTools
{
  internal class PacketBuffer : FrameBuffer
  {
    public PacketBuffer() {}
    public PacketBuffer(byte[] buf) : base(buf) {}

    /// <summary>
    /// Returns the encoded size that WriteVarInt would use, e.g. 100 gives 2. Negative values
    /// throw, and values past 62 bits give -1.
    /// </summary>
    public static int GetVarIntLength(long value)
    {
      if (value < 0)
        throw new NativeException(-1, "Failed to write variable length integer: " + value);
      if (value <= 0x3f)    // 6 bits
        return 1;
      if (value <= 0x3fff) // 14 bits
        return 2;
      if (value <= 0x3fffffff)	// 30 bits
        return 4;
      if (value <= 0x3fffffffffffffffL)	// 62 bits
        return 8;
      return -1;
    }

    public void WriteVarInt(long value)    // Write variable length integer
    {
      // Template <https://www.rfc-editor.org/rfc/rfc9000.html#section-16-3.3.1>
      if (value >= 0x00 && value <= 0x3f)       // 6 bits
      {
        WriteByte((byte)value);
      }
      else if (value >= 0x00 && value <= 0x3fff)    // 14 bits
      {
        // Example: 300 (0x12C) is written as 0x41 0x2C, where the 0x40 marks the two-byte form.
        WriteUInt8((int)(value >>  8) | (int)0x40);
        WriteUInt8((int)(value >>  0) & 0xff);
      }
      else if (value >= 0x00 && value <= 0x3fffffff) // 30 bits
      {
        WriteUInt8((int)(value >> 24 & 0xff) | 0x80);
        WriteUInt8((int)(value >> 16 & 0xff));
        WriteUInt8((int)(value >>  8 & 0xff));
        WriteUInt8((int)(value >>  0 & 0xff));
      }
      else if (value >= 0x00 && value <= 0x3fffffffffffffffL) // 62 bits
      {
        WriteUInt8((int)(value >> 56 & 0xff) | 0xc0);
        WriteUInt8((int)(value >> 48 & 0xff));
        WriteUInt8((int)(value >> 40 & 0xff));
        WriteUInt8((int)(value >> 32 & 0xff));
        WriteUInt8((int)(value >> 24 & 0xff));
        WriteUInt8((int)(value >> 16 & 0xff));
        WriteUInt8((int)(value >>  8 & 0xff));
        WriteUInt8((int)(value >>  0 & 0xff));
      }
      else {
        throw new NativeException(-1, "Failed to write variable length integer.");
      }
    }

    public void WriteSizedVarInt(long integer)
    {
      // The encoded size is picked from the same ranges WriteVarInt uses and is itself written as
      // a varint before the value, so 300 becomes 0x02 0x41 0x2C. ReadLengthPrefixedVarInt reads
      // this layout back.
      int size = 8;
      if (integer >= 0x00 && integer <= 0x3f)       // 6 bits
      {
        size = 1;
      }
      else if (integer >= 0x00 && integer <= 0x3fff)    // 14 bits
      {
        size = 2;
      }
      else if (integer >= 0x00 && integer <= 0x3fffffff) // 30 bits
      {
        size = 4;
      }
      else if (integer >= 0x00 && integer <= 0x3fffffffffffffffL) // 62 bits
      {
        size = 8;
      }
      else {
        throw new NativeException(-1, "Invalid variable length integer.");
      }
      WriteVarInt(size);
      WriteVarInt(integer);
    }

    public long ReadVarIntWithSize(int[] sizeOut)    // Read variable length integer
    {
      // Template <https://www.rfc-editor.org/rfc/rfc9000.html#section-16-3.3.1>
      long bitsAndLen = ReadByte() & 0xFF;
      // The top two bits select 1 << n bytes, so the length is always 1, 2, 4 or 8.
      int lenOfVarInt = 1 << (((int)bitsAndLen & 0xC0) >> 6);
      bitsAndLen &= 0x3f; // Remove length bits
      if (sizeOut != null && sizeOut.Length > 0)
        sizeOut[0] = lenOfVarInt;

      // Example: 0x41 0x2C gives length 2 and low bits 1, so the result is (1 << 8) | 0x2C = 300.
      if (lenOfVarInt == 1)
        return bitsAndLen;
      else if (lenOfVarInt == 2)
        return (bitsAndLen << 8) | (ReadByte() & 0xFF);
      else if (lenOfVarInt == 4)
        return (bitsAndLen << 24) | (ReadUInt24());
      else if (lenOfVarInt == 8)
        return (bitsAndLen << 56) | (ReadBigEndian(7));
      
      throw new NativeException(-1, "Failed to decode variable length integer.");
    }

    public long ReadVarInt()
    {
      return ReadVarIntWithSize(null);
    }

    public long ReadLengthPrefixedVarInt()
    {
      int len = (int)ReadVarInt();
      int[] size = new int[1];
      long varInt = ReadVarIntWithSize(size);
      // Rejects input whose stated size differs from the actual encoded size of the value that
      // follows.
      if (len != size[0]) throw new NativeException(-1, "Failed to decode length and variable length integer.");
      return varInt;
    }

    public void WriteVarIntPair(long n, long n2)
    {
      WriteVarInt(n);
      // The first value is written bare and the second with its size prefix, so a reader uses
      // ReadVarInt then ReadLengthPrefixedVarInt.
      WriteSizedVarInt(n2);
    }

    public void WriteBytesWithLength(byte[] data)
    {
      // An empty array writes only a zero length.
      WriteVarInt(data.Length);
      if (data.Length > 0)
        WriteBytes(data);
    }

    public void WriteStringWithLength(String str)
    {
      // Null and empty strings both write a zero length and no bytes.
      if (StringUtil.IsNullOrEmpty(str))
      {
        WriteVarInt(0);
        return;
      }
      WriteVarInt(str.Length);
      WriteBytes(StringUtil.ToBytes(str));
    }

    public void TrimTrailingZeros() // drop trailing zero bytes
    {
      int i = dataLength - 1;
      // Scans back over zero bytes. Example: contents 01 02 00 00 shrink to length 2, while an
      // all-zero buffer keeps its length because i ends at -1.
      for(; i >= 0 && buffer[i] == 0x00; --i){}
      if (i >= 0 && i < dataLength - 1)
        dataLength = i + 1;
    }

    public override void Clear() {
      // Only the read position and data length are reset; the buffer bytes are left in place.
      position = 0;
      dataLength = 0;
    }
  }
}
