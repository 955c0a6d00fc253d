/*
 * Implements a WebSocket client on top of an HTTP-style base class. It sends the upgrade request,
 * checks the server's 101 reply, then frames, optionally compresses and sends outgoing data, and
 * parses, reassembles and dispatches incoming frames to an owner component's events. The field a
 * holds the connection state: 0 during the handshake, 1 once open, 2 after a close frame is sent
 * or received, and 3 when closed; the send methods require 1. Outgoing bytes pass through
 * SendFrame or, on the fragmented path, SendRaw, which keeps unsent bytes in pendingData and
 * flushes them before anything new; Dc retries that flush and raises ReadyToSend. Incoming bytes
 * accumulate in receiveBuffer and are parsed by incomingFrame; data may then be inflated, copied
 * to dataStream and split into lines by UoR before reaching the owner.
 */
using System;
using System.Security.Permissions;

using nsoftware.IPWorks;
using ipw240T;

namespace ipw240T {
  /// <summary>
  /// Connection state and per-connection settings live in the fields below; Reset restores most of
  /// them, and both the constructor and Ds call it.
  /// </summary>
  class UoI : UFM
  {
    /// <summary>
    /// Stays null unless the constructor's component is a ULb; every Fire call below is then
    /// skipped.
    /// </summary>
    private ULb owner = null;
    /// <summary>
    /// Connection state: 3 is the value set by Reset and at the end of every disconnect, 0 while
    /// the upgrade request runs, 1 when open, 2 while waiting for the peer's close reply.
    /// </summary>
    protected internal int a = 3;
    private int messageType = 0;
    private String origin = "";
    private String subProtocol = "";
    /// <summary>
    /// Upper bound for one fragment on the blocking send path, and the read size in PW; changed
    /// through the MaxFrameSize setting.
    /// </summary>
    private int maxFrameSize = 131072;
    private Uob incomingFrame = new Uob();
    private XXX receiveBuffer = new XXX();
    /// <summary>
    /// p resets this before each ping, so only a pong received afterwards can satisfy its wait.
    /// </summary>
    private byte[] lastPong = XUD.o;
    private bool sending = false;
    private int closeCode = 1000;
    private String closeReason = Uob.m(1000);
    /// <summary>
    /// -1 means no code was chosen, and disconnect then closes with 1000; any other value is used
    /// once and cleared.
    /// </summary>
    private int disconnectCode = -1;
    private String disconnectReason = "";
    private String handshakeKey = "";
    private XXt dataStream = null;
    private bool bufferMessage = false;
    private int bytesSent = 0;
    private int disconnectTimeout = 60;
    /// <summary>
    /// Serialized bytes that base.kZ has not yet accepted; each later send flushes them first so
    /// byte order on the wire is kept.
    /// </summary>
    private XUM pendingData = new XUM();
    private bool flushing = false;
    private int messageLength = 0;
    /// <summary>
    /// Bytes sent so far toward messageLength; it wraps back through the modulo once a whole
    /// message has gone out.
    /// </summary>
    private int messageSent = 0;
    /// <summary>
    /// Makes Dc raise FireReadyToSend once after a connect, or after a send that failed with code
    /// 135.
    /// </summary>
    private bool readyToSendPending = false;
    public bool m = false;
    private int compressionMode = 0;
    private bool deflateEnabled = false;
    private XID inflater = null;
    private UoU compressor = null;
    /// <summary>
    /// When true the compressor is dropped after each message, so the next message starts a fresh
    /// UoU; both jn and ValidateHandshake set it to true.
    /// </summary>
    private bool clientNoContextTakeover = true;
    /// <summary>
    /// Taken from the server's extension reply; when true the inflater is discarded after each
    /// inflated message.
    /// </summary>
    private bool serverNoContextTakeover = true;
    /// <summary>
    /// Collects compressed pieces while incomingFrame.b() is false, so they can be inflated
    /// together once the piece for which it is true arrives.
    /// </summary>
    private XXX compressedFragments = null;
    private UoR lineSplitter = new UoR();

    public UoI(Object component, Object context) : base(component, context) {
      if (component is ULb) {
        owner = (ULb)component;
      }
      Reset();
    }

    /// <summary>
    /// Leaves pendingData, the compressor, the inflater, deflateEnabled and lineSplitter as they
    /// are; only the fields listed here go back to their defaults.
    /// </summary>
    private void Reset() {
      a = 3;
      messageType = 0;
      origin = "";
      this.subProtocol = "";
      maxFrameSize = 131072;
      incomingFrame.F();
      receiveBuffer.o();
      sending = false;
      closeCode = 1000;
      closeReason = Uob.m(1000);
      disconnectCode = -1;
      disconnectReason = "";
      handshakeKey = "";
      dataStream = null;
      bufferMessage = false;
      bytesSent = 0;
      this.disconnectTimeout = 60;
      this.messageLength = 0;
      this.messageSent = 0;
      RT(1);
      this.K = txe = "WS";
      Ar = "WSS";
      this.jj(true);
    }

