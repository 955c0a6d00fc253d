/*
 * Serves TFTP read and write requests. Ld hands each received packet to a decoder that switches on
 * the opcode under the abgr lock. Read requests stream a local file, bytes or application stream
 * out block by block, and write requests store incoming blocks. Per-peer state lives in JyT
 * objects in the connections table, keyed by a hash of host and port; these are created on RRQ/WRQ
 * and removed only by ManageComplete. A thread started when listening begins wakes every 500 ms to
 * resend unacknowledged DATA or to end connections past their deadline. Progress, errors and a
 * byte-level packet trail are reported through the owner's events.
 */
namespace ixdezo {
using System;
using System.Collections;
using System.Globalization;
using System.IO;
using System.Threading;

/// <summary>
/// Packet handling, sending, resending and completion all synchronise on the inherited abgr lock.
/// </summary>
sealed class TFTPServer : dJJ {

  private Jfd owner = null;

  /// <summary>
  /// Timeout counts extra resend intervals. With the defaults 3 and 5, the deadline is (3 + 1) * 5
  /// = 20 seconds unless the client sent a timeout option.
  /// </summary>
  private int timeout = 3;
  private int resendInterval = 5;

  /// <summary>
  /// blockSize is used when the client sends no blksize option or one below 8. defaultRollOver is
  /// set through DefaultRollOverNumber in KX.
  /// </summary>
  private int blockSize = 512;
  private int defaultRollOver = 0;

  /// <summary>
  /// Maps getPIKey(host, port) to a JyT from the accepted request until ManageComplete removes it.
  /// </summary>
  private Hashtable connections = new Hashtable();
  /// <summary>
  /// Both buffers are reused for every packet, so they are only touched while abgr is held.
  /// </summary>
  private Jxo inBuffer = new Jxo();
  private Jxo outBuffer = new Jxo();

  private String localDir = "";
  /// <summary>
  /// When false, aajq and P are left open if the connection's bz() or bN() stream is set.
  /// </summary>
  private bool closeStreamAfterTransfer = true;

  private Thread senderThread = null;
  /// <summary>
  /// Set through IgnoreClientTimeout in KX. When true, a client's timeout option is neither
  /// honoured nor echoed in the OACK.
  /// </summary>
  private bool ignoreClientTimeout = false;

  public TFTPServer(Object owner, Object context) : base(owner, context) {
    // The owner is kept only when it is a Jfd; otherwise every event helper below does nothing.
    if (owner is Jfd) {
      this.owner = (Jfd)owner;
    }
    pp(69);
  }

  /// <summary>
  /// Both go through dP, so starting also launches the resend thread.
  /// </summary>
  public void doStart() { this.dP(true); }

  public void doStop() { this.dP(false); }

/// <summary>
  /// True if the component is listening.
  /// </summary>
  public bool Listening { get { return this.bq(); } }
  /// <summary>
  /// The number of resend intervals, beyond the first, after which an unacknowledged transfer times out.
  /// </summary>
  public int Timeout { get { return this.timeout; } set { this.timeout = value; } }
  /// <summary>
  /// The interval of time in seconds to resend response packets.
  /// </summary>
  public int ResendInterval { get { return this.resendInterval; } set { this.resendInterval = value; } }
  /// <summary>
  /// The local directory to save file.
  /// </summary>
  public string LocalDir { get { return this.localDir; } set { this.localDir = value; } }
  /// <summary>
  /// The collection of connections.
  /// </summary>
  public Hashtable Connections { get { return this.connections; } }

  /// <summary>
  /// Any exception escaping packet handling is passed to PJ instead of propagating to the caller.
  /// </summary>
  public override void Ld(byte[] bytes, string host, int port) { try { this.ReceivePacketImpl(bytes, host, port); } catch (Exception e) { PJ(e); } }

