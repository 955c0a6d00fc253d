using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;

namespace CertificateTools {
	// Absent engine of the IPInfo component, written from its callers. The shipped IP information client
	// (App.Cryptography.NetworkInfoClient, another dialect) is the model: name/address lookups go through
	// a request queue on worker threads (RequestComplete fires for each; the component's calls wait for
	// theirs), the primary address is the first IPv4 one and the rest form OtherAddresses, and the looked-up
	// value is echoed into the matching field. Adapters and the host's network parameters come from
	// System.Net.NetworkInformation; services from the system's services file. DHCP release/renew and the
	// ARP lookup use the Windows IP helper (SystemIPHlpAPI), and the DNS cache the Windows resolver, as
	// shipped: elsewhere they fail as not available.
	internal class IPWorksEngine : ByteConstants {
		private const int ResolveErrorCode = 102, QueueFullError = 131, AdapterIndexError = 310, NotAvailableError = 702;
		private const int LookupHostName = 1, LookupAddress = 2;

		private class DnsRequest {
			public string Target;
			public int LookupType, RequestId;
			public volatile bool IsDone;
			public string Result = "";
			public NativeException Error;
		}

		private IDnsEvents events;
		private string productName = "", buildNumber = "";
		private int requestCounter;
		private int maxRequests = 1000;
		private List<DnsRequest> pendingRequests = new List<DnsRequest>();
		private string hostName = "", hostAddress = "", aliases = "", otherAddresses = "";
		private string serviceName = "", serviceProtocol = "", serviceAliases = "";
		private int servicePort;
		private NetworkInterface[] adapters;
		private int adapterIndex;
		private NativeException eventError;

		public IPWorksEngine(object owner, object syncRoot) : base(owner) {
			events = owner as IDnsEvents;
			if (syncRoot != null) SetSyncRoot(syncRoot);
		}

		public void SetProductName(string value) { productName = value; }
		public void SetBuildNumber(string value) { buildNumber = value; }
		// An error an owner's event handler raised: thrown when the current call ends.
		public void SetEventError(NativeException e) { lock (SyncRoot) { if (eventError == null) eventError = e; } }
		private void ThrowEventError() {
			NativeException e;
			lock (SyncRoot) { e = eventError; eventError = null; }
			if (e != null) throw e;
		}
		public void DoEvents() { ProcessQueuedEvents(); Thread.Sleep(1); ThrowEventError(); }

		protected internal override string GetFeature(PropertyRequest request) {
			if (request.Is("MaxRequests")) {
				if (request.IsGet()) return maxRequests.ToString();
				maxRequests = request.GetInt();
				return "";
			}
			return base.GetFeature(request);
		}

		public void Reset() {
			lock (SyncRoot) pendingRequests.Clear();
			hostName = hostAddress = aliases = otherAddresses = "";
			serviceName = serviceProtocol = serviceAliases = "";
			servicePort = 0;
			adapters = null;
			adapterIndex = 0;
			maxRequests = 1000;
		}

		// ---- name resolution ----
		public string ResolveName(string name) { return Submit(name, LookupAddress); }
		public string ResolveAddress(string address) { return Submit(address, LookupHostName); }
		public string GetHostName() { lock (SyncRoot) return hostName; }
		public void SetHostName(string value) { Submit(value, LookupAddress); }
		public string GetHostAddress() { lock (SyncRoot) return hostAddress; }
		public void SetHostAddress(string value) { Submit(value, LookupHostName); }
		public string GetHostAliases() { lock (SyncRoot) return aliases; }
		public string GetOtherAddresses() { lock (SyncRoot) return otherAddresses; }
		public string GetLocalHost() {
			try { return Dns.GetHostName(); } catch (SocketException) { return ""; }
		}
		public int GetPendingRequests() { lock (SyncRoot) return pendingRequests.Count; }
		// Drops the oldest queued requests until count remain; they complete with no event.
		public void SetPendingRequests(int count) {
			if (count < 0) count = 0;
			lock (SyncRoot) while (pendingRequests.Count > count) pendingRequests.RemoveAt(0);
		}
		public int GetRequestId() { lock (SyncRoot) return requestCounter; }

		private string Submit(string target, int lookupType) {
			DnsRequest request = new DnsRequest();
			lock (SyncRoot) {
				if (pendingRequests.Count == maxRequests) throw new NativeException(QueueFullError, "Request queue is full.");
				request.Target = target ?? "";
				request.LookupType = lookupType;
				request.RequestId = ++requestCounter;
				pendingRequests.Add(request);
			}
			ThreadPool.QueueUserWorkItem(Resolve, request);
			while (!request.IsDone) DoEvents();
			ThrowEventError();
			if (request.Error != null) throw request.Error;
			return request.Result;
		}

