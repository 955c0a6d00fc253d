/*
 * A growable byte buffer for building and parsing binary packets. It keeps a cursor (Position) and
 * a count of valid bytes (DataLength) over a backing array that may be larger than the data.
 * Writes grow the array through EnsureCapacity, copy at Position and advance both Position and
 * DataLength; reads check against DataLength through EnsureReadable and advance only Position.
 * Every multi-byte integer passes through the ValueCodec chosen by CreateCodec, so
 * AlternatePacketBuffer changes the integer encoding just by overriding that factory.
 * Length-prefixed strings and blocks carry a 4-byte count written with the same codec.
 */
using IPWorks.KeyChecks;

namespace KerberosClient
{
  internal class PacketBuffer
  {
    /// <summary>
    /// Count of valid bytes, which can be smaller than Data.Length after capacity was reserved;
    /// reads and EnsureReadable bound themselves by this value, not by the array.
    /// </summary>
    protected internal int DataLength;
    protected internal ValueCodec Codec;
    /// <summary>
    /// Shared cursor for reads and writes; each write adds its size to DataLength no matter where
    /// Position stands.
    /// </summary>
    protected internal int Position;
    /// <summary>
    /// When true, EnsureCapacity allocates half as much again as the size it needs.
    /// </summary>
    protected internal bool ExponentialGrowth;

    /// <summary>
    /// Starts as the shared empty array, so the first write always reallocates.
    /// </summary>
    protected internal byte[] Data = PlatformInfo.EmptyBytes;

    internal PacketBuffer()
    {
      // CreateCodec is virtual and called here, so the AlternatePacketBuffer override takes effect
      // through the implicit base constructor call.
      Codec = CreateCodec();
    }

    internal PacketBuffer(byte[] buffer, int offset, int count)
      : this()
    {
      // Position stays 0, so the assigned bytes are ready to be read from the start.
      AssignSegment(buffer, offset, count);
    }

    internal PacketBuffer(byte[] buffer)
      : this(buffer, 0, buffer.Length)
    {
    }

    internal PacketBuffer(int capacity)
      : this(new byte[capacity])
    {
      // The array is preallocated but marked empty. For example, capacity 16 gives Data.Length 16,
      // DataLength 0 and Position 0.
      DataLength = 0;
    }

    internal PacketBuffer(int capacity, bool exponentialGrowth)
      : this(capacity)
    {
      // Set after allocation, so it affects only later growth.
      ExponentialGrowth = exponentialGrowth;
    }

    protected internal virtual ValueCodec CreateCodec()
    {
      return new StandardValueCodec();
    }

    /// <summary>
    /// Builds an exactly sized array without the range. For example, DataLength 10, index 2 and
    /// count 3 give 7 bytes: 0..1 followed by 5..9. Any spare capacity is dropped.
    /// </summary>
    public void RemoveRange(int index, int count)
    {
      if (index + count > DataLength)
        throw new MailException("");
      byte[] remaining = new byte[DataLength - count];
      if (index > 0)
        ArrayHelper.Copy(Data, 0, remaining, 0, index);
      ArrayHelper.Copy(Data, index + count, remaining, index, remaining.Length - index);
      Data = remaining;
      // Cursor moves to the end, so following writes append.
      Position = Data.Length;
      DataLength = Data.Length;
    }

    /// <summary>
    /// Adopts the caller's array as is, with no copy, and counts all of it as data; Position is
    /// left unchanged.
    /// </summary>
    public void SetBuffer(byte[] buffer)
    {
      Data = buffer;
      DataLength = buffer.Length;
    }

    public void AssignSegment(byte[] buffer, int offset, int count)
    {
      // A whole array is adopted directly; any other range is taken through CopyRange so the data
      // starts at index 0.
      if (offset == 0 && count == buffer.Length)
      {
        SetBuffer(buffer);
      }
      else
      {
        SetBuffer(TextUtil.CopyRange(buffer, offset, count));
      }
    }

    /// <summary>
    /// Indexed accessors ignore Position and DataLength and are limited only by the array.
    /// </summary>
    public void SetByte(int index, byte value)
    {
      Data[index] = value;
    }

    public byte GetByte(int index)
    {
      return Data[index];
    }

    public void SetInt16(int index, long value)
    {
      Codec.WriteInteger(value, Data, index, 2);
    }

    public int GetInt16(int index)
    {
      // The cast keeps the low 16 bits as signed, so 0xFFFF reads as -1, while GetUInt16 masks the
      // same bits to 65535.
      return (short)Codec.ReadInteger(Data, index, 2);
    }

    public int GetUInt16(int index)
    {
      return (int)(Codec.ReadInteger(Data, index, 2) & 65535L);
    }