  /// <summary>
  /// Because SenderThread holds the same lock, a resend never runs in the middle of handling a
  /// packet. RRQ and WRQ create a connection, DATA and ACK advance it, and ERROR ends it.
  /// </summary>
  private void ReceivePacketImpl(byte[] bytes, string host, int port) {
    lock (abgr) {

      inBuffer.w(bytes);

      inBuffer.A();
      switch (inBuffer.U()) {
        case 1: // [RRQ]
          string readFile = ReadString(inBuffer);
          string readMode = ReadString(inBuffer);

          int readBlockSize = this.blockSize;
          int readRollOver = this.defaultRollOver;

          int readTimeout = -1;

          bool sendSize = false;

          dqi readOptions = new dqi();

          // Options follow as name/value string pairs until the packet is used up. Only recognised
          // options are copied into readOptions, which later becomes the OACK; unknown names are
          // skipped.
          while (inBuffer.x() > 0) {
            try {
              string optionName = ReadString(inBuffer);
              string optionValue = ReadString(inBuffer);

              if (optionName.ToLower(CultureInfo.InvariantCulture).Equals("blksize")) {
                try {
                  readBlockSize = int.Parse(optionValue);
                  // A size below 8 falls back to the default and, through continue, is left out of
                  // the OACK.
                  if (readBlockSize < 8) {
                    readBlockSize = this.blockSize;
                    continue;
                  }
                  // Larger sizes are clamped and the OACK echoes the clamped value: a request for
                  // 70000 gets 65464 back.
                  if (readBlockSize > 65464) {
                    readBlockSize = 65464;
                    optionValue = "65464";
                  }
                  readOptions.Add(optionName);
                  readOptions.Add(optionValue);
                }
                catch (Exception ) { }
              }
              else if (optionName.ToLower(CultureInfo.InvariantCulture).Equals("rollover")) {
                readRollOver = int.Parse(optionValue);
                readOptions.Add(optionName);
                readOptions.Add(optionValue);
              }
              else if (optionName.ToLower(CultureInfo.InvariantCulture).Equals("tsize")) {
                sendSize = true;
                readOptions.Add(optionName);
                readOptions.Add(optionValue);
              }
              else if (optionName.ToLower(CultureInfo.InvariantCulture).Equals("timeout") && !ignoreClientTimeout) {
                readTimeout = int.Parse(optionValue);
                readOptions.Add(optionName);
                readOptions.Add(optionValue);
              }
            } catch (Exception ex) {
              // A malformed pair, such as a non-numeric rollover, reports error 124 and stops
              // reading further options, keeping those already accepted.
              WX(124, "Failed to read options：" + dqJ.l(ex));
              break;
            }
          }

          // An existing key means either a live transfer from this host and port or a repeat of a
          // request that has not yet sent data.
          String readKey = getPIKey(host, port);
          if (connections.ContainsKey(readKey)) {
            JyT pending = (JyT)dqd.bz(connections, readKey);
            if (pending == null || pending.aajq == null || pending.J != null) {
              Log(readKey, "Ignore [RRQ] packet because the connection already be connected.");
              return;
            }
            // the client repeated its request before any data was sent (its OACK was lost): start it over
            ManageComplete(readKey, 0, "Request repeated.");
          }
          notifyPITrail(readKey, false, "[RRQ]", bytes);

          // The handler may set accept[0] to false. A refused request gets error 0 and no
          // connection; direction 0 is passed for RRQ and 1 for WRQ.
          bool[] readAccept = { true };
          this.fireConnectionRequest(host, port, readFile, readMode, 0, readAccept);

          if (!readAccept[0]) {
            sendErrorPacket(host, port, 0, "server refuse the client");
          }
          else {
            // A name resolving outside LocalDir gets error 2 and creates no connection.
            string readPath = ResolveLocalPath(readFile);
            if (readPath == null) {
              sendErrorPacket(host, port, 2, getError(2));
              Log(readKey, "Ignore [RRQ] packet because the file is outside the local directory.");
              return;
            }
            JyT readConn = new JyT(readKey, host, port, readPath, null, null, readFile, readMode, true, readBlockSize, readRollOver, readTimeout);
            dqd.c(connections, readKey, readConn);
            fireConnected(readKey, 0, "OK");
            Log(readKey, "[CONNECTED] OK");

            notifyStartTransfer(readKey, 1);

            // The source is chosen in this order: eX() bytes if not empty, then the bz() stream,
            // then the file at bG(). An empty bG() or an IOException ends the connection with code
            // 126.
            if (readConn.eX() == null || readConn.eX().Length == 0) {
              if (readConn.bz() == null) {
                if (readConn.bG().Length == 0) {
                  sendErrorPacket(host, port, 1, "A valid local file must be provided for RRQ operations.");
                  ManageComplete(readKey, 126, "A valid local file must be provided for RRQ operations.");
                  return;
                }

                try {
                  readConn.aajq = (dCh)(Stream)new dqw(new dCq(readConn.bG()));
                }
                catch (IOException ) {
                  sendErrorPacket(host, port, 1, "A valid local file must be provided for RRQ operations.");
                  ManageComplete(readKey, 126, "A valid local file must be provided for RRQ operations.");
                  return;
                }

                // The client's tsize value is replaced by the local file's size before the OACK is
                // built. With bytes or an application stream it is echoed unchanged.
                if (sendSize) {
                  String size = new dqB(readConn.bG()).A().ToString();
                  for (int i = 0; i < readOptions.Count; i += 2) {
                    if (((String)readOptions[i]).ToLower(CultureInfo.InvariantCulture).Equals("tsize")) {
                      readOptions.y(size, i + 1);
                      break;
                    }
                  }
                }
              }
              else {
                readConn.aajq = readConn.bz();
              }
            }
            else {
              readConn.aajq = new dCd(readConn.eX());
            }

            try {
              // Failures are ignored; sendDataPacket computes a percentage only while f is
              // positive.
              readConn.f = readConn.aajq.KV();
            }
            catch (Exception ) { }

            // With options, block 1 waits for the client's ACK 0. RefreshWriteTimeout makes s
            // equal q, so the OACK is not resent and the connection times out if that ACK never
            // arrives. Without options, block 1 goes out at once.
            if (readOptions.Count > 0) {
              RefreshWriteTimeout(readConn);
              sendOACKPacket(readConn, host, port, readOptions);
            }
            else {
              this.sendDataPacket(readConn, false);
            }
          }

          break;
        case 2: // [WRQ]
          String writeFile = ReadString(inBuffer);
          String writeMode = ReadString(inBuffer);

          int writeBlockSize = this.blockSize;
          int writeRollOver = this.defaultRollOver;

          int writeTimeout = -1;

          dqi writeOptions = new dqi();

          // Same option handling as RRQ, except that tsize is not recognised.
          while (inBuffer.x() > 0) {
            try {
              string optionName = ReadString(inBuffer);
              string optionValue = ReadString(inBuffer);

              if (optionName.ToLower(CultureInfo.InvariantCulture).Equals("blksize")) {
                try {
                  writeBlockSize = int.Parse(optionValue);
                  if (writeBlockSize < 8) {
                    writeBlockSize = this.blockSize;
                    continue;
                  }
                  if (writeBlockSize > 65464) {
                    writeBlockSize = 65464;
                    optionValue = "65464";
                  }
                  writeOptions.Add(optionName);
                  writeOptions.Add(optionValue);
                }
                catch (Exception ) { }
              }
              else if (optionName.ToLower(CultureInfo.InvariantCulture).Equals("rollover")) {
                writeRollOver = int.Parse(optionValue);
                writeOptions.Add(optionName);
                writeOptions.Add(optionValue);
              }
              else if (optionName.ToLower(CultureInfo.InvariantCulture).Equals("timeout") && !ignoreClientTimeout) {
                writeTimeout = int.Parse(optionValue);
                writeOptions.Add(optionName);
                writeOptions.Add(optionValue);
              }
            } catch (Exception ex) {
              WX(124, "Failed to read options：" + dqJ.l(ex));
              break;
            }
          }

          String writeKey = getPIKey(host, port);
          // Unlike RRQ, any existing connection for this host and port causes a repeated WRQ to be
          // ignored.
          if (connections.ContainsKey(writeKey)) {
            Log(writeKey, "Ignore [WRQ] packet because the connection already be connected.");
            return;
          }
          notifyPITrail(writeKey, false, "[WRQ]", bytes);

          bool[] writeAccept = { true };
          this.fireConnectionRequest(host, port, writeFile, writeMode, 1, writeAccept);

          if (!writeAccept[0]) {
            sendErrorPacket(host, port, 0, "server refuse the client");
          }
          else {
            string writePath = ResolveLocalPath(writeFile);
            if (writePath == null) {
              sendErrorPacket(host, port, 2, getError(2));
              Log(writeKey, "Ignore [WRQ] packet because the file is outside the local directory.");
              return;
            }
            JyT writeConn = new JyT(writeKey, host, port, writePath, null, null, writeFile, writeMode, false, writeBlockSize, writeRollOver, writeTimeout);
            dqd.c(connections, writeKey, writeConn);
            fireConnected(writeKey, 0, "OK");
            Log(writeKey, "[CONNECTED] OK");

            notifyStartTransfer(writeKey, 0);

            // Writes go to the application's bN() stream when set, otherwise to a new dCC on bG().
            if (writeConn.bN() == null) {
              if (writeConn.bG().Length == 0) {
                sendErrorPacket(host, port, 1, "A valid local file must be provided for WRQ operations.");
                ManageComplete(writeKey, 126, "A valid local file must be provided for WRQ operations.");
                return;
              }

              try {
                writeConn.P = new dCC(writeConn.bG());
              }
              catch (IOException ) {
                sendErrorPacket(host, port, 1, "A valid local file must be provided for WRQ operations.");
                ManageComplete(writeKey, 126, "A valid local file must be provided for WRQ operations.");
                return;
              }
            }
            else {
              writeConn.P = writeConn.bN();
            }
            // For writes the server only waits: with s equal to q, SenderThread ends the
            // connection with Timeout once the deadline passes without a new DATA block.
            RefreshWriteTimeout(writeConn);

            if (writeOptions.Count > 0) {
              sendOACKPacket(writeConn, host, port, writeOptions);
            }
            else {
              // ACK 0 confirms a plain WRQ; when options were given, the OACK plays that role.
              sendACKPacket(host, port, 0);
            }
          }

          break;
        case 3: // [DATA]
          String key1 = getPIKey(host, port);
          int block1 = (int)(inBuffer.vx(2) & 0xffffffffL);
          byte[] data1 = inBuffer.v();

          if (!connections.ContainsKey(key1)) {
            Log(key1, "Ignore [DATA]<" + block1 +"> packet because the connection does not exist.");
            sendErrorPacket(host, port, 0, "the connection does not exist");
            return;
          }

          notifyPITrail(key1, false, "[DATA]<" + block1 + ">", bytes);

          JyT con = (JyT)dqd.bz(connections, key1);

          try {
            // The expected block is X + 1, or aajn once X has reached 65535. Any other number,
            // such as a retransmitted block, is ACKed again but not written, so the client can
            // move on.
            if (block1 != (con.X == 65535 ? con.aajn : con.X + 1)) {
              WX(124, "[" + key1 + "] Ignore duplicate block <" + block1 + "> on the connection");
              sendACKPacket(host, port, block1);
              break;
            }

            con.P.bN(data1);
            sendACKPacket(host, port, block1);

            AddBlockNumber(con);
            RefreshWriteTimeout(con);

            // The running byte count assumes full blocks before this one: block 3 with size 512
            // and 100 bytes gives 2 * 512 + 100 = 1124.
            notifyTransfer(key1, 0, (long)((block1 - 1) * con.eT() + data1.Length), -1, data1);

            // A block shorter than eT() is the last one. A file that is an exact multiple of the
            // size therefore ends with an empty block.
            if (data1.Length < con.eT())
              ManageComplete(key1, 0, "OK");
          } catch (Exception ex) {
            // A write failure sends error 0 to the client and ends the connection with code 128.
            string errorMsg1 = "[" + key1 + "] Failed to write file: " + dqJ.l(ex);
            sendErrorPacket(host, port, 0, errorMsg1);
            ManageComplete(key1, 128, errorMsg1);
            return;
          }
          break;
        case 4: // [ACK]
          String key2 = getPIKey(host, port);
          int block2 = (int)(inBuffer.vx(2) & 0xffffffffL);

          if (connections.ContainsKey(key2)) {
            notifyPITrail(key2, false, "[ACK]<" + block2 + ">", bytes);
            JyT con1 = (JyT)dqd.bz(connections, key2);

            // An ACK for the block just sent advances the transfer. ACK 0 with nothing sent yet
            // answers the OACK; otherwise a short last block means the client has everything.
            if (block2 == con1.X) {
              if (block2 == 0 && (con1.J == null)) {
                sendDataPacket(con1, false);
              }
              else if (con1.J.Length < con1.eT()) {
                ManageComplete(key2, 0, "OK");
              }
              else {
                sendDataPacket(con1, false);
              }
            }
            else if (block2 == (con1.X - 1)) {
              Log(con1.v, "resend the [DATA]<" + con1.X + "> packet (previous ACK is received again)...");
              string block3RemoteHost = con1.ba();
              int block3RemotePort = con1.bR();
              sendDataPacket(block3RemoteHost, block3RemotePort, con1.X, con1.J);
            }
          }
          else {
            Log(key2, "Ignore [ACK] packet because the connection does not exist.");
          }
          break;
        case 5: // [ERROR]
          String key4 = getPIKey(host, port);
          int errorCode = inBuffer.U();

          // A packet holding only the terminator counts as having no message, so getError supplies
          // the text.
          if (inBuffer.x() == 1) {
            inBuffer.j(1);
          }

          String errorMsg = (inBuffer.x() == 0) ? getError(errorCode) : ReadString(inBuffer);

          if (connections.ContainsKey(key4)) {
            notifyPITrail(key4, false, "[ERROR]", bytes);
            ManageComplete(key4, errorCode, errorMsg);
          }
          else {
            Log(key4, "Ignore [ERROR] packet because the connection does not exist.");
          }
          break;
      }
    }
  }

