/*
 * Runs a TLS or plain TCP server on top of TElSimpleSSLServer Y and forwards its events to the
 * owning WXM (ddk) as Fire* calls, with each connection identified by its client thread id.
 * Settings can be set through the typed setters or by name through R and Wh; they sit in fields
 * and on Y until DD starts the listener. DD copies the certificates in ddl into ddn, applies
 * client authentication, the session pool and remote signing, then sets Y.Active. The extension
 * string dds is applied separately to each connection as it negotiates. qR pins one connection
 * into ddw and ddx, which CY and qM then need.
 */
using System;
using sl;
using lV;
using sbx200m;


namespace sbx200m
{
  public class WXD : lA
  {
    /// <summary>
    /// The wrapped server. Host, Port, timeouts and the other plain properties read and write it
    /// directly, so they take effect when DD activates it.
    /// </summary>
    protected SBSSLServer.TElSimpleSSLServer Y;
    protected SBSessionPool.TElSessionPool ddj;
    /// <summary>
    /// Receives every event. It is set only by WA when the owner is a WXM; while it is null, each
    /// handler does nothing and leaves its ref results unchanged.
    /// </summary>
    protected WXM ddk;
    /// <summary>
    /// Internal certificate list. It is created in the constructor and never replaced; N copies
    /// into it.
    /// </summary>
    protected kk ddl;
    /// <summary>
    /// Either points at ddl or is null. N keeps it that way, and q returns it.
    /// </summary>
    protected kk ddm;
    /// <summary>
    /// Store that DD fills from ddl before starting. DA clears it.
    /// </summary>
    protected SBCustomCertStorage.TElMemoryCertStorage ddn;
    protected eF ddo;
    protected VZ ddp;
    protected Zp ddq;
    /// <summary>
    /// Dual-stack flag, copied to Y.SocketSettings in DD and exposed through the m property.
    /// </summary>
    protected bool ddr;
    /// <summary>
    /// Extension list such as "+psk,-heartbeat", parsed by handler a for each connection.
    /// </summary>
    protected string dds;
    /// <summary>
    /// Client authentication mode: 0 is off, 1 requests a certificate, and any other value requires
    /// one (see DD).
    /// </summary>
    protected int ddt;
    /// <summary>
    /// Set by the SSL error handler: 1 if the error came from the remote side, otherwise 0.
    /// </summary>
    protected int ddu;
    /// <summary>
    /// Set by the SSL error handler: 2 for a fatal error, otherwise 1. The constructor starts it at
    /// 1.
    /// </summary>
    protected int ddv;
    /// <summary>
    /// Connection pinned by qR. It stays null until then, and the PSK hint accessors throw while it
    /// is null.
    /// </summary>
    protected WXX ddw;
    /// <summary>
    /// DER copies of the pinned connection's certificates, rebuilt by each qR.
    /// </summary>
    protected kk ddx;



    protected virtual void Mp(Object sender)
    {
      WXD self = this;
      if (ddk!=null) ddk.FireTLSEstablished(self.q(sender));
    }

    protected virtual void WY(Object sender, SBUtils.TSBCloseReason reason)
    {
      WXD self = this;
      if (ddk!=null) ddk.FireTLSShutdown(self.q(sender));
    }

    /// <summary>
    /// Lets the owner veto an incoming socket. The handler gets the accept flag in a bool array,
    /// and whatever it leaves there is written back to accept.
    /// </summary>
    protected virtual void n(Object sender, SBSocket.TElSocket socket, ref bool accept)
     {
        if (ddk != null)
        {
            bool[] acceptBox = lj.Mu(accept);
            ddk.FireAccept(socket.RemoteIPAddress, socket.Port, acceptBox);
            accept = lj.MV(acceptBox);
        }
     }

    protected virtual void t(Object sender, long connectionId, SBSocket.TElSocket socket)
     {
        if (ddk!=null) ddk.FireConnect(connectionId, socket.RemoteIPAddress, socket.Port);
     }

    protected virtual void Mn(Object sender)
    {
      WXD self = this;
      if (ddk!=null) ddk.FireDisconnect(self.q(sender));
    }

    /// <summary>
    /// Records fatal and remote into ddv and ddu before firing. An owner that reads CM or CC inside
    /// the error event therefore sees this error's values.
    /// </summary>
    protected virtual void n(Object sender, int errorCode, bool fatal, bool remote)
    {
      WXD self = this;
      if (fatal) ddv=2;
            else ddv=1;
      if (remote) ddu=1;
            else ddu=0;
      if (ddk!=null) ddk.FireError(self.q(sender), errorCode, "TLS connection error " + lj.DD(errorCode) + " (0x" + lj.y(errorCode, 8) + ") (fatal: " + lj.DY(fatal) + ", remote: " + lj.DY(remote) + ")");
    }

