/*
 * Frames HTTP/3 messages on a VarIntBuffer and compresses header lists with QPACK.
 * Http3Frame.ReadFrame peeks at a frame's type and length, waits until the whole payload has
 * arrived, builds the matching subclass, and lets it parse its payload. WriteTo goes the other
 * way, asking the subclass to rebuild Payload2 from its fields. QpackCodec keeps one static table
 * and two dynamic tables. EncodeHeaders writes field sections plus encoder-stream instructions.
 * DecodeFieldSectionAsync and ProcessEncoderInstructionsAsync read those forms back and queue
 * decoder-stream acknowledgements.
 */
using System;
using System.Text;
using System.Threading.Tasks;
using System.Globalization;
using Common;

namespace TlsHandshake {

  #region Http3Frame

  /* The base message class */
  internal class Http3Frame {
    /// <summary>
    /// Set once by each subclass constructor to one of the frame-type constants below, and written
    /// first by WriteTo.
    /// </summary>
    protected internal long FrameType;
    public long GetFrameType() {
      return FrameType;
    }

    /* Writes the frame type, the payload length and the payload into the buffer */
    public void WriteTo(VarIntBuffer buffer) {
      // Must run before the length is written, because structured frames rebuild Payload2 from
      // their fields here. DataFrame and HeadersFrame keep the empty base hook, so their Payload2
      // is whatever SetData or SetEncodedFieldSection stored.
      SerializePayload();
      buffer.WriteVarInt(FrameType);
      buffer.WriteBytesWithLength(Payload2);
    }

    /* Stores a received payload and parses it */
    public void ReadPayload(byte[] payload) {
      // The payload is copied, so the caller's array can be reused. A zero-length payload skips
      // parsing and leaves subclass fields at their defaults, for example a push or stream id of
      // -1.
      Payload2 = StringUtil.Copy(payload);
      if (Payload2.Length != 0) {
        ParsePayload();
      }
    }

    /// <summary>
    /// Subclasses override these hooks to convert between their typed fields and Payload2:
    /// SerializePayload fills Payload2 and ParsePayload reads it.
    /// </summary>
    protected internal virtual void SerializePayload() {}
    protected internal virtual void ParsePayload() {}

    /* Helper Functions */
    protected internal void StorePayload(byte[] payload) {
      if (payload == null) {
        Payload2 = LicenseChecker.Empty;
      }
      Payload2 = StringUtil.Copy(payload);
    }

    /// <summary>
    /// Holds the frame's raw payload bytes, both for received frames and for frames about to be
    /// written. It starts empty, never null.
    /// </summary>
    protected internal byte[] Payload2 = LicenseChecker.Empty;

    /* Frame types */
    public const int DataFrameType = 0x0000;
    public const int HeadersFrameType = 0x0001;
    public const int CancelPushFrameType = 0x0003;
    public const int SettingsFrameType = 0x0004;
    public const int PushPromiseFrameType = 0x0005;
    public const int GoAwayFrameType = 0x0007;
    public const int MaxPushIdFrameType = 0x000D;

    /* Static parser for creating Frames from contents of the buffer */
    public static Http3Frame ReadFrame(VarIntBuffer buffer) {
      // The smallest possible frame is two one-byte varints, a type and a zero length, so fewer
      // than 2 bytes can never hold a frame.
      if (buffer.GetLength() < 2) {
        return null;
      }
      int type = -1;
      int length = -1;
      int start = buffer.GetPosition();
      Http3Frame frame = null;
      try {
        // Both varints are cast to int. If either cannot be fully read yet, the read position is
        // restored so the caller can retry after more bytes arrive.
        type = (int)buffer.ReadVarInt();
        length = (int)buffer.ReadVarInt();
      } catch (Exception) {
        buffer.SetPosition(start);
        return null;
      }
      // A frame whose payload has not fully arrived is left untouched in the buffer, and null
      // means "need more data". Example: type 0x04, length 6, but only 4 payload bytes buffered.
      if (buffer.GetRemaining() < length) {
        buffer.SetPosition(start);
        return null;
      }
      switch (type) {
        case 0x00: frame = new DataFrame();  break;
        case 0x01: frame = new HeadersFrame();  break;
        case 0x03: frame = new CancelPushFrame();  break;
        case 0x04: frame = new SettingsFrame();  break;
        case 0x05: frame = new PushPromiseFrame();  break;
        case 0x07: frame = new GoAwayFrame();  break;
        case 0x0D: frame = new MaxPushIdFrame();  break;
        default:
          // Unknown frame types have their payload skipped and their bytes discarded. The method
          // then recurses on the compacted buffer, so a run of unknown frames is consumed until a
          // known frame, an incomplete frame, or fewer than 2 bytes remain.
          if (length > 0) {
            buffer.ReadBytes(length);
          }
          buffer.Remove(0, buffer.GetPosition());
          buffer.Rewind();
          return ReadFrame(buffer);
      }
      // After the payload is parsed, the consumed bytes are removed and the buffer is rewound. The
      // next call therefore always starts at position 0 with the next frame's first byte.
      frame.ReadPayload(buffer.ReadBytes(length));
      buffer.Remove(0, buffer.GetPosition());
      buffer.Rewind();
      return frame;
    }
  }

  #endregion

  #region DataFrame
  /// <summary>
  /// The payload is carried unchanged as opaque bytes. GetData returns the stored array itself, not
  /// a copy.
  /// </summary>
  internal class DataFrame : Http3Frame {
    public DataFrame() {
      FrameType = Http3Frame.DataFrameType;
    }