		private void Resolve(object state) {
			DnsRequest request = (DnsRequest)state;
			lock (SyncRoot) if (!pendingRequests.Contains(request)) { request.IsDone = true; return; }
			IPHostEntry entry;
			try {
				entry = Dns.GetHostEntry(request.Target);
			} catch (Exception e) {
				Complete(request, new NativeException(ResolveErrorCode, "Could not resolve remote host: " + e.Message));
				return;
			}
			string primary = "";
			StringBuilder others = new StringBuilder();
			// IPv4 addresses first: the first one is the primary address, the rest the other addresses.
			foreach (bool v4 in new bool[] { true, false }) {
				foreach (IPAddress a in entry.AddressList) {
					if ((a.AddressFamily == AddressFamily.InterNetwork) != v4) continue;
					string text = StripScopeId(a);
					if (primary.Length == 0) primary = text;
					else { if (others.Length > 0) others.Append(' '); others.Append(text); }
				}
			}
			lock (SyncRoot) {
				hostName = entry.HostName;
				hostAddress = primary;
				aliases = string.Join(" ", entry.Aliases);
				otherAddresses = others.ToString();
				if (request.LookupType == LookupHostName) { hostAddress = request.Target; request.Result = hostName; }
				else { hostName = request.Target; request.Result = hostAddress; }
			}
			Complete(request, null);
		}

		private void Complete(DnsRequest request, NativeException error) {
			lock (SyncRoot) pendingRequests.Remove(request);
			request.Error = error;
			if (events != null) {
				try { events.FireRequestComplete(request.RequestId, error == null ? 0 : error.GetCode(), error == null ? "OK" : error.Message); }
				catch (NativeException e) { SetEventError(e); }
			}
			request.IsDone = true;
		}

		private static string StripScopeId(IPAddress address) {
			string text = address.ToString();
			int pos = text.IndexOf('%');
			return pos > 0 ? text.Substring(0, pos) : text;
		}

		// ---- services ----
		public string GetServiceName() { return serviceName; }
		public void SetServiceName(string value) { FindService(value, 0); }
		public int GetServicePort() { return servicePort; }
		public void SetServicePort(int value) { FindService(null, value); }
		public string GetServiceProtocol() { return serviceProtocol; }
		public void SetServiceProtocol(string value) { serviceProtocol = value ?? ""; }
		public string GetServiceAliases() { return serviceAliases; }