  /// <summary>
  /// Returns LocalDir combined with fileName, or null when the full path lies outside LocalDir (the
  /// working directory when LocalDir is empty). The comparison ignores case and requires a
  /// separator after the base. With base /srv/tftp, ../x, a rooted /etc/x and a resolved
  /// /srv/tftp2/x are all refused. The combined path is returned, not the full one.
  /// </summary>
  private String ResolveLocalPath(String fileName) {
    String dir = localDir ?? "";
    String combined = Path.Combine(dir, fileName);
    String baseDir = Path.GetFullPath(dir.Length == 0 ? "." : dir);
    String fullPath = Path.GetFullPath(Path.Combine(baseDir, fileName));
    String trimmedBase = baseDir.TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
    if (fullPath.TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar).Equals(trimmedBase, StringComparison.OrdinalIgnoreCase)) {
      return combined;
    }
    if (!fullPath.StartsWith(trimmedBase + Path.DirectorySeparatorChar, StringComparison.OrdinalIgnoreCase)) {
      return null;
    }
    return combined;
  }

  private String getPIKey(String remoteHost, int remotePort) {
    // The string's hash is widened to long and masked to 32 bits, so the key is never negative: a
    // hash of -5 becomes 4294967291.
    return (((remoteHost + ":" + remotePort).GetHashCode()) & (0xffffffffL)).ToString();
  }