    public byte[] GetData() {
      return Payload2;
    }

    public void SetData(byte[] data) {
      StorePayload(data);
    }

    public string ToString11() {
      StringBuilder text = new StringBuilder();
      text.Append("[Http3.Data] Length(" + Payload2.Length + "), Payload(" + StringUtil.ToHex(Payload2) + ")");
      return text.ToString();
    }
  }
  #endregion

  #region HeadersFrame
  /// <summary>
  /// The payload is a QPACK-encoded field section produced by QpackCodec.EncodeHeaders and consumed
  /// by DecodeFieldSectionAsync, and it is stored as-is.
  /// </summary>
  internal class HeadersFrame : Http3Frame {
    public HeadersFrame() {
      FrameType = Http3Frame.HeadersFrameType;
    }

    public byte[] GetEncodedFieldSection() {
      return Payload2;
    }

    public void SetEncodedFieldSection(byte[] fieldSection) {
      StorePayload(fieldSection);
    }

    public string ToString13() {
      StringBuilder text = new StringBuilder();
      text.Append("[Http3.Headers] Length(" + Payload2.Length + "), EncodedFieldSection(" + StringUtil.ToHex(Payload2) + ")");
      return text.ToString();
    }
  }
  #endregion

  #region CancelPushFrame
  /// <summary>
  /// The payload is a single varint push id. An empty received payload leaves the id at -1.
  /// </summary>
  internal class CancelPushFrame : Http3Frame {
    public CancelPushFrame() {
      FrameType = Http3Frame.CancelPushFrameType;
    }

    private long pushId = -1;
    public long GetPushId() {
      return pushId;
    }

    public void SetPushId(long id) {
      pushId = id;
    }

    /// <summary>
    /// Builds a fresh buffer each time, so repeated WriteTo calls reflect the current push id.
    /// </summary>
    protected internal override void SerializePayload() {
      VarIntBuffer buffer = new VarIntBuffer();
      buffer.WriteVarInt(pushId);
      StorePayload(buffer.ToArray());
    }

    protected internal override void ParsePayload() {
      VarIntBuffer buffer = new VarIntBuffer(Payload2);
      pushId = buffer.ReadVarInt();
    }

    public string ToString12() {
      StringBuilder text = new StringBuilder();
      text.Append("[Http3.CancelPush] Length(" + Payload2.Length + "), PushId(" + pushId + ")");
      return text.ToString();
    }
  }
  #endregion

  #region SettingsFrame
  /// <summary>
  /// The payload is a sequence of (identifier, value) varint pairs. Only the three QPACK and
  /// field-section parameters are kept; all others are read and dropped.
  /// </summary>
  internal class SettingsFrame : Http3Frame {
    public SettingsFrame() {
      FrameType = Http3Frame.SettingsFrameType;
    }

    /* H3 specified parameters */
    private const int MaxFieldSectionSizeId = 0x6;
    /// <summary>
    /// Setting identifiers written on the wire; they are not frame types.
    /// </summary>
    private const int QpackMaxTableCapacityId = 0x1;
    private const int QpackMaxBlockedStreamsId = 0x7;

    /// <summary>
    /// Each default controls whether the setting is emitted. A max field section size of -1 and a
    /// table capacity of 0 are left out, while blocked streams defaults to 10 and is sent unless
    /// set to 0 or below.
    /// </summary>
    long qpackMaxTableCapacity; // QPACK_MAX_TABLE_CAPACITY
    long maxFieldSectionSize = -1; // MAX_FIELD_SECTION_SIZE
    long qpackMaxBlockedStreams = 10; // QPACK_MAX_BLOCKED_STREAMS

    public long GetMaxFieldSectionSize() {
      return maxFieldSectionSize;
    }

    public void SetMaxFieldSectionSize(long value) {
      maxFieldSectionSize = value;
    }

    public long GetQpackMaxTableCapacity() {
      return qpackMaxTableCapacity;
    }

    public void SetQpackMaxTableCapacity(long value) {
      qpackMaxTableCapacity = value;
    }

    public long GetQpackMaxBlockedStreams() {
      return qpackMaxBlockedStreams;
    }

    public void SetQpackMaxBlockedStreams(long value) {
      qpackMaxBlockedStreams = value;
    }

    protected internal override void SerializePayload() {
      VarIntBuffer buffer = new VarIntBuffer();
      // Each setting is written only when it holds a meaningful value, so a default-constructed
      // frame serializes only QPACK_MAX_BLOCKED_STREAMS = 10.
      if (maxFieldSectionSize >= 0) {
        buffer.WriteVarInt(MaxFieldSectionSizeId);
        buffer.WriteVarInt(maxFieldSectionSize);
      }
      if (qpackMaxTableCapacity > 0) {
        buffer.WriteVarInt(QpackMaxTableCapacityId);
        buffer.WriteVarInt(qpackMaxTableCapacity);
      }
      if (qpackMaxBlockedStreams > 0) {
        buffer.WriteVarInt(QpackMaxBlockedStreamsId);
        buffer.WriteVarInt(qpackMaxBlockedStreams);
      }
      StorePayload(buffer.ToArray());
    }

