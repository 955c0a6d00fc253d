/*
 * Runs a TCP connection server and a datagram server, and routes each connection's events back to
 * a log sink and an optional handler. ConnectionServer checks each incoming socket against
 * capacity and the allow and block lists, copies its own settings onto a new ClientConnection,
 * stores it in Connections under a generated id and starts it on a background thread.
 * ClientConnection passes its events back to the server tagged with that id; the server then
 * forwards them to its ILogSink or its IServerHandler callback. SslServer sends datagrams straight
 * through, or in secure mode keeps one connection object per "address:port" key. It creates that
 * object when a ClientHello datagram arrives and runs its handshake on a background thread.
 * CheckConnections later collects the finished handshakes and drives timers, with the shared lock
 * ffg guarding the tables.
 */
using System.Runtime.InteropServices;

namespace Records
{
using System;
   /// <summary>
   /// One accepted socket, created by ConnectionServer.CreateConnection. Each event it receives
   /// goes to its owning server tagged with ConnectionId, the key under which AcceptClient stored
   /// it in the server's Connections table.
   /// </summary>
   internal sealed class ClientConnection : ConnectionBase2, ICloneable, IServerHandler {

    /// <summary>
    /// Owning server, assigned in the constructor; every event method dereferences it, so a
    /// connection built with a null owner fails on its first event.
    /// </summary>
    private ConnectionServer server = null;
    /// <summary>
    /// Set by UpdateHeaderState to 16 or 0. ReceiveBytes only tests whether it is above zero, and
    /// clears it on the next payload it sees.
    /// </summary>
    private int pendingHeader = 0;
    protected internal bool Enabled = false;
    /// <summary>
    /// Key into the owning server's Connections table; it is passed on every server call so the
    /// server can find, log or remove this connection.
    /// </summary>
    protected internal string ConnectionId = null;
    private byte [] buffer = ComponentSettings.f;


    /// <summary>
    /// Passes null as the base's first argument; the owning server and the id are stored only in
    /// this class.
    /// </summary>
    internal ClientConnection( ConnectionServer owner, System.Net.Sockets.Socket socket, object syncRoot, string connectionId) :
     base(null, socket, syncRoot) { 
      server = owner; 
      ConnectionId = connectionId; 
    }

    /// <summary>
    /// Logger.os() is evaluated twice; when it returns null the value is dropped without error.
    /// </summary>
    public void WriteLog( string value) { 
      if (Logger.os() != null) Logger.os().ay( value); 
    }

    /// <summary>
    /// Returns "*" when Logger.os() is null. Otherwise the result is cast to ClientInfo, so a
    /// non-null object of another type throws InvalidCastException.
    /// </summary>
    public string GetRemoteInfo() { 
      if (Logger.os() != null) return ((ClientInfo) Logger.os()).C(); 
      else return "*"; 
    }

    public override void SetEnabled( bool value) { 
      this.Enabled = value; 
    }

    public override bool IsEnabled() { 
      return this.Enabled; 
    }


    /// <summary>
    /// Hands the record straight to yA with no checks of its own.
    /// </summary>
    public void ProcessRecord( DataRecord record) { 
      yA( record); 
    }


    /// <summary>
    /// Arms the filter in ReceiveBytes when nT() is true. Example: nT() true gives 16; a payload
    /// 20,0,0,12,… is then dropped and the state reset, and a second identical payload is
    /// forwarded.
    /// </summary>
    public override void UpdateHeaderState() { 
      this.pendingHeader = nT() ? 16 : 0; 
    }

    /// <summary>
    /// Goes to DisconnectConnection: code 0 records the id as closed, while a non-zero code removes
    /// the entry from Connections after the log sink is told.
    /// </summary>
    public override void ReportError( int code, string description) { 
      server.DisconnectConnection( ConnectionId, code, description); 
    }

    /// <summary>
    /// Only notifies through StopConnection. The entry stays in Connections until
    /// DisconnectConnection (non-zero code) or ReleaseConnection removes it.
    /// </summary>
    public override void OnClose() { 
      server.StopConnection( ConnectionId); 
    }

    /// <summary>
    /// data is only read for its length and first bytes while a header is pending. With
    /// pendingHeader at 0 the test stops at the first condition, and the payload goes through to
    /// the sink.
    /// </summary>
    public override void ReceiveBytes( byte [] data, bool flag) { 
      // While a header is pending, a payload starting 20,0,0,12 is dropped once instead of
      // forwarded; any other payload clears the pending state and is passed on. A payload
      // shorter than four bytes is passed on as well.
      if ((this.pendingHeader > 0) && (data.Length >= 4) && (data[0] == 20) && (data[1] == 0) && (data[2] == 0) && (data[3] == 12)) { this.pendingHeader = 0; return; }
      
      // Reset before forwarding, so the drop applies at most once per UpdateHeaderState call.
      this.pendingHeader = 0;
      server.WriteData( ConnectionId, data, flag);
      
    }

    /// <summary>
    /// Goes to ReleaseConnection, which removes the id from both ClosedConnections and Connections.
    /// </summary>
    public override void ReportDisconnect( int code, string description) { 
      server.ReleaseConnection( ConnectionId, code, description); 
    }

    public override void ReportMessage( int level, string message) { 
      server.LogConnectionMessage( ConnectionId, level, message); 
    }

    /// <summary>
    /// Relayed to the server's Callback through ForwardData; when the server has no Callback the
    /// data is dropped.
    /// </summary>
    public override void ReceiveSecureData( byte [] data, string text1, string text2, string text3, bool [] flags) {
      server.ForwardData(ConnectionId, data, text1, text2, text3, flags);
    }

    
    /// <summary>
    /// Relayed through ForwardText; dropped when the server has no Callback.
    /// </summary>
    public override void ReportText(string text) {
      server.ForwardText(ConnectionId, text);
    }

    /// <summary>
    /// These IServerHandler methods relay to the server's Callback in the same way, tagged with
    /// this connection's ConnectionId.
    /// </summary>
    public void SendData(string connectionId, byte[] data, string text1, string text2, string text3, bool[] flags) {
      server.ForwardData(ConnectionId, data, text1, text2, text3, flags);
    }

    public void SendText(string connectionId, string text) {
      server.ForwardText(ConnectionId, text);
    }

    public void SendTypedData(string connectionId, string text1, string text2, int[] types, string[] names, string[] values, string[] extra) {
      server.ForwardTypedData(ConnectionId, text1, text2, types, names, values, extra);
    }

    /// <summary>
    /// Throws EngineException 702 on every call, so ICloneable callers get an exception instead of
    /// a copy.
    /// </summary>
    public Object Clone() {
      throw new EngineException(702, "Clone is not supported by Connection.");
    } // Clone()
  }

  /// <summary>
  /// Listening server that owns the table of ClientConnections. It decides in AcceptClient whether
  /// each socket is admitted, relays connection events to logSink and Callback, and answers named
  /// settings in ProcessSetting.
  /// </summary>
  internal class ConnectionServer : ServerBase {

