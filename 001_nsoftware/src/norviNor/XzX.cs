/*
 * Encodes and decodes Protocol Buffers wire-format messages in one shared buffer, and wraps them
 * in gRPC's 5-byte message framing for an HTTP-based transport. Writing works on a stack of
 * levels. Each value write follows a field number, nested messages and packed runs open and close
 * levels, and closing the outermost level adds a compression flag and a big-endian length before
 * handing the frame on. Reading mirrors this with its own stack of levels over a received body,
 * typed readers that move a shared position, and an XPath-like selector that rewinds, skips and
 * descends to a chosen field. Each incoming frame resets the reader, outgoing requests gain
 * grpc-timeout and te headers, and grpc-status and grpc-message values are captured.
 */
namespace norviNor {
  using System;
  using System.Text;


  /// <summary>
  /// Write levels and read levels use the same three state codes. 0 means a field number is
  /// expected next. 1 means a field number is set (writing) or a tag was just read (reading), and
  /// one value must follow. 2 means the level is a packed run whose values carry no tags.
  /// </summary>
  internal sealed class XzX : Xzs {
    /// <summary>
    /// Holds the values of the grpc-status and grpc-message headers seen by WK. ResetReader clears
    /// both, and VL runs ResetReader for each complete frame.
    /// </summary>
    private String grpcStatus;
    private String grpcMessage;
    /// <summary>
    /// Shared by both directions. s() stores the field number that WriteTag encodes, while ReadTag
    /// overwrites it and wireType with the last tag decoded, so reading in the middle of a write
    /// changes the next tag written.
    /// </summary>
    private int fieldNumber;
    private int wireType;

    /// <summary>
    /// Offset into messageBuffer of the next byte to decode; every reader advances it and the
    /// selectors rewind it to a level's start.
    /// </summary>
    private int readPosition;

    /// <summary>
    /// Counts the values still unread in the current packed run. Y sets it from the run length,
    /// each typed read in state 2 takes one off, and Y leaves -1 after a length error.
    /// </summary>
    private int packedCount;

    /// <summary>
    /// Holds the path kept after a successful non-test ApplyXPath and how many fields it matches.
    /// -1 means not counted yet, and Ux fills the count in lazily through CountXPathMatches.
    /// </summary>
    private String xPath;
    private int xPathCount;
    /// <summary>
    /// Only sets the flag byte of an outgoing frame. The body is framed as written, and WD reports
    /// code 1003.
    /// </summary>
    private bool compressData = false;

    /// <summary>
    /// Holds the message being built by the writer and also the received or loaded body that the
    /// reader decodes, so both directions share one buffer.
    /// </summary>
    private VOT messageBuffer = new VOT();

    /// <summary>
    /// Scratch area shared by InsertLengthPrefix, UH and the Ut, Up, Uf and UV readers.
    /// </summary>
    private VOT scratchBuffer = new VOT();

    /// <summary>
    /// Zero or less means BuildExtraHeaders adds no grpc-timeout header.
    /// </summary>
    private int timeoutSeconds = 0;
    /// <summary>
    /// Each write level adds two entries: its state, then the messageBuffer position where its body
    /// starts. Each read level adds three: the body start, its state and its end offset.
    /// </summary>
    private VOe writeStack = new VOe();
    private VOe readStack = new VOe();
    /// <summary>
    /// Receives log, status, error and message-in events. It stays null when the host is not a VlX,
    /// and then those events are dropped.
    /// </summary>
    private VlX owner = null;
    /// <summary>
    /// Ta runs first to reset all encoder and reader state, then the defaults are applied. Tr and
    /// fR are the same calls that the ContentType and UserAgent options use, so those options start
    /// at the gRPC content type and the agent string set here.
    /// </summary>
    public XzX(Object host, Object context) : base(host, context) {
      if (host is VlX) {
        owner = (VlX)host;
      }

      Ta();

      WO("2.0");
      Tr("application/grpc+proto");
      fR("grpc-net/20.0");
      hn(true);
    }

    /// <summary>
    /// Resets both directions. ResetReader clears only reader state, so the write stack and buffers
    /// are cleared here as well, and the timeout goes back to zero.
    /// </summary>
    protected internal override void Ta() {
      base.Ta();
      compressData = false;
      writeStack.Clear();
      messageBuffer.So();
      scratchBuffer.So();
      timeoutSeconds = 0;
      ResetReader();
    }

    /// <summary>
    /// Handles four named options. When option.Q() is true, the current value is returned as text;
    /// otherwise the value is taken from the option and an empty string is returned. Other names go
    /// to the base class.
    /// </summary>
    protected internal override string TV(VOd option) {
      if (option.m("CompressData")) {
        if (option.Q()) {
          return compressData.ToString() ?? "";
        } else {
          compressData = option.d();
        }
      } else if (option.m("MessageDataHex")) {
        VPy hex = new VPy();
        if (option.Q()) {
          hex.N(messageBuffer.SC(), 0, messageBuffer.Sz());
          return hex.g();
        } else {
          messageBuffer.Y(VOf.E(8, VOf.fP(option.F())));
          ResetReader();
        }
      } else if (option.m("ContentType")) {
        if (option.Q()) {
          return Iu();
        } else {
          Tr(option.F());
        }
      } else if (option.m("UserAgent")) {
        if (option.Q()) {
          return gU();
        } else {
          fR(option.F());
        }
      } else {
        return base.TV(option);
      }

      return "";
    }

    /// <summary>
    /// Write-level layout is [..., state, start], so the state is second from the end and the start
    /// is last.
    /// </summary>
    private int CurrentWriteState() { return (int)writeStack[writeStack.Count - 2]; }

    private int CurrentWriteStart() { return (int)Vhn.R(writeStack); }

    /// <summary>
    /// Changes the state of the innermost write level without touching its start offset.
    /// </summary>
    private void SetWriteState(int state) {
      writeStack.U((Object)state, writeStack.Count - 2);
    }

    /// <summary>
    /// A new level records the current messageBuffer position as its start, so InsertLengthPrefix
    /// later knows where its body begins.
    /// </summary>
    private void PushWriteState(int state) {
      writeStack.Add((Object)state);
      writeStack.Add((Object)messageBuffer.Sz());
    }

    private void PopWriteState() {
      writeStack.RemoveAt(writeStack.Count - 1);
      writeStack.RemoveAt(writeStack.Count - 1);
    }

    /// <summary>
    /// Two entries per level; 0 means no message has been begun.
    /// </summary>
    private int WriteDepth() { return writeStack.Count / 2; }

    /// <summary>
    /// Read-level layout is [..., start, state, end], so the state is second from the end, the
    /// start third from the end and the end last.
    /// </summary>
    private int CurrentReadState() { return (int)readStack[readStack.Count - 2]; }

    private int CurrentReadEnd() { return (int)Vhn.R(readStack); }

    private int CurrentReadStart() { return (int)readStack[readStack.Count - 3]; }

    private void SetReadState(int state) {
      readStack.U((Object)state, readStack.Count - 2);
    }

    /// <summary>
    /// The start comes from readPosition at push time. For nested messages and packed runs that is
    /// just after the length prefix, so './' and other rewinds land on the first tag of the body.
    /// </summary>
    private void PushReadState(int state, int end) {
      readStack.Add((Object)readPosition);
      readStack.Add((Object)state);
      readStack.Add((Object)end);
    }