    protected internal override void ParsePayload() {
      VarIntBuffer buffer = new VarIntBuffer(Payload2);
      // Loops until the payload is used up. For an unrecognised identifier, the second ReadVarInt
      // skips its value so the following pair stays aligned.
      while (buffer.GetRemaining() > 0) {
        long id = buffer.ReadVarInt();
        if (id == MaxFieldSectionSizeId) {
          maxFieldSectionSize = buffer.ReadVarInt();
        } else if (id == QpackMaxTableCapacityId) {
          qpackMaxTableCapacity = buffer.ReadVarInt();
        } else if (id == QpackMaxBlockedStreamsId) {
          qpackMaxBlockedStreams = buffer.ReadVarInt();
        } else {
          buffer.ReadVarInt();
        }
      }
    }

    public string ToString14() {
      StringBuilder text = new StringBuilder();
      text.Append("[Http3.Settings] Length(" + Payload2.Length + "), MaxFieldSectionSize(" + maxFieldSectionSize + "), ");
      text.Append("QPackMaxTableCapacity(" + qpackMaxTableCapacity + "), QPackMaxBlockedStreams(" + qpackMaxBlockedStreams + ")");
      return text.ToString();
    }
  }
  #endregion

  #region PushPromiseFrame
  /// <summary>
  /// The payload is a varint push id followed directly by the encoded field section, which runs to
  /// the end of the payload with no length of its own.
  /// </summary>
  internal class PushPromiseFrame : Http3Frame {
    public PushPromiseFrame() {
      FrameType = Http3Frame.PushPromiseFrameType;
    }

    private long pushId = -1;

    public long GetPushId() {
      return pushId;
    }

    public void SetPushId(long id) {
      pushId = id;
    }

    private byte[] encodedFieldSection = LicenseChecker.Empty;

    public byte[] GetEncodedFieldSection() {
      return encodedFieldSection;
    }

    public void SetEncodedFieldSection(byte[] fieldSection) {
      encodedFieldSection = fieldSection;
    }

    protected internal override void SerializePayload() {
      VarIntBuffer buffer = new VarIntBuffer();
      buffer.WriteVarInt(pushId);
      buffer._IhC(encodedFieldSection);
      StorePayload(buffer.ToArray());
    }

    protected internal override void ParsePayload() {
      VarIntBuffer buffer = new VarIntBuffer(Payload2);
      pushId = buffer.ReadVarInt();
      // Whatever follows the push id is taken as the field section, so an empty remainder yields
      // an empty array.
      encodedFieldSection = buffer.ReadBytes(buffer.GetRemaining());
    }

    public string ToString18() {
      StringBuilder text = new StringBuilder();
      text.Append("[Http3.PushPromiseFrame] Length(" + Payload2.Length + "), PushId(" + pushId + "), EncodedFieldSection(" + StringUtil.ToHex(encodedFieldSection) + ")");
      return text.ToString();
    }
  }
  #endregion

  #region GoAwayFrame
  /// <summary>
  /// The single varint is a stream id or push id, depending on which side sent the frame; the
  /// ToString text reflects both meanings.
  /// </summary>
  internal class GoAwayFrame : Http3Frame {
    public GoAwayFrame() {
      FrameType = Http3Frame.GoAwayFrameType;
    }

    private long streamId = -1;
    public long GetStreamId() {
      return streamId;
    }

    public void SetStreamId(long id) {
      streamId = id;
    }

    protected internal override void SerializePayload() {
      VarIntBuffer buffer = new VarIntBuffer();
      buffer.WriteVarInt(streamId);
      StorePayload(buffer.ToArray());
    }

    protected internal override void ParsePayload() {
      VarIntBuffer buffer = new VarIntBuffer(Payload2);
      streamId = buffer.ReadVarInt();
    }

    public string ToString17() {
      StringBuilder text = new StringBuilder();
      text.Append("[Http3.Goaway] Length(" + Payload2.Length + "), PushId/StreamId(" + streamId + ")");
      return text.ToString();
    }
  }
  #endregion

  #region MaxPushIdFrame
  /// <summary>
  /// The payload is a single varint push id, written and read the same way as in CancelPushFrame.
  /// </summary>
  internal class MaxPushIdFrame : Http3Frame {
    public MaxPushIdFrame() {
      FrameType = Http3Frame.MaxPushIdFrameType;
    }

    private long pushId = -1;
    public long GetPushId() {
      return pushId;
    }

    public void SetPushId(long id) {
      pushId = id;
    }

    protected internal override void SerializePayload() {
      VarIntBuffer buffer = new VarIntBuffer();
      buffer.WriteVarInt(pushId);
      StorePayload(buffer.ToArray());
    }

    protected internal override void ParsePayload() {
      VarIntBuffer buffer = new VarIntBuffer(Payload2);
      pushId = buffer.ReadVarInt();
    }

    public string ToString19() {
      StringBuilder text = new StringBuilder();
      text.Append("[Http3.MaxPushId] Length(" + Payload2.Length + "), PushId(" + pushId + ")");
      return text.ToString();
    }
  }
  #endregion

  #region QpackCodec
  /// <summary>
  /// Encodes and decodes header lists with QPACK, using the static table and two separate dynamic
  /// tables. The encoder table mirrors what this side has told the peer to insert; the decoder
  /// table is built from the peer's encoder-stream instructions. The connection is used only for
  /// logging.
  /// </summary>
  internal class QpackCodec {
    /* QPACK error codes */
    public const int DecompressionFailed = 0x0200;
    public const int EncoderStreamError = 0x0201;
    public const int DecoderStreamError = 0x0202;

    private Http3Connection connection;

