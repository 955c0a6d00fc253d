/*
 * Runs the server side of TFTP over datagrams: each incoming datagram arrives through e(), which
 * serializes processing on processLock and dispatches on the opcode to read requests (1), write
 * requests (2), DATA (3), ACK (4) and ERROR (5). Each transfer is kept as an IXg in the
 * connections table under a key built from the client's address and port, created on RRQ/WRQ and
 * removed by CloseConnection. Outgoing packets are built in the shared sendBuffer, so every send
 * must happen while processLock is held. A background loop started by n(true) checks each
 * connection's deadlines every 500 ms and resends or times out blocks whose ACK is late. Progress,
 * connection and error notifications go to the IvL caller, if one was supplied.
 */
using System;
using System.Collections;
using System.IO;
using System.Threading.Tasks;

namespace prideVel
{
    /// <summary>
    ///   Implements a TFTP server that sends and receives files to and from clients.
    /// </summary>
    internal sealed class IXq : Nt
    {
        /// <summary>
        /// Receives every event; it stays null when the caller is not an IvL, and then all Fire
        /// calls are skipped.
        /// </summary>
        private IvL eventTarget = null;

        /// <summary>
        /// Combined with the timeout into the communication deadline as (retries + 1) × timeout
        /// seconds, so the value 3 allows about three resends before a timeout.
        /// </summary>
        private int maxRetries = 3;

        /// <summary>
        /// Seconds before an unacknowledged block is resent; used whenever the client did not
        /// negotiate its own timeout option.
        /// </summary>
        private int timeoutSeconds = 5;

        /// <summary>
        /// Block size used when the client sends no usable blksize option, and also the fallback
        /// when it asks for less than 8.
        /// </summary>
        private int defaultBlockSize = 512;

        /// <summary>
        /// Starting value for the rollover option of new connections; settable through L under the
        /// name DefaultRollOverNumber.
        /// </summary>
        private int defaultRollOverNumber = 0;

        /// <summary>
        /// map: connection key -> connection information
        /// </summary>
        private Hashtable connections = new Hashtable();

        /// <summary>
        /// the buffer holding the received datagram.
        /// </summary>
        private oI receiveBuffer = new oI();

        /// <summary>
        /// the buffer holding the datagram to send.
        /// </summary>
        private oI sendBuffer = new oI();

        /// <summary>
        /// the local directory requested files are resolved against.
        /// </summary>
        private string localDirectory = "";

        /// <summary>
        /// whether close the stream in server after process complete.
        /// </summary>
        private bool closeStreamAfterTransfer = true;

        /// <summary>
        /// Tested by StartSenderThread and reset when the sender loop exits.
        /// </summary>
        private System.Threading.Thread senderThread = null;

        /// <summary>
        /// When true, a client timeout option is neither applied nor echoed in the OACK, so the
        /// server's own timeout stays in effect.
        /// </summary>
        private bool ignoreClientTimeout = false;

        /// <summary>
        /// A one-slot async lock held around all datagram processing and around each resend check.
        /// Both touch the connections, receiveBuffer and sendBuffer, so neither may run alongside
        /// the other.
        /// </summary>
        private readonly System.Threading.SemaphoreSlim processLock = new System.Threading.SemaphoreSlim(1, 1);

        /// <summary>
        /// Events are raised only when the caller implements IvL. Any other caller still gets a
        /// working server, but no events.
        /// </summary>
        public IXq(object caller, object control) : base(caller, control)
        {
            if (caller is IvL)
            {
                eventTarget = (IvL)caller;
            }
            yy(69);
        }

        /// <summary>
        ///   Starts listening for requests and processing clients.
        /// </summary>
        public async Task y()
        {
            await n(true);
        }

        /// <summary>
        ///   Stops TFTP processing.
        /// </summary>
        public async Task g()
        {
            await n(false);
        }

        /// <summary>
        ///   Whether the server is listening.
        /// </summary>
        public bool E()
        {
            return tW();
        }

        /// <summary>
        ///   Starts or stops listening.
        /// </summary>
        public async Task w(bool active)
        {
            await n(active);
        }

        public int J()
        {
            return maxRetries;
        }

        public void i(int value)
        {
            maxRetries = value;
        }

        public int V()
        {
            return timeoutSeconds;
        }

        public void N(int value)
        {
            timeoutSeconds = value;
        }

        public string N()
        {
            return localDirectory;
        }

        public void A(string value)
        {
            localDirectory = value;
        }

        /// <summary>
        /// Returns the live table rather than a copy, so changes made by the caller affect the
        /// server's bookkeeping.
        /// </summary>
        public Hashtable q()
        {
            return connections;
        }

        /// <summary>
        /// Process datagram data with the server.
        /// </summary>
        /// <param name="datagramData">the datagram data.</param>
        /// <param name="remoteAddress">the remote address.</param>
        /// <param name="remotePort">the remote port.</param>
        public override async Task e(byte[] datagramData, string remoteAddress, int remotePort)
        {
            // Waits asynchronously for the one-slot lock, so datagrams from different clients are
            // handled strictly one at a time.
            await processLock.WaitAsync();
            try
            {
                await ProcessData(datagramData, remoteAddress, remotePort);
            }
            catch (Exception ex)
            {
                // Any exception escaping ProcessData is caught here and passed to D. The lock is
                // still released in the finally block.
                D(ex);
            }
            finally
            {
                processLock.Release();
            }
        }