    private void PopReadState() {
      readStack.RemoveAt(readStack.Count - 1);
      readStack.RemoveAt(readStack.Count - 1);
      readStack.RemoveAt(readStack.Count - 1);
    }

    /// <summary>
    /// Three entries per level; 0 means no message is being read.
    /// </summary>
    private int ReadDepth() { return readStack.Count / 3; }

    /// <summary>
    /// Clears reader state only; xPathCount -1 marks the match count as not yet computed.
    /// </summary>
    private void ResetReader() {
      fieldNumber = 0;
      wireType = 0;
      readPosition = 0;
      packedCount = 0;

      xPathCount = -1;
      xPath = "";
      readStack.Clear();
      grpcStatus = "";
      grpcMessage = "";
    }

    /// <summary>
    /// Write misuse is raised with code 1000 and read misuse below with code 1001; the message is
    /// the operation name.
    /// </summary>
    private void CheckWriteState(int state, String operation) {
      if (CurrentWriteState() != state)
        throw new VOw(1000, operation);
    }

    private void CheckReadState(int state, String operation) {
      if (CurrentReadState() != state)
        throw new VOw(1001, operation);
    }

    /// <summary>
    /// The tag is the field number shifted left by three with the wire type in the low bits,
    /// written as a varint.
    /// </summary>
    private void WriteTag(VOT buffer, int type) { WriteVarint(buffer, fieldNumber << 3 | type); }

    /// <summary>
    /// BitConverter uses the machine's byte order, and WriteFloatValue writes these four bytes as
    /// they come.
    /// </summary>
    private static byte[] FloatToBytes(float value) {
      return System.BitConverter.GetBytes(value);
    }

    /// <summary>
    /// Decodes four bytes from index 0, the inverse of FloatToBytes; UV uses it on the four bytes
    /// copied for a float.
    /// </summary>
    public static float h(byte[] data) { return System.BitConverter.ToSingle(data, 0); }

    public static double O(byte[] data) { return System.BitConverter.ToDouble(data, 0); }

    private static byte[] DoubleToBytes(double value) {
      return System.BitConverter.GetBytes(value);
    }

    /// <summary>
    /// The value arrives as text, and any parse failure becomes a code 1000 error quoting that
    /// text.
    /// </summary>
    private void WriteFloatValue(VOT buffer, String text) {
      float value = 0;
      try {
        // Parses with the current culture, matching the ToString that UV uses when reading the
        // value back.
        value = float.Parse(text);

      } catch(Exception) {
        throw new VOw(1000, "Failed to Write float value '" + text + "'.");
      }

      buffer.g(FloatToBytes(value));
    }

    private void WriteDoubleValue(VOT buffer, String text) {
      double value = 0;
      try {
        value = double.Parse(text);

      } catch(Exception) {
        throw new VOw(1000, "Failed to Write double value '" + text + "'.");
      }

      buffer.g(DoubleToBytes(value));
    }

    /// <summary>
    /// Emits 7 bits per byte, least significant group first, with 0x80 set on every byte but the
    /// last; the thresholds decide how many bytes are needed. For 300: 300 &amp; 0x7f is 44, giving
    /// 0xAC, then 300 &gt;&gt; 7 gives 0x02.
    /// </summary>
    private void WriteVarint(VOT buffer, long value) {
      long bits = value;

      // The ulong cast makes every negative value fail every threshold, so negatives fall through
      // to the final ten-byte branch.
      if ((ulong)value < 128) {
        buffer.DD((byte)bits);
        return;
      } else if ((ulong)value < 128 * 128) {
        buffer.DD((byte)(bits & 0x7f | 0x80));
        buffer.DD((byte)(bits >> 7));
        return;
      } else if ((ulong)value < 128 * 128 * 128) {
        buffer.DD((byte)(bits & 0x7f | 0x80));
        buffer.DD((byte)((bits >> 7) & 0x7f | 0x80));
        buffer.DD((byte)(bits >> 14));
        return;
      } else if ((ulong)value < 128 * 128 * 128 * 128) {
        buffer.DD((byte)(bits & 0x7f | 0x80));
        buffer.DD((byte)((bits >> 7) & 0x7f | 0x80));
        buffer.DD((byte)((bits >> 14) & 0x7f | 0x80));
        buffer.DD((byte)(bits >> 21));
        return;
      } else if ((ulong)value < (long)128 * 128 * 128 * 128 * 128) {
        buffer.DD((byte)(bits & 0x7f | 0x80));
        buffer.DD((byte)((bits >> 7) & 0x7f | 0x80));
        buffer.DD((byte)((bits >> 14) & 0x7f | 0x80));
        buffer.DD((byte)((bits >> 21) & 0x7f | 0x80));
        buffer.DD((byte)(bits >> 28));
        return;
      } else if ((ulong)value < (long)128 * 128 * 128 * 128 * 128 * 128) {
        buffer.DD((byte)(bits & 0x7f | 0x80));
        buffer.DD((byte)((bits >> 7) & 0x7f | 0x80));
        buffer.DD((byte)((bits >> 14) & 0x7f | 0x80));
        buffer.DD((byte)((bits >> 21) & 0x7f | 0x80));
        buffer.DD((byte)((bits >> 28) & 0x7f | 0x80));
        buffer.DD((byte)(bits >> 35));
        return;
      } else if ((ulong)value < (long)128 * 128 * 128 * 128 * 128 * 128 * 128) {
        buffer.DD((byte)(bits & 0x7f | 0x80));
        buffer.DD((byte)((bits >> 7) & 0x7f | 0x80));
        buffer.DD((byte)((bits >> 14) & 0x7f | 0x80));
        buffer.DD((byte)((bits >> 21) & 0x7f | 0x80));
        buffer.DD((byte)((bits >> 28) & 0x7f | 0x80));
        buffer.DD((byte)((bits >> 35) & 0x7f | 0x80));
        buffer.DD((byte)(bits >> 42));
        return;
      } else if ((ulong)value < (long)128 * 128 * 128 * 128 * 128 * 128 * 128 * 128) {
        buffer.DD((byte)(bits & 0x7f | 0x80));
        buffer.DD((byte)((bits >> 7) & 0x7f | 0x80));
        buffer.DD((byte)((bits >> 14) & 0x7f | 0x80));
        buffer.DD((byte)((bits >> 21) & 0x7f | 0x80));
        buffer.DD((byte)((bits >> 28) & 0x7f | 0x80));
        buffer.DD((byte)((bits >> 35) & 0x7f | 0x80));
        buffer.DD((byte)((bits >> 42) & 0x7f | 0x80));
        buffer.DD((byte)(bits >> 49));
        return;
      } else if ((ulong)value < 1UL << 63) {
        buffer.DD((byte)(bits & 0x7f | 0x80));
        buffer.DD((byte)((bits >> 7) & 0x7f | 0x80));
        buffer.DD((byte)((bits >> 14) & 0x7f | 0x80));
        buffer.DD((byte)((bits >> 21) & 0x7f | 0x80));
        buffer.DD((byte)((bits >> 28) & 0x7f | 0x80));
        buffer.DD((byte)((bits >> 35) & 0x7f | 0x80));
        buffer.DD((byte)((bits >> 42) & 0x7f | 0x80));
        buffer.DD((byte)((bits >> 49) & 0x7f | 0x80));
        buffer.DD((byte)(bits >> 56));
        return;
      } else {
        buffer.DD((byte)(bits & 0x7f | 0x80));
        buffer.DD((byte)((bits >> 7) & 0x7f | 0x80));
        buffer.DD((byte)((bits >> 14) & 0x7f | 0x80));
        buffer.DD((byte)((bits >> 21) & 0x7f | 0x80));
        buffer.DD((byte)((bits >> 28) & 0x7f | 0x80));
        buffer.DD((byte)((bits >> 35) & 0x7f | 0x80));
        buffer.DD((byte)((bits >> 42) & 0x7f | 0x80));
        buffer.DD((byte)((bits >> 49) & 0x7f | 0x80));
        buffer.DD((byte)((bits >> 56) & 0x7f | 0x80));
        buffer.DD(0x01);
      }
    }

