/*
 * Runs a WebSocket client on top of the HTTP base class SP: it writes the upgrade request headers,
 * checks the 101 reply, then frames outgoing data and parses incoming frames. Connection state
 * lives in U, which moves from closed to connecting to open to closing and back to closed, and the
 * public send methods throw unless U is open. Every outgoing frame goes through SendFrame, which
 * first drains sendQueue and lets only one writer run at a time. Incoming bytes reach E, collect
 * in message and are cut into ping, pong, close or data frames, whose events are forwarded to the
 * owning dBo. When both sides agree on permessage-deflate, payloads are compressed, and the
 * encoder is dropped after each use because encoder context takeover is always on.
 */
using System;
using System.IO;
using System.Globalization;
using System.Threading.Tasks;

namespace ipw240P {

  internal sealed class daB : SP {

    private dBo parent;
    private const int wsCONNECTING = 0;
    private const int wsOPEN = 1;
    private const int wsCLOSING = 2;
    private const int wsCLOSED = 3;
    /// <summary>
    /// Connection state, always one of the ws constants above; it starts closed and ResetState
    /// returns it to closed.
    /// </summary>
    protected internal int U = wsCLOSED;

    private int messageType = 0;
    private string location = "";
    private string subprotocol = "";
    /// <summary>
    /// Largest payload per frame in bytes, 131072 by default. The MaxFrameSize config can change
    /// it, and v also uses it as its read chunk size.
    /// </summary>
    private int sendFragment = 131072;

    /// <summary>
    /// receivedFrame holds the frame being parsed, and message holds received bytes that are not
    /// yet consumed; E parses frames from the front of message and removes what it used.
    /// </summary>
    private daP receivedFrame = new daP();
    private dxo message = new dxo();
    /// <summary>
    /// Payload of the last pong received; t waits until it matches the ping payload it sent.
    /// </summary>
    private byte[] pongPayload = Md.bfx;
    /// <summary>
    /// Lets only one SendFrame write at a time, so the header and extra frames of two messages
    /// never interleave.
    /// </summary>
    private bool fragmentInProgress = false;
    private int closeReason = 1000;
    private string closeDescription = daP.Ep(1000);
    /// <summary>
    /// A value of -1 means no override; otherwise the next disconnect uses this close code once,
    /// and then it is reset to -1.
    /// </summary>
    private int altCloseReason = -1;
    private string altCloseDescription = "";
    private string key = "";
    private dSy soc = null;
    /// <summary>
    /// Set by the BufferMessage config; when true, E dispatches only frames for which b() is true.
    /// </summary>
    private bool currentPing = false;
    private int htmlBytesSent = 0;
    private int disconnectTimeout = 60;
    /// <summary>
    /// Bytes that were written only in part; QueueSend keeps them and retries before new data goes
    /// out.
    /// </summary>
    private dxr sendQueue = new dxr();
    private bool flushInProgress = false;
    /// <summary>
    /// With MessageLength set, lastFrameSent counts the bytes sent of the current logical message,
    /// and nextMessageLength is its size; the fin bit is set at each boundary.
    /// </summary>
    private int lastFrameSent = 0;
    private int nextMessageLength = 0;
    /// <summary>
    /// Marks that a ReadyToSend event is owed; NO fires it once and clears the flag.
    /// </summary>
    private bool close = false;
    public bool d = false;

    private int compressionMethod = 0;
    private bool usingDeflate = false;
    private dWV deflateDec = null;
    private daN deflateEnc = null;
    private bool enc_no_context_takeover = true;
    private bool dec_no_context_takeover = true;

    private dxo ascSendQueue = null;
    /// <summary>
    /// When its h() is true, received data is queued here and handed out line by line through
    /// FlushLines.
    /// </summary>
    private dar lineControlQueue = new dar();

    public daB(object owner, object notifyControl) : base(owner, notifyControl) {
      if (owner is dBo) parent = (dBo)owner;
      
      ResetState();

    }

