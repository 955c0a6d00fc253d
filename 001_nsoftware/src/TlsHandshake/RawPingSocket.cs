/*
 * Sends ICMP echo-style messages and reports replies, either by building ICMP packets itself on a
 * raw socket or by calling native ICMP helper functions through a handle. Configuration keys go
 * through ProcessOptionAsync, which switches between these two modes, and OpenSocketAsync opens
 * either a native handle or the raw socket to match. SendCoreAsync passes data to
 * SendPayloadAsync, which either builds and checksums an ICMP packet and sends it through the base
 * datagram socket, or hands the data to SendEchoRequestAsync to run a native echo and read its
 * reply buffer. On the raw-socket path, replies arrive in OnDatagramReceivedAsync, which checks
 * the checksum and sets the replyReceived flag that SendCoreAsync waits on. Both paths report
 * replies through DispatchReplyAsync to the event sink, and PrepareAsync returns all of this state
 * to its defaults.
 */
using System;
using System.Diagnostics;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;

namespace TlsHandshake
{
    /// <summary>
    /// The Ping control allows you to ping a remote host to find out if it is available.
    /// </summary>
    /// <remarks>
    /// Ping to determine if another system is available. The Ping class implements Request for Comments (RFC) 792.
    /// </remarks>
    internal class RawPingSocket : DatagramSocket
    {
        #region Constants and Types

        /// <summary>
        /// Error code used for MailException when a payload exceeds the configured maximum size, in
        /// both the native and the raw-socket send paths.
        /// </summary>
        public const int MessageTooLongCode = 118;

        /// <summary>
        /// Error code raised through RaiseErrorAsync when a received IPv4 datagram holds fewer than
        /// the 8 bytes of an ICMP header.
        /// </summary>
        public const int MessageTooShortCode = 119;

        /// <summary>
        /// Status values 11001 to 11018 count up from this base. They are compared with the Status
        /// field of each native echo reply and with NativeMethods.GetLastErrorCode().
        /// </summary>
        private const int IpStatusBase = 11000;
        private const int IpSuccess = 0;
        private const int IpBufferTooSmall = 11001;
        private const int IpDestNetUnreachable = 11002;
        private const int IpDestHostUnreachable = 11003;
        private const int IpDestProtocolUnreachable = 11004;
        private const int IpDestPortUnreachable = 11005;
        private const int IpNoResources = 11006;
        private const int IpBadOption = 11007;
        private const int IpHardwareError = 11008;
        private const int IpPacketTooBig = 11009;
        private const int IpRequestTimedOut = 11010;
        private const int IpBadRequest = 11011;
        private const int IpBadRoute = 11012;
        private const int IpTtlExpiredTransit = 11013;
        private const int IpTtlExpiredReassembly = 11014;
        private const int IpParameterProblem = 11015;
        private const int IpSourceQuench = 11016;
        private const int IpOptionTooBig = 11017;
        private const int IpBadDestination = 11018;

        #endregion Constants and Types

        #region Runtime Properties
        /// <summary>
        /// Written into byte 0 of each raw packet. In the native path it is also used as the Tos
        /// field of the IP options.
        /// </summary>
        private byte icmpType;
        /// <summary>
        /// Written into byte 1 of each raw packet built by SendPayloadAsync. The native path does
        /// not use it.
        /// </summary>
        private byte icmpCode;
        private bool useIcmpDll;
        private bool useIphlpDll;
        /// <summary>
        /// Shared between SendCoreAsync, which clears it and then waits, and
        /// OnDatagramReceivedAsync, which sets it when any datagram arrives.
        /// </summary>
        private bool replyReceived;
        /// <summary>
        /// Cached multicast TTL. ApplyOptions pushes it to the socket once the socket exists, and
        /// GetMulticastTtl refreshes it from the socket.
        /// </summary>
        private int multicastTtl;
        private IEventSink eventSink;
        /// <summary>
        /// Native ICMP handle, created at most once by OpenSocketAsync. SendEchoRequestAsync
        /// rejects sends while it is still IntPtr.Zero.
        /// </summary>
        private IntPtr icmpHandle = IntPtr.Zero;
        /// <summary>
        /// When true, RunEcho runs on a background thread while the caller polls StartAsync. When
        /// false, the blocking native call runs inline.
        /// </summary>
        private bool useThreads = true;
        /// <summary>
        /// Holds -1 until ReceiveAllMode is configured. Only 0 to 3 are sent to the socket, so -1
        /// leaves the socket untouched when ApplyOptions replays it.
        /// </summary>
        private int receiveAllMode = -1;
        /// <summary>
        /// When true, SendPayloadAsync adds one zero byte to odd-length packets, so the checksum
        /// covers whole 16-bit words.
        /// </summary>
        protected bool PadPayload = true;

