/*
 * Builds and reads HTTP/2 HEADERS frames, including the HPACK header block carried in their
 * payload. SerializeAsync lays out the optional pad length and priority fields, then appends a
 * block encoded from the channel's headers against the session's encoder table. It adds zero
 * padding and hands the payload to the base frame. ParseAsync does the reverse once the base parse
 * has produced flags and payload, decoding the block against the session's decoder table. Both
 * directions change their HPACK table as fields go by, so blocks on a connection must be handled
 * in the order they occur.
 */
using System;
using System.Globalization;
using System.Threading.Tasks;
using Common;

namespace TlsHandshake
{
  // Headers Frame
  internal class HeadersFrame2 : Http2Frame {
    /// <summary>
    /// Frame flag bits; the padded and priority bits decide which optional fields come before the
    /// header block.
    /// </summary>
    public const int FlagEndStream = 1;
    public const int FlagEndHeaders2 = 4;
    public const int FlagPadded2 = 8;
    public const int FlagPriority = 32;
    /// <summary>
    /// IndexedHeaderFlag and HuffmanEncodedFlag share bit 0x80 because they apply to different
    /// bytes: the first byte of a field representation versus the first byte of a string length.
    /// </summary>
    public const int IndexedHeaderFlag = 128;
    public const int HuffmanEncodedFlag = 128;
    public const int IncrementalIndexFlag = 64;
    public const int DynamicTableSizeFlag = 32;
    public const int NeverIndexedFlag = 16;
    /// <summary>
    /// Keeps only the low four bits, which hold the start of a 4-bit-prefix index.
    /// </summary>
    public const int IndexPrefixMask = 15;
    public const int NoFlags = 0;

    /// <summary>
    /// Number of zero bytes appended after the header block; when above zero, SerializeAsync also
    /// writes it as the first payload byte and sets the padded flag.
    /// </summary>
    private int _padLength;
    private int _weight;
    private int _streamDependency;
    /// <summary>
    /// Huffman coding of names and values is on unless turned off.
    /// </summary>
    private bool _useHuffman = true;
    /// <summary>
    /// Supplies the headers to send and the session holding the encoder and decoder tables and the
    /// never-indexed list.
    /// </summary>
    private ChannelOptions _channel;
    /// <summary>
    /// Filled with decoded HeaderField entries by ParseAsync; SerializeAsync takes its headers from
    /// the channel rather than from this list.
    /// </summary>
    private ObjectList _headers = new ObjectList();


    public void SetUseHuffman(bool value) {
      _useHuffman = value;
    }

    public void SetPadLength(int value) {
      _padLength = value;
    }

    public void SetWeight(int value) {
      _weight = value;
    }

    public void SetStreamDependency(int value) {
      _streamDependency = value;
    }

    public bool GetUseHuffman() {
      return _useHuffman;
    }

    public int GetPadLength() {
      return _padLength;
    }

    public int GetWeight() {
      return _weight;
    }

    public int GetStreamDependency() {
      return _streamDependency;
    }

    public ObjectList GetHeaders() {
      return _headers;
    }

    public bool HasEndStream() {
      return (GetFlags() & FlagEndStream) == FlagEndStream;
    }

    public bool HasEndHeaders() {
      return (GetFlags() & FlagEndHeaders2) == FlagEndHeaders2;
    }

    public bool HasPriority() {
      return (GetFlags() & FlagPriority) == FlagPriority;
    }

    /// <summary>
    /// Flag setters OR one bit in and leave the other flags as they are; none of them clears a
    /// flag.
    /// </summary>
    public void SetEndStream() {
      SetFlags(GetFlags() | FlagEndStream);
    }

    public void SetEndHeaders() {
      SetFlags(GetFlags() | FlagEndHeaders2);
    }

    public void SetPriority() {
      SetFlags(GetFlags() | FlagPriority);
    }

    public HeadersFrame2(ChannelOptions channel) {
      _channel = channel;
    }

    /// <summary>
    /// Returns true when the name matches a connection-specific name in _forbiddenHeaders, ignoring
    /// case, or is te with any value other than trailers. The te test sits inside the loop, so it
    /// already runs on the first pass.
    /// </summary>
    public static bool IsForbiddenHeader(string name,string value) {
      for (int i = 0; i<_forbiddenHeaders.Length; i++) {
        if (StringUtil.EqualsIgnoreCase(name,_forbiddenHeaders[i])) {
          return true;
        }
        if (StringUtil.EqualsIgnoreCase(name,"te") && !StringUtil.EqualsIgnoreCase(value,"trailers")) {
          return true;
        }
      }
      return false;
    }

