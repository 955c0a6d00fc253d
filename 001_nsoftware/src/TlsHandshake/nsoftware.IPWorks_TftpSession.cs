/*
 * Runs a TFTP client transfer over a datagram channel. GetFileAsync and PutFileAsync both go
 * through ExecuteAsync, which marks the session busy, opens the channel and then drives a
 * lock-step exchange of request, data and acknowledgement packets. SendRequestAsync and
 * SendAckAsync build packets in sendBuffer and hand them to ReceivePacketAsync, which sends them,
 * waits and resends. OnDatagramReceivedAsync fills receiveBuffer, lastOpcode and the received flag
 * that the waiting code checks. blockNumber is shared by both sides: it names the packet being
 * sent or acknowledged and decides which reply counts as the awaited one.
 */
#pragma warning disable CA1300
#pragma warning disable CA1501
#pragma warning disable CA2231
#pragma warning disable CA1720
#pragma warning disable CA1806
#pragma warning disable CA1031
#pragma warning disable IDE1006
#pragma warning disable IDE1007
#pragma warning disable IDE0051
#pragma warning disable IDE0060
#pragma warning disable CS1998
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Common;

namespace TlsHandshake
{
    /// <summary>
    /// Runs one transfer at a time; activeAction is claimed under a lock so a second transfer
    /// cannot start while one runs.
    /// </summary>
    internal class TftpSession : AsyncDataChannel
    {

        public const int DefaultPort = 8000;


        public const int ErrorTooLarge = 122;


        public const int ErrorUnexpectedResponse = 123;


        public const int ErrorServerError = 124;


        public const int ErrorInvalidResponse = 125;


        public const int ErrorNoLocalFile = 126;


        public const int ErrorOpenLocalFile = 127;


        public const int ErrorWriteLocalFile = 128;


        public const int ErrorReadLocalFile = 129;


        public const int ErrorBusy = 130;


        public const int ErrorBadOption = 131;




        public const int ExtendedErrorBase = 8127;



        /// <summary>
        /// Option names written into requests by SendRequestAsync; the block size name is also
        /// matched against the server's option acknowledgement.
        /// </summary>
        const string OptionBlockSize = "blksize";

        const string OptionRollover = "rollover";

        const string OptionTimeout = "timeout";

        /// <summary>
        /// The well-known TFTP server port, used as the remote port until the server's first reply
        /// moves it to another port.
        /// </summary>
        const int DefaultRemotePort = 69;

        const bool DefaultCloseStream = true;

        /// <summary>
        /// Values of activeAction; any non-zero value means a transfer is running.
        /// </summary>
        const int ActionIdle = 0;

        const int ActionGet = 1;

        const int ActionPut = 2;

        /// <summary>
        /// Largest accepted block is 65480 bytes of data; adding the 4-byte header gives 65484,
        /// which is BufferSize.
        /// </summary>
        const int MaxBlockSize = 0xFFC8;


        const int MinBlockSize = 8;


        const int DefaultBlockSize = 512;

        const int HeaderSize = 4;

        /// <summary>
        /// Sized for a 4-byte header plus a largest block, so one buffer holds a full data packet
        /// at the maximum block size.
        /// </summary>
        const int BufferSize = 0xFFCC;


        /// <summary>
        /// TFTP opcodes, carried big-endian in the first two bytes of every packet; a read request
        /// starts a download.
        /// </summary>
        const byte OpReadRequest = 1;



        const byte OpWriteRequest = 2;



        const byte OpData = 3;



        const byte OpAck = 4;



        const byte OpError = 5;


        /// <summary>
        /// The server's answer when it accepts options appended to a request;
        /// OnDatagramReceivedAsync exempts it from the size check.
        /// </summary>
        const byte OpOptionAck = 6;



        public const int TransferModeOctet = 0;

        public const int TransferModeNetAscii = 1;

        /// <summary>
        /// ActionIdle, ActionGet or ActionPut; read and written under the _pMe lock in
        /// ExecuteAsync.
        /// </summary>
        int activeAction;

        Common.StreamAdapter uploadStream;

        Common.StreamAdapter downloadStream;

        /// <summary>
        /// Number of bytes at the start of sendBuffer that form the packet to send; resends reuse
        /// it unchanged.
        /// </summary>
        int sendLength;

        int receiveLength;

        /// <summary>
        /// Port of the server's first reply in this transfer; 0 means not yet known, and once it is
        /// set, packets from other ports are dropped.
        /// </summary>
        int serverPort;

        ITransferClient client;