  /// <summary>
  /// Later calls for a key that has already been removed do nothing. Taking abgr again is allowed
  /// because Monitor locks are re-entrant, and most callers already hold it.
  /// </summary>
  void ManageComplete(String key, int error, String desc) {
    lock (abgr) {
      if (connections.ContainsKey(key)) {
        JyT conn = (JyT)dqd.bz(connections, key);
        // aajr stays empty on success and holds the description on failure.
        conn.aajr = (error == 0) ? "" : desc;
        notifyEndTransfer(key, conn.eu() ? 1 : 0);
        // aajq is closed when bz() is null or closeStreamAfterTransfer is true; P follows the same
        // rule with bN(). Close errors are ignored, and the field is cleared either way.
        if (conn.aajq != null && (conn.bz() == null || closeStreamAfterTransfer)) {
          try {
            conn.aajq.KG();
          }
          catch (Exception ) { }
          finally {
            conn.aajq = null;
          }
        }
        if (conn.P != null && (conn.bN() == null || closeStreamAfterTransfer)) {
          try {
            conn.P.KG();
          }
          catch (Exception ) { }
          finally {
            conn.P = null;
          }
        }
        if (error != 0) {
          WX(error, "[" + key + "] Error: " + desc);
        }
        // The entry is removed before Disconnected fires, so a handler already sees the connection
        // gone.
        connections.Remove(key);
        fireDisconnected(key, error, desc);
        Log(key, "[DISCONNECT] " + desc);
      }
    }
  }

