/*
 * Manages one outgoing TCP connection. It resolves host names on helper threads, then binds and
 * connects on a background thread, or races several addresses when IP version 3 is chosen. Once
 * connected it applies the stored socket options and drives asynchronous receives and blocking or
 * non-blocking sends. Setters store values in fields under m_lock, and most also push them to a
 * live socket; FinishSetupSocket replays them through SetSocketOptions after connecting. Threads
 * coordinate through m_lock, through the identity of m_Socket (work started for a replaced socket
 * is dropped), and through the flags m_bCanWrite, m_bIsSending and m_bReceiveReady.
 */
using System;

namespace CertificateTools
{
	/// <summary>
	/// TCP client connection with optional happy-eyeballs connection racing.
	/// </summary>
	#pragma warning disable CS8765
	#pragma warning disable CS8767
	#pragma warning disable CS8600
	#pragma warning disable CS8602
	class TcpSocketClient : SocketClientBase {
		// Variables
		private object m_AsyncResolver = null; // For DNS
		private System.Net.IPAddress m_RemoteAddress = null;
		/// <summary>
		/// Holds every address returned for the remote host, or just the parsed literal.
		/// ConnectCore races them only when there is more than one.
		/// </summary>
		private System.Net.IPAddress[] m_FPAddresses = null; // For happy-eyeballs
		private object m_LAsyncResolver = null; // For DNS
		private System.Net.IPAddress m_LocalAddress = null;
		/// <summary>
		/// Created by SetIPVersion(3) and reused across connects, so a later race to the same host
		/// can try the previous winner first.
		/// </summary>
		private HappyEyeballsConnector m_HappyEyeballsObj = null;
		private int m_RemotePort = 0;
		private bool m_ipv6 = false;
		/// <summary>
		/// Holds 0 to 3, as accepted by SetIPVersion. Values 1 and 2 set m_ipv6; 2 also lets the
		/// resolved remote address decide the family; 3 enables address racing.
		/// </summary>
		private int m_ipVersion = 0;
		private int m_LocalPort = 0;
		private int m_LingerTime = 0;
		private bool m_NoDelay = false;
		private bool m_KeepAlive = false;
		private int m_KeepAliveTime = 0;
		private int m_KeepAliveInterval = 0;
		/// <summary>
		/// True from the start of the bind/connect thread until FinishSetupSocket. While it is set,
		/// Disconnect skips both shutdown calls for a socket that is not yet connected and only
		/// closes it.
		/// </summary>
		private bool m_Connecting = false;
		private bool m_NonBlockingSend = false;
		/// <summary>
		/// Only the non-blocking send path writes this; GetLastSocketError returns it.
		/// </summary>
		private System.Net.Sockets.SocketError m_lastSendError = System.Net.Sockets.SocketError.Success;
		/// <summary>
		/// Reused for every receive on one socket. SetReceiveArg keys it to that socket through
		/// UserToken.
		/// </summary>
		private System.Net.Sockets.SocketAsyncEventArgs m_socketReceiveEventArgs;
		/// <summary>
		/// Tick offset between the starts of successive racing attempts: attempt i is scheduled at
		/// the race start plus i times this value.
		/// </summary>
		private int m_ConnectionAttemptDelay = 250;
		private string m_RemoteHost = "";
		private string m_LocalHost = "";
		/// <summary>
		/// The default depends on comparing BufferDefaults.GetOSVersion() with 6; the send buffer
		/// default on the next line uses the same test.
		/// </summary>
		private int m_RecvBufferSize = BufferDefaults.GetOSVersion() < 6 ? 65536 : 1048576;
		private int m_SendBufferSize = BufferDefaults.GetOSVersion() < 6 ? 65536 : 262144;
		private bool m_Linger_enbld = true;
		/// <summary>
		/// Passed to Socket.Poll, in microseconds, while a blocking send waits for the socket to
		/// become writable.
		/// </summary>
		public int PollTimeout = 1000;
		/// <summary>
		/// When positive, SendData waits this fixed amount between polls; otherwise it uses
		/// m_Control.WaitRemaining.
		/// </summary>
		public int SleepInterval = -1;

		internal TcpSocketClient(TcpClientControl config, System.Net.Sockets.Socket socket, object iface) : base(config, socket, iface) {
		}

		/// <summary>
		/// Releases the receive event args before the base class disposes the rest.
		/// </summary>
		public override void Dispose(bool bDisposing) {
			if (m_socketReceiveEventArgs != null){
				m_socketReceiveEventArgs.Dispose();
				m_socketReceiveEventArgs = null;
			}
			base.Dispose(bDisposing);
		}

		public void SetNonBlockingSend(bool value) {
			m_NonBlockingSend = value;
		}

		/// <summary>
		/// Returns the error from the last non-blocking send, or Success.
		/// </summary>
		public System.Net.Sockets.SocketError GetLastSocketError() {
			return m_lastSendError;
		}

		// TcpSocketClient properties

		public string GetRemoteHost() {

			// A live socket's endpoint takes precedence, so after connecting this returns the
			// numeric address even when a host name was set. A failed cast is rethrown as
			// NativeException.
			lock (m_lock) {
				if (m_Socket != null){
					if (m_Socket.RemoteEndPoint != null){
						try{
							return ((System.Net.IPEndPoint)m_Socket.RemoteEndPoint).Address.ToString();
						}
						catch(Exception e){
							throw new NativeException(e);
						}
					}
				}

				return m_RemoteHost;
			}

		}

		/// <summary>
		/// Clears both resolved fields first, so a failed lookup leaves m_RemoteAddress null, which
		/// ConnectCore rejects with error 102. For a host name the call returns only after the
		/// resolver thread has set m_RemoteAddress or recorded an exception.
		/// </summary>
		public void SetRemoteHost(string value) {

			lock (m_lock) {
				if (m_Socket != null){
					throw new NativeException(101, "Cannot change the RemoteHost at this time. A connection is in progress.");
				}

				m_RemoteHost = (value != null) ? value : "";
				m_RemoteAddress = null;
				m_FPAddresses = null;

				if (m_RemoteHost.Length == 0) {
					return;
				}

				// An IP literal skips DNS. Its single-entry m_FPAddresses keeps ConnectCore from
				// racing, because racing needs more than one address.
				if (System.Net.IPAddress.TryParse(m_RemoteHost, out m_RemoteAddress)){
					// the remote host is an ip address and not a hostname
					if (m_ipVersion == 2){
						m_ipv6 = (m_RemoteAddress.AddressFamily == System.Net.Sockets.AddressFamily.InterNetworkV6);
						if (m_LocalAddress != null && m_LocalAddress.AddressFamily != m_RemoteAddress.AddressFamily){
							m_LocalAddress = null;
						}
					}
					m_FPAddresses = new System.Net.IPAddress[1];
					m_FPAddresses[0] = m_RemoteAddress;
				}
				else {
					m_RemoteAddress = null;
					// A fresh token object. asyncResolverCallback compares its argument with this
					// field and returns without writing anything when they differ.
					m_AsyncResolver = new object();
					// Async DNS
					try{
						m_Control.ResetSession4();
						// Cleared so that an exception left over from an earlier lookup does not
						// end the wait below at once.
						m_Control.LastThreadException = null;
						new System.Threading.Thread(new System.Threading.ThreadStart(RemoteResolverThread)).Start();

						// Blocks under m_lock until the resolver thread fills m_RemoteAddress or
						// records its exception in LastThreadException. The resolver pulses m_lock
						// when done.
						while (m_RemoteAddress == null && m_Control.LastThreadException == null){
						   m_Control.WaitRemaining();
						}
					}
					finally{
						// The token is cleared whether the wait ends normally or by an exception.
						m_AsyncResolver = null;
					}
				}
			}

		}

		public int GetRemotePort() {

			lock (m_lock) {
				if (m_Socket != null){
					if (m_Socket.RemoteEndPoint != null){
						try{
							return ((System.Net.IPEndPoint)m_Socket.RemoteEndPoint).Port;
						}
						catch(Exception e){
							throw new NativeException(e);
						}
					}
				}

				// Returns the configured port when no socket endpoint exists yet.
				return m_RemotePort;
			}

		}