        /// <summary>
        /// Set by OnDatagramReceivedAsync when the awaited packet arrives and cleared by
        /// ReceivePacketAsync before each send.
        /// </summary>
        bool received;

        int lastOpcode;

        /// <summary>
        /// In a download, the number of the data block expected or being acknowledged; in an
        /// upload, the block being sent. Replies are matched against bytes 2-3 of each packet.
        /// </summary>
        int blockNumber;

        /// <summary>
        /// 0 or 1: the value blockNumber wraps to after 65535.
        /// </summary>
        int rolloverNumber;

        bool sendRolloverOption;

        int transferMode;

        int timeoutSeconds;

        int blockSize = DefaultBlockSize;




        /// <summary>
        /// When false, caller-supplied streams are left open after a transfer; streams opened from
        /// localFile are closed either way.
        /// </summary>
        bool closeStreamAfterTransfer = DefaultCloseStream;

        byte[] receiveBuffer = new byte[BufferSize];

        byte[] sendBuffer = new byte[BufferSize];

        string localFile = "";

        string remoteFile = "";

        /// <summary>
        /// Resends allowed per packet after the first send.
        /// </summary>
        int retryCount = 3;

        int remotePort = DefaultRemotePort;

        /// <summary>
        /// Seconds to wait for each reply before a resend.
        /// </summary>
        int waitSeconds = 5;

        /// <summary>
        /// Events are forwarded only when the owner implements ITransferClient; otherwise client
        /// stays null and the Notify and error methods do nothing.
        /// </summary>
        public TftpSession(object owner, object context) : base(owner, context)
        {
            if (owner is ITransferClient)
            {
                client = (ITransferClient)owner;
            };
            Reset();
        }

        public override async Task PrepareAsync()
        {
            Reset();
        }

        /// <summary>
        /// Returns the session to defaults and drops both streams and file names. blockSize and
        /// timeoutSeconds are not touched, so a configured block size survives Reset. Both buffers
        /// are replaced rather than cleared.
        /// </summary>
        void Reset()
        {
            activeAction = ActionIdle;
            uploadStream = null;
            downloadStream = null;
            closeStreamAfterTransfer = DefaultCloseStream;
            receiveBuffer = new byte[BufferSize];
            sendBuffer = new byte[BufferSize];
            sendLength = 0;
            receiveLength = 0;
            serverPort = 0;
            localFile = "";
            remoteFile = "";
            retryCount = 3;
            remotePort = DefaultRemotePort;
            waitSeconds = 5;
            received = false;
            lastOpcode = 0;
            blockNumber = 0;
            rolloverNumber = 0;
            sendRolloverOption = false;
            transferMode = 0;
            SetTimeout8(60);
        }

        public async Task GetFileAsync()
        {
            await RunTransferAsync(ActionGet).ConfigureAwait(false);
        }

        public async Task PutFileAsync()
        {
            await RunTransferAsync(ActionPut).ConfigureAwait(false);
        }

        /// <summary>
        /// A non-null stream clears localFile, and SetLocalFilePath with a non-empty path clears
        /// both streams, so whichever source was set last is the one ExecuteAsync uses.
        /// </summary>
        public async Task SetDownloadStreamAsync(Common.StreamAdapter stream)
        {
            downloadStream = stream;
            if (stream != null)
            {
                localFile = "";
            };
        }

        public void SetDownloadStream(Common.StreamAdapter stream)
        {
            downloadStream = stream;
            if (stream != null)
            {
                localFile = "";
            };
        }

        public async Task SetUploadStreamAsync(Common.StreamAdapter stream)
        {
            uploadStream = stream;
            if (stream != null)
            {
                localFile = "";
            };
        }

        public void SetUploadStream(Common.StreamAdapter stream)
        {
            uploadStream = stream;
            if (stream != null)
            {
                localFile = "";
            };
        }