    /// <summary>
    /// While connecting (a is 0) the base answer is used alone; afterwards a must also be 1, so a
    /// closing connection reports false even while the base link is still up.
    /// </summary>
    public override bool Yc() {
      if (a == 0) {
        return base.Yc();
      } else {
        return base.Yc() && a == 1;
      }
    }

    /// <summary>
    /// The connect path runs the upgrade request and sets a from the reply. The disconnect path
    /// sends a close frame if the connection is open and waits, with a bounded timeout, for the
    /// peer's reply.
    /// </summary>
    public override void jI(bool connect) {
      if (connect) {
        // connect
        if (a == 1) {
          throw new XUZ(104, "Already connected. If you want to reconnect, close the current connection first.");
        }
        // Counters and the ReadyToSend flag are armed before the request, so the first Dc after
        // the upgrade raises ReadyToSend.
        bytesSent = 0;
        a = 0;
        readyToSendPending = true;
        RT(1);
        jQ(1);
        // The status code and text come from the status line EF() returns after the request.
        int statusCode = XUI.N(AO(this.EF()));
        String statusText = AL(this.EF());

        if (statusCode == 101) {
          // 101, switch protocol
          if (!ValidateHandshake()) {
            // A 101 reply whose headers fail validation becomes close code 1002. A close frame
            // goes out and a stays at 2, so the peer's close reply, handled in eB, completes the
            // shutdown.
            statusCode = 1002;
            statusText = Uob.m(1002);
            et(4003, "Invalid handshake packet.");
            IW("Websocket connection broken.", statusCode, statusText, "");
            SendFrame(Uob.d(13, statusCode, statusText, true));
            a = 2;
          }
          else {
            base.E(false, (long)Nu());
            IW("Websocket connection complete.", 0, "OK", "");
            this.F(0, "OK");
            a = 1;
            // Re-enters eB in the open state, so bytes that were held in receiveBuffer during the
            // handshake are now parsed as frames.
            eB(XUD.o, false);
            Ga(true);
            this.Dc();
          }
        } else {
          // Any status other than 101 leaves the connection closed without sending a close frame.
          a = 3;
          IW("Websocket connection broken.", statusCode, statusText, "");
        }
      } else {
        // disconnect
        if (a == 3 || a == 2) return;
        try {
          // A disconnect during the handshake first pumps events until the handshake settles on an
          // outcome.
          while (a == 0) {
            DR();
          }
          if (a == 1) {
            a = 2;
            // Example: with DisconnectStatusCode set to 4000 and an empty description, the close
            // frame carries 4000 with the reason Uob.m(4000); both settings are then cleared for
            // the next close.
            closeCode = disconnectCode > -1 ? disconnectCode : 1000;
            closeReason = IsEmpty(disconnectReason) ? Uob.m(closeCode) : disconnectReason;
            disconnectCode = -1;
            disconnectReason = "";

            // send close
            try {
              SendFrame(Uob.d(13, closeCode, closeReason, true));
            } catch (XUZ e) {
              // A failure to send the close frame is rethrown with code 4002; the outer finally
              // still sets a to 3.
              throw new XUZ(4002, e.g());
            }
          }

          // Example: if the current timeout is 0 and disconnectTimeout is 60, the wait for the
          // close reply runs with Yk(60), and Yk(0) is restored afterwards even if the wait
          // throws.
          int previousTimeout = ((UYo)this).m();
          bool restoreTimeout = previousTimeout == 0 && this.disconnectTimeout > 0;
          if (restoreTimeout) {
            Yk(this.disconnectTimeout);
            ((UYo)this).V();
          }

          try {
            // Uses base.Yc() because the override reports false while a is 2. The loop ends when
            // eB receives the peer's close frame and sets a to 3, or when the base link drops.
            while (base.Yc() && a == 2) {
              DR();
              ((XUD)this).J();
            }
          } finally {
            if (restoreTimeout) {
              Yk(previousTimeout);
            }
          }
        }
        finally {
          a = 3;
        }
      }
    }

    public int N() {
      return messageType;
    }

    public void x(int value) {
      messageType = value;
    }

    public int S() {
      return compressionMode;
    }

    public void d(int value) {
      compressionMode = value;
    }