    private bool useHuffman = false; /* true if huffman encoding is used */

    /// <summary>
    /// Limits are set through SetCapacities. The decoder values bound the peer's Set Dynamic Table
    /// Capacity and drive Required Insert Count unwrapping, and encoderMaxTableCapacity is the
    /// divisor source when encoding the prefix.
    /// </summary>
    private long decoderMaxTableCapacity;
    private long decoderMaxBlockedStreams;
    private long encoderMaxTableCapacity;
    private long encoderMaxBlockedStreams;

    /// <summary>
    /// Tables are created once per codec and live as long as the connection's QPACK state, so
    /// inserts from earlier sections remain referable by later ones.
    /// </summary>
    private QpackTable staticTable = new QpackTable(false); /* Static header table */
    private QpackTable encoderTable = new QpackTable(true);  /* Dynamic header table managed by Encoder */
    private QpackTable decoderTable = new QpackTable(true);  /* Dynamic header table managed by Decoder */

    public QpackCodec(Http3Connection owner) {
      connection = owner;
    }

    /* Encodes a header list into a field section; dynamic table insertions go to the encoder stream */
    public void EncodeHeaders(ObjectList headers, ByteBuffer2 encoderStream, ByteBuffer2 output) {
      // Output is built in three separate buffers because the prefix depends on the highest
      // dynamic index used, which is only known after every field line is written.
      ByteBuffer2 encoderInstructions = new ByteBuffer2();
      ByteBuffer2 fieldLines = new ByteBuffer2();
      ByteBuffer2 prefix = new ByteBuffer2();

      // Base is the encoder table's insert count before this section, so entries inserted while
      // encoding it get indexes at or above base and are written in post-base form.
      long baseIndex = encoderTable.GetInsertCount();
      long maxIndex = 0;

      // Headers is a flat list of alternating names and values, so it must have an even count.
      // Names are lowercased with the invariant culture before lookup; values are left unchanged.
      for (int i = 0; i < headers.Count; i += 2) {
        string name = ((string)headers[i]).ToLower(CultureInfo.InvariantCulture);
        string value = (string)headers[i + 1];
        int staticIndex = -1;
        int staticNameIndex = -1;
        int dynamicIndex = -1;
        int dynamicNameIndex = -1;

        /* Check if {name:value} is in static table */
        staticIndex = staticTable.FindEntry(name, value);
        // An exact static match is the cheapest form, a single indexed field line with the T bit
        // set. It needs no dynamic-table bookkeeping.
        if (staticIndex >= 0) {
          WriteIndexedFieldLine(fieldLines, true, staticIndex, -1);
          continue;
        }

        /* check if {name:value} is in dynamic table */
        dynamicIndex = encoderTable.FindEntry(name, value);

        /* If it's not in the dynamic table, check if we can add it to the dynamic table */
        if (dynamicIndex < 0) {
          /* Find a relative name reference (static or dynamic) to save space */
          staticNameIndex = staticTable.FindName(name);
          if (staticNameIndex < 0) {
            dynamicNameIndex = encoderTable.FindName(name);
          }

          // An insertion happens only when both the insertion policy and the table's room check
          // agree. The encoder-stream instruction is written before the local Insert so both use
          // the same name reference.
          if (ShouldInsert(name, value) && encoderTable.CanInsert(name, value)) {
            WriteInsertInstruction(encoderInstructions, staticNameIndex, dynamicNameIndex, name, value, useHuffman);
            dynamicIndex = encoderTable.Insert(name, value);
          }
        }

        // Order of fallbacks: a dynamic name reference is preferred, then a static name reference,
        // then a fully literal name. Only the dynamic case can raise maxIndex.
        if (dynamicIndex < 0) {
          /* Couldn't add the {name:value} to the dynamic table -- encode it as a static or relative field line */
          if (dynamicNameIndex >= 0) {
            WriteLiteralWithNameReference(fieldLines, false, dynamicNameIndex, baseIndex, value, useHuffman);
            if (dynamicNameIndex > maxIndex) {
              maxIndex = dynamicNameIndex;
            }
          } else if (staticNameIndex >= 0) {
            WriteLiteralWithNameReference(fieldLines, true, staticNameIndex, -1, value, useHuffman);
          } else {
            WriteLiteralWithLiteralName(fieldLines, name, value, useHuffman);
          }
        } else {
          /* Reference the entry in the dynamic table */
          if (dynamicIndex > maxIndex) {
            maxIndex = dynamicIndex;
          }
          WriteIndexedFieldLine(fieldLines, false, dynamicIndex, baseIndex);
        }
      }

      /* Add Headers Frame Prefix -- required insert count followed by sign + base index */
      if (maxIndex == 0) {
        // When no dynamic index was recorded, the prefix is two zero bytes: Required Insert Count
        // 0, then sign 0 and delta base 0.
        WriteInteger(prefix, 0, 0, 8);
        WriteInteger(prefix, 0, 0, 7);
      } else {
        // Example: encoderMaxTableCapacity 320 gives 10 entries and a divisor of 20. With maxIndex
        // 7 this yields 7 / 20 + 1 = 1.
        long encodedInsertCount = maxIndex / (2 * (encoderMaxTableCapacity / 32)) + 1;
        WriteInteger(prefix, 0, encodedInsertCount, 8);
        // When base is at or above maxIndex, the sign bit is 0 and base - maxIndex is written.
        // Otherwise 0x80 sets the sign and maxIndex - base - 1 is written. Example: base 5,
        // maxIndex 7 gives 0x80 | 1.
        if (baseIndex >= maxIndex) {
          WriteInteger(prefix, 0, baseIndex - maxIndex, 7);
        } else {
          WriteInteger(prefix, 0x80, maxIndex - baseIndex - 1, 7);
        }
      }

      // Encoder instructions are appended to the encoder stream before the section is added to
      // output, so a peer can apply the inserts before it needs them.
      encoderStream.Append(encoderInstructions.ToArray());
      output.Append(prefix.ToArray());
      output.Append(fieldLines.ToArray());
    }