		/// <summary>
		/// Refused with error 100 once a socket exists, even one that is not yet connected.
		/// </summary>
		public void SetRemotePort(int value) {

			lock (m_lock) {
				if (m_Socket == null){
					m_RemotePort = value;
				}
				else {
					string msg = "Cannot change the RemotePort at this time. A connection is in progress.";
					throw new NativeException(100, msg);
				}
			}

		}

		public string GetLocalHost() {

			// Falls back to the configured LocalHost and then to the machine's host name when
			// there is neither a live endpoint nor a configured value.
			lock (m_lock) {
				if (m_Socket != null){
					if (m_Socket.LocalEndPoint != null){
						try{
							return ((System.Net.IPEndPoint)m_Socket.LocalEndPoint).Address.ToString();
						}
						catch(Exception e){
							throw new NativeException(e);
						}
					}
				}

				if (m_LocalHost.Length > 0){
					return m_LocalHost;
				}
				return System.Net.Dns.GetHostName();
			}

		}

		public void SetLocalHost(string value) {

			// Same pattern as SetRemoteHost, but for the bind address: a name is resolved by
			// LocalResolverThread, and this call waits for the result.
			lock (m_lock) {
				if (m_Socket != null){
				   string msg = "Cannot change the LocalHost at this time. A connection is in progress.";
				   throw new NativeException(ErrorInProgress, msg);
				}

				if (value == null){
					value = "";
				}

				m_LocalHost = value;
				m_LocalAddress = null;
				if (m_LocalHost.Length == 0) {
					return;
				}
				
				// An IP literal is stored directly and no lookup is started.
				if (System.Net.IPAddress.TryParse(m_LocalHost, out m_LocalAddress)){
					// the local host is an ip address and not a hostname
					return;
				}

				// Token compared by asyncLocalResolverCallback, which returns without effect when
				// it no longer matches.
				m_LAsyncResolver = new object();

				// Async DNS
				try {
					m_Control.ResetSession4();
					new System.Threading.Thread(new System.Threading.ThreadStart(LocalResolverThread)).Start();

					while (m_LocalAddress == null && m_Control.LastThreadException == null){
						m_Control.WaitRemaining();
					}
				}
				finally{
					m_LAsyncResolver = null;
				}
			}
		}

		public int GetLocalPort() {

			lock (m_lock) {
				if (m_Socket != null){
					if (m_Socket.LocalEndPoint != null){
						try{
							return ((System.Net.IPEndPoint)m_Socket.LocalEndPoint).Port;
						}
						catch(Exception e){
							throw new NativeException(e);
						}					
					}
				}

				return m_LocalPort;
			}

		}
		
		public void SetLocalPort(int value) {

			// Like the other endpoint setters, refused once a socket exists; the port is used at
			// the next bind in bindAndOrConnectThread.
			lock (m_lock) {
				if (m_Socket != null){
					string msg = "Cannot change the LocalPort at this time. A connection is in progress.";
					throw new NativeException(106, msg);
				}
				m_LocalPort = value;
			}

		}

		public void SetUseIPv6(bool value) {
			// Maps true to mode 1 and false to mode 0. m_HappyEyeballsObj is left as it is; it is
			// consulted only when GetIPVersion returns 3.
			m_ipv6 = value;
			m_ipVersion = value ? 1 : 0;
		}

		public bool GetUseIPv6() {
			return m_ipv6;
		}

		public void SetIPVersion(int value) {
			if (value != 0 && value != 1 && value != 2 && value != 2 && value != 3){
				throw new Exception("Invalid IPVersion value.");
			}
			
			// Modes 1 and 2 prefer IPv6. Mode 3 creates a fresh HappyEyeballsConnector, so any
			// remembered winner is dropped.
			m_ipVersion = value;
			m_ipv6 = (value == 1 || value == 2);
			m_HappyEyeballsObj = (m_ipVersion == 3) ? new HappyEyeballsConnector() : null;
		}

		public int GetIPVersion() {
			return m_ipVersion;
		}

		public void SetConnectionAttemptDelay(int value) {
			m_ConnectionAttemptDelay = value;
		}

		public int GetConnectionAttemptDelay() {
			return m_ConnectionAttemptDelay;
		}

		public int GetReceiveBufferLength() {
			// Returns the length of the receive array itself, which can differ from
			// GetReceiveBufferSize after ApplyReceiveBufferSize.
			lock (m_lock) {
				return m_Recv.Length;
			}
		}

		public void SetReceiveBufferSize(int value) {
			// Refused on a connected socket. Otherwise it sets the option on an unconnected socket
			// and reallocates m_Recv, discarding its contents.
			lock (m_lock) {
				if (m_Socket != null && (m_Socket.Connected)){
					throw new NativeException(0, "Cannot change the RecvBufferSize at this time. A connection is in progress.");
				}

				if (m_Socket != null){
					m_Socket.SetSocketOption(System.Net.Sockets.SocketOptionLevel.Socket, System.Net.Sockets.SocketOptionName.ReceiveBuffer, value); 
				}
				m_RecvBufferSize = value;
				m_Recv = new byte[value];
			}
		}

		public void ApplyReceiveBufferSize(int value) {
			// For use while connected. A value of 2048 or less is stored but not pushed to the
			// socket, option errors are ignored, and m_Recv is not resized.
			lock (m_lock) {
				if (m_Socket != null && (m_Socket.Connected)){
					try{
						if (value > 2048){
							m_Socket.SetSocketOption(System.Net.Sockets.SocketOptionLevel.Socket, System.Net.Sockets.SocketOptionName.ReceiveBuffer, value);
						}
					}
					catch{
					}
				}
				m_RecvBufferSize = value;
			}
		}

		public int GetReceiveBufferSize() {
			lock (m_lock) {
				return m_RecvBufferSize;
			}
		}

		public void ApplySendBufferSize(int value) {
			// Same rules as ApplyReceiveBufferSize, for the send buffer.
			lock (m_lock) {
				if (m_Socket != null && (m_Socket.Connected)){
					try{
						if (value > 2048){
							m_Socket.SetSocketOption(System.Net.Sockets.SocketOptionLevel.Socket, System.Net.Sockets.SocketOptionName.SendBuffer, value);
						}
					}
					catch{
					}
				}
				m_SendBufferSize = value;
			}
		}

		public int GetSendBufferSize() {
			lock (m_lock) {
				return m_SendBufferSize;
			}
		}

		public void SetOutOfBandInline(bool value) {
			// Applied only to an open socket and not stored; SetSocketOptions does not reapply it
			// to a new connection.
			lock (m_lock) {
				if (IsOpen()){
					try{
						m_Socket.SetSocketOption(System.Net.Sockets.SocketOptionLevel.Socket, System.Net.Sockets.SocketOptionName.OutOfBandInline, value ? 1 : 0);
					}
					catch(Exception e) {
						string s = "Could not set OutOfBand: " + e.Message;
						throw new NativeException(202, s);
					}
				}
			}
		}

		public bool GetOutOfBandInline() {
			lock (m_lock) {
				// Reads the live option; a client that is not open reports false.
				if (IsOpen()){
					return ((int)(m_Socket.GetSocketOption(System.Net.Sockets.SocketOptionLevel.Socket, System.Net.Sockets.SocketOptionName.OutOfBandInline)) != 0);
				}
				else {
					return false;
				}
			}
		}

		public void SetLingerEnabled(bool value) {

			// Mapping: enabled with time 0 gives LingerOption(false, 0), the system's default
			// close. Enabled with a time lingers for that long. Disabled gives LingerOption(true,
			// 0), which makes Close reset the connection instead of closing it gracefully.
			// SetSocketOptions uses the same mapping when connecting.
			lock (m_lock) {
				if (m_Socket != null && (m_Socket.Connected)){
					try{
						System.Net.Sockets.LingerOption lingerOption = null;
						if (value){
							if (m_LingerTime == 0){
								lingerOption = new System.Net.Sockets.LingerOption(false, 0);
							}
							else{
								lingerOption = new System.Net.Sockets.LingerOption(true, m_LingerTime);
							}
						}
						else {
							lingerOption = new System.Net.Sockets.LingerOption(true, 0);
						}
						m_Socket.SetSocketOption(System.Net.Sockets.SocketOptionLevel.Socket, System.Net.Sockets.SocketOptionName.Linger, lingerOption);
					}
					catch{
					}
				}
				m_Linger_enbld = value;
			}
		}