        /// <summary>
        /// The events object is kept only if it implements IEventSink. Otherwise eventSink stays
        /// null, and replies and errors raise no events.
        /// </summary>
        public RawPingSocket(object events, object owner) : base(owner)
        {
            if (events is IEventSink)
            {
                eventSink = (IEventSink)events;
            }
        }

        /// <summary>
        /// Indicates whether to use the bundled ping library, or the system ICMP library, on .NET Framework/osx.
        ///
        /// </summary>
        protected bool GetUseIcmpDll()
        {
            return useIcmpDll;
        }

        /// <summary>
        /// Turning native ICMP mode on also sets the timeout through SetTimeout8(60). Turning it
        /// off leaves the timeout unchanged.
        /// </summary>
        protected void SetUseIcmpDll(bool value)
        {
            useIcmpDll = value;
            if (useIcmpDll)
                SetTimeout8(60);
        }

        /// <summary>
        /// Indicates whether to use the system IPHLPAPI library.
        ///
        /// </summary>
        protected bool GetUseIphlpDll()
        {
            return useIphlpDll;
        }

        /// <summary>
        /// Like SetUseIcmpDll, enabling this mode sets the timeout through SetTimeout8(60). This
        /// mode is also the one that allows IPv6 on the native path.
        /// </summary>
        protected void SetUseIphlpDll(bool value)
        {
            useIphlpDll = value;
            if (useIphlpDll)
                SetTimeout8(60);
        }

        /// <summary>
        /// Whether to set the socket in Receive All mode.
        /// </summary>
        internal int GetReceiveAllMode()
        {
            return receiveAllMode;
        }

        /// <summary>
        /// The value is stored even when there is no socket yet, so ApplyOptions can apply it after
        /// the socket opens. Any failure from IOControl, including from the stored value, is
        /// rethrown as MailException 202.
        /// </summary>
        internal void SetReceiveAllMode(int value)
        {
            try
            {
                if (socket != null && value >= 0 && value <= 3)
                {
                    // The mode is passed as a 4-byte little-endian integer whose low byte holds
                    // the value. For example, mode 1 becomes {1,0,0,0}.
                    socket.IOControl(IOControlCode.ReceiveAll, new byte[] { (byte)value, 0, 0, 0 }, LicenseChecker.Empty);
                }

                receiveAllMode = value;
            }
            catch (Exception e)
            {
                string msg = "Could not set ReceiveAll: " + MailException.GetMessage(e);
                throw new MailException(202, msg);
            }
        }

        /// <summary>
        /// The Ping socket's total send timeout, including retries and such.
        ///
        /// </summary>
        protected virtual int ComputeReplyTimeout()
        {
            // Passed as the timeout to each native echo call in RunEcho, scaling GetTimeout() by
            // TimeoutInMilliseconds.
            return GetTimeout() * TimeoutInMilliseconds;
        }
        #endregion Runtime Properties

        #region Protected Methods

        /// <summary>
        /// Resets every mode and flag to its default, so no setting carries over from an earlier
        /// use. It does not free an existing icmpHandle; it only clears the field.
        /// </summary>
        public override async Task PrepareAsync()
        {
            SetTimeout8(0);
            icmpType = 0;
            icmpCode = 0;
            useIcmpDll = false;
            useIphlpDll = false;
            icmpHandle = IntPtr.Zero;
            replyReceived = false;
            multicastTtl = 0;
            useThreads = true;
            receiveAllMode = -1;
        }