    /// <summary>
    /// Restores every connection field to its default; the constructor and Nj both call it, so a
    /// reused object starts clean.
    /// </summary>
    private void ResetState() {
      U = wsCLOSED;
      messageType = 0;
      location = "";
      subprotocol = "";
      sendFragment = 131072;
      receivedFrame.n();
      message.QZ();
      fragmentInProgress = false;

      closeReason = 1000;
      closeDescription = daP.Ep(1000);
      altCloseReason = -1;
      altCloseDescription = "";

      key = "";
      soc = null;

      currentPing = false;
      htmlBytesSent = 0;
      disconnectTimeout = 60;

      lastFrameSent = 0;
      nextMessageLength = 0;

      YV(1);
      fzj = jB = "WS";
      jp = "WSS";
      MI(true);
    }


    /// <summary>
    /// During the handshake the base connection test decides alone; after that the state must also
    /// be open, so a closing socket reports not connected.
    /// </summary>
    public override bool NC() {
      if (U == wsCONNECTING)
        return base.NC();
      else
        return base.NC() && U == wsOPEN;
    }


    /// <summary>
    /// True connects and false disconnects. Connecting sends the HTTP request through BH and needs
    /// a 101 reply that passes ValidateHandshake; disconnecting sends a close frame and waits for
    /// the server's close.
    /// </summary>
    public async override System.Threading.Tasks.Task Mv(bool x) {
      int httpReply; string httpReplyDescription;

      if (x) {
        if (U == wsOPEN)
          throw new dxQ(104, "Already connected. If you want to reconnect, close the current connection first.");

        htmlBytesSent = 0;
        U = wsCONNECTING;
        // Makes the NO call below fire ReadyToSend once the connection opens.
        close = true;
        YV(1);

        await BH(1);
        httpReply = dWW.k(tb(Ev()));
        httpReplyDescription = tN(Ev());
        if (httpReply == 101) {
          if (ValidateHandshake()) {
            await NN(false, kk());
            W("Websocket connection complete.", 0, "OK", "");
            P(0, "OK");
            U = wsOPEN;
            // Bytes that arrived during the handshake were stored in message, so calling E now
            // that the state is open parses them as frames.
            await E(Md.bfx, false);
            await MH(true);
            await NO();
          }
          else {
            // A 101 reply with bad headers is answered with a 1002 close frame and the state goes
            // to closing, not closed.
            httpReply = 1002;
            httpReplyDescription = daP.Ep(1002);
            FireError(4003, "Invalid handshake packet.");
            W("Websocket connection broken.", httpReply, httpReplyDescription, "");
            await SendFrame(daP.h(13, httpReply, httpReplyDescription, true));
            U = wsCLOSING;
          }
        }
        else {
          // Any status other than 101 leaves the connection closed, and no close frame is sent.
          U = wsCLOSED;
          W("Websocket connection broken.", httpReply, httpReplyDescription, "");
        }
      }
      else {
        if (U == wsCLOSED || U == wsCLOSING)
          return; //already closed.
        try {
          // A disconnect during the handshake first waits for it to end, so the close frame is
          // only sent on an open connection.
          while (U == wsCONNECTING)
            await MG();
          if (U == wsOPEN) {
            U = wsCLOSING;
            closeReason = altCloseReason > -1 ? altCloseReason : 1000;
            closeDescription = IsEmpty(altCloseDescription) ? daP.Ep(closeReason) : altCloseDescription;
            altCloseReason = -1;
            altCloseDescription = "";
            try {
              await SendFrame(daP.h(13, closeReason, closeDescription, true));
            }
            catch (dxQ ex) {
              throw new dxQ(4002, ex.J());
            }
          }
          // When Mr() returns 0 and disconnectTimeout is positive, the base timeout is set to
          // disconnectTimeout for the wait on the server's close frame, then set back to the 0
          // that Mr() returned.
          int callerAsync = Mr();
          bool restoreTimeout = callerAsync == 0 && disconnectTimeout > 0;
          if (restoreTimeout) {
            jf(disconnectTimeout);
            R();
          }
          try {
            // E sets U to closed when the server's close frame arrives, and that ends this loop;
            // it also ends if the base connection drops.
            while (base.NC() && U == wsCLOSING) {
              await MG();
              l();
            }
          }
          finally {
            if (restoreTimeout)
              jf(callerAsync);
          }
        }
        finally {
          // The state ends closed even if sending or waiting throws.
          U = wsCLOSED;
        }
      }
    }

    public int X() {
      return messageType;
    }

    public void EM(int newValue) {
      messageType = newValue;
    }

    public int Y() {
      return compressionMethod;
    }

