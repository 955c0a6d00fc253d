/*
 * Runs a TFTP server on the Fb datagram base. Each received packet reaches G, and HandlePacket
 * decodes its opcode and drives one ssP session per client address and port, keyed in connections.
 * Read requests send DATA blocks that advance on matching ACKs; write requests ACK and store each
 * expected block, ending on a short one. A background resender calls SendNextBlock in resend mode
 * every 500 ms for sessions whose deadline J has passed, and closes a session once J reaches K.
 * All session and packet state changes under the aff lock, which the send and close helpers also
 * take.
 */
using System;
using System.IO;
using System.Threading;
using ipw240x;
using nsoftware.IPWorks;

namespace ipw240x {
  internal sealed class ssR : Fb {
    private sRl owner = null;

    /// <summary>
    /// Read through a(). The give-up deadline allows a() + 1 timeout periods, so the default of 3
    /// permits three resends after the first send.
    /// </summary>
    private int maxRetries = 3;
    /// <summary>
    /// Read through x() as the per-packet timeout in seconds whenever a session has no positive E.
    /// </summary>
    private int timeoutSeconds = 5;

    /// <summary>
    /// Block size used when a request carries no usable blksize option.
    /// </summary>
    private int defaultBlockSize = 512;
    /// <summary>
    /// Changed through the DefaultRollOverNumber setting and passed into each new session as its
    /// rollOver.
    /// </summary>
    private int defaultRollOver = 0;
    /// <summary>
    /// Maps connection ids to ssP sessions. The packet handler, the resender and CloseConnection
    /// read and change it under aff.
    /// </summary>
    private System.Collections.Hashtable connections = new System.Collections.Hashtable();
    /// <summary>
    /// Shared parse and build buffers. Every use sits inside lock(aff), so only one packet is
    /// decoded or built at a time.
    /// </summary>
    private TG inPacket = new TG();
    private TG outPacket = new TG();

    private string baseDirectory = "";

    /// <summary>
    /// When false, objects the application supplied through g() or y() are left open at close.
    /// Objects the server opened itself are always closed.
    /// </summary>
    private bool closeStreamAfterTransfer = true;

    /// <summary>
    /// Set while the resend loop runs and cleared in its finally block, so StartResender never
    /// creates a second thread alongside a running one.
    /// </summary>
    private System.Threading.Thread resenderThread = null;
    /// <summary>
    /// When true (the IgnoreClientTimeout setting), a client's timeout option is neither applied
    /// nor acknowledged.
    /// </summary>
    private bool ignoreClientTimeout = false;

    /// <summary>
    /// owner stays null unless o is an sRl, which silences every event helper at the bottom of the
    /// class.
    /// </summary>
    public ssR(object o, object oo) : base(o, oo) {
      if (o is sRl) {
        owner = (sRl)o;
      }
      YR(69);
    }

    public void P() {
      to(true);
    }

    public void u() {
      to(false);
    }

    public bool j() {
      return YC();
    }

    public int a() {
      return maxRetries;
    }
    public void c(int value) {
      maxRetries = value;
    }

    public int x() {
      return timeoutSeconds;
    }
    public void g(int value) {
      timeoutSeconds = value;
    }

    public string N() {
      return baseDirectory;
    }
    public void m(string value) {
      baseDirectory = value;
    }

    public System.Collections.Hashtable y() {
      return connections;
    }

    /// <summary>
    /// Any exception from decoding or handling a datagram goes to bo instead of escaping the
    /// receive path.
    /// </summary>
    public override void G(byte[] packet, string address, int port) {
      try {
        HandlePacket(packet, address, port);
      } catch (Exception ex) {
        this.bo(ex);
      }
    }

