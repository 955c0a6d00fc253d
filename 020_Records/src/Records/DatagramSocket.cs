using System;
using System.Collections;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;

namespace Records {
internal class DatagramSocket : ClientBase  {
  #region Base Members

  protected bool IsFramework40() {
    if (System.Environment.Version.ToString().StartsWith("4.0.30319", System.StringComparison.Ordinal)) {
      return true;
    } else
      return false;
  }
  protected bool IsFramework45() {
    return (System.Environment.Version.Major >= 8);
  }
  //' data buffer (Receive) 
  private int maxPacketSize = 4096;
  private byte[] receiveBuffer = new byte[4096];

  //' remote host name 
  private string remoteHost = "";
  private string requestedRemoteHost = "";
  //' remote port number 
  private int remotePort = 0;
  //' local host name 
  private string localHost = "";
  //' local port number 
  private int localPort = 0;
  //' active status 
  private bool active = false;
  //' receive buffer size 
  private int inBufferSize = PlatformInfo2.GetWindowsMajorVersion() < 6 ? 65536 : 0;
  //' send buffer size 
  private int outBufferSize = PlatformInfo2.GetWindowsMajorVersion() < 6 ? 65536 : 0;
  //' incoming data is accepted 
  private bool acceptData = true;
  //' socket is connected to the remote endpoint 
  private bool connected = false;
  //' don't use routing 
  private bool dontRoute = false;
  protected bool useIPv6 = false;
  protected int ipVersionMode = 0;
  //' ready to send 
  private bool readyToSend = false;
  //' time to live 
  protected int timeToLive = 0;
  //' port reusability flag 
  private bool shareLocalPort = false;
  protected bool dontFragment = false;
  //' Quality of service 
  protected int qosFlags = 0;
  protected Int16 qosTrafficType = 0;
  protected int qosDscpValue = 0;
  protected IntPtr nativeHandle = IntPtr.Zero;
  protected int reservedOption = 0;
  protected bool headerIncluded = false;
  protected int logLevel = 1;
  //' event args used for receiving 
  private SocketAsyncEventArgs receiveArgs = null;
  protected SocketAsyncEventArgs sendArgs = new SocketAsyncEventArgs();
  protected AwaitableSocketArgs sendAwaitable = null;
  private int resolveCount = 0;
  //' the datagram socket 
  protected Socket socket = null;
  //' (internal) local IP address 
  protected IPAddress localAddress = null;
  //' (internal) local EndPoint 
  protected EndPoint localEndPoint = null;
  //' (internal) remote host IP address 
  protected IPAddress remoteAddress = null;
  protected EndPoint remoteEndPoint = null;
  //' (internal) end from which the data came 
  protected EndPoint sourceEndPoint = null;
  private IPAddress destinationAddress = null;
  private AddressFamily addressFamily = AddressFamily.Unknown;
  private bool captureIPPacketInfo = false;
  protected bool delayHostResolution = true;
  protected bool recreateSendArgs = true;
  private IntPtr reservedHandle = IntPtr.Zero;
  #endregion // Base Members



  #region Constructor / Destructor

  internal DatagramSocket(object owner) : base(owner) {
    sendAwaitable = new AwaitableSocketArgs(sendArgs);
    recreateSendArgs = IsFramework40();
  }


  public virtual async Task ResetAsync() {
    reset();
  }  //ResetAsync

  public virtual void Reset() {
    reset();
  }  //Reset

  //'' reset internal component members 
  protected internal virtual void reset() {
    maxPacketSize = 4096;
    receiveBuffer = new byte[4096];
    remoteHost = "";
    remotePort = 0;
    localHost = "";
    localPort = 0;
    active = false;
    inBufferSize = PlatformInfo2.GetWindowsMajorVersion() < 6 ? 65536 : 0;
    outBufferSize = PlatformInfo2.GetWindowsMajorVersion() < 6 ? 65536 : 0;
    acceptData = true;
    connected = false;
    dontRoute = false;
    useIPv6 = false;
    readyToSend = false;
    timeToLive = 0;
    shareLocalPort = false;
    qosFlags = 0;
    qosTrafficType = 0;
    qosDscpValue = 0;
    nativeHandle = IntPtr.Zero;
    reservedOption = 0;
    resolveCount = 0;
    socket = null;
    localAddress = null;
    localEndPoint = null;
    remoteAddress = null;
    remoteEndPoint = null;
    sourceEndPoint = null;
    destinationAddress = null;
    addressFamily = AddressFamily.Unknown;
    captureIPPacketInfo = false;
  }  //reset

  public override void Dispose(bool disposing) {
    base.Dispose(disposing);
    if (EmptyArrays.IsWindows() && nativeHandle != IntPtr.Zero)
      NativeHelper.Free(ref nativeHandle);
  }  //Dispose
  #endregion // Constructor / Destructor



  #region BaseEvents