    public void EN(int newValue) {
      compressionMethod = newValue;
    }

    /// <summary>
    /// Sends buff as one message. It returns at once on null or empty input and throws unless the
    /// state is open.
    /// </summary>
    public async override System.Threading.Tasks.Task S(byte[] buff, int index, int count) {
      byte[] them;
      byte[] pass;
      daP fo;

      if (buff == null || buff.Length == 0) return;
      if (U != wsOPEN)
        throw new dxQ(1117, "Action impossible while not connected.");

      // Opcode chooser: type 0 picks text (1) when daP.n accepts the bytes, else binary (2); types
      // 1 and 2 are used as they are; any other messageType is used as the opcode itself.
      int aggregateSending = 2;
      switch (messageType) {
        case 0: aggregateSending = daP.n(buff, index, count) ? 1 : 2; break;
        case 1: aggregateSending = 1; break;
        case 2: aggregateSending = 2; break;
        default: aggregateSending = messageType; break;
      }
      htmlBytesSent = 0;
      // When Mr() is positive, the whole message goes into one daP, which splits it at
      // sendFragment; otherwise fragments are built here and pushed through QueueSend, so a
      // partial write can be kept and retried.
      if (Mr() > 0) {

        // The whole message is compressed once, and the frame is marked compressed through EN.
        if (usingDeflate) {

          if (deflateEnc == null)
            deflateEnc = new daN();
          pass = await deflateEnc.b(buff, index, count, false);
          buff = pass;
          buff = daN.EM(buff);

          if (enc_no_context_takeover) deflateEnc = null;

          index = 0;
          count = buff.Length;
        }
        fo = new daP(13, aggregateSending, true, buff, index, count, sendFragment);
        fo.EN(usingDeflate);
        await SendFrame(fo);
        htmlBytesSent = count;
        fo = null;

      }
      else {
        await QueueSend(null, 0, 0);

        // Example with MessageLength 10: a first 6-byte call sends a non-final frame, and
        // lastFrameSent becomes 6. A second 6-byte call sends 4 bytes as the final frame,
        // resetting lastFrameSent to 0, then 2 bytes that start a new message with the real
        // opcode.
        do {
          //Split the message into fragments
          int size = Math.Min(count, sendFragment);
          if (nextMessageLength > 0) {
            int count2 = nextMessageLength - lastFrameSent;
            if (count2 < size)
              size = count2;
          }
          daP ni;
          // Each fragment is compressed on its own and flagged as compressed.
          if (usingDeflate) {
            if (deflateEnc == null)
              deflateEnc = new daN();
            pass = await deflateEnc.b(buff, htmlBytesSent + index, size, false);
            them = pass;
            pass = null;
            them = daN.EM(them);
            if (enc_no_context_takeover) deflateEnc = null;

            // Only the first fragment of a message carries the opcode; later ones use 0, the
            // WebSocket continuation opcode.
            ni = new daP(13, (lastFrameSent > 0) ? 0 : aggregateSending, 
              true, them, 0, them.Length, -1);
            ni.EN(true);
            them = null;
          }
          else {
            ni = new daP(13, (lastFrameSent > 0) ? 0 : aggregateSending, 
              true, buff, htmlBytesSent + index, size, -1);
          }

          htmlBytesSent = htmlBytesSent + size;
          count -= size;

          if (nextMessageLength > 0) {
            ni.EM(false);
            lastFrameSent += size;
            if (lastFrameSent >= nextMessageLength) {
              lastFrameSent %= nextMessageLength;
              ni.EM(true);
            }
          }

          them = ni.w();
          await QueueSend(them, 0, them.Length);

          ni = null;
          them = null;

        } while (count > 0);

        await NO();
      }

    }
    public string m() {
      return location;
    }

    public void Ey(string newValue) {
      location = newValue;
    }

    /// <summary>
    /// Changes line mode only when the value differs, then hands out any lines already queued.
    /// </summary>
    public async System.Threading.Tasks.Task EB(bool newValue) {

      if (newValue != V()) {

        lineControlQueue.A(newValue);

        await FlushLines();
      
      }
    }

    public bool V() {
      return lineControlQueue.h();
    }

    public string s() {
      return subprotocol;
    }

    public void Ep(string newValue) {
      subprotocol = newValue;
    }

    public override int NT() {
      return htmlBytesSent;
    }

