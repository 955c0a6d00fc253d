/*
 * Accepts TCP clients on a listening socket, registers each one under a generated connection ID,
 * and runs each client on its own background thread. ListenerBase resolves the local address,
 * configures and binds the socket (moving through a port range when binding fails), and runs the
 * accept loop. ConnectionServer screens each incoming peer against allowed and blocked client
 * lists and an accept event, then copies its own settings into a new ServerConnection. Each
 * ServerConnection hands its callbacks back to the server by its ID. The server keeps a table of
 * live connections, guarded by a shared lock, which Stop drains before it returns.
 */
using System;
using System.Collections;
using System.Globalization;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Threading;

namespace XmlEncryption {
  /// <summary>
  /// Per-client channel that routes every callback to the owning ConnectionServer by connectionId,
  /// so event handlers see the ID string rather than the channel object.
  /// </summary>
  internal class ServerConnection : ChannelBase, ICloneable, IBaseCallbacks {
    private ConnectionServer server;
    /// <summary>
    /// Only zero versus non-zero matters here. UpdateState arms it with 16, and OnReceive clears it
    /// on the next received chunk.
    /// </summary>
    private int finishedSkip;
    private bool active;
    private String connectionId;
    private byte[] initialData;

    /// <summary>
    /// The server passes its own lock object as socketLock, so this channel and the server share
    /// one lock.
    /// </summary>
    internal ServerConnection(ConnectionServer parent, Socket connection, Object socketLock, String connId) : base(null, connection, socketLock) {
      this.server = parent;
      this.finishedSkip = 0;
      this.active = false;
      this.connectionId = connId;
      this.initialData = CharsetProvider.jhr;
    }

    public void WriteLog(String v) {
      if (this.B.nM() != null) this.B.nM().Oi(v);
    }

    public String GetDescription() {
      if (this.B.nM() != null) return ((INamed)(object)this.B.nM()).G(); else return "*";
    }

    public override void SetActive(bool v) {
      this.active = v;
    }

    public override bool IsActive() {
      return active;
    }

    public virtual void ProcessMessage(StreamAdapter config) {
      this.YE(config);
    }

    public override void UpdateState() {
      // When hF() is true, this arms OnReceive to drop one chunk that begins with a specific
      // four-byte header. When hF() is false, the filter is disarmed.
      this.finishedSkip = hF() ? 16 : 0;
    }

    public override void OnStatus(int errorCode, String description) {
      this.server.RemoveConnection(this.connectionId, errorCode, description);
    }

    public override void OnFlush() {
      this.server.ShutdownConnection(this.connectionId);
    }

    public override void OnReceive(byte[] data, bool strDecoded) {
      // Only the first chunk after arming is checked. A matching chunk (bytes 20, 0, 0, 12 at the
      // start) is swallowed, and any other chunk disarms the filter and is forwarded as usual. A
      // chunk shorter than four bytes is always forwarded.
      if (this.finishedSkip > 0 && data.Length >= 4 && data[0] == 20 && data[1] == 0 && data[2] == 0 && data[3] == 12) {
        this.finishedSkip = 0;
        return;
      }
      this.finishedSkip = 0;
      this.server.ReceiveData(this.connectionId, data, strDecoded);
    }

    public override void OnComplete(int errorCode, String description) {
      this.server.CompleteConnection(this.connectionId, errorCode, description);
    }

    public override void FireError(int errorCode, String description) {
      this.server.RaiseError(this.connectionId, errorCode, description);
    }

    public override void OnNotify(byte[] textReceived, String cipherSuite, String cipherParameters, String certCAList, bool[] oCompleteHandshake) {
      this.server.SendPayload(this.connectionId, textReceived, cipherSuite, cipherParameters, certCAList, oCompleteHandshake);
    }

    public override void OnMessage(String status) {
      this.server.SendNotice(this.connectionId, status);
    }

    /// <summary>
    /// The connectionId argument is not used; the payload is always tagged with this connection's
    /// own ID.
    /// </summary>
    public void SendResult(String connectionId, byte[] textReceived, String cipherSuite, String cipherParameters, String certCAList, bool[] oCompleteHandshake) {
      this.server.SendPayload(this.connectionId, textReceived, cipherSuite, cipherParameters, certCAList, oCompleteHandshake);
    }

    public void SendStatus(String connectionId, String status) {
      this.server.SendNotice(this.connectionId, status);
    }

    public void SendDetails(String connectionId, String cRequestList, String dName, int[] cType, String[] cOid, String[] issuers, String[] eKU) {
      this.server.SendFullDetails(this.connectionId, cRequestList, dName, cType, cOid, issuers, eKU);
    }

    /// <summary>
    /// Connections are bound to one socket and one server slot, so cloning always fails with error
    /// 702.
    /// </summary>
    public virtual object Clone() {
      throw new EngineException(702, "Clone is not supported by Connection.");
    } // Clone
  }
}

namespace XmlEncryption {
  internal partial class ConnectionServer : ListenerBase {
    override public void OnStart() {
      this.InitDefaults();
    } // Config

    /// <summary>
    /// These defaults are 100000 maximum connections, 2048 preferred DH group bits, a maximum line
    /// length of 2048, and 0 for max sessions and connection timeout. Two extra settings are
    /// applied only when EmptyData.v() reports 6 or more.
    /// </summary>
    private void InitDefaults() {
      this.jun = 100000;
      this.juo = false;
      this.A = false;
      this.R = new SecurityOptions();
      this.PE(false);
      this.Yi(3072);
      this.jup = 2048;
      this.juq = new Hashtable();
      this.F = new AttributeList();
      this.N = CharsetProvider.jhr;
      this.K = false;
      this.B = 0;
      this.M = 0;
      this.jur = 2048;
      this.Cs(0);
      // On an older result from EmptyData.v(), uu and ui keep whatever values they already had.
      if (EmptyData.v() >= 6) {
        this.uu(65536);
        this.ui(16384);
      }
      this.V = false;
      this.kcc = true;
    }

