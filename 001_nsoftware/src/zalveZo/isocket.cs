/*
 * Sends ICMP messages and reports replies, and also answers Windows network-configuration and DNS
 * questions. IcmpSocketBase has two send paths. One builds an ICMP packet with a checksum on a raw
 * socket and parses the datagrams that come back. The other hands the payload to the Windows ICMP
 * echo API through a native handle, optionally on a worker thread, and walks the reply buffer.
 * Both paths deliver results through ProcessMessageReceived to the peer. NetInfoSocket caches
 * adapter and network parameters from native calls and runs host lookups on background threads,
 * tracked in a bounded request queue. Synchronous callers spin on DoEvents until a job's
 * completion flag is set.
 */
namespace zalveZo {
  using System;
  using System.Diagnostics;
  using System.Net;
  using System.Net.Sockets;
  using System.Text;
  using System.Threading;
  using nsoftware.Sys.Internal.Public;

  /// <summary>
  /// Sealed concrete form of IcmpSocketBase; all behaviour comes from the base class.
  /// </summary>
  internal sealed class IcmpSocket : IcmpSocketBase {

    public IcmpSocket(object peer, object owner) : base(peer, owner) { }
  }

  internal class IcmpSocketBase : UdpSocketBase {

    /// <summary>
    /// Windows IP_STATUS codes found in echo-reply Status fields and in the last error; they are
    /// mapped to ICMP types 3 and 11, or treated as a timeout.
    /// </summary>
    private const int IP_DEST_NET_UNREACHABLE = 11002;
    private const int IP_DEST_HOST_UNREACHABLE = 11003;
    private const int IP_DEST_PROT_UNREACHABLE = 11004;
    private const int IP_DEST_PORT_UNREACHABLE = 11005;
    private const int IP_REQ_TIMED_OUT = 11010;
    private const int IP_TTL_EXPIRED_TRANSIT = 11013;
    private const int IP_TTL_EXPIRED_REASSEM = 11014;

    /// <summary>
    /// Type and code bytes written into the first two bytes of every raw-socket packet that
    /// SendData builds.
    /// </summary>
    private byte fIcmpType = 0;
    private byte fIcmpCode = 0;
    /// <summary>
    /// When either this flag or fUseIphlpApi is set, sending bypasses the raw socket and uses the
    /// native echo handle in fIcmpHandle.
    /// </summary>
    private bool fUseIcmpDll = false;
    private bool fUseIphlpApi = false;
    /// <summary>
    /// Native echo handle, opened in PreConnect and closed in PreDisconnect; IntPtr.Zero means no
    /// handle is open.
    /// </summary>
    private IntPtr fIcmpHandle = IntPtr.Zero;
    /// <summary>
    /// Set by DatagramReceived and cleared by Send; Send polls it to wait for the first reply.
    /// </summary>
    private bool fReceived = false;
    private int fMulticastTimeToLive = 0;
    private bool fUseThreads = true;
    /// <summary>
    /// -1 means no ReceiveAll mode has been chosen; only values 0 to 3 are ever passed to the
    /// socket.
    /// </summary>
    private int fReceiveAllMode = -1;
    /// <summary>
    /// When true, SendData rounds odd packet lengths up by one zero byte before computing the
    /// checksum.
    /// </summary>
    protected bool fPadOddChecksum = true;
    private IcmpPeer fPeer = null;

    /// <summary>
    /// The peer is kept only if it is an IcmpPeer; otherwise fPeer stays null, and no DataIn or
    /// Error events are raised.
    /// </summary>
    public IcmpSocketBase(object peer, object owner) : base(owner) {

      if (peer is IcmpPeer) fPeer = (IcmpPeer)peer;
    }

    /// <summary>
    /// Returns every ICMP-specific setting to its constructor default and sets the timeout to 0,
    /// which also turns off the reply wait in Send. The handle field is only zeroed here, not
    /// closed.
    /// </summary>
    public override void Reset() {
      SetTimeout(0);
      fIcmpType = 0;
      fIcmpCode = 0;
      fUseIcmpDll = false;
      fUseIphlpApi = false;
      fIcmpHandle = IntPtr.Zero;
      fReceived = false;
      fMulticastTimeToLive = 0;
      fUseThreads = true;
      fReceiveAllMode = -1;
    }

    protected bool GetUseIcmpDll() {
      return fUseIcmpDll;
    }

    /// <summary>
    /// Enabling the native API path raises the timeout to 60, because that path always waits for a
    /// reply and uses the timeout as its echo wait.
    /// </summary>
    protected void SetUseIcmpDll(bool bUseDll) {
      fUseIcmpDll = bUseDll;
      if (fUseIcmpDll) SetTimeout(60);
    }

    protected bool GetUseIphlpApi() {
      return fUseIphlpApi;
    }

    protected void SetUseIphlpApi(bool bUseIphlp) {
      fUseIphlpApi = bUseIphlp;
      if (fUseIphlpApi) SetTimeout(60);
    }

    internal int GetReceiveAllMode() {
      return fReceiveAllMode;
    }

    /// <summary>
    /// The mode is applied to the socket only when one exists and the value is 0 to 3. It is stored
    /// in every case, so Connected can apply it later. Any socket failure is rethrown as error 202.
    /// </summary>
    internal void SetReceiveAllMode(int value) {
      try {
        if (ActiveSocket != null && value >= 0 && value <= 3) {
          // ReceiveAll takes a four-byte option value; the mode sits in the low byte and the rest
          // are zero.
          int numBytes = ActiveSocket.IOControl(IOControlCode.ReceiveAll, new
            byte[] { (byte)value, (byte)0x00, (byte)0x00, (byte)0x00 }, new byte[] { });
        }
        fReceiveAllMode = value;
      }
      catch (Exception ex) {
        string errMsg = "Could not set ReceiveAll: " + ComponentException.Describe(ex);
        throw new ComponentException(202, errMsg);
      }
    }

    /// <summary>
    /// Timeout in the units the native echo calls expect, scaled by TimeoutScale from the base
    /// class.
    /// </summary>
    protected virtual int GetCalculatedSendTimeout() {
      return GetTimeout() * TimeoutScale;
    }

    /// <summary>
    /// Handles the ICMP-specific configuration names; any name not matched here falls through to
    /// the UDP base class.
    /// </summary>
    protected internal override string Config(ConfigArg arg) {
      if (arg.Is("")) {
        if (arg.IsQuery()) {
          return GetUseIcmpDll().ToString();
        }
        // Only enabling is refused off Windows, so setting the flag to false is accepted on any
        // platform.
        if (!SocketBase.IsWindows() && arg.GetBool()) throw new
          ComponentException(702,"UseICMPDLL is not supported on this operating system.");
        SetUseIcmpDll(arg.GetBool());
        return "";
      }
      if (arg.Is("")) {
        if (arg.IsQuery()) {
          return GetUseIphlpApi().ToString();
        } else {
          if (!SocketBase.IsWindows() && arg.GetBool()) throw new
            ComponentException(702, "UseIPHLPDLL is not supported on this operating system.");
          SetUseIphlpApi(arg.GetBool());
          return "";
        }
      }
      // Both names read and write the same shared timeout used by the native echo calls.
      if (arg.Is("IcmpDllTimeout") || arg.Is("IphlpDllTimeout")) {
        if (arg.IsQuery()) {
          return GetTimeout().ToString();
        } else {
          if (!SocketBase.IsWindows()) throw new
            ComponentException(702, arg.GetName() + " is not supported on this operating system.");
          SetTimeout(arg.GetInt());
          return "";
        }
      }
      if (arg.Is("MaxMessageSize")) {
        if (arg.IsQuery()) {
          return GetMaxMessageSize().ToString();
        } else {
          SetMaxMessageSize(arg.GetInt());
          return "";
        }
      }
      if (arg.Is("MulticastTTL")) {
        if (arg.IsQuery()) {
          return GetMulticastTimeToLive().ToString();
        } else {
          SetMulticastTimeToLive(arg.GetInt());
          return "";
        }
      }
      // Controls whether native echo sends run on a worker thread (true) or block the calling
      // thread (false).
      if (arg.Is("UseThreads")) {
        if (arg.IsQuery()) {
          return fUseThreads.ToString();
        } else {
          fUseThreads = arg.GetBool();
          return "";
        }
      }
      if (arg.Is("ReceiveAllMode")) {
        if (arg.IsQuery()) {
          return GetReceiveAllMode().ToString();
        }
        if (!SocketBase.IsWindows()) throw new
          ComponentException(702, "ReceiveAllMode is not supported on this operating system.");
        SetReceiveAllMode(arg.GetInt());
        return "";
      }
      if (arg.Is("UseConnection")) {
        if (!arg.IsQuery()) {
          SetUseConnection(arg.GetBool());
          return "";
        }
        else
          return GetUseConnection().ToString();
      }
        return base.Config(arg);
    }