		public bool GetLingerEnabled() {

			lock (m_lock) {
				return m_Linger_enbld;
			}
		}

		public void SetLingerTime(int value) {
			// Re-applies the current enabled state, so a connected socket picks up the new time at
			// once.
			m_LingerTime = value;
			SetLingerEnabled(m_Linger_enbld);
		}

		public int GetLingerTime() {
			lock (m_lock) {
				return m_LingerTime;
			}
		}

		public void ApplyKeepAlive(bool value) {
			
			// Errors while applying are ignored. The flag is stored regardless, and
			// SetSocketOptions applies it to the next connection.
			lock (m_lock) {
				if (m_Socket != null && (m_Socket.Connected)){
					try{
						// On Windows with a custom time or interval, the KeepAliveValues control
						// takes 12 bytes: three 32-bit values for the on flag, the idle time and
						// the probe interval. Values that are not positive default to 7200000 and
						// 1000. Elsewhere, or with no custom values, only the plain KeepAlive flag
						// is set.
						if (ByteConstants.IsWindows() && value && (m_KeepAliveTime > 0 || m_KeepAliveInterval > 0)){
							byte [] inOptionValues = new byte[3*4];
							BitConverter.GetBytes(value ? 1U : 0U).CopyTo(inOptionValues,0);
							BitConverter.GetBytes(m_KeepAliveTime > 0 ? (uint)m_KeepAliveTime : 7200000U).CopyTo(inOptionValues,4);
							BitConverter.GetBytes(m_KeepAliveInterval > 0 ? (uint)m_KeepAliveInterval : 1000U).CopyTo(inOptionValues,8);
							m_Socket.IOControl(System.Net.Sockets.IOControlCode.KeepAliveValues, inOptionValues, null);
						}
						else {
							m_Socket.SetSocketOption(System.Net.Sockets.SocketOptionLevel.Socket, System.Net.Sockets.SocketOptionName.KeepAlive, value ? 1 : 0);
						}
					}
					catch{
					}
				}
				m_KeepAlive = value;
			}
		}

		public bool GetKeepAliveEnabled() {
			lock (m_lock) {
				return m_KeepAlive;
			}
		}

		public void SetKeepAliveTime(int value) {
			// Setting a positive time turns keep-alive on. For example, with keep-alive off,
			// SetKeepAliveTime(30000) calls ApplyKeepAlive(true). Setting 0 leaves keep-alive on
			// if the interval is positive or it was already enabled.
			lock (m_lock) {
				m_KeepAliveTime = value;
				ApplyKeepAlive(value > 0 || m_KeepAliveInterval > 0 || m_KeepAlive);
			}
		}

		public int GetKeepAliveTime() {
			lock (m_lock) {
				return m_KeepAliveTime;
			}
		}

		public void SetKeepAliveInterval(int value) {
			// Same rule as SetKeepAliveTime, with the interval as the new value.
			lock (m_lock) {
				m_KeepAliveInterval = value;
				ApplyKeepAlive((m_KeepAliveTime > 0 || value > 0 || m_KeepAlive));
			}
		}

		public int GetKeepAliveInterval() {
			lock (m_lock) {
				return m_KeepAliveInterval;
			}
		}

		public void SetNoDelay(bool value) {

			// Stored for SetSocketOptions; on a connected socket it is also applied now, and
			// errors are ignored.
			lock (m_lock) {
				if (m_Socket != null && (m_Socket.Connected)){
					try{
						m_Socket.SetSocketOption(System.Net.Sockets.SocketOptionLevel.Tcp, System.Net.Sockets.SocketOptionName.NoDelay, value);
					}
					catch{
					}
				}
				m_NoDelay = value;
			}
		}

		public bool GetNoDelay() {

			lock (m_lock) {
				return m_NoDelay;
			}
		}
		
		public void SetBlocking(bool value) {

			// The stored flag is applied to the next connected socket by SetSocketOptions.
			lock (m_lock) {
				if (IsOpen()){
					m_Socket.Blocking = value;
				}
				m_bBlocked = value;
			}
		}

		public bool GetBlocking() {
			// A live socket's own mode takes precedence over the stored flag.
			lock (m_lock) {
				if (m_Socket != null){
					return m_Socket.Blocking;
				}
				else {
					return m_bBlocked;
				}
			}
		}

		public bool CanRecover() {
			return IsTryConnect();
		}

		// TcpSocketClient methods
		public void _RsD(byte[] data, int offset, int length, int flags) { SendData(data, offset, length, flags, true); }
		public void _qnJ() { StartReceive(); }

		/// <summary>
		/// m_bReceiveReady keeps a single receive outstanding. It is cleared before a receive is
		/// issued, so a repeated call returns at once until something sets it again. When
		/// GetReceiveSpace reports no room, nothing is issued.
		/// </summary>
		public override void StartReceive() {
			ReceiveCallbackState aux = new ReceiveCallbackState();
			aux.Client = this;

			if (m_bReceiveReady == false){
				return;
			}

			int length = GetReceiveSpace();
			if (length > 0){
				m_bReceiveReady = false;
				byte[] recvBuffer = m_Recv;
				int recvOffset = m_RecvOffset;

				// An open helper supplies data synchronously: the bytes go to the control with
				// command 1, the offset advances and receiving continues. When the helper is
				// present but closed, the socket read goes into m_RecvTempBuffer instead.
				if (m_helper != null) {
					if (m_helper.IsOpen()){
						int newLength = m_helper.ReadBytes(recvBuffer, recvOffset, length);
						m_Control.WriteCommand(1, recvBuffer, recvOffset, newLength);
						m_RecvOffset = ReturnOffset(m_RecvOffset, newLength);
						m_bReceiveReady = true;
						ContinueReceive();
						return;
					}
					else {
						recvBuffer = m_RecvTempBuffer;
						recvOffset = 0;
						length = m_RecvTempBuffer.Length;
					}
				}

				// Start the receive
				try{
					// Builds new event args only when the socket changed since the last receive.
					SetReceiveArg(m_Socket);
					aux.ReceiveEventArgs = m_socketReceiveEventArgs;
					aux.ReceiveEventArgs.SetBuffer(recvBuffer, recvOffset, length);
					// ReceiveAsync returns false when it finished synchronously, and then the
					// Completed event is not raised, so the completion handler is run on a new
					// thread instead.
					if (!m_Socket.ReceiveAsync(aux.ReceiveEventArgs)){
						new System.Threading.Thread(new System.Threading.ThreadStart(aux.RunReceive)).Start();
					}
				}
				catch(Exception ex){
					// With reconnection requested and possible, the failure only marks a reconnect
					// as pending. Otherwise the connection is closed, and errors from closing are
					// ignored.
					SignalError(new NativeException(ex));
					try{
						if (m_shouldReconnect && CanRecover()){
							m_ReconnectPending = true;
						}
						else {
							CloseHelper(false, false);
						}
					}
					catch {}
				}
			}
		}

		public void SendUrgentData(byte[] abuf) {
			// Null or empty data, or a client that is not open, returns quietly. Unlike SendData,
			// this does not loop on partial sends or update the counters.
			if (abuf == null || abuf.Length == 0 || !IsOpen()){
				return;
			}

			try {
				m_Socket.Send(abuf, 0, abuf.Length, System.Net.Sockets.SocketFlags.OutOfBand);
			}
			catch(Exception e){
					string s = "Error sending TCP urgent data: " + e.Message;
					throw new NativeException(0, s);
				}
		}