  private void sendErrorPacket(String remoteHost, int remotePort, int errorCode, String errorMessage) {
    lock (abgr) {
      // Each send resets the shared outBuffer, writes the opcode and fields, then sets the target
      // host and port before sending.
      outBuffer.Yb();
      outBuffer.g(5);
      outBuffer.g(errorCode);
      WriteString(outBuffer, errorMessage);
      this.GV(remoteHost);
      pj(remotePort);

      t(outBuffer.I());
      notifyPITrail(getPIKey(remoteHost, remotePort), true, "[ERROR]", outBuffer.I());
    }
  }

  private void sendACKPacket(String remoteHost, int remotePort, int blockNum) {
    lock (abgr) {
      outBuffer.Yb();
      outBuffer.g(4);
      outBuffer.g(blockNum);
      this.GV(remoteHost);
      pj(remotePort);

      t(outBuffer.I());
      notifyPITrail(getPIKey(remoteHost, remotePort), true, "[ACK]<" + blockNum + ">", outBuffer.I());
    }
  }

  private void sendDataPacket(JyT data, bool isResend) {
    lock (abgr) {
      String remoteHost = data.ba();
      int remotePort = data.bR();

      // J is allocated once at the negotiated block size and reused until a short read replaces
      // it.
      if (data.J == null) data.J = new byte[data.eT()];

      if (!isResend) {
        try {
          int length = data.aajq.bX(data.J);
          // Trimming a short read leaves J.Length below eT(), which the ACK handler treats as the
          // final block.
          if (length < data.J.Length) data.J = dqp.l(data.J, 0, length);

          AddBlockNumber(data);
          sendDataPacket(remoteHost, remotePort, data.X, data.J);

          // SenderThread compares s with dqG.M() to decide when to resend, and q is the give-up
          // point. q comes from the client's timeout option in seconds when given, otherwise from
          // (Timeout + 1) * ResendInterval seconds.
          data.s = dqG.M() + ResendInterval * 1000;

          if ((data.aajp) > 0)
            data.q = dqG.M() + (data.aajp) * 1000;
          else
            data.q = dqG.M() + (long)((Timeout + 1) * ResendInterval * 1000);

          data.aajo = 1;

          data.N = data.N + length;
          // N accumulates bytes sent. The percentage is 100 * N / f when f is positive (1024 of
          // 4096 gives 25), otherwise -1.
          notifyTransfer(data.v, 1, data.N, (data.f > 0) ? 100 * data.N / data.f : -1, data.J);
        }
        catch (Exception ex) {
          string errorMsg = "[" + data.v + "] Failed to read file: " + dqJ.l(ex);
          sendErrorPacket(remoteHost, remotePort, 0, errorMsg);
          ManageComplete(data.v, 129, errorMsg);
        }
      }
      else {
        // Once the next resend point reaches q, the transfer ends with code 124. Otherwise the
        // same block is resent and s moves one interval on, so with the defaults a block is resent
        // three times before the deadline.
        if (data.s >= data.q) {
          sendErrorPacket(remoteHost, remotePort, 0, "Timeout.");
          ManageComplete(data.v, 124, "Timeout.");
        }
        else {
          Log(data.v, "resend the [DATA]<" + data.X + "> packet (ACK is not received)...");
          sendDataPacket(remoteHost, remotePort, data.X, data.J);
          data.s = dqG.M() + ResendInterval * 1000;
        }
      }
    }
  }

