/*
 * Builds and parses protobuf messages and carries them as gRPC calls over the HTTP/2 channel it
 * inherits from. Writing runs BeginWriteMessage, then WriteFieldNumber paired with a Write* call
 * for each field, then EndWriteMessage; each call appends to the shared messageData buffer. The
 * outermost EndWriteMessage adds the 5-byte gRPC prefix and sends the buffer. Incoming frames fill
 * messageData through HandleMessageFrame, and the Read* methods then walk it with a position
 * cursor and a stack of nested-message frames. The XPath methods move that same cursor and stack
 * to a chosen field, so reading and navigation share state and must follow the state checks each
 * method makes.
 */
#pragma warning disable CS0108
using System;

namespace KerberosClient {
  /// <summary>
  /// Both directions keep a small state machine per nesting level. Ready means a field number is
  /// expected next, Field means a tag is pending and a value must follow, and Packed means bare
  /// values are written or read inside a length-delimited block.
  /// </summary>
  internal class GrpcMessageChannel : Http2ChannelBase
  {
    /// <summary>
    /// When the owner implements ChannelEventSink, log, error, status and message-in events are
    /// forwarded to it. Otherwise they are dropped.
    /// </summary>
    public GrpcMessageChannel(object owner, object context) : base(owner, context) {
      if (owner is ChannelEventSink) {
        eventSink = (ChannelEventSink)owner;
      }
      // The gRPC defaults below are applied after this Reset call, so the reset does not wipe
      // them.
      Reset();
      SetMethod(MethodPost);
      // grpc uses proto as default content type
      SetContentType("application/grpc+proto");
      // added to user agent
      SetUserAgent(ProductName + "/" + ProductVersion);
      // grpc normally sends posts with KeepAlive
      SetKeepAlive(true);
    }
    /// <summary>
    /// Error codes passed to MailException and ReportError: 1000 for misuse of the write state
    /// machine or bad write input, 1001 for truncated or misordered reads, 1002 for path syntax or
    /// navigation failures, and 1003 for unsupported compression.
    /// </summary>
    const int ErrorWrite = 1000;
    const int ErrorRead = 1001;
    const int ErrorXPath = 1002;
    const int ErrorUnsupported = 1003;
    /// <summary>
    /// Per-frame states stored in writeStack and readStack. ReadFieldNumber and WriteFieldNumber
    /// move Ready to Field, and each value call moves Field back to Ready.
    /// </summary>
    const int StateReady = 0;
    const int StateField = 1;
    const int StatePacked = 2;
    /// <summary>
    /// These share their values with the Wire* constants below, so either set can be compared
    /// against wireType.
    /// </summary>
    const int TypeVarint = 0;
    const int TypeFixed64 = 1;
    const int TypeLength = 2;
    /// <summary>
    /// Protobuf wire types as they appear in the low 3 bits of a tag. Groups (3 and 4) are only
    /// named here, and SkipField rejects them.
    /// </summary>
    const int WireVarint = 0;
    const int WireFixed64 = 1;
    const int WireLengthDelimited = 2;
    const int WireStartGroup = 3;
    const int WireEndGroup = 4;
    const int WireFixed32 = 5;
    // writer data
    private bool compressData;   // compressmessages
    // per-call values
    private int grpcTimeout;    // grpc timeout
    /// <summary>
    /// Both hold the values last taken from the grpc-status and grpc-message trailers in
    /// ProcessTrailer. ResetReader clears them to empty strings.
    /// </summary>
    private string grpcStatus;
    private string grpcMessage;
    /// <summary>
    /// Set when a received message has been loaded into messageData, so the next top-level
    /// BeginWriteMessage discards it before writing.
    /// </summary>
    private bool messageReceived;
    /// <summary>
    /// Shared by both directions: the writer stores the number given to WriteFieldNumber here, and
    /// the reader stores the number decoded by ReadTag.
    /// </summary>
    private int fieldNumber;    // field number
    private int wireType;    // wiretype
    /// <summary>
    /// Read cursor into messageData. Every Read* and Skip call advances it past what it consumed.
    /// </summary>
    private int position;    // position
    /// <summary>
    /// Number of values still unread in the current packed block. BeginReadPacked sets it and each
    /// packed read decrements it.
    /// </summary>
    private int packedRemaining;    // remain length of Packed mode
    /// <summary>
    /// The path last applied with SetXPath or TryNavigateXPath.
    /// </summary>
    private string xpath;
    /// <summary>
    /// Cached match count for xpath. A value of -1 means it has not been computed yet, and
    /// GetXPathCount fills it on demand.
    /// </summary>
    private int xpathCount;
    private ChannelEventSink eventSink;
    /// <summary>
    /// One buffer serves both as the outgoing message under construction and as the most recently
    /// received message being read.
    /// </summary>
    private ByteBuffer messageData = new ByteBuffer();  // message data
    /// <summary>
    /// Temporary buffer reused by varint insertion, framing and the byte, string and number reads.
    /// Its contents do not survive the next such call.
    /// </summary>
    private ByteBuffer scratch = new ByteBuffer();  // scratch buffer
    /// <summary>
    /// Holds two entries per open message: the frame state, then the messageData length when the
    /// frame opened, which is where its body starts.
    /// </summary>
    private IPWorks.KeyChecks.ObjectList writeStack = new IPWorks.KeyChecks.ObjectList ();
    /// <summary>
    /// Holds three entries per open frame: the cursor position at entry, the frame state, then the
    /// end offset. Any read needs at least one frame, which BeginReadMessage or an absolute path
    /// pushes.
    /// </summary>
    private IPWorks.KeyChecks.ObjectList readStack = new IPWorks.KeyChecks.ObjectList ();    // xpath stack

    /// <summary>
    /// Clears writer and reader state and buffered data, so a half-built or half-read message never
    /// carries over into the next call.
    /// </summary>
    internal protected override void Reset() {
      base.Reset();
      SetSocketTimeout(60); // grpc does not want time out from socket read low level op
      compressData = false;
      writeStack.Clear ();
      messageData.Reset();
      scratch.Reset();
      grpcTimeout = 0;
      messageReceived = false;
      ResetReader();
    }
    /// <summary>
    /// Per-message state is cleared before the base connection is closed.
    /// </summary>
    public override void Close() {
      Reset();
      base.Close();
    }
    /// <summary>
    /// Serves as both getter and setter. A bare setting returns the current value, and a setting
    /// with a value stores it and returns an empty string. Unknown names go to the base class.
    /// </summary>
    internal protected override string GetProperty (SettingEntry setting) {
        if (setting.NameMatches ("CompressData")) {
          if (setting.IsBare ()) {
            return compressData.ToString ();
          }
          compressData = setting.GetBool ();
        }
        else if (setting.NameMatches ("MessageDataHex")) {
          // On get, the whole message buffer is returned as hex text built by ParseLogger.
          ParseLogger hex = new ParseLogger ();
          if (setting.IsBare ()) {
            hex.Append (messageData.ToArray (), 0, messageData.GetLength ());
            return hex.GetHex ();
          }
          // On set, the buffer is replaced with the decoded value and the reader is rewound, so
          // reads start at the new data's beginning.
          messageData.Reset ();
          messageData.Append (TextUtil.Decode (8, TextUtil.ToBytes (setting.GetValue ())));
          ResetReader ();
        }
        else if (setting.NameMatches ("ContentType")) {
          if (setting.IsBare ()) {
            return GetContentType ();
          }
          SetContentType (setting.GetValue ());
        }
        else if (setting.NameMatches ("UserAgent")) {
          if (setting.IsBare ()) {
            return GetUserAgent ();
          }
          SetUserAgent (setting.GetValue ());
        }
        else {
          return base.GetProperty (setting);
        }
        return "";
    }

