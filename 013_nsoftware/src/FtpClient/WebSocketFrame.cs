/*
 * Implements WebSocket message framing, the server-side layer that routes settings, commands and
 * connection events, and a small XML object model with path lookup. WebSocketFrame turns outgoing
 * data into wire bytes. When a maximum frame size is set, it splits the data into a head frame
 * plus continuation children. It also parses incoming bytes with a resumable state machine that
 * keeps its position in status between calls. WebSocketServer stores settings that ny reads and
 * writes, sends commands to the WebSocketConnection found for an id, and forwards callbacks to an
 * optional IServerEvents sink. XmlNode keeps its children in a doubly linked list and resolves
 * path elements one at a time in SelectNode.
 */
using ConfigContext = FtpClient.SettingAccessor;
using StringUtil = FtpClient.ByteArrayHelper;
using ByteBuffer = FtpClient.BodyEncoder;
using CryptoHelper = FtpClient.RandomBytes;
using TextBuilder2 = FtpClient.HeaderBuilder;
using ObjectList2 = FtpClient.DirEntryList2;
using System;
using System.Net.Sockets;
namespace FtpClient {

  /// <summary>
  /// Holds one frame's header fields and payload, plus any frames that belong to the same message
  /// as children in subElements. Outgoing frames are built by the constructor and written by
  /// Serialize. Incoming frames start empty and are filled by repeated Parse calls. A non-final
  /// frame whose opcode is not continuation gathers the frames that follow it as children.
  /// </summary>
  sealed class WebSocketFrame : AttributeBase {
    /// <summary>
    /// A type of 0 selects the older framing, which has no binary header. Every other type value
    /// selects the header layout of RFC 6455.
    /// </summary>
    private const int TYPE_LEGACY = 0;

    private const int OPCODE_CONTINUATION = 0;
    private const int OPCODE_TEXT = 1;
    private const int OPCODE_CLOSE = 8;

    /// <summary>
    /// Parse moves status forward through these values in order. Each step returns early when too
    /// few bytes are present and leaves status where it is, so the next call resumes at the same
    /// step.
    /// </summary>
    private const int STATE_INIT = 0;
    private const int STATE_TYPE = 1;
    private const int STATE_LEN = 2;
    private const int STATE_MASK = 3;
    private const int STATE_PAYLOAD = 4;
    private const int STATE_SUBELEMENT = 5;
    private const int STATE_COMPLETE = 6;

    private int status = STATE_INIT;
    private bool fin = false;
    private bool rsv1 = false;
    private bool rsv2 = false;
    private bool rsv3 = false;
    private int opcode = 0;
    private bool mask = false;
    private long payloadLength = 0;
    private byte[] maskingKey = Constants2.g;
    private byte[] payload = Constants2.g;
    private ObjectList2 subElements = new ObjectList2();
    private int type = 13;

    public WebSocketFrame() { }

    /// <summary>
    /// In legacy mode the whole range is copied into one frame with no splitting. Otherwise a
    /// maxFrameSize of zero or less disables splitting. Example: len 300000 and maxFrameSize 131072
    /// give a head payload of 131072 bytes with fin false, then children of 131072 and 37856 bytes,
    /// and only the last child has fin true.
    /// </summary>
    public WebSocketFrame(int type, int opCode, bool bMask,  byte[] encodedData, int ofs, int len, int maxFrameSize) {
      this.type = type; opcode = opCode;
      if (this.type == TYPE_LEGACY) {
        this.payload = StringUtil.u(encodedData, ofs, len);
      }
      else {
        // For example, len 300000 and maxFrameSize 131072 give a frameLength of 131072. With
        // maxFrameSize -1 the whole length is used.
        int frameLength = maxFrameSize > 0 ? Math.Min(len, maxFrameSize) : len;
        this.payload = StringUtil.u(encodedData, ofs, frameLength);
        payloadLength = frameLength; ofs += frameLength; len -= frameLength;
        this.mask = bMask;
        // Each masked frame, children included, gets its own maskingKey here.
        if (this.mask) {
          this.maskingKey = CryptoHelper.j(4);
        }
        // Children are built with opcode 0 (continuation), so they skip this block and never split
        // further. Only the head frame does the splitting.
        if (this.opcode != OPCODE_CONTINUATION) {
          // fin is true only when the head frame already holds all the data. If it does not, the
          // last child receives the final flag instead.
          this.fin = len <= 0;
          WebSocketFrame xframe = null;
          while (len > 0) {
            frameLength = maxFrameSize > 0 ? Math.Min(len, maxFrameSize) : len;
            xframe = new WebSocketFrame(this.type, 0, this.mask, encodedData, ofs, frameLength, maxFrameSize);
            subElements.Add(xframe);
            ofs += frameLength; len -= frameLength;
          }
          // xframe stays null when no split happened, and the head's fin was then already set to
          // true above.
          if (xframe != null) {
            xframe.fin = true;
          }
        }
      }
    }

    /// <summary>
    /// Lets the same object parse a new frame from STATE_INIT. type is not reset, so the legacy or
    /// standard mode chosen earlier stays in effect.
    /// </summary>
    public void Reset() {
      status = STATE_INIT;
      fin = false;
      rsv1 = false;
      rsv2 = false;
      rsv3 = false;
      opcode = 0;
      mask = false;
      payloadLength = 0;
      maskingKey = Constants2.g;
      payload = Constants2.g;
      subElements.Clear();
    }

    /// <summary>
    /// Empties this frame's payload, then follows the chain of last children down recursively.
    /// Earlier children keep their payloads.
    /// </summary>
    public void ClearLastPayload() {
      payload = Constants2.g;
      if (GetChildCount() > 0) {
        GetChild((GetChildCount()) - 1).ClearLastPayload();
      }
    }