    /// <summary>
    /// Computes the Internet one's-complement checksum over the optional pseudoheader followed by
    /// the message. It reads 16-bit words in machine byte order, sums them, folds the carries twice
    /// and inverts the result. The one's-complement sum gives the same bytes in either byte order
    /// as long as the result is written back with BitConverter, as the callers do.
    /// </summary>
    private ushort ComputeChecksum(byte[] bytes, int offset, int count, byte[] pseudoheader) {
      // Number of 16-bit words, with an odd last byte counted as one more word; for example, 9
      // bytes give 4 + 1 = 5 words.
      int cksumLength = count / 2 + count % 2;
      ushort[] cksumval = new ushort[cksumLength];
      int i = 0;
      int holdLength = 0;

      if (pseudoheader != null) {
        holdLength = pseudoheader.Length;
        // The array is reallocated so the pseudoheader words come first; i keeps counting from
        // there, so the message words follow them.
        cksumval = new ushort[cksumLength + pseudoheader.Length / 2]; //Add space from the pseudoheader.
        int pIndex = 0;
        for (; i < holdLength / 2; i++) {
          cksumval[i] = BitConverter.ToUInt16(pseudoheader, pIndex);
          pIndex += 2;
        }
      }

      int j = 0;
      for (; i < holdLength / 2 + count / 2; i++) {
        cksumval[i] = BitConverter.ToUInt16(bytes, j + offset);
        j += 2;
      }

      // An odd trailing byte is paired with a zero byte, as the checksum rules require.
      if (j < count) {//If odd number of bytes pad it out.
        cksumval[i] = BitConverter.ToUInt16(new byte[] { bytes[j + offset], (byte)(0x00) }, 0);
      }
      int sum = 0;
      for (int ind = 0; ind < cksumval.Length; ind++) {
        sum += Convert.ToInt32(cksumval[ind]);
      }
      // Folding adds the carry bits back into the low 16 bits. For example, a sum of 0x1FFFE
      // becomes 0x0001 + 0xFFFE = 0xFFFF, and the second fold catches a carry produced by the
      // first.
      sum = (sum >> 16) + (sum & 0xffff);
      sum += sum >> 16;
      return (ushort)~sum;
    }

    internal void SetIcmpType(int value) {
      fIcmpType = (byte)value;
    }

    internal int GetIcmpType() {
      return fIcmpType;
    }

    internal void SetIcmpCode(int value) {
      fIcmpCode = (byte)value;
    }

    internal int GetIcmpCode() {
      return fIcmpCode;
    }

    /// <summary>
    /// A raw socket is needed because ICMP has no ports; the protocol is ICMPv6 or ICMP depending
    /// on UseIPv6.
    /// </summary>
    protected override SocketType GetSocketType() {
      return SocketType.Raw;
    }

    protected override ProtocolType GetProtocolType() {
      if (UseIPv6) {
        return ProtocolType.IcmpV6;
      }
      return ProtocolType.Icmp;
    }

    /// <summary>
    /// Builds RemoteEP from the resolved remote address, first applying any pending cached
    /// resolution. It fails with 102 when no address can be obtained.
    /// </summary>
    protected override void CheckParameters() {
      if (RemoteEP == null) {
        if (ResolvePending) {
          UpdateRemoteHost(GetCachedAddresses());
        }

        //If it's still null, throw an exception
        if (RemoteAddress == null) {
          throw new ComponentException(102, "The RemoteHost address is invalid.");
        }

        RemoteEP = new IPEndPoint(RemoteAddress, GetRemotePort());
      }
    }

    /// <summary>
    /// On the native API path, it opens the echo handle once: IPv6 or IPv4 from the IP Helper API,
    /// or the older ICMP API. A zero handle raises an error with the last system error text, and no
    /// socket is opened. Otherwise a raw socket is opened, and the IP header is built by hand
    /// whenever fragmentation or header options are configured.
    /// </summary>
    protected override void PreConnect() {
      if (GetUseIcmpDll() || GetUseIphlpApi()) {
        if (fIcmpHandle == IntPtr.Zero) {
          if (GetUseIphlpApi()) {
            fIcmpHandle = (UseIPv6) ? NativeMethods.Icmp6CreateFile() : NativeMethods.IcmpCreateFile();
          }
          else
          {
            fIcmpHandle = NativeMethods.IcmpDllCreateFile();
          }
        }
        if (fIcmpHandle == IntPtr.Zero) {
          string errMsg = "Can't create ICMP handle: " + NativeMethods.GetLastErrorMessage();
          throw new ComponentException(0, errMsg);
        }
      }
      else {
        SendIpHeader = (FragmentSize > 0 || HeaderOptions > 0);
        base.PreConnect();
      }
    }

    /// <summary>
    /// Closes the native handle with the close call that matches the API chosen by the flags, then
    /// clears the field so PreConnect will reopen it.
    /// </summary>
    protected override void PreDisconnect() {
      if (GetUseIcmpDll() || GetUseIphlpApi()) {
        if (fIcmpHandle != IntPtr.Zero) {
          if (GetUseIphlpApi()) {
            NativeMethods.IcmpCloseHandle(fIcmpHandle);
          }
          else
          {
            NativeMethods.IcmpDllCloseHandle(fIcmpHandle);
          }
        }
        fIcmpHandle = IntPtr.Zero;
      }
      else
        base.PreDisconnect();
    }

    /// <summary>
    /// Sends one message. On the raw-socket path, when a timeout is set, it starts receiving before
    /// sending, then pumps events until DatagramReceived reports a reply or the socket disconnects.
    /// The whole wait runs under SyncRoot.
    /// </summary>
    public override void Send(byte[] bytes, int offset, int count) {
      if (bytes == null || count == 0) return;

      lock (SyncRoot) {
        fReceived = false;

        // The native API path waits inside SendDataUsingIcmpDll instead, so no preview wait is
        // done for it.
        bool performPreview = (GetTimeout() > 0) && !GetUseIcmpDll() && !GetUseIphlpApi();
        if (performPreview) StartReceiving();
        SendData(bytes, offset, count);

        while (performPreview && IsConnected() && !fReceived) {
          DoEvents();
        }
      }
    }