    public void SetInt32(int index, long value)
    {
      Codec.WriteInteger(value, Data, index, 4);
    }

    public int GetInt32(int index)
    {
      return (int)Codec.ReadInteger(Data, index, 4);
    }

    public long GetUInt32(int index)
    {
      // Returns the codec's long without truncation, unlike GetInt32.
      return Codec.ReadInteger(Data, index, 4);
    }

    public void SetInt24(int index, int value)
    {
      Codec.WriteInteger(value, Data, index, 3);
    }

    public int GetInt24(int index)
    {
      return (int)Codec.ReadInteger(Data, index, 3);
    }

    public void SetInt64(int index, long value)
    {
      Codec.WriteInteger(value, Data, index, 8);
    }

    public long GetInt64(int index)
    {
      return Codec.ReadInteger(Data, index, 8);
    }

    public void SetBytes(int index, byte[] bytes)
    {
      SetBytesRange(index, bytes, 0, bytes.Length);
    }

    public void SetBytesRange(int index, byte[] source, int sourceOffset, int count)
    {
      ArrayHelper.Copy(source, sourceOffset, Data, index, count);
    }

    public byte[] GetBytes(int index, int count)
    {
      return TextUtil.CopyRange(Data, index, count);
    }

    public virtual int GetLength()
    {
      return DataLength;
    }

    public virtual void CopyTo(int index, int count, byte[] destination, int destinationOffset)
    {
      // Clamps the count to both the data left and the room in the destination. For example,
      // DataLength 10, index 8 and count 5 copy only 2 bytes.
      count = System.Math.Min(DataLength - index, count);
      count = System.Math.Min(destination.Length - destinationOffset, count);
      ArrayHelper.Copy(Data, index, destination, destinationOffset, count);
    }

    public int GetPosition()
    {
      return Position;
    }

    public void SetPosition(int position)
    {
      Position = position;
    }

    public void Skip(int count)
    {
      Position += count;
    }

    public virtual void Clear()
    {
      // Releases the backing array, so capacity is lost; Codec and ExponentialGrowth are kept.
      Data = PlatformInfo.EmptyBytes;
      Position = (DataLength = 0);
    }

    /// <summary>
    /// Moves only the cursor, so bytes just written can be read back.
    /// </summary>
    public void Rewind()
    {
      Position = 0;
    }

    public int GetRemaining()
    {
      return GetLength() - GetPosition();
    }

    public virtual byte[] ToArray()
    {
      // When the array is exactly full it is returned itself, shared with the buffer; otherwise a
      // trimmed copy is returned.
      if (DataLength == Data.Length)
        return Data;
      return TextUtil.CopyRange(Data, 0, DataLength);
    }

    public byte[] GetBuffer()
    {
      return Data;
    }

    public byte[] GetBytesFrom(int index)
    {
      return TextUtil.CopyRange(Data, index, DataLength - index);
    }

    protected internal void EnsureCapacity(int count)
    {
      // Measured from Position, not DataLength. For example, Data.Length 10, Position 8 and count
      // 6 give a shortfall of 4, so the new size is 21 with growth on and 14 without.
      int shortfall = Position + count - Data.Length;
      if (shortfall > 0)
      {
        byte[] grown;
        if (ExponentialGrowth)
        {
          grown = new byte[Data.Length + shortfall + (Data.Length + shortfall) / 2];
          // Only the first Position bytes are carried over, which is why InsertBytes moves
          // Position to DataLength before calling this.
          ArrayHelper.Copy(Data, 0, grown, 0, Position);
          Data = grown;
        }
        else
        {
          byte[] enlarged = new byte[Data.Length + shortfall];
          ArrayHelper.Copy(Data, 0, enlarged, 0, Position);
          Data = enlarged;
        }
      }
    }

    public void WriteBytes(byte[] bytes)
    {
      WriteBytesRange(bytes, 0, bytes.Length);
    }

    public void WriteBytesRange(byte[] bytes, int offset, int count)
    {
      EnsureCapacity(count);
      ArrayHelper.Copy(bytes, offset, Data, Position, count);
      Position += count;
      DataLength += count;
    }

    public void WriteCString(string text)
    {
      byte[] bytes = TextUtil.ToBytes(text);
      int end;
      // The scan stops at the first zero byte, so the text is cut there.
      for (end = 0; end < bytes.Length && bytes[end] != 0; end++)
      {
      }
      WriteBytesRange(bytes, 0, end);
      // The terminator is appended when the scan reached the end of the encoded bytes.
      if (end == bytes.Length)
      {
        WriteByte(0);
      }
    }