        /// <summary>
        /// Process datagram request.
        /// </summary>
        /// <param name="datagramRequest">the datagram request.</param>
        /// <param name="remoteAddress">the remote address.</param>
        /// <param name="remotePort">the remote port.</param>
        private async Task ProcessData(byte[] datagramRequest, string remoteAddress, int remotePort)
        {
            // receiveBuffer is reused for every datagram, so this is only valid while processLock
            // is held; e() and SenderThread guarantee that.
            receiveBuffer.o(datagramRequest);
            receiveBuffer.F();

            // The leading two-byte field selects the packet type. Opcodes without a case below are
            // dropped silently, with no reply.
            short opCode = receiveBuffer.T();
            switch (opCode)
            {
                case 1:
                {
                    string filename = ReadString(receiveBuffer);
                    string mode = ReadString(receiveBuffer);
                    // Start from the defaults; the option loop below may override them. A
                    // cliTimeout of -1 means the client sent no timeout option.
                    int blkSize = defaultBlockSize;
                    int rollOver = defaultRollOverNumber;
                    int cliTimeout = -1;
                    bool isTSizeNegotiation = false;
                    IEE opts = new IEE();

                    // Reads name/value pairs until the datagram is used up. Accepted options are
                    // added to opts as flat pairs, which later become the OACK body. Unknown
                    // options are read and dropped without being echoed.
                    while (receiveBuffer.x() > 0)
                    {
                        try
                        {
                            string opt = ReadString(receiveBuffer);
                            string value = ReadString(receiveBuffer);
                            if (opt.ToLower(System.Globalization.CultureInfo.InvariantCulture).Equals("blksize"))
                            {
                                try
                                {
                                    blkSize = int.Parse(value);
                                    // A block size below 8 falls back to the default and is not
                                    // echoed, because continue skips the Add calls; the OACK then
                                    // omits blksize. A non-numeric value makes int.Parse throw
                                    // into the empty catch, which also leaves it out.
                                    if (blkSize < 8)
                                    {
                                        blkSize = defaultBlockSize;
                                        continue;
                                    }
                                    // Requests above 65464 are clamped and the clamped value is
                                    // echoed. For example, blksize 70000 makes the server answer
                                    // blksize 65464.
                                    if (blkSize > 65464)
                                    {
                                        blkSize = 65464;
                                        value = "65464";
                                    }
                                    opts.Add(opt);
                                    opts.Add(value);
                                }
                                catch (Exception)
                                {
                                }
                            }
                            else if (opt.ToLower(System.Globalization.CultureInfo.InvariantCulture).Equals("rollover"))
                            {
                                // A non-numeric rollover or timeout value throws to the outer
                                // catch below. That raises error 124 and stops option parsing, but
                                // the request itself still goes ahead.
                                rollOver = int.Parse(value);
                                opts.Add(opt);
                                opts.Add(value);
                            }
                            else if (opt.ToLower(System.Globalization.CultureInfo.InvariantCulture).Equals("tsize"))
                            {
                                // The client's tsize is echoed as received for now. It is replaced
                                // with the real size only when a local file is opened further
                                // down.
                                isTSizeNegotiation = true;
                                opts.Add(opt);
                                opts.Add(value);
                            }
                            else if (opt.ToLower(System.Globalization.CultureInfo.InvariantCulture).Equals("timeout") && !ignoreClientTimeout)
                            {
                                cliTimeout = int.Parse(value);
                                opts.Add(opt);
                                opts.Add(value);
                            }
                        }
                        catch (Exception ex)
                        {
                            // Breaking here keeps any options already accepted and ignores the
                            // rest of the packet.
                            t(124, "Failed to read options：" + IKZ.N(ex));
                            break;
                        }
                    }

                    // connection string.
                    string connStr = CreateKey(remoteAddress, remotePort);

                    // check if the connection is already exist.
                    if (connections.ContainsKey(connStr))
                    {
                        IXg pending = (IXg)Ig.S(connections, connStr);
                        // A repeated RRQ restarts the connection only when an existing entry has
                        // jwi set and i still null. Every other repeat, including one for a
                        // transfer already sending, is logged and ignored.
                        if (pending == null || pending.jwi == null || pending.i != null)
                        {
                            LogInfo(connStr, "Ignore [RRQ] packet because the connection already be connected.");
                            return;
                        }
                        // the client repeated its request before any data was sent (its OACK was lost): start it over
                        CloseConnection(connStr, 0, "Request repeated.");
                    }
                    // Logged after the duplicate check, so ignored repeats do not appear in the
                    // packet trail.
                    LogPITrail(connStr, false, "[RRQ]", datagramRequest);

                    // A one-element array lets the ConnectionRequest handler refuse the request by
                    // setting element 0 to false.
                    bool[] acceptRRQ = { true };

                    // The 0 passed here marks a read request in the ConnectionRequest event; the
                    // WRQ branch passes 1.
                    o(remoteAddress, remotePort, filename, mode, 0, acceptRRQ);

                    // A refusal sends ERROR code 0 and stores nothing, so a later request from the
                    // same endpoint is treated as new.
                    if (!acceptRRQ[0])
                    {
                        await SendError(remoteAddress, remotePort, 0, "server refuse the client");
                        return;
                    }

                    // The requested name goes through ResolveLocalPath, which yields an empty path
                    // for names that leave the local directory.
                    IXg connGet = new IXg(connStr, remoteAddress, remotePort, ResolveLocalPath(filename),
                        (IoY)null, (IoY)null, filename, mode, true, blkSize, rollOver, cliTimeout);

                    // The entry is stored before the source is opened, so the failure paths below
                    // must call CloseConnection to remove it again.
                    Ig.y(connections, connStr, connGet);

                    // The Connected event fires before the source has been opened. A client whose
                    // file then fails to open sees Connected followed by Disconnected with code
                    // 126.
                    b(connStr, 0, "OK");
                    LogInfo(connStr, "[CONNECTED] OK");
                    V(connStr, 1);

                    // The source is chosen in this order: a non-empty kd() is wrapped in an Iov;
                    // otherwise l() is used if set; otherwise the file at V() is opened.
                    if (connGet.kd() == null || connGet.kd().Length == 0)
                    {
                        if (connGet.l() != null)
                        {
                            connGet.jwi = connGet.l();
                        }
                        else
                        {
                            // An empty path covers both an empty request and a name rejected by
                            // ResolveLocalPath. Both get ERROR 1 and a close with code 126.
                            if (connGet.V().Length == 0)
                            {
                                await SendError(remoteAddress, remotePort, 1,
                                    "A valid local file must be provided for RRQ operations.");

                                CloseConnection(connStr, 126,
                                    "A valid local file must be provided for RRQ operations.");
                                return;
                            }

                            // Only IOException counts as an open failure here. Any other exception
                            // propagates to e(), which hands it to D and leaves the entry in the
                            // table.
                            bool openFailed = false;
                            try
                            {
                                connGet.jwi = (IoY)(Stream)new IEt((Stream)(IoY)new IoN(connGet.V()));
                            }
                            catch (IOException)
                            {
                                openFailed = true;
                            }

                            if (openFailed)
                            {
                                await SendError(remoteAddress, remotePort, 1,
                                    "A valid local file must be provided for RRQ operations.");

                                CloseConnection(connStr, 126,
                                    "A valid local file must be provided for RRQ operations.");
                                return;
                            }

                            // answer the tsize option with the actual file size.
                            if (isTSizeNegotiation)
                            {
                                string fileSize = new IEs(connGet.V()).x().ToString();
                                // opts holds flat name/value pairs, so the loop steps by 2 and the
                                // value sits at i + 1.
                                for (int i = 0; i < opts.Count; i += 2)
                                {
                                    if (((string)opts[i]).ToLower(System.Globalization.CultureInfo.InvariantCulture).Equals("tsize"))
                                    {
                                        opts.p(fileSize, i + 1);
                                        break;
                                    }
                                }
                            }
                        }
                    }
                    else
                    {
                        // use the byte array as the source of the connection.
                        connGet.jwi = new Iov(connGet.kd());
                    }

                    // A source whose length cannot be read leaves s unchanged. Progress events
                    // then report -1 percent instead of a ratio.
                    try
                    {
                        // get all file length.
                        connGet.s = connGet.jwi.sB();
                    }
                    catch (Exception)
                    {
                    }

                    // if have options, send a oack packet with the options.
                    if (opts.Count > 0)
                    {
                        // With equal deadlines, the sender loop times out the connection after
                        // (retries + 1) × timeout seconds if ACK 0 never arrives. The OACK itself
                        // is not resent.
                        RefreshWriteTimeout(connGet);
                        await SendOACKWithOptions(connGet, remoteAddress, remotePort, opts);
                    }
                    else
                    {
                        // Without options there is no OACK to acknowledge, so the first DATA block
                        // goes out at once.
                        await SendNextBlockOfData(connGet, false);
                    }
                    break;
                }
                case 2:
                {
                    // The WRQ branch parses options the same way as RRQ, except that tsize is not
                    // recognised and is dropped.
                    string filename2 = ReadString(receiveBuffer);
                    string mode2 = ReadString(receiveBuffer);
                    int blkSize2 = defaultBlockSize;
                    int rollOver2 = defaultRollOverNumber;
                    int cliTimeout2 = -1;
                    IEE opts2 = new IEE();

                    while (receiveBuffer.x() > 0)
                    {
                        try
                        {
                            string opt2 = ReadString(receiveBuffer);
                            string value2 = ReadString(receiveBuffer);
                            if (opt2.ToLower(System.Globalization.CultureInfo.InvariantCulture).Equals("blksize"))
                            {
                                try
                                {
                                    blkSize2 = int.Parse(value2);
                                    if (blkSize2 < 8)
                                    {
                                        blkSize2 = defaultBlockSize;
                                        continue;
                                    }
                                    if (blkSize2 > 65464)
                                    {
                                        blkSize2 = 65464;
                                        value2 = "65464";
                                    }
                                    opts2.Add(opt2);
                                    opts2.Add(value2);
                                }
                                catch (Exception)
                                {
                                }
                            }
                            else if (opt2.ToLower(System.Globalization.CultureInfo.InvariantCulture).Equals("rollover"))
                            {
                                rollOver2 = int.Parse(value2);
                                opts2.Add(opt2);
                                opts2.Add(value2);
                            }
                            else if (opt2.ToLower(System.Globalization.CultureInfo.InvariantCulture).Equals("timeout") && !ignoreClientTimeout)
                            {
                                cliTimeout2 = int.Parse(value2);
                                opts2.Add(opt2);
                                opts2.Add(value2);
                            }
                        }
                        catch (Exception ex)
                        {
                            t(124, "Failed to read options：" + IKZ.N(ex));
                            break;
                        }
                    }

                    // connection string.
                    string connStr2 = CreateKey(remoteAddress, remotePort);

                    // check if the connection is already exist.
                    if (connections.ContainsKey(connStr2))
                    {
                        // Unlike RRQ, any existing entry for this endpoint makes a repeated WRQ be
                        // ignored, whatever state that entry is in.
                        LogInfo(connStr2, "Ignore [WRQ] packet because the connection already be connected.");
                        return;
                    }
                    LogPITrail(connStr2, false, "[WRQ]", datagramRequest);

                    // Element 0 may be cleared by the ConnectionRequest handler (called with 1 for
                    // write) to refuse the upload.
                    bool[] acceptWRQ = { true };

                    o(remoteAddress, remotePort, filename2, mode2, 1, acceptWRQ);

                    if (!acceptWRQ[0])
                    {
                        await SendError(remoteAddress, remotePort, 0, "server refuse the client");
                        return;
                    }

                    IXg connPut = new IXg(connStr2, remoteAddress, remotePort, ResolveLocalPath(filename2),
                        (IoY)null, (IoY)null, filename2, mode2, false, blkSize2, rollOver2, cliTimeout2);

                    Ig.y(connections, connStr2, connPut);

                    b(connStr2, 0, "OK");
                    LogInfo(connStr2, "[CONNECTED] OK");
                    V(connStr2, 0);

                    // If b() supplies a destination it is used as is; otherwise a file is created
                    // at the resolved local path through IoH.
                    if (connPut.b() == null)
                    {
                        if (connPut.V().Length == 0)
                        {
                            await SendError(remoteAddress, remotePort, 1,
                                "A valid local file must be provided for WRQ operations.");

                            CloseConnection(connStr2, 126,
                                "A valid local file must be provided for WRQ operations.");
                            return;
                        }

                        // As in the RRQ branch, only IOException is turned into ERROR 1 with close
                        // code 126.
                        bool openFailed = false;
                        try
                        {
                            connPut.jwj = new IoH(connPut.V());
                        }
                        catch (IOException)
                        {
                            openFailed = true;
                        }

                        if (openFailed)
                        {
                            await SendError(remoteAddress, remotePort, 1,
                                "A valid local file must be provided for WRQ operations.");

                            CloseConnection(connStr2, 126,
                                "A valid local file must be provided for WRQ operations.");
                            return;
                        }
                    }
                    else
                    {
                        connPut.jwj = connPut.b();
                    }

                    // Sets both deadlines to (retries + 1) × timeout. With the defaults that is 20
                    // 000 beyond IEw.x(). If no DATA arrives by then, the sender loop closes the
                    // connection with code 124 instead of resending anything.
                    RefreshWriteTimeout(connPut);
                    // if have options, send a oack packet with the options.
                    if (opts2.Count > 0)
                    {
                        await SendOACKWithOptions(connPut, remoteAddress, remotePort, opts2);
                    }
                    else
                    {
                        // Block 0 acknowledges a plain WRQ; the client's first DATA block is then
                        // numbered 1.
                        await SendACK(remoteAddress, remotePort, 0); // ack 0 for wrq
                    }
                    break;
                }
                case 3:
                {
                    string connStr4 = CreateKey(remoteAddress, remotePort);
                    // The mask keeps the value in the unsigned range before the cast to int.
                    int blockNumber = (int)(receiveBuffer.Ve(2) & 4294967295L);
                    byte[] bufferDataOfTransfer = receiveBuffer.E();

                    // DATA for an unknown endpoint is answered with ERROR 0, so a client still
                    // sending after a close is told to stop.
                    if (!connections.ContainsKey(connStr4))
                    {
                        LogInfo(connStr4, "Ignore [DATA]<" + blockNumber + "> packet because the connection does not exist.");

                        await SendError(remoteAddress, remotePort, 0, "the connection does not exist");
                        return;
                    }

                    LogPITrail(connStr4, false, "[DATA]<" + blockNumber + ">", datagramRequest);

                    IXg conn = (IXg)Ig.S(connections, connStr4);

                    try
                    {
                        // Only the block that IncrementBlockNumber would produce next is accepted;
                        // after 65535 that is W instead of 65536. Any other number is re-ACKed
                        // without writing, so a client whose ACK was lost can move on and no data
                        // is written twice.
                        if (blockNumber != (conn.t == 65535 ? conn.W : conn.t + 1))
                        {
                            t(124, "[" + connStr4 + "] Ignore duplicate block <" + blockNumber + "> on the connection");
                            await SendACK(remoteAddress, remotePort, blockNumber);
                            return;
                        }

                        // The data is written before the ACK is sent. If writing throws, the
                        // client gets an ERROR instead of an ACK.
                        conn.jwj.sv(bufferDataOfTransfer);
                        await SendACK(remoteAddress, remotePort, blockNumber);
                        IncrementBlockNumber(conn);
                        RefreshWriteTimeout(conn);

                        // The progress offset assumes full blocks before this one. For example,
                        // with z() = 512, block 3 carrying 200 bytes gives (3 - 1) × 512 + 200 =
                        // 1224.
                        o(connStr4, 0, (long)((blockNumber - 1) * conn.z() + bufferDataOfTransfer.Length), -1, bufferDataOfTransfer);

                        // file over.
                        if (bufferDataOfTransfer.Length < conn.z())
                        {
                            // A block shorter than the negotiated size, including an empty one, is
                            // the last. The connection closes right after ACKing it.
                            CloseConnection(connStr4, 0, "OK");
                        }
                    }
                    catch (Exception ex)
                    {
                        // Write failures close with code 128, after an ERROR packet so the client
                        // stops sending.
                        string errorMessage = "[" + connStr4 + "] Failed to write file: " + IKZ.N(ex);

                        await SendError(remoteAddress, remotePort, 0, errorMessage);
                        CloseConnection(connStr4, 128, errorMessage);
                    }
                    break;
                }
                case 4:
                {
                    string connStr3 = CreateKey(remoteAddress, remotePort);
                    // An ACK only moves the transfer forward when it matches the block number last
                    // sent. An ACK for the block before it triggers a resend, and all other
                    // numbers are ignored.
                    int blockNumber2 = (int)(receiveBuffer.Ve(2) & 4294967295L);

                    // ACKs for unknown endpoints are only logged; unlike DATA, no ERROR is
                    // returned.
                    if (connections.ContainsKey(connStr3))
                    {
                        LogPITrail(connStr3, false, "[ACK]<" + blockNumber2 + ">", datagramRequest);

                        IXg conn2 = (IXg)Ig.S(connections, connStr3);

                        // i is null only before the first block is read, so ACK 0 with a null i is
                        // the client's reply to the OACK.
                        if (blockNumber2 == conn2.t)
                        {
                            // OACK reply.
                            if (blockNumber2 == 0 && conn2.i == null)
                            {
                                // Sends block 1 in reply to ACK 0.
                                await SendNextBlockOfData(conn2, false);
                            }
                            else if (conn2.i.Length < conn2.z())
                            {
                                // last block acknowledged. close the connection.
                                CloseConnection(connStr3, 0, "OK");
                            }
                            else
                            {
                                // The last block was full, so more data may follow. The next read
                                // may even return nothing and produce a final empty block.
                                await SendNextBlockOfData(conn2, false);
                            }
                        }
                        // lost ack.
                        else if (blockNumber2 == conn2.t - 1)
                        {
                            // A duplicate ACK for the previous block means the current DATA may
                            // have been lost. It is resent without touching the deadlines.
                            LogInfo(conn2.jwe, "resend the [DATA]<" + conn2.t +
                                    "> packet (previous ACK is received again)...");
                            string ip = conn2.g();
                            int port = conn2.y();

                            // resend the package.
                            await SendDatagramData(ip, port, conn2.t, conn2.i);
                        }
                    }
                    else
                    {
                        // Stray ACKs, such as a final ACK arriving after the close, are logged and
                        // otherwise dropped.
                        LogInfo(connStr3, "Ignore [ACK] packet because the connection does not exist.");
                    }
                    break;
                }
                case 5:
                {
                    string connStr5 = CreateKey(remoteAddress, remotePort);

                    // The code is kept as sent by the client and becomes the close code, so any
                    // non-zero value also raises the Error event.
                    int errorCode = receiveBuffer.T();
                    // A single remaining byte can only be the terminator of an empty message. It
                    // is skipped so that the default text from ErrCodeToMsg is used.
                    if (receiveBuffer.x() == 1)
                        receiveBuffer.K(1);

                    // some clients do not send a message on error.
                    string errorMessage2 = receiveBuffer.x() == 0 ? ErrCodeToMsg(errorCode) : ReadString(receiveBuffer);

                    // An ERROR from an unknown endpoint is only logged. The server never answers
                    // an ERROR with another ERROR.
                    if (connections.ContainsKey(connStr5))
                    {
                        LogPITrail(connStr5, false, "[ERROR]", datagramRequest);
                        // The client has already given up, so the close is done without sending
                        // any packet back.
                        CloseConnection(connStr5, errorCode, errorMessage2);
                    }
                    else
                    {
                        LogInfo(connStr5, "Ignore [ERROR] packet because the connection does not exist.");
                    }
                    break;
                }
            }
        }