		public override void SendData(byte[] abuf, int start, int len, int flags, bool bBlock) {
			 
			// Sends len bytes from start. With bBlock set it loops over partial sends; with bBlock
			// false it stops after the first successful send. m_bIsSending and m_SendingThread
			// tell Disconnect that a send is in progress, and finally clears them.
			m_lastSentBytes = 0;

			try{
				m_bIsSending = true;
				m_SendingThread = ThreadWaiter.CurrentThread();
				// The socket captured here detects a reconnect during the send: if m_Socket
				// changes, the loop throws ErrorNotConnected rather than writing to the new
				// connection.
				System.Net.Sockets.Socket sock = m_Socket;
				int sentOffset = start;

				while (len > 0){
					lock(m_lock) {
						// A blocking send waits here until Poll reports the socket writable, an
						// error is set, or the socket goes away.
						while(m_vError == null && bBlock && m_Socket != null && sock == m_Socket) {
							if (m_Socket.Poll(PollTimeout, System.Net.Sockets.SelectMode.SelectWrite)) break;
							if (SleepInterval > 0){
								m_Control.WaitFor(SleepInterval);
							}
							else {
								m_Control.WaitRemaining();
							}
						}
						
						if (m_vError != null){
							throw m_vError;
						}
				
						CheckCancel();
						if (sock != m_Socket || m_Socket == null){
							throw new NativeException(ErrorNotConnected, "Action impossible while not connected.");
						}	
					}

					try{
						int numSent = 0;

						// This path reads the send error as a value instead of catching an
						// exception. On WouldBlock, WaitForWritable is queued on the thread pool.
						// A non-blocking caller then returns without error after ProcessEvents. A
						// blocking caller waits in 10-unit slices for m_bCanWrite and retries the
						// same bytes.
						if (m_NonBlockingSend){
							m_lastSendError = System.Net.Sockets.SocketError.Success;
							numSent = m_Socket.Send(abuf, sentOffset, len, System.Net.Sockets.SocketFlags.None, out m_lastSendError);
						
							if(m_lastSendError != System.Net.Sockets.SocketError.Success) {
								if (m_lastSendError != System.Net.Sockets.SocketError.WouldBlock){
									NativeException ex = new NativeException((int)m_lastSendError, "Send error");
									lock(m_lock) {
										m_bIsSending = false;
										if (m_Socket != null && m_Socket.Connected) {
											Disconnect();
											ReportError(ex);
										}
									}
									throw ex;
								}

								lock(m_lock) {
									SendWorkItem aux = new SendWorkItem();
									aux.Client = this;
									aux.State = new SocketState(m_Socket, bBlock);
									System.Threading.ThreadPool.QueueUserWorkItem(new System.Threading.WaitCallback(aux.SendWorker), null);

									if (!bBlock){
										ProcessEvents();
										return;
									}

									while (!m_bCanWrite){
										try{
											m_Control.WaitFor(10);
										}
										catch{
											// Tells the worker that the sender stopped waiting, so
											// it calls OnWritable when the socket frees up.
											aux.State.IsBlocking = false;
											throw;
										}
									}
									m_bCanWrite = false;
								}
								continue;
							}
						}
						else {
							numSent = m_Socket.Send(abuf, sentOffset, len, System.Net.Sockets.SocketFlags.None);
						}

						// The sent count is passed to the control through OnDataRead.
						m_Control.OnDataRead(numSent);
						// Flags 1 suppresses the transfer event. Example: a 100-byte buffer sent
						// as 60 and then 40 bytes raises events for bytes 0–59 and then 60–99,
						// copied by StringUtil.Mid. A single send of the whole array passes abuf
						// itself.
						if (flags != 1){
							byte[] msgBuf;

							if (numSent < abuf.Length){
								msgBuf = StringUtil.Mid(abuf,sentOffset,numSent);
							}
							else {
								msgBuf = abuf;
							}

							FireSendTransfer(numSent, msgBuf);
						}
						m_lastSentBytes += numSent;
						sentOffset += numSent;
						len -= numSent;

						lock(m_lock) {
							m_lastSendTime = Asn1Support.ArrayUtil.GetTickCount();
							m_bytesSent += numSent;
						}

						if (!bBlock) break;
					}
					catch(Exception ex) {
						// Anything other than a WouldBlock socket error disconnects (when still
						// connected), reports the error and rethrows it wrapped.
						if (!(ex is System.Net.Sockets.SocketException) || NativeException.GetErrorCode(ex) != (int)System.Net.Sockets.SocketError.WouldBlock){
							NativeException socketE = new NativeException(ex);
							lock(m_lock) {
								m_bIsSending = false;
								if (m_Socket != null && m_Socket.Connected) {
									Disconnect();
									ReportError(socketE);
								}
							}
							throw socketE;
						}

						// On WouldBlock, a dedicated thread waits for writability. A non-blocking
						// caller gets error 135; a blocking caller waits for m_bCanWrite and then
						// loops to retry.
						lock(m_lock) {
							SendThreadItem aux = new SendThreadItem();
							aux.Client = this;
							aux.State = new SocketState(m_Socket, bBlock);
							new System.Threading.Thread(new System.Threading.ThreadStart(aux.SendThread)).Start();

							if (!bBlock){
								ProcessEvents();
								throw new NativeException(135, "Operation would block.");
							}
							
							while (!m_bCanWrite){
								try{
									m_Control.WaitRemaining();
								}
								catch{
									aux.State.IsBlocking = false;
									throw;
								}
							}
							m_bCanWrite = false;
						}
					}
				}
				// Leaves the socket marked writable for the next send.
				m_bCanWrite = true;
			}
			finally{
				m_bIsSending = false;
				m_SendingThread = null;
			}
		}

		public long GetBytesSent(bool bReset) {
			// Passing true returns the count and restarts it at zero.
			if (!bReset){
				return m_bytesSent;
			}
			long retVal = m_bytesSent;
			m_bytesSent = 0;
			return retVal;
		}

		public long GetBytesReceived(bool bReset) {
			if (!bReset){
				return m_bytesReceived;
			}
			long retVal = m_bytesReceived;
			m_bytesReceived = 0;
			return retVal;
		}

		public void ReceiveInto(IClientSession session) {
			// Passes the configured receive size, not the current length of m_Recv.
			ReceiveHelper(session, m_RecvBufferSize);
		}

		protected override void ConnectCore() {

			// Clears the receive offsets and state so the new connection starts from an empty
			// buffer.
			m_Control.LastThreadException = null;
			m_zReceiveBufLen = m_RecvCurChunkOffset = m_RecvOffset = 0;
			m_nLastStateChange = 0;

			// Needs m_RemoteAddress resolved by SetRemoteHost beforehand; the wording of error 102
			// depends on IsFirewallActive.
			if (m_RemoteAddress == null){
				if (m_Control.IsFirewallActive()){
					throw new NativeException(102, "The FirewallHost address is invalid.");
				}
				else {
					throw new NativeException(102, "The RemoteHost address is invalid.");
				}
			}
			
			// With no bind address set, the any-address of the chosen family is used. The next
			// check swaps an any-address of the wrong family; for example, IPv6Any with m_ipv6
			// false becomes Any.
			if (m_LocalAddress == null){
				m_LocalAddress = m_ipv6 ? System.Net.IPAddress.IPv6Any : System.Net.IPAddress.Any;
			}
			
			if (m_LocalAddress == System.Net.IPAddress.IPv6Any && !m_ipv6){
				m_LocalAddress = System.Net.IPAddress.Any;
			}
			else if (m_LocalAddress == System.Net.IPAddress.Any && m_ipv6){
				m_LocalAddress = System.Net.IPAddress.IPv6Any;
			}
			
			// A socket handed in through m_PendingSocket is used as it is, which skips both
			// creation and racing.
			if (m_PendingSocket != null) {
				m_Socket = m_PendingSocket;
				m_PendingSocket = null;
			}
			else {

				// Racing runs only in mode 3, with more than one candidate and no fixed local
				// endpoint. ConnectRace returns a connected socket or throws.
				if (GetIPVersion() == 3 && m_FPAddresses != null && m_FPAddresses.Length > 1){
					if (m_LocalPort > 0){
						throw new NativeException(ErrorInvalidArgument, "Happy-Eyeballs with specified local port is not supported");
					}

					if (!StringUtil.IsEmpty(m_LocalHost) && !StringUtil.EqualsIgnoreCase(m_LocalHost, "localhost")){
						throw new NativeException(ErrorInvalidArgument, "Happy-Eyeballs with specified localhost is not supported");
					}

					m_Socket = m_HappyEyeballsObj.ConnectRace(m_Control, m_ConnectionAttemptDelay, m_RemoteHost, m_RemotePort, m_FPAddresses, IsWinSocket());
				}

				// Without a connected racing winner, a plain socket is created in the family of
				// the remote address.
				if (m_Socket == null || !m_Socket.Connected){
					m_Socket = new System.Net.Sockets.Socket(m_RemoteAddress.AddressFamily, System.Net.Sockets.SocketType.Stream, System.Net.Sockets.ProtocolType.Tcp);
				}

				if (IsWinSocket()){
					m_Socket.SetSocketOption(System.Net.Sockets.SocketOptionLevel.Socket, System.Net.Sockets.SocketOptionName.ReuseAddress, 1);
				}
			}

			// An unconnected socket is bound and connected on ConnectThread, so ConnectCore
			// returns before the connection exists. A socket that is already connected goes
			// straight to FinishSetupSocket.
			if (!m_Socket.Connected){
				// If not connected need to do bind and/or connect in thread
				new System.Threading.Thread(new System.Threading.ThreadStart(ConnectThread)).Start();
			}
			else{
				FinishSetupSocket(m_Socket);
			}
			
		}