    /// <summary>
    /// Serialize writes fin as the 0x80 bit of the first byte. With children, the flag belongs to
    /// the last child and the head frame is left unchanged.
    /// </summary>
    public void SetLastFinal(bool fin) {
      if (subElements.Count > 0) {
        ((WebSocketFrame)(subElements[subElements.Count - 1])).fin = fin;
      }
      else {
        this.fin = fin;
      }
    }

    /// <summary>
    /// Returns true for a complete frame. While children are still being collected, it returns true
    /// if this frame already has payload bytes, or if the last child recursively reports pending
    /// data. A frame that is still inside its header reports false.
    /// </summary>
    public bool HasPendingData() {
      if (IsComplete()) {
        return true;
      }
      if (status == STATE_SUBELEMENT) {
        if (payload != null && payload.Length > 0) {
          return true;
        }
        else if (GetChildCount() > 0) {
          return GetChild(GetChildCount() - 1).HasPendingData();
        }
      }
      return false;
    }

    public bool IsComplete() {
      return status == STATE_COMPLETE;
    }

    public bool IsRsv1() {
      return rsv1;
    }

    public void SetRsv1(bool rsv1) {
      this.rsv1 = rsv1;
    }

    public int GetOpcode() {
      return opcode;
    }

    public int GetChildCount() {
      return subElements.Count;
    }

    public WebSocketFrame GetChild(int index) {
      return (WebSocketFrame)(subElements[index]);
    }

    public void SetFrameMode(int type) {
      this.type = type;
    }

    /// <summary>
    /// Joins the raw payloads of this frame and all its descendants, depth first and in order,
    /// without any headers. Serialize produces the wire form instead.
    /// </summary>
    public byte[] ToBytes() {
      ByteBuffer thePayload = new ByteBuffer();
      thePayload.K(payload);
      for (int f = 0; f < subElements.Count; f++) {
        thePayload.K(((WebSocketFrame)(subElements[f])).ToBytes());
      }
      return thePayload.V();
    }

    /// <summary>
    /// Unlike ToBytes, this adds only the last child's bytes (with that child's own descendants)
    /// after this frame's payload. Earlier children are skipped.
    /// </summary>
    public byte[] GetPayloadChain() {
      ByteBuffer thePayload = new ByteBuffer();
      thePayload.K(payload);
      if (GetChildCount() > 0) {
        thePayload.K(GetChild(GetChildCount() - 1).ToBytes());
      }
      return thePayload.V();
    }

    /// <summary>
    /// A close frame is always written as the two bytes 0xFF 0x00. Any other frame is written as
    /// 0x00, then the payload, then 0xFF. Children are not included.
    /// </summary>
    private byte[] getLegacyPayload()
    {
      if (opcode == OPCODE_CLOSE)
      {
        return new byte[] { 0xFF, 0 };
      }
      else
      {
        ByteBuffer thePayload = new ByteBuffer();
        thePayload.B(0);
        thePayload.K(payload);
        thePayload.B(0xFF);
        return thePayload.V();
      }
    }

    /// <summary>
    /// Writes only this frame, so each child must be serialized separately. Example: an unmasked
    /// final text frame of 5 bytes begins with 0x81 0x05. In legacy mode the header fields are
    /// ignored.
    /// </summary>
    public byte[] Serialize() {
      if (type == TYPE_LEGACY) {
        return getLegacyPayload();
      }
      else {
        ByteBuffer thePayload = new ByteBuffer();
        byte value = 0;
        if (fin) value |= 0x80;
        if (rsv1) value |= 0x40;
        if (rsv2) value |= 0x20;
        if (rsv3) value |= 0x10;
        // Only the low four bits of opcode fit in the first byte.
        value |= (byte)(opcode & 0x0F);
        thePayload.B(value);

        value = 0;
        byte[] a1 = null;
        if (mask) value |= 0x80;
        // Lengths up to 125 fit in the 7-bit field. Lengths from 126 to 65535 use the marker 126
        // plus 2 extra bytes, and larger lengths use 127 plus 8 bytes. Example: 300 is written as
        // 0x7E, then 0x01 0x2C.
        if (payloadLength > (65535)) {
          value |= 0x7F;
          a1 = new byte[8];
          WriteBigEndian(payloadLength, a1, 0, 8);
        }
        else
        if (payloadLength >= 126) {
          value |= 0x7E;
          a1 = new byte[2];
          WriteBigEndian(payloadLength, a1, 0, 2);
        }
        else {
          value |= (byte)(payloadLength & 0x7F);
        }
        thePayload.B(value);

        if (a1 != null) {
          thePayload.K(a1);
        }
        // The key goes before the payload. The XOR changes the stored payload in place, so after
        // this call the frame holds masked bytes, and a second call would XOR them back.
        if (mask) {
          thePayload.K(maskingKey);
          for (int j = 0; j < payload.Length; j++) {
            payload[j] = (byte)(payload[j] ^ maskingKey[j % 4]);
          }
        }
        thePayload.K(payload);
        return thePayload.V();
      }
    }