    /// <summary>
    /// Builds and sends one ICMP packet, or hands it to the native API when that path is enabled.
    /// Empty or null input is ignored.
    /// </summary>
    internal void SendData(byte[] bytes, int offset, int count) {
      if (bytes == null || count == 0) return;
      lock (SyncRoot) {
        if (GetUseIcmpDll() || GetUseIphlpApi()) {
          // The older ICMP API path has no IPv6 support; only the IP Helper API can send IPv6
          // echoes.
          if (UseIPv6 && !GetUseIphlpApi())
            throw new ComponentException(702, "IPv6 is not supported when the UseICMPDLL configuration is set to true. Please set UseIPHLPDLL instead.");
          SendDataUsingIcmpDll(bytes, offset, count);
          return;
        }

        if (!IsConnected()) {
          throw new ComponentException(109, "Control must be Active for this operation.");
        }

        if (count > GetBufferLength()) {
          throw new ComponentException(118, "Message can't be longer than MaxMessageSize.");
        }

        byte[] pseudoheader = null;
        // Four header bytes (type, code and a two-byte checksum) precede the payload. With
        // padding, for example, a 5-byte payload gives 9 bytes, rounded up to 10.
        int messageLength = count + 4;//extra where the checksum goes.
        if (fPadOddChecksum && messageLength % 2 == 1) {//Odd length messages break computing of the checksum and need to have padding.
          messageLength++;
        }
        byte[] bytesV = new byte[messageLength];

        // ICMPv6 checksums cover a 40-byte pseudoheader: source address at 0, destination at 16,
        // packet length at 32 and next-header value 58 (ICMPv6) at 36. The remaining bytes stay
        // zero.
        if (UseIPv6) {
          //Pseudoheader for V6 contains source address, destination address, length, three 0 bytes and a Next Header value.
          pseudoheader = new byte[40];
          byte[] lbytesV;
          // The bound local endpoint is preferred as the source address; LocalAddress is used only
          // before the socket is bound.
          if (ActiveSocket.LocalEndPoint != null) {
            IPEndPoint ep = (IPEndPoint)ActiveSocket.LocalEndPoint;
            lbytesV = ep.Address.GetAddressBytes();
          }
          else {
            lbytesV = LocalAddress.GetAddressBytes();
          }
          Array.Copy(lbytesV, 0, pseudoheader, 0, lbytesV.Length);
          lbytesV = RemoteAddress.GetAddressBytes();
          Array.Copy(lbytesV, 0, pseudoheader, 16, lbytesV.Length);
          ByteUtil.WriteInt(bytesV.Length, pseudoheader, 32);
          ByteUtil.WriteInt(58, pseudoheader, 36);
        }
        bytesV[0] = fIcmpType;
        bytesV[1] = fIcmpCode;
        // The checksum field must be zero while the checksum is computed, and it is filled in
        // afterwards.
        Array.Copy(BitConverter.GetBytes((ushort)0), 0, bytesV, 2, 2);
        Array.Copy(bytes, offset, bytesV, 4, count);

        ushort ushortV = ComputeChecksum(bytesV, 0, bytesV.Length, pseudoheader);
        byte[] checksum = BitConverter.GetBytes(ushortV);
        Array.Copy(checksum, 0, bytesV, 2, 2);
        // Without a hand-built IP header, the system adds one and the packet goes out as a single
        // datagram.
        if (!SendIpHeader) {
          base.Send(bytesV, 0, bytesV.Length);
        }
        else {//The IP header is built and sent along with the message.
          byte[] src = ((IPEndPoint)ActiveSocket.LocalEndPoint).Address.GetAddressBytes();
          byte[] dst = ((IPEndPoint)ActiveSocket.RemoteEndPoint).Address.GetAddressBytes();
          // IpPacketBuilder wraps the ICMP packet in IP headers using the socket's actual
          // endpoints, splitting it into fragments of FragmentSize. NextPacket returns null once
          // all fragments have been produced.
          IpPacketBuilder ipPacker = new IpPacketBuilder(bytesV, FragmentSize, TypeOfService, GetTimeToLive(), (byte)GetProtocolType(), src, dst);
          while (true) {
            byte[] ipPackage = ipPacker.NextPacket();
            if (ipPackage == null) {
              break;
            }
            base.Send(ipPackage, 0, ipPackage.Length);
          }
        }
      }
    }

    /// <summary>
    /// Sends an echo through the native handle and turns each entry in the returned reply buffer
    /// into a ProcessMessageReceived call. It resolves the remote address first and requires an
    /// open handle. The reply buffer is allocated here, and it is freed on each exit except when a
    /// check before allocation throws.
    /// </summary>
    private void SendDataUsingIcmpDll(byte[] bytes, int offset, int count) {
      //this function should only be used with icmp.dll or Iphlpapi.dll
      Sender sd = new Sender();
      sd.owner = this;

      if (RemoteAddress == null) {
        if (ResolvePending) {
          UpdateRemoteHost(GetCachedAddresses());
        }
        //If it's still null, throw an exception
        if (RemoteAddress == null) {
          throw new ComponentException(102, "The RemoteHost address is invalid.");
        }
      }

      if (fIcmpHandle == IntPtr.Zero) {
        throw new ComponentException(109, "Control must be Active for this operation.");
      }

      if (count > GetMaxMessageSize()) {
        throw new ComponentException(118, "Message can't be longer than MaxMessageSize.");
      }

      sd.parameters = new SendParams();
      sd.parameters.data = ByteUtil.Copy(bytes, offset, count);
      sd.parameters.txPacketOptions = new NativeMethods.IP_OPTION_INFORMATION();
      // A time-to-live of 0 or less is replaced by 255 for the native call.
      sd.parameters.txPacketOptions.Ttl = (byte)(GetTimeToLive() > 0 ? GetTimeToLive() : 0xff);
      sd.parameters.txPacketOptions.Tos = fIcmpType;
      sd.parameters.txPacketOptions.Flags = 0;
      sd.parameters.txPacketOptions.OptionsSize = 0;
      sd.parameters.txPacketOptions.OptionsData = IntPtr.Zero;
      if (!Receiving) {
        StartReceiving();
      }
      // The reply buffer is sized from MaxMessageSize, and the same size is passed to the echo
      // call as the reply capacity.
      sd.parameters.dataSize = GetMaxMessageSize();
      sd.parameters.rxBuffer = NativeMethods.AllocRxBuffer(sd.parameters.dataSize);
      sd.parameters.replyReceived = false;

      // The threaded path holds SyncRoot while it pumps events until the worker sets
      // replyReceived. The worker's own lock on SyncRoot is therefore taken only after this thread
      // releases it. Messages queued during the wait are flushed afterwards.
      if (fUseThreads) {
        lock (SyncRoot) {
          new Thread(sd.Run).Start();

          while (!sd.parameters.replyReceived) {
            DoEvents();
          }
          FlushReceived();
        }
      }
      else {
        SendIcmpMessage(sd.parameters);
      }

      // A failure recorded by SendIcmpMessage, including a timeout or zero replies, is rethrown on
      // the caller's thread after the buffer is freed.
      if (sd.parameters.sendException != null) {
        NativeMethods.FreeRxBuffer(ref sd.parameters.rxBuffer);
        throw sd.parameters.sendException;
      }

      // Reply entries are read one after another from the start of the unmanaged buffer, and the
      // loop advances by lengthI after each one.
      long offsetI = (long)sd.parameters.rxBuffer;
      long lengthI = NativeMethods.EchoReplySize();

      for (int cnt = 0; cnt < sd.parameters.numberOfReplies; cnt++, offsetI += lengthI) {
        int replyStatus;
        IntPtr replyData;
        int replySize;
        IPAddress replyIPAddress;
        if (UseIPv6) {
          NativeMethods.ICMPV6_ECHO_REPLY echoStruct = NativeMethods.ReadIcmp6EchoReply((IntPtr)offsetI);
          replyStatus = (int)echoStruct.Status;
          // IPv6 reply data follows the 36-byte reply structure directly. Its size is taken as the
          // request size, so the stride is 36 + count bytes; for example, a 32-byte payload gives
          // a 68-byte stride.
          replyData = new IntPtr(offsetI + 36);
          replySize = count;
          lengthI = 36 + replySize;//(ICMPV6_ECHO_REPLY) structure + received bytes.
          replyIPAddress = new IPAddress(echoStruct.Address.sin6_addr);
        }
        else {
          NativeMethods.ICMP_ECHO_REPLY echoStruct = NativeMethods.ReadIcmpEchoReply((IntPtr)offsetI);
          replyStatus = echoStruct.Status;
          // IPv4 replies carry their own data pointer and size, so the stride is always the fixed
          // reply-structure size.
          replyData = echoStruct.Data;
          replySize = echoStruct.DataSize;
          lengthI = NativeMethods.EchoReplySize();
          replyIPAddress = new IPAddress((long)(uint)echoStruct.Address);
        }
        int replyType = 0;
        switch (replyStatus) {
          case IP_DEST_NET_UNREACHABLE:
          case IP_DEST_HOST_UNREACHABLE:
          case IP_DEST_PROT_UNREACHABLE:
          case IP_DEST_PORT_UNREACHABLE:
            replyType = 3;//Destination unreachable.
            break;
          // A timed-out status ends processing at once, without reporting this entry or any later
          // ones.
          case IP_REQ_TIMED_OUT:
            //Timeout.
            NativeMethods.FreeRxBuffer(ref sd.parameters.rxBuffer);
            return; //Stop waiting. Don't report in the data.
          case IP_TTL_EXPIRED_TRANSIT:
          case IP_TTL_EXPIRED_REASSEM:
            replyType = 11;//Time exceeded.
            break;
          default://Success.
            break;
        }
        // The reply payload is copied into managed memory before the buffer is freed; the code
        // passed on is always 0, and the checksum flag is always false.
        byte[] replyBytes = NativeMethods.CopyMemory(replyData, replySize);
        CountReceived(replyBytes.Length);
        this.ProcessMessageReceived(replyType, 0, replyBytes, false, replyIPAddress.ToString(), sd.parameters.numRTDelay);
      }
      NativeMethods.FreeRxBuffer(ref sd.parameters.rxBuffer);
    }