    /// <summary>
    /// The server stops only when it is listening and jib is false. The base disposal runs in every
    /// case.
    /// </summary>
    override public void OnDisposing(bool listening) {
      if (listening && !this.jib) {
        this.Stop();
      }
      base.OnDisposing(listening);
    }

    public virtual void ReportError(Object socketObject, String str) {
      this.GetConnection(socketObject).YM(str);
    }

    public void SendData(Object socketObject, byte[] bytes) {
      this.GetConnection(socketObject).YJ(bytes);
    }

    public void SendBinary(Object socketObject, byte[] bytes) {
      this.GetConnection(socketObject).Yf(bytes);
    }

    /// <summary>
    /// The string is encoded with the charset that S() returns, then sent as raw bytes through
    /// SendBinary.
    /// </summary>
    public virtual void SendText(Object socketObject, String str) {
      this.SendBinary(socketObject, ByteArrayHelper.AO(str, ((CharsetProvider)this).S()));
    }

    public virtual void CloseConnection(Object socketObject) {
      ((ChannelBase)GetConnection(socketObject)).CM(false);
    }

    /// <summary>
    /// A shutdown runs in two phases. The first, under the lock, stops listening. The second makes
    /// a call on every tracked connection and waits until the table empties. The juo flag makes a
    /// second concurrent Stop call return at once.
    /// </summary>
    public virtual void Stop() {
      // Gracefully shut down each reader/writer
      lock(this.g) {
        // Re-entrant or concurrent calls return here while a shutdown is already in progress.
        if (this.juo) {
          return;
        }
        this.juo = true;

        try {
          // Stop listening
          this.Activate(false);
        } catch (EngineException ex) {}
      }

      try {     
        // Close each connection
        Hashtable keyClone = (Hashtable)this.juq.Clone();
        // The loop walks a snapshot of the table, because connection callbacks remove entries from
        // juq while it runs.
        System.Collections.IEnumerator ie = ThreadWaiter.G(keyClone);
        while (ie.MoveNext()) {
          object Key = ie.Current;
          object o = null;
          lock(this.g) {
            o = ThreadWaiter.Y((IDictionary)this.juq, Key);
          }
          // Each entry is looked up again under the lock, since it may have been removed after the
          // snapshot was taken.
          if (o != null && (o) is ChannelBase) {
            ((ChannelBase)o).v(false, false);
          }
        } // while
        // Waits until every tracked connection is in F, the set of connections already closed
        // cleanly, or has left the table.
        while (this.F.Count < ThreadWaiter.Q((IDictionary)this.juq)) {
          // RemoveConnection adds cleanly closed IDs to F, and CompleteConnection removes them
          // along with their table entry. The loop therefore ends once closures with error code 0
          // have caught up with the table size.
          this.OK();
        }
        // Wait for pruning
        while (ThreadWaiter.Q((IDictionary)this.juq) > 0) {
          // Entries leave juq only in RemoveConnection (on a non-zero error code) or in
          // CompleteConnection, so this waits for every connection to report back.
          this.OK();
        }
        // F is emptied so that a later start does not see stale closed IDs.
        this.F.Clear();
      }
      finally {
        // The flag is reset even if waiting throws, so Stop can run again later.
        this.juo = false;
      }
    }

    public override void SetEnabled(bool v) {
      this.A = v;
    }

    public override bool IsEnabled() {
      return this.A;
    }