    /// <summary>
    /// The nested body is already in the buffer, so the varint length is spliced in at start by
    /// replacing its first byte with prefix plus that byte. An empty body at the end of the buffer
    /// has no first byte to replace, so the prefix is appended instead.
    /// </summary>
    private void InsertLengthPrefix(int start, int length) {
      // The varint is built in scratchBuffer first, so its byte count is known before splicing.
      scratchBuffer.So();
      WriteVarint(scratchBuffer, length);
      var prefixLength = scratchBuffer.Sz();
      // This is the case of an empty nested message or packed run. The start equals the current
      // end, so the prefix (a single 0x00 for length 0) is added at the end.
      if (start == messageBuffer.Sz()) {
        messageBuffer.s(scratchBuffer);
        return;
      }
      var firstByte = messageBuffer.l(start, start + 1);
      // Example: a nested body of 300 bytes gets the prefix 0xAC 0x02. prefixLength is 2, and the
      // replacement is those two bytes followed by the body's original first byte.
      var replacement = new byte[prefixLength + 1];
      VOj.j(scratchBuffer.SC(), 0, replacement, 0, prefixLength);
      replacement[prefixLength] = firstByte[0];
      messageBuffer.P(firstByte, replacement, start);
    }

    /// <summary>
    /// Splits a decoded tag: the low three bits are the wire type and the rest is the field number.
    /// Tag 0x1A (26) gives field 3 and wire type 2.
    /// </summary>
    private void ReadTag() {
      long tag = ReadVarint();
      fieldNumber = (int)(tag >> 3);
      wireType = (int)(tag & 0x07);
    }

    /// <summary>
    /// Decodes up to ten bytes starting at readPosition and advances readPosition by the count
    /// used. Each step adds the next byte shifted by its 7-bit group and subtracts the continuation
    /// bit of the previous byte. For 0xAC 0x02: 172, minus 128 is 44, plus 2 &lt;&lt; 7 is 300, and
    /// 2 is below 128, so two bytes are consumed.
    /// </summary>
    private long ReadVarint() {
      var buffer = messageBuffer;
      var start = readPosition;
      long next = 0;
      long result = 0;

      // Each position is checked against messageBuffer.Sz() before it is read, and failing raises
      // code 1001 "Message truncated."
      if (!(buffer.Sz() > start))
        throw new VOw(1001, "Message truncated.");
      result = (buffer.DF(start) & 0xff);
      if (result < 128) {
        ++readPosition;
        return result;
      }

      result -= 128;
      if (!(buffer.Sz() > start + 1))
        throw new VOw(1001, "Message truncated.");
      next = (buffer.DF(start + 1) & 0xff);
      result += (next << 7);
      if (next < 128) {
        readPosition += 2;
        return result;
      }

      result -= (16 * 1024);
      if (!(buffer.Sz() > start + 2))
        throw new VOw(1001, "Message truncated.");
      next = (buffer.DF(start + 2) & 0xff);
      result += (next << 14);
      if (next < 128) {
        readPosition += 3;
        return result;
      }

      result -= (2 * 1024 * 1024);
      if (!(buffer.Sz() > start + 3))
        throw new VOw(1001, "Message truncated.");
      next = (buffer.DF(start + 3) & 0xff);
      result += (next << 21);
      if (next < 128) {
        readPosition += 4;
        return result;
      }

      result -= 256 * 1024 * 1024;
      if (!(buffer.Sz() > start + 4))
        throw new VOw(1001, "Message truncated.");
      next = (buffer.DF(start + 4) & 0xff);
      result += (next << 28);
      if (next < 128) {
        readPosition += 5;
        return result;
      }

      result -= (long)32 * 1024 * 1024 * 1024;
      if (!(buffer.Sz() > start + 5))
        throw new VOw(1001, "Message truncated.");
      next = (buffer.DF(start + 5) & 0xff);
      result += (next << 35);
      if (next < 128) {
        readPosition += 6;
        return result;
      }

      result -= (long)4 * 1024 * 1024 * 1024 * 1024;
      if (!(buffer.Sz() > start + 6))
        throw new VOw(1001, "Message truncated.");
      next = (buffer.DF(start + 6) & 0xff);
      result += (next << 42);
      if (next < 128) {
        readPosition += 7;
        return result;
      }

      result -= (long)512 * 1024 * 1024 * 1024 * 1024;
      if (!(buffer.Sz() > start + 7))
        throw new VOw(1001, "Message truncated.");
      next = (buffer.DF(start + 7) & 0xff);
      result += (next << 49);
      if (next < 128) {
        readPosition += 8;
        return result;
      }

      result -= (long)64 * 1024 * 1024 * 1024 * 1024 * 1024;
      if (!(buffer.Sz() > start + 8))
        throw new VOw(1001, "Message truncated.");
      next = (buffer.DF(start + 8) & 0xff);
      result += (next << 56);
      if (next < 128) {
        readPosition += 9;
        return result;
      }

      // Subtracting long.MinValue wraps around and clears bit 63, which the ninth byte's
      // continuation flag set through next << 56.
      result -= long.MinValue;
      if (!(buffer.Sz() > start + 9))
        throw new VOw(1001, "Message truncated.");
      next = (buffer.DF(start + 9) & 0xff);
      result += (next << 63);
      // The tenth byte may only supply bit 63, so only 0 or 1 is accepted; anything larger is an
      // overflow.
      if (next < 2) {
        readPosition += 10;
        return result;
      } else {
        throw new VOw(1001, "Message varint length overflow.");
      }
    }

    /// <summary>
    /// Inside a level, reads are bounded by that level's end, so a field cannot run past its
    /// enclosing message or packed run.
    /// </summary>
    private int ReadLimit() {
      return ReadDepth() > 0 ? CurrentReadEnd() : messageBuffer.Sz();
    }

    /// <summary>
    /// Rejects a negative count from a malformed varint, a count that would pass the limit, and a
    /// limit beyond the buffer. At top level with a limit of 10 and readPosition 8,
    /// CheckAvailable(4) fails while CheckAvailable(2) passes.
    /// </summary>
    private void CheckAvailable(long count) {
      var limit = ReadLimit();
      if (count < 0 || count > limit - readPosition || limit > messageBuffer.Sz())
        throw new VOw(1001, "Message truncated.");
    }

    /// <summary>
    /// The length is checked as a long before narrowing, so a huge varint fails CheckAvailable
    /// instead of wrapping.
    /// </summary>
    private int ReadLength() {
      var length = ReadVarint();
      CheckAvailable(length);
      return (int)length;
    }

    private void ReportCompressionUnsupported() {
      WD(1003, "Compress data is not supported now.");
    }