  private void sendOACKPacket(JyT data, String remoteHost, int remotePort, dqi options) {
    lock (abgr) {
      string output = "";
      outBuffer.Yb();
      outBuffer.g(6);
      // Options go out as alternating name and value strings, in the order they were accepted.
      for (int i = 0; i < options.Count; i++) {
        WriteString(outBuffer, (String)options[i]);
        output = output + options[i] + " ";
      }

      this.GV(remoteHost);
      pj(remotePort);

      t(outBuffer.I());
      notifyPITrail(getPIKey(remoteHost, remotePort), true, "[OACK]", outBuffer.I());
    }
  }

  private void sendDataPacket(String remoteHost, int remotePort, int blockNum, byte[] data) {
    lock (abgr) {
      outBuffer.Yb();
      outBuffer.g(3);
      outBuffer.g(blockNum);
      outBuffer.U(data);
      this.GV(remoteHost);
      pj(remotePort);

      t(outBuffer.I());
      notifyPITrail(getPIKey(remoteHost, remotePort), true, "[DATA]<" + blockNum + ">", outBuffer.I());
    }
  }

  /// <summary>
  /// Past 65535 the number restarts at aajn, the same value the DATA handler expects after block
  /// 65535.
  /// </summary>
  private void AddBlockNumber(JyT data) {
    data.X = data.X + 1;
    if (data.X > 65535) {
      data.X = data.aajn;
    }
  }

