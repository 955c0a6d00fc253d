/*
 * Runs a TFTP server over datagrams. Q receives each packet, and ProcessPacket dispatches on its
 * opcode: RRQ and WRQ start a transfer, DATA is stored, ACK advances a download and ERROR closes.
 * Each transfer is a duz kept in the connections table under a key hashed from the client address
 * and port. All replies are built in the one outBuffer, guarded by sendLock. A sender loop,
 * started whenever listening is switched on, polls the table every 500 ms to resend unacknowledged
 * DATA or close transfers whose deadline has passed, and transfer events go to the owning dBa when
 * there is one.
 */
namespace ipw240P {
    using System;
    using System.IO;
    using System.Collections;
    using System.Globalization;
    using System.Threading;
    using System.Threading.Tasks;
    using nsoftware.IPWorks;

internal sealed class daJ : Bu {
  private dBa component = null;
  /// <summary>
  /// Used with the timeout to size deadlines: a transfer gets (maxRetransmits + 1) timeouts before
  /// it is closed, e.g. (3 + 1) × 5 s = 20 s.
  /// </summary>
  private int maxRetransmits = 3;
  /// <summary>
  /// Server-wide timeout in seconds, used for any connection whose own lba value is not positive.
  /// </summary>
  private int timeoutSeconds = 5;
  /// <summary>
  /// Block size for requests that send no usable blksize option.
  /// </summary>
  private int defaultBlockSize = 512;
  /// <summary>
  /// Starting rollover value for every request; a client rollover option overrides it, and the
  /// DefaultRollOverNumber setting changes it.
  /// </summary>
  private int defaultRollOver = 0;
  /// <summary>
  /// Maps a ConnectionSignature key to the live duz; an entry exists from an accepted request until
  /// CloseConnection removes it.
  /// </summary>
  private Hashtable connections = new Hashtable();
  private TB inBuffer = new TB();
  /// <summary>
  /// One buffer serves every outgoing packet, so each Send method holds sendLock from building the
  /// packet until it has been sent and logged.
  /// </summary>
  private TB outBuffer = new TB();
  /// <summary>
  /// Root for requested names; an empty value means the process's current directory in
  /// IsInsideLocalDir.
  /// </summary>
  private string localDir = "";
  /// <summary>
  /// When false, CloseConnection leaves streams supplied by the application open; streams the
  /// server opened itself are closed either way.
  /// </summary>
  private bool closeStreamAfterTransfer = true;
  private Thread senderThread = null;
  /// <summary>
  /// When true, a client's timeout option is neither used nor echoed in the OACK.
  /// </summary>
  private bool ignoreClientTimeout = false;
  /// <summary>
  /// Allows one build-and-send at a time across the packet handler and the sender loop.
  /// </summary>
  private SemaphoreSlim sendLock = new SemaphoreSlim(1, 1);
  