    /// <summary>
    /// Compared against Connections.Count in HasCapacity and AcceptClient. With 100000, the socket
    /// that would become the 100001st entry is refused.
    /// </summary>
    protected internal int MaxConnections = 100000;
    /// <summary>
    /// Makes a nested or concurrent Shutdown return at once; it is cleared in Shutdown's finally
    /// block.
    /// </summary>
    private bool shuttingDown = false;
    protected internal bool IsEnabled = false;
    /// <summary>
    /// Set only when the owner implements IServerHandler; each Forward method does nothing while it
    /// is null.
    /// </summary>
    protected internal IServerHandler Callback = null;
    protected internal SocketOptions ServerOptions = new SocketOptions();
    private int preferredDHGroupBits = 2048;
    /// <summary>
    /// Maps connection id to ConnectionBase2. Entries are added in AcceptClient and removed in
    /// DisconnectConnection and ReleaseConnection; loops walk Clone() snapshots so removals during
    /// a loop do not break the enumerator.
    /// </summary>
    public System.Collections.Hashtable Connections = new System.Collections.Hashtable();
    /// <summary>
    /// Ids whose disconnect came with code 0. Shutdown compares its count with Connections.Count,
    /// and ReleaseConnection removes ids from it.
    /// </summary>
    public ConnectionList ClosedConnections = new ConnectionList();
    private byte [] buffer = ComponentSettings.f;
    private bool trustAll = false;
    private int debugLevel = 0;
    private int connectionTimeout = 0;
    private int maxLineLength = 2048;
    private int idleTimeout = 0;
    private string allowedClients = "*";
    private string blockedClients = "";
    /// <summary>
    /// The owner, when it implements ILogSink; every Notify method is a no-op while this is null.
    /// </summary>
    private ILogSink logSink = null;
    /// <summary>
    /// logSink is taken before ResetDefaults and Callback after it. An EngineException from Wl(3)
    /// is swallowed, so construction still succeeds.
    /// </summary>
    public ConnectionServer( object owner, object syncRoot) :
     base( owner, syncRoot) { if (owner is ILogSink) { logSink = (ILogSink)owner; } ResetDefaults(); if (owner is IServerHandler) { Callback = (IServerHandler)owner; WE(false); try {
        Wl(3); } catch (EngineException) {} } }


    public override void Reset() { 
      ResetDefaults(); 
    }

    /// <summary>
    /// Restores the configuration and replaces both collections with new empty ones. Connections
    /// still held in the old tables are no longer tracked by this server.
    /// </summary>
    private void ResetDefaults() {
      MaxConnections = 100000;
      shuttingDown = false;
      IsEnabled = false;
      ServerOptions = new SocketOptions();
      WG(false);
      Wz(3072);
      preferredDHGroupBits = 2048;
      Connections = new System.Collections.Hashtable();
      ClosedConnections = new ConnectionList();
      buffer = ComponentSettings.f;
      trustAll = false;
      debugLevel = 0;
      connectionTimeout = 0;
      maxLineLength = 2048;
      HZ(0);
      // Runs only when OsInfo.F() returns 6 or more; for example 5 skips both calls.
      if (!(OsInfo.F() < 6)) {
        Xs(0x00010000);
        Xk(0x00004000);
      }
      base.s = false;
      I = true;
    }

    /// <summary>
    /// Calls Shutdown before the base when started is true and fff is false. Shutdown itself
    /// returns early if one is already running.
    /// </summary>
    public override void SetStarted(bool started) {
      if (started && !fff) {
        this.Shutdown();
      }
      base.SetStarted(started);
    }

    /// <summary>
    /// FindConnection throws EngineException 126 for an unknown id, so these send and close calls
    /// throw rather than ignore the id.
    /// </summary>
    public virtual void SendText( object connectionId, string text) { FindConnection( connectionId).yd( text); }

    public void SendBytes( object connectionId, byte [] data) { FindConnection( connectionId).ys( data); }

    /// <summary>
    /// Converts the text with ByteArrayHelper.Eo using the value of h(), then sends it through
    /// SendBytes, so an unknown id also throws 126.
    /// </summary>
    public virtual void SendEncoded(object connectionId, string text) { 
      this.SendBytes(connectionId, ByteArrayHelper.Eo( text, ((ComponentSettings)this).h())); 
    }
    
    public virtual void CloseConnection( Object connectionId) { FindConnection( connectionId).yQ( false); }
    public virtual void Shutdown() {
      // Only the flag check and Activate(false) run under ffg. An EngineException from Activate is
      // ignored so open connections are still closed.
      lock(ffg) {
        if (shuttingDown) {
          return;
        }

        shuttingDown = true;
        try {
          this.Activate(false);
        } catch (EngineException) { }
      }

      try {
        // Iterates a copy, because disconnect callbacks can remove entries from Connections while
        // the loop runs.
        System.Collections.Hashtable snapshot = (System.Collections.Hashtable)this.Connections.Clone();

        System.Collections.IEnumerator keys = snapshot.Keys.GetEnumerator();
        while (keys.MoveNext())
        {
          object key = keys.Current;
          object connection = null;

          // Each entry is re-read under the lock; one removed since the snapshot reads as null and
          // is skipped.
          lock (ffg) {
            connection = this.Connections[key];
          }

          // Entries that are not ConnectionBase2 are skipped.
          if (connection != null && connection is ConnectionBase2) {
            ((ConnectionBase2) connection).B(false, false);
          }
        }

        while (this.ClosedConnections.Count < this.Connections.Count) this.Uw();

        // The first loop calls Uw until ClosedConnections holds as many ids as Connections. This
        // one repeats until Connections is empty, which depends on DisconnectConnection or
        // ReleaseConnection removing entries.
        while (this.Connections.Count > 0) { this.Uw(); }
        ClosedConnections.Clear();
      }
      finally { 
        // Cleared even when an exception escapes, so a later Shutdown is not skipped.
        shuttingDown = false; 
      }

    } 


    public override void SetEnabled( bool value) { 
      this.IsEnabled = value; 
    }

    public override bool GetEnabled() { 
      return this.IsEnabled; 
    }