    /// <summary>
    /// The field section must be complete. Decoded pairs are appended to headers as alternating
    /// name and value, and an acknowledgement may be appended to decoderStream.
    /// </summary>
    public async Task DecodeFieldSectionAsync(byte[] fieldSection, ObjectList headers, long streamId, ByteBuffer2 decoderStream) {
      ByteBuffer2 input = new ByteBuffer2(fieldSection);
      long encodedInsertCount = 0;
      long requiredInsertCount = 0;
      long baseIndex = 0;

      /* The instructions below are specified under section '4.5.1. Encoded Field Section Prefix' */

      /* Read 8-bit prefix for Required Insert Count */
      encodedInsertCount = ReadInteger(input, 8);
      // The sign bit is peeked before the next read consumes this byte, because ReadInteger with a
      // 7-bit prefix masks that bit away.
      byte sign = (byte)((input.GetByteAt(input.GetPosition()) & 0x80) >> 7);

      /* Read 7-bit prefix for delta base index */
      long deltaBase = ReadInteger(input, 7);

      long maxEntries = decoderMaxTableCapacity / 32; /* Each entry takes at least 32 bytes of the capacity, so this is the maximum number of entries */

      long fullRange = 2 * maxEntries; /* Wrap point is 2 * maxEntries */

      /* Parse the Required Insert Count */
      if (encodedInsertCount == 0) {
        requiredInsertCount = 0;
      } else {
        /* The instructions below are specified under section 'Required Insert Count' */
        if (encodedInsertCount > fullRange) {
          // With decoderMaxTableCapacity below 32, fullRange is 0, so any nonzero encoded count
          // fails here.
          throw new MailException(DecompressionFailed, "Failed to parse RequiredInsertCount");
        }

        /* Pick an unwrapped value for the Required Insert Count that is near the total number of insert operations */
        long maxValue = decoderTable.AbsoluteInsertCount + maxEntries;
        // Example: capacity 320 gives maxEntries 10 and fullRange 20. With 15 inserts, maxValue is
        // 25; an encoded 6 gives 20 + 6 - 1 = 25, which is kept.
        requiredInsertCount = (maxValue / fullRange) * fullRange + encodedInsertCount - 1;

        /* Detect if wrapping happened and correct it if needed */
        if (requiredInsertCount > maxValue) {
          // Example continued: an encoded 8 gives 27, which is above 25 and above 20, so it
          // unwraps to 7. A result above maxValue that cannot be reduced by fullRange is rejected.
          if (requiredInsertCount <= fullRange) {
            throw new MailException(DecompressionFailed, "Failed to parse RequiredInsertCount");
          } else {
            requiredInsertCount -= fullRange;
          }
        }

        if (requiredInsertCount == 0) {
          throw new MailException(DecompressionFailed, "Failed to parse RequiredInsertCount");
        }
      }

      // Base is derived from the Required Insert Count: sign 0 adds the delta, and sign 1
      // subtracts it plus one.
      if (sign == 0) {
        baseIndex = requiredInsertCount + deltaBase;
      } else {
        baseIndex = requiredInsertCount - deltaBase - 1;
      }

      /* Indicates whether a field line referenced the dynamic table */
      bool usesDynamicTable = false;
      // The first byte's high bits choose the representation. The patterns 1xxxxxxx, 0001xxxx,
      // 01xxxxxx, 0000xxxx and 001xxxxx are checked in turn, and together they cover every byte
      // value.
      while (input.GetRemaining() > 0) {  /* Parse field line representations until end of buffer */
        string name = "";
        string value = "";
        byte first = input.GetByteAt(input.GetPosition());
        if ((first & 0x80) == 0x80) {
          /* '1' in the MSB means indexed field line */
          bool isStatic = ((first & 0x40) == 0x40);
          // A 6-bit index follows the 1 and T bits. ToTableIndex rejects values that do not fit an
          // int before any table lookup.
          int index = ToTableIndex(ReadInteger(input, 6), DecompressionFailed);
          HeaderField field = isStatic ? staticTable.GetEntry(index) : decoderTable.GetEntry(index);
          name = field.GetName();
          value = field.GetValue();
          if (!isStatic) {
            usesDynamicTable = true; /* T bit: '1' static table index, '0' dynamic table index */
          }
        } else if ((first & 0xF0) == 0x10) {
          /* '0001' as 4MSB is indexed field line (Post-Base index) */
          int index = ToTableIndex(baseIndex + ReadInteger(input, 4), DecompressionFailed);
          // Post-base forms add the decoded 4-bit offset to base, so offset 0 names the first
          // entry at or after base.
          HeaderField field = decoderTable.GetEntry(index);
          name = field.GetName();
          value = field.GetValue();
          usesDynamicTable = true; /* post-base index always refers to the dynamic table */
        } else if ((first & 0xC0) == 0x40) {
          /* '01' as 2MSB is literal field line with name reference */
          bool isStatic = ((first & 0x10) == 0x10);
          // The 4-bit index sits under the 01, N and T bits; the N bit is read past without being
          // used. The value that follows is a 7-bit-prefixed string.
          int index = ToTableIndex(ReadInteger(input, 4), DecompressionFailed);
          name = isStatic ? staticTable.GetEntry(index).GetName() : decoderTable.GetEntry(index).GetName();
          value = DecodeString(input, 7);
          if (!isStatic) {
            usesDynamicTable = true;
          }
        } else if ((first & 0xF0) == 0x00) {
          /* '0000' as 4MSB is literal field line with post-base name reference */
          int index = ToTableIndex(baseIndex + ReadInteger(input, 3), DecompressionFailed);
          // A 3-bit offset sits below the N bit (0x08) and is added to base to locate the name in
          // the decoder table.
          name = decoderTable.GetEntry(index).GetName();
          value = DecodeString(input, 7);
          usesDynamicTable = true;
        } else if ((first & 0xE0) == 0x20) {
          /* '001' as 3MSB is literal field line with literal name */
          name = DecodeString(input, 3);
          // The name uses a 3-bit length prefix with its Huffman flag at 0x08, and the value uses
          // the usual 7-bit prefix.
          value = DecodeString(input, 7);
          /* Does not reference the dynamic table */
        } else {
          throw new MailException(DecoderStreamError, "Invalid field line representation: " + first);
        }
        headers.Add(name);  /* Append the decoded {name:value} pair */
        headers.Add(value);
      }

      // A Section Acknowledgement is written, as 0x80 with the stream id in a 7-bit prefix, only
      // when a field line actually used the decoder table and the section required inserts.
      if (usesDynamicTable && requiredInsertCount > 0) {
        WriteInteger(decoderStream, 0x80, streamId, 7);
        await connection.LogAsync(3, "[Decoder Instruction]: Section Acknowledgement", "Info").ConfigureAwait(false);
      }
    }