    /// <summary>
    /// State of the innermost write frame, which is the second-to-last stack entry. It needs an
    /// open frame, so BeginWriteMessage must come first.
    /// </summary>
    private int WriteState () {
      return (int) writeStack [writeStack.Count - 2];
    }
    /// <summary>
    /// Body start offset of the innermost write frame. EndWriteMessage and EndPackedMessage use it
    /// to measure the body length.
    /// </summary>
    private int WriteStart () {
      return (int) (IPWorks.KeyChecks.ArrayOps.Last (writeStack));
    }
    private void SetWriteState (int state) {
      writeStack.SetAt (state, writeStack.Count - 2);
    }
    /// <summary>
    /// Records the state together with the current buffer length. For a nested message the tag is
    /// already written by then, so the recorded start is the first body byte.
    /// </summary>
    private void PushWrite (int state) {
      writeStack.Add (state);
      writeStack.Add (messageData.GetLength ());
    }
    private void PopWrite () {
      writeStack.RemoveAt (writeStack.Count - 1);
      writeStack.RemoveAt (writeStack.Count - 1);
    }
    private int WriteDepth () {
      return writeStack.Count / 2;
    }
    /// <summary>
    /// State entry of the innermost read frame.
    /// </summary>
    private int ReadState () {
      return (int) readStack [readStack.Count - 2];
    }
    private int ReadEnd () {
      return (int) (IPWorks.KeyChecks.ArrayOps.Last (readStack));
    }
    /// <summary>
    /// Cursor position at the time the frame was pushed. For a nested message this is just past its
    /// length prefix, so rewinding here restarts the frame's field list.
    /// </summary>
    private int ReadStart () {
      return (int) readStack [readStack.Count - 3];
    }
    private void SetReadState (int state) {
      readStack.SetAt (state, readStack.Count - 2);
    }
    /// <summary>
    /// The entry order (start, state, end) is what ReadStart, ReadState and ReadEnd rely on when
    /// they index from the top of the stack.
    /// </summary>
    private void PushRead (int state, int end) {
      readStack.Add (position);
      readStack.Add (state);
      readStack.Add (end);
    }
    private void PopRead () {
      readStack.RemoveAt (readStack.Count - 1);
      readStack.RemoveAt (readStack.Count - 1);
      readStack.RemoveAt (readStack.Count - 1);
    }
    private int ReadDepth () {
      return readStack.Count / 3;
    }
    // i/o common
    private void ResetReader () {
      // Rewinds the reader to the start of messageData with no open frames, no path, an uncomputed
      // count (-1) and empty trailer values.
      fieldNumber = StateReady;
      wireType = TypeVarint;
      position = 0;
      packedRemaining = 0;
      xpathCount = -1;
      xpath = "";
      readStack.Clear ();
      grpcStatus = "";
      grpcMessage = "";
    }
    /// <summary>
    /// Throws ErrorWrite naming the operation when the innermost frame is not in the expected
    /// state, for example WriteInt32 without a preceding WriteFieldNumber.
    /// </summary>
    private void CheckWriteState (int state, string operation) {
      if (WriteState() != state)
        throw new MailException (ErrorWrite, operation);
    }
    private void CheckReadState (int state, string operation) {
      if (ReadState () != state)
        throw new MailException (ErrorRead, operation);
    }
    // encode
    private void WriteTag (ByteBuffer buffer, int type) {
      // A tag is the field number shifted left 3 bits with the wire type in the low bits. For
      // example, field 1 with length-delimited type 2 gives 0x0A.
      AppendVarint (buffer, (long) fieldNumber << 3 | type);
    }
    private static byte[] FloatToBytes(float value) {
      return BitConverter.GetBytes (value);
    }
    public static float BytesToFloat(byte[] data) {
      return BitConverter.ToSingle (data, 0);
    }
    public static double BytesToDouble(byte[] data) {
      return BitConverter.ToDouble (data, 0);
    }
    private static byte[] DoubleToBytes(double value) {
      return BitConverter.GetBytes (value);
    }
    /// <summary>
    /// The text is parsed with float.Parse, which uses the current culture's number format. Any
    /// parse failure becomes ErrorWrite quoting the text.
    /// </summary>
    private void AppendFloat (ByteBuffer buffer, string text) {
      var value = (float) 0.0;
      try {
        value = float.Parse (text);
      }
      catch (Exception) {
        throw new MailException (ErrorWrite, "Failed to Write float value '" + text + "'.");
      }
      buffer.Append (FloatToBytes (value));
    }
    /// <summary>
    /// Same pattern as AppendFloat, but with double.Parse and 8 bytes from BitConverter.
    /// </summary>
    private void AppendDouble (ByteBuffer buffer, string text) {
      var value = (double) 0.0;
      try {
        value = double.Parse (text);
      }
      catch (Exception) {
        throw new MailException (ErrorWrite, "Failed to Write double value '" + text + "'.");
      }
      buffer.Append (DoubleToBytes (value));
    }
    // fill varint style bytes for a number
    private void AppendVarint (ByteBuffer buffer, long value) {
      // Writes 7 bits per byte, least significant group first, with the high bit set on every byte
      // except the last. Each threshold is a power of 128. For example, 300 is 0b100101100: the
      // first byte is 0x2C | 0x80 = 0xAC, then 300 >> 7 = 2 gives 0x02, so the output is AC 02.
      long bits = value;
      if ((ulong) value < 128UL) {
        buffer.AppendByte ((byte) bits);
        return;
      }
      if ((ulong) value < 16384UL) {
        buffer.AppendByte ((byte) (bits & 127 | 128));
        buffer.AppendByte ((byte) (bits >> 7));
        return;
      }
      if ((ulong) value < 2097152UL) {
        buffer.AppendByte ((byte) (bits & 127 | 128));
        buffer.AppendByte ((byte) (bits >> 7 & 127 | 128));
        buffer.AppendByte ((byte) (bits >> 14));
        return;
      }
      if ((ulong) value < 268435456UL) {
        buffer.AppendByte ((byte) (bits & 127 | 128));
        buffer.AppendByte ((byte) (bits >> 7 & 127 | 128));
        buffer.AppendByte ((byte) (bits >> 14 & 127 | 128));
        buffer.AppendByte ((byte) (bits >> 21));
        return;
      }
      if ((ulong) value < 34359738368UL) {
        buffer.AppendByte ((byte) (bits & 127 | 128));
        buffer.AppendByte ((byte) (bits >> 7 & 127 | 128));
        buffer.AppendByte ((byte) (bits >> 14 & 127 | 128));
        buffer.AppendByte ((byte) (bits >> 21 & 127 | 128));
        buffer.AppendByte ((byte) (bits >> 28));
        return;
      }
      if ((ulong) value < 4398046511104UL) {
        buffer.AppendByte ((byte) (bits & 127 | 128));
        buffer.AppendByte ((byte) (bits >> 7 & 127 | 128));
        buffer.AppendByte ((byte) (bits >> 14 & 127 | 128));
        buffer.AppendByte ((byte) (bits >> 21 & 127 | 128));
        buffer.AppendByte ((byte) (bits >> 28 & 127 | 128));
        buffer.AppendByte ((byte) (bits >> 35));
        return;
      }
      if ((ulong) value < 562949953421312UL) {
        buffer.AppendByte ((byte) (bits & 127 | 128));
        buffer.AppendByte ((byte) (bits >> 7 & 127 | 128));
        buffer.AppendByte ((byte) (bits >> 14 & 127 | 128));
        buffer.AppendByte ((byte) (bits >> 21 & 127 | 128));
        buffer.AppendByte ((byte) (bits >> 28 & 127 | 128));
        buffer.AppendByte ((byte) (bits >> 35 & 127 | 128));
        buffer.AppendByte ((byte) (bits >> 42));
        return;
      }
      if ((ulong) value < 72057594037927936UL) {
        buffer.AppendByte ((byte) (bits & 127 | 128));
        buffer.AppendByte ((byte) (bits >> 7 & 127 | 128));
        buffer.AppendByte ((byte) (bits >> 14 & 127 | 128));
        buffer.AppendByte ((byte) (bits >> 21 & 127 | 128));
        buffer.AppendByte ((byte) (bits >> 28 & 127 | 128));
        buffer.AppendByte ((byte) (bits >> 35 & 127 | 128));
        buffer.AppendByte ((byte) (bits >> 42 & 127 | 128));
        buffer.AppendByte ((byte) (bits >> 49));
        return;
      }
      // Non-negative values of 2^56 or more need 9 bytes, and the last byte holds bits 56 to 62.
      if (value >= 0)    // below 0x8000000000000000
      {
        buffer.AppendByte ((byte) (bits & 127 | 128));
        buffer.AppendByte ((byte) (bits >> 7 & 127 | 128));
        buffer.AppendByte ((byte) (bits >> 14 & 127 | 128));
        buffer.AppendByte ((byte) (bits >> 21 & 127 | 128));
        buffer.AppendByte ((byte) (bits >> 28 & 127 | 128));
        buffer.AppendByte ((byte) (bits >> 35 & 127 | 128));
        buffer.AppendByte ((byte) (bits >> 42 & 127 | 128));
        buffer.AppendByte ((byte) (bits >> 49 & 127 | 128));
        buffer.AppendByte ((byte) (bits >> 56));
        return;
      }
      else {
        // Negative values have bit 63 set, so they always take 10 bytes. The ninth byte carries
        // bits 56 to 62 plus a continuation flag, and the final byte 1 carries bit 63.
        buffer.AppendByte ((byte) (bits & 127 | 128));
        buffer.AppendByte ((byte) (bits >> 7 & 127 | 128));
        buffer.AppendByte ((byte) (bits >> 14 & 127 | 128));
        buffer.AppendByte ((byte) (bits >> 21 & 127 | 128));
        buffer.AppendByte ((byte) (bits >> 28 & 127 | 128));
        buffer.AppendByte ((byte) (bits >> 35 & 127 | 128));
        buffer.AppendByte ((byte) (bits >> 42 & 127 | 128));
        buffer.AppendByte ((byte) (bits >> 49 & 127 | 128));
        buffer.AppendByte ((byte) (bits >> 56 & 127 | 128));
        buffer.AppendByte (1);
        return;
      }
    }
    // insert varint style bytes for a number
    private void InsertVarint (int offset, int value) {
      // Encodes the value into scratch first so its byte length is known. For example, a 5-byte
      // body that starts at offset 2 gets the single byte 0x05 placed at offset 2, which shifts
      // the body one byte right.
      scratch.Reset();
      AppendVarint (scratch, value);
      var length = scratch.GetLength();
      // ReplaceFrom swaps a pattern for a replacement at an offset. The pattern here is the single
      // byte at offset, so the replacement is the length varint followed by that same byte. This
      // works only when the body is not empty. An empty body has no byte to match, so the varint
      // is appended instead.
      if (offset == messageData.GetLength ()) {
        messageData.AppendBuffer (scratch);
        return;
      }
      byte[] original = messageData.CopyRange (offset, offset + 1);
      var replacement = new byte[length + 1];
      IPWorks.KeyChecks.ArrayHelper.Copy (scratch.ToArray (), 0, replacement, 0, length);
      replacement [length] = original [0];
      messageData.ReplaceFrom (original, replacement, offset);
    }