  //' configuration settings handler 
  protected internal override async Task<string> ConfigAsync(ReadRequest request) {
    string strResult;

    if (request.IsKey("MaxPacketSize") || request.IsKey("MaxMessageSize")) {
      if (!request.IsQuery()) {
        SetMaxPacketSize(request.GetInt());
        strResult = "";
      } else
        strResult = GetMaxPacketSize().ToString() ?? "";
    } else if (request.IsKey("InBufferSize")) {
      if (!request.IsQuery()) {
        SetInBufferSize(request.GetInt());
        strResult = "";
      } else
        strResult = GetInBufferSize().ToString() ?? "";
    } else if (request.IsKey("OutBufferSize")) {
      if (!request.IsQuery()) {
        SetOutBufferSize(request.GetInt());
        strResult = "";
      } else
        strResult = GetOutBufferSize().ToString() ?? "";
    } else if (request.IsKey("AbsoluteTimeout")) {
      if (!request.IsQuery()) {
        ((ClientBase)this).SetAbsoluteTimeout(request.GetBool());
        strResult = "";
      } else
        strResult = ((ClientBase)this).GetAbsoluteTimeout().ToString() ?? "";
    } else if (request.IsKey("TimeToLive")) {
      if (!request.IsQuery()) {
        SetTimeToLive(request.GetInt());
        strResult = "";
      } else
        strResult = GetTimeToLive().ToString() ?? "";
    } else if (request.IsKey("QOSFlags")) {
      if (!request.IsQuery()) {
        SetQosFlags(request.GetInt());
        strResult = "";
      } else
        strResult = GetQosFlags().ToString() ?? "";
    } else if (request.IsKey("ShareLocalPort")) {
      if (!request.IsQuery()) {
        SetShareLocalPort(request.GetBool());
        strResult = "";
      } else
        strResult = GetShareLocalPort().ToString() ?? "";
    } else if (request.IsKey("SocketHandle")) {
      if (!request.IsQuery()) {
        SetSocket(request.GetObject());
        strResult = "";
      } else
        strResult = GetSocket()?.ToString() ?? "";
    } else if (request.IsKey("UseIPv6")) {
      if (request.IsQuery()) {
        strResult = useIPv6.ToString() ?? "";
      } else {
        //' value 2 selects both address families 
        if (request.GetValue().Trim().Equals(2.ToString() ?? "")) {
          useIPv6 = true;
          ipVersionMode = 2;
        } else {
          useIPv6 = request.GetBool();
          ipVersionMode = (useIPv6 ? 1 : 0);
        }
        strResult = "";
      }
    } else if (request.IsKey("QOSTrafficType")) {
      if (request.IsQuery()) {
        strResult = qosTrafficType.ToString() ?? "";
      } else {
        if (!EmptyArrays.IsWindows())
          throw new TlsException(702, "QOSTrafficType is not supported on this operating system.");
        if ((TextHelper.EqualsIgnoreCase(request.GetValue(), "BestEffort"))) {
          qosTrafficType = 0;
        } else if ((TextHelper.EqualsIgnoreCase(request.GetValue(), "Background"))) {
          qosTrafficType = 1;
        } else if ((TextHelper.EqualsIgnoreCase(request.GetValue(), "ExcellentEffort"))) {
          qosTrafficType = 2;
        } else if ((TextHelper.EqualsIgnoreCase(request.GetValue(), "AudioVideo"))) {
          qosTrafficType = 3;
        } else if ((TextHelper.EqualsIgnoreCase(request.GetValue(), "Voice"))) {
          qosTrafficType = 4;
        } else if ((TextHelper.EqualsIgnoreCase(request.GetValue(), "Control"))) {
          qosTrafficType = 5;
        } else {
          qosTrafficType = (short)request.GetInt();
        }
        strResult = "";
      }
    } else if (request.IsKey("CaptureIPPacketInfo")) {
      if (request.IsQuery()) {
        strResult = captureIPPacketInfo ? "True" : "False";
      } else {
        captureIPPacketInfo = request.GetBool();
        strResult = "";
      }
    } else if (request.IsKey("DestinationAddress")) {
      if (request.IsQuery()) {
        strResult = destinationAddress == null ? "" : destinationAddress.ToString();
      } else
        strResult = "";
    } else if (request.IsKey("QOSDSCPValue")) {
      if (request.IsQuery()) {
        strResult = qosDscpValue.ToString() ?? "";
      } else {
        if (!EmptyArrays.IsWindows())
          throw new TlsException(702, "QOSDSCPValue is not supported on this operating system.");
        qosDscpValue = request.GetInt();
        strResult = "";
      }
    } else if (request.IsKey("LocalHost")) {
      if (request.IsQuery()) {
        strResult = GetLocalHost();
      } else {
        SetLocalHost(request.GetValue());
        strResult = "";
      }
    } else if (request.IsKey("LocalPort")) {
      if (request.IsQuery()) {
        strResult = GetLocalPort().ToString() ?? "";
      } else {
        SetLocalPort(request.GetInt());
        strResult = "";
      }
    } else if (request.IsKey("LogLevel")) {
      if (request.IsQuery()) {
        strResult = GetLogLevel().ToString() ?? "";
      } else {
        SetLogLevel(request.GetInt());
        strResult = "";
      }
    } else if (request.IsKey("AddressFamily")) {
      if (request.IsQuery()) {
        strResult = ((int)addressFamily).ToString() ?? "";
      } else {
        addressFamily = (AddressFamily)request.GetInt();
        strResult = "";
      }
    } else if (request.IsKey("DontFragment")) {
      if (request.IsQuery()) {
        strResult = dontFragment ? "True" : "False";
      } else {
        dontFragment = request.GetBool();
        strResult = "";
      }
    } else if (request.IsKey("DelayHostResolution")) {
      if (request.IsQuery()) {
        strResult = delayHostResolution ? "True" : "False";
      } else {
        delayHostResolution = request.GetBool();
        strResult = "";
      }
    } else {
      strResult = await base.ConfigAsync(request);
    }
    return strResult;
  }  //ConfigAsync

