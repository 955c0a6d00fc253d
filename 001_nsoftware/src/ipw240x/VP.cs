/*
 * Drives one QUIC connection. RunCommand runs the connect, send, stream-close and disconnect
 * commands under the aff lock. G parses each incoming datagram into packets, and ProcessPacket
 * dispatches their frames one by one. A background sender thread takes the same lock on each pass
 * to queue flow-control and ACK frames, check the loss timer and transmit. Handshake packets wait
 * in brm, other frames in R, and streams with data in brl, with brk recording which stream ids are
 * queued; packets that arrive before their key are held in bsf or bsg until WH replays them.
 */
using System;
using System.Collections;

namespace ipw240x
{
  internal partial class VP : Fb
  {
    /// <summary>
    /// Every field gets a starting value here, then sender is stored and ResetState replaces most
    /// of the per-connection helpers; bsc is the single 1500-byte buffer that SendPacket clears and
    /// reuses to encode every outgoing packet.
    /// </summary>
    public VP(object creator, object parent, wC sender) : base(creator, parent) {
      bqy = null;
      l = 1L;
      bqz = false;
      bra = null;
      brb = new VR();
      this.s = null;
      brc = new Vu();
      brd = null;
      bre = null;
      brf = null;
      brg = new ww();
      brh = null;
      bri = null;
      this.N = false;
      this.M = 0;
      t = null;
      A = 0;
      brj = true;
      Y = false;
      b = false;
      brk = new Hashtable();
      brl = new d();
      this.R = new d();
      brm = new d();
      brn = false;
      bro = false;
      brp = -1L;
      brq = -1L;
      brr = -1L;
      brs = NN.aet;
      // brt and bru only feed the wd that ResetState builds as bri; h and brv are just returned by
      // a() and u().
      brt = 524288L;
      bru = 15728640L;
      this.h = 524288L;
      brv = 6291456L;
      brw = false;
      brx = true;
      bry = true;
      brz = true;
      bsa = true;
      C = true;
      this.E = true;
      bsb = 0;
      // i is the MaxCloseDelay setting in seconds; CloseConnection caps its drain wait at i*1000
      // ms whenever i is not negative.
      i = 3;
      bsc = new VN(new byte[1500]);
      bsd = new CM();
      bse = new CM();
      bsf = new d();
      bsg = new d();
      bsh = 0L;
      bsi = null;
      p = 0;
      bsj = 0;
      bsk = false;
      U = false;
      bsl = 0L;
      // sender is assigned after bqy was nulled above, so g() stays false for the object's
      // lifetime whenever a non-null sender is passed.
      bqy = sender;
      ResetState();
    }

    // API Methods.
    // Other public methods.
    public d K() { return brd.y(); }
    /// <summary>
    /// M becomes 4 only when HANDSHAKE_DONE is processed, so D() is true from the end of the
    /// handshake until a close or StopSenderThread changes M.
    /// </summary>
    public bool D() { return this.M == 4; }
    public void r(string value) { bra.L(value); }
    public int S() { return brb.c; }
    public long a() { return this.h; }
    public long u() { return brv; }
    /// <summary>
    /// Restores the ConnectionTimeout, UseBidirectionalStream and MaxCloseDelay defaults used by
    /// the constructor and rebuilds the connection state; the KeepAlive, IdleTimeout and Log*
    /// settings keep their values.
    /// </summary>
    public override void Ys() { bsb = 0; this.E = true; i = 3; ResetState(); }
    /// <summary>
    /// Disconnecting does nothing unless the handshake has completed.
    /// </summary>
    public void c() { if (!D()) return; RunCommand(1); }

    /// <summary>
    /// Passes the UseBidirectionalStream flag and g() to brd.K, whereas the other overload always
    /// passes false; a null stream becomes error 202.
    /// </summary>
    public long q() {
      Cl stream = brd.K(this.E, g());
      if (stream == null) throw new sMu(202, "The number of streams created exceeded the maximum allowed value");
      return stream.g();
    }

    public long y() {
      Cl stream = brd.K(false, g());
      if (stream == null) throw new sMu(202, "The number of streams created exceeded the maximum allowed value");
      return stream.g();
    }

    /// <summary>
    /// Null or empty data returns silently here, while the five-argument overload has no such
    /// check.
    /// </summary>
    public void O(long streamId, byte[] data, int offset, int length) {
      if (data == null || data.Length == 0) return;
      O(streamId, data, offset, length, false);
    }

    /// <summary>
    /// The arguments are parked in fields because RunCommand only takes a command code; command 2
    /// reads bsh, bsi, p, bsj and bsk back under the aff lock.
    /// </summary>
    public void O(long streamId, byte[] data, int offset, int length, bool fin) {
      bsh = streamId;
      bsi = data;
      p = offset;
      bsj = length;
      bsk = fin;
      RunCommand(2);
    }

    /// <summary>
    /// U makes RunCommand take the non-blocking SendStreamData path for this one call, and the
    /// finally clears it even when the send throws.
    /// </summary>
    public void V(long streamId, byte[] data, int offset, int length, bool fin) {
      U = true;
      try {
        O(streamId, data, offset, length, fin);
      }
      finally {
        U = false;
      }
    }

    /// <summary>
    /// Command 4 reads the stream id from bsh and the error code from bsl.
    /// </summary>
    public void x(long streamId, long errorCode) {
      bsh = streamId;
      bsl = errorCode;
      RunCommand(4);
    }

    /// <summary>
    /// Returns at once when already connected; otherwise the host and port are stored before
    /// command 0 runs the handshake.
    /// </summary>
    public void y(string remoteHost, int remotePort) {
      if (D()) return;
      tk(remoteHost);
      YM(remotePort);
      RunCommand(0);
    }

    /// <summary>
    /// brp holds the negotiated idle timeout and brr the last activity time. Once their sum lies
    /// before the current time, brr is cleared before error 1005 is thrown, so the error fires only
    /// once until traffic sets brr again.
    /// </summary>
    internal override void bA(int value) {
      base.bA(value);
      if (brp > 0L && brr > 0L) {
        if (brp + brr < ipw240x.x.n()) {
          brr = 0L;
          throw new sMu(1005, "Idle timeout");
        }
      }
    }