    /// <summary>
    /// Resumable reader for the older framing. A leading 0x00 starts a text frame whose payload
    /// ends at 0xFF. A leading 0xFF starts a frame with a base-128 length, or a close frame when
    /// the length byte is 0. Any other first byte throws 4003.
    /// </summary>
    private int legacyRead(byte[] encodedData, int offset)
    {
      byte value;
      if (status == STATE_INIT)
      {
        if (encodedData.Length - offset < 1) return offset;
        value = encodedData[offset++];
        // Bit 7 clear means the byte is 0x00, which leads to STATE_PAYLOAD. A set bit means it
        // must be 0xFF, which leads to STATE_LEN.
        fin = !getBit(value, 7);
        if (fin && value != 0 || !fin && value != 0xFF)
        {
          throw new ProtocolException(4003, "Invalid data packet.");
        }
        opcode = OPCODE_TEXT;
        mask = false;
        status = fin ? STATE_PAYLOAD : STATE_LEN;
      }
      if (status == STATE_LEN)
      {
        if (encodedData.Length - offset < 1) return offset;
        value = encodedData[offset++];
        payloadLength = 0;
        // 0xFF 0x00 is the close frame, which has no payload.
        if (value == 0)
        {
          opcode = OPCODE_CLOSE;
          status = STATE_COMPLETE;
          return offset;
        }
        // Each byte adds seven bits, and a set high bit means another byte follows. Example: 0x81
        // 0x05 gives 1*128+5 = 133.
        if (value != 0)
        {
          int i = offset;
          do
          {
            payloadLength = payloadLength * 128 + (value & 0x7F);
            if (payloadLength > int.MaxValue)
            {
              throw new ProtocolException(4003, "Invalid data packet.");
            }
            if (!getBit(value, 7))
            {
              break;
            }
            if (i < encodedData.Length)
            {
              value = encodedData[i++];
            }
            else
            {
              // Returning the index of the first length byte means that byte is not consumed.
              // status stays STATE_LEN and payloadLength is reset to 0, so the next call reads the
              // whole length again from there.
              return offset - 1;
            }
          } while (true);
          offset = i;
        }
        status = STATE_PAYLOAD;
      }
      if (status == STATE_PAYLOAD)
      {
        if (payloadLength > 0)
        {
          // A length-prefixed payload is taken only when all of it has arrived. Until then the
          // offset is returned unchanged.
          if (encodedData.Length - offset < payloadLength) return offset;
          payload = StringUtil.u(encodedData, offset, (int)payloadLength);
          offset += (int)payloadLength;
          status = STATE_COMPLETE;
        }
        else
        {
          // Starts from the payload collected by earlier calls, so a delimited payload split
          // across buffers is appended to rather than replaced.
          ByteBuffer thePayload = new ByteBuffer();
          thePayload.K(payload);
          while ((offset < encodedData.Length) && (status == STATE_PAYLOAD)) {
            if ((encodedData[offset] & 0xFF) == 0xFF) {
              status = STATE_COMPLETE;
            }
            else {
              thePayload.B(encodedData[offset]);
            }
            offset++;
          }
          payload = thePayload.V();
          // payloadLength stays 0 until the closing 0xFF is seen. It then becomes the total number
          // of bytes collected.
          payloadLength = status == STATE_COMPLETE ? thePayload.T() : 0;
        }
      }
      return offset;
    }

    /// <summary>
    /// Returns the offset just past the bytes consumed, or the offset where parsing stopped because
    /// data ran short. The caller should call again from the returned offset once more bytes
    /// arrive. Null or empty input returns 0 and changes nothing.
    /// </summary>
    public int Parse(byte[] encodedData, int offset) {
      //Note: the return value represents the last byte processed from the input, NOT the length
      if ((encodedData == null) || (encodedData.Length == 0)) return 0;

      if (type == TYPE_LEGACY) {
        return legacyRead(encodedData, offset);
      }

      byte value;

      if (status == STATE_INIT) {
        if (encodedData.Length - offset < 1) return offset;
        value = encodedData[offset++];
        // Bit 7 holds fin, bits 6 to 4 hold the reserved flags, and the low four bits hold the
        // opcode. Example: 0x81 means a final text frame.
        fin = getBit(value, 7);
        rsv1 = getBit(value, 6);
        rsv2 = getBit(value, 5);
        rsv3 = getBit(value, 4);
        opcode = value & 0xF;
        status = STATE_TYPE;
      }

      if (status == STATE_TYPE) {
        if (encodedData.Length - offset < 1) return offset;
        value = encodedData[offset++];
        // Bit 7 of the second byte is the mask flag. The low seven bits are either the length
        // itself or the marker 126 or 127.
        mask = getBit(value, 7);
        payloadLength = value & 0x7F;
        status = STATE_LEN;
      }

      if (status == STATE_LEN) {
        if (payloadLength >= 126) {
          // The marker 126 is followed by a 2-byte length and 127 by an 8-byte length. If those
          // bytes are missing, payloadLength still holds the marker, so the next call retries this
          // step.
          int lenlength = (payloadLength >= 127) ? 8 : 2;
          if (encodedData.Length - offset < lenlength) return offset;
          payloadLength = ReadBigEndian(encodedData, offset, lenlength);
          // The payload is copied into one array with an int length, so values outside 0 to
          // int.MaxValue are rejected with 4003.
          if (payloadLength < 0 || payloadLength > int.MaxValue) {
            throw new ProtocolException(4003, "Invalid data packet.");
          }
          offset += lenlength;
        }
        if (mask) {
          status = STATE_MASK;
        }
        else {
          status = STATE_PAYLOAD;
        }
      }

      if (status == STATE_MASK) {
        if (encodedData.Length - offset < 4) return offset;
        maskingKey = StringUtil.u(encodedData, offset, 4);
        offset += 4;
        status = STATE_PAYLOAD;
      }

      if (status == STATE_PAYLOAD) {
        // Waits until the whole payload is in the buffer. No partial payload is kept in the
        // standard framing.
        if (encodedData.Length - offset < payloadLength) return offset;
        payload = StringUtil.u(encodedData, offset, (int)payloadLength);
        offset += (int)payloadLength;
        if (mask) {
          // Byte i is XORed with key byte i % 4. For example, byte 5 uses maskingKey[1].
          for (int i = 0; i < payload.Length; i++) {
            payload[i] = (byte)(payload[i] ^ maskingKey[i % 4]);
          }
        }
        // A continuation frame completes by itself even when it is not final, and its parent
        // decides whether the message is done. A non-final frame with any other opcode moves on to
        // collect children.
        if (fin || opcode == OPCODE_CONTINUATION)
        { //Final frame or Wait for subsequent frame
          status = STATE_COMPLETE;
        }
        else {
          status = STATE_SUBELEMENT;
        }
      }

      if (status == STATE_SUBELEMENT) {
        WebSocketFrame xFrame = null;
        // The last child is reused while it is still incomplete, so a child split across buffers
        // keeps its state. A new child is added once the last one has completed.
        if (subElements.Count <= 0) {
          xFrame = new WebSocketFrame();
          subElements.Add(xFrame);
        }
        else {
          xFrame = (WebSocketFrame)(subElements[subElements.Count - 1]);
          if (xFrame.IsComplete()) {
            xFrame = new WebSocketFrame();
            subElements.Add(xFrame);
          }
        }
        offset = xFrame.Parse(encodedData, offset);

        // The parent completes only when a child completes with fin set. After a non-final child
        // completes, the method returns even if bytes remain, so the caller must keep calling
        // Parse while data is left.
        if (xFrame.IsComplete() && xFrame.fin) {
          status = STATE_COMPLETE;
        } else {
          return offset;
        }
      }
      return offset;
    }