    private static string[] _forbiddenHeaders = {"connection","keep-alive","proxy-connection","transfer-encoding","upgrade"};


    // Serialize Headers Frame
    override public async Task<byte[]> SerializeAsync()
    {
      ByteBuffer2 buffer = new ByteBuffer2();

      // The pad length byte must come first in the payload, and the padded flag is set here so it
      // is in place before base.SerializeAsync runs.
      if (_padLength > 0) {
        buffer.PutInt8(_padLength);
        SetFlags(GetFlags() | FlagPadded2);
      }

      // Priority fields are written only if SetPriority was called: four bytes of stream
      // dependency, then one byte of weight.
      if (HasPriority()) {
        buffer.PutInt32(_streamDependency);
        buffer.PutInt8(_weight);
      }
      // Encoding adds entries to the session's encoder table, so each frame's block depends on
      // every block encoded before it.
      buffer.PutBytes(EncodeHeaderBlock(_useHuffman, _channel.Headers, _channel.GetSession().GetEncoderTable(), _channel.GetSession().GetNeverIndexHeaders()));
      if (_padLength>0) {
        byte[] padding = new byte[_padLength];
        buffer.PutBytes(padding);
      }
      // Type 1 is HEADERS; type and payload must both be set before the base SerializeAsync is
      // called.
      SetFrameType(1);
      SetPayload(buffer.ToByteArray());

      return await base.SerializeAsync().ConfigureAwait(false);
    }


    // Parse Headers Frame
    override public async Task ParseAsync(byte[] data)
    {
      await base.ParseAsync(data).ConfigureAwait(false);

      ByteBuffer2 reader = new ByteBuffer2(GetPayload());
      if ((GetFlags() & FlagPadded2) == FlagPadded2) {
        // Masked to 0..255. A pad length equal to or above the frame length leaves no room for the
        // block and is rejected with error code 1.
        _padLength = reader.TakeByte() & 0xFF;
        if (_padLength >= GetLength()) {
          throw new MailException(1, "PROTOCOL_ERROR: Received HeadersFrame has padLength greater than dataLength");
        }
      }

      if (HasPriority()) {
        _streamDependency = reader.TakeInt32();
        _weight = reader.TakeByte() & 0xFF;
      }
      byte[] block = reader.TakeRemaining();
      // Trailing padding is excluded by shortening the decode length: a 20-byte remainder with pad
      // length 5 decodes only its first 15 bytes.
      _headers = await DecodeHeadersAsync(block, 0, block.Length - _padLength, _channel).ConfigureAwait(false);
    }
    
    
    /// <summary>
    /// Each header becomes one HPACK representation, chosen by what the table already holds. A name
    /// and value both found yield a single indexed entry; a name-only match writes the index and
    /// then a literal value; no match writes a literal name and a literal value. Names in the
    /// comma-separated neverIndexed list are never added to the table.
    /// </summary>
    public static byte[] EncodeHeaderBlock(bool useHuffman, ObjectList headers, HpackTable table, string neverIndexed) {
      string[] neverIndexedNames = neverIndexed.Length>0 ? StringUtil.Split(neverIndexed,",",true) : new string[0];

      ByteBuffer2 output = new ByteBuffer2();

      for (int i = 0; i < headers.Count; i++) {
        bool noIndex = false;
        // Names are lowercased with the invariant culture before lookup, so table matches and
        // emitted literals are all lowercase.
        string name = ((HeaderField)headers[i]).GetName().ToLower(CultureInfo.InvariantCulture);
        string value = ((HeaderField)headers[i]).GetValue();
        for (int j = 0; j < neverIndexedNames.Length; j++) {
          if (StringUtil.EqualsIgnoreCase(name,neverIndexedNames[j])) {
            noIndex = true;
            break;
          }
        }
        //check table for field+value match
        int index = table.IndexOf(new HeaderField(name,value));
        if (index!=-1) {
          // Fully indexed field: 7-bit prefix with the top bit set, and no strings follow.
          byte[] indexed = EncodeInteger(index,7);
          indexed[0] |= 0x80;
          output.PutBytes(indexed);
          continue;
        }
        //check table for field name match
        index = table.IndexOfName(name);
        if (index!=-1) {
          byte[] nameIndex = null;
          if (noIndex) {
            // Never-indexed names use a 4-bit prefix with the upper four bits cleared; others use
            // a 6-bit prefix with 0x40, which tells the decoder to add the field to its table.
            nameIndex = EncodeInteger(index,4);
            nameIndex[0] &= IndexPrefixMask;
          }
          else {
            nameIndex = EncodeInteger(index,6);
            nameIndex[0] |= IncrementalIndexFlag;
          }
          output.PutBytes(nameIndex);
        }
        else {
          // A zero index in the prefix bits means a literal name follows.
          if (noIndex) {
            output.PutByte(0x0);
          }
          else {
            output.PutByte(IncrementalIndexFlag);
          }
          if (useHuffman) {
            byte[] encodedName = HuffmanCoder.Encode(name);
            int encodedNameLength = encodedName.Length;
            // Huffman strings carry the encoded byte count, with 0x80 set in the first length
            // byte.
            byte[] nameLength = EncodeInteger(encodedNameLength,7);
            nameLength[0] |= 0x80;
            output.PutBytes(nameLength);
            output.PutRange(encodedName,0,encodedNameLength);
          }
          else {
            // Plain strings take their length from the character count of the string.
            byte[] nameLength = EncodeInteger(name.Length,7);
            output.PutBytes(nameLength);
            output.PutBytes(StringUtil.ToBytes(name));
          }
        }
        if (useHuffman) {
          byte[] encodedValue = HuffmanCoder.Encode(value);
          int encodedValueLength = encodedValue.Length;
          byte[] valueLength = EncodeInteger(encodedValueLength,7);
          valueLength[0] |= 0x80;
          output.PutBytes(valueLength);
          output.PutRange(encodedValue,0,encodedValueLength);
        }
        else {
          byte[] valueLength = EncodeInteger(value.Length,7);
          output.PutBytes(valueLength);
          output.PutBytes(StringUtil.ToBytes(value));
        }
        // The table grows only for fields written in the 0x40 form, which is also the only form
        // the decoder adds; afterwards the limit is set to 4096.
        if (!noIndex) {
          //add to dynamic table
          table.Add(name,value);
          //adjust dynamic table size
          table.SetMaxSize(0x1000);
        }
      }

      return output.ToByteArray();
    }

    
    /// <summary>
    /// Reads one string literal: the top bit of its first byte says whether the bytes are Huffman
    /// coded, and the rest of that byte starts a 7-bit-prefix length.
    /// </summary>
    private static string DecodeString(ByteBuffer2 reader) {
      bool huffman = (reader.PeekByte(reader.GetPosition()) & 0x80) == 0x80;
      int length = DecodeInteger(reader,7);
      if (huffman) {
        return HuffmanCoder.Decode(reader.TakeBytes(length));
      }
      return StringUtil.FromBytes(reader.TakeBytes(length));
    }