    // decode
    private void ReadTag () {
      // The low 3 bits are the wire type and the rest is the field number. For example, tag 0x12
      // decodes to field 2 with wire type 2.
      var tag = ReadVarint();
      fieldNumber = (int) (tag >> 3);
      wireType = (int) (tag & 7);
    }
    /// <summary>
    /// Decodes one varint starting at position without a loop. Each continuation bit that was added
    /// is subtracted back out, and every byte is bounds-checked first. For example, AC 02 gives
    /// 172, which is at least 128, so 44 after removing the flag; adding 2 &lt;&lt; 7 gives 300,
    /// and position advances by 2.
    /// </summary>
    private long ReadVarint () {
      ByteBuffer data = messageData;
      var start = position;
      long current = 0, result = 0;
      if (data.GetLength() <= start) {
        throw new MailException (ErrorRead, "Message truncated.");
      }
      result = data.ByteAt (start) & 255;
      if (result < 128) {
        position++;
        return result;
      }
      result -= 128;
      if (data.GetLength() <= start + 1) {
        throw new MailException (ErrorRead, "Message truncated.");
      }
      current = data.ByteAt (start + 1) & 255;
      result += current << 7;
      if (current < 128) {
        position += 2;
        return result;
      }
      result -= 16384;
      if (data.GetLength() <= start + 2) {
        throw new MailException (ErrorRead, "Message truncated.");
      }
      current = data.ByteAt (start + 2) & 255;
      result += current << 14;
      if (current < 128) {
        position += 3;
        return result;
      }
      result -= 2097152;
      if (data.GetLength() <= start + 3) {
        throw new MailException (ErrorRead, "Message truncated.");
      }
      current = data.ByteAt (start + 3) & 255;
      result += current << 21;
      if (current < 128) {
        position += 4;
        return result;
      }
      result -= 268435456;
      if (data.GetLength() <= start + 4) {
        throw new MailException (ErrorRead, "Message truncated.");
      }
      current = data.ByteAt (start + 4) & 255;
      result += current << 28;
      if (current < 128) {
        position += 5;
        return result;
      }
      result -= 34359738368;
      if (data.GetLength() <= start + 5) {
        throw new MailException (ErrorRead, "Message truncated.");
      }
      current = data.ByteAt (start + 5) & 255;
      result += current << 35;
      if (current < 128) {
        position += 6;
        return result;
      }
      result -= 4398046511104;
      if (data.GetLength() <= start + 6) {
        throw new MailException (ErrorRead, "Message truncated.");
      }
      current = data.ByteAt (start + 6) & 255;
      result += current << 42;
      if (current < 128) {
        position += 7;
        return result;
      }
      result -= 562949953421312;
      if (data.GetLength() <= start + 7) {
        throw new MailException (ErrorRead, "Message truncated.");
      }
      current = data.ByteAt (start + 7) & 255;
      result += current << 49;
      if (current < 128) {
        position += 8;
        return result;
      }
      result -= 72057594037927936;
      if (data.GetLength() <= start + 8) {
        throw new MailException (ErrorRead, "Message truncated.");
      }
      current = data.ByteAt (start + 8) & 255;
      result += current << 56;
      if (current < 128) {
        position += 9;
        return result;
      }
      // At this stage the removed continuation bit is 128 << 56, which wraps to long.MinValue in
      // 64-bit arithmetic, so subtracting MinValue clears it.
      result -= -9223372036854775808;
      if (data.GetLength() <= start + 9) {
        throw new MailException (ErrorRead, "Message truncated.");
      }
      current = data.ByteAt (start + 9) & 255;
      result += current << 63;
      // Only bit 63 remains, so the tenth byte may be 0 or 1. Anything larger would overflow 64
      // bits and is rejected.
      if (current < 2) {
        position += 10;
        return result;
      }
      throw new MailException (ErrorRead, "Message varint length overflow.");
    }
    /// <summary>
    /// Reads a length prefix and rejects negative lengths and lengths that run past the end of
    /// messageData. The cursor is left at the first byte of the data.
    /// </summary>
    private long ReadLength () {
      var length = ReadVarint ();
      if (length < 0 || length > messageData.GetLength () - position) {
        throw new MailException (ErrorRead, "Message truncated.");
      }
      return length;
    }
    /// <summary>
    /// Computes the bit length by counting leading zeros in halving steps, then turns it into a
    /// byte count with (bits * 9 + 64) / 64. For example, 300 leaves 55 leading zeros, which is 9
    /// bits, and (81 + 64) / 64 = 2 bytes.
    /// </summary>
    private long VarintSize(long value) {
      if (value == 0) {
        return 1;
      }
      var zeros = 1;
      var bits = value;
      var word = (int) (bits >> 32);
      if (word == 0) {
        zeros += 32;
        word = (int) bits;
      }
      if (word >> 16 == 0) {
        zeros += 16;
        word <<= 16;
      }
      if (word >> 24 == 0) {
        zeros += 8;
        word <<= 8;
      }
      if (word >> 28 == 0) {
        zeros += 4;
        word <<= 4;
      }
      if (word >> 30 == 0) {
        zeros += 2;
        word <<= 2;
      }
      zeros -= word >> 31;
      zeros = 64 - zeros;
      return (zeros * 9 + 64) / 64;
    }
    /// <summary>
    /// Goes through ReportError with ErrorUnsupported rather than throwing directly.
    /// </summary>
    private void CompressionNotSupported() {
      ReportError (ErrorUnsupported, "Compress data is not supported now.");
    }