    /// <summary>
    /// Parses one segment, up to the first '/', of the form field[occurrence]#type[index], where
    /// each part is optional and spaces or tabs may separate them. Results come back through the
    /// one-element arrays, and the caller then expects the remainder to be empty or to start with
    /// '/'. Example: '2[3]#v[4]' yields field 2, occurrence 3, packed type 0 and index 4.
    /// </summary>
    private void ParseXPathSegment(String[] path, int[] field, int[] occurrence, int[] packedType, int[] packedIndex) {
      var end = path[0].IndexOf((String)"/", StringComparison.Ordinal);
      if (end < 0)
        end = path[0].Length;
      var chars = path[0].ToCharArray();
      var pos = 0;

      // -1 means not given. Field -1 matches any field, occurrence -1 later becomes 1, and packed
      // type -1 means no packed selection.
      field[0] = -1;
      occurrence[0] = -1;
      packedType[0] = -1;
      packedIndex[0] = -1;

      while (pos < end && (chars[pos] == ' ' || chars[pos] == '\t'))
        pos++;
      // A blank segment, such as the one between '//', is invalid.
      if (pos == end)
        throw new VOw(1002, "xpath invalid");

      if (chars[pos] >= '0' && chars[pos] <= '9') {
        field[0] = 0;
        while (pos < end && chars[pos] >= '0' && chars[pos] <= '9') {
          field[0] = field[0] * 10 + (chars[pos] - '0');
          ++pos;
        }

        // Field numbers, occurrences and indexes are 1-based, so 0 is rejected.
        if (!(field[0] > 0))
          throw new VOw(1002, "xpath invalid");

        while (pos < end && (chars[pos] == ' ' || chars[pos] == '\t'))
          pos++;
      }

      if (pos == end) {
        path[0] = VOf.Uy(path[0], end);
        return;
      }

      if (chars[pos] == '[') {
        pos++;
        while (pos < end && (chars[pos] == ' ' || chars[pos] == '\t'))
          pos++;
        if (pos == end || chars[pos] < '0' || chars[pos] > '9')
          throw new VOw(1002, "xpath invalid");
        occurrence[0] = 0;
        while (pos < end && chars[pos] >= '0' && chars[pos] <= '9') {
          occurrence[0] = occurrence[0] * 10 + (chars[pos] - '0');
          ++pos;
        }

        if (!(occurrence[0] > 0))
          throw new VOw(1002, "xpath invalid");

        while (pos < end && (chars[pos] == ' ' || chars[pos] == '\t'))
          pos++;
        if (pos == end || chars[pos] != ']')
          throw new VOw(1002, "xpath invalid");
        pos++;

        while (pos < end && (chars[pos] == ' ' || chars[pos] == '\t'))
          pos++;
      }

      if (pos == end) {
        path[0] = VOf.Uy(path[0], end);
        return;
      }

      // The packed type codes are the wire types that WriteTag uses: 0 for varint, 5 for fixed32
      // and 1 for fixed64. So '#i' and '#fixed32' both give 5.
      if (chars[pos] == '#') {
        pos++;
        var typeName = VOf.Uy(path[0], pos);
        // Names are tried in this order, and pos moves past the name matched.
        if (R(typeName, "varint", 6) == 0) {
          packedType[0] = 0;
          pos += 6;
        } else if (R(typeName, "fixed32", 7) == 0) {
          packedType[0] = 5;
          pos += 7;
        } else if (R(typeName, "fixed64", 7) == 0) {
          packedType[0] = 1;
          pos += 7;
        } else if (R(typeName, "v", 1) == 0) {
          packedType[0] = 0;
          pos++;
        } else if (R(typeName, "i", 1) == 0) {
          packedType[0] = 5;
          pos++;
        } else if (R(typeName, "l", 1) == 0) {
          packedType[0] = 1;
          pos++;
        } else {
          throw new VOw(1002, "xpath invalid");
        }

        while (pos < end && (chars[pos] == ' ' || chars[pos] == '\t'))
          pos++;

        if (pos == end) {
          path[0] = VOf.Uy(path[0], end);
          return;
        }
        // After a type, only an index in brackets may follow.
        if (chars[pos] != '[')
          throw new VOw(1002, "xpath invalid");

        pos++;

        while (pos < end && (chars[pos] == ' ' || chars[pos] == '\t'))
          pos++;
        if (pos == end || chars[pos] < '0' || chars[pos] > '9')
          throw new VOw(1002, "xpath invalid");
        packedIndex[0] = 0;

        while (pos < end && chars[pos] >= '0' && chars[pos] <= '9') {
          packedIndex[0] = packedIndex[0] * 10 + (chars[pos] - '0');
          ++pos;
        }

        if (!(packedIndex[0] > 0))
          throw new VOw(1002, "xpath invalid");

        while (pos < end && (chars[pos] == ' ' || chars[pos] == '\t'))
          pos++;
        if (pos == end || chars[pos] != ']')
          throw new VOw(1002, "xpath invalid");
        pos++;

        while (pos < end && (chars[pos] == ' ' || chars[pos] == '\t'))
          pos++;

        if (pos == end) {
          path[0] = VOf.Uy(path[0], end);
          return;
        }
      }

      // Any leftover character, such as text after ']' with no '#', makes the segment invalid.
      if (pos != end)
        throw new VOw(1002, "xpath invalid");
    }

    /// <summary>
    /// Moves the reader onto the field that a parsed segment names. With a field or occurrence
    /// given, it rewinds to the start of the current level and reads tags, counting matches and
    /// skipping the rest, until the wanted occurrence is the last tag read, which leaves state 1.
    /// Uy needs the level in state 0, and reaching the end of the level (tag 0) means there is no
    /// such field.
    /// </summary>
    private void SelectField(int field, int occurrence, int packedType, int packedIndex) {
      int count = 0;
      long skipped = 0;

      if (field > 0 || occurrence > 0) {
        if (occurrence < 0)
          occurrence = 1;

        readPosition = CurrentReadStart();
        var current = 0;
        var matches = 0;
        while (true) {
          current = Uy();
          if (current == 0)
            throw new VOw(1002, "xpath invalid");
          if (field == -1 || field == current)
            matches++;

          if (matches == occurrence)
            break;

          Ud();
        }
      }

      // A packed selector opens the matched length-delimited field as a packed run and steps over
      // index - 1 values, so '#v[4]' leaves three values read and the fourth next. The typed
      // readers lower packedCount as they skip, so it is set back to the full count afterwards.
      if (packedType >= 0) {
        if (!(wireType == 2))
          throw new VOw(1002, "xpath invalid");

        count = Y(packedType);
        // An index of -1 (not given) passes this check and skips nothing.
        if (packedIndex > packedCount)
          throw new VOw(1002, "xpath invalid");
        while (packedIndex > 1) {
          if (packedType == 0) skipped = Ui();
          if (packedType == 5) skipped = Uk();
          if (packedType == 1) skipped = UM();
          packedIndex--;
        }

        packedCount = count;
      }
    }