        /// <summary>
        /// Handles the session's own configuration keys. When entry.IsFlag() is true, the current
        /// value is returned as text; otherwise the value is applied and an empty string returned.
        /// Setters that validate, such as block size and rollover number, throw on bad values. Keys
        /// not matched here go to the base class.
        /// </summary>
        protected internal override async Task<string> ProcessOptionAsync(ConfigEntry entry)
        {
            if (entry.KeyEquals("CloseStreamAfterTransfer"))
            {
                if (!entry.IsFlag())
                {
                    closeStreamAfterTransfer = entry.GetBool();
                    return "";
                }
                return closeStreamAfterTransfer.ToString() ?? "";
            }
            else if (entry.KeyEquals("TransferMode"))
            {
                if (entry.IsFlag())
                {
                    return GetTransferMode().ToString() ?? "";
                }
                SetTransferMode(entry.GetInt());
                return "";
            }
            else if (entry.KeyEquals("BlockSize"))
            {
                if (entry.IsFlag())
                {
                    return GetBlockSize().ToString() ?? "";
                }
                SetBlockSize(entry.GetInt());
                return "";
            }
            else if (entry.KeyEquals("RollOverNumber"))
            {
                if (entry.IsFlag())
                {
                    return GetRolloverNumber().ToString() ?? "";
                }
                SetRolloverNumber(entry.GetInt());
                return "";
            }
            else if (entry.KeyEquals("SendRolloverOption"))
            {
                if (entry.IsFlag())
                {
                    return GetSendRolloverOption().ToString() ?? "";
                }
                SetSendRolloverOption(entry.GetBool());
                return "";
            }
            else if (entry.KeyEquals("TimeoutOption"))
            {
                if (entry.IsFlag())
                {
                    return GetTimeoutSeconds().ToString() ?? "";
                }
                SetTimeoutSeconds(entry.GetInt());
                return "";
            }
            return await base.ProcessOptionAsync(entry).ConfigureAwait(false);
        }

        public string GetLocalFilePath()
        {
            return localFile;
        }

        public void SetLocalFilePath(string path)
        {
            localFile = StringUtil._qkC(path);
            if (localFile.Length != 0)
            {
                downloadStream = null;
                uploadStream = null;
            };
        }

        /// <summary>
        /// Null is stored as an empty string.
        /// </summary>
        public void SetRemoteName(string name) { remoteFile = name != null ? name : ""; }
        public string GetRemoteName() { return remoteFile; }

        /// <summary>
        /// Passes the value straight to SetRemoteHost; GetMode reads the remote host name back.
        /// </summary>
        public void SetMode(string host) { SetRemoteHost(host); }
        public string GetMode() { return GetRemoteHostName(); }


        public void SetRetryCount(int value)
        {
            // Negative counts clamp to 0, which means one send and no resends.
            retryCount = value > 0 ? value : 0;
        }

        public int GetRetryCount() { return retryCount; }

        public void SetWaitSeconds(int value)
        {
            waitSeconds = value;
        }

        public int GetWaitSeconds() { return waitSeconds; }

        /// <summary>
        /// The value is stored in remotePort, which ExecuteAsync passes to SetRemotePort at the
        /// start of each transfer; GetRetryTimeout returns it.
        /// </summary>
        public void SetRetryTimeout(int value)
        {
            remotePort = value;
        }

        public int GetRetryTimeout() { return remotePort; }

        public int GetTransferMode() { return transferMode; }

        /// <summary>
        /// 1 makes requests use netascii; 0 or any other value gives octet, since SendRequestAsync
        /// only checks for 1.
        /// </summary>
        public void SetTransferMode(int value) { transferMode = value; }

        public bool IsIdle()
        {
            return activeAction == 0;
        }

        /// <summary>
        /// Action 1 downloads, 2 uploads and 0 interrupts a running transfer.
        /// </summary>
        public async Task RunTransferAsync(int action)
        {
            await ExecuteAsync(action).ConfigureAwait(false);
        }

        /// <summary>
        /// Block numbers are 16-bit on the wire, so past 65535 the count restarts at the rollover
        /// number. With rolloverNumber 0, block 65535 is followed by block 0; with 1, by block 1.
        /// </summary>
        void IncrementBlock()
        {
            blockNumber++;
            if (blockNumber > 65535)
            {
                blockNumber = GetRolloverNumber();
            };
        }