		/// <summary>
		/// Runs on its own thread and quits if m_Socket was replaced after the thread started.
		/// Failures go into m_vError instead of being thrown. FinishSetupSocket runs either way and
		/// reports them through AsyncConnectFailure.
		/// </summary>
		private void bindAndOrConnectThread(Object oldSock) {
				lock(m_lock) {
					if (oldSock != m_Socket) return;
					m_Connecting = true;
				}

				try {
					if (!m_Socket.Connected) {
						if (m_LocalPort == 0 && Ok2FixAddrInUse()) {
							// multiple connections with 0 local port require searching available port numbers 512-1023
							bool bound = false;
							// Starts at a tick-derived port and wraps around, so each of the 512
							// ports is tried once. Example: a tick count of 1524 gives 1524 % 512
							// = 500 and a start of 1012; t = 11 tries 1023, and t = 12 gives 1024,
							// which wraps to 512. A port with a TIME_WAIT connection to the same
							// remote endpoint is skipped.
							int tt = 512 + (int) (Asn1Support.ArrayUtil.GetTickCount() % 512);
							for (int t = 0; !bound && t < 512; ++t) {
								int tport = tt + t;
								if (tport > 1023)
									tport = 512 + (tport - 1024);
								try {
									if (SpecificTCPconnectionExists(tport, m_RemoteAddress, m_RemotePort)) continue;
									m_Socket.Bind(new System.Net.IPEndPoint(m_LocalAddress, tport));
									bound = true;
								}
								catch (System.Net.Sockets.SocketException) {
									m_Control.OnDataRead(0);
								}
							}
							if (!bound) {
								m_vError = new NativeException(ErrorAddressInUse, "All addresses are in use at this moment.");
							}
						}
						else {
							try {
								m_Socket.Bind(new System.Net.IPEndPoint(m_LocalAddress, m_LocalPort));
							}
							catch (Exception ex) {
								// A bind failure is ignored only when
								// ByteConstants.IgnoresBindFailure() holds and no local port was
								// requested; the connect then goes ahead without a bind.
								if (!ByteConstants.IgnoresBindFailure() || m_LocalPort != 0) {
									if (m_LocalPort == 0)
										m_vError = new NativeException(ex, ErrorAddressInUse, String.Format("Could not bind to LocalAddress ({0}). Error: {1}", m_LocalAddress, ex.Message));
									else
										m_vError = new NativeException(ex, ErrorAddressInUse, String.Format("Could not bind to LocalAddress or LocalPort ({0}:{1}). Error: {2}", m_LocalAddress, m_LocalPort, ex.Message));
								}
							}
						}

						// Connect is tried only if binding produced no error.
						if (m_vError == null) {
							try {
								m_Socket.Connect(new System.Net.IPEndPoint(m_RemoteAddress, m_RemotePort));
							}
							catch (Exception ex) {
								m_vError = new NativeException(ex, ErrorConnectionRefused, "Connection failed: " + ex.Message);
							}
						}
					}

					// Allocated before FinishSetupSocket when the control asks for reduced memory
					// allocation; otherwise null.
					m_RecvCopyBuffer = m_Control.ReduceMemoryAllocation ? new byte[m_Recv.Length] : null;

					FinishSetupSocket(m_Socket);
				}
				catch {}
		}

		/// <summary>
		/// Looks for a TIME_WAIT connection from the given local port to the given remote endpoint.
		/// If the connection table cannot be read, it returns false, so the port is still tried.
		/// </summary>
		private static bool SpecificTCPconnectionExists(int port, System.Net.IPAddress address, int confirm_port) {
			try {
				System.Net.NetworkInformation.TcpConnectionInformation[] tcpConnections =
					System.Net.NetworkInformation.IPGlobalProperties.GetIPGlobalProperties().GetActiveTcpConnections();

				foreach (System.Net.NetworkInformation.TcpConnectionInformation c in tcpConnections) {
					if (c.State == System.Net.NetworkInformation.TcpState.TimeWait) {
						if (c.LocalEndPoint.Port == port && c.RemoteEndPoint.Port == confirm_port && c.RemoteEndPoint.Address.Equals(address)) {
							return true;
						}
					}
				}
				return false;
			}
			catch {
				return false;
			}
		}

		/// <summary>
		/// Pushes the stored settings onto a newly connected socket. When an option cannot be set,
		/// the field is read back from the socket so the getters report what the socket really
		/// uses; errors during read-back are ignored.
		/// </summary>
		private void SetSocketOptions() {
			m_Socket.Blocking = m_bBlocked;

			try{
				m_Socket.SetSocketOption(System.Net.Sockets.SocketOptionLevel.Tcp, System.Net.Sockets.SocketOptionName.NoDelay, m_NoDelay ? 1 : 0);
			}
			catch{
				try{
					m_NoDelay = ((int)m_Socket.GetSocketOption(System.Net.Sockets.SocketOptionLevel.Tcp, System.Net.Sockets.SocketOptionName.NoDelay) == 1);
				}
				catch{
				}
			}

			try{
				ApplyKeepAlive(m_KeepAlive);
			}
			catch{
				try{
					m_KeepAlive = ((int)m_Socket.GetSocketOption(System.Net.Sockets.SocketOptionLevel.Socket, System.Net.Sockets.SocketOptionName.KeepAlive) == 1);
				}
				catch{
				}
			}
		
			try{
				// A buffer size of 2048 or less leaves the socket's default in place.
				if (m_RecvBufferSize > 2048){
					m_Socket.SetSocketOption(System.Net.Sockets.SocketOptionLevel.Socket, System.Net.Sockets.SocketOptionName.ReceiveBuffer, m_RecvBufferSize); 
				}
			}
			catch{
				try{
					m_RecvBufferSize = (int)m_Socket.GetSocketOption(System.Net.Sockets.SocketOptionLevel.Socket, System.Net.Sockets.SocketOptionName.ReceiveBuffer);
				}
				catch{
				}
			}		

			try{
				if (m_SendBufferSize > 2048){
					m_Socket.SetSocketOption(System.Net.Sockets.SocketOptionLevel.Socket, System.Net.Sockets.SocketOptionName.SendBuffer, m_SendBufferSize); 
				}
			}
			catch{
				try{
					m_SendBufferSize = (int)m_Socket.GetSocketOption(System.Net.Sockets.SocketOptionLevel.Socket, System.Net.Sockets.SocketOptionName.SendBuffer);
				}
				catch{
				}
			}

			System.Net.Sockets.LingerOption l = null;
			try {
				if (m_Linger_enbld){
					if (m_LingerTime == 0){
						l = new System.Net.Sockets.LingerOption(false, 0);
					}
					else{
						l = new System.Net.Sockets.LingerOption(true, m_LingerTime);
					}
				}
				else {
					l = new System.Net.Sockets.LingerOption(true, 0);
				}
				m_Socket.SetSocketOption(System.Net.Sockets.SocketOptionLevel.Socket, System.Net.Sockets.SocketOptionName.Linger, l);
			}
			catch {
			}
		}

