using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using Records;
using Xunit;

// Drives the engines the components build (SnmpCore for SNMPMgr, SnmpV2Session for SNMPTCPMgr, SnmpV3Session for
// SNMPTCPTrapMgr) against a small SNMP agent, or a silent peer, started here on 127.0.0.1.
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

  // A component without its constructor (whose licence check refuses), joined to the engine it builds, so the engine's
  // events reach the component's own Fire methods and events.
  internal static T Bare<T>() => (T) System.Runtime.Serialization.FormatterServices.GetUninitializedObject(typeof(T));
  internal static E Wire<E>(object component, E engine) { component.GetType().GetField("obj", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).SetValue(component, engine); return engine; }

  static SnmpCore Manager(int port, int timeout = 5, bool tcp = false, object owner = null) {
    var m = tcp ? new SnmpV2Session(owner, new object()) : new SnmpCore(owner, new object());
    if (owner != null) Wire(owner, m);
    m.SetTrapCommunity("public"); m.SetRemoteHost("127.0.0.1"); m.SetPort(port); m.SetSnmpVersionCode(2); m.SetTimeout(timeout);
    return m;
  }

  static void Ask(SnmpCore m, params string[] oids) { foreach (var o in oids) { var vb = new VarBind(); vb.SetOid(o); m.GetVarBinds().Add(vb); } }

  [Fact]
  public void GetsTwoValuesOverUdp() {
    using (var agent = UdpAgent()) {
      var mgr = Bare<nsoftware.DraviNix.SNMPMgr>();
      var responses = new List<int>();
      mgr.OnResponse += (s, e) => responses.Add(e.ErrorStatus);
      var m = Manager(((IPEndPoint) agent.Client.LocalEndPoint).Port, owner: mgr);
      Ask(m, "1.3.6.1.2.1.1.1.0", "1.3.6.1.2.1.1.3.0");
      m.SendGetRequest();
      Assert.Equal("test agent", m.GetOidValue("1.3.6.1.2.1.1.1.0"));
      Assert.Equal("4242", m.GetOidValue("1.3.6.1.2.1.1.3.0"));
      Assert.Equal(new[] { 0 }, responses);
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

  // A TCP peer on 127.0.0.1 that answers each request as the agent does, or never answers.
  static TcpListener TcpAgent(bool answers) {
    var listener = new TcpListener(IPAddress.Loopback, 0);
    listener.Start();
    Task.Run(() => {
      using (var c = listener.AcceptTcpClient()) {
        var s = c.GetStream(); var head = new byte[2];
        while (s.Read(head, 0, 2) == 2) { var body = new byte[head[1]]; s.Read(body, 0, body.Length); var a = Answer(head.Concat(body).ToArray()); if (answers) s.Write(a, 0, a.Length); }
      }
    });
    return listener;
  }

  [Fact]
  public void GetsTwoValuesOverTcp() {
    var listener = TcpAgent(true);
    var mgr = Bare<nsoftware.DraviNix.SNMPTCPMgr>();
    string connected = null;
    mgr.OnConnected += (s, e) => connected = e.RemoteAddress + " " + e.StatusCode;
    var m = Manager(((IPEndPoint) listener.LocalEndpoint).Port, 5, true, mgr);
    Ask(m, "1.3.6.1.2.1.1.1.0", "1.3.6.1.2.1.4.1.0");
    m.SendGetRequest();
    Assert.Equal("test agent", m.GetOidValue("1.3.6.1.2.1.1.1.0"));
    Assert.Equal("1", m.GetOidValue("1.3.6.1.2.1.4.1.0"));
    Assert.Equal("127.0.0.1 0", connected);
    m.Dispose();
    listener.Stop();
  }

  [Fact]
  public void TimesOutOverTcpWhenNobodyAnswers() {
    var listener = TcpAgent(false);
    var m = Manager(((IPEndPoint) listener.LocalEndpoint).Port, 1, true);
    Ask(m, "1.3.6.1.2.1.1.1.0");
    Assert.Equal(301, Assert.ThrowsAny<EngineException>(() => m.SendGetRequest()).M());
    m.Dispose();
    listener.Stop();
  }

  // SNMPTCPTrapMgr's engine listens on TCP; a v2c linkDown trap sent to it reaches the component's OnTrap event.
  [Fact]
  public void TheTcpTrapManagerRaisesTheTrapEvent() {
    var mgr = Bare<nsoftware.DraviNix.SNMPTCPTrapMgr>();
    var engine = Wire(mgr, new SnmpV3Session(mgr, new object()));
    var got = new TaskCompletionSource<nsoftware.DraviNix.SNMPTCPTrapMgrTrapEventArgs>();
    mgr.OnTrap += (s, e) => got.TrySetResult(e);
    var free = new TcpListener(IPAddress.Loopback, 0); free.Start(); int port = ((IPEndPoint) free.LocalEndpoint).Port; free.Stop();
    engine.SetLocalHost("127.0.0.1"); engine.SetLocalPort(port); engine.SetActive(true);
    using (var c = new TcpClient("127.0.0.1", port)) {
      var trap = Tlv(0x30, Tlv(2, new byte[] { 1 }), Tlv(4, Encoding.ASCII.GetBytes("public")), Tlv(0xA7, Tlv(2, new byte[] { 7 }), Tlv(2, new byte[] { 0 }), Tlv(2, new byte[] { 0 }),
        Tlv(0x30, Tlv(0x30, Tlv(6, Oid("1.3.6.1.2.1.1.3.0")), Tlv(0x43, new byte[] { 0x10, 0x92 })), Tlv(0x30, Tlv(6, Oid("1.3.6.1.6.3.1.1.4.1.0")), Tlv(6, Oid("1.3.6.1.6.3.1.1.5.3"))))));
      c.GetStream().Write(trap, 0, trap.Length);
      Assert.True(got.Task.Wait(5000));
    }
    var t = got.Task.Result;
    Assert.Equal("1.3.6.1.6.3.1.1.5.3", t.TrapOID);
    Assert.Equal(4242, t.TimeStamp);
    Assert.Equal("public", t.Community);
    Assert.Equal(2, t.SNMPVersion);
    engine.SetActive(false);
  }

  [Fact]
  public void TheComponentsRefuseWithoutALicence() {
    Assert.Throws<System.ComponentModel.LicenseException>(() => new nsoftware.DraviNix.SNMPMgr());
    Assert.Throws<System.ComponentModel.LicenseException>(() => new nsoftware.DraviNix.SNMPTCPMgr());
    Assert.Equal(9999, Assert.Throws<EngineException>(() => new nsoftware.DraviNix.SNMPTCPTrapMgr("any key")).M());
  }

  [Fact]
  public void WalksATableAndSetsAValue() {
    using (var agent = UdpAgent()) {
      var m = Manager(((IPEndPoint) agent.Client.LocalEndPoint).Port);
      m.Walk("1.3.6.1.2.1.2.2.1.2");
      Assert.Equal(new[] { "lo", "eth0" }, m.GetVarBinds().Cast<VarBind>().Select(v => Encoding.ASCII.GetString(v.GetValue())));
      m.GetVarBinds().Clear();
      var set = new VarBind(); set.SetOid("1.3.6.1.2.1.4.1.0"); set.SetObjectType(2); set.SetValue(Encoding.ASCII.GetBytes("-300"));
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