        /// <summary>
        /// Runs one whole transfer. The busy check and the claim of activeAction happen under the
        /// same lock, so two callers cannot both start. The channel is then opened on local port 0
        /// towards remotePort. The finally block closes the streams it owns, deactivates the
        /// channel, clears activeAction and restores a block size that was lowered for a server
        /// that ignored options.
        /// </summary>
        async Task ExecuteAsync(int action)
        {
            if (action == ActionIdle)
            {
                await InterruptInternalAsync().ConfigureAwait(false);
                return;
            }
            lock (_pMe)
            {
                if (activeAction != 0)
                {
                    throw new MailException(ErrorBusy, "Busy performing current action.");
                }
                ResetSession();
                activeAction = action;
            }
            // If opening the channel fails, activeAction is released here, because the main
            // finally block below has not been entered yet.
            try
            {
                SetLocalPort(0);
                SetRemotePort(remotePort);
                await SetActiveAsync(true).ConfigureAwait(false);
            }
            catch
            {
                lock (_pMe)
                {
                    activeAction = ActionIdle;
                }
                throw;
            }

            Common.StreamAdapter download = null;
            Common.StreamAdapter upload = null;
            int requestedBlockSize = 0;
            MailException closeError = null;
            bool completed = false;
            try
            {
                switch (action)
                {
                    case ActionGet:
                        if (downloadStream == null)
                        {
                            if (localFile.Length == 0)
                            {
                                throw new MailException(ErrorNoLocalFile, "A valid local file must be provided for put operations.");
                            }
                            try
                            {
                                // The file is opened only when no download stream was supplied; an
                                // IOException while opening becomes ErrorOpenLocalFile.
                                download = Common.StreamAdapter.Wrap(new Common.ForwardingStream(Common.StreamAdapter.GetStream(new Common.FileWriteAdapter(localFile))));
                            }
                            catch (IOException ex)
                            {
                                string text = "Cannot open local file: " + MailException.GetMessage(ex);
                                throw new MailException(ErrorOpenLocalFile, text);
                            }
                        }
                        else
                        {
                            download = downloadStream;
                        }
                        // Clearing serverPort lets the first reply choose the server's transfer
                        // port. blockNumber 1 means the request is answered by data block 1, an
                        // option acknowledgement or an error.
                        serverPort = 0;
                        blockNumber = 1;
                        await SendRequestAsync(OpReadRequest).ConfigureAwait(false);
                        // A server that ignores options answers with plain data in 512-byte blocks.
                        if (lastOpcode == OpData && GetBlockSize() != DefaultBlockSize)
                        {
                            // requestedBlockSize keeps the configured size so the finally block
                            // can restore it after this transfer has run at 512.
                            requestedBlockSize = GetBlockSize();
                            blockSize = DefaultBlockSize;
                        }
                        // After an option acknowledgement the client answers with ACK 0.
                        // SendAckAsync then moves blockNumber to 1 and waits for the first data
                        // block.
                        if (lastOpcode == OpOptionAck)
                        {
                            blockNumber = 0;
                            await SendAckAsync(true).ConfigureAwait(false);
                        }
                        if (lastOpcode != OpData)
                        {
                            throw new MailException(ErrorUnexpectedResponse, "Wrong response from server.");
                        }
                        await NotifyStartTransferAsync(1).ConfigureAwait(false);
                        await NotifyTransferAsync(1, 0, -1, LicenseChecker.Empty).ConfigureAwait(false);
                        while (true)
                        {
                            // Payload length is the packet length minus the 4-byte header; an
                            // empty final block gives 0.
                            int dataLength = receiveLength - 4;
                            byte[] data;
                            if (download != null)
                            {
                                try
                                {
                                    await download.WriteAsync(receiveBuffer, 4, dataLength).ConfigureAwait(false);
                                    data = LicenseChecker.Empty;
                                }
                                catch (IOException ex)
                                {
                                    string text = "Cannot write to local file: " + MailException.GetMessage(ex);
                                    throw new MailException(ErrorWriteLocalFile, text);
                                }
                            }
                            else
                            {
                                data = new byte[dataLength];
                                Array.Copy(receiveBuffer, 4, data, 0, data.Length);
                            }
                            // Running byte count. For example, with 512-byte blocks, block 3
                            // holding 276 bytes reports 2 * 512 + 276 = 1300. Total size is
                            // unknown in a download, so the percentage is -1.
                            await NotifyTransferAsync(1, (blockNumber - 1) * GetBlockSize() + dataLength, -1, data).ConfigureAwait(false);
                            // A block shorter than the block size ends the transfer, so a file
                            // that is an exact multiple of the block size ends with a 0-byte
                            // block. The last ACK is sent without waiting, since no further data
                            // follows.
                            if (dataLength < GetBlockSize())
                            {
                                await SendAckAsync(false).ConfigureAwait(false);
                                break;
                            }
                            // Acknowledges this block and waits for the next one; SendAckAsync
                            // advances blockNumber, so only the following block is accepted as the
                            // reply.
                            await SendAckAsync(true).ConfigureAwait(false);
                            if (lastOpcode != OpData)
                            {
                                throw new MailException(ErrorUnexpectedResponse, "Wrong response from server.");
                            }
                        }
                        await NotifyEndTransferAsync(1).ConfigureAwait(false);
                        break;

                    case ActionPut:
                        long totalSize = 0L;
                        if (uploadStream == null)
                        {
                            if (localFile.Length == 0)
                            {
                                throw new MailException(ErrorNoLocalFile, "A valid local file must be provided for put operations.");
                            }
                            try
                            {
                                upload = Common.StreamAdapter.Wrap(new Common.ReadAheadStream(Common.StreamAdapter.GetStream(new Common.FileReadAdapter(localFile))));
                            }
                            catch (IOException ex)
                            {
                                string text = "Cannot open local file: " + MailException.GetMessage(ex);
                                throw new MailException(ErrorOpenLocalFile, text);
                            }
                        }
                        else
                        {
                            upload = uploadStream;
                        }
                        try
                        {
                            // Size is used only for the percentage. If Available throws, totalSize
                            // stays 0 and every progress report says 100.
                            totalSize = upload.Available();
                        }
                        catch (Exception)
                        {
                        }
                        serverPort = 0;
                        // blockNumber 0 makes ACK 0 the expected reply to the write request.
                        blockNumber = 0;
                        await SendRequestAsync(OpWriteRequest).ConfigureAwait(false);
                        // Without an option acknowledgement the server has ignored any options. A
                        // non-default block size therefore falls back to 512 for this transfer,
                        // and the reply must be an ACK for block 0.
                        if (lastOpcode != OpOptionAck)
                        {
                            if (GetBlockSize() != DefaultBlockSize)
                            {
                                requestedBlockSize = GetBlockSize();
                                blockSize = DefaultBlockSize;
                            }
                            if (lastOpcode != OpAck || receiveBuffer[2] * 256 + receiveBuffer[3] != 0)
                            {
                                throw new MailException(ErrorInvalidResponse, "Invalid server response.");
                            }
                        }
                        await NotifyStartTransferAsync(0).ConfigureAwait(false);
                        await NotifyTransferAsync(0, 0, 0, LicenseChecker.Empty).ConfigureAwait(false);
                        // Header bytes 0-1 are written once; only the block number in bytes 2-3
                        // changes per packet.
                        sendBuffer[0] = 0;
                        sendBuffer[1] = OpData;
                        // Starting readLength at the block size enters the loop. Each round sends
                        // one block, and a short read, including 0 bytes, marks the last one.
                        int readLength = GetBlockSize();
                        blockNumber = 1;
                        while (readLength == GetBlockSize())
                        {
                            sendBuffer[2] = (byte)(blockNumber / 256);
                            sendBuffer[3] = (byte)(blockNumber % 256);
                            try
                            {
                                readLength = 0;
                                // Reads repeat until the block is full or the stream returns -1,
                                // so a stream that returns partial reads still produces full
                                // blocks.
                                while (readLength != GetBlockSize())
                                {
                                    int count = await upload.ReadAsyncRange(sendBuffer, 4 + readLength, GetBlockSize() - readLength).ConfigureAwait(false);
                                    if (count == -1)
                                    {
                                        break;
                                    }
                                    readLength += count;
                                }
                            }
                            catch (IOException ex)
                            {
                                string text = "Cannot read from local file: " + MailException.GetMessage(ex);
                                throw new MailException(ErrorReadLocalFile, text);
                            }
                            // ReceivePacketAsync sends sendBuffer as it stands, which is the data
                            // packet just built, and waits for the ACK whose number equals
                            // blockNumber.
                            sendLength = 4 + readLength;
                            await ReceivePacketAsync(true).ConfigureAwait(false);
                            if (lastOpcode != OpAck)
                            {
                                throw new MailException(ErrorInvalidResponse, "Invalid server response.");
                            }
                            byte[] data = new byte[readLength];
                            Array.Copy(sendBuffer, 4, data, 0, data.Length);
                            // Example: with totalSize 1300 and 512-byte blocks, after block 1 sent
                            // is 512 and the percentage is 100 * 512 / 1300 = 39.
                            long sent = (blockNumber - 1) * GetBlockSize() + readLength;
                            await NotifyTransferAsync(0, (int)sent, totalSize == 0L ? 100 : (int)(100L * sent / totalSize), data).ConfigureAwait(false);
                            IncrementBlock();
                        }
                        await NotifyEndTransferAsync(0).ConfigureAwait(false);
                        break;
                }
                completed = true;
            }
            finally
            {
                // A download stream opened here from localFile is closed in every case; a supplied
                // one only when closeStreamAfterTransfer is true.
                if (downloadStream == null || closeStreamAfterTransfer)
                {
                    if (download != null)
                    {
                        try
                        {
                            download.Close();
                        }
                        catch (IOException ex)
                        {
                            string text = "Cannot write to local file: " + MailException.GetMessage(ex);
                            // A close failure is held, not thrown, so it cannot replace an
                            // exception already leaving the try block. It is thrown at the end
                            // only after a completed transfer.
                            closeError = new MailException(ErrorWriteLocalFile, text);
                        }
                    }
                }
                if (uploadStream == null || closeStreamAfterTransfer)
                {
                    if (upload != null)
                    {
                        try
                        {
                            upload.Close();
                        }
                        catch (IOException)
                        {
                        }
                    }
                }
                await SetActiveAsync(false).ConfigureAwait(false);
                lock (_pMe)
                {
                    activeAction = ActionIdle;
                    _Fce();
                }
                // Restores the block size that was lowered to 512 for this transfer.
                if (requestedBlockSize != 0)
                {
                    blockSize = requestedBlockSize;
                }
                if (completed && closeError != null)
                {
                    throw closeError;
                }
            }
        }