    /// <summary>
    /// Each named option is read when propInfo.b() is true and written otherwise. Handled writes
    /// fall through and return an empty string, and unknown names go to ListenerBase.
    /// </summary>
    protected internal override String GetOrSetOption(ConfigReader propInfo) {
      if (propInfo.S("MaxConnections")) {
        if (propInfo.b()) {
          return (GetMaxConnections()).ToString();
        }
        else {
          SetMaxConnections(propInfo.n());
        }
      }
      else if (propInfo.S("MaxLineLength") || propInfo.S("DefaultMaxLineLength")) {
        if (propInfo.b()) {
          return (GetMaxLineLength()).ToString();
        }
        else {
          SetMaxLineLength(propInfo.n());
        }
      }
      else if (propInfo.S("PreferredDHGroupBits")) {
        if (propInfo.b()) {
          return (this.jup).ToString();
        }
        else {
          this.jup = propInfo.n();
        }
      }
      else if (propInfo.S("SSLProvider")) {
        if (propInfo.b()) {
          return Bp();
        }
        else {
          YH(propInfo.f());
        }
      }
      else if (propInfo.S("SSLCipherStrength")) {
        if (propInfo.b()) {
          return (Bo()).ToString();
        }
        else {
          this.YY(propInfo.n());
        }
      }
      else if (propInfo.S("SSLEnabledProtocols")) {
        if (propInfo.b()) {
          return (BG()).ToString();
        }
        else {
          Yi(propInfo.n());
        }
      }
      else if (propInfo.S("SSLEnabledCipherSuites") || propInfo.S("DefaultSSLEnabledCipherSuites")) {
        // When a connection ID is supplied, the option is read or written on that connection
        // through its description and log helpers. Without an ID, the server-wide value is used.
        if (!ByteArrayHelper.kk(propInfo.Y())) {
          ServerConnection c = (ServerConnection)(object)GetConnection(propInfo.Y());
          if (propInfo.b()) return c.GetDescription();
          else c.WriteLog(propInfo.f());

        }
        else {
          if (propInfo.b()) return Bk();
          else Yu(propInfo.k());

        }
      }
      else if (propInfo.S("SSLSecurityFlags")) {
        if (propInfo.b()) {
          return (BU()).ToString();
        }
        else {
          YO(propInfo.n());
        }
      }
      else if (propInfo.S("SSLClientMode")) {
        if (propInfo.b()) {
          return (hl()).ToString();
        }
        else {
          PM(propInfo.l());
        }
      }
      else if (propInfo.S("KeepAlive")) {
        if (propInfo.b()) {
          return (OM()).ToString();
        }
        else {
          Ct(propInfo.l());
        }
      }
      else if (propInfo.S("Linger")) {
        if (propInfo.b()) {
          return (Mo()).ToString();
        }
        else {
          Yg(propInfo.l());
        }
      }
      else if (propInfo.S("DefaultConnectionTimeout")) {
        if (propInfo.b()) {
          return (GetConnectionTimeout()).ToString();
        }
        else {
          SetConnectionTimeout(propInfo.n());
        }
      }
      else if (propInfo.S("AllowedClients")) {
        if (propInfo.b()) return this.IsListening();
        else SetAllowedClients(propInfo.f());

      }
      else if (propInfo.S("BlockedClients")) {
        if (propInfo.b()) return this.GetBlockedClients();
        else SetBlockedClients(propInfo.f());

      }
      else if (propInfo.S("DefaultIdleTimeout")) {
        if (propInfo.b()) return (GetIdleTimeout()).ToString();
        else SetIdleTimeout(propInfo.n());

      }
      else if (propInfo.S("IdleTimeout")) {
        // IdleTimeout applies only to a single connection. Without an ID it does nothing and
        // returns an empty string.
        if (!ByteArrayHelper.kk(propInfo.Y())) {
          ChannelBase c = GetConnection(propInfo.Y());
          if (propInfo.b()) return (((TcpConnection)c).G()).ToString();
          else c.T(propInfo.n());

        }
      }
      else if ((propInfo.S("SSLNegotiatedVersion") || propInfo.S("SSLNegotiatedCipherEncAlg") || propInfo.S("SSLNegotiatedCipher") || propInfo.S("SSLNegotiatedCipherSuite") || propInfo.S("SSLNegotiatedKeySize") || propInfo.S("SSLNegotiatedKeyExchange") || propInfo.S("SSLNegotiatedKeyExchangeSize")) && propInfo.b()) {
        // The negotiated TLS values can only be read, and only per connection. The query is
        // forwarded to the channel's own GetOrSetOption.
        if (!ByteArrayHelper.kk(propInfo.Y())) {
          ChannelBase c = GetConnection(propInfo.Y());
          return c.GetOrSetOption(propInfo.c());
        }
      }
      else {
        return base.GetOrSetOption(propInfo);
      }
      // Handled writes and unmatched per-connection reads return an empty string.
      return "";
    } // processSetControlValue

    public byte[] GetDefaultHost() {
      return this.N;
    }

    public bool IsClientCertRequired() {
      return this.K;
    }

    public void SetClientCertRequired(bool b) {
      this.K = b;
    }

    /// <summary>
    /// This returns the allowed-clients list t, which is the same field SetAllowedClients writes.
    /// </summary>
    public String IsListening() {
      return this.t;
    }

    public void SetAllowedClients(String s) {
      this.t = s;
    }

    public String GetBlockedClients() {
      lock(this.g) {
        return this.y;
      }
    }

    public void SetBlockedClients(String s) {
      lock(this.g) {
        this.y = s;
      }
    }

    public int GetMaxSessions() {
      return this.B;
    }

    /// <summary>
    /// The stored value is copied into every connection accepted later. The base object is also
    /// told whether n is positive, so 0 and negative values behave alike.
    /// </summary>
    public virtual void SetMaxSessions(int n) {
      this.B = n;
      base.B.nG((n > 0 ? true : false));
    }

    public int GetConnectionTimeout() {
      return this.M;
    }

    public void SetConnectionTimeout(int n) {
      this.M = n;
    }

    public virtual int GetIdleTimeout() {
      return this.x;
    }

    public virtual void SetIdleTimeout(int n) {
      this.x = n;
    }

    public int GetMaxLineLength() {
      return this.jur;
    }

    public void SetMaxLineLength(int n) {
      this.jur = n;
    }

    /// <summary>
    /// This is checked under the lock by ListenLoop before each accept. With the default 100000,
    /// the 100001st concurrent client is refused.
    /// </summary>
    protected internal override bool HasFreeSlots() {
      return this.juq.Count < this.jun;
    }

    /// <summary>
    /// Extra checks run only when hF() is true: a certificate from hW() must be present. When jwz
    /// is 1 and both bits of 12288 are set in the enabled-protocols mask, RW() must also report
    /// support.
    /// </summary>
    public override void Activate(bool v) {
      if (v && hF()) {
        if (this.hW() == null) {
          String msg = "A valid certificate is required before the server can be activated.";
            throw new EngineException(282, msg);
        }

        if (this.jwz == 1 && (this.BG() & 12288) == 12288) {
          if (this.RW() == false) {
            throw new EngineException(202, "TLS1.3 is not supported on the current version of Windows.");
          }
        }

        // The cipher suite setting from Bk() is applied before the base class binds the socket.
        ChannelBase.Z(((CharsetProvider)this).U(), this.Bk());
      }

      base.Activate(v);
    } // listening