    /// <summary>
    /// For each matched name, l() true means a read that returns the value as text; otherwise the
    /// new value is stored and the method returns "". Names not matched here go to
    /// base.ProcessSetting.
    /// </summary>
    protected internal override string ProcessSetting( SettingRequest setting) {
      if( setting.d( "MaxConnections") ) {
        if( setting.l()) {
          return this.GetMaxConnections().ToString();
        }
        this.SetMaxConnections(setting.V());
      } else if( setting.d( "MaxLineLength") || setting.d( "DefaultMaxLineLength")) {
        if( setting.l()) {
          return this.GetMaxLineLength().ToString();
        }
        SetMaxLineLength(setting.V());
      } else if( setting.d( "PreferredDHGroupBits")) {
        if( setting.l()) {
          return this.preferredDHGroupBits.ToString();
        }
        this.preferredDHGroupBits = setting.V();
      } else if( setting.d( "SSLProvider")) {
        if( setting.l()) {
          // A null from sI() is returned as "".
          return this.sI() ?? "";
        }
        WI(setting.r());
      } else if( setting.d( "SSLCipherStrength")) {
        if( setting.l()) {
          return this.sr().ToString();
        }
        Wd(setting.V());
      } else if( setting.d( "SSLEnabledProtocols")) {
        if( setting.l()) {
          return this.sa().ToString();
        }
        Wz(setting.V());
      } else if(( setting.d( "SSLEnabledCipherSuites") || setting.d( "DefaultSSLEnabledCipherSuites"))) {
        // With a connection id from s() the request targets that connection, and FindConnection
        // throws 126 if the id is unknown; without one it acts on the server.
        if( !ByteArrayHelper.wN( setting.s())) {
          ClientConnection connection = (ClientConnection) FindConnection(setting.s());
          if (setting.l()) return connection.GetRemoteInfo();
          connection.WriteLog( setting.r());
        } else {
          if (setting.l()) return this.sG();
          WA( setting.W());
        }
      } else if( setting.d( "SSLSecurityFlags")) {
        if( setting.l()) {
          return this.sk().ToString();
        }
        this.yB( setting.V());
      } else if( setting.d( "SSLClientMode")) {
        if( setting.l()) {
          return this.nD().ToString();
        }
        WE( setting.O());
      } else if( setting.d( "KeepAlive")) {
        if( setting.l()) {
          return this.IH().ToString();
        }
        Xf( setting.O());
      } else if( setting.d( "Linger")) {
        if( setting.l()) {
          return this.In().ToString();
        }
        this.XX(setting.O());
      } else if( setting.d( "DefaultConnectionTimeout")) {
        if( setting.l()) {
          return this.GetConnectionTimeout().ToString();
        }
        SetConnectionTimeout( setting.V());
      } else if( setting.d( "AllowedClients")) {
        if( setting.l()) return GetAllowedClients();
        SetAllowedClients( setting.r());
      } else if( setting.d( "BlockedClients")) {
        if( setting.l()) return this.GetBlockedClients();
        SetBlockedClients( setting.r());
      } else if( setting.d( "DefaultIdleTimeout")) {
        if( setting.l()) return this.GetIdleTimeout().ToString();
        SetIdleTimeout(setting.V());
      } else if( setting.d( "IdleTimeout")) {
        // Only a per-connection form exists. With no id this does nothing and returns "".
        if( !ByteArrayHelper.wN( setting.s())) {
          ConnectionBase2 connection = (ConnectionBase2) FindConnection(setting.s());
          if (setting.l()) return connection.UG().ToString();
          connection.E(setting.V());
        }
      } else if(( setting.d( "SSLNegotiatedVersion")
       || setting.d( "SSLNegotiatedCipherEncAlg")
       || setting.d( "SSLNegotiatedCipher")
       || setting.d( "SSLNegotiatedCipherSuite")
       || setting.d( "SSLNegotiatedKeySize")
       || setting.d( "SSLNegotiatedKeyExchange")
       || setting.d( "SSLNegotiatedKeyExchangeSize")) && setting.l()) {
        // These names are read-only: a write fails the l() test above and goes to
        // base.ProcessSetting. A read with no connection id returns "".
        if( !ByteArrayHelper.wN( setting.s())) {
          ConnectionBase2 connection = (ConnectionBase2) FindConnection(setting.s());
          return connection.HR(setting.F());
        }
      }
      
      else { return base.ProcessSetting(setting); }
      return "";
    }

    public byte [] GetBuffer() {
      return this.buffer;
    }

    public bool IsTrustAll() {
      return this.trustAll;
    }

    public string GetAllowedClients() {
      return this.allowedClients;
    }

    public void SetAllowedClients(string value) {
      this.allowedClients = value;
    }

    public string GetBlockedClients() {
      // blockedClients is read and written under ffg, while allowedClients has no lock.
      lock (ffg) { return this.blockedClients; }
    }

    public void SetBlockedClients(string value) {
      lock (ffg) { this.blockedClients = value; }
    }

    public int GetDebugLevel() {
      return this.debugLevel;
    }

    /// <summary>
    /// Also passes whether level is above 0 to Logger.ks. Existing connections keep the level they
    /// were given at accept time; only sockets accepted later get the new value.
    /// </summary>
    public virtual void SetDebugLevel(int level) {
      this.debugLevel = level;
      Logger.ks((level > 0));
    }

    public int GetConnectionTimeout() {
      return this.connectionTimeout;
    }

    public void SetConnectionTimeout(int timeout) {
      this.connectionTimeout = timeout;
    }

    public virtual int GetIdleTimeout() {
      return this.idleTimeout;
    }

    public virtual void SetIdleTimeout(int timeout) {
      this.idleTimeout = timeout;
    }

    public int GetMaxLineLength() {
      return this.maxLineLength;
    }

    public void SetMaxLineLength(int length) {
      this.maxLineLength = length;
    }

    /// <summary>
    /// True while the table has room: with 100000 as the limit, 99999 entries give true and 100000
    /// give false.
    /// </summary>
    protected internal override bool HasCapacity() {
      return this.Connections.Count < this.MaxConnections;
    }

    
    /// <summary>
    /// The checks run only when activating with nT() true; deactivation goes straight to the base.
    /// </summary>
    public override void Activate( bool active) {
      if (active && nT()) {
        // only tls servers require a certificate 
        if (sl() == null) {
          string message = "A valid certificate is required before the server can be activated.";
          throw new EngineException(282, message);
        }

        // Both bits of the mask must be set: sa() of 0x3000 enters the check, while 0x1000 or
        // 0x2000 alone skips it. Activation is refused when Hs() is false.
        if ((this.fiz == 1) && ((this.sa() & 0x3000) == 0x3000))
        {
          if (!Hs())
          {
            throw new EngineException(202, "TLS1.3 is not supported on the current version of Windows.");
          }
        }

        ConnectionBase2.XX(((ComponentSettings)this).E(), sG());
      }
      
      // Reached once the checks pass, for both activate and deactivate.
      base.Activate(active);
    }