    /// <summary>
    /// Returns a readable name for a close status code. Codes not listed return an empty string.
    /// </summary>
    public static string GetStatusDescription(int statusCode) {
      switch (statusCode) {
        case 1000: return "Normal Closure";
        case 1001: return "Going Away";
        case 1002: return "Protocol Error";
        case 1003: return "Unsupported Data";
        case 1005: return "No Status Received";
        case 1006: return "Abnormal Closure";
        case 1007: return "Invalid Frame Payload Data";
        case 1008: return "Policy Violation";
        case 1009: return "Message Too Big";
        case 1010: return "Mandatory Extension Missing";
        case 1011: return "Internal Server Error";
        case 1015: return "TLS Handshake Error";
        default: return "";
      }
    }

    /// <summary>
    /// The payload is a 2-byte close code followed by the bytes of reason. maxFrameSize -1 keeps
    /// the close frame from ever being split. In legacy mode Serialize ignores this payload and
    /// writes 0xFF 0x00.
    /// </summary>
    public static WebSocketFrame CreateCloseFrame(int type, int closeCode, string reason, bool mask) {
      ByteBuffer fPayload = new ByteBuffer();
      byte[] a1 = new byte[2];
      WriteBigEndian(closeCode, a1, 0, a1.Length);
      fPayload.K(a1);
      fPayload.K(StringUtil.Pu(reason));
      return new WebSocketFrame(type, OPCODE_CLOSE, mask, fPayload.V(), 0, fPayload.T(), -1);
    }

    public static void WriteBigEndian(long lg, byte[] index, int offset, int length) {
      StringUtil.i(lg, index, offset, length);
    }

    public static long ReadBigEndian(byte[] b, int offset, int length) {
      return StringUtil.DK(b, offset, length);
    }

    /// <summary>
    /// Bit 0 is the least significant bit. For example, getBit(0x80, 7) is true.
    /// </summary>
    private static bool getBit(byte b, int o) {
      return (b & (1 << o)) != 0;
    }

    public static bool VerifyHash(byte[] clientKey, int offset, int len) {
      byte[] digest = StringUtil.Pu(StringUtil.DW(clientKey, offset, len));
      return ByteBuffer.P(clientKey, offset, digest, 0, len);
    }
  }

  sealed partial class WebSocketServer : ServerBase {
    /// <summary>
    /// Set through the DisconnectStatusCode and DisconnectStatusDescription settings. DoDisconnect
    /// uses these values once and then resets them to -1 and "".
    /// </summary>
    private int disconnectStatusCode = -1;
    private string disconnectStatusDescription = "";
    private int maxFrameSize = 131072;
    private bool bufferMessage = false;
    private bool waitForCloseResponse = true;
    private bool enablePermessageDeflate = true;
    /// <summary>
    /// LogAt drops any message whose level is above this value. The default of 1 lets LogInfo
    /// messages through.
    /// </summary>
    private int logLevel = 1;

    private IServerEvents events = null;

    /// <summary>
    /// Callbacks are forwarded only when o implements IServerEvents. Otherwise every Raise and On
    /// method does nothing.
    /// </summary>
    public WebSocketServer(object o, object o1) : base(o, o1) {
      if (o is IServerEvents) {
        events = (IServerEvents)o;
      }
      SetServerTimeout(60);
      SetBlockingMode(false);

      ResetLogLevel();

    }

    /// <summary>
    /// Re-derives the blocking mode after the base class has processed cfg, replacing the value the
    /// constructor set.
    /// </summary>
    public override void EU(string cfg) {
      base.EU(cfg);

      SetBlockingMode((StringUtil.Sx(((ClientBase)this).h(), "GardeLia")));
    }

    public void LogInfo(string s, string value) {
      LogAt(s, 1, value, "Info");
    }

    /// <summary>
    /// Example: with logLevel 1, a message at level 2 is dropped and one at level 1 is passed to
    /// RaiseLog.
    /// </summary>
    public void LogAt(string s, int o, string val, string type) {
      if (o > logLevel) { return; }
      RaiseLog(s, o, val, type);
    }

    /// <summary>
    /// The two modes map to the values 1 and 3 passed to Xa.
    /// </summary>
    public void SetBlockingMode(bool val) {
      Xa(val ? 1 : 3);
    }

    public int GetMaxFrameSize()
    {
      return maxFrameSize;
    }
    public bool GetBufferMessage()
    {
      return bufferMessage;
    }
    public bool GetWaitForCloseResponse()
    {
      return waitForCloseResponse;
    }

    public bool GetEnablePermessageDeflate()
    {
      return enablePermessageDeflate;
    }
    /// <summary>
    /// These overrides expose logLevel. The LogLevel branch of ny reads and writes it through them.
    /// </summary>
    public override int sE() {
      return logLevel;
    }

    public override void nR(int val) {
      logLevel = val;
    }

    public override void DoSendText(object o, string value) {
      this.findXConnection(o).EU(value);
    }

    public void SetConnectionOption(object o, bool value) {
      this.findXConnection(o).Ef(value);
    }

    public override void DoSendFile(object o, string value) {
      this.findXConnection(o).kD(value);
    }