    /// <summary>
    /// Decides whether to keep an accepted socket. When kept, it builds a ServerConnection carrying
    /// a copy of the server's current settings, registers it in juq, and starts its thread.
    /// </summary>
    protected internal override bool TryAcceptConnection(Socket socket) {
      bool[] ok = new bool[] {(this.juq.Count < this.jun)};
      // The peer address from ThreadWaiter.f(socket) must not match the blocked list and must
      // match the allowed list.
      ok[0] = (!this.IsClientBlocked(ThreadWaiter.f(socket)) && this.IsClientAllowed(ThreadWaiter.f(socket)));
      // The single-element array lets the accept event handler overrule the decision by writing
      // ok[0].
      this.NotifyAccept(ThreadWaiter.f(socket), ThreadWaiter.d(socket), ok);
      if (ok[0]) {
        // The ID is the socket's hash code followed by the ArrayHelper.H() value, written out as
        // one decimal string.
        string connectionId = socket.GetHashCode().ToString() + ArrayHelper.H().ToString();
        ChannelBase connection = this.CreateConnection(socket, connectionId);
        connection.Y(false);
        connection.Cs(this.GetMaxSessions());
        connection.l(this.GetConnectionTimeout());
        connection.YX(this.GetDefaultHost());
        connection.Pf(this.IsClientCertRequired());
        connection.Yw(this.GetMaxLineLength());

        connection.Yg(this.Mo());
        connection.uH(this.MG());
        connection.uP(this.MU());
        connection.Ct(this.OM());
        connection.ui(this.MY());
        connection.uu(this.Ml());
        connection.Pc(this.he());
        connection.uO(this.MS());
        ((CharsetProvider)connection).I(((CharsetProvider)this).o());
        ((CharsetProvider)connection).T(((CharsetProvider)this).S());
        connection.G(((TcpConnection)this).S());

        connection.v(this.J());
        connection.uY(this.MF());

        connection.f(base.G());
  
        ((CharsetProvider)connection).d(this.jic);

        connection.Pz(this.hZ());
        connection.YY(this.Bo());
        connection.Yu(this.Bk());
        connection.Yi(this.BG());
        connection.n(base.Y());
        connection.J(((ChannelBase)this).I());
        connection.X(base.T());
        connection.S(base.S());

        connection.YO(this.BU());
        connection.PR(this.hG());
        connection.PV(this.hU());
        connection.Pz(this.hZ());
        connection.PM(false);
        connection.Pg(this.hW());
        connection.Q(this.W());
        connection.PH(this.Q());
        connection.SetActive(this.IsEnabled());
        connection.PS(this);
        connection.PE(((ChannelBase)this).hY());
        connection.jwf = this.jup;
        connection.T(this.GetIdleTimeout());
        connection.PD(this.hS());
        connection.c(base.o());
        connection.PP(this.Z());
        connection.Pb(this.hx());
        connection.PA(this.hN());
        connection.PQ(this.hQ());
        // The connection is registered before its thread starts, so callbacks made by
        // RunConnection always find their ID in the table.
        ThreadWaiter.Q((IDictionary)this.juq, (object)connectionId, (object)connection);
        // This is a background thread, so a client that is still running does not keep the process
        // alive.
        Thread thread = new Thread(() => { 
          Thread.CurrentThread.IsBackground = true;
          RunConnection(connection);
        });
        thread.Start();
      }

      // A false result makes ListenLoop shut down and close the socket itself.
      return ok[0];
    }

    /// <summary>
    /// Runs on the per-client thread. It first gives the thread the configured UI and formatting
    /// cultures. An invalid culture name is ignored, and the thread keeps its defaults.
    /// </summary>
    virtual protected internal void RunConnection(Object parameter) {
      try {
        if (!ByteArrayHelper.kk(J())) {
          Thread.CurrentThread.CurrentUICulture = new CultureInfo(J());
        }
        if (!ByteArrayHelper.kk(((TcpConnection)this).S())) {
          Thread.CurrentThread.CurrentCulture = new CultureInfo(((TcpConnection)this).S());
        }
      } catch { }
      ServerConnection con = (ServerConnection) parameter;
      Object socketLock = ((CharsetProvider)con).p();
      // The channel's own lock object is held for the whole call, which lasts as long as the
      // session does.
      lock (socketLock) {
        con.v(true, false);
      }
    } // acceptConnection

    /// <summary>
    /// The server's lock g is passed in, so all connections and the server serialize on the same
    /// object. SecurityOptions R is then attached.
    /// </summary>
    virtual protected internal ChannelBase CreateConnection(Socket socket, String connectionId) {
      ServerConnection con = new ServerConnection(this, socket, this.g, connectionId);
      con.Yb(this.R);
      return con;
    }

    public void SetMaxConnections(int n) {
      lock(this.g) {
        this.jun = n;
      }
    }

    public int GetMaxConnections() {
      lock(this.g) {
        return this.jun;
      }
    }

    /// <summary>
    /// Throws error 126 for any ID that is unknown or has already been removed from the table.
    /// </summary>
    protected internal ChannelBase GetConnection(Object connectionId) {
      Object conn = null;
      lock(this.g) {
        conn = ThreadWaiter.Y((IDictionary)this.juq, connectionId);
      }
      if (conn == null) {
        throw new EngineException(126, "Invalid connectionID.");
      }
      return ((ChannelBase)conn);
    }