    public async System.Threading.Tasks.Task EE(bool accept) {

      await EB(accept);

    }   

    public async override System.Threading.Tasks.Task Np() {

      await EQ(yC());

    }

    public async System.Threading.Tasks.Task EQ(string url) {
      jO("Connecting to: " + url, "Info");
      yE(url);
      await Mv(true);
    }

    public async override System.Threading.Tasks.Task NE() {

      await Mv(false);
    }

    public async override System.Threading.Tasks.Task MW(string cnt) {
      byte[] them;

      if (String.IsNullOrEmpty(cnt)) return;
      if (U != wsOPEN)
        throw new dxQ(1117, "Action impossible while not connected.");
      htmlBytesSent = 0;
      them = dxa.sx(cnt);

      int textLen = them.Length;
      if (usingDeflate) {
        if (deflateEnc == null)
          deflateEnc = new daN();
        them = await deflateEnc.b(them, 0, them.Length, false);
        them = daN.EM(them);

        if (enc_no_context_takeover) deflateEnc = null;

      }
      daP xf = new daP(13, 1, true, them, 0, them.Length, sendFragment);
      xf.EN(usingDeflate);
      await SendFrame(xf);
      htmlBytesSent = textLen;

    }

    public async override System.Threading.Tasks.Task MT(byte[] buff) {

      await S(buff, 0, buff.Length);

    }

    public async override System.Threading.Tasks.Task Ma(dSy newValue) {
      
      soc = newValue;
    }

    /// <summary>
    /// Sends a ping with a 4-byte payload from FN.LD, then waits until a pong with the same payload
    /// arrives. It throws if the connection drops first.
    /// </summary>
    public async System.Threading.Tasks.Task t() {
      byte[] buffer;

      if (U != wsOPEN)
        throw new dxQ(1117, "Action impossible while not connected.");

      buffer = FN.LD(4);
      // Clears the stored pong, so a pong received earlier cannot satisfy this wait.
      pongPayload = Md.bfx;
      await SendFrame(new daP(13, 9, true, buffer, 0, 4, -1));
      while (!dxo.u(pongPayload, buffer)) {
        if (!NC())
          throw new dxQ(1117, "The connection is disconnected.");
        await MG();
      }

    }


    public async override System.Threading.Tasks.Task Nj() {

      await base.Nj();
      ResetState();

    }

    /// <summary>
    /// Handles the WebSocket config names: it reads when Dj() is true and sets otherwise. Unknown
    /// names go to the base class, and a set returns an empty string.
    /// </summary>
    protected internal async override System.Threading.Tasks.Task<string> H(dxV config) {
      if (config.u("StatusLine")) {
        if (config.Dj())
          return Ev();
      }
      else if (config.u("TransferredData")) {
        if (config.Dj())
          return dxa.sy(EL());
      }
      else if (config.u("MaxFrameSize")) {
        if (config.Dj())
          return sendFragment.ToString();
        else {
          sendFragment = config.Dp();
        }
      }
      else if (config.u("DisconnectStatusCode")) {
        if (config.Dj())
          return altCloseReason.ToString();
        else {
          altCloseReason = config.Dp();
        }
      }
      else if (config.u("DisconnectStatusDescription")) {
        if (config.Dj())
          return altCloseDescription;
        else {
          altCloseDescription = config.DN();
        }
      }
      else if (config.u("BufferMessage")) {
        if (config.Dj())
          return currentPing.ToString();
        else {
          currentPing = config.DB();
        }
      }
      else if (config.u("URL")) {
        if (config.Dj())
          return yC() ?? "";
      }
      else if (config.u("DisconnectTimeout")) {
        if (config.Dj())
          return disconnectTimeout.ToString();
        else {
          disconnectTimeout = config.Dp();
        }
      }
      else if (config.u("MessageLength")) {
        if (config.Dj())
          return nextMessageLength.ToString();
        else {
          nextMessageLength = config.Dp();
          // A new MessageLength restarts the byte count, so the next send begins a new logical
          // message.
          lastFrameSent = 0;
        }
      }
      else if (config.u("MaxLineLength")) {
        if (config.Dj())
          return lineControlQueue.j.ToString();
        else {
          lineControlQueue.j = config.Dp();
        }
      }
      else if (config.u("AcceptData")) {
        if (config.Dj())
          return kx().ToString();
        else {
          await MH(config.DB());
        }
      }
      else
        return await base.H(config);

      return "";
    }