    /// <summary>
    /// The finally block clears the stored status code and description even if the close call
    /// throws, so they never carry over to a later disconnect.
    /// </summary>
    public override void DoDisconnect(object o) {
      try {
        this.findXConnection(o).q(disconnectStatusCode, disconnectStatusDescription, true);
      }
      finally {
        disconnectStatusCode = -1;
        disconnectStatusDescription = "";
      }
    }

    /// <summary>
    /// An id with no matching connection is ignored here.
    /// </summary>
    public void CloseConnection(object o)
    {
      WebSocketConnection x = findXConnection(o);
      if (x != null)
      {
        x.Ta();
      }
    }

    /// <summary>
    /// Creates one WebSocketConnection for each accepted socket and passes x to it before returning
    /// it.
    /// </summary>
    protected internal override ConnectionBase bQ(Socket sock, string host) {
      WebSocketConnection t = new WebSocketConnection(this, sock, mpn, host);
      t.bN(x);
      return t;
    }

    /// <summary>
    /// Handles settings by name. When cfg.T() holds, the branch returns the current value as a
    /// string. Otherwise it stores the value taken from cfg and the method returns "". Names not
    /// listed here go to base.ny.
    /// </summary>
    protected internal override string ny(ConfigContext cfg) {
      if (cfg.i("DisconnectStatusCode")) {
        if (cfg.T()) {
          return "" + disconnectStatusCode;
        }
        else {
          disconnectStatusCode = cfg.C();
        }
      }
      else if (cfg.i("DisconnectStatusDescription")) {
        if (cfg.T()) {
          return "" + disconnectStatusDescription;
        }
        else {
          disconnectStatusDescription = cfg.A();
        }
      }
      else if (cfg.i("MaxFrameSize")) {
        if (cfg.T()) {
          return "" + maxFrameSize;
        }
        else {
          maxFrameSize = cfg.C();
        }
      }
      else if (cfg.i("BufferMessage")) {
        if (cfg.T()) {
          return "" + bufferMessage;
        }
        else {
          bufferMessage = cfg.j();
        }
      }
      else if (cfg.i("WaitForCloseResponse")) {
        if (cfg.T()) {
          return "" + waitForCloseResponse;
        }
        else {
          waitForCloseResponse = cfg.j();
        }
      }
      else if (cfg.i("EnablePermessageDeflate")) {
        if (cfg.T()) {
          return "" + enablePermessageDeflate;
        }
        else {
          enablePermessageDeflate = cfg.j();
        }
      }
      else
        if (cfg.i("LogLevel")) {
          if (cfg.T()) {
            return "" + sE();
          }
          else {
            nR(cfg.C());
          }
        }
        else if (cfg.i("MessageLength")) {
          // MessageLength and MaxLineLength apply to a single connection, identified by cfg.F(),
          // with null treated as "". If no connection is found, nothing is read or stored and ""
          // is returned.
          string con = cfg.F();
          WebSocketConnection xcon = this.findXConnection(con ?? "");
          if (xcon != null) {
            if (cfg.T()) {
              return "" + xcon.q();
            }
            else {
              xcon.El(cfg.C());
            }
          }
        }
        else if (cfg.i("MaxLineLength")) {
          string con = cfg.F();
          WebSocketConnection xcon = this.findXConnection(con ?? "");
          if (xcon != null) {
            if (cfg.T()) {
              return "" + xcon.e();
            }
            else {
              xcon.EZ(cfg.C());
            }
          }
        }
        else {
          return base.ny(cfg);
        }
      return "";
    }

    /// <summary>
    /// Starts a newly accepted connection. After logging the start, it calls o.i(true, false) while
    /// holding the lock object returned by o.u(), so the call does not overlap other code that
    /// locks the same object.
    /// </summary>
    protected internal override void mR(object obj) {
      WebSocketConnection o = ((WebSocketConnection)obj);
      o.M();
      object lk = o.u();
      LogInfo(((IPeerInfo)o).F(), "WebSocket Connection Started");
      lock (lk) {
        o.i(true, false);
      }
    }
    private WebSocketConnection findXConnection(object o) {
      return (WebSocketConnection)(object)aF(o);
    }

    private void ResetLogLevel() {
      logLevel = 1;
    }

    /////// Callbacks

    public void RaiseOpenRequest(string connectionId, string path, string extensions, string origin, string[] protocols, string host, string localIP, int[] statusCode, string[] statusDescription) {
      if (events != null) {
        events.FireWebSocketOpenRequest(connectionId, path, extensions, origin, protocols, host, localIP, statusCode, statusDescription);
      }
    }

    /// <summary>
    /// Records the id in D before logging and raising the Connected event.
    /// </summary>
    public void OnConnected(string connectionId) {
      D.Add(connectionId);
      LogInfo(connectionId, "WebSocket Connection Complete");
      if (events != null) {
        events.FireConnected(connectionId);
      }
    }

    public void OnDataIn(string connectionId, int type, byte[] data, bool rsv1, bool fin) {
      if (events != null) {
        events.FireDataIn(connectionId, type, data, rsv1, fin);
      }
    }

    public void OnPing(string connectionId, byte[] data, bool isControl) {
      if (events != null) {
        events.FirePing(connectionId, data, isControl);
      }
    }

    /// <summary>
    /// The id is removed from D and las only when las contains it. The log entry and the
    /// Disconnected event are issued in every case.
    /// </summary>
    public void OnDisconnected(string connectionId, int statusCode, string description) {
      if (las.ContainsKey(connectionId)) {
        if (D.Contains(connectionId)) {
          D.M(connectionId);
        }
        las.Remove(connectionId);
      }
      LogInfo(connectionId, "WebSocket Connection Closed");
      if (events != null) {
        events.FireDisconnected(connectionId, statusCode, description);
      }
    }

    protected internal override void Qv(string host, int port, bool[] accept) {
      if (events != null) {
        events.FireConnectionRequest(host, port, accept);
      }
    }