    public void WriteBool(bool value)
    {
      // True is stored as 1, false as 0.
      WriteSingleByte((byte)(value ? 1u : 0u));
    }

    public void WriteByte(int value)
    {
      WriteSingleByte((byte)value);
    }

    public void WriteSingleByte(byte value)
    {
      EnsureCapacity(1);
      Data[Position++] = value;
      DataLength++;
    }

    public void WriteUInt16(int value)
    {
      WriteNumber(value, 2);
    }

    public void WriteInt16(short value)
    {
      WriteNumber(value, 2);
    }

    /// <summary>
    /// Takes a long but writes a 2-byte field.
    /// </summary>
    public void WriteInt16Wide(long value)
    {
      WriteNumber(value, 2);
    }

    public void WriteInt24(int value)
    {
      WriteNumber(value, 3);
    }

    public void WriteInt32(int value)
    {
      WriteNumber(value, 4);
    }

    public void WriteUInt32(long value)
    {
      WriteNumber(value, 4);
    }

    public void WriteInt48(long value)
    {
      WriteNumber(value, 6);
    }

    public void WriteInt64(long value)
    {
      WriteNumber(value, 8);
    }

    private void WriteNumber(long value, int size)
    {
      // Shared path for every fixed-width write.
      EnsureCapacity(size);
      Codec.WriteInteger(value, Data, Position, size);
      Position += size;
      DataLength += size;
    }

    public void WriteSubstring(string text, int offset, int count)
    {
      WriteBytesPrefixed(TextUtil.ToBytes(TextUtil.Substring(text, offset, count)));
    }

    public void WriteStringWithEncoding(string text, string encoding)
    {
      WriteBytesPrefixed(TextUtil.ToBytesWithEncoding(text, encoding));
    }

    public void WriteString(string text)
    {
      WriteBytesPrefixed(TextUtil.ToBytes(text));
    }

    public virtual void WriteBytesPrefixed(byte[] bytes)
    {
      WritePrefixedRange(bytes, 0, bytes.Length);
    }

    public void WritePrefixedRange(byte[] bytes, int offset, int count)
    {
      // Reserves room for the 4-byte prefix and the data together. For example, 3 bytes produce 7
      // bytes in total.
      EnsureCapacity(count + 4);
      WriteInt32(count);
      WriteBytesRange(bytes, offset, count);
    }

    public void WriteZeros(int count)
    {
      EnsureCapacity(count);
      // The space is cleared with ClearBytes and then counted like any other write.
      CertificateSigner.ClearBytes(Data, Position, count);
      Position += count;
      DataLength += count;
    }

    public void WriteLengthEncoded(byte[] bytes, int offset, int count)
    {
      // Requires at least the byte at offset. If its high bit is clear, the range is written with
      // a plain prefix.
      if ((bytes[offset] & 0xFFu) < 128)
      {
        WritePrefixedRange(bytes, offset, count);
        return;
      }
      EnsureCapacity(count + 1);
      // Otherwise a zero byte is put in front and counted. For example, 2 bytes starting with 0x80
      // are written as prefix 3 followed by 00 80 xx.
      WriteInt32(count + 1);
      WriteByte(0);
      WriteBytesRange(bytes, offset, count);
    }

    public void InsertBytes(int index, byte[] bytes)
    {
      // Null or empty input is a no-op, and inserting at DataLength is an ordinary append.
      if (bytes != null && bytes.Length != 0)
      {
        if (index < 0 || index > DataLength)
          throw new MailException(0, "Invalid index.");
        if (index == DataLength)
        {
          WriteBytes(bytes);
          return;
        }
        int savedPosition = Position;
        // Position is moved to DataLength temporarily so EnsureCapacity grows from the data's end
        // and keeps every existing byte.
        Position = DataLength;
        EnsureCapacity(bytes.Length);
        Position = savedPosition;
        ArrayHelper.Copy(Data, index, Data, index + bytes.Length, DataLength - index);
        ArrayHelper.Copy(bytes, 0, Data, index, bytes.Length);
        DataLength += bytes.Length;
        // A cursor at or after the insertion point shifts so it still refers to the same byte.
        if (Position >= index)
          Position += bytes.Length;
      }
    }

    protected internal void EnsureReadable(int count)
    {
      // Throws when fewer than count valid bytes remain after Position.
      if (Position + count > DataLength)
        throw new MailException(0, "Packet too short.");
    }

    public int ReadBytesInto(byte[] destination, int offset, int count)
    {
      // Never throws for a short buffer; it copies what remains and returns that count. For
      // example, 3 bytes left and a request for 10 return 3.
      count = System.Math.Min(DataLength - Position, count);
      ArrayHelper.Copy(Data, Position, destination, offset, count);
      Position += count;
      return count;
    }