        /// <summary>
        /// Combines a requested file name with the local directory; returns an empty
        /// string when the result would lie outside the local directory.
        /// </summary>
        private string ResolveLocalPath(string filename)
        {
            // The returned path is this unnormalized combination. The normalized form below is
            // used only for the containment test.
            string combined = Path.Combine(localDirectory, filename);
            // An empty local directory means the current working directory serves as the root.
            string baseDir = Path.GetFullPath(localDirectory.Length == 0 ? "." : localDirectory);
            // A rooted file name replaces baseDir in Path.Combine, so absolute requests are
            // accepted only if they still fall inside the base directory.
            string fullPath = Path.GetFullPath(Path.Combine(baseDir, filename));
            // The trailing separator stops sibling directories from passing. For example, a base
            // of /srv/files does not accept /srv/files2/x.
            string prefix = baseDir.EndsWith(Path.DirectorySeparatorChar.ToString()) ? baseDir : baseDir + Path.DirectorySeparatorChar;
            // The comparison ignores case. "../x" with base /srv/files normalizes to /srv/x, which
            // fails the test and returns an empty string.
            if (!fullPath.StartsWith(prefix, StringComparison.OrdinalIgnoreCase))
            {
                return "";
            }
            return combined;
        }

        /// <summary>
        /// Builds the key of a connection from the remote address and port.
        /// </summary>
        private string CreateKey(string remoteAddress, int remotePort)
        {
            // The mask turns the signed int hash into its unsigned value, so keys are never
            // negative; a hash of -1 becomes 4294967295. Two endpoints whose strings hash alike
            // would share one entry.
            return ((remoteAddress + ":" + remotePort.ToString()).GetHashCode() & 4294967295L).ToString();
        }