    public bool IsDnsName(String strName) {
      String s = strName;

      if (s.Contains(":")) return false;
      else
      {
        for (int j = 0; j < s.Length; j++)
        {
          if ((s[j] >= 'a' && s[j] <= 'z') || (s[j] >= 'A' && s[j] <= 'Z') || s[j] == '-')
            return true;
        }
        return false;
      }
    }

    /// <summary>
    /// A null, "*" or blank list admits everyone. Otherwise each comma-separated entry is tried as
    /// a pattern and, if it looks like a name, through its resolved addresses. The first hit wins.
    /// </summary>
    public bool IsClientAllowed(String strName) {
      if (t == null || t.Equals("*") ||t.Trim().Equals(""))
        return true;
      string[] list = ByteArrayHelper.Af(t,",");
      for (int i = 0; i < list.Length; i++) {
        string s = list[i].Trim();
        if (HostPatternMatcher.Y(strName, s))
          return true;

        // Only entries that IsDnsName accepts are resolved. Each resolved value must equal the
        // peer address string exactly.
        if (IsDnsName(s))
        {
          string[] l = ThreadWaiter.k(s);
          for (int j = 0; j < l.Length; j++) {
            if (l[j].ToString().Equals(strName))
              return true;
          }
        }
      }
      return false;
    } // matchesAllowedClients

    /// <summary>
    /// Uses the same matching as IsClientAllowed. An empty list blocks no one, and the list is read
    /// under the lock through GetBlockedClients.
    /// </summary>
    public bool IsClientBlocked(String strName) {

      String blockedClients = GetBlockedClients();
      if (ByteArrayHelper.kk(blockedClients))
        return false;

      string[] list = ByteArrayHelper.Af(blockedClients,",");
      for (int i = 0; i < list.Length; i++) {
        string s = list[i].Trim();
        if (HostPatternMatcher.Y(strName, s))
          return true;

        if (IsDnsName(s))
        {
          string[] l = ThreadWaiter.k(s);
          for (int j = 0; j < l.Length; j++) {
            if (l[j].ToString().Equals(strName))
              return true;
          }
        }
      }
      return false;
    } // matchesBlockedClients

    /// <summary>
    /// The ok array is passed by reference, so the handler's change to ok[0] is what
    /// TryAcceptConnection acts on.
    /// </summary>
    virtual protected internal void NotifyAccept(String peerAddr, int peerPort, bool[] ok) {
      if (this.jus != null) {
        this.jus.w(peerAddr, peerPort, ok);
      }
    }

    /// <summary>
    /// An error code of 0 records the ID in F and leaves the table entry for CompleteConnection.
    /// Any other code removes the entry immediately after the closing event, which lets Stop's wait
    /// loops make progress.
    /// </summary>
    public void RemoveConnection(Object socketObject, int errorCode, String description) {
      if (this.juq.ContainsKey(socketObject)) {
        if (errorCode == 0) {
          lock(this.g) {
            this.F.Add(socketObject);
          }
        }
        this.NotifyClosing((String) socketObject, errorCode, description);
        if (errorCode != 0 && this.juq.ContainsKey(socketObject)) {
          lock(this.g) {
            this.juq.Remove(socketObject);
          }
        }
      }
    }

    virtual protected internal void NotifyClosing(String handle, int errorCode, String description) {
      if (this.jus != null) {
        this.jus.P(handle, errorCode, description);
      }
    }

    public void ReceiveData(Object socketObject, byte[] bytes, bool strDecoded) {
      this.NotifyData((String)socketObject, bytes, strDecoded);
    }

    virtual protected internal void NotifyData(String connectionId, byte[] data, bool strDecoded) {
      if (this.jus != null) {
        this.jus.E(connectionId, data, strDecoded);
      }
    }

    /// <summary>
    /// This is the final removal for a connection. It clears the ID from both F and juq, so Stop's
    /// two wait loops see consistent counts.
    /// </summary>
    public void CompleteConnection(Object socketObject, int errorCode, String description) {
      if (this.juq.ContainsKey(socketObject)) {
        this.NotifyCompleted((String) socketObject, errorCode, description);
        lock(this.g) {
          if (this.F.Contains(socketObject)) {
            this.F.G(socketObject);
          }
          this.juq.Remove(socketObject);
        }
      }
    }

    virtual protected internal void NotifyCompleted(String connectionId, int statusCode, String description) {
      if (this.jus != null) {
        this.jus.B(connectionId, statusCode, description);
      }
    }

    public void ShutdownConnection(Object socketObject) {
      this.ShutdownClient((String) socketObject);
    }

    virtual public void ShutdownClient(String connectionId) {
      if (this.jus != null) {
        this.jus.h(connectionId);
      }
    }

    public void RaiseError(Object socketObject, int errorCode, String description) {
      this.NotifyError((String) socketObject, errorCode, description);
    }

    virtual protected internal void NotifyError(String handle, int errorCode, String description) {
      if (this.jus != null) {
        // The connection ID is prefixed to the message. For example, the server-level "Out of
        // connection slots." is reported as "0: Out of connection slots.".
        this.jus.a(handle, errorCode, handle + ": " + description);
      }
    }

    /// <summary>
    /// Errors raised by the listener itself, not by a client, use "0" as their connection handle.
    /// </summary>
    public override void FireError(int errorCode, String description) {
      this.NotifyError("0", errorCode, description);
    }

