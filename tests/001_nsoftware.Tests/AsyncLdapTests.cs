using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using TlsHandshake;
using Xunit;

// The asynchronous LDAP's engine (AsyncLdapEngine over the built DirectoryClient), set up as the component's constructor
// sets it, against a BER stand-in on 127.0.0.1 that answers a simple bind (password "pw") and one search entry.
public class AsyncLdapTests {
	class Sink : ILdapEvents {
		public readonly StringBuilder Log = new StringBuilder();
		public Task FireResult(int id, string dn, int code, string d, CancellationToken t) { Log.Append("result:" + code + ";"); return Task.CompletedTask; }
		public Task FireSearchResult(int id, string dn, CancellationToken t) { Log.Append("entry:" + dn + ";"); return Task.CompletedTask; }
		public Task FireSearchComplete(int id, string dn, int code, string d, CancellationToken t) { Log.Append("done:" + code + ";"); return Task.CompletedTask; }
		public Task FireConnected(int code, string d, CancellationToken t) { return Task.CompletedTask; }
		public Task FireConnectionStatus(string e, int code, string d, CancellationToken t) { return Task.CompletedTask; }
		public Task FireDisconnected(int code, string d, CancellationToken t) { return Task.CompletedTask; }
		public Task FireError(int code, string d, CancellationToken t) { return Task.CompletedTask; }
		public Task FirePITrail(int direction, string d, string m, CancellationToken t) { return Task.CompletedTask; }
		public Task FireSearchPage(int id, string dn, int code, string d, bool[] cancel, CancellationToken t) { return Task.CompletedTask; }
		public Task FireSearchResultReference(int id, string url, CancellationToken t) { return Task.CompletedTask; }
		public Task FireExtendedResponse(int id, string dn, int code, string d, string name, byte[] value, CancellationToken t) { return Task.CompletedTask; }
		public Task FireGroupList(string name, string d, string dn, CancellationToken t) { return Task.CompletedTask; }
		public Task FireUserList(string name, string d, string lastLogon, string memberOf, string dn, CancellationToken t) { return Task.CompletedTask; }
		public Task FireComputerList(string name, string os, string lastLogon, int count, string dn, CancellationToken t) { return Task.CompletedTask; }
		public Task FireSSLStatus(string message, CancellationToken t) { return Task.CompletedTask; }
		public Task FireSSLServerAuthentication(byte[] c, string s, string i, string st, bool[] a, CancellationToken t) { return Task.CompletedTask; }
	}

	static byte[] Tlv(int tag, params byte[][] parts) {
		MemoryStream m = new MemoryStream();
		foreach (byte[] p in parts) m.Write(p, 0, p.Length);
		byte[] body = m.ToArray(), r = new byte[body.Length + 2];
		r[0] = (byte)tag; r[1] = (byte)body.Length; Array.Copy(body, 0, r, 2, body.Length);
		return r;
	}
	static byte[] Str(string s) { return Tlv(4, Encoding.ASCII.GetBytes(s)); }
	static byte[] Msg(int id, byte[] op) { return Tlv(0x30, new byte[] { 2, 1, (byte)id }, op); }
	static byte[] Result(int tag, int code) { return Tlv(tag, new byte[] { 10, 1, (byte)code }, Str(""), Str("")); }

	// Reads LDAP messages (short-form lengths) and answers bind, search and unbind; the bind password must be "pw".
	internal static Task Peer(out int port) {
		TcpListener l = new TcpListener(IPAddress.Loopback, 0); l.Start();
		port = ((IPEndPoint)l.LocalEndpoint).Port;
		return Task.Run(() => {
			try {
				using (TcpClient c = l.AcceptTcpClient()) {
					c.ReceiveTimeout = 10000; NetworkStream s = c.GetStream();
					while (true) {
						if (s.ReadByte() != 0x30) return;
						byte[] m = new byte[s.ReadByte()];
						for (int n = 0; n < m.Length; ) n += s.Read(m, n, m.Length - n);
						int id = m[2], op = m[3];
						byte[] reply;
						if (op == 0x60) reply = Msg(id, Result(0x61, Encoding.ASCII.GetString(m).EndsWith("pw") ? 0 : 49));
						else if (op == 0x63) {
							byte[] attr = Tlv(0x30, Str("cn"), Tlv(0x31, Str("ann")));
							byte[] entry = Msg(id, Tlv(0x64, Str("cn=ann,dc=test"), Tlv(0x30, attr)));
							byte[] done = Msg(id, Result(0x65, 0));
							reply = new byte[entry.Length + done.Length];
							entry.CopyTo(reply, 0); done.CopyTo(reply, entry.Length);
						} else return;                                          // unbind
						s.Write(reply, 0, reply.Length);
					}
				}
			} catch (IOException) { } finally { l.Stop(); }
		});
	}

	static AsyncLdapEngine Engine(Sink sink, int port, string password) {
		AsyncLdapEngine e = new AsyncLdapEngine(sink, null);
		e.SetMessageLimit(2); e.SetIpVersion(3); e.SetTimeout8(10);       // SearchScope, SSLStartMode, Timeout
		e.SetTargetHost("127.0.0.1"); e.SetServerPort(port);              // ServerName, ServerPort
		e.SetBaseDn("cn=admin,dc=test"); e.SetPassword(password);         // DN, Password
		return e;
	}

	[Fact]
	public async Task BindsAndSearches() {
		int port; Task peer = Peer(out port);
		Sink sink = new Sink();
		AsyncLdapEngine e = Engine(sink, port, "pw");
		await e.BindAsync();                                   // LDAP.Bind
		Assert.Equal(0, e.GetReferralLevel());                 // LDAP.ResultCode
		e.SetBaseDn("dc=test");
		await e.ModifyEntryAsync("(cn=ann)");                  // LDAP.Search
		await e.AbandonAsync();                                // LDAP.Unbind
		Assert.Equal("result:0;entry:cn=ann,dc=test;done:0;", sink.Log.ToString());
		Assert.True(peer.Wait(10000));
	}

	[Fact]
	public async Task WrongPasswordGives49() {
		int port; Task peer = Peer(out port);
		Sink sink = new Sink();
		AsyncLdapEngine e = Engine(sink, port, "bad");
		await e.BindAsync();
		Assert.Equal(49, e.GetReferralLevel());
		Assert.Equal("result:49;", sink.Log.ToString());
	}
}