        /// <summary>
        /// Ends a connection, closes its streams and fires the related events.
        /// </summary>
        private void CloseConnection(string connStr, int code, string description)
        {
            // Runs under ber, so a concurrent second close finds the key already gone and does
            // nothing. Closing an unknown key is therefore a no-op.
            lock (ber)
            {
                if (connections.ContainsKey(connStr))
                {
                    IXg conn = (IXg)Ig.S(connections, connStr);
                    // jwk keeps the description only for failures; a successful close (code 0)
                    // leaves it empty.
                    conn.jwk = code == 0 ? "" : description;
                    N(connStr, conn.o() ? 1 : 0);
                    // A source stream is closed when this class opened it (l() is null) or when
                    // closeStreamAfterTransfer is set. A stream the caller supplied stays open
                    // otherwise.
                    if (conn.jwi != null && (conn.l() == null || closeStreamAfterTransfer))
                    {
                        try
                        {
                            conn.jwi.se();
                        }
                        catch (Exception)
                        {
                        }
                        finally
                        {
                            conn.jwi = null;
                        }
                    }
                    // The same rule applies to the destination, with b() as the caller-supplied
                    // stream. Errors while closing are swallowed and the field is cleared either
                    // way.
                    if (conn.jwj != null && (conn.b() == null || closeStreamAfterTransfer))
                    {
                        try
                        {
                            conn.jwj.se();
                        }
                        catch (Exception)
                        {
                        }
                        finally
                        {
                            conn.jwj = null;
                        }
                    }
                    // Only non-zero codes raise the Error event. Normal completion produces only
                    // EndTransfer and Disconnected.
                    if (code != 0)
                    {
                        t(code, "[" + connStr + "] Error: " + description);
                    }
                    // The entry is removed before Disconnected fires, so a handler no longer finds
                    // this connection in q().
                    connections.Remove(connStr);
                    m(connStr, code, description);
                    LogInfo(connStr, "[DISCONNECT] " + description);
                }
            }
        }