    /// <summary>
    /// Handles one setting. When setting.m() is true, the current value is returned as text;
    /// otherwise the value is stored and the method ends with the empty string. Names not matched
    /// here go to the base class, except reads of the SSLNegotiated* names, which are answered from
    /// the table bra.z() returns.
    /// </summary>
    protected internal override string bk(saF setting) {
      if (setting.w("ConnectionTimeout")) {
        if (setting.m()) return bsb.ToString();
        bsb = setting.u();
      }
      else if (setting.w("IdleTimeout")) {
        // IdleTimeout is kept in brb; KM later compares it with the peer's value to set brp.
        if (setting.m()) return brb.J.ToString();
        brb.J = setting.u();
      }
      else if (setting.w("KeepAlive")) {
        if (setting.m()) return brw ? "True" : "False";
        brw = setting.j();
      }
      else if (setting.w("LogCongestionControl")) {
        if (setting.m()) return brx ? "True" : "False";
        brx = setting.j();
      }
      else if (setting.w("LogFlowControl")) {
        if (setting.m()) return bry ? "True" : "False";
        bry = setting.j();
      }
      else if (setting.w("LogRTT")) {
        if (setting.m()) return brz ? "True" : "False";
        brz = setting.j();
      }
      else if (setting.w("LogLossDetection")) {
        if (setting.m()) return bsa ? "True" : "False";
        bsa = setting.j();
      }
      else if (setting.w("LogReceivedPackets")) {
        if (setting.m()) return C ? "True" : "False";
        C = setting.j();
      }
      else if (setting.w("UseBidirectionalStream")) {
        if (setting.m()) return this.E ? "True" : "False";
        this.E = setting.j();
      }
      else if (setting.w("MaxCloseDelay")) {
        if (setting.m()) return i.ToString();
        i = setting.u();
      }
      else {
        // The SSLNegotiated* names are answered only on reads; a write with one of these names
        // falls through to base.bk.
        if (setting.m() && (setting.w("SSLNegotiatedVersion") || setting.w("SSLNegotiatedCipher") || setting.w("SSLNegotiatedCipherEncAlg") || setting.w("SSLNegotiatedCipherSuite") || setting.w("SSLNegotiatedKeySize") || setting.w("SSLNegotiatedKeyExchange") || setting.w("SSLNegotiatedKeyExchangeSize"))) {
          Hashtable negotiated = null;
          if (bra != null) negotiated = bra.z();
          if (negotiated == null) return "";
          // SSLNegotiatedCipherEncAlg is answered with the SSLNegotiatedCipher entry whenever that
          // entry exists.
          if (setting.w("SSLNegotiatedCipherEncAlg") && negotiated.ContainsKey("SSLNegotiatedCipher")) return (string)sad.a(negotiated, "SSLNegotiatedCipher");
          if (!negotiated.ContainsKey(setting.S())) return "";
          return (string)sad.a(negotiated, setting.S());
        }
        return base.bk(setting);
      }
      return "";
    }

    /// <summary>
    /// True when no wC was given. In that case G processes incoming data, packets are written
    /// through W, and HANDSHAKE_DONE and NEW_TOKEN are accepted; when false, the code's messages
    /// treat those frames as sent by the client and ignore them.
    /// </summary>
    protected internal bool g() { return bqy == null; }

    // API event firing methods.
    public override void G(byte[] data, string remoteHost, int remotePort) {
      try {
        VN buffer = new VN(data);
        tk(remoteHost);
        YM(remotePort);
        if (g()) {
          // Each pass parses one packet with wa.c and hands it to ProcessPacket, so coalesced
          // packets are handled in order; a parse failure is reported through S and drops whatever
          // remains of the datagram.
          while (((TG)buffer).g() > 0) {
            if (!Y) {
              int type = wa.B(buffer);
              if (type == 224 && !bra.KK()) {
                bsf.Add(saE.a(data));
                g("Queueing handshake packet (" + data.Length + "bytes) for later decryption");
                break;
              }
              else if (type == 64 && !bra.KD()) {
                bsg.Add(saE.a(data));
                g("Queueing app packet (" + data.Length + "bytes) for later decryption");
                break;
              }
            }
            wa packet = null;
            try {
              packet = wa.c(buffer, bra);
            }
            catch (Exception ex) {
              S(sMu.K(ex), "Failed to parse the received packet: " + sMu.e(ex));
              break;
            }
            ProcessPacket(packet);
          }
        }
      }
      catch (Exception ex) {
        // Any other failure goes to bo instead of escaping to the caller of G.
        this.bo(ex);
      }
    }

    /// <summary>
    /// Codes: 0 connect, 1 disconnect, 2 send stream data, 4 close stream; any other code does
    /// nothing. The sender thread takes the same aff lock on every pass.
    /// </summary>
    private void RunCommand(int command) {
      lock (aff) {
        this.Cl();
        switch (command) {
          case 0: {
            if (D()) return;
            c("Start to connect to the remote server");
            ResetState();
            // The connect deadline is 60 seconds by default. It is ConnectionTimeout seconds when
            // that is positive, otherwise Ny's y() seconds when positive; for example, a
            // ConnectionTimeout of 10 gives now + 10000.
            long deadline = ipw240x.x.n() + 60000L;
            if (bsb > 0) deadline = ipw240x.x.n() + bsb * 1000; else if (((Ny)this).y() > 0) deadline = ipw240x.x.n() + ((Ny)this).y() * 1000;
            this.M = 1;
            // to(true) and the sender thread are started only when YC() is false.
            if (!YC()) {
              to(true);
              StartSenderThread();
            }
            // With M at 1, B(null) builds the first Initial packet with the client hello and
            // queues it in brm for the sender thread.
            B(null);
            while (!D() && ipw240x.x.n() < deadline) this.CF();
            // The loop above pumps CF until HANDSHAKE_DONE sets M to 4 or the deadline passes. On
            // timeout, the sender is stopped and to(false) is called before error 201 is thrown.
            if (!D()) {
              StopSenderThread();
              base.to(false);
              throw new sMu(201, "Connection timeout");
            }
            c("Connected to the remote server successfully");
            break;
          }
          case 2: {
            if (!D()) throw new sMu(1006, "Action impossible while not connected.");
            Cl stream = brd.YG(bsh);
            if (stream == null) throw new sMu(202, "invalid stream id");
            // The blocking path is used only when Ny's y() is positive and the call did not come
            // through V; otherwise the data is handed to the stream and the call returns.
            if (U || ((Ny)this).y() <= 0) {
              SendStreamData(stream, bsi, p, bsj, bsk);
            }
            else {
              SendStreamDataBlocking(stream, bsi, p, bsj, bsk);
            }
            break;
          }
          case 4: {
            c("Close stream: " + bsh + ", Error: " + bsl);
            Cl stream = brd.YG(bsh);
            if (stream == null) throw new sMu(202, "invalid stream id");
            // When stream.w() is true, a reset carrying bsl is queued and CF is pumped until brd
            // no longer returns the stream; YA then removes the id in either case.
            if (stream.w()) {
              stream.YE(bsl);
              QueueStreamForSending(stream);
              while (brd.YG(stream.g()) != null) this.CF();
            }
            brd.YA(stream.g());
            break;
          }
          case 1: {
            c("Start to disconnect from the remote server");
            // The frame uses type code 29, the same code ProcessPacket treats as a close.
            wM closeFrame = new wM(29, 0L, "", 0);
            CloseConnection(true, closeFrame);
            c("Disconnect from the remote server successfully");
            break;
          }
          default: break;
        }
      }
    }

