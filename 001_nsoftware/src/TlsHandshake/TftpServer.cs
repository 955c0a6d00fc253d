/*
 * Runs a TFTP server over the UDP channel it inherits: each received datagram is parsed by its
 * opcode, read (RRQ) and write (WRQ) requests create a session record keyed by the client's host
 * and port, and DATA, ACK and ERROR packets advance or end that session. Reads pull blocks from a
 * local file, a host-supplied stream or an in-memory array. Writes go to a local file or a
 * host-supplied stream. A background loop started on activation resends unacknowledged blocks and
 * times out idle sessions using the tick deadlines each session stores. Every outgoing packet is
 * built in one shared buffer under a single lock, and every event is forwarded to the owning
 * IServerHost when there is one.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using Common;

namespace TlsHandshake {
    /// <summary>
    /// Handles one UDP endpoint with many concurrent transfers. The connections table maps each
    /// client key to its SessionRecord and is shared between the datagram handler and the sender
    /// loop.
    /// </summary>
    class TftpServer : AsyncDataChannel {
        // CLASS INTERNAL CONSTANTS
        private const int OpRrq = 1;  // RRQ
        /// <summary>
        /// Opcode values are the first 16-bit field of every packet and pick the branch in
        /// ProcessPacketAsync.
        /// </summary>
        private const int OpWrq = 2;  // WRQ
        private const int OpData = 3;  // DATA
        private const int OpAck = 4;  // ACK
        private const int OpError = 5;  // ERROR
        private const int OpOack = 6;  // OACK

        /// <summary>
        /// Standard TFTP error codes, used only by GetErrorMessage to supply text when a received
        /// ERROR packet carries none.
        /// </summary>
        private const int ErrNotDefined = 0;  // NOTDEFINED
        private const int ErrFileNotFound = 1;  // FILENOTFOUND
        private const int ErrAccessViolation = 2;  // ACCESSVIOLATION
        private const int ErrDiskFull = 3;  // DISKFULLORALLOCATIONEXCEEDED
        private const int ErrIllegalOperation = 4;  // ILLEGALTFTPOPERATION
        private const int ErrUnknownTransferId = 5;  // UNKNOWNTRANSFERID
        private const int ErrFileExists = 6;  // FILEALREADYEXISTS
        private const int ErrNoSuchUser = 7;  // NOSUCHUSER

        // PROPERTY RECORD SIZES
        private const int RecordSizeNone = 0;
        /// <summary>
        /// Declared alongside RecordSizeNone. Nothing in this class reads either one.
        /// </summary>
        private const int RecordSizeSingle = 1;

        // INSTANCE VARIABLES...
        // control info
        private IServerHost serverHost;
        /// <summary>
        /// Used as the starting rollover value for every new session until a client's rollover
        /// option replaces it. It is set through the DefaultRollOverNumber configuration key.
        /// </summary>
        private int defaultRollOverNumber;
        /// <summary>
        /// StartSenderAsync checks this field and the sender loop sets it back to null when it
        /// exits.
        /// </summary>
        private Thread senderThread = null;
        /// <summary>
        /// When true, a client's timeout option is neither parsed nor echoed, so sessions use
        /// timeoutSeconds.
        /// </summary>
        private bool ignoreClientTimeout;
        /// <summary>
        /// The number of resends allowed before a session times out. The total deadline is
        /// (retryCount + 1) timeout periods.
        /// </summary>
        private int retryCount = 3;
        private int timeoutSeconds = 5;
        /// <summary>
        /// Applies when the client sends no blksize option or one below 8.
        /// </summary>
        private int defaultBlockSize = 512;

        // other
        private Hashtable connections = new Hashtable();
        /// <summary>
        /// Shared by every ProcessPacketAsync call. Each packet reloads it before parsing.
        /// </summary>
        private ByteBuffer2 inBuffer = new ByteBuffer2();
        private ByteBuffer2 outBuffer = new ByteBuffer2();
        /// <summary>
        /// Serialises all senders, because they share outBuffer and set the base channel's remote
        /// host and port before sending.
        /// </summary>
        private SemaphoreSlim sendLock = new SemaphoreSlim(1, 1);
        private string rootDirectory = "";
        /// <summary>
        /// Controls whether streams supplied by the host are closed when a transfer ends. Streams
        /// the server opens itself are always closed.
        /// </summary>
        private bool closeStreamAfterTransfer = true;

        /// <summary>
        /// The owner is only kept as the event sink when it implements IServerHost. Otherwise all
        /// notifications and error reports become no-ops.
        /// </summary>
        public TftpServer(object owner, object context) : base(owner, context) {
            if(owner is IServerHost) {
                serverHost = (IServerHost)owner;
            }
            // 69 is the well-known TFTP port that clients send their first request to.
            SetLocalPort(69);
        }

        /// <summary>
        /// This method, StopAsync2 and SetRunningAsync all route through the overridden
        /// SetActiveAsync, so activating also starts the sender loop.
        /// </summary>
        async public Task StartAsync2()
        {
            await SetActiveAsync(true).ConfigureAwait(false);
        }

        async public Task StopAsync2()
        {
            await SetActiveAsync(false).ConfigureAwait(false);
        }

        public Boolean IsSenderActive()
        {
            return IsActive();
        }

        async public Task SetRunningAsync(Boolean running)
        {
            await SetActiveAsync(running).ConfigureAwait(false);
        }

        public int GetRetryCount()
        {
            return retryCount;
        }

        public void SetRetryCount(int value)
        {
            retryCount = value;
        }

        /// <summary>
        /// Returned in seconds. Senders multiply it by 1000 when they build tick deadlines.
        /// </summary>
        public int GetTimeout4()
        {
            return timeoutSeconds;
        }

        public void SetTimeout5(int value)
        {
            timeoutSeconds = value;
        }

        public String GetRootDirectory()
        {
            return rootDirectory;
        }

        /// <summary>
        /// Request file names are combined with this value only after IsInsideRootDirectory accepts
        /// them. An empty value means the current directory.
        /// </summary>
        public void SetRootDirectory(String value)
        {
            rootDirectory = value;
        }


        /// <summary>
        /// Returns the live table itself, not a copy, so callers see sessions as they are added and
        /// removed.
        /// </summary>
        public Hashtable GetConnections()
        {
            return connections;
        }
        /// <summary>
        /// Any exception from parsing or handling is passed to _szI, so a malformed packet never
        /// escapes the receive callback.
        /// </summary>
        public override async Task OnDatagramReceivedAsync(byte[] data, string remoteHost, int remotePort, CancellationToken cancellationToken)
        {
            try{
                await ProcessPacketAsync(data, remoteHost, remotePort).ConfigureAwait(false);
            }catch(Exception ce){
                _szI(ce);
            }
        }



        /// <summary>
        /// Dispatches one datagram. RRQ and WRQ create sessions, while DATA, ACK and ERROR must
        /// match an existing session key or they are ignored or rejected. Unknown opcodes fall
        /// through the switch without a reply.
        /// </summary>
        private async Task ProcessPacketAsync(byte[] packet, String remoteHost, int remotePort)
        {
            // parse data
            inBuffer._fTb(packet);

            // The opcode is the value returned by _RgJ once the buffer holds the new packet.
            inBuffer._4gH();
            int opcode = inBuffer._RgJ();

            switch (opcode) {
                // A read request sends the file to the client. After the file name and mode come
                // optional name/value pairs, and only the accepted ones are echoed back in an
                // OACK.
                case OpRrq : // RRQ
                    {
                        String fileName, mode;
                        // Starts at the server default, and a client rollover option overrides it.
                        int blockSize, rollover = defaultRollOverNumber;
                        // A value of -1 means no client timeout option was given.
                        int clientTimeout = -1;
                        bool tsizeRequested = false;
                        Common.ObjectList options = new Common.ObjectList();

                        fileName = ReadNullTerminatedString(inBuffer);
                        mode = ReadNullTerminatedString(inBuffer);

                        blockSize = defaultBlockSize;
                        // Reads name/value pairs until _xlf reports nothing left. A failure while
                        // reading or parsing reports error 124 and stops reading options, but the
                        // request still goes ahead with whatever was gathered.
                        while (inBuffer._xlf() > 0) {
                            try {
                                String optionName = ReadNullTerminatedString(inBuffer);
                                String optionValue = ReadNullTerminatedString(inBuffer);
                                // Option names are matched case-insensitively with the invariant
                                // culture. Unrecognised names are skipped and not echoed.
                                if (optionName.ToLower(System.Globalization.CultureInfo.InvariantCulture).Equals("blksize")) {
                                    try {
                                        blockSize = int.Parse(optionValue);
                                        // Values below 8 are dropped silently. For example, "4"
                                        // leaves the block size at 512, and the option is left out
                                        // of the OACK.
                                        if (blockSize < 8) {
                                            blockSize = defaultBlockSize;
                                            continue;
                                        }
                                        // Larger values are clamped and the clamped value is
                                        // echoed. For example, "70000" becomes 65464, both in the
                                        // session and in the OACK.
                                        if (blockSize > 65464) {
                                            blockSize = 65464;
                                            optionValue = "65464";
                                        }
                                        // Options are stored flat as name, value, name, value.
                                        // SendOackAsync and the tsize lookup below rely on this
                                        // even/odd layout.
                                        options.Add(optionName);
                                        options.Add(optionValue);
                                    } catch (Exception ex) {
                                        continue;
                                    }
                                } else if (optionName.ToLower(System.Globalization.CultureInfo.InvariantCulture).Equals("rollover")) {
                                    // A non-numeric value throws into the outer catch, which ends
                                    // option parsing with an error event.
                                    rollover = int.Parse(optionValue);
                                    options.Add(optionName);
                                    options.Add(optionValue);
                                } else if (optionName.ToLower(System.Globalization.CultureInfo.InvariantCulture).Equals("tsize")) {
                                    // The client's tsize value is echoed for now. It is replaced
                                    // with the file's size further down, but only when a local
                                    // file is opened.
                                    tsizeRequested = true;
                                    options.Add(optionName);
                                    options.Add(optionValue);
                                } else if (optionName.ToLower(System.Globalization.CultureInfo.InvariantCulture).Equals("timeout") && !ignoreClientTimeout) {
                                    clientTimeout = int.Parse(optionValue);
                                    options.Add(optionName);
                                    options.Add(optionValue);
                                }
                            } catch (Exception er) {
                                // The request still proceeds after this report. Only the remaining
                                // options are lost.
                                await RaiseErrorAsync(124, "Failed to read options：" + MailException.GetMessage(er), _NRH()).ConfigureAwait(false);
                                break;
                            }
                        }

                        String connectionKey; // key derived from host and port
                        connectionKey = GetConnectionKey(remoteHost, remotePort);
                        // Only one session may exist per host and port.
                        if (connections.ContainsKey(connectionKey)) {
                            SessionRecord pending = (SessionRecord) NetworkHelpers.SyncGet(connections, connectionKey);
                            // A duplicate is ignored once data has started (Payload is set) or
                            // when there is no input stream to restart from.
                            if (pending == null || pending.Inbound == null || pending.Payload != null) {
                                await LogAsync(connectionKey, "Ignore [RRQ] packet because the connection already be connected.").ConfigureAwait(false);
                                return;
                            }
                            // the client repeated its request before any data was sent (its OACK was lost): start it over
                            await CloseConnectionAsync(connectionKey, 0, "Request repeated.").ConfigureAwait(false);
                        }
                        // Logging happens only after the duplicate check, so ignored repeats leave
                        // no packet trace.
                        await LogPacketAsync(connectionKey, false, "[RRQ]", packet).ConfigureAwait(false);

                        // A one-element array lets the host's connection-request handler veto the
                        // transfer by writing false into it.
                        bool[] acceptFlagRef = { true };
                        // Direction 0 marks a read request in the connection-request event, and
                        // WRQ passes 1.
                        await RequestConnectionAsync(remoteHost, remotePort, fileName, mode, 0, acceptFlagRef).ConfigureAwait(false);

                        // A refused client gets an ERROR packet and no session is created.
                        if (!acceptFlagRef[0]) {
                            await SendErrorPacketAsync(remoteHost, remotePort, 0, "server refuse the client").ConfigureAwait(false);
                            break;
                        }

                        // A file name that resolves outside the root directory gets an empty path
                        // here. That later leads to the "valid local file" error unless the host
                        // supplies data or a stream.
                        SessionRecord session = new SessionRecord(connectionKey, remoteHost, remotePort, IsInsideRootDirectory(fileName) ? Path.Combine(rootDirectory, fileName) : "", (Common.StreamAdapter)null, (Common.StreamAdapter)null, fileName, mode, true, blockSize, rollover, clientTimeout);

                        // The session must be in the table before the notifications below, so host
                        // handlers can find it by key.
                        NetworkHelpers.SyncSet(connections, connectionKey, session);

                        await NotifyConnectedAsync(connectionKey, 0, "OK").ConfigureAwait(false);
                        await LogAsync(connectionKey, "[CONNECTED] OK").ConfigureAwait(false);
                        // From here on, the input source is chosen in this order: a non-empty byte
                        // array from GetData, then the stream from GetSecondaryKey, then the local
                        // file named by GetUserName.
                        await NotifyStartTransferAsync(connectionKey, 1).ConfigureAwait(false);


                        if(session.GetData() == null || session.GetData().Length <= 0) {
                            if(session.GetSecondaryKey() == null) {
                                // An empty value means the name was rejected by
                                // IsInsideRootDirectory or no path was set, so the client gets
                                // error 1 and the session is closed with code 126.
                                if(session.GetUserName().Length <= 0) {
                                    await SendErrorPacketAsync(remoteHost, remotePort, 1, "A valid local file must be provided for RRQ operations.").ConfigureAwait(false);
                                    await CloseConnectionAsync(connectionKey, 126, "A valid local file must be provided for RRQ operations.").ConfigureAwait(false);
                                    break;
                                }
                                try {
                                    // The file is opened through a ReadAheadStream wrapper. An
                                    // IOException here is reported the same way as a missing path.
                                    session.Inbound = Common.StreamAdapter.Wrap(new Common.ReadAheadStream(Common.StreamAdapter.GetStream(new Common.FileReadAdapter(session.GetUserName()))));
                                } catch (IOException _) {
                                    await SendErrorPacketAsync(remoteHost, remotePort, 1, "A valid local file must be provided for RRQ operations.").ConfigureAwait(false);
                                    await CloseConnectionAsync(connectionKey, 126, "A valid local file must be provided for RRQ operations.").ConfigureAwait(false);
                                    break;
                                }

                                // The tsize value is rewritten only for a local file.
                                // Host-supplied streams or byte arrays echo the client's value
                                // unchanged.
                                if (tsizeRequested) {
                                    var localFile = new Common.LocalFile(session.GetUserName());
                                    string tsize = localFile._wvc + "";
                                    for (int k = 0; k < options.Count; k += 2) {
                                        if (((String) options[k]).ToLower(System.Globalization.CultureInfo.InvariantCulture).Equals("tsize")) {
                                            // Replaces the value slot at k+1, which follows the
                                            // matching name at k.
                                            options._Vig(tsize, k+1);
                                            break;
                                        }
                                    }
                                }
                            } else {
                                // The stream comes from the host, so CloseConnectionAsync leaves
                                // it open unless closeStreamAfterTransfer is set.
                                session.Inbound = session.GetSecondaryKey();
                            }
                        } else {
                            session.Inbound = new Common.ByteArrayStream(session.GetData());
                        }


                        try {
                            // Available() gives the total used for progress percentages. If it
                            // throws, Channel keeps its earlier value, and a value of 0 reports
                            // the percentage as -1.
                            session.Channel = session.Inbound.Available();
                        } catch (Exception) {

                        }


                        // send OACK if options were accepted, otherwise the first block of data
                        if (options.Count > 0) { RefreshWriteTimeout(session); await SendOackAsync(session, remoteHost, remotePort, options).ConfigureAwait(false); }
                        else await SendNextBlockAsync(session, false).ConfigureAwait(false);

                        // With options, RefreshWriteTimeout arms a single deadline, so a client
                        // that never ACKs the OACK is timed out by the sender loop. The first data
                        // block then goes out when ACK 0 arrives. Without options, block 1 is sent
                        // immediately.
                        session = null;

                    }
                    break;

                // A write request receives a file from the client. It accepts blksize, rollover
                // and timeout but not tsize.
                case OpWrq : // WRQ
                    {
                        String fileName, mode;
                        // clientTimeout is set to -1 below, so a missing timeout option is
                        // recognisable.
                        int blockSize, rollover = defaultRollOverNumber, clientTimeout;

                        fileName = ReadNullTerminatedString(inBuffer);
                        mode = ReadNullTerminatedString(inBuffer);

                        blockSize = defaultBlockSize;
                        clientTimeout = -1;

                        Common.ObjectList options = new Common.ObjectList();
                        while (inBuffer._xlf() > 0) {
                            try {
                                String optionName = ReadNullTerminatedString(inBuffer);
                                String optionValue = ReadNullTerminatedString(inBuffer);

                                // This follows the same clamping rules as the RRQ branch: values
                                // below 8 are dropped and values above 65464 are capped and echoed
                                // as 65464.
                                if (optionName.ToLower(System.Globalization.CultureInfo.InvariantCulture).Equals("blksize")) {
                                    try {
                                        blockSize = int.Parse(optionValue);
                                        if (blockSize < 8) {
                                            blockSize = defaultBlockSize;
                                            continue;
                                        }
                                        if (blockSize > 65464) {
                                            blockSize = 65464;
                                            optionValue = "65464";
                                        }
                                        options.Add(optionName);
                                        options.Add(optionValue);
                                    } catch (Exception ex) {
                                        continue;
                                    }
                                } else if (optionName.ToLower(System.Globalization.CultureInfo.InvariantCulture).Equals("rollover")) {
                                    rollover = int.Parse(optionValue);
                                    options.Add(optionName);
                                    options.Add(optionValue);
                                } else if (optionName.ToLower(System.Globalization.CultureInfo.InvariantCulture).Equals("timeout") && !ignoreClientTimeout) {
                                    clientTimeout = int.Parse(optionValue);
                                    options.Add(optionName);
                                    options.Add(optionValue);
                                }
                            } catch (Exception er) {
                                // Parsing stops, but the write request still proceeds.
                                await RaiseErrorAsync(124, "Failed to read options：" + MailException.GetMessage(er), _NRH()).ConfigureAwait(false);
                                break;
                            }
                        }

                        String connectionKey; // key derived from host and port
                        connectionKey = GetConnectionKey(remoteHost, remotePort);
                        // Unlike RRQ, any existing session for this key causes the repeated WRQ to
                        // be ignored, with no restart.
                        if (connections.ContainsKey(connectionKey)) {
                            await LogAsync(connectionKey, "Ignore [WRQ] packet because the connection already be connected.").ConfigureAwait(false);
                            return;
                        }
                        await LogPacketAsync(connectionKey, false, "[WRQ]", packet).ConfigureAwait(false);

                        bool[] acceptFlagRef = { true };
                        // Direction 1 marks a write request in the connection-request event.
                        await RequestConnectionAsync(remoteHost, remotePort, fileName, mode, 1, acceptFlagRef).ConfigureAwait(false);

                        if (!acceptFlagRef[0]) {
                            await SendErrorPacketAsync(remoteHost, remotePort, 0, "server refuse the client").ConfigureAwait(false);
                            break;
                        }

                        // The constructor flag false marks this session as a write. The path is
                        // empty when the name leaves the root directory.
                        SessionRecord session = new SessionRecord(connectionKey, remoteHost, remotePort, IsInsideRootDirectory(fileName) ? Path.Combine(rootDirectory, fileName) : "", (Common.StreamAdapter)null, (Common.StreamAdapter)null, fileName, mode, false, blockSize, rollover, clientTimeout);

                        NetworkHelpers.SyncSet(connections, connectionKey, session);

                        await NotifyConnectedAsync(connectionKey, 0, "OK").ConfigureAwait(false);
                        await LogAsync(connectionKey, "[CONNECTED] OK").ConfigureAwait(false);
                        await NotifyStartTransferAsync(connectionKey, 0).ConfigureAwait(false);

                        // A stream from GetPrimaryKey takes precedence. Otherwise the local path
                        // from GetUserName is opened for writing.
                        if(session.GetPrimaryKey() == null) {
                            if(session.GetUserName().Length <= 0) {
                                await SendErrorPacketAsync(remoteHost, remotePort, 1, "A valid local file must be provided for WRQ operations.").ConfigureAwait(false);
                                await CloseConnectionAsync(connectionKey, 126, "A valid local file must be provided for WRQ operations.").ConfigureAwait(false);
                                break;
                            }
                            try {
                                session.Outbound = new Common.FileWriteAdapter(session.GetUserName());
                            } catch (IOException _) {
                                await SendErrorPacketAsync(remoteHost, remotePort, 1, "A valid local file must be provided for WRQ operations.").ConfigureAwait(false);
                                await CloseConnectionAsync(connectionKey, 126, "A valid local file must be provided for WRQ operations.").ConfigureAwait(false);
                                break;
                            }
                        } else {
                            session.Outbound = session.GetPrimaryKey();
                        }
                        // Arms the single deadline that the sender loop uses to time out a client
                        // that stops sending DATA.
                        RefreshWriteTimeout(session);

                        // send OACK if options were accepted, otherwise acknowledge the request
                        if (options.Count > 0)  await SendOackAsync(session, remoteHost, remotePort, options).ConfigureAwait(false);
                        else await SendAckAsync(remoteHost, remotePort, 0).ConfigureAwait(false);

                        session = null;

                    }
                    break;

                // A DATA packet carries the next block of an upload. It is written, acknowledged
                // with the same number, and a block shorter than the negotiated size ends the
                // transfer.
                case OpData : // DATA
                    {
                        int nextNumber;
                        byte[] data;

                        String connectionKey; // key derived from host and port
                        connectionKey = GetConnectionKey(remoteHost, remotePort);
                        // The block number is read with _4Fb(2), and _tqC returns the rest of the
                        // packet as the payload.
                        nextNumber = (int)inBuffer._4Fb(2);
                        data = inBuffer._tqC();
                        if (!connections.ContainsKey(connectionKey)) {
                            await LogAsync(connectionKey, "Ignore [DATA]<" + nextNumber + "> packet because the connection does not exist.").ConfigureAwait(false);
                            // A DATA packet with no session also gets an ERROR reply.
                            await SendErrorPacketAsync(remoteHost, remotePort, 0, "the connection does not exist").ConfigureAwait(false);
                            return;
                        }
                        await LogPacketAsync(connectionKey, false, "[DATA]<" + nextNumber + ">", packet).ConfigureAwait(false);
                        SessionRecord session = (SessionRecord) NetworkHelpers.SyncGet(connections, connectionKey);
                        try {
                            // The expected block is Retries + 1, or Revision when Retries has
                            // reached 65535. This matches how IncrementBlock wraps, so a file
                            // longer than 65535 blocks keeps matching.
                            if(nextNumber != (session.Retries == 65535 ? session.Revision : session.Retries + 1)) {
                                await RaiseErrorAsync(124, "[" + connectionKey + "] Ignore duplicate block <" + nextNumber +">" + " on the connection", _NRH()).ConfigureAwait(false);
                                // A mismatched block is re-acknowledged with its own number but
                                // not written. This lets a client whose ACK was lost move on
                                // without data being written twice.
                                await SendAckAsync(remoteHost, remotePort, nextNumber).ConfigureAwait(false);
                                break;
                            }

                            session.Outbound.WriteBuffer(data);

                            // The ACK goes out only after the write has succeeded, so a write
                            // failure is answered with an ERROR instead.
                            await SendAckAsync(remoteHost, remotePort, nextNumber).ConfigureAwait(false);

                            IncrementBlock(session);
                            RefreshWriteTimeout(session);
                            // The position is computed from the block number. For example, block 3
                            // of 100 bytes at size 512 gives (3 - 1) * 512 + 100 = 1124. After a
                            // rollover wrap this is no longer the absolute offset.
                            await NotifyTransferAsync(connectionKey, 0, ((nextNumber - 1) * session.GetBufferSize()) + data.Length, -1, data).ConfigureAwait(false);
                            // A block shorter than the negotiated size ends the upload. A file
                            // that is an exact multiple of the block size ends with a zero-length
                            // block.
                            if (data.Length < session.GetBufferSize()) {
                                // the last block of data, just confirm the [ACK]
                                await CloseConnectionAsync(connectionKey, 0, "OK").ConfigureAwait(false);
                            }
                        } catch (Exception er) {
                            String diagMsg;
                            diagMsg = "[" + connectionKey + "] Failed to write file: " + MailException.GetMessage(er);
                            await SendErrorPacketAsync(remoteHost, remotePort, 0, diagMsg).ConfigureAwait(false);
                            // Code 128 reports a write failure. The ERROR packet is sent before
                            // the session is removed.
                            await CloseConnectionAsync(connectionKey, 128, diagMsg).ConfigureAwait(false);
                        }

                    }
                    break;

                // An ACK drives a download. A matching number sends the next block or ends the
                // transfer, and an ACK one behind triggers an immediate resend.
                case OpAck : // ACK
                    {
                        int nextNumber;

                        String connectionKey; // key derived from host and port
                        connectionKey = GetConnectionKey(remoteHost, remotePort);
                        // Unlike DATA, an ACK with no session gets no ERROR reply.
                        if (!connections.ContainsKey(connectionKey)) {
                            await LogAsync(connectionKey, "Ignore [ACK] packet because the connection does not exist.").ConfigureAwait(false);
                            return;
                        }
                        nextNumber = (int)inBuffer._4Fb(2);
                        await LogPacketAsync(connectionKey, false, "[ACK]<" + nextNumber + ">", packet).ConfigureAwait(false);

                        SessionRecord session = (SessionRecord) NetworkHelpers.SyncGet(connections, connectionKey);
                        // Retries holds the number of the last block sent, so only an ACK for that
                        // block advances the transfer.
                        if (nextNumber == session.Retries) {
                            // ACK 0 with no payload is the reply to an OACK, and it starts block
                            // 1.
                            if (nextNumber == 0 && session.Payload == null) {
                                await SendNextBlockAsync(session, false).ConfigureAwait(false);
                            } else {
                                // read next block of file
                                if(session.Payload.Length < session.GetBufferSize()) {
                                    // because of no new data to send, CONFIRM the ACK
                                    await CloseConnectionAsync(connectionKey, 0, "OK").ConfigureAwait(false);
                                } else {
                                    // The last block was full, so there may be more data. If the
                                    // file was an exact multiple of the block size, the next read
                                    // sends a zero-length block, whose ACK then ends the transfer.
                                    await SendNextBlockAsync(session, false).ConfigureAwait(false);
                                }
                            }
                        } else {
                            // A repeat of the previous ACK resends the current block without
                            // waiting for the sender loop. ACKs with any other number are ignored.
                            if (nextNumber == session.Retries - 1) {
                                await LogAsync(session.label, "resend the [DATA]<" + session.Retries + "> packet (previous ACK is received again)...").ConfigureAwait(false);
                                // GetTitle and GetSequence supply the host and port that
                                // SendNextBlockAsync also uses as the session's address.
                                await SendDataPacketAsync(session.GetTitle(), session.GetSequence(), session.Retries, session.Payload).ConfigureAwait(false);
                            }
                        }
                        session = null;
                    }
                    break;
                // An ERROR packet from the client ends its session, using the client's own code
                // and message.
                case OpError : // ERROR
                    {
                        int errorCode;
                        String errorMsg;
                        String connectionKey; // key derived from host and port
                        connectionKey = GetConnectionKey(remoteHost, remotePort);
                        if (!connections.ContainsKey(connectionKey)) {
                            await LogAsync(connectionKey, "Ignore [ERROR] packet because the connection does not exist.").ConfigureAwait(false);
                            return;
                        }
                        errorCode = inBuffer._RgJ();
                        // When only one byte remains, it is the empty message's terminator.
                        // Skipping it lets the standard text be used instead of an empty string.
                        if(inBuffer._xlf() == 1) {
                            inBuffer._dDf(1);
                        }
                        errorMsg = (inBuffer._xlf() == 0 ? GetErrorMessage(errorCode) : ReadNullTerminatedString(inBuffer));

                        await LogPacketAsync(connectionKey, false, "[ERROR]", packet).ConfigureAwait(false);
                        // A nonzero client code is re-raised as an error event by
                        // CloseConnectionAsync.
                        await CloseConnectionAsync(connectionKey, errorCode, errorMsg).ConfigureAwait(false);
                    }
                    break;
            }


        }


        /// <summary>
        /// Without an IServerHost owner, errors are dropped. RaiseError is the blocking
        /// counterpart.
        /// </summary>
        public override async Task RaiseErrorAsync(int code, String message, CancellationToken cancellationToken)
        {
            if(serverHost != null) await serverHost.FireError(code, message, cancellationToken).ConfigureAwait(false);
        }

        public override void RaiseError(int code, String message)
        {
            if(serverHost != null) SyncExtensions.WaitSync(serverHost.FireError(code, message, _NRH()));
        }

        // core implemented events
        protected internal override async Task<String> ProcessOptionAsync(ConfigEntry entry)
        {
            // Each key reads as a query when IsFlag is true and returns the current value as text.
            // Otherwise it stores the entry's value and returns an empty string. Unhandled keys go
            // to the base class.
            if(entry.KeyEquals("DefaultRollOverNumber")) {
                if(entry.IsFlag()) {
                    return (defaultRollOverNumber + "");
                } else {
                    defaultRollOverNumber = entry.GetInt();
                    return "";
                }
            }

            if(entry.KeyEquals("CloseStreamAfterTransfer")) {
                if(entry.IsFlag()) {
                    return (closeStreamAfterTransfer + "");
                } else {
                    closeStreamAfterTransfer = entry.GetBool();
                    return "";
                }
            }

            if(entry.KeyEquals("IgnoreClientTimeout")) {
                if(entry.IsFlag()) {
                    return (ignoreClientTimeout + "");
                } else {
                    ignoreClientTimeout = entry.GetBool();
                    return "";
                }
            }

            return await base.ProcessOptionAsync(entry).ConfigureAwait(false);
        }

        /// <summary>
        /// Resolves both the root and the combined path to full paths and requires the path to
        /// begin with the root plus a separator. For example, "../x" under root "/srv" resolves to
        /// "/x" and is rejected.
        /// </summary>
        private bool IsInsideRootDirectory(String fileName)
        {
            try {
                // An empty root is treated as the current directory for this check.
                string baseDir = Path.GetFullPath(string.IsNullOrEmpty(rootDirectory) ? "." : rootDirectory);
                string fullPath = Path.GetFullPath(Path.Combine(baseDir, fileName));
                // The trailing separator stops a sibling such as "/srv2" from passing as inside
                // "/srv".
                if (!baseDir.EndsWith(Path.DirectorySeparatorChar.ToString())) baseDir += Path.DirectorySeparatorChar;
                return fullPath.StartsWith(baseDir, StringComparison.Ordinal);
            } catch (Exception) {
                // An invalid path throws, and that counts as outside, so the session gets an empty
                // local path.
                return false;
            }
        }

        private string GetConnectionKey(String remoteHost, int remotePort)
        {
            // Masking with 0xFFFFFFFFL turns the signed 32-bit hash into a non-negative number.
            // For example, a hash of -1 becomes "4294967295". Two different endpoints with equal
            // hashes would share one key.
            return ((remoteHost + ":" + remotePort).GetHashCode() & 0xFFFFFFFFL) + "";
        }

        /// <summary>
        /// Ends a session exactly once. Later calls find no key and do nothing. Code 0 means
        /// success. Any other code is raised as an error event before the session is removed.
        /// </summary>
        async private Task CloseConnectionAsync(String connectionKey, int errorCode, String message)
        {
            SessionRecord session;
            int result;

            if(connections.ContainsKey(connectionKey)) {
                session = (SessionRecord)NetworkHelpers.SyncGet(connections, connectionKey);
                // Notes keeps the message only for failures.
                session.Notes = ((errorCode == 0 ? "" : message));

                // The value from session.IsEnabled() is passed as the direction argument of the
                // end-transfer event.
                result = ((session.IsEnabled()) ? 1 : 0);
                await NotifyEndTransferAsync(connectionKey, result).ConfigureAwait(false);

                if(session.Inbound != null) {
                    // A stream the server opened itself (no secondary key) is always closed. A
                    // host-supplied stream is closed only when closeStreamAfterTransfer is true.
                    if(session.GetSecondaryKey() == null || closeStreamAfterTransfer) {
                        try 
                        {
                            // Close failures are swallowed, and the finally block still clears the
                            // reference.
                            session.Inbound.Close();
                        } catch (Exception)
                        {
                        } finally 
                        {
                            session.Inbound = null;
                        }
                    }
                }

                if(session.Outbound != null) {
                    // This applies the same ownership rule to the upload side, using the primary
                    // key.
                    if(session.GetPrimaryKey() == null || closeStreamAfterTransfer) {
                        try 
                        {
                            session.Outbound.Close();
                        } catch (Exception)
                        {
                        } finally 
                        {
                            session.Outbound = null;
                        }
                    }
                }
                if(errorCode != 0) {
                    await RaiseErrorAsync(errorCode, "[" + connectionKey + "] Error: " + message, _NRH()).ConfigureAwait(false);
                }

                // The entry is removed before the disconnected event, so host handlers no longer
                // find the key in GetConnections.
                connections.Remove(connectionKey);

                await NotifyDisconnectedAsync(connectionKey, errorCode, message).ConfigureAwait(false);
                await LogAsync(connectionKey, "[DISCONNECT] " + message).ConfigureAwait(false);

                session = null;
            }
        }



        /// <summary>
        /// The accepted array starts as { true }. The host handler may set element 0 to false to
        /// refuse, and without a host every request is accepted.
        /// </summary>
        async public Task RequestConnectionAsync(String remoteHost, int remotePort, String fileName, String mode, int direction, bool[] accepted)
        {
            if(serverHost != null) {
                await serverHost.FireConnectionRequest(remoteHost, remotePort, fileName, mode, direction, accepted, _NRH()).ConfigureAwait(false);
            }
        }

        async public Task NotifyConnectedAsync(String connectionKey, int code, String message)
        {
            if(serverHost != null) {
                await serverHost.FireConnected(connectionKey, code, message, _NRH()).ConfigureAwait(false);
            }
        }

        async public Task NotifyDisconnectedAsync(String connectionKey, int code, String message)
        {
            if(serverHost != null) {
                await serverHost.FireDisconnected(connectionKey, code, message, _NRH()).ConfigureAwait(false);
            }
        }

        /// <summary>
        /// A percent of -1 means the total size is unknown. DATA handling always passes -1.
        /// </summary>
        async public Task NotifyTransferAsync(String connectionKey, int direction, long position, int percent, byte[] data)
        {
            if(serverHost != null) {
                await serverHost.FireTransfer(connectionKey, direction, position, percent, data, _NRH()).ConfigureAwait(false);
            }
        }

        async public Task NotifyEndTransferAsync(String connectionKey, int direction)
        {
            if(serverHost != null) {
                await serverHost.FireEndTransfer(connectionKey, direction, _NRH()).ConfigureAwait(false);
            }
        }

        async public Task NotifyLogAsync(String connectionKey, int level, String message, String category)
        {
            if(serverHost != null) {
                await serverHost.FireLog(connectionKey, level, message, category, _NRH()).ConfigureAwait(false);
            }
        }

        async public Task NotifyStartTransferAsync(String connectionKey, int direction)
        {
            if(serverHost != null) {
                await serverHost.FireStartTransfer(connectionKey, direction, _NRH()).ConfigureAwait(false);
            }
        }





        /// <summary>
        /// Retries holds the current block number. Past 65535 it wraps to Revision, so 65535 is
        /// followed by Revision, for example 0 or 1, instead of 65536, which does not fit the
        /// 16-bit field.
        /// </summary>
        private void IncrementBlock(SessionRecord session)
        {
            session.Retries++;
            if(session.Retries > 65535) {
                session.Retries = session.Revision;
            }
        }

        // read the null end byte string

        private String ReadNullTerminatedString(ByteBuffer2 buffer)
        {
            int pos = 0;
            // Counts bytes from the position _7hf reports until the first zero byte. The loop body
            // is empty because pos is the only result.
            for(int i = buffer._7hf(); buffer._fOB(i + pos) != 0x00; pos++) { }
            // Takes the counted bytes through _dLf, which leaves the terminator as the next byte.
            byte[] ba = buffer._dLf(pos);
            buffer._dDf(1); // skip the null end byte
            // Decodes with StringUtil._JM, the counterpart of the _SE encoding used by
            // WriteNullTerminatedString.
            return StringUtil._JM(ba);
        }

        private void WriteNullTerminatedString(ByteBuffer2 buffer, String value)
        {
            // Writes the encoded bytes followed by a single zero terminator, the layout
            // ReadNullTerminatedString expects.
            byte[] ba = StringUtil._SE(value);
            buffer._IhC(ba);
            buffer._1Ed(0);
        }

        async private Task LogAsync(String connectionKey, String message)
        {
            // Level 1 with category "Info" is used for state messages. LogPacketAsync uses level 3
            // with "PITrail".
            await NotifyLogAsync(connectionKey, 1, message, "Info").ConfigureAwait(false);
        }

        async private Task LogPacketAsync(String connectionKey, bool isSend, String prefix, byte[] packet)
        {
            // Each packet is rendered into a TextBuffer dump and appended after the direction and
            // byte count.
            TextBuffer dump = new TextBuffer();
            dump._IxH(packet);
            await NotifyLogAsync(connectionKey, 3, prefix + (isSend ? " Send " : " Recv ") + packet.Length + " bytes\r\n" + dump._3aF(), "PITrail").ConfigureAwait(false);
        }

        private String GetErrorMessage(int code)
        {
            switch (code) {
                case ErrNotDefined :
                    return ("Not defined.");
                case ErrFileNotFound :
                    return ("File not found.");
                case ErrAccessViolation :
                    return ("Access violation.");
                case ErrDiskFull :
                    return ("Disk full or allocation exceeded.");
                case ErrIllegalOperation :
                    return ("Illegal TFTP operation.");
                case ErrUnknownTransferId :
                    return ("Unknown transfer ID.");
                case ErrFileExists :
                    return ("File already exists.");
                case ErrNoSuchUser :
                    return ("No such user.");
                default:
                    return ("Unknown.");
            }
        }


        #region Scheduled

        /// <summary>
        /// Runs on the thread pool from StartSenderAsync and simply awaits the loop.
        /// </summary>
        async private Task SenderThreadAsync()
        {
            await SenderLoopAsync();
        }

        /// <summary>
        /// Polls the sessions about every 500 ms while the channel is active. Any session whose
        /// StartTicks is positive and already due gets a resend or a timeout from
        /// SendNextBlockAsync.
        /// </summary>
        async private Task SenderLoopAsync()
        {
            try {
                while (IsActive()) {
                    // Sessions may be removed while this enumerates. A failed lookup skips that
                    // key instead of ending the loop.
                    IEnumerator keys = NetworkHelpers.GetKeysEnumerator(connections);
                    while (keys.MoveNext()) {
                        SessionRecord session = null;

                        try{
                            session = (SessionRecord) NetworkHelpers.SyncGet(connections, keys.Current);
                        }catch(Exception e){
                            continue;
                        }

                        // A StartTicks of zero or less means no deadline is armed. A future value
                        // means it is not yet due.
                        if (session == null || session.StartTicks <= 0 || Clock._Ech() < session.StartTicks) continue;
                        await SendNextBlockAsync(session, true).ConfigureAwait(false);
                    }

                    try {
                        // The 500 ms pause sets the timer resolution, so a timeout can fire up to
                        // half a second late.
                        Thread.Sleep(500);
                    } catch (Exception _) { }
                }
            } finally {
                // Runs however the loop ends, including on an exception, so the state resets and
                // the stop is logged.
                senderThread = null;
                await LogAsync("", "stop sender thread.").ConfigureAwait(false);
            }
        }

        async private Task StartSenderAsync()
        {
            // The task is started but not awaited, so activation returns while the loop keeps
            // running until IsActive turns false.
            if(senderThread == null){
                Task.Run(new Func<Task>(SenderThreadAsync));
                await LogAsync("", "start sender thread.").ConfigureAwait(false);
            }
        }
        #endregion

        // A write session has nothing to resend: its deadline is the only check, so the sender loop
        // times it out when the client stops sending data.
        private void RefreshWriteTimeout(SessionRecord session)
        {
            // For example, with retryCount 3 and a timeout of 5 and no per-session Generation, the
            // deadline is now + (3 + 1) * 5 * 1000 = now + 20000.
            session.EndTicks = Clock._Ech() + (GetRetryCount() + 1) * (session.Generation > 0 ? session.Generation : GetTimeout4()) * 1000;
            // Because StartTicks equals EndTicks, the first time the sender loop finds the session
            // due it takes the timeout branch. It never resends.
            session.StartTicks = session.EndTicks;
        }

        /// <summary>
        /// Sends the next block when isResend is false. When isResend is true, as called by the
        /// sender loop, it either resends the current block or ends the session if the retry
        /// deadline has been reached.
        /// </summary>
        async private Task SendNextBlockAsync(SessionRecord session, bool isResend)
        {
            // GetTitle and GetSequence give the client's host and port for every packet of this
            // session.
            string remoteHost = session.GetTitle();
            int remotePort = session.GetSequence();
            int bytesRead;

            // The buffer is sized to the negotiated block size once and reused for every block.
            if(session.Payload == null) session.Payload = new byte[session.GetBufferSize()];
            if(!isResend) {
                try {
                    // A short read marks the final block. The ACK handler and the sender rely on
                    // the payload's length for this.
                    bytesRead = await session.Inbound.ReadAsync(session.Payload).ConfigureAwait(false);
                    if (bytesRead < session.Payload.Length) {
                        // The payload is replaced with the StringUtil._z0j result over the first
                        // bytesRead bytes. The ACK handler later compares Payload.Length with the
                        // block size to detect the end. An empty file sends block 1 with no data.
                        session.Payload = StringUtil._z0j(session.Payload, 0, bytesRead);
                    }

                    // Advances the block number before sending, so Retries always names the block
                    // waiting for its ACK.
                    IncrementBlock(session);
                    await SendDataPacketAsync(remoteHost, remotePort, session.Retries, session.Payload).ConfigureAwait(false);

                    // With timeout 5 and retryCount 3, the first resend becomes due at now + 5000
                    // and the timeout at now + 20000. Resends at 5000, 10000 and 15000 each push
                    // StartTicks on, and at 20000 StartTicks reaches EndTicks and the session
                    // ends, after exactly retryCount resends.
                    session.StartTicks = Clock._Ech() + (session.Generation > 0 ? session.Generation : GetTimeout4()) * 1000;
                    if (session.Generation <= 0) {
                        session.EndTicks = Clock._Ech() + (GetRetryCount() + 1) * GetTimeout4() * 1000;
                    } else {
                        session.EndTicks = Clock._Ech() + (GetRetryCount() + 1) * session.Generation * 1000;
                    }
                    session.Offset = 1;
                    // Priority accumulates the bytes sent so far. For example, 1024 of a 4096-byte
                    // total gives 100 * 1024 / 4096 = 25 percent.
                    session.Priority += bytesRead;
                    await NotifyTransferAsync(session.label, 1, session.Priority, (session.Channel > 0 ? (100 * session.Priority / session.Channel) : (-1)), session.Payload).ConfigureAwait(false);

                } catch (Exception er) {
                    string diagMsg;

                    // Read failures send an ERROR and close with code 129.
                    diagMsg = "[" + session.label + "] Failed to read file: " + MailException.GetMessage(er);
                    await SendErrorPacketAsync(remoteHost, remotePort, 0, diagMsg).ConfigureAwait(false);
                    await CloseConnectionAsync(session.label, 129, diagMsg).ConfigureAwait(false);
                }
            } else {
                // Each resend moves StartTicks forward by one timeout, so this comparison counts
                // down the remaining retries.
                if (session.StartTicks >= session.EndTicks) {
                    // The timeout closes with code 124, which also raises an error event.
                    await SendErrorPacketAsync(remoteHost, remotePort, 0, "Timeout.").ConfigureAwait(false);
                    await CloseConnectionAsync(session.label, 124, "Timeout.").ConfigureAwait(false);
                } else {
                    await LogAsync(session.label, "resend the [DATA]<" + session.Retries + "> packet (ACK is not received)...").ConfigureAwait(false);
                    await SendDataPacketAsync(remoteHost, remotePort, session.Retries, session.Payload).ConfigureAwait(false);
                    // Only StartTicks moves here. EndTicks stays fixed, so the number of resends
                    // is bounded.
                    session.StartTicks = Clock._Ech() + (session.Generation > 0 ? session.Generation : GetTimeout4()) * 1000;
                }
            }
        }




        async public override Task SetActiveAsync(Boolean active)
        {
            await base.SetActiveAsync(active).ConfigureAwait(false);

            // Only activation starts the sender. Deactivation stops it indirectly, because its
            // loop ends once IsActive is false.
            if(active) {
                await StartSenderAsync().ConfigureAwait(false);
            }
        }

        // Disposing the engine deactivates it, so the socket closes and the sender loop ends.
        public override void Dispose(bool disposing)
        {
            // The blocking wait ensures the channel is inactive before the base class disposes.
            if (IsActive()) Common.SyncExtensions.WaitSync(SetActiveAsync(false));
            base.Dispose(disposing);
        }


        /// <summary>
        /// Builds the OACK from the flat name/value list, writing each entry as a zero-terminated
        /// string in order.
        /// </summary>
        async private Task SendOackAsync(SessionRecord session, String remoteHost, int remotePort, Common.ObjectList options)
        {
            // The lock covers building, addressing and sending, because outBuffer and the remote
            // endpoint are shared by all senders.
            await sendLock.WaitAsync().ConfigureAwait(false);
            try
            {
                outBuffer._GHB();
                outBuffer._AeF(OpOack);

                // options
                for (int i = 0; i < options.Count; i++){
                    // Names and values alternate, so the packet reads name, value, name, value,
                    // each zero-terminated.
                    WriteNullTerminatedString(outBuffer, (string)options[i]);
                }

                // The base channel sends to whatever host and port were set last, so they must be
                // set under the lock just before sending.
                SetRemoteHost(remoteHost);
                SetRemotePort(remotePort);

                // The same buffer contents are then logged, while still under the lock and before
                // any other sender can reset the buffer.
                await SendEncodedAsync(outBuffer._9RC()).ConfigureAwait(false);
                await LogPacketAsync(GetConnectionKey(remoteHost, remotePort), true, "[OACK]", outBuffer._9RC()).ConfigureAwait(false);
            }
            finally
            {
                sendLock.Release();
            }
        }

        /// <summary>
        /// Builds an ERROR packet from opcode 5, the code and a zero-terminated message. Callers
        /// send it before CloseConnectionAsync so the client hears of the failure while the session
        /// still exists.
        /// </summary>
        async private Task SendErrorPacketAsync(String remoteHost, int remotePort, int code, String message)
        {
            await sendLock.WaitAsync().ConfigureAwait(false);
            try
            {
                outBuffer._GHB();
                outBuffer._AeF(OpError);
                // Callers pass 0 or 1 here. The server's internal codes 124, 126, 128 and 129 go
                // only to CloseConnectionAsync and never into the packet.
                outBuffer._AeF(code);
                WriteNullTerminatedString(outBuffer, message);

                SetRemoteHost(remoteHost);
                SetRemotePort(remotePort);

                await SendEncodedAsync(outBuffer._9RC()).ConfigureAwait(false);
                await LogPacketAsync(GetConnectionKey(remoteHost, remotePort), true, "[ERROR]", outBuffer._9RC()).ConfigureAwait(false);
            }
            finally
            {
                sendLock.Release();
            }
        }

        /// <summary>
        /// Builds an ACK packet from opcode 4 and the block number. It is sent with block 0 for a
        /// WRQ without options, and with the received block number for DATA.
        /// </summary>
        async private Task SendAckAsync(String remoteHost, int remotePort, int block)
        {
            await sendLock.WaitAsync().ConfigureAwait(false);
            try
            {
                outBuffer._GHB();
                outBuffer._AeF(OpAck);
                // Block numbers stay within 0 to 65535, because IncrementBlock wraps before they
                // can exceed it.
                outBuffer._AeF(block);

                SetRemoteHost(remoteHost);
                SetRemotePort(remotePort);

                await SendEncodedAsync(outBuffer._9RC()).ConfigureAwait(false);
                await LogPacketAsync(GetConnectionKey(remoteHost, remotePort), true, "[ACK]<" + block + ">", outBuffer._9RC()).ConfigureAwait(false);
            }
            finally
            {
                sendLock.Release();
            }
        }

        /// <summary>
        /// Builds a DATA packet from opcode 3, the block number and the payload. It is used for
        /// first sends, timed resends and resends triggered by a duplicate ACK.
        /// </summary>
        async private Task SendDataPacketAsync(String remoteHost, int remotePort, int block, byte[] data)
        {
            await sendLock.WaitAsync().ConfigureAwait(false);
            try
            {
                outBuffer._GHB();
                outBuffer._AeF(OpData);
                outBuffer._AeF(block);
                // The payload is appended unchanged. A zero-length payload produces a four-byte
                // packet, which tells the client the transfer has ended.
                outBuffer._IhC(data);

                SetRemoteHost(remoteHost);
                SetRemotePort(remotePort);

                await SendEncodedAsync(outBuffer._9RC()).ConfigureAwait(false);
                await LogPacketAsync(GetConnectionKey(remoteHost, remotePort), true, "[DATA]<" + block + ">", outBuffer._9RC()).ConfigureAwait(false);
            }
            finally
            {
                sendLock.Release();
            }
        }
    }
}