    /// <summary>
    /// Computes the count that Ux reports. A path ending in ']' names one element, and a packed
    /// selector without an index counts the run's values. Otherwise it counts how many fields with
    /// the current field number sit in the current level, by rescanning from the level's start and
    /// restoring the reader afterwards.
    /// </summary>
    private void CountXPathMatches() {
      if (xPath.Length == 0)
        return;
      if (xPath.Contains("#")) {
        if (xPath.EndsWith("]", StringComparison.Ordinal)) {
          xPathCount = 1;
        } else {
          xPathCount = packedCount;
        }
      } else {
        if (xPath.EndsWith("]", StringComparison.Ordinal)) {
          xPathCount = 1;
        } else {
          var savedField = fieldNumber;
          var savedWireType = wireType;
          var savedPosition = readPosition;
          var savedState = CurrentReadState();
          readPosition = CurrentReadStart();
          SetReadState(0);
          var current = -1;
          var matches = 0;
          // An error during the scan ends it silently, and the matches found so far become the
          // count.
          try {
            while (true) {
              current = Uy();
              if (current == savedField)
                matches++;
              if (current == 0)
                break;
              Ud();
            }
          } catch(Exception) {
          }

          xPathCount = matches;
          fieldNumber = savedField;
          wireType = savedWireType;
          readPosition = savedPosition;
          SetReadState(savedState);
        }
      }
    }

    /// <summary>
    /// Navigates by a path of segments joined by '/'. A leading '/' starts from the top-level
    /// message, './' rewinds the current level and '../' goes up one level. Reader state, including
    /// a copy of readStack, is saved first. It is kept only if the whole path succeeds and testOnly
    /// is false; otherwise it is restored, so a test run never moves the reader. Any failure is
    /// rethrown as code 1002.
    /// </summary>
    private bool ApplyXPath(String path, bool testOnly) {
      var field = new int[] {-1};
      var occurrence = new int[] {-1};
      var packedType = new int[] {-1};
      var packedIndex = new int[] {-1};

      var savedPosition = readPosition;
      var savedField = fieldNumber;
      var savedWireType = wireType;
      var savedPackedCount = packedCount;
      var savedXPathCount = xPathCount;
      var savedStack = new VOe();
      savedStack.AddRange((System.Collections.ICollection)readStack);
      var savedXPath = xPath;

      var remaining = path;
      remaining = remaining.Trim();

      // An absolute path discards all levels and starts a single top level spanning the whole
      // buffer.
      if (remaining.StartsWith("/", StringComparison.Ordinal)) {
        readPosition = 0;
        readStack.Clear();
        remaining = VOf.Uy(remaining, 1);
        PushReadState(0, messageBuffer.Sz());
      } else {
        // A relative path taken from inside a packed run first leaves that run and rewinds its
        // enclosing message.
        if (CurrentReadState() == 2) {
          PopReadState();
          readPosition = CurrentReadStart();
          SetReadState(0);
        }
      }

      Exception failure = null;
      try {
        while (remaining.Length > 0) {
          remaining = remaining.Trim();
          if (remaining.StartsWith("./", StringComparison.Ordinal)) {
            readPosition = CurrentReadStart();
            SetReadState(0);
            remaining = VOf.Uy(remaining, 2);
            continue;
          }

          if (remaining.StartsWith("../", StringComparison.Ordinal)) {
            // The top level cannot be left, so '../' needs at least two levels.
            if (!(ReadDepth() > 1))
              throw new VOw(1002, "xpath invalid");
            PopReadState();

            readPosition = CurrentReadStart();
            SetReadState(0);
            remaining = VOf.Uy(remaining, 3);
            continue;
          }

          var segment = new String[] {remaining};
          ParseXPathSegment(segment, field, occurrence, packedType, packedIndex);
          remaining = segment[0];
          SelectField(field[0], occurrence[0], packedType[0], packedIndex[0]);

          if (remaining.Length > 0 && !remaining.StartsWith("/", StringComparison.Ordinal))
            throw new VOw(1002, "xpath invalid");
          if (remaining.Length == 0)
            break;

          remaining = VOf.Uy(remaining, 1);
          // Only the last segment may pick a packed value, since the reader cannot descend into
          // one.
          if (!(packedType[0] == -1))
            throw new VOw(1002, "xpath invalid");

          // Descends into the selected field as a nested message; UE reads its length prefix from
          // state 1.
          UE();
        }
      } catch(Exception ex) {
        failure = ex;
      } finally {
        // Setting xPathCount to -1 makes the next Ux recount for the new position.
        if (failure == null && !testOnly) {
          xPathCount = -1;
          xPath = path;
          xPath = xPath.Trim();
        } else {
          readPosition = savedPosition;
          fieldNumber = savedField;
          wireType = savedWireType;
          packedCount = savedPackedCount;
          xPathCount = savedXPathCount;
          readStack.Clear();
          readStack.AddRange((System.Collections.ICollection)savedStack);
          xPath = savedXPath;
        }
      }

      if (failure != null)
        throw new VOw(1002, VOw.x(failure));

      return true;
    }

    public byte[] Ug() { return messageBuffer.SC(); }

    public String UU() { return grpcStatus; }

    public String UW() { return grpcMessage; }

    public int Ua() { return timeoutSeconds; }

    public void F(int seconds) { timeoutSeconds = seconds; }

    public String UJ() { return xPath; }

    /// <summary>
    /// Sets the path and keeps the new reader position; a path equal to the current one per VOf.UO
    /// is not reapplied. Unlike BZ, failures propagate.
    /// </summary>
    public void v(String path) {
      if (path == null)
        throw new VOw(1002, "XPath can not be NULL.");
      if (VOf.UO(xPath, path))
        return;
      ApplyXPath(path, false);
    }

    public int Ux() {
      if (xPathCount < 0)
        CountXPathMatches();
      return xPathCount < 0 ? 0 : xPathCount;
    }

    /// <summary>
    /// Begins reading a message. At top level it starts a level over the whole buffer from offset
    /// 0. When nested, it needs a tag just read, consumes that field's length prefix and opens a
    /// level ending where the field ends.
    /// </summary>
    public void UE() {
      if (ReadDepth() == 0) {
        readPosition = 0;
        PushReadState(0, messageBuffer.Sz());
      } else {
        if (CurrentReadState() == 1) {
          var length = ReadLength();
          PushReadState(0, (int)(readPosition + length));
        } else {
          throw new VOw(1001, "BeginReadMessage");
        }
      }
    }

    /// <summary>
    /// Ends the current message level. The level must be back in state 0 with every byte consumed,
    /// and then the parent can read its next field number. For a body of 6 bytes starting at 10,
    /// the end is 16 and readPosition must equal 16.
    /// </summary>
    public void UQ() {
      CheckReadState(0, (String)"EndReadMessage");
      var end = CurrentReadEnd();
      PopReadState();

      if (!(readPosition == end))
        throw new VOw(1001, "EndReadMessage has left bytes.");
      if (ReadDepth() > 0) {
        SetReadState(0);
      }
    }

    /// <summary>
    /// Opens a packed run from the length-delimited field whose tag was just read and returns its
    /// value count. Varints are counted by the bytes without the 0x80 bit, since each such byte
    /// ends one value: 03 8E 02 holds two. Fixed32 and fixed64 runs must be multiples of 4 and 8
    /// bytes, and any other type leaves the count at 0.
    /// </summary>
    public int Y(int type) {
      var length = ReadLength();
      PushReadState(2, (int)(readPosition + length));
      packedCount = 0;
      try {
        if (type == 0) {
          for (int i = 0; i < length; i++) {
            if ((messageBuffer.DF(readPosition + i) & 0x80) == 0)
              packedCount++;
          }
        } else if (type == 5) {
          if (length % 4 != 0) {
            throw new VOw(1001, "Parse packed value length failed.");
          }

          packedCount = (int)(length / 4);
        } else if (type == 1) {
          if (length % 8 != 0) {
            throw new VOw(1001, "Parse packed value length failed.");
          }

          packedCount = (int)(length / 8);
        }
      } catch(VOw ex) {
        packedCount = -1;
        throw ex;
      } finally {
        SetReadState(2);
      }

      return packedCount;
    }