    public override void my(string host) {
      if (events != null) {
        events.FireReadyToSend(host);
      }
    }

    protected internal override void Qc(string host, int errorCode, string description) {
      if (events != null) {
        events.FireError(host, errorCode, description);
      }
    }

    public void RaiseLog(string connection, int loglevel, string message, string logType) {
      if (events != null) {
        events.FireLog(connection, loglevel, message, logType);
      }
    }
  }

  sealed class XmlAttribute : AttributeBase {
    internal string Name;
    internal string Scope;
    internal string Prefix;
    internal string Value;

    public XmlAttribute(string name, string scope, string prefix, string value) {
      this.Name = name;
      this.Scope = scope;
      this.Prefix = prefix;
      this.Value = value;
    }

    public XmlAttribute() {
      this.Name = "";
      this.Scope = "";
      this.Prefix = "";
      this.Value = "";
    }

    public string GetName() {
      return this.Name;
    }

    public string GetScope() {
      return this.Scope;
    }

    public void SetScope(string scope) {
      this.Scope = scope;
    }

    public string GetPrefix() {
      return this.Prefix;
    }

    public string GetValue() {
      return this.Value;
    }

    /// <summary>
    /// A name with a colon after its first character must equal Prefix:Name. Any other name is
    /// compared with Name alone. Example: "x:id" matches prefix x and name id, while "id" matches
    /// regardless of prefix.
    /// </summary>
    public bool MatchesName(string s) {
      if (s.IndexOf((":"), StringComparison.Ordinal) > 0) {
        return s.Equals((this.Prefix + ":" + this.Name));
      }
      else {
        return s.Equals(this.Name);
      }
    }

    /// <summary>
    /// A string is matched by name. Another attribute is equal when Scope and Name match, and
    /// Prefix and Value are ignored.
    /// </summary>
    public override bool Equals(object o) {
      if (o is string) {
        return MatchesName((string)o);
      }
      else if (o is XmlAttribute) {
        XmlAttribute a = (XmlAttribute)o;
        return (this.Scope.Equals(a.Scope) && this.Name.Equals(a.Name));
      }
      else {
        return base.Equals(o);
      }
    }

    public override int GetHashCode() {
      return base.GetHashCode();
    }

    public override string ToString() {
      TextBuilder2 s = new TextBuilder2();
      if (this.Prefix.Length > 0) {
        s.vI((this.Prefix + ":"));
      }
      // Uses single quotes when the value contains a double quote. Example: a value of say "hi" is
      // written as name='say "hi"'.
      char quote = this.Value.IndexOf("\"", StringComparison.Ordinal) >= 0 ? (char)0x27 : (char)0x22;
      s.vI((this.Name + "=" + quote + this.Value + quote));
      return s.o();
    }

    public override object Clone() {
      return MemberwiseClone();
    }
  }

  /// <summary>
  /// Children form a doubly linked list from firstChild to lastChild, and length counts them.
  /// ChildList is a cached array view that GetChildren rebuilds after each insertion clears it.
  /// </summary>
  sealed class XmlNode : AttributeBase {
    private XmlNode parent;
    private XmlNode previous;
    private XmlNode next;
    private XmlNode firstChild;
    private XmlNode lastChild;
    internal ObjectList2 Namespaces;
    internal ObjectList2 Attributes;
    internal ObjectList2 ChildList;
    internal string Text;
    internal int StartPosition;
    internal int LineNumber;
    internal int EndPosition;
    internal int Index;
    private int length;
    private bool top;
    private NodeInfo qname;

    public XmlNode() {
      this.Namespaces = new ObjectList2();
      this.Attributes = new ObjectList2();
      this.qname = new NodeInfo();
      this.top = true;
      this.Text = "";
    }

    public XmlNode(XmlNode parent, string name, string prefix, string uri, string value, ObjectList2 attrs, ObjectList2 namespaces, int inLineNumber, int inColNumber) {
      this.parent = parent;
      this.qname = new NodeInfo(uri, value, name, prefix);
      this.top = true;
      this.Attributes = attrs;
      this.Namespaces = namespaces;
      // StartPosition receives the line number and EndPosition the column number.
      this.StartPosition = inLineNumber;
      this.EndPosition = inColNumber;
      this.Text = "";
    }

    internal XmlNode(XmlNode parent, NodeInfo qname, ObjectList2 attrs, ObjectList2 namespaces, int inLineNumber, int inColNumber) {
      this.parent = parent;
      this.qname = qname;
      this.top = false;
      this.Attributes = attrs;
      this.Namespaces = namespaces;
      this.StartPosition = inLineNumber;
      this.EndPosition = inColNumber;
      this.Text = "";
    }

    public string GetName() {
      return this.qname.U;
    }

    public string GetLocalName() {
      return this.qname.i;
    }

    public string GetValue() {
      return this.qname.H;
    }

    public string GetUri() {
      return this.qname.b;
    }

    /// <summary>
    /// Builds the path from the root down. Example: a node c under b under root a gives "/a/b/c".
    /// </summary>
    public string GetPath() {
      string s = "";
      if (this.parent != null) {
        s = this.parent.GetPath();
      }
      return s + "/" + this.GetName();
    }

    public XmlNode GetParent() {
      return this.parent;
    }

    public int GetChildCount() {
      return this.length;
    }

    /// <summary>
    /// The list is built only when ChildList is null. Both insertion helpers reset it to null, so
    /// the next call reflects new children.
    /// </summary>
    public ObjectList2 GetChildren() {
      if (ChildList == null) {
        ChildList = new ObjectList2(this.length);
        for (XmlNode x = this.firstChild; x != null; x = x.next) {
          ChildList.Add(x);
        }
      }
      return ChildList;
    }