    /// <summary>
    /// Performs the blocking native echo call and records the reply count, round-trip time and any
    /// failure in the shared SendParams. It runs either on a Sender thread or directly on the
    /// caller's thread.
    /// </summary>
    private void SendIcmpMessage(object pIndexObject) {
      SendParams pIndex = (SendParams)pIndexObject;
      if (pIndex == null) return;
      pIndex.replyReceived = false;
      pIndex.numberOfReplies = 0;
      pIndex.sendException = null;

      // The last error is cleared first, so that a zero reply count is judged by this call's own
      // error code.
      NativeMethods.ResetLastError();

      Stopwatch watch = new Stopwatch();
      watch.Start();
      try {
        lock (SyncRoot) {
          if (GetUseIphlpApi()) {
            if (UseIPv6) {
              // A zero IPv6 source address is used when LocalAddress is not an IPv6 address.
              NativeMethods.SOCKADDR_IN6 sourceAddress = LocalAddress.AddressFamily == AddressFamily.InterNetworkV6 ?
                new NativeMethods.SOCKADDR_IN6(0, 0u, LocalAddress.GetAddressBytes(), 0u) :
                new NativeMethods.SOCKADDR_IN6(0, 0u, new byte[16], 0u);
              NativeMethods.SOCKADDR_IN6 destAddress = new NativeMethods.SOCKADDR_IN6(0, 0u, RemoteAddress.GetAddressBytes(), 0u);
              pIndex.numberOfReplies = NativeMethods.Icmp6SendEcho2(fIcmpHandle, IntPtr.Zero,
                                                          IntPtr.Zero, IntPtr.Zero,
                                                          ref sourceAddress,
                                                          ref destAddress,
                                                          pIndex.data, (short)pIndex.data.Length,
                                                          ref pIndex.txPacketOptions,
                                                          pIndex.rxBuffer,
                                                          pIndex.dataSize,
                                                          GetCalculatedSendTimeout());
            }
            else {
              pIndex.numberOfReplies = NativeMethods.IcmpSendEcho2(fIcmpHandle, (int)RemoteAddress.Address,
                                                        pIndex.data, (short)pIndex.data.Length,
                                                        ref pIndex.txPacketOptions,
                                                        pIndex.rxBuffer,
                                                        pIndex.dataSize,
                                                        GetCalculatedSendTimeout());
            }
          }
          else {//use icmp.dll
            pIndex.numberOfReplies = NativeMethods.IcmpSendEcho(fIcmpHandle, (int)RemoteAddress.Address,
                                                      pIndex.data, (short)pIndex.data.Length,
                                                      ref pIndex.txPacketOptions,
                                                      pIndex.rxBuffer,
                                                      pIndex.dataSize,
                                                      GetCalculatedSendTimeout());
          }
          watch.Stop();
          pIndex.numRTDelay = watch.ElapsedMilliseconds;
        }
      }
      catch (Exception ex) {
        pIndex.sendException = ex;
      }
      finally {
        watch.Stop();
        // replyReceived is set in finally, so a waiting caller is released even when the native
        // call throws.
        pIndex.replyReceived = true;
        // With zero replies, the exception chosen here replaces any caught one: 201 for a timeout,
        // otherwise 700 with the system error text.
        if (pIndex.numberOfReplies == 0) {
          int lastErr = NativeMethods.GetLastError();
          if (lastErr == IP_REQ_TIMED_OUT) {
            pIndex.sendException = new ComponentException(201, "Timeout.");
          }
          else {
            pIndex.sendException = new ComponentException(700, NativeMethods.GetLastErrorMessage());
          }
        }
      }
    }

    /// <summary>
    /// The receive buffer is 20 bytes larger than the message to leave room for the IPv4 header.
    /// For example, 1000 gives a 1020-byte buffer, and values above 65516 are clamped.
    /// </summary>
    internal void SetMaxMessageSize(int value) {
      if (value > 65516) value = 65516; //65516 is the largest buffer that seems to work.
      SetBufferLength(value + 20); //This is for the receivebuffer.
    }

    internal int GetMaxMessageSize() {
      return GetBufferLength() - 20;
    }

    /// <summary>
    /// Refreshes the cached value from the socket when one exists, ignoring read failures, and
    /// otherwise returns the stored value.
    /// </summary>
    internal override int GetTimeToLive() {
      if (ActiveSocket != null) {
        try {
          SocketTimeToLive = (int)ActiveSocket.GetSocketOption((UseIPv6) ? SocketOptionLevel.IPv6 : SocketOptionLevel.IP, SocketOptionName.ReuseAddress);
        }
        catch {
        }
      }

      return SocketTimeToLive;
    }

    internal override void SetTimeToLive(int value) {
      // Values of 0 or less become 255, so the stored value is never 0 and the socket is always
      // updated when active.
      SocketTimeToLive = (value > 0) ? value : 255;
      if (ActiveSocket != null && SocketTimeToLive != 0) {
        try {
          ActiveSocket.SetSocketOption((UseIPv6) ? SocketOptionLevel.IPv6 : SocketOptionLevel.IP, SocketOptionName.ReuseAddress, SocketTimeToLive);
        }
        catch (Exception e) {
          throw new ComponentException(700, "Could not set TimeToLive [" + e.ToString() + "].");
        }
      }
    }