    public byte[] ReadBytes(int count)
    {
      // Unlike ReadBytesInto, a short buffer throws instead of returning fewer bytes.
      EnsureReadable(count);
      byte[] bytes = new byte[count];
      ReadBytesInto(bytes, 0, count);
      return bytes;
    }

    public byte[] ReadRemaining()
    {
      // At the end of the data this reads zero bytes and returns an empty array.
      return ReadBytes(DataLength - Position);
    }

    public string ReadCString()
    {
      int end;
      // Searches for a zero byte only within DataLength and throws if there is none.
      for (end = Position; end < DataLength && Data[end] != 0; end++)
      {
      }
      if (end >= DataLength)
      {
        string message = "Could not find null terminator for string.";
        throw new MailException(0, message);
      }
      string text = TextUtil.ToText(Data, Position, end - Position);
      // Skips past the terminator. For example, 'a','b',0 at Position 0 return two bytes of text
      // and leave Position at 3.
      Position = end + 1;
      return text;
    }

    public bool ReadBool()
    {
      return ReadByte() != 0;
    }

    public byte ReadByte()
    {
      EnsureReadable(1);
      return Data[Position++];
    }

    public long ReadSizedInteger(int size)
    {
      EnsureReadable(size);
      long value = Codec.ReadInteger(Data, Position, size);
      Position += size;
      return value;
    }

    public short ReadInt16()
    {
      return (short)ReadSizedInteger(2);
    }

    public int ReadUInt16()
    {
      return (int)(ReadSizedInteger(2) & 0xFFFF);
    }

    public int ReadInt24()
    {
      return (int)ReadSizedInteger(3);
    }

    public int ReadInt32()
    {
      return (int)ReadSizedInteger(4);
    }

    public long ReadInt48()
    {
      return ReadSizedInteger(6);
    }

    public long ReadInt64()
    {
      return ReadSizedInteger(8);
    }

    public string ReadStringWithEncoding(string encoding)
    {
      return TextUtil.ToTextWithEncoding(ReadPrefixedBytes(), encoding);
    }

    public string ReadString()
    {
      return TextUtil.ToText(ReadPrefixedBytes());
    }

    public virtual byte[] ReadPrefixedBytes()
    {
      return ReadBytes(ReadInt32());
    }

    /// <summary>
    /// The 4-byte count is in bits and is rounded up to whole bytes: 9 gives 2, 8 gives 1 and 0
    /// gives 0.
    /// </summary>
    public virtual byte[] ReadBitBytes()
    {
      return ReadBytes((ReadInt32() + 7) / 8);
    }
  }

  /// <summary>
  /// Same buffer with a different integer codec. No constructor sets ExponentialGrowth, so it stays
  /// false.
  /// </summary>
  internal class AlternatePacketBuffer : PacketBuffer
  {
    internal AlternatePacketBuffer()
    {
    }

    internal AlternatePacketBuffer(byte[] buffer, int offset, int count)
      : this()
    {
      AssignSegment(buffer, offset, count);
    }

    internal AlternatePacketBuffer(byte[] buffer)
      : this(buffer, 0, buffer.Length)
    {
    }

    internal AlternatePacketBuffer(int capacity)
      : this(new byte[capacity])
    {
      DataLength = 0;
    }

    protected internal override ValueCodec CreateCodec()
    {
      return new AlternateValueCodec();
    }
  }

  /// <summary>
  /// size is the field width in bytes; the buffer passes 2, 3, 4, 6 or 8.
  /// </summary>
  internal abstract class ValueCodec
  {
    public abstract void WriteInteger(long value, byte[] buffer, int offset, int size);

    public abstract long ReadInteger(byte[] buffer, int offset, int size);
  }

  internal class StandardValueCodec : ValueCodec
  {
    /// <summary>
    /// Delegates to TextUtil's standard integer routines.
    /// </summary>
    public override void WriteInteger(long value, byte[] buffer, int offset, int size)
    {
      TextUtil.WriteInteger(value, buffer, offset, size);
    }

    public override long ReadInteger(byte[] buffer, int offset, int size)
    {
      return TextUtil.ReadInteger(buffer, offset, size);
    }
  }

  internal class AlternateValueCodec : ValueCodec
  {
    /// <summary>
    /// Delegates to TextUtil's alternate integer routines.
    /// </summary>
    public override void WriteInteger(long value, byte[] buffer, int offset, int size)
    {
      TextUtil.WriteIntegerAlternate(value, buffer, offset, size);
    }

    public override long ReadInteger(byte[] buffer, int offset, int size)
    {
      return TextUtil.ReadIntegerAlternate(buffer, offset, size);
    }
  }
}
