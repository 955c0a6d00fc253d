/*
 * Wraps a datagram socket (UDP unless a subclass overrides the socket and protocol type) with
 * property-style settings, host-name resolution and an asynchronous receive loop. Settings are
 * kept in fields while the channel is inactive and are pushed to the live socket where that is
 * possible. SetActive(true) calls Open, which creates or adopts a socket, binds it, applies the
 * stored options and starts BeginReceive. Each completed receive in OnReceiveCompleted copies the
 * datagram, passes it to OnDataReceived and starts the next receive. Send uses the readyToSend
 * flag and a thread-pool wait to handle would-block, and the resolve and receive callbacks run
 * inside lock(er), using resolveRequestId or the socket passed as async state to drop stale
 * completions.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Net;
using System.Net.Sockets;
using System.Net.NetworkInformation;
using System.Threading;

namespace MibParsing {
  internal class UdpChannel : ITimeoutProvider {
    #region Fields

    /// <summary>
    /// Size of each receive; Open allocates receiveBuffer with this length and BeginReceive passes
    /// it as the count, so it may only change while inactive.
    /// </summary>
    int    maxPacketSize = 4096;
    /// <summary>
    /// Replaced in Open with a buffer of maxPacketSize bytes; this initial array is not used for
    /// receives.
    /// </summary>
    byte[] receiveBuffer = new byte[4096];
    string remoteHost = "";
    int    remotePort = 0;
    string localHost = "";
    int    localPort = 0;
    bool   active = false;
    /// <summary>
    /// When this starts at 0, the check against 2048 in ApplySocketOptions leaves the operating
    /// system's default buffer in place.
    /// </summary>
    int    inBufferSize = (PlatformInfo.f() < 6) ? (64 * 1024) : 0;
    int    outBufferSize = (PlatformInfo.f() < 6) ? (64 * 1024) : 0;
    bool receiveEnabled = true;
    bool connectToRemote  = false;
    bool dontRoute = false;
    protected bool UseIPv6 = false;

    /// <summary>
    /// Set by the UseIPv6 option: 0 means IPv4, 1 means IPv6, and 2 lets UseIPv6 follow the family
    /// of whichever local or remote address is resolved or parsed.
    /// </summary>
    protected int AddressFamilyMode = 0;
    /// <summary>
    /// Gate for Send: false while a send is in progress, after a would-block until
    /// WaitUntilWritable clears it, and whenever no socket is open.
    /// </summary>
    bool   readyToSend = false;
    protected int TimeToLive = 0;
    bool reuseAddress = false;
    bool dontFragment = false;
    protected int TypeOfService       = 0;
    protected Int16 TrafficType     = 0;
    protected int OptionValue       = 0;
    protected IntPtr NativeHandle     = IntPtr.Zero;
    protected int PendingCount = 0;
  

    System.AsyncCallback localHostResolvedCallback = null;
    System.AsyncCallback remoteHostResolvedCallback = null;
    System.AsyncCallback receiveCallback = null;
	WaitCallback waitWritableCallback = null;

    /// <summary>
    /// Increased by every SetLocalHost and SetRemoteHost call and passed as the DNS async state, so
    /// a resolve callback from an earlier request sees a different id and returns without writing
    /// anything.
    /// </summary>
    int resolveRequestId = 0;

    protected System.Net.Sockets.Socket ActiveSocket = null;

    protected System.Net.IPAddress LocalAddress      = null;
    protected System.Net.EndPoint LocalEndPoint       = null;
    protected System.Net.IPAddress RemoteAddress      = null;
    protected System.Net.EndPoint RemoteEndPoint       = null;
    protected System.Net.EndPoint ReceiveEndPoint       = null;

    System.Net.IPAddress destinationAddress                = null;
    /// <summary>
    /// Unknown has the value -1, so ResolveAddressFamily falls back to the UseIPv6 choice until the
    /// AddressFamily option stores a non-negative value.
    /// </summary>
    System.Net.Sockets.AddressFamily addressFamily    = AddressFamily.Unknown;
    /// <summary>
    /// When true, receives use the message-from form so that destinationAddress can be filled from
    /// the packet information.
    /// </summary>
    bool capturePacketInfo                                = false;
    IntPtr reservedHandle                              = IntPtr.Zero;
    int reservedValue                              = 0;

    #endregion

    #region Constructors and Destructors

    /// <summary>
    /// The four delegates are created once here so that every async call reuses the same instances.
    /// </summary>
    internal UdpChannel(object owner) : base(owner) {
      localHostResolvedCallback = new System.AsyncCallback(this.OnLocalHostResolved);
      remoteHostResolvedCallback = new System.AsyncCallback(this.OnRemoteHostResolved);
      receiveCallback = new System.AsyncCallback(OnReceiveCompleted);
      waitWritableCallback  = new WaitCallback(WaitUntilWritable);
	}

    /// <summary>
    /// Dispose of this object (sockets, etc.)
    /// </summary>
    public override void Dispose(bool disposing) {
      // The base is disposed first; the native QoS handle is released only if one was opened.
      base.Dispose(disposing);

      if(NativeHandle != IntPtr.Zero)
        QosHelper.CloseQosHandle(ref NativeHandle);
    }
    #endregion

    #region Internal Methods
    /// <summary>
    /// Gets or sets the properties of the control (internal use only).
    /// </summary>
    protected internal override string GetOption(ISettings option) {
      // Each branch follows one pattern: when option.g() is false the value is applied and an
      // empty string is returned; otherwise the current value is returned as text.
      if(option.E("MaxPacketSize")) {
        if(!option.g()) {
          SetMaxPacketSize(option.I());
          return "";
        }
        else {
          return "" + GetMaxPacketSize();
        }
      }
      else if(option.E("InBufferSize")) {
        if(!option.g()) {
          SetInBufferSize(option.I());
          return "";
        }
        else {
          return "" + GetInBufferSize();
        }
      }
      else if(option.E("OutBufferSize")) {
        if(!option.g()) {
          SetOutBufferSize(option.I());
          return "";
        }
        else {
          return "" + GetOutBufferSize();
        }
      }
      else if(option.E("AbsoluteTimeout")) {
        if(!option.g()) {
          ((ITimeoutProvider)this).i(option.T());
          return "";
        }
        else {
          return "" + B();
        }
      }
      else if(option.E("TimeToLive")) {
        if(!option.g()) {
            // No return here, so the setter reaches the empty-string return at the end of the
            // method.
            SetTimeToLive(option.I());
        }
        else {
          return "" + this.GetTimeToLive();
        }
      }
      else if(option.E("QOSFlags")) {
        if(!option.g()) {
          SetTypeOfService(option.I());
          return "";
        }
        else {
          return "" + GetTypeOfService();
        }
      }
      else if(option.E("ShareLocalPort")) {
        if(!option.g()) {
          SetReuseAddress(option.T());
          return "";
        }
        else {
          return "" + GetReuseAddress();
        }
      }
      else if(option.E("SocketHandle")) {
        if(!option.g()) {
          // The value from option.c() is cast to a Socket in SetSocket, so any other object type
          // fails there with a cast error.
          SetSocket(option.c());
          return "";
        }
        else {
          return "" + GetSocket();
        }
      }
      else if(option.E("UseIPv6")) {
        if(option.g()) {
          return "" + UseIPv6;
        }
        else {
          // Example: "2" gives UseIPv6 true and mode 2 (family follows the resolved addresses);
          // any other value goes through option.T(), and true gives mode 1 while false gives mode
          // 0.
          if (option.c().Trim().Equals("" + 2)) {
              UseIPv6 = true;
              AddressFamilyMode = 2;
          }
          else {
              UseIPv6 = option.T();
              AddressFamilyMode = (UseIPv6 ? 1 : 0);
          }
        }
      }
      else if(option.E("QOSTrafficType")) {
        if(option.g()) {
          return "" + TrafficType;
        }
        else {
          // Known class names map to the values 0 to 5; any other text is parsed with option.I()
          // and truncated to Int16.
          if (EngineIdBuilder.g(option.c(), "BestEffort"))
            TrafficType = 0;
          else if (EngineIdBuilder.g(option.c(), "Background"))
            TrafficType = 1;
          else if (EngineIdBuilder.g(option.c(), "ExcellentEffort"))
            TrafficType = 2;
          else if (EngineIdBuilder.g(option.c(), "AudioVideo"))
            TrafficType = 3;
          else if (EngineIdBuilder.g(option.c(), "Voice"))
            TrafficType = 4;
          else if (EngineIdBuilder.g(option.c(), "Control"))
            TrafficType = 5;
          else          
            TrafficType = (Int16)option.I();
        }
      }
      else if(option.E("CaptureIPPacketInfo")) {
        if(option.g()) {
          return "" + capturePacketInfo;
        }
        else {
          capturePacketInfo = option.T();
        }
      }
      else if(option.E("DestinationAddress")) {
        // Read-only: a set request falls through to the empty return, and the value is only filled
        // by receives made while packet capture is on.
        if(option.g()) {
          return destinationAddress == null ? "" : destinationAddress.ToString();
        }
      }
      else if (option.E("")) {
        if (option.g()) {
          return "" + OptionValue;
        }
        else {
          OptionValue = option.I();
        }
      }
      else if(option.E("LocalHost")) {
        if(option.g()) {
          return GetLocalAddressString();
        }
        else {
          this.SetLocalHost(option.c());
        }
      }
      else if(option.E("LocalPort")) {
        if(option.g()) {
          return "" + GetLocalPort();
        }
        else {
          SetLocalPort(option.I());
        }
      }
      else if(option.E("AddressFamily")) {
        if(option.g()) {
          return "" + (int)addressFamily;
        }
        else {
          // The integer is cast without a range check; ResolveAddressFamily uses it whenever it is
          // non-negative.
          addressFamily = (System.Net.Sockets.AddressFamily)option.I();
        }
      }
      else if(option.E("DontFragment")) {
        if (option.g()) {
            return "" + dontFragment;
        }
        // Only stored here; Open applies it when it creates a new socket, so changing it while
        // active has no effect on the current socket.
        dontFragment = option.T();
      }
      else
        return base.GetOption(option);

      return "";
    }

    /// <summary>
    /// An active socket is closed before the new one is adopted, but the active flag stays as it
    /// is; a later Open sees a non-null ActiveSocket and reads its endpoints instead of creating
    /// and binding one.
    /// </summary>
    internal void SetSocket(object socket) {
      lock(er) {
        if(active)
          CloseSocket();

        ActiveSocket = (System.Net.Sockets.Socket)socket;
      }
    }
    internal object GetSocket() {
      return ActiveSocket;
    }
    /// <summary>
    /// While inactive, or if the socket query throws, the last stored value is returned unchanged.
    /// </summary>
    internal virtual int GetTimeToLive() {
      if(active) {
        try {
          TimeToLive = (int)ActiveSocket.GetSocketOption(ActiveSocket.AddressFamily == AddressFamily.InterNetworkV6 ? SocketOptionLevel.IPv6 : SocketOptionLevel.IP, SocketOptionName.ReuseAddress);
        }
        catch {
          return TimeToLive;
        }
      }
      return TimeToLive;
    }

    internal virtual void SetTimeToLive(int value) {
      // Clamping example: -5 or 300 is stored as 255, and 64 is stored as 64; the socket is only
      // touched when the channel is active and the requested value is non-zero.
      TimeToLive = ((value < 0) || (value > 255)) ? 255 : value;
      if (active && value != 0) {
          try {
              ActiveSocket.SetSocketOption((ActiveSocket.AddressFamily == AddressFamily.InterNetworkV6 ? SocketOptionLevel.IPv6 : SocketOptionLevel.IP), SocketOptionName.ReuseAddress, value);
          }
          catch (Exception e) {
              string errstr = "Cold not set TimetoLive: " + SnmpException.a(e);
              throw new SnmpException(700, errstr);
          }
      }
    }
    /// <summary>
    /// Reads back the live socket value when active, so the field reflects what the stack accepted;
    /// on failure it keeps the cached value.
    /// </summary>
    internal int GetTypeOfService() {
      if(active) {
        try {
          TypeOfService = (int)ActiveSocket.GetSocketOption(ActiveSocket.AddressFamily == AddressFamily.InterNetworkV6 ? SocketOptionLevel.IPv6 : SocketOptionLevel.IP, SocketOptionName.TypeOfService);
        }
        catch {
          return TypeOfService;
        }
      }

      return TypeOfService;
    }

    /// <summary>
    /// The field is updated before the socket call, so the new value is kept for the next Open even
    /// if applying it to the live socket throws.
    /// </summary>
    internal void SetTypeOfService(int value) {
      TypeOfService = value;
      if(active) {
        try {
          ActiveSocket.SetSocketOption(ActiveSocket.AddressFamily == AddressFamily.InterNetworkV6 ? SocketOptionLevel.IPv6 : SocketOptionLevel.IP, SocketOptionName.TypeOfService, value);
        }
        catch(Exception e) {
          string errstr = "Could not set QOSFlags: " + SnmpException.a(e);
          throw new SnmpException(700, errstr);
        }
      }
    }

    /// <summary>
    /// The base close runs before the socket is shut down, and both happen inside one lock so that
    /// callbacks cannot run between them.
    /// </summary>
    internal override void Close() {
      lock(er) {
        base.Close();
        CloseSocket();
      }
    }
    /// <summary>
    /// Open runs before active is set, so an exception from Open leaves active false; deactivating
    /// an inactive channel only sets the flag.
    /// </summary>
    internal void SetActive(bool value) {
      lock (er) {
        if (value) {
          if (IsActive())
            throw new SnmpException(104, "Control is already Active.");

          Open();
        }
        else {
          if (IsActive())
            CloseSocket();
        }

        active = value;
      }
    }
    internal virtual bool IsActive() {
      lock(er) {
        return active;
      }
    }
    /// <summary>
    /// Each option is tried on its own: if setting one fails, its field is refreshed from the
    /// socket so getters report the real value, and the remaining options are still applied.
    /// </summary>
    protected virtual void ApplySocketOptions() {
        try {
            if (inBufferSize > 2048) // never set buffers smaller then the default.
                ActiveSocket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReceiveBuffer, inBufferSize);
        }
        catch {
            try {
                inBufferSize = (int)ActiveSocket.GetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReceiveBuffer);
            }
            catch { }
        }
        try {
            if (outBufferSize > 2048) // never set buffers smaller then the default.
                ActiveSocket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.SendBuffer, outBufferSize);
        }
        catch {
            try {
                outBufferSize = (int)ActiveSocket.GetSocketOption(SocketOptionLevel.Socket, SocketOptionName.SendBuffer);
            }
            catch { }
        }
        try {
            if (dontRoute)
                ActiveSocket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.DontRoute, dontRoute);
        }
        catch {
            try {
                dontRoute = (bool)ActiveSocket.GetSocketOption(SocketOptionLevel.Socket, SocketOptionName.DontRoute);
            }
            catch { }
        }

        try {
            // The option level follows the socket's actual family, not UseIPv6, so an adopted IPv6
            // socket gets the IPv6 level.
            ActiveSocket.SetSocketOption(ActiveSocket.AddressFamily == AddressFamily.InterNetworkV6 ? SocketOptionLevel.IPv6 : SocketOptionLevel.IP, SocketOptionName.TypeOfService, TypeOfService);
        }
        catch {
            try {
                TypeOfService = (int)ActiveSocket.GetSocketOption(ActiveSocket.AddressFamily == AddressFamily.InterNetworkV6 ? SocketOptionLevel.IPv6 : SocketOptionLevel.IP, SocketOptionName.TypeOfService);
            }
            catch { }
        }
        try {
            // Routed through SetTimeToLive so that the same 0 to 255 clamping applies to the
            // stored value.
            SetTimeToLive(TimeToLive);
        }
        catch {
            TimeToLive = GetTimeToLive();
        }

        // Unlike the steps above, this part is not wrapped in try/catch, so a failure here reaches
        // the catch in Open, which closes the socket and throws an SnmpException.
        bool broadcastEnabled = (0 != (int)ActiveSocket.GetSocketOption(SocketOptionLevel.Socket, SocketOptionName.Broadcast));
        bool broadcastMismatch = (broadcastEnabled != IsBroadcast());
        if (broadcastMismatch) ActiveSocket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.Broadcast, IsBroadcast() ? 1 : 0);
    }

    /// <summary>
    /// Hook for subclasses: when true, Open binds an IPv6 socket to a link-local address from
    /// FindLinkLocalAddress instead of IPv6Any.
    /// </summary>
    protected virtual bool PreferLinkLocal() {
        return false;
    }

    /// <summary>
    /// With a remote scope id, returns the collected address with the same scope id; otherwise
    /// returns the first address whose text starts with "f" that is neither loopback nor an
    /// fe80::5efe address. If nothing matches in either case it throws error 118.
    /// </summary>
    protected System.Net.IPAddress FindLinkLocalAddress() {
        long scopeId = (RemoteAddress == null ? 0 : RemoteAddress.ScopeId);
        System.Collections.ArrayList ips = AddressCollector.n(true);
        if (scopeId > 0) {
            for (int i = 0; i < ips.Count; i++) {
                System.Net.IPAddress ip = (System.Net.IPAddress)ips[i];
                if (scopeId == ip.ScopeId)
                    return ip;
            }
        }
        else { // try and pick one
            // make sure we're returning a valid address. "fe80::5efe.*" returns a not valid address.
            // UNIX returns a lower case 'fe80::5004' so use StartsWith. Could be 'fe80::5efe:192.168.71.1%6'
            for (int i = 0; i < ips.Count; i++) {
                System.Net.IPAddress ip = (System.Net.IPAddress)ips[i];
                string ipStr = ip.ToString();
                if (!(ipStr.StartsWith("f")))
                    continue;
                if (ipStr.EndsWith("::1") || ipStr.IndexOf("::1%") > -1) // win is ::1%8 ; unix is ::1
                    continue;
                if (ipStr.StartsWith("fe80::5efe"))
                    continue;

                return ip;
            }
            
        }
        string errstr = "Could not find a valid IPv6 link local address.";
        throw new SnmpException(118, errstr);
    }
    protected virtual bool CanReceive() {
        return true;
    }

    protected bool IsBroadcast() {
      return (RemoteAddress == System.Net.IPAddress.Broadcast);
    }

    protected virtual void ValidateRemoteEndPoint() {
      if(RemoteEndPoint == null) {
        if(RemoteAddress == null)
          throw new SnmpException(102, "The RemoteHost address is invalid.");
        if(remotePort == 0) {
          string m = "RemotePort can't be zero. Please specify a valid service port number.";
          throw new SnmpException(116, m);
        }
        RemoteEndPoint = new System.Net.IPEndPoint(RemoteAddress, remotePort);
      }
    }
    /// <summary>
    /// In IPv6 mode this returns an empty name, so Open leaves LocalAddress unset and later binds
    /// to IPv6Any or a link-local address.
    /// </summary>
    protected virtual string GetLocalHostName() {
      if(UseIPv6)
        return "";
      else
        return System.Net.Dns.GetHostName();
    }
    protected virtual System.Net.Sockets.AddressFamily ResolveAddressFamily() {
      if((int)addressFamily >= 0)
        return addressFamily;
      else {
        if(UseIPv6)
          return System.Net.Sockets.AddressFamily.InterNetworkV6;
        else
          return System.Net.Sockets.AddressFamily.InterNetwork;
      }
    }
    protected virtual System.Net.Sockets.SocketType GetSocketType() {
      return System.Net.Sockets.SocketType.Dgram;
    }
    protected virtual System.Net.Sockets.ProtocolType GetProtocolType() {
      return System.Net.Sockets.ProtocolType.Udp;
    }
    /// <summary>
    /// A new socket is configured in a fixed order: reuse and don't-fragment before Bind (where
    /// they must be set), then the local address, Bind, the remaining options and an optional
    /// Connect. Any failure closes the socket and is rethrown as an SnmpException.
    /// </summary>
    protected virtual void Open() {
      try {
        if(ActiveSocket == null) {
          ActiveSocket = new System.Net.Sockets.Socket(this.ResolveAddressFamily(), this.GetSocketType(), this.GetProtocolType());

          if(reuseAddress)
            ActiveSocket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, 1);

          if(dontFragment)
            ActiveSocket.SetSocketOption(SocketOptionLevel.IP, SocketOptionName.DontFragment, 1);
            
          // With no local host configured, the machine's host name is resolved through
          // SetLocalHost; this can block until the DNS callback sets LocalAddress.
          if (LocalAddress == null && localHost.Length == 0) {
            this.SetLocalHost(GetLocalHostName());
          }

          if (LocalAddress == null) {
            if (UseIPv6) {
                if (PreferLinkLocal())
                    LocalAddress = FindLinkLocalAddress();
                else
                    LocalAddress = System.Net.IPAddress.IPv6Any; //iv4 stacks would accept ipv6 packets
            }
            else
                LocalAddress = System.Net.IPAddress.Any;
          }

          // A localPort of 0 lets the stack choose a port; GetLocalPort reports the chosen one
          // while the channel is active.
          LocalEndPoint = new System.Net.IPEndPoint(LocalAddress, localPort);
          ActiveSocket.Bind(LocalEndPoint);


          ApplySocketOptions();

          if (connectToRemote) {
            ValidateRemoteEndPoint();
            ActiveSocket.Connect(RemoteEndPoint);
          }
        }
        else {
          // An adopted socket is used as it is: its existing endpoints are copied and none of the
          // stored options are applied.
          LocalEndPoint = ActiveSocket.LocalEndPoint;
          RemoteEndPoint = ActiveSocket.RemoteEndPoint;
        }

        // Non-blocking mode is what makes SendTo raise the would-block error that Send handles
        // with WaitUntilWritable.
        ActiveSocket.Blocking = false;
        ReceiveEndPoint = null;
        // A fresh buffer is allocated on every Open, so a new maxPacketSize takes effect at the
        // next activation.
        receiveBuffer = new byte[maxPacketSize];

        BeginReceive();
        readyToSend = true;
      }
      catch (Exception e) {
        CloseSocket();
        throw new SnmpException(e);
      }
    }
    /// <summary>
    /// Shutdown and Close failures are both ignored so that the fields are always reset; the
    /// pending receive then completes against a socket that is no longer ActiveSocket and is
    /// dropped.
    /// </summary>
    protected virtual void CloseSocket() {
      if(ActiveSocket != null) {
        //shutdown the socket
        try {
          ActiveSocket.Shutdown(SocketShutdown.Both);
        }
        catch {
        }

        //close the socket
        try {
            ActiveSocket.Close();
        }
        catch {
        }
      }
      ActiveSocket = null;
      readyToSend  = false;
    }

    /// <summary>
    /// Only allowed while inactive because Open decides whether to call Connect.
    /// </summary>
    internal void SetConnectToRemote(bool value) {
      lock(er) {
        if(active)
          throw new SnmpException(117, "Cannot change the property while control is Active.");
        connectToRemote = value;
      }
    }
    internal bool GetConnectToRemote() {
      return connectToRemote;
    }

    internal void SetMaxPacketSize(int value) {
      lock(er) {
        if(active)
          throw new SnmpException(112, "Cannot change the MaxPacketSize while control is Active.");
        maxPacketSize = value;
      }
    }

    internal int GetMaxPacketSize() {
      return maxPacketSize;
    }

    /// <summary>
    /// A null or empty buffer returns silently. The readyToSend check comes before the active
    /// check, so an inactive channel (where readyToSend is false) reports error 135 rather than
    /// 109.
    /// </summary>
    internal virtual void Send(byte[] buffer,int offset,int count) {
      if (buffer == null || count == 0)
          return;

        lock (er) {
            if (!readyToSend)
                throw new SnmpException(135, "Operation would block.");

            if (!(active))
                throw new SnmpException(109, "Control must be Active for this operation.");

            try {
                // Cleared for the duration of the send so that a concurrent caller gets error 135
                // instead of sending at the same time.
                readyToSend = false;

                ValidateRemoteEndPoint();
                ActiveSocket.SendTo(buffer, offset, count, SocketFlags.None, RemoteEndPoint);
                ((ITimeoutProvider)this).w(count);

                readyToSend = true;
            }
            catch (Exception e) {
                // On a would-block, readyToSend stays false and a thread-pool item polls the
                // current socket until it is writable. Other errors restore readyToSend before
                // rethrowing.
                if ((e is SocketException) && ((SocketException)e).ErrorCode == 10035) { // would block
                   // the network stream is blocked -- retry until it can take more bytes
                    ThreadPool.QueueUserWorkItem(waitWritableCallback, ActiveSocket);
                    throw new SnmpException(135, "Operation would block.");
                }
                else {
                    readyToSend = true;
                    throw new SnmpException(e);
                }
            }
        }
    }

        /// <summary>
        /// Runs on a thread-pool thread. It polls in 10 ms steps until the socket is writable or
        /// has been replaced, then confirms under the lock that the socket is still current before
        /// it sets readyToSend and calls OnWritable.
        /// </summary>
        void WaitUntilWritable(Object obj) {
            Socket s = (Socket)obj;
            if ((ActiveSocket == null) || (s != ActiveSocket))
                return;

            while (!readyToSend && s == ActiveSocket) { // spin until the we get the go ahead to send bytes
                try {
                    readyToSend = ActiveSocket.Poll(10000, SelectMode.SelectWrite);
                    // Calls y(1) after each poll; exceptions from the poll are swallowed and the
                    // loop continues until the socket is writable or replaced.
                    this.y(1);
                }
                catch (Exception ) { }
            }

            lock (er) {
                if (s != ActiveSocket) // socket was closed by user before the thread could complete
                    return;
                readyToSend = true;
                try {
                    // Exceptions from the subclass hook are swallowed so that the lock body still
                    // reaches the DictionaryHelper call.
                    OnWritable();
                }
                catch {}
                DictionaryHelper.c(er);
            }
        }

    internal virtual void SendAll(byte[] buffer) {
      if(buffer == null || buffer.Length == 0)
        return;
      Send(buffer, 0, buffer.Length);
    }

    public bool GetReuseAddress() {
      return reuseAddress;
    }
    /// <summary>
    /// Only stored; Open applies it to a newly created socket before Bind, so a change while active
    /// does not reach the current socket.
    /// </summary>
    public void SetReuseAddress(bool value) {
      reuseAddress = value;
    }

    /// <summary>
    /// While active, values of 2048 or less are not sent to the socket but are still stored; a
    /// failure with a larger value throws error 700 and leaves the old stored value.
    /// </summary>
    internal void SetInBufferSize(int value) {
      lock(er) {
        if(active) {
          try {
            if (value > 2048) // never set buffers smaller then the default.
                ActiveSocket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReceiveBuffer, value);
          }
          catch(Exception e) {
            string errstr = "Could not set InBufferSize: " + SnmpException.a(e);
            throw new SnmpException(700, errstr);
          }
        }

        inBufferSize = value;
      }
    }
    internal int GetInBufferSize() {
      return inBufferSize;
    }

   internal void SetOutBufferSize(int value) {
      lock(er) {
        if(active) {
          try {
            if (value > 2048) // never set buffers smaller then the default.
                ActiveSocket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.SendBuffer, value);
          }
          catch(Exception e) {
            string errstr = "Could not set OutBufferSize: " + SnmpException.a(e);
            throw new SnmpException(700, errstr);
          }
        }

        outBufferSize = value;
      }
    }

    internal int GetOutBufferSize() {
      return outBufferSize;
    }

    /// <summary>
    /// Clears the cached local address first, so an empty host means "not set" and lets Open fall
    /// back to the host name or the any-address.
    /// </summary>
    internal void SetLocalHost(string host) {
      lock(er) {
        if(active)
          throw new SnmpException(107, "Cannot change the LocalHost while control is Active.");

        ++resolveRequestId;
        LocalAddress     = null;
        LocalEndPoint     = null;
        localHost     = host != null ? host : "";
        if(localHost.Length == 0)
          return;
        IPAddress tmpAddr;
        // A literal address is used directly with no DNS lookup; in mode 2 it also switches
        // UseIPv6 to the literal's family.
        if(IPAddress.TryParse(host, out tmpAddr)) {
          LocalAddress = tmpAddr;
          if(AddressFamilyMode == 2)
            this.UseIPv6 = LocalAddress.AddressFamily == AddressFamily.InterNetworkV6;
        }
        else {
          base.l();
          // The current request id is the async state; the loop calls y(100) until
          // OnLocalHostResolved sets LocalAddress.
          System.Net.Dns.BeginGetHostEntry(localHost,localHostResolvedCallback,resolveRequestId);
          while(LocalAddress == null) {
            ((ITimeoutProvider)this).y(100);
          }
        }
      }
    }

    internal void OnLocalHostResolved(System.IAsyncResult result) {
      lock (er) {
        if (!resolveRequestId.Equals(result.AsyncState))
          return;

          try {
              IPHostEntry hostEntry;
              hostEntry = Dns.EndGetHostEntry(result);
              LocalAddress = hostEntry.AddressList[0];

              for (int i = 0; i < hostEntry.AddressList.Length; i++) {
                  if (hostEntry.AddressList[i].AddressFamily == (UseIPv6 ? AddressFamily.InterNetworkV6 : AddressFamily.InterNetwork)) {
                      LocalAddress = hostEntry.AddressList[i];
                      break;
                  }
              }

              if (AddressFamilyMode == 2)
                  this.UseIPv6 = LocalAddress.AddressFamily == AddressFamily.InterNetworkV6;

              // localHost is replaced with the resolved address text, so later reads see the
              // address and not the name.
              localHost = LocalAddress.ToString();
          }
          catch (Exception ex) {
              // Failures are stored in H instead of being thrown, because this runs on a callback
              // thread.
              H = new SnmpException(ex);
          }
          DictionaryHelper.c(er);
      }
    }
    /// <summary>
    /// While active, reports the address the socket is actually bound to; otherwise it returns
    /// GetLocalHostName(), not the stored localHost.
    /// </summary>
    internal string GetLocalAddressString() {
      lock(er) {
        if(active)
          return ((System.Net.IPEndPoint)ActiveSocket.LocalEndPoint).Address.ToString();
        return GetLocalHostName();
      }
    }
    internal void SetLocalPort(int value) {
      lock(er) {
        if(active)
          throw new SnmpException(106, "Cannot change the LocalPort at this time. A connection is in progress.");

        LocalEndPoint     = null;
        localPort     = value;
      }
    }
    /// <summary>
    /// While active, returns the bound port, which differs from localPort when 0 was requested.
    /// </summary>
    internal int GetLocalPort() {
      lock (er) {
        if (active)
          return ((System.Net.IPEndPoint)ActiveSocket.LocalEndPoint).Port;
        return localPort;
      }
    }
    /// <summary>
    /// Unlike the local settings, this may change while active as long as the socket is not
    /// connected; later sends use the new endpoint.
    /// </summary>
    public virtual void SetRemoteHost(string host) {
        lock (er) {
            if (active && connectToRemote)
                throw new SnmpException(101, "Cannot change the RemoteHost at this time. A connection is in progress.");

            ++resolveRequestId;
            RemoteAddress = null;
            RemoteEndPoint = null;
            remoteHost = host != null ? host : "";

            if (remoteHost.Length == 0) // just clearing it out...
                return; // don't throw here.

            // Broadcast is switched off on a live socket first, so moving away from a broadcast
            // destination does not leave it enabled.
            if(ActiveSocket != null) {
              int opt = (int)ActiveSocket.GetSocketOption(SocketOptionLevel.Socket, SocketOptionName.Broadcast);
              if(opt != 0) // reset broadcast previously on default remote to 0
                ActiveSocket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.Broadcast, 0);
            }
          
            if(host.Equals("255.255.255.255")) {
              RemoteAddress = System.Net.IPAddress.Broadcast;
              if(ActiveSocket != null) {
                int opt = (int)ActiveSocket.GetSocketOption(SocketOptionLevel.Socket, SocketOptionName.Broadcast);
                if(opt != 1) // set broadcast to 1 for specified broadcast destination
                  ActiveSocket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.Broadcast, 1);
              }
              return;
            }
          IPAddress tmpAddr;
          if(IPAddress.TryParse(remoteHost, out tmpAddr)) {
              RemoteAddress = tmpAddr;
              // In mode 2 the remote family decides UseIPv6, and a local address of the other
              // family is dropped so that Open picks a matching one.
              if (AddressFamilyMode == 2) {
                  UseIPv6 = RemoteAddress.AddressFamily == AddressFamily.InterNetworkV6;
                  if (LocalAddress != null && LocalAddress.AddressFamily != RemoteAddress.AddressFamily)
                      LocalAddress = null;
              }
            return;
          }
          // H is cleared so that the wait below ends either on a resolved address or on an error
          // set by the callback.
          H = null;
          System.Net.Dns.BeginGetHostEntry(remoteHost,remoteHostResolvedCallback,resolveRequestId);
          while(RemoteAddress == null && H == null) {
            ((ITimeoutProvider)this).y(100);
          }
        }
      }


    internal void OnRemoteHostResolved(System.IAsyncResult result) {
      lock (er) {
        if (!resolveRequestId.Equals(result.AsyncState))
          return;
        try {
            IPHostEntry hostEntry;
            hostEntry = Dns.EndGetHostEntry(result);

            // Only an address of the family chosen by UseIPv6 is accepted; there is no fallback to
            // the first entry as on the local side.
            for (int i = 0; i < hostEntry.AddressList.Length; i++) {
                if (hostEntry.AddressList[i].AddressFamily == (UseIPv6 ? AddressFamily.InterNetworkV6 : AddressFamily.InterNetwork)) {
                    RemoteAddress = hostEntry.AddressList[i];
                    break;
                }
            }

            if (AddressFamilyMode == 2 && RemoteAddress != null) {
                UseIPv6 = RemoteAddress.AddressFamily == AddressFamily.InterNetworkV6;
                if (LocalAddress != null && LocalAddress.AddressFamily != RemoteAddress.AddressFamily)
                    LocalAddress = null;
            }

            // This exception is caught just below and stored in H, which also ends the wait in
            // SetRemoteHost.
            if (RemoteAddress == null)
                throw new SnmpException(102, (UseIPv6 ? "IPv6 address" : "Address") + " not found for specified host.");

            remoteHost = RemoteAddress.ToString();
          }
          catch (Exception ex) {
              H = new SnmpException(ex);
          }
          DictionaryHelper.c(er);
      }
    }

    internal string GetRemoteHost() {
      return remoteHost;
    }

    /// <summary>
    /// Clears the cached endpoint so that ValidateRemoteEndPoint rebuilds it with the new port.
    /// </summary>
    internal void SetRemotePort(int value) {
      lock(er) {
        if(active && connectToRemote)
          throw new SnmpException(100, "Cannot change the RemotePort at this time. A connection is in progress.");
        RemoteEndPoint = null;
        remotePort     = value;
      }
    }
    internal int GetRemotePort() {
      return remotePort;
    }

    /// <summary>
    /// Setting this to false makes OnReceiveCompleted hold each completed datagram, checking every
    /// 100 ms, until it is set back to true or the socket changes.
    /// </summary>
    public virtual void SetReceiveEnabled(bool value) {
        lock (er) {
            receiveEnabled = value;
            DictionaryHelper.c(er);
        }
    }
    public virtual bool GetReceiveEnabled() {
      return receiveEnabled;
    }
    /// <summary>
    /// Retries until an async receive is started or the socket is gone, reporting each failure
    /// through NotifyError. The socket is the async state so the completion can detect that it
    /// belongs to a closed socket.
    /// </summary>
    internal void BeginReceive() {
        bool asyncStarted = false; 
        while (ActiveSocket != null && !asyncStarted) {
        try {
            if (UseIPv6) {
              // The placeholder endpoint must match the socket's family; the completion overwrites
              // it with the sender's address.
              ReceiveEndPoint = new System.Net.IPEndPoint(System.Net.IPAddress.IPv6Any, 0);

            }
            else {
              ReceiveEndPoint = new System.Net.IPEndPoint(System.Net.IPAddress.Any, 0);
            }
            if (capturePacketInfo) {
                ActiveSocket.BeginReceiveMessageFrom(receiveBuffer, 0, maxPacketSize, SocketFlags.None, ref ReceiveEndPoint, receiveCallback, ActiveSocket);
            }
            else {
                ActiveSocket.BeginReceiveFrom(receiveBuffer, 0, maxPacketSize, SocketFlags.None, ref ReceiveEndPoint, receiveCallback, ActiveSocket);
            }
            asyncStarted = true;
        }          
        catch (Exception ex) {
            SnmpException e = new SnmpException(ex);
            NotifyError(e.GetErrorCode(), e.GetDescription());            
        }        
       }      
      }
    private void OnReceiveCompleted(System.IAsyncResult result) {
      lock(er) {
        // Completions from a socket that has since been closed or replaced are ignored, and no new
        // receive is started for them.
        if(!result.AsyncState.Equals(ActiveSocket))
          return;

        try {
          int len = 0;
          if(capturePacketInfo) {
            IPPacketInformation tmpInfo;
            SocketFlags flags = SocketFlags.None;
            len = ActiveSocket.EndReceiveMessageFrom(result, ref flags, ref ReceiveEndPoint, out tmpInfo);
            destinationAddress  = tmpInfo.Address;
          }
          else
            len = ActiveSocket.EndReceiveFrom(result, ref ReceiveEndPoint);

          while(!receiveEnabled) { // turn off event handling
            DictionaryHelper.MonitorWait(er,100);
            if(!result.AsyncState.Equals(ActiveSocket)) // socket has been closed while in wait state.
              return;
          }

          // The data is copied out because receiveBuffer is reused by the next receive. Example: a
          // 37-byte datagram becomes a 37-byte array regardless of maxPacketSize.
          byte[] info = new byte[len];
          Array.Copy(receiveBuffer, 0, info, 0, len);

          ((ITimeoutProvider)this).w(len);
          IPEndPoint tmpEndPoint = (IPEndPoint)ReceiveEndPoint;
          string datagramAddress = tmpEndPoint.Address.ToString();
          int datagramPort       = tmpEndPoint.Port;
          
          OnDataReceived(info, datagramAddress, datagramPort);

          // The handler may have closed or replaced the socket; in that case no new receive is
          // started on the stale state.
          if(!result.AsyncState.Equals(ActiveSocket))
            return;
        }
        catch (Exception e) {
          if(e is SocketException) {
            int ErrorCode = ((SocketException)e).ErrorCode;
            switch(ErrorCode) {
              // These two codes are ignored, and the receive is simply started again below.
              case(10035): // Would block
              case(10038): // Operation performed on a socket handle that was not a valid socket.
                break;
              case(10054): // Not bound to any inteface with service running or that port.
                ReportError(ErrorCode, "Destination unreachable (service unavailable?).");
                break;
              default:
                ReportError(ErrorCode, "Winsock error in recv()");
                break;
            }
          }
        }

        // Reached after both success and handled errors, keeping one receive outstanding while the
        // socket is open.
        BeginReceive();
      }
    }
    /// <summary>
    /// Hook for subclasses to change how receive errors are reported; by default it forwards to
    /// NotifyError, which does nothing in this class.
    /// </summary>
    public virtual void ReportError(int ErrorCode, string Origin) {
      NotifyError(ErrorCode, Origin);
    }
    /// <summary>
    /// Empty hook that subclasses override to handle a received datagram; it runs inside the lock
    /// on the receive callback thread.
    /// </summary>
    public virtual void OnDataReceived(byte[] DatagramData, string DatagramAddress, int DatagramPort) {
    }
    /// <summary>
    /// Empty hook that subclasses override; WaitUntilWritable calls it once a blocked socket can
    /// accept data again.
    /// </summary>
    public virtual void OnWritable() {
    }
    #endregion

    #region Event Handlers
    public override void NotifyError(int ErrorCode, string Description) {
    }

    #endregion

  }
}