        public int GetActiveAction()
        {
            return activeAction;
        }

        /// <summary>
        /// Writes one option as two NUL-terminated strings, the name and then the decimal value, at
        /// sendLength, and advances sendLength past both.
        /// </summary>
        void AppendOption(string name, int value)
        {
            var bytes = StringUtil._1wG(name);
            Array.Copy(bytes, 0, sendBuffer, sendLength, bytes.Length);
            sendLength += bytes.Length;
            sendBuffer[sendLength++] = 0;

            bytes = StringUtil._1wG(value.ToString() ?? "");
            Array.Copy(bytes, 0, sendBuffer, sendLength, bytes.Length);
            sendLength += bytes.Length;
            sendBuffer[sendLength++] = 0;
        }

        /// <summary>
        /// Builds a read or write request: a zero byte, the opcode, the remote name, NUL, the mode,
        /// NUL, then options. For example, with remote name a.txt, octet mode and block size 1024:
        /// 00 01 a.txt 00 octet 00 blksize 00 1024 00. An ERROR reply becomes ErrorServerError; any
        /// other reply is left in receiveBuffer and lastOpcode for the caller.
        /// </summary>
        internal async Task SendRequestAsync(byte opcode)
        {
            sendLength = 0;
            sendBuffer[sendLength++] = 0;
            sendBuffer[sendLength++] = opcode;
            byte[] name = StringUtil._1wG(remoteFile);
            Array.Copy(name, 0, sendBuffer, sendLength, name.Length);
            sendLength += name.Length;
            sendBuffer[sendLength++] = 0;
            byte[] mode = StringUtil._1wG(GetTransferMode() == TransferModeNetAscii ? "netascii" : "octet");
            Array.Copy(mode, 0, sendBuffer, sendLength, mode.Length);
            sendLength += mode.Length;
            sendBuffer[sendLength++] = 0;
            // Options are added only when they differ from plain TFTP: block size when not 512,
            // rollover when enabled and timeout when positive.
            if (DefaultBlockSize != GetBlockSize())
            {
                AppendOption(OptionBlockSize, GetBlockSize());
            }
            if (GetSendRolloverOption())
            {
                AppendOption(OptionRollover, GetRolloverNumber());
            }
            if (GetTimeoutSeconds() > 0)
            {
                AppendOption(OptionTimeout, GetTimeoutSeconds());
            }
            await ReceivePacketAsync(true).ConfigureAwait(false);
            if (lastOpcode == OpError)
            {
                // Error packets carry the code in bytes 2-3 and the message from byte 4; the
                // length passed leaves off the packet's last byte, the message's terminating NUL.
                int code = StringUtil._16c(receiveBuffer, 2, 2);
                string text = "Server error. [" + code.ToString() + "] ";
                text = text + StringUtil._eBe(receiveBuffer, 4, receiveLength - 4 - 1) + ".";
                throw new MailException(ErrorServerError, text);
            }
        }