    private int GetMulticastTimeToLive() {
      if (ActiveSocket != null) {
        try {
          fMulticastTimeToLive = (int)ActiveSocket.GetSocketOption((UseIPv6) ? SocketOptionLevel.IPv6 : SocketOptionLevel.IP, SocketOptionName.MulticastTimeToLive);
        }
        catch {
        }
      }

      return fMulticastTimeToLive;
    }

    /// <summary>
    /// The stored multicast time-to-live defaults to 1 for values of 0 or less; the socket option
    /// is written only when a socket exists and the value passed is not zero.
    /// </summary>
    private void SetMulticastTimeToLive(int value) {
      fMulticastTimeToLive = (value > 0) ? value : 1;
      if (ActiveSocket != null && value != 0) {
        try {
          ActiveSocket.SetSocketOption((UseIPv6) ? SocketOptionLevel.IPv6 : SocketOptionLevel.IP, SocketOptionName.MulticastTimeToLive, value);
        }
        catch (Exception e) {
          throw new ComponentException(700, "Could not set Multicast TimeToLive [" + e.ToString() + "].");
        }
      }
    }

    /// <summary>
    /// Applies the stored ReceiveAll mode and multicast time-to-live to the newly connected socket.
    /// If either fails, the stored multicast value is reread from the socket instead of the error
    /// being raised.
    /// </summary>
    protected override void Connected() {
      try {
        SetReceiveAllMode(fReceiveAllMode);
        SetMulticastTimeToLive(fMulticastTimeToLive);
      }
      catch {
        fMulticastTimeToLive = GetMulticastTimeToLive();
      }
      base.Connected();
    }

    /// <summary>
    /// Parses an incoming ICMP datagram, checks its checksum and passes the type, code, payload and
    /// checksum result to ProcessMessageReceived. It also sets fReceived so that a waiting Send can
    /// return.
    /// </summary>
    public override void DatagramReceived(byte[] bytes, string address, int port) {
      fReceived = true;

      // On IPv6 the datagram starts at the ICMP header, with no IP header before it.
      if (UseIPv6) {
        int recvType = bytes[0];
        int recvCode = bytes[1];
        //The IPv6 checksum is pseudo header.
        //IPv6 pseudo header: source address + destination address + length +  [0, 0, 0(padding)] + next header value.
        int styleV = 4;
        byte[] payload = new byte[bytes.Length - styleV];
        Array.Copy(bytes, styleV, payload, 0, payload.Length);

        ushort recvXsum = BitConverter.ToUInt16(bytes, 2);
        // The received checksum is zeroed in place before recomputing, so the caller's buffer no
        // longer holds the original checksum.
        Array.Copy(BitConverter.GetBytes((ushort)0), 0, bytes, 2, 2);
        byte[] pseudoheader = new byte[40];
        // For a received packet, the pseudoheader source is the sender's address and the
        // destination is the local address, the reverse of the layout used when sending.
        byte[] addressBytes = IPAddress.Parse(address).GetAddressBytes();
        Array.Copy(addressBytes, 0, pseudoheader, 0, addressBytes.Length);
        if (ActiveSocket.LocalEndPoint != null) {
          IPEndPoint ep = (IPEndPoint)ActiveSocket.LocalEndPoint;
          addressBytes = ep.Address.GetAddressBytes();
        } else {
          addressBytes = LocalAddress.GetAddressBytes();
        }
        Array.Copy(addressBytes, 0, pseudoheader, 16, addressBytes.Length);
        ByteUtil.WriteInt(bytes.Length, pseudoheader, 32);
        ByteUtil.WriteInt(58, pseudoheader, 36);
        ushort xsumV = ComputeChecksum(bytes, 0, bytes.Length, pseudoheader);
        ProcessMessageReceived(recvType, recvCode, payload, recvXsum == xsumV, address, 0);
      }
      else {
        // IPv4 datagrams start with a 20-byte IP header, so the ICMP message begins at offset 20.
        // Packets of 20 bytes or less are ignored, and ICMP parts shorter than 8 bytes are
        // reported as error 119.
        int messageLength = bytes.Length - 20;
        if (messageLength <= 0) return;
        //V4 Messages

        //Error in response.
        if (messageLength < 8) {
          ComponentException err = new ComponentException(119, "Message too short.");
          this.ReportError(err.GetCode(), err.GetDescription());
          return;
        }
        //Locations are off by 20. The first 20 bytes is ipheader.
        ushort recvXsum = BitConverter.ToUInt16(bytes, 22);
        Array.Copy(BitConverter.GetBytes((ushort)0), 0, bytes, 22, 2);
        ushort xsum = ComputeChecksum(bytes, 20, messageLength, null);
        int recvType = bytes[20];
        int recvCode = bytes[21];
        // The payload passed on starts after the four bytes of type, code and checksum.
        int styleI = 4;
        byte[] payload = new byte[messageLength - styleI];
        Array.Copy(bytes, 20  + styleI, payload, 0, payload.Length);
        ProcessMessageReceived(recvType, recvCode, payload, recvXsum == xsum, address, 0);
      }
    }

    /// <summary>
    /// Raises DataIn on the peer only when there is a peer and no EventSink is attached. The
    /// checksum result is passed as 1 for a match and 0 otherwise, and the delay is not passed on.
    /// </summary>
    public virtual void ProcessMessageReceived(int icmpType, int icmpCode, byte[] message, bool checksum, string remoteHost, long delay) {
      if (fPeer != null && EventSink == null) {
        fPeer.FireDataIn(icmpType, icmpCode, message, (checksum) ? 1 : 0, remoteHost);
      }
    }

    public override void ReportError(int errorCode, string description) {
      if (fPeer != null) {
        fPeer.FireError(errorCode, description);
      }
    }

    /// <summary>
    /// Carries the owner and shared parameters onto a worker thread. Run marks the thread as
    /// background so it cannot keep the process alive.
    /// </summary>
    private sealed class Sender {
      public IcmpSocketBase owner;
      public SendParams parameters;

      public Sender() {
      }

      internal void Run() {
        System.Threading.Thread.CurrentThread.IsBackground = true;
        owner.SendIcmpMessage(parameters);
      }
    }
  }

  /// <summary>
  /// Shared state between the thread that sends and the thread that calls the native echo API.
  /// replyReceived is the flag the sending thread polls, and the other fields are read after it
  /// turns true.
  /// </summary>
  internal sealed class SendParams {
    public NativeMethods.IP_OPTION_INFORMATION txPacketOptions;
    public bool replyReceived = false;
    public int numberOfReplies = 0;
    public byte[] data = new byte[0];
    public IntPtr rxBuffer = IntPtr.Zero;
    public int dataSize = 0;
    public Exception sendException = null;
    public long numRTDelay = 0;

    public SendParams() {
    }
  }

  /// <summary>
  /// Exposes Windows network parameters, per-adapter details, ARP, DHCP and DNS cache operations,
  /// and threaded host lookups limited by a request queue.
  /// </summary>
  internal sealed class NetInfoSocket : LookupSocketBase {