    /// <summary>
    /// Looks for a namespace on this node whose prefix or uri equals the argument, and returns that
    /// entry's uri. If none matches, it searches the parents in turn, and returns "" after the
    /// root.
    /// </summary>
    public string GetPrefixFor(string uri) {
      for (int i = 0; i < Namespaces.Count; i++) {
        XmlNamespace a = (XmlNamespace)(Namespaces[i]);
        if (a.GetPrefix().Equals(uri) || a.GetUri().Equals(uri)) {
          return a.GetUri();
        }
      }
      return this.parent != null ? this.parent.GetPrefixFor(uri) : "";
    }

    public XmlNode SelectNode(ElementReader pathElements, bool create) {
      XmlNode node = null;
      string pathElement = pathElements.A();
      if (pathElement.Equals(".")) {
        node = this;
      }
      else if (pathElement.Equals("..")) {
        node = this.parent;
      }
      else {
        int idx = 0;
        int idx1 = 0;
        string nodeFilter = "";
        if ((idx = pathElement.IndexOf("[", StringComparison.Ordinal)) > -1) {
          idx1 = pathElement.IndexOf((char)0x5D, idx);
          nodeFilter = StringUtil.Dx(pathElement, idx + 1, idx1).Trim();
          pathElement = StringUtil.Dx(pathElement, 0, idx).Trim(); //This is the node name or node pattern
        }
        // A prefix is replaced by its namespace uri, ending in a slash, before the local name.
        // Example: ns:item with ns mapped to urn:x becomes urn:x/item. An unknown prefix gives
        // null.
        if ((idx = pathElement.IndexOf(":", StringComparison.Ordinal)) != -1) {
          string ns = GetPrefixFor(StringUtil.Dx(pathElement, 0, idx).Trim());
          if (ns.Length == 0) {
            return null;
          }
          if (!ns.EndsWith("/", StringComparison.Ordinal)) {
            ns += (char)0x2F;
          }
          pathElement = ns + StringUtil.SJ(pathElement, (idx + 1)).Trim();
        }
        if (create && pathElement.Length > 0 && !this.MatchesNodeName(pathElement)) {
          //Reject invalid creates where node name isn't a wildcard or pattern or equal to this node. !create means a search, and should skip validation
          return null;
        }
        // Without children and outside create mode, the predicate is skipped and the plain search
        // below finds nothing.
        if (nodeFilter.Length > 0 && (this.firstChild != null || create)) {
          if (isValPosition(nodeFilter)) {
            idx = toIndex(nodeFilter);
            if (this.firstChild == null && create) {
              //Ensure that there's an element to create
              if (idx != 1) {
                return null;
              }
            }
            else if (idx < 1 || idx > this.length) {
              return null; //invalid index
            }
            else {
              if (!create) {
                if (pathElement.Length == 0) {
                  node = (XmlNode)GetChildren()[idx - 1];
                }
                else {
                  // Counts only children whose names match. Example: item[2] stops at the second
                  // item child. If there are fewer matches, node ends as null.
                  node = this.firstChild;
                  while (node != null) {
                    if (node.MatchesNodeName(pathElement)) {
                      idx--;
                    }
                    if (idx == 0) {
                      break;
                    }
                    node = node.next;
                  }
                }
              } else {
                if (idx != 1) return null;
              }
            }
          }
          else if (nodeFilter.StartsWith("@", StringComparison.Ordinal)) {
            //This is an attribute inquiry of the form [@name=value]
            string attrName = "";
            string attrValue = "";
            if ((idx = nodeFilter.IndexOf("=", 1, StringComparison.Ordinal)) > 1) {
              attrName = StringUtil.Dx(nodeFilter, 1, idx).Trim();
              idx++; //Skip the "=" char
              idx1 = nodeFilter.Length - 1;
              // The quote character is the one at the end of the filter. Leading repeats are
              // skipped from idx and trailing repeats from idx1. Example: @id='7' gives name id
              // and value 7.
              char c = nodeFilter[idx1];
              if (c == 0x22 || c == 0x27) { //Opening quote char located at index [idx]
                while (nodeFilter[idx] == c) { idx++; }
              }
              c = nodeFilter[idx1];
              if (c == 0x22 || c == 0x27) { //Closing quote char located at index [idx1]
                while (nodeFilter[idx1] == c) { idx1--; }
              }
              attrValue = StringUtil.Dx(nodeFilter, idx, idx1 + 1).Trim();
            }
            else {
              // Without an "=", attrValue stays "", so only attributes whose value equals ""
              // match.
              attrName = StringUtil.SJ(nodeFilter, 1).Trim();
            }
            if (!create) {
              node = this.firstChild;
              while (node != null) {
                if (node.MatchesNodeName(pathElement) && node.HasAttribute(attrName, attrValue)) {
                  break;
                }
                node = node.next;
              }
            }
            else {
              //When creating/using nodes from existing nodes, they need to exist before going deeper in a path
              if (!this.HasAttribute(attrName, attrValue)) {
                return null;
              }
            }
          }
          else if (nodeFilter.StartsWith("last()", StringComparison.Ordinal)) {
            //We just want the last node matching pathElement. If last()-n, we want the node preceding the last
            int nodeOffset = 0;
            // Example: last()-1 sets nodeOffset to 1, which skips the last matching child and
            // returns the matching child before it. A bare "last()-" yields an offset of 0 and
            // acts like last(). A non-digit offset gives null.
            if ((idx = nodeFilter.IndexOf("-", StringComparison.Ordinal)) > -1) {
              string val = StringUtil.SJ(nodeFilter, (idx + 1)).Trim();
              if (isValPosition(val)) {
                nodeOffset = toIndex(val);
              }
              else {
                return null;
              }
            }
            node = this.lastChild;
            while (node != null) {
              if (node.MatchesNodeName(pathElement)) {
                if (nodeOffset == 0) {
                  break;
                }
                nodeOffset--;
              }
              node = node.previous;
            }
          }
          else {
            //unsupported expression - custom functions or conditionals
            return null;
          }
          //At this point we're done with this element path's predicate
        }
        else if (!create) {
          // With no predicate, this returns the first child whose name matches. Children are
          // searched only one level down.
          node = this.firstChild;
          while (node != null) {
            if (node.MatchesNodeName(pathElement)) {
              break;
            }
            node = node.next;
          }
        }
      }
      if (create) {
        node = this;
      }
      if (pathElements.X() && node != null) {
        return node.SelectNode(pathElements, false);
      }
      else {
        return node;
      }
    }