    /// <summary>
    /// The decoder flag selects which pair is updated: true for limits this side accepts as a
    /// decoder, false for limits that constrain this side's encoder.
    /// </summary>
    public void SetCapacities(bool decoder, long maxTableCapacity, long maxBlockedStreams) {
      if (decoder) {
        decoderMaxTableCapacity = maxTableCapacity;
        decoderMaxBlockedStreams = maxBlockedStreams;
      } else {
        encoderMaxTableCapacity = maxTableCapacity;
        encoderMaxBlockedStreams = maxBlockedStreams;
      }
    }

    /* Parse and process instructions sent over the Encoder stream from QPack Client */
    public async Task ProcessEncoderInstructionsAsync(VarIntBuffer input, ByteBuffer2 decoderStream) {
      // The count is recorded before processing, so the increment sent back covers exactly the
      // inserts made in this call.
      long insertCountBefore = decoderTable.GetInsertCount();
      while (input.GetRemaining() > 0) {
        byte first = input.GetByteAt(input.GetPosition());
        // Instructions are identified by their top bits: 001 sets capacity with a 5-bit value, 1T
        // inserts with a name reference, 01 inserts with a literal name, and 000 duplicates an
        // entry.
        if ((first & 0xE0) == 0x20) {
          long capacity = ReadInteger(input, 5);
          // A requested capacity above the advertised maximum is an encoder stream error, and the
          // table is left unchanged.
          if (capacity > decoderMaxTableCapacity) {
            throw new MailException(EncoderStreamError, "Dynamic Table Capacity(" + capacity + ") exceeds the Max Table Capacity(" + decoderMaxTableCapacity + ")");
          }
          await connection.LogAsync(3, "[Encoder Instruction]: Set Dynamic Table Capacity: " + decoderTable.GetCapacity() + " -> " + capacity, "Info").ConfigureAwait(false);
          decoderTable.SetCapacity(capacity);
        } else if ((first & 0x80) == 0x80) {
          // The T bit chooses whether the name comes from the static table or from an existing
          // decoder-table entry; the value is always sent as a literal.
          bool isStatic = ((first & 0x40) == 0x40);
          int index = ToTableIndex(ReadInteger(input, 6), EncoderStreamError);
          string name = isStatic ? staticTable.GetEntry(index).GetName() : decoderTable.GetEntry(index).GetName();
          string value = DecodeString(input, 7);
          decoderTable.Insert(name, value);
          await connection.LogAsync(3, "[Encoder Instruction]: Insert With Name Reference: " + name + ":" + value, "Info").ConfigureAwait(false);
        } else if ((first & 0xC0) == 0x40) {
          // The name's Huffman flag is at 0x20, above its 5-bit length prefix.
          string name = DecodeString(input, 5);
          string value = DecodeString(input, 7);
          decoderTable.Insert(name, value);
          await connection.LogAsync(3, "[Encoder Instruction]: Insert With Literal Name: " + name + ":" + value, "Info").ConfigureAwait(false);
        } else if ((first & 0xE0) == 0x00) {
          // Duplicate re-inserts an existing decoder-table entry's name and value as a new entry,
          // which raises the insert count.
          int index = ToTableIndex(ReadInteger(input, 5), EncoderStreamError);
          HeaderField field = decoderTable.GetEntry(index);
          decoderTable.Insert(field.GetName(), field.GetValue());
          await connection.LogAsync(3, "[Encoder Instruction]: Duplicate: " + field.GetName() + ":" + field.GetValue(), "Info").ConfigureAwait(false);
        } else {
          throw new MailException(EncoderStreamError, "Unknown Encoder instruction: " + first);
        }
      }
      // Consumed instruction bytes are removed and the buffer rewound, so the next call starts
      // with the next instruction at position 0.
      input.Remove(0, input.GetPosition());
      input.Rewind();

      /* At this point the decoder has added additional headers to its dynamic table in processing the encoder instructions
       *  Now update the decoder instruction buffer with dynamic table state info so it's sent to the encoder */
      decoderStream.Reset();
      // After the reset, the only thing this call writes to decoderStream is an Insert Count
      // Increment (pattern 00, 6-bit prefix), and only when entries were added. Example: 3 new
      // inserts produce the single byte 0x03.
      if (decoderTable.GetInsertCount() > insertCountBefore) {
        long increment = decoderTable.GetInsertCount() - insertCountBefore;
        WriteInteger(decoderStream, 0, increment, 6);
        await connection.LogAsync(3, "[Decoder Instruction]: Insert Count Increment: " + increment, "Info").ConfigureAwait(false);
      }
    }

