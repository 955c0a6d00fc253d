/*
 * Runs the client side of a QUIC connection. It opens the connection, drives the handshake through
 * the TLS object held in tls, turns received datagrams into packets whose frames update streams,
 * flow control, loss detection and acknowledgements, and sends outgoing data from a background
 * sender thread. Public calls store their arguments in the action* fields and run through
 * performAction under the abgr lock; senderLoop takes the same lock before it touches
 * pendingFrames, pendingPackets and scheduledStreams. Initial and Handshake packets wait in
 * pendingPackets, while 1-RTT content waits in pendingFrames and scheduledStreams until
 * buildAppPacket packs it. The state field orders the life cycle: 1 before any reply, 2 after a
 * RETRY, 3 once Handshake packets arrive, 4 connected, 5 after a local close, 7 closed, 8 when a
 * version change needs a second connect, and 0 tells the sender loop to stop.
 */
using System;
using System.Collections;

namespace ipw240p
{
  internal class JiZ : dJJ {
    /// <summary>
    /// Nothing in this class changes this flag, so I() stays true and O() false. Ld only parses
    /// datagrams while it is true.
    /// </summary>
    private bool isClient = true;
    /// <summary>
    /// Written into every new Initial and Handshake packet. reset leaves it alone, so a version
    /// picked from a version negotiation packet survives the reconnect that A(host, port) performs.
    /// </summary>
    private long quicVersion = 1L;
    /// <summary>
    /// selectVersion matches the versions offered by the peer against this list.
    /// </summary>
    private long[] supportedVersions = new long[] { 1798521807L, 1L };
    private Jsw tls = null;
    private Jnp localParams = new Jnp();
    private Jnp peerParams = null;
    private Jnh connectionIds = new Jnh();
    private Jsa streams = null;
    private Jne lossDetector = null;
    private Jnx ackManager = null;
    private Jsu rttStats = new Jsu();
    private Jsr congestionControl = null;
    private Jsn flowControl = null;
    private int state = 0;
    private System.Threading.Thread senderThread = null;
    /// <summary>
    /// 0 asks for a normal send round. 1, 2 and 3 ask for a forced send in space 0, 1 or 2;
    /// c(space, ptoTimeout) sets the value and senderLoop clears it after every round.
    /// </summary>
    private int probeRequest = 0;
    /// <summary>
    /// sendPacket clears this when a write fails with error 135 and then loops until PY sets it
    /// again. While it is false, uE reports no capacity.
    /// </summary>
    private bool senderReady = true;
    /// <summary>
    /// Set only by uZ. Until it is true, the sender skips normal 1-RTT packets and sends only
    /// pending ACKs in that space, and Ld may queue undecryptable datagrams.
    /// </summary>
    private bool handshakeConfirmed = false;
    private bool handshakeAcked = false;
    /// <summary>
    /// Keys and values are both stream ids. The table stops a stream from entering scheduledStreams
    /// twice, so the two collections must always change together, as scheduleStream, the
    /// STOP_SENDING case and buildAppPacket do.
    /// </summary>
    private System.Collections.Hashtable scheduledStreamIds = new System.Collections.Hashtable();
    private dqi scheduledStreams = new dqi();
    /// <summary>
    /// Frames waiting for the next 1-RTT packet. buildAppPacket and sendPendingAck take them from
    /// the end of the list.
    /// </summary>
    private dqi pendingFrames = new dqi();
    /// <summary>
    /// Fully built Initial and Handshake packets waiting to be sent. findPacket picks the first one
    /// of the requested space.
    /// </summary>
    private dqi pendingPackets = new dqi();
    private bool initialKeyDiscarded = false;
    private bool handshakeKeyDiscarded = false;
    /// <summary>
    /// Stays -1 until ul derives it from both sides' parameters; only a positive value turns on the
    /// idle checks in Kh, senderLoop and processPacket.
    /// </summary>
    private long idleTimeout = -1L;
    /// <summary>
    /// Set together with lastActivityTime on each received packet. sendPacket refreshes the
    /// activity time only on the first qualifying send after a receive, then zeroes this field.
    /// </summary>
    private long lastReceiveTime = -1L;
    private long lastActivityTime = -1L;
    /// <summary>
    /// Taken from a RETRY packet and copied into every Initial packet built afterwards.
    /// </summary>
    private byte[] retryToken = dof.l;
    /// <summary>
    /// Together with maxDataLimit, passed to the Jsn created in reset. These are 512 KiB and 15
    /// MiB.
    /// </summary>
    private long initialMaxData = 512L * 1024L;
    private long maxDataLimit = 15L * 1024L * 1024L;
    /// <summary>
    /// In this class these two values are only returned by j() and M().
    /// </summary>
    private long streamWindow = 512L * 1024L;
    private long maxStreamWindow = 6L * 1024L * 1024L;
    private bool keepAlive = false;
    private bool logCongestionControl = true;
    private bool logFlowControl = true;
    private bool logRtt = true;
    private bool logLossDetection = true;
    private bool logReceivedPackets = true;
    private bool useBidirectionalStream = true;
    /// <summary>
    /// Seconds. 0 makes the connect deadline fall back to k() and then to 60 seconds.
    /// </summary>
    private int connectionTimeout = 0;
    /// <summary>
    /// Seconds that cap the wait in closeConnection. A negative value removes the cap.
    /// </summary>
    private int maxCloseDelay = 3;
    /// <summary>
    /// One buffer is shared by every sendPacket call; each outgoing packet is encoded into it just
    /// before its bytes are written.
    /// </summary>
    private JnM sendBuffer = new JnM(new byte[1500]);
    /// <summary>
    /// One receiver per handshake space. Its g method reports duplicate (-1), out of order (1) or
    /// in-order data for the CRYPTO case.
    /// </summary>
    private Jrh initialCryptoReceiver = new Jrh();
    private Jrh handshakeCryptoReceiver = new Jrh();
    /// <summary>
    /// Raw datagrams that arrived before their keys were ready. eR replays them through Ld and then
    /// clears the lists.
    /// </summary>
    private dqi queuedHandshakePackets = new dqi();
    private dqi queuedAppPackets = new dqi();
    /// <summary>
    /// The action* fields carry arguments from the public send, cancel and close calls into
    /// performAction. They hold only for the call in progress.
    /// </summary>
    private long actionStreamId = 0L;
    private byte[] actionData = null;
    private int actionOffset = 0;
    private int actionLength = 0;
    private bool actionFin = false;
    private bool actionDirect = false;
    private long actionErrorCode = 0L;
    /// <summary>
    /// reset runs here so that tls, streams, lossDetector and the other helpers exist before any
    /// public call.
    /// </summary>
    public JiZ(object owner, object context) : base(owner, context) {
      reset();
    }
    public int w() {
      return (int)this.quicVersion;
    }
    /// <summary>
    /// The version is stored as given; w() casts it back to int.
    /// </summary>
    public void bz(int version) {
      this.quicVersion = version;
    }
    public Jsy eu(long streamId) {
      return streams.k(streamId);
    }
    /// <summary>
    /// True only in state 4, which a HANDSHAKE_DONE frame sets on the client.
    /// </summary>
    public bool H() {
      return state == 4;
    }
    public void eT(string value) {
      tls.ef(value);
    }
    public int t() {
      return localParams.W;
    }
    public long j() {
      return streamWindow;
    }
    public long M() {
      return maxStreamWindow;
    }
    /// <summary>
    /// Restores the connect-related settings to their defaults and rebuilds the protocol state.
    /// keepAlive, the log flags and quicVersion keep their current values.
    /// </summary>
    public override void Yd() {
      connectionTimeout = 0;
      useBidirectionalStream = true;
      maxCloseDelay = 3;
      reset();
    }
    /// <summary>
    /// Disconnects only an established connection; in any other state the call does nothing.
    /// </summary>
    public void y() {
      if (H()) {
        performAction(1);
      }
    }
    /// <summary>
    /// Opens a local stream that is bidirectional or unidirectional according to
    /// useBidirectionalStream. It throws 202 when streams.c refuses, and otherwise returns the
    /// value that later calls pass as streamId to streams.k.
    /// </summary>
    public long Q() {
      Jsy stream = streams.c(useBidirectionalStream, this.I());
      if (stream == null) {
        throw new dqJ(202, "The number of streams created exceeded the maximum allowed value");
      }

      return stream.w();
    }
    /// <summary>
    /// Same as Q, but always asks for a unidirectional stream.
    /// </summary>
    public long E() {
      Jsy stream = streams.c(false, this.I());
      if (stream == null) {
        throw new dqJ(202, "The number of streams created exceeded the maximum allowed value");
      }

      return stream.w();
    }
    /// <summary>
    /// A null or empty array is skipped silently; any other array is sent without FIN.
    /// </summary>
    public void c(long streamId, byte[] data, int offset, int length) {
      if (data == null || data.Length == 0) {
        return;
      }

      l(streamId, data, offset, length, false);
    }
    public void l(long streamId, byte[] data, int offset, int length, bool fin) {
      actionStreamId = streamId;
      actionData = data;
      actionOffset = offset;
      actionLength = length;
      this.actionFin = fin;
      performAction(2);
    }
    /// <summary>
    /// Forces sendDirect even when k() is positive. The finally block clears the flag even if
    /// sending throws, so later l calls go back to blocking mode.
    /// </summary>
    public void A(long streamId, byte[] data, int offset, int length, bool fin) {
      actionDirect = true;
      try {
        l(streamId, data, offset, length, fin);
      } finally {
        actionDirect = false;
      }
    }
    public void k(long streamId, long errorCode) {
      actionStreamId = streamId;
      actionErrorCode = errorCode;
      performAction(4);
    }
    /// <summary>
    /// Connects unless already connected. When the first attempt ends in state 8 because a version
    /// negotiation packet picked another version, a second attempt runs with the version bz stored;
    /// reset does not undo that version.
    /// </summary>
    public void A(string host, int port) {
      if (H()) {
        return;
      }

      this.GV(host);

      pj(port);

      performAction(0);

      if (state == 8) {
        performAction(0);
      }
    }
    /// <summary>
    /// After the base work, fails with 1005 once idleTimeout + lastActivityTime is below dqG.M().
    /// For example, 30000 + 1000 fails as soon as dqG.M() exceeds 31000. Zeroing lastActivityTime
    /// first makes the check fire only once.
    /// </summary>
    internal override void Kh(int value) {
      base.Kh(value);

      if (idleTimeout > 0L && lastActivityTime > 0L) {
        if (idleTimeout + lastActivityTime < dqG.M()) {
          lastActivityTime = 0L;
          throw new dqJ(1005, "Idle timeout");
        }
      }
    }
    /// <summary>
    /// When config.l() is true, each known name returns its value as text; otherwise the value from
    /// config is stored. IdleTimeout writes localParams.u, which only affects idleTimeout when ul
    /// runs during the handshake.
    /// </summary>
    protected internal override string KX(doT config) {
      if (config.GN("ConnectionTimeout")) {
        if (config.l()) {
          return connectionTimeout + "";
        }
        connectionTimeout = config.w();
      } else if (config.GN("IdleTimeout")) {
        if (config.l()) {
          return localParams.u + "";
        }
        localParams.u = config.w();
      } else if (config.GN("KeepAlive")) {
        if (config.l()) {
          return keepAlive ? "True" : "False";
        }
        keepAlive = config.c();
      } else if (config.GN("LogCongestionControl")) {
        if (config.l()) {
          return logCongestionControl ? "True" : "False";
        }
        logCongestionControl = config.c();
      } else if (config.GN("LogFlowControl")) {
        if (config.l()) {
          return logFlowControl ? "True" : "False";
        }
        logFlowControl = config.c();
      } else if (config.GN("LogRTT")) {
        if (config.l()) {
          return logRtt ? "True" : "False";
        }
        logRtt = config.c();
      } else if (config.GN("LogLossDetection")) {
        if (config.l()) {
          return logLossDetection ? "True" : "False";
        }
        logLossDetection = config.c();
      } else if (config.GN("LogReceivedPackets")) {
        if (config.l()) {
          return logReceivedPackets ? "True" : "False";
        }
        logReceivedPackets = config.c();
      } else if (config.GN("UseBidirectionalStream")) {
        if (config.l()) {
          return useBidirectionalStream ? "True" : "False";
        }
        useBidirectionalStream = config.c();
      } else if (config.GN("MaxCloseDelay")) {
        if (config.l()) {
          return maxCloseDelay + "";
        }
        maxCloseDelay = config.w();
      } else if (config.GN("EnabledCipherSuites")) {
        if (config.l()) {
          return tls.s();
        }
        tls.eh(config.r());
      } else {
        // Setters, and reads of any name other than the seven SSLNegotiated* entries, go to the
        // base class.
        if (!config.l() || (!config.GN("SSLNegotiatedVersion") && !config.GN("SSLNegotiatedCipher") && !config.GN("SSLNegotiatedCipherEncAlg") && !config.GN("SSLNegotiatedCipherSuite") && !config.GN("SSLNegotiatedKeySize") && !config.GN("SSLNegotiatedKeyExchange")) && !config.GN("SSLNegotiatedKeyExchangeSize")) {
          return base.KX(config);
        }

        // Returns "" when there is no tls object or it reports no negotiated values.
        // SSLNegotiatedCipherEncAlg is answered from the SSLNegotiatedCipher entry.
        Hashtable negotiated = null;
        if (tls != null) {
          negotiated = tls.dl();
        }

        if (negotiated == null) {
          return "";
        }

        if (config.GN("SSLNegotiatedCipherEncAlg") && negotiated.ContainsKey("SSLNegotiatedCipher")) {
          return (String)dqd.bz(negotiated, "SSLNegotiatedCipher");
        }

        if (!negotiated.ContainsKey(config.H())) {
          return "";
        }

        return (string)dqd.bz(negotiated, config.H());
      }

      // Reached after every setter branch and every read that did not return earlier.
      return "";
    }
    protected internal bool I() { return isClient; }
    protected internal bool O() { return !isClient; }
    /// <summary>
    /// Parses every packet coalesced in one datagram, stopping at the first parse failure, which is
    /// reported through I. Any other exception goes to PJ.
    /// </summary>
    public override void Ld(byte[] packet, string host, int port) {
      try {
        JnM reader = new JnM(packet);

        this.GV(host);

        pj(port);

        if (this.I()) {
          while (reader.x() > 0) {
            JsC tmpPacketHeader = null;
            // Before the handshake is confirmed, the header type is checked first. A Handshake or
            // 1-RTT header whose keys are not ready yet (tls.dQ() or tls.dg() false) sends the
            // datagram to the matching queue and stops parsing it.
            if (!this.handshakeConfirmed) {
              int headerType = JsC.l(reader);

              if (headerType == 0xE0 && !this.tls.dQ()) {
                this.queuedHandshakePackets.Add(dqp.D(packet));
                this.ef("Queueing handshake packet (" + packet.Length + "bytes) for later decryption");
                break;
              }

              if (headerType == 0x40 && !this.tls.dg()) {
                this.queuedAppPackets.Add(dqp.D(packet));
                this.ef("Queueing app packet (" + packet.Length + "bytes) for later decryption");
                break;
              }
            }

            try {
              tmpPacketHeader = JsC.M(reader, this.tls);
            } catch (Exception ex) {
              I(dqJ.D(ex), "Failed to parse the received packet: " + dqJ.l(ex));
              break;
            }

            this.processPacket(tmpPacketHeader);
          }
        }
      } catch (Exception ex) {
        PJ(ex);
      }
    }
    /// <summary>
    /// Every action runs under the abgr lock after Sz. 0 connects, 1 disconnects, 2 sends stream
    /// data and 4 cancels a stream, each reading its arguments from the action* fields.
    /// </summary>
    private void performAction(int action) {

      lock (this.abgr) {
        this.Sz();

        switch (action) {
        case 0: { // QUICConnectAction = 0;
            if (this.H()) {
              return;
            }

            this.eW("Start to connect to the remote server");

            // The helpers are rebuilt before state becomes 1, so a second connect, for example
            // after state 8, starts from fresh protocol state.
            this.reset();

            // Example: with connectionTimeout = 10, the deadline is dqG.M() + 10000. With neither
            // it nor k() positive, the deadline is 60000 ahead.
            long deadline = dqG.M() + 60 * 1000;
            if (connectionTimeout > 0) {
              deadline = dqG.M() + connectionTimeout * 1000;
            } else if (this.k() > 0) {
              deadline = dqG.M() + this.k() * 1000;
            }

            this.state = 1;

            // dP(true) and the sender thread only start when bq() is false.
            if (!bq()) {
              dP(true);
              this.startSender();
            }

            // In state 1, eS queues the first Initial packet for the sender thread.
            this.eS(null);

            // Loops on YJ until HANDSHAKE_DONE sets state 4, the deadline passes, or a version
            // change sets state 8.
            while (!this.H() && dqG.M() < deadline && state != 8) {
              this.YJ();
            }

            // State 8 ends the action without an error so A(host, port) can connect again.
            if (state == 8) {
              break;
            }

            if (!this.H()) {
              this.stopSender();
              base.dP(false);
              throw new dqJ(201, "Connection timeout");
            }

            this.eW("Connected to the remote server successfully");
          }
          break;

        // Needs an established connection and a known stream id, failing with 1006 or 202
        // otherwise.
        case 2: { // QUICStreamSendAction = 2;
            if (!this.H()) {
              throw new dqJ(1006, "Action impossible while not connected.");
            }

            Jsy tmpStream = this.streams.k(actionStreamId);
            if (tmpStream == null) {
              throw new dqJ(202, "invalid stream id");
            }

            // Data goes out directly when the caller forced it or k() is not positive; otherwise
            // the call blocks until the data has been handed over.
            if (actionDirect || !(this.k() > 0)) {
              this.sendDirect(tmpStream, this.actionData, this.actionOffset, this.actionLength, this.actionFin);
            } else {
              this.sendBlocking(tmpStream, this.actionData, this.actionOffset, this.actionLength, this.actionFin);
            }
          }
          break;

        // When the stream's qs() is true, it is given the error code and scheduled. The loop then
        // waits until another path removes the stream from streams, as buildAppPacket does after
        // sending its reset frames.
        case 4: { // QUICStreamCancelAction = 4;
            this.eW("Close stream: " + actionStreamId + ", Error: " + actionErrorCode);

            Jsy tmpStream = this.streams.k(actionStreamId);
            if (tmpStream == null) {
              throw new dqJ(202, "invalid stream id");
            }

            if (tmpStream.qs()) {
              tmpStream.D(actionErrorCode);

              this.scheduleStream(tmpStream);

              while (this.streams.k(tmpStream.w()) != null) {
                this.YJ();
              }
            }

            this.streams.n(tmpStream.w());
          }
          break;

        case 1: {// QUICDisconnectAction = 1;
            this.eW("Start to disconnect from the remote server");

            // Closes with frame type 0x1D (application close), error code 0 and an empty reason.
            Jso tmpCloseFrame = new Jso(0x1D, 0, "", 0);
            this.closeConnection(true, tmpCloseFrame);

            this.eW("Disconnect from the remote server successfully");
          }
          break;
        }
      }
    }
    /// <summary>
    /// Hands data to the stream in pieces, advancing by stream.t() after each l call. Example: with
    /// length 10000 and t() reporting 4000, the next call covers offset+4000 with length 6000.
    /// Error 135 waits on YJ until stream.A() is true, and any other error is rethrown. Once
    /// everything has been handed over, it keeps calling YJ while qq() holds.
    /// </summary>
    private void sendBlocking(Jsy stream, byte[] data, int offset, int length, bool fin) {
      int sent = 0;

      while (true) {
        if (sent < length && !stream.j()) {
          try {
            this.scheduleStream(stream);

            stream.l(data, offset + sent, length - sent, fin);
          } catch (dqJ ex) {
            if (ex.l() != 135) {
              throw ex;
            }

            while (!stream.A()) {
              this.YJ();
            }
          }

          sent += stream.t();
        } else if (stream.qq()) {
          this.YJ();
        } else {
          break;
        }
      }
    }
    /// <summary>
    /// Schedules the stream and writes once. Any error from stream.l, including 135, goes to the
    /// caller.
    /// </summary>
    private void sendDirect(Jsy stream, byte[] data, int offset, int length, bool fin) {
      this.scheduleStream(stream);

      stream.l(data, offset, length, fin);
    }
    private void abort(string reason) {

    }
    /// <summary>
    /// For a local close, stops the sender and sends the close frame itself, then waits about three
    /// RTT estimates before cleaning up. For a peer close, it throws the frame's error code and
    /// text, and the finally block still runs. In both cases the cleanup ignores its own errors, so
    /// state 7 and the Wi notification always happen.
    /// </summary>
    private void closeConnection(bool local, Jso closeFrame) {
      // A peer close that arrives while a local close is already in state 5 is ignored.
      if (!local && !this.H() && state == 5) {
        return;
      }

      try {
        stopSender();

        if (local) {
          this.sendPacket(this.appPacketFor(closeFrame));

          state = 5;
        } else {
          if (!this.H() && state == 5) {
            return;
          }

          throw new dqJ((int)closeFrame.l, closeFrame.s());
        }

        // Example: if rttStats.eJ returns 400, the wait is 1200; with maxCloseDelay = 1 it is cut
        // to 1000.
        long waitTime = 3L * rttStats.eJ(this.uf() == null ? 0 : this.uf().m);

        if (maxCloseDelay >= 0 && waitTime > maxCloseDelay * 1000) {
          waitTime = maxCloseDelay * 1000;
        }

        long deadline = waitTime + dqG.M();

        while (dqG.M() < deadline) {
          this.YJ();
        }
      } finally {
        try {
          this.streams.c();
        } catch (Exception) {
        }

        try {
          base.dP(false);
        } catch (Exception) {
        }

        state = 7;
        this.Wi((int)closeFrame.l, dqp.Cr(closeFrame.c));
      }
    }
    /// <summary>
    /// Handles the packet type first, and some types end there. Otherwise it dispatches each frame,
    /// then records the packet with ackManager and refreshes the idle timers.
    /// </summary>
    private void processPacket(JsC packet) {
      if (this.SR() >= 2) {
        this.eh("<==" + packet.ToString());
      }

      if (packet is Jsx) {
        if (packet.l() == 0) {
          this.eh("Receive Initial packet without any frames, drop it");
          return;
        }

        // Initial packets are dropped once eo(0) has discarded the Initial space.
        if (initialKeyDiscarded) {
          this.eh("Receive Initial packet after the InitialKey has been discarded, drop it");
          return;
        }

        Jsx initialPacket = (Jsx)packet;
        this.connectionIds.c(initialPacket.r());
      } else if (packet is JsM) {
        JsM retryPacket = (JsM)packet;

        // A RETRY is accepted only in state 1, so it is handled at most once per connect.
        if (state != 1) {
          this.I(1002, "Ignore duplicated RETRY packet.");
          return;
        }
        this.connectionIds.c(retryPacket.r());

        byte[] tmpRETRYPseudoPacket = retryPacket.p();
        byte[] tmpRETRYIntegrityTag = retryPacket.M();
        byte[] tmpODCID = this.connectionIds.v();
        // The expected integrity tag is computed by tls from connectionIds.v() and the pseudo
        // packet. On a mismatch, nothing is changed and the method returns.
        byte[] tmpExpectedRETRYIntegrityTag = this.tls.M(tmpODCID, tmpRETRYPseudoPacket);
        if (!dqC.x(tmpRETRYIntegrityTag, tmpExpectedRETRYIntegrityTag)) {
          this.abort("Failed to verify RETRY INTEGRITY TAG. Abort the connection.");
          return;
        }

        // After a valid RETRY, a fresh loss detector replaces the old one. The token is stored,
        // the state becomes 2, and eS queues a new Initial that carries the token; RETRY packets
        // never reach ackManager.
        this.lossDetector = new Jne(this);

        this.retryToken = retryPacket.x();
        this.state = 2;

        this.eS(null);
        return;
      } else if (packet is JsV) {
        if (handshakeKeyDiscarded) {
          this.eh("Receive Handshake packet after the HandshakeKey has been discarded, drop it");
          return;
        }

        // Any Handshake packet accepted here moves the connection to state 3, which is where eS
        // builds Handshake packets.
        state = 3;
      } else if (packet is Jsl) {

      } else if (packet is JsG) {
        // Choosing the current version again is treated as an invalid negotiation. Another match
        // switches the version and sets state 8 for A(host, port); no match fails with 1999.
        long[] offeredVersions = ((JsG)packet).l();
        long tmpPreferredVersion = this.selectVersion(offeredVersions);
        if (tmpPreferredVersion >= 0) {
          if (tmpPreferredVersion == this.quicVersion) {
            throw new dqJ(1999, "Invalid supported versions in VersionNegotiation packet");
          }

          this.eh("Current QUIC version is not supported by the server: " + this.quicVersion);
          this.eh("Reconnect to the server with a different version: " + tmpPreferredVersion);

          this.bz((int)tmpPreferredVersion);
          state = 8;
          return;
        }

        throw new dqJ(1999, "Unsupported QUIC version");
      }

      dqi frames = packet.v();
      for (int index = 0; index < frames.Count; index++) {
        JnV frame = (JnV)frames[index];

        int frameType = frame.c();
        switch (frameType) {
        case 0: // Padding
        case 1: // Ping
          break;

        case 2: // ACK
          // An ACK that arrives in a space-1 packet sets handshakeAcked, which uG accepts in place
          // of a confirmed handshake on the client.
          if (packet.PP() == 1) {
            this.handshakeAcked = true;
          }

          this.lossDetector.l(packet.PP(), (Jni)frame, dqG.M());
          break;

        case 3: { // ACK_ECN
            this.I(1999, "Receive unsupported frame: ACK_ECN");
            break;
          }

        case 4: { // ResetStream
            Jnn tmpFrame = (Jnn)frame;

            Jsy tmpStream = this.streams.k(tmpFrame.T);

            if (tmpStream == null) {
              I(1001, "Received a RESET_STREAM for an unknow stream: " + tmpFrame.T);
            } else {
              tmpStream.B(tmpFrame);
            }
          }
          break;

        case 5: { // STOP_SENDING
            Jns tmpFrame = (Jns)frame;

            // Packets returned by lossDetector.k for this stream are handled as acknowledged. The
            // stream is then taken out of both schedule collections, so buildAppPacket stops
            // sending its data.
            dqi tmpAckedPackets = this.lossDetector.k(tmpFrame.l);

            Jsy tmpStream = this.streams.k(tmpFrame.l);

            if (tmpStream == null) {
              I(1001, "Received a STOP_SENDING for an unknow stream: " + tmpFrame.l);
            } else {
              this.eG(tmpAckedPackets);

              tmpStream.x(tmpFrame);

              this.scheduledStreamIds.Remove(tmpStream.w());

              for (int k = 0; k < this.scheduledStreams.Count; k++) {
                Jsy scheduled = (Jsy)this.scheduledStreams[k];
                if (scheduled.w() == tmpStream.w()) {
                  this.scheduledStreams.RemoveAt(k);
                  break;
                }
              }
            }
          }
          break;

        case 6: { // Crypto
            Jnr tmpFrame = (Jnr)frame;

            // CRYPTO data from Initial and Handshake packets is put in order per space and passed
            // to tls.em only when a contiguous run is ready.
            if (packet is Jsx || packet is JsV) {
              Jrh tmpReceiver = (packet is Jsx) ? this.initialCryptoReceiver : this.handshakeCryptoReceiver;

              int result = tmpReceiver.g(tmpFrame.T, tmpFrame.g);
              if (result == -1) {
                this.eh("Duplicated Crypto frame: " + tmpFrame);
              } else if (result == 1) {
                this.eh("Out of order Crypto frame: " + tmpFrame);
              } else {
                byte[] data = tmpReceiver.k();

                // When the whole Initial crypto stream has been read, eR(1) replays queued
                // Handshake datagrams. Each in-order Handshake CRYPTO frame makes ul reload the
                // peer's transport parameters.
                this.tls.em(data);

                // 处理完整的握手
                if (packet is Jsx && initialCryptoReceiver.c() == data.Length) {
                  this.eR(1);
                }
                if (packet is JsV) {
                  this.ul();
                }
              }
            }

            if (packet is JsB) {
              this.WX(1001, "Ignore CRYPTO frame in the 0RTT packet.");
            }
          }
          break;

        case 7: { // NewToken
            if (this.I()) {
              this.eh("Receive NEW_TOKEN frame, ignore it");
            } else {
              this.WX(1001, "Ignore NEW_TOKEN frame sent by the client.");
            }
          }
          break;

        case 8:  // Stream
        case 9:  // Stream with FIN
        case 10: // Stream with Offset
        case 11: // Stream with Offset and FIN
        case 12: // Stream with Data Length
        case 13: // Stream with Data Length and FIN
        case 14: // Stream with Data Length and Offset
        case 15: // Stream with Data Length and Offset and FIN
          {
            Jny tmpFrame = (Jny)frame;

            // An id that streams.w reports as used is ignored; an unknown id opens a new stream.
            // If the stream cannot be created, the frame is dropped.
            Jsy tmpStream = this.streams.k(tmpFrame.zqn);
            if (tmpStream == null) {
              // A frame for a stream that was already closed is ignored.
              if (this.streams.w(tmpFrame.zqn)) {
                this.eh("Recv STREAM frame for an old stream: " + tmpFrame.zqn + ", ignore it");
                break;
              } else {
                this.eh("Open stream: " + tmpFrame.zqn);
                tmpStream = this.streams.c(tmpFrame.zqn);
                if (tmpStream == null) {
                  this.eh("Cannot create the stream for '" + tmpFrame.zqn + "'");
                  break;
                }
              }
            }

            if (!tmpFrame.s() || tmpFrame.q == 0L) {
              this.bC(tmpFrame.zqn);
            }

            // Bytes reach Jh only when stream.s returns them. The flow-control counter from D()
            // still advances by the frame's full payload length.
            if (tmpFrame.zqp.Length > 0) {
              byte[] data = tmpStream.s(tmpFrame);
              if (data != null) {
                this.Jh(tmpFrame.zqn, data, 0, data.Length);
              }

              tmpStream.D().eX(tmpFrame.zqp.Length);
            }

            // The stream is announced through bL and removed only when its y() is 3 at the time a
            // frame with B() set arrives.
            if (tmpFrame.B()) {
              if (tmpStream.y() == 3) {
                this.bL(tmpFrame.zqn);
                this.streams.n(tmpFrame.zqn);
              }
            }
          }
          break;

        case 16: // MaxData
          {
            Jna tmpFrame = (Jna)frame;

            this.flowControl.c(tmpFrame.l);
          }
          break;

        case 17: // MaxStreamData
          {
            Jnw tmpFrame = (Jnw)frame;
            Jsy tmpStream = this.streams.k(tmpFrame.s);

            if (tmpStream == null) {
              I(1001, "Received a MAX_STREAM_DATA for an unknow stream: " + tmpFrame.s);
            } else {
              tmpStream.D().c(tmpFrame.q);
            }
          }
          break;

        case 18: // MaxStreams
          {
            Jnk tmpFrame = (Jnk)frame;

            // MAX_STREAMS frames can only raise the limits; equal or lower values are ignored.
            if (tmpFrame.l > this.streams.H()) {
              this.streams.s(tmpFrame.l);
            } else {
              this.eh("Received a MAX_STREAMS frame that does not increase the stream limit, ignore it");
            }
          }
          break;

        case 19: { // BidiMaxStreams
            Jnk tmpFrame = (Jnk)frame;

            if (tmpFrame.l > this.streams.U()) {
              this.streams.U(tmpFrame.l);
            } else {
              this.eh("Received a MAX_STREAMS frame that does not increase the stream limit, ignore it");
            }
          }
          break;

        case 20: // DataBlocked
          {
            // A blocked report is answered with a fresh MAX_DATA only when flowControl.n() says
            // so.
            if (this.flowControl.n()) {
              this.Q(false, -1L);
            } else {
              this.eh("Received a DATA_BLOCKED frame, but the receive window is large enough, ignore it");
            }
          }
          break;

        case 21: // StreamDataBlocked
          {
            JnT tmpFrame = (JnT)frame;

            Jsy tmpStream = this.streams.k(tmpFrame.T);
            if (tmpStream == null) {
              I(1001, "Received a STREAM_DATA_BLOCKED for an unknow stream: " + tmpFrame.T);
            } else if (tmpStream.D().M()) {
              this.Q(true, tmpFrame.T);
            } else {
              this.eh("Received a STREAM_DATA_BLOCKED frame for stream: " + tmpFrame.T + ", but the receive window is large enough, ignore it");
            }
          }
          break;

        case 22:
        case 23:
          {
            WX(1999, "Received STREAMS_BLOCKED frame");
            break;
          }

        case 24: { // NewConnectionID
            Jsp tmpFrame = (Jsp)frame;

            this.connectionIds.c(tmpFrame.c, tmpFrame.T);
          }
          break;

        case 25: { // RetireConnectionID
            this.I(1999, "Receive unsupported frame: RETIRE_CONN_ID");
            break;
          }

        case 26: { // PathChallenge
            this.I(1999, "Receive unsupported frame: PATH_CHALLENGE");
            break;
          }

        case 27: { // PathResponse
            this.I(1999, "Receive unsupported frame: PATH_RESPONSE");
            break;
          }

        case 0x1D: // ConnectionClose (application)
        case 0x1C: // ConnectionClose
          {
            // closeConnection throws for a peer close, so later frames in this packet and the
            // ackManager step below are skipped.
            Jso tmpFrame = (Jso)frame;

            this.closeConnection(false, tmpFrame);
            break;
          }

        case 30: // HandshakeDone
          {
            // On the client this confirms the handshake and sets state 4, which ends the connect
            // wait in performAction.
            if (this.I()) {
              this.uZ();

              state = 4;

              this.WG(0, "OK");
            } else {
              this.WX(1001, "Ignore HANDSHAKE_DONE frame sent by the client.");
            }
          }
          break;

        default:
          break;
        }
      }// for

      // Only packets that reach this point are recorded here; RETRY, version negotiation and
      // dropped packets return earlier.
      ackManager.l(packet);

      if (idleTimeout > 0) {
        lastActivityTime = dqG.M();
        lastReceiveTime = lastActivityTime;
      }
    }
    /// <summary>
    /// Returns the first offered version, in the peer's order, that appears in supportedVersions.
    /// Example: offered [5, 1] gives 1. With no match it returns -1.
    /// </summary>
    private long selectVersion(long[] offeredVersions) {
      for (int offered = 0; offered < offeredVersions.Length; offered++) {
        for (int supported = 0; supported < supportedVersions.Length; supported++) {
          if (offeredVersions[offered] == supportedVersions[supported]) {
            return offeredVersions[offered];
          }
        }
      }

      return -1;
    }
    /// <summary>
    /// Reports through WX, which is empty in this class, and logs at INFO level with an ERROR
    /// prefix.
    /// </summary>
    public void I(int code, string message) {
      this.WX(code, message);
      this.eW("ERROR: " + message);
    }
    /// <summary>
    /// ef, eh and eW log at levels 3, 2 and 1; each writes only when SR() is at least that level.
    /// </summary>
    public void ef(string message) {
      if (SR() >= 3) {
        this.Lo(3, message, "DEBUG");
      }
    }
    public void eh(string message) {
      if (SR() >= 2) {
        this.Lo(2, message, "VERB");
      }
    }
    public void eW(string message) {
      if (SR() >= 1) {
        this.Lo(1, message, "INFO");
      }
    }
    /// <summary>
    /// Each of these five checks needs aayl to be at least 3 and its own Log* setting to be on.
    /// </summary>
    public bool l() {
      return this.aayl >= 3 && logCongestionControl;
    }
    public bool Z() {
      return this.aayl >= 3 && logFlowControl;
    }
    public bool uP() {
      return this.aayl >= 3 && logRtt;
    }
    public bool uu() {
      return this.aayl >= 3 && logLossDetection;
    }
    public bool uR() {
      return this.aayl >= 3 && logReceivedPackets;
    }
    /// <summary>
    /// The thread's background flag follows base.q.
    /// </summary>
    private void startSender() {
      this.senderThread = new System.Threading.Thread(runSender);
      this.senderThread.IsBackground = base.q;
      this.senderThread.Name = "QUIC-Sender-Thread";

      this.senderThread.Start();
    }
    /// <summary>
    /// Setting state to 0 ends senderLoop. The caller then loops on YJ under the lock until
    /// runSender's finally block clears senderThread.
    /// </summary>
    private void stopSender() {
      this.state = 0;

      lock (this.abgr) {
        while (this.senderThread != null) {
          YJ();
        }
      }
    }
    /// <summary>
    /// A failure in the loop is reported through I. senderThread is cleared on every exit so that
    /// stopSender can return.
    /// </summary>
    private void runSender() {
      try {
        this.senderLoop();
      } catch (Exception ex) {
        this.I(dqJ.D(ex), "Sender loop failed: " + dqJ.l(ex));
      } finally {
        this.senderThread = null;
      }
    }
    /// <summary>
    /// Each round runs under the abgr lock and first queues flow-control updates, queues ACKs and
    /// checks the loss timer. A normal round sends at most one packet, because the || chain stops
    /// at the first space that sends: Initial, then Handshake, then 1-RTT once the handshake is
    /// confirmed, or only a pending ACK before that.
    /// </summary>
    private void senderLoop() {
      while (state != 0) {
        lock (this.abgr) {
          this.queueFlowControlUpdates();
          this.queueAcks();
          this.checkLossTimer();

          bool sent = false;

          switch (this.probeRequest) {
          case 0:
            sent = sendForSpace(0, false);
            sent = sent || sendForSpace(1, false);

            if (this.handshakeConfirmed) {
              sent = sent || sendForSpace(2, false);
            } else {
              sent = sent || this.sendPendingAck();
            }

            break;

          case 1:
            sent = sendForSpace(0, true);
            break;

          case 2:
            sent = sendForSpace(1, true);
            break;

          case 3:
            sent = sendForSpace(2, true);
            break;
          }

          this.probeRequest = 0;


          // With keep-alive on, an idle round within 1000 of the idle deadline forces a 1-RTT
          // send. Example: idleTimeout 30000, last activity 100000 and dqG.M() at 129500 leave
          // 500, so a packet is sent.
          if (!sent &&
              idleTimeout > 0L && lastActivityTime > 0L && keepAlive) {
            long remaining = idleTimeout + lastActivityTime - dqG.M();

            if (remaining > 0 && remaining < 1000) {
              sent = sendForSpace(2, true);
            }
          }

          if (!sent) {
            int wait = this.getSenderWait();
            if (wait > 0) {
              dqd.ba(this.abgr, wait);
            }
          }
        }
      }

      this.ef("Sender thread exited.");

      this.senderThread = null;
    }
    /// <summary>
    /// Returns 0 until the handshake is confirmed, so nothing pauses the loop. After that it
    /// returns 20, or less when ackManager.c() reports an earlier ack time. Example: 7 ahead gives
    /// 7, and a time already passed gives 0 or less, which skips the pause.
    /// </summary>
    private int getSenderWait() {
      if (!this.handshakeConfirmed) {
        return 0;
      }

      long ackTime = this.ackManager.c();
      if (ackTime == 0) {
        return 20;
      }

      return System.Math.Min(20, (int)(ackTime - dqG.M()));
    }
    /// <summary>
    /// Space 0 or 1 sends a queued handshake packet and space 2 a built 1-RTT packet. When nothing
    /// was sent and force is set, sendProbe fills the gap, so a forced call always reports true.
    /// </summary>
    private bool sendForSpace(int space, bool force) {
      bool sent = false;

      // 生成握手包
      if (space == 0 || space == 1) {
        sent = this.sendHandshakePacket(space, force);
      }// 生成1-RTT包
      else if (space == 2) {
        sent = this.sendAppPacket();
      }

      if (sent) {
        return true;
      }

      if (!force) {
        return false;
      }

      this.sendProbe(space);
      return true;
    }
    /// <summary>
    /// Takes the newest ACK frame from pendingFrames and sends it alone in a 1-RTT packet.
    /// newAppPacket may add a further ACK from ackManager.
    /// </summary>
    private bool sendPendingAck() {
      Jni tmpAckFrame = null;

      for (int index = this.pendingFrames.Count - 1; index >= 0; index--) {
        JnV frame = (JnV)this.pendingFrames[index];
        if (frame is Jni) {
          tmpAckFrame = (Jni)frame;
          this.pendingFrames.RemoveAt(index);
          break;
        }
      }

      if (tmpAckFrame == null) {
        return false;
      }

      JsC tmpPacket = this.appPacketFor(tmpAckFrame);

      this.sendPacket(tmpPacket);
      return true;
    }
    /// <summary>
    /// Sends the first queued packet of the space. With none queued and force set, the packet from
    /// lossDetector.D(space) is rebuilt with its frames, minus the last ACK frame among them, under
    /// a new packet number, then queued and sent.
    /// </summary>
    private bool sendHandshakePacket(int space, bool force) {
      int index = this.findPacket(this.pendingPackets, space);
      if (index < 0) {
        if (!force) {
          return false;
        }

        Jnq tmpInfo = this.lossDetector.D(space);
        if (tmpInfo == null) {
          return false;
        }

        index = this.pendingPackets.Count;

        dqi tmpUnackedFrames = tmpInfo.p().v();

        for (int frameIndex = tmpUnackedFrames.Count - 1; frameIndex >= 0; frameIndex--) {
          if (tmpUnackedFrames[frameIndex] is Jni) {
            tmpUnackedFrames.RemoveAt(frameIndex);
            break;
          }
        }

        JsC tmpPacket = ((space == 0) ?
          (JsC)this.newInitialPacket(tmpUnackedFrames) :
          this.newHandshakePacket(tmpUnackedFrames));

        if (this.uu()) {
          this.ef("PTO timeout during handshake, resent an unacked packet: " + tmpInfo.p());
        }

        this.pendingPackets.Add(tmpPacket);
      }

      JsC packet = (JsC)this.pendingPackets[index];
      this.pendingPackets.RemoveAt(index);

      this.sendPacket(packet);
      return true;
    }
    private bool sendAppPacket() {
      Jsl tmpPacket = this.buildAppPacket();
      if (tmpPacket == null) {
        return false;
      }

      this.sendPacket(tmpPacket);
      return true;
    }
    /// <summary>
    /// Packs at most 1200 bytes, or the congestion window if that is smaller; example: a window of
    /// 800 sets the limit to 800. A window of zero or less allows a single ACK frame and no stream
    /// data.
    /// </summary>
    private Jsl buildAppPacket() {
      int maxSize = 1200;
      int size = 0;

      dqi frames = new dqi();

      bool ackOnly = false;
      long window = this.congestionControl.g();
      if (window <= 0) {
        ackOnly = true;
      } else if (window < maxSize) {
        maxSize = (int)window;
      }

      // Walks pendingFrames from the end and stops at the first frame that does not fit.
      for (int index = this.pendingFrames.Count - 1; index >= 0; index--) {
        JnV tmpFrame = (JnV)this.pendingFrames[index];
        if (ackOnly && !(tmpFrame is Jni)) {
          continue;
        }

        int frameSize = tmpFrame.p();
        if (size + frameSize > maxSize) {
          break;
        }

        frames.Add(tmpFrame);

        size += frameSize;

        this.pendingFrames.RemoveAt(index);

        if (ackOnly) {
          break;
        }
      }

      if (this.flowControl.Pb() > 0 &&
          !ackOnly &&
          this.scheduledStreams.Count > 0) {

        // Streams are served in list order while connection credit is positive and at least 128
        // bytes of room remain. A stream with no credit of its own is skipped, and when every
        // stream has none the loop stops.
        while (this.scheduledStreams.Count > 0) {
          if (128 + size > maxSize) {
            break;
          }

          int streamIndex = 0;

          Jsy stream = (Jsy)this.scheduledStreams[streamIndex];

          if (stream.D().Pb() == 0) {
            while (stream.D().Pb() == 0) {
              streamIndex++;

              if (streamIndex >= this.scheduledStreams.Count) {
                break;
              }

              stream = (Jsy)this.scheduledStreams[streamIndex];
            }

            if (streamIndex >= this.scheduledStreams.Count) {
              break;
            }
          }

          this.scheduledStreams.RemoveAt(streamIndex);

          int available = maxSize - size;

          Jny streamFrame = stream.H(available);
          // With no frame and j() true, the stream's reset frames go out instead, then bL is
          // called and the stream is removed from streams.
          if (streamFrame != null) {
            frames.Add(streamFrame);
            size += streamFrame.p();
          } else if (stream.j()) {
            dqi resetFrames = stream.B();
            for (int k = 0; k < resetFrames.Count; k++) {
              JnV resetFrame = (JnV)resetFrames[k];
              frames.Add(resetFrame);
              size += resetFrame.p();
            }

            this.bL(stream.w());

            this.streams.n(stream.w());
          }

          // The stream goes back to the end of the list, giving round-robin order, when j() is
          // false and s() true, or when j() is true and a frame was produced. Otherwise its id
          // leaves scheduledStreamIds.
          if (!(stream.j() || !stream.s()) || (stream.j() && streamFrame != null)) {
            this.scheduledStreams.Add(stream);
          } else {
            this.scheduledStreamIds.Remove(stream.w());
          }
        }
      }

      // null tells sendAppPacket there is nothing to send.
      if (frames.Count == 0) {
        return null;
      }

      return this.newAppPacket(frames);
    }
    /// <summary>
    /// Builds a probe of one Jnl frame plus padding in the given space. The Initial probe is padded
    /// with 1199 and the others with 3.
    /// </summary>
    private void sendProbe(int space) {
      dqi frames = new dqi();

      frames.Add(new Jnl());

      JsC packet = null;
      switch (space) {
      case 0: {
          frames.Add(new JnB(1200 - 1));
          packet = this.newInitialPacket(frames);
        }
        break;

      case 1: {
          frames.Add(new JnB(3));
          packet = this.newHandshakePacket(frames);
        }
        break;

      case 2: {
          frames.Add(new JnB(3));
          packet = this.newAppPacket(frames);
        }
        break;
      }

      this.sendPacket(packet);
    }
    /// <summary>
    /// Connection-level credit is checked first; stream-level credit is checked only for streams
    /// currently scheduled.
    /// </summary>
    private void queueFlowControlUpdates() {
      if (this.flowControl.k()) {
        this.ea(new Jnf(this.flowControl.c()));
      }

      for (int index = 0; index < this.scheduledStreams.Count; index++) {
        Jsy tmpStream = (Jsy)this.scheduledStreams[index];

        if (tmpStream.D().k()) {
          this.ea(new JnT(tmpStream.w(), tmpStream.D().c()));
        }
      }
    }
    /// <summary>
    /// Before confirmation, Initial and Handshake ACKs become packets of their own in
    /// pendingPackets. The 1-RTT ACK always joins pendingFrames.
    /// </summary>
    private void queueAcks() {
      if (!this.handshakeConfirmed) {
        Jni initialAck = this.ackManager.l(0, true);// Initial
        if (initialAck != null) {
          this.pendingPackets.Add(this.initialPacketFor(initialAck));
        }

        Jni handshakeAck = this.ackManager.l(1, true);// Handshake
        if (handshakeAck != null) {
          this.pendingPackets.Add(this.handshakePacketFor(handshakeAck));
        }
      }

      Jni appAck = this.ackManager.l(2, true);// 1-RTT
      if (appAck != null) {
        this.ea(appAck);
      }
    }
    /// <summary>
    /// Runs lossDetector.D() once its loss time L is positive and dqG.M() has passed it.
    /// </summary>
    private void checkLossTimer() {
      long lossTime = this.lossDetector.L;
      if (lossTime > 0 && dqG.M() > lossTime) {
        this.lossDetector.D();
      }
    }
    /// <summary>
    /// Builds the next handshake flight for the current state. States 1 and 2 queue an Initial
    /// packet, state 3 queues a Handshake packet, state 4 sends a short packet with no frames at
    /// once, and any other state does nothing.
    /// </summary>
    public void eS(byte[] data) {
      JsC packet = null;

      switch (state) {
      case 1:// INITIAL
      case 2:// RETRY
        {
          dqi frames = new dqi();

          // 1. 生成CryptoFrame
          //     将本地transport parameter放入数据包
          //     发送TLS协商数据
          this.localParams.H = this.connectionIds.c();
          // The crypto frame starts at offset 0 and holds the TLS data that carries the local
          // parameters. An Initial ACK is added if one is pending, then padding fills to 1200.
          // Example: 300 crypto bytes and a 10-byte ACK give 890 bytes of padding.
          this.eh("Transport Parameter: " + this.localParams);
          byte[] cryptoData = this.tls.eS(this.localParams);

          Jnr tmpCryptoFrame = new Jnr(0L, cryptoData);
          frames.Add(tmpCryptoFrame);

          // 2. 尝试生成AckFrame
          Jni tmpAckFrame = this.ackManager.l(0, true);
          if (tmpAckFrame != null) {
            frames.Add(tmpAckFrame);
          }

          // 3. 设置PADDING
          frames.Add(new JnB(1200 - cryptoData.Length - (tmpAckFrame == null ? 0 : tmpAckFrame.p())));

          Jsx tmpPacket = this.newInitialPacket(frames);

          this.tls.eW(tmpPacket.D());

          // 4. 发送数据包
          this.pendingPackets.Add(tmpPacket);
        }
        return;

      case 3:// HANDSHAKE
        {
          dqi frames = new dqi();

          // data is the caller's crypto payload, placed at offset 0 and padded to 1200 the same
          // way.
          Jnr tmpCryptoFrame = new Jnr(0L, data);
          frames.Add(tmpCryptoFrame);

          Jni tmpAckFrame = this.ackManager.l(1, true);
          if (tmpAckFrame != null) {
            frames.Add(tmpAckFrame);
          }

          frames.Add(new JnB(1200 - data.Length - (tmpAckFrame == null ? 0 : tmpAckFrame.p())));

          JsV tmpPacket = this.newHandshakePacket(frames);

          this.pendingPackets.Add(tmpPacket);

          // On the client, building the Handshake flight discards the Initial space through eo(0).
          if (this.I()) {
            this.eo(0);
          }
        }
        return;

      case 4:// SUCCESS
        {
          Jsl shortPacket = new Jsl();

          shortPacket.c(this.connectionIds.p());
          shortPacket.M(this.lossDetector.b++);
          shortPacket.c(this.connectionIds.p());

          packet = shortPacket;
        }
        break;

      default:
        return;
      }

      this.sendPacket(packet);
    }
    /// <summary>
    /// Encodes the packet into the shared buffer and registers it with lossDetector before writing,
    /// so a packet whose write then fails is still tracked. Any failure is reported as 508 and not
    /// rethrown.
    /// </summary>
    private void sendPacket(JsC packet) {
      try {
        this.sendBuffer.Yb();

        packet.mX(this.sendBuffer, this.tls);

        this.lossDetector.l(packet);

        if (this.SR() >= 2) {
          this.eh("==>" + packet);
        }

        // For a server, the bytes go to the virtual H, which is empty here. For a client, they go
        // to mY once senderReady allows. Error 135 clears senderReady and retries after PY has set
        // it again.
        if (this.O()) {
          byte[] data = this.sendBuffer.I();

          this.H(data, 0, data.Length);
        } else {
          for (; ; ) {
            try {
              while (!senderReady) {// 阻塞等待sender ready
                this.YJ();
              }

              this.mY(this.sendBuffer.j(), 0, this.sendBuffer.YP());
              break;
            } catch (dqJ ex) {
              if (ex.l() == 135) {// VWOULDBLOCK
                this.senderReady = false;
                continue;
              } else {
                throw ex;
              }
            }
          }
        }

        // Only the first qualifying send after a receive renews lastActivityTime.
        if (lastReceiveTime > 0L && packet.c()) {
          lastActivityTime = dqG.M();
          lastReceiveTime = 0;
        }
      } catch (Exception) {
        WX(508, "Failed to send packet.");
      }
    }
    protected internal virtual void H(byte[] data, int offset, int length) { }
    /// <summary>
    /// Returns the index of the first packet of the class that matches the space, or -1 for an
    /// empty list or no match. A space outside 0 to 2 returns 0 for any non-empty list.
    /// </summary>
    private int findPacket(dqi packets, int space) {
      if (packets == null || packets.Count == 0) {
        return -1;
      }

      int tmpFoundIndex = 0;

      while (tmpFoundIndex < packets.Count) {
        JsC tmpPacket = (JsC)packets[tmpFoundIndex];

        if (space == 0) {// HndpInit  = 0
          if (tmpPacket is Jsx) {
            break;
          }
        } else if (space == 1) {// HndpHandshake = 1
          if (tmpPacket is JsV) {
            break;
          }
        } else if (space == 2) {// HndpApp = 2
          if (tmpPacket is Jsl) {
            break;
          }
        } else {
          break;
        }

        tmpFoundIndex++;
      }

      return tmpFoundIndex >= packets.Count ? -1 : tmpFoundIndex;
    }
    /// <summary>
    /// Pads the single frame so that frame plus padding come to 1200 bytes.
    /// </summary>
    private Jsx initialPacketFor(JnV frame) {
      dqi frames = new dqi();
      frames.Add(frame);
      frames.Add(new JnB(1200 - frame.p()));
      return this.newInitialPacket(frames);
    }
    /// <summary>
    /// Initial packet numbers come from lossDetector.n and Handshake numbers from lossDetector.Q,
    /// each incremented per packet. The current retryToken is included.
    /// </summary>
    private Jsx newInitialPacket(dqi frames) {
      Jsx packet = new Jsx(this.quicVersion);

      packet.g(this.connectionIds.c());
      ((Jse)packet).l(this.connectionIds.p());
      packet.M(this.lossDetector.n++);
      packet.l(this.retryToken);

      for (int index = 0; index < frames.Count; index++) {
        JnV frame = (JnV)frames[index];
        packet.p(frame);
      }

      return packet;
    }
    private JsV handshakePacketFor(JnV frame) {
      dqi frames = new dqi();
      frames.Add(frame);
      return this.newHandshakePacket(frames);
    }
    private JsV newHandshakePacket(dqi frames) {
      JsV packet = new JsV(this.quicVersion);

      packet.g(this.connectionIds.c());
      packet.l(this.connectionIds.p());
      packet.M(this.lossDetector.Q++);
      packet.g(this.connectionIds.c());
      packet.l(this.connectionIds.p());

      for (int index = 0; index < frames.Count; index++) {
        JnV frame = (JnV)frames[index];
        packet.p(frame);
      }

      return packet;
    }
    private Jsl appPacketFor(JnV frame) {
      dqi frames = new dqi();
      frames.Add(frame);

      return this.newAppPacket(frames);
    }
    /// <summary>
    /// Adds any pending 1-RTT ACK from ackManager to the given frames, so probes and close packets
    /// also carry acknowledgements. Packet numbers come from lossDetector.b.
    /// </summary>
    private Jsl newAppPacket(dqi frames) {
      Jni ackFrame = this.ackManager.l(2, true);// AppData
      if (ackFrame != null) {
        frames.Add(ackFrame);
      }

      Jsl packet = new Jsl();
      packet.c(this.connectionIds.p());
      packet.M(this.lossDetector.b++);
      packet.c(this.connectionIds.p());

      for (int index = 0; index < frames.Count; index++) {
        packet.p((JnV)frames[index]);
      }

      return packet;
    }
    /// <summary>
    /// The client counts either a confirmed handshake or an ACK received in a Handshake packet; the
    /// server always returns true.
    /// </summary>
    public bool uG() {
      if (this.I()) {
        return this.handshakeConfirmed || handshakeAcked;
      }

      return true;
    }
    public bool ub() {
      return this.handshakeConfirmed;
    }
    public bool uM() {
      return this.senderReady;
    }
    public Jsw uN() {
      return this.tls;
    }
    public Jsu uy() {
      return this.rttStats;
    }
    public Jsn uQ() {
      return this.flowControl;
    }
    public Jnp uf() {
      return this.peerParams;
    }
    /// <summary>
    /// Returns 0 while writes are blocked, otherwise the smaller of the congestion window and the
    /// connection credit. Example: 5000 and 3000 give 3000.
    /// </summary>
    public long uE() {
      if (!this.uM()) {
        return 0;
      }

      return System.Math.Min(this.congestionControl.g(), this.flowControl.Pb());
    }
    public void eV(Jnq info) {
      this.congestionControl.s(info.k);
    }
    /// <summary>
    /// Congestion control sees every acknowledged packet. For 1-RTT packets, stream frames are also
    /// confirmed on their stream and ACK frames are handed to ackManager with the packet's space. A
    /// stream that no longer exists only produces a log line.
    /// </summary>
    public void eG(dqi ackedPackets) {

      this.congestionControl.x(ackedPackets);

      for (int index = 0; index < ackedPackets.Count; index++) {
        Jnq info = (Jnq)ackedPackets[index];

        JsC packet = info.p();

        if (packet is Jsl) {
          dqi frames = packet.v();

          for (int frameIndex = 0; frameIndex < frames.Count; frameIndex++) {
            JnV frame = (JnV)frames[frameIndex];

            if (frame is Jny) {
              Jny streamFrame = (Jny)frame;

              Jsy tmpStream = this.streams.k(streamFrame.zqn);
              if (tmpStream != null) {
                tmpStream.p(streamFrame);
              } else {
                this.eh("Discard Ack Frames: " + streamFrame);
              }
            } else if (frame is Jni) {
              this.ackManager.D(packet.PP(), (Jni)frame);
            }
          }
        }
      }
    }
    /// <summary>
    /// Lost Initial and Handshake packets are renumbered and queued again whole. Lost 1-RTT packets
    /// are split up: stream frames go back to their stream, which is rescheduled, and every other
    /// frame returns to pendingFrames.
    /// </summary>
    public void ei(dqi lostPackets) {
      this.congestionControl.H(lostPackets);

      for (int index = 0; index < lostPackets.Count; index++) {
        Jnq info = (Jnq)lostPackets[index];
        JsC packet = info.p();

        long oldPacketNumber = packet.p();

        // Retransmit
        if (packet is Jsx) {
          packet.M(this.lossDetector.n++);

          this.pendingPackets.Add(packet);

          this.eh("Retransmit packet: OldPkNum(" + oldPacketNumber + "), NewPkNum(" + packet.p() + ")");
        } else if (packet is JsV) {
          packet.M(this.lossDetector.Q++);

          this.pendingPackets.Add(packet);

          this.eh("Retransmit packet: OldPkNum(" + oldPacketNumber + "), NewPkNum(" + packet.p() + ")");
        }// Retransmit no ack frame
        else if (packet is Jsl) {
          dqi frames = packet.v();
          for (int frameIndex = 0; frameIndex < frames.Count; frameIndex++) {
            JnV frame = (JnV)frames[frameIndex];
            if (frame is Jny) {
              Jny streamFrame = (Jny)frame;

              Jsy tmpStream = this.streams.k(streamFrame.zqn);
              if (tmpStream != null) {
                tmpStream.O(streamFrame);
                this.scheduleStream(tmpStream);
              }
            } else {
              this.pendingFrames.Add(frame);
            }
          }
        } else {
          this.I(-1, "Unhandled loss packet for: " + packet.M());
        }
      }
    }
    /// <summary>
    /// Turns a request for space 0, 1 or 2 into probeRequest 1, 2 or 3 for the next sender round. A
    /// 1-RTT request outside a PTO timeout is rejected with an error.
    /// </summary>
    public void c(int space, bool ptoTimeout) {
      lock (this.abgr) {
        if (!ptoTimeout && space == 2) {// Short packet, retransmit need ack packet
          this.I(-1, "Error: Required to sending APP ack eliciting packet when it's not PTO timeout");
          return;
        }

        switch (space) {
        case 0:
          this.probeRequest = 1;
          break;

        case 1:
          this.probeRequest = 2;
          break;

        case 2:
          this.probeRequest = 3;
          break;
        }
      }
    }
    public void uI() {

    }
    /// <summary>
    /// Gives the space's in-flight packets from lossDetector.y to congestion control and removes
    /// that space's queued packets. The flags set here make processPacket drop later Initial or
    /// Handshake packets.
    /// </summary>
    public void eo(int space) {
      dqi discarded = this.lossDetector.y(space);
      this.congestionControl.p(discarded);

      for (int index = this.pendingPackets.Count - 1; index >= 0; index--) {
        JsC packet = (JsC)this.pendingPackets[index];
        if (packet.PP() == space) {
          this.pendingPackets.RemoveAt(index);
        }
      }

      if (space == 0) {
        this.initialKeyDiscarded = true;

        this.eh("Discard Initial Key");
      } else if (space == 1) {
        this.handshakeKeyDiscarded = true;

        this.eh("Discard Handshake Key");
      }
    }
    public bool uO() {
      return false;
    }
    /// <summary>
    /// Queues MAX_DATA with flowControl.Pe() or MAX_STREAM_DATA with the stream's Pe(). For a
    /// stream update, streamId must name an existing stream.
    /// </summary>
    public void Q(bool forStream, long streamId) {
      if (!forStream) {
        this.ea(new Jna(this.flowControl.Pe()));
      } else {
        Jsy stream = this.streams.k(streamId);
        this.ea(new Jnw(streamId, stream.D().Pe()));
      }
    }
    /// <summary>
    /// Loads the peer's parameters, sets the connection send limit from X, and applies both sides'
    /// stream limits. Example: peer idle 30000 and local 60000 give idleTimeout 30000; both zero
    /// give 0, which disables the idle checks.
    /// </summary>
    public void ul() {
      this.peerParams = this.tls.dA();
      this.eh("Transport Parameter (Peer): " + this.peerParams);

      this.flowControl.c(this.peerParams.X);

      if (this.peerParams.u != 0 || this.localParams.u != 0) {
        this.idleTimeout = (this.peerParams.u < this.localParams.u) ? this.peerParams.u : this.localParams.u;
      } else {
        this.idleTimeout = 0;
      }

      this.streams.E(this.localParams.f);
      this.streams.r(this.localParams.h);

      this.streams.s(this.peerParams.f);
      this.streams.U(this.peerParams.h);
    }
    /// <summary>
    /// App keys are ready, so queued 1-RTT datagrams are replayed. A server confirms the handshake
    /// at this point, while a client waits for HANDSHAKE_DONE.
    /// </summary>
    public void uK() {
      this.eR(2);

      if (!this.I()) {
        this.uZ();
      }
    }
    /// <summary>
    /// Marks the handshake confirmed, resets both crypto receivers and discards the Handshake
    /// space.
    /// </summary>
    public void uZ() {
      this.handshakeConfirmed = true;

      this.initialCryptoReceiver.n();
      this.handshakeCryptoReceiver.n();

      this.eo(1);
    }
    public void ea(JnV frame) {
      this.pendingFrames.Add(frame);
    }
    /// <summary>
    /// Levels 1 and 2 replay queued Handshake or 1-RTT datagrams through Ld with the stored host
    /// and port, calling B after each one. A failure is reported and the next datagram is tried;
    /// the queue is cleared afterwards. Level 0 does nothing.
    /// </summary>
    public void eR(int keyLevel) {
      if (keyLevel == 0) {// Init

      } else if (keyLevel == 1) {// Handshake
        this.ef("Handshake key is available");

        if (queuedHandshakePackets.Count > 0) {
          this.ef("Pending Handshake packets count: " + queuedHandshakePackets.Count + ", try to decrypt them");
          for (int index = 0; index < queuedHandshakePackets.Count; index++) {
            try {
              this.Ld((byte[])queuedHandshakePackets[index], this.CM(), this.CA());
              this.B();
            } catch (Exception ex) {
              this.I(dqJ.D(ex), "Failed to parse the queued handshake packet: " + dqJ.l(ex));
            }
          }

          queuedHandshakePackets.Clear();
        }
      } else if (keyLevel == 2) {// App

        this.ef("App key is available");

        if (queuedAppPackets.Count > 0) {
          this.ef("Pending App packets count: " + queuedAppPackets.Count + ", try to decrypt them");
          for (int index = 0; index < queuedAppPackets.Count; index++) {
            try {
              this.Ld((byte[])queuedAppPackets[index], this.CM(), this.CA());
              this.B();
            } catch (Exception ex) {
              this.I(dqJ.D(ex), "Failed to parse the queued App packet: " + dqJ.l(ex));
            }
          }
          queuedAppPackets.Clear();
        }

      }
    }
    /// <summary>
    /// Adds the stream only if its id is not yet in scheduledStreamIds, so repeated calls keep one
    /// entry.
    /// </summary>
    private void scheduleStream(Jsy stream) {
      if (dqd.bz(this.scheduledStreamIds, stream.w()) == null) {
        dqd.c(this.scheduledStreamIds, stream.w(), stream.w());
        this.scheduledStreams.Add(stream);
      }
    }
    /// <summary>
    /// The tls object is created once and afterwards reset through dv. All other protocol helpers,
    /// queues, flags and timers are rebuilt, while state, quicVersion and the configuration fields
    /// keep their values.
    /// </summary>
    private void reset() {
      if (this.tls == null) {
        this.tls = new Jsw(this);
      } else {
        this.tls.dv();
      }

      this.peerParams = null;

      this.connectionIds = new Jnh();

      this.streams = new Jsa(this);
      this.lossDetector = new Jne(this);
      this.ackManager = new Jnx(this);
      this.rttStats = new Jsu();
      this.congestionControl = new Jsr(this);
      this.flowControl = new Jsn(this, this.initialMaxData, this.maxDataLimit);

      this.probeRequest = 0;

      this.handshakeConfirmed = false;
      this.handshakeAcked = false;

      this.scheduledStreamIds = new Hashtable();
      this.scheduledStreams = new dqi();
      this.pendingFrames = new dqi();
      this.pendingPackets = new dqi();

      this.initialKeyDiscarded = false;
      this.handshakeKeyDiscarded = false;

      this.idleTimeout = -1;
      this.lastReceiveTime = -1;
      this.lastActivityTime = -1;

      this.retryToken = dof.l;

      this.initialCryptoReceiver.n();
      this.handshakeCryptoReceiver.n();

      this.queuedHandshakePackets.Clear();
      this.queuedAppPackets.Clear();
    }


    public virtual void WG(int statusCode, string description) { }
    public virtual void Li(string host, int port, string message) { }
    public virtual void Wi(int statusCode, string description) { }
    public override void WX(int errorCode, string description) { }
    /// <summary>
    /// Re-enables writing, which releases the wait loop in sendPacket.
    /// </summary>
    public override void PY() {
      this.senderReady = true;
    }
    public virtual void Lo(int logLevel, string message, string logType) { }
    public virtual void bh(long streamId) { }
    public virtual void bC(long streamId) { }
    public virtual void Jh(long streamId, byte[] data, int offset, int length) { }
    public virtual void bL(long streamId) { }
    public virtual void bf(string value) { }
    public virtual void To(byte[] certEncoded, string certSubject, string certIssuer, string status, bool[] accept) { }
    public virtual void l(string remoteHost, byte[] certEncoded, string certSubject, string certIssuer, string status, bool[] accept) { }
    public virtual void U(string name, string value) { }
    public virtual void o(string first, string second, string third, int[] numbers, string[] names, string[] values, string[] details) { }
  }
}