    /// <summary>
    /// Closes a packed run once every byte is consumed and returns the parent to state 0 for its
    /// next field number.
    /// </summary>
    public void Ub() {
      if (!(readPosition == CurrentReadEnd())) {
        throw new VOw(1001, "EndReadPacked has left bytes");
      }

      PopReadState();
      if (ReadDepth() > 0) {
        SetReadState(0);
      }
    }

    /// <summary>
    /// Returns the next field number, or 0 at the end of the current level. Field numbers start at
    /// 1, so 0 cannot be mistaken for a field. On success the level is in state 1, and one value
    /// must be read or skipped.
    /// </summary>
    public int Uy() {
      CheckReadState(0, (String)"ReadFieldNumber");

      if (ReadDepth() > 0 && CurrentReadEnd() == readPosition)
        return 0;

      ReadTag();
      SetReadState(1);
      return fieldNumber;
    }

    /// <summary>
    /// The typed readers share one pattern. Inside a packed run (state 2) they take one from
    /// packedCount and stay in state 2; otherwise they need a just-read tag (state 1) and return to
    /// state 0. This one treats any nonzero varint as true.
    /// </summary>
    public bool UO() {
      var state = CurrentReadState();
      if (state == 2) {
        packedCount--;
      } else
        CheckReadState(1, (String)"ReadBool");

      var value = ReadVarint();
      if (state == 1)
        SetReadState(0);
      return value != 0;
    }

    public byte[] Ut() {
      CheckReadState(1, (String)"ReadBytes");
      var length = ReadLength();
      scratchBuffer.Y(messageBuffer.l(readPosition, (int)(readPosition + length)));
      readPosition += (int)length;
      SetReadState(0);
      return scratchBuffer.SC();
    }

    /// <summary>
    /// Reads eight bytes as a double through BitConverter and returns its text from ToString, which
    /// uses the current culture.
    /// </summary>
    public String Uf() {
      var state = CurrentReadState();
      if (state == 2) {
        packedCount--;
        if (packedCount < 0) throw new VOw(1001, "Packed value overflow.");
      } else {
        CheckReadState(1, (String)"ReadDouble");
      }

      CheckAvailable(8);
      scratchBuffer.Y(messageBuffer.l(readPosition, readPosition + 8));
      readPosition += 8;

      var value = O(scratchBuffer.SC());

      if (state == 1)
        SetReadState(0);

      return value.ToString() ?? "";
    }

    public String UV() {
      var state = CurrentReadState();
      if (state == 2) {
        packedCount--;
        if (packedCount < 0) throw new VOw(1001, "Packed value overflow.");
      } else {
        CheckReadState(1, (String)"ReadFloat");
      }

      CheckAvailable(4);
      scratchBuffer.Y(messageBuffer.l(readPosition, readPosition + 4));
      readPosition += 4;

      var value = h(scratchBuffer.SC());

      if (state == 1)
        SetReadState(0);

      return value.ToString() ?? "";
    }

    public String Up() {
      CheckReadState(1, (String)"ReadString");
      var length = ReadLength();
      scratchBuffer.Y(messageBuffer.l(readPosition, (int)(readPosition + length)));
      readPosition += (int)length;
      SetReadState(0);
      return scratchBuffer.yV();
    }

    /// <summary>
    /// Narrowing the varint recovers negative int32 values, which the writers sign-extend to ten
    /// bytes: a decoded -1 as long stays -1 as int.
    /// </summary>
    public int Uc() {
      var state = CurrentReadState();
      if (state == 2) {
        packedCount--;
        if (packedCount < 0) throw new VOw(1001, "Packed value overflow.");
      } else
        CheckReadState(1, (String)"ReadInt32");

      var value = ReadVarint();
      if (state == 1)
        SetReadState(0);
      return (int)value;
    }

    public long Ui() {
      var state = CurrentReadState();
      if (state == 2) {
        packedCount--;
        if (packedCount < 0) throw new VOw(1001, "Packed value overflow.");
      } else
        CheckReadState(1, (String)"ReadInt64");

      var value = ReadVarint();
      if (state == 1)
        SetReadState(0);
      return value;
    }

    /// <summary>
    /// Zigzag decoding maps even raw values to non-negative numbers and odd raw values to negative
    /// ones: raw 3 gives (3 &gt;&gt; 1) ^ -(1) = 1 ^ -1 = -2.
    /// </summary>
    public int UL() {
      var state = CurrentReadState();
      if (state == 2) {
        packedCount--;
        if (packedCount < 0) throw new VOw(1001, "Packed value overflow.");
      } else
        CheckReadState(1, (String)"ReadSint32");

      var raw = ReadVarint();
      var value = (int)((raw >> 1) ^ (-(raw & 1)));
      if (state == 1)
        SetReadState(0);
      return value;
    }

    public long UR() {
      var state = CurrentReadState();
      if (state == 2) {
        packedCount--;
        if (packedCount < 0) throw new VOw(1001, "Packed value overflow.");
      } else
        CheckReadState(1, (String)"ReadSint64");

      var raw = ReadVarint();
      var value = (raw >> 1) ^ (-(raw & 1));
      if (state == 1)
        SetReadState(0);
      return value;
    }

    /// <summary>
    /// Assembles four bytes least significant first, after CheckAvailable keeps them inside the
    /// level. 01 00 00 00 yields 1, and FF FF FF FF yields -1 as the int result.
    /// </summary>
    public int Uk() {
      var state = CurrentReadState();
      if (state == 2) {
        packedCount--;
        if (packedCount < 0) throw new VOw(1001, "Packed value overflow.");
      } else
        CheckReadState(1, (String)"ReadFixed32");

      CheckAvailable(4);
      var value = ((messageBuffer.DF(readPosition + 3) & 0xff) << 24 | (((messageBuffer.DF(readPosition + 2) & 0xff) << 16)) | ((messageBuffer.DF(readPosition + 1) & 0xff) << 8) | (messageBuffer.DF(readPosition) & 0xff));
      readPosition += 4;
      if (state == 1)
        SetReadState(0);
      return value;
    }

    /// <summary>
    /// Uses the same little-endian assembly over eight bytes, with each byte widened to long before
    /// shifting so the high bytes are kept.
    /// </summary>
    public long UM() {
      var state = CurrentReadState();
      if (state == 2) {
        packedCount--;
        if (packedCount < 0) throw new VOw(1001, "Packed value overflow.");
      } else
        CheckReadState(1, (String)"ReadFixed64");

      CheckAvailable(8);
      var value = ((long)(messageBuffer.DF(readPosition + 7) & 0xff) << 56 | ((long)(messageBuffer.DF(readPosition + 6) & 0xff) << 48) |
          ((long)(messageBuffer.DF(readPosition + 5) & 0xff) << 40) | ((long)(messageBuffer.DF(readPosition + 4) & 0xff) << 32) |
          ((long)(messageBuffer.DF(readPosition + 3) & 0xff) << 24) | ((long)(messageBuffer.DF(readPosition + 2) & 0xff) << 16) |
          ((long)(messageBuffer.DF(readPosition + 1) & 0xff) << 8) | (long)(messageBuffer.DF(readPosition) & 0xff));
      readPosition += 8;
      if (state == 1)
        SetReadState(0);
      return value;
    }