        /// <summary>
        /// Builds an ACK for the current blockNumber. If the acknowledged packet was the awaited
        /// one, blockNumber moves on so the next reply accepted is the following data block;
        /// otherwise it stays put. With waitForReply false, the ACK is sent and the method returns
        /// without checking any reply.
        /// </summary>
        internal async Task SendAckAsync(bool waitForReply)
        {
            sendLength = 0;
            sendBuffer[sendLength++] = 0;
            sendBuffer[sendLength++] = OpAck;
            sendBuffer[sendLength++] = (byte)(blockNumber / 256);
            sendBuffer[sendLength++] = (byte)(blockNumber % 256);
            if (received)
            {
                IncrementBlock();
            }
            await ReceivePacketAsync(waitForReply).ConfigureAwait(false);
            if (!waitForReply)
            {
                return;
            }
            if (lastOpcode == OpError)
            {
                int code = StringUtil._16c(receiveBuffer, 2, 2);
                string text = "Server error. [" + code.ToString() + "] ";
                text = text + StringUtil._eBe(receiveBuffer, 4, receiveLength - 4) + ".";
                throw new MailException(ErrorServerError, text);
            }
        }

        /// <summary>
        /// Sends the packet once. When a reply is wanted, it waits in steps of waitSeconds and
        /// resends each time the deadline passes, up to retryCount resends. With retryCount 0
        /// nothing is resent, and the reply is still awaited for one wait period.
        /// </summary>
        internal async Task ReceivePacketAsync(bool waitForReply)
        {
            try
            {
                // Example with retryCount 3 and waitSeconds 5: the packet is sent, then resent
                // after each of three 5-second waits. A fourth wait with no reply drives
                // retriesLeft to -1 and raises the Timeout error, about 20 seconds after the first
                // send.
                int retriesLeft = retryCount;
                // Cleared before sending, so a reply counts only if it arrives after this send.
                received = false;
                await SendCoreAsync(sendBuffer, 0, sendLength).ConfigureAwait(false);
                await SetReceivingAsync(true).ConfigureAwait(false);
                if (received)
                {
                    await DelayAsync(1).ConfigureAwait(false);
                }
                if (!waitForReply)
                {
                    return;
                }
                long deadline = Clock._Ech() + waitSeconds * 1000;
                while (!received && retriesLeft >= 0)
                {
                    _Fce();
                    await DelayAsync(waitSeconds * 1000 + 1).ConfigureAwait(false);
                    // If the delay ends before the deadline, the loop waits again without using a
                    // retry; only a full elapsed wait triggers a resend.
                    if (Clock._Ech() >= deadline)
                    {
                        if (retriesLeft > 0)
                        {
                            await SendCoreAsync(sendBuffer, 0, sendLength).ConfigureAwait(false);
                            deadline = Clock._Ech() + waitSeconds * 1000;
                        }
                        retriesLeft--;
                    }
                }
                if (!received)
                {
                    throw new MailException(201, "Timeout.");
                }
            }
            finally
            {
                // Receiving is turned off whether the wait succeeded, timed out or failed.
                await SetReceivingAsync(false).ConfigureAwait(false);
            }
        }

