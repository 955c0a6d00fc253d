using System;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using Records;
using Xunit;

// SNMPv3 (user-based security) through the engines: the key localization against RFC 3414's vectors, and a discovery
// and an authenticated, encrypted inform from SNMPTCPMgr's engine to SNMPTCPTrapMgr's, whose component answers it.
public class V3Tests {
  [Fact]
  public void LocalizesKeysAsRfc3414() {
    var p = new CryptoProvider();
    p.AuthPassword = Encoding.ASCII.GetBytes("maplesyrup"); p.EngineId = new byte[] { 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 2 };
    p.ConfiguredAuthProtocol = 1;
    Assert.Equal("526F5EED9FCCE26F8964C2930787D82B", ByteArrayHelper.ToHex(p.GetAuthKey()));
    p.ConfiguredAuthProtocol = 2;
    Assert.Equal("6695FEBC9288E36282235FC7151F128497B38F3F", ByteArrayHelper.ToHex(p.GetAuthKey()));
  }

  [Fact]
  public void InformsTheTrapManagerWithAuthAndPrivacy() {
    var mgr = SnmpManagerTests.Bare<nsoftware.DraviNix.SNMPTCPTrapMgr>();
    var trapEngine = SnmpManagerTests.Wire(mgr, new SnmpV3Session(mgr, new object()));
    var got = new TaskCompletionSource<int>();
    mgr.OnInformRequest += (s, e) => { e.Respond = true; got.TrySetResult(e.SecurityLevel); };
    var engineId = Encoding.ASCII.GetBytes("trapmanager1");
    trapEngine.SetLocalEngineIdB(engineId);
    trapEngine.DoAddEngine(engineId, 3, 100);
    trapEngine.DoAddUser("alice", engineId, 2, "authpass1", 2, "privpass1");
    nsoftware.DraviNix.SNMPTCPTrapMgrCacheEntryEventArgs cached = null;
    mgr.OnCacheEntry += (s, e) => cached = e;
    trapEngine.ShowCache();
    Assert.Equal(new object[] { 3, "alice", "SHA1", "AES" }, new object[] { cached.EngineBoots, cached.User, cached.AuthenticationProtocol, cached.EncryptionAlgorithm });
    var free = new TcpListener(IPAddress.Loopback, 0); free.Start(); int port = ((IPEndPoint) free.LocalEndpoint).Port; free.Stop();
    trapEngine.SetLocalHost("127.0.0.1"); trapEngine.SetLocalPort(port); trapEngine.SetActive(true);

    var m = new SnmpV2Session(null, new object());
    m.SetRemoteHost("127.0.0.1"); m.SetPort(port); m.SetTimeout(5);
    m.SetSnmpVersionCode(3); m.SetSecurityName("alice"); m.SetAuthProtocol(2); m.SetAuthPassword("authpass1"); m.SetPrivProtocol(2); m.SetPrivPassword("privpass1");
    m.SendSecureRequest();
    Assert.Equal(engineId, m.GetRemoteEngineId());
    var vb = new VarBind(); vb.SetOid("1.3.6.1.2.1.1.5.0"); vb.SetObjectType(4); vb.SetValue(Encoding.ASCII.GetBytes("hello"));
    m.GetVarBinds().Add(vb);
    m.SendGetBulkRequest();
    Assert.True(got.Task.Wait(5000));
    Assert.Equal(2, got.Task.Result);
    Assert.Equal("hello", m.GetOidValue("1.3.6.1.2.1.1.5.0"));
    m.Dispose();
    trapEngine.SetActive(false);
  }
}