  public daJ(object owner, object control)
      : base(owner, control) {
    // component is set only for a dBa owner; without it every Fire wrapper at the end does
    // nothing.
    if (owner is dBa) {
      this.component = (dBa)owner;
    }
    tY(69);

  }

// *Open a TFTP server to listen.
public async Task g()
{
    // Switching on through f also starts the sender loop that drives retransmissions.
    await f(true);
}


// *Close TFTP server.
public async Task h()
{
    await f(false);
}


// *Returns true if TFTP Server is listening.
public bool i()
{
    // The sender loop keeps running only while this same jM() check holds.
    return jM();
}


// *Starts or stops listening.
public async Task V(bool value)
{
    await f(value);
}


// *The maximum number of retransmissions, the default is 3.
public int P()
{
    return maxRetransmits;
}

/// <summary>
/// No range check; the value is read into every deadline computed afterwards.
/// </summary>
public void X(int value)
{
    maxRetransmits = value;
}


// *Timeout for TFTP channel.
public int n()
{
    return timeoutSeconds;
}

/// <summary>
/// Read through n() each time a deadline is computed, so a change affects the next send on every
/// connection without its own timeout.
/// </summary>
public void k(int value)
{
    timeoutSeconds = value;
}


// *Directory that TFTP server will use to read and write files.
public string J()
{
    return localDir;
}

public void q(string value)
{
    localDir = value;
}


// *The collection of active connections.
public Hashtable R()
{
    // Returns the live table, not a copy; entries come and go as transfers start and end.
    return connections;
}


/// <summary>
/// Entry point for each received datagram; any exception from handling it is passed to T instead of
/// escaping.
/// </summary>
public override async Task Q(byte[] dgramPacket, string srcIP, int srcPort)
{
    try
    {
        await ProcessPacket(dgramPacket, srcIP, srcPort);
    }
    catch (Exception ex)
    {
        T(ex);
    }
}

/// <summary>
/// Branches on the opcode: 1 and 2 open transfers, 3 stores upload data, 4 advances downloads, 5
/// closes; any other opcode gets no reply.
/// </summary>
private async Task ProcessPacket(byte[] dgramPacket, string srcIP, int srcPort)
{
    inBuffer.g(dgramPacket);
    inBuffer.X();
    short type = inBuffer.s();
    if (type == 1)
    {
        string remoteName = ReadString(inBuffer);
        string localFile = ReadString(inBuffer);
        int blockSize = defaultBlockSize;
        int rollOver = defaultRollOver;
        int timeout = -1;
        bool tsize = false;
        dSJ vList = new dSJ();
        // The remaining name/value pairs are options. Names compare case-insensitively, and
        // unknown names are skipped without being echoed.
        while (inBuffer.h() > 0)
        {
            try
            {
                string name = ReadString(inBuffer);
                string valueStr = ReadString(inBuffer);
                if (name.ToLower(CultureInfo.InvariantCulture).Equals("blksize"))
                {
                    try
                    {
                        blockSize = int.Parse(valueStr);
                        // A blksize below 8 is dropped: the default stays and nothing is echoed,
                        // e.g. 4 gives 512. Above 65464 it is clamped and the clamped value
                        // echoed, e.g. 70000 gives 65464. A non-numeric value is swallowed by the
                        // inner catch and leaves the size unchanged.
                        if (blockSize < 8)
                        {
                            blockSize = defaultBlockSize;
                            continue;
                        }
                        if (blockSize > 65464)
                        {
                            blockSize = 65464;
                            valueStr = "65464";
                        }
                        vList.Add(name);
                        vList.Add(valueStr);
                    }
                    catch (Exception)
                    {
                    }
                }
                else if (name.ToLower(CultureInfo.InvariantCulture).Equals("rollover"))
                {
                    // A bad number here reaches the outer catch, which reports error 124 and stops
                    // reading options; options accepted before it are kept.
                    rollOver = int.Parse(valueStr);
                    vList.Add(name);
                    vList.Add(valueStr);
                }
                else if (name.ToLower(CultureInfo.InvariantCulture).Equals("tsize"))
                {
                    // This only records that a size was asked for; the client's value is echoed
                    // for now and replaced with the real length once the file is opened.
                    tsize = true;
                    vList.Add(name);
                    vList.Add(valueStr);
                }
                else if (name.ToLower(CultureInfo.InvariantCulture).Equals("timeout") && !ignoreClientTimeout)
                {
                    timeout = int.Parse(valueStr);
                    vList.Add(name);
                    vList.Add(valueStr);
                }
            }
            catch (Exception ex)
            {
                FireError(124, "Failed to read options：" + dxQ.g(ex));
                break;
            }
        }
        string connSig = ConnectionSignature(srcIP, srcPort);
        if (connections.ContainsKey(connSig))
        {
            duz pending = (duz)MM.E(connections, connSig);
            // A repeated RRQ is dropped if the earlier one has no read stream or has already sent
            // data; only one with a stream and no block sent is restarted.
            if (pending == null || pending.lbe == null || pending.lbd != null)
            {
                LogInfo(connSig, "Ignore [RRQ] packet because the connection already be connected.");
                return;
            }
            // the client repeated its request before any data was sent (its OACK was lost): start it over
            CloseConnection(connSig, 0, "Request repeated.");
        }
        LogPacket(connSig, false, "[RRQ]", dgramPacket);
        // Starts as accepted; the ConnectionRequest handler can set accept[0] to false, which
        // answers with error code 0.
        bool[] cancel = new bool[] { true };
        h(srcIP, srcPort, remoteName, localFile, 0, cancel);
        if (!cancel[0])
        {
            await SendError(srcIP, srcPort, 0, "server refuse the client");
        }
        else
        {
            // Path.Combine returns remoteName alone when it is rooted, so the containment check
            // below is what keeps rooted or ".." names inside localDir.
            string localPath = Path.Combine(localDir, remoteName);
            if (!IsInsideLocalDir(localPath))
            {
                await SendError(srcIP, srcPort, 2, GetErrorMessage(2));
                return;
            }
            // Success, create a TFTPconnection and put it to connection collection
            duz conn = new duz(connSig, srcIP, srcPort, localPath, null, null, remoteName, localFile, true, blockSize, rollOver, timeout);
            // The entry is added before any stream is opened, so each failure path below calls
            // CloseConnection to remove it again.
            MM.g(connections, connSig, conn);
            g(connSig, 0, "OK");
            LogInfo(connSig, "[CONNECTED] OK");
            u(connSig, 1);
            // Source order: a non-empty t() is wrapped in dSk; otherwise the stream from A();
            // otherwise the file named by e(), which must be non-empty and openable or the client
            // gets error 1.
            if (conn.t() == null ? true : conn.t().Length == 0)
            {
                if (conn.A() != null)
                {
                    conn.lbe = conn.A();
                }
                else if (conn.e().Length == 0)
                {
                    await SendError(srcIP, srcPort, 1, "A valid local file must be provided for RRQ operations.");
                    CloseConnection(connSig, 126, "A valid local file must be provided for RRQ operations.");
                    return;
                }
                else
                {
                    bool opened = true;
                    try
                    {
                        conn.lbe = (dSy)(Stream)new dSF((Stream)(dSy)new dST(conn.e()));
                    }
                    catch (IOException)
                    {
                        // Only IOException becomes error 1 here; other exceptions propagate to Q.
                        opened = false;
                    }
                    if (!opened)
                    {
                        await SendError(srcIP, srcPort, 1, "A valid local file must be provided for RRQ operations.");
                        CloseConnection(connSig, 126, "A valid local file must be provided for RRQ operations.");
                        return;
                    }
                    // Report the actual file size for the tsize option.
                    if (tsize)
                    {
                        // vList holds name,value pairs, so a name at index i has its value at i +
                        // 1; e.g. [blksize,1024,tsize,0] matches at 2 and index 3 becomes the
                        // length.
                        string lengthStr = new dxL(conn.e()).o().ToString() ?? "";
                        for (int i = 0; i < vList.Count; i += 2)
                        {
                            if (((string)vList[i]).ToLower(CultureInfo.InvariantCulture).Equals("tsize"))
                            {
                                vList.t(lengthStr, i + 1);
                                break;
                            }
                        }
                    }
                }
            }
            else
            {
                conn.lbe = new dSk(conn.t());
            }
            try
            {
                // lbb is only the divisor for percent progress; if it cannot be obtained the
                // failure is ignored.
                conn.lbb = conn.lbe.yE();
            }
            catch (Exception)
            {
            }
            // With accepted options the server answers OACK and waits for ACK 0 before sending
            // block 1. The deadline is set first, so a lost OACK ends in a timeout. Without
            // options block 1 goes out at once.
            if (vList.Count > 0)
            {
                RefreshWriteTimeout(conn);
                await SendOack(conn, srcIP, srcPort, vList);
            }
            else
            {
                await SendNextData(conn, false);
            }
        }
        return;
    }
    if (type == 2)
    {
        // Options are parsed as for RRQ, except that tsize is not recognized and so is never
        // echoed.
        string remoteName = ReadString(inBuffer);
        string localFile = ReadString(inBuffer);
        int blockSize = defaultBlockSize;
        int rollOver = defaultRollOver;
        int timeout = -1;
        dSJ vList = new dSJ();
        while (inBuffer.h() > 0)
        {
            try
            {
                string name = ReadString(inBuffer);
                string valueStr = ReadString(inBuffer);
                if (name.ToLower(CultureInfo.InvariantCulture).Equals("blksize"))
                {
                    try
                    {
                        blockSize = int.Parse(valueStr);
                        if (blockSize < 8)
                        {
                            blockSize = defaultBlockSize;
                            continue;
                        }
                        if (blockSize > 65464)
                        {
                            blockSize = 65464;
                            valueStr = "65464";
                        }
                        vList.Add(name);
                        vList.Add(valueStr);
                    }
                    catch (Exception)
                    {
                    }
                }
                else if (name.ToLower(CultureInfo.InvariantCulture).Equals("rollover"))
                {
                    rollOver = int.Parse(valueStr);
                    vList.Add(name);
                    vList.Add(valueStr);
                }
                else if (name.ToLower(CultureInfo.InvariantCulture).Equals("timeout") && !ignoreClientTimeout)
                {
                    timeout = int.Parse(valueStr);
                    vList.Add(name);
                    vList.Add(valueStr);
                }
            }
            catch (Exception ex)
            {
                FireError(124, "Failed to read options：" + dxQ.g(ex));
                break;
            }
        }
        string connSig = ConnectionSignature(srcIP, srcPort);
        // Unlike RRQ, any existing entry for this client means the WRQ is dropped without a reply.
        if (connections.ContainsKey(connSig))
        {
            LogInfo(connSig, "Ignore [WRQ] packet because the connection already be connected.");
            return;
        }
        LogPacket(connSig, false, "[WRQ]", dgramPacket);
        bool[] cancel = new bool[] { true };
        h(srcIP, srcPort, remoteName, localFile, 1, cancel);
        if (!cancel[0])
        {
            await SendError(srcIP, srcPort, 0, "server refuse the client");
        }
        else
        {
            string localPath = Path.Combine(localDir, remoteName);
            if (!IsInsideLocalDir(localPath))
            {
                await SendError(srcIP, srcPort, 2, GetErrorMessage(2));
                return;
            }
            // Success, create a TFTPconnection and put it to connection collection
            duz conn = new duz(connSig, srcIP, srcPort, localPath, null, null, remoteName, localFile, false, blockSize, rollOver, timeout);
            MM.g(connections, connSig, conn);
            g(connSig, 0, "OK");
            LogInfo(connSig, "[CONNECTED] OK");
            u(connSig, 0);
            // Writes go to the stream from X() when it is set, else to a new dSx over the file
            // named by e().
            if (conn.X() == null)
            {
                if (conn.e().Length == 0)
                {
                    await SendError(srcIP, srcPort, 1, "A valid local file must be provided for WRQ operations.");
                    CloseConnection(connSig, 126, "A valid local file must be provided for WRQ operations.");
                    return;
                }
                else
                {
                    bool opened = true;
                    try
                    {
                        conn.v = new dSx(conn.e());
                    }
                    catch (IOException)
                    {
                        opened = false;
                    }
                    if (!opened)
                    {
                        await SendError(srcIP, srcPort, 1, "A valid local file must be provided for WRQ operations.");
                        CloseConnection(connSig, 126, "A valid local file must be provided for WRQ operations.");
                        return;
                    }
                }
            }
            else
            {
                conn.v = conn.X();
            }
            // Here laz equals C, so a silent client gets no resend: the first sender-loop pass
            // after the deadline sends "Timeout." and closes. Each DATA pushes the deadline out
            // again.
            RefreshWriteTimeout(conn);
            if (vList.Count > 0)
            {
                await SendOack(conn, srcIP, srcPort, vList);
            }
            else
            {
                await SendAck(srcIP, srcPort, 0);
            }
        }
        return;
    }
    if (type == 3)
    {
        string connSig = ConnectionSignature(srcIP, srcPort);
        // The mask turns a negative int into its unsigned 32-bit value before the cast back; block
        // numbers in 0..65535 pass through unchanged.
        int blockNum = (int)(inBuffer.hS(2) & 0xFFFFFFFFL);
        byte[] data = inBuffer.g();
        // DATA from a client with no entry is answered with error 0.
        if (!connections.ContainsKey(connSig))
        {
            LogInfo(connSig, "Ignore [DATA]<" + blockNum + "> packet because the connection does not exist.");
            await SendError(srcIP, srcPort, 0, "the connection does not exist");
            return;
        }
        LogPacket(connSig, false, "[DATA]<" + blockNum + ">", dgramPacket);
        duz conn = (duz)MM.E(connections, connSig);
        Exception writeError = null;
        try
        {
            // The expected block is lbc + 1, wrapping to lay after 65535. Any other number is
            // treated as a repeat and acknowledged again without writing, e.g. with lbc at 4 a
            // resent block 4 gets ACK 4 and is not written twice.
            if (blockNum != (conn.lbc == 65535 ? conn.lay : conn.lbc + 1))
            {
                FireError(124, "[" + connSig + "] Ignore duplicate block <" + blockNum + "> on the connection");
                await SendAck(srcIP, srcPort, blockNum);
                return;
            }
            // Data is written before the ACK, so a failed write produces an ERROR instead of an
            // acknowledgement.
            conn.v.yC(data);
            await SendAck(srcIP, srcPort, blockNum);
            IncrementBlock(conn);
            RefreshWriteTimeout(conn);
            // The reported offset is (block − 1) × block size + data length, e.g. block 3 of 512
            // carrying 100 bytes gives 1124.
            I(connSig, 0, (blockNum - 1) * conn.u() + data.Length, -1, data);
            // A block shorter than the block size ends the upload, e.g. 511 of 512; a file that is
            // an exact multiple ends with a zero-length block.
            if (data.Length < conn.u())
            {
                CloseConnection(connSig, 0, "OK");
            }
        }
        catch (Exception ex)
        {
            writeError = ex;
        }
        // Any failure above, including sending the ACK, sends error 0 to the client and closes
        // with code 128.
        if (writeError != null)
        {
            string temploc = "[" + connSig + "] Failed to write file: " + dxQ.g(writeError);
            await SendError(srcIP, srcPort, 0, temploc);
            CloseConnection(connSig, 128, temploc);
        }
    }
    else if (type == 4)
    {
        string connSig = ConnectionSignature(srcIP, srcPort);
        int blockNum = (int)(inBuffer.hS(2) & 0xFFFFFFFFL);
        if (connections.ContainsKey(connSig))
        {
            // Check this packet is for RRQ
            LogPacket(connSig, false, "[ACK]<" + blockNum + ">", dgramPacket);
            duz conn = (duz)MM.E(connections, connSig);
            // Only an ACK for the last block sent moves on; an ACK for lbc − 1 triggers a resend
            // and any other number is ignored.
            if (blockNum == conn.lbc)
            {
                // ACK 0 after an OACK, with no block read yet, starts block 1.
                if (blockNum == 0 && conn.lbd == null)
                {
                    await SendNextData(conn, false);
                }
                else
                {
                    // lbd was trimmed to the bytes actually read, so a block shorter than the
                    // block size was the last one and its ACK ends the download.
                    if (conn.lbd.Length < conn.u())
                    {
                        // transfer is done, and ack packet is got
                        CloseConnection(connSig, 0, "OK");
                    }
                    else
                    {
                        await SendNextData(conn, false);
                    }
                }
            }
            else if (blockNum == conn.lbc - 1)
            {
                // the client did not get the last data packet and acknowledged the previous one again
                LogInfo(conn.m, "resend the [DATA]<" + conn.lbc + "> packet (previous ACK is received again)...");
                await SendData(conn.w(), conn.i(), conn.lbc, conn.lbd);
            }
        }
        else
        {
            LogInfo(connSig, "Ignore [ACK] packet because the connection does not exist.");
        }
    }
    else if (type == 5)
    {
        string connSig = ConnectionSignature(srcIP, srcPort);
        int errorCode = inBuffer.s();
        // When inBuffer.h() is 1 the buffer is advanced by one, so the test below then picks the
        // standard text, e.g. code 1 gives "File not found.".
        if (inBuffer.h() == 1)
        {
            inBuffer.R(1);
        }
        string errorMsg = inBuffer.h() == 0 ? GetErrorMessage(errorCode) : ReadString(inBuffer);
        if (connections.ContainsKey(connSig))
        {
            LogPacket(connSig, false, "[ERROR]", dgramPacket);
            // The peer's own code is used, so a non-zero code also raises FireError.
            CloseConnection(connSig, errorCode, errorMsg);
        }
        else
        {
            LogInfo(connSig, "Ignore [ERROR] packet because the connection does not exist.");
        }
    }
}

/// <summary>
/// Builds opcode 5, the code and the message text; like the other Send methods it holds sendLock
/// across build, send and log.
/// </summary>
private async Task SendError(string srcIP, int srcPort, int errCode, string msg)
{
    await sendLock.WaitAsync();
    try
    {
        outBuffer.yG();
        outBuffer.q(5);
        outBuffer.q(errCode);
        WriteString(outBuffer, msg);
        I(srcIP);
        tm(srcPort);
        await jO(outBuffer.m());
        LogPacket(ConnectionSignature(srcIP, srcPort), true, "[ERROR]", outBuffer.m());
    }
    finally
    {
        sendLock.Release();
    }
}

/// <summary>
/// Opcode 4 plus the block number; the DATA handler also reuses this to re-acknowledge repeated
/// blocks.
/// </summary>
private async Task SendAck(string srcIP, int srcPort, int blkNum)
{
    await sendLock.WaitAsync();
    try
    {
        outBuffer.yG();
        outBuffer.q(4);
        outBuffer.q(blkNum);
        I(srcIP);
        tm(srcPort);
        await jO(outBuffer.m());
        LogPacket(ConnectionSignature(srcIP, srcPort), true, "[ACK]<" + blkNum + ">", outBuffer.m());
    }
    finally
    {
        sendLock.Release();
    }
}

/// <summary>
/// With resend false it reads the next block into lbd, advances lbc and sends it. With resend true
/// it sends lbd again unchanged unless the retry window has run out.
/// </summary>
private async Task SendNextData(duz conn, bool resend)
{
    string remoteHost = conn.w();
    int remotePort = conn.i();
    // lbd is allocated once at the block size and reused; a short read replaces it with a shorter
    // array.
    if (conn.lbd == null) conn.lbd = new byte[conn.u()];
    if (!resend)
    {
        Exception readError = null;
        try
        {
            int len = await conn.lbe.yp(conn.lbd);
            if (len < conn.lbd.Length) conn.lbd = dxa.s(conn.lbd, 0, len);
            IncrementBlock(conn);
            await SendData(remoteHost, remotePort, conn.lbc, conn.lbd);
            // laz is the next resend time and C the final deadline, both counted from this send;
            // e.g. a 5 s timeout and 3 retransmits give laz = now + 5000 and C = now + 20000.
            conn.laz = dxS.V() + (conn.lba > 0 ? conn.lba : n()) * 1000;
            conn.C = dxS.V() + (P() + 1) * (conn.lba > 0 ? conn.lba : n()) * 1000;
            conn.y = 1;
            conn.j += len;
            // Percent is 100 × j / lbb, e.g. 256 of 1024 gives 25, or -1 when lbb is not positive.
            I(conn.m, 1, conn.j, conn.lbb > 0 ? 100 * conn.j / conn.lbb : -1, conn.lbd);
        }
        catch (Exception ex)
        {
            readError = ex;
        }
        // A read failure sends error 0 to the client and closes with code 129.
        if (readError != null)
        {
            string temploc = "[" + conn.m + "] Failed to read file: " + dxQ.g(readError);
            await SendError(remoteHost, remotePort, 0, temploc);
            CloseConnection(conn.m, 129, temploc);
        }
    }
    else
    {
        // Each resend moves laz by one timeout while C stays fixed. With 5 s and 3 retransmits,
        // resends happen at about 5, 10 and 15 s, and the check near 20 s finds laz ≥ C and closes
        // with "Timeout.".
        if (conn.laz >= conn.C)
        {
            await SendError(remoteHost, remotePort, 0, "Timeout.");
            CloseConnection(conn.m, 124, "Timeout.");
        }
        else
        {
            LogInfo(conn.m, "resend the [DATA]<" + conn.lbc + "> packet (ACK is not received)...");
            await SendData(remoteHost, remotePort, conn.lbc, conn.lbd);
            conn.laz = dxS.V() + (conn.lba > 0 ? conn.lba : n()) * 1000;
        }
    }
}

/// <summary>
/// Opcode 6 followed by every accepted name and value, each zero-terminated, in the order they were
/// accepted.
/// </summary>
private async Task SendOack(duz conn, string srcIP, int srcPort, dSJ vList)
{
    await sendLock.WaitAsync();
    try
    {
        outBuffer.yG();
        outBuffer.q(6);
        for (int i = 0; i < vList.Count; i++)
        {
            WriteString(outBuffer, (string)vList[i]);
        }
        I(srcIP);
        tm(srcPort);
        await jO(outBuffer.m());
        LogPacket(ConnectionSignature(srcIP, srcPort), true, "[OACK]", outBuffer.m());
    }
    finally
    {
        sendLock.Release();
    }
}

/// <summary>
/// Opcode 3, the block number, then the raw bytes with no terminator.
/// </summary>
private async Task SendData(string srcIP, int srcPort, int blkNum, byte[] data)
{
    await sendLock.WaitAsync();
    try
    {
        outBuffer.yG();
        outBuffer.q(3);
        outBuffer.q(blkNum);
        outBuffer.k(data);
        I(srcIP);
        tm(srcPort);
        await jO(outBuffer.m());
        LogPacket(ConnectionSignature(srcIP, srcPort), true, "[DATA]<" + blkNum + ">", outBuffer.m());
    }
    finally
    {
        sendLock.Release();
    }
}

/// <summary>
/// len counts the positions from savedPos to the first zero value. Those bytes are decoded, and one
/// more position, the terminator, is skipped, matching TFTP's zero-terminated strings.
/// </summary>
private string ReadString(TB buf)
{
    int len = 0;
    int savedPos = buf.b();
    while (buf.h(savedPos + len) != 0)
    {
        len = len + 1;
    }
    byte[] strBytes = buf.hR(len);
    buf.R(1);
    return dxa.sp(strBytes);
}

/// <summary>
/// Mirror of ReadString: the encoded text followed by a single zero.
/// </summary>
private void WriteString(TB buf, string aStr)
{
    byte[] bytesPtr = dxa.sx(aStr);
    buf.k(bytesPtr);
    buf.t(0);
}

/// <summary>
/// The full path must start with the full base path plus a separator, compared case-insensitively;
/// e.g. localDir "files" with name "../x" resolves outside and gives false. Any path error also
/// gives false.
/// </summary>
private bool IsInsideLocalDir(string path)
{
    try
    {
        string baseDir = Path.GetFullPath(localDir == null || localDir.Length == 0 ? "." : localDir);
        // The trailing separator stops a sibling such as "files2" from matching a base of "files".
        if (!baseDir.EndsWith(Path.DirectorySeparatorChar.ToString())) baseDir += Path.DirectorySeparatorChar;
        string full = Path.GetFullPath(path);
        return full.StartsWith(baseDir, StringComparison.OrdinalIgnoreCase);
    }
    catch (Exception)
    {
        return false;
    }
}

private string ConnectionSignature(string srcIP, int srcPort)
{
    // Hashes "ip:port" and masks the result to an unsigned 32-bit value, e.g. a hash of -1 becomes
    // "4294967295"; the same address and port give the same key within one process.
    return ((srcIP + ":" + srcPort).GetHashCode() & 0xFFFFFFFFL).ToString() ?? "";
}

private void LogInfo(string sigOrIpAddr, string desc)
{
    w(sigOrIpAddr, 1, desc, "Info");
}

private void CloseConnection(string sigOrIpAddr, int errorCode, string msg)
{
    // The lock on bgm keeps the packet handler and the sender loop from closing the same entry at
    // once; a key with no entry does nothing.
    lock (bgm)
    {
        if (connections.ContainsKey(sigOrIpAddr))
        {
            duz conn = (duz)MM.E(connections, sigOrIpAddr);
            conn.G = errorCode == 0 ? "" : msg;
            F(sigOrIpAddr, (conn.g() ? 1 : 0));
            // Streams from A() or X() stay open unless closeStreamAfterTransfer is set; errors
            // while closing are ignored.
            if (conn.lbe != null && (conn.A() == null || closeStreamAfterTransfer))
            {
                try
                {
                    conn.lbe.yD();
                }
                catch (Exception)
                {
                }
                conn.lbe = null;
            }
            if (conn.v != null && (conn.X() == null || closeStreamAfterTransfer))
            {
                try
                {
                    conn.v.yD();
                }
                catch (Exception)
                {
                }
                conn.v = null;
            }
            if (errorCode != 0)
            {
                FireError(errorCode, "[" + sigOrIpAddr + "] Error: " + msg);
            }
            // The entry is removed before Disconnected fires, so handlers no longer find it in
            // R().
            connections.Remove(sigOrIpAddr);
            i(sigOrIpAddr, errorCode, msg);
            LogInfo(sigOrIpAddr, "[DISCONNECT] " + msg);
        }
    }
}

private void LogPacket(string sigOrIpAddr, bool sender, string desc, byte[] pdu)
{
    dxr pitrail = new dxr();
    pitrail.Si(pdu);
    // Packet dumps are logged at level 3 as "PITrail" with direction, byte count and the text from
    // dxr; LogInfo uses level 1.
    w(sigOrIpAddr, 3, desc + (sender ? " Send " : " Recv ") + pdu.Length + " bytes\r\n" + pitrail.g(), "PITrail");
}

private void IncrementBlock(duz conn)
{
    conn.lbc = conn.lbc + 1;
    // Wraps to lay after 65535, e.g. lay 0 turns 65535 into 0 and lay 1 turns it into 1.
    if (conn.lbc > 65535)
    {
        conn.lbc = conn.lay;
    }
}

private void RefreshWriteTimeout(duz conn)
{
    // Sets one deadline of (retransmits + 1) timeouts and makes laz equal to it, e.g. 3 and 5 s
    // give now + 20000; the sender loop then treats the first due check as a timeout, not a
    // resend.
    conn.C = dxS.V() + (P() + 1) * (conn.lba > 0 ? conn.lba : n()) * 1000;
    conn.laz = conn.C;
}

// Starts the sender loop that handles retransmissions.
private void StartSender()
{
    lock (bgm)
    {
        if (senderThread == null)
        {
            // RunSender runs on the thread pool, and nothing waits on the returned task.
            Task task = Task.Run(new Func<Task>(RunSender));
            LogInfo("", "start sender thread.");
        }
    }
}

private async Task SenderLoop()
{
    try
    {
        // On each pass, every connection with a positive laz that has come due gets SendNextData
        // with resend true; a laz of 0 is never acted on.
        while (jM())
        {
            IEnumerator connEnum = MM.R(connections);
            while (connEnum.MoveNext())
            {
                duz tconn = null;
                try
                {
                    // CloseConnection can remove entries during the walk; a failed lookup leaves
                    // tconn null and the entry is skipped.
                    tconn = (duz)MM.E(connections, connEnum.Current);
                }
                catch (Exception)
                {
                }
                // handle any active transfers that need it
                if (tconn != null && tconn.laz > 0 && dxS.V() >= tconn.laz)
                {
                    await SendNextData(tconn, true);
                }
            }
            try
            {
                // Resends happen only on these passes, so they can fire up to 500 ms after laz.
                Thread.Sleep(500);
            }
            catch (Exception)
            {
            }
        }
    }
    finally
    {
        // Release resource
        senderThread = null;
        LogInfo("", "stop sender thread.");
    }
}

private async Task RunSender()
{
    await SenderLoop();
}

// Error messages
private string GetErrorMessage(int errCode)
{
    // Standard TFTP texts for codes 0 to 7; any other code gives "Unknown.".
    switch (errCode)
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

public override async Task f(bool value)
{
    // Base state changes first; switching off needs no extra step because the loop ends once jM()
    // is false.
    await base.f(value);
    if (value) StartSender();
}

protected internal override async Task<string> H(dxV propArr)
{
    // For each of these names, propArr.Dj() chooses between returning the current value as text
    // and storing a new value and returning empty.
    if (propArr.u("DefaultRollOverNumber"))
    {
        if (propArr.Dj())
        {
            return defaultRollOver.ToString() ?? "";
        }
        // Affects only requests that arrive afterwards.
        defaultRollOver = propArr.Dp();
        return "";
    }
    if (propArr.u("CloseStreamAfterTransfer"))
    {
        if (propArr.Dj())
        {
            return closeStreamAfterTransfer.ToString() ?? "";
        }
        closeStreamAfterTransfer = propArr.DB();
        return "";
    }
    if (propArr.u("IgnoreClientTimeout"))
    {
        if (propArr.Dj())
        {
            return ignoreClientTimeout.ToString() ?? "";
        }
        ignoreClientTimeout = propArr.DB();
        return "";
    }
    /* If isn't a local property we pass it to the base */
    return await base.H(propArr);
}

public void g(string connectionId, int statusCode, string description)
{
    // These wrappers pass straight to the dBa owner. Through h the handler can clear accept[0] to
    // refuse a request.
    if (component != null) component.FireConnected(connectionId, statusCode, description);
}

public void h(string remoteHost, int remotePort, string fileName, string transferMode, int transferDirection, bool[] accept)
{
    if (component != null) component.FireConnectionRequest(remoteHost, remotePort, fileName, transferMode, transferDirection, accept);
}

public void i(string connectionId, int statusCode, string description)
{
    if (component != null) component.FireDisconnected(connectionId, statusCode, description);
}

public override void FireError(int errorCode, string description)
{
    if (component != null) component.FireError(errorCode, description);
}

public void u(string connectionId, int direction)
{
    if (component != null) component.FireStartTransfer(connectionId, direction);
}

public void I(string connectionId, int direction, long bytesTransferred, int percentDone, byte[] text)
{
    if (component != null) component.FireTransfer(connectionId, direction, bytesTransferred, percentDone, text);
}

public void F(string connectionId, int direction)
{
    if (component != null) component.FireEndTransfer(connectionId, direction);
}

public void w(string connectionId, int logLevel, string message, string logType)
{
    if (component != null) component.FireLog(connectionId, logLevel, message, logType);
}

}

}
