using System.Collections.Generic;
using System.IO;
using System.Reflection;
using FtpClient;
using nsoftware.GardeLia;
using Xunit;

public class LdapTests {
	// An Ldap set up through its properties; the engine it built does the work (behind the licence check).
	static LdapSession EngineOf(Peer peer) {
		Ldap ldap = new Ldap { ServerName = "127.0.0.1", ServerPort = peer.Port, SSLStartMode = (LdapSSLStartModes) 3, DN = "cn=admin", Password = "p" };
		return (LdapSession) typeof(Ldap).GetField("obj", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(ldap);
	}

	// BER: tag, length, content.
	static byte[] Tlv(int tag, params byte[][] parts) {
		var content = new List<byte>();
		foreach (byte[] p in parts) content.AddRange(p);
		var result = new List<byte> { (byte) tag, (byte) content.Count };
		result.AddRange(content);
		return result.ToArray();
	}
	static byte[] Str(string s) => Tlv(4, System.Text.Encoding.ASCII.GetBytes(s));
	static byte[] Message(int id, byte[] op) => Tlv(0x30, Tlv(2, new[] { (byte) id }), op);
	static byte[] Result(int op, int code) => Tlv(op, Tlv(10, new[] { (byte) code }), Str(""), Str(""));

	// Reads one LDAP message and returns its content.
	static byte[] ReadBody(Stream s) {
		int tag = s.ReadByte(), length = s.ReadByte();
		if (length > 0x80) for (int n = length - 0x80, k = length = 0; k < n; k++) length = length << 8 | s.ReadByte();
		byte[] body = new byte[length];
		for (int done = 0; done < length; ) done += s.Read(body, done, length - done);
		return body;
	}

	// Reads one LDAP message and returns its operation tag.
	static int ReadRequest(Peer p, Stream s) {
		byte[] body = ReadBody(s);
		int op = body[body[1] + 2];
		p.Seen.Append(op).Append(' ');
		return op;
	}

	[Fact]
	public void Bind_and_search() {
		using (Peer peer = new Peer((p, r, s) => {
			ReadRequest(p, s);
			Peer.Write(s, Message(1, Result(0x61, 0)));
			ReadRequest(p, s);
			Peer.Write(s, Message(2, Tlv(0x64, Str("cn=ann,dc=test"), Tlv(0x30, Tlv(0x30, Str("mail"), Tlv(0x31, Str("ann@example.test")))))));
			Peer.Write(s, Message(2, Result(0x65, 0)));
		})) {
			LdapSession engine = EngineOf(peer);
			engine.BindRequest();
			Assert.Equal(0, engine.GetResultCode());
			engine.SetSearchFilter("cn=ann");
			Assert.Equal("ann@example.test", engine.GetAttributeValue("mail"));
			peer.Dispose();
			Assert.Equal("96 99 ", peer.Seen.ToString());
		}
	}

	// Binds, then answers one search with an entry and returns the search request as sent.
	static string Search(System.Action<LdapSession> setup) {
		byte[] request = null;
		using (Peer peer = new Peer((p, r, s) => {
			ReadRequest(p, s);
			Peer.Write(s, Message(1, Result(0x61, 0)));
			request = ReadBody(s);
			Peer.Write(s, Message(2, Tlv(0x64, Str("cn=ann,dc=test"), Tlv(0x30, Tlv(0x30, Str("mail"), Tlv(0x31, Str("ann@example.test")))))));
			Peer.Write(s, Message(2, Result(0x65, 0)));
		})) {
			LdapSession engine = EngineOf(peer);
			engine.BindRequest();
			setup(engine);
			Assert.Equal("ann@example.test", engine.GetAttributeValue("mail"));
			peer.Dispose();
			return System.BitConverter.ToString(request);
		}
	}

	// SearchRequest: scope, derefAliases (ENUMERATED), sizeLimit (INTEGER), timeLimit.
	[Fact]
	public void A_search_sends_the_deref_policy_before_the_size_limit() {
		string sent = Search(engine => { engine.SetSizeLimit(5); engine.SetDerefPolicy(3); engine.SetSearchFilter("cn=ann"); });
		Assert.Contains("-0A-01-03-02-01-05-02-01-00-", sent);
	}

	[Fact]
	public void An_extensible_match_with_only_the_dn_flag_is_sent() {
		string sent = Search(engine => engine.SetSearchFilter("(cn:dn:=ann)"));
		Assert.Contains("-82-02-63-6E-83-03-61-6E-6E-84-01-", sent);
	}

	// ModifyDNRequest: entry, newrdn, deleteoldrdn as the DeleteOldRDN setting has it.
	[Fact]
	public void A_rename_keeps_the_old_rdn_when_asked() {
		byte[] request = null;
		using (Peer peer = new Peer((p, r, s) => {
			ReadRequest(p, s);
			Peer.Write(s, Message(1, Result(0x61, 0)));
			request = ReadBody(s);
			Peer.Write(s, Message(2, Result(0x6D, 0)));
		})) {
			LdapSession engine = EngineOf(peer);
			engine.BindRequest();
			engine.SetDeleteOldRdn(false);
			engine.ModifyRdn("cn=bob");
			Assert.Equal(0, engine.GetResultCode());
			peer.Dispose();
			Assert.EndsWith("-63-6E-3D-62-6F-62-01-01-00", System.BitConverter.ToString(request));
		}
	}

	[Fact]
	public void A_refused_bind_gives_the_server_result_code() {
		using (Peer peer = new Peer((p, r, s) => { ReadRequest(p, s); Peer.Write(s, Message(1, Result(0x61, 49))); })) {
			LdapSession engine = EngineOf(peer);
			engine.BindRequest();
			Assert.Equal(49, engine.GetResultCode());
		}
	}

	[Fact]
	public void SearchSizeLimit_and_SearchDerefAliases_go_to_their_own_settings() {
		Ldap ldap = new Ldap { SearchSizeLimit = 5, SearchDerefAliases = LdapSearchDerefAliases.sdaAlways };
		LdapSession engine = (LdapSession) typeof(Ldap).GetField("obj", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(ldap);
		Assert.Equal(5, engine.GetSizeLimit());
		Assert.Equal(3, engine.GetDerefPolicy());
		Assert.Equal(5, ldap.SearchSizeLimit);
	}
}
