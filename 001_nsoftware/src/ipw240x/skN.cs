/*
 * Manages one TCP connection on top of the skQ base. It stores remote and local host, port and
 * socket option settings, resolves host names on worker threads, and connects on a background
 * thread. iE checks addresses, optionally tries a Happy Eyeballs style connection when ipVersion
 * is 3, creates the socket and starts ConnectWorker, which binds, connects and hands off to
 * OnConnected to apply the stored options. Data arrives through iU and the OnReceive callback; bY
 * sends in a loop and, when the socket cannot take more, starts a SendWaitWorker thread that polls
 * for writability. Most members read and write shared state under the aff lock.
 */
using System;
using System.Net;
using System.Globalization;
using System.IO;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace ipw240x
{
	/* Internal class for TCP functionality. */
	internal sealed class skN : skQ
	{
		/// <summary>
		/// Identity object for the current remote lookup. A resolver thread whose token no longer
		/// matches returns without touching remoteAddress, and y clears it in finally so a late
		/// lookup is ignored.
		/// </summary>
		private object remoteResolveToken = null;
		private IPAddress remoteAddress = null;
		
		private object localResolveToken = null;
		private IPAddress localAddress = null;
		/// <summary>
		/// Non-null only while ipVersion is 3, as set by T(int).
		/// </summary>
		private HappyEyeballsState happyEyeballs = null;
		
		private string remoteHost = "";
		private int remotePort = 0;

		private bool useIPv6 = false;
		private int ipVersion = 0;
		private string localHost = "";
		private int localPort = 0;
		/// <summary>
		/// The default receive buffer is 65536 bytes when Nj.u() is below 6, otherwise 1048576; the
		/// send default below uses the same test with 262144.
		/// </summary>
		private int recvBufferSize = Nj.u() < 6 ? 65536 : 1048576;
		private int sendBufferSize = Nj.u() < 6 ? 65536 : 262144;

		private bool linger = true;
		private int lingerTime = 0;
		private bool debugMode = false;
		private bool keepAlive = false;
		private int keepAliveTime = 0;
		private int keepAliveInterval = 0;

		/// <summary>
		/// True from the start of ConnectWorker until OnConnected runs; while it is set and the
		/// socket is not yet connected, iJ closes without calling Shutdown.
		/// </summary>
		private bool connecting = false;
		/// <summary>
		/// Microsecond timeout for each Poll in bY's blocking wait, so 1000 means 1 ms per check.
		/// </summary>
		public int d = 1000;
		/// <summary>
		/// When positive, this is the pause passed to cve.bA between polls in bY; the default -1
		/// makes bY call cve.CF() instead.
		/// </summary>
		public int cwr = -1;

		/// <summary>
		/// Created once so every BeginReceive in iU reuses the same delegate to OnReceive.
		/// </summary>
		private AsyncCallback receiveCallback = null;

		internal skN(NF owner, Socket socket, object state)
			:base(owner, socket, state)
		{
			receiveCallback = new AsyncCallback(OnReceive);
		}

		public override void bl(bool value)
		{
			base.bl(value);
		}
		
		/// <summary>
		/// Returns the connected peer's address text when a socket with a remote endpoint exists.
		/// Otherwise it returns the configured host string, which may be a name or "" when unset.
		/// </summary>
		public string c()
		{
			lock(aff)
			{
				if(cvf != null && cvf.RemoteEndPoint != null)
				{
					try {
						return ((IPEndPoint)(cvf.RemoteEndPoint)).Address.ToString();
					}
					catch(Exception ex) {
						throw new sMu(ex);
					}
				}
				return remoteHost;
			}
		}
		/// <summary>
		/// A literal IP is parsed directly. A name is resolved on a background thread while this
		/// method loops calling cve.CF() until remoteAddress is filled. Throws 101 if a socket
		/// exists.
		/// </summary>
		public void y(string host)
		{
			lock(aff)
			{
				if(cvf != null) {
					throw new sMu(	
						101, 
						"Cannot change the RemoteHost at this time. A connection is in progress."
					);
				}

				remoteHost = host == null ? "" : host;
				remoteAddress = null;

				// An empty host leaves remoteAddress null, so iE later fails with 102.
				if(remoteHost.Length == 0) return;

				if(IPAddress.TryParse(remoteHost, out remoteAddress)) {
					// With ipVersion 2 the host's address family decides useIPv6, and a local
					// address of the other family is dropped so iE picks a matching wildcard.
					// Example: an IPv6 literal sets useIPv6 true, and a stored IPv4 localAddress
					// becomes null.
					if(ipVersion == 2) {
						this.useIPv6 = remoteAddress.AddressFamily == AddressFamily.InterNetworkV6;
						if(localAddress != null && localAddress.AddressFamily != remoteAddress.AddressFamily) localAddress = null;
					}
					return;
				}

				remoteAddress = null;
				// A fresh token per lookup tells ResolveRemoteHost whether its lookup is still
				// current.
				remoteResolveToken = new object();

				try {
					cve.Cl();
					ThreadStart threadStart = delegate() {
						Thread.CurrentThread.IsBackground = true;
						this.ResolveRemoteHost(remoteResolveToken);
					};
					new Thread(threadStart).Start();
					while(remoteAddress == null) {
						cve.CF();
					}
				}
				finally {
					remoteResolveToken = null;
				}
			}
		}

		/// <summary>
		/// With no bound socket and no configured local host, this falls back to Dns.GetHostName(),
		/// which is called outside the lock.
		/// </summary>
		public string P()
		{
			lock(aff)
			{
				if(cvf != null && cvf.LocalEndPoint != null) {
					try {
						return ((IPEndPoint)(cvf.LocalEndPoint)).Address.ToString();
					}
					catch(Exception ex) {
						throw new sMu(ex);
					}
				}
				if(localHost.Length > 0) {
					return localHost;
				}
			}
			return Dns.GetHostName();
		}
		/// <summary>
		/// Works like y for the local side, but the wait loop also ends when cve.v is set, which
		/// ResolveLocalHost does when the lookup throws.
		/// </summary>
		public void a(string host)
		{
			string message;

			lock(aff)
			{
				if(cvf != null) {
					message = "Cannot change the LocalHost at this time. A connection is in progress.";
					throw new sMu(1119, message);
				}

				localHost = host == null ? "" : host;
				localAddress = null;

				if(localHost.Length == 0) return;

				if(IPAddress.TryParse(localHost, out localAddress)) return;

				localResolveToken = new object();

				try {
					cve.Cl();
					ThreadStart threadStart = delegate() {
						Thread.CurrentThread.IsBackground = true;
						this.ResolveLocalHost(localResolveToken);
					};
					new Thread(threadStart).Start();
					while(localAddress == null && cve.v == null) {
						cve.CF();
					}
				}
				finally {
					localResolveToken = null;
				}
			}
		}

		/// <summary>
		/// Reports the actual bound port once a socket has a local endpoint, so a configured 0
		/// shows the port chosen at bind time.
		/// </summary>
		public int N()
		{
			lock(aff)
			{
				if(cvf != null && cvf.LocalEndPoint != null) {
					try {
						return((IPEndPoint)(cvf.LocalEndPoint)).Port;
					}
					catch(Exception ex) {
						throw new sMu(ex);
					}
				}
				return localPort;
			}
		}
		public void P(int port)
		{
			string message;

			lock(aff) {
				if(cvf == null) {
					remotePort = port;
				}
				else
				{
					message = "Cannot change the RemotePort at this time. A connection is in progress.";
					throw new sMu(100, message);
				}
			}
		}
		public void w(int port)
		{
			string message;

			lock(aff) {
				if(cvf != null) {
					message = "Cannot change the LocalPort at this time. A connection is in progress.";
					throw new sMu(106, message);
				}
				localPort = port;
			}
		}
		/// <summary>
		/// Maps the flag onto ipVersion 1 or 0 and leaves happyEyeballs as it was.
		/// </summary>
		public void S(bool value)
		{
			useIPv6 = value; ipVersion = value ? 1 : 0;
		}
		public bool L()
		{
			return useIPv6;
		}

		/// <summary>
		/// Accepts 0 to 3. Versions 1 and 2 start with useIPv6 true, and 2 may later switch it to
		/// follow the remote host's family. Version 3 creates fresh Happy Eyeballs state,
		/// discarding any earlier result.
		/// </summary>
		public void T(int version)
		{
			if(version != 0 && version != 1 && version != 2 && version != 3)
				throw new Exception("Invalid IPVersion value.");
			
			ipVersion = version;
			useIPv6 = version == 1 || version == 2;
			happyEyeballs = ipVersion == 3 ? new HappyEyeballsState() : null;
		}
		
		public int S()
		{
			return ipVersion;
		}

		/// <summary>
		/// Reports the length of the receive array cvk, which O(int) reallocates.
		/// </summary>
		public int u()
		{
			lock(aff)
			{
				return cvk.Length;
			}
		}
		/// <summary>
		/// Allowed only while no connected socket exists. It also reallocates cvk and W to the new
		/// size, discarding their contents.
		/// </summary>
		public void O(int size)
		{
			lock(aff)
			{
				if(cvf != null && cvf.Connected) {
					throw new sMu(0, "Cannot change the RecvBufferSize at this time. A connection is in progress.");
				}
				if(cvf != null) cvf.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReceiveBuffer, size);
				recvBufferSize = size;
				cvk = new byte[size];
				W = new byte[size];
			}
		}

		/// <summary>
		/// Unlike O(int), this only updates the live socket, and only for sizes above 2048. Socket
		/// errors are ignored, and the value is kept for ApplySocketOptions.
		/// </summary>
		public void q(int size)
		{
			lock(aff)
			{
				if(cvf != null && cvf.Connected) {
					try {
						if(size > 2048) {
							cvf.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReceiveBuffer, size);
						}
					}
					catch {
					}
				}
				recvBufferSize = size;
			}
		}

		public int O()
		{
			lock(aff)
			{
				return recvBufferSize;
			}
		}

		/// <summary>
		/// Same rules as q(int), for the send buffer.
		/// </summary>
		public void x(int size)
		{
			lock(aff)
			{
				if(cvf != null && cvf.Connected) {
					try {
						if(size > 2048) {
							cvf.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.SendBuffer, size);
						}
					}
					catch {
					}
				}
				sendBufferSize = size;
			}
		}

		public int a()
		{
			lock(aff)
			{
				return sendBufferSize;
			}
		}

		public void I(bool inline)
		{
			string message;

			lock(aff)
			{
				if(RD()) {
					try {
						cvf.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.OutOfBandInline, inline ? 1 : 0);
					}
					catch(Exception ex) {
						message = "Could not set OutOfBand: " + ex.Message;
						throw new sMu(202, message);
					}
				}
			}
		}

		/// <summary>
		/// Enabled with lingerTime 0 turns lingering off, and enabled with a time lingers that many
		/// seconds on close. Disabled uses linger on with 0 seconds, which makes Close reset the
		/// connection instead of closing gracefully. Only a connected socket is changed; the flag
		/// is always stored.
		/// </summary>
		public void j(bool enabled)
		{
			lock(aff)
			{
				if(cvf != null && cvf.Connected) {
					try {
						LingerOption option = null;
						
						if(enabled) {
							if(lingerTime == 0) {
								option = new LingerOption(false, 0);
							}
							else {
								option = new LingerOption(true, lingerTime);
							}
						}
						else {
							option = new LingerOption(true, 0);
						}
						cvf.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.Linger, option);
					}
					catch {
					}
				}
				linger = enabled;
			}
		}

		public bool I()
		{
			lock(aff)
			{
				return linger;
			}
		}

		/// <summary>
		/// Stores the time, then reapplies the current linger flag so a connected socket picks up
		/// the new time.
		/// </summary>
		public void c(int time)
		{
			lingerTime = time;
			j(linger);
		}

		public int f()
		{
			lock(aff)
			{
				return lingerTime;
			}
		}

		/// <summary>
		/// When NN.N() is true and a time or interval is set, three 4-byte values (on, idle time
		/// defaulting to 7200000, interval defaulting to 1000) go through the KeepAliveValues
		/// IOControl. Otherwise only the plain KeepAlive option is set. Example: time 30000 and
		/// interval 0 send 1, 30000, 1000.
		/// </summary>
		public void u(bool enabled)
		{
			lock(aff)
			{
				if(cvf != null && cvf.Connected) {
					try {
						if(NN.N() && enabled && (keepAliveTime > 0 || keepAliveInterval > 0)) {
							byte[] values = new byte[12];

							BitConverter.GetBytes(enabled ? (uint)1 : (uint)0).CopyTo(values, 0);
							BitConverter.GetBytes(keepAliveTime > 0 ? (uint)keepAliveTime : (uint)7200000).CopyTo(values, 4);
							BitConverter.GetBytes(keepAliveInterval > 0 ? (uint)keepAliveInterval : (uint)1000).CopyTo(values, 8);

							cvf.IOControl(IOControlCode.KeepAliveValues, values, null);
						}
						else {
							cvf.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.KeepAlive, enabled ? 1 : 0);
						}
					}
					catch {
					}
				}
				keepAlive = enabled;
			}
		}

		public bool T()
		{
			lock(aff)
			{
				return keepAlive;
			}
		}

		/// <summary>
		/// Setting either timing value also switches keep-alive on: with keepAlive off, r(5000)
		/// calls u(true). Setting both values to 0 keeps the current keepAlive state.
		/// </summary>
		public void r(int time)
		{
			lock(aff)
			{
				keepAliveTime = time;
				u(time > 0 || keepAliveInterval > 0 || keepAlive);
			}
		}

		public int hc()
		{
			lock(aff)
			{
				return keepAliveTime;
			}
		}

		public void ay(int interval)
		{
			lock(aff)
			{
				keepAliveInterval = interval;
				u(keepAliveTime > 0 || interval > 0 || keepAlive);
			}
		}

		public int hP()
		{
			lock(aff)
			{
				return keepAliveInterval;
			}
		}

		/// <summary>
		/// Sets the TCP Debug option on a connected socket, ignoring errors, and always stores the
		/// flag.
		/// </summary>
		public void aa(bool enabled)
		{
			lock(aff)
			{
				if(cvf != null && cvf.Connected) {
					try {
						cvf.SetSocketOption(SocketOptionLevel.Tcp, SocketOptionName.Debug, enabled);
					}
					catch {
					}
				}
				debugMode = enabled;
			}
		}

		public bool hN()
		{
			lock(aff)
			{
				return debugMode;
			}
		}

		/// <summary>
		/// The mode is stored in cvh so ApplySocketOptions can apply it after connecting. The live
		/// socket changes only when RD() is true.
		/// </summary>
		public void ab(bool blocking)
		{
			lock(aff)
			{
				if(RD()) {
					cvf.Blocking = blocking;
				}
				cvh = blocking;
			}
		}

		public bool hL()
		{
			lock(aff)
			{
				if(cvf != null) {
					return cvf.Blocking;
				}
				return cvh;
			}
		}

		public bool hS()
		{
			return RR();
		}

		/// <summary>
		/// Starts the next receive when cvq is set and Rk() returns a positive count. cvq is
		/// cleared first so another call does not start a second receive while one is pending.
		/// </summary>
		public override void iU() 
		{
			if(!cvq) return;

			int count = Rk();
			if(count > 0) {
				cvq = false;
				byte[] buffer = cvk;
				int offset = cvo;
				// When cwh is present and cwh.@is() is true, data is read from cwh straight into
				// cvk, passed to cve.L, cvo is advanced through D, and x() is invoked with no
				// socket read. Otherwise the socket receive fills the whole W array instead of
				// cvk.
				if(cwh != null) {
					if(cwh.@is()) {
						int read = cwh.bR(buffer, offset, count);
						cve.L(1, buffer, offset, read);
						cvo = D(cvo, read);
						cvq = true;
						this.x();
						return;
					}
					else {
						buffer = W; offset = 0; count = W.Length;
					}
				}
				try {
					cvf.BeginReceive(buffer, offset, count, SocketFlags.None, receiveCallback, cvf);
				}
				catch(Exception ex) {
					// The failure is reported through bM. Then either cvu is set (when h and hS()
					// both hold) or w(false, false) is called, and any exception from that is
					// ignored.
					this.bM(new sMu(ex));
					try {
						if(this.h && hS()) {
							cvu = true;
						}
						else w(false, false);
					}
					catch {
					}
				}
			}
		}

		/// <summary>
		/// Sends the bytes as TCP out-of-band data in one Send call. Null or empty data, or RD()
		/// being false, does nothing.
		/// </summary>
		public void ad(byte[] data)
		{
			if(data != null && data.Length > 0 && RD()) {
				try {
					cvf.Send(data, 0, data.Length, SocketFlags.OutOfBand);
				}
				catch(Exception ex) {
					string message = "Error sending TCP urgent data: " + ex.Message;
					throw new sMu(0, message);
				}
			}
		}

		/// <summary>
		/// Loops until count bytes are written, or stops after one Send when blocking is false. cvi
		/// totals the bytes this call sent, and cvr marks a send in progress for iJ and OnReceive.
		/// Both cvr and cvs are cleared in finally.
		/// </summary>
		public override void bY(byte[] buffer, int offset, int count, int mode, bool blocking)
		{
			int sent;
			byte[] sentData;
			bool statsLocked;
			sMu error;
			bool errorLocked;
			SendWaitWorker worker;
			bool waitLocked, pollLocked;

			cvi = 0;
			try {
				cvr = true;
				cvs = sad.f();
				// Captured once so every pass can detect that cvf was replaced or cleared by a
				// close during the send.
				Socket socket = cvf;

				while(count > 0) {
					pollLocked = false;
					try {
						Monitor.Enter(aff, ref pollLocked);
						// Blocking sends poll for writability in steps of d microseconds under the
						// lock, pausing with cve.bA(cwr) or cve.CF() between polls. The wait stops
						// early if an error is stored in cvt or the socket changes.
						while(cvt == null && blocking && cvf != null && socket == cvf) {
							if(cvf.Poll(d, SelectMode.SelectWrite)) {
								break;
							}
							if(cwr > 0) cve.bA(cwr); else cve.CF();
						}
						if(cvt != null) {
							throw cvt;
						}
						Rf();
						if(socket != cvf || cvf == null) {
							throw new sMu(1117, "Action impossible while not connected.");
						}
					}
					finally {
						if(pollLocked) Monitor.Exit(aff);
					}
					try {
						// The Send itself runs outside the lock, so other threads can use aff
						// while it is under way.
						sent = cvf.Send(buffer, offset, count, SocketFlags.None);
						cve.bG(sent);

						// For any mode other than 1, the sent bytes go to c(sent, sentData), and a
						// copy is made only when fewer bytes than the whole array were sent.
						// Example: a 100-byte array with 40 bytes sent passes a 40-byte copy taken
						// from offset.
						if(mode != 1)
						{
							if(sent < buffer.Length) {
								sentData = saE.P(buffer, offset, sent);
							}
							else {
								sentData = buffer;
							}
							
							c(sent, sentData);
						}
						
						cvi += sent;
						offset += sent;
						count -= sent;

						statsLocked = false;
						try {
							Monitor.Enter(aff, ref statsLocked);
							cwe = ipw240x.x.n();
							cwb += sent;
						}
						finally {
							if(statsLocked) Monitor.Exit(aff);
						}
						if(!blocking) {
							break;
						}
					}
					catch(Exception ex) {
						// Any failure other than a socket error with code 10035 closes the
						// connection through iJ, reports it with sj if the socket was still
						// connected, and rethrows.
						if(
							!(ex is SocketException) ||
							sMu.K(ex) != 10035
						) {
							error = new sMu(ex);
							errorLocked = false;

							try {
								Monitor.Enter(aff, ref errorLocked);
								
								cvr = false;
								if(cvf != null && cvf.Connected) {
									iJ();
									this.sj(error);
								}
							}
							finally {
								if(errorLocked) Monitor.Exit(aff);
							}
							throw error;
						}

						// For code 10035 a SendWaitWorker thread polls for writability. A
						// non-blocking caller gets RL() and error 135 at once. A blocking caller
						// loops on cve.CF() until the worker sets cvg, then clears cvg and retries
						// the Send.
						waitLocked = false;
						try {
							Monitor.Enter(aff, ref waitLocked);
							worker = new SendWaitWorker();
							worker.owner = this;
							worker.state = new SendWaitState(cvf, blocking);

							new Thread(
								new ThreadStart(worker.Run)
							).Start();
							
							if(!blocking) {
								RL();

								throw new sMu(135, "Operation would block.");
							}
							while(!cvg) {
								try {
									cve.CF();
								}
								catch(Exception waitEx) {
									// Switching the worker to non-blocking mode makes it call Rn()
									// once the socket is writable, since this caller has stopped
									// waiting.
									worker.state.blocking = false;
									throw waitEx;
								}
							}
							cvg = false;
						}
						finally {
							if(waitLocked) Monitor.Exit(aff);
						}
					}
				}
				// Left true after a complete send, so a later WaitForWritable loop ends at once.
				cvg = true;
			}
			finally {
				cvr = false;
				cvs = null;
			}
		}

		/// <summary>
		/// Resets the buffer positions and cve.v, then checks the addresses. A socket already held
		/// in R is used as is; otherwise one is chosen or created. The connect then runs on a
		/// background thread, or OnConnected is called directly when the socket is already
		/// connected.
		/// </summary>
		protected override void iE()
		{
			cve.v = null;

			cvo = cvn = cvm = 0;
			cvp = 0;

			// A null remoteAddress means no host was set or the lookup failed. The message names
			// the firewall host when cve.Rx() is true.
			if(remoteAddress == null) {
				if(cve.Rx()) throw new sMu(102, "The FirewallHost address is invalid.");
				throw new sMu(102, "The RemoteHost address is invalid.");
			}
			// Without a local address, the wildcard of the chosen family is used. An existing
			// wildcard is swapped to the other family when it no longer matches useIPv6.
			if(localAddress == null) {
                localAddress = this.useIPv6 ? IPAddress.IPv6Any : IPAddress.Any;
			}

            if (localAddress == IPAddress.IPv6Any && !this.useIPv6) {
                localAddress = IPAddress.Any;
            }
            else if (localAddress == IPAddress.Any && this.useIPv6) {
                localAddress = IPAddress.IPv6Any;
            }

            if(this.R != null) {
				cvf = this.R;
				this.R = null;
			}
			else {

				// With ipVersion 3, Update decides from the host strings whether a family is
				// already known. If not, TryConnect tries a connection with sad.D(..., true)
				// addresses. On failure both hosts are looked up again with sad.D(..., false); a
				// lookup error is ignored and the earlier addresses are kept.
				if(this.S() == 3) {
					cve.p(3, "HappyEyeballs: Local Address: " + localHost + ", Remote Address: " + remoteHost, "Info");

					happyEyeballs.Update(localHost, remoteHost);

					if(happyEyeballs.IsResolved()) {
						if (happyEyeballs.GetRemoteAddress() != null) {
							this.remoteAddress = happyEyeballs.GetRemoteAddress();
							this.localAddress = happyEyeballs.GetLocalAddress();
						}
						cve.p(3, "HappyEyeballs: Connect to remote host with " + (happyEyeballs.IsIPv6() ? "IPv6" : "IPv4"), "Info");
					} else
					{
						cvf = happyEyeballs.TryConnect(this.localPort, this.remotePort, base.u());

						if(cvf == null) {
							cve.p(3, "HappyEyeballs: Failed to connected to remote host with IPv6", "Info");

							try
							{
								IPAddress local = saE.bT(localHost) ? IPAddress.Any : sad.D(localHost, false);
								IPAddress remote = sad.D(remoteHost, false);

								this.remoteAddress = remote;
								this.localAddress = local;
							}
							catch(Exception)
							{
							}
						}
						else
						{
							cve.p(3, "HappyEyeballs: Connected to remote host with IPv6 successfully", "Info");
						}
					}
				}

				// A socket that TryConnect already connected is kept. Otherwise a new stream
				// socket of the remote address's family is created.
				if(cvf == null || !this.cvf.Connected) {
					cvf = new Socket(remoteAddress.AddressFamily, SocketType.Stream, ProtocolType.Tcp);
				}

				if(base.u()) {
					cvf.SetSocketOption(
						SocketOptionLevel.Socket, 
						SocketOptionName.ReuseAddress, 
						1
					);
				}
			}

			if(!cvf.Connected) { 
				ThreadStart threadStart = delegate() {
					Thread.CurrentThread.IsBackground = true;
					this.ConnectWorker(cvf);
				};
				new Thread(threadStart).Start();
			}
			else this.OnConnected(cvf);
		}

		/// <summary>
		/// Returns at once if iE has since replaced the socket; otherwise it binds and connects. It
		/// always ends in OnConnected, which reports success or the error stored in cvt. With
		/// ipVersion 3 the outcome is recorded in happyEyeballs: the family used on success, or a
		/// Reset on failure.
		/// </summary>
		private void ConnectWorker(object state)
		{
			bool bound;
			int port;
			Exception error;
			bool failed = true;
			
			lock(aff)
			{
				if(state != cvf) return;

				connecting = true;
			}

			try {

				if(!cvf.Connected) {
					// With localPort 0 and base.f() true, ports up to 999 are tried in turn,
					// starting at 512 plus ipw240x.x.n() % 300. Example: a remainder of 100 starts
					// at 612; if 612 is taken, 613 is tried, and so on. Error 5001 is stored if
					// none binds.
					if(localPort == 0 && base.f()) {
						bound = false;
						port = 512 + (int)(ipw240x.x.n() % 300);
						while(!bound && port < 1000) {
							try {
								cvf.Bind(new IPEndPoint(localAddress, port));
								bound = true;
							}
							catch(SocketException) {
								cve.bG(0);
							}
							port++;
						}
						if(!bound) {
							cvt = new sMu(5001, "All addresses are in use at this moment.");
						}
					}
					else
					{
						try {
							cvf.Bind(new IPEndPoint(localAddress, localPort));
						}
						catch(Exception bindEx) {
							error = bindEx;
							// When NN.H() is true and localPort is 0, a bind failure is not stored
							// and Connect is attempted anyway.
							if(NN.H() && localPort == 0) {
							}
							else {
								if(localPort == 0)
								{
									cvt = new sMu(
										error, 5001, 
										string.Format("Could not bind to LocalAddress ({0}). Error: {1}", localAddress, error.Message)
									);
								}
								else {
									cvt = new sMu(
										error, 5001, 
										string.Format("Could not bind to LocalAddress or LocalPort ({0}:{1}). Error: {2}", localAddress, localPort, error.Message)
									);
								}
							}
						}
					}
					if(cvt == null) {
						try {
							cvf.Connect(new IPEndPoint(remoteAddress, remotePort));
						}
						catch(Exception connectEx) {
							error = connectEx;
							cvt = new sMu(
								error, 700, 
								"Connection failed: " + error.Message
							);
						}
					}
				}
				// cvl is allocated with cvk's length only when cve.pH is set.
				cvl = cve.pH ? new byte[cvk.Length] : null;
				failed = cvt != null;
				this.OnConnected(cvf);
			}
			catch { }

			if(S() == 3) {
				if(!failed) {
					happyEyeballs.SetResolved(true);
					happyEyeballs.SetIPv6(remoteAddress.AddressFamily == AddressFamily.InterNetworkV6);
					cve.p(3, "HappyEyeballs: Connected to remote host with " + (happyEyeballs.IsIPv6() ? "IPv6" : "IPv4") + " successfully", "Info");
				}
				else {
					cve.p(3, "Failed to connect to the remote host", "Info");
					happyEyeballs.Reset();
				}
			}
		}

		/// <summary>
		/// Pushes the stored settings onto the newly connected socket, trying each option on its
		/// own. If setting one fails, the field is read back from the socket so the getters report
		/// what the socket actually uses. Buffer sizes of 2048 or less leave the system value.
		/// </summary>
		private void ApplySocketOptions()
		{
			cvf.Blocking = cvh;

			try {
				cvf.SetSocketOption(SocketOptionLevel.Tcp, SocketOptionName.Debug, debugMode ? 1 : 0);
			}
			catch {
				try {
					debugMode = (int)cvf.GetSocketOption(SocketOptionLevel.Tcp, SocketOptionName.Debug) == 1;
				}
				catch {}
			}

			try {
				u(keepAlive);
			}
			catch {
				try {
					keepAlive = (int)cvf.GetSocketOption(SocketOptionLevel.Socket, SocketOptionName.KeepAlive) == 1;
				}
				catch {}
			}

			try {
				if(recvBufferSize > 2048) {
					cvf.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReceiveBuffer, recvBufferSize);
				}
			}
			catch {
				try {
					recvBufferSize = (int)cvf.GetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReceiveBuffer);
				}
				catch {}
			}

			try {
				if(sendBufferSize > 2048) {
					cvf.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.SendBuffer, sendBufferSize);
				}
			}
			catch {
				try {
					sendBufferSize = (int)cvf.GetSocketOption(SocketOptionLevel.Socket, SocketOptionName.SendBuffer);
				}
				catch {}
			}

			LingerOption option = null;
			try {
				if(linger) {
					if(lingerTime == 0) {
						option = new LingerOption(false, 0);
					}
					else {
						option = new LingerOption(true, lingerTime);
					}
				}
				else {
					option = new LingerOption(true, 0);
				}
				cvf.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.Linger, option);
			}
			catch {
			}
		}

		/// <summary>
		/// Shuts down receive first, then waits while a send is marked in cvr and cvp is neither 0
		/// nor 2, then shuts down send and closes. Shutdown is skipped while a connect is still in
		/// progress on an unconnected socket. Each failure goes to bM without stopping the rest,
		/// and positions reset even without a socket.
		/// </summary>
		protected override void iJ()
		{
			cvq = cvj = false;
			Exception error;

			if(cvf != null) {
				if(!connecting || cvf.Connected) {
					try {
						cvf.Shutdown(SocketShutdown.Receive);
					}
					catch(Exception receiveEx) {
						error = receiveEx;
						this.bM(new sMu(error));
					}
					while(cvr && cvp != 0 && cvp != 2) {
						// Breaks at once when sad.f() returns the value bY saved in cvs, so the
						// caller holding the send does not wait on itself.
						if(cvs == sad.f()) {
							break;
						}
						cve.CF();
					}
					try {
						cvf.Shutdown(SocketShutdown.Send);
					}
					catch(Exception sendEx) {
						error = sendEx;
						this.bM(new sMu(error));
					}
				}
				try {
					cvf.Close();
				}
				catch(Exception closeEx) {
					error = closeEx;
					this.bM(new sMu(error));
				}

				cvf = null;
			}
			cvo = cvn = cvm = 0;
			cvp = 0;
		}

		/// <summary>
		/// Under aff, keeps the first looked-up address of the family chosen by useIPv6, falling
		/// back to the first address in the list. A lookup error is stored in cve.v, which ends the
		/// wait loop in a(string). A stale token returns with no changes.
		/// </summary>
		private void ResolveLocalHost(object token)
		{
			IPHostEntry entry;
			
			int index;
			bool locked = false;

			try {
				Monitor.Enter(aff, ref locked);

				if(token != localResolveToken) {  
					return;
				}

				try {
					entry = Dns.GetHostEntry(localHost);
					localAddress = entry.AddressList[0];
					
					for (index = 0; index < entry.AddressList.Length; index++) {
						if (entry.AddressList[index].AddressFamily == (useIPv6 ? AddressFamily.InterNetworkV6 : AddressFamily.InterNetwork)) {
							localAddress = entry.AddressList[index];
							break;
						}
					}
				}
				catch(Exception ex) {
					cve.v = new sMu(ex);
				}
				localResolveToken = null;
				sad.B(aff);
			}
			finally {
				if(locked) Monitor.Exit(aff);
			}
		}

		/// <summary>
		/// Follows the same rules as ResolveLocalHost. Example: with useIPv6 false and a list of
		/// one IPv6 then one IPv4 address, the IPv4 address is kept; with only IPv6 entries, the
		/// first is kept. With ipVersion 2 the result then sets useIPv6, as y does for literals.
		/// </summary>
		private void ResolveRemoteHost(object token)
		{
			IPHostEntry entry;
			
			int index;
			bool locked = false;

			try {
				Monitor.Enter(aff, ref locked);

				if(token != remoteResolveToken) {
					return;
				}

				try {
					entry = Dns.GetHostEntry(remoteHost);
					remoteAddress = entry.AddressList[0];
					
					for (index = 0; index < entry.AddressList.Length; index++) {
						if (entry.AddressList[index].AddressFamily == (useIPv6 ? AddressFamily.InterNetworkV6 : AddressFamily.InterNetwork)) {
							remoteAddress = entry.AddressList[index];
							break;
						}
					}

					if(ipVersion == 2) {
						this.useIPv6 = remoteAddress.AddressFamily == AddressFamily.InterNetworkV6;
						if(localAddress != null && localAddress.AddressFamily != remoteAddress.AddressFamily) localAddress = null;
					}
				}
				catch(Exception ex) {
					cve.v = new sMu(ex);
				}
				sad.B(aff);
			}
			finally {
				if(locked) Monitor.Exit(aff);
			}
		}

		/// <summary>
		/// Applies the cultures named by ((Ny)cve).u() and .a() to this thread, ignoring errors,
		/// and ignores completions for a socket other than cvf. Errors go to cvt unless base.T() is
		/// true, no send is in progress and the code is 995, 10052, 10053 or 10054; such a receive
		/// counts as 0 bytes for sR.
		/// </summary>
		private void OnReceive(IAsyncResult result)
		{
			int received;

			lock(aff) {

				try {
					if(!saE.bT(((Ny)cve).u())) {
						Thread.CurrentThread.CurrentUICulture = new CultureInfo(((Ny)cve).u());
					}
					if(!saE.bT(((Ny)cve).a())) {
						Thread.CurrentThread.CurrentCulture = new CultureInfo(((Ny)cve).a());
					}
				}
				catch {
				}

				if(result.AsyncState != cvf) {
					return;
				}
				received = 0;

				try {
					received = cvf.EndReceive(result);
				}
				catch(Exception ex) {
					if(base.T()) {
						if(
							ex is SocketException &&
							(
								sMu.K(ex) == 995 ||
								sMu.K(ex) == 10052 ||
								sMu.K(ex) == 10053 ||
								sMu.K(ex) == 10054
							) &&
							!cvr
						) {
							ex = null;
						}
					}
					if(ex != null) {
						cvt = new sMu(ex);
					}
				}
				this.sR(received);
			}
		}

		/// <summary>
		/// Runs on a SendWaitWorker thread and polls for writability 1 ms at a time, calling
		/// sad.K(aff, 10) between polls, plus cve.bA(1) for a non-blocking sender. It returns
		/// quietly once cvf is gone or replaced. Otherwise it sets cvg, calls Rn() for a
		/// non-blocking sender, then calls sad.B(aff).
		/// </summary>
		private void WaitForWritable(object stateObject)
		{
			SendWaitState state = (SendWaitState)stateObject;
			object socket = state.socket;
			bool blocking = state.blocking;
			bool locked = false;

			try {
				Monitor.Enter(aff, ref locked);
				while(!cvg) {

					if(cvf == null || socket != cvf) {
						return;
					}

					try {
						cvg = cvf.Poll(1000, SelectMode.SelectWrite);
						sad.K(aff, 10);
						if(!state.blocking) {
							cve.bA(1);
						}
					}
					catch(Exception) {
					}
				}

				if(socket != cvf) {
					return;
				}

				cvg = true;
				if(!state.blocking) {
					Rn();
				}
				sad.B(aff);
			}
			finally {
				if(locked) Monitor.Exit(aff);
			}
		}

		/// <summary>
		/// On a connected socket it applies the stored options, sets cvp to 1, sets cvg and cvq,
		/// and calls RE, then x() unless the socket was replaced meanwhile. On an unconnected
		/// socket it calls RY, reports cvt through sP, and clears cvt. Any exception escaping this
		/// path is swallowed.
		/// </summary>
		private void OnConnected(object socket)
		{
			bool locked;

			try {
				locked = false;
				try {
					Monitor.Enter(aff, ref locked);
					connecting = false;
					if(cvf != null && cvf.Connected) {
						this.ApplySocketOptions();
						cvp = 1;
						cvg = cvq = true;
						try {
							this.RE();
						}
						catch(sMu ex) {
							// An sMu with code 303, while cve.q() names a file that does not
							// exist, is reported through sP after RY instead of being rethrown.
							if(ex.O() == 303 && cve.q().Length > 0 && !File.Exists(cve.q())) {
								try {
									RY();
								} catch {}
								this.sP(ex); 
								return;
							}
							throw ex;
						}
						if(socket != cvf) {
							return;
						}
						this.x();
					}
					else {
						RY();
						this.sP(cvt);
						cvt = null;
					}
					sad.B(aff);
				}
				finally {
					if(locked) Monitor.Exit(aff);
				}
			}
			catch {
			}
		}

		/// <summary>
		/// Socket and mode handed to WaitForWritable. bY may set blocking to false while the worker
		/// runs.
		/// </summary>
		private sealed class SendWaitState
		{
			public object socket = null;
			public bool blocking = false;

			public SendWaitState(object socket, bool blocking)
			{
				this.socket = socket; this.blocking = blocking;
			}
		}

		/// <summary>
		/// Remembers, for a local and remote host pair, whether the family is decided and whether
		/// it is IPv6, plus the addresses of the last successful TryConnect.
		/// </summary>
		private sealed class HappyEyeballsState
		{
			public bool IsResolved()
			{
				return this.resolved;
			}
			public void SetResolved(bool value)
			{
				this.resolved = value;
			}
			public bool IsIPv6()
			{
				return this.ipv6;
			}
			public void SetIPv6(bool value)
			{
				this.ipv6 = value;
			}
			
			private string localHost = "";
			private string remoteHost = "";
			private int timeout = 300;
			private bool resolved = false;
			private bool ipv6 = false;
			
			public IPAddress localAddress = null;
			public IPAddress remoteAddress = null;
			
			public IPAddress GetLocalAddress()
			{
				return this.localAddress;
			}
			
			public IPAddress GetRemoteAddress()
			{
				return this.remoteAddress;
			}

			/// <summary>
			/// Does nothing when both host strings are unchanged. Otherwise it clears the cached
			/// addresses and marks the family resolved when the remote is an IP literal, or when
			/// the local host is a non-empty literal; ipv6 follows the remote literal. Example: an
			/// empty local host and a host name give resolved false and ipv6 true, so iE calls
			/// TryConnect.
			/// </summary>
			public void Update(string local, string remote)
			{
				if(!this.localHost.Equals(local) || !this.remoteHost.Equals(remote)) {
					this.localHost = local;
					this.remoteHost = remote;
					this.localAddress = null;
					this.remoteAddress = null;
					
					bool localEmpty = local.Length == 0;
					bool localIPv4 = IsIPv4Literal(local);
					bool localIPv6 = IsIPv6Literal(local);
					bool remoteIPv4 = IsIPv4Literal(remote);
					bool remoteIPv6 = IsIPv6Literal(remote);
					
					if (localEmpty && (remoteIPv4 || remoteIPv6))
					{
						this.resolved = true;
						this.ipv6 = remoteIPv6;
					}
					else if (!localEmpty && (localIPv4 || localIPv6 || remoteIPv4 || remoteIPv6))
					{
						this.resolved = true;
						this.ipv6 = remoteIPv6;
					}
					else {
						this.resolved = false;
						this.ipv6 = true;
					}
				}
			}
			
			/// <summary>
			/// Also clears the host strings, so Update treats the next pair as new unless both are
			/// empty.
			/// </summary>
			public void Reset()
			{
				this.resolved = false;
				this.ipv6 = false;
				this.localHost = "";
				this.remoteHost = "";
			}
			
			/// <summary>
			/// Binds to the local host (IPv6Any when none is set) and connects to the remote host,
			/// both looked up with sad.D(..., true), on the calling thread. Success records the
			/// addresses and marks the state resolved with ipv6 true; any exception returns null
			/// with ipv6 false.
			/// </summary>
			public Socket TryConnect(int localPort, int remotePort, bool reuseAddress)
			{
				IPAddress local = IPAddress.IPv6Any;
				IPAddress remote = null;
				
				try {
					if(!saE.bT(this.localHost)) {
						local = sad.D(this.localHost, true);
					}
					remote = sad.D(this.remoteHost, true);

					Socket socket = new Socket(remote.AddressFamily, SocketType.Stream, ProtocolType.Tcp);

					if(reuseAddress)
					{
						socket.SetSocketOption(
							SocketOptionLevel.Socket, 
							SocketOptionName.ReuseAddress, 
							1
						);
					}

					socket.Bind(new IPEndPoint(local, localPort));
					socket.Connect(new IPEndPoint(remote, remotePort));
					this.ipv6 = true;
					this.resolved = true;
					this.localAddress = local;
					this.remoteAddress = remote;
					return socket;
				}
				catch(Exception) {
					this.ipv6 = false;
					return null;
				}
			}

			/// <summary>
			/// True only for a non-empty string that parses as an IPv6 address; host names give
			/// false.
			/// </summary>
			private bool IsIPv6Literal(string host)
			{
				if (host.Length == 0) return false;

				IPAddress address = null;
				if (!IPAddress.TryParse(host, out address)) return false;
				return address.AddressFamily == AddressFamily.InterNetworkV6;
			}

			private bool IsIPv4Literal(string host)
			{
				if (host.Length == 0) return false;

				IPAddress address = null;
				if (!IPAddress.TryParse(host, out address)) return false;
				return address.AddressFamily == AddressFamily.InterNetwork;
			}
		}

		/// <summary>
		/// Thread entry that marks its thread as background and runs WaitForWritable with the given
		/// state.
		/// </summary>
		private sealed class SendWaitWorker
		{
			public SendWaitState state;
			public skN owner;

			public void Run()
			{
				Thread.CurrentThread.IsBackground = true;
				owner.WaitForWritable(state);
			}
		}
	}
}