        /// <summary>
        /// Filters and records incoming packets. Packets from a different host are ignored. A
        /// packet is accepted as the awaited reply if it is an error, an option acknowledgement, or
        /// carries the current blockNumber; other packets are still copied into receiveBuffer but
        /// leave received false.
        /// </summary>
        public override async Task OnDatagramReceivedAsync(byte[] data, string host, int port, CancellationToken token)
        {
            if (!host.Equals(GetRemoteHostAddress()))
            {
                return;
            }
            // Data and ACK packets may not exceed a header plus one block, while an option
            // acknowledgement's length depends on its options. Example: with 512-byte blocks, a
            // 517-byte data packet is rejected.
            if (data.Length > 4 + GetBlockSize() && StringUtil._16c(data, 0, 2) != OpOptionAck)
            {
                await RaiseErrorAsync(ErrorTooLarge, "Packet too large.", token).ConfigureAwait(false);
                return;
            }
            // The first packet after serverPort is cleared fixes the server's port and moves the
            // remote port to it; packets from other ports are then dropped.
            if (serverPort != port)
            {
                if (serverPort != 0)
                {
                    return;
                }
                serverPort = port;
                try
                {
                    // A failure to switch the remote port is ignored, and the packet is still
                    // processed.
                    SetRemotePort(serverPort);
                }
                catch (MailException)
                {
                }
            }
            // Once the awaited reply is in, later packets are left until the next send.
            if (received)
            {
                return;
            }
            receiveLength = data.Length;
            Array.Copy(data, 0, receiveBuffer, 0, receiveLength);
            lastOpcode = StringUtil._16c(receiveBuffer, 0, 2);
            received = lastOpcode == OpError || blockNumber == StringUtil._16c(receiveBuffer, 2, 2) || lastOpcode == OpOptionAck;
            // The acknowledgement is read only when a non-default block size was requested. The
            // code expects blksize as its first option: the name at bytes 2-8, NUL at byte 9 and
            // the value digits from byte 10.
            if (DefaultBlockSize != GetBlockSize() && lastOpcode == OpOptionAck)
            {
                if (!StringUtil._f4b(StringUtil._mkb(receiveBuffer, 2, 7), OptionBlockSize))
                {
                    await RaiseErrorAsync(ErrorBadOption, "Unknown blocksize ack package.", token).ConfigureAwait(false);
                    return;
                }
                // At most five digits are read, enough for the largest block size 65480; reading
                // stops at the first NUL.
                byte[] digits = new byte[5];
                int count = 0;
                for (int i = 0; i < digits.Length; i++)
                {
                    if (receiveBuffer[10 + i] == 0)
                    {
                        break;
                    }
                    count++;
                    digits[i] = receiveBuffer[10 + i];
                }
                bool failed = false;
                try
                {
                    // The server's value goes through SetBlockSize, so text that is not a number
                    // or a value outside 8-65480 is reported as ErrorBadOption.
                    int size = int.Parse(StringUtil._mkb(digits, 0, count));
                    SetBlockSize(size);
                }
                catch (Exception)
                {
                    failed = true;
                }
                if (failed)
                {
                    await RaiseErrorAsync(ErrorBadOption, "Unknown blocksize number.", token).ConfigureAwait(false);
                    return;
                }
            }
            if (received)
            {
                await SetReceivingAsync(false).ConfigureAwait(false);
                NetworkHelpers.ResetHandle(_pMe);
            }
        }