    /// <summary>
    /// These forwarding methods do nothing when no handler h is attached.
    /// </summary>
    virtual public void SendNotice(Object socketObject, String status) {
      if (this.h != null) {
        this.h.SendStatus((String) socketObject, status);
      }
    }

    virtual public void SendPayload(Object socketObject, byte[] textReceived, String cipherSuite, String cipherParameters, String certCAList, bool[] oCompleteHandshake) {
      if (this.h != null) {
        this.h.SendResult((String) socketObject, textReceived, cipherSuite, cipherParameters, certCAList, oCompleteHandshake);
      }
    }

    virtual public void SendFullDetails(Object socketObject, String cRequestList, String dName, int[] cType, String[] cOid, String[] issuers, String[] eKU) {
      if (this.h != null) {
        this.h.SendDetails((String) socketObject, cRequestList, dName, cType, cOid, issuers, eKU);
      }
    }

    /// <summary>
    /// This runs the listener's own idle check and then walks a snapshot of the table. Only
    /// connections whose per-connection IdleTimeout is positive are checked.
    /// </summary>
    internal override void CheckIdle(int n) {
      base.CheckIdle(n);

      Hashtable keyClone = (Hashtable) (this.juq.Clone());
      System.Collections.IEnumerator ie = ThreadWaiter.G(keyClone);
      while (ie.MoveNext()) {
        object Key = ie.Current;
        ChannelBase o = null;
        o = (ChannelBase) ThreadWaiter.Y((IDictionary)keyClone, Key);
        if (o != null && ((TcpConnection)o).G() > 0) {
          o.CheckIdle(n);
        }
      }
    } // runEvents
  }
}

namespace XmlEncryption {
  internal abstract partial class ListenerBase : ChannelBase {
    /// <summary>
    /// Socket-level options are handled here, and anything else is passed on to ChannelBase.
    /// </summary>
    protected internal override String GetOrSetOption(ConfigReader propInfo) {
      if (propInfo.S("BindExclusively")) {
        if (propInfo.b()) {
          return (this.GetBindExclusively()).ToString();
        }
        else {
          this.SetBindExclusively(propInfo.l());
        }
      }
      else if (propInfo.S("ShareLocalPort")) {
        if (propInfo.b()) {
          // ShareLocalPort is stored as the inverse of BindExclusively. Setting it to true writes
          // false to N.
          return this.GetBindExclusively() ? "false" : "true";
        }
        else {
          this.SetBindExclusively(!propInfo.l());
        }
      }
      else if (propInfo.S("ServerSocketHandle") && propInfo.b()) {
        // This is read-only. It yields an empty string when no listening socket exists or its
        // handle is zero.
        return this.S != null && this.S.Handle != System.IntPtr.Zero ? this.S.Handle.ToString() : "";
      }
      else if (propInfo.S("UseBackgroundThread")) {
        if (propInfo.b()) {
          return (this.g).ToString();
        }
        else {
          // This only affects listener threads started afterwards, since Activate reads it when
          // creating the ListenLoop thread.
          this.g = propInfo.l();
        }
      }
      else {
        return base.GetOrSetOption(propInfo);
      }
      return "";
    } // processSetControlValue

    /// <summary>
    /// Changes are refused while listening, because the port is only used when the socket is bound.
    /// </summary>
    public override void SetLocalPort(int n) {
      lock(base.g) {
        if (this.E) {
          throw new EngineException(106, "Cannot change LocalPort when Listening is true.");
        }
        base.SetLocalPort(n);
      }
    }

    public override void SetLocalHost(String s) {
      lock(base.g) {
        if (this.E) {
          throw new EngineException(107, "Cannot change LocalHost when Listening is true.");
        }
        this.A = s;
        base.B.n(ByteArrayHelper.n(s));
      }
    }

    public override int GetLocalPort() {
      lock(base.g) {
        // While listening, this reports the port actually bound, which can differ from the
        // configured one after a port-range fallback.
        return (this.E ? ThreadWaiter.r(this.S) : base.GetLocalPort());
      }
    }

    /// <summary>
    /// The order is: the bound socket's address while listening, then an explicit LocalHost, then
    /// the default host when V is set, and otherwise an empty string, which means bind to any
    /// address.
    /// </summary>
    public override String GetLocalHost() {
      lock(base.g) {
        if (this.E) {
          return ThreadWaiter.T(this.S);
        }
        else if (this.A != null && this.A.Length > 0) {
          return this.A;
        }
        else if (this.V) {
          return this.GetDefaultHost();
        }
        return "";
      }
    }

    virtual protected internal String GetDefaultHost() {
      return ThreadWaiter.a();
    }