        /// <summary>
        /// Sends an error datagram response to the sender.
        /// </summary>
        private async Task SendError(string remoteAddress, int remotePort, int code, string message)
        {
            // ERROR layout: opcode 5, a two-byte code, then the message as a zero-terminated
            // string. Like all senders here, it reuses sendBuffer and relies on the caller holding
            // processLock.
            sendBuffer.sL();
            sendBuffer.q(5);
            sendBuffer.q(code);
            WriteString(sendBuffer, message);
            f(remoteAddress);
            yg(remotePort);
            await tH(sendBuffer.S());
            LogPITrail(CreateKey(remoteAddress, remotePort), true, "[ERROR]", sendBuffer.S());
        }

        /// <summary>
        /// Sends an ACK datagram response for the specified block number
        /// </summary>
        private async Task SendACK(string remoteAddress, int remotePort, int number)
        {
            // ACK layout: opcode 4 followed by the block number. The number is written as
            // received, so duplicates are acknowledged with their own number.
            sendBuffer.sL();
            sendBuffer.q(4);
            sendBuffer.q(number);
            f(remoteAddress);
            yg(remotePort);
            await tH(sendBuffer.S());
            LogPITrail(CreateKey(remoteAddress, remotePort), true, "[ACK]<" + number + ">", sendBuffer.S());
        }