    protected internal override void BT() { 

      base.BT();
      
    }

    /// <summary>
    /// Adds the WebSocket upgrade headers to the HTTP request.
    /// </summary>
    protected internal override void Bx(dSr cgxC) {

      cgxC.CL("Upgrade: websocket").CL("\r\n");
      if (d)
        cgxC.CL("Connection: Upgrade,Keep-Alive").CL("\r\n");
      else
        cgxC.CL("Connection: Upgrade").CL("\r\n");

      // A fresh key is made for each request and kept, because ValidateHandshake checks the
      // server's accept value against it.
      key = dxa.g(FN.LD(16));

      cgxC.CL("Sec-WebSocket-Key: " + key).CL("\r\n");
      cgxC.CL("Sec-WebSocket-Version: " + 13.ToString()).CL("\r\n");
      if (!IsEmpty(subprotocol))
        cgxC.CL("Sec-WebSocket-Protocol: " + subprotocol).CL("\r\n");
      // Without a location the Origin header is sent as null.
      cgxC.CL("Origin: " + (IsEmpty(location) ? "null" : location)).CL("\r\n");


      // Compression is only offered, with context takeover off in both directions;
      // ValidateHandshake decides whether it is used.
      if (compressionMethod != 0) {
        enc_no_context_takeover = true;
        dec_no_context_takeover = true;
        cgxC.CL("Sec-WebSocket-Extensions: permessage-deflate; server_no_context_takeover" +
          "; client_no_context_takeover").CL("\r\n");
      }

    }

    /// <summary>
    /// Takes received bytes. During the handshake they are passed to the base class, or stored in
    /// message when fxs is 3. Once open or closing, the loop parses as many frames as the buffered
    /// bytes allow.
    /// </summary>
    public async override System.Threading.Tasks.Task E(byte[] buffer, bool docallbacks) {
      try {
        switch (U) {
          case wsCONNECTING:
            if (fxs == 3) {
              message.e(buffer);
              if (docallbacks) message.e(Md.bga);
            }
            else
              await base.E(buffer, docallbacks);
            break;
          case wsOPEN:
          case wsCLOSING:
            message.e(buffer);
            int consumed = 0;
            do {
              // e parses from the start of message and returns the bytes it used, and those bytes
              // are removed at once. The loop runs again while bytes were used and some remain.
              consumed = receivedFrame.e(message.Dj(), 0);
              message.e(0, consumed);
              if (!receivedFrame.b() && !receivedFrame.i()) break;
              if (receivedFrame.b() || !currentPing) {
                switch (receivedFrame.u()) {
                  // Opcode 10 is a pong; its payload is stored for t to compare.
                  case 10:
                    pongPayload = receivedFrame.P();
                    m(pongPayload, true);
                    break;
                  // Opcode 9 is a ping; it is answered with a pong that echoes the same payload.
                  case 9:
                    byte[] pingData = receivedFrame.P();
                    m(pingData, false);
                    await SendFrame(new daP(13, 10, true, pingData, 0, pingData.Length, -1));
                    break;
                  case 8:
                    // In closing state this close frame answers our own, so the disconnect reports
                    // our reason.
                    if (U == wsCLOSING) {
                      b(closeReason, closeDescription);
                      U = wsCLOSED;
                      await b(false, false);
                    }
                    else {
                      // A close started by the server: its first two payload bytes give the code
                      // and the rest the description. The reply with code 1000 is sent on a
                      // best-effort basis, and a failure there does not stop the disconnect.
                      U = wsCLOSING;
                      closeReason = 1000;
                      closeDescription = daP.Ep(closeReason);
                      byte[] closePayload = receivedFrame.P();
                      if (closePayload != null && closePayload.Length != 0) {
                        closeReason = (int)daP.t(closePayload, 0, 2);
                        closeDescription = dxa.ss(closePayload, 2, closePayload.Length - 2);
                        if (IsEmpty(closeDescription))
                          closeDescription = daP.Ep(closeReason);
                      }
                      try {
                        await SendFrame(daP.h(13, 1000, daP.Ep(1000), true));
                      }
                      catch (Exception) {
                      }
                      b(closeReason, closeDescription);
                      U = wsCLOSED;
                      await b(false, false);
                    }
                    break;
                  default:
                    byte[] data = receivedFrame.b() ? receivedFrame.P() : receivedFrame.o();
                    // Compressed fragments are collected in ascSendQueue until the final fragment
                    // arrives, and then the whole message is decompressed at once.
                    if (usingDeflate && receivedFrame.J()) {
                      if (!receivedFrame.b()) {
                        if (ascSendQueue == null)
                          ascSendQueue = new dxo();
                        ascSendQueue.Y(data, 0, data.Length);
                        break;
                      }
                      if (ascSendQueue != null) {
                        ascSendQueue.Y(data, 0, data.Length);
                        data = ascSendQueue.Dj();
                        ascSendQueue.QZ();
                      }
                      if (deflateDec == null)
                        deflateDec = new dWV();
                      data = daN.EN(data);
                      data = deflateDec.BN(data, 0, data.Length);
                      // The decoder is kept between messages only when the server did not ask for
                      // server_no_context_takeover.
                      if (dec_no_context_takeover) deflateDec = null;
                    }
                    try {
                      if (soc != null)
                        soc.yC(data);
                    }
                    catch (Exception ex) {
                      // An error in the output stream is reported through T, and the data is still
                      // dispatched.
                      T(ex);
                    }
                    int frameType = receivedFrame.u();
                    bool fin = receivedFrame.b();
                    // Empty non-final pieces are skipped, but an empty final frame is still
                    // delivered so the end of the message is seen.
                    if (data.Length != 0 || fin) {
                      if (lineControlQueue.h()) {
                        lineControlQueue.g(data);
                        await FlushLines();
                      }
                      else
                        await k(frameType, data, fin, false);
                    }
                    break;
                }
                // A final frame resets the parser; otherwise e() keeps the frame state for the
                // next continuation.
                if (receivedFrame.b())
                  receivedFrame.n();
                else
                  receivedFrame.e();
              }
            } while (consumed > 0 && message.DM() > 0);
            break;
          default:
            await base.E(buffer, docallbacks);
            break;
        }
      }
      catch (Exception ex) {
        // Errors here are reported through T and not thrown, so the code that calls E keeps
        // running.
        T(ex is dxQ ? (dxQ)ex : new dxQ(ex));
      }
    }