    protected internal override bool AcceptClient(System.Net.Sockets.Socket socket) {
      // An array so NotifyAccept can change the decision by reference. A log sink can admit or
      // refuse a socket regardless of the checks made here.
      bool [] accept = {this.Connections.Count < this.MaxConnections};
      // Evaluated left to right with short-circuiting: the block list is consulted only if there
      // is room, and the allow list only if the address is not blocked. Both lists may resolve
      // hostnames.
      accept[0] = accept[0] && !this.IsBlockedAddress(ThreadWaiter.V(socket)) && IsAllowedAddress(ThreadWaiter.V(socket));
      NotifyAccept(ThreadWaiter.V(socket), ThreadWaiter.X(socket), accept);
      if( accept[0]) {
        ConnectionStarter starter = new ConnectionStarter();
        starter.Server = this;
        // Socket hash code and IdGenerator.X() joined as text with no separator; for example 1234
        // and 7 give "12347".
        string connectionId = socket.GetHashCode().ToString() + IdGenerator.X().ToString();
        starter.Connection = CreateConnection(socket, connectionId);
        // Each setting is copied from the server at accept time, so later server changes do not
        // reach connections already accepted.
        starter.Connection.W( false);
        starter.Connection.HZ( this.GetDebugLevel());
        starter.Connection.l( this.GetConnectionTimeout());
        starter.Connection.yC( this.GetBuffer());
        starter.Connection.Wt( this.IsTrustAll());
        starter.Connection.XW( this.GetMaxLineLength());
        starter.Connection.XX( this.In());
        starter.Connection.Xv( this.II());
        starter.Connection.XJ( this.Iv());
        starter.Connection.Xf( this.IH());
        starter.Connection.Xk( this.Ia());
        starter.Connection.Xs( this.IG());
        starter.Connection.WX( this.nC());
        starter.Connection.Xl( this.Ik());
        starter.Connection.Y( ((ComponentSettings)this).K());
        starter.Connection.W( ((ComponentSettings)this).h());
        starter.Connection.M( ((ISnmpTimeoutSource)this).l());
        starter.Connection.s( this.O());
        starter.Connection.XM( this.Ir());
        starter.Connection.M( this.C());
        ((ComponentSettings)starter.Connection).l( this.o);
        starter.Connection.WC( this.ss());
        starter.Connection.Wd( this.sr());
        starter.Connection.WA( this.sG());
        starter.Connection.Wz( this.sa());
        starter.Connection.U(base.F() );
        starter.Connection.n(nl());
        starter.Connection.O( this.z());
        starter.Connection.E( ((ConnectionBase2)this).Q());
        starter.Connection.yB( this.sk());
        starter.Connection.Wk( this.ny());
        starter.Connection.Wl( this.nJ());
        starter.Connection.WC( this.ss());
        starter.Connection.WE( false);
        starter.Connection.WH(this.sl());
        starter.Connection.Q( this.nn());
        starter.Connection.r(ns());
        starter.Connection.SetEnabled(GetEnabled());
        starter.Connection.Ws(this);
        starter.Connection.WG(this.nx());
        starter.Connection.fie = this.preferredDHGroupBits;
        starter.Connection.E(this.GetIdleTimeout());
        starter.Connection.WO(this.no());
        starter.Connection.X(s());
        starter.Connection.C(nI());
        starter.Connection.WW(na());
        starter.Connection.Wy(nk());
        starter.Connection.Wr(sn());
        // Registered before the thread starts, so events raised during startup already find the id
        // in Connections.
        ThreadWaiter.B( this.Connections, connectionId, starter.Connection);

        // One thread per connection; ConnectionStarter marks it as a background thread and runs
        // ProcessConnection.
        new System.Threading.Thread(new System.Threading.ThreadStart(starter.RunThread)).Start(); 
      }
      // Returns the decision as NotifyAccept left it, which may differ from the checks above.
      return( accept[0]);
    }

    protected internal virtual void ProcessConnection(object state) {
      try
      {
        // Both culture settings share one try block: an invalid first name throws and the second
        // is skipped. An empty value keeps the thread's current culture.
        if (!ByteArrayHelper.wN(this.O()))
        {
          System.Threading.Thread.CurrentThread.CurrentUICulture = new System.Globalization.CultureInfo(this.O());
        }
        if (!ByteArrayHelper.wN(((ISnmpTimeoutSource)this).l()))
        {
          System.Threading.Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo(((ISnmpTimeoutSource)this).l());
        }
      }
      catch
      {
        // Invalid localeID. Continue with default locales.
      }
      // The state must be a ClientConnection; if CreateConnection is overridden to return another
      // ConnectionBase2, this cast throws.
      ClientConnection connection = (ClientConnection) state;
      object lockObject = ((ComponentSettings)connection).n();
      // Runs under the lock object from the connection's n() for the whole B(true, false) call.
      lock(lockObject) { connection.B( true, false); }
    }

    protected internal virtual ConnectionBase2 CreateConnection(System.Net.Sockets.Socket socket, string connectionId) {
      // Passes the server's ffg as the sync root, so the connection and the server share one lock.
      // ServerOptions is then applied through yW.
      ClientConnection connection = new ClientConnection(this, socket, this.ffg, connectionId);
      connection.yW(this.ServerOptions);
      return( connection);
    }

    public void SetMaxConnections(int count) {
      lock(this.ffg) { MaxConnections = count; }
    }

    public int GetMaxConnections() {
      lock(this.ffg) { return MaxConnections; }
    }

    public System.Collections.Hashtable GetConnections() {
      return this.Connections;
    }

    /// <summary>
    /// Looks up the id under ffg and throws EngineException 126 when it is absent, so callers never
    /// receive null.
    /// </summary>
    protected internal ConnectionBase2 FindConnection( object connectionId) {
      object connection = null;
      lock(this.ffg) {
        connection = ThreadWaiter.M(this.Connections, connectionId);
      }
      
      if( connection == null) {
        throw new EngineException(126, "Invalid connectionID.");
      }
      
      return (ConnectionBase2) connection;
    }

    
    public bool IsHostname(string address)
    {
      if (address.Contains(":")) return false; 
      for (int i=0; i<address.Length; i++)
      {
        if (((address[i] >= 97) && (address[i] <= 122)) || ((address[i] >= 65) && (address[i] <= 90)) || (address[i] == 45))
        {
          return true;
        }
      }
      return false;
    }

    /// <summary>
    /// Only the exact string "*" counts as the wildcard; " * " is not blank after trimming, so it
    /// goes through HostMatcher.p instead.
    /// </summary>
    public bool IsAllowedAddress(string address)
    {
      // if no address specified, return all.
      if ((this.allowedClients == null) || this.allowedClients.Equals("*") || this.allowedClients.Trim().Equals("")) return true;

      // parse each allowed client and return true if address is matched.
      string[] entries = ByteArrayHelper.A(this.allowedClients, ",");
      for (int i=0; i<entries.Length; i++)
      { 
        string entry = entries[i].Trim();
        if (HostMatcher.p(address, entry)) return true;
        if (this.IsHostname(entry))
        {
          // Each resolved address is compared to address as an exact string, so textual forms of
          // the same address must match exactly.
          string[] resolved = ThreadWaiter.l(entry);  // resolve hostname into ip address(es).
          for (int j=0; j<resolved.Length; j++)
          {
            if (resolved[j].ToString().Equals(address))
              return( true);
          }
        }
      }
      return false;
    }

    /// <summary>
    /// A value for which ByteArrayHelper.wN is true blocks nothing. Otherwise each comma-separated
    /// entry is trimmed and matched, and hostname entries are resolved as in IsAllowedAddress.
    /// </summary>
    public bool IsBlockedAddress(string address) {
      string blocked = this.GetBlockedClients();

      if (ByteArrayHelper.wN(blocked)) {
        return false;
      }

      string[] entries = ByteArrayHelper.A(blocked, ",");
      for( int i = 0; i < entries.Length; i++) {
        string entry = entries[i].Trim();
        if (HostMatcher.p(address, entry)) return( true);
        if (this.IsHostname(entry))
        {
          string[] resolved = ThreadWaiter.l(entry);  // resolve hostname into ip address(s).
          for (int j=0; j<resolved.Length; j++)
          {
            if (resolved[j].ToString().Equals(address))
              return( true);
          }
        }
      }
      return( false);
    }

    protected internal virtual void NotifyAccept( String address, int port, bool [] accept) {
      if (this.logSink != null) { this.logSink.X(address, port, accept); }
    }