    public void SetBindExclusively(bool b){ this.N = b; }
    public bool GetBindExclusively(){ return this.N; }
    public bool IsListening(){ return this.E; }
    /// <summary>
    /// Starting closes any active listener first. It then validates the certificate, resolves the
    /// address, creates and configures the socket, binds it while walking the port range, and
    /// starts ListenLoop. Stopping closes the socket only if listening.
    /// </summary>
    virtual public void Activate(bool v) {
      if (v) {
        if (this.E) {
          this.Close();
        }

        this.Oj();

        // Ensure secure protocol settings are valid
        if (this.hU() == 1 || this.hU() == 0) {
          // This applies when hU() is 0 or 1. Startup cannot continue without a certificate from
          // hW().
          if (this.hW() == null) {
            String msg = "A valid certificate is required before the server can be activated.";
            throw new EngineException(282, msg);
          }

          this.RQ();
          ChannelBase.Z(((CharsetProvider)this).U(), this.Bk());
        }

        IPAddress localIpcAddress = null;
        String hostName = GetLocalHost();
        int port = GetLocalPort();
        Exception exception = null;
        
        // Socket config and bind
        try {
          // Create loopback on IPv6 or IPv4 
          localIpcAddress = this.hh() ? IPAddress.IPv6Any : IPAddress.Any;
          // The default is the IPv4 or IPv6 any-address, depending on hh(). A literal IP in
          // hostName replaces it directly, and a name goes through DNS.
          if (hostName.Length > 0) {
            IPHostEntry hostEntry;
            if (!IPAddress.TryParse(hostName.Trim(), out localIpcAddress))
            { 
              hostEntry = Dns.GetHostEntry(hostName);
            }
            else
              hostEntry = null;

            // The first resolved address that matches the chosen family wins. If none matches, the
            // first address is used.
            if (hostEntry != null && hostEntry.AddressList.Length > 0) {
              localIpcAddress = hostEntry.AddressList[0];
              for (int i = 0; i < hostEntry.AddressList.Length; i++) {
                if ((int)hostEntry.AddressList[i].AddressFamily == (this.hh() ? (int)AddressFamily.InterNetworkV6 : (int)AddressFamily.InterNetwork)) {
                  localIpcAddress = hostEntry.AddressList[i];
                  break;
                }
              }
            }
          }
          this.S = new Socket(localIpcAddress.AddressFamily, SocketType.Stream, ProtocolType.Tcp);
        }
        catch (Exception e) {
          this.S = null;
          exception = e;
        }


        // try fallback if nothing worked
        try {
          // The fallback runs only when creation failed, no host was given, and kcc is true. It
          // asks AddressResolver for a usable any-address.
          if (this.S == null && (hostName == null || hostName.Length == 0) && kcc) {
            // nothing else to try but ... IPv6/IPv4 any detection
            localIpcAddress = AddressResolver.p();
            this.S = new Socket(localIpcAddress.AddressFamily, SocketType.Stream, ProtocolType.Tcp);
          }
        }
        catch (Exception e) {
          this.S = null;
          exception = e;
        }

        if (S == null) {
          String errorMessage = "Could not create server socket";
          if ((exception != null)) {
            errorMessage += ": " + EngineException.c(exception);
          } else {
            errorMessage += ".";
          }
          // A SocketException supplies its own error code. Any other failure is reported with code
          // 0.
          throw new EngineException(((exception) is SocketException) ? EngineException.Y(exception) : 0, errorMessage);
        }

        // Configure the new socket
        try {
          try {
            // With hB() set to 2, an IPv6 socket also accepts IPv4 clients. A failure to set this
            // is ignored.
            if (localIpcAddress.AddressFamily == AddressFamily.InterNetworkV6) {
              // https://docs.microsoft.com/en-us/dotnet/framework/network-programming/using-dual-mode-sockets
              if (this.hB() == 2) {  
                this.S.SetSocketOption(SocketOptionLevel.IPv6, SocketOptionName.IPv6Only, false);
              }
            }
          }
          catch (Exception e) {
            
          }

          try {
            // ExclusiveAddressUse is skipped on the Mono runtime.
            if (Type.GetType("Mono.Runtime", false) == null) {
              this.S.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ExclusiveAddressUse, this.N ? 1 : 0);
            }
          }
          catch (TypeLoadException e) {

          }
          bool reuse = ((int)this.S.GetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress) == 1);
          // ReuseAddress must end up as the opposite of N, so it is written only when its current
          // value equals N.
          if (reuse == this.N) {
            // Only set this if necessary since this sends two IOCTLs to the driver
            this.S.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, this.N ? 0 : 1);
          }
        }
        catch (Exception e) {
          this.S = null;
          String msg2 = "Could not configure server socket: " + EngineException.c(e);
          throw new EngineException((e is SocketException) ? EngineException.Y(e) : 0, msg2);
        }

        // Bind the socket
        if (this.B != null && this.B.Length > 0) {
          // With a port range, D moves to the next candidate in the range. Starting from 0 with
          // "6000-6002", the first candidate is 6000.
          this.D = FindNextPort(this.B, this.D);
          port = this.D;
        }
        // initialPort records where the range walk began, so a full wrap-around can be detected.
        int initialPort = this.D;
        while (true) { // again:
          try {
            this.S.Bind(new IPEndPoint(localIpcAddress, port));
            // A zero backlog setting means the default of 50.
            this.S.Listen(this.s == 0 ? 50 : this.s);
            this.D = port;
          }
          catch (Exception e) {
            int errorCode = EngineException.Y(e);
            String msg3 = "Could not bind server socket: " + EngineException.c(e);
            // The walk stops with an error when there is no range or FindNextPort returns -1. With
            // "6000-6002", failures step through 6001 and 6002, then wrap to 6000, which equals
            // initialPort and ends the walk.
            if (this.B == null || this.B.Length == 0 || (this.D = FindNextPort(this.B, this.D)) == -1) {
              this.S = null;
              throw new EngineException(errorCode, msg3);
            }
            if (this.D == initialPort) {
              this.S = null;
              throw new EngineException(errorCode, msg3);
            }

            port = this.D;
            // Each failed port is still reported through FireError before the next port is tried.
            FireError(errorCode, msg3);
            continue; // goto again;
          }
          break;
        }