    /// <summary>
    /// Opcode choice: messageType 0 picks 1 or 2 from the result of Uob.V on the data, 1 and 2 are
    /// forced, and any other value is used unchanged as the opcode. Nothing is sent for null or
    /// empty data.
    /// </summary>
    public override void kZ(byte[] data, int offset, int length) {
      if (data == null || data.Length == 0) return;
      if (!(a == 1)) {
        throw new XUZ(1117, "Action impossible while not connected.");
      }
      lock (wgj) {
        int opcode = 2;
        switch (messageType) {
          case 0: {
            if (Uob.V(data, offset, length)) {
              opcode = 1;
            } else {
              opcode = 2;
            }
            break;
          }
          case 1:
            opcode = 1;
            break;
          case 2:
            opcode = 2;
            break;
          default:
            opcode = messageType;
            break;
        }

        bytesSent = 0;

        // On this path bytesSent reports the compressed length when deflate is on, because length
        // is replaced by the size of the compressed data.
        if (((UYo)this).m() > 0) {
          // non-blocking, fragmentation is not supported
          if (this.deflateEnabled) {
            if (compressor == null) compressor = new UoU();
            data = compressor.y(data, offset, length, false);
            data = UoU.w(data);
            if (clientNoContextTakeover) compressor = null;
            offset = 0;
            length = data.Length;
          }
          Uob frame = new Uob(13, opcode, true, data, offset, length, maxFrameSize);
          frame.E(this.deflateEnabled);
          SendFrame(frame);
          bytesSent = length;
        } else {
          // blocking, support fragmentation
          SendRaw((byte[])null, 0, 0);
          do {
            // Example: 300000 bytes with maxFrameSize 131072 go out as 131072, 131072 and 37856.
            // When messageLength is set, a chunk is further capped to the bytes left in the
            // current message.
            int chunk = Math.Min(length, maxFrameSize);

            if (this.messageLength > 0) {
              int remaining = this.messageLength - this.messageSent; 
              if (remaining < chunk) {
                chunk = remaining;
              }
            }

            Uob frame = null;
            if (this.deflateEnabled) {
              if (compressor == null) compressor = new UoU();
              byte[] compressed = compressor.y(data, bytesSent + offset, chunk, false);
              compressed = UoU.w(compressed);
              if (clientNoContextTakeover) compressor = null;
              // Opcode 0 is used once part of a messageLength message has gone out. When
              // messageLength is 0, messageSent stays 0, so every chunk carries the chosen opcode.
              frame = new Uob(13, (this.messageSent > 0) ? 0 : opcode, true, compressed, 0, compressed.Length, -1);
              frame.E(true);
            } else {
              frame = new Uob(13, (this.messageSent > 0) ? 0 : opcode, true, data, bytesSent + offset, chunk, -1);
            }
            bytesSent += chunk;
            length -= chunk;

            // Example: with messageLength 10, a send of 6 bytes leaves messageSent at 6 and calls
            // F(false). A later send is capped to 4 bytes, reaches 10, wraps messageSent to 0 and
            // calls F(true) on that frame.
            if (this.messageLength > 0) {
              frame.F(false);
              this.messageSent += chunk;
              if (! (this.messageSent < this.messageLength)) {
                this.messageSent %= this.messageLength;
                frame.F(true);
              }
            }

            // Serialized frames go through SendRaw, so a partial write is kept in pendingData
            // instead of being lost.
            byte[] packet = frame.p();
            SendRaw(packet, 0, packet.Length);
          } while (length > 0);

          // Flushes leftovers and, if readyToSendPending is set, raises ReadyToSend.
          Dc();
        }
      }
    }

    public String T() {
      return origin;
    }

    public void l(String value) {
      origin = value;
    }

    /// <summary>
    /// Acts only when the value changes. Turning line mode off empties the delimiter, so
    /// DeliverLines hands over all buffered bytes at once.
    /// </summary>
    public void S(bool value) {
      if (!(value == U())) {
        lineSplitter.y(value);
        DeliverLines();
      }
    }

    public bool U() {
      return lineSplitter.w();
    }

    public String V() {
      return this.subProtocol;
    }

    public void r(String value) {
      this.subProtocol = value;
    }

    public override int jI() {
      return bytesSent;
    }

    public void i(bool value) {
      S(value);
    }

    public override void Ys() {
      g(DI());
    }

    /// <summary>
    /// Sets the URL and then runs the same connect path that Ys uses with DI().
    /// </summary>
    public void g(String url) {
      eG("Connecting to: " + url, "Info");
      YY(url);
      jI(true);
    }

    public override void Yf() {
      jI(false);
    }

    /// <summary>
    /// Unlike kZ, bytesSent here reports the length before compression, because length is captured
    /// before the bytes are deflated.
    /// </summary>
    public override void Gu(String text) {
      if (IsEmpty(text)) return;
      if (!(a == 1)) {
        throw new XUZ(1117, "Action impossible while not connected.");
      }

      bytesSent = 0;
      byte[] bytes = XUq.bo(text);
      int length = bytes.Length;
      if (this.deflateEnabled) {
        if (compressor == null) compressor = new UoU();
        bytes = compressor.y(bytes, 0, bytes.Length, false);
        bytes = UoU.w(bytes);
        if (clientNoContextTakeover) compressor = null;
      }

      Uob frame = new Uob(13, 1, true, bytes, 0, bytes.Length, maxFrameSize);
      frame.E(this.deflateEnabled);
      SendFrame(frame);
      bytesSent = length;
    }

    public override void GH(byte[] data) {
      kZ(data, 0, data.Length);
    }

    public override void Gn(XXt stream) {
      dataStream = stream;
    }

    /// <summary>
    /// Blocks until eB stores a pong whose payload equals the four bytes sent, or throws once Yc()
    /// reports the connection gone.
    /// </summary>
    public void p() {
      if (!(a == 1)) {
        throw new XUZ(1117, "Action impossible while not connected.");
      }

      byte[] payload = ILw.kF(4);
      lastPong = XUD.o;
      SendFrame(new Uob(13, 9, true, payload, 0, 4, -1));
      ((UYo)this).V();

      while (true) {
        if (XXX.E(lastPong, payload)) return;
        if (!Yc()) throw new XUZ(1117, "The connection is disconnected.");
        DR();
        ((XUD)this).J();
      }
    }