    /// <summary>
    /// Code 0 puts the id into ClosedConnections before notifying. A non-zero code notifies and
    /// then removes the entry, rechecking first because the sink may already have released it.
    /// </summary>
    public void DisconnectConnection(Object connectionId, int code, string description) {
      if( this.Connections.ContainsKey( connectionId)) {
        if( code == 0) {
          lock(this.ffg) { this.ClosedConnections.Add( connectionId); }
        } 

        // The id is cast to string; a non-string id that is present in the table throws
        // InvalidCastException here.
        NotifyDisconnect( (string) connectionId, code, description);
        if( code != 0 && this.Connections.ContainsKey( connectionId)) {
          this.Connections.Remove( connectionId);
        }
      }
    }

    protected internal virtual void NotifyDisconnect( string connectionId, int code, string description) {
      if (this.logSink != null) { this.logSink.q(connectionId, code, description); }
    }

    public void WriteData( Object connectionId, byte [] data, bool flag) {
      NotifyData( (string) connectionId, data, flag); 
    }

    protected internal virtual void NotifyData( string connectionId, byte [] data, bool flag) {
      if (this.logSink != null) { this.logSink.r(connectionId, data, flag); }
    }

    /// <summary>
    /// Notifies first, then under ffg drops the id from ClosedConnections and Connections. Unknown
    /// ids are ignored, so a repeated release does nothing.
    /// </summary>
    public void ReleaseConnection( object connectionId, int code, string description) {
      if( this.Connections.ContainsKey( connectionId)) {
        NotifyRelease( (string) connectionId, code, description);
        lock(this.ffg) {
          if( this.ClosedConnections.Contains( connectionId)) {
            this.ClosedConnections.h( connectionId);
          }
          this.Connections.Remove( connectionId);
        }
      }
    }

    protected internal virtual void NotifyRelease(string connectionId, int code, string description) {
      if (this.logSink != null) { this.logSink.L(connectionId, code, description); }
    }

    /// <summary>
    /// Only notifies; the table entry is left in place.
    /// </summary>
    public void StopConnection( Object connectionId) { 
      this.NotifyStop( (string) connectionId); 
    }

    public virtual void NotifyStop( string connectionId) {
      if (this.logSink != null) { this.logSink.N(connectionId); }
    }

    public void LogConnectionMessage(Object connectionId, int level, string message) {
      NotifyMessage((string) connectionId, level, message);
    }

    /// <summary>
    /// The message is prefixed with the id: id "42" with "ready" gives "42: ready".
    /// </summary>
    protected internal virtual void NotifyMessage(string connectionId, int level, string message) {
      if (this.logSink != null) { this.logSink.B(connectionId, level, connectionId + ": " + message); }
    }

    /// <summary>
    /// Server-level messages use the id "0", so they read "0: " followed by the text.
    /// </summary>
    public override void LogMessage( int level, string message) {
      this.NotifyMessage( "0", level, message);
    }

    /// <summary>
    /// All three Forward methods pass the id as a string to Callback and do nothing when Callback
    /// is null.
    /// </summary>
    public virtual void ForwardText(Object connectionId, string text) {
      if (Callback != null) { Callback.SendText((string) connectionId, text); }
    }

    public virtual void ForwardData(Object connectionId, byte[] data, string text1, string text2, string text3, bool[] flags)
    {
      if (Callback != null) { Callback.SendData((string)connectionId, data, text1, text2, text3, flags); }
    }

    public virtual void ForwardTypedData(object connectionId, string text1, string text2, int[] types, string[] names, string[] values, string[] extra) {
      if (Callback != null) { Callback.SendTypedData((string) connectionId, text1, text2, types, names, values, extra); }
    }

    /// <summary>
    /// Walks a snapshot so timeouts that close connections cannot break the loop. Only connections
    /// whose UG() is above zero get tN(interval).
    /// </summary>
    internal override void CheckTimeouts( int interval) {
    base.CheckTimeouts(interval);
      System.Collections.Hashtable snapshot = (System.Collections.Hashtable)this.Connections.Clone();;

      System.Collections.IEnumerator keys = snapshot.Keys.GetEnumerator();
      while (keys.MoveNext())
      {
        object key = keys.Current;
        ConnectionBase2 connection = (ConnectionBase2)snapshot[key];
        if (connection != null && connection.UG() > 0) {
          connection.tN(interval);
        }
      }
    }

    /// <summary>
    /// Carries the server and the connection into the new thread, since ThreadStart takes no
    /// argument.
    /// </summary>
    private sealed class ConnectionStarter {
      public ConnectionBase2 Connection;
      public ConnectionServer Server;

      internal void RunThread() {
        // A background thread does not keep the process alive once the foreground threads end.
        System.Threading.Thread.CurrentThread.IsBackground = true;
        Server.ProcessConnection(Connection);
      }
    }

  }

   /// <summary>
   /// Datagram server with an optional secure mode. Without it, packets go straight to OnData; with
   /// it, each peer "address:port" gets a DtlsConnection2, whose handshake runs on its own thread
   /// and is collected by CheckConnections.
   /// </summary>
   internal class SslServer : SslServerBase, ConnectionHandler {

    private int protocolFlags = 0;
    private bool allowResume = false;
    private bool started = false;
    /// <summary>
    /// Set when secure mode is disabled in server mode; CheckConnections then calls CompleteAccept
    /// on each handshake still in progress.
    /// </summary>
    private bool stopping = false;
    private Certificate2 serverCertificate = null;
    private SslOptions verifyOptions = new SslOptions();
    private int maxConnections = 100000;
    private bool logSslPackets = false;
    private string enabledCipherSuites = "*";
    private string caCertFilePaths = "";
    private string sslCaCerts = "";
    private string clientCaCerts = "";
    private bool reuseSslSession = false;
    private bool enableRenegotiation = true;
    /// <summary>
    /// Stored through SSLSecurityFlags and copied to each new connection by InitializeConnection.
    /// </summary>
    private int securityFlags = 0;
    private string signatureAlgorithms = "sha512-ecdsa,sha512-rsa,sha512-dsa,sha384-ecdsa,sha384-rsa,sha384-dsa,sha256-ecdsa,sha256-rsa,sha256-dsa,sha224-ecdsa,sha224-rsa,sha224-dsa,sha1-ecdsa,sha1-rsa,sha1-dsa";
    private string supportedGroups = "ecdhe_secp256r1,ecdhe_secp384r1,ecdhe_secp521r1";
    private string keyLogFile = "";
    private bool requireClientCert = false;
    private int keepAliveMode = 1;
    /// <summary>
    /// AcceptState entries for handshakes started by ReceiveData. CheckConnections rebuilds the
    /// list under ffg, and disabling waits until it is empty.
    /// </summary>
    private ConnectionList pendingAccepts = new ConnectionList();
    private int keepAliveTime = 60;
    private int keepAliveInterval = 2;
    private bool sslEnabled = false;
    /// <summary>
    /// Chooses between the per-peer table path (true) and the single primaryConnection path in
    /// SetEnabledState and CheckConnections.
    /// </summary>
    private bool serverMode = true;
    private bool requireCertKey = true;
    private Certificate2 clientCertificate = null;
    /// <summary>
    /// Outgoing session created by CreatePrimaryConnection; FindConnection matches it by address
    /// and port before looking in the table.
    /// </summary>
    private DtlsConnection2 primaryConnection = null;
    internal System.Collections.Hashtable ConnectionTable = new System.Collections.Hashtable();