    protected virtual void C(Object sender, long connectionId, byte[] data)
    {
      if (ddk!=null) ddk.FireData(connectionId, data);
    }

    /// <summary>
    /// Only the certificate being checked as the leaf goes to the owner: either it has no chain, or
    /// it is the chain's first element. The answer defaults to false, so the leaf is cvInvalid
    /// unless the handler sets true. Other chain members are marked cvOk without asking.
    /// </summary>
    protected virtual void t(Object sender, SBX509.TElX509Certificate certificate, ref SBX509.TSBCertificateValidity validity, ref int reason)
    {
      WXD self = this;
      if (certificate.Chain != null?certificate.Chain[0].Equals(certificate):true)
       {
        bool[] accept = lj.Mu(false);
        if (ddk!=null) ddk.FireCertificateValidate(self.q(sender), accept);
        if (lj.MV(accept)) validity=SBX509.TSBCertificateValidity.cvOk;
              else validity=SBX509.TSBCertificateValidity.cvInvalid;
       }
            else validity=SBX509.TSBCertificateValidity.cvOk;
    }

    protected void b(Object sender, Exception error) { el.c(error, "Server listener error"); }

    /// <summary>
    /// Resolves a pre-shared key. The identity is decoded from UTF-8, and the current key and suite
    /// are passed as strings in string arrays that the handler may overwrite. They are then
    /// converted back; if either conversion throws, the key becomes an empty array and the suite
    /// becomes 0.
    /// </summary>
    protected virtual void T(Object sender, byte[] identity, ref byte[] key, ref int cipherSuite)
    {
      WXD self = this;
      if (ddk!=null)
       {
        string[] keyBox = lj.Me(lj.n(key, 0, (key!=null?key.Length:0)));
        string[] suiteBox = lj.Me(jB.v(cipherSuite));
        ddk.FireTLSPSK(self.q(sender), SBStrUtils.__Global.UTF8ToStr(identity), keyBox, suiteBox);
        try {
              key=lj.DQ(lj.Ml(keyBox));
              cipherSuite=jB.K(lj.Ml(suiteBox));
            } catch(Exception)
            {
              key=SBUtils.__Global.EmptyArray();
              cipherSuite=0;
            }
       }
    }