    public override void Ds() {
      base.Ds();

      Reset();
    }

    /// <summary>
    /// setting.J() selects a read. A write falls through and returns an empty string, and for
    /// StatusLine, TransferredData and URL a write changes nothing. Setting MessageLength also
    /// restarts the messageSent count.
    /// </summary>
    protected internal override String Ys(XUL setting) {
      if (setting.N("StatusLine")) {
        if (setting.J()) return EF();
      } else if (setting.N("TransferredData")) {
        if (setting.J()) return XUq.bg(Ec());
      } else if (setting.N("MaxFrameSize")) {
        if (setting.J()) return maxFrameSize.ToString();
        maxFrameSize = setting.l();
      } else if (setting.N("DisconnectStatusCode")) {
        if (setting.J()) return disconnectCode.ToString();
        disconnectCode = setting.l();
      } else if (setting.N("DisconnectStatusDescription")) {
        if (setting.J()) return disconnectReason;
        disconnectReason = setting.g();
      } else if (setting.N("BufferMessage")) {
        if (setting.J()) return bufferMessage.ToString();
        bufferMessage = setting.b();
      } else if (setting.N("URL")) {
        if (setting.J()) return DI() ?? "";
      } else if (setting.N("DisconnectTimeout")) {
        if (setting.J()) { return disconnectTimeout.ToString(); }
        disconnectTimeout = setting.l();
      } else if (setting.N("MessageLength")) {
        if (setting.J()) { return messageLength.ToString(); }
        messageLength = setting.l();
        messageSent = 0;
      } else if (setting.N("MaxLineLength")) {
        if (setting.J()) { return lineSplitter.o.ToString(); }
        lineSplitter.o = setting.l();
      } else {
        return base.Ys(setting);
      }

      return "";
    }

    protected internal override void Yv() {
      base.Yv();
    }

    /// <summary>
    /// Adds the upgrade headers after the base request line. The Origin header is sent as "null"
    /// when none is set, and compression is offered only when compressionMode is non-zero.
    /// </summary>
    protected internal override void jn(XXq request) {
      request.OI("Upgrade: websocket").OI("\r\n");
      if (this.m) {
        request.OI("Connection: Upgrade,Keep-Alive").OI("\r\n");
      } else {
        request.OI("Connection: Upgrade").OI("\r\n");
      }

      // The key is kept so ValidateHandshake can check the server's Sec-WebSocket-Accept value
      // against it.
      handshakeKey = XUq.T(ILw.kF(16));  // base64 encoding, 16 bytes
      request.OI("Sec-WebSocket-Key: " + handshakeKey).OI("\r\n");
      request.OI("Sec-WebSocket-Version: " + 13.ToString()).OI("\r\n");
      if (!IsEmpty(this.subProtocol)) {
        request.OI("Sec-WebSocket-Protocol: " + this.subProtocol).OI("\r\n");
      }
      request.OI("Origin: " + (IsEmpty(origin) ? "null" : origin)).OI("\r\n");

      if (compressionMode != 0) {
        clientNoContextTakeover = true;
        serverNoContextTakeover = true;
        request.OI("Sec-WebSocket-Extensions: permessage-deflate; server_no_context_takeover; client_no_context_takeover").OI("\r\n");
      }
      
    }