    /// <summary>
    /// Streams soc into one message and closes soc afterwards when x is true. It needs blocking
    /// mode unless cgx.SH() is true.
    /// </summary>
    public async override System.Threading.Tasks.Task v(dSy soc, bool x) {

      if (U != wsOPEN)
        throw new dxQ(1117, "Action impossible while not connected.");
      try {
        try {
          if (!cgx.SH() && Mr() == 0)
            throw new dxQ(702, "This operation cannot be performed in a non-blocking manner.");

          byte[] buffer = new byte[sendFragment];
          int read = -1;
          daP pending = null;
          int opcode = 2;
          // Types 0 and 2 send binary and type 1 sends text; any other value keeps binary.
          switch (messageType) {
            case 0:
            case 2:
              opcode = 2;
              break;
            case 1:
              opcode = messageType;
              break;
          }
          htmlBytesSent = 0;
          int pendingLength = 0;
          dxo deflateInput = new dxo(65536);

          while ((read = await soc.BB(buffer, 0, buffer.Length)) > 0) {
            if (usingDeflate) {
              deflateInput.Y(buffer, 0, read);
            }
            else {
              // One frame is held back so the last one can be marked final. Example: reads of 100
              // and 50 bytes send the 100-byte frame non-final, then the 50-byte frame final, and
              // htmlBytesSent ends at 150.
              if (pending != null) {
                pending.EM(false);
                await SendFrame(pending);
                htmlBytesSent = htmlBytesSent + pendingLength;
                pending = null;
              }
              pending = new daP(13, opcode, true, buffer, 0, read, -1);
              opcode = 0;
              pendingLength = read;
            }
          }

          // With deflate, all input was collected and is compressed into one message that is split
          // at sendFragment.
          if (usingDeflate) {
            if (deflateEnc == null)
              deflateEnc = new daN();
            byte[] compressed = await deflateEnc.b(deflateInput.Dj(), 0, deflateInput.DM(), false);
            compressed = daN.EM(compressed);
            if (enc_no_context_takeover) deflateEnc = null;
            deflateInput.QZ();
            if (compressed.Length != 0) {
              pending = new daP(13, opcode, true, compressed, 0, compressed.Length, sendFragment);
              pending.EN(true);
              pendingLength = compressed.Length;
            }
          }

          if (pending != null) {
            pending.EM(true);
            await SendFrame(pending);
            htmlBytesSent = htmlBytesSent + pendingLength;
          }
        }
        catch (IOException ex) {
          throw new dxQ(305, "Cannot read from stream: " + dxQ.g(ex));
        }
      }
      finally {
        try {
          if (x && soc != null)
            soc.yD();
        }
        catch (IOException) {
        }
      }

    }

