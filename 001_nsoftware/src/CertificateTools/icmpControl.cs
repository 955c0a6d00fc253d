/*
 * Sends and receives ICMP and ICMPv6 messages, either through a raw socket supplied by the
 * DataChannelBase base class or, on Windows, through native ICMP echo handles obtained from
 * NetworkNative when UseICMPDLL or UseIPHLPDLL is enabled. On the raw-socket path, SendRaw builds
 * the ICMP header, fills in the checksum (with an IPv6 pseudo-header when needed) and sends the
 * packet whole or split by RawPacketBuilder. ProcessReceived then checks incoming checksums and
 * passes type, code and payload to RaiseDataIn. On the native path, SendViaIcmpDll runs
 * SendIcmpRequest on a background thread or inline, walks the reply structures and raises one
 * DataIn per reply. Options are read and written as named properties through GetOption, and events
 * reach the IMessageReceiver passed to the constructor.
 */
using System;
using System.Diagnostics;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace CertificateTools
{
    /// <summary>
    /// Adds nothing of its own: both constructor arguments go straight to RawIcmpSocket, so it
    /// behaves exactly like its base.
    /// </summary>
    internal class LegacyRawSocket : RawIcmpSocket
    {
        /// <summary>
        /// The first argument is the event receiver and the second is handed on to DataChannelBase,
        /// as in the base constructor.
        /// </summary>
        public LegacyRawSocket(object e, object o) :
            base(e, o)
        { }
    }

    /// <summary>
    /// Raw ICMP/ICMPv6 channel. The mode flags (useIcmpDll, useIphlpDll), the native handle and
    /// replyReceived decide which send path runs and how long SendBytes waits. Sends, option
    /// changes and native calls all serialize on syncRoot.
    /// </summary>
    internal class RawIcmpSocket : DataChannelBase
    {
        // This class is used for implementing the ICMP protocol.
        #region Constants

        public const int MessageTooLongCode = 118; 
        /// <summary>
        /// Raised through RaiseError when an IPv4 datagram carries fewer than 8 bytes after its
        /// 20-byte IP header.
        /// </summary>
        public const int MessageTooShortCode = 119; 
        /// <summary>
        /// The status values below start at this base. SendViaIcmpDll compares them with the Status
        /// field of each native echo reply.
        /// </summary>
        private const int IpStatusBase = 11000;
        /// <summary>
        /// Also used as the error code when the native ICMP handle cannot be created in OpenSocket.
        /// </summary>
        private const int IpSuccess = 0;
        private const int IpBufferTooSmall = 11001; 
        private const int IpDestNetUnreachable = 11002; // Indicates the packet could not be delivered.
        /// <summary>
        /// This and the next two unreachable statuses are all reported to DataIn as ICMP type 3.
        /// </summary>
        private const int IpDestHostUnreachable = 11003; 
        private const int IpDestProtocolUnreachable = 11004; 
        private const int IpDestPortUnreachable = 11005; 
        private const int IpNoResources = 11006; 
        private const int IpBadOption = 11007; 
        private const int IpHardwareError = 11008; 
        private const int IpPacketTooBig = 11009; 
        private const int IpRequestTimedOut = 11010; // Timed out.
        private const int IpBadRequest = 11011; 
        private const int IpBadRoute = 11012; 
        /// <summary>
        /// Both TTL-expired statuses are reported as ICMP type 11.
        /// </summary>
        private const int IpTtlExpiredTransit = 11013; 
        private const int IpTtlExpiredReassembly = 11014; 
        private const int IpParameterProblem = 11015; 
        private const int IpSourceQuench = 11016; 
        private const int IpOptionTooBig = 11017; 
        private const int IpBadDestination = 11018; 
        #endregion

        #region Fields
        /// <summary>
        /// Written into byte 0 of each raw packet; in native mode it is passed as the Tos option
        /// instead.
        /// </summary>
        private byte icmpType;                     // ICMP Type
        private byte icmpCode;                     // ICMP Code
        /// <summary>
        /// The two native-mode flags are independent. OpenSocket and SendRaw check useIphlpDll
        /// first, so it takes precedence when both are set.
        /// </summary>
        private bool useIcmpDll = false;           // UseIcmpDLL
        private bool useIphlpDll = false;          // UseIphlpDLL

        /// <summary>
        /// Set to false by SendBytes before sending and set to true by ProcessReceived; the retry
        /// wait loop in SendBytes ends when it flips.
        /// </summary>
        private bool replyReceived = false;        // true if a reply is received

        private int multicastTtl;                  // Multicast TTL
        /// <summary>
        /// Native handle from NetworkNative, created lazily by OpenSocket and reused while it is
        /// non-zero.
        /// </summary>
        IntPtr icmpHandle = IntPtr.Zero;           // Icmp Handle

        /// <summary>
        /// Null when the constructor's first argument is not an IMessageReceiver; RaiseDataIn and
        /// RaiseError then do nothing.
        /// </summary>
        private IMessageReceiver  receiver;
        private bool useThreads = true;            // UseThreads
        /// <summary>
        /// -1 means no ReceiveAll mode; SetReceiveAllMode only issues the socket control call for
        /// values 0 to 3.
        /// </summary>
        private int receiveAllMode = -1;           // ReceiveAllMode
        /// <summary>
        /// When true, a send whose header plus payload has an odd length gets one zero byte added,
        /// so the checksum covers whole 16-bit words.
        /// </summary>
        protected bool padToEven = true;    // is alignment padding required in SendRaw
        #endregion

        #region Constructors
        /// <summary>
        /// Any object that is not an IMessageReceiver is accepted silently, leaving receiver null.
        /// </summary>
        public RawIcmpSocket(Object e, Object o)
            : base(o)
        {
            if (e is IMessageReceiver) receiver = (IMessageReceiver)e;
        }
        #endregion

        #region Methods
        /// <summary>
        /// Restores every field to its declared default, with timeout 0 so that SendBytes does not
        /// enter its wait loop. The native handle value is only cleared, not passed to
        /// NetworkNative.
        /// </summary>
        public override void Reset()
        {
            SetTimeout(0);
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

        protected bool IsUsingIcmpDll() { return useIcmpDll;      }
        /// <summary>
        /// Turning the mode on forces the timeout to 60; turning it off leaves the current timeout
        /// unchanged.
        /// </summary>
        protected void SetUseIcmpDll(bool e)
        {
            useIcmpDll = e;
            if (useIcmpDll) SetTimeout(60);
        }

        protected bool IsUsingIphlpDll() { return useIphlpDll;      }
        protected void SetUseIphlpDll(bool e)
        {
            useIphlpDll = e;
            if (useIphlpDll) SetTimeout(60);
        }

        internal int GetReceiveAllMode()       { return receiveAllMode;      }
        /// <summary>
        /// Stores the value even when no socket exists yet, so ApplyOptions can apply it once the
        /// socket is open. A value outside 0 to 3, such as the default -1, is stored without
        /// touching the socket.
        /// </summary>
        internal void SetReceiveAllMode(int e)
        {
            // Windows only
            try
            {
                if (socket != null && e >= 0 && e <= 3)
                {
                    // The four-byte input buffer carries the mode in its first byte with the rest
                    // zero, i.e. mode 1 becomes {1,0,0,0}.
                    socket.IOControl(
                        IOControlCode.ReceiveAll,
                        new byte[] { (byte)e, 0, 0, 0 },
                        ByteConstants.EmptyBytes);
                }
                receiveAllMode = e;
            }
            catch (Exception ex)
            {
                // Any failure, including an unsupported platform, comes back as NativeException
                // 202 and leaves receiveAllMode unchanged.
                String s = "Could not set ReceiveAll: " + NativeException.Describe(ex);
                throw new NativeException(202, s);
            }
        }

        /// <summary>
        /// Converts the stored timeout into the millisecond value passed to the native echo calls,
        /// by multiplying by TimeoutScale.
        /// </summary>
        protected virtual int GetTimeoutMs() { return GetTimeout() * TimeoutScale;           }

        /// <summary>
        /// Handles both reads and writes of a named property. A read returns the value as a string;
        /// a write applies it and returns an empty string; unknown names are passed to the base
        /// class.
        /// </summary>
        protected internal override String GetOption(PropertyRequest e)
        {
            // CHECK FILTERED PROPERTIES
            if (e.Is("UseICMPDLL"))
            {
                // On non-Windows systems only enabling is refused, so setting false still succeeds
                // and clears the flag.
                if (e.IsGet())
                    return IsUsingIcmpDll().ToString();
                else
                {
                    // Check if OS does not support UseICMPDLL.
                    if (!ByteConstants.IsWindows() && e.GetBool())
                        throw new NativeException(NotSupportedErrorCode, "UseICMPDLL is not supported on this operating system.");
                    SetUseIcmpDll(e.GetBool());
                }
            }
            else if (e.Is("UseIPHLPDLL"))
            {
                if (e.IsGet())
                    return IsUsingIphlpDll().ToString();
                else
                {
                    // Check if OS does not support UseIPHLPDLL.
                    if (!ByteConstants.IsWindows() && e.GetBool())
                        throw new NativeException(NotSupportedErrorCode, "UseIPHLPDLL is not supported on this operating system.");
                    SetUseIphlpDll(e.GetBool());
                }
            }
            else if (e.Is("IcmpDllTimeout") ||
                     e.Is("IphlpDllTimeout"))
            {
                // Both property names share the one timeout used by the retry wait and by the
                // native calls.
                if (e.IsGet())
                    return GetTimeout().ToString();
                else
                {
                    // Check if OS does not support IcmpDllTimeout.
                    if (!ByteConstants.IsWindows())
                        throw new NativeException(NotSupportedErrorCode, e.GetName() +
                            " is not supported on this operating system.");
                    // Setting this timeout also affects the raw-socket path, since SendBytes waits
                    // for a reply whenever GetTimeout() is above 0.
                    SetTimeout(e.GetInt());
                }
            }
            else if (e.Is("MaxMessageSize"))
            {
                if (e.IsGet())
                    return GetMaxMessageSize().ToString();
                else
                    SetMaxMessageSize(e.GetInt());
            }
            else if (e.Is("MulticastTTL"))
            {
                if (e.IsGet())
                    return GetMulticastTtl().ToString();
                else
                    SetMulticastTtl(e.GetInt());
            }
            else if (e.Is("UseThreads"))
            {
                if (e.IsGet())
                    return useThreads.ToString();
                else
                    useThreads = e.GetBool();
            }
            else if (e.Is("ReceiveAllMode"))
            {
                if (e.IsGet())
                    return GetReceiveAllMode().ToString();
                else
                {
                    // Check if OS does not support ReceiveAllMode.
                    if (!ByteConstants.IsWindows())
                        throw new NativeException(NotSupportedErrorCode, "ReceiveAllMode is not supported on this operating system.");
                    SetReceiveAllMode(e.GetInt());
                }
            }
            else if (e.Is("UseConnection"))
            {
                if (!e.IsGet())
                    SetUseConnection(e.GetBool());
                else
                    return GetUseConnection().ToString();
            }
            else
                return base.GetOption(e);

            return "";
        }

        /// <summary>
        /// Computes the Internet one's-complement checksum over s bytes of e from offset o, with by
        /// (if not null) summed first as a pseudo-header. Each pair of bytes is read as one 16-bit
        /// value; an odd final byte is paired with a zero. For s = 5 and a 40-byte pseudo-header:
        /// 23 words, 20 from the header, 2 full data words, and the fifth byte as the last.
        /// </summary>
        private ushort ComputeChecksum(byte[] e, int o, int s, byte[] by)
        {
            // Words needed for the data alone, rounding an odd byte count up.
            int sum = s / 2 + s % 2;
            UInt16[] sumData = new UInt16[sum];

            int i = 0;
            int j;
            int pseudoMembers = 0;

            // With a pseudo-header the array is reallocated larger and the header words fill its
            // first slots, so i does not start at zero in the data loop below.
            if (by != null)
            {
                pseudoMembers = by.Length;
                sum = sum + by.Length / 2;
                sumData = new UInt16[sum];

                int z = 0;
                for (i = 0; i < pseudoMembers / 2; i++)
                {
                    sumData[i] = BitConverter.ToUInt16(by, z);
                    z = z + sizeof(UInt16);
                }
            }

            int q = 0;
            // Continues from where the pseudo-header stopped, so data words follow the header
            // words in one array.
            for (; i < pseudoMembers / 2 + s / 2; i++)
            {
                sumData[i] = BitConverter.ToUInt16(e, q + o);
                q = q + sizeof(UInt16);
            }

            // q only falls short of s when s is odd. Pairing the leftover byte with zero in a
            // two-byte array keeps the same byte position as a full word read by BitConverter.
            if (q < s)
                sumData[i] = BitConverter.ToUInt16(new byte[] { e[q + o], 0 }, 0);

            long chkSum = 0;
            for (j = 0; j < (sumData.Length); j++)
                chkSum += Convert.ToInt32(sumData[j]);

            // Do a little shuffling
            chkSum = (chkSum >> 16) + (chkSum & 0xffff);
            chkSum = chkSum + (chkSum >> 16);

            // Take the one's complement of sum
            return (UInt16)(~chkSum);
        }

        /// <summary>
        /// Values above 255 are truncated by the byte cast.
        /// </summary>
        internal void SetIcmpType(int e)  { icmpType = (byte)e;     }
        internal int GetIcmpType()        { return icmpType;        }
        internal void SetIcmpCode(int e)  { icmpCode = (byte)e;     }
        internal int GetIcmpCode()        { return icmpCode;        }

        protected override SocketType GetSocketType()
        {
            return SocketType.Raw;
        }

        protected override ProtocolType GetProtocolType()
        {
            return isIPv6 ? ProtocolType.IcmpV6 : ProtocolType.Icmp;
        }

        /// <summary>
        /// Builds the endpoint only once. The host is re-resolved only when remoteHostChanged is
        /// set, and a failed resolution is error 102.
        /// </summary>
        protected override void ResolveRemoteEndPoint()
        {
            if (remoteEndPoint == null)
            {
                if (remoteHostChanged) ResolveRemoteAddress(GetRemoteHost());
                if (remoteIP == null)
                    throw new NativeException(102, "The RemoteHost address is invalid.");
                remoteEndPoint = new IPEndPoint(remoteIP, GetRemotePort());
            }
        }

        /// <summary>
        /// In native mode no socket is opened; a native handle is created instead (IPHLP for v4 or
        /// v6, the older ICMP handle for v4 only), and an existing handle is reused.
        /// </summary>
        protected override void OpenSocket()
        {
            if (IsUsingIcmpDll() || IsUsingIphlpDll())
            {
                if (icmpHandle == IntPtr.Zero)
                {
                    if (IsUsingIphlpDll())
                        icmpHandle = isIPv6 ? (NetworkNative.CreateIphlpV6Handle()) : (NetworkNative.CreateIphlpV4Handle());
                    else
                        icmpHandle = NetworkNative.CreateIcmpV4Handle();
                }

                // An icmp handle is critical for using Iphlpapi.dll/icmp.dll
                if (icmpHandle == IntPtr.Zero)
                {
                    String e = "Can't create ICMP handle: " + NetworkNative.GetLastErrorText();
                    throw new NativeException(IpSuccess, e);
                }
            }
            else
            {
                // Raw-packet splitting is turned on only if a raw packet size or flags were
                // configured, and must be decided before the base class opens the socket.
                useRawPackets = rawPacketSize > 0 || rawPacketFlags > 0; // otherwise user lost cmd
                base.OpenSocket();
            }
        }

        /// <summary>
        /// Sends the payload and, when a timeout is set on the raw-socket path, blocks under
        /// syncRoot until a reply is processed or the channel stops being active. A null array or
        /// zero length returns without sending.
        /// </summary>
        public override void SendBytes(byte[] e, int o, int s)
        {
            if (e == null || s == 0) return;

            lock (syncRoot)
            {
                // replyReceived set to false only so it can later be set to true to indicate it has
                // been reply delivered, indicating request has been successful
                replyReceived = false;

                // Native mode has its own timeout inside the native call, so only the raw-socket
                // path with a positive timeout waits here.
                bool OopesRetryPending = GetTimeout() > 0 &&
                                         !(IsUsingIcmpDll() || IsUsingIphlpDll());
                if (OopesRetryPending)
                {
                    // Set the interval before retry.
                    ResetRetryInterval();
                }

                SendRaw(e, o, s);

                // Wait in blocking mode for self-retry only.
                while (OopesRetryPending && (IsActive() && !replyReceived))
                {
                    // Keeps pumping events so incoming data can reach ProcessReceived, which sets
                    // replyReceived and ends the loop.
                    DoEvents();
                }
            }
        }

        /// <summary>
        /// Builds and sends one ICMP message from s payload bytes at offset o, or hands the payload
        /// to the native path when a DLL mode is on.
        /// </summary>
        internal void SendRaw(byte[] e, int o, int s)
        {
            if (e == null || s == 0) return;

            lock (syncRoot)
            {
                if (IsUsingIcmpDll() || IsUsingIphlpDll())
                {
                    // The older ICMP handle is IPv4 only, so IPv6 needs IPHLP mode.
                    if (isIPv6 && !IsUsingIphlpDll())
                    {
                        // Windows icmp.dll only support v4
                        throw new NativeException(NotSupportedErrorCode, "IPv6 is not supported when the UseICMPDLL configuration is set to true. Please set UseIPHLPDLL instead.");
                    }

                    SendViaIcmpDll(e, o, s);
                    return;
                }

                if (!IsActive())
                    throw new NativeException(109, "Control must be Active for this operation.");

                // On the raw path the payload is checked against the datagram size, not the
                // smaller MaxMessageSize.
                if (s > GetMaxDatagramSize())
                    throw new NativeException(MessageTooLongCode, "Message can't be longer than MaxMessageSize.");

                byte[] pseudoHeader = null; // pseudoheader used for ICMP V6 checksum

                // For example, a 5-byte payload gives 9 bytes, padded to 10 when padToEven is set;
                // the padding byte stays zero and is included in the checksum.
                int packetLength = s + 4; // Add 4 bytes for checkSum and ICMP header
                if (padToEven && packetLength % 2 == 1) packetLength++; // Make sure it is aligned to words

                byte[] data = new byte[packetLength];

                // The ICMPv6 checksum covers a 40-byte pseudo-header: source address at 0,
                // destination at 16, packet length at 32 and next-header value 58 at 36.
                if (isIPv6)
                {
                    pseudoHeader = new byte[40];

                    // Set source address (this is padded to 16 bytes)
                    byte[] addrBytes = null;
                    // Prefers the address the socket is actually bound to, falling back to the
                    // configured local address when the socket has no local endpoint.
                    if (socket.LocalEndPoint != null)
                        addrBytes = ((IPEndPoint)socket.LocalEndPoint).Address.GetAddressBytes();
                    else
                        addrBytes = localIP.GetAddressBytes();

                    Array.Copy(addrBytes, 0, pseudoHeader, 0, addrBytes.Length);

                    // Set destination address  (this is padded to 16 bytes)
                    addrBytes = remoteIP.GetAddressBytes();
                    Array.Copy(addrBytes, 0, pseudoHeader, 16, addrBytes.Length);

                    // Set packet size
                    StringUtil.WriteInt(data.Length, pseudoHeader, 32);

                    // Set next header (next header = 0, protocol = 58 (ICMPV6))
                    StringUtil.WriteInt(58, pseudoHeader, 36);
                }

                // Set Header
                data[0] = icmpType;  // ICMP Request
                data[1] = icmpCode;  // ICMP Code

                // Init checksum to 0
                Array.Copy(BitConverter.GetBytes((ushort)0), 0, data, 2, 2);

                // Copy data to be sent
                Array.Copy(e, o, data, 4, s);

                // Generate checksum
                Array.Copy(BitConverter.GetBytes(
                    ComputeChecksum(data, 0, data.Length, pseudoHeader)), 0, data, 2, 2);

                // Without raw packets the ICMP message goes through the socket as a single send.
                if (!useRawPackets)
                {
                    base.SendBytes(data, 0, data.Length);
                    return;
                }

                byte[] localAddress = ((IPEndPoint)socket.LocalEndPoint).Address.GetAddressBytes();
                byte[] remoteAddress = ((IPEndPoint)socket.RemoteEndPoint).Address.GetAddressBytes();

                //SlidingWindow
                RawPacketBuilder window = new RawPacketBuilder(data, rawPacketSize, rawPacketId, GetTimeToLive(), (byte)GetProtocolType(), localAddress, remoteAddress);

                while (true)
                {
                    //Get a packet
                    byte[] packet = window.NextPacket();
                    if (packet == null) break;

                    base.SendBytes(packet, 0, packet.Length);
                }
            }
        }

        /// <summary>
        /// Native send. It copies the payload into an IcmpRequestState, allocates an unmanaged
        /// reply buffer, runs SendIcmpRequest, raises DataIn for each reply, and frees the buffer
        /// on every exit path shown.
        /// </summary>
        private void SendViaIcmpDll(byte[] e, int o, int s)
        {
            if (remoteIP == null)
            {
                if (remoteHostChanged) ResolveRemoteAddress(GetRemoteHost());
                if (remoteIP == null)
                    throw new NativeException(102, "The RemoteHost address is invalid.");
            }

            if (icmpHandle == IntPtr.Zero)
                throw new NativeException(109, "Control must be Active for this operation.");

            // Unlike the raw path, this limit is MaxMessageSize, which is also the size of the
            // reply buffer allocated below.
            if (s > GetMaxMessageSize())
                throw new NativeException(MessageTooLongCode, "Message can't be longer than MaxMessageSize.");

            // this class will provide the call back mechanism (for thread usage)
            IcmpRequestState IcmpData = new IcmpRequestState();

            // copy the data...
            IcmpData.Payload = StringUtil.CopyBytes(e, o, s);

            // configure the options passed to the stack
            IcmpData.ReplyOptions = new NetworkNative.IpOptionInfo();
            // A TTL of 0 or less is sent as 255.
            IcmpData.ReplyOptions.Ttl = (byte)(GetTimeToLive() <= 0 ? 255 : GetTimeToLive());
            // The ICMP type field is placed into the Tos option of the native request.
            IcmpData.ReplyOptions.Tos = icmpType;  // ICMP Type
            IcmpData.ReplyOptions.Flags = 0;       // no flags
            IcmpData.ReplyOptions.OptionsSize = 0; // no options
            IcmpData.ReplyOptions.OptionsData = IntPtr.Zero;

            // The retry interval is only reset when none has been set yet.
            if (!retryIntervalSet) ResetRetryInterval(); // Set the interval before retry.

            // Construct our reply buffer
            IcmpData.ReplyBufferSize = GetMaxMessageSize(); // set MTU

            // Allocate buffer for Icmp Echo Reply
            IcmpData.ReplyBuffer = NetworkNative.AllocateLocalMemory(IcmpData.ReplyBufferSize);

            // check the value of useThreads...if true then we need to create a thread
            // for the call to the icmp.dll.
            IcmpData.IsComplete = false;

            // In threaded mode the native call runs on a background thread, while this thread
            // polls IsComplete and pumps events so the process keeps handling messages.
            if (useThreads)
            {
                lock (syncRoot)
                {
                    // As a background thread, it does not keep the process alive if it is still
                    // blocked in the native call.
                    new Thread(new ThreadStart(
                        delegate()
                        {
                            // Put thread in background mode.
                            Thread.CurrentThread.IsBackground = true;

                            SendIcmpRequest(IcmpData);
                        })).Start();

                    // wait around for a response.  do not use thread.join as that will require
                    // an additional read to completion.
                    while (!IcmpData.IsComplete)
                    {
                        // IsComplete is set in SendIcmpRequest's finally block, so the loop ends
                        // whether the call succeeded, failed or threw.
                        DoEvents();
                    }

                    // Take bytes sent stats
                    UpdateBytesSent();
                }
            }
            else // run blocking
            {
                SendIcmpRequest(IcmpData);
            }

            // check for errors
            if (IcmpData.Error != null)
            {
                // The buffer is freed before throwing, since the replies are not read on the error
                // path.
                NetworkNative.FreeLocalMemory(ref IcmpData.ReplyBuffer);
                throw IcmpData.Error;
            }

            // The buffer holds ReplyCount consecutive reply records. ptrInt64 steps through them,
            // and the step (addition) depends on the address family.
            Int64 ptrInt64 = (Int64)IcmpData.ReplyBuffer;
            Int64 addition = NetworkNative.GetIcmpEchoReplySize();

            for (int i = 0; i < IcmpData.ReplyCount; i++)
            {
                int Status;
                IntPtr dataEcho;
                int dataLen;
                System.Net.IPAddress rAddress;
                int type = 0;

                if (isIPv6)
                {
                    NetworkNative.Icmp6EchoReplyData replyStructIp6 = NetworkNative.ReadIcmp6EchoReply((System.IntPtr)ptrInt64);
                    Status = (int)replyStructIp6.Status;
                    // The reply payload follows the 36-byte IPv6 reply record, so each step is 36
                    // plus the payload length.
                    dataEcho = new IntPtr(ptrInt64 + 36);  // IcmpEchoReply structure + Padding.(36 bytes)
                    dataLen = s; // should always equal.
                    addition = 36 + dataLen;
                    rAddress = new IPAddress(replyStructIp6.Address.Address);
                }
                else
                {
                    NetworkNative.IcmpEchoReplyData replyStruct = NetworkNative.ReadIcmpEchoReply((System.IntPtr)ptrInt64);
                    Status = replyStruct.Status;
                    dataEcho = replyStruct.Data;
                    dataLen = replyStruct.DataSize;
                    addition = NetworkNative.GetIcmpEchoReplySize();
                    // Going through uint avoids sign extension, so an address with the high bit
                    // set still becomes a non-negative long for the IPAddress constructor.
                    rAddress = new IPAddress((long)(uint)replyStruct.Address);
                }

                // Maps native status to an ICMP type for DataIn. Unreachable statuses give 3,
                // TTL-expired gives 11, and any other status keeps type 0.
                switch (Status)
                {
                    // icmp packet can't reach this destination
                    case IpDestNetUnreachable:
                    case IpDestHostUnreachable:
                    case IpDestProtocolUnreachable:
                    case IpDestPortUnreachable:
                        type = 3; // destination unreachable
                        break;

                    // timeout while message transit
                    case IpTtlExpiredTransit:
                    case IpTtlExpiredReassembly:
                        type = 11; // ttl expired
                        break;

                    // the request timed out
                    case IpRequestTimedOut:
                        // A timed-out reply ends processing at once: the buffer is freed and no
                        // DataIn is raised for this or any later record.
                        NetworkNative.FreeLocalMemory(ref IcmpData.ReplyBuffer);
                        return;
                }

                // copy the data from the buffer back to our class
                Byte[] replyData = NetworkNative.PtrToBytes(dataEcho, dataLen);

                // Set up datagram information
                SetDatagramLength(replyData.Length);

                // let the receive event know what's up
                RaiseDataIn(type,
                     0,       //Code..not available
                     replyData,
                     false, //Checksum..not available
                     rAddress.ToString(),
                     IcmpData.RoundTripMs);

                ptrInt64 += addition;
            }

            NetworkNative.FreeLocalMemory(ref IcmpData.ReplyBuffer);
        }

        /// <summary>
        /// Runs the native echo call for one IcmpRequestState and stores its reply count,
        /// round-trip time and error back into that state. It is used either as the worker thread's
        /// body or directly.
        /// </summary>
        private void SendIcmpRequest(Object e)
        {
            IcmpRequestState oData = ((IcmpRequestState)e);
            if (oData == null)
                return;

            // Clearing these first lets the state object be reused and ensures a stale result is
            // not read.
            oData.IsComplete = false;
            oData.ReplyCount = 0;
            oData.Error = null;

            // Clears the last native error, so the timeout check in the finally block only sees an
            // error from this call.
            NetworkNative.ClearLastError();
            Stopwatch timing = new Stopwatch();
            timing.Start();
            try
            {
                lock (syncRoot)
                {
                    if (IsUsingIphlpDll())
                    {
                        if (isIPv6)
                        {
                            // Set source and destination addresses
                            NetworkNative.SockAddrIn6 srcStruct = (localIP.AddressFamily == AddressFamily.InterNetworkV6 ? new NetworkNative.SockAddrIn6(0, 0u, localIP.GetAddressBytes(), 0u) : new NetworkNative.SockAddrIn6(0, 0u, new byte[16], 0u));
                            NetworkNative.SockAddrIn6 dstStruct = new NetworkNative.SockAddrIn6(0, 0u, remoteIP.GetAddressBytes(), 0u);

                            oData.ReplyCount = NetworkNative.SendIcmpEchoV6(icmpHandle, IntPtr.Zero, IntPtr.Zero, IntPtr.Zero, ref srcStruct, ref dstStruct, oData.Payload, (short)oData.Payload.Length,
                                            ref oData.ReplyOptions, oData.ReplyBuffer, oData.ReplyBufferSize, GetTimeoutMs());
                        }
                        else
                        {
                            oData.ReplyCount = NetworkNative.SendIcmpEchoV4(icmpHandle, (int)remoteIP.Address,
                                oData.Payload, (short)oData.Payload.Length, ref oData.ReplyOptions,
                                oData.ReplyBuffer, oData.ReplyBufferSize, GetTimeoutMs());
                        }
                    }
                    else
                    {
                        oData.ReplyCount = NetworkNative.SendIcmpEchoLegacy(icmpHandle, (int)remoteIP.Address,
                            oData.Payload, (short)oData.Payload.Length, ref oData.ReplyOptions,
                            oData.ReplyBuffer, oData.ReplyBufferSize, GetTimeoutMs());
                    }

                    // The elapsed time is only stored on success; after an exception RoundTripMs
                    // keeps its old value.
                    timing.Stop();
                    oData.RoundTripMs = timing.ElapsedMilliseconds;
                }
            }
            catch (Exception ex)
            {
                oData.Error = ex;
            }
            finally
            {
                timing.Stop();
                // Signals the polling loop in SendViaIcmpDll.
                oData.IsComplete = true;
                // A reply count of zero means failure or timeout, and replaces any exception
                // stored above with error 201 for a timeout or a socket error carrying the native
                // error text.
                if (oData.ReplyCount == 0)
                {
                    // There was an error calling the function, or the operation timed out
                    if (NetworkNative.GetLastErrorCode() == IpRequestTimedOut)
                        oData.Error = new NativeException(201, "Timeout.");
                    else
                        oData.Error = new NativeException(SocketErrorCode, NetworkNative.GetLastErrorText());
                }
            }
        }

        /// <summary>
        /// Message size excludes a 20-byte IP header. Values are capped at 65516 so the datagram
        /// size is at most 65536; setting 1000 stores 1020, which GetMaxMessageSize turns back into
        /// 1000.
        /// </summary>
        internal void SetMaxMessageSize(int e)
        {
            if (e > 65516) e = 65516;

            SetMaxDatagramSize(e + 20);
        }

        internal int GetMaxMessageSize()
        {
            return GetMaxDatagramSize() - 20;
        }

        /// <summary>
        /// Refreshes the cached value from the socket when one exists and keeps the cached value if
        /// that read fails.
        /// </summary>
        internal override int GetTimeToLive()
        {
            if (socket != null)
            {
                try
                {
                    timeToLive = (int)socket.GetSocketOption(
                               isIPv6 ? SocketOptionLevel.IPv6 : SocketOptionLevel.IP,
                               SocketOptionName.IpTimeToLive);
                }
                catch
                { }
            }
            return timeToLive;
        }

        internal override void SetTimeToLive(int e)
        {
            // Zero or negative values become 255, so the socket is always set when one exists.
            timeToLive = (e > 0) ? e : 255;
            if (socket != null && timeToLive != 0)
            {
                try
                {
                    socket.SetSocketOption(
                        isIPv6 ? SocketOptionLevel.IPv6 : SocketOptionLevel.IP,
                        SocketOptionName.IpTimeToLive, timeToLive);
                }
                catch (Exception ex)
                {
                    throw new NativeException(SocketErrorCode, "Could not set TimeToLive [" + ex.ToString() + "].");
                }
            }
        }

        /// <summary>
        /// Same pattern as GetTimeToLive: the socket value wins when it can be read.
        /// </summary>
        private int GetMulticastTtl()
        {
            if (socket != null)
            {
                try
                {
                    multicastTtl = (int)socket.GetSocketOption(
                               isIPv6 ? SocketOptionLevel.IPv6 : SocketOptionLevel.IP,
                               SocketOptionName.MulticastTimeToLive);
                }
                catch
                { }
            }

            return multicastTtl;
        }

        private void SetMulticastTtl(int e)
        {
            // A value of 0 or less is stored as 1, but the socket option is given the original
            // argument and is skipped when that argument is 0.
            multicastTtl = (e > 0) ? e : 1;
            if (socket != null && e != 0)
            {
                try
                {
                    socket.SetSocketOption(
                        isIPv6 ? SocketOptionLevel.IPv6 : SocketOptionLevel.IP,
                        SocketOptionName.MulticastTimeToLive, e);
                }
                catch (Exception ex)
                {
                    throw new NativeException(SocketErrorCode, "Could not set Multicast TimeToLive [" + ex.ToString() + "].");
                }
            }
        }

        /// <summary>
        /// Reapplies the ReceiveAll mode and multicast TTL to the socket before the base class
        /// options. If either throws, the multicast TTL cache is refreshed from the socket and the
        /// error is not passed on.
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

        /// <summary>
        /// Handles one received datagram from sender address o. It marks replyReceived, recomputes
        /// the checksum with the received checksum field zeroed, and raises DataIn with the payload
        /// after the 4-byte ICMP header.
        /// </summary>
        public override void ProcessReceived(byte[] e, string o, int s)
        {
            replyReceived = true;

            // For ICMPv6 the buffer is treated as starting at the ICMP header, so type and code
            // are the first two bytes.
            if (isIPv6)
            {
                int type = e[0];
                int code = e[1];
                int curPos = 4; // the offset to data

                byte[] data = new byte[e.Length - curPos];
                Array.Copy(e, curPos, data, 0, data.Length);

                // save the checksum, then zero it out
                ushort checkSum = BitConverter.ToUInt16(e, 2);
                // The checksum field in e is zeroed in place before the checksum is recomputed.
                Array.Copy(BitConverter.GetBytes((ushort)0), 0, e, 2, 2);

                // set up pseudoheader for the checksum suitable for this icmp datagram
                byte[] pseudoHeader = new byte[40];

                // Set source and destination address
                byte[] addrBytes = IPAddress.Parse(o).GetAddressBytes();
                Array.Copy(addrBytes, 0, pseudoHeader, 0, addrBytes.Length);

                if (socket.LocalEndPoint != null)
                    addrBytes = ((IPEndPoint)socket.LocalEndPoint).Address.GetAddressBytes();
                else
                    addrBytes = localIP.GetAddressBytes();

                Array.Copy(addrBytes, 0, pseudoHeader, 16, addrBytes.Length);

                // Length 
                StringUtil.WriteInt(e.Length, pseudoHeader, 32);

                // Next Header is the ICMPV6 protocol (58)
                StringUtil.WriteInt(58, pseudoHeader, 36);

                // Generate checksum
                UInt16 cs = ComputeChecksum(e, 0, e.Length, pseudoHeader);

                RaiseDataIn(type,
                     code,
                     data,
                     checkSum == cs,
                     o,
                     0);
            }
            else
            {
                // IPV4...
                int dataSize = e.Length - 20;
                // An empty or header-only datagram is dropped without an event.
                if (dataSize <= 0) return;

                // Fewer than 8 ICMP bytes is reported as error 119 rather than parsed.
                if (dataSize < 8)
                {
                    NativeException ex = new NativeException(MessageTooShortCode, "Message too short.");
                    RaiseError(ex.GetCode(), ex.GetText());
                    return;
                }

                UInt16 checkSum = BitConverter.ToUInt16(e, 20 + 2);
                // Init checksum to 0 because the computation is like this
                // checkSum = ~(sum of data - old checksum in the data)
                Array.Copy(BitConverter.GetBytes((UInt16)0), 0, e, 20 + 2, 2);

                // Sums only the ICMP part, from offset 20, with no pseudo-header, since the IPv4
                // ICMP checksum has none.
                UInt16 cs = ComputeChecksum(e, 20, dataSize, null);

                // read the type
                int type = e[20];

                // read the ICMP code
                int code = e[20 + 1];

                int curPos = 4;
                byte[] data = new byte[dataSize - curPos];
                Array.Copy(e, 20 + curPos, data, 0, data.Length);

                // extract the checksum value go with it the rest.
                RaiseDataIn(type,
                     code,
                     data,
                     checkSum == cs,
                     o,
                     0);
            }
        }

        /// <summary>
        /// Forwards to the receiver only when no dataInHandler is set, passing the checksum result
        /// as 1 or 0; the round-trip value dn is not forwarded.
        /// </summary>
        public virtual void RaiseDataIn(int e, int o, byte[] s, bool by, string ce, long dn)
        {
            if (receiver != null && dataInHandler == null)
                receiver.FireDataIn(e, o, s, by ? 1 : 0, ce);
        }

        /// <summary>
        /// Errors are dropped when there is no receiver.
        /// </summary>
        public override void RaiseError(int e, string o)
        {
            if (receiver != null) receiver.FireError(e, o);
        }
        #endregion
    }

    //Used to handle asynchronous ICMP messages.
    internal class IcmpRequestState
    {
        /// <summary>
        /// Set true in SendIcmpRequest's finally block and polled by SendViaIcmpDll; together with
        /// the other fields it carries a request between the calling thread and the worker.
        /// </summary>
        public bool IsComplete;
        /// <summary>
        /// Return value of the native echo call; zero marks failure and SendViaIcmpDll reads this
        /// many reply records.
        /// </summary>
        public int ReplyCount;
        public byte[] Payload = new byte[0];
        /// <summary>
        /// Unmanaged memory allocated in SendViaIcmpDll and freed there with FreeLocalMemory.
        /// </summary>
        public IntPtr ReplyBuffer = IntPtr.Zero;
        /// <summary>
        /// Passed by ref to the native call as the request's TTL, Tos and flags.
        /// </summary>
        public NetworkNative.IpOptionInfo ReplyOptions;
        public int ReplyBufferSize;
        /// <summary>
        /// Set by SendIcmpRequest and thrown by SendViaIcmpDll after the buffer is freed.
        /// </summary>
        public Exception Error;
        public long RoundTripMs;

        public IcmpRequestState()
        { }
    }
}