    /// <summary>
    /// An empty name or "*" matches any node. All other names are checked by qname.e.
    /// </summary>
    public bool MatchesNodeName(string s) {
      if (s.Length == 0 || s.Equals("*")) {
        return true;
      }
      return qname.e(s);
    }

    /// <summary>
    /// An empty string passes this check, and toIndex then returns 0.
    /// </summary>
    private static bool isValPosition(string v) {
      //return true for a value which contains 0-9 only
      for (int i = 0; i < v.Length; i++) {
        if (!Char.IsDigit(v[i])) {
          return false;
        }
      }
      return true;
    }

    /// <summary>
    /// Accumulates decimal digits from left to right. For example, "12" gives 1*10+2 = 12.
    /// </summary>
    private static int toIndex(string v) {
      int idx = 0;
      for (int i = 0; i < v.Length; i++) {
        idx = (idx * 10 + (v[i] - 0x30));
      }
      return idx;
    }

    /// <summary>
    /// The name is split at its first colon. A non-empty prefix must equal the attribute's prefix,
    /// and the value must match exactly. Example: ("x:id", "7") requires prefix x, name id and
    /// value 7.
    /// </summary>
    public bool HasAttribute(string name, string value) {
      string prefix = "";
      int index = name.IndexOf(":", StringComparison.Ordinal);
      if (index >= 0) {
        prefix = StringUtil.Dx(name, 0, index);
        name = StringUtil.SJ(name, index + 1);
      }
      for (int i = 0; i < Attributes.Count; i++) {
        XmlAttribute a;
        a = (XmlAttribute)(Attributes[i]);
        if (prefix.Length > 0 && !a.GetPrefix().Equals(prefix)) continue;
        if (a.GetName().Equals(name)) {
          if (a.GetValue().Equals(value)) {
            return true;
          }
        }
      }
      return false;
    }

    /// <summary>
    /// Inserts after lastChild. When the list is empty, after is null, so the front insert makes
    /// def both the first and the last child.
    /// </summary>
    public void AppendChild(XmlNode def) {
      def.parent = this;
      addNodeToList(lastChild, def);
    }

    private void addNodeToList(XmlNode after, XmlNode def) {
      length++;
      // AppendChild passes lastChild here, so following is null and def becomes the new last
      // child.
      if (firstChild != null && lastChild != null && after != null) {
        //Adding after an existing node in the list
        XmlNode following = after.next;
        after.next = def;
        def.previous = after;
        def.next = following;
        if (following == null) { lastChild = def; }
        ChildList = null;
      }
      else {
        addToFrontOfNodeList(def);
      }
    }

    private void addToFrontOfNodeList(XmlNode def) {
      XmlNode first = firstChild;
      if (first == null) {
        //The first element added is also the last
        this.firstChild = this.lastChild = def;
        def.next = null;
        def.previous = null;
      }
      else {
        def.next = firstChild;
        firstChild.previous = def;
        firstChild = def;
      }
      ChildList = null;
    }

    //search for the first node with the specified name
    public XmlNode FindChild(string name) {
      XmlNode node = this.firstChild;
      while (node != null) {
        if (node.MatchesNodeName(name)) return node;
        node = node.next;
      }
      return null;
    }

    /// <summary>
    /// Walks index steps from the first child. An index past the end gives null, and zero or a
    /// negative index gives the first child.
    /// </summary>
    public XmlNode GetChildAt(int index) {
      XmlNode node = this.firstChild;
      while (index-- > 0 && node != null) {
        node = node.next;
      }
      return node;
    }

    public string GetText() {
      return this.Text.ToString();
    }

    public void SetText(string value) {
      this.Text = value;
    }

    public override object Clone() {
      return MemberwiseClone();
    }

  }

  sealed class XmlNamespace : AttributeBase {

    string uri, prefix;

    public XmlNamespace()
      : this("", "") {
    }

    public XmlNamespace(string uri, string prefix) {
      this.uri = uri;
      this.prefix = prefix;
    }

    public string GetUri() {
      return this.uri;
    }
    public string GetPrefix() {
      return prefix;
    }

    public void SetUri(string uri) {
      this.uri = uri;
    }

    public void SetPrefix(string prefix) {
      this.prefix = prefix;
    }

    /// <summary>
    /// A string argument is equal exactly when it equals uri. In the colon branch the prefix is
    /// added to both sides, so only the uri comparison matters.
    /// </summary>
    public override bool Equals(object o) {
      if (o is string) {
        string no = (string)o;
        if (no.IndexOf(":", StringComparison.Ordinal) > 0) {
          return (this.prefix + ":" + no).Equals(this.prefix + ":" + this.uri);
        }
        else {
          return no.Equals(this.uri);
        }
      }
      else {
        return base.Equals(o);
      }
    }

    public override int GetHashCode() {
      return base.GetHashCode();
    }

    /// <summary>
    /// The prefix "xmlns" produces ="uri" with no prefix part. Any other prefix p produces
    /// :p="uri".
    /// </summary>
    public override string ToString() {
      TextBuilder2 s = new TextBuilder2();
      s.vI("");
      if (!this.prefix.Equals("xmlns")) {
        s.vI((":" + this.prefix));
      }
      s.vI(("=\"" + this.uri + "\""));
      return s.o();
    }

    public override object Clone() {
      return MemberwiseClone();
    }

    public bool MatchesUri(string s) {
      return StringUtil.Sx(this.uri, s);
    }
  }
}