    /// <summary>
    /// Applies dds to one connection's extension set while it is being prepared. Commas are turned
    /// into semicolons before splitting. A leading '+' enables an item, '-' disables it, '*' leaves
    /// it as is, and items with any other prefix are skipped. After the sign is dropped, anything
    /// from '(' onward is cut off and names are matched in lower case. Example: "+PSK,-heartbeat"
    /// enables PreSharedKey and disables Heartbeat.
    /// </summary>
    protected void a(Object sender, SBSSLCommon.TSBSSLExtensionDisposition disposition)
    {
      if (!(sender is SBSSLServer.TElSimpleSSLServerThread)) return;
      if (dds == null?true:dds.Length==0) return;
      SBSSLServer.TElSSLServer server = (sender as SBSSLServer.TElSimpleSSLServerThread).SSLServer;
      if (server == null) return;
      string item = SBStrUtils.__Global.StringReplace(dds, ",", ";");
      string[] items = SBStrUtils.__Global.StringSplit(item, ';', true);
      int mode = 0;
      for(int index = 0; index < (items!=null?items.Length:0); index++)
       {
        item=items[index];
        if (item[lj.J()] == '-') mode=-1;
                    else if (item[lj.J()] == '+') mode=1;
                    else if (item[lj.J()] == '*') mode=0;
                    else continue;
        item = SBStrUtils.__Global.StringSubstring(item, 1);
        int parenPos = SBStrUtils.__Global.StringIndexOf(item,'(');
        string parameters;
        if (parenPos >= 0)
         {
          parameters = SBStrUtils.__Global.StringSubstring(item, parenPos);
          item = SBStrUtils.__Global.StringSubstring(item, 0, parenPos - 0);
         }
                    else parameters = "";
        item = SBStrUtils.__Global.StringToLower(item);
        if (SBStrUtils.__Global.StringEquals(item, "ecpoints"))
         {
          if (mode == 1) server.Extensions.ECPoints.Enabled=true;
                    else if (mode == -1) server.Extensions.ECPoints.Enabled=false;
         }
                    else if (SBStrUtils.__Global.StringEquals(item, "reninfo"))
         {
          if (mode == 1) server.Extensions.RenegotiationInfo.Enabled=true;
                    else if (mode == -1) server.Extensions.RenegotiationInfo.Enabled=false;
         }
                    else if (SBStrUtils.__Global.StringEquals(item, "mfl"))
         {
          // If the peer did not send max fragment length, the extension is switched off whatever
          // the mode. This can undo the "+mfl" pre-enable done in DD.
          if (server.PeerExtensions.MaxFragmentLength.Enabled == false) server.Extensions.MaxFragmentLength.Enabled=false;
                          else if (mode == 1) server.Extensions.MaxFragmentLength.Enabled=true;
                          else if (mode == -1) server.Extensions.MaxFragmentLength.Enabled=false;
         }
                    else if (SBStrUtils.__Global.StringEquals(item, "strictcert"))
         {
          if (mode == 1) server.Extensions.StrictCertRequest=true;
                    else if (mode == -1) server.Extensions.StrictCertRequest=false;
         }
                    else if (SBStrUtils.__Global.StringEquals(item, "psk"))
         {
          if (mode == 1) server.Extensions.PreSharedKey.Enabled=true;
                    else if (mode == -1) server.Extensions.PreSharedKey.Enabled=false;
         }
                    else if (SBStrUtils.__Global.StringEquals(item, "keyshare"))
         {
          if (mode == 1) server.Extensions.KeyShare.Enabled=true;
                    else if (mode == -1) server.Extensions.KeyShare.Enabled=false;
         }
                    else if (SBStrUtils.__Global.StringEquals(item, "cas"))
         {
          if (mode == 1) server.Extensions.CertificateAuthorities.Enabled=true;
                    else if (mode == -1) server.Extensions.CertificateAuthorities.Enabled=false;
         }
                    else if (SBStrUtils.__Global.StringEquals(item, "certstatus"))
         {
          if (mode == 1) server.Extensions.CertificateStatus.Enabled=true;
                    else if (mode == -1) server.Extensions.CertificateStatus.Enabled=false;
         }
                    else if (SBStrUtils.__Global.StringEquals(item, "trunchmac"))
         {
          if (mode == 1) server.Extensions.TruncatedHMAC.Enabled=true;
                    else if (mode == -1) server.Extensions.TruncatedHMAC.Enabled=false;
         }
                    else if (SBStrUtils.__Global.StringEquals(item, "eccurves"))
         {
          if (mode == 1) server.Extensions.ECCurves.Enabled=true;
                    else if (mode == -1) server.Extensions.ECCurves.Enabled=false;
         }
                    else if (SBStrUtils.__Global.StringEquals(item, "stateless"))
         {
          if (mode == 1) server.Extensions.StatelessTLS=true;
                    else if (mode == -1) server.Extensions.StatelessTLS=false;
         }
                    else if (SBStrUtils.__Global.StringEquals(item, "hashtypes"))
         {
          if (mode == 1) server.Extensions.CertHashTypes.Enabled=true;
                    else if (mode == -1) server.Extensions.CertHashTypes.Enabled=false;
         }
                    else if (SBStrUtils.__Global.StringEquals(item, "heartbeat"))
         {
          if (mode == 1) server.Extensions.Heartbeat.Enabled=true;
                    else if (mode == -1) server.Extensions.Heartbeat.Enabled=false;
         }
                    else if (SBStrUtils.__Global.StringEquals(item, "sigalgs"))
         {
          if (mode == 1) server.Extensions.SignatureAlgorithms.Enabled=true;
                    else if (mode == -1) server.Extensions.SignatureAlgorithms.Enabled=false;
         }
                    else if (SBStrUtils.__Global.StringEquals(item, "srp"))
         {
          if (mode == 1) server.Extensions.SRP.Enabled=true;
                    else if (mode == -1) server.Extensions.SRP.Enabled=false;
         }
                    else if (SBStrUtils.__Global.StringEquals(item, "ems"))
         {
          if (mode == 1) server.Extensions.ExtendedMasterSecret.Enabled=true;
                    else if (mode == -1) server.Extensions.ExtendedMasterSecret.Enabled=false;
         }
                    else if (SBStrUtils.__Global.StringEquals(item, "versions"))
         {
          if (mode == 1) server.Extensions.SupportedVersions.Enabled=true;
                    else if (mode == -1) server.Extensions.SupportedVersions.Enabled=false;
         }
                    else if (SBStrUtils.__Global.StringEquals(item, "cookie"))
         {
          if (mode == 1) server.Extensions.Cookie.Enabled=true;
                    else if (mode == -1) server.Extensions.Cookie.Enabled=false;
         }
                    else if (SBStrUtils.__Global.StringEquals(item, "appproto"))
         {
          if (mode == 1) server.Extensions.AppLayerProtocolNegotiation.Enabled=true;
                    else if (mode == -1) server.Extensions.AppLayerProtocolNegotiation.Enabled=false;
         }
                    else if (SBStrUtils.__Global.StringEquals(item, "oidfilters"))
                    if (mode == 1) server.Extensions.OIDFilters.Enabled=true;
                    else if (mode == -1) server.Extensions.OIDFilters.Enabled=false;
       }
    }