    /// <summary>
    /// Exceptions never reach the caller; they are all converted to XUZ and passed to jk.
    /// </summary>
    public override void eB(byte[] data, bool complete) {
      try {
        switch (a) {
          case 2:
          case 1: {
            receiveBuffer.Oc(data);

            int consumed = 0;
            do {
              // Bytes that incomingFrame.E reports as consumed are removed from the front of the
              // buffer. The loop ends when nothing was consumed or the buffer is empty.
              consumed = incomingFrame.E(receiveBuffer.C(), 0);
              receiveBuffer.d(0, consumed);
              if (!incomingFrame.b() && !incomingFrame.V()) {
                break; // wait for the rest of the packet
              }
              
              // With BufferMessage on, a piece is processed only when incomingFrame.b() is true;
              // otherwise partial pieces are delivered as they are parsed.
              if (incomingFrame.b() || !bufferMessage) {
                byte[] payload, message;
                switch (incomingFrame.T()) {
                  case 10:
                    lastPong = incomingFrame.y();
                    E(lastPong, true);
                    break;
                  case 9:
                    payload = incomingFrame.y();
                    E(payload, false);
                    // Answers a ping with opcode 10 and the same payload.
                    SendFrame(new Uob(13, 10, true, payload, 0, payload.Length, -1));
                    break;
                  case 8:
                    // When a is 2 this frame is the reply to a close this side sent, so the stored
                    // code and reason are reported. Otherwise the peer started the close, and its
                    // code and reason are reported.
                    if (a == 2) {
                      V(closeCode, closeReason);
                      a = 3;
                      J(false, false);
                    } else {
                      a = 2;
                      closeCode = 1000; 
                      closeReason = Uob.m(closeCode);
                      
                      byte[] closePayload = incomingFrame.y();
                      if (closePayload != null && closePayload.Length > 0) {
                        // The code comes from the first two payload bytes and the reason from the
                        // rest. Example: a two-byte payload gives an empty reason, which becomes
                        // Uob.m(code).
                        closeCode = (int) Uob.d(closePayload, 0, 2);
                        closeReason = XUq.CU(closePayload, 2, closePayload.Length - 2);
                        if (IsEmpty(closeReason)) {
                          closeReason = Uob.m(closeCode);
                        }
                      }

                      // A failure to send the 1000 reply is ignored; the finally block still
                      // reports the disconnect and sets a to 3.
                      try {
                        SendFrame(Uob.d(13, 1000, Uob.m(1000), true));
                      } catch (Exception) {
                      }
                      finally {
                        V(closeCode, closeReason);
                        a = 3;
                        J(false, false);
                      }
                    }
                    break;
                  default:
                    message = null;
                    if (incomingFrame.b()) {
                      message = incomingFrame.y();
                    } else {
                      message = incomingFrame.q();
                    } 
                    // Compressed pieces are held until incomingFrame.b() is true, then joined,
                    // extended by UoU.i and inflated as one block.
                    if (this.deflateEnabled && incomingFrame.m()) { // compressed
                      if (!incomingFrame.b()) { // not a complete frame
                        if (compressedFragments == null) {
                          compressedFragments = new XXX();
                        }
                        compressedFragments.E(message, 0, message.Length);
                        break;
                      }

                      if (compressedFragments != null) {
                        compressedFragments.E(message, 0, message.Length);
                        message = compressedFragments.C();
                        compressedFragments.o();
                      }

                      if (inflater == null) inflater = new XID();
                      message = UoU.i(message);
                      message = inflater.V(message, 0, message.Length);
                      if (serverNoContextTakeover) inflater = null;
                    }

                    // if a converter exists, pass the data to it
                    try {
                      // An error from dataStream is reported through jk but does not stop delivery
                      // to the owner.
                      if (dataStream != null) {
                        dataStream.GZ(message);
                      }
                    }
                    catch (Exception converterError) {
                      jk(converterError);
                    }
                    int opcode = incomingFrame.T();
                    bool isFinal = incomingFrame.b();
                    // Empty pieces are skipped unless they are final, so a zero-length final piece
                    // still reaches the owner.
                    if (message.Length > 0 | isFinal) {
                      // In line mode bytes go into the splitter, and each line is delivered with
                      // opcode 0 through DeliverLines, not with the frame's opcode.
                      if (lineSplitter.w()) {
                        lineSplitter.g(message);
                        DeliverLines();
                      }
                      else {
                        o(opcode, message, isFinal, false);
                      }
                    }
                    break;
                }

                if (incomingFrame.b()) {
                // finish reading the current packet
                  incomingFrame.F();
                } else {
                  incomingFrame.E();
  
                }                
              }
            } while (consumed > 0 && receiveBuffer.N() > 0);

            break;
          }
          case 0: {
            // When k is 3, raw bytes are held in receiveBuffer (followed by XUD.f once complete is
            // true) until eB runs in the open state and parses them; otherwise the base class
            // handles them.
            if (k == 3) {
              receiveBuffer.Oc(data);
              if (complete) receiveBuffer.Oc(XUD.f);
            } else {
              base.eB(data, complete);
            }
            break;
          }
          default:
            base.eB(data, complete);
            break;
        } // end of switch
      } catch (Exception error) {
        jk(error is XUZ ? (XUZ)error : new XUZ(error));
      }
    }

    /// <summary>
    /// Reads the stream in maxFrameSize chunks. Without deflate each read becomes one frame, sent
    /// one read later so the last one can get F(true); with deflate the whole stream is collected
    /// in memory and sent as a single compressed frame.
    /// </summary>
    public override void PW(XXt source, bool close) {
      if (!(a == 1)) {
        throw new XUZ(1117, "Action impossible while not connected.");
      }

      try {
        // The stream path is refused when uby.yW() is false and ((UYo)this).m() returns 0.
        if (!uby.yW() && ((UYo)this).m() == 0) {
          throw new XUZ(702, "This operation cannot be performed in a non-blocking manner.");
        }

        byte[] chunk = new byte[maxFrameSize];
        int read = -1;
        Uob frame = null;

        // messageType 1 selects opcode 1; 0, 2 and any other value leave opcode 2.
        int opcode = 2;
        switch (messageType) {
          case 0:
          case 2:
            opcode = 2;
            break;
          case 1:
            opcode = messageType;
            break;
        }

        bytesSent = 0;
        
        int frameLength = 0;
        XXX uncompressed = new XXX(65536);
        while ((read = source.kL(chunk, 0, chunk.Length)) > 0) {
          lock (wgj) {
            if (this.deflateEnabled) {
              uncompressed.E(chunk, 0, read);
            } else {
              if (frame != null) {
                frame.F(false);
                SendFrame(frame);
                bytesSent += frameLength;
                frame = null;
              }

              frame = new Uob(13, opcode, true, chunk, 0, read, -1);
              // Frames after the first carry opcode 0.
              opcode = 0;
              frameLength = read;
            }

          }
        }

        if (this.deflateEnabled) {
          if (compressor == null) compressor = new UoU();
          byte[] compressed = compressor.y(uncompressed.C(), 0, uncompressed.N(), false);
          compressed = UoU.w(compressed);
          if (clientNoContextTakeover) compressor = null;
          uncompressed.o();

          if (compressed.Length > 0) {
            frame = new Uob(13, opcode, true, compressed, 0, compressed.Length, maxFrameSize);
            frame.E(true);
            frameLength = compressed.Length;
          }
        }

        // Example: reads of 131072 and 5000 bytes send the first frame with F(false) when the
        // second read arrives, and the 5000-byte frame here with F(true); bytesSent ends at
        // 136072.
        if (frame != null) {
          frame.F(true);
          SendFrame(frame);
          bytesSent += frameLength;
        }
      }
      catch (System.IO.IOException ex) {
        throw new XUZ(305, "Cannot read from stream: " + XUZ.w(ex));
      }
      finally {
        try {
          // The source is closed whenever close is true, even after an error, and an IOException
          // from closing it is ignored.
          if (close && source != null) source.YM();
        }
        catch (System.IO.IOException) {}
      }
    }