		// Looks the service up by name (or alias) or by port in the services file; a protocol set
		// beforehand restricts the match.
		private void FindService(string name, int port) {
			string path = IsWindows() ? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.System), "drivers\\etc\\services") : "/etc/services";
			string[] lines;
			try { lines = File.ReadAllLines(path); }
			catch (Exception e) { throw new NativeException(e, ResolveErrorCode, "Could not read the services database: " + e.Message); }
			foreach (string raw in lines) {
				string line = raw;
				int hash = line.IndexOf('#');
				if (hash >= 0) line = line.Substring(0, hash);
				string[] f = line.Split(new char[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
				if (f.Length < 2) continue;
				int slash = f[1].IndexOf('/');
				int p;
				if (slash < 0 || !int.TryParse(f[1].Substring(0, slash), out p)) continue;
				string protocol = f[1].Substring(slash + 1);
				if (serviceProtocol.Length > 0 && !string.Equals(protocol, serviceProtocol, StringComparison.OrdinalIgnoreCase)) continue;
				bool match = name != null ? Array.Exists(f, x => Array.IndexOf(f, x) != 1 && string.Equals(x, name, StringComparison.OrdinalIgnoreCase)) : p == port;
				if (!match) continue;
				serviceName = f[0];
				servicePort = p;
				serviceProtocol = protocol;
				serviceAliases = string.Join(" ", f, 2, f.Length - 2);
				return;
			}
			throw new NativeException(ResolveErrorCode, "Service not found: " + (name ?? port.ToString()));
		}

		// ---- host network parameters ----
		private static IPGlobalProperties Global() { return IPGlobalProperties.GetIPGlobalProperties(); }
		public string GetDomainName() { try { return Global().DomainName; } catch (Exception) { return ""; } }
		public string GetDHCPScope() { try { return Global().DhcpScopeName; } catch (Exception) { return ""; } }
		public bool GetARPProxy() { try { return Global().IsWinsProxy; } catch (Exception) { return false; } }
		public string GetNodeType() { try { return Global().NodeType.ToString(); } catch (Exception) { return ""; } }
		public bool GetRoutingEnabled() { try { return Global().GetIPv4GlobalStatistics().ForwardingEnabled; } catch (Exception) { return false; } }
		private List<string> DnsServers() {
			List<string> list = new List<string>();
			foreach (NetworkInterface ni in Adapters()) {
				try {
					foreach (IPAddress a in ni.GetIPProperties().DnsAddresses) { string s = StripScopeId(a); if (!list.Contains(s)) list.Add(s); }
				} catch (Exception) { }
			}
			return list;
		}
		public bool GetDNSEnabled() { return DnsServers().Count > 0; }
		public string GetDNSServer() { List<string> l = DnsServers(); return l.Count > 0 ? l[0] : ""; }
		public string GetOtherDNSServers() { List<string> l = DnsServers(); return l.Count > 1 ? string.Join(" ", l.GetRange(1, l.Count - 1).ToArray()) : ""; }

		// ---- adapters ----
		private NetworkInterface[] Adapters() {
			if (adapters == null) {
				List<NetworkInterface> list = new List<NetworkInterface>();
				foreach (NetworkInterface ni in NetworkInterface.GetAllNetworkInterfaces())
					if (ni.NetworkInterfaceType != NetworkInterfaceType.Loopback) list.Add(ni);
				adapters = list.ToArray();
			}
			return adapters;
		}
		private NetworkInterface Adapter() {
			NetworkInterface[] all = Adapters();
			if (adapterIndex < 0 || adapterIndex >= all.Length) throw new NativeException(AdapterIndexError, "Invalid adapter index.");
			return all[adapterIndex];
		}
		private IPInterfaceProperties Properties() { return Adapter().GetIPProperties(); }
		private List<UnicastIPAddressInformation> Unicast(AddressFamily family) {
			List<UnicastIPAddressInformation> list = new List<UnicastIPAddressInformation>();
			foreach (UnicastIPAddressInformation u in Properties().UnicastAddresses) if (u.Address.AddressFamily == family) list.Add(u);
			return list;
		}

		public int GetAdapterCount() { return Adapters().Length; }
		public int GetAdapterIndex() { return adapterIndex; }
		// Reloads the adapter list and selects one (0-based).
		public void SetAdapterIndex(int value) {
			adapters = null;
			if (value < 0 || (value > 0 && value >= Adapters().Length)) throw new NativeException(AdapterIndexError, "Invalid adapter index.");
			adapterIndex = value;
		}
		public string GetAdapterName() { return Adapter().Id; }
		public string GetAdapterDescription() { return Adapter().Description; }
		public int GetAdapterDeviceIndex() { try { return Properties().GetIPv4Properties().Index; } catch (Exception) { return 0; } }
		public string GetAdapterStatus() { return Adapter().OperationalStatus.ToString(); }
		public string GetAdapterType() { return Adapter().NetworkInterfaceType.ToString(); }
		public string GetAdapterPhysicalAddress() {
			byte[] mac = Adapter().GetPhysicalAddress().GetAddressBytes();
			StringBuilder sb = new StringBuilder();
			foreach (byte b in mac) { if (sb.Length > 0) sb.Append('-'); sb.Append(b.ToString("X2")); }
			return sb.ToString();
		}
		public string GetAdapterIPAddress() { List<UnicastIPAddressInformation> l = Unicast(AddressFamily.InterNetwork); return l.Count > 0 ? l[0].Address.ToString() : ""; }
		public string GetAdapterSubnetMask() {
			List<UnicastIPAddressInformation> l = Unicast(AddressFamily.InterNetwork);
			return l.Count > 0 && l[0].IPv4Mask != null ? l[0].IPv4Mask.ToString() : "";
		}
		public string GetAdapterBroadcastAddress() {
			List<UnicastIPAddressInformation> l = Unicast(AddressFamily.InterNetwork);
			if (l.Count == 0 || l[0].IPv4Mask == null) return "";
			byte[] a = l[0].Address.GetAddressBytes(), m = l[0].IPv4Mask.GetAddressBytes();
			for (int i = 0; i < 4; i++) a[i] = (byte)(a[i] | ~m[i]);
			return new IPAddress(a).ToString();
		}
		public string GetAdapterOtherIPAddresses() {
			List<UnicastIPAddressInformation> l = Unicast(AddressFamily.InterNetwork);
			StringBuilder sb = new StringBuilder();
			for (int i = 1; i < l.Count; i++) { if (sb.Length > 0) sb.Append(' '); sb.Append(l[i].Address); }
			return sb.ToString();
		}
		public string GetAdapterIPv6Address() {
			foreach (UnicastIPAddressInformation u in Unicast(AddressFamily.InterNetworkV6)) if (!u.Address.IsIPv6LinkLocal) return StripScopeId(u.Address);
			return "";
		}
		public string GetAdapterIPv6LinkLocalAddress() {
			foreach (UnicastIPAddressInformation u in Unicast(AddressFamily.InterNetworkV6)) if (u.Address.IsIPv6LinkLocal) return StripScopeId(u.Address);
			return "";
		}
		public int GetAdapterZoneId() {
			foreach (UnicastIPAddressInformation u in Unicast(AddressFamily.InterNetworkV6)) if (u.Address.IsIPv6LinkLocal) return (int)u.Address.ScopeId;
			return 0;
		}
		public string GetAdapterGateway() {
			foreach (GatewayIPAddressInformation g in Properties().GatewayAddresses) return StripScopeId(g.Address);
			return "";
		}
		public string GetAdapterDNSServers() {
			StringBuilder sb = new StringBuilder();
			foreach (IPAddress a in Properties().DnsAddresses) { if (sb.Length > 0) sb.Append(' '); sb.Append(StripScopeId(a)); }
			return sb.ToString();
		}
		public bool GetAdapterDHCPEnabled() { try { return Properties().GetIPv4Properties().IsDhcpEnabled; } catch (Exception) { return false; } }
		public string GetAdapterDHCPServer() {
			try { foreach (IPAddress a in Properties().DhcpServerAddresses) return a.ToString(); } catch (Exception) { }
			return "";
		}
		private string Wins(int n) {
			try { IPAddressCollection w = Properties().WinsServersAddresses; return w.Count > n ? w[n].ToString() : ""; } catch (Exception) { return ""; }
		}
		public string GetAdapterPrimaryWINSServer() { return Wins(0); }
		public string GetAdapterSecondaryWINSServer() { return Wins(1); }
		public bool GetAdapterUsesWINS() { try { return Properties().GetIPv4Properties().UsesWins; } catch (Exception) { return false; } }
		private string Lease(bool expires) {
			try {
				foreach (UnicastIPAddressInformation u in Unicast(AddressFamily.InterNetwork)) {
					if (u.PrefixOrigin != PrefixOrigin.Dhcp) continue;
					// The lease runs DhcpLeaseLifetime seconds in all, of which AddressValidLifetime remain.
					DateTime now = DateTime.Now;
					return (expires ? now.AddSeconds(u.AddressValidLifetime) : now.AddSeconds(u.AddressValidLifetime - u.DhcpLeaseLifetime)).ToString();
				}
			} catch (Exception) { }
			return "";
		}
		public string GetAdapterLeaseObtained() { return Lease(false); }
		public string GetAdapterLeaseExpires() { return Lease(true); }

		// ---- Windows-only functions ----
		private static void RequireWindows() {
			if (!IsWindows()) throw new NativeException(NotAvailableError, "Functionality not available on " + Environment.OSVersion.Platform + ".");
		}
		public void DHCPRelease() {
			RequireWindows();
			if (!GetAdapterDHCPEnabled()) throw new NativeException(202, "The selected adapter does not support DHCP.");
			nsoftware.Sys.Internal.Public.SystemIPHlpAPI.DHCPReleaseRenew(Adapter().Id, false);
			adapters = null;
		}
		public void DHCPRenew() {
			RequireWindows();
			if (!GetAdapterDHCPEnabled()) throw new NativeException(202, "This adapter does not support DHCP.");
			nsoftware.Sys.Internal.Public.SystemIPHlpAPI.DHCPReleaseRenew(Adapter().Id, true);
			adapters = null;
		}
		public string GetMAC(string address) {
			RequireWindows();
			return nsoftware.Sys.Internal.Public.SystemIPHlpAPI.GetMacAddress(address, "");
		}

		[DllImport("dnsapi.dll", EntryPoint = "DnsFlushResolverCache")]
		private static extern int DnsFlushResolverCache();

		[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
		private struct DnsCacheEntry {
			public IntPtr Next;
			public string Name;
			public ushort Type;
			public ushort DataLength;
			public uint Flags;
		}

		[DllImport("dnsapi.dll", EntryPoint = "DnsGetCacheDataTable")]
		private static extern int DnsGetCacheDataTable(out IntPtr table);

		public bool FlushDNSCache() {
			RequireWindows();
			return DnsFlushResolverCache() != 0;
		}

		// Lists the names in the resolver cache, one line each, and fires DNSCacheEntry for each.
		public string DisplayDNSCache() {
			RequireWindows();
			IntPtr p;
			StringBuilder sb = new StringBuilder();
			if (DnsGetCacheDataTable(out p) == 0) return "";
			while (p != IntPtr.Zero) {
				DnsCacheEntry e = (DnsCacheEntry)Marshal.PtrToStructure(p, typeof(DnsCacheEntry));
				sb.Append(e.Name).Append("\r\n");
				if (events != null) events.FireDNSCacheEntry(e.Name, e.Type, 0, e.DataLength, "", "", "");
				p = e.Next;
			}
			ThrowEventError();
			return sb.ToString();
		}
	}
}