        /// <summary>
        /// For each known key, IsFlag() turns the call into a query that returns the current value
        /// as a string. Otherwise the value is applied and "" is returned. Unknown keys go to the
        /// base class.
        /// </summary>
        protected internal override async Task<string> ProcessOptionAsync(ConfigEntry e)
        {
            if (e.KeyEquals("UseICMPDLL"))
            {
                if (e.IsFlag())
                {
                    return (GetUseIcmpDll()).ToString() + "";
                }
                // Only enabling this mode is refused when LicenseChecker._Q0H() is false, so
                // setting it to false is accepted there.
                if (!LicenseChecker._Q0H() && e.GetBool())
                    throw new MailException(702, "UseICMPDLL is not supported on this operating system.");
                SetUseIcmpDll(e.GetBool());
            }
            else if (e.KeyEquals("UseIPHLPDLL"))
            {
                if (e.IsFlag())
                {
                    return (GetUseIphlpDll()).ToString() + "";
                }
                if (!LicenseChecker._Q0H() && e.GetBool())
                    throw new MailException(702, "UseIPHLPDLL is not supported on this operating system.");
                SetUseIphlpDll(e.GetBool());
            }
            else if (e.KeyEquals("IcmpDllTimeout") || e.KeyEquals("IphlpDllTimeout"))
            {
                if (e.IsFlag())
                {
                    return this.GetTimeout().ToString() + "";
                }
                if (!LicenseChecker._Q0H())
                    throw new MailException(702, e.GetKey() + " is not supported on this operating system.");
                this.SetTimeout8(e.GetInt());
            }
            else if (e.KeyEquals("MaxMessageSize"))
            {
                if (e.IsFlag())
                {
                    return this.GetMaxPayloadSize().ToString();
                }
                // The value is the ICMP payload size. SetMaxMessageSize adds the 20-byte header
                // allowance before storing it as the packet size.
                SetMaxMessageSize(e.GetInt());
            }
            else if (e.KeyEquals("MulticastTTL"))
            {
                if (e.IsFlag())
                {
                    return GetMulticastTtl().ToString();
                }
                SetMulticastTtl(e.GetInt());
            }
            else if (e.KeyEquals("UseThreads"))
            {
                if (e.IsFlag())
                {
                    return useThreads.ToString() + "";
                }
                useThreads = e.GetBool();
            }
            else if (e.KeyEquals("ReceiveAllMode"))
            {
                if (e.IsFlag())
                {
                    return this.GetReceiveAllMode().ToString() + "";
                }
                if (!LicenseChecker._Q0H())
                    throw new MailException(702, "ReceiveAllMode is not supported on this operating system.");
                // Setting the mode while a socket is open applies it at once. Otherwise it is only
                // stored for ApplyOptions.
                SetReceiveAllMode(e.GetInt());
            }
            else if (e.KeyEquals("UseConnection"))
            {
                // This branch returns "" right after setting the value, instead of falling through
                // to the shared return at the end.
                if (e.IsFlag())
                    return IsConnectionInProgress().ToString() + "";
                SetConnectionInProgress(e.GetBool());
                return "";
            }
            else
            {
                return await base.ProcessOptionAsync(e);
            }
            return "";
        }