        /// <summary>
        /// Send the next block of data, or resend the current one when the ACK is overdue.
        /// </summary>
        private async Task SendNextBlockOfData(IXg conn, bool resend)
        {
            // With resend false, this reads and sends the next block and sets fresh deadlines.
            // With resend true, it either resends the stored block or gives up when the
            // retransmission deadline has reached the communication deadline.
            string ip = conn.g();
            int port = conn.y();

            // The buffer is allocated once at the negotiated block size and reused for each read.
            if (conn.i == null)
                conn.i = new byte[conn.z()];

            if (!resend)
            {
                string errorMessage = null;
                try
                {
                    // read data by the byte array with the conn's block size.
                    int totalRead = await conn.jwi.sI(conn.i);
                    // last block of file.
                    if (totalRead < conn.i.Length)
                        conn.i = IKq.i(conn.i, 0, totalRead);

                    // The block number advances before sending, so the first call sends block 1.
                    IncrementBlockNumber(conn);
                    await SendDatagramData(ip, port, conn.t, conn.i);

                    // retransmission timeout.
                    conn.jwf = IEw.x() + (conn.jwh > 0 ? conn.jwh : V()) * 1000;
                    // communication timeout.
                    if (!(conn.jwh > 0))
                    {
                        // The communication deadline is reset on every new block. With 3 retries
                        // and 5 seconds it is 20 000 past IEw.x(), while the retransmission
                        // deadline above is 5 000.
                        conn.jwg = IEw.x() + (J() + 1) * V() * 1000;
                    }
                    else
                    {
                        // Here the client's negotiated timeout (jwh) replaces V() in the same
                        // formula.
                        conn.jwg = IEw.x() + (J() + 1) * conn.jwh * 1000;
                    }
                    conn.B = 1;
                    // The progress percentage is 100 × L / s; for example, 1024 bytes sent of 4096
                    // reports 25.
                    conn.L += totalRead;
                    o(conn.jwe, 1, conn.L, conn.s > 0 ? 100 * conn.L / conn.s : -1, conn.i);
                }
                catch (Exception ex)
                {
                    // file not find or read I/O error.
                    errorMessage = "[" + conn.jwe + "] Failed to read file: " + IKZ.N(ex);
                }

                // Read failures send ERROR 0 and then close with code 129. The catch above also
                // covers send errors raised after the read.
                if (errorMessage != null)
                {
                    await SendError(ip, port, 0, errorMessage);
                    CloseConnection(conn.jwe, 129, errorMessage);
                }
                return;
            }

            // Each resend pushes jwf one timeout further while jwg stays fixed. With 5 seconds and
            // 3 retries, resends happen at about 5, 10 and 15 seconds, and the check at about 20
            // seconds ends the transfer with code 124.
            if (conn.jwf >= conn.jwg)
            {
                await SendError(ip, port, 0, "Timeout.");
                CloseConnection(conn.jwe, 124, "Timeout.");
                return;
            }

            // Resends the same bytes under the same block number; the file is not read again.
            LogInfo(conn.jwe, "resend the [DATA]<" + conn.t + "> packet (ACK is not received)...");
            await SendDatagramData(ip, port, conn.t, conn.i);
            // Only the retransmission deadline moves, which is what lets the check above
            // eventually succeed.
            conn.jwf = IEw.x() + (conn.jwh > 0 ? conn.jwh : V()) * 1000;
        }