    public void ProcessDecoderStream(VarIntBuffer input) { }

    // begin helper methods
    private bool ShouldInsert(string name, string value) {
      return false;
    }

    /* Converts a decoded table index to int, rejecting values outside the int range */
    private static int ToTableIndex(long index, int errorCode) {
      // Decoded indexes are longs that may be far out of range. Anything negative or above
      // int.MaxValue throws with the caller's QPACK error code instead of being truncated by the
      // cast.
      if (index < 0 || index > int.MaxValue) {
        throw new MailException(errorCode, "Invalid table index: " + index);
      }
      return (int)index;
    }

    /* Below are the implementations of the encoder instructions that insert into the dynamic table
     Insert With Name Reference
       0   1   2   3   4   5   6   7
     +---+---+---+---+---+---+---+---+
     | 1 | T |    Name Index (6+)    |
     +---+---+-----------------------+
     | H |     Value Length (7+)     |
     +---+---------------------------+
     |  Value String (Length bytes)  |
     +-------------------------------+
    */
    private void WriteInsertInstruction(ByteBuffer2 buffer, int staticIndex, int dynamicIndex, string name, string value, bool huffman) {
      // Whenever a name reference exists, the Insert With Name Reference form is used, with the
      // static index taking priority over the dynamic one.
      if (staticIndex >= 0 || dynamicIndex >= 0) {
        byte flags = 0x80;
        if (staticIndex >= 0) {
          flags |= 0x40;
        }
        WriteInteger(buffer, flags, (staticIndex >= 0) ? staticIndex : dynamicIndex, 6);
        buffer.Append(EncodeString(value, 7, huffman));
      } else {
      /* Insert With Literal Name
        0   1   2   3   4   5   6   7
      +---+---+---+---+---+---+---+---+
      | 0 | 1 | H | Name Length (5+)  |
      +---+---+---+-------------------+
      |  Name String (Length bytes)   |
      +---+---------------------------+
      | H |     Value Length (7+)     |
      +---+---------------------------+
      |  Value String (Length bytes)  |
      +-------------------------------+
      */
        byte literalFlag = 0x40;
        byte[] encodedName = EncodeString(name, 5, huffman);
        // EncodeString leaves bit 0x40 clear with a 5-bit prefix, so OR-ing 0x40 into the first
        // byte adds the 01 pattern without disturbing the H bit at 0x20.
        encodedName[0] |= literalFlag;
        buffer.Append(encodedName);
        buffer.Append(EncodeString(value, 7, huffman));
      }
    }

    /* Indexed Field Line
     0   1   2   3   4   5   6   7
   +---+---+---+---+---+---+---+---+
   | 1 | T |      Index (6+)       |
   +---+---+-----------------------+
    */
    private void WriteIndexedFieldLine(ByteBuffer2 buffer, bool isStatic, int index, long baseIndex) {
      // Dynamic entries at or after base use the post-base form 0001 with a 4-bit offset. Example:
      // base 5 and index 7 give offset 2, the byte 0x12.
      if (!isStatic && index >= baseIndex) {
        byte postBaseFlag = 0x10;
        WriteInteger(buffer, postBaseFlag, index - baseIndex, 4);
      } else {
        byte flags = 0x80;
        if (isStatic) {
          flags |= 0x40;
        }
        WriteInteger(buffer, flags, index, 6);
      }
    }

    /* Literal Field Line with Name Reference
     0   1   2   3   4   5   6   7
   +---+---+---+---+---+---+---+---+
   | 0 | 1 | N | T |Name Index (4+)|
   +---+---+---+---+---------------+
   | H |     Value Length (7+)     |
   +---+---------------------------+
   |  Value String (Length bytes)  |
   +-------------------------------+
    */
    private void WriteLiteralWithNameReference(ByteBuffer2 buffer, bool isStatic, int index, long baseIndex, string value, bool huffman) {
      // Dynamic entries at or after base use the post-base form with a 3-bit offset under flag
      // 0x08; all other indexes use 01 plus the T bit with a 4-bit index.
      if (!isStatic && index >= baseIndex) {
        /* Dynamic table index with post_base bit set */
        byte postBaseFlag = 0x08;
        WriteInteger(buffer, postBaseFlag, index - baseIndex, 3);
      } else {
        byte flags = 0x40;
        if (isStatic) {
          flags |= 0x10;
        }
        WriteInteger(buffer, flags, index, 4);
      }
      buffer.Append(EncodeString(value, 7, huffman));
    }

