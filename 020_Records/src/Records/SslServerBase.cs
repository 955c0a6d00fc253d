namespace Records {
using System;
using System.Net;
using System.Net.Sockets;
using System.Threading;

// Written from its callers (SnmpSession, SslServer and the components; absent from the repo): the UDP socket under the
// SNMP session. LocalHost/LocalPort are where it binds when activated, RemoteHost/RemotePort (GetRemoteHost/SetRemoteHost,
// GetRemotePort/SetRemotePort) where SendToPrimary sends (GetRemoteAddress() is the remote host's address). CheckConnections waits up to the given
// milliseconds for datagrams and hands each to ReceiveData; AcceptData off leaves them waiting.
internal class SslServerBase : AgentLifecycle {
	private Socket socket;
	private string localHost = "";
	private int localPort;
	private string remoteHost = "";
	private string remoteAddress;
	private int remotePort;
	private bool acceptData = true;

	public SslServerBase(object owner, object syncRoot) : base(owner, syncRoot) {}

	public string GetLocalHost() { return localHost; }
	public void SetLocalHost(string host) { localHost = host ?? ""; }
	public void SetLocalPort(int port) { localPort = port; }

	public int GetLocalPort() {
		Socket s = socket;
		return s != null ? ((IPEndPoint) s.LocalEndPoint).Port : localPort;
	}

	public string GetRemoteHost() { return remoteHost; }

	public virtual void SetRemoteHost(string host) {
		remoteHost = host ?? "";
		remoteAddress = null;
	}

	public string GetRemoteAddress() {
		if (remoteAddress == null) remoteAddress = remoteHost.Length == 0 ? "" : Resolve(remoteHost).ToString();
		return remoteAddress;
	}

	public int GetRemotePort() { return remotePort; }
	public void SetRemotePort(int port) { remotePort = port; }
	public bool GetAcceptData() { return acceptData; }
	public void SetAcceptData(bool accept) { acceptData = accept; }
	public bool IsSocketOpen() { return socket != null; }
	public override bool IsActive() { return IsSocketOpen(); }

	public override void SetEnabledState(bool enabled) {
		lock (ffg) {
			if (enabled == IsSocketOpen()) return;
			if (!enabled) {
				socket.Close();
				socket = null;
				return;
			}
			IPAddress local = localHost.Length == 0 ? IPAddress.Any : Resolve(localHost);
			Socket s = new Socket(local.AddressFamily, SocketType.Dgram, ProtocolType.Udp);
			try {
				s.Bind(new IPEndPoint(local, localPort));
			} catch (SocketException ex) {
				s.Close();
				throw new EngineException(ex.ErrorCode, ex.Message);
			}
			socket = s;
			BeginEvents();
		}
	}

	// Events start on the thread that activated the engine; with background events on, the first look at the socket
	// is taken at once (and the session starts its receive worker from there).
	internal void BeginEvents() {
		fgf = Thread.CurrentThread;
		if (TakesBackgroundEvents()) CheckConnections(0);
	}

	public virtual void Cancel() { SetEnabledState(false); }

	public virtual void SendToPrimary(byte[] data) {
		if (!IsSocketOpen()) SetEnabledState(true);
		IPAddress address;
		if (!IPAddress.TryParse(GetRemoteAddress(), out address)) throw new EngineException(303, "Invalid remote host: " + remoteHost + ".");
		try {
			socket.SendTo(data, new IPEndPoint(address, remotePort));
		} catch (SocketException ex) {
			throw new EngineException(ex.ErrorCode, ex.Message);
		}
	}

	public virtual void ReceiveData(byte[] data, string address, int port) {}

	internal override void CheckConnections(int wait) {
		Socket s = socket;
		if (s == null) return;
		try {
			if (!acceptData) {
				if (wait > 0) Thread.Sleep(wait);
				return;
			}
			if (!s.Poll(wait * 1000, SelectMode.SelectRead)) return;
			while (socket == s && s.Available > 0) {
				byte[] buffer = new byte[Math.Max(GetBufferSize(), s.Available)];
				EndPoint from = new IPEndPoint(s.AddressFamily == AddressFamily.InterNetworkV6 ? IPAddress.IPv6Any : IPAddress.Any, 0);
				int n = s.ReceiveFrom(buffer, ref from);
				byte[] packet = new byte[n];
				Array.Copy(buffer, packet, n);
				IPEndPoint source = (IPEndPoint) from;
				ReceiveData(packet, source.Address.ToString(), source.Port);
			}
		} catch (SocketException ex) {
			OnSessionError(ex.ErrorCode, ex.Message);
		} catch (ObjectDisposedException) {
		}
	}

	public virtual void OnSessionError(int code, string description) {
		OnErrorReport(code, description);
	}

	public virtual void OnErrorReport(int code, string description) {}

	public void Dispose() {
		SetEnabledState(false);
	}

	internal static IPAddress Resolve(string host) {
		IPAddress address;
		if (IPAddress.TryParse(host, out address)) return address;
		try {
			IPAddress[] all = Dns.GetHostAddresses(host);
			foreach (IPAddress a in all) if (a.AddressFamily == AddressFamily.InterNetwork) return a;
			if (all.Length > 0) return all[0];
		} catch (SocketException) {
		}
		throw new EngineException(303, "Cannot resolve host: " + host + ".");
	}
}
}