        /// <summary>
        /// Sends an OACK datagram response.
        /// </summary>
        private async Task SendOACKWithOptions(IXg conn, string remoteAddress, int remotePort, IEE opts)
        {
            // OACK layout: opcode 6, then each accepted option name and value as zero-terminated
            // strings, in the order they were accepted.
            sendBuffer.sL();
            sendBuffer.q(6);
            for (int i = 0; i < opts.Count; i++)
            {
                WriteString(sendBuffer, (string)opts[i]);
            }
            f(remoteAddress);
            yg(remotePort);
            await tH(sendBuffer.S());
            LogPITrail(CreateKey(remoteAddress, remotePort), true, "[OACK]", sendBuffer.S());
        }

        /// <summary>
        /// Send a data package.
        /// </summary>
        private async Task SendDatagramData(string remoteAddress, int remotePort, int blockNumber, byte[] datacontent)
        {
            // DATA layout: opcode 3, the block number, then the raw block bytes with no
            // terminator. The receiver tells the last block by its shorter length.
            sendBuffer.sL();
            sendBuffer.q(3);
            sendBuffer.q(blockNumber);
            sendBuffer.l(datacontent);
            f(remoteAddress);
            yg(remotePort);
            await tH(sendBuffer.S());
            LogPITrail(CreateKey(remoteAddress, remotePort), true, "[DATA]<" + blockNumber + ">", sendBuffer.S());
        }

        /// <summary>
        /// Advances the block number, rolling over past 65535.
        /// </summary>
        private void IncrementBlockNumber(IXg conn)
        {
            // For example, with W equal to 0, the number after 65535 is 0. The DATA check in
            // ProcessData expects the same sequence.
            conn.t++;
            if (conn.t > 65535)
            {
                conn.t = conn.W;
            }
        }

        /// <summary>
        /// Sets the retransmission deadline equal to the communication deadline. The next time the
        /// sender loop finds it passed, the connection times out at once instead of resending.
        /// </summary>
        private void RefreshWriteTimeout(IXg conn)
        {
            conn.jwg = IEw.x() + (J() + 1) * (conn.jwh > 0 ? conn.jwh : V()) * 1000;
            conn.jwf = conn.jwg;
        }

        /// <summary>
        /// Reads a zero-terminated string from buf.
        /// </summary>
        private string ReadString(oI buf)
        {
            // Reading starts at the buffer's current position and counts bytes up to the zero
            // terminator. An empty field gives length 0.
            int length = 0;
            int start = buf.A();
            while (buf.V(start + length) != 0) length++;
            byte[] bytes = buf.VK(length);
            // Steps past the terminator so that the next ReadString starts at the following field.
            buf.K(1);
            return IKq.VW(bytes);
        }

        /// <summary>
        /// Write string to buf.
        /// </summary>
        private void WriteString(oI buf, string str)
        {
            // The zero written after the bytes is the terminator that ReadString on the other side
            // looks for.
            byte[] sb = IKq.Vq(str);
            buf.l(sb);
            buf.p(0);
        }

        private void LogInfo(string connStr, string message)
        {
            // Level 1 with log type "Info" is used for connection lifecycle messages.
            F(connStr, 1, message, "Info");
        }

        private void LogPITrail(string connStr, bool isSend, string packetName, byte[] datagramData)
        {
            // Packet traces are logged at level 3 with log type "PITrail", as a header line
            // followed by IER's rendering of the raw bytes.
            IER dump = new IER();
            dump.pb(datagramData);
            F(connStr, 3, packetName + (isSend ? " Send " : " Recv ") + datagramData.Length.ToString() + " bytes\r\n" + dump.x(), "PITrail");
        }

        private void StartSenderThread()
        {
            // The check runs under ber, the same lock CloseConnection uses.
            lock (ber)
            {
                if (senderThread == null)
                {
                    // The loop runs as a thread-pool task and ends on its own once tW() turns
                    // false.
                    Task.Run(new Func<Task>(RunSender));
                    LogInfo("", "start sender thread.");
                }
            }
        }

