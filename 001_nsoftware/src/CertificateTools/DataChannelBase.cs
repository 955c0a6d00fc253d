using System;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace CertificateTools {
	// Datagram socket engine base (UDP by default; raw ICMP, multicast and capture subclasses change the
	// socket type/protocol): local/remote endpoints, activation, a receive thread that hands each datagram
	// to the subclass hook, timeouts, TTL, QoS and the send path. The subclasses name the same hooks
	// differently (ProcessReceived/HandleDataIn/HandlePacket/OnDataIn, RaiseError/HandleError…): each
	// default hands on to the next, so every override is reached.
	internal class DataChannelBase : ExpectSession {
		public const int NotSupportedErrorCode = 105;
		public const int SocketErrorCode = 190;
		public const int TimeoutErrorCode = 201;
		public const int TimeoutScale = 1000; // Timeout is in seconds
		protected const int _aUi = FileOpenErrorCode; // a capture file that cannot be read

		protected Socket socket;
		protected bool isIPv6;
		protected IPAddress localIP;
		protected int localPort;
		protected string localHost = "";
		protected IPAddress remoteIP;
		protected EndPoint remoteEndPoint;
		protected string remoteHost = "";
		protected int remotePort;
		protected bool remoteHostChanged;
		protected int rawPacketSize, rawPacketFlags; // type of service, IP flags of hand-built packets
		protected bool rawPacketId; // raw mode of the packet builder
		protected bool useRawPackets;
		protected int timeToLive;
		protected bool retryIntervalSet;
		protected object dataInHandler;
		protected short _vTG; // QoS traffic type
		protected int _oyI; // QoS flags
		protected IntPtr _qhA; // QoS handle
		protected int _PJF; // QoS flow id

		private bool active;
		private bool useConnection;
		private bool acceptData = true;
		private bool sendEnabled = true;
		private int timeout = 60;
		private int maxDatagramSize = 65535;
		private int datagramLength;
		private int lastSendLength;
		private long bytesSent;
		private long retryDeadline;
		private Thread receiveThread;

		public DataChannelBase(object owner) : base(owner) { }

		protected object syncRoot { get { return SyncRoot; } }
		protected object _BvD { get { return dataInHandler; } }
		protected bool _T9F { get { return isIPv6; } }
		protected IPAddress _sWd { get { return remoteIP; } }
		protected Socket _iKh { get { return socket; } }
		protected const int _dgD = SocketErrorCode; // socket option failures
		protected int _kUF { get { return timeToLive; } set { timeToLive = value; } }
		protected EndPoint _JmI { get { return remoteEndPoint; } }
		protected void _nWF() { ResolveRemoteEndPoint(); }
		// The remote host is the broadcast address: replies come from many hosts and are not awaited (Ping).
		protected bool _tzd() { return IPAddress.Broadcast.Equals(remoteIP); }
		public void _LMC() { CheckPendingException(); }
		public void HandleEventException(NativeException e) { OnError(e); }

		// ---- endpoints ----
		public virtual string GetRemoteHost() { return remoteHost; }
		public virtual void SetRemoteHost(string host) {
			remoteHost = host == null ? "" : host;
			remoteHostChanged = true;
			remoteEndPoint = null;
			remoteIP = null;
		}
		public virtual int GetRemotePort() { return remotePort; }
		public virtual void SetRemotePort(int port) { remotePort = port; remoteEndPoint = null; }
		public virtual string GetLocalHost() { return localIP == null ? localHost : localIP.ToString(); }
		public virtual void SetLocalHost(string host) {
			localHost = host == null ? "" : host;
			localIP = localHost.Length == 0 ? null : Resolve(localHost);
			if (localIP != null) isIPv6 = localIP.AddressFamily == AddressFamily.InterNetworkV6;
		}
		public virtual int GetLocalPort() {
			if (socket != null && socket.LocalEndPoint is IPEndPoint) return ((IPEndPoint)socket.LocalEndPoint).Port;
			return localPort;
		}
		public virtual void SetLocalPort(int port) { localPort = port; }
		public virtual void Start2(string host) { SetRemoteHost(host); }
		public string _sLG() { return GetRemoteHost(); }
		public string _AiJ() { return GetRemoteHost(); }
		public void _LaE(string host) { SetRemoteHost(host); }
		public int _L4b() { return GetRemotePort(); }
		public void _dKF(int port) { SetRemotePort(port); }
		public string _jle() { return GetLocalHost(); }
		// Sets the remote host and resolves it at once (the address family decides ICMP vs ICMPv6).
		public void _gne(string host) {
			SetRemoteHost(host);
			// A failed lookup is the engine's error 102, which the components catch.
			try { ResolveRemoteAddress(host); } catch (SocketException ex) { throw new NativeException(ex, 102, ex.Message); }
		}
		// Start of the current wait (ms) and the milliseconds per timeout unit; _q7b starts the wait.
		protected long _zLE;
		protected int _BlF { get { return TimeoutScale; } }
		protected void _q7b() { _zLE = Asn1Support.ArrayUtil._Ykc(); ResetRetryInterval(); }
		// Checks the remote host (resolving it) before a connection is started.
		protected void _2sh() { ResolveRemoteEndPoint(); }
		// Log level handed to the DTLS transports of the server classes; 1 as the transports' own default.
		protected int _Byj = 1;

		private IPAddress Resolve(string host) {
			IPAddress ip;
			if (IPAddress.TryParse(host, out ip)) return ip;
			IPAddress[] list = Dns.GetHostAddresses(host);
			foreach (IPAddress a in list)
				if ((a.AddressFamily == AddressFamily.InterNetworkV6) == isIPv6) return a;
			if (list.Length == 0) throw new NativeException(102, "The RemoteHost address is invalid.");
			return list[0];
		}

		protected virtual void ResolveRemoteAddress(string host) {
			remoteIP = host == null || host.Length == 0 ? null : Resolve(host);
			remoteHostChanged = false;
		}

		protected virtual void ResolveRemoteEndPoint() {
			if (remoteEndPoint == null) {
				if (remoteHostChanged) ResolveRemoteAddress(GetRemoteHost());
				if (remoteIP == null) throw new NativeException(102, "The RemoteHost address is invalid.");
				remoteEndPoint = new IPEndPoint(remoteIP, GetRemotePort());
			}
		}

		// ---- settings ----
		public int GetTimeout() { return timeout; }
		public void SetTimeout(int seconds) { timeout = seconds; }
		public void _A1D(int seconds) { SetTimeout(seconds); }
		public int _ugA() { return GetTimeout(); }
		public int _nTF() { return GetTimeout(); }
		// Absolute timeout (TraceRouter sets it): the waits here always count from their start (ResetRetryInterval),
		// data arriving does not extend them.
		private bool absoluteTimeout;
		public void _CaG(bool value) { absoluteTimeout = value; }
		public bool GetUseConnection() { return useConnection; }
		public void SetUseConnection(bool value) { useConnection = value; }
		public bool _0We() { return GetUseConnection(); }
		public void _kk(bool value) { SetUseConnection(value); }
		public bool _Ev() { return acceptData; }
		public void _Ooc(bool value) { acceptData = value; }
		public int GetMaxDatagramSize() { return maxDatagramSize; }
		public void SetMaxDatagramSize(int size) { maxDatagramSize = size; }
		public int GetDatagramLength() { return datagramLength; }
		public void SetDatagramLength(int length) { datagramLength = length; }
		public long GetBytesSent() { return bytesSent; }
		protected void UpdateBytesSent() { bytesSent += lastSendLength; }
		public virtual bool IsSendAllowed() { return sendEnabled; }
		public virtual void SetSendEnabled(bool enabled) { sendEnabled = enabled; }
		public virtual void EnableSending() { SetSendEnabled(true); }
		public virtual void DisableSending() { SetSendEnabled(false); }

		internal virtual int GetTimeToLive() {
			if (socket != null) {
				try { timeToLive = (int)socket.GetSocketOption(isIPv6 ? SocketOptionLevel.IPv6 : SocketOptionLevel.IP, SocketOptionName.IpTimeToLive); } catch (SocketException) { }
			}
			return timeToLive;
		}
		internal virtual void SetTimeToLive(int ttl) {
			timeToLive = ttl;
			if (socket != null && ttl != 0) {
				try { socket.SetSocketOption(isIPv6 ? SocketOptionLevel.IPv6 : SocketOptionLevel.IP, SocketOptionName.IpTimeToLive, ttl); }
				catch (SocketException ex) { throw new NativeException(SocketErrorCode, "Could not set TimeToLive [" + ex.Message + "]."); }
			}
		}

		protected internal override string GetFeature(PropertyRequest request) { return ApplySetting(request); }
		protected internal virtual string ApplySetting(PropertyRequest request) { return GetOption(request); }
		protected internal virtual string GetOption(PropertyRequest request) {
			if (request.Is("TimeToLive")) {
				if (request.IsGet()) return GetTimeToLive().ToString();
				SetTimeToLive(request.GetInt());
				return "";
			}
			if (request.Is("QOSTrafficType")) {
				if (request.IsGet()) return _vTG.ToString();
				_vTG = (short)request.GetInt();
				return "";
			}
			if (request.Is("QOSFlags")) {
				if (request.IsGet()) return _oyI.ToString();
				_oyI = request.GetInt();
				return "";
			}
			return base.GetFeature(request);
		}

		// ---- activation ----
		public virtual bool IsActive() { return active; }
		public virtual bool IsRunning() { return IsActive(); }
		public bool _weH() { return IsActive(); }
		public void _WXf(bool value) { SetActive(value); }
		public virtual void SetCaptureEnabled(bool e) { SetActive(e); }

		public virtual void SetActive(bool value) {
			if (value == active) return;
			if (value) {
				OnBeforeOpen();
				OpenSocket();
				active = true;
				try {
					ApplyOptions();
					if (useConnection) { ResolveRemoteEndPoint(); socket.Connect(remoteEndPoint); }
					OpenStreams();
					OnActivate();
				} catch {
					Shutdown();
					throw;
				}
				receiveThread = new Thread(ReceiveLoop);
				receiveThread.IsBackground = true;
				receiveThread.Start(socket);
				OnReadyToSend();
			} else {
				// Marked inactive first: a Shutdown override that switches the channel off again returns at once.
				lock (SyncRoot) active = false;
				OnDeactivate();
				CloseStreams();
				Shutdown();
			}
		}

		protected virtual SocketType GetSocketType() { return SocketType.Dgram; }
		protected virtual ProtocolType GetProtocolType() { return ProtocolType.Udp; }
		protected virtual bool SupportsPromiscuous() { return false; }
		protected virtual bool IsPingCapable() { return false; }
		protected virtual string GetDefaultTarget() { return ""; }
		protected virtual string GetDescription() { return GetType().Name; }
		protected virtual void OnBeforeOpen() { }
		protected virtual void OnActivate() { }
		protected virtual void OnDeactivate() { }
		protected virtual void OpenStreams() { }
		protected virtual void CloseStreams() { }
		protected virtual bool ShouldAbort() { return false; }

		protected virtual void OpenSocket() {
			if (localIP == null && localHost.Length == 0 && remoteHost.Length > 0) {
				try { ResolveRemoteAddress(remoteHost); isIPv6 = remoteIP != null && remoteIP.AddressFamily == AddressFamily.InterNetworkV6; } catch (SocketException) { }
			}
			AddressFamily family = isIPv6 ? AddressFamily.InterNetworkV6 : AddressFamily.InterNetwork;
			try {
				socket = new Socket(family, GetSocketType(), GetProtocolType());
				IPAddress bindIP = localIP != null ? localIP : (isIPv6 ? IPAddress.IPv6Any : IPAddress.Any);
				socket.Bind(new IPEndPoint(bindIP, localPort));
			} catch (SocketException ex) {
				if (socket != null) socket.Close();
				socket = null;
				throw new NativeException(ex, ex.ErrorCode, ex.Message);
			}
		}

		protected virtual void ApplyOptions() {
			if (timeToLive != 0) SetTimeToLive(timeToLive);
		}

		protected internal virtual void Shutdown() {
			Socket s;
			lock (SyncRoot) {
				s = socket;
				socket = null;
				active = false;
			}
			if (s != null) s.Close();
			Thread t = receiveThread;
			receiveThread = null;
			if (t != null && t != Thread.CurrentThread) t.Join(1000);
		}

		public virtual void Reset() {
			SetActive(false);
			remoteHost = "";
			remoteIP = null;
			remoteEndPoint = null;
			remotePort = 0;
			localPort = 0;
			timeToLive = 0;
			useConnection = false;
			acceptData = true;
		}

		// ---- receiving ----
		private void ReceiveLoop(object state) {
			Socket s = (Socket)state;
			byte[] buffer = new byte[65536];
			while (true) {
				EndPoint from = isIPv6 ? new IPEndPoint(IPAddress.IPv6Any, 0) : new IPEndPoint(IPAddress.Any, 0);
				int n;
				try {
					n = s.ReceiveFrom(buffer, ref from);
				} catch (SocketException ex) {
					if (socket != s) return; // closed
					if (ex.SocketErrorCode == SocketError.ConnectionReset || ex.SocketErrorCode == SocketError.MessageSize) {
						RaiseError(ex.ErrorCode, ex.Message);
						continue;
					}
					RaiseError(ex.ErrorCode, ex.Message);
					return;
				} catch (ObjectDisposedException) {
					return;
				}
				if (!acceptData) continue;
				byte[] data = new byte[n];
				Buffer.BlockCopy(buffer, 0, data, 0, n);
				IPEndPoint ep = (IPEndPoint)from;
				try {
					lock (SyncRoot) ProcessReceived(data, ep.Address.ToString(), ep.Port); // under SyncRoot: a caller waiting in DoEvents sees each packet whole
				} catch (Exception ex) {
					RaiseError(NativeException.GetErrorCode(ex), ex.Message);
				}
				lock (SyncRoot) Monitor.PulseAll(SyncRoot);
			}
		}

		public virtual void ProcessReceived(byte[] data, string host, int port) { HandleDataIn(data, host, port); }
		public virtual void HandleDataIn(byte[] data, string host, int port) { HandlePacket(data, host, port); }
		public virtual void HandlePacket(byte[] data, string host, int port) { OnDataIn(data, host, port); }
		public virtual void OnDataIn(byte[] data, string host, int port) { }
		public virtual void RaiseError(int code, string description) { HandleError(code, description); }
		public virtual void HandleError(int code, string description) { }
		public virtual void OnReadyToSend() { }

		/// <summary>Lets the waiting caller's queued events run; ends the wait with a timeout error
		/// once the retry interval set by ResetRetryInterval has passed.</summary>
		public void DoEvents() {
			ProcessEvents(0); // the subclass's pump (DTLS: accept workers, retransmission), then queued events
			ThreadWaiter.Wait(SyncRoot, 1); // releases SyncRoot if the caller holds it, so the receive thread can deliver
			if (retryIntervalSet && Environment.TickCount - retryDeadline > 0) {
				retryIntervalSet = false;
				throw new NativeException(TimeoutErrorCode, "Timeout.");
			}
		}
		protected void _aEi() { DoEvents(); }

		protected void ResetRetryInterval() {
			retryDeadline = Environment.TickCount + (long)GetTimeout() * TimeoutScale;
			retryIntervalSet = GetTimeout() > 0;
		}

		internal virtual void ProcessEvents(int milliseconds) {
			int end = Environment.TickCount + milliseconds;
			do { ProcessQueuedEvents(); Thread.Sleep(1); } while (Environment.TickCount - end < 0);
		}

		// ---- sending ----
		public virtual void SendBytes(byte[] data, int offset, int length) {
			if (!IsActive()) throw new NativeException(109, "Control must be Active for this operation.");
			if (length > GetMaxDatagramSize()) throw new NativeException(118, "Datagram too long.");
			try {
				if (useConnection) socket.Send(data, offset, length, SocketFlags.None);
				else {
					ResolveRemoteEndPoint();
					socket.SendTo(data, offset, length, SocketFlags.None, remoteEndPoint);
				}
			} catch (SocketException ex) {
				throw new NativeException(ex, ex.ErrorCode, ex.Message);
			}
			lastSendLength = length;
			bytesSent += length;
		}
		public virtual void SendBytes(byte[] data) { SendBytes(data, 0, data.Length); }
		public virtual void SendData(byte[] data) { SendBytes(data, 0, data.Length); }
		public void _tVj(byte[] data) { SendData(data); }
		public void _SwD(byte[] data, int offset, int length) { SendBytes(data, offset, length); }
		public virtual void SendSegment(byte[] data, int offset, int length) { SendBytes(data, offset, length); }
		public virtual void SendText(string text) { SendData(GetEncoding().GetBytes(text)); }

		// ---- the datagram components' calls (UDP, MCast, ICMP) ----
		private string productName, buildNumber;
		private bool dontRoute;
		public void SetProductName(string value) { productName = value; }
		public void SetBuildNumber(string value) { buildNumber = value; }
		public bool GetActive() { return IsActive(); }
		public void Activate() { SetActive(true); }
		public void Deactivate() { SetActive(false); }
		public bool GetAcceptData() { return acceptData; }
		public bool IsAcceptingData() { return acceptData; }
		// The receive buffer size (IPMonitor's capture socket): applied to an open socket above 2048 bytes.
		private int inBufferSize;
		public int _1Ui() { return inBufferSize; }
		public void _Q8b(int size) {
			if (socket != null && size > 2048) socket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReceiveBuffer, size);
			inBufferSize = size;
		}
		public void PauseData() { acceptData = false; }
		public void ProcessData() { acceptData = true; }
		public void ResolveRemoteHost() { ResolveRemoteAddress(remoteHost); }
		public void Send(byte[] data) { SendBytes(data); }
		public void SetLastError(NativeException e) { OnError(e); }
		public void SetEventException(NativeException e) { OnError(e); }
		public virtual void ResetState() { Reset(); }
		public virtual void ApplyRunState(bool run) { SetActive(run); }
		private int componentId;
		public void SetComponentId(int id) { componentId = id; }
		public void HandleEventError(NativeException e) { OnError(e); }
		protected void HandleException(Exception e) { RaiseError(NativeException.GetErrorCode(e), e.Message); }
		// TFTP's names: the server is the remote host; its transfer port replaces the remote port.
		public void SetHostName(string host) { SetRemoteHost(host); }
		public string GetHostName() { return GetRemoteHost(); }
		public void SetServerPort(int port) { SetRemotePort(port); }
		public string GetRemoteAddress() { return remoteIP == null ? "" : remoteIP.ToString(); }
		public void SendPacket(byte[] data, int offset, int length) { SendBytes(data, offset, length); }
		public void ProcessEvents() { ProcessQueuedEvents(); }
		private bool waiting;
		public void SetWaiting(bool value) { waiting = value; }
		public void RaiseError(NativeException e) { OnError(e); }
		// Leading decimal digits of the text (0 when none), as in "13>1".
		protected static int ParseInt(string s) {
			int n = 0;
			for (int i = 0; i < s.Length && s[i] >= '0' && s[i] <= '9'; i++) n = n * 10 + (s[i] - '0');
			return n;
		}
		internal virtual void SetMaxLength(int value) { SetMaxDatagramSize(value); }
		public bool GetDontRoute() { return dontRoute; }
		public void SetDontRoute(bool value) {
			dontRoute = value;
			if (socket != null) socket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.DontRoute, value);
		}

		public override void Dispose(bool disposing) {
			if (disposing) Shutdown();
			base.Dispose(disposing);
		}
	}
}