    /// <summary>
    /// Keeps handing the unsent remainder to stream.O and adds stream.T() to sent after each call.
    /// For example, 10000 bytes with 4000 taken continue at offset+4000 with 6000. Error 135 makes
    /// it pump CF until stream.x() is true and then retry. Once all is taken or stream.P() is true,
    /// it pumps CF while stream.z() holds and then returns.
    /// </summary>
    private void SendStreamDataBlocking(Cl stream, byte[] data, int offset, int length, bool fin) {
      int sent = 0;
      while (true) {
        if (sent < length && !stream.P()) {
          try {
            QueueStreamForSending(stream);
            stream.O(data, offset + sent, length - sent, fin);
          }
          catch (sMu ex) {
            if (ex.O() != 135) {
              throw;
            }
            while (!stream.x()) this.CF();
          }
          sent += stream.T();
        }
        else if (stream.z()) {
          this.CF();
        }
        else {
          return;
        }
      }
    }

    /// <summary>
    /// The stream is registered with brl before it gets the data, so the sender thread picks it up
    /// on its next pass.
    /// </summary>
    private void SendStreamData(Cl stream, byte[] data, int offset, int length, bool fin) {
      QueueStreamForSending(stream);
      stream.O(data, offset, length, fin);
    }

    private void AbortConnection(string reason) {
    }

    /// <summary>
    /// A local close stops the sender, sends the close frame directly and sets M to 5, then pumps
    /// CF for the computed delay. A remote close returns quietly when not connected and otherwise
    /// throws the peer's code and text. On every path the finally block calls brd.a() and
    /// to(false), ignoring their failures, sets M to 7 and fires bd with the close code.
    /// </summary>
    private void CloseConnection(bool local, wM closeFrame) {
      try {
        StopSenderThread();
        if (local) {
          SendPacket(BuildAppPacket(closeFrame));
          this.M = 5;
        }
        else {
          if (!D()) {
            return;
          }
          throw new sMu((int)closeFrame.f, closeFrame.H());
        }
        // For example, brg.D returning 200 gives 600 ms. With MaxCloseDelay 3 the cap is 3000, so
        // 600 stays, while a 5000 delay would be cut to 3000. When Ki() is null, 0 is passed to
        // brg.D.
        long delay = 3L * brg.D((long)(Ki() == null ? 0 : Ki().q));
        // A negative MaxCloseDelay leaves the delay uncapped.
        if (i >= 0 && delay > i * 1000) delay = i * 1000;
        long until = delay + ipw240x.x.n();
        while (ipw240x.x.n() < until) this.CF();
      }
      finally {
        try {
          brd.a();
        }
        catch (Exception) {
        }
        try {
          base.to(false);
        }
        catch (Exception) {
        }
        this.M = 7;
        this.bd((int)closeFrame.f, saE.sw(closeFrame.J));
      }
    }

