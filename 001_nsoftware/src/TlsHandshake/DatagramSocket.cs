/*
 * Runs a UDP endpoint over System.Net.Sockets, holding settings in fields until
 * SetActiveAsync(true) calls OpenSocketAsync, which creates or adopts the socket, binds it,
 * applies options, can connect it, and starts receiving. Receiving is a loop: BeginReceive posts
 * one receive, OnReceiveCompleted copies the datagram out, hands it to OnDatagramReceivedAsync and
 * posts the next. Each pass is tied to the current socket through the event args' UserToken, so
 * completions from a closed socket are dropped. Sends go through SendCoreAsync, which resolves the
 * remote end point lazily and is gated by readyToSend. In ipVersionMode 2, the family of each
 * parsed or resolved address decides whether IPv4 or IPv6 is used.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Net;
using System.Net.Sockets;
using System.Collections;
using System.Runtime.InteropServices;
using Common;
namespace TlsHandshake {
   internal class DatagramSocket : ExpectSession {
      /// <summary>
      /// Numeric codes carried by the MailException instances thrown below, so callers can match on
      /// the code through GetErrorCode instead of on the message text.
      /// </summary>
      public const int ErrorAlreadyActive = 104;
      public const int ErrorLocalPortLocked = 106;
      public const int ErrorLocalHostLocked = 107;
      public const int ErrorNotActive = 109;
      public const int ErrorMaxPacketSizeLocked = 112;
      public const int ErrorPropertyLocked = 117;
      public const int ErrorNoLinkLocalAddress = 118;
      public const int ErrorOperationFailed = 307;
      public const int ErrorOperationAborted = 308;
      public const int ErrorRemotePortLocked = 100;
      public const int ErrorRemoteHostLocked = 101;
      public const int ErrorHostNotFound = 102;
      public const int ErrorRemotePortZero = 116;
      public const int ErrorWouldBlock = 135;
      private int remotePort;
      private int localPort;
      /// <summary>
      /// Set only at the end of SetActiveAsync, after the socket has been opened or closed; many
      /// setters refuse changes or act on the live socket while it is true.
      /// </summary>
      private bool active;
      /// <summary>
      /// When true, OpenSocketAsync resolves the remote end point and connects the socket, and the
      /// remote host and port setters refuse changes while active; set through
      /// SetConnectionInProgress.
      /// </summary>
      private bool connected;
      private bool dontRoute;
      protected bool useIPv6;
      /// <summary>
      /// 0 to 3, taken from the UseIPv6 option; modes 1 and 2 turn on useIPv6, and mode 2 also
      /// opens a dual-mode socket and lets each parsed or resolved address switch useIPv6.
      /// </summary>
      protected int ipVersionMode;
      /// <summary>
      /// Gate for SendCoreAsync: cleared for the length of a send and by CloseSocket, set again
      /// when a send ends, at the end of OpenSocketAsync and by the write-poll thread.
      /// </summary>
      private bool readyToSend;
      protected int timeToLive;
      private bool shareLocalPort;
      protected bool dontFragment;
      protected int qosFlags;
      protected short qosTrafficType;
      protected int qosDscpValue;
      protected int qosReserved;
      protected bool reuseAddress;
      /// <summary>
      /// One reusable receive args object, tagged with its socket through UserToken;
      /// EnsureReceiveEventArgs replaces it when the socket changes and CloseSocket disposes it.
      /// </summary>
      private System.Net.Sockets.SocketAsyncEventArgs receiveEventArgs;
      protected SocketAwaitable receiveAwaiter;
      /// <summary>
      /// Incremented by each local or remote host change; the IAsyncResult callbacks compare it
      /// with AsyncState so a lookup that a later change has replaced is ignored.
      /// </summary>
      private int resolveGeneration;
      protected System.Net.Sockets.Socket socket;
      protected System.Net.IPAddress localAddress;
      protected System.Net.EndPoint localEndPoint;
      protected System.Net.IPAddress remoteAddress;
      protected System.Net.EndPoint remoteEndPoint;
      /// <summary>
      /// Placeholder end point handed to each receive, then replaced by the sender of the last
      /// datagram so GetRemoteHostAddress can report it.
      /// </summary>
      protected System.Net.EndPoint receiveEndPoint;
      /// <summary>
      /// Filled only while capturePacketInfo is on, from the packet info of the last datagram; the
      /// DestinationAddress option only reads it.
      /// </summary>
      private System.Net.IPAddress destinationAddress;
      private bool capturePacketInfo;
      /// <summary>
      /// An ordinal prefix test on the runtime version text; the constructor uses the result to set
      /// useLegacySendPath.
      /// </summary>
      protected bool IsRuntime4030319() {
         if(Environment.Version.ToString().StartsWith("4.0.30319", StringComparison.Ordinal)) {
            return true;
         }
         return false;
      }
      protected bool IsRuntimeAtLeast8() {
         return Environment.Version.Major >= 8;
      }
      /// <summary>
      /// Also the receive buffer length: OpenSocketAsync reallocates receiveBuffer to this size,
      /// and BeginReceive posts receives of exactly this many bytes.
      /// </summary>
      private int maxPacketSize = 4 * 1024;
      private byte[] receiveBuffer = new byte[4 * 1024];
      private string remoteHost = "";
      private string requestedRemoteHost = "";
      private string localHost = "";
      /// <summary>
      /// 64 KiB when the OS major version is below 6, otherwise 0; ApplyOptions only applies values
      /// above 2048, so 0 leaves the OS default buffer size.
      /// </summary>
      private int inBufferSize = (EnvironmentInfo.GetOsMajorVersion() < 6 ? 64 * 1024 : 0);
      private int outBufferSize = (EnvironmentInfo.GetOsMajorVersion() < 6 ? 64 * 1024 : 0);
      private bool receiving = true;
      protected IntPtr nativeHandle = System.IntPtr.Zero;
      protected int logLevel = 1;
      protected SocketAsyncEventArgs sendEventArgs = new SocketAsyncEventArgs();
      /// <summary>
      /// -1 means not set, so GetAddressFamily derives the family from useIPv6; any non-negative
      /// value from the AddressFamily option is used as it stands.
      /// </summary>
      private System.Net.Sockets.AddressFamily addressFamily = ((System.Net.Sockets.AddressFamily)(-1));
      /// <summary>
      /// When true, SetRemoteHost only stores the name, and ResolveRemoteAsync looks it up at the
      /// first send or connect.
      /// </summary>
      protected bool delayHostResolution = true;
      protected bool useLegacySendPath = true;
      private IntPtr reservedHandle = System.IntPtr.Zero;
      /// <summary>
      /// receiveAwaiter wraps sendEventArgs and SendCoreAsync passes it to SendToAwaitable, so
      /// whenever one is replaced the other has to be rebuilt from it.
      /// </summary>
      internal DatagramSocket(object owner) : base(owner) {
         receiveAwaiter = new SocketAwaitable(sendEventArgs);
         useLegacySendPath = IsRuntime4030319();
      }
      public virtual async Task PrepareAsync() {
         await ResetFieldsAsync();
      }
      /// <summary>
      /// Blocks the calling thread until ResetFieldsAsync finishes.
      /// </summary>
      public virtual void ResetFields() {
         SyncExtensions.WaitSync(ResetFieldsAsync());
      }
      /// <summary>
      /// Returns the connection fields to their construction defaults; ipVersionMode, dontFragment,
      /// reuseAddress, logLevel and delayHostResolution are not touched and keep their values.
      /// </summary>
      protected internal virtual async Task ResetFieldsAsync() {
         maxPacketSize = 4 * 1024;
         receiveBuffer = new byte[4 * 1024];
         remoteHost = "";
         remotePort = 0;
         localHost = "";
         localPort = 0;
         active = false;
         inBufferSize = (EnvironmentInfo.GetOsMajorVersion() < 6 ? 64 * 1024 : 0);
         outBufferSize = (EnvironmentInfo.GetOsMajorVersion() < 6 ? 64 * 1024 : 0);
         receiving = true;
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
         qosReserved = 0;
         resolveGeneration = 0;
         socket = null;
         localAddress = null;
         localEndPoint = null;
         remoteAddress = null;
         remoteEndPoint = null;
         receiveEndPoint = null;
         destinationAddress = null;
         addressFamily = (AddressFamily)(-1);
         capturePacketInfo = false;
      }
      /// <summary>
      /// Each key follows one pattern: a flag entry is a query that returns the current value as
      /// text, and any other entry sets the value and returns an empty string. Keys not matched
      /// here go on to the base class.
      /// </summary>
      protected internal override async Task<string> ProcessOptionAsync(ConfigEntry entry) {
         if(entry.KeyEquals("MaxPacketSize") || entry.KeyEquals("MaxMessageSize")) {
            if(!entry.IsFlag()) {
               SetMaxPacketSize(entry.GetInt());
               return "";
            }
            return GetMaxPacketSize().ToString() ?? "";
         } else if(entry.KeyEquals("InBufferSize")) {
            if(!entry.IsFlag()) {
               SetInBufferSize(entry.GetInt());
               return "";
            }
            return GetInBufferSize().ToString() ?? "";
         } else if(entry.KeyEquals("OutBufferSize")) {
            if(!entry.IsFlag()) {
               SetOutBufferSize(entry.GetInt());
               return "";
            }
            return GetOutBufferSize().ToString() ?? "";
         } else if(entry.KeyEquals("AbsoluteTimeout")) {
            if(!entry.IsFlag()) {
               SetAbsoluteTimeout(entry.GetBool());
               return "";
            }
            return GetAbsoluteTimeout().ToString() ?? "";
         } else if(entry.KeyEquals("TimeToLive")) {
            if(entry.IsFlag()) {
               return GetTimeToLive().ToString() ?? "";
            }
            SetTimeToLive(entry.GetInt());
            return "";
         } else if(entry.KeyEquals("QOSFlags")) {
            if(!entry.IsFlag()) {
               SetQosFlags(entry.GetInt());
               return "";
            }
            return GetQosFlags().ToString() ?? "";
         } else if(entry.KeyEquals("ShareLocalPort")) {
            if(!entry.IsFlag()) {
               SetShareLocalPort(entry.GetBool());
               return "";
            }
            return GetShareLocalPort().ToString() ?? "";
         } else if(entry.KeyEquals("SocketHandle")) {
            if(!entry.IsFlag()) {
               SetSocketHandle(entry.GetValue());
               return "";
            }
            return GetSocketHandle()?.ToString() ?? "";
         } else if(entry.KeyEquals("UseIPv6")) {
            if(entry.IsFlag()) {
               return ipVersionMode.ToString() ?? "";
            }
            // Values 0 to 3 are stored directly; any other entry is read as a boolean, so true
            // becomes mode 1 and false mode 0. Example: "2" gives mode 2 and useIPv6 true, and "0"
            // gives useIPv6 false.
            int mode = entry.GetInt();
            if(mode == 0 || mode == 1 || mode == 2 || mode == 3) {
               ipVersionMode = mode;
            } else {
               ipVersionMode = (entry.GetBool() ? 1 : 0);
            }
            useIPv6 = (ipVersionMode == 1 || ipVersionMode == 2);
            return "";
         } else if(entry.KeyEquals("QOSTrafficType")) {
            if(entry.IsFlag()) {
               return qosTrafficType.ToString() ?? "";
            }
            // Both QOS keys check platform support before storing; the value is only held in a
            // field here.
            if(!LicenseChecker.IsQosSupported()) {
               throw new MailException(702, "QOSTrafficType is not supported on this operating system.");
            }
            // Names match without regard to case and map to 0 through 5 in the order listed; any
            // other text is read as a plain number, so "3" and "AudioVideo" store the same value.
            if(StringUtil.EqualsIgnoreCase(entry.GetValue(), "BestEffort")) {
               qosTrafficType = (short)(0);
            } else if(StringUtil.EqualsIgnoreCase(entry.GetValue(), "Background")) {
               qosTrafficType = (short)(1);
            } else if(StringUtil.EqualsIgnoreCase(entry.GetValue(), "ExcellentEffort")) {
               qosTrafficType = (short)(2);
            } else if(StringUtil.EqualsIgnoreCase(entry.GetValue(), "AudioVideo")) {
               qosTrafficType = (short)(3);
            } else if(StringUtil.EqualsIgnoreCase(entry.GetValue(), "Voice")) {
               qosTrafficType = (short)(4);
            } else if(StringUtil.EqualsIgnoreCase(entry.GetValue(), "Control")) {
               qosTrafficType = (short)(5);
            } else {
               qosTrafficType = (short)entry.GetInt();
            }
            return "";
         } else if(entry.KeyEquals("CaptureIPPacketInfo")) {
            if(entry.IsFlag()) {
               return (capturePacketInfo ? "True" : "False");
            }
            capturePacketInfo=entry.GetBool();
            return "";
         } else if(entry.KeyEquals("DestinationAddress")) {
            // Read-only: setting this key is accepted and ignored.
            if(!entry.IsFlag()) {
               return "";
            }
            return (destinationAddress == null ? "" : destinationAddress.ToString() );
         } else if(entry.KeyEquals("QOSDSCPValue")) {
            if(entry.IsFlag()) {
               return qosDscpValue.ToString() ?? "";
            }
            if(!LicenseChecker.IsQosSupported()) {
               throw new MailException(702, "QOSDSCPValue is not supported on this operating system.");
            }
            qosDscpValue = entry.GetInt();
            return "";
         } else if(entry.KeyEquals("LocalHost")) {
            if(entry.IsFlag()) {
               return GetLocalHost();
            }
            SetLocalHost(entry.GetValue());
            return "";
         } else if(entry.KeyEquals("LocalPort")) {
            if(entry.IsFlag()) {
               return GetLocalPort().ToString() ?? "";
            }
            SetLocalPort(entry.GetInt());
            return "";
         } else if(entry.KeyEquals("LogLevel")) {
            if(entry.IsFlag()) {
               return GetLogLevel().ToString() ?? "";
            }
            SetLogLevel(entry.GetInt());
            return "";
         } else if(entry.KeyEquals("AddressFamily")) {
            if(entry.IsFlag()) {
               return ((int)addressFamily).ToString() ?? "";
            }
            // The raw number is cast to AddressFamily without checking; any value of 0 or more
            // then overrides the useIPv6 choice in GetAddressFamily.
            addressFamily = (System.Net.Sockets.AddressFamily)entry.GetInt();
            return "";
         } else if(entry.KeyEquals("DontFragment")) {
            if(entry.IsFlag()) {
               return (dontFragment ? "True" : "False");
            }
            dontFragment=entry.GetBool();
            return "";
         } else if(entry.KeyEquals("DelayHostResolution")) {
            if(entry.IsFlag()) {
               return (delayHostResolution ? "True" : "False");
            }
            delayHostResolution=entry.GetBool();
            return "";
         } else {
            return await base.ProcessOptionAsync(entry);
         }
      }
      /// <summary>
      /// Closes the current socket if active, then adopts the given object, which must be a Socket
      /// or the cast throws. OpenSocketAsync then skips creation and binding and copies the end
      /// points from this socket.
      /// </summary>
      internal void SetSocketHandle(object handle) {
         if(active) {
            CloseSocket();
         }
         socket = (System.Net.Sockets.Socket)handle;
      }
      internal object GetSocketHandle() {
         return socket;
      }
      /// <summary>
      /// SendAsync and SendAllAsync both send the whole array as a single datagram through
      /// SendCoreAsync.
      /// </summary>
      public virtual async Task SendAsync(byte[] data) {
         await SendCoreAsync(data, 0, data.Length);
      }
      public virtual async Task SendAllAsync(byte[] data) {
         await SendCoreAsync(data, 0, data.Length);
      }
      public virtual async Task SendRangeAsync(byte[] data, int offset, int length) {
         await SendCoreAsync(data, offset, length);
      }
      /// <summary>
      /// The text is encoded with the current charset and sent through SendEncodedAsync, so empty
      /// text sends nothing.
      /// </summary>
      public virtual async Task SendTextAsync(string text) {
         await SendEncodedAsync(TextCodec.EncodeText(text, GetCharset()));
      }
      /// <summary>
      /// While active the live socket value is read and cached; if that read fails the cached value
      /// is returned.
      /// </summary>
      internal virtual int GetTimeToLive() {
         if(active) {
            try {
               timeToLive = (int)socket.GetSocketOption(socket.AddressFamily == System.Net.Sockets.AddressFamily.InterNetworkV6 ? SocketOptionLevel.IPv6 : SocketOptionLevel.IP, SocketOptionName.IpTimeToLive);
            } catch {
            }
         }
         return timeToLive;
      }
      internal virtual void SetTimeToLive(int value) {
         // Out-of-range values are stored as 255: for example 300 or -1 store 255, while 64 stores
         // 64. A value of 0 is stored but no socket call is made, which leaves the system default.
         timeToLive = ((value >= 0 && value <= 255) ? value : 255);
         if((socket != null) && (value != 0)) {
            try {
               socket.SetSocketOption(socket.AddressFamily == System.Net.Sockets.AddressFamily.InterNetworkV6 ? System.Net.Sockets.SocketOptionLevel.IPv6 : System.Net.Sockets.SocketOptionLevel.IP, System.Net.Sockets.SocketOptionName.IpTimeToLive, value);
            } catch(System.Exception ex) {
               string message = "Could not set TimetoLive: " + MailException.GetMessage(ex);
               throw new MailException(ErrorSocketOption, message);
            }
         }
      }
      /// <summary>
      /// Same pattern as the TTL getter, using the TypeOfService option at the IP or IPv6 level
      /// that matches the socket family.
      /// </summary>
      internal int GetQosFlags() {
         if(active) {
            try {
               qosFlags = (int)socket.GetSocketOption(socket.AddressFamily == System.Net.Sockets.AddressFamily.InterNetworkV6 ? SocketOptionLevel.IPv6 : SocketOptionLevel.IP, SocketOptionName.TypeOfService);
            } catch {
            }
         }
         return qosFlags;
      }
      /// <summary>
      /// The field is always updated first, so an inactive instance keeps the value for
      /// ApplyOptions to apply on the next open.
      /// </summary>
      internal void SetQosFlags(int value) {
         qosFlags = value;
         if(active) {
            try {
               socket.SetSocketOption(socket.AddressFamily == System.Net.Sockets.AddressFamily.InterNetworkV6 ? System.Net.Sockets.SocketOptionLevel.IPv6 : System.Net.Sockets.SocketOptionLevel.IP, System.Net.Sockets.SocketOptionName.TypeOfService, value);
            } catch(System.Exception ex) {
               string message = "Could not set QOSFlags: " + MailException.GetMessage(ex);
               throw new MailException(ErrorSocketOption, message);
            }
         }
      }
      /// <summary>
      /// The base interrupt runs before the socket is closed; closing it ends any receive still
      /// pending.
      /// </summary>
      internal override async Task InterruptInternalAsync() {
         try {
            await base.InterruptInternalAsync();
            CloseSocket();
         } catch {
            throw;
         }
      }
      public virtual async Task ActivateAsync() {
         await SetActiveAsync(true);
      }
      public virtual async Task DeactivateAsync() {
         await SetActiveAsync(false);
      }
      /// <summary>
      /// Activating twice throws ErrorAlreadyActive, and deactivating an inactive instance does
      /// nothing. The active flag is written only after OpenSocketAsync returns, so a failed open
      /// leaves it false.
      /// </summary>
      public virtual async Task SetActiveAsync(bool value) {
         if(value) {
            if(IsActive()) {
               throw new MailException(ErrorAlreadyActive, "Control is already Active.");
            }
            await OpenSocketAsync();
         } else if(IsActive()) {
            CloseSocket();
         }
         active=value;
      }
      public virtual bool IsActive() {
         return active == true;
      }
      /// <summary>
      /// Each option is tried on its own; when setting one fails, its field is read back from the
      /// socket, so the field holds the value actually in effect.
      /// </summary>
      protected virtual void ApplyOptions() {
         try {
            // Values of 2048 or less, including the default 0, keep the OS buffer size.
            if(inBufferSize > 2048) {
               socket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReceiveBuffer, inBufferSize);
            }
         } catch {
            try {
               inBufferSize = (int)socket.GetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReceiveBuffer);
            } catch {
            }
         }
         try {
            if(outBufferSize > 2048) {
               socket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.SendBuffer, outBufferSize);
            }
         } catch {
            try {
               outBufferSize = (int)socket.GetSocketOption(SocketOptionLevel.Socket, SocketOptionName.SendBuffer);
            } catch {
            }
         }
         try {
            if(dontRoute == true) {
               socket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.DontRoute, dontRoute);
            }
         } catch {
            try {
               dontRoute = (bool)socket.GetSocketOption(SocketOptionLevel.Socket, SocketOptionName.DontRoute);
            } catch {
            }
         }
         try {
            // Unlike the buffer sizes, TypeOfService is always applied, including a value of 0.
            socket.SetSocketOption(socket.AddressFamily == System.Net.Sockets.AddressFamily.InterNetworkV6 ? System.Net.Sockets.SocketOptionLevel.IPv6 : System.Net.Sockets.SocketOptionLevel.IP, System.Net.Sockets.SocketOptionName.TypeOfService, qosFlags);
         } catch {
            try {
               qosFlags = (int)socket.GetSocketOption(useIPv6 ? SocketOptionLevel.IPv6 : SocketOptionLevel.IP, SocketOptionName.TypeOfService);
            } catch {
            }
         }
         try {
            // SetTimeToLive throws when the socket refuses the value, so the catch reads the
            // effective TTL back into the field.
            SetTimeToLive(timeToLive);
         } catch {
            timeToLive = GetTimeToLive();
         }
         // Brings the socket's broadcast permission in line with the target: on when the remote
         // address is the broadcast address, off otherwise, and only written when it differs.
         if(((int)socket.GetSocketOption(SocketOptionLevel.Socket, SocketOptionName.Broadcast) != 0) != IsBroadcastAddress()) {
            socket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.Broadcast, (IsBroadcastAddress() ? 1 : 0));
         }
      }
      /// <summary>
      /// Subclasses return true to have an IPv6 socket bind to a link-local address from
      /// FindLinkLocalAddress instead of the IPv6 wildcard.
      /// </summary>
      protected virtual bool ShouldUseLinkLocal() {
         return false;
      }
      /// <summary>
      /// With a remote scope id, returns the first local address that has the same scope. Otherwise
      /// it returns the first address whose text starts with "f", does not end in "::1", does not
      /// contain "::1%" and does not start with "fe80::5efe". Throws ErrorNoLinkLocalAddress when
      /// nothing matches.
      /// </summary>
      protected IPAddress FindLinkLocalAddress() {
         long scopeId = (remoteAddress == null ? 0 : remoteAddress.ScopeId);
         ArrayList addresses = AddressListHelper.GetLocalAddresses(true);
         if(scopeId > 0) {
            for(int i = 0; i < addresses.Count; i++) {
               IPAddress candidate = (IPAddress)addresses[i];
               if(scopeId == candidate.ScopeId) {
                  return candidate;
               }
            }
         } else {
            for(int i = 0; i < addresses.Count; i++) {
               IPAddress candidate = (IPAddress)addresses[i];
               string text = candidate.ToString();
               if(text.StartsWith("f", StringComparison.Ordinal) == true && text.EndsWith("::1", StringComparison.Ordinal) == false && text.IndexOf("::1%", StringComparison.Ordinal) <= -1 && text.StartsWith("fe80::5efe", StringComparison.Ordinal) == false) {
                  return candidate;
               }
            }
         }
         string message = "Could not find a valid IPv6 link local address.";
         throw new MailException(ErrorNoLinkLocalAddress, message);
      }
      protected virtual bool IsBindingAllowed() {
         return true;
      }
      protected bool IsBroadcastAddress() {
         // IPAddress has no == operator, so this compares references; it holds when
         // SetRemoteHostAsync assigned IPAddress.Broadcast for the literal text 255.255.255.255.
         return remoteAddress == IPAddress.Broadcast;
      }
      /// <summary>
      /// Builds the end point only while none is cached; every send reuses it until a host or port
      /// setter clears it. Without delayed resolution, the address must already have been set by
      /// SetRemoteHostAsync. A port of 0 is rejected.
      /// </summary>
      protected virtual async Task ResolveRemoteAsync() {
         if(remoteEndPoint == null) {
            if(delayHostResolution) {
               await SetRemoteHostAsync(remoteHost);
            }
            if(remoteAddress == null) {
               throw new MailException(ErrorHostNotFound, "The RemoteHost address is invalid.");
            } else {
               if(remotePort == 0) {
                  string message = "RemotePort can't be zero. Please specify a valid service port number.";
                  throw new MailException(ErrorRemotePortZero, message);
               } else {
                  remoteEndPoint = new System.Net.IPEndPoint(remoteAddress, remotePort);
               }
            }
         }
      }
      /// <summary>
      /// Under IPv6 the empty name leaves localAddress null when passed to SetLocalHost, so
      /// OpenSocketAsync falls back to the link-local or IPv6 wildcard address.
      /// </summary>
      protected virtual string GetLocalHostName() {
         if(useIPv6) {
            return "";
         }
         return Dns.GetHostName();
      }
      /// <summary>
      /// Explicit AddressFamily option first, then IPv6 or IPv4 according to useIPv6.
      /// </summary>
      protected virtual System.Net.Sockets.AddressFamily GetAddressFamily() {
         if(addressFamily >= 0) {
            return addressFamily;
         }
         if(useIPv6) {
            return System.Net.Sockets.AddressFamily.InterNetworkV6;
         }
         return System.Net.Sockets.AddressFamily.InterNetwork;
      }
      /// <summary>
      /// Subclasses can override this and GetProtocolType to open a different kind of socket
      /// through the same OpenSocketAsync path.
      /// </summary>
      protected virtual System.Net.Sockets.SocketType GetSocketType() {
         return System.Net.Sockets.SocketType.Dgram;
      }
      protected virtual System.Net.Sockets.ProtocolType GetProtocolType() {
         return System.Net.Sockets.ProtocolType.Udp;
      }
      /// <summary>
      /// A new socket is created, configured, bound, given its options and optionally connected; an
      /// adopted socket skips all of that. Both paths then switch to non-blocking mode, size the
      /// buffer and start the receive loop.
      /// </summary>
      protected virtual async Task OpenSocketAsync() {
         try {
            if(socket == null) {
               socket = new System.Net.Sockets.Socket(GetAddressFamily(), GetSocketType(), GetProtocolType());
               try {
                  // Mode 2 turns off IPv6Only so one IPv6 socket also handles IPv4 traffic; a
                  // failure here is ignored and the socket stays IPv6-only.
                  if(useIPv6 && ipVersionMode == 2) {
                     socket.SetSocketOption(System.Net.Sockets.SocketOptionLevel.IPv6, System.Net.Sockets.SocketOptionName.IPv6Only, false);
                  }
               } catch(System.Exception) {
               }
               // For ICMPv6 with reuseAddress, the socket is created again with ProtocolType.IP
               // before any option is set on it.
               if(GetAddressFamily() == System.Net.Sockets.AddressFamily.InterNetworkV6 && GetProtocolType() == System.Net.Sockets.ProtocolType.IcmpV6 && reuseAddress) {
                  socket = new System.Net.Sockets.Socket(GetAddressFamily(), GetSocketType(), System.Net.Sockets.ProtocolType.IP);
               }
               if(shareLocalPort) {
                  socket.SetSocketOption(System.Net.Sockets.SocketOptionLevel.Socket, System.Net.Sockets.SocketOptionName.ReuseAddress, 1);
               }
               if(dontFragment) {
                  socket.SetSocketOption(System.Net.Sockets.SocketOptionLevel.IP, System.Net.Sockets.SocketOptionName.DontFragment, 1);
               }
               // HeaderIncluded means the data handed to the socket carries its own IP header.
               if(reuseAddress) {
                  socket.SetSocketOption(GetAddressFamily() == System.Net.Sockets.AddressFamily.InterNetworkV6 ? System.Net.Sockets.SocketOptionLevel.IPv6 : System.Net.Sockets.SocketOptionLevel.IP, System.Net.Sockets.SocketOptionName.HeaderIncluded, 1);
               }
               if(localAddress == null && localHost.Length == 0) {
                  if(useIPv6 == false && (remoteHost.Equals("127.0.0.1") == true || remoteHost.Equals("localhost") == true)) {
                     SetLocalHost("127.0.0.1");
                  } else if(useIPv6 == true && (remoteHost.Equals("::1") == true || remoteHost.Equals("0:0:0:0:0:0:0:1") == true)) {
                     SetLocalHost("::1");
                  } else {
                     SetLocalHost(GetLocalHostName());
                  }
               }
               // Still unresolved, for example after a failed lookup or an empty IPv6 name: bind
               // to the wildcard address of the chosen family.
               if(localAddress == null) {
                  if(useIPv6) {
                     if(ShouldUseLinkLocal() == true) {
                        localAddress = FindLinkLocalAddress();
                     } else {
                        localAddress = System.Net.IPAddress.IPv6Any;
                     }
                  } else {
                     localAddress = System.Net.IPAddress.Any;
                  }
               }
               // A localPort of 0 lets the OS choose the port; GetLocalPort reports the chosen one
               // while active.
               localEndPoint = new System.Net.IPEndPoint(localAddress, localPort);
               socket.Bind(localEndPoint);
               ApplyOptions();
               // On macOS the socket is not connected, but each send still carries remoteEndPoint,
               // so datagrams still reach the target.
               if(connected) {
                  await ResolveRemoteAsync();
                  if(!RuntimeInformation.IsOSPlatform(OSPlatform.OSX)) {
                     socket.Connect(remoteEndPoint);
                  }
               }
            } else {
               localEndPoint = socket.LocalEndPoint;
               remoteEndPoint = socket.RemoteEndPoint;
            }
            // The receive loop is started before readyToSend is set, so an incoming datagram can
            // be handled before the first send.
            socket.Blocking = (false);
            receiveEndPoint = null;
            receiveBuffer = new byte[maxPacketSize];
            BeginReceive();
            readyToSend = true;
         } catch(System.Exception ex) {
            // Any failure releases the socket and is rethrown as a MailException; the caller's
            // active flag is never set.
            CloseSocket();
            throw new MailException(ex);
         }
      }
      /// <summary>
      /// Errors from Shutdown and Close are ignored so the rest of the cleanup always runs.
      /// Detaching and disposing the receive args stops further completion callbacks for this
      /// socket, and readyToSend is cleared so sends fail until the next open.
      /// </summary>
      protected virtual void CloseSocket() {
         if(socket != null) {
            try {
               socket.Shutdown(System.Net.Sockets.SocketShutdown.Both);
            } catch {
            }
            try {
               socket.Close();
            } catch {
            }
         }
         socket = null;
         if(receiveEventArgs != null) {
            receiveEventArgs.Completed -= new EventHandler<System.Net.Sockets.SocketAsyncEventArgs>(OnReceiveCompleted);
            receiveEventArgs.Dispose();
            receiveEventArgs = null;
         }
         readyToSend = false;
      }
      /// <summary>
      /// The connected mode is read only in OpenSocketAsync, so it can change only while inactive.
      /// </summary>
      internal void SetConnectionInProgress(bool value) {
         if(active == true) {
            throw new MailException(ErrorPropertyLocked, "Cannot change the property while control is Active.");
         }
         connected=value;
      }
      internal bool IsConnectionInProgress() {
         return connected;
      }
      /// <summary>
      /// Locked while active because the receive buffer is sized from this value when the socket
      /// opens.
      /// </summary>
      internal void SetMaxPacketSize(int value) {
         if(active == true) {
            throw new MailException(ErrorMaxPacketSizeLocked, "Cannot change the MaxPacketSize while control is Active.");
         }
         maxPacketSize = value;
      }
      internal int GetMaxPacketSize() {
         return maxPacketSize;
      }
      /// <summary>
      /// A null array or a length of 0 returns without sending. readyToSend is cleared for the
      /// length of the send, so an overlapping call fails with ErrorWouldBlock instead of sharing
      /// sendEventArgs.
      /// </summary>
      public virtual async Task SendCoreAsync(byte[] data, int offset, int length) {
         if(data == null || length == 0) {
            return;
         }
         if(readyToSend == false) {
            throw new MailException(ErrorWouldBlock, "Operation would block.");
         }
         if(active == false) {
            throw new MailException(ErrorNotActive, "Control must be Active for this operation.");
         }
         try {
            readyToSend = false;
            await ResolveRemoteAsync();
            // On the runtime that sets useLegacySendPath, and on runtime 8 or later, each send
            // gets fresh event args and a fresh awaiter; otherwise the pair made in the
            // constructor is reused.
            if(useLegacySendPath || IsRuntimeAtLeast8()) {
               sendEventArgs = new SocketAsyncEventArgs();
               receiveAwaiter = new SocketAwaitable(sendEventArgs);
            }
            sendEventArgs.SetBuffer(data, offset, length);
            sendEventArgs.SocketFlags = System.Net.Sockets.SocketFlags.None;
            sendEventArgs.RemoteEndPoint = remoteEndPoint;
            // A send that finished at once is not awaited; GetResult still raises any error it
            // had.
            SocketAwaitable awaiter = SocketAwaitableExtensions.SendToAwaitable(socket, receiveAwaiter).GetAwaiter();
            if(awaiter.IsCompleted == false) {
               await awaiter;
            } else {
               awaiter.GetResult();
            }
            OnTimeoutUpdated(length);
            readyToSend = true;
         } catch(System.Exception ex) {
            // For socket error code 10035, readyToSend stays false and a background thread polls
            // until the socket is writable, then sets it again. Any other error restores
            // readyToSend at once and is rethrown as a MailException.
            if(ex is System.Net.Sockets.SocketException && MailException.ErrorCodeOf(ex) == 10035) {
               Thread pollThread = new Thread(new ThreadStart(RunSendPoll));
               FlowSuppression.StartThread(pollThread);
               throw new MailException(ErrorWouldBlock, "Operation would block.");
            }
            readyToSend = true;
            throw new MailException(ex);
         }
      }
      /// <summary>
      /// A background thread, so a poll still running does not keep the process alive.
      /// </summary>
      private void RunSendPoll() {
         Thread.CurrentThread.IsBackground = true;
         SyncExtensions.WaitSync(WaitUntilWritableAsync(socket));
      }
      /// <summary>
      /// Polls for writability in 10 ms slices with a short delay between them. The socket captured
      /// at thread start is compared on each pass, so a closed or replaced socket ends the poll
      /// without touching readyToSend again. Errors from WaitForReceiveAsync and from the poll
      /// itself are ignored.
      /// </summary>
      private async Task WaitUntilWritableAsync(object socketToken) {
         try {
            readyToSend = socket.Poll(10000, System.Net.Sockets.SelectMode.SelectWrite);
            while(readyToSend == false) {
               try {
                  await base.DelayAsync(1);
               } catch(System.Exception) {
               }
               if(socketToken != socket) {
                  return;
               }
               readyToSend = socket.Poll(10000, System.Net.Sockets.SelectMode.SelectWrite);
            }
            if(socketToken != socket) {
               return;
            }
            readyToSend = true;
            try {
               await WaitForReceiveAsync(GetCancellationToken());
            } catch {
            }
         } catch(System.Exception) {
         }
      }
      public virtual async Task SendEncodedAsync(byte[] data) {
         if(data != null && data.Length != 0) {
            await SendCoreAsync(data, 0, data.Length);
         }
      }
      /// <summary>
      /// When active the socket is changed first; if that throws, the field keeps its old value.
      /// While inactive the value waits for ApplyOptions, which only applies true.
      /// </summary>
      internal void SetDontRoute(bool value) {
         if(active == true) {
            try {
               socket.SetSocketOption(System.Net.Sockets.SocketOptionLevel.Socket, System.Net.Sockets.SocketOptionName.DontRoute, value);
            } catch(System.Exception ex) {
               string message = "Could not set DontRoute: " + MailException.GetMessage(ex);
               throw new MailException(ErrorSocketOption, message);
            }
         }
         dontRoute=value;
      }
      /// <summary>
      /// While active the live value is read back; a failed read returns the cached one.
      /// </summary>
      internal bool GetDontRoute() {
         if(active == true) {
            try {
               dontRoute = (bool)socket.GetSocketOption(System.Net.Sockets.SocketOptionLevel.Socket, System.Net.Sockets.SocketOptionName.DontRoute);
            } catch {
            }
         }
         return dontRoute;
      }
      public bool GetShareLocalPort() {
         return shareLocalPort;
      }
      /// <summary>
      /// Only read by OpenSocketAsync, where it sets ReuseAddress before binding, so a change takes
      /// effect at the next activation.
      /// </summary>
      public void SetShareLocalPort(bool value) {
         shareLocalPort=value;
      }
      public override int GetLogLevel() {
         return logLevel;
      }
      public override void SetLogLevel(int value) {
         logLevel=value;
      }
      /// <summary>
      /// Same pattern as SetDontRoute; values of 2048 or less are stored but not applied to a live
      /// socket.
      /// </summary>
      internal void SetInBufferSize(int value) {
         if(active == true) {
            try {
               if(value > 2048) {
                  socket.SetSocketOption(System.Net.Sockets.SocketOptionLevel.Socket, System.Net.Sockets.SocketOptionName.ReceiveBuffer, value);
               }
            } catch(System.Exception ex) {
               string message = "Could not set InBufferSize: " + MailException.GetMessage(ex);
               throw new MailException(ErrorSocketOption, message);
            }
         }
         inBufferSize=value;
      }
      internal int GetInBufferSize() {
         return inBufferSize;
      }
      internal void SetOutBufferSize(int value) {
         if(active == true) {
            try {
               if(value > 2048) {
                  socket.SetSocketOption(System.Net.Sockets.SocketOptionLevel.Socket, System.Net.Sockets.SocketOptionName.SendBuffer, value);
               }
            } catch(System.Exception ex) {
               string message = "Could not set OutBufferSize: " + MailException.GetMessage(ex);
               throw new MailException(ErrorSocketOption, message);
            }
         }
         outBufferSize=value;
      }
      internal int GetOutBufferSize() {
         return outBufferSize;
      }
      /// <summary>
      /// Blocks the calling thread until the lookup in SetLocalHostAsync finishes.
      /// </summary>
      internal void SetLocalHost(string value) {
         SyncExtensions.WaitSync(SetLocalHostAsync(value));
      }
      /// <summary>
      /// A literal IP address is used as it is; any other name is looked up through DNS. A failed
      /// lookup is reported through ReportErrorAsync, not thrown, and leaves localAddress null, so
      /// OpenSocketAsync binds the wildcard address. An empty or null value also clears the
      /// address.
      /// </summary>
      internal async Task SetLocalHostAsync(string value) {
         try {
            if(active == true) {
               throw new MailException(ErrorLocalHostLocked, "Cannot change the LocalHost while control is Active.");
            }
            // Bumping the generation makes any older callback lookup that completes later ignore
            // its result.
            resolveGeneration++;
            localAddress = null;
            localEndPoint = null;
            localHost = (value == null ? "" : value );
            if(localHost.Length == 0) {
            } else {
               IPAddress parsed = null;
               if(System.Net.IPAddress.TryParse(value,out parsed) == true) {
                  localAddress = parsed;
                  if(ipVersionMode == 2) {
                     useIPv6 = (localAddress.AddressFamily == System.Net.Sockets.AddressFamily.InterNetworkV6);
                  }
               } else {
                  Exception resolveError = null;
                  try {
                     pendingError = null;
                     IPHostEntry hostEntry = await Dns.GetHostEntryAsync(localHost);
                     ApplyLocalHostEntry(hostEntry);
                  } catch(System.Exception ex) {
                     resolveError = ex;
                  }
                  if(resolveError != null) {
                     SyncExtensions.WaitSync(ReportErrorAsync(new MailException(resolveError, "Error resolving LocalHost.")));
                  }
               }
            }
         } catch {
            throw;
         }
      }
      /// <summary>
      /// Callback for a Begin/End host lookup whose AsyncState holds the generation it started
      /// under; a mismatch means a newer SetLocalHost call has replaced it. Errors are stored in
      /// pendingError, not thrown.
      /// </summary>
      internal void OnLocalHostResolved(IAsyncResult result) {
         if(resolveGeneration.Equals(result.AsyncState) == false) {
            return;
         }
         try {
            IPHostEntry hostEntry = System.Net.Dns.EndGetHostEntry(result);
            ApplyLocalHostEntry(hostEntry);
         } catch(System.Exception ex) {
            pendingError=new MailException(ex);
         }
      }
      /// <summary>
      /// Takes the first address, then prefers the first one of the family useIPv6 asks for.
      /// Example: a list holding one IPv6 and one IPv4 address with useIPv6 false picks the IPv4
      /// one. localHost is then replaced by the address text.
      /// </summary>
      private void ApplyLocalHostEntry(System.Net.IPHostEntry hostEntry) {
         localAddress=hostEntry.AddressList[0];
         for(int i = 0; i < hostEntry.AddressList.Length; i++) {
            if(hostEntry.AddressList[i].AddressFamily == (useIPv6 ? System.Net.Sockets.AddressFamily.InterNetworkV6 : System.Net.Sockets.AddressFamily.InterNetwork)) {
               localAddress=hostEntry.AddressList[i];
               break;
            }
         }
         if(ipVersionMode == 2) {
            useIPv6=(localAddress.AddressFamily == System.Net.Sockets.AddressFamily.InterNetworkV6);
         }
         localHost=localAddress.ToString();
      }
      /// <summary>
      /// While active this is the address the socket is bound to; otherwise it is the machine's
      /// host name, or empty under IPv6, not the stored localHost.
      /// </summary>
      internal string GetLocalHost() {
         if(active == true && socket != null) {
            return ((System.Net.IPEndPoint) socket.LocalEndPoint).Address.ToString();
         }
         return GetLocalHostName();
      }
      internal void SetLocalPort(int value) {
         if(active == true) {
            throw new MailException(ErrorLocalPortLocked, "Cannot change the LocalPort at this time. A connection is in progress.");
         }
         localEndPoint=null;
         localPort=value;
      }
      /// <summary>
      /// While active the bound port is returned, so a configured 0 reads back as the port the OS
      /// assigned.
      /// </summary>
      internal int GetLocalPort() {
         if(active == true) {
            return ((System.Net.IPEndPoint) socket.LocalEndPoint).Port;
         }
         return localPort;
      }
      public async Task ReapplyRemoteHostAsync() {
         await SetRemoteHostAsync(remoteHost);
      }
      /// <summary>
      /// With delayed resolution only the name is stored and the cached address and end point are
      /// cleared; ResolveRemoteAsync looks it up on first use.
      /// </summary>
      public virtual void SetRemoteHost(string value) {
         if(delayHostResolution) {
            remoteHost=value == null ? "" : value;
            remoteAddress = null;
            remoteEndPoint = null;
         } else {
            SyncExtensions.WaitSync(SetRemoteHostAsync(value));
         }
      }
      /// <summary>
      /// Locked only for a connected socket, so an unconnected active socket can change its target
      /// between sends. remoteHost ends up as the resolved address text, while requestedRemoteHost
      /// keeps the name as given.
      /// </summary>
      public virtual async Task SetRemoteHostAsync(string value) {
         try {
            if(active == true && connected == true) {
               throw new MailException(ErrorRemoteHostLocked, "Cannot change the RemoteHost at this time. A connection is in progress.");
            }
            resolveGeneration++;
            remoteAddress = null;
            remoteEndPoint = null;
            remoteHost = (value == null ? "" : value );
            requestedRemoteHost=remoteHost;
            if(remoteHost.Length == 0) {
            } else {
               // Broadcast is first turned off on the live socket and then turned on again only
               // for the literal 255.255.255.255.
               if(socket != null && (int)socket.GetSocketOption(System.Net.Sockets.SocketOptionLevel.Socket, System.Net.Sockets.SocketOptionName.Broadcast) != 0) {
                  socket.SetSocketOption(System.Net.Sockets.SocketOptionLevel.Socket, System.Net.Sockets.SocketOptionName.Broadcast, 0);
               }
               if(value.Equals("255.255.255.255")) {
                  remoteAddress = System.Net.IPAddress.Broadcast;
                  if(socket != null && (int)socket.GetSocketOption(System.Net.Sockets.SocketOptionLevel.Socket, System.Net.Sockets.SocketOptionName.Broadcast) != 1) {
                     socket.SetSocketOption(System.Net.Sockets.SocketOptionLevel.Socket, System.Net.Sockets.SocketOptionName.Broadcast, 1);
                  }
               } else {
                  // In mode 2 the parsed family decides useIPv6. Example: "::1" sets useIPv6 true
                  // and drops a stored IPv4 localAddress so a matching one is chosen at bind time.
                  if(System.Net.IPAddress.TryParse(remoteHost,out remoteAddress)) {
                     if(ipVersionMode == 2) {
                        useIPv6=(remoteAddress.AddressFamily == System.Net.Sockets.AddressFamily.InterNetworkV6);
                        if(localAddress != null && localAddress.AddressFamily != remoteAddress.AddressFamily) {
                           localAddress=null;
                        }
                     }
                  } else {
                     Exception resolveError = null;
                     try {
                        pendingError=null;
                        IPHostEntry hostEntry = await Dns.GetHostEntryAsync(remoteHost);
                        ApplyRemoteHostEntry(hostEntry);
                     } catch(System.Exception ex) {
                        resolveError = ex;
                     }
                     // A failed lookup is reported rather than thrown; remoteAddress stays null
                     // and the next ResolveRemoteAsync throws ErrorHostNotFound.
                     if(resolveError != null) {
                        SyncExtensions.WaitSync(ReportErrorAsync(new MailException(resolveError, "Error resolving RemoteHost.")));
                     }
                  }
               }
            }
         } catch {
            throw;
         }
      }
      /// <summary>
      /// Callback twin of OnLocalHostResolved for the remote host, with the same generation check.
      /// </summary>
      internal void OnRemoteHostResolved(IAsyncResult result) {
         if(resolveGeneration.Equals(result.AsyncState) == false) {
            return;
         }
         try {
            IPHostEntry hostEntry = System.Net.Dns.EndGetHostEntry(result);
            ApplyRemoteHostEntry(hostEntry);
         } catch(System.Exception ex) {
            pendingError=new MailException(ex);
         }
      }
      /// <summary>
      /// Unlike the local lookup there is no fallback to the first address: only an address of the
      /// family useIPv6 asks for is taken. Example: a name with only IPv6 addresses and useIPv6
      /// false gives no match, and ErrorHostNotFound is thrown.
      /// </summary>
      private void ApplyRemoteHostEntry(System.Net.IPHostEntry hostEntry) {
         for(int i = 0; i < hostEntry.AddressList.Length; i++) {
            if(hostEntry.AddressList[i].AddressFamily == (useIPv6 ? System.Net.Sockets.AddressFamily.InterNetworkV6 : System.Net.Sockets.AddressFamily.InterNetwork)) {
               remoteAddress=hostEntry.AddressList[i];
               break;
            }
         }
         // In mode 2, a match can only be of the current family, so useIPv6 is confirmed and a
         // local address of the other family is dropped.
         if(ipVersionMode == 2 && remoteAddress != null) {
            useIPv6=(remoteAddress.AddressFamily == System.Net.Sockets.AddressFamily.InterNetworkV6);
            if(localAddress != null && localAddress.AddressFamily != remoteAddress.AddressFamily) {
               localAddress=null;
            }
         }
         if(remoteAddress == null) {
            throw new MailException(ErrorHostNotFound, (useIPv6 ? "IPv6 address" : "Address") + " not found for specified host.");
         }
         remoteHost=remoteAddress.ToString();
      }
      internal string GetRemoteHostName() {
         return remoteHost;
      }
      internal string GetRequestedRemoteHost() {
         return requestedRemoteHost;
      }
      /// <summary>
      /// Resolves the stored host name first if no address is cached, blocking the calling thread;
      /// returns an empty string when it still cannot be resolved.
      /// </summary>
      internal string GetRemoteAddressString() {
         if(remoteAddress == null) {
            SyncExtensions.WaitSync(SetRemoteHostAsync(GetRemoteHostName()));
         }
         if(remoteAddress == null) {
            return "";
         }
         return remoteAddress.ToString();
      }
      /// <summary>
      /// Before the socket opens this is the configured host; once BeginReceive has run it is the
      /// placeholder address until the first datagram arrives, then the address of the last sender.
      /// </summary>
      public string GetRemoteHostAddress() {
         if(receiveEndPoint == null) {
            return remoteHost;
         }
         return ((System.Net.IPEndPoint) receiveEndPoint).Address.ToString();
      }
      /// <summary>
      /// Clearing the cached end point makes the next ResolveRemoteAsync rebuild it with the new
      /// port.
      /// </summary>
      internal void SetRemotePort(int value) {
         if(active == true && connected == true) {
            throw new MailException(ErrorRemotePortLocked, "Cannot change the RemotePort at this time. A connection is in progress.");
         }
         remoteEndPoint=null;
         remotePort=value;
      }
      internal int GetRemotePort() {
         return remotePort;
      }
      public virtual async Task StopReceivingAsync() {
         await SetReceivingAsync(false);
      }
      public virtual async Task StartReceivingAsync() {
         await SetReceivingAsync(true);
      }
      /// <summary>
      /// Only sets the flag; while it is false, OnReceiveCompleted holds each received datagram
      /// instead of delivering it.
      /// </summary>
      public virtual async Task SetReceivingAsync(bool value) {
         receiving=value;
      }
      public virtual async Task<bool> GetReceivingAsync() {
         return IsReceiving();
      }
      public virtual bool IsReceiving() {
         return receiving == true;
      }
      /// <summary>
      /// Posts one receive while the socket exists. A failure is raised through RaiseErrorAsync and
      /// ends the attempt. A false return from the async call means Completed will not fire,
      /// so the handler is called directly.
      /// </summary>
      internal void BeginReceive() {
         bool started = false;
         while((socket != null && started == false)) {
            try {
               // The placeholder end point must match the socket's family for the receive call to
               // accept it.
               if(useIPv6 == true) {
                  receiveEndPoint = new System.Net.IPEndPoint(System.Net.IPAddress.IPv6Any, 0);
               } else {
                  receiveEndPoint = new System.Net.IPEndPoint(System.Net.IPAddress.Any, 0);
               }
               EnsureReceiveEventArgs(socket);
               // The same buffer is used for every receive; OnReceiveCompleted copies the data out
               // before posting the next one.
               receiveEventArgs.SetBuffer(receiveBuffer, 0, maxPacketSize);
               receiveEventArgs.RemoteEndPoint = receiveEndPoint;
               if(capturePacketInfo == true) {
                  if(socket.ReceiveMessageFromAsync(receiveEventArgs) == false) {
                     OnReceiveCompleted(socket, receiveEventArgs);
                  }
               } else {
                  if(socket.ReceiveFromAsync(receiveEventArgs) == false) {
                     OnReceiveCompleted(socket, receiveEventArgs);
                  }
               }
               started = true;
            } catch(System.Exception ex) {
               // The socket closed by SetActiveAsync(false) meanwhile: the loop ends, as on 995 in OnReceiveCompleted.
               if(ex is ObjectDisposedException) return;
               MailException error = new MailException(ex);
               SyncExtensions.WaitSync(RaiseErrorAsync(error.GetErrorCode()
               , error.GetErrorMessage()
               , GetCancellationToken()
               ));
               return;
            }
         }
      }
      /// <summary>
      /// Keeps the current args while they belong to the given socket. Otherwise it unhooks and
      /// disposes them and creates new args tagged with that socket; a null socket leaves no args
      /// at all.
      /// </summary>
      private void EnsureReceiveEventArgs(object socketToken) {
         if((receiveEventArgs != null) && (receiveEventArgs.UserToken == socketToken)) {
            return;
         }
         if(receiveEventArgs != null) {
            receiveEventArgs.Completed -= new EventHandler<System.Net.Sockets.SocketAsyncEventArgs>(OnReceiveCompleted);
            receiveEventArgs.Dispose();
            receiveEventArgs = null;
         }
         if(socketToken != null) {
            receiveEventArgs = new System.Net.Sockets.SocketAsyncEventArgs();
            receiveEventArgs.SocketFlags = System.Net.Sockets.SocketFlags.None;
            receiveEventArgs.Completed += new EventHandler<System.Net.Sockets.SocketAsyncEventArgs>(OnReceiveCompleted);
            receiveEventArgs.UserToken = (socketToken);
         }
      }
      /// <summary>
      /// Completions whose UserToken is not the current socket come from a closed or replaced
      /// socket and are dropped. Error codes 10035 and 10038 are skipped quietly, 995 ends the loop
      /// without reposting, and other codes are raised through OnSocketError. Every error other
      /// than 995 posts a fresh receive.
      /// </summary>
      private void OnReceiveCompleted(object sender, System.Net.Sockets.SocketAsyncEventArgs args) {
         if(args.UserToken != socket) {
            return;
         }
         System.Net.Sockets.SocketException socketError = null;
         if(args.SocketError != SocketError.Success) {
            socketError=new System.Net.Sockets.SocketException((int)args.SocketError);
            if(socketError != null) {
               int code = MailException.ErrorCodeOf(socketError);
               switch(code) {
                  case 10035:
                  case 10038:
                     break;
                  case 995:
                     return;
                  case 10054:
                     OnSocketError(code, "Destination unreachable (service unavailable?).");
                     break;
                  default:
                     OnSocketError(code, "Winsock error in recv()");
                     break;
               }
            }
         }
         if(args.SocketError != SocketError.Success) {
            BeginReceive();
            ReleaseWaiter();
            return;
         }
         try {
            if(capturePacketInfo == true) {
               // The packet info is only filled by ReceiveMessageFromAsync, which BeginReceive
               // uses only while this flag is on.
               destinationAddress=args.ReceiveMessageFromPacketInfo.Address;
            }
            int count = (args.BytesTransferred);
            byte[] buffer=(args.Buffer);
            // The datagram is copied because the shared buffer is overwritten by the next receive.
            byte[] datagram = new byte[count];
            Array.Copy(buffer, datagram, count);
            // While receiving is off, the datagram is held here; the loop returns without
            // delivering it if the socket is closed or replaced meanwhile.
            while(receiving == false) {
               NetworkHelpers.DelayAsync(receiveWaitHandle, ErrorRemotePortLocked);
               if(sender != socket) {
                  return;
               }
            }
            OnTimeoutUpdated(count);
            System.Net.IPEndPoint source = (System.Net.IPEndPoint)args.RemoteEndPoint;
            string sourceAddress = source.Address.ToString();
            int sourcePort = source.Port;
            // Storing the sender lets GetRemoteHostAddress report where the last datagram came
            // from.
            receiveEndPoint = source;
            // The handler runs to completion before the next receive is posted, so datagrams are
            // delivered one at a time and in order.
            SyncExtensions.WaitSync(OnDatagramReceivedAsync(datagram, sourceAddress, sourcePort
            , GetCancellationToken()
            ));
            ReleaseWaiter();
            // The handler may have closed or replaced the socket; in that case no new receive is
            // posted on the old one.
            if(sender != socket) {
               return;
            }
         } catch(System.Exception ex) {
            // An exception from the handler is reported and the loop goes on with the next
            // receive.
            SyncExtensions.WaitSync(ReportErrorAsync(new MailException(ex, "DatagramSocket error in HandleReceive()")));
         }
         BeginReceive();
      }
      public virtual async Task WaitForReceiveAsync(CancellationToken cancellationToken) {
      }
      /// <summary>
      /// Routes receive errors into RaiseErrorAsync and blocks until it returns.
      /// </summary>
      public virtual void OnSocketError(int code, string message) {
         SyncExtensions.WaitSync(RaiseErrorAsync(code, message, GetCancellationToken()));
      }
      public virtual async Task OnDatagramReceivedAsync(byte[] datagram, string sourceAddress, int sourcePort, CancellationToken cancellationToken) {
      }
      public override async Task RaiseErrorAsync(int code, string message, CancellationToken cancellationToken) {
      }
   }
}
