using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using Records;
using Xunit;

// Drives SnmpCore, the engine SNMPMgr builds (and, with TS(true), SnmpV2Session for SNMPTCPMgr), against a small
// SNMP agent started here on 127.0.0.1.
public class SnmpManagerTests {
  static readonly (string oid, byte tag, byte[] val)[] Mib = {
    ("1.3.6.1.2.1.1.1.0", 4, Encoding.ASCII.GetBytes("test agent")),
    ("1.3.6.1.2.1.1.3.0", 0x43, new byte[] { 0x10, 0x92 }),
    ("1.3.6.1.2.1.2.2.1.2.1", 4, Encoding.ASCII.GetBytes("lo")),
    ("1.3.6.1.2.1.2.2.1.2.2", 4, Encoding.ASCII.GetBytes("eth0")),
    ("1.3.6.1.2.1.4.1.0", 2, new byte[] { 1 }),
  };

  static byte[] Oid(string s) { var a = s.Split('.').Select(byte.Parse).ToArray(); return new[] { (byte) (a[0] * 40 + a[1]) }.Concat(a.Skip(2)).ToArray(); }
  static byte[] Tlv(int tag, params byte[][] parts) { var c = parts.SelectMany(p => p).ToArray(); return new[] { (byte) tag, (byte) c.Length }.Concat(c).ToArray(); }
  static int Compare(byte[] a, byte[] b) { for (int k = 0; k < Math.Min(a.Length, b.Length); k++) if (a[k] != b[k]) return a[k] - b[k]; return a.Length - b.Length; }
  static List<(int tag, byte[] c, byte[] raw)> Parse(byte[] d) {
    var l = new List<(int, byte[], byte[])>();
    for (int p = 0; p < d.Length; ) { int s = p, t = d[p++], n = d[p++]; if (n > 0x80) { int k = n & 0x7F; n = 0; while (k-- > 0) n = n << 8 | d[p++]; } l.Add((t, d.Skip(p).Take(n).ToArray(), d.Skip(s).Take(p + n - s).ToArray())); p += n; }
    return l;
  }

  // GET answers the values (noSuchName for an unknown OID), GETNEXT the next object, SET echoes what was set.
  static byte[] Answer(byte[] request) {
    var msg = Parse(Parse(request)[0].c); var pdu = Parse(msg[2].c);
    var binds = new List<byte[]>(); int err = 0, idx = 0, i = 0;
    foreach (var vb in Parse(pdu[3].c)) {
      i++; byte[] oid = Parse(vb.c)[0].c;
      var hit = Mib.FirstOrDefault(m => msg[2].tag == 0xA1 ? Compare(Oid(m.oid), oid) > 0 : Oid(m.oid).SequenceEqual(oid));
      if (msg[2].tag == 0xA3) binds.Add(vb.raw);
      else if (hit.oid == null) { if (err == 0) { err = 2; idx = i; } binds.Add(Tlv(0x30, Tlv(6, oid), Tlv(5))); }
      else binds.Add(Tlv(0x30, Tlv(6, Oid(hit.oid)), Tlv(hit.tag, hit.val)));
    }
    return Tlv(0x30, Tlv(2, msg[0].c), Tlv(4, msg[1].c), Tlv(0xA2, Tlv(2, pdu[0].c), Tlv(2, new[] { (byte) err }), Tlv(2, new[] { (byte) idx }), Tlv(0x30, binds.ToArray())));
  }