  #endregion // BaseEvents



  #region BaseMethods

  //' (internal) assign the socket to be used 
  internal void SetSocket(object value) {
    if (active) {
      CloseSocket();
    }

    socket = ((Socket)value);
  }  //SetSocket



  //' (internal) used to retrieve the underlying socket if any 
  internal object GetSocket() {
    return socket;
  }  //GetSocket



  //' asynchronously called..
  public virtual async Task SendAsync(byte[] data) {
    await SendBufferAsync(data, 0, data.Length);
  }

  //' asynchronously called..
  public virtual async Task SendDataAsync(byte[] data) {
    await SendBufferAsync(data, 0, data.Length);
  }

  //' asynchronously called..
  public virtual async Task SendAsync(byte[] data, int offset, int length) {
    await SendBufferAsync(data, offset, length);
  }

  //' asynchronously called..
  public virtual async Task SendTextAsync(string text) {
    await SendBytesAsync(EncodingHelper.GetBytes(text, ((EmptyArrays)this).GetEncoding()));
  }  //SendTextAsync

  #endregion // BaseMethods



  #region TimeToLive / QOSFlags

  //' read the time to live 
  internal virtual int GetTimeToLive() {
    if (active) {
      try {
        timeToLive = (int)socket.GetSocketOption((socket.AddressFamily == AddressFamily.InterNetworkV6) ? SocketOptionLevel.IPv6 : SocketOptionLevel.IP, SocketOptionName.IpTimeToLive);
      } catch {
      }
    }
    return timeToLive;
  }  //GetTimeToLive



  //' write the time to live 
  internal virtual void SetTimeToLive(int value) {
    timeToLive = (value < 0 || value > 255) ? 255 : value;

    if (socket != null && value != 0) {
      try {
        socket.SetSocketOption((socket.AddressFamily == AddressFamily.InterNetworkV6) ? SocketOptionLevel.IPv6 : SocketOptionLevel.IP, SocketOptionName.IpTimeToLive, value);
      } catch (Exception e) {
        string strErrorStr = "Could not set TimetoLive: " + TlsException.GetErrorText(e);
        throw new TlsException(700, strErrorStr);
      }
    }
  }  //SetTimeToLive



  //' read the QOS flags 
  internal int GetQosFlags() {
    if (active) {
      try {
        qosFlags = (int)socket.GetSocketOption((socket.AddressFamily == AddressFamily.InterNetworkV6) ? SocketOptionLevel.IPv6 : SocketOptionLevel.IP, SocketOptionName.TypeOfService);
      } catch {
      }
    }
    return qosFlags;
  }  //GetQosFlags



  //' write the QOS flags 
  internal void SetQosFlags(int value) {
    qosFlags = value;

    if (active) {
      try {
        socket.SetSocketOption((socket.AddressFamily == AddressFamily.InterNetworkV6) ? SocketOptionLevel.IPv6 : SocketOptionLevel.IP, SocketOptionName.TypeOfService, value);
      } catch (Exception e) {
        string strErrorStr = "Could not set QOSFlags: " + TlsException.GetErrorText(e);
        throw new TlsException(700, strErrorStr);
      }
    }
  }  //SetQosFlags

  #endregion



  #region Activation

  //' close the component and its socket 
  internal override async Task CloseAsync() {
    await base.CloseAsync();
    CloseSocket();
  }  //CloseAsync


  public virtual async Task ActivateAsync() {
    await SetActiveAsync(true);
  }  //ActivateAsync


  public virtual async Task DeactivateAsync() {
    await SetActiveAsync(false);
  }  //DeactivateAsync


  //' set the active status of the component 
  public virtual async Task SetActiveAsync(bool value) {
    if ((value)) {
      if (IsActive()) {
        //' component already active 
        throw (new TlsException(104, "Control is already Active."));
      }

      await OpenSocketAsync();
    } else {
      if (IsActive()) {
        CloseSocket();
      }
    }

    active = value;
  }  //SetActiveAsync


  public virtual bool IsActive() {
    return active;
  }  //IsActive

  #endregion



  #region SocketOptions

  //' set required startup socket options 
  protected virtual void ApplySocketOptions() {
    //' increase receive buffer size if required 
    try {
      if ((inBufferSize > 2048)) {
        socket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReceiveBuffer, inBufferSize);
      }
    } catch {
      //' ignore errors and read back the actual size 
      try {
        inBufferSize = (int)socket.GetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReceiveBuffer);
      } catch {
      }
    }