    /* Literal Field Line with Literal Name
     0   1   2   3   4   5   6   7
   +---+---+---+---+---+---+---+---+
   | 0 | 0 | 1 | N | H |NameLen(3+)|
   +---+---+---+---+---+-----------+
   |  Name String (Length bytes)   |
   +---+---------------------------+
   | H |     Value Length (7+)     |
   +---+---------------------------+
   |  Value String (Length bytes)  |
   +-------------------------------+
    */
    private void WriteLiteralWithLiteralName(ByteBuffer2 buffer, string name, string value, bool huffman) {
      // A 3-bit prefix puts the Huffman flag at 0x08, and OR-ing 0x20 marks the literal-name
      // pattern 001.
      byte[] encodedName = EncodeString(name, 3, huffman);
      encodedName[0] |= 0x20;
      buffer.Append(encodedName);
      buffer.Append(EncodeString(value, 7, huffman));
    }

    /* 0   1   2   3   4   5   6   7
   +---+---+---+---+---+---+---+---+
   | H | String Length (7+) |
   +---+---------------------------+
   |  String Data (Length bytes)  |
   +-------------------------------+
    */
    /* Encode a string literal, optionally using Huffman coding */
    private byte[] EncodeString(string text, int prefixBits, bool huffman) {
      ByteBuffer2 buffer = new ByteBuffer2();
      if (huffman) {
        byte[] encoded = HuffmanCoder.Encode(text);
        // The Huffman flag is the bit just above the length prefix, 1 << prefixBits; for example
        // 0x80 for a 7-bit prefix. The length counts encoded bytes.
        WriteInteger(buffer, 1 << prefixBits, encoded.Length, prefixBits);
        buffer.AppendRange(encoded, 0, encoded.Length);
      } else {
        WriteInteger(buffer, 0, text.Length, prefixBits);
        buffer.Append(StringUtil.GetBytes(text));
      }
      return buffer.ToArray();
    }

    /* 0   1   2   3   4   5   6   7
   +---+---+---+---+---+---+---+---+
   | H | String Length (7+) |
   +---+---------------------------+
   |  String Data (Length bytes)  |
   +-------------------------------+
    */
    /* Decode a string literal, optionally Huffman coded */
    private string DecodeString(ByteBuffer2 buffer, int prefixBits) {
      // The Huffman flag is read from the bit just above the prefix before ReadInteger consumes
      // the byte, mirroring EncodeString.
      bool huffman = ((buffer.GetByteAt(buffer.GetPosition()) & (0x01 << prefixBits)) != 0);
      long length = ReadInteger(buffer, prefixBits);
      // The declared length is checked against the bytes left, so a truncated or oversized string
      // fails with DecompressionFailed before any bytes are read.
      if (length > buffer.GetRemaining()) {
        throw new MailException(DecompressionFailed, "String length(" + length + ") exceeds the available data");
      }
      byte[] data = buffer.ReadBytes((int)length);
      if (!huffman) {
        return StringUtil.GetString(data);
      }
      return HuffmanCoder.Decode(data);
    }

    /* Prefixed integer encoding */
    private static void WriteInteger(ByteBuffer2 buffer, int flags, long value, int prefixBits) {
      int start = buffer.GetPosition();
      // Values below the all-ones prefix fit in one byte. Otherwise the prefix is filled and the
      // rest follows as 7-bit groups, low group first. Example: 1337 with a 5-bit prefix becomes
      // 31, 0x9A, 0x0A.
      int maxPrefix = (1 << prefixBits) - 1;
      if (value < maxPrefix) {
        buffer.AppendByte((byte)(value & 0xFF));
      } else {
        buffer.AppendByte((byte)(maxPrefix & 0xFF));
        value -= maxPrefix;
        while (value >= 128) {
          // Each continuation byte carries 7 bits of value with 0x80 set to mean "more follows".
          // The final group is written without it.
          buffer.AppendByte((byte)((value % 128) + 128 & 0xFF));
          value /= 128;
        }
        buffer.AppendByte((byte)(value & 0xFF));
      }
      // Flags are OR-ed in after the integer is written, so they must lie entirely above the
      // prefix bits, as in 0x80 with a 7-bit prefix.
      buffer.SetByteAt(start, (byte)(buffer.GetByteAt(start) | flags)); /* OR the flag bits into the first byte */
    }

    /* Prefixed integer decoding */
    private static long ReadInteger(ByteBuffer2 buffer, int prefixBits) {
      // A prefix that is all ones means continuation bytes follow; any smaller value is the whole
      // integer.
      int mask = (1 << prefixBits) - 1; /* Mask for the prefix bits */
      long value = (buffer.ReadByte() & 0xFF & mask);
      if (value < mask) {
        return value;
      } else {
        int shift = 0;
        int next;
        do {
          // At most nine continuation groups are accepted; when another group would start at a
          // shift above 56, the integer is rejected instead of overflowing the long.
          if (shift > 56) {
            throw new MailException(DecompressionFailed, "Prefixed integer is too large");
          }
          next = buffer.ReadByte() & 0xFF;
          value += ((long)(next & 0x7F)) << shift;
          shift += 7;
        } while ((next & 0x80) == 0x80);
      }
      return value;
    }
    // end helper methods
  }
  #endregion
}