  static UdpClient UdpAgent() {
    var u = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0));
    Task.Run(() => { try { while (true) { IPEndPoint ep = null; var a = Answer(u.Receive(ref ep)); u.Send(a, a.Length, ep); } } catch (Exception) { } });
    return u;
  }

  static SnmpCore Manager(int port, int timeout = 5, bool tcp = false) {
    var m = new SnmpCore(null, new object());
    if (tcp) m.TS(true);
    m.SetTrapCommunity("public"); m.SetCommunity("127.0.0.1"); m.SetPort(port); m.SetSnmpVersionCode(2); m.HZ(timeout);
    return m;
  }

  static void Ask(SnmpCore m, params string[] oids) { foreach (var o in oids) { var vb = new VarBind(); vb.C(o); m.GetVarBinds().Add(vb); } }

  [Fact]
  public void GetsTwoValuesOverUdp() {
    using (var agent = UdpAgent()) {
      var m = Manager(((IPEndPoint) agent.Client.LocalEndPoint).Port);
      Ask(m, "1.3.6.1.2.1.1.1.0", "1.3.6.1.2.1.1.3.0");
      m.SendGetRequest();
      Assert.Equal("test agent", m.GetOidValue("1.3.6.1.2.1.1.1.0"));
      Assert.Equal("4242", m.GetOidValue("1.3.6.1.2.1.1.3.0"));
      m.Dispose();
    }
  }

  [Fact]
  public void TimesOutWhenNobodyAnswers() {
    using (var silent = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0))) {
      var m = Manager(((IPEndPoint) silent.Client.LocalEndPoint).Port, 1);
      Ask(m, "1.3.6.1.2.1.1.1.0");
      Assert.Equal(301, Assert.ThrowsAny<EngineException>(() => m.SendGetRequest()).M());
      m.Dispose();
    }
  }

  [Fact]
  public void GetsTwoValuesOverTcp() {
    var listener = new TcpListener(IPAddress.Loopback, 0);
    listener.Start();
    Task.Run(() => {
      using (var c = listener.AcceptTcpClient()) {
        var s = c.GetStream(); var head = new byte[2];
        while (s.Read(head, 0, 2) == 2) { var body = new byte[head[1]]; s.Read(body, 0, body.Length); var a = Answer(head.Concat(body).ToArray()); s.Write(a, 0, a.Length); }
      }
    });
    var m = Manager(((IPEndPoint) listener.LocalEndpoint).Port, 5, true);
    Ask(m, "1.3.6.1.2.1.1.1.0", "1.3.6.1.2.1.4.1.0");
    m.SendGetRequest();
    Assert.Equal("test agent", m.GetOidValue("1.3.6.1.2.1.1.1.0"));
    Assert.Equal("1", m.GetOidValue("1.3.6.1.2.1.4.1.0"));
    m.Dispose();
    listener.Stop();
  }

  [Fact]
  public void WalksATableAndSetsAValue() {
    using (var agent = UdpAgent()) {
      var m = Manager(((IPEndPoint) agent.Client.LocalEndPoint).Port);
      m.E("1.3.6.1.2.1.2.2.1.2");
      Assert.Equal(new[] { "lo", "eth0" }, m.GetVarBinds().Cast<VarBind>().Select(v => Encoding.ASCII.GetString(v.r())));
      m.GetVarBinds().Clear();
      var set = new VarBind(); set.C("1.3.6.1.2.1.4.1.0"); set.l(2); set.j(Encoding.ASCII.GetBytes("-300"));
      m.GetVarBinds().Add(set);
      m.SendSetRequest();
      Assert.Equal("-300", m.GetOidValue("1.3.6.1.2.1.4.1.0"));
      m.Dispose();
    }
  }

  [Fact]
  public void ReportsTheAgentsErrorAndAMissingOid() {
    using (var agent = UdpAgent()) {
      var m = Manager(((IPEndPoint) agent.Client.LocalEndPoint).Port);
      Ask(m, "1.3.6.1.2.1.1.1.0", "1.3.6.1.9.9.0");
      m.SendGetRequest();
      Assert.Equal("noSuchName", m.GetIncomingErrorName());
      Assert.Equal(2, m.GetIncomingErrorIndex());
      Assert.Equal(322, Assert.ThrowsAny<EngineException>(() => m.GetOidValue("1.3.6.1.2.1.1.5.0")).M());
      m.Dispose();
    }
  }
}