    /// <summary>
    /// Skips the value of the tag just read according to its wire type, staying within the current
    /// level, and returns to state 0. Wire types other than 0, 1, 2 and 5, such as groups, are
    /// rejected.
    /// </summary>
    public void Ud() {
      CheckReadState(1, (String)"Skip");
      long length = 0;

      switch (wireType) {
        case 0:
          ReadVarint();
          break;
        case 1:
          CheckAvailable(8);
          readPosition += 8;
          break;
        case 2:
          length = ReadLength();
          readPosition += (int)length;
          break;
        case 5:
          CheckAvailable(4);
          readPosition += 4;
          break;
        default:
          throw new VOw(1001, "Unknown wire type '" + wireType.ToString() + "'.");
      }

      SetReadState(0);
    }

    /// <summary>
    /// Begins writing a message. The first call opens the top level. When nested, it needs a field
    /// number set, writes that field's tag with wire type 2 and opens a level whose body starts
    /// right after the tag; UH splices in the length prefix later.
    /// </summary>
    public void Un() {
      if (WriteDepth() == 0) {
        PushWriteState(0);
      } else if (CurrentWriteState() == 1) {
        WriteTag(messageBuffer, 2);
        PushWriteState(0);
      } else {
        throw new VOw(1000, "BeginWriteMessage");
      }
    }

    /// <summary>
    /// Ends the current message, which must be in state 0. A nested level gets its length prefix
    /// and returns its parent to state 0. Closing the top level builds the gRPC frame in
    /// scratchBuffer: the compression flag byte, the body length as four big-endian bytes, then the
    /// body, which is passed to N.
    /// </summary>
    public void UH() {
      CheckWriteState(0, (String)"EndWriteMessage");
      var start = CurrentWriteStart();
      PopWriteState();
      if (WriteDepth() == 0) {
        if (compressData)
          ReportCompressionUnsupported();
        scratchBuffer.So();
        scratchBuffer.DD((byte)(compressData ? 1 : 0));
        var length = messageBuffer.Sz();
        // Example: a 300-byte body gives the bytes 00 00 01 2C after the flag byte.
        scratchBuffer.DD((byte)((length >> 24) & 0xff));
        scratchBuffer.DD((byte)((length >> 16) & 0xff));
        scratchBuffer.DD((byte)((length >> 8) & 0xff));
        scratchBuffer.DD((byte)(length & 0xff));
        scratchBuffer.s(messageBuffer);
        N(scratchBuffer.yr(), 0, scratchBuffer.Sz());
        messageBuffer.So();
      } else {
        InsertLengthPrefix(start, messageBuffer.Sz() - start);
        SetWriteState(0);
      }
    }

    /// <summary>
    /// Begins a packed run for the field number just set. It writes the field's tag with wire type
    /// 2 and opens a state 2 level, in which the typed writers emit bare values with no tags.
    /// </summary>
    public void Us() {
      if (CurrentWriteState() == 1) {
        WriteTag(messageBuffer, 2);
        PushWriteState(2);
      } else {
        throw new VOw(1000, "BeginPackedMessage");
      }
    }

    /// <summary>
    /// Ends the packed run, prefixes its byte length and returns the parent to state 0; an empty
    /// run gets the single length byte 0x00.
    /// </summary>
    public void Uz() {
      CheckWriteState(2, (String)"EndPackedMessage");
      var start = CurrentWriteStart();
      PopWriteState();
      InsertLengthPrefix(start, messageBuffer.Sz() - start);
      SetWriteState(0);
    }

    /// <summary>
    /// Starts a field. The number is kept in fieldNumber for the next tag, and the level moves to
    /// state 1, so exactly one value write, Un or Us must follow.
    /// </summary>
    public void s(int field) {
      CheckWriteState(0, (String)"WriteFieldNumber");
      fieldNumber = field;
      SetWriteState(1);
    }

    /// <summary>
    /// The typed writers mirror the readers. In a packed run they add only the encoded value and
    /// stay in state 2. Otherwise they need state 1, write the tag with the matching wire type and
    /// then the value, and return to state 0.
    /// </summary>
    public void Z(bool value) {
      var encoded = value ? 1 : 0;
      if (CurrentWriteState() == 2) {
        WriteVarint(messageBuffer, encoded);
      } else {
        CheckWriteState(1, (String)"WriteBool");
        WriteTag(messageBuffer, 0);
        WriteVarint(messageBuffer, encoded);
        SetWriteState(0);
      }
    }

    /// <summary>
    /// Bytes and strings cannot be packed, so only state 1 is accepted. The tag is followed by a
    /// varint length and the raw bytes.
    /// </summary>
    public void BR(byte[] value) {
      CheckWriteState(1, (String)"WriteBytes");
      WriteTag(messageBuffer, 2);
      WriteVarint(messageBuffer, value.Length);
      messageBuffer.g(value);
      SetWriteState(0);
    }

    /// <summary>
    /// Doubles use wire type 1 (eight bytes) and floats use wire type 5 (four bytes); the value
    /// arrives as text and is parsed by WriteDoubleValue or WriteFloatValue.
    /// </summary>
    public void Bk(String value) {
      if (CurrentWriteState() == 2) {
        WriteDoubleValue(messageBuffer, value);
      } else {
        CheckWriteState(1, (String)"WriteDouble");
        WriteTag(messageBuffer, 1);
        WriteDoubleValue(messageBuffer, value);
        SetWriteState(0);
      }
    }

    public void BN(String value) {
      if (CurrentWriteState() == 2) {
        WriteFloatValue(messageBuffer, value);
      } else {
        CheckWriteState(1, (String)"WriteFloat");
        WriteTag(messageBuffer, 5);
        WriteFloatValue(messageBuffer, value);
        SetWriteState(0);
      }
    }

    /// <summary>
    /// A negative int is widened to long with its sign, so it is written as ten bytes.
    /// </summary>
    public void BP(int value) {
      if (CurrentWriteState() == 2) {
        WriteVarint(messageBuffer, value);
      } else {
        CheckWriteState(1, (String)"WriteInt32");
        WriteTag(messageBuffer, 0);
        WriteVarint(messageBuffer, value);
        SetWriteState(0);
      }
    }

    public void Bh(Int64 value) {
      if (CurrentWriteState() == 2) {
        WriteVarint(messageBuffer, value);
      } else {
        CheckWriteState(1, (String)"WriteInt64");
        WriteTag(messageBuffer, 0);
        WriteVarint(messageBuffer, value);
        SetWriteState(0);
      }
    }

    /// <summary>
    /// Zigzag encoding: (v &gt;&gt; 31) ^ (v &lt;&lt; 1) maps -2 to (-1) ^ (-4) = 3 and 1 to 2,
    /// which keeps small magnitudes short.
    /// </summary>
    public void BO(int value) {
      if (CurrentWriteState() == 2) {
        var packedValue = value;
        WriteVarint(messageBuffer, (packedValue >> 31) ^ (packedValue << 1));
      } else {
        CheckWriteState(1, (String)"WriteSint32");
        WriteTag(messageBuffer, 0);
        var fieldValue = value;
        WriteVarint(messageBuffer, (fieldValue >> 31) ^ (fieldValue << 1));
        SetWriteState(0);
      }
    }

