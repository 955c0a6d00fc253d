using System;
using System.Threading.Tasks;
using CertificateTools;
using nsoftware.IPWorks;
using Xunit;

// The sync LDAP's engine (DirectoryClient), created as the component creates it, against AsyncLdapTests' BER peer on
// 127.0.0.1 (simple bind with password "pw", one search entry).
public class LdapTests {
  static DirectoryClient Engine(int port, LDAP ldap, string password) {
    DirectoryClient e = new DirectoryClient(ldap, new object());
    LoopbackPeer.SetField(ldap, "obj", e);
    e.SetSslStartMode(3); e.SetTimeout(10);
    e.SetHost("127.0.0.1"); e.SetPort(port); e.SetBaseDn("cn=admin,dc=test"); e.SetPassword(password);
    return e;
  }

  [Fact]
  public void BindsAndSearches() {
    int port; Task peer = AsyncLdapTests.Peer(out port);
    LDAP ldap = LoopbackPeer.Component<LDAP>();
    string entry = null;
    ldap.OnSearchResult += (s, a) => entry = a.DN;
    DirectoryClient e = Engine(port, ldap, "pw");
    e.Connect();                                           // LDAP.Bind
    Assert.Equal(0, e.GetLastResultCode());
    e.SetBaseDn("dc=test");
    e.Search("(cn=ann)");
    e.Unbind();
    Assert.Equal("cn=ann,dc=test", entry);
    Assert.True(peer.Wait(10000));
  }

  [Fact]
  public void WrongPasswordGives49() {
    int port; AsyncLdapTests.Peer(out port);
    LDAP ldap = LoopbackPeer.Component<LDAP>();
    int result = -1;
    ldap.OnResult += (s, a) => result = a.ResultCode;
    Engine(port, ldap, "bad").Connect();
    Assert.Equal(49, result);
  }
}