    public SslServer( object owner, object syncRoot) :
     base( owner, syncRoot) { this.sslEnabled = false; this.serverMode = true; } // constructor

    /// <summary>
    /// A no-op when the value is unchanged. Changing it while kc() is true throws 117.
    /// </summary>
    public virtual void SetSslEnabled(bool value) {
      if (value == this.sslEnabled) return;
      if (kc()) throw new EngineException(117, "Cannot change the SSLEnabled when control is Active.");
      this.sslEnabled = value;
    }

    public virtual void SetAllowResume(bool value) {
      allowResume = value;
    }

     public virtual void SetStarted(bool value) {
      lock (ffg)
      {
          started = value;
      }
    }

    public virtual void SetServerCertificate(Certificate2 certificate) {
      serverCertificate = certificate;
    }

    public virtual void SetRequireClientCert(bool value) {
      requireClientCert = value;
    }

    public void SetRequireCertKey(bool value) {
      requireCertKey = value;
    }

    public virtual bool IsSslEnabled() {
      return this.sslEnabled;
    }

    public bool IsStarted() {
      lock (ffg)
      {
        return this.started;
      }
    }

    public virtual bool GetAllowResume() {
      return allowResume;
    }

    public virtual Certificate2 GetServerCertificate() {
      return serverCertificate;
    }
    
    public virtual bool GetRequireClientCert() {
      return requireClientCert;
    }

    public System.Collections.Hashtable GetConnectionTable() {
      return ConnectionTable;
    }

    /// <summary>
    /// The primary connection is matched through its subject and epoch, which InitializeConnection
    /// sets to the address and port. Otherwise the lookup builds the same "address:port" key that
    /// AddConnection uses.
    /// </summary>
    private DtlsConnection2 FindConnection( string address, int port) {
      lock (ffg) {
        if (primaryConnection  != null && address.Equals(primaryConnection.GetSubject()) && port == primaryConnection.GetEpoch()) {
          return primaryConnection;
        }
        return (DtlsConnection2) ThreadWaiter.M(GetConnectionTable(), address + ":" + port);
      }
    }
    
    /// <summary>
    /// With required true, a missing id throws; with false it returns null, as SetEnabledState
    /// relies on.
    /// </summary>
    protected internal DtlsConnection2 GetConnectionById(string connectionId, bool required) {
      lock (ffg) {
        DtlsConnection2 connection = null;
        connection = (DtlsConnection2) ThreadWaiter.M(GetConnectionTable(), connectionId);
        if( required && connection == null) throw new EngineException("Invalid ConnectionId: " + connectionId);
        return connection;
      }
    }

    private void AddConnection(DtlsConnection2 connection) {
      lock (ffg) {
        // Keyed by GetHost(), so InitializeConnection must run before this call.
        ThreadWaiter.B(ConnectionTable, connection.GetHost(), connection);
      }
    }
    
    private void ClearConnections() {
      lock (ffg) {
        ConnectionTable.Clear();
      }
    }

    private void RemoveConnection(string connectionId) { 
      lock (ffg) {
        ConnectionTable.Remove(connectionId);
      }
    }
    
    /// <summary>
    /// Must run before AddConnection, because it sets the host string that becomes the table key.
    /// Each setting is copied at creation, so later setting changes only reach new connections.
    /// </summary>
    protected internal void InitializeConnection(DtlsConnection2 connection, string address, int port) {
      connection.SetHost(address + ":" + port);
      connection.SetSubject(address);
      connection.SetEpoch(port);
      connection.SetIdentity(WX());
      connection.SetMtu(Wt());

      // Uses ((ISnmpTimeoutSource)this).d() unless it returns 0, in which case 5 is used.
      connection.GetRecords().SetKeepAliveTimeout(((ISnmpTimeoutSource)this).d() == 0 ? 5 : ((ISnmpTimeoutSource)this).d());
      connection.GetRecords().SetRequireClientCertificate(allowResume);
      connection.GetRecords().SetLocalCertificate(serverCertificate);
      connection.GetRecords().SetExpectedCertificate(clientCertificate);
      connection.GetRecords().SetLogLevel(gjp);
      connection.GetRecords().SetTraceEnabled(logSslPackets);
      connection.GetRecords().SetHostName(enabledCipherSuites);
      connection.GetRecords().E(protocolFlags);
      connection.GetRecords().SetKeepAliveEnabled(requireClientCert);
      connection.GetRecords().SetKeepAliveMode(keepAliveMode);
      connection.GetRecords().SetHeartbeatIdle(keepAliveTime);
      connection.GetRecords().SetHeartbeatInterval(keepAliveInterval);
      connection.GetRecords().SetVerifyOptions(verifyOptions);
      connection.GetRecords().SetCrlPath(caCertFilePaths);
      connection.GetRecords().SetCertificateChainFile(sslCaCerts);
      connection.GetRecords().SetResumeSessions(reuseSslSession);
      connection.GetRecords().SetAllowRenegotiation(enableRenegotiation);
      connection.GetRecords().SetVerifyFlags(securityFlags);
      connection.GetRecords().SetCertificatePassword(clientCaCerts);
      connection.GetRecords().SetSignatureAlgorithms(signatureAlgorithms);
      connection.GetRecords().SetSupportedGroups(supportedGroups);
      connection.GetRecords().SetKeyLogFile(keyLogFile);
    }

    /// <summary>
    /// Returns at once when kc() already equals the requested state, so repeated calls do nothing.
    /// </summary>
    public override void SetEnabledState(bool enabled) {
      if (kc() == enabled) return;
      if (serverMode) {
        // Enabling secure server mode with requireCertKey set fails with 404 unless a certificate
        // is set and its sw() check passes.
        if (enabled && sslEnabled && requireCertKey) {
          if (serverCertificate == null) throw new EngineException(404, "Server certificate is required");
          if (! serverCertificate.sw()) throw new EngineException(404, "Server certificate private key is required");
        }
        if (!enabled && sslEnabled) {
          stopping = true;
          // Calls Uw until pendingAccepts is empty. Then each table entry is shut down and the
          // table cleared, before the base state changes.
          while (pendingAccepts.Count > 0) {
            this.Uw();
          }
          System.Collections.IEnumerator keys = ConnectionTable.Keys.GetEnumerator();
          while( keys.MoveNext()) {
            DtlsConnection2 connection = GetConnectionById((string)keys.Current, false);
            if (connection != null) {
              connection.GetRecords().Shutdown();
            }
          }
          ClearConnections();
        }
      }
      else {
        if (!enabled && sslEnabled && primaryConnection != null) {
          primaryConnection.GetRecords().Shutdown();
        }
      }
      // In server mode the started flag follows the new state, so ReceiveData accepts new peers
      // only while enabled.
      base.SetEnabledState(enabled);
      if (serverMode)
        SetStarted(enabled);
    }