    /// <summary>
    /// On received extensions with disposition 0, joins the server names the peer sent with single
    /// spaces. The result is reported as the "TLSExtensions.ServerName" notification for that
    /// connection.
    /// </summary>
    protected void T(Object sender, SBSSLCommon.TSBSSLExtensionDisposition disposition)
    {
      WXD self = this;
      if (!(sender is SBSSLServer.TElSimpleSSLServerThread)) return;
      SBSSLServer.TElSSLServer server = (sender as SBSSLServer.TElSimpleSSLServerThread).SSLServer;
      if (server == null) return;
      if (disposition == 0 && server.PeerExtensions.ServerName.Enabled)
       {
        string names = lj.I();
        for(int index = 0; index <= server.PeerExtensions.ServerName.Count - 1; index++)
         {
          if (lj.MA(names)) names = server.PeerExtensions.ServerName.GetName(index).Name;
                      else names = names + " " + server.PeerExtensions.ServerName.GetName(index).Name;
         }
        if (!lj.MA(names)) self.J(self.q(sender), "TLSExtensions.ServerName", names);
       }
    }

    /// <summary>
    /// Remote signing. The data goes to the owner as a string, with a parameter string starting
    /// "InputIsHash=0" or "=1". RSA adds its scheme, for example ";Scheme=PSS;SaltSize=..." for
    /// PSS. The operation name is empty, and the signature is read back from the array. Any
    /// exception yields an empty result.
    /// </summary>
    protected virtual void i(Object sender, long connectionId, SBPublicKeyCrypto.TElPublicKeyMaterial keyMaterial, SBPublicKeyCrypto.TElPublicKeyCrypto crypto, byte[] data, ref byte[] result)
    {
      if (ddk!=null)
       {
        try {
              string dataHex = lj.n(data, 0, (data!=null?data.Length:0));
              string pars = "";
              string hashAlgorithm;
              if (crypto!=null)
                            {
                hashAlgorithm = Zk.Dp(crypto.HashAlgorithm);
                if (crypto.InputIsHash) pars="InputIsHash=1";
                              else pars="InputIsHash=0";
                          if (crypto is SBPublicKeyCrypto.TElRSAPublicKeyCrypto)
                          
                          if ((crypto as SBPublicKeyCrypto.TElRSAPublicKeyCrypto).CryptoType == SBPublicKeyCrypto.TSBRSACryptoType.ctSSL3) pars += ";Scheme=SSL3";
                                    else if ((crypto as SBPublicKeyCrypto.TElRSAPublicKeyCrypto).CryptoType == SBPublicKeyCrypto.TSBRSACryptoType.ctPSS) pars += ";Scheme=PSS;SaltSize=" + lj.DD((crypto as SBPublicKeyCrypto.TElRSAPublicKeyCrypto).SaltSize) + ";TrailerField=" + lj.DD((crypto as SBPublicKeyCrypto.TElRSAPublicKeyCrypto).TrailerField) + ";MGFAlgorithm=" + lj.DD((crypto as SBPublicKeyCrypto.TElRSAPublicKeyCrypto).MGFAlgorithm) + ";StrLabel=" + (crypto as SBPublicKeyCrypto.TElRSAPublicKeyCrypto).StrLabel;
                                    else pars += ";Scheme=PKCS1";
                      }
                    else hashAlgorithm = "";
              string[] signature = lj.Me("");
              ddk.FireExternalSign(connectionId, "", hashAlgorithm, pars, dataHex, signature);
              result=lj.DQ(lj.Ml(signature));
            } catch(Exception)
            {
              result=SBUtils.__Global.EmptyArray();
            }
       }
    }

    /// <summary>
    /// Remote decryption goes through the same FireExternalSign event with the operation "decrypt".
    /// Only RSA gets "Scheme=PKCS1", and an exception yields an empty result.
    /// </summary>
    protected virtual void F(Object sender, long connectionId, SBPublicKeyCrypto.TElPublicKeyMaterial keyMaterial, SBPublicKeyCrypto.TElPublicKeyCrypto crypto, byte[] data, ref byte[] result)
    {
      if (ddk!=null)
       {
        try {
              string dataHex = lj.n(data, 0, (data!=null?data.Length:0));
              string pars;
              if (crypto is SBPublicKeyCrypto.TElRSAPublicKeyCrypto) pars="Scheme=PKCS1";
                        else pars="";
              string[] decrypted = lj.Me("");
              ddk.FireExternalSign(connectionId, "decrypt", "", pars, dataHex, decrypted);
              result=lj.DQ(lj.Ml(decrypted));
            } catch(Exception)
            {
              result=SBUtils.__Global.EmptyArray();
            }
       }
    }

    /// <summary>
    /// Maps an event sender to its connection id. Any sender that is not a client thread gives -1.
    /// </summary>
    protected long q(Object sender)
    {
      if (sender is SBTCPServer.TElTCPServerClientThread) return (sender as SBTCPServer.TElTCPServerClientThread).ThreadId;
            else return -1;
    }