    /// <summary>
    /// Same as the other overload, but a length that would run past end is rejected with error code
    /// 9 before any bytes are taken.
    /// </summary>
    private static string DecodeString(ByteBuffer2 reader, int end) {
      bool huffman = (reader.PeekByte(reader.GetPosition()) & 0x80) == 0x80;
      int length = DecodeInteger(reader,7);
      if (length > end - reader.GetPosition()) {
        throw new MailException(9, "COMPRESSION_ERROR: Header string length exceeds header block");
      }
      if (huffman) {
        return HuffmanCoder.Decode(reader.TakeBytes(length));
      }
      return StringUtil.FromBytes(reader.TakeBytes(length));
    }


    /// <summary>
    /// Writes value in HPACK integer form. Below the prefix limit it fits in one byte. Otherwise
    /// the first byte holds the limit and the remainder follows seven bits at a time, lowest group
    /// first, with 0x80 set on every byte except the last. With prefixBits 7, 200 gives 127 then
    /// 73, and 127 itself gives 127 then 0. Bits above the prefix stay clear so callers can OR in
    /// flags.
    /// </summary>
    public static byte[] EncodeInteger(int value, int prefixBits) {
      BinaryBuffer buffer = new BinaryBuffer();
      int maxPrefix = (1 << prefixBits) - 1;
      if (value < maxPrefix) {
        buffer.Append((byte)(value & 0xFF));
      }
      else {
        buffer.Append((byte)(maxPrefix & 0xFF));
        value -= maxPrefix;
        for (; value >= 0x80; value /= 0x80) {
          buffer.Append((byte)(((value % 0x80) + 0x80) & 0xFF));
        }
        buffer.Append((byte)(value & 0xFF));
      }
      return buffer.ToByteArray();
    }