   /// <summary>
   /// Does nothing beyond the base when not in server mode.
   /// </summary>
   internal override void CheckConnections(int interval) {
      base.CheckConnections( interval);
      if (!serverMode)
        return;
      
      ConnectionList stillPending = new ConnectionList();
      lock (ffg) {
        for (int i = 0; i < pendingAccepts.Count; i++) {
          SslServer.AcceptState pending = (SslServer.AcceptState) pendingAccepts[i];
          // IsReady is true while the handshake thread is still running, so those entries are
          // kept. A failed entry is reported and dropped from the table; a finished one is simply
          // dropped from the list.
          if (pending.IsReady()) { 
            if (stopping) {
              pending.CompleteAccept();
            }
            stillPending.Add(pending);
          }
          else if (pending.Error != null) {
            NotifyReceiveError(pending.Connection, 1, "Accept error" + EngineException.M(pending.Error), "Info");
            RemoveConnection(pending.Connection.GetHost());
          }
        }
        pendingAccepts = stillPending;
      }

      // Timers run on a snapshot. A timer error is reported as a warning and shuts that connection
      // down without stopping the loop.
      System.Collections.Hashtable snapshot = (System.Collections.Hashtable)ConnectionTable.Clone();
      System.Collections.IEnumerator keys = snapshot.Keys.GetEnumerator();
      while (keys.MoveNext())
      {
        object key = keys.Current;
        DtlsConnection2 connection = (DtlsConnection2)snapshot[key];
        if (connection != null && connection.GetRecords().IsConnected()) {
          try {
            connection.GetRecords().CheckTimers();
          } catch (EngineException ex) {
            NotifyWarning(connection, 0, "DoEvents error: " + ex.s());
            connection.GetRecords().Shutdown();
          }
        }
      }
    } 

    /// <summary>
    /// Same convention as ConnectionServer: l() true reads, otherwise the value is stored and "" is
    /// returned. Unmatched names go to base.ProcessSetting.
    /// </summary>
    protected internal override string ProcessSetting( SettingRequest setting) {
      if( setting.d( "EnabledCipherSuites") || setting.d( "SSLEnabledCipherSuites")) {
        if( setting.l()) return this.enabledCipherSuites;
        this.enabledCipherSuites = setting.W();
      } else if( setting.d( "MaxConnections")) {
        if( setting.l()) return this.maxConnections.ToString();
        this.maxConnections = setting.V();
      } else if( setting.d( "KeepAliveMode")) {
        if (setting.l()) return this.keepAliveMode.ToString();
        this.keepAliveMode = setting.V();
      } else if (setting.d("LogSSLPackets")) {
        if (setting.l()) return this.logSslPackets.ToString();
        logSslPackets = setting.O();
      } else if( setting.d( "KeepAliveTime")) {
        if( setting.l()) return this.keepAliveTime.ToString();
        this.keepAliveTime = setting.V();
      } else if (setting.d("KeepAliveInterval")) {
        if (setting.l()) return this.keepAliveInterval.ToString();
        this.keepAliveInterval = setting.V();
      } else if( setting.d( "UseRawPublicKey")) {
        if( setting.l()) return this.verifyOptions.k.ToString();
        this.verifyOptions.k = setting.O();
      } else if( setting.d( "CACertFilePaths")) {
        if( setting.l()) return this.caCertFilePaths;
        caCertFilePaths = setting.W();
      } else if( setting.d( "SSLCACerts")) {
        if( setting.l()) return this.sslCaCerts;
        sslCaCerts = setting.W();
      } else if( setting.d( "ReuseSSLSession")) {
        if( setting.l()) return this.reuseSslSession.ToString();
        this.reuseSslSession = setting.O();
      } else if( setting.d( "SSLCheckCRL")) {
        if( setting.l()) return this.verifyOptions.d.ToString();
        this.verifyOptions.d = setting.V();
      } else if( setting.d( "SSLCheckOCSP")) {
        if( setting.l()) return this.verifyOptions.K.ToString();
        this.verifyOptions.K = setting.V();
      } else if( setting.d( "SSLEnableRenegotiation")) {
        if( setting.l()) return this.enableRenegotiation.ToString();
        this.enableRenegotiation = setting.O();
      } 
      else if( setting.l() && (setting.d("SSLNegotiatedVersion")
        || setting.d("SSLNegotiatedCipher")
        || setting.d("SSLNegotiatedCipherSuite")
        || setting.d("SSLNegotiatedKeySize")
        || setting.d("SSLNegotiatedKeyExchange")
        || setting.d("SSLNegotiatedKeyExchangeSize")))
      {
          System.Collections.Hashtable info = null;
          string connectionId = setting.s();
          // An empty connection id reads from primaryConnection; otherwise GetConnectionById with
          // required true throws for an unknown id.
          if (ByteArrayHelper.wN(connectionId))
          {
              info = this.primaryConnection.GetRecords().GetConnectionInfo();
          }
          else
          {
            info = this.GetConnectionById(connectionId , true).GetRecords().GetConnectionInfo();
          }
          // A key that is not in the negotiated-info table reads as "" instead of throwing.
          if (!info.ContainsKey(setting.F())) return "";
          return (string)info[setting.F()];
      }
      else if( setting.d( "SSLSecurityFlags")) {
        if( setting.l()) return this.securityFlags.ToString();
        this.securityFlags = setting.V();
      } else if( setting.d( "SSLServerCACerts") || setting.d( "SSLClientCACerts")) {
        if( setting.l()) return this.clientCaCerts;
        this.clientCaCerts = setting.W();
      } else if( setting.d( "SignatureAlgorithms") || setting.d( "TLS12SignatureAlgorithms")) {
        if( setting.l()) return this.signatureAlgorithms;
        this.signatureAlgorithms = setting.W();
      } else if( setting.d( "SupportedGroups") || setting.d( "TLS12SupportedGroups")) {
        if( setting.l()) return this.supportedGroups;
        this.supportedGroups = setting.W();
      } else if ((setting.d("SSLEnabledProtocols"))) {
        return (((ushort)3072)).ToString();
      } else if( setting.d( "SSLKeyLogFile")) {
        if( setting.l()) return this.keyLogFile;
        keyLogFile = setting.W();
      } else return base.ProcessSetting(setting);

      return "";
    }

    public virtual void SetClientCertificate(Certificate2 certificate) {
      clientCertificate = certificate;
    }

    public virtual Certificate2 GetClientCertificate() {
      return clientCertificate;
    }
    
    /// <summary>
    /// Returns null unless a primary connection exists and IsClient() is true for its records.
    /// </summary>
    public virtual Certificate2 GetActiveCertificate() {
      DtlsConnection2 connection = primaryConnection;
      if (connection != null && connection.GetRecords().IsClient())
        return connection.GetRecords().GetPeerCertificate();
      else
        return null;
    }

    public override void SendToPrimary( byte[] data) {
      if (sslEnabled) {
        // When no connection matches Wf() and WM(), any old primary is shut down and a new one is
        // created and connected before the data is sent.
        DtlsConnection2 connection = FindConnection(Wf(), WM());
        if ( connection == null) {
          if (primaryConnection != null) {
            primaryConnection.GetRecords().Shutdown();
          }
          CreatePrimaryConnection();
          primaryConnection.GetRecords().Connect();
          connection = primaryConnection;
        }
        connection.GetRecords().SendApplicationData(data);
      }
      else {
      base.SendToPrimary(data);
      }
    }