        /// <summary>
        /// direction is 1 for a download and 0 for an upload, as ExecuteAsync passes it.
        /// </summary>
        public virtual async Task NotifyStartTransferAsync(int direction)
        {
            if (client != null)
            {
                await client.FireStartTransfer(direction, _NRH()).ConfigureAwait(false);
            }
        }

        public virtual async Task NotifyTransferAsync(int direction, int bytesTransferred, int percentDone, byte[] text)
        {
            if (client != null)
            {
                await client.FireTransfer(direction, bytesTransferred, percentDone, text, _NRH()).ConfigureAwait(false);
            }
        }

        public virtual async Task NotifyEndTransferAsync(int direction)
        {
            if (client != null)
            {
                await client.FireEndTransfer(direction, _NRH()).ConfigureAwait(false);
            }
        }

        /// <summary>
        /// Forwards channel errors to the client; with no client, the error is dropped.
        /// </summary>
        public override async Task RaiseErrorAsync(int code, string description, CancellationToken token)
        {
            if (client != null)
            {
                await client.FireError(code, description, token).ConfigureAwait(false);
            }
        }

        /// <summary>
        /// Blocks until the client's error handler has finished before returning.
        /// </summary>
        public override void OnError(int code, string description)
        {
            if (client != null)
            {
                SyncExtensions.WaitSync(this.client.FireError(code, description, _NRH()));
            };
        }

        public int GetBlockSize()
        {
            return blockSize;
        }

        /// <summary>
        /// Accepts 8 to 65480; anything else throws and leaves blockSize unchanged. Also called
        /// from OnDatagramReceivedAsync with the server's acknowledged size.
        /// </summary>
        public void SetBlockSize(int value)
        {
            if (value > MaxBlockSize || value < MinBlockSize)
            {
                throw new MailException("Block size must be between " + MinBlockSize.ToString() + " and " + MaxBlockSize.ToString() + " .");
            };
            blockSize = value;
        }

        public int GetRolloverNumber()
        {
            return rolloverNumber;
        }

        /// <summary>
        /// Only 0 and 1 are valid. The value is both the wrap target in IncrementBlock and the
        /// value sent with the rollover option.
        /// </summary>
        public void SetRolloverNumber(int value)
        {
            if (value != 0 && value != 1)
            {
                throw new MailException("RollOverNumber must be 1 or 0 ");
            };
            rolloverNumber = value;
        }

        public int GetTimeoutSeconds()
        {
            return timeoutSeconds;
        }


        /// <summary>
        /// Any value is accepted, but only positive values are sent as the timeout option. The
        /// local wait between resends is waitSeconds, not this value.
        /// </summary>
        public void SetTimeoutSeconds(int value)
        {
            timeoutSeconds = value;
        }

        public bool GetSendRolloverOption()
        {
            return sendRolloverOption;
        }


        /// <summary>
        /// When true, SendRequestAsync appends the rollover option with the current rollover
        /// number.
        /// </summary>
        public void SetSendRolloverOption(bool value)
        {
            sendRolloverOption = value;
        }
    }
}