    public override void O(int msgid, string msg, string tag) {

      if (parent != null) parent.FireLog(msgid, msg, tag);
    }

    /// <summary>
    /// Hands out each complete line from lineControlQueue, with last[0] passed as the final
    /// argument of k.
    /// </summary>
    private async System.Threading.Tasks.Task FlushLines() {
      bool[] last = new bool[1];
      byte[] line;

      while ((line = lineControlQueue.J(last)) != null) {
        await k(0, line, false, last[0]);
      }
    }

    /// <summary>
    /// Only one QueueSend runs at a time. It appends data and tries to write the whole queue, and a
    /// full write empties the queue.
    /// </summary>
    private async System.Threading.Tasks.Task QueueSend(byte[] data, int offset, int count) {
      while (flushInProgress)
        await MG();

      try {
        flushInProgress = true;
        if (data != null && count > 0)
          sendQueue.X(dxa.s(data, offset, count));
        if (sendQueue.m() > 0) {
          try {
            byte[] pending = sendQueue.X();
            await base.S(pending, 0, pending.Length);
            sendQueue.Y();
          }
          catch (dxQ ex) {
            // On error 135, the bytes the base class did write are removed from the queue, and
            // ReadyToSend is marked as owed before the error is rethrown.
            if (ex.b() == 135) {
              int sent = base.NT();
              if (sent > 0)
                sendQueue.Sa(sent);
              close = true;
            }
            throw;
          }
        }
      }
      finally {
        flushInProgress = false;
      }
    }

    /// <summary>
    /// Accepts the reply only when Upgrade contains websocket, Connection contains upgrade, and
    /// Sec-WebSocket-Accept contains a value built from key plus the fixed WebSocket GUID through
    /// dxa.h and dxa.g. All checks ignore case.
    /// </summary>
    private bool ValidateHandshake() {

      SH respHeader = deV.k(fzy, "Upgrade");
      if (respHeader == null) return false;               

      string lowered = respHeader.BS().ToLower(CultureInfo.InvariantCulture);
      if (lowered.IndexOf("websocket", StringComparison.Ordinal) < 0) return false;               

      respHeader = deV.k(fzy, "Connection");
      if (respHeader == null) return false;

      lowered = respHeader.BS().ToLower(CultureInfo.InvariantCulture);
      if (lowered.IndexOf("upgrade", StringComparison.Ordinal) < 0) return false;

      byte[] check = dxa.so(key + "258EAFA5-E914-47DA-95CA-C5AB0DC85B11");
      check = dxa.h(7, check);

      respHeader = deV.k(fzy, "Sec-WebSocket-Accept");
      if (respHeader == null) return false;    

      lowered = respHeader.BS().ToLower(CultureInfo.InvariantCulture);
      if (lowered.IndexOf(dxa.g(check).ToLower(CultureInfo.InvariantCulture), StringComparison.Ordinal) < 0)
        return false;

      // A returned subprotocol must appear inside the requested string; the server's spelling then
      // replaces the stored value.
      respHeader = deV.k(fzy, "Sec-WebSocket-Protocol");
      if (respHeader != null)
      {
        lowered = respHeader.BS().ToLower(CultureInfo.InvariantCulture);
        if (IsEmpty(subprotocol) || subprotocol.ToLower(CultureInfo.InvariantCulture).IndexOf(lowered, StringComparison.Ordinal) < 0)
          return false;
        else
          subprotocol = respHeader.BS();
      }

      // Deflate is turned on only when it was offered and the server's extension header names it.
      usingDeflate = false;

      respHeader = deV.k(fzy, "Sec-WebSocket-Extensions");
      if (respHeader != null)
      {
        lowered = respHeader.BS().ToLower(CultureInfo.InvariantCulture);
        if (compressionMethod != 0 && lowered.Contains("permessage-deflate"))
        {
          usingDeflate = true;
          dec_no_context_takeover = lowered.Contains("server_no_context_takeover");
          enc_no_context_takeover = true;
          O(1, "WebSocket permessage-deflate is enabled.", "WebSocket");
        }
      }

      return true;
    }