    /// <summary>
    /// Replaces primaryConnection without shutting down the old one; SendToPrimary does that
    /// shutdown first.
    /// </summary>
    protected internal DtlsConnection2 CreatePrimaryConnection() {
      primaryConnection = new DtlsConnection2(this, ffg);
      InitializeConnection(primaryConnection, Wf(), WM());
      return primaryConnection;
    }

    /// <summary>
    /// Without secure mode, data goes to OnData with an empty connection id. With it, data goes to
    /// the connection for this address and port, and a new connection is made only for a
    /// ClientHello while started.
    /// </summary>
    public override void ReceiveData( byte[] data, string address, int port) {
      if( !sslEnabled) {
        OnData("", address, port, data);
      }
      else {
        try {
          DtlsConnection2 connection = FindConnection(address, port);
          if ( connection == null) {
            if( IsStarted() && DtlsConnection.IsClientHelloDatagram( data)) {
              // Starts as a capacity check against maxConnections; OnValidateConnection may change
              // it by reference.
              bool [] accept = {ConnectionTable.Count < maxConnections};
              OnValidateConnection(address, port, accept);
              if( accept[0]) {
                connection = new DtlsConnection2(this, ffg);
                InitializeConnection(connection, address, port);
                // Added to the table before the handshake thread starts, so later datagrams from
                // the same peer reach this connection.
                AddConnection(connection);
                AcceptState pending = new AcceptState(connection, ffg);
                
                System.Threading.Thread acceptThread = new System.Threading.Thread(new System.Threading.ParameterizedThreadStart(this.AcceptThread));
                acceptThread.IsBackground = true;
                acceptThread.Start(pending);
                // The thread is already running when the entry joins pendingAccepts. AcceptState
                // was created beforehand, so its flags are set even if the thread finishes first.
                lock (ffg) {
                  pendingAccepts.Add(pending);
                }
              }
            }
          }

          if (connection == null) {
            OnWarning("", 0, "No connection available, sourceAddress: " + address + ", sourcePort: " + port);
            return;
          }
          // The datagram that created a new connection is also delivered to it.
          connection.DeliverPacket(data);
        }
        catch (EngineException ex) {
          // An EngineException anywhere on the secure path is reported as a receive error and
          // handed to U; it does not propagate.
          OnReceiveError("", 1, "DataIn error: " + ex.s(), "Info");
          U(ex);
        }
      }
    }

    /// <summary>
    /// Disables first so pending handshakes and sessions are shut down, then drops the primary and
    /// clears the table before the base reset.
    /// </summary>
    protected internal override void ResetServer() {  
      SetEnabledState(false); 
      primaryConnection = null;
      ClearConnections(); 
      base.ResetServer();
    }

    public void NotifyConnectionError(DtlsConnection2 connection, int code, string description) {
      OnConnectionError(connection.GetHost(), connection.GetSubject(), connection.GetEpoch(), code, description);
    }

    /// <summary>
    /// Removes the table entry before raising OnReleased, so the handler no longer finds the id.
    /// </summary>
    public void NotifyReleased(DtlsConnection2 connection, int code, string description) {
      string connectionId = connection.GetHost();
      RemoveConnection(connectionId);
      OnReleased(connectionId, code, description);
    }
    
    /// <summary>
    /// The lock keeps the two setter calls and the write together, so another caller holding ffg
    /// cannot change them in between.
    /// </summary>
    public void WriteToConnection(DtlsConnection2 connection, byte[] data) {
      lock (ffg) {
        Jy(connection.GetSubject());
        HU(connection.GetEpoch());
        base.r(data, 0, data.Length);
      }
    }

    public void SendDataToConnection(DtlsConnection2 connection, byte[] data) {
      OnData(connection.GetHost(), connection.GetSubject(), connection.GetEpoch(), data);
    }

    /// <summary>
    /// Calls the base check directly with 20, skipping this class's handshake and timer work.
    /// </summary>
    public void CheckIdleTimeout() {
      base.CheckConnections(20);
    }

    public void NotifyWarning(DtlsConnection2 connection, int code, string description) {
      OnWarning(connection.GetHost(), code, description); 
    }
              
    public void NotifyReceiveError(DtlsConnection2 connection, int code, string description, string level) {
      OnReceiveError(connection.GetHost(), code, description, level);  
    }

    public void NotifyInfo(DtlsConnection2 connection, string message) {
      OnInfo(connection.GetHost(), message); 
    }


    /// <summary>
    /// Chooses the hook from IsClient() on the connection's records: client sessions raise
    /// OnSendSecureData, and the rest raise OnSendData.
    /// </summary>
    public void NotifyEncryptedData(DtlsConnection2 connection, byte[] data, string text1, string text2, string text3, bool[] flags) {
      if (connection.GetRecords().IsClient()) {
        OnSendSecureData(connection.GetHost(), data, text1, text2, text3, flags);
      }
      else {
        OnSendData(connection.GetHost(), data, text1, text2, text3, flags);
      }
    }

    /// <summary>
    /// These hooks are empty here; subclasses override them. OnValidateConnection leaves the
    /// capacity decision unchanged unless it is overridden.
    /// </summary>
    protected internal virtual void OnValidateConnection(string address, int port, bool[] accept) {}

    protected internal virtual void OnConnectionError(string connectionId, string address, int port, int code, string description) { }

    protected internal virtual void OnReleased(string connectionId, int code, string description)  {}

    protected internal virtual void OnData(string connectionId, string address, int port, byte[] data) { }

    protected internal virtual void OnWarning(string connectionId, int code, string description) {}
              
    protected internal virtual void OnReceiveError(string connectionId, int code, string description, string level) { }
    
    protected internal virtual void OnInfo(string connectionId, string message) {}

    protected internal virtual void OnSendData(string connectionId, byte[] data, string text1, string text2, string text3, bool[] flags) {} 
    
    protected internal virtual void OnSendSecureData(string connectionId, byte[] data, string text1, string text2, string text3, bool[] flags) {} 

    /// <summary>
    /// Both success and failure set Accepted to false under ffg; only a failure also records Error,
    /// which is how CheckConnections tells them apart.
    /// </summary>
    private void AcceptThread(Object state) {
      AcceptState pending = (AcceptState) state;
      try {
        pending.Connection.GetRecords().AcceptConnection();
        lock (ffg) {
          pending.Accepted = false;
        }
      }
      catch (Exception ex) {
        lock (ffg) {
          pending.Error = ex;
          pending.Accepted = false;
        }
      }
    }

    /// <summary>
    /// Handshake progress shared between AcceptThread and CheckConnections through the same lock
    /// object. Accepted starts true and means the handshake is still running.
    /// </summary>
    private sealed class AcceptState {
      public DtlsConnection2 Connection = null;
      public bool Accepted = false;
      public Exception Error = null;
      Object syncRoot = null;

      public AcceptState(DtlsConnection2 connection, Object lockObject) { 
        Connection = connection; 
        Accepted = true;
        Error = null;
        syncRoot = lockObject;
      }

      public bool IsReady() {
        lock(syncRoot) { return Accepted; }
      }
      
      /// <summary>
      /// Called by CheckConnections while stopping, for handshakes that have not finished.
      /// </summary>
      public void CompleteAccept() {
        Connection.GetRecords().tv();
      }
    }

  }

 }