  /// <summary>
  /// Sets the deadline and makes s equal to it. SenderThread then does nothing until the deadline
  /// and, since s &gt;= q, ends the connection with Timeout instead of resending.
  /// </summary>
  private void RefreshWriteTimeout(JyT data) {
    data.q = dqG.M() + ((data.aajp > 0) ? data.aajp * 1000 : (long)((Timeout + 1) * ResendInterval * 1000));
    data.s = data.q;
  }

  /// <summary>
  /// Counts bytes from the current position up to the next zero, reads them, then steps past the
  /// zero; the bytes a, b, 0 give "ab".
  /// </summary>
  private String ReadString(Jxo buff) {
    Int32 len = 0;
    Int32 pos = buff.k();
    while (buff.v(pos + len) != 0) len++;
    Byte[] buffer = buff.vo(len);
    buff.j(1);
    return dqp.Cr(buffer);
  }

  /// <summary>
  /// Writes the string's bytes followed by one zero terminator, the form ReadString expects.
  /// </summary>
  private void WriteString(Jxo buff, String str) {
    Byte[] str_bytes = dqp.Ct(str);
    buff.U(str_bytes);
    buff.B(0);
  }

  private void Log(String key, String msg) {
    notifyLogMsg(key, 1, msg, "Info");
  }

  /// <summary>
  /// Level 3 entries record each packet's direction, length and the dor rendering of its bytes.
  /// </summary>
  private void notifyPITrail(String key, bool sent, String header, byte[] bytes) {
    dor t = new dor();
    t.oW(bytes);
    notifyLogMsg(key, 3, header + (sent ? " Send " : " Recv ") + bytes.Length + " bytes\r\n" + t.dX(), "PITrail");
  }

  /// <summary>
  /// Only one resend thread exists at a time; dP starts it when listening begins.
  /// </summary>
  private void startSenderThread() {
    lock (abgr) {
      if (senderThread == null) {
        senderThread = new Thread(new ThreadStart(SenderThread));
        senderThread.IsBackground = base.q;
        senderThread.Name="TFTPServer-Resender-Thread";
        senderThread.Start();
        Log("", "start sender thread.");
      }
    }
  }