    /// <summary>
    /// Reverses EncodeInteger. The first byte is masked to the prefix, so flag bits are ignored.
    /// For bytes 127, 73 with prefixBits 7, result starts at 127, adds 73 and returns 200, since 73
    /// has no continuation bit.
    /// </summary>
    public static int DecodeInteger(ByteBuffer2 reader, int prefixBits) {
      int maxPrefix = (1 << prefixBits) - 1;
      long result = reader.TakeByte() & 0xFF & maxPrefix;
      if (result < maxPrefix) {
        return (int)result;
      }
      int shift = 0;
      int next;
      do {
        next = reader.TakeByte() & 0xFF;
        // Shift may reach 28, which allows five continuation bytes; a sixth byte, or a sum above
        // int.MaxValue, throws error code 9. The sum is kept in a long so the overflow can be
        // detected.
        if (shift > 28) {
          throw new MailException(9, "COMPRESSION_ERROR: Header integer too long");
        }
        result += ((long)(next & 0x7F) << shift);
        if (result > int.MaxValue) {
          throw new MailException(9, "COMPRESSION_ERROR: Header integer too large");
        }
        shift += 7;
      } while ((next & 0x80) == 0x80);
      return (int)result;
    }


    /// <summary>
    /// Walks the block one field at a time, choosing a branch from the first byte's high bits, and
    /// returns the fields in order. Table size updates produce no field.
    /// </summary>
    public static async Task<ObjectList> DecodeHeadersAsync(byte[] data, int offset, int length, ChannelOptions channel) {
      HpackTable table = channel.GetSession().GetDecoderTable();

      //parse headers
      ObjectList headers = new ObjectList();
      ByteBuffer2 reader = new ByteBuffer2(data);
      // end bounds every string read, and the loop stops once position plus offset reaches length.
      int end = length - offset;
      while (reader.GetPosition() + offset < length) {
        int index = 0;
        string name = "";
        string value = "";
        int first = reader.PeekByte(reader.GetPosition());
        // Index 0, or an index the table does not hold, is rejected with error code 9.
        if ((first & 0x80) == 0x80) {
          index = DecodeInteger(reader,7);
          var entry = index > 0 ? table.Get(index) : null;
          if (entry == null) {
            throw new MailException(9, "COMPRESSION_ERROR: Invalid header table index");
          }
          name = entry.GetName();
          value = entry.GetValue();
        }
        else if ((first & 0x40) == 0x40) {
          if (first==0x40) {
            reader.TakeByte();
            name = DecodeString(reader, end);
          }
          else {
            index = DecodeInteger(reader,6);
            var entry = index > 0 ? table.Get(index) : null;
            if (entry == null) {
              throw new MailException(9, "COMPRESSION_ERROR: Invalid header table index");
            }
            name = entry.GetName();
          }
          value = DecodeString(reader, end);
          table.Add(name,value);
          table.SetMaxSize(channel.GetSession().GetHeaderTableSize());
        }
        else if ((first & 0xF0) == 0x10) {
          if (first==0x10) {
            reader.TakeByte();
            name = DecodeString(reader, end);
          }
          else {
            index = DecodeInteger(reader,4);
            var entry = index > 0 ? table.Get(index) : null;
            if (entry == null) {
              throw new MailException(9, "COMPRESSION_ERROR: Invalid header table index");
            }
            name = entry.GetName();
          }
          value = DecodeString(reader, end);
        }
        else if ((first & 0xF) == first) {
          if (first==0x0) {
            reader.TakeByte();
            name = DecodeString(reader, end);
          }
          else {
            index = DecodeInteger(reader,4);
            var entry = index > 0 ? table.Get(index) : null;
            if (entry == null) {
              throw new MailException(9, "COMPRESSION_ERROR: Invalid header table index");
            }
            name = entry.GetName();
          }
          value = DecodeString(reader, end);
        }
        else if ((first & 0x20) == 0x20) {
          int tableSize = DecodeInteger(reader,5);
          channel.GetSession().SetPeerHeaderTableSize(tableSize);
          table.SetMaxSize(tableSize);
          await channel.GetSession().LogAsync("HTTP/2 Headers frame received. SETTINGS_HEADER_TABLE_SIZE : " + tableSize.ToString() + ".", "Info").ConfigureAwait(false);
          continue;
        }
        headers.Add(new HeaderField(name,value));
      }
      return headers;
    }
  }
}