        /// <summary>
        /// Computes the 16-bit ones'-complement Internet checksum over length bytes from offset.
        /// When pseudoHeaderData is given, its words are summed first, as IPv6 requires. The caller
        /// must zero the checksum field in ICMPData first, or the stored checksum is added into the
        /// result.
        /// </summary>
        private ushort ComputeChecksum(byte[] ICMPData, int offset, int length, byte[] pseudoHeaderData)
        {
            // Counts the words needed, rounding an odd byte count up. For example, a length of 5
            // gives 2 + 1 = 3 words, and adding a 40-byte pseudo-header makes 3 + 20 = 23 words.
            int ArraySize = (length / 2) + (length % 2);
            ushort[] buffer = new ushort[ArraySize];
            int initWordCount = 0;
            int extraWordCount = 0;
            int outputIndex;

            if (pseudoHeaderData != null)
            {
                extraWordCount = pseudoHeaderData.Length;
                buffer = new ushort[ArraySize + (pseudoHeaderData.Length / 2)];
                int pseudoIndex = 0;
                for (; initWordCount < (extraWordCount / 2); initWordCount++)
                {
                    // Words are read with BitConverter in machine byte order. The same order is
                    // used to write the result back, so the on-wire checksum comes out right on a
                    // little-endian machine.
                    buffer[initWordCount] = BitConverter.ToUInt16(pseudoHeaderData, pseudoIndex);
                    pseudoIndex += 2;
                }
            }

            outputIndex = 0;
            for (; initWordCount < ((extraWordCount / 2) + (length / 2)); initWordCount++)
            {
                buffer[initWordCount] = BitConverter.ToUInt16(ICMPData, outputIndex + offset);
                outputIndex += 2;
            }

            // A trailing odd byte is treated as the high-order byte on the wire, paired with a
            // zero, as the checksum rules require.
            if (outputIndex < length)
            {
                buffer[initWordCount] = BitConverter.ToUInt16(new byte[2] { ICMPData[outputIndex + offset], 0 }, 0);
            }

            int sum = 0;
            for (int i = 0; i < buffer.Length; i++)
            {
                sum += Convert.ToInt32(buffer[i]);
            }
            // Folds the carries back into the low 16 bits twice. For example, a sum of 0x2FFFE
            // gives 0x2 + 0xFFFE = 0x10000, then 0x10000 + 1 = 0x10001, and complementing that to
            // a ushort gives 0xFFFE.
            sum = (sum >> 16) + (sum & 0xFFFF);
            sum = sum + (sum >> 16);
            return (ushort)~sum;
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Values are truncated to a byte, so 256 is stored as 0.
        /// </summary>
        internal void SetIcmpType(int value)
        {
            icmpType = (byte)value;
        }

        internal int GetIcmpType()
        {
            return icmpType;
        }

        internal void SetIcmpCode(int value)
        {
            icmpCode = (byte)value;
        }

        internal int GetIcmpCode()
        {
            return icmpCode;
        }

        #endregion

        #region Protected Properties in Base

        protected override SocketType GetSocketType()
        {
            return SocketType.Raw;
        }

        protected override ProtocolType GetProtocolType()
        {
            // IPv6 needs an ICMPv6 raw socket. Its received datagrams have no IP header, which is
            // why OnDatagramReceivedAsync parses the two families differently.
            return useIPv6 ? ProtocolType.IcmpV6 : ProtocolType.Icmp;
        }

        #endregion

        #region Protected Methods in Base

        /// <summary>
        /// Resolves the host late if resolution was delayed. The port comes from GetRemotePort even
        /// though ICMP has no ports.
        /// </summary>
        protected override async Task ResolveRemoteAsync()
        {
            if (remoteEndPoint == null)
            {
                if (delayHostResolution)
                {
                    await SetRemoteHostAsync(GetRemoteHostName());
                }

                if (remoteAddress == null)
                    throw new MailException(102, "The RemoteHost address is invalid.");

                remoteEndPoint = new IPEndPoint(remoteAddress, GetRemotePort());
            }
        }

        protected override async Task OpenSocketAsync()
        {
            // In native mode no socket is opened. A handle is created only if none exists, so
            // reopening reuses the existing one.
            if (GetUseIcmpDll() || GetUseIphlpDll())
            {
                if (icmpHandle == IntPtr.Zero)
                {
                    // Only the IPHLP mode can create an IPv6 handle. SendPayloadAsync rejects IPv6
                    // in plain ICMP-DLL mode before any send.
                    if (GetUseIphlpDll())
                        icmpHandle = useIPv6 ? NativeMethods.CreateIcmp6Handle() : NativeMethods.CreateIphlpIcmpHandle();
                    else
                        icmpHandle = NativeMethods.CreateIcmpHandle();
                }

                if (icmpHandle == IntPtr.Zero)
                {
                    string message = "Can't create ICMP handle: " + NativeMethods.GetLastErrorText();
                    throw new MailException(0, message);
                }
            }
            else
            {
                // A QoS DSCP value or traffic type enables reuseAddress. SendPayloadAsync later
                // uses this flag to send through PacketFragmenter instead of sending the ICMP
                // packet directly.
                reuseAddress = this.qosDscpValue > 0 || this.qosTrafficType > 0;
                await base.OpenSocketAsync();
            }
        }

        /// <summary>
        /// In raw-socket mode with a timeout above zero, this waits until a datagram arrives or the
        /// control stops being active. In native mode, SendEchoRequestAsync already waits for the
        /// reply itself.
        /// </summary>
        public override async Task SendCoreAsync(byte[] dataBuf, int offset, int length)
        {
            if (dataBuf == null || length == 0)
                return;

            // Cleared before sending, so a reply left over from an earlier send cannot end this
            // wait early.
            replyReceived = false;
            bool waitForReply = GetTimeout() > 0 && !GetUseIcmpDll() && !GetUseIphlpDll();
            if (waitForReply)
                RecordActivity();

            await SendPayloadAsync(dataBuf, offset, length);

            // StartAsync is polled to make progress, and OnDatagramReceivedAsync sets
            // replyReceived when any datagram arrives.
            while (waitForReply && IsActive() && !replyReceived)
                await StartAsync();
        }

        /// <summary>
        /// Runs one blocking native echo and writes its results into the shared OperationState.
        /// SendEchoRequestAsync waits on IsComplete and then reads RetryCount, Timestamp and
        /// LastException.
        /// </summary>
        private void RunEcho(object stateObject)
        {
            OperationState state = (OperationState)stateObject;

            if (state == null)
                return;

            state.IsComplete = false;
            state.RetryCount = 0;
            state.LastException = null;

            // Clears the last error first, so the check in the finally block sees only an error
            // from this call.
            NativeMethods.ClearLastError();

            Stopwatch stopwatch = new Stopwatch();

            stopwatch.Start();
            try
            {
                // All native echo calls take the _pMe lock, so only one runs at a time.
                lock (_pMe)
                {
                    if (GetUseIphlpDll())
                    {
                        if (useIPv6)
                        {
                            NativeMethods.SockAddrIn6 source;
                            if (localAddress.AddressFamily == AddressFamily.InterNetworkV6)
                            {
                                source = new NativeMethods.SockAddrIn6(0, 0u, localAddress.GetAddressBytes(), 0u);
                            }
                            else
                            {
                                // With no IPv6 local address, a zeroed 16-byte source address is
                                // passed.
                                source = new NativeMethods.SockAddrIn6(0, 0u, new byte[16], 0u);
                            }

                            NativeMethods.SockAddrIn6 destination = new NativeMethods.SockAddrIn6(0, 0u, remoteAddress.GetAddressBytes(), 0u);

                            // The return value, stored in RetryCount, is the number of replies
                            // written to state.Handle. SendEchoRequestAsync uses it as its loop
                            // count.
                            state.RetryCount = NativeMethods.SendEcho6WithOptions(icmpHandle, IntPtr.Zero, IntPtr.Zero, IntPtr.Zero, ref source, ref destination, state.Payload, (short)state.Payload.Length, ref state.Status, state.Handle, state.ErrorCode, ComputeReplyTimeout());
                        }
                        else
                        {
                            state.RetryCount = NativeMethods.SendEchoWithOptions(icmpHandle, (int)remoteAddress.Address, state.Payload, (short)state.Payload.Length, ref state.Status, state.Handle, state.ErrorCode, ComputeReplyTimeout());
                        }
                    }
                    else
                    {
                        state.RetryCount = NativeMethods.SendEchoV4(icmpHandle, (int)remoteAddress.Address, state.Payload, (short)state.Payload.Length, ref state.Status, state.Handle, state.ErrorCode, ComputeReplyTimeout());
                    }
                    stopwatch.Stop();
                    state.Timestamp = stopwatch.ElapsedMilliseconds;
                }
            }
            catch (Exception ex)
            {
                state.LastException = ex;
            }
            finally
            {
                stopwatch.Stop();
                state.IsComplete = true;
                // Zero replies counts as failure. A timeout last error becomes MailException 201,
                // and any other error is reported with the native error text.
                if (state.RetryCount == 0)
                {
                    if (NativeMethods.GetLastErrorCode() == IpRequestTimedOut)
                    {
                        state.LastException = new MailException(201, "Timeout.");
                    }
                    else
                    {
                        state.LastException = new MailException(_awb, NativeMethods.GetLastErrorText());
                    }
                }
            }
        }

        #endregion

        #region Public Methods in Base

        /// <summary>
        /// The maximum size of an ICMP datagram in bytes.
        ///
        /// </summary>
        internal void SetMaxMessageSize(int value)
        {
            // Clamped so the stored packet size never exceeds 65536. For example, 70000 is clamped
            // to 65516, and the packet size becomes 65516 + 20 = 65536.
            if (value > 65516)
                value = 65516;
            this.SetMaxPacketSize(value + 20);
        }

        /// <summary>
        /// Reverses SetMaxMessageSize by removing the 20-byte allowance. It also sizes the native
        /// reply buffer in SendEchoRequestAsync.
        /// </summary>
        internal int GetMaxPayloadSize()
        {
            return GetMaxPacketSize() - 20;
        }

        /// <summary>
        /// Reads the live socket value when it can. A failed read is ignored and the cached value
        /// is returned.
        /// </summary>
        internal override int GetTimeToLive()
        {
            if (socket != null)
                try
                {
                    timeToLive = (int)socket.GetSocketOption(useIPv6 ? SocketOptionLevel.IPv6 : SocketOptionLevel.IP, SocketOptionName.IpTimeToLive);
                }
                catch { }

            return timeToLive;
        }

        internal override void SetTimeToLive(int value)
        {
            // Zero or a negative value is stored as 255. The stored value is therefore never 0,
            // and it is always pushed to an open socket.
            timeToLive = (value > 0 ? value : 255);
            if (socket != null && timeToLive != 0)
                try
                {
                    socket.SetSocketOption(useIPv6 ? SocketOptionLevel.IPv6 : SocketOptionLevel.IP, SocketOptionName.IpTimeToLive, timeToLive);
                }
                catch (Exception ex)
                {
                    throw new MailException(_awb, "Could not set TimeToLive [" + ex.ToString() + "].");
                }
        }

        /// <summary>
        /// Like GetTimeToLive, it prefers the socket value and falls back to the cached field if
        /// the read fails.
        /// </summary>
        private int GetMulticastTtl()
        {
            if (socket != null)
                try
                {
                    multicastTtl = (int)socket.GetSocketOption(useIPv6 ? SocketOptionLevel.IPv6 : SocketOptionLevel.IP, SocketOptionName.MulticastTimeToLive);
                }
                catch { }

            return multicastTtl;
        }

        /// <summary>
        /// Zero is stored as 1 but leaves the socket option unchanged. Any other value is applied
        /// to an open socket as given.
        /// </summary>
        private void SetMulticastTtl(int value)
        {
            multicastTtl = (value > 0 ? value : 1);
            if (socket != null && value != 0)
                try
                {
                    socket.SetSocketOption(useIPv6 ? SocketOptionLevel.IPv6 : SocketOptionLevel.IP, SocketOptionName.MulticastTimeToLive, value);
                }
                catch (Exception ex)
                {
                    throw new MailException(_awb, "Could not set Multicast TimeToLive [" + ex.ToString() + "].");
                }
        }

        /// <summary>
        /// Replays the stored receive-all mode and multicast TTL on the newly opened socket. If
        /// either fails, the multicast TTL is read back from the socket instead, and the base
        /// options are then applied regardless.
        /// </summary>
        protected override void ApplyOptions()
        {
            try
            {
                SetReceiveAllMode(receiveAllMode);
                SetMulticastTtl(multicastTtl);
            }
            catch
            {
                multicastTtl = GetMulticastTtl();
            }
            base.ApplyOptions();
        }

        #endregion

        #region Public Events in Base

        public override async Task OnDatagramReceivedAsync(byte[] dataBuf, string datagramAddress, int datagramPort, CancellationToken cancellationToken)
        {
            // Any arriving datagram counts as a reply, which ends the wait in SendCoreAsync
            // whatever its type or checksum.
            replyReceived = true;
            if (useIPv6)
            {
                // strip IPv6 destination header
                byte ntype = dataBuf[0];
                byte ncode = dataBuf[1];

                // ICMPv6 datagrams start directly with type, code and checksum, so the message
                // data begins at byte 4.
                int destHeaderLen = 4;

                byte[] icmpData = new byte[dataBuf.Length - destHeaderLen];
                Array.Copy(dataBuf, destHeaderLen, icmpData, 0, icmpData.Length);

                // The received checksum is saved, then zeroed in dataBuf so ComputeChecksum
                // recomputes it over the message as it was sent. icmpData was copied before this
                // and is unaffected.
                ushort userChecksum = BitConverter.ToUInt16(dataBuf, 2);
                Array.Copy(BitConverter.GetBytes((ushort)0), 0, dataBuf, 2, 2);

                // The 40-byte IPv6 pseudo-header holds the source address at 0, the destination at
                // 16, the length at 32 and next header 58 (ICMPv6) at 36.
                byte[] pseudoHeaderData = new byte[40];

                // add sender address
                byte[] addrBytes = IPAddress.Parse(datagramAddress).GetAddressBytes();
                Array.Copy(addrBytes, 0, pseudoHeaderData, 0, addrBytes.Length);

                // add reciever address
                if (this.socket.LocalEndPoint != null)
                    addrBytes = ((IPEndPoint)this.socket.LocalEndPoint).Address.GetAddressBytes();
                else
                    addrBytes = this.localAddress.GetAddressBytes();
                Array.Copy(addrBytes, 0, pseudoHeaderData, 16, addrBytes.Length);

                // set the pseudoheader packet length
                StringUtil._Nni(dataBuf.Length, pseudoHeaderData, 32);

                // set the pseudoheader next header
                StringUtil._Nni(58, pseudoHeaderData, 36);

                ushort calcChecksum = ComputeChecksum(dataBuf, 0, dataBuf.Length, pseudoHeaderData);
                await DispatchReplyAsync(ntype, ncode, icmpData, userChecksum == calcChecksum, datagramAddress, 0L, cancellationToken);
            }
            else
            {
                // IPv4 raw datagrams include the IP header, assumed here to be 20 bytes. For
                // example, a 60-byte datagram leaves 40 bytes of ICMP.
                int headerLen = dataBuf.Length - 20;

                // Verify that the packet contains enough data to be an ICMP packet
                if (headerLen <= 0)
                    return;

                // Datagrams no longer than the IP header are dropped silently. Those with 1 to 7
                // ICMP bytes raise an error event instead.
                if (headerLen < 8)
                {
                    MailException error = new MailException(MessageTooShortCode, "Message too short.");
                    await RaiseErrorAsync(error.GetErrorCode(), error.GetErrorMessage(), cancellationToken);
                    return;
                }

                // Bytes 22 and 23 hold the ICMP checksum. They are zeroed before the checksum is
                // recomputed over the ICMP part from offset 20.
                ushort userChecksum = BitConverter.ToUInt16(dataBuf, 22);
                Array.Copy(BitConverter.GetBytes((ushort)0), 0, dataBuf, 22, 2);

                ushort calcChecksum = ComputeChecksum(dataBuf, 20, headerLen, null);

                byte ntype = dataBuf[20];
                byte ncode = dataBuf[21];
                // Skips type, code and checksum. With 40 ICMP bytes, icmpData holds the 36 bytes
                // from offset 24.
                int dataStart = 4;
                byte[] icmpData = new byte[headerLen - dataStart];
                Array.Copy(dataBuf, 20 + dataStart, icmpData, 0, icmpData.Length);

                await DispatchReplyAsync(ntype, ncode, icmpData, userChecksum == calcChecksum, datagramAddress, 0L, cancellationToken);
            }
        }

        /// <summary>
        /// The event is raised only when a sink exists and _1TB is null. ChecksumOK is passed as 1
        /// or 0, and Delay is not forwarded.
        /// </summary>
        public virtual async Task DispatchReplyAsync(int MessageType, int MessageResult, byte[] MessageData, bool ChecksumOK, string SourceAddress, long Delay, CancellationToken cancellationToken)
        {
            if (eventSink != null && _1TB == null)
                await eventSink.FireDataIn(MessageType, MessageResult, MessageData, ChecksumOK ? 1 : 0, SourceAddress, cancellationToken);
        }

        public override async Task RaiseErrorAsync(int errorCode, string description, CancellationToken cancellationToken)
        {
            if (eventSink != null)
                await eventSink.FireError(errorCode, description, cancellationToken);
        }

        #endregion

        #region Protected Completion Methods

        /// <summary>
        /// Native-mode send. It builds the request state, runs RunEcho inline or on a thread, then
        /// reads each reply from the native buffer and dispatches it. state.Handle is freed on
        /// every exit after allocation: on failure, on a timeout status, and after the loop.
        /// </summary>
        private async Task SendEchoRequestAsync(byte[] dataBuf, int offset, int length)
        {
            if (remoteAddress == null)
            {
                if (delayHostResolution)
                {
                    await SetRemoteHostAsync(GetRemoteHostName());
                }

                if (remoteAddress == null)
                    throw new MailException(102, "The RemoteHost address is invalid.");
            }

            if (icmpHandle == IntPtr.Zero)
                throw new MailException(109, "Control must be Active for this operation.");
            // The limit here is the payload size. The raw path in SendPayloadAsync checks against
            // the packet size instead.
            if (length > GetMaxPayloadSize())
                throw new MailException(MessageTooLongCode, "Message can't be longer than MaxMessageSize.");

            OperationState state = new OperationState();

            state.Payload = StringUtil._z0j(dataBuf, offset, length);
            state.Status = default(NativeMethods.IpOptionInformation);
            // A TTL of 0 from GetTimeToLive is replaced by 255, as SetTimeToLive also does.
            state.Status.Ttl = (byte)(this.GetTimeToLive() > 0 ? this.GetTimeToLive() : 255);
            state.Status.Tos = icmpType;
            state.Status.Flags = 0;
            state.Status.OptionsSize = 0;
            state.Status.OptionsData = IntPtr.Zero;

            // With a relative timeout, activity is recorded before sending, so the wait is timed
            // from this send.
            if (!AbsoluteTimeout)
            {
                this.RecordActivity();
            }

            // The reply buffer is sized to GetMaxPayloadSize(). That size is kept in
            // state.ErrorCode and passed to the native call as the buffer length.
            state.ErrorCode = this.GetMaxPayloadSize();
            state.Handle = NativeMethods.AllocLocalMemory(state.ErrorCode);
            state.IsComplete = false;
            if (useThreads)
            {
                new Thread(new ThreadStart(() =>
                {
                    Thread.CurrentThread.IsBackground = true;
                    RunEcho(state);
                })).Start();
                // Polls StartAsync until RunEcho marks the state complete in its finally block,
                // which runs even when the native call throws.
                while (!state.IsComplete)
                    await StartAsync();
                this._Fce();
            }
            else
            {
                RunEcho(state);
            }

            if (state.LastException != null)
            {
                NativeMethods.FreeLocalMemory(ref state.Handle);
                throw state.LastException;
            }

            // Replies are stored back to back in the buffer, so the pointer moves forward by each
            // reply's size.
            long replyPointer = (long)state.Handle;
            long replySize = NativeMethods.GetIcmpEchoReplySize();

            for (int i = 0; i < state.RetryCount; i++)
            {
                int status;
                IntPtr replyData;
                int replyDataSize;
                IPAddress sourceAddress;
                if (useIPv6)
                {
                    // typedef struct icmpv6_echo_reply {
                    //    IPV6_ADDRESS Address;
                    //    IP_STATUS Status;
                    //    unsigned int RoundTripTime;
                    //} ICMPV6_ECHO_REPLY,*PICMPV6_ECHO_REPLY;
                    NativeMethods.Icmp6EchoReply reply6 = NativeMethods.ReadIcmp6EchoReply((IntPtr)replyPointer);

                    status = (int)reply6.Status;
                    // Each IPv6 reply's data is read 36 bytes past its start. Its length is taken
                    // as the caller's buffer length, so the next reply is 36 + dataBuf.Length
                    // bytes further on.
                    replyData = new IntPtr(replyPointer + 36);
                    replyDataSize = dataBuf.Length;
                    replySize = 36 + replyDataSize;

                    sourceAddress = new IPAddress(reply6.Address._8Cg);
                }
                else
                {
                    NativeMethods.IcmpEchoReply reply = NativeMethods.ReadIcmpEchoReply((IntPtr)replyPointer);

                    status = reply.Status;
                    replyData = reply.Data;
                    replyDataSize = reply.DataSize;
                    // IPv4 replies have a fixed size, and the data is reached through the reply's
                    // own Data pointer and DataSize.
                    replySize = NativeMethods.GetIcmpEchoReplySize();

                    sourceAddress = new IPAddress((long)(uint)reply.Address);
                }

                // Unreachable statuses become type 3 and TTL-expired statuses become type 11. Any
                // other status, including success, is reported as type 0.
                int messageType = 0;

                switch (status)
                {
                    case IpDestNetUnreachable:
                    case IpDestHostUnreachable:
                    case IpDestProtocolUnreachable:
                    case IpDestPortUnreachable:
                        messageType = 3;
                        break;
                    // A timed-out reply ends processing at once. Any later replies are skipped and
                    // nothing is dispatched for this one.
                    case IpRequestTimedOut:
                        NativeMethods.FreeLocalMemory(ref state.Handle);
                        return;
                    case IpTtlExpiredTransit:
                    case IpTtlExpiredReassembly:
                        messageType = 11;
                        break;
                }

                byte[] replyBytes = NativeMethods.PtrToByteArray(replyData, replyDataSize);

                OnTimeoutUpdated(replyBytes.Length);

                // Native replies are always reported with ChecksumOK false, since no checksum is
                // checked here, and with the elapsed milliseconds from RunEcho as the delay.
                await DispatchReplyAsync(messageType, 0, replyBytes, false, sourceAddress.ToString(), state.Timestamp, _NRH());

                replyPointer = replyPointer + replySize;
            }

            NativeMethods.FreeLocalMemory(ref state.Handle);
        }

        /// <summary>
        /// Validates the data and then takes the native or the raw path. On the raw path it builds
        /// an ICMP packet with a 4-byte header (type, code, checksum) followed by the data.
        /// </summary>
        internal async Task SendPayloadAsync(byte[] dataBuf, int offset, int length)
        {
            if (dataBuf == null || length == 0)
                return;

            if (GetUseIcmpDll() || GetUseIphlpDll())
            {
                if (useIPv6 && !GetUseIphlpDll())
                    throw new MailException(702, "IPv6 is not supported when the UseICMPDLL configuration is set to true. Please set UseIPHLPDLL instead.");
                await SendEchoRequestAsync(dataBuf, offset, length);
                return;
            }

            if (!IsActive())
                throw new MailException(109, "Control must be Active for this operation.");
            // The limit here is GetMaxPacketSize, which includes the 20-byte allowance, while the
            // native path checks the smaller payload size.
            if (length > GetMaxPacketSize())
                throw new MailException(MessageTooLongCode, "Message can't be longer than MaxMessageSize.");

            byte[] pseudoHeaderData = null;
            // For example, 5 bytes of data give a 9-byte packet, padded to 10 when PadPayload is
            // set.
            int packetLength = length + 4;
            if (PadPayload && packetLength % 2 == 1)
                packetLength++;
            byte[] packet = new byte[packetLength];

            if (useIPv6)
            {
                // IPv6 needs a pseudo-header with this host as source and the remote as
                // destination, which is the reverse of the receive side.
                pseudoHeaderData = new byte[40];
                byte[] addrBytes;
                if (socket.LocalEndPoint != null)
                    addrBytes = ((IPEndPoint)socket.LocalEndPoint).Address.GetAddressBytes();
                else
                    addrBytes = localAddress.GetAddressBytes();
                Array.Copy(addrBytes, 0, pseudoHeaderData, 0, addrBytes.Length);

                addrBytes = remoteAddress.GetAddressBytes();
                Array.Copy(addrBytes, 0, pseudoHeaderData, 16, addrBytes.Length);

                StringUtil._Nni(packet.Length, pseudoHeaderData, 32);
                StringUtil._Nni(58, pseudoHeaderData, 36);
            }

            packet[0] = icmpType;
            packet[1] = icmpCode;
            // The checksum field is zeroed before the checksum is computed over the whole packet,
            // then the result is written back into bytes 2 and 3.
            Array.Copy(BitConverter.GetBytes((ushort)0), 0, packet, 2, 2);
            Array.Copy(dataBuf, offset, packet, 4, length);
            Array.Copy(BitConverter.GetBytes(ComputeChecksum(packet, 0, packet.Length, pseudoHeaderData)), 0, packet, 2, 2);

            // With reuseAddress off, the packet goes directly to the base socket. With it on,
            // PacketFragmenter builds IP-level packets carrying the DSCP value, don't-fragment
            // flag, TTL and protocol, and each one is sent in turn until it returns null.
            if (!reuseAddress)
            {
                await base.SendCoreAsync(packet, 0, packet.Length);
            }
            else
            {
                byte[] localBytes = (socket.LocalEndPoint as IPEndPoint).Address.GetAddressBytes();
                byte[] remoteBytes = (socket.RemoteEndPoint as IPEndPoint).Address.GetAddressBytes();
                PacketFragmenter fragmenter = new PacketFragmenter(packet, qosDscpValue, dontFragment, GetTimeToLive(), (byte)GetProtocolType(), localBytes, remoteBytes);
                byte[] fragment;
                while ((fragment = fragmenter.NextPacket()) != null)
                {
                    await base.SendCoreAsync(fragment, 0, fragment.Length);
                }
            }
        }

        #endregion
    }
} // close namespace