    /// <summary>
    /// Guard used by the per-connection methods: throws code 1048579 when Y is not active.
    /// </summary>
    protected void r()
    {
      if (!Y.Active) lj.H(1048579, "The server is not active");
    }

    /// <summary>
    /// Notification details take the form "&lt;connectionId&gt;|&lt;value&gt;".
    /// </summary>
    protected void J(long connectionId, string eventId, string value)
    {
      if (ddk!=null)
       {
        string details = lj.DA(connectionId) + "|" + value;
        ddk.FireNotification(eventId, details);
       }
    }

    /// <summary>
    /// Factory for Y, called once in the constructor. A subclass can override it to supply a
    /// derived server.
    /// </summary>
    protected virtual SBSSLServer.TElSimpleSSLServer DW() { return new SBSSLServer.TElSimpleSSLServer(); }

    protected virtual void WA(Object owner, Object param)
    {
      if (owner is WXM) ddk=(WXM)owner;
    }

    public bool w() { return Y.Active; }
    public string T() { return Y.Host; }
    public void c(string value) { Y.Host=value; }
    public string a() { return Y.CommonName; }
    public void P(string value) { Y.CommonName=value; }
    public int o() { return Y.Port; }
    public void b(int value) { Y.Port=value; }
    public int v() { return Y.BoundPort; }
    public kk q() { return ddm; }
    /// <summary>
    /// Replaces the certificate list. Passing ddl itself, or the current ddm, does nothing. A
    /// non-null value is copied into ddl, and ddm points back at ddl. Null clears ddl and sets ddm
    /// to null.
    /// </summary>
    public void N(kk value)
    {
      if (value != ddm && value != ddl)
       if (value!=null)
         {
         ddl.Wn(value);
         ddm = ddl;
         }
            else
         {
         ddl.Clear();
         ddm = null;
         }
    }

    public bool f() { return Y.UseTLS; }
    public void v(bool value) { Y.UseTLS=value; }
    public int K() { return Y.PortRangeFrom; }
    public void y(int value) { Y.PortRangeFrom=value; }
    public int J() { return Y.PortRangeTo; }
    public void K(int value) { Y.PortRangeTo=value; }
    public int I() { return Y.SessionTimeout; }
    public void x(int value) { Y.SessionTimeout=value; }
    public int U() { return Y.HandshakeTimeout; }
    public void E(int value) { Y.HandshakeTimeout=value; }
    public eY z() { return ddo; }
    public VZ Cr() { return ddp; }
    public int CC() { return ddu; }
    public void w(int value) { ddu=value; }
    public int CM() { return ddv; }
    public void z(int value) { ddv=value; }
    public WXX CD() { return ddw; }
    public kk CB() { return ddx; }
    public Zp Cw() { return ddq; }
    public bool CG() { return ddr; }
    public void qt(bool value) { ddr=value; }
    public string Cl() { return dds; }
    public void qq(string value) { dds=value; }
    public int CT() { return ddt; }
    public void qD(int value) { ddt=value; }
    /// <summary>
    /// Reads the PSK identity hint of the pinned connection's SSL server. It throws when nothing is
    /// pinned (1048579) or when no thread matches the pinned id (1048577).
    /// </summary>
    public string CY()
     {
      string hint = lj.I();
      if (ddw == null) lj.H(1048579, "This operation requires a client entry to be pinned");
      SBSSLServer.TElSimpleSSLServerThread thread = Y.GetClientThreadByID((int)ddw.x()) as SBSSLServer.TElSimpleSSLServerThread;
      if (thread == null) lj.H(1048577, "Cannot find a connection with the specified connectionID");
      if (thread.Server != null && thread.Server.Extensions != null) hint = thread.Server.Extensions.PSKIdentityHint;
      return hint;
     }
    public void qM(string value)
     {
      if (ddw == null) lj.H(1048579, "This operation requires a client entry to be pinned");
      SBSSLServer.TElSimpleSSLServerThread thread = Y.GetClientThreadByID((int)ddw.x()) as SBSSLServer.TElSimpleSSLServerThread;
      if (thread == null) lj.H(1048577, "Cannot find a connection with the specified connectionID");
      if (thread.Server != null && thread.Server.Extensions != null) thread.Server.Extensions.PSKIdentityHint=value;
     }