        /// <summary>
        /// The sender loop, used to resend the data packages whose ACK is overdue.
        /// </summary>
        private async Task SenderThread()
        {
            try
            {
                // Repeats while tW() holds. Each pass visits every connection and then pauses 500
                // ms, so resends fire up to about half a second after their deadline.
                while (tW())
                {
                    IEnumerator keys = Ig.X(connections);
                    while (keys.MoveNext())
                    {
                        object key = keys.Current;
                        IXg conn = null;
                        try
                        {
                            // A lookup that fails leaves conn null, and that connection is skipped
                            // on this pass.
                            conn = (IXg)Ig.S(connections, key);
                        }
                        catch (Exception)
                        {
                        }

                        // Taken per connection rather than per pass, so incoming datagrams can be
                        // handled between checks.
                        await processLock.WaitAsync();
                        try
                        {
                            // if the retransmission timeout passed.
                            if (conn != null && conn.jwf > 0L && IEw.x() >= conn.jwf)
                            {
                                // A jwf of 0 or less means no deadline has been set, so the
                                // connection is skipped.
                                await SendNextBlockOfData(conn, true);
                            }
                        }
                        finally
                        {
                            processLock.Release();
                        }
                    }

                    try
                    {
                        // This blocks the task's thread for the pause instead of awaiting a delay.
                        System.Threading.Thread.Sleep(500);
                    }
                    catch (Exception)
                    {
                    }
                }
            }
            finally
            {
                // Runs even when the loop ends with an exception.
                senderThread = null;
                LogInfo("", "stop sender thread.");
            }
        }

        /// <summary>
        /// Retrieves an error message for the code provided
        /// </summary>
        private string ErrCodeToMsg(int code)
        {
            // Gives the default message for standard TFTP error codes. It is used when an ERROR
            // packet carries no text, and unknown codes map to "Unknown.".
            switch (code)
            {
                case 0:
                    return "Not defined.";
                case 1:
                    return "File not found.";
                case 2:
                    return "Access violation.";
                case 3:
                    return "Disk full or allocation exceeded.";
                case 4:
                    return "Illegal TFTP operation.";
                case 5:
                    return "Unknown transfer ID.";
                case 6:
                    return "File already exists.";
                case 7:
                    return "No such user.";
                default:
                    return "Unknown.";
            }
        }

        public override async Task n(bool value)
        {
            await base.n(value);
            // Starting the sender only on activation means resends and timeouts are checked only
            // while the server is active. y(), g() and w() all pass through this method.
            if (value) StartSenderThread();
        }

        protected internal override async Task<string> L(IKL parameter)
        {
            // Each setting works both ways. When parameter.F() is true, the current value is
            // returned as a string. Otherwise the value is taken from the parameter and an empty
            // string is returned.
            if (parameter.y("DefaultRollOverNumber"))
            {
                if (parameter.F())
                {
                    return defaultRollOverNumber.ToString();
                }
                defaultRollOverNumber = parameter.C();
                return "";
            }
            if (parameter.y("CloseStreamAfterTransfer"))
            {
                if (parameter.F())
                {
                    return closeStreamAfterTransfer.ToString();
                }
                closeStreamAfterTransfer = parameter.x();
                return "";
            }
            if (parameter.y("IgnoreClientTimeout"))
            {
                if (parameter.F())
                {
                    return ignoreClientTimeout.ToString();
                }
                ignoreClientTimeout = parameter.x();
                return "";
            }
            // Names not handled here fall through to the base class.
            return await base.L(parameter);
        }

        #region Events

        public void b(string connID, int statusCode, string description)
        {
            // Each event helper forwards to eventTarget and does nothing when no IvL was supplied.
            if (eventTarget != null) eventTarget.FireConnected(connID, statusCode, description);
        }

        public void o(string remoteAddress, int remotePort, string fileName, string mode, int isWriteFile, bool[] acceptData)
        {
            // The handler may clear acceptData[0] to refuse the request. isWriteFile is 0 for RRQ
            // and 1 for WRQ.
            if (eventTarget != null) eventTarget.FireConnectionRequest(remoteAddress, remotePort, fileName, mode, isWriteFile, acceptData);
        }

        public void m(string connID, int statusCode, string description)
        {
            if (eventTarget != null) eventTarget.FireDisconnected(connID, statusCode, description);
        }

        public override void t(int errorCode, string description)
        {
            // Overrides the base error hook, so errors raised in the base class also reach the
            // Error event.
            if (eventTarget != null) eventTarget.FireError(errorCode, description);
        }

        public void V(string connID, int direction)
        {
            if (eventTarget != null) eventTarget.FireStartTransfer(connID, direction);
        }

        public void o(string connID, int direction, long totalBytes, int percentDone, byte[] text)
        {
            if (eventTarget != null) eventTarget.FireTransfer(connID, direction, totalBytes, percentDone, text);
        }

        public void N(string connID, int direction)
        {
            if (eventTarget != null) eventTarget.FireEndTransfer(connID, direction);
        }

        public void F(string connID, int logLevel, string message, string logType)
        {
            if (eventTarget != null) eventTarget.FireLog(connID, logLevel, message, logType);
        }

        #endregion

        private async Task RunSender()
        {
            // Wraps SenderThread so StartSenderThread can hand it to Task.Run as a Func<Task>.
            await SenderThread();
        }
    }
}