  /// <summary>
  /// Runs while bq() is true, which is also what Listening reports. Every 500 ms it scans all
  /// connections under abgr and calls the resend path for those whose s is positive and due. The
  /// sleep bounds how late a resend or timeout can fire.
  /// </summary>
  private void SenderThread() {
    try {
      while (bq()) {
        lock (abgr) {
          System.Collections.IEnumerator Enumerator = dqd.Q(connections);
          while (Enumerator.MoveNext()) {
            object key = Enumerator.Current;
            JyT data = null;
            try {
              data = (JyT)dqd.bz(connections, key);
            }
            catch (Exception ) { }

            if (data == null || data.s <= 0 || dqG.M() < data.s) continue;
            sendDataPacket(data, true);
          }
        }

        try {
          System.Threading.Thread.Sleep(500);
        } catch (Exception ) { }
      }
    }
    finally {
      // Clearing the field lets the next start create a fresh thread.
      senderThread = null;
      Log("", "stop sender thread.");
    }
  }

  /// <summary>
  /// Used for outgoing error 2 and for incoming ERROR packets with no message; codes outside 0 to 7
  /// give "Unknown.".
  /// </summary>
  private String getError(int errorCode) {
    switch (errorCode) {
        case 0: return "Not defined.";
        case 1: return "File not found.";
        case 2: return "Access violation.";
        case 3: return "Disk full or allocation exceeded.";
        case 4: return "Illegal TFTP operation.";
        case 5: return "Unknown transfer ID.";
        case 6: return "File already exists.";
        case 7: return "No such user.";
        default: return "Unknown.";
    }
  }

  public override void dP(bool listening) {
    base.dP(listening);
    if (listening) startSenderThread();
  }

  /// <summary>
  /// Handles three named settings. When pVar.l() is true the current value is returned as text;
  /// otherwise the new value from pVar is stored and an empty string is returned. Other names go to
  /// the base class.
  /// </summary>
  protected internal override string KX(doT pVar) {
    if (pVar.GN("DefaultRollOverNumber")) {
      if (pVar.l()) {
        return defaultRollOver.ToString();
      }
      defaultRollOver = pVar.w();
    }
    else if (pVar.GN("CloseStreamAfterTransfer")) {
      if (pVar.l()) {
        return closeStreamAfterTransfer.ToString();
      }
      closeStreamAfterTransfer = pVar.c();
    }
    else if (pVar.GN("IgnoreClientTimeout")) {
      if (pVar.l()) {
        return ignoreClientTimeout.ToString();
      }
      ignoreClientTimeout = pVar.c();
    }
    else {
      return base.KX(pVar);
    }
    return "";
  }

  // events
  // this set of methods are used to fire events in the application.
  public void fireConnected(String connectionId, int statusCode, String description) {
    // Each event helper forwards to the Jfd owner and does nothing when there is none.
    if (this.owner != null) this.owner.FireConnected(connectionId, statusCode, description);
  }


  public void fireConnectionRequest(String remoteHost, int remotePort, String localFileName, String fileName, int direction, bool[] accept) {
    if (this.owner != null) this.owner.FireConnectionRequest(remoteHost, remotePort, localFileName, fileName, direction, accept);
  }


  public void fireDisconnected(String connectionId, int statusCode, String description) {
    if (this.owner != null) this.owner.FireDisconnected(connectionId, statusCode, description);
  }


  public override void WX(int errorCode, String description) {
    // Errors reach the application only through the owner's Error event; nothing is thrown here.
    if (this.owner != null) this.owner.FireError(errorCode, description);
  }


  public void notifyStartTransfer(String connectionId, int direction) {
    if (this.owner != null) this.owner.FireStartTransfer(connectionId, direction);
  }


  public void notifyTransfer(String connectionId, int direction, long bytesTransferred, int percentDone, byte[] text) {
    if (this.owner != null) this.owner.FireTransfer(connectionId, direction, bytesTransferred, percentDone, text);
  }


  public void notifyEndTransfer(String connectionId, int direction) {
    if (this.owner != null) this.owner.FireEndTransfer(connectionId, direction);
  }


  public void notifyLogMsg(String connectionId, int logLevel, String message, String logType) {
    if (this.owner != null) this.owner.FireLog(connectionId, logLevel, message, logType);
  }
}
}