    public override void kD(int level, String message, String source) {
      if (owner != null) {
        owner.FireLog(level, message, source);
      }
    }

    /// <summary>
    /// Drains every line the splitter yields. found[0] tells whether a delimiter ended that line
    /// and is passed on as lineComplete.
    /// </summary>
    private void DeliverLines() {
      bool[] found = new bool[1];
      while (true) {
        byte[] line = lineSplitter.E(found);
        if (line == null) return;
        o(0, line, false, found[0]);
      }
    }

    /// <summary>
    /// Serialized by the flushing flag: a second caller pumps DR() until the first is done. New
    /// bytes are appended behind pendingData, so earlier unsent bytes always leave first.
    /// </summary>
    private void SendRaw(byte[] data, int offset, int length) {
      lock (wgj) {
        while (flushing) {
          DR();
        }

        try {
          flushing = true;
          if (data != null && length > 0) {
            pendingData.E(XUq.C(data, offset, length));
          }
          if (pendingData.N() > 0) {
            try {
              byte[] buffered = pendingData.V();
              base.kZ(buffered, 0, buffered.Length);
              pendingData.C();
            }
            catch (XUZ ex) {
              // On code 135 the count base.jI() reports goes to pendingData.DT, and
              // readyToSendPending is set so Dc raises ReadyToSend after a later flush. Every
              // error is rethrown.
              if (ex.y() == 135) {
                int sent = base.jI();
                if (sent > 0) {
                  pendingData.DT(sent);
                }
                readyToSendPending = true;
              }
              throw ex;
            }
          }
        }
        finally {
          flushing = false;
        }
      }
    }

    /// <summary>
    /// Upgrade must contain "websocket" and Connection must contain "upgrade", both compared in
    /// lower case, so "WebSocket" passes.
    /// </summary>
    private bool ValidateHandshake() {
      UFF header = UsN.Pe(twz, "Upgrade");
      if (header == null) return false;
      String value = header.g().ToLower(System.Globalization.CultureInfo.InvariantCulture);
      if (value.IndexOf("websocket", StringComparison.Ordinal) < 0) return false;
      header = UsN.Pe(twz, "Connection");
      if (header == null) return false;
      value = header.g().ToLower(System.Globalization.CultureInfo.InvariantCulture);
      if (value.IndexOf("upgrade", StringComparison.Ordinal) < 0) return false;

      // The accept value is the stored key plus this fixed GUID, run through XUq.m(7, ...) and
      // base64 encoded. The result must appear, ignoring case, inside the server's header.
      byte[] expected = XUq.bA(handshakeKey + "258EAFA5-E914-47DA-95CA-C5AB0DC85B11");	// 36bytes, GUID
      expected = XUq.m(7, expected);

      header = UsN.Pe(twz, "Sec-WebSocket-Accept");
      if (header == null) return false;
      value = header.g().ToLower(System.Globalization.CultureInfo.InvariantCulture);
      if (value.IndexOf(XUq.T(expected).ToLower(System.Globalization.CultureInfo.InvariantCulture), StringComparison.Ordinal) < 0) return false;

      header = UsN.Pe(twz, "Sec-WebSocket-Protocol");
      if (header != null) {
        value = header.g().ToLower(System.Globalization.CultureInfo.InvariantCulture); 
        // The server's protocol must occur inside the requested string. Example: a request for
        // "chat, superchat" and a reply of "chat" pass, and subProtocol becomes "chat".
        if (IsEmpty(this.subProtocol) || this.subProtocol.ToLower(System.Globalization.CultureInfo.InvariantCulture).IndexOf(value, StringComparison.Ordinal) < 0) return false;
        this.subProtocol = header.g();
      }

      this.deflateEnabled = false; // reset the flag
      header = UsN.Pe(twz, "Sec-WebSocket-Extensions");
      if (header != null) {
        value = header.g().ToLower(System.Globalization.CultureInfo.InvariantCulture);
        // Deflate is on only if compression was requested and the server's reply names
        // permessage-deflate; whether the server drops its context comes from the reply.
        if (compressionMode != 0 && value.Contains("permessage-deflate")) {
          this.deflateEnabled = true;
          serverNoContextTakeover = value.Contains("server_no_context_takeover");
          clientNoContextTakeover = true;
          kD(1, "WebSocket permessage-deflate is enabled.", "WebSocket");
        }
      }

      return true;
    }