        // Create the connection pruner thread
        try {
          // IsBackground follows the UseBackgroundThread option.
          this.R = new Thread(new ThreadStart(ListenLoop));
          this.R.IsBackground = this.g;
          this.R.Start();
          // ListenLoop sets E as its first step, so this loop ends once the thread is running. It
          // runs idle checks while waiting.
          while (!this.E) {
            this.CheckIdle(1);
          }
        }
        catch (EngineException qe) {
          Close();
          throw qe;
        }

      }
      else if (E) {
        Close();
      }
      return;
    } // listening

    /// <summary>
    /// Returns the next port after toPort from a comma-separated list of single ports and ranges.
    /// When none is higher, it wraps to the first range's start, and it returns -1 only if no entry
    /// parses.
    /// </summary>
    public static int FindNextPort(String bindAny, int toPort) {
      string[] s = ByteArrayHelper.Y(bindAny, ",", true);
      int firstRange = -1;
      for (int i = 0; i < s.Length; i++) {
        if (s[i].Length == 0)
          continue;
        // Fix end with "-" syntax - eg. SockettPort = -9999,6100-
        if (s[i].Trim().EndsWith("-", StringComparison.Ordinal)) {
          // An open-ended entry such as "6100-" becomes "6100-65535".
          s[i] += "65535";
        }
        string[] range = ByteArrayHelper.Y(s[i], "-", true);
        int fromPort = 0, endPort = 0;
        try {
          if (range.Length > 0) {
            fromPort = Int32.Parse(range[0]);
            if (firstRange < 0) firstRange = fromPort;
            // A start port above toPort is the next candidate. For example, with "7000" and toPort
            // 6999, the result is 7000.
            if (fromPort > toPort) {
              return fromPort;
            }
          }
          if (range.Length > 1) {
            endPort = Int32.Parse(range[1]);
            // Inside a range, the next port is toPort + 1. For example, with "6000-6002" and
            // toPort 6000, the result is 6001.
            if (toPort < endPort) {
              return toPort + 1;
            }
          }
          else if (fromPort == toPort) {
            // A single port equal to toPort is skipped, so the search moves on to later entries or
            // wraps.
            continue;  // fromPort..fromPort specified, reject/renumber
          }
        }
        catch (Exception e) {

        }  // should not occur since validation is done
      }

      // With "6000-6002" and toPort 6002, no entry is higher, so this returns 6000 and the caller
      // sees the wrap.
      return firstRange;
    } // resetBindAny

    protected internal void Close() {
      this.CloseSocket(true);
    }

    /// <summary>
    /// Clearing E and closing the socket makes ListenLoop leave its blocking Accept. With join set,
    /// the call then polls every 20 ms until the loop has cleared R.
    /// </summary>
    virtual protected internal void CloseSocket(bool join) {
      lock(base.g) {
        // Nothing is done when neither a listener flag nor a thread exists, so repeated calls are
        // harmless.
        if (!this.E && this.R == null) {
          return;
        }

        this.E = false;
        if (this.S != null) {
          try {
            this.S.Close();
          } catch (IOException e) {
            //ignore.
          }
        }
        ThreadWaiter.Y(base.g);

        if (join) {
          while (this.R != null) {
              ThreadWaiter.a(base.g, 20);
          }
        }
      }
    }  // cancel

    /// <summary>
    /// Runs on the listener thread. It accepts sockets until E is cleared, refuses them when slots
    /// are full, and otherwise hands them to TryAcceptConnection. Errors are reported, and the loop
    /// keeps going.
    /// </summary>
    virtual protected internal void ListenLoop() {
      // Setting E here is what releases Activate's startup wait loop.
      this.E = true;
      while (this.E) {
        lock(base.g) {
          if (!this.E)
            break;
        }

        try {
          Socket connection = this.S.Accept();
          lock(base.g) {
            // The slot check and the table insert in TryAcceptConnection run under the same lock,
            // so two accepts cannot both claim the last slot.
            bool f = HasFreeSlots();
            if (!f) {
              FireError(0, "Out of connection slots.");
              try {
                connection.Shutdown(SocketShutdown.Both);
              }
              catch (Exception e) { }

              try {
                connection.Close();
              } catch (Exception e) {}
            } else {
              try {
                // Rejected peers are shut down in both directions and closed. Failures during
                // cleanup are ignored.
                if (!TryAcceptConnection(connection)) {
                  try {
                    connection.Shutdown(SocketShutdown.Both);
                  } catch (Exception e) {}
                  try {
                    connection.Close();
                  } catch (Exception e) {}
                }

                // If a stop happened while this socket was being handled, the loop clears its
                // state and exits at once.
                if (!this.E) {
                  S = null;
                  R = null;
                  ThreadWaiter.Y(base.g);
                  return;
                }
              }
              catch (Exception acceptException) {
                // Any exception in the accept path closes the peer socket, so it does not stay
                // open without an owner.
                try {
                  connection.Shutdown(SocketShutdown.Both);
                } catch (Exception e) {}
                try {
                  connection.Close();
                } catch (Exception e) {}
                String desc = "Listening error: " + EngineException.c(acceptException);
                FireError(0, desc);
                v(acceptException);
              }
            } 
          }
        }
        catch (SocketException se) {}
        catch (IOException ioe) {}
        catch (Exception e) {
          // SocketException and IOException, which a closed listener produces, are ignored
          // silently. Other exceptions are reported, and the loop continues.
          FireError(0, EngineException.c(e));
        }
      }
      lock(base.g) {
        S = null;
        ThreadWaiter.Y(base.g);
      }
      // R is cleared last, outside the lock. This is the condition that CloseSocket's join loop
      // waits for.
      R = null;
    } // run
  }
}