    private int fRequestNumber = 0;
    private int fMaxRequests = 1000;
    /// <summary>
    /// Queue of lookup jobs still pending. A job removed from it before its thread runs is skipped,
    /// and completion removes it.
    /// </summary>
    private System.Collections.ArrayList fRequests = new System.Collections.ArrayList();
    protected string fReturnedHost = "";
    protected string fLookupResult = "";
    protected string fAliases = "";
    protected string fAddresses = "";
    private string fArpAddress = "";
    private string fAdapterConnectionSuffix = "";
    private string fArpSetting = "";
    private string fHostSetting = "";
    private int fDefaultTimeToLive = 0;
    /// <summary>
    /// Network parameters are fetched once by GetNetworkParams and then reused; Refresh does not
    /// clear them.
    /// </summary>
    private NetworkParams fNetworkParams = null;
    private int fSelectedAdapter = 0;
    private AdapterInfo fAdapterObj = null;
    private AdapterList fAdapters = new AdapterList();
    private NetInfoPeer fPeer = null;
    /// <summary>
    /// Adapters are read with the older API on OS major version 5 or below and on Windows CE; the
    /// UseOldAPI setting can change this.
    /// </summary>
    private bool fUseOldAPI = (Environment.OSVersion.Version.Major <= 5 ||
      Environment.OSVersion.Platform == PlatformID.WinCE);//The old api is everything before Vista.

    internal NetInfoSocket(object peer, object owner) : base(owner) {
      if (peer is NetInfoPeer) {
        fPeer = (NetInfoPeer)peer;
      }
      // Adapter loading is tried only on Windows outside Mono. ResetState itself swallows
      // failures, so a machine with no readable adapters still constructs.
      try {
        if (!SocketBase.IsMono() && SocketBase.IsWindows()) {
          ResetState();
        }
      }
      catch (ComponentException) {
      }
    }

    protected internal override string Config(ConfigArg arg) {
      if (arg.Is("MaxRequests")) {
        if (arg.IsQuery()) {
          return GetMaxRequests().ToString();
        }
        SetMaxRequests(arg.GetInt());
        return "";
      }
      // Changing the API choice reloads the adapter list at once, and the selection goes back to
      // adapter 0.
      if (arg.Is("UseOldAPI")) {
        if (arg.IsQuery()) {
          return fUseOldAPI.ToString();
        }
        fUseOldAPI = arg.GetBool();
        Refresh();
        return "";
      }
      if (arg.Is("ARPAddress")) {
        if (arg.IsQuery()) {
          return fArpAddress;
        }
        fArpAddress = arg.GetString();
        return "";
      }
      // The DAD state names are read-only; a set falls through to the base class.
      if (arg.Is("AdapterDadState") && arg.IsQuery()) {
        return GetAdapter().DadState;
      }
      if (arg.Is("AdapterIPv6DadState") && arg.IsQuery()) {
        return GetAdapter().IPv6DadState;
      }
      if (arg.Is("AdapterOtherDadStates") && arg.IsQuery()) {
        return GetAdapter().OtherDadStates;
      }
        return base.Config(arg);
    }

    public bool GetRoutingEnabled() {
      return GetNetworkParams().RoutingEnabled;
    }

    public bool GetArpProxyEnabled() {
      return GetNetworkParams().ArpProxyEnabled;
    }

    public string GetHostName() {
      return GetNetworkParams().HostName;
    }

    public string GetDomainName() {
      return GetNetworkParams().DomainName;
    }

    /// <summary>
    /// Maps the node-type bit values 1, 2, 4 and 8 to names; any other value yields "OTHER (n)".
    /// The cached fNetworkParams is safe to use there because the switch has already loaded it.
    /// </summary>
    public string GetNodeType() {
      switch (GetNetworkParams().NodeType) {
        case 1:
          return "BROADCAST";
        case 2:
          return "PEERTOPEER";
        case 4:
          return "MIXED";
        case 8:
          return "HYBRID";
        default:
          break;
      }
      return "OTHER (" + fNetworkParams.NodeType.ToString() + ")";
    }

    public string GetDnsServers() {
      return GetNetworkParams().DnsServers;
    }

    public string GetScopeId() {
      return GetNetworkParams().ScopeId;
    }

    public bool GetDnsEnabled() {
      return GetNetworkParams().DnsEnabled;
    }

    public int GetAdapterCount() {
      if (!SocketBase.IsWindows()) {
        throw new ComponentException(702, "Functionality not available on " + HostPlatform.GetOS() + ".");
      }
      return fAdapters.GetCount();
    }

    /// <summary>
    /// Index must be from 0 to count − 1, otherwise error 310; the chosen adapter object is cached
    /// for all the adapter getters.
    /// </summary>
    public void SetSelectedAdapter(int value) {
      if (value < 0 || value >= fAdapters.GetCount()) {
        throw new ComponentException(310, "Adapter index out of range.");
      }
      fSelectedAdapter = value;
      fAdapterObj = (AdapterInfo)fAdapters.GetItem(value);
    }

    public int GetSelectedAdapter() {
      return fSelectedAdapter;
    }

    public string GetAdapterName() {
      return GetAdapter().Name;
    }

    public string GetAdapterId() {
      return GetAdapter().Id;
    }

    public string GetDescription() {
      return GetAdapter().Description;
    }

    public string GetPhysicalAddress() {
      return GetAdapter().PhysicalAddress;
    }

    public int GetInterfaceIndex() {
      return GetAdapter().InterfaceIndex;
    }

    public bool GetDhcpEnabled() {
      return GetAdapter().DhcpEnabled;
    }

    public string GetDhcpServer() {
      return GetAdapter().DhcpServer;
    }

    public string GetIPAddress() {
      return GetAdapter().IpAddress;
    }

    public string GetIPv6Address() {
      return GetAdapter().IPv6Address;
    }

    public string GetDnsSuffix() {
      return GetAdapter().DnsSuffix;
    }

    public string GetSubnetMask() {
      return GetAdapter().SubnetMask;
    }

    public string GetDnsServer() {
      return GetAdapter().DnsServer;
    }

    public string GetMask() {
      return GetAdapter().Mask;
    }

    public bool GetWinsEnabled() {
      return GetAdapter().WinsEnabled;
    }

    public string GetPrimaryWinsServer() {
      return GetAdapter().PrimaryWinsServer;
    }

    public string GetSecondaryWinsServer() {
      return GetAdapter().SecondaryWinsServer;
    }

    public string GetAdapterIndex() {
      return GetAdapter().Index.ToString();
    }

    public string GetAdapterType() {
      return GetAdapter().Type.ToString();
    }

    public string GetGateway() {
      return GetAdapter().Gateway;
    }

    public int GetMaxTransferUnit() {
      return GetAdapter().Mtu;
    }

    public string GetSpeed() {
      return GetAdapter().Speed;
    }

    public string GetBroadcastAddress() {
      try {
        string ip = GetIPAddress();
        string mask = GetSubnetMask();
        if (ByteUtil.IsEmpty(ip) || ByteUtil.IsEmpty(mask)) return "";
        string[] octets = ByteUtil.Split(ip, ".", true, false);
        string[] octetsM = ByteUtil.Split(mask, ".", true, false);
        if (octets.Length != 4 || octetsM.Length != 4) return "";
        //Set the host bits of each octet outside the mask.
        int[] newIP = new int[4];
        int[] newMask = new int[4];
        for (int ind = 0; ind < 4; ind++) {
          newIP[ind] = int.Parse(octets[ind]);
          newMask[ind] = int.Parse(octetsM[ind]);
          newIP[ind] = newIP[ind] | (255 - newMask[ind]);
        }
        return string.Format("{0}.{1}.{2}.{3}", newIP[0], newIP[1], newIP[2], newIP[3]);
      }
      catch (Exception) {
        return "";
      }
    }