    /// <summary>
    /// Reads a setting by name, ignoring case, and formats it through MG().WZ. Names not listed
    /// here go to the base class.
    /// </summary>
    protected override string Wh(string name)
    {
      WXD self = this;
      if (SBStrUtils.__Global.StringEquals(name, "Host", true)) return MG().WZ(self.T());
                else if (SBStrUtils.__Global.StringEquals(name, "WebsiteName", true)) return MG().WZ(self.a());
                else if (SBStrUtils.__Global.StringEquals(name, "Port", true)) return MG().WZ(self.o());
                else if (SBStrUtils.__Global.StringEquals(name, "UseTLS", true)) return MG().WZ(self.f());
                else if (SBStrUtils.__Global.StringEquals(name, "PortRangeFrom", true)) return MG().WZ(self.K());
                else if (SBStrUtils.__Global.StringEquals(name, "PortRangeTo", true)) return MG().WZ(self.J());
                else if (SBStrUtils.__Global.StringEquals(name, "SessionTimeout", true)) return MG().WZ(self.I());
                else if (SBStrUtils.__Global.StringEquals(name, "HandshakeTimeout", true)) return MG().WZ(self.U());
                else if (SBStrUtils.__Global.StringEquals(name, "TLSExtensions", true)) return MG().WZ(self.Cl());
                else if (SBStrUtils.__Global.StringEquals(name, "ClientAuth", true)) return MG().WZ(self.CT());
                else if (SBStrUtils.__Global.StringEquals(name, "DualStack", true)) return MG().WZ(self.m);
                else if (SBStrUtils.__Global.StringEqualsIgnoreCase(name, "PreSharedIdentityHint")) return MG().WZ(self.CY());
                else return base.Wh(name);
    }

    /// <summary>
    /// Writes a setting by name, ignoring case. Numbers and booleans are parsed through MG(); the
    /// second argument is 443 for Port, true for UseTLS, and the current value for the others.
    /// Unknown names go to the base class.
    /// </summary>
    protected override void R(string name, string value)
    {
      WXD self = this;
      if (SBStrUtils.__Global.StringEquals(name, "Host", true)) self.c(MG().d(value));
                else if (SBStrUtils.__Global.StringEquals(name, "WebsiteName", true)) self.P(MG().d(value));
                else if (SBStrUtils.__Global.StringEquals(name, "Port", true)) self.b(MG().WF(value, 443));
                else if (SBStrUtils.__Global.StringEquals(name, "UseTLS", true)) self.v(MG().J(value, true));
                else if (SBStrUtils.__Global.StringEquals(name, "PortRangeFrom", true)) self.y(MG().WF(value, Y.PortRangeFrom));
                else if (SBStrUtils.__Global.StringEquals(name, "PortRangeTo", true)) self.K(MG().WF(value, Y.PortRangeTo));
                else if (SBStrUtils.__Global.StringEquals(name, "SessionTimeout", true)) self.x(MG().WF(value, Y.SessionTimeout));
                else if (SBStrUtils.__Global.StringEquals(name, "HandshakeTimeout", true)) self.E(MG().WF(value, Y.HandshakeTimeout));
                else if (SBStrUtils.__Global.StringEquals(name, "TLSExtensions", true)) self.qq(MG().d(value));
                else if (SBStrUtils.__Global.StringEquals(name, "ClientAuth", true)) self.qD(MG().WF(value, self.CT()));
                else if (SBStrUtils.__Global.StringEquals(name, "DualStack", true)) self.m = MG().J(value, self.m);
                else if (SBStrUtils.__Global.StringEqualsIgnoreCase(name, "PreSharedIdentityHint")) self.qM(MG().d(value));
                else base.R(name, value);
    }

    /// <summary>
    /// WA runs first so that ddk is known before any handler is attached. ddm starts as ddl, and
    /// ddv starts at 1.
    /// </summary>
    public WXD(object owner, object param): base(owner, param)
    {
      WA(owner, param);
      Y = DW();
      ddj = new SBSessionPool.TElSessionPool();
      ddl = new kk();
      ddm = ddl;
      ddn = new SBCustomCertStorage.TElMemoryCertStorage(null);
      ddo = new eF();
      ddp = new VZ();
      ddx = new kk();
      ddw = null;
      ddr = false;
      ddt = 0;
      ddv = 1;
      Y.CommonName = "SecureBlackbox";
      Y.ForceCertificateChain = true;
      ddq = new Zp();
      Y.OnAccept += new SBTCPServer.TSBTCPServerAcceptEvent(n);
      Y.OnConnect += new SBTCPServer.TSBTCPServerConnectEvent(t);
      Y.OnDisconnect += new SBTCPServer.TSBTCPServerDisconnectEvent(Mn);
      Y.OnOpenConnection += new SBUtils.TSBOpenConnectionEvent(Mp);
      Y.OnCloseConnection += new SBUtils.TSBCloseConnectionEvent(WY);
      Y.OnSSLError += new SBUtils.TSBErrorEvent(n);
      Y.OnDataFromClient += new SBSSLServer.TSBSimpleSSLServerDataEvent(C);
      Y.OnCertificateValidate += new SBX509.TSBCertificateValidateEvent(t);
      Y.OnException += new SBTCPServer.TSBTCPServerInternalExceptionEvent(b);
      Y.OnKeyNeeded += new SBSSLServer.TSBServerKeyNeededEvent(T);
      Y.OnExtensionsPrepared += new SBSSLCommon.TSBExtensionsPreparedEvent(a);
      Y.OnExtensionsReceived += new SBSSLCommon.TSBExtensionsReceivedEvent(T);
      Zh.d().K();
    }