    /// <summary>
    /// Parses one path step of the form field[index]#type[packedIndex], where each part is optional
    /// and surrounded by optional spaces or tabs. Arrays of length one act as out parameters, with
    /// -1 meaning absent. path[0] is replaced by the rest of the path starting at the next '/'. For
    /// example, "3[2]/1" yields field 3, index 2 and the rest "/1".
    /// </summary>
    private void ParseXPathStep (string[] path, int[] fieldNumberOut, int[] indexOut, int[] wireTypeOut, int[] packedIndexOut) {
      var end = path [0].IndexOf ("/", StringComparison.Ordinal);
      if (end < 0) {
        end = path [0].Length;
      }
      var chars = path [0].ToCharArray ();
      var pos = 0;
      fieldNumberOut [0] = -1;
      indexOut [0] = -1;
      wireTypeOut [0] = -1;
      packedIndexOut [0] = -1;
      // skip spaces
      for (; pos < end && (chars [pos] == ' ' || chars [pos] == '\t'); pos++) {
      }
      // A step that is empty or contains only whitespace is invalid.
      if (pos == end) {
        throw new MailException (ErrorXPath, "xpath invalid");
      }
      // field number
      if (chars [pos] >= '0' && chars [pos] <= '9') {
        fieldNumberOut [0] = 0;
        for (; pos < end && chars [pos] >= '0' && chars [pos] <= '9'; pos++) {
          fieldNumberOut [0] = fieldNumberOut [0] * 10 + (chars [pos] - '0');
        }
        // Field numbers must be positive, so "0" is rejected.
        if (fieldNumberOut [0] <= 0) {
          throw new MailException (ErrorXPath, "xpath invalid");
        }
        // skip spaces
        for (; pos < end && (chars [pos] == ' ' || chars [pos] == '\t'); pos++) {
        }
      }
      // A step that is just a field number ends here, leaving index, type and packed index at -1.
      if (pos == end) {
        path [0] = TextUtil.SubstringFrom (path [0], end);
        return ;
      }
      // index
      if (chars [pos] == '[') {
        pos++;
        for (; pos < end && (chars [pos] == ' ' || chars [pos] == '\t'); pos++) {
        }
        if (pos == end || chars [pos] < '0' || chars [pos] > '9') {
          throw new MailException (ErrorXPath, "xpath invalid");
        }
        indexOut [0] = 0;
        // parse number
        for (; pos < end && chars [pos] >= '0' && chars [pos] <= '9'; pos++) {
          indexOut [0] = indexOut [0] * 10 + (chars [pos] - '0');
        }
        // Indexes are 1-based, so "[0]" is rejected.
        if (indexOut [0] <= 0) {
          throw new MailException (ErrorXPath, "xpath invalid");
        }
        // skip space
        for (; pos < end && (chars [pos] == ' ' || chars [pos] == '\t'); pos++) {
        }
        if (pos == end || chars [pos] != ']') {
          throw new MailException (ErrorXPath, "xpath invalid");
        }
        pos++;
        for (; pos < end && (chars [pos] == ' ' || chars [pos] == '\t'); pos++) {
        }
      }
      if (pos == end) {
        path [0] = TextUtil.SubstringFrom (path [0], end);
        return ;
      }
      // wire type of packed values
      if (chars [pos] == '#') {
        pos++;
        var rest = TextUtil.SubstringFrom (path [0], pos);
        if (ComparePrefix (rest, "varint", 6) == 0) {
          wireTypeOut [0] = WireVarint;
          pos += 6;
        }
        else if (ComparePrefix (rest, "fixed32", 7) == 0) {
          wireTypeOut [0] = WireFixed32;
          pos += 7;
        }
        else if (ComparePrefix (rest, "fixed64", 7) == 0) {
          wireTypeOut [0] = WireFixed64;
          pos += 7;
        }
        else if (ComparePrefix (rest, "v", 1) == 0) {
          wireTypeOut [0] = WireVarint;
          pos += 1;
        }
        else if (ComparePrefix (rest, "i", 1) == 0) {
          wireTypeOut [0] = WireFixed32;
          pos += 1;
        }
        else if (ComparePrefix (rest, "l", 1) == 0) {
          wireTypeOut [0] = WireFixed64;
          pos += 1;
        }
        else {
          throw new MailException (ErrorXPath, "xpath invalid");
        }
        for (; pos < end && (chars [pos] == ' ' || chars [pos] == '\t'); pos++) {
        }
        // A type without an index, such as "#v", addresses the whole packed block.
        if (pos == end) {
          path [0] = TextUtil.SubstringFrom (path [0], end);
          return ;
        }
        if (chars [pos] != '[') {
          throw new MailException (ErrorXPath, "xpath invalid");
        }
        pos++;
        for (; pos < end && (chars [pos] == ' ' || chars [pos] == '\t'); pos++) {
        }
        if (pos == end || chars [pos] < '0' || chars [pos] > '9') {
          throw new MailException (ErrorXPath, "xpath invalid");
        }
        packedIndexOut [0] = 0;
        // parse packed value index
        for (; pos < end && chars [pos] >= '0' && chars [pos] <= '9'; pos++) {
          packedIndexOut [0] = packedIndexOut [0] * 10 + (chars [pos] - '0');
        }
        if (packedIndexOut [0] <= 0) {
          throw new MailException (ErrorXPath, "xpath invalid");
        }
        // skip space
        for (; pos < end && (chars [pos] == ' ' || chars [pos] == '\t'); pos++) {
        }
        if (pos == end || chars [pos] != ']') {
          throw new MailException (ErrorXPath, "xpath invalid");
        }
        pos++;
        for (; pos < end && (chars [pos] == ' ' || chars [pos] == '\t'); pos++) {
        }
        if (pos == end) {
          path [0] = TextUtil.SubstringFrom (path [0], end);
          return ;
        }
      }
      // end
      if (pos != end) {
        throw new MailException (ErrorXPath, "xpath invalid");
      }
    }
    /// <summary>
    /// Rewinds to the start of the current frame and scans its fields until the index-th field
    /// matching the requested number. A field of -1 matches any field, and the index defaults to 1.
    /// Reaching the frame end (field number 0) first is an error. The matched field is left in
    /// Field state, so its value, a nested BeginReadMessage, or a packed block can follow.
    /// </summary>
    private void ApplyXPathStep (int field, int index, int packedType, int packedIndex) {
      // field number condition
      if (field > 0 || index > 0) {
        if (index < 0) {
          index = 1;
        }
        position = ReadStart ();
        ReadEnd ();
        var current = 0;
        var matched = 0;
        while (true) {
          current = ReadFieldNumber ();
          if (current == 0) {
            throw new MailException (ErrorXPath, "xpath invalid");
          }
          if (field == -1 || field == current) {
            matched++;
          }
          if (matched == index) {
            break;
          }
          SkipField ();
        }
      }
      // wire type
      if (packedType >= 0) {
        if (wireType != WireLengthDelimited) {
          throw new MailException (ErrorXPath, "xpath invalid");
        }
        var count = BeginReadPacked(packedType);
        // Packed indexes are 1-based and cannot exceed the number of values found in the block.
        if (packedIndex > packedRemaining) {
          throw new MailException (ErrorXPath, "xpath invalid");
        }
        while (packedIndex > 1) {
          if (packedType == WireVarint) {
            ReadInt64();
          }
          if (packedType == WireFixed32) {
            ReadFixed32();
          }
          if (packedType == WireFixed64) {
            ReadFixed64();
          }
          packedIndex--;
        }
        packedRemaining = count;
      }
    }
    /// <summary>
    /// A path with an explicit [index] counts as one match. A packed path without an index counts
    /// the values in the block. Otherwise the current frame is rescanned for fields with the same
    /// number, and the reader state is saved and restored around the scan so the cursor does not
    /// move.
    /// </summary>
    private void CountXPathMatches () {
      if (xpath.Length == 0) {
        return ;
      }
      if (xpath.Contains ("#")) {
        // endswith ']' to suppose [index]
        if (xpath.EndsWith ("]", StringComparison.Ordinal)) {
          xpathCount = 1;
        }
        else {
          xpathCount = packedRemaining;
        }
        return ;
      }
      if (xpath.EndsWith ("]", StringComparison.Ordinal)) {
        xpathCount = 1;
        return;
      }
      var savedField = fieldNumber;
      var savedWireType = wireType;
      var savedPosition = position;
      var savedState = ReadState();
      position = ReadStart ();
      SetReadState (0);
      var count = 0;
      // A scan that hits malformed data stops early and keeps the count reached so far.
      try {
        while (true) {
          var current = ReadFieldNumber();
          if (current == savedField) {
            count++;
          }
          if (current == 0) {
            break;
          }
          SkipField ();
        }
      }
      catch (Exception) {
      }
      xpathCount = count;
      fieldNumber = savedField;
      wireType = savedWireType;
      position = savedPosition;
      SetReadState (savedState);
    }
    /// <summary>
    /// Applies a '/'-separated path to the reader. Every piece of reader state is saved first. If
    /// any step fails, or testOnly is set, everything is restored, and only a successful non-test
    /// call keeps the new position and stores the path. For example, "/2/1" restarts at the top
    /// message, finds field 2, enters it as a nested message, then finds field 1 inside it.
    /// </summary>
    private bool NavigateXPath (string path, bool testOnly) {
      // parse xpath
      var fieldOut = new int [] {-1};
      var indexOut = new int [] {-1};
      var wireTypeOut = new int [] {-1};
      var packedIndexOut = new int [] {-1};
      // backup position
      var savedPosition = position;
      var savedField = fieldNumber;
      var savedWireType = wireType;
      var savedRemaining = packedRemaining;
      var savedCount = xpathCount;
      var savedStack = new IPWorks.KeyChecks.ObjectList ();
      savedStack.AddRange (readStack);
      var savedXPath = xpath;
      var rest = path;
      rest = rest.Trim ();
      // absolute start at /
      if (rest.StartsWith ("/", StringComparison.Ordinal)) {
        position = 0;
        readStack.Clear ();
        rest = TextUtil.SubstringFrom (rest, 1);
        PushRead (0, messageData.GetLength ());
      }
      else if (ReadState () == StatePacked) {
        PopRead ();
        position = ReadStart ();
        SetReadState (0);
      }
      Exception error = null;
      try {
        while (rest.Length > 0) {
          rest = rest.Trim ();
          // treat current dir ./
          if (rest.StartsWith ("./", StringComparison.Ordinal)) {
            position = ReadStart ();
            SetReadState (0);
            rest = TextUtil.SubstringFrom (rest, 2);
          }
          else if (rest.StartsWith ("../", StringComparison.Ordinal)) {
            if (ReadDepth () <= 1) {
              throw new MailException (ErrorXPath, "xpath invalid");
            }
            PopRead ();
            position = ReadStart ();
            SetReadState (0);
            rest = TextUtil.SubstringFrom (rest, 3);
          }
          else {
            var step = new string [] {rest};
            ParseXPathStep (step, fieldOut, indexOut, wireTypeOut, packedIndexOut);
            rest = step [0];
            ApplyXPathStep (fieldOut [0], indexOut [0], wireTypeOut [0], packedIndexOut [0]);
            if (rest.Length > 0 && !rest.StartsWith ("/", StringComparison.Ordinal)) {
              throw new MailException (ErrorXPath, "xpath invalid");
            }
            if (rest.Length == 0) {
              break;
            }
            rest = TextUtil.SubstringFrom (rest, 1);
            rest.Trim ();
            // A packed selector must be the last step, because packed values cannot contain nested
            // messages.
            if (wireTypeOut [0] != -1) {
              throw new MailException (ErrorXPath, "xpath invalid");
            }
            // Descends into the matched field as a nested message before the next step is
            // resolved.
            BeginReadMessage ();
          }
        }
      }
      catch (Exception caught) {
        error = caught;
      }
      finally {
        // On success the count is marked stale (-1) so GetXPathCount recomputes it for the new
        // path.
        if (error == null && !testOnly) {
          xpathCount = -1;
          xpath = path;
          xpath = xpath.Trim ();
        }
        else {
          position = savedPosition;
          fieldNumber = savedField;
          wireType = savedWireType;
          packedRemaining = savedRemaining;
          xpathCount = savedCount;
          readStack.Clear ();
          readStack.AddRange (savedStack);
          xpath = savedXPath;
        }
      }
      // Any failure is rethrown as an ErrorXPath exception carrying the original message, after
      // the state has been restored.
      if (error != null) {
        throw new MailException (ErrorXPath, MailException.GetMessage (error));
      }
      return true;
    }
    public byte[] GetBuffer () {
      return messageData.ToArray ();
    }
    /// <summary>
    /// Replaces the message with the given bytes and rewinds the reader, so a previously set path
    /// no longer applies.
    /// </summary>
    public void SetBuffer (byte[] data) {
      messageData.AssignAll (data);
      ResetReader ();
    }
    public string GetGrpcStatus () {
      return grpcStatus;
    }
    public string GetGrpcMessage () {
      return grpcMessage;
    }
    public int GetTimeout () {
      return grpcTimeout;
    }
    public void SetTimeout (int timeout) {
      grpcTimeout = timeout;
    }
    public string GetXPath () {
      return xpath;
    }
    /// <summary>
    /// A path equal to the current one, ignoring case, is not navigated again. Otherwise a failure
    /// throws and leaves the previous position intact.
    /// </summary>
    public void SetXPath (string path) {
      if (path == null) {
        throw new MailException (ErrorXPath, "XPath can not be NULL.");
      }
      if (TextUtil.EqualsIgnoreCase (xpath, path)) {
        return ;
      }
      NavigateXPath (path, false);
    }
    /// <summary>
    /// Computes the count lazily. It returns 0 when no path is set, because xpathCount then stays
    /// at -1.
    /// </summary>
    public int GetXPathCount () {
      if (xpathCount < 0) {
        CountXPathMatches ();
      }
      if (xpathCount >= 0) {
        return xpathCount;
      }
      return 0;
    }
    /// <summary>
    /// At depth 0 this opens the whole buffer as the top frame. Inside a frame it needs a pending
    /// field (Field state) and opens that field's length-delimited body as a child frame that ends
    /// at position + length.
    /// </summary>
    public void BeginReadMessage()
    {
      if (ReadDepth () == 0) {
        position = 0;
        PushRead (0, messageData.GetLength ());
        return ;
      }
      if (ReadState () == StateField) {
        var length = ReadLength ();
        PushRead (0, (int) (position + length));
        return ;
      }
      throw new MailException (ErrorRead, "BeginReadMessage");
    }
    /// <summary>
    /// Requires the cursor to be exactly at the frame's end, so unread fields must be read or
    /// skipped first. The parent frame then returns to Ready for its next field.
    /// </summary>
    public void EndReadMessage()
    {
      CheckReadState (StateReady, "EndReadMessage");
      var end = ReadEnd();
      PopRead ();
      if (position != end) {
        throw new MailException (ErrorRead, "EndReadMessage has left bytes.");
      }
      if (ReadDepth () > 0) {
        SetReadState (0);
      }
    }
    /// <summary>
    /// Opens a packed block from the pending length-delimited field and returns how many values it
    /// holds. For varints this counts bytes without the continuation bit, so 03 8E 02 holds two
    /// values. Fixed-width blocks divide the length by 4 or 8 and must divide evenly. If the length
    /// is invalid the count is set to -1 and the exception is rethrown.
    /// </summary>
    public int BeginReadPacked (int type)
    {
      var length = ReadLength ();
      PushRead (StatePacked, (int) (position + length));
      packedRemaining = 0;
      try {
        if (type == TypeVarint) {
          for (var i = 0; i < length; i++) {
            if ((messageData.ByteAt (position + i) & 128) == 0) {
              packedRemaining++;
            }
          }
        }
        else if (type == WireFixed32) {
          if (length % 4 != 0) {
            throw new MailException (ErrorRead, "Parse packed value length failed.");
          }
          packedRemaining = (int) (length / 4);
        }
        else if (type == TypeFixed64) {
          if (length % 8 != 0) {
            throw new MailException (ErrorRead, "Parse packed value length failed.");
          }
          packedRemaining = (int) (length / 8);
        }
      }
      catch (MailException failure) {
        packedRemaining = -1;
        throw failure;
      }
      finally {
        // The frame ends up in Packed state even when counting fails, so the caller can still
        // close the block with EndReadPacked.
        SetReadState (StatePacked);
      }
      return packedRemaining;
    }
    /// <summary>
    /// All packed values must have been consumed before the block is closed. The parent then
    /// returns to Ready.
    /// </summary>
    public void EndReadPacked()
    {
      if (position != ReadEnd()) {
        throw new MailException (ErrorRead, "EndReadPacked has left bytes");
      }
      PopRead ();
      if (ReadDepth () > 0) {
        SetReadState (StateReady);
      }
    }
    /// <summary>
    /// Returns 0 at the end of the current frame, which is how callers detect that no fields
    /// remain. Otherwise it decodes the next tag and leaves the frame in Field state for the value
    /// call.
    /// </summary>
    public int ReadFieldNumber ()
    {
      CheckReadState (StateReady, "ReadFieldNumber");
      if (ReadDepth () > 0 && ReadEnd () == position) {
        return 0;
      }
      // check remain position
      ReadTag ();
      SetReadState (StateField);
      return fieldNumber;
    }
    // PecVal_bool PecVal_uint64 PecVal_uint32 PecVal_enum PecVal_sint64 PecVal_sint32
    public bool ReadBool ()
    {
      // Inside a packed block only the remaining count changes. A single field must be in Field
      // state and is returned to Ready after its varint is read.
      var state = ReadState ();
      if (state == StatePacked) {
        packedRemaining--;
      }
      else {
        CheckReadState (StateField, "ReadBool");
      }
      var value = ReadVarint ();
      if (state == StateField) {
        SetReadState (StateReady);
      }
      return value != 0;
    }
    // PecVal_bytes
    public byte[] ReadBytes()
    {
      // Copies the length-delimited body through scratch, advances past it, and returns the
      // scratch contents as an array.
      CheckReadState (StateField, "ReadBytes");
      var length = ReadLength ();
      scratch.AssignAll (messageData.CopyRange (position, (int) (position + length)));
            position += (int) length;
      SetReadState (StateReady);
      return scratch.ToArray();
    }
    // PecVal_double
    public string ReadDouble ()
    {
      // Packed reads decrement the remaining count before reading and throw once more values are
      // requested than the block holds.
      var state = ReadState();
      if (state == StatePacked) {
        // decrease ignored varint size
        packedRemaining--;
        if (packedRemaining < 0) {
          throw new MailException (ErrorRead, "Packed value overflow.");
        }
      }
      else {
        CheckReadState (StateField, "ReadDouble");
      }
      // Takes eight bytes from the cursor and converts them with BitConverter. The value is
      // returned as text produced by double.ToString.
      scratch.AssignAll (messageData.CopyRange (position, position + 8));
      position += 8;
      var value = BytesToDouble(scratch.ToArray());
      if (state == StateField) {
        SetReadState (StateReady);
      }
      return value.ToString ();
    }
    // PecVal_float
    public string ReadFloat ()
    {
      var state = ReadState();
      if (state == StatePacked) {
        packedRemaining--;
        if (packedRemaining < 0) {
          throw new MailException (ErrorRead, "Packed value overflow.");
        }
      }
      else {
        CheckReadState (StateField, "ReadFloat");
      }
      // Same as ReadDouble, but with four bytes converted to a float.
      scratch.AssignAll (messageData.CopyRange (position, position + 4));
      position += 4;
      var value = BytesToFloat(scratch.ToArray());
      if (state == StateField) {
        SetReadState (StateReady);
      }
      return value.ToString ();
    }
    // PecVal_string
    public string ReadString()
    {
      // Like ReadBytes, but the body is returned as text through scratch.GetText.
      CheckReadState (StateField, "ReadString");
      var length = ReadLength ();
      scratch.AssignAll (messageData.CopyRange (position, (int) (position + length)));
            position += (int) length;
      SetReadState (StateReady);
      return scratch.GetText ();
    }
    // PecVal_int32
    public int ReadInt32 ()
    {
      var state = ReadState();
      if (state == StatePacked) {
        packedRemaining--;
        if (packedRemaining < 0) {
          throw new MailException (ErrorRead, "Packed value overflow.");
        }
      }
      else {
        CheckReadState (StateField, "ReadInt32");
      }
      // Reads a full 64-bit varint and casts it to int, so a negative int32 written as a 10-byte
      // varint round-trips to its original value.
      var value = ReadVarint ();
      if (state == StateField) {
        SetReadState (StateReady);
      }
      return (int) value;
    }
    // PecVal_int64
    public long ReadInt64 ()
    {
      var state = ReadState();
      if (state == StatePacked) {
        packedRemaining--;
        if (packedRemaining < 0) {
          throw new MailException (ErrorRead, "Packed value overflow.");
        }
      }
      else {
        CheckReadState (StateField, "ReadInt64");
      }
      var value = ReadVarint ();
      if (state == StateField) {
        SetReadState (StateReady);
      }
      return value;
    }
    // PecVal_sint32
    public int ReadSint32 ()
    {
      var state = ReadState();
      if (state == StatePacked) {
        packedRemaining--;
        if (packedRemaining < 0) {
          throw new MailException (ErrorRead, "Packed value overflow.");
        }
      }
      else {
        CheckReadState (StateField, "ReadSint32");
      }
      // Zigzag decoding: raw >> 1 gives the magnitude, and the low bit selects negation through
      // XOR with -1. For example, 3 gives 1 ^ -1 = -2, and 4 gives 2.
      var raw = ReadVarint ();
      int value = (int) ((raw >> 1) ^ -(raw & 1));
      if (state == StateField) {
        SetReadState (StateReady);
      }
      return value;
    }
    // PecVal_sint64
    public long ReadSint64 ()
    {
      var state = ReadState();
      if (state == StatePacked) {
        packedRemaining--;
        if (packedRemaining < 0) {
          throw new MailException (ErrorRead, "Packed value overflow.");
        }
      }
      else {
        CheckReadState (StateField, "ReadSint64");
      }
      var raw = ReadVarint ();
      long value = (raw >> 1) ^ -(raw & 1);
      if (state == StateField) {
        SetReadState (StateReady);
      }
      return value;
    }
    // PecVal_fixed32 PecVal_sfixed32
    public int ReadFixed32 ()
    {
      var state = ReadState();
      if (state == StatePacked) {
        packedRemaining--;
        if (packedRemaining < 0) {
          throw new MailException (ErrorRead, "Packed value overflow.");
        }
      }
      else {
        CheckReadState (StateField, "ReadFixed32");
      }
      // Assembles four bytes little-endian, with the lowest address as the least significant byte.
      // For example, 01 00 00 00 gives 1.
      var value = (messageData.ByteAt (position + 3) & 255) << 24 | (messageData.ByteAt (position + 2) & 255) << 16 | (messageData.ByteAt (position + 1) & 255) << 8 | messageData.ByteAt (position) & 255;
      position += 4;
      if (state == StateField) {
        SetReadState (StateReady);
      }
      return value;
    }
    // PecVal_fixed64 PecVal_sfixed64
    public long ReadFixed64 ()
    {
      var state = ReadState();
      if (state == StatePacked) {
        packedRemaining--;
        if (packedRemaining < 0) {
          throw new MailException (ErrorRead, "Packed value overflow.");
        }
      }
      else {
        CheckReadState (StateField, "ReadFixed64");
      }
      // Eight bytes assembled little-endian, with each byte widened to long before shifting so the
      // high bytes are not lost.
      var value = ((long) (messageData.ByteAt (position + 7) & 255) << 56 | (long) (messageData.ByteAt (position + 6) & 255) << 48 | (long) (messageData.ByteAt (position + 5) & 255) << 40 | (long) (messageData.ByteAt (position + 4) & 255) << 32 | (long) (messageData.ByteAt (position + 3) & 255) << 24 | (long) (messageData.ByteAt (position + 2) & 255) << 16 | (long) (messageData.ByteAt (position + 1) & 255) << 8 | messageData.ByteAt (position) & 255);
      position += 8;
      if (state == StateField) {
        SetReadState (StateReady);
      }
      return value;
    }
    /// <summary>
    /// Skips the pending field's value according to its wire type. A varint advances over bytes
    /// with the continuation bit set plus one final byte, fixed types skip 8 or 4 bytes, and
    /// length-delimited fields skip their declared length. Other wire types throw.
    /// </summary>
    public void SkipField ()
    {
      CheckReadState (StateField, "Skip");
      long length = 0;
      switch (wireType) {
        case TypeVarint:
          for (; (messageData.ByteAt (position) & 128) > 0;) {
            position++;
          }
          position++;
          break;
        case TypeFixed64:
          position += 8;
          break;
        case TypeLength:
          length = ReadLength ();
          position += (int) length;
          break;
        case WireFixed32:
          position += 4;
          break;
        default:
          throw new MailException (ErrorRead, "Unknown wire type '" + wireType + "'.");
      }
      SetReadState (StateReady);
    }
    /// <summary>
    /// At top level this opens the outgoing message, first discarding a received message still in
    /// the buffer. Inside a message it needs a pending field, writes that field's tag as
    /// length-delimited, and opens a child frame whose length prefix is filled in later by
    /// EndWriteMessage.
    /// </summary>
    public void BeginWriteMessage()
    {
      if (WriteDepth () == 0) {
        if (messageReceived) {
          messageReceived = false;
          messageData.Reset();
        }
        PushWrite (0);
        return;
      }
      if (WriteState () == StateField) {
        WriteTag (messageData, TypeLength);
        PushWrite (0);
        return;
      }
      throw new MailException (ErrorWrite, "BeginWriteMessage");
    }
    /// <summary>
    /// Needs the frame in Ready state, so no field number may be left without a value.
    /// </summary>
    public void EndWriteMessage()
    {
      CheckWriteState (StateReady, "EndWriteMessage");
      var start = WriteStart();
      PopWrite ();
      // Closing the outermost frame sends a gRPC frame: a compression flag byte, the body length
      // as 4 big-endian bytes, then the body. A 3-byte body gets the prefix 00 00 00 00 03. The
      // buffer is then cleared for the next message.
      if (WriteDepth () == 0) {
        if (compressData) {
          CompressionNotSupported();
        }
        scratch.Reset();
        scratch.AppendByte((byte) (compressData ? 1 : 0));
        var length = messageData.GetLength();
        scratch.AppendByte ((byte) (length >> 24 & 255));
        scratch.AppendByte ((byte) (length >> 16 & 255));
        scratch.AppendByte ((byte) (length >> 8 & 255));
        scratch.AppendByte ((byte) (length & 255));
        scratch.AppendBuffer (messageData);
        SendData (scratch.GetBuffer (), 0, scratch.GetLength ());
        messageData.Reset();
        return;
      }
      // For a nested message the body length is known only now, so its varint is inserted at the
      // recorded start, between the tag and the body. The parent returns to Ready.
      InsertVarint (start, messageData.GetLength () - start);
      SetWriteState (0);
    }
    /// <summary>
    /// Writes the pending field's tag as length-delimited and enters Packed state. In that state
    /// the numeric Write* calls append bare values with no tags.
    /// </summary>
    public void BeginPackedMessage()
    {
      if (WriteState () == StateField) {
        WriteTag (messageData, TypeLength);
        PushWrite (StatePacked);
        return;
      }
      throw new MailException (ErrorWrite, "BeginPackedMessage");
    }
    public void EndPackedMessage()
    {
      CheckWriteState(StatePacked, "EndPackedMessage");
      var start = WriteStart();
      PopWrite ();
      // The length prefix is inserted in front of the packed values, as for a nested message.
      InsertVarint (start, messageData.GetLength () - start);
      SetWriteState (StateReady);
    }
    /// <summary>
    /// Only records the number and moves to Field state. The tag itself is written by the following
    /// value call, which supplies the wire type.
    /// </summary>
    public void WriteFieldNumber (int number)
    {
      CheckWriteState (StateReady, "WriteFieldNumber");
      fieldNumber = number;
      SetWriteState (StateField);
    }
    public void WriteBool (bool value)
    {
      var number = value ? 1 : 0;
      if (WriteState () == StatePacked) {
        AppendVarint (messageData, number);
      }
      else {
        CheckWriteState (StateField, "WriteBool");
        WriteTag (messageData, TypeVarint);
        AppendVarint (messageData, number);
        SetWriteState (StateReady);
      }
    }
    // PecVal_bytes
    public void WriteBytes(byte[] value)
    {
      // Writes the tag, the byte count as a varint, then the raw bytes.
      CheckWriteState (StateField, "WriteBytes");
      WriteTag (messageData, TypeLength);
      AppendVarint (messageData, value.Length);
      messageData.Append (value);
      SetWriteState (StateReady);
    }
    // PecVal_double
    public void WriteDouble(string value)
    {
      // In Packed state only the 8 value bytes are appended. Otherwise a 64-bit fixed tag precedes
      // them.
      if (WriteState () == StatePacked) {
        AppendDouble (messageData, value);
        return ;
      }
      CheckWriteState (StateField, "WriteDouble");
      WriteTag (messageData, WireFixed64);
      AppendDouble (messageData, value);
      SetWriteState (StateReady);
    }
    // PecVal_float
    public void WriteFloat(string value)
    {
      if (WriteState () == StatePacked) {
        AppendFloat (messageData, value);
        return;
      }
      CheckWriteState (StateField, "WriteFloat");
      WriteTag (messageData, WireFixed32);
      AppendFloat (messageData, value);
      SetWriteState (StateReady);
    }
    // PecVal_int32
    public void WriteInt32 (int value)
    {
      // The int is widened to long before encoding, so negative values take 10 bytes on the wire.
      if (WriteState () == StatePacked) {
        AppendVarint (messageData, value);
        return ;
      }
      CheckWriteState (StateField, "WriteInt32");
      WriteTag (messageData, TypeVarint);
      AppendVarint (messageData, value);
      SetWriteState (StateReady);
    }
    // PecVal_int64
    public void WriteInt64 (long value)
    {
      if (WriteState () == StatePacked) {
         AppendVarint(messageData, value);
        return;
      }
      CheckWriteState (StateField, "WriteInt64");
      WriteTag (messageData, TypeVarint);
      AppendVarint (messageData, value);
      SetWriteState (StateReady);
    }
    // PecVal_sint32
    public void WriteSint32 (int value)
    {
      // Zigzag maps signed values to small unsigned ones: (v >> 31) ^ (v << 1) turns -1 into 1, 1
      // into 2 and -2 into 3, so small negatives stay short.
      if (WriteState () == StatePacked)
      {
        var packedValue = value;
        AppendVarint(messageData, (packedValue >> 31) ^ (packedValue << 1));
        return;
      }
      CheckWriteState (StateField, "WriteSint32");
      WriteTag (messageData, TypeVarint);
      var fieldValue = value;
      AppendVarint (messageData, (fieldValue >> 31) ^ (fieldValue << 1));
      SetWriteState (StateReady);
    }
    // PecVal_sint64
    public void WriteSint64 (long value)
    {
      if (WriteState () == StatePacked)
      {
        var packedValue = value;
        // Same zigzag mapping with a 63-bit shift, covering the full 64-bit range.
        AppendVarint(messageData, (packedValue >> 63) ^ (packedValue << 1));
        return;
      }
      CheckWriteState (StateField, "WriteSint64");
      WriteTag (messageData, TypeVarint);
      var fieldValue = value;
      AppendVarint (messageData, (fieldValue >> 63) ^ (fieldValue << 1));
      SetWriteState (StateReady);
    }
    // PecVal_fixed32 PecVal_sfixed32
    public void WriteFixed32 (int value)
    {
      // Bytes are appended least significant first, matching ReadFixed32. For example, 1 becomes
      // 01 00 00 00.
      if (WriteState () == StatePacked)
      {
        var packedValue = value;
        messageData.AppendByte((byte) (packedValue & 255));
        messageData.AppendByte ((byte) (packedValue >> 8 & 255));
        messageData.AppendByte ((byte) (packedValue >> 16 & 255));
        messageData.AppendByte ((byte) (packedValue >> 24 & 255));
        return ;
      }
      CheckWriteState (StateField, "WriteFixed32");
      WriteTag (messageData, WireFixed32);
      var fieldValue = value;
      messageData.AppendByte((byte) (fieldValue & 255));
      messageData.AppendByte ((byte) (fieldValue >> 8 & 255));
      messageData.AppendByte ((byte) (fieldValue >> 16 & 255));
      messageData.AppendByte ((byte) (fieldValue >> 24 & 255));
      SetWriteState (StateReady);
    }
    // PecVal_fixed64 PecVal_sfixed64
    public void WriteFixed64 (long value)
    {
      if (WriteState () == StatePacked)
      {
        var packedValue = value;
        messageData.AppendByte((byte) (packedValue & 255));
        messageData.AppendByte ((byte) (packedValue >> 8 & 255));
        messageData.AppendByte ((byte) (packedValue >> 16 & 255));
        messageData.AppendByte ((byte) (packedValue >> 24 & 255));
        messageData.AppendByte ((byte) (packedValue >> 32 & 255));
        messageData.AppendByte ((byte) (packedValue >> 40 & 255));
        messageData.AppendByte ((byte) (packedValue >> 48 & 255));
        messageData.AppendByte ((byte) (packedValue >> 56 & 255));
        return ;
      }
      CheckWriteState (StateField, "WriteFixed64");
      WriteTag (messageData, WireFixed64);
      var fieldValue = value;
      messageData.AppendByte((byte) (fieldValue & 255));
      messageData.AppendByte ((byte) (fieldValue >> 8 & 255));
      messageData.AppendByte ((byte) (fieldValue >> 16 & 255));
      messageData.AppendByte ((byte) (fieldValue >> 24 & 255));
      messageData.AppendByte ((byte) (fieldValue >> 32 & 255));
      messageData.AppendByte ((byte) (fieldValue >> 40 & 255));
      messageData.AppendByte ((byte) (fieldValue >> 48 & 255));
      messageData.AppendByte ((byte) (fieldValue >> 56 & 255));
      SetWriteState (StateReady);
    }
    // PecVal_string
    public void WriteString(string value)
    {
      // Strings are length-delimited and are rejected inside a packed block. Otherwise the prefix
      // is the value's UTF-8 byte count from GetUtf8Length, followed by the text.
      if (WriteState () == StatePacked) {
        throw new MailException (ErrorWrite, "Only repeated fields of primitive numeric types can be declared \"packed\". String can not be \"packed\"");
      }
      CheckWriteState (StateField, "WriteString");
      WriteTag (messageData, TypeLength);
      AppendVarint (messageData, GetUtf8Length(value));
      messageData.AppendText (value);
      SetWriteState (StateReady);
    }
    /// <summary>
    /// Tests whether a path resolves. The test flag makes NavigateXPath restore the reader
    /// afterwards, and a failure returns false instead of throwing.
    /// </summary>
    public bool TryEnterXPath(string path)
    {
      try
      {
        return NavigateXPath(path, true);
      }
      catch (Exception)
      {
        return false;
      }
    }
    /// <summary>
    /// Like SetXPath without the same-path shortcut or the null check. Failure returns false and
    /// leaves the reader where it was.
    /// </summary>
    public bool TryNavigateXPath(string path)
    {
      try
      {
        return NavigateXPath(path, false);
      }
      catch (Exception)
      {
        return false;
      }
    }

