namespace Records {
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;

// Written from its callers (SnmpSession; absent from the repo): SNMP over TCP. In the manager role (1) it connects to
// the session's remote host and port; otherwise it listens on the session's local host and port and takes the
// connections made to it. Each BER message read from a connection goes to the session's OnData; Send sends to the
// connection of the session's remote address and port. TLS is not in this build, so SSLEnabled is refused on activation.
internal sealed class TcpTransport {
	private readonly object owner;
	private readonly object syncRoot;
	private readonly SnmpSession session;
	private bool sslEnabled;
	private bool allowResume;
	private Certificate2 clientCertificate;
	private Certificate2 serverCertificate;
	private bool active;
	private TcpListener listener;
	private readonly List<Link> links = new List<Link>();

	private sealed class Link {
		public Socket Socket;
		public string Address;
		public int Port;
		public MemoryStream Pending = new MemoryStream();
	}

	public TcpTransport(object owner, object syncRoot, SnmpSession session) {
		this.owner = owner;
		this.syncRoot = syncRoot;
		this.session = session;
	}

	public void SetSslEnabled(bool enabled) { sslEnabled = enabled; }
	public bool IsSslEnabled() { return sslEnabled; }
	public Certificate2 GetClientCertificate() { return clientCertificate; }
	public void SetClientCertificate(Certificate2 certificate) { clientCertificate = certificate; }
	public bool GetAllowResume() { return allowResume; }
	public void SetAllowResume(bool value) { allowResume = value; }
	public Certificate2 GetServerCertificate() { return serverCertificate; }
	public void SetServerCertificate(Certificate2 certificate) { serverCertificate = certificate; }
	public Certificate2 GetActiveCertificate() { return null; }
	public bool IsActive() { return active; }

	public void SetActive(bool enable) {
		lock (syncRoot) {
			if (enable == active) return;
			if (!enable) {
				active = false;
				if (listener != null) listener.Stop();
				listener = null;
				foreach (Link link in links.ToArray()) Close(link, 0, "");
				return;
			}
			if (sslEnabled) throw new EngineException(702, "TLS is not available: the TLS stack is not in this build.");
			IPAddress local = session.GetLocalHost().Length == 0 ? IPAddress.Any : SslServerBase.Resolve(session.GetLocalHost());
			try {
				if (session.Role == 1) {
					IPAddress remote;
					if (!IPAddress.TryParse(session.GetRemoteAddress(), out remote)) throw new EngineException(303, "Invalid remote host: " + session.GetRemoteHost() + ".");
					Socket socket = new Socket(remote.AddressFamily, SocketType.Stream, ProtocolType.Tcp);
					if (session.GetLocalHost().Length != 0 || session.GetLocalPort() != 0) socket.Bind(new IPEndPoint(local, session.GetLocalPort()));
					try {
						socket.Connect(remote, session.GetRemotePort());
					} catch (SocketException ex) {
						socket.Close();
						Report(true, remote.ToString(), session.GetRemotePort(), ex.ErrorCode, ex.Message);
						throw;
					}
					Add(socket);
				} else {
					listener = new TcpListener(local, session.GetLocalPort());
					listener.Start();
				}
			} catch (SocketException ex) {
				throw new EngineException(ex.ErrorCode, ex.Message);
			}
			active = true;
			session.BeginEvents();
		}
	}

	public void Send(byte[] data) {
		Link target = null;
		foreach (Link link in links) {
			if (session.Role == 1 || (link.Port == session.GetRemotePort() && link.Address == session.GetRemoteAddress())) target = link;
		}
		if (target == null) throw new EngineException(702, "No connection to " + session.GetRemoteHost() + ":" + session.GetRemotePort() + ".");
		try {
			target.Socket.Send(data);
		} catch (SocketException ex) {
			Close(target, ex.ErrorCode, ex.Message);
			throw new EngineException(ex.ErrorCode, ex.Message);
		}
	}

	// Waits up to the given milliseconds for connections and data, then takes what arrived.
	public void CheckConnections(int wait) {
		if (!active) return;
		List<Socket> ready = new List<Socket>();
		if (listener != null) ready.Add(listener.Server);
		foreach (Link link in links) ready.Add(link.Socket);
		if (ready.Count == 0) return;
		Socket.Select(ready, null, null, wait * 1000);
		foreach (Socket socket in ready) {
			if (listener != null && socket == listener.Server) {
				Add(listener.AcceptSocket());
				continue;
			}
			Link link = links.Find(l => l.Socket == socket);
			if (link != null) Read(link);
		}
	}

	public string ProcessSetting(SettingRequest setting) {
		throw new EngineException(702, "Unknown configuration setting: " + setting.GetName() + ".");
	}

	private void Add(Socket socket) {
		IPEndPoint remote = (IPEndPoint) socket.RemoteEndPoint;
		Link link = new Link();
		link.Socket = socket;
		link.Address = remote.Address.ToString();
		link.Port = remote.Port;
		links.Add(link);
		Report(true, link.Address, link.Port, 0, "");
	}

	private void Read(Link link) {
		byte[] buffer = new byte[Math.Max(session.GetBufferSize(), 1024)];
		int count;
		try {
			count = link.Socket.Receive(buffer);
		} catch (SocketException ex) {
			Close(link, ex.ErrorCode, ex.Message);
			return;
		}
		if (count == 0) {
			Close(link, 0, "");
			return;
		}
		link.Pending.Write(buffer, 0, count);
		// Each message is one BER element: it is complete once its header and as many bytes as the header gives are in.
		byte[] pending = link.Pending.ToArray();
		int used = 0;
		while (true) {
			int length = MessageLength(pending, used);
			if (length < 0 || used + length > pending.Length) break;
			session.OnData(link.Address + ":" + link.Port, link.Address, link.Port, ByteArrayHelper.CopyRange(pending, used, length));
			used += length;
		}
		link.Pending = new MemoryStream();
		link.Pending.Write(pending, used, pending.Length - used);
	}

	private static int MessageLength(byte[] b, int at) {
		if (at + 2 > b.Length) return -1;
		int length = b[at + 1];
		int header = 2;
		if (length >= 0x80) {
			int n = length & 0x7F;
			if (at + 2 + n > b.Length) return -1;
			length = 0;
			for (int i = 0; i < n; i++) length = (length << 8) | b[at + 2 + i];
			header += n;
		}
		return header + length;
	}

	private void Close(Link link, int code, string description) {
		links.Remove(link);
		link.Socket.Close();
		if (session.Role == 1) active = false;
		Report(false, link.Address, link.Port, code, description);
	}

	private void Report(bool connected, string address, int port, int code, string description) {
		IAgentControl manager = owner as IAgentControl;
		IPropertyHost host = owner as IPropertyHost;
		if (manager != null) {
			if (connected) manager.FireConnected(address, port, code, description);
			else manager.FireDisconnected(address, port, code, description);
		} else if (host != null) {
			if (connected) host.FireConnected(address, port, code, description);
			else host.FireDisconnected(address, port, code, description);
		}
	}
}
}