    // Event Processing.
    private void ProcessPacket(wa packet) {
      // The packet's type is handled before its frames. An Initial with no frames, or one that
      // arrives after the Initial key was discarded, is dropped. A Retry restarts the handshake, a
      // late Handshake packet is dropped and any other moves M to 3, and a version negotiation
      // packet is fatal.
      if (!(this.CR() < 2)) {
        L("<==" + packet.ToString());
      }
      if (packet is wN) {// Initial packet
        if (packet.g() == 0) {
          L("Receive Initial packet without any frames, drop it");
          return;
        }
        if (brn) {
          L("Receive Initial packet after the InitialKey has been discarded, drop it");
          return;
        }
        wN initial = (wN)packet;
        brc.r(initial.y());
      }
      else if (packet is wy) {// Retry packet
        wy retry = (wy)packet;
        // A Retry is taken only in state 1; the first accepted Retry moves M to 2, so any later
        // one is ignored.
        if (!(this.M == 1)) {
          S(1002, "Ignore duplicated RETRY packet.");
          return;
        }
        brc.r(retry.y());
        byte[] retryData = retry.O();
        byte[] integrityTag = retry.w();
        byte[] originalId = brc.m();
        // bra.u computes the expected tag from brc.m() and the Retry data, and saw.x compares it
        // with the received tag; on a mismatch AbortConnection is called and the packet goes no
        // further.
        byte[] expectedTag = bra.u(originalId, retryData);
        if (!saw.x(integrityTag, expectedTag)) {
          AbortConnection("Failed to verify RETRY INTEGRITY TAG. Abort the connection.");
          return;
        }
        // On an accepted Retry, the loss tracker is replaced, brs takes retry.g(), M becomes 2,
        // and B(null) rebuilds the Initial packet, which BuildInitialPacket stamps with brs.
        bre = new Va(this);
        brs = retry.g();
        this.M = 2;
        B(null);
        return;
      }
      else if (packet is wT) {// Handshake packet
        if (bro) {
          L("Receive Handshake packet after the HandshakeKey has been discarded, drop it");
          return;
        }
        this.M = 3;
      }
      else if (packet is wE) {
      }
      else if (packet is wQ) {
        S(0, "Version negotiate is not supported, drop the connect");
        throw new sMu(1999, "Unsupported QUIC version");
      }
      d frames = packet.T();
      for (int index = 0; index < frames.Count; index++) {
        VT frame = (VT)frames[index];
        switch (frame.O()) {
          case 0:// Padding
            break;
          case 1:// Ping
            break;
          case 2:// ACK without ECN.
            // An ACK in a packet whose hh() is 1 sets b, which Ky reports alongside Y.
            if (packet.hh() == 1) {
              b = true;
            }
            bre.w(packet.hh(), (VG)frame, ipw240x.x.n());
            break;
          case 3:// ACK with ECN
            S(1999, "Receive unsupported frame: ACK_ECN");
            break;
          case 4: {// RESET_STREAM
            Vd reset = (Vd)frame;
            Cl stream = brd.YG(reset.y);
            if (stream == null) {
              S(1001, "Received a RESET_STREAM for an unknow stream: " + reset.y);
            }
            else {
              stream.YA(reset);
            }
            break;
          }
          case 5: {// STOP_SENDING
            Vo stopSending = (Vo)frame;
            // bre.D is called with the stream id before the stream is looked up, but its result
            // reaches a() only when the stream exists. The stream is then removed from brk and
            // brl, so the sender stops offering it.
            d ackedPackets = bre.D(stopSending.s);
            Cl stream = brd.YG(stopSending.s);
            if (stream == null) {
              S(1001, "Received a STOP_SENDING for an unknow stream: " + stopSending.s);
            }
            else {
              this.a(ackedPackets);
              stream.YG(stopSending);
              brk.Remove(stream.g());
              for (int pos = 0; pos < brl.Count; pos++) {
                Cl pending = (Cl)brl[pos];
                if (pending.g() == stream.g()) {
                  brl.RemoveAt(pos);
                  break;
                }
              }
            }
            break;
          }
          case 6: {// CRYPTO
            VV crypto = (VV)frame;
            if (packet is wN || packet is wT) {
              // Initial and Handshake CRYPTO data are reassembled separately in bsd and bse. A
              // result of -1 means a duplicate and 1 means out of order; any other value means the
              // data is passed to bra.B.
              CM cryptoBuffer = (packet is wN) ? bsd : bse;
              int result = cryptoBuffer.H(crypto.L, crypto.B);
              if (result == -1) {
                L("Duplicated Crypto frame: " + crypto.ToString());
              }
              else if (result == 1) {
                L("Out of order Crypto frame: " + crypto.ToString());
              }
              else {
                byte[] cryptoData = cryptoBuffer.f();
                bra.B(cryptoData);
                // After Initial data is taken, WH(1) replays the queued Handshake packets when
                // bsd.v() equals the length just taken. Handshake data triggers KM to read the
                // peer's transport parameters.
                if (packet is wN && bsd.v() == cryptoData.Length) WH(1);
                if (packet is wT) KM();
              }
            }
            // wF packets are neither Initial nor Handshake, so their CRYPTO frames are only
            // reported through Q.
            if (packet is wF) Q(1001, "Ignore CRYPTO frame in the 0RTT packet.");
            break;
          }
          case 7:// NEW_TOKEN
            if (g()) {
              L("Receive NEW_TOKEN frame, ignore it");
            }
            else {
              Q(1001, "Ignore NEW_TOKEN frame sent by the client.");// Should never receive
            }
            break;
          case 8: case 9: case 10: case 11: case 12: case 13: case 14: case 15: {// STREAM
            VC streamFrame = (VC)frame;
            Cl stream = brd.YG(streamFrame.J);
            if (stream == null) {
              // Frames for a stream that was already closed are not reopened.
              if (brd.YE(streamFrame.J)) {
                L("Recv STREAM frame for an old stream: " + streamFrame.J + ", ignore it");
                break;
              }
              L("Open stream: " + streamFrame.J);
              stream = brd.YW(streamFrame.J);
              if (stream == null) {
                L("Cannot create the stream for '" + streamFrame.J + "'");
                break;
              }
            }
            // Yd fires when the frame's f() is false or its btc is 0.
            if (!streamFrame.f() || streamFrame.btc == 0L) {
              Yd(streamFrame.J);
            }
            if (streamFrame.D.Length > 0) {
              // stream.YW returns the bytes ready to deliver or null, and only non-null results
              // reach k. S().YV is then given the frame's full data length either way.
              byte[] received = stream.YW(streamFrame);
              if (received != null) {
                k(streamFrame.J, received, 0, received.Length);
              }
              stream.S().YV(streamFrame.D.Length);
            }
            // When the frame's j() is set and stream.B() is 3, Yp fires and the stream is removed
            // from brd.
            if (streamFrame.j()) {
              if (stream.B() == 3) {
                Yp(streamFrame.J);
                brd.YA(streamFrame.J);
              }
            }
            break;
          }
          case 16: {// MAX_DATA
            Vz maxData = (Vz)frame;
            bri.O(maxData.s);
            break;
          }
          case 17: {// MAX_STREAM_DATA
            wl maxStreamData = (wl)frame;
            Cl stream = brd.YG(maxStreamData.O);
            if (stream == null) {
              S(1001, "Received a MAX_STREAM_DATA for an unknow stream: " + maxStreamData.O);
            }
            else {
              stream.S().O(maxStreamData.N);
            }
            break;
          }
          case 18: {// MAX_STREAMS (bidi)
            ws maxStreams = (ws)frame;
            // Stream limits only grow: a value not above the current one is logged and ignored.
            if (maxStreams.D > brd.S()) {
              brd.YX(maxStreams.D);
            }
            else {
              L("Received a MAX_STREAMS frame that does not increase the stream limit, ignore it");
            }
            break;
          }
          case 19: {// MAX_STREAMS (unidi)
            ws maxStreams = (ws)frame;
            if (maxStreams.D > brd.T()) {
              brd.YZ(maxStreams.D);
            }
            else {
              L("Received a MAX_STREAMS frame that does not increase the stream limit, ignore it");
            }
            break;
          }
          case 20:// DATA_BLOCKED
            // A MAX_DATA reply is queued through v(false, -1) only when bri.q() is true; otherwise
            // the log says the window is large enough.
            if (bri.q()) {
              v(false, -1L);
            }
            else {
              L("Received a DATA_BLOCKED frame, but the receive window is large enough, ignore it");
            }
            break;
          case 21: {// STREAM_DATA_BLOCKED
            wP blocked = (wP)frame;
            Cl stream = brd.YG(blocked.r);
            if (stream == null) {
              S(1001, "Received a STREAM_DATA_BLOCKED for an unknow stream: " + blocked.r);
            }
            else if (stream.S().w()) {
              v(true, blocked.r);
            }
            else {
              L("Received a STREAM_DATA_BLOCKED frame for stream: " + blocked.r + ", but the receive window is large enough, ignore it");
            }
            break;
          }
          case 22:// STREAMS_BLOCKED (bidi)
            Q(1999, "Received STREAMS_BLOCKED frame");
            break;
          case 23:// STREAMS_BLOCKED (unidi)
            Q(1999, "Received STREAMS_BLOCKED frame");
            break;
          case 24: {// NEW_CONNECTION_ID
            wu newConnectionId = (wu)frame;
            brc.bp(newConnectionId.M, newConnectionId.d);
            break;
          }
          case 25:// RETIRE_CONNECTION_ID
            S(1999, "Receive unsupported frame: RETIRE_CONN_ID");
            break;
          case 26:// PATH_CHALLENGE
            S(1999, "Receive unsupported frame: PATH_CHALLENGE");
            break;
          case 27:// PATH_RESPONSE
            S(1999, "Receive unsupported frame: PATH_RESPONSE");
            break;
          case 28:// CONNECTION_CLOSE
          // Both close types go through CloseConnection with local false, which throws the peer's
          // error when connected, so the exception leaves the frame loop.
          case 29: {
            wM closeFrame = (wM)frame;
            CloseConnection(false, closeFrame);
            break;
          }
          case 30:// HANDSHAKE_DONE
            // Kr marks the handshake complete and discards the Handshake level. M then becomes 4,
            // which ends the connect loop in RunCommand, and bl fires with code 0.
            if (g()) {
              Kr();
              this.M = 4;
              this.bl(0, "OK");
            }
            else {
              Q(1001, "Ignore HANDSHAKE_DONE frame sent by the client.");// Should never receive
            }
            break;
          default: break;
        }
      }// for each frame.
      // brf.P records the packet after all its frames. When an idle timeout is active, the receive
      // time goes into brr and brq, restarting bA's idle check.
      brf.P(packet);
      if (brp > 0L) {
        brr = ipw240x.x.n();
        brq = brr;
      }
    }

    /// <summary>
    /// Reports through Q and also logs at INFO level with an ERROR prefix.
    /// </summary>
    public void S(int errorCode, string message) {
      Q(errorCode, message);
      c("ERROR: " + message);
    }