    //' increase send buffer size if required 
    try {
      if ((outBufferSize > 2048)) {
        socket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.SendBuffer, outBufferSize);
      }
    } catch {
      //' ignore errors and read back the actual size 
      try {
        outBufferSize = (int)socket.GetSocketOption(SocketOptionLevel.Socket, SocketOptionName.SendBuffer);
      } catch {
      }
    }

    //' reflect state of "don't use routing" 
    try {
      if ((dontRoute)) {
        socket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.DontRoute, dontRoute);
      }
    } catch {
      try {
        dontRoute = (bool)socket.GetSocketOption(SocketOptionLevel.Socket, SocketOptionName.DontRoute);
      } catch {
      }
    }

    //' apply the QOS flags 
    try {
      socket.SetSocketOption((socket.AddressFamily == AddressFamily.InterNetworkV6) ? SocketOptionLevel.IPv6 : SocketOptionLevel.IP, SocketOptionName.TypeOfService, qosFlags);
    } catch {
      try {
        qosFlags = (int)socket.GetSocketOption(useIPv6 ? SocketOptionLevel.IPv6 : SocketOptionLevel.IP, SocketOptionName.TypeOfService);
      } catch {
      }
    }

    //' set TimeToLive 
    try {
      SetTimeToLive(timeToLive);
    } catch {
      timeToLive = GetTimeToLive();
    }

    //' ensure broadcast option is correctly set 
    bool broadcastEnabled = ((int)socket.GetSocketOption(SocketOptionLevel.Socket, SocketOptionName.Broadcast) != 0);
    if ((broadcastEnabled != IsBroadcast())) {
      socket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.Broadcast, ((IsBroadcast()) ? 1 : 0));
    }
  }  //ApplySocketOptions



  //' whether an IPv6 link local address should be used for binding 
  protected virtual bool UseLinkLocalAddress() {
    return false;
  }  //UseLinkLocalAddress



  //' find the IPv6 link local address matching the remote scope 
  protected IPAddress FindLinkLocalAddress() {
    long scopeId = ((remoteAddress == null) ? 0 : remoteAddress.ScopeId);
    ArrayList ipList = NetworkInfo.GetLocalAddresses(true);
    string strErrorStr;

    if (scopeId > 0) {
      for (int i = 0; i < ipList.Count; i++) {
        IPAddress ip = ((IPAddress)ipList[i]);
        if (scopeId == ip.ScopeId) {
          return ip;
        }
      }
    } else {
      // try to find a fe80 address..
      for (int i = 0; i < ipList.Count; i++) {
        IPAddress ip = ((IPAddress)ipList[i]);
        string ipStr = ip.ToString();
        if (ipStr.StartsWith("f", System.StringComparison.Ordinal) == false) {
          continue;
        }

        if ((ipStr.EndsWith("::1", System.StringComparison.Ordinal) ||
                    ipStr.IndexOf("::1%", System.StringComparison.Ordinal) > -1)) {
          continue;
        }
        if ((ipStr.StartsWith("fe80::5efe", System.StringComparison.Ordinal) == true)) {
          continue;
        }

        return ip;
      }
    }

    strErrorStr = "Could not find a valid IPv6 link local address.";
    throw new TlsException(118, strErrorStr);
  }  //FindLinkLocalAddress



  protected virtual bool CanSend() {
    return true;
  }  //CanSend



  //' retrieve broadcast property 
  protected bool IsBroadcast() {
    return ((object)remoteAddress == (object)IPAddress.Broadcast);
  }  //IsBroadcast

  #endregion



  #region Socket

  //' build the remote endpoint, resolving the remote host if required 
  protected virtual async Task ResolveRemoteEndPointAsync() {
    if (remoteEndPoint == null) {
      if ((delayHostResolution)) {
        await SetRemoteHostAsync(remoteHost);
      }

      if ((remoteAddress == null)) {
        throw new TlsException(102, "The RemoteHost address is invalid.");
      }

      //' check that remote port was specified 
      if ((remotePort == 0)) {
        string strErrorStr = "RemotePort can't be zero. Please specify a valid service port number.";
        throw new TlsException(116, strErrorStr);
      }

      //' create an endpoint to use for later access 
      remoteEndPoint = new IPEndPoint(remoteAddress, remotePort);
    }
  }  //ResolveRemoteEndPointAsync



  //' default local host name 
  protected virtual string GetDefaultLocalHost() {
    if (useIPv6) {
      return "";
    } else
      return Dns.GetHostName();
  }  //GetDefaultLocalHost



  protected virtual AddressFamily GetAddressFamily() {
    if (!((int)addressFamily < 0))
      return addressFamily;
    else if (useIPv6) {
      return AddressFamily.InterNetworkV6;
    } else
      return AddressFamily.InterNetwork;
  }  //GetAddressFamily



  protected virtual SocketType GetSocketType() {
    return SocketType.Dgram;
  }  //GetSocketType



  protected virtual ProtocolType GetProtocolType() {
    return ProtocolType.Udp;
  }  //GetProtocolType



  //' open the socket asynchronously... 
  protected virtual async Task OpenSocketAsync() {
    try {
      if ((socket == null)) {
        socket = new Socket(GetAddressFamily(), GetSocketType(), GetProtocolType());

        //' raw IPv6 sockets with the header included use the IP protocol 
        if (((GetAddressFamily() == AddressFamily.InterNetworkV6) && (GetProtocolType() == ProtocolType.IcmpV6))
                  && (headerIncluded)) {
          socket = new Socket(GetAddressFamily(), GetSocketType(), ProtocolType.IP);
        }

        if ((shareLocalPort)) {
          socket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, 1);
        }

        if ((dontFragment)) {
          socket.SetSocketOption(SocketOptionLevel.IP, SocketOptionName.DontFragment, 1);
        }

        if ((headerIncluded)) {
          socket.SetSocketOption(((GetAddressFamily() == AddressFamily.InterNetworkV6) ? SocketOptionLevel.IPv6 : SocketOptionLevel.IP), SocketOptionName.HeaderIncluded, 1);
        }

        //' if no local host was given, choose one that matches the remote host 
        if (((localAddress == null) && (localHost.Length == 0))) {
          if ((!useIPv6 && (remoteHost.Equals("127.0.0.1") || remoteHost.Equals("localhost")))) {
            SetLocalHost("127.0.0.1");
          } else if ((useIPv6 && (remoteHost.Equals("::1") || remoteHost.Equals("0:0:0:0:0:0:0:1")))) {
            SetLocalHost("::1");
          } else {
            SetLocalHost(GetDefaultLocalHost());
          }
        }

        if ((localAddress == null)) {
          if ((useIPv6)) {
            if ((UseLinkLocalAddress())) {
              localAddress = FindLinkLocalAddress();
            } else {
              localAddress = IPAddress.IPv6Any;
            }
          } else {
            localAddress = IPAddress.Any;
          }
        }

        //' bind the socket to the specified local ip:port 
        localEndPoint = new IPEndPoint(localAddress, localPort);
        socket.Bind(localEndPoint);

        ApplySocketOptions();

        if ((connected)) {
          await ResolveRemoteEndPointAsync();

          socket.Connect(remoteEndPoint);
        }
      } else {
        //' socket already created by a higher-level control 
        localEndPoint = socket.LocalEndPoint;
        remoteEndPoint = socket.RemoteEndPoint;
      }

      // prepare asynchronous op.
      socket.Blocking = false;
      sourceEndPoint = null;

      //' allocate empty buffer for receiving data 
      receiveBuffer = new byte[maxPacketSize];

      StartReceive();

      //' signal ok to write 
      readyToSend = true;
    } catch (Exception e) {
      //' close socket on any error 
      CloseSocket();

      //' pass on error 
      throw (new TlsException(e));
    }
  }  //OpenSocketAsync



  //' shut down and release the socket 
  protected virtual void CloseSocket() {
    if (socket != null) {
      try {
        socket.Shutdown(SocketShutdown.Both);
      } catch {
      }
      try {
        socket.Close();
      } catch {
      }
    }
    socket = null;
    readyToSend = false;
  }  //CloseSocket

  #endregion



  #region Connected

  internal void SetConnected(bool value) {
    if (active) {
      //' throw an error if the control is currently active 
      throw (new TlsException(117, "Cannot change the property while control is Active."));
    }
    connected = value;
  }  //SetConnected



  internal bool GetConnected() {
    return connected;
  }  //GetConnected

  #endregion



  #region MaxPacketSize

  //' determine the maximum incoming packet size property 
  internal void SetMaxPacketSize(int value) {
    if (active) {
      //' throw an error if the control is currently active 
      throw (new TlsException(112, "Cannot change the MaxPacketSize while control is Active."));
    }

    maxPacketSize = value;
  }  //SetMaxPacketSize


  //' returns the incoming maximum packet size 
  internal int GetMaxPacketSize() {
    return maxPacketSize;
  }  //GetMaxPacketSize

  #endregion



  #region SendMessage

  //' send datagram with chosen payload asynchronously.. 
  public virtual async Task SendBufferAsync(byte[] data, int offset, int length) {
    if ((data == null || length == 0)) {
      return;
    }
    if ((!readyToSend)) {
      throw (new TlsException(135, "Operation would block."));
    }
    if ((!active)) {
      throw (new TlsException(109, "Control must be Active for this operation."));
    }

    try {
      //this indicates that the state of the operation is set to busy..
      readyToSend = false;

      // resolve remote endpoint..
      await ResolveRemoteEndPointAsync();

      if (recreateSendArgs || IsFramework45()) {
        sendArgs = new SocketAsyncEventArgs();
        sendAwaitable = new AwaitableSocketArgs(sendArgs);
      }

      sendArgs.SetBuffer(data, offset, length);
      sendArgs.SocketFlags = SocketFlags.None;
      sendArgs.RemoteEndPoint = remoteEndPoint;

      // wait until the datagram has been handed to the socket..
      await SocketAwaiterFactory.SendToAsync(socket, sendAwaitable);

      UpdateActivity(length);

      //this indicates that the state of the operation is set to done..
      readyToSend = true;
    } catch (Exception ex) {
      //' would block: wait for writability in a worker thread 
      if (ex is SocketException && TlsException.GetErrorCode(ex) == 10035) {
        new Thread(new ThreadStart(WaitForWritable)).Start();
        throw (new TlsException(135, "Operation would block."));
      }

      readyToSend = true;

      throw (new TlsException(ex));
    }
  }  //SendBufferAsync



  //' (internal) check asynchronously writability 
  private async Task WaitForWritableAsync(object owner) {
    if (socket == null || owner != (object)socket) {
      return;
    }

    while (!readyToSend) {
      try {
        // timeout is specified in microseconds
        readyToSend = socket.Poll(10000, SelectMode.SelectWrite);

        // yield execution flow
        await base.WaitAsync(1);
      } catch (Exception) {
        // do nothing 
      }
    }

    if (owner != (object)socket) {
      return;
    }

    //' signal readiness to write 
    readyToSend = true;
    try {
      OnReadyToSend();
    } catch {
      //ignore the event handler exception 
    }
  }  //WaitForWritableAsync



  //' asynchronously called..
  public virtual async Task SendBytesAsync(byte[] data) {
    if ((data == null || data.Length == 0)) {
      return;
    }
    await SendBufferAsync(data, 0, data.Length);
  }  //SendBytesAsync

  #endregion



  #region ShareLocalPort / LogLevel

  public bool GetShareLocalPort() {
    return shareLocalPort;
  }  //GetShareLocalPort


  public void SetShareLocalPort(bool value) {
    shareLocalPort = value;
  }  //SetShareLocalPort


  public override int GetLogLevel() {
    return logLevel;
  }  //GetLogLevel


  public override void SetLogLevel(int value) {
    logLevel = value;
  }  //SetLogLevel

  #endregion



  #region InBufferSize

  //' determine the in buffer size property 
  internal void SetInBufferSize(int value) {
    if (active) {
      try {
        if (value > 2048) {
          socket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReceiveBuffer, value);
        }
      } catch (Exception e) {
        string strErrorStr = "Could not set InBufferSize: " + TlsException.GetErrorText(e);
        throw new TlsException(700, strErrorStr);
      }
    }
    inBufferSize = value;
  }  //SetInBufferSize



  //' this is the input buffer size 
  internal int GetInBufferSize() {
    return inBufferSize;
  }  //GetInBufferSize



  //' determine the output buffer size property 
  internal void SetOutBufferSize(int value) {
    if (active) {
      try {
        if (value > 2048) {
          socket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.SendBuffer, value);
        }
      } catch (Exception e) {
        string strErrorStr = "Could not set OutBufferSize: " + TlsException.GetErrorText(e);
        throw new TlsException(700, strErrorStr);
      }
    }
    outBufferSize = value;
  }  //SetOutBufferSize



  //' this is the output (transmission buffer size) 
  internal int GetOutBufferSize() {
    return outBufferSize;
  }  //GetOutBufferSize

  #endregion



  #region LocalHost

  //' control setting the localhost property 
  internal void SetLocalHost(string value) {
    AsyncHelper.RunSync(SetLocalHostAsync(value));
  }  //SetLocalHost

  //' helper function - DNS resolver 
  internal async Task SetLocalHostAsync(string value) {
    if ((active)) {
      //' throw an error if the control is currently active 
      throw (new TlsException(107, "Cannot change the LocalHost while control is Active."));
    }

    resolveCount = (resolveCount + 1);
    localAddress = null;
    localEndPoint = null;
    localHost = ((value != null) ? value : "");

    if ((localHost.Length == 0)) {
      return;
    }

    // if it is an IP address, simply store the parsed address
    if ((IPAddress.TryParse(value, out localAddress))) {
      if ((ipVersionMode == 2)) {
        useIPv6 = localAddress.AddressFamily == AddressFamily.InterNetworkV6;
      }
      return;
    }

    // otherwise, resolve the hostname
    PrepareResolve();
    IPHostEntry addr = await Dns.GetHostEntryAsync(localHost);
    ApplyLocalHostEntry(addr);
  }  //SetLocalHostAsync



  //' pick the local address from a resolved host entry 
  private void ApplyLocalHostEntry(IPHostEntry entry) {
    localAddress = entry.AddressList[0]; //default to the first anyway..
    for (int i = 0; i < entry.AddressList.Length; i++) {
      if ((int)(entry.AddressList[i]).AddressFamily == (useIPv6 ? 23 : 2)) {
        localAddress = entry.AddressList[i];
        break;
      }
    }
    if ((ipVersionMode == 2)) {
      useIPv6 = localAddress.AddressFamily == AddressFamily.InterNetworkV6;
    }
    localHost = localAddress.ToString();
  }  //ApplyLocalHostEntry



  //' (internal) access host ip 
  internal string GetLocalHost() {
    if (active && (socket != null)) {
      //' determine the effective local bound ip address 
      return ((IPEndPoint)(socket.LocalEndPoint)).Address.ToString();
    } else
      return GetDefaultLocalHost();
  }  //GetLocalHost



  internal void SetLocalPort(int value) {
    if (active) {
      //' throw an error if the control is currently active 
      throw (new TlsException(106, "Cannot change the LocalPort at this time. A connection is in progress."));
    }

    //' invalidate current local endpoint object
    localEndPoint = null;

    //' stores the local port number 
    localPort = value;
  }  //SetLocalPort



  // determine the local port 
  internal int GetLocalPort() {
    if (active) {
      //' determine the effective local bound port number
      return ((IPEndPoint)(socket.LocalEndPoint)).Port;
    } else {
      return localPort;
    }
  }  //GetLocalPort

  #endregion



  #region DNSPrefetch

  //' Caller to prefetch DNS entry for remote host.. 
  public async Task PrefetchDNSAsync() {
    await SetRemoteHostAsync(remoteHost);
  }//PrefetchDNSAsync
  #endregion



  #region RemoteHost

  //' determine the remotehost property
  public virtual void SetRemoteHost(string hostname) {
    if ((delayHostResolution)) {
      //' store the name only; it is resolved on first use 
      remoteHost = ((hostname != null) ? hostname : "");
      remoteAddress = null;
      remoteEndPoint = null;
    } else {
      AsyncHelper.RunSync(SetRemoteHostAsync(hostname));
    }
  }  //SetRemoteHost

  //' helper method to resolve remote host name if provided with a host name string.. 
  public virtual async Task SetRemoteHostAsync(string hostname) {
    if ((active && connected)) {
      throw (new TlsException(101, "Cannot change the RemoteHost at this time. A connection is in progress."));
    }

    resolveCount = (resolveCount + 1);
    remoteAddress = null;
    remoteEndPoint = null;
    remoteHost = ((hostname != null) ? hostname : "");
    requestedRemoteHost = remoteHost;

    //' if no hostname was supplied, nothing else to do 
    if ((remoteHost.Length == 0)) {
      return;
    }

    //' switch broadcast off before assigning a new destination 
    if ((socket != null)) {
      int broadcastOption = (int)socket.GetSocketOption(SocketOptionLevel.Socket, SocketOptionName.Broadcast);
      if ((broadcastOption != 0)) {
        socket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.Broadcast, 0);
      }
    }

    //' the broadcast address enables the broadcast option 
    if ((hostname.Equals("255.255.255.255"))) {
      remoteAddress = IPAddress.Broadcast;

      if ((socket != null)) {
        int broadcastOption = (int)socket.GetSocketOption(SocketOptionLevel.Socket, SocketOptionName.Broadcast);
        if ((broadcastOption != 1)) {
          socket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.Broadcast, 1);
        }
      }

      return;
    }

    // if it is an IP address, simply store the parsed address
    if ((IPAddress.TryParse(remoteHost, out remoteAddress))) {
      //' adjust the ip address family according to input if using 'both' ip family selection 
      if ((ipVersionMode == 2)) {
        useIPv6 = (remoteAddress.AddressFamily == AddressFamily.InterNetworkV6);

        if (localAddress != null && localAddress.AddressFamily != remoteAddress.AddressFamily) {
          localAddress = null;
        }
      }
      return;
    }

    // otherwise, resolve the hostname
    hostEntry = null;
    IPHostEntry addr = await Dns.GetHostEntryAsync(remoteHost);
    ApplyRemoteHostEntry(addr);
  }  //SetRemoteHostAsync



  //' pick the remote address from a resolved host entry 
  private void ApplyRemoteHostEntry(IPHostEntry entry) {
    for (int i = 0; i < entry.AddressList.Length; i++) {
      if ((int)(entry.AddressList[i]).AddressFamily == (useIPv6 ? 23 : 2)) {
        remoteAddress = entry.AddressList[i];
        break;
      }
    }

    if ((ipVersionMode == 2) && remoteAddress != null) {
      useIPv6 = remoteAddress.AddressFamily == AddressFamily.InterNetworkV6;

      if (localAddress != null && localAddress.AddressFamily != remoteAddress.AddressFamily) {
        localAddress = null;
      }
    }

    if ((remoteAddress == null)) {
      throw new TlsException(102, (useIPv6 ? "IPv6 address" : "Address") + " not found for specified host.");
    }
    remoteHost = remoteAddress.ToString();
  }  //ApplyRemoteHostEntry



  //' (internal) get the remote host 
  internal string GetRemoteHost() {
    return remoteHost;
  }  //GetRemoteHost


  //' returns the actually resolved IP address 
  internal string GetRemoteAddress() {
    //' resolve the IP address if not already done..
    if ((remoteAddress == null)) {
      AsyncHelper.RunSync(SetRemoteHostAsync(GetRemoteHost()));
    }

    return remoteAddress != null ? remoteAddress.ToString() : "";
  }  //GetRemoteAddress


  //' address from which the last datagram came 
  public string GetSourceAddress() {
    return sourceEndPoint != null ? ((IPEndPoint)(sourceEndPoint)).Address.ToString() : remoteHost;
  }  //GetSourceAddress

  #endregion



  #region RemotePort

  internal void SetRemotePort(int value) {
    if ((active && connected)) {
      throw (new TlsException(100, "Cannot change the RemotePort at this time. A connection is in progress."));
    }

    //' invalidate current remote endpoint object
    remoteEndPoint = null;

    //' stores the remote port number 
    remotePort = value;
  }  //SetRemotePort



  //' determine the remote port number 
  internal int GetRemotePort() {
    return remotePort;
  }  //GetRemotePort

  #endregion



  #region AcceptData

  public virtual async Task PauseDataAsync() {
    await SetAcceptDataAsync(false);
  }  //PauseDataAsync


  public virtual async Task ResumeDataAsync() {
    await SetAcceptDataAsync(true);
  }  //ResumeDataAsync


  public virtual async Task SetAcceptDataAsync(bool value) {
    acceptData = value;
  }  //SetAcceptDataAsync


  public virtual async Task<bool> GetAcceptDataAsync() {
    return IsAcceptingData();
  }  //GetAcceptDataAsync


  public virtual bool IsAcceptingData() {
    return acceptData;
  }  //IsAcceptingData

  #endregion



  #region Receive

  //' start an asynchronous receive on the socket 
  internal void StartReceive() {
    bool started = false;

    while (socket != null && !started) {
      try {
        if (useIPv6) {
          sourceEndPoint = new IPEndPoint(IPAddress.IPv6Any, 0);
        } else {
          sourceEndPoint = new IPEndPoint(IPAddress.Any, 0);
        }

        PrepareReceiveArgs(socket);
        receiveArgs.SetBuffer(receiveBuffer, 0, maxPacketSize);
        receiveArgs.RemoteEndPoint = sourceEndPoint;

        if (captureIPPacketInfo) {
          if (!socket.ReceiveMessageFromAsync(receiveArgs)) {
            OnReceiveCompleted(socket, receiveArgs);
          }
        } else {
          if (!socket.ReceiveFromAsync(receiveArgs)) {
            OnReceiveCompleted(socket, receiveArgs);
          }
        }

        started = true;
      } catch (Exception ex) {
        TlsException error = new TlsException(ex);
        OnError(error.GetCode(), error.GetText());
        return;
      }
    }
  }  //StartReceive



  //' create the receive event args for the given socket 
  private void PrepareReceiveArgs(object owner) {
    if (receiveArgs != null && receiveArgs.UserToken == owner) {
      return;
    }

    if (receiveArgs != null) {
      receiveArgs.Completed -= new EventHandler<SocketAsyncEventArgs>(OnReceiveCompleted);
      receiveArgs.Dispose();
      receiveArgs = null;
    }

    if (owner != null) {
      receiveArgs = new SocketAsyncEventArgs();
      receiveArgs.SocketFlags = SocketFlags.None;
      receiveArgs.Completed += new EventHandler<SocketAsyncEventArgs>(OnReceiveCompleted);
      receiveArgs.UserToken = owner;
    }
  }  //PrepareReceiveArgs



  //' called when a datagram has been received 
  private void OnReceiveCompleted(object sender, SocketAsyncEventArgs args) {
    if (args.UserToken != (object)socket) {
      return;
    }

    SocketException error = null;
    if (args.SocketError != SocketError.Success) {
      error = new SocketException((int)args.SocketError);
      if (error != null) {
        int code = TlsException.GetErrorCode(error);
        switch (code) {
          case 10035:
            break;
          case 10038:
            break;
          case 10054:
            FireError(code, "Destination unreachable (service unavailable?).");
            break;
          default:
            FireError(code, "Winsock error in recv()");
            break;
        }
      }
    }

    try {
      if (captureIPPacketInfo) {
        destinationAddress = args.ReceiveMessageFromPacketInfo.Address;
      }

      int count = args.BytesTransferred;
      byte[] buffer = args.Buffer;
      byte[] data = new byte[count];
      Array.Copy(buffer, data, count);

      //' wait while incoming data is paused 
      while (!acceptData) {
        AddressResolver.Wait(waitSignal, 100);
        if (sender != (object)socket) {
          return;
        }
      }

      UpdateActivity(count);

      IPEndPoint remote = (IPEndPoint)args.RemoteEndPoint;
      string sourceAddress = remote.Address.ToString();
      int sourcePort = remote.Port;
      sourceEndPoint = remote;

      AsyncHelper.RunSync(OnDataInAsync(data, sourceAddress, sourcePort));

      if (sender != (object)socket) {
        return;
      }
    } catch (Exception ex) {
      HandleError(new TlsException(ex, "DatagramSocket error in HandleReceive()"));
    }

    StartReceive();
  }  //OnReceiveCompleted



  public virtual void FireError(int code, string description) {
    OnError(code, description);
  }  //FireError



  //' override to handle incoming datagrams 
  public virtual async Task OnDataInAsync(byte[] data, string sourceAddress, int sourcePort) {
  }  //OnDataInAsync



  //' override to handle the ready to send condition 
  public virtual void OnReadyToSend() {
  }  //OnReadyToSend



  public override void OnError(int code, string description) {
  }  //OnError



  //' worker thread waiting for the socket to become writable 
  private async void WaitForWritable() {
    System.Threading.Thread.CurrentThread.IsBackground = true;

    await WaitForWritableAsync(socket);
  }  //WaitForWritable

  #endregion
}
}