		protected override void Disconnect() {
			// The order matters: stop receiving, let another thread's send finish, stop sending,
			// then close. A socket still connecting and not connected is only closed. The receive
			// args are disposed so that the next socket gets fresh ones from SetReceiveArg.
			m_bReceiveReady = m_bIsReceiving = false;
			if (m_Socket != null){
				if (!m_Connecting || m_Socket.Connected){
					try{
						m_Socket.Shutdown(System.Net.Sockets.SocketShutdown.Receive);
					}
					catch (Exception ex) {
						SignalError(new NativeException(ex));
					}

					// Lets a send on another thread finish before the send side is shut down. The
					// current sending thread breaks out to avoid waiting on itself. The sender takes
					// m_lock to finish, so a caller holding it (the receive completion) lets it go
					// while it waits.
					while (m_bIsSending && (m_nLastStateChange != 0 && m_nLastStateChange != 2)){
						if (m_SendingThread == ThreadWaiter.CurrentThread()){
							break;
						}
						bool held = System.Threading.Monitor.IsEntered(m_lock);
						if (held) System.Threading.Monitor.Exit(m_lock);
						try { m_Control.WaitRemaining(); } finally { if (held) System.Threading.Monitor.Enter(m_lock); }
					}

					try{
						m_Socket.Shutdown(System.Net.Sockets.SocketShutdown.Send);
					}
					catch (Exception ex) {
						SignalError(new NativeException(ex));
					}
				}
				try{
					m_Socket.Close();
				}
				catch (Exception ex) {
					SignalError(new NativeException(ex));
				}            
				m_Socket = null;
			}
			m_zReceiveBufLen = m_RecvCurChunkOffset = m_RecvOffset = 0;
			m_nLastStateChange = 0;
			if (m_socketReceiveEventArgs != null){
				m_socketReceiveEventArgs.Dispose();
				m_socketReceiveEventArgs = null;
			}
		}

		private void asyncLocalResolverCallback(object args) {
			// Returns without effect if the token changed. The lookup is polled in 1-unit waits.
			// The first address of the preferred family (IPv6 when m_ipv6, else IPv4) wins,
			// falling back to the first in the list. An empty list throws inside the try and is
			// stored in LastThreadException, which ends the setter's wait.
			lock(m_lock) {
				if (args != m_LAsyncResolver) return;

				try {
					System.Threading.Tasks.Task<System.Net.IPHostEntry> resTask = System.Net.Dns.GetHostEntryAsync(m_LocalHost);
					while (!resTask.IsCompleted) {
						m_Control.WaitFor(1);
					}
					System.Net.IPHostEntry entry = resTask.Result;
					m_LocalAddress = entry.AddressList[0];

					for (int i = 0; i < entry.AddressList.Length; i++) {
						if (entry.AddressList[i].AddressFamily == (m_ipv6 ? System.Net.Sockets.AddressFamily.InterNetworkV6 : System.Net.Sockets.AddressFamily.InterNetwork)) {
							m_LocalAddress = entry.AddressList[i];
							break;
						}
					}
				}
				catch (Exception e){
					m_Control.LastThreadException = new NativeException(e);
				}

				m_LAsyncResolver = null;
				ThreadWaiter.Pulse(m_lock);
			}
		}

		private void asyncResolverCallback(object args) {
			// Example: with m_ipv6 true and the list [IPv4 a, IPv6 b], m_RemoteAddress becomes b,
			// while m_FPAddresses keeps both for racing. In mode 2 the family then follows the
			// chosen address, as on the literal path.
			lock(m_lock) {
				if (args != m_AsyncResolver) return;
				try {
					System.Net.IPHostEntry entry = System.Net.Dns.GetHostEntry(m_RemoteHost);
					m_FPAddresses = entry.AddressList;
					m_RemoteAddress = entry.AddressList[0];

					for (int i = 0; i < entry.AddressList.Length; i++) {
						if (entry.AddressList[i].AddressFamily == (m_ipv6 ? System.Net.Sockets.AddressFamily.InterNetworkV6 : System.Net.Sockets.AddressFamily.InterNetwork)) {
							m_RemoteAddress = entry.AddressList[i];
							break;
						}
					}

					if (m_ipVersion == 2){
						m_ipv6 = (m_RemoteAddress.AddressFamily == System.Net.Sockets.AddressFamily.InterNetworkV6);
						if (m_LocalAddress != null && m_LocalAddress.AddressFamily != m_RemoteAddress.AddressFamily){
							m_LocalAddress = null;
						}
					}
				}
				catch (Exception e) {
					m_Control.LastThreadException = new NativeException(e);
				}
				ThreadWaiter.Pulse(m_lock);
			}
		}

		private void SetReceiveArg(object myKey) {
			// Keys the event args to a socket. A call with the same socket reuses them; a
			// different socket disposes the old args and creates new ones wired to
			// socketReceiveEventArgsCompleted.
			if (m_socketReceiveEventArgs != null && m_socketReceiveEventArgs.UserToken == myKey) {
				return; // already set for this object
			}

			// null args just for removing the completed event handler;
			if (m_socketReceiveEventArgs != null) {
				m_socketReceiveEventArgs.Completed -= socketReceiveEventArgsCompleted;
				m_socketReceiveEventArgs.Dispose();
				m_socketReceiveEventArgs = null;
			}

			if (myKey != null) {
				m_socketReceiveEventArgs = new System.Net.Sockets.SocketAsyncEventArgs();
				m_socketReceiveEventArgs.SocketFlags = System.Net.Sockets.SocketFlags.None;
				m_socketReceiveEventArgs.Completed += socketReceiveEventArgsCompleted;
				m_socketReceiveEventArgs.UserToken = myKey;
			}
		}

		// This method is called when a receive completes
		private void socketReceiveEventArgsCompleted(object sender, System.Net.Sockets.SocketAsyncEventArgs e) {
			// Runs on the completing thread or on the thread started by StartReceive. It applies
			// the control's culture settings to the thread, drops completions for a socket that
			// has since been replaced, and records socket errors only when bPackReceiveInput() is
			// true. It then passes the byte count, which may be 0, to Received_TCP.
			lock (m_lock) {
				try {
					if (!StringUtil.IsEmpty(m_Control.GetThreadUiCulture())){
						System.Threading.Thread.CurrentThread.CurrentUICulture = new System.Globalization.CultureInfo(m_Control.GetThreadUiCulture());
					}
					if (!StringUtil.IsEmpty(m_Control.GetThreadCulture())){
						System.Threading.Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo(m_Control.GetThreadCulture());
					}
				}
				catch {
				}

				if (e.UserToken != m_Socket) return;
				int recvLen = e.BytesTransferred;

				System.Net.Sockets.SocketException socketError = null;

				if (e.SocketError != System.Net.Sockets.SocketError.Success && bPackReceiveInput()){
					socketError = new System.Net.Sockets.SocketException((int)e.SocketError);
					var se = (int)e.SocketError;
					if (se == 995 || se >= 10052 && se <= 10054) { // operation aborted, network reset, connection aborted or reset
						if (!m_bIsSending)
							socketError = null;
					}
					if (socketError != null)
						m_vError = new NativeException(socketError);
				}

				Received_TCP(recvLen);
			}
		}

		// Waits until the socket becomes writable again after a send would have blocked.
		private void WaitForWritable(Object args) {
			// Runs on a pool or dedicated thread after a send hit WouldBlock, and loops until
			// m_bCanWrite is set, quitting quietly if the socket was replaced. In non-blocking
			// mode it polls for 100 microseconds and waits 10 on m_lock after a failed poll.
			// Otherwise it polls for 1000, waits 10 on every pass, and waits 1 more once the
			// sender has stopped waiting. Errors are swallowed and the loop repeats.
			SocketState state = (SocketState)args;
			Object socket = state.SocketHandle;
			lock (m_lock) {
				while (!m_bCanWrite) {
					if (m_Socket == null || socket != m_Socket) {
						return;
					}
					try {
						if (m_NonBlockingSend) {
							m_bCanWrite = m_Socket.Poll(100, System.Net.Sockets.SelectMode.SelectWrite);
							if (!m_bCanWrite)
								ThreadWaiter.Wait(m_lock, 10);
						}
						else {
							m_bCanWrite = m_Socket.Poll(1000, System.Net.Sockets.SelectMode.SelectWrite);
							ThreadWaiter.Wait(m_lock, 10);
							if (!state.IsBlocking)
								m_Control.WaitFor(1);
						}
					}
					catch (Exception) {}
				}

				if (socket != m_Socket) 
					return;
				// Marks the socket writable, calls OnWritable when the sender is not waiting for
				// the result, and pulses m_lock to wake a sender waiting in SendData.
				m_bCanWrite = true;

				if (!state.IsBlocking)
					OnWritable();

				ThreadWaiter.Pulse(m_lock);
			}
		}