    // Log methods.
    public void g(string message) {
      // CR() sets how much is logged: DEBUG needs 3 or more, VERB 2 and INFO 1, and each message
      // goes to bt with its level.
      if (!(this.CR() < 3)) {
        bt(3, message, "DEBUG");
      }
    }

    public void L(string message) {
      if (!(this.CR() < 2)) {
        bt(2, message, "VERB");
      }
    }

    public void c(string message) {
      if (!(this.CR() < 1)) {
        bt(1, message, "INFO");
      }
    }

    // Additional Methods.
    public bool B() { return atz >= 3 && brx; }
    /// <summary>
    /// These checks, with B above, gate the detailed logs: each needs atz of 3 or more plus its own
    /// Log* setting; v() gates the PTO message in SendHandshakePacket.
    /// </summary>
    public bool H() { return atz >= 3 && bry; }
    public bool r() { return atz >= 3 && brz; }
    public bool v() { return atz >= 3 && bsa; }
    public bool z() { return atz >= 3 && C; }

    /// <summary>
    /// X decides whether the sender is a background thread; t is cleared when it ends, which
    /// StopSenderThread waits for.
    /// </summary>
    private void StartSenderThread() {
      t = new System.Threading.Thread(new System.Threading.ThreadStart(RunSender));
      t.IsBackground = X;
      t.Name = "QUIC-Sender-Thread";
      t.Start();
    }

    private void RunSender() {
      try {
        SenderLoop();
      }
      catch (Exception ex) {
        S(sMu.K(ex), "Sender loop failed: " + sMu.e(ex));
      }
      finally {
        t = null;
      }
    }

    /// <summary>
    /// Setting M to 0 ends SenderLoop's while condition; CF is then pumped under the lock until the
    /// thread has cleared t.
    /// </summary>
    private void StopSenderThread() {
      this.M = 0;
      lock (aff) {
        while (t != null) this.CF();
      }
    }

    /// <summary>
    /// With A at 0, each pass tries Initial, then Handshake, then either an application packet once
    /// the handshake is complete or only a queued ACK before that. A value of 1 to 3 forces a send
    /// or probe at level 0 to 2 and is reset to 0 after the pass.
    /// </summary>
    private void SenderLoop() {
      while (this.M != 0) {
        lock (aff) {
          QueueFlowControlFrames();
          QueueAckFrames();
          CheckLossDetectionTimer();
          bool sent = false;
          switch (A) {
            case 0:
              sent = SendPendingPacket(0, false);
              sent = sent || SendPendingPacket(1, false);
              if (Y) {
                sent = sent || SendPendingPacket(2, false);
              }
              else {
                sent = sent || SendQueuedAck();
              }
              break;
            case 1:
              sent = SendPendingPacket(0, true);
              break;
            case 2:
              sent = SendPendingPacket(1, true);
              break;
            case 3:
              sent = SendPendingPacket(2, true);
              break;
            default: break;
          }
          A = 0;
          // With KeepAlive on and nothing sent, a forced application packet goes out when less
          // than a second of idle time remains. For example, brp 30000 and brr 100000 at time
          // 129500 leave 500, which triggers it.
          if (!sent && brp > 0L && brr > 0L && brw) {
            long remaining = brp + brr - ipw240x.x.n();
            if (remaining > 0L && remaining < 1000L) {
              sent = SendPendingPacket(2, true);
            }
          }
          // A delay of 0 or less skips sad.K and loops again at once.
          if (!sent) {
            int delay = GetSenderSleepDuration();
            if (delay > 0) sad.K(aff, delay);
          }
        }
      }
      g("Sender thread exited.");
      t = null;
    }

    /// <summary>
    /// Before the handshake completes, it returns 0. Afterwards, it returns 20 when brf.w() is 0,
    /// otherwise the time left until brf.w(), capped at 20; for example, a time now+5 gives 5, and
    /// a time already passed gives a negative value that the caller skips.
    /// </summary>
    private int GetSenderSleepDuration() {
      if (!Y) {
        return 0;
      }
      else {
        long timeout = brf.w();
        if (timeout == 0L) {
          return 20;
        }
        return Math.Min(20, (int)(timeout - ipw240x.x.n()));
      }
    }

    /// <summary>
    /// Returns whether anything went out. When force is set and nothing was pending, a probe is
    /// sent at that level and true is returned.
    /// </summary>
    private bool SendPendingPacket(int level, bool force) {
      bool sent = false;
      if (level == 0 || level == 1) {
        sent = SendHandshakePacket(level, force);
      }
      else if (level == 2) {
        sent = SendAppPacket();
      }
      if (sent) return true;
      else if (!force) return false;
      else {
        SendProbePacket(level);
        return true;
      }
    }

    /// <summary>
    /// Takes the newest ACK from R, searching from the end, and sends it in its own application
    /// packet; every other frame in R stays queued.
    /// </summary>
    private bool SendQueuedAck() {
      VG ack = null;
      for (int index = this.R.Count - 1; !(index < 0); index--) {
        VT frame = (VT)this.R[index];
        if (frame is VG) {
          ack = (VG)frame;
          this.R.RemoveAt(index);
          break;
        }
      }
      if (ack == null) return false;
      else {
        wa packet = BuildAppPacket(ack);
        SendPacket(packet);
        return true;
      }
    }

    /// <summary>
    /// Sends the first brm packet of the level. When none is queued and force is set, the unacked
    /// packet bre.j returns is rebuilt at that level with a new packet number, minus the last ACK
    /// frame it carried, and is appended to brm before sending.
    /// </summary>
    private bool SendHandshakePacket(int level, bool force) {
      int index = IndexOfPacket(brm, level);
      if (index < 0) {
        if (!force) return false;
        VM lost = bre.j(level);
        if (lost == null) return false;
        index = brm.Count;
        d frames = lost.x().T();
        for (int pos = frames.Count - 1; !(pos < 0); pos--) {
          if (frames[pos] is VG) {
            frames.RemoveAt(pos);
            break;
          }
        }
        wa retransmit = (level == 0) ? (wa)BuildInitialPacket(frames) : BuildHandshakePacket(frames);
        if (v()) {
          g("PTO timeout during handshake, resent an unacked packet: " + lost.x().ToString());
        }
        brm.Add(retransmit);
      }
      wa packet = (wa)brm[index];
      brm.RemoveAt(index);
      SendPacket(packet);
      return true;
    }

    private bool SendAppPacket() {
      wE packet = BuildQueuedAppPacket();
      if (packet == null) return false;
      else {
        SendPacket(packet);
        return true;
      }
    }