    /// <summary>
    /// Loads the adapter list on first use. Refresh throws on Mono or off Windows, so these getters
    /// throw there too.
    /// </summary>
    private AdapterInfo GetAdapter() {
      if (fAdapterObj == null) {
        Refresh();
      }
      return fAdapterObj;
    }

    private NetworkParams GetNetworkParams() {
      if (SocketBase.IsMono()) {
        string msg = "This functionality is not available on Mono.";
        throw new ComponentException(702, msg);
      }
      if (!SocketBase.IsWindows()) {
        throw new ComponentException(702, "Functionality not available on " + HostPlatform.GetOS() + ".");
      }
      if (fNetworkParams == null) {
        fNetworkParams = NativeMethods.GetNetworkParams();
      }
      return fNetworkParams;
    }

    /// <summary>
    /// Reloads the adapter list from the system and selects adapter 0. When no adapters are
    /// returned, SetSelectedAdapter throws 310, leaving the list empty.
    /// </summary>
    internal void Refresh() {
      fAdapters.Clear();
      fSelectedAdapter = 0;
      if (SocketBase.IsMono()) {
        string msg = "This functionality is not available on Mono.";
        throw new ComponentException(702, msg);
      }
      if (!SocketBase.IsWindows()) {
        throw new ComponentException(702, "Functionality not available on " + HostPlatform.GetOS() + ".");
      }
      NativeMethods.GetAdapters(ref fAdapters, fUseOldAPI);
      SetSelectedAdapter(0);
    }

    /// <summary>
    /// Reloads the list and reselects the adapter with the same Id. If that Id is gone, the
    /// selection stays at adapter 0, as set by Refresh. It requires an adapter to be selected
    /// already.
    /// </summary>
    internal void RefreshAdapter() {
      string tmpID = fAdapterObj.Id;
      Refresh();
      for (int i = 0; i < fAdapters.Count; i++) {
        if (((AdapterInfo)fAdapters[i]).Id.Equals(tmpID)) {
          SetSelectedAdapter(i);
          break;
        }
      }
    }
    /// <summary>
    /// Clears lookup results and the ARP, host and time-to-live settings, then reloads adapters
    /// while ignoring any failure.
    /// </summary>
    internal void ResetState() {
      fAliases = fAddresses = fReturnedHost = fLookupResult = "";
      fHostSetting = fArpSetting = fAdapterConnectionSuffix = fArpAddress = "";
      fDefaultTimeToLive = 0;
      try {
        Refresh();
      }
      catch (Exception) {
      }
    }
    public string DisplayDNSCache() {
      if (!SocketBase.IsWindows()) throw new ComponentException(702, "DisplayDNSCache is not supported on this operating system.");
      // Each cache entry is reported through ProcessDNSEntry as it is enumerated.
      return DnsApi.DisplayCache(new CDNSAPIDLL.DNSEntryCallback(ProcessDNSEntry));
    }

    public bool FlushDNSCache() {
      if (!SocketBase.IsWindows()) throw new ComponentException(702, "FlushDNSCache is not supported on this operating system.");
      return DnsApi.FlushCache();
    }

    /// <summary>
    /// The limit can change only while no lookups are pending; otherwise error 132 is raised.
    /// </summary>
    public void SetMaxRequests(int value) {
      lock (SyncRoot) {
        if (fRequests.Count > 0) {
          throw new ComponentException(132, "Request queue must be empty for this operation.");
        }
        fMaxRequests = value;
      }
    }

    public int GetMaxRequests() {
      return fMaxRequests;
    }

    /// <summary>
    /// After the release, the adapter is reloaded by Id so the getters show the new address state.
    /// The adapter must be selected and DHCP-enabled.
    /// </summary>
    public void DHCPRelease() {
      if (fAdapterObj == null) {
        throw new ComponentException(202, "You must select an adapter before calling DHCPRelease.");
      }
      if (!fAdapterObj.DhcpEnabled) {
        throw new ComponentException(202, "The selected adapter does not support DHCP.");
      }
      fAdapterObj.DhcpRelease();
      RefreshAdapter();
    }

    public void DHCPRenew() {
      if (fAdapterObj == null) {
        throw new ComponentException(202, "You must select an adapter before calling DHCPRenew.");
      }
      if (!fAdapterObj.DhcpEnabled) {
        throw new ComponentException(202, "This adapter does not support DHCP.");
      }
      fAdapterObj.DhcpRenew();
      RefreshAdapter();
    }

    public string SendARPMessage(string ipAddress) {
      if (SocketBase.IsMono()) {
        string msg = "This functionality is not available on Mono.";
        throw new ComponentException(702, msg);
      }
      if (!SocketBase.IsWindows()) {
        throw new ComponentException(702, "Functionality not available on " + HostPlatform.GetOS() + ".");
      }
      return NativeMethods.SendArp(ipAddress, fArpAddress);

    }

    internal string IpAddressToHost(string ipAddress) {
      return lookupHost(ipAddress, 1, true);
    }

    internal string HostToIpAddress(string hostName) {
      return lookupHost(hostName, 2, true);
    }

    /// <summary>
    /// Queues a lookup job and resolves it on a background thread. lookupInfo 1 resolves an address
    /// to a host, and 2 resolves a host to an address. A full queue raises 131, and request ids
    /// start at 1. A synchronous call pumps events until the job completes, then flushes queued
    /// messages. An asynchronous call returns whatever Result holds at that moment; the outcome
    /// arrives through RequestComplete.
    /// </summary>
    private string lookupHost(string hostname, int lookupInfo, bool synchronous) {
      LookupRequest lr = new LookupRequest();
      lock (SyncRoot) {
        lr.owner = this;
        if (fRequests.Count == fMaxRequests) {
          throw new ComponentException(131, "Request queue is full.");
        }

        lr.job = new LookupJob(hostname, lookupInfo, ++fRequestNumber, synchronous);
        fRequests.Add(lr.job);

        new Thread(lr.LookupHost).Start();
      }

      if (synchronous) {
        while (!lr.job.Completed) {
          DoEvents();
        }
        FlushReceived();
      }
      return lr.job.Result;
    }

    /// <summary>
    /// Drops an IPv6 zone suffix, for example turning fe80::1%12 into fe80::1; a "%" at index 0 is
    /// left alone.
    /// </summary>
    private static string StripScope(System.Net.IPAddress ip) {
      string temp = ip.ToString();
      int percIndex = temp.IndexOf("%", StringComparison.Ordinal);
      if (percIndex > 0) {
        //Remove the '%' scope suffix from the address.
        temp = temp.Substring(0, percIndex);
      }
      return temp;
    }