    /// <summary>
    /// Each owned object is passed to lj.MY through an object temporary and cast back, because C#
    /// ref arguments need an exact type match. base.MS runs last.
    /// </summary>
    public override void MS()
     {
  object tmp;
  tmp = Y;
  lj.MY(ref tmp);
  Y = (SBSSLServer.TElSimpleSSLServer)tmp;

  tmp = ddj;
  lj.MY(ref tmp);
  ddj = (SBSessionPool.TElSessionPool)tmp;

  tmp = ddo;
  lj.MY(ref tmp);
  ddo = (eF)tmp;

  tmp = ddp;
  lj.MY(ref tmp);
  ddp = (VZ)tmp;

  tmp = ddn;
  lj.MY(ref tmp);
  ddn = (SBCustomCertStorage.TElMemoryCertStorage)tmp;

  tmp = ddl;
  lj.MY(ref tmp);
  ddl = (kk)tmp;

  tmp = ddw;
  lj.MY(ref tmp);
  ddw = (WXX)tmp;

  tmp = ddx;
  lj.MY(ref tmp);
  ddx = (kk)tmp;

  tmp = ddq;
  lj.MY(ref tmp);
  ddq = (Zp)tmp;

        base.MS();
    }

    /// <summary>
    /// Starts the listener and throws 1048579 if it is already active. Settings are applied in
    /// order: certificates, ddo settings, IPv6 and dual stack, client authentication, session pool,
    /// then external crypto. Errors from activation go to el.c. Example: ddt = 2 sets
    /// alRequireCert.
    /// </summary>
    public virtual void DD()
    {
      WXD self = this;
      if (Y.Active) lj.H(1048579, "The server is already in active state");
      if (ddl!=null && ddl.o() > 0)
       {
        RD.a(ddl, ddn, true);
        Y.CertStorage = ddn;
       }
      ddo.a(Y);
      Y.UseIPv6 = ddp.GF();
      Y.SocketSettings.DualStack = ddr;
      if (ddt == 0) Y.ClientAuthentication = false;
            else
       {
        Y.ClientAuthentication = true;
        if (ddt == 1) Y.AuthenticationLevel = SBSSLServer.TSBAuthenticationLevel.alRequestCert;
              else Y.AuthenticationLevel = SBSSLServer.TSBAuthenticationLevel.alRequireCert;
       }
      if (ddo.VU()) Y.SessionPool=ddj;
            else Y.SessionPool = null;
      // Enables max fragment length up front when dds contains "+mfl". Handler a may still turn it
      // off for a peer that did not send it.
      if (SBStrUtils.__Global.StringIndexOf(dds, "+mfl") >= 0) Y.Extensions.MaxFragmentLength.Enabled=true;
      if (self.Cw().N == 2)
       {
        Y.RemoteSigningParams.CertificateIndex = 0;
        // The handler is removed before it is added; removing a delegate that is not attached has
        // no effect, so repeated starts attach it only once.
        Y.OnRemoteSign -= new SBSSLServer.TSBSimpleSSLServerRemoteSignEvent(i);
        Y.OnRemoteSign += new SBSSLServer.TSBSimpleSSLServerRemoteSignEvent(i);
        Y.OnRemoteDecrypt -= new SBSSLServer.TSBSimpleSSLServerRemoteDecryptEvent(F);
        Y.OnRemoteDecrypt += new SBSSLServer.TSBSimpleSSLServerRemoteDecryptEvent(F);
       }
            else if (self.Cw().N == 3 || self.Cw().N == 4) lj.H(1048577, "Unsupported external crypto mode");
      try
      {
            self.E(0, "CTLSServer.BeforeStartServer.TLSServer", Y);
      Y.Active = true;
      } catch(Exception ex)
      {
      el.c(ex, "Failed to start the server");
      }
    }

    /// <summary>
    /// Stops the listener only if it is active and routes stop errors to el.c. The finally block
    /// clears ddn even when the server was not running or stopping failed.
    /// </summary>
    public virtual void DA()
     {
       WXD self=this;
      try{
      if (Y.Active)
       try
      {
            self.E(0, "CTLSServer.BeforeStopServer.TLSServer", Y);
      Y.Active = false;
      }  catch(Exception ex)
      {
      el.c(ex, "Failed to stop the server");
      }
      } finally
      {
      ddn.Clear();
      }
     }

    /// <summary>
    /// Returns Y's client list with "\r\n" after every entry, including the last. No clients gives
    /// "".
    /// </summary>
    public string Ca()
    {
      string result = "";
      SBStringList.TElStringList list = new SBStringList.TElStringList();
        try  {
      Y.ListClients(list);
      for(int index = 0; index <= list.Count - 1; index++)
          result = result + list[index] + "\r\n";
      } finally {
        object tmp;
  tmp = list;
  lj.MY(ref tmp);
  list = (SBStringList.TElStringList)tmp;
      }
      return result;
    }