    /// <summary>
    /// The packet holds at most 1200 bytes, or brh.D() when that is smaller, and a value of 0 or
    /// less allows just one ACK frame. Frames from R come first, newest first, stopping at the
    /// first that does not fit. Streams in brl are then served while bri.hi() is positive and at
    /// least 128 bytes of room remain.
    /// </summary>
    private wE BuildQueuedAppPacket() {
      int available = 1200;
      int used = 0;
      d frames = new d();
      bool ackOnly = false;
      long window = brh.D();
      if (!(window > 0L)) {
        ackOnly = true;
      }
      else if (window < available) {
        available = (int)window;
      }
      int index = this.R.Count - 1;
      while (!(index < 0)) {
        VT frame = (VT)this.R[index];
        // In ACK-only mode, frames other than ACKs are skipped and stay in R.
        if (ackOnly && !(frame is VG)) {
        }
        else {
          int length = frame.N();
          if (used + length > available) {
            break;
          }
          frames.Add(frame);
          used += length;
          this.R.RemoveAt(index);
          if (ackOnly) {
            break;
          }
        }
        index--;
      }
      if (bri.hi() > 0L && !ackOnly && brl.Count > 0) {
        while (brl.Count > 0) {
          if (128 + used > available) {
            break;
          }
          int pos = 0;
          Cl stream = (Cl)brl[pos];
          // Streams whose S().hi() is 0 are skipped; if every remaining stream is like that,
          // stream sending stops for this packet.
          if (stream.S().hi() == 0L) {
            while (stream.S().hi() == 0L) {
              pos++;
              if (!(pos < brl.Count)) {
                break;
              }
              stream = (Cl)brl[pos];
            }
            if (!(pos < brl.Count)) {
              break;
            }
          }
          brl.RemoveAt(pos);
          int room = available - used;
          // YJ gets the room left. When it yields nothing and P() is true, the stream's closing
          // frames from m() are added instead, Yp fires and the stream leaves brd.
          VC streamFrame = stream.YJ(room);
          if (streamFrame != null) {
            frames.Add(streamFrame);
            used += streamFrame.N();
          }
          else if (stream.P()) {
            d closeFrames = stream.m();
            for (int n = 0; n < closeFrames.Count; n++) {
              VT closeFrame = (VT)closeFrames[n];
              frames.Add(closeFrame);
              used += closeFrame.N();
            }
            Yp(stream.g());
            brd.YA(stream.g());
          }
          // A stream returns to the end of brl, giving round-robin order, while it is not closing
          // and D() holds, or while it is closing but still produced a frame. Otherwise its brk
          // entry is removed so it can be queued again later.
          if (!stream.P() && stream.D() || stream.P() && streamFrame != null) {
            brl.Add(stream);
          }
          else {
            brk.Remove(stream.g());
          }
        }
      }
      if (frames.Count == 0) return null;
      else return BuildAppPacket(frames);
    }

    /// <summary>
    /// A probe carries a VE frame plus padding: 1199 for the Initial level and 3 for the Handshake
    /// and application levels.
    /// </summary>
    private void SendProbePacket(int level) {
      d frames = new d();
      frames.Add(new VE());
      wa packet = null;
      switch (level) {
        case 0:
          frames.Add(new VF(1199));
          packet = BuildInitialPacket(frames);
          break;
        case 1:
          frames.Add(new VF(3));
          packet = BuildHandshakePacket(frames);
          break;
        case 2:
          frames.Add(new VF(3));
          packet = BuildAppPacket(frames);
          break;
        default: break;
      }
      SendPacket(packet);
    }

    /// <summary>
    /// A wb frame is queued when bri.j() is true, and a wP frame for each queued stream whose
    /// S().j() is true, with its value taken from S() cast to wG.
    /// </summary>
    private void QueueFlowControlFrames() {
      if (bri.j()) {
        WW(new wb(bri.w()));
      }
      for (int index = 0; index < brl.Count; index++) {
        Cl stream = (Cl)brl[index];
        if (stream.S().j()) {
          WW(new wP(stream.g(), ((wG)stream.S()).w()));
        }
      }
    }

    /// <summary>
    /// Before the handshake completes, Initial and Handshake ACKs go to brm as packets of their
    /// own. The application ACK always goes to R, to ride with other frames.
    /// </summary>
    private void QueueAckFrames() {
      if (!Y) {
        VG initialAck = brf.y(0, true);
        if (initialAck != null) {
          brm.Add(BuildInitialPacket(initialAck));
        }
        VG handshakeAck = brf.y(1, true);
        if (handshakeAck != null) {
          brm.Add(BuildHandshakePacket(handshakeAck));
        }
      }
      VG appAck = brf.y(2, true);
      if (appAck != null) WW(appAck);
    }

    private void CheckLossDetectionTimer() {
      long timer = bre.C;
      if (timer > 0L && ipw240x.x.n() > timer) {
        bre.f();
      }
    }

    /// <summary>
    /// Builds the next handshake flight from M. In states 1 and 2, the client hello comes from
    /// bra.u with the transport parameters, plus any Initial ACK and padding to 1200; for example,
    /// a 300-byte hello and a 10-byte ACK get padding 890. State 3 wraps data the same way at the
    /// Handshake level, and state 4 sends an empty application packet at once.
    /// </summary>
    public void B(byte[] data) {
      switch (this.M) {
        case 1:
        case 2: {
          d frames = new d();
          brb.bso = brc.B();
          L("Transport Parameter: " + brb.ToString());
          byte[] clientHello = bra.u(brb);
          VV crypto = new VV(0L, clientHello);
          frames.Add(crypto);
          VG ack = brf.y(0, true);
          if (ack != null) {
            frames.Add(ack);
          }
          frames.Add(new VF(1200 - clientHello.Length - (ack == null ? 0 : ack.N())));
          wN initial = BuildInitialPacket(frames);
          bra.x(initial.a());
          brm.Add(initial);
          return;
        }
        case 3: {
          d frames = new d();
          VV crypto = new VV(0L, data);
          frames.Add(crypto);
          VG ack = brf.y(1, true);
          if (ack != null) {
            frames.Add(ack);
          }
          frames.Add(new VF(1200 - data.Length - (ack == null ? 0 : ack.N())));
          wT handshake = BuildHandshakePacket(frames);
          brm.Add(handshake);
          // When no wC was given, the Initial key is discarded once the Handshake flight is
          // queued.
          if (g()) Wr(0);
          return;
        }
        case 4: {
          wE packet = new wE();
          packet.f(brc.g());
          packet.L(bre.B++);
          packet.f(brc.g());
          SendPacket(packet);
          return;
        }
        default: return;
      }
    }