    /// <summary>
    /// Any bytes left in pendingData are flushed first: this pumps DR() until NN() is true, so raw
    /// and framed output are not interleaved.
    /// </summary>
    private void SendFrame(Uob frame) {
      if (frame == null) return;
      
      if (pendingData.N() > 0) {
        ((UYo)this).V();
        while (!this.NN()) {
          DR();
        }

        SendRaw((byte[])null, 0, 0);
      }

      // The sending flag keeps a second SendFrame from writing while another frame's parts are
      // still going out.
      while (sending) {
        DR();
      }
      lock (wgj) {
        sending = true;
      }
      try {
        lock (wgj) {
          try {
            eZ(frame.p(), 1);
          } catch (Exception ex) {
            J(false, false);
            String message = "Error sending packet: " + XUZ.w(ex);
            throw new XUZ(ex, 4001, message);
          }
        }

        // After the first part, each of the frame.r() further parts from frame.V(index) is written
        // in order. A write error drops the link with J(false, false) and becomes XUZ 4001.
        for (int index = 0; index < frame.r(); index++) {
          lock (wgj) {
            try {
              eZ(frame.V(index).p(), 1);
            } catch (Exception ex) {
              J(false, false);
              String message = "Error sending packet: " + XUZ.w(ex);
              throw new XUZ(ex, 4001, message);
            }
          }
        }
      }
      finally {
        sending = false;
      }
    }

    public void F(int code, String description) {
      eG("WebSocket Connection Complete", "Info");
      if (owner != null) {
        owner.FireConnected(code, description);
      }
    }

    public override void IW(String eventName, int code, String description, String extra) {
      if (owner != null) {
        owner.FireConnectionStatus(eventName, code, description);
      }
    }

    protected internal void o(int opcode, byte[] data, bool isFinal, bool lineComplete) {
      if (owner != null) {
        owner.FireDataIn(opcode, data, isFinal, lineComplete);
      }
    }

    protected internal void E(byte[] payload, bool isPong) {
      if (owner != null) {
        owner.FirePing(payload, isPong);
      }
    }

    /// <summary>
    /// Order: ConnectionStatus, then a log line, then Disconnected.
    /// </summary>
    public void V(int code, String reason) {
      this.IW("Websocket disconnected.", code, reason, "");
      eG("WebSocket Connection Closed: " + reason, "Info");

      if (owner != null) {
        owner.FireDisconnected(code, reason);
      }
    }

    /// <summary>
    /// Called when the base link ends and ignores its arguments. A closing connection reports the
    /// stored close code, an open or connecting one reports 1001, and an already closed one reports
    /// nothing.
    /// </summary>
    public override void ek(int code, String description) {
      if (a == 2) {
        V(closeCode, closeReason);
      } else if (!(a == 3)) {
        V(1001, Uob.m(1001));
      }

      a = 3;
    }

    public override void et(int code, String description) {
      if (owner != null) {
        owner.FireError(code, description);
      }
    }

    public override void eI(String name, String value) {
      if (owner != null) {
        owner.FireHeader(name, value);
      }
    }

    /// <summary>
    /// Does nothing unless open. A code-135 failure during the flush returns quietly and keeps
    /// readyToSendPending for a later call.
    /// </summary>
    public override void Dc() {
      if (!(a == 1)) return;

      lock(wgj) {
        if (pendingData != null && pendingData.N() > 0) {
          try {
            SendRaw((byte[])null, 0, 0);
          }
          catch (XUZ ex) {
            if (ex.y() == 135) { // this can happen if a data response is buffered when the remote host closes the connection
              // ignore exception -- DataToSend is normal for closed connection in this case
              return;
            }
            throw ex;
          }
        }
      }

      if (owner != null && readyToSendPending) {
        readyToSendPending = false;
        owner.FireReadyToSend();
      }
    }
    
    public override void es(String location, bool[] accept) {
      if (owner != null) {
        owner.FireRedirect(location, accept);
      }
    }

    public override void X(String name, String value, String expires, String domain, String path, bool secure) {
      if (owner != null) {
        owner.FireSetCookie(name, value, expires, domain, path, secure);
      }
    }

    /// <summary>
    /// Treats both null and a zero-length string as empty.
    /// </summary>
    private static bool IsEmpty(String value) {
      return value == null || !(value.Length > 0);
    }
  } // end of class

  /// <summary>
  /// Keeping one UoU across calls keeps the compression context. Each y call returns only the
  /// output produced since the previous call, because UoX.x empties its buffer.
  /// </summary>
  class UoU {
    private UoX output = null;
    private XIs deflater = null;

    public UoU() {
      this.output = new UoX();
      this.deflater = new XIs((XXt)this.output);
    }