        /// <summary>
        /// Called with the socket the connect was made for, either from the connect thread or
        /// directly from ConnectCore. On success it applies the options, marks the state connected
        /// and writable, begins the transfer and starts receiving. On failure it resets the
        /// connection and reports the stored m_vError, then clears it.
        /// </summary>
        private void FinishSetupSocket(object args) {
			try {
				lock (m_lock) {
					m_Connecting = false;

					if (m_Socket != null && m_Socket.Connected) {
						SetSocketOptions();
						
						m_nLastStateChange = 1; // connected
						m_bCanWrite = m_bReceiveReady = true;
						
						try {
							TransferBegins();
						}
						catch (NativeException ex) {
							// Only a record-file error whose target file does not exist is turned
							// into a connect failure; other errors are rethrown.
							if (ex.GetCode() == ErrorRecordFile && m_Control.GetRecordToFile().Length > 0 && !System.IO.File.Exists(m_Control.GetRecordToFile())) {
								try {
									ResetConnection();
								} catch {}
								AsyncConnectFailure(ex);
								return;
							}
							else {
								throw ex; // will be caught in catch(...)
							}
						}	
							
						// If the socket was replaced while the transfer began, no receive is
						// started for this one.
						if (args != m_Socket) {
							return;
						}

						ContinueReceive();
					}
					else {
						ResetConnection();
						AsyncConnectFailure(m_vError);
						m_vError = null;
					}

					// Wakes threads waiting on m_lock.
					ThreadWaiter.Pulse(m_lock);
				}
			}
			catch {
			}
		}

		private void RemoteResolverThread() {
			// A background thread, so a pending lookup does not keep the process alive; it passes
			// whatever token is current when it runs.
			System.Threading.Thread.CurrentThread.IsBackground = true;
			asyncResolverCallback(m_AsyncResolver);
		}

		private void LocalResolverThread() {
			System.Threading.Thread.CurrentThread.IsBackground = true;
			asyncLocalResolverCallback(m_LAsyncResolver);
		}

		private void ConnectThread() {
			// Background thread for the bind and connect, given the socket current when it starts.
			System.Threading.Thread.CurrentThread.IsBackground = true;
			bindAndOrConnectThread(m_Socket);
		}

		/// <summary>
		/// Carries the socket a writability waiter belongs to and whether the sender is still
		/// waiting; SendData clears IsBlocking when its wait is interrupted.
		/// </summary>
		private class SocketState {
			public object SocketHandle;
			public bool IsBlocking;
			public SocketState(object socketHandle, bool isBlocking) {
				this.SocketHandle = socketHandle;
				this.IsBlocking = isBlocking;
			}
		}

		/// <summary>
		/// Races connects to several addresses, starting them at staggered times and keeping the
		/// first that succeeds. ConnectRace loops on shared state under the control's lock, while
		/// attempt threads report through OnAttemptCompleted. The last winner is remembered across
		/// races on the same object.
		/// </summary>
		private class HappyEyeballsConnector {
			public System.Net.Sockets.Socket ConnectRace(TcpClientControl config, int deltaMs, string remoteHost, int remotePort, System.Net.IPAddress[] addresses, bool usesWinsock) {
				long startTimeMs = Asn1Support.ArrayUtil.GetTickCount();
				// The total budget is RetryCount times TimeoutInMilliseconds past the start.
				// Example: a delay of 250 and a budget of 1000 with five addresses schedules
				// starts at 0, 250, 500 and 750; the fifth, due at 1000, is not scheduled.
				long totalTimeoutToMs = startTimeMs + config.RetryCount * config.TimeoutInMilliseconds;

				timingData = startTimeMs;
				m_cfg = config;

				Log("Connect to the remote host: " + remoteHost);
				// Sorted before lastRemoteHost and winnerAddress are reset below, so it still sees
				// the previous race's host and winner.
				System.Net.IPAddress[] sortedStartAddresses = removeRepeatedAndSortAddresses(remoteHost, addresses);

                for (int kAux = 0; kAux < sortedStartAddresses.Length; kAux++) {
					Log("Available Address[" + kAux.ToString() + "]: " + sortedStartAddresses[kAux].ToString());
				}
                
				lock_ = config.GetLock();
				mainSock = null;
				endExceptionCall = null;
				finishedCalls = 0;
				lastRemoteHost = remoteHost;
				winnerAddress = null;
				attempts = new System.Collections.Generic.List<ConnectAttempt>();

				for (int i = 0; i < sortedStartAddresses.Length; i++) {
					long sincePreviousCallMs = startTimeMs + deltaMs*i;
					if (sincePreviousCallMs >= totalTimeoutToMs) 
						break;
					attempts.Add(new ConnectAttempt(this, i, sincePreviousCallMs, totalTimeoutToMs, usesWinsock, sortedStartAddresses[i], remotePort));
				}
                
				int attemptsStarted = 0;
				// Starts at most one due attempt per pass, then waits up to 20 on lock_ for a
				// report. With no attempts scheduled, the counts already match, and the first pass
				// throws.
				while (true) {
					if (attemptsStarted < attempts.Count && Asn1Support.ArrayUtil.GetTickCount() >= attempts[attemptsStarted].GetStartTime()) { // start on time
						attempts[attemptsStarted].StartAttempt();
						attemptsStarted++;
					}

					lock (lock_) {
						ThreadWaiter.Wait(lock_, 20);
						// The first success wins; the remaining attempts are aborted, which closes
						// their sockets.
						if (mainSock != null) { // connection established - cleanup resources
							for (int i = 0; i < attempts.Count; i++)
								attempts[i].Abort();
                            var skt = mainSock;
							return skt;
						}
						else if (finishedCalls == attempts.Count) { // all connections terminated with errors
							throw new NativeException(endExceptionCall);
						}
					}
				}
			}

			public bool IsWinnerIPv6() {
				return winnerAddress != null && winnerAddress.AddressFamily == System.Net.Sockets.AddressFamily.InterNetworkV6;
			}
           
			/// <summary>
			/// Records one finished attempt. The first socket becomes the winner and later
			/// successes are closed. For failures only the first exception is kept, to be thrown if
			/// nothing succeeds.
			/// </summary>
			public void OnAttemptCompleted(System.Net.Sockets.Socket mainSktCopy, System.Net.IPAddress addr, System.Exception exceptionCopy) {
				lock (lock_) {
					if (mainSktCopy != null) {
						if (mainSock == null) {
							mainSock = mainSktCopy;
							winnerAddress = addr;
						}
						else { // this connection was not the connection selected by happy-eyeballs algorithm - it's being discarded
							try {
								mainSktCopy.Close();
							}
							catch {
							}
						}
					}
					else {
						if (endExceptionCall == null)
							endExceptionCall = exceptionCopy;
					}

					finishedCalls++;
					ThreadWaiter.Pulse(lock_);
				}
			}

            /* log messages */
			public void Log(string msg) {
				// Prefixes the ticks elapsed since the race began, padded to four digits, and logs
				// at level 3 when a control is set.
				msg = String.Format("[{0:D4}] {1}", Asn1Support.ArrayUtil.GetTickCount() - timingData, msg);
				if (m_cfg != null)
					m_cfg.FireLog(3, msg, "Happy-Eyeballs");
			}

			private TcpClientControl m_cfg = null;
			private System.Net.Sockets.Socket mainSock = null;
			private System.Exception endExceptionCall = null;
			private int finishedCalls = 0;
			private long timingData = 0;
			private System.Net.IPAddress winnerAddress = null;