    /// <summary>
    /// Drains any queued partial write first, waiting for kT, so a new frame never gets ahead of
    /// older bytes. Then it writes the frame from w(), followed by each of the V() extra frames
    /// from Ey.
    /// </summary>
    private async System.Threading.Tasks.Task SendFrame(daP toSend) {

      int i;

      if (toSend == null) return;

      if (sendQueue.m() > 0) {
        R();
        while (!kT())
          await MG();
        await QueueSend(null, 0, 0);
      }

      while (fragmentInProgress)
        await MG();

      lock (bgm) {
        fragmentInProgress = true;
      }

      try {
        try {
          await H(toSend.w(), 1);
        }
        catch (Exception ex) {
          // A failed write drops the connection and is rethrown as error 4001.
          await b(false, false);
          throw new dxQ(ex, 4001, "Error sending packet: " + dxQ.g(ex));
        }

        for (i = 0; i < toSend.V(); i++) {
          try {
            await H(toSend.Ey(i).w(), 1);
          }
          catch (Exception ex) {
            await b(false, false);
            throw new dxQ(ex, 4001, "Error sending packet: " + dxQ.g(ex));
          }
        }
      }
      finally {
        fragmentInProgress = false;
      }
    }

    public void P(int statusCode, string description) {
      jO("WebSocket Connection Complete", "Info");
      if (parent != null)
        parent.FireConnected(statusCode, description);
    }

    public override void W(string connectionEvent, int statusCode, string description, string extra) {
      if (parent != null)
        parent.FireConnectionStatus(connectionEvent, statusCode, description);
    }

    protected internal async System.Threading.Tasks.Task k(int frameType, byte[] data, bool fragmented, bool fin) {
      if (parent != null)
        parent.FireDataIn(frameType, data, fragmented, fin);
    }

    protected internal void m(byte[] data, bool fin) {
      if (parent != null)
        parent.FirePing(data, fin);
    }



    public void b(int statusCode, string description) {
      W("Websocket disconnected.", statusCode, description, "");
      jO("WebSocket Connection Closed: " + description, "Info");
      if (parent != null)
        parent.FireDisconnected(statusCode, description);
    }



    /// <summary>
    /// Called when the connection ends. In closing state our close reason is reported; an open or
    /// connecting connection reports 1001, the WebSocket going-away code.
    /// </summary>
    public async override System.Threading.Tasks.Task a(int statusCode, string description) {

      if (U == wsCLOSING)
        b(closeReason, closeDescription);
      else if (U != wsCLOSED)
        b(1001, daP.Ep(1001));

      U = wsCLOSED;
    }   


      
    public override void FireError(int errorCode, string description) {
      if (parent != null)
        parent.FireError(errorCode, description);
    }

    public override void K(string field, string value) {
      if (parent != null)
        parent.FireHeader(field, value);
    }

    /// <summary>
    /// Runs only while open. Queued bytes are retried first, and error 135 leaves them queued
    /// without raising an error. The owed ReadyToSend event is then fired once.
    /// </summary>
    public async override System.Threading.Tasks.Task NO() {
      
      if (U != wsOPEN) return;

      if (sendQueue != null && sendQueue.m() > 0) {
        try {
          await QueueSend(null, 0, 0);
        }
        catch (dxQ ex) {
          if (ex.b() == 135) return;
          throw;
        }
      }

      if (parent != null && close) {
        close = false;
        parent.FireReadyToSend();
      }

    }

    public override void L(string location, Boolean[] accept) {
      if (parent != null)
        parent.FireRedirect(location, accept);
    }

    public override void M(string name, string value, string expires,
          string domain, string path, bool secure) {
      if (parent != null)
        parent.FireSetCookie(name, value, expires, domain, path, secure);
    }

    private static bool IsEmpty(string s) {
      return (s == null || s.Length <= 0);
    }

  }
}