    public byte[] y(byte[] data, int offset, int length, bool finish) {
      try {
        this.deflater.BW(data, offset, length);
        // A call with finish true closes the UoX, so any later y call on the same instance fails
        // with XUZ 0.
        if (finish) this.deflater.YM(); else this.deflater.je();
        return this.output.x();
      } catch (Exception ex) {
        throw new XUZ(0, "Failed to compress the data: " + XUZ.w(ex));
      }
    }

    /// <summary>
    /// When XXX.r(data, Tail) is true the last four bytes are removed; otherwise a single zero byte
    /// is appended. Example: 10 bytes for which XXX.r is true become 6 bytes. Null and empty input
    /// are returned unchanged.
    /// </summary>
    public static byte[] w(byte[] data) {
      if (data == null || data.Length == 0) return data;

      if (XXX.r(data, Tail)) {
        data = XUq.C(data, 0, data.Length - 4);
        return data;
      } else {
        byte[] padded = new byte[data.Length + 1];
        XXY.w(data, 0, padded, 0, data.Length);
        padded[data.Length] = 0;
        return padded;
      }
    }

    /// <summary>
    /// The counterpart used before inflating: Tail is appended unless XXX.r(data, Tail) is already
    /// true. Example: 6 bytes become 10. Null passes through.
    /// </summary>
    public static byte[] i(byte[] data) {
      if (data != null && !XXX.r(data, Tail)) {
        byte[] extended = new byte[data.Length + 4];
        XXY.w(data, 0, extended, 0, data.Length);
        XXY.w(Tail, 0, extended, data.Length, 4);
        return extended;
      }
      else return data;
    }

    private static byte[] Tail = new byte[] { 0, 0, 255, 255 };
  }


  /// <summary>
  /// In-memory sink for the deflater: writes after YM throw IOException, and x returns everything
  /// collected so far and then clears it.
  /// </summary>
  class UoX : XXt {
    private XXX buffer = new XXX();
    private bool closed = false;

    public override void BW(byte[] data, int offset, int length) {
      if (this.closed) {
        throw new System.IO.IOException("Output stream was already closed.");
      }

      this.buffer.E(data, offset, length);
    }

    public override void YM() {
      this.closed = true;
    }

    public byte[] x() {
      byte[] result = this.buffer.C();
      this.buffer.o();
      return result;
    }
  }

  /// <summary>
  /// Splits the byte stream into lines. d is the delimiter, and an empty d turns line mode off; o
  /// is the maximum line length; position marks the first unread byte in buffer.
  /// </summary>
  class UoR {
    public bool w() {
      return this.d.Length > 0;
    }

    public void y(bool enabled) {
      if (enabled) {
        this.d = XUD.f;
      } else {
        this.d = XUD.o;
      }
    }

    public void g(byte[] data) {
      this.buffer.Oc(data);
    }

    public byte[] E(bool[] found) {
      found[0] = false;
      // With nothing unread, the consumed bytes are discarded and null is returned.
      if (this.buffer.N() - this.position == 0) {
        if (this.position > 0) {
          this.buffer.o();
          this.position = 0;
        }
        return null;
      }

      // With no delimiter, the unread bytes from this.buffer.Oa(this.position) are returned whole
      // and the buffer is emptied.
      if (d.Length == 0) {
        // no delimiter, return all
        byte[] all = this.buffer.Oa(this.position);
        this.buffer.o();
        this.position = 0;
        return all;
      }

      // Example: with o at 2048 and 5000 unread bytes and no delimiter, two 2048-byte pieces come
      // back with found false. The remaining 904 bytes take the whole-buffer search, are kept, and
      // null is returned until more data arrives.
      int limit = this.position + this.o;
      if (limit > this.buffer.N()) {
        // search the whole remaining buffer
        int index = this.buffer.g(this.d, this.position);
        if (index < 0) {
          // not found
          if (this.position > 0) {
            this.buffer.d(0, this.position);
            this.position = 0;
          }
          return null; 
        }
        found[0] = true;
        byte[] line = XUq.C(this.buffer.x(), this.position, index - this.position);
        // The position moves past the delimiter, so it is never part of the returned line.
        this.position = index + this.d.Length;
        return line;
      }

      // search up to the maximum line length
      int end = this.buffer.N(this.d, this.position, limit);
      if (end < 0) {
        // No delimiter within o bytes: exactly o bytes are returned as an unfinished piece, with
        // found left false.
        byte[] part = XUq.C(this.buffer.x(), this.position, this.o);
        this.position += this.o;
        return part;
      }

      found[0] = true;
      byte[] result = XUq.C(this.buffer.x(), this.position, end - this.position);
      this.position = end + this.d.Length;
      return result;
    }

    /// <summary>
    /// y sets this to XUD.f or XUD.o; w reports line mode as on when it is non-empty.
    /// </summary>
    public byte[] d = XUD.o;
    /// <summary>
    /// Maximum line length, read and written through the MaxLineLength setting.
    /// </summary>
    public int o = 2048;
    private XXX buffer = new XXX();
    private int position = 0;
  }
}    // end of namespace