    /// <summary>
    /// Pins a connection. Its info and certificates are fetched, the previous ddw goes through
    /// lj.MY, and a new WXX is built. ddx is then refilled with DER copies of each certificate. The
    /// temporaries are released in finally even if the lookup throws.
    /// </summary>
    public void qR(long connectionId)
    {
      WXD self = this;
      self.r();
      SBSSLServer.TElSimpleSSLServerConnectionInfo info = new SBSSLServer.TElSimpleSSLServerConnectionInfo();
      SBCustomCertStorage.TElMemoryCertStorage certs = new SBCustomCertStorage.TElMemoryCertStorage();
      object tmp;
      try {
      // The server API takes int ids, so connectionId is narrowed here, as in the send and close
      // methods.
      Y.GetConnectionInfo((int)connectionId, info, certs);
      if (ddw != null)
        {
  tmp = ddw;
  lj.MY(ref tmp);
  ddw = (WXX)tmp;
        }
            ddw = new WXX(connectionId, info.Address, info.Port);
      ddw.a(info);
      ddx.Clear();
      for(int index = 0; index <= certs.Count - 1; index++)
       {
        SBX509.TElX509Certificate cert = certs[index];
        byte[] buffer = cert.SaveToBuffer("", SBX509.TSBCertificateFormat.cfDER);
        kQ entry = new kQ(buffer, 0, (buffer!=null?buffer.Length:0));
        ddx.d(entry);
       }
      } finally {
      tmp = certs;
      lj.MY(ref tmp);
      certs = (SBCustomCertStorage.TElMemoryCertStorage)tmp;

      tmp = info;
      lj.MY(ref tmp);
      info = (SBSSLServer.TElSimpleSSLServerConnectionInfo)tmp;
      }
    }

    /// <summary>
    /// The activity check runs outside the try, so an inactive server throws directly instead of
    /// going to el.c.
    /// </summary>
    public virtual void WB(long connectionId, string text)
    {
      WXD self = this;
      self.r();
      try {
      Y.SendText((int)connectionId, text);
      } catch(Exception ex)
      {
      el.c(ex, "Failed to send data");
      }
    }

    public virtual void WQ(long connectionId, byte[] data)
    {
      WXD self = this;
      self.r();
      try {
      Y.SendData((int)connectionId, data);
      } catch(Exception ex)
      {
      el.c(ex, "Failed to send data");
      }
    }

    /// <summary>
    /// Returns Y's keep-alive result, or false after reporting an exception.
    /// </summary>
    public virtual bool Mt(long connectionId)
    {
      WXD self = this;
      self.r();
      bool result;
      try {
      result = Y.SendKeepAlive((int)connectionId);
      } catch(Exception ex)
      {
      result = false;
      el.c(ex, "Failed to send data");
      }
      return result;
    }

    /// <summary>
    /// Closes one client, gracefully or not, and returns false after reporting an exception.
    /// </summary>
    public virtual bool E(long connectionId, bool graceful)
    {
      WXD self = this;
      self.r();
      bool result;
      try {
      result = Y.CloseClient((int)connectionId, graceful);
      } catch(Exception ex)
      {
      result = false;
      el.c(ex, "Disconnect failed");
      }
      return result;
    }

    /// <summary>
    /// DualStack setting as read and written by Wh and R; it maps onto ddr through CG and qt.
    /// </summary>
    [ln]
    protected bool m { 
        get {
            WXD self = this;
            return self.CG();
        }
        set {
            WXD self = this;
            self.qt(value);
        }
    }

    /// <summary>
    /// Type descriptor for WXD. The single instance s is what MG returns, and i builds a new WXD
    /// for the given owner and param.
    /// </summary>
    public class Iz : lA.Ib
    {
      internal static readonly WXD.Iz s = new WXD.Iz();

      public override Type MO() { return typeof(WXD); }

      public override object i(Object owner, Object param)
      {
        return new WXD(owner, param);
      }

      public Iz(): base() { }
      public override void MY() { base.MY(); }
      public override void MB() { base.MB(); }
    }

    public override lV.IW MG() { return WXD.Iz.s; }

    /// <summary>
    /// Aliases for the pinned-connection, ddo, ddp, certificate-list and pinned-certificate
    /// getters.
    /// </summary>
    public WXX Cq() { WXD self=this; return self.CD(); }

    public eY CS() { WXD self=this; return self.z(); }

    public VZ CX() { WXD self=this; return self.Cr(); }

    public kk Cv() { WXD self=this; return self.q(); }

    public kk Ch() { WXD self=this; return self.CB(); }
  }

}