    /// <summary>
    /// Keeps the gRPC status and message trailers, matched case-insensitively, and passes every
    /// trailer on to the base class.
    /// </summary>
    public override void ProcessTrailer (string name, string value) 
    {
      if (TextUtil.EqualsIgnoreCase (name, "grpc-status")) {
        grpcStatus = value;
      }
      else if (TextUtil.EqualsIgnoreCase (name, "grpc-message")) {
        grpcMessage = value;
      }
      base.ProcessTrailer(name, value);
    }
        /// <summary>
        /// When a start line is present, the gRPC headers are inserted right after its line end.
        /// Otherwise they go in front of the header block. If no line end is found after the first
        /// character, the result is returned unchanged.
        /// </summary>
        public override string FormatHeaderLine(string headers, bool hasStartLine)  {
      var result = base.FormatHeaderLine (headers, hasStartLine);
      if (hasStartLine)
      {
        var lineEnd = result.IndexOf(LineEnd, StringComparison.Ordinal);
        if (lineEnd > 0)
        {
          result = TextUtil.Substring(result, 0, lineEnd + 2) + BuildGrpcHeaders() + TextUtil.SubstringFrom(result, lineEnd + 2);
        }
      }
      else
      {
        result = BuildGrpcHeaders() + result;
      }
      return result;
    }