    /// <summary>
    /// Encodes into the shared bsc buffer with bra and registers the packet with bre, then hands
    /// the bytes to bqy or writes them through W. On the W path, error 135 clears brj, and CF is
    /// pumped until Yd sets brj again. Any failure is reported as error 508 through Q instead of
    /// being thrown.
    /// </summary>
    private void SendPacket(wa packet) {
      try {
        bsc.tX();
        packet.bF(bsc, bra);
        bre.w(packet);
        if (!(this.CR() < 2)) {
          L("==>" + packet.ToString());
        }
        if (bqy != null) {
          byte[] bytes = bsc.w();
          bqy.y(bytes, this.xF(), this.xd());
        }
        else {
          while (true) {
            try {
              while (!brj) {
                this.CF();
              }
              W(bsc.T(), 0, bsc.tU());
              break;
            }
            catch (sMu ex) {
              if (ex.O() == 135) {
                brj = false;
              }
              else {
                throw;
              }
            }
          }
        }
        // The first packet with e() set after a receive updates brr and clears brq, so only one
        // send per received packet restarts the idle timer.
        if (brq > 0L && packet.e()) {
          brr = ipw240x.x.n();
          brq = 0L;
        }
      }
      catch (Exception) {
        Q(508, "Failed to send packet.");
      }
    }

    /// <summary>
    /// Finds the first packet of the level's type (wN for 0, wT for 1, wE for 2) and returns -1
    /// when there is none; any other level returns index 0 of a non-empty list.
    /// </summary>
    private int IndexOfPacket(d packets, int level) {
      if (packets == null || packets.Count == 0) return -1;
      else {
        int index = 0;
        while (index < packets.Count) {
          wa packet = (wa)packets[index];
          if (level == 0) {
            if (packet is wN) {
              break;
            }
          }
          else if (level == 1) {
            if (packet is wT) {
              break;
            }
          }
          else if (level == 2) {
            if (packet is wE) {
              break;
            }
          }
          else {
            break;
          }
          index++;
        }
        return index >= packets.Count ? -1 : index;
      }
    }

    /// <summary>
    /// A lone frame is padded to 1200 minus its own length.
    /// </summary>
    private wN BuildInitialPacket(VT frame) {
      d frames = new d();
      frames.Add(frame);
      frames.Add(new VF(1200 - frame.N()));
      return BuildInitialPacket(frames);
    }

    /// <summary>
    /// Initial packets carry l, brc.B(), brc.g(), the next number from bre.Q, and the brs value
    /// that a Retry may have set.
    /// </summary>
    private wN BuildInitialPacket(d frames) {
      wN packet = new wN();
      packet.f(l);
      packet.q(brc.B());
      packet.I(brc.g());
      packet.L(bre.Q++);
      packet.u(brs);
      for (int index = 0; index < frames.Count; index++) {
        VT frame = (VT)frames[index];
        packet.x(frame);
      }
      return packet;
    }

    private wT BuildHandshakePacket(VT frame) {
      d frames = new d();
      frames.Add(frame);
      return BuildHandshakePacket(frames);
    }

    /// <summary>
    /// Handshake packets take their numbers from bre.h, a counter separate from the Initial Q and
    /// the application B.
    /// </summary>
    private wT BuildHandshakePacket(d frames) {
      wT packet = new wT();
      packet.f(l);
      packet.q(brc.B());
      packet.I(brc.g());
      packet.L(bre.h++);
      packet.q(brc.B());
      packet.I(brc.g());
      for (int index = 0; index < frames.Count; index++) {
        VT frame = (VT)frames[index];
        packet.x(frame);
      }
      return packet;
    }

    private wE BuildAppPacket(VT frame) {
      d frames = new d();
      frames.Add(frame);
      return BuildAppPacket(frames);
    }

    /// <summary>
    /// Each application packet also takes a pending ACK from brf when there is one, and its number
    /// comes from bre.B.
    /// </summary>
    private wE BuildAppPacket(d frames) {
      VG ack = brf.y(2, true);
      if (ack != null) {
        frames.Add(ack);
      }
      wE packet = new wE();
      packet.f(brc.g());
      packet.L(bre.B++);
      packet.f(brc.g());
      for (int index = 0; index < frames.Count; index++) {
        packet.x((VT)frames[index]);
      }
      return packet;
    }

    /// <summary>
    /// When g() is true, reports true once the handshake is complete or an ACK arrived in a packet
    /// with hh() of 1; otherwise always true.
    /// </summary>
    public bool Ky() {
      if (g()) {
        return Y || b;
      }
      else {
        return true;
      }
    }

    public bool Kg() { return Y; }
    public bool KX() { return brj; }
    public CP KB() { return bra; }
    public ww Kt() { return brg; }
    public wd KH() { return bri; }
    public VR Ki() { return this.s; }

    /// <summary>
    /// Gives 0 while brj is false, else the smaller of brh.D() and bri.hi().
    /// </summary>
    public long Kp() {
      if (!KX()) return 0L;
      else return Math.Min(brh.D(), bri.hi());
    }

    public void T(VM lost) { brh.w(lost.bst); }

    /// <summary>
    /// brh is given the acked packets first. In each acked application packet, stream frames go to
    /// their stream's YU, and ACK frames go to brf.a with the packet's hh() level.
    /// </summary>
    public void a(d ackedPackets) {
      brh.j(ackedPackets);
      for (int index = 0; index < ackedPackets.Count; index++) {
        VM acked = (VM)ackedPackets[index];
        wa packet = acked.x();
        if (packet is wE) {
          d frames = packet.T();
          for (int pos = 0; pos < frames.Count; pos++) {
            VT frame = (VT)frames[pos];
            if (frame is VC) {
              VC streamFrame = (VC)frame;
              Cl stream = brd.YG(streamFrame.J);
              if (stream != null) {
                stream.YU(streamFrame);
              }
              else {
                L("Discard Ack Frames: " + streamFrame.ToString());
              }
            }
            else if (frame is VG) {
              brf.a(packet.hh(), (VG)frame);
            }
          }
        }
      }
    }

    /// <summary>
    /// Lost Initial and Handshake packets get new numbers from their own counters and are queued
    /// again in brm unchanged. Lost application packets are split up: stream frames go back to
    /// their stream via YX with the stream requeued, and every other frame returns to R.
    /// </summary>
    public void z(d lostPackets) {
      brh.P(lostPackets);
      for (int index = 0; index < lostPackets.Count; index++) {
        VM lost = (VM)lostPackets[index];
        wa packet = lost.x();
        long oldNumber = packet.N();
        if (packet is wN) {
          packet.L(bre.Q++);
          brm.Add(packet);
          L("Retransmit packet: OldPkNum(" + oldNumber + "), NewPkNum(" + packet.N() + ")");
        }
        else if (packet is wT) {
          packet.L(bre.h++);
          brm.Add(packet);
          L("Retransmit packet: OldPkNum(" + oldNumber + "), NewPkNum(" + packet.N() + ")");
        }
        else if (packet is wE) {
          d frames = packet.T();
          for (int pos = 0; pos < frames.Count; pos++) {
            VT frame = (VT)frames[pos];
            if (frame is VC) {
              VC streamFrame = (VC)frame;
              Cl stream = brd.YG(streamFrame.J);
              if (stream != null) {
                stream.YX(streamFrame);
                QueueStreamForSending(stream);
              }
              else {
                L("Discard Lost Frames: " + streamFrame.ToString());
              }
            }
            else {
              this.R.Add(frame);
            }
          }
        }
        else {
          S(-1, "Unhandled loss packet for: " + packet.y());
        }
      }
    }

