using System;
using System.Net.NetworkInformation;

namespace CertificateTools {
	// Absent from the first commit; written from its callers (DnsResolver). A datagram engine that
	// queries one server: the server and port are the remote end, each datagram received is a response.
	internal class ComponentEngine : DataChannelBase {
		protected const string LineEnd = "\r\n";
		protected const int ErrorUnsupported = NotSupportedErrorCode;
		protected int queryId;

		public ComponentEngine(object owner, object syncObject) : base(owner) { }

		protected int logLevel { get { return GetLogLevel(); } }

		public virtual void SetServer(string server) { SetRemoteHost(server); }
		public virtual string GetServer() { return GetRemoteHost(); }
		public int GetPort() { return GetRemotePort(); }
		public void SetPort(int port) { SetRemotePort(port); }
		public string GetServerAddress() { return GetRemoteHost(); }
		public int GetServerPort() { return GetRemotePort(); }
		public string GetDnsServer() { return GetServer(); }
		public int GetRequestId() { return queryId; }
		public void SetRequestId(int id) { queryId = id; }
		public virtual bool IsIdle() { return !IsActive(); }

		public bool IsSocketActive() { return IsActive(); }
		public void SetSocketActive(bool value) { SetActive(value); }
		public void SendDatagram(byte[] data) { SendBytes(data); }

		// Default server: the first DNS server of the host's interfaces, port 53.
		public void EnableDefaults(bool value) {
			if (!value) return;
			SetPort(53);
			foreach (NetworkInterface n in NetworkInterface.GetAllNetworkInterfaces()) {
				if (n.OperationalStatus != OperationalStatus.Up) continue;
				foreach (System.Net.IPAddress a in n.GetIPProperties().DnsAddresses) {
					SetServer(a.ToString());
					return;
				}
			}
		}

		public virtual int GetResponseCode() { return 0; }
		public virtual string GetResponseMessage() { return ""; }
		public virtual void Process() { }
		internal virtual void Heartbeat(int ms) { DoEvents(); }
		public virtual void ProcessResponse(byte[] data, string host, int port) { }
		public override void ProcessReceived(byte[] data, string host, int port) { ProcessResponse(data, host, port); }
		protected internal virtual string GetConfigValue(PropertyRequest request) { return GetOption(request); }
	}
}