        private void HandlePacket(byte[] packet, string address, int port)
        {
            string fileName;

            string mode;

            int blockSize;

            int rollOver;

            int timeout;

            bool tsizeRequested;

            d options;

            string optionName;

            string optionValue;

            string connectionId;

            bool[] accept;

            ssP session;

            string fileSize;

            int index;

            int block;

            byte[] data;

            string message;

            string remoteAddress;

            int remotePort;

            int errorCode;

            // The whole packet is handled under aff, so the resender cannot run SendNextBlock on a
            // session while that session's ACK or DATA is being processed.
            lock (aff)
            {
                inPacket.L(packet);
                inPacket.N();
                // The first field is the opcode: 1 read request, 2 write request, 3 DATA, 4 ACK, 5
                // ERROR. Any other value is dropped silently.
                switch (inPacket.u())
                {
                    case 1:
                        fileName = ReadString(inPacket);
                        mode = ReadString(inPacket);

                        // Each request starts from the defaults. A timeout of -1 means no timeout
                        // option was given, and tsizeRequested records whether the reply must
                        // report a file size.
                        blockSize = defaultBlockSize;
                        rollOver = defaultRollOver;
                        timeout = -1;
                        tsizeRequested = false;
                        options = new d();
                        // Options arrive as name/value string pairs until the packet is exhausted.
                        // Only recognised names are copied into options, which later becomes the
                        // OACK body; unknown names are dropped without a reply.
                        while (inPacket.g() > 0)
                        {
                            try
                            {
                                optionName = ReadString(inPacket);
                                optionValue = ReadString(inPacket);
                                if (optionName.ToLower(System.Globalization.CultureInfo.InvariantCulture).Equals("blksize"))
                                {
                                    try
                                    {
                                        // A blksize below 8 falls back to the default and is not
                                        // acknowledged. A value above 65464 is clamped and the
                                        // clamped text is echoed, so a request for 100000 is
                                        // answered with 65464. A non-numeric value is caught here
                                        // and the option is simply dropped.
                                        blockSize = int.Parse(optionValue);
                                        if (blockSize < 8)
                                        {
                                            blockSize = defaultBlockSize;
                                            continue;
                                        }
                                        if (blockSize > 65464)
                                        {
                                            blockSize = 65464;
                                            optionValue = "65464";
                                        }
                                        options.Add(optionName);
                                        options.Add(optionValue);
                                    }
                                    catch (Exception)
                                    {
                                    }
                                }
                                else if (optionName.ToLower(System.Globalization.CultureInfo.InvariantCulture).Equals("rollover"))
                                {
                                    // Unlike blksize, a non-numeric rollover or timeout throws to
                                    // the outer catch. That catch reports error 124 and stops
                                    // reading further options, but keeps the ones already
                                    // accepted.
                                    rollOver = int.Parse(optionValue);
                                    options.Add(optionName);
                                    options.Add(optionValue);
                                }
                                else if (optionName.ToLower(System.Globalization.CultureInfo.InvariantCulture).Equals("tsize"))
                                {
                                    tsizeRequested = true;
                                    options.Add(optionName);
                                    options.Add(optionValue);
                                }
                                else if (optionName.ToLower(System.Globalization.CultureInfo.InvariantCulture).Equals("timeout"))
                                {
                                    if (!ignoreClientTimeout)
                                    {
                                        timeout = int.Parse(optionValue);
                                        options.Add(optionName);
                                        options.Add(optionValue);
                                    }
                                }
                            }
                            catch (Exception ex)
                            {
                                Q(124, "Failed to read options：" + sMu.e(ex));
                                break;
                            }
                        }
                        // A repeated RRQ from the same address and port is ignored once session.N
                        // is set or when the session has no ckd. Otherwise the old session is
                        // closed and the request is handled anew.
                        connectionId = MakeConnectionId(address, port);
                        if (connections.ContainsKey(connectionId))
                        {
                            session = (ssP)sad.a(connections, connectionId);
                            if (session == null || session.ckd == null || session.N != null)
                            {
                                LogInfo(connectionId, "Ignore [RRQ] packet because the connection already be connected.");
                                return;
                            }
                            // the client repeated its request before any data was sent (its OACK was lost): start it over
                            CloseConnection(connectionId, 0, "Request repeated.");
                        }
                        LogPacket(connectionId, false, "[RRQ]", packet);

                        // The connection-request handler may set accept[0] to false. The client
                        // then gets ERROR 124 and no session is created.
                        accept = new bool[1];
                        accept[0] = true;
                        l(address, port, fileName, mode, 0, accept);
                        if (!accept[0])
                        {
                            SendError(address, port, 124, "server refuse the client");
                            return;
                        }

                        // The session is stored before its data source is opened, so each failure
                        // path below must call CloseConnection to remove it again.
                        session = new ssP(connectionId, address, port, ResolveLocalPath(fileName), null, null, fileName, mode, true, blockSize, rollOver, timeout);
                        sad.O(connections, connectionId, session);

                        S(connectionId, 0, "OK");

                        LogInfo(connectionId, "[CONNECTED] OK");

                        L(connectionId, 1);
                        // The source is chosen in this order: non-empty bytes from z() wrapped in
                        // sQ, then the object from g(), then the file at j(). An empty j() ends
                        // the session with error 126, and an IOException while opening the file
                        // sends 127 to the client.
                        if (session.z() == null || session.z().Length == 0)
                        {
                            if (session.g() == null)
                            {
                                if (session.j().Length == 0)
                                {
                                    SendError(address, port, 126, "A valid local file must be provided for RRQ operations.");
                                    CloseConnection(connectionId, 126, "A valid local file must be provided for RRQ operations.");
                                    return;
                                }
                                try
                                {
                                    session.ckd = new su(new sy(session.j()));
                                }
                                catch (IOException)
                                {
                                    SendError(address, port, 127, "A valid local file must be provided for RRQ operations.");
                                    CloseConnection(connectionId, 126, "A valid local file must be provided for RRQ operations.");
                                    return;
                                }
                                // The tsize value in the reply is replaced with E(session.j()).h()
                                // only when the server opens the file itself; other sources echo
                                // the client's own value.
                                if (tsizeRequested)
                                {
                                    fileSize = new E(session.j()).h().ToString();
                                    // The options list alternates names and values, so names sit
                                    // at even indexes and the value to replace is at index + 1.
                                    for (index = 0; index < options.Count; index += 2)
                                    {
                                        if (((string)options[index]).ToLower(System.Globalization.CultureInfo.InvariantCulture).Equals("tsize"))
                                        {
                                            options.q(fileSize, index + 1);
                                            break;
                                        }
                                    }
                                }
                            }
                            else
                            {
                                session.ckd = session.g();
                            }
                        }
                        else
                        {
                            session.ckd = new sQ(session.z());
                        }
                        try
                        {
                            // A failure here is ignored. SendNextBlock reports a percentage of -1
                            // whenever ckc is not positive.
                            session.ckc = session.ckd.t();
                        }
                        catch (Exception)
                        {
                        }
                        // With options, the ACK handler sends the first block only when ACK 0
                        // arrives while N is null. RefreshWriteTimeout sets J equal to K, so if
                        // that ACK never comes, the resender closes the session with "Timeout."
                        // instead of repeating the OACK.
                        if (options.Count > 0)
                        {
                            SendOptionAck(session, address, port, options);
                            RefreshWriteTimeout(session);
                        }
                        else
                        {
                            // Without options, the first DATA block goes out at once.
                            SendNextBlock(session, false);
                        }
                        break;
                    case 2:
                        fileName = ReadString(inPacket);

                        mode = ReadString(inPacket);

                        blockSize = defaultBlockSize;

                        rollOver = defaultRollOver;
                        timeout = -1;

                        options = new d();
                        // Same option parsing as for a read request, except that tsize is not
                        // recognised and is dropped.
                        while (inPacket.g() > 0)
                        {
                            try
                            {
                                optionName = ReadString(inPacket);
                                optionValue = ReadString(inPacket);
                                if (optionName.ToLower(System.Globalization.CultureInfo.InvariantCulture).Equals("blksize"))
                                {
                                    try
                                    {
                                        blockSize = int.Parse(optionValue);
                                        if (blockSize < 8)
                                        {
                                            blockSize = defaultBlockSize;
                                            continue;
                                        }
                                        if (blockSize > 65464)
                                        {
                                            blockSize = 65464;
                                            optionValue = "65464";
                                        }
                                        options.Add(optionName);
                                        options.Add(optionValue);
                                    }
                                    catch (Exception)
                                    {
                                    }
                                }
                                else if (optionName.ToLower(System.Globalization.CultureInfo.InvariantCulture).Equals("rollover"))
                                {
                                    rollOver = int.Parse(optionValue);
                                    options.Add(optionName);
                                    options.Add(optionValue);
                                }
                                else if (optionName.ToLower(System.Globalization.CultureInfo.InvariantCulture).Equals("timeout"))
                                {
                                    if (!ignoreClientTimeout)
                                    {
                                        timeout = int.Parse(optionValue);
                                        options.Add(optionName);
                                        options.Add(optionValue);
                                    }
                                }
                            }
                            catch (Exception ex)
                            {
                                Q(124, "Failed to read options：" + sMu.e(ex));
                                break;
                            }
                        }
                        connectionId = MakeConnectionId(address, port);
                        // Any existing session for this address and port causes a repeated WRQ to
                        // be ignored, even if no DATA has arrived yet.
                        if (connections.ContainsKey(connectionId))
                        {
                            LogInfo(connectionId, "Ignore [WRQ] packet because the connection already be connected.");
                            return;
                        }
                        LogPacket(connectionId, false, "[WRQ]", packet);

                        accept = new bool[1];
                        accept[0] = true;
                        l(address, port, fileName, mode, 1, accept);
                        if (!accept[0])
                        {
                            SendError(address, port, 124, "server refuse the client");
                            return;
                        }

                        session = new ssP(connectionId, address, port, ResolveLocalPath(fileName), null, null, fileName, mode, false, blockSize, rollOver, timeout);
                        sad.O(connections, connectionId, session);
                        S(connectionId, 0, "OK");
                        LogInfo(connectionId, "[CONNECTED] OK");

                        L(connectionId, 0);
                        // Output goes to the object from y() when present, otherwise to a new sT
                        // on the path from j(). An empty j() or an IOException ends the session,
                        // sending error 126 or 127 to the client.
                        if (session.y() == null)
                        {
                            if (session.j().Length == 0)
                            {
                                SendError(address, port, 126, "A valid local file must be provided for WRQ operations.");
                                CloseConnection(connectionId, 126, "A valid local file must be provided for WRQ operations.");
                                return;
                            }
                            try
                            {
                                session.cke = new sT(session.j());
                            }
                            catch (IOException)
                            {
                                SendError(address, port, 127, "A valid local file must be provided for WRQ operations.");
                                CloseConnection(connectionId, 126, "A valid local file must be provided for WRQ operations.");
                                return;
                            }
                        }
                        else
                        {
                            session.cke = session.y();
                        }
                        // For writes J equals K, so the resender never repeats an ACK. If no DATA
                        // arrives by x.n() + (a() + 1) × timeout × 1000, which is 20000 ahead with
                        // the defaults of 3 and 5, the session is closed with "Timeout.".
                        RefreshWriteTimeout(session);
                        if (options.Count > 0)
                        {
                            SendOptionAck(session, address, port, options);
                        }
                        else
                        {
                            SendAck(address, port, 0);
                        }
                        break;
                    case 3:
                        connectionId = MakeConnectionId(address, port);
                        // The block number is masked to a non-negative value before it is
                        // compared.
                        block = (int)(inPacket.xs(2) & 0xFFFFFFFFL);
                        data = inPacket.S();
                        // DATA for an unknown connection gets ERROR 124 rather than being dropped
                        // silently.
                        if (!connections.ContainsKey(connectionId))
                        {
                            LogInfo(connectionId, "Ignore [DATA]<" + block + "> packet because the connection does not exist.");
                            SendError(address, port, 124, "the connection does not exist");
                            return;
                        }
                        LogPacket(connectionId, false, "[DATA]<" + block + ">", packet);

                        session = (ssP)sad.a(connections, connectionId);

                        try
                        {
                            // The expected block is session.C + 1, or session.V after 65535,
                            // matching NextBlockNumber. Any other number is re-acknowledged but
                            // not written, so a retransmitted block whose ACK was lost gets its
                            // ACK again without being written twice.
                            if (block != (session.C == 65535 ? session.V : session.C + 1))
                            {
                                Q(124, "[" + connectionId + "] Ignore duplicate block <" + block + "> on the connection");

                                SendAck(address, port, block);
                                break;
                            }

                            // The block is written before it is acknowledged. A write failure
                            // therefore sends ERROR 128 instead of an ACK and closes the session,
                            // leaving C unchanged.
                            session.cke.Y(data);

                            SendAck(address, port, block);

                            NextBlockNumber(session);
                            RefreshWriteTimeout(session);

                            // The byte count assumes every earlier block was full: block 3 holding
                            // 100 bytes with x() = 512 reports 2 × 512 + 100 = 1124. The
                            // percentage is passed as -1.
                            y(connectionId, 0, (long)(block - 1) * session.x() + data.Length, -1, data);

                            // A block shorter than x() is the last one, and its ACK has already
                            // been sent before the session closes with "OK". A zero-length block
                            // also ends the transfer.
                            if (data.Length < session.x())
                            {
                                CloseConnection(connectionId, 0, "OK");
                            }
                        }
                        catch (Exception ex)
                        {
                            message = "[" + connectionId + "] Failed to write file: " + sMu.e(ex);
                            SendError(address, port, 128, message);
                            CloseConnection(connectionId, 128, message);
                            return;
                        }
                        break;
                    case 4:
                        connectionId = MakeConnectionId(address, port);

                        block = (int)(inPacket.xs(2) & 0xFFFFFFFFL);

                        if (connections.ContainsKey(connectionId))
                        {
                            LogPacket(connectionId, false, "[ACK]<" + block + ">", packet);

                            session = (ssP)sad.a(connections, connectionId);
                            // An ACK for the block just sent does one of three things. It starts
                            // the transfer (block 0 while N is null, after an OACK), finishes it
                            // (the block sent was shorter than x()), or triggers the next block.
                            if (block == session.C)
                            {
                                if (block == 0 && session.N == null)
                                {
                                    SendNextBlock(session, false);
                                }
                                else if (session.N.Length < session.x())
                                {
                                    CloseConnection(connectionId, 0, "OK");
                                }
                                else
                                {
                                    SendNextBlock(session, false);
                                }
                            }
                            else if (block == session.C - 1)
                            {
                                // An ACK for the previous block causes the current DATA to be sent
                                // again unchanged, without moving C or the deadlines. Other block
                                // numbers are ignored.
                                LogInfo(session.i, "resend the [DATA]<" + session.C + "> packet (previous ACK is received again)...");
                                remoteAddress = session.P();
                                remotePort = session.c();
                                SendData(remoteAddress, remotePort, session.C, session.N);
                            }
                        }
                        else
                        {
                            LogInfo(connectionId, "Ignore [ACK] packet because the connection does not exist.");
                        }
                        break;
                    case 5:
                        connectionId = MakeConnectionId(address, port);
                        // The client's own error code and text close the session. CloseConnection
                        // also raises a non-zero code as an error event.
                        errorCode = inPacket.u();
                        message = ReadString(inPacket);
                        if (connections.ContainsKey(connectionId))
                        {
                            LogPacket(connectionId, false, "[ERROR]", packet);
                            CloseConnection(connectionId, errorCode, message);
                        }
                        else
                        {
                            LogInfo(connectionId, "Ignore [ERROR] packet because the connection does not exist.");
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// The id is the hash of "address:port" read as an unsigned 32-bit number in decimal, so a
        /// hash of -1 becomes "4294967295". The send helpers recompute it from the same pair to tag
        /// their log lines.
        /// </summary>
        private string MakeConnectionId(string address, int port) {

            return ((address + ":" + port).GetHashCode() & 0xFFFFFFFFL).ToString();
        }
        /// <summary>
        /// Returns an empty string for names that resolve outside the base directory, or outside
        /// the current directory when no base is set, and also when the path cannot be parsed. With
        /// base "files" and name "../x", the resolved path lies beside files rather than in it, so
        /// the result is empty.
        /// </summary>
        private string ResolveLocalPath(string fileName) {
            string root = Path.GetFullPath(string.IsNullOrEmpty(baseDirectory) ? "." : baseDirectory);
            string combined;
            string full;
            try {
                combined = Path.Combine(baseDirectory ?? "", fileName);
                full = Path.GetFullPath(Path.Combine(root, fileName));
            } catch (Exception) {
                return "";
            }
            // Ending root with a separator stops a sibling such as files2 from passing the prefix
            // test for files.
            if (!root.EndsWith(Path.DirectorySeparatorChar.ToString())) root += Path.DirectorySeparatorChar;
            if (!full.StartsWith(root, StringComparison.OrdinalIgnoreCase)) return "";
            // The returned value is the base directory joined with the name, not the full path
            // used for the check.
            return combined;
        }
        /// <summary>
        /// An id that is not in connections is ignored, so a second close does nothing.
        /// </summary>
        private void CloseConnection(string connectionId, int code, string description) {

            lock(aff) {

                ssP session;

                if (connections.ContainsKey(connectionId)) {
                  session = (ssP)sad.a(connections, connectionId);
                  // Raises end-of-transfer with direction 1 when session.T() is true and 0
                  // otherwise, before any object is closed.
                  H(connectionId, session.T() ? 1 : 0);
                  if (session.ckd != null) {
                    // The reader is closed when the server opened it (g() is null) or when
                    // CloseStreamAfterTransfer is on. Errors from closing are ignored and the
                    // field is nulled either way; the writer below follows the same rule with y().
                    if (session.g() == null || closeStreamAfterTransfer) {
                      try {
                        session.ckd.h();
                      } catch (Exception) {
                      } finally {
                        session.ckd = null;
                      }
                    }
                  }
                  if (session.cke != null) {

                    if (session.y() == null || closeStreamAfterTransfer) {
                      try {
                        session.cke.h();
                      } catch (Exception) {
                      } finally {
                        session.cke = null;
                      }
                    }
                  }
                  if (code != 0) {
                    Q(code, "[" + connectionId + "] Error: " + description);
                  }

                  // Removal happens before the Disconnected event, so a handler already sees the
                  // session gone and a new request from the same client can start.
                  connections.Remove(connectionId);

                  L(connectionId, code, description);
                  LogInfo(connectionId, "[DISCONNECT] " + description);
                }
            }
        }
        /// <summary>
        /// SendError, SendAck, SendOptionAck and SendData all rebuild the shared outPacket: opcode
        /// first, then their fields, then tk and YM set the destination before tZ receives the
        /// bytes. The lock keeps two builders from mixing fields.
        /// </summary>
        private void SendError(string address, int port, int code, string message) {

            lock(aff) {
                outPacket.tX();
                outPacket.xB(5);

                outPacket.xB(code);

                WriteString(outPacket, message);
                tk(address);
                YM(port);

                tZ(outPacket.w());
                LogPacket(MakeConnectionId(address, port), true, "[ERROR]", outPacket.w());
            }
        }
        /// <summary>
        /// The ACK carries only the block number, echoed back as given.
        /// </summary>
        private void SendAck(string address, int port, int block) {

            lock(aff) {
                outPacket.tX();
                outPacket.xB(4);

                outPacket.xB(block);
                tk(address);
                YM(port);

                tZ(outPacket.w());
                LogPacket(MakeConnectionId(address, port), true, "[ACK]<" + block + ">", outPacket.w());
            }
        }
        /// <summary>
        /// In normal mode this reads the next block into session.N, advances C, sends the block and
        /// sets two deadlines. In resend mode it sends the same N again, unless the give-up
        /// deadline K has been reached.
        /// </summary>
        private void SendNextBlock(ssP session, bool resend) {

            lock(aff) {

                string address;
                int port;
                int read;

                string message;

                address = session.P();
                port = session.c();
                // N is allocated at x() bytes the first time and reused afterwards. A short read
                // trims it, and that shorter length is how the ACK handler recognises the last
                // block.
                if (session.N == null) session.N = new byte[session.x()];

                if (!resend) {
                    try {
                        read = session.ckd.t(session.N);

                        if (read < session.N.Length) session.N = saE.P(session.N, 0, read);

                        NextBlockNumber(session);
                        SendData(address, port, session.C, session.N);

                        // With E = 0, a() = 3 and x() = 5, J becomes x.n() + 5000 and K becomes
                        // x.n() + 20000. Each resend moves J one period further, so three resends
                        // are followed by a timeout close once J reaches K.
                        session.J = ipw240x.x.n() + ((session.E > 0) ? session.E : this.x()) * 1000;
                        if (session.E > 0) {
                            session.K = ipw240x.x.n() + (this.a() + 1) * session.E * 1000;
                        } else {
                            session.K = ipw240x.x.n() + (this.a() + 1) * this.x() * 1000;
                        }

                        session.n = 1;

                        // B counts the bytes read so far. The percentage is 100 × B / ckc, so 1024
                        // of 4096 gives 25; it is -1 when ckc is not positive.
                        session.B += read;
                        this.y(session.i, 1, session.B, (session.ckc > 0 ? 100 * session.B / session.ckc : -1), session.N);
                    } catch (Exception ex) {
                        message = "[" + session.i + "] Failed to read file: " + sMu.e(ex);
                        SendError(address, port, 129, message);
                        CloseConnection(session.i, 129, message);
                    }
                } else {
                    // J catches up with K after a() resends, because each resend adds one timeout
                    // period to J while K stays fixed.
                    if (session.J >= session.K) {

                        SendError(address, port, 124, "Timeout.");
                        CloseConnection(session.i, 124, "Timeout.");
                        return;
                    }
                    LogInfo(session.i, "resend the [DATA]<" + session.C + "> packet (ACK is not received)...");

                    SendData(address, port, session.C, session.N);

                    session.J = ipw240x.x.n() + ((session.E > 0) ? session.E : this.x()) * 1000;
                }
            }
        }

        /// <summary>
        /// The OACK lists each accepted option name and value as terminated strings, in the order
        /// they were parsed.
        /// </summary>
        private void SendOptionAck(ssP session, string address, int port, d options) {

            lock(aff) {

                int index;

                outPacket.tX();
                outPacket.xB(6);

                for (index = 0; index < options.Count; index++) {
                    WriteString(outPacket, (string)options[index]);
                }
                tk(address);
                YM(port);

                tZ(outPacket.w());
                LogPacket(MakeConnectionId(address, port), true, "[OACK]", outPacket.w());
            }
        }
        /// <summary>
        /// DATA carries the block number followed by the raw block bytes; a zero-length block is
        /// still sent.
        /// </summary>
        private void SendData(string address, int port, int block, byte[] data) {

            lock(aff) {
                outPacket.tX();
                outPacket.xB(3);

                outPacket.xB(block);
                outPacket.xx(data);
                tk(address);
                YM(port);

                tZ(outPacket.w());
                LogPacket(MakeConnectionId(address, port), true, "[DATA]<" + block + ">", outPacket.w());
            }
        }
        /// <summary>
        /// Block numbers run up to 65535 and then wrap to session.V, so 65535 is followed by V. The
        /// DATA handler expects the same sequence.
        /// </summary>
        private void NextBlockNumber(ssP session) {

            session.C++;
            if (session.C > 65535) {
                session.C = session.V;
            }
        }
        /// <summary>
        /// Sets the give-up deadline (a() + 1) timeout periods ahead and puts the resend deadline
        /// at the same moment, so the next resend check times out instead of resending.
        /// </summary>
        private void RefreshWriteTimeout(ssP session) {

            session.K = ipw240x.x.n() + (this.a() + 1) * ((session.E > 0) ? session.E : this.x()) * 1000;
            session.J = session.K;
        }
        /// <summary>
        /// Counts the bytes from the current position up to the first zero, takes that many as the
        /// string and then steps one position past the terminator.
        /// </summary>
        private string ReadString(TG packet) {

            int length;

            int start;
            byte[] bytes;
            length = 0;
            start = packet.y();
            while (packet.x(start + length) != 0) length++;
            bytes = packet.xM(length);
            packet.P(1);
            return saE.sw(bytes);
        }
        /// <summary>
        /// Writes the string bytes followed by a single 0 through xE, the terminator that
        /// ReadString stops at.
        /// </summary>
        private void WriteString(TG packet, string text) {
            byte[] bytes = saE.bP(text);
            packet.xx(bytes);
            packet.xE(0);
        }

        private void LogInfo(string connectionId, string message) {
            S(connectionId, 1, message, "Info");
        }

        /// <summary>
        /// Every packet sent or received is logged at level 3 under the PITrail type, with the
        /// direction and byte length on the first line followed by an sbx dump.
        /// </summary>
        private void LogPacket(string connectionId, bool sent, string label, byte[] data) {

            sbx dump = new sbx();
            dump.gE(data);
            S(connectionId, 3, label + (sent ? " Send " : " Recv ") + data.Length + " bytes\r\n" + dump.P(), "PITrail");
        }

        /// <summary>
        /// Called each time listening starts. The null check under aff means a running resender is
        /// kept instead of a second thread being started.
        /// </summary>
        private void StartResender() {

            lock(aff) {

                if (resenderThread == null) {
                    resenderThread = new Thread(new ThreadStart(ResendLoop));
                    resenderThread.IsBackground = X;
                    resenderThread.Name = "TFTPServer-Resender-Thread";
                    resenderThread.Start();
                    LogInfo("", "start sender thread.");
                }
            }
        }
        /// <summary>
        /// Runs while YC() is true and scans all sessions under aff every 500 ms, so resend timing
        /// is only as precise as that interval. Sessions whose J is zero or less are skipped.
        /// </summary>
        private void ResendLoop() {
            System.Collections.IEnumerator keys;

            object key;

            ssP session;

            try {
                while (YC()) {

                    lock(aff) {

                        keys = sad.P(connections);

                        while (keys.MoveNext()) {
                            key = keys.Current;

                            session = null;
                            try {
                                session = (ssP)sad.a(connections, key);
                            } catch (Exception) {
                            }

                            if (session != null && session.J > 0 && ipw240x.x.n() >= session.J) {
                                SendNextBlock(session, true);
                            }
                        }
                    }
                    try {
                        System.Threading.Thread.Sleep(500);
                    } catch (Exception) {
                    }
                }
            } finally {
                // Clearing the field lets a later to(true) start a fresh thread.
                resenderThread = null;
                LogInfo("", "stop sender thread.");
            }
        }

    /// <summary>
    /// The base listener changes state first; the resender is started only when listening is turned
    /// on.
    /// </summary>
    public override void to(bool listen) {

            base.to(listen);
            if (listen) this.StartResender();

        }

        /// <summary>
        /// Handles three settings by name. When setting.m() is true the current value is returned
        /// as text; otherwise the value is taken from setting.u() or setting.j() and an empty
        /// string is returned. Other names go to the base class.
        /// </summary>
        protected internal override string bk(saF setting) {
            if (setting.w("DefaultRollOverNumber")) {
                if (setting.m()) {
                    return defaultRollOver.ToString();
                }
                defaultRollOver = setting.u();
            } else if (setting.w("CloseStreamAfterTransfer")) {
                if (setting.m()) {
                    return closeStreamAfterTransfer.ToString();
                }
                closeStreamAfterTransfer = setting.j();
            } else if (setting.w("IgnoreClientTimeout")) {
                if (setting.m()) {
                    return ignoreClientTimeout.ToString();
                }
                ignoreClientTimeout = setting.j();
            } else {
                return base.bk(setting);
            }
            return "";
        }

    /// <summary>
    /// The event helpers below forward to the sRl owner and do nothing when there is none.
    /// </summary>
    public void S(string connectionId, int statusCode, string description) {
      if (owner != null) owner.FireConnected(connectionId, statusCode, description);
    }

    /// <summary>
    /// HandlePacket passes 0 for reads and 1 for writes in the fifth argument and reads accept[0]
    /// afterwards.
    /// </summary>
    public void l(string connectionId, int statusCode, string mode, string remoteFile, int fileSize, bool[] accept) {
      if (owner != null) owner.FireConnectionRequest(connectionId, statusCode, mode, remoteFile, fileSize, accept);
    }

    public void L(string connectionId, int statusCode, string description) {
      if (owner != null) owner.FireDisconnected(connectionId, statusCode, description);
    }

    public override void Q(int errorCode, string description) {
      if (owner != null) owner.FireError(errorCode, description);
    }

    public void L(string connectionId, int direction) {
      if (owner != null) owner.FireStartTransfer(connectionId, direction);
    }

    public void y(string connectionId, int direction, long bytesTransferred, int percentDone, byte[] text) {
      if (owner != null) owner.FireTransfer(connectionId, direction, bytesTransferred, percentDone, text);
    }

    public void H(string connectionId, int direction) {
      if (owner != null) owner.FireEndTransfer(connectionId, direction);
    }

    public void S(string connectionId, int logLevel, string message, string logType) {
      if (owner != null) owner.FireLog(connectionId, logLevel, message, logType);
    }
  }
}