    /// <summary>
    /// Worker body for a lookup. It resolves the name, chooses one result address, and stores the
    /// host name, result, aliases and remaining addresses under SyncRoot before completing the job.
    /// A resolution failure completes the job with error 102.
    /// </summary>
    private void LookUpHostThreaded(object pIndex) {
      LookupJob currentJob = (LookupJob)pIndex;
      // Jobs trimmed from the queue by SetMaxRequestsAllowed before their thread starts end here
      // without any event.
      if (!fRequests.Contains(currentJob)) {
        return;
      }
      IPHostEntry entry = null;
      try {
        entry = Dns.GetHostEntry(currentJob.Host);
      }
      catch (Exception ex) {
        string errMsg = "Could not resolve remote host: " + ComponentException.Describe(ex);
        ComponentException error = new ComponentException(102, errMsg);
        LookUpComplete(currentJob, error);
        return;
      }

      IPAddress[] addresses = entry.AddressList;
      string hostName = entry.HostName;

      string addressResult = "";
      //Prefer an address that belongs to one of the local adapters.
      StringBuilder ipReport = new StringBuilder();
      var selected4 = (string)null;
      var selected6 = (string)null;
      // The first pass picks an address that matches a local adapter's address with a non-empty
      // mask, IPv4 before IPv6, and it stops as soon as an IPv4 match is found.
      for (int i = 0; i < addresses.Length && selected4 == null; i++) {
        string adrtest = StripScope(addresses[i]);
        for (int j = 0; j < fAdapters.Count; j++) {
          AdapterInfo cachedAdapter = (AdapterInfo)fAdapters[j];
          if (adrtest.Equals(cachedAdapter.IpAddress) && !ByteUtil.IsEmpty(cachedAdapter.Mask)) {
            //Prefer IPv4, otherwise set IPv6.
            if (selected4 == null && addresses[i].AddressFamily == AddressFamily.InterNetwork) selected4 = adrtest;
            if (selected6 == null && addresses[i].AddressFamily == AddressFamily.InterNetworkV6) selected6 = adrtest;
          }
        }
      }
      if (selected4 != null) addressResult = selected4;
      else if (selected6 != null) addressResult = selected6;
      foreach(var address in addresses)
        if (address.AddressFamily == AddressFamily.InterNetwork) {
          if (ByteUtil.IsEmpty(addressResult)) addressResult = StripScope(address);
          else {
            if (ipReport.Length > 0) ipReport.Append(" ");
            ipReport.Append(StripScope(address));
          }
        }
      foreach(var address in addresses)  
        if(!(address.AddressFamily == AddressFamily.InterNetwork)) {
            if(ByteUtil.IsEmpty(addressResult)) addressResult = StripScope(address);
            else {
              if (ipReport.Length > 0) ipReport.Append(" ");
              ipReport.Append(StripScope(address));
            }
        }

      string addressReport = ipReport.ToString();
      string aliasesReport = String.Join(" ", entry.Aliases);
      lock (SyncRoot) {
        fReturnedHost = hostName;
        fLookupResult = addressResult;
        fAliases = aliasesReport;
        fAddresses = addressReport;
        // The queried value is echoed back in its own field, and the job's Result takes the value
        // resolved for it: a host name for type 1, an address for type 2.
        switch (currentJob.LookupType) {
          case 1://IpAddressToHost.
            fLookupResult = currentJob.Host;//Send back the IP address.
            currentJob.Result = fReturnedHost;//Set the host name.
            break;
          case 2://HostToIpAddress.
            fReturnedHost = currentJob.Host;//Send back the host.
            currentJob.Result = fLookupResult;//IP address.
            break;
          default:
            break;
        }
        //Finish function.
        LookUpComplete(currentJob, null);
      }
    }

    /// <summary>
    /// Reports an error, removes the job from the queue, then raises RequestComplete. A synchronous
    /// caller's error is also raised in the callback context. Completed is set last, so a waiting
    /// synchronous caller resumes only after the event has fired.
    /// </summary>
    private void LookUpComplete(LookupJob sender, ComponentException error) {
      if (error != null) {
        RaiseLastErrorMarshaled(error);
      }
      // Monitor locks are re-entrant, so this lock also works when called from inside the SyncRoot
      // lock held by LookUpHostThreaded.
      lock (SyncRoot) {
        fRequests.Remove(sender);
      }
      FireRequestComplete(sender.RequestId, error);

      if (error != null && sender.Synchronous) {
        RaiseLastErrorInsideCallback(error);
      }

      sender.Completed = true;//finish loop.
    }

    internal void BeginAddressToHost(string address) {
      lookupHost(address, 1, false);
    }
    internal string GetLookupResult() {
      lock (SyncRoot) {
        return fLookupResult;
      }
    }

    internal string GetAliases() {
      lock (SyncRoot) {
        return fAliases;
      }
    }

    internal void BeginHostToAddress(string hostname) {
      lookupHost(hostname, 2, false);
    }
    internal string GetReturnedHostname() {
      lock (SyncRoot) {
        return fReturnedHost;
      }
    }
    internal string GetLocalHostname() {
      try {
        return Dns.GetHostName();
      }
      catch (System.IO.IOException) {
        return "";
      }
    }

    internal string GetAddresses() {
      lock (SyncRoot) {
        return fAddresses;
      }
    }

    /// <summary>
    /// Drops the oldest pending jobs until at most value remain, with negative values treated as 0.
    /// Dropped jobs are skipped when their threads run.
    /// </summary>
    internal void SetMaxRequestsAllowed(int value) {
      if (value < 0) value = 0;
      lock (SyncRoot) {
        while (fRequests.Count > value) {
          fRequests.RemoveAt(0);
        }
      }
    }

    internal int GetPendingLookups() {
      lock (SyncRoot) {
        return fRequests.Count;
      }
    }

    /// <summary>
    /// Returns the number of request ids issued so far, not the number of completed lookups.
    /// </summary>
    internal int GetRequestsServiced() {
      lock (SyncRoot) {
        return fRequestNumber;
      }
    }

    internal string GetAdapterConnectionSuffix() {
      return fAdapterConnectionSuffix;
    }

    internal string GetArpSetting() {
      return fArpSetting;
    }

    internal void SetArpSetting(string value) {
      if (!SocketBase.IsWindows()) {
        throw new ComponentException(702, "Functionality not available on " + HostPlatform.GetOS() + ".");
      }
      fArpSetting = value;
      // The other settings are passed by reference so the native call can update them together
      // with the ARP setting.
      NativeMethods.ApplyArpSetting(value, ref this.fHostSetting, ref fAdapterConnectionSuffix, ref fDefaultTimeToLive);
    }

    internal int GetDefaultTimeToLive() {
      return fDefaultTimeToLive;
    }

    internal void SetDefaultTimeToLive(int value) {
      if (!SocketBase.IsWindows()) {
        throw new ComponentException(702, "Functionality not available on " + HostPlatform.GetOS() + ".");
      }
      fDefaultTimeToLive = value;
      NativeMethods.ApplyDefaultTimeToLive(value, ref this.fHostSetting, ref fAdapterConnectionSuffix, ref fArpSetting);
    }

    internal string GetHostSetting() {
      return this.fHostSetting;
    }

    internal void SetHostSetting(string value) {
      this.fHostSetting = value;
    }

    /// <summary>
    /// Success is reported as code 0 with "OK"; errors carry their own code and description.
    /// Nothing is raised when an EventSink is attached.
    /// </summary>
    internal void FireRequestComplete(int requestId, ComponentException error) {
      if (fPeer != null && EventSink == null) {
        if (error != null) {
          fPeer.FireRequestComplete(requestId, error.GetCode(), error.GetDescription());
        }
        else {
          fPeer.FireRequestComplete(requestId, 0, "OK");
        }
      }
    }

    public void ProcessDNSEntry(string name, int type, int ttl, int recordCount, string data, string data2, string resource, System.Collections.ArrayList dnsRecords) {
      if (fPeer != null) {
        fPeer.FireDNSCacheEntry(name, type, ttl, recordCount, data, data2, resource);
      }
    }

    public override void ReportError(int errorCode, string description) {
      if (fPeer != null) {
        fPeer.FireError(errorCode, description);
      }
    }

    /// <summary>
    /// Carries a lookup job onto its own background thread, so pending lookups do not keep the
    /// process alive.
    /// </summary>
    private sealed class LookupRequest {
      public LookupJob job;
      public NetInfoSocket owner;
      public LookupRequest() {
      }

      internal void LookupHost() {
        System.Threading.Thread.CurrentThread.IsBackground = true;
        owner.LookUpHostThreaded(job);
      }
    }
  }
}