        /// <summary>
        /// This and the next two methods forward to the event sink only when the owner provided
        /// one.
        /// </summary>
        public override void RelayLog(int level, string message, string logType)
        {
            if (eventSink != null) {
                eventSink.FireLog(level, message, logType);
            }
        }

        /// <summary>
        /// The detail argument is not passed on to the sink.
        /// </summary>
        public override void RelayConnectionStatus(string connectionEvent, int statusCode, string description, string detail)
        {
            if (eventSink != null) {
                eventSink.FireConnectionStatus(connectionEvent, statusCode, description);
            }
        }

        public override void RelayError(int code, string description)
        {
            if (eventSink != null) {
                eventSink.FireError(code, description);
            }
        }

    /// <summary>
    /// After the base class has buffered the frame, this checks for a complete gRPC message: a flag
    /// byte, a 4-byte big-endian length, then the body. Only once the whole body has arrived is it
    /// moved into messageData. Leftover bytes stay in the received data for the next frame, and the
    /// reader is rewound so reads start on the new message.
    /// </summary>
    public override void HandleMessageFrame(int streamId, long length, int flags, byte[] payload) {
      base.HandleMessageFrame(streamId, length, flags, payload);
      if (GetReceivedData ().Length >= 5)
      {
        var compressed = GetReceivedData ()[0] != 0;
        var messageLength = (GetReceivedData ()[1] & 255) << 24 | (GetReceivedData ()[2] & 255) << 16 | (GetReceivedData ()[3] & 255) << 8 | GetReceivedData ()[4] & 255;
        // A length with the top bit of byte 1 set comes out negative as an int and is rejected.
        if (messageLength < 0) {
          throw new MailException (ErrorRead, "Message length invalid.");
        }
        if (GetReceivedData ().Length - 5 >= messageLength) {
          messageData.AssignRange(GetReceivedData(), 5, messageLength);
          SetReceivedData (TextUtil.CopyBytes (GetReceivedData (), 5 + messageLength, GetReceivedLength () - 5 - messageLength));
          if (compressed) {
            ReportError (ErrorUnsupported, "Compressed message is not supported now.");
          }
          messageReceived = true;
          ResetReader ();
          if (eventSink != null) {
            eventSink.FireMessageIn(compressed, messageLength);
          }
        }
      }
    }
    /// <summary>
    /// Adds grpc-timeout in whole seconds with the "S" unit only when a positive timeout is set, so
    /// 30 yields "grpc-timeout: 30S". The te: trailers header is always included.
    /// </summary>
    private string BuildGrpcHeaders () {
      var headers = "";
      if (grpcTimeout > 0)
      {
        headers = headers + "grpc-timeout: " + GetTimeout ().ToString () + "S\r\n";
      }
      headers += "te: trailers\r\n";
      return headers;
    }
    /// <summary>
    /// Combined with ProductName in the constructor to form the user agent "grpc-net/24.0".
    /// </summary>
    public static string ProductVersion = "24.0";
    public static string ProductName = "grpc-net";

  }
}