			// keeps IPv4/IPv6 addresses, puts the previously successful address first and interleaves the two families
			private System.Net.IPAddress[] removeRepeatedAndSortAddresses(string host, System.Net.IPAddress[] addresses) {
				// Addresses of other families are dropped; repeated addresses are not removed. The
				// list named ipv6list collects addresses of the first address's family, and
				// ipv4list the rest. The two are then interleaved. Example: [v4 a, v4 c, v6 b]
				// gives ipv6list [a, c], ipv4list [b] and the result [a, b, c].
				System.Collections.Generic.List<System.Net.IPAddress> unique = new System.Collections.Generic.List<System.Net.IPAddress>();

				for (int i = 0; i < addresses.Length; i++) {
					if (addresses[i].AddressFamily == System.Net.Sockets.AddressFamily.InterNetwork
						|| addresses[i].AddressFamily == System.Net.Sockets.AddressFamily.InterNetworkV6) {
						unique.Add(addresses[i]);
					}
				}

				if (unique.Count < 2)
					return unique.ToArray();

				System.Collections.Generic.List<System.Net.IPAddress> ipv6list = new System.Collections.Generic.List<System.Net.IPAddress>();
				System.Collections.Generic.List<System.Net.IPAddress> ipv4list = new System.Collections.Generic.List<System.Net.IPAddress>();
				
				// Moves the previous winner to the front only when the same host is raced again.
				if (StringUtil.EqualsIgnoreCase(host, lastRemoteHost) && winnerAddress != null) { // prefer successful ip 
					for (int i = 0; i < unique.Count; i++) {
						if (unique[i].Equals(winnerAddress)) {
							unique.RemoveAt(i);
							unique.Insert(0, winnerAddress);
							break;
						}
					}
				}

				var sep = unique[0].AddressFamily == System.Net.Sockets.AddressFamily.InterNetworkV6;
				for (int i = 0; i < unique.Count; i++) {
					System.Net.IPAddress adr = unique[i];
					if ((adr.AddressFamily == System.Net.Sockets.AddressFamily.InterNetworkV6) == sep) {
						ipv6list.Add(adr);
					}
					else {
						ipv4list.Add(adr);
					}
				}

				System.Collections.Generic.List<System.Net.IPAddress> uniqIsSorted = new System.Collections.Generic.List<System.Net.IPAddress>();
				int maxLength = System.Math.Max(ipv6list.Count, ipv4list.Count);

                for (int i = 0; i < maxLength; i++) {
					if (i < ipv6list.Count) {
						uniqIsSorted.Add(ipv6list[i]);
					}
					if (i < ipv4list.Count) {
						uniqIsSorted.Add(ipv4list[i]);
					}
				}

				return uniqIsSorted.ToArray();
			}

			private object lock_ = new object();
			private System.Collections.Generic.List<ConnectAttempt> attempts = new System.Collections.Generic.List<ConnectAttempt>();
			private string lastRemoteHost = "";

			/// <summary>
			/// One scheduled connect. Abort and connectTo share abort_sck_lock, so an abort either
			/// stops the attempt before its socket exists or closes the socket in flight. A socket
			/// already handed to the connector is no longer held here and is not closed.
			/// </summary>
			private class ConnectAttempt {
				public ConnectAttempt(HappyEyeballsConnector hp, int mi, long sincePreviousCallMs, long totalTimeoutToMs, bool usesWinsock, System.Net.IPAddress address, int port) {
					hp_ = hp;
					my_index = mi;
					startCallTimeMs = sincePreviousCallMs;
					usesWinsock_ = usesWinsock;
					address_ = address;
					port_ = port;
					totalTimeoutMs = totalTimeoutToMs;
				}

				public long GetStartTime() {
					return startCallTimeMs;
				}

				public void StartAttempt() {
					new System.Threading.Thread(new System.Threading.ThreadStart(connectTo)).Start();
				}

				public void Abort() {
					lock (abort_sck_lock) {
						if (sck_ != null) {
							try {
								sck_.Close(); // close socket
							}
							catch (Exception) {}
							hp_.Log("Connect[" + my_index.ToString() + "] Aborted");
						}
						
						aborted_externally = true;
					}
				}

				/// <summary>
				/// Waits up to timeout for BeginConnect. EndConnect rethrows a failed connect; on
				/// timeout the socket is closed and error 201 is thrown.
				/// </summary>
				private void connectToWithTimeout(System.Net.Sockets.Socket insck, System.Net.IPAddress addr, int thePort, int timeout) {
					System.IAsyncResult result = insck.BeginConnect(new System.Net.IPEndPoint(addr, thePort), null, null);
					bool bsuccess = result.AsyncWaitHandle.WaitOne(timeout);
					if (bsuccess) {
						insck.EndConnect(result);
					}
					else {
						insck.Close();
						throw new NativeException(201, "Timeout.");
					}					
				}
				
				private void connectTo() {
					long time = Asn1Support.ArrayUtil.GetTickCount();
					try {
						lock (abort_sck_lock) {
							if (aborted_externally)
								return;
							sck_ = new System.Net.Sockets.Socket(address_.AddressFamily, System.Net.Sockets.SocketType.Stream, System.Net.Sockets.ProtocolType.Tcp);
						}
						hp_.Log("Connect[" + my_index.ToString() + "] Connecting " + address_.ToString());
						if (usesWinsock_) {
							sck_.SetSocketOption(System.Net.Sockets.SocketOptionLevel.Socket, System.Net.Sockets.SocketOptionName.ReuseAddress, 1);
						}

						// The timeout is whatever remains of the shared budget at this moment.
						connectToWithTimeout(sck_, address_, port_, (int) (totalTimeoutMs - Asn1Support.ArrayUtil.GetTickCount()));
						System.Net.Sockets.Socket final_sck;
						// Taking the socket out under the lock keeps a later Abort from closing
						// the winner.
						lock (abort_sck_lock) {
							final_sck = sck_;
							sck_ = null;
						}
						
						hp_.Log("Connect[" + my_index.ToString() + "] OK. (Addr: " + address_.ToString() + ", Time used: " + (Asn1Support.ArrayUtil.GetTickCount() - time).ToString() + " ms)");
						hp_.OnAttemptCompleted(final_sck, address_, null);

						return;
					}
					catch (Exception ex) {
						// An attempt that fails after being aborted does not report, because Abort
						// is called only once the race has a winner.
						lock (abort_sck_lock) {
							if (aborted_externally)
								return;
						}
						hp_.Log("Connect[" + my_index.ToString() + "] Failed to connect: " + NativeException.GetErrorMessage(ex) + ". (Time used: " + (Asn1Support.ArrayUtil.GetTickCount() - time).ToString() + " ms)");
						hp_.OnAttemptCompleted(null, null, ex);
					}
					finally {
						hp_.Log("Connect[" + my_index.ToString() + "] Thread Exit");
					}

				}

				private HappyEyeballsConnector hp_;
				private int my_index;
				private long startCallTimeMs;
				private long totalTimeoutMs;
				private bool usesWinsock_;
				private System.Net.IPAddress address_;
				private int port_;

 				private object abort_sck_lock = new object();
				private System.Net.Sockets.Socket sck_ = null;
				private bool aborted_externally = false;
			}
		}

		/// <summary>
		/// Runs the completion handler on a new background thread for a receive that completed
		/// synchronously.
		/// </summary>
		private sealed class ReceiveCallbackState {
			public TcpSocketClient Client;
			public System.Net.Sockets.SocketAsyncEventArgs ReceiveEventArgs;

			internal void RunReceive() {
				System.Threading.Thread.CurrentThread.IsBackground = true;
				Client.socketReceiveEventArgsCompleted(Client, ReceiveEventArgs);
			}
		}

		/// <summary>
		/// Thread-pool entry used by the non-blocking send path after WouldBlock.
		/// </summary>
		private sealed class SendWorkItem {
			public SocketState State;
			public TcpSocketClient Client;

			internal void SendWorker(object args) {
				Client.WaitForWritable(State);
			}
		}

		/// <summary>
		/// Dedicated background thread used after a send throws a WouldBlock socket exception.
		/// </summary>
		private sealed class SendThreadItem {
			public SocketState State;
			public TcpSocketClient Client;

			internal void SendThread() {
				System.Threading.Thread.CurrentThread.IsBackground = true;
				Client.WaitForWritable(State);
			}
		}
	}
}

#pragma warning restore CS8602
#pragma warning restore CS8600
#pragma warning restore CS8767
#pragma warning restore CS8765