    public void BA(long value) {
      if (CurrentWriteState() == 2) {
        var packedValue = value;
        WriteVarint(messageBuffer, (packedValue >> 63) ^ (packedValue << 1));
      } else {
        CheckWriteState(1, (String)"WriteSint64");
        WriteTag(messageBuffer, 0);
        var fieldValue = value;
        WriteVarint(messageBuffer, (fieldValue >> 63) ^ (fieldValue << 1));
        SetWriteState(0);
      }
    }

    /// <summary>
    /// Writes four bytes least significant first, the layout that Uk reads back: 1 becomes 01 00 00
    /// 00.
    /// </summary>
    public void BF(int value) {
      if (CurrentWriteState() == 2) {
        var packedValue = value;
        messageBuffer.DD((byte)(packedValue & 0xff));
        messageBuffer.DD((byte)((packedValue >> 8) & 0xff));
        messageBuffer.DD((byte)((packedValue >> 16) & 0xff));
        messageBuffer.DD((byte)((packedValue >> 24) & 0xff));
      } else {
        CheckWriteState(1, (String)"WriteFixed32");
        WriteTag(messageBuffer, 5);
        var fieldValue = value;
        messageBuffer.DD((byte)(fieldValue & 0xff));
        messageBuffer.DD((byte)((fieldValue >> 8) & 0xff));
        messageBuffer.DD((byte)((fieldValue >> 16) & 0xff));
        messageBuffer.DD((byte)((fieldValue >> 24) & 0xff));
        SetWriteState(0);
      }
    }

    public void Bv(long value) {
      if (CurrentWriteState() == 2) {
        var packedValue = value;
        messageBuffer.DD((byte)(packedValue & 0xff));
        messageBuffer.DD((byte)((packedValue >> 8) & 0xff));
        messageBuffer.DD((byte)((packedValue >> 16) & 0xff));
        messageBuffer.DD((byte)((packedValue >> 24) & 0xff));
        messageBuffer.DD((byte)((packedValue >> 32) & 0xff));
        messageBuffer.DD((byte)((packedValue >> 40) & 0xff));
        messageBuffer.DD((byte)((packedValue >> 48) & 0xff));
        messageBuffer.DD((byte)((packedValue >> 56) & 0xff));
      } else {
        CheckWriteState(1, (String)"WriteFixed64");
        WriteTag(messageBuffer, 1);
        var fieldValue = value;
        messageBuffer.DD((byte)(fieldValue & 0xff));
        messageBuffer.DD((byte)((fieldValue >> 8) & 0xff));
        messageBuffer.DD((byte)((fieldValue >> 16) & 0xff));
        messageBuffer.DD((byte)((fieldValue >> 24) & 0xff));
        messageBuffer.DD((byte)((fieldValue >> 32) & 0xff));
        messageBuffer.DD((byte)((fieldValue >> 40) & 0xff));
        messageBuffer.DD((byte)((fieldValue >> 48) & 0xff));
        messageBuffer.DD((byte)((fieldValue >> 56) & 0xff));
        SetWriteState(0);
      }
    }

    public void BY(string value) {
      CheckWriteState(1, (String)"WriteString");
      WriteTag(messageBuffer, 2);
      WriteVarint(messageBuffer, ((VOn)this).P(value));
      messageBuffer.v(value);
      SetWriteState(0);
    }

    /// <summary>
    /// Checks whether a path can be navigated without moving the reader, since ApplyXPath restores
    /// state on a test run. Errors give false.
    /// </summary>
    public bool Bs(String path) {
      try {
        ApplyXPath(path, true);
        return true;
      } catch(Exception) {
        return false;
      }
    }

    /// <summary>
    /// Works like v but reports failure as false. Unlike v, it applies the path even when the path
    /// equals the current one.
    /// </summary>
    public bool BZ(string path) {
      try {
        ApplyXPath(path, false);
        return true;
      } catch(Exception) {
        return false;
      }
    }

    /// <summary>
    /// Captures grpc-status and grpc-message values, as matched by VOf.UO, for UU and UW before the
    /// base class processes the header.
    /// </summary>
    public override void WK(string header, String value) {
      if (VOf.UO(header, "grpc-status")) {
        grpcStatus = value;
      } else if (VOf.UO(header, "grpc-message")) {
        grpcMessage = value;
      }
      base.WK(header, value);
    }

    /// <summary>
    /// Adds the gRPC headers. With a start line they go right after its first CRLF, and otherwise
    /// before the rest. If no CRLF is found after position 0, none are added.
    /// </summary>
    public override String nr(String headers, bool hasStartLine) {
      var result = base.nr(headers, hasStartLine);
      if (hasStartLine) {
        var lineEnd = result.IndexOf("\r\n", StringComparison.Ordinal);
        if (lineEnd > 0) {
          result = VOf.i(result, 0, lineEnd + 2) + BuildExtraHeaders() +
                VOf.Uy(result, lineEnd + 2);
        }
      } else {
        result = BuildExtraHeaders() + result;
      }
      return result;
    }

    /// <summary>
    /// Log, status and error callbacks only reach the owner. With no VlX host they are dropped, and
    /// the extra argument of Vq is not passed on.
    /// </summary>
    public override void Mn(int level, string message, String logType) {
      if (owner != null) {
        owner.FireLog(level, message, logType);
      }
    }

    public override void Vq(string connectionEvent, int statusCode, string description, String extra) {
      if (owner != null) {
        owner.FireConnectionStatus(connectionEvent, statusCode, description);
      }
    }

    public override void WD(int code, string description) {
      if (owner != null) {
        owner.FireError(code, description);
      }
    }

    /// <summary>
    /// Handles one gRPC frame from the received data once the 5-byte prefix is present.
    /// Frames not yet complete are left for a later call, and bytes after the frame are put back
    /// for the next one.
    /// </summary>
    public override void VL(int code, long offset, int count, byte[] data) {
      // The prefix is one flag byte and then a big-endian length, so 00 00 00 01 2C announces a
      // 300-byte message. A length with the top bit set reads as negative and is treated like an
      // incomplete frame.
      base.VL(code, offset, count, data);
      if (TF().Length >= 5) {
        var compressed = TF()[0] != 0;
        var length = ((TF()[1] & 0xff) << 24 | ((TF()[2] & 0xff) << 16) | ((TF()[3] & 0xff) << 8) | (TF()[4] & 0xff));
        if (length < 0 || TF().Length - 5 < length)
          return;

        // ResetReader follows, so the new body is read from offset 0 with no levels; it also
        // clears grpcStatus and grpcMessage.
        messageBuffer.c(TF(), 5, length);
        Eh(VOf.F(TF(), 5 + length, base.s() - 5 - length));
        // A set flag is reported through WD as code 1003, and the body is kept as received.
        if (compressed) {
          WD(1003, "Compressed message is not supported now.");
        }

        ResetReader();
        if (owner != null) {
          owner.FireMessageIn(compressed, length);
        }
      }
    }

    /// <summary>
    /// grpc-timeout is sent in seconds with the S unit, so 30 gives "grpc-timeout: 30S"; "te:
    /// trailers" is always added.
    /// </summary>
    private String BuildExtraHeaders() {
      var headers = "";
      if (timeoutSeconds > 0) {
        headers = headers + "grpc-timeout: " + Ua().ToString() + "S\r\n";
      }

      headers += "te: trailers\r\n";
      return headers;
    }
  }
}