    /// <summary>
    /// Requests a forced send at level 0, 1 or 2 by setting A to 1, 2 or 3; an application-level
    /// request is refused unless it comes from a PTO timeout.
    /// </summary>
    public void P(int level, bool ptoTimeout) {
      lock (aff) {
        if (!ptoTimeout && level == 2) {
          S(-1, "Error: Required to sending APP ack eliciting packet when it's not PTO timeout");
          return;
        }
        switch (level) {
          case 0:
            A = 1;
            break;
          case 1:
            A = 2;
            break;
          case 2:
            A = 3;
            break;
        }
      }
    }

    public void KE() {
    }

    /// <summary>
    /// brh is told about the packets bre.q discards, queued brm packets of the level are removed,
    /// and brn or bro is set so that ProcessPacket drops later packets of that level.
    /// </summary>
    public void Wr(int level) {
      d discarded = bre.q(level);
      brh.c(discarded);
      for (int index = brm.Count - 1; !(index < 0); index--) {
        wa packet = (wa)brm[index];
        if (packet.hh() == level) brm.RemoveAt(index);
      }
      if (level == 0) {
        brn = true;
        L("Discard Initial Key");
      }
      else if (level == 1) {
        bro = true;
        L("Discard Handshake Key");
      }
    }

    public bool Kl() { return false; }

    /// <summary>
    /// Queues MAX_DATA from bri.hn(), or MAX_STREAM_DATA from the stream's own S().hn(); the stream
    /// id must exist in brd.
    /// </summary>
    public void v(bool forStream, long streamId) {
      if (!forStream) {
        WW(new Vz(bri.hn()));
      }
      else {
        Cl stream = brd.YG(streamId);
        WW(new wl(streamId, stream.S().hn()));
      }
    }

    /// <summary>
    /// bri takes the peer's bsm value. brp becomes the smaller of the two J values, so a 0 on
    /// either side, as in peer 30000 and local 0, gives 0 and turns off the idle checks. The stream
    /// limits then go to brd: the local u and F values to YJ and YU, and the peer's to YX and YZ.
    /// </summary>
    public void KM() {
      this.s = bra.KJ();
      L("Transport Parameter (Peer): " + this.s.ToString());
      bri.O(this.s.bsm);
      if (this.s.J != 0 || brb.J != 0) {
        brp = this.s.J < brb.J ? this.s.J : brb.J;
      }
      else {
        brp = 0L;
      }
      brd.YJ(brb.u);
      brd.YU(brb.F);
      brd.YX(this.s.u);
      brd.YZ(this.s.F);
    }

    /// <summary>
    /// Replays the queued application packets and, when a wC was given, completes the handshake
    /// through Kr.
    /// </summary>
    public void Ko() {
      WH(2);
      if (!g()) {
        Kr();
      }
    }

    /// <summary>
    /// Both crypto reassembly buffers are cleared before the Handshake level is discarded.
    /// </summary>
    public void Kr() {
      Y = true;
      bsd.y();
      bse.y();
      Wr(1);
    }

    public void WW(VT frame) {
      this.R.Add(frame);
    }

    /// <summary>
    /// Replays datagrams queued by G through G, calling r() on NN after each one. A failing
    /// datagram is reported and the rest still run, and the queue is cleared at the end.
    /// </summary>
    public void WH(int level) {
      if (level == 1) {
        g("Handshake key is available");
        if (bsf.Count > 0) {
          g("Pending Handshake packets count: " + bsf.Count + ", try to decrypt them");
          for (int index = 0; index < bsf.Count; index++) {
            try {
              this.G((byte[])bsf[index], xW(), this.xu());
              ((NN)this).r();
            }
            catch (Exception ex) {
              S(sMu.K(ex), "Failed to parse the queued handshake packet: " + sMu.e(ex));
            }
          }
          bsf.Clear();
        }
      }
      else if (level == 2) {
        g("App key is available");
        if (bsg.Count > 0) {
          g("Pending App packets count: " + bsg.Count + ", try to decrypt them");
          for (int index = 0; index < bsg.Count; index++) {
            try {
              this.G((byte[])bsg[index], xW(), this.xu());
              ((NN)this).r();
            }
            catch (Exception ex) {
              S(sMu.K(ex), "Failed to parse the queued App packet: " + sMu.e(ex));
            }
          }
          bsg.Clear();
        }
      }
    }

    /// <summary>
    /// brk keeps brl free of duplicates: a stream is appended only when its id is not yet a key in
    /// brk.
    /// </summary>
    private void QueueStreamForSending(Cl stream) {
      if (sad.a(brk, stream.g()) == null) {
        sad.O(brk, stream.g(), stream.g());
        brl.Add(stream);
      }
    }

    /// <summary>
    /// bra is created once and afterwards reset through KF, while every other helper is recreated.
    /// Setting fields such as bsb, i, brw and the Log* flags are left untouched.
    /// </summary>
    private void ResetState() {
      if (bra == null) {
        bra = new CP(this);
      }
      else {
        bra.KF();
      }
      this.s = null;
      brc = new Vu();
      brd = new Cs(this);
      bre = new Va(this);
      brf = new VQ(this);
      brg = new ww();
      brh = new wV(this);
      bri = new wd(this, brt, bru);
      A = 0;
      Y = false;
      b = false;
      brk = new Hashtable();
      brl = new d();
      this.R = new d();
      brm = new d();
      brn = false;
      bro = false;
      brp = -1L;
      brq = -1L;
      brr = -1L;
      brs = NN.aet;
      bsd.y();
      bse.y();
      bsf.Clear();
      bsg.Clear();
    }

    public virtual void bl(int code, string description) { // handshake finished, socket connected.
    }

    public virtual void bC(string host, int port, string description) {
    }

    public virtual void bd(int code, string description) {
    }

    public override void Q(int code, string description) {
    }

    /// <summary>
    /// Setting brj releases the wait in SendPacket that follows a 135 error.
    /// </summary>
    public override void Yd() { brj = true; }
    /// <summary>
    /// The remaining virtual methods are event hooks whose bodies are empty here.
    /// </summary>
    public virtual void bt(int level, string message, string type) { }
    public virtual void Yl(long streamId) { }
    public virtual void Yd(long streamId) { }
    public virtual void k(long streamId, byte[] data, int offset, int length) { }
    public virtual void Yp(long streamId) { }
    public virtual void YF(string value) { }
    public virtual void o(byte[] data, string first, string second, string third, bool[] cancel) { }
    public virtual void n(string id, byte[] data, string first, string second, string third, bool[] cancel) { }
    public virtual void L(string message, string details) { }
    public virtual void O(string direction, string kind, string number, int[] flags, string[] types, string[] descriptions, string[] details) { }
  }
}
