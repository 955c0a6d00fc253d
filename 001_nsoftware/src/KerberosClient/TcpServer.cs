/*
 * Runs a listening TCP server that turns each accepted socket into a tracked connection and routes
 * calls and events between the two. HandleAccepted checks the remote address against the block and
 * allow lists, lets the ConnectionRequest handler decide, then creates the connection, copies the
 * server settings onto it, stores it in Connections under a generated id and starts it on a
 * background thread. Send, close and per-connection config calls look up the id and delegate.
 * Connection events come back through the On and Handle methods, which forward them to the owner's
 * sinks and update Connections and ClosedConnectionIds under _KMD.
 */
using System;
using System.Collections;
using System.Net.Sockets;
using System.Threading;
using Microsoft.Win32;
using IPWorks.KeyChecks;
namespace KerberosClient {
  class TcpServer : SocketListener {
    /// <summary>
    /// Set while CloseAllConnections runs, so a second call returns at once instead of closing the
    /// same connections again.
    /// </summary>
    private bool closingAll;
    protected internal bool AutoReconnect;
    protected internal SslEventSink SslListener;
    /// <summary>
    /// CanAcceptConnection compares the Connections count against this limit.
    /// </summary>
    protected internal int MaxConnections = 100000;
    /// <summary>
    /// Handed to each new connection by CreateConnection; ResetDefaults swaps in a new instance.
    /// </summary>
    protected internal ProgressListener ConnectionDefaults = new ProgressListener();

    /// <summary>
    /// Copied onto each accepted connection in HandleAccepted, as are certificateData,
    /// maxLineLength and both timeouts.
    /// </summary>
    private bool authenticationRequired;
    private int debugLevel;
    private int defaultConnectionTimeout, defaultIdleTimeout; // Timeout for a connection and idle timeout
    /// <summary>
    /// Copied into each new connection's _9r field and exposed as the PreferredDHGroupBits setting.
    /// </summary>
    private int preferredDHGroupBits = 2048; // Preferred Diffie-Hellman group bits

    /// <summary>
    /// Code of the MailException GetConnectionById throws for an id that is not in Connections.
    /// </summary>
    public const int InvalidConnectionCode = 126;
    public const int ErrorCodeA = 105;
    public const int ErrorCodeB = 108;

    private ServerEventSink eventSink;

    /// <summary>
    /// Maps each connection id string built in HandleAccepted to its EndpointBase. An entry is
    /// added on accept and removed on a non-zero connect result or on disconnect.
    /// </summary>
    public Hashtable Connections = new Hashtable();
    /// <summary>
    /// Ids are added here when a connection reports a connect result of 0 and removed on
    /// disconnect; CloseAllConnections compares this count with the Connections count.
    /// </summary>
    public ObjectList ClosedConnectionIds = new ObjectList();

    private byte[] certificateData = PlatformInfo._XJD;
    private int maxLineLength = 2048;  
    /// <summary>
    /// "*", null or blank admits every address; anything else is a comma-separated list checked by
    /// IsAllowedClient.
    /// </summary>
    private string allowedClients = "*";
    /// <summary>
    /// A comma-separated list checked by IsBlockedClient, read and written under _KMD.
    /// </summary>
    private string blockedClients = "";

    /// <summary>
    /// The owner's interfaces decide where events go: a ServerEventSink receives connection and
    /// data events, and an SslEventSink receives the SSL ones. For an SSL owner, _vRG(false) and
    /// _d7E(3) are applied after ResetDefaults, and a MailException from _d7E is swallowed so
    /// construction still succeeds.
    /// </summary>
    public TcpServer(Object owner, Object context) :
      base(owner, context) {
      if (owner is ServerEventSink)
        eventSink = (ServerEventSink)owner;

      ResetDefaults();

      if (owner is SslEventSink) {
        SslListener = (SslEventSink)owner;
        _vRG(false);
        try {
          _d7E(3);
        }
        catch (MailException) { }
      }
    }

    public override void Reset() {
      ResetDefaults();
    }

    /// <summary>
    /// Replaces Connections and ClosedConnectionIds with new empty collections and restores the
    /// listed settings. allowedClients, blockedClients, defaultIdleTimeout and both event sinks
    /// keep their values.
    /// </summary>
    private void ResetDefaults() {
      MaxConnections = 100000;
      closingAll = false;
      AutoReconnect = false;
      ConnectionDefaults = new ProgressListener();
      _0j(false);
      _nx(3072);
      preferredDHGroupBits = 2048;
      Connections = new Hashtable();
      ClosedConnectionIds = new ObjectList();
      certificateData = PlatformInfo._XJD;
      authenticationRequired = false;
      debugLevel = 0;
      defaultConnectionTimeout = 0;
      maxLineLength = 2048;
      _fZD(0);
      if (EnvironmentInfo.GetOsMajorVersion() >= 6) {
        _y6D(65536);
        _k8E(_VJC);
      }
      UseAnyHost = false;
      UseLoopback = true;
    }

    public override void DisposeCore(bool disposing) {
      // Connections are closed only on an explicit dispose and only when _5bA is not set; the base
      // cleanup runs in every case.
      if (disposing && !_5bA) {
        CloseAllConnections();
      }
      base.DisposeCore(disposing);
    }

    /// <summary>
    /// Each send and close method here resolves the id through GetConnectionById, so an unknown id
    /// throws code 126 before anything is sent.
    /// </summary>
    public virtual void SendString(Object connectionId, String text) {
      GetConnectionById(connectionId)._5CD(text);
    }

    public void SendMessage(Object connectionId, DataSource source) {
      GetConnectionById(connectionId)._Twe(source);
    }

    // Send
    public void SendBytes(Object connectionId, byte[] data) {
      GetConnectionById(connectionId)._qhE(data);
    }

    // Send
    public void SendData(Object connectionId, byte[] data) {
      GetConnectionById(connectionId)._tKb(data);
    }

    // Send
    public void SendSegment(Object connectionId, byte[] data, int offset, int length) {
      GetConnectionById(connectionId)._hmF(data, offset, length);
    }

    public virtual void SendText(Object connectionId, String text) {
      // Converts the text to bytes with TextUtil._zBB and the server's _nCi() value, then takes
      // the SendData path.
      SendData(connectionId, TextUtil._zBB(text, _nCi()));
    }

    public void SendFrame(Object connectionId, DataSource source) {
      GetConnectionById(connectionId)._2C(source);
    }

    public void SendLine(Object connectionId, String text) {        
      // Appends _lAD, passes the text through MimeEncoding._nYH, and sends it with the same
      // connection call as SendBytes.
      GetConnectionById(connectionId)._qhE(MimeEncoding._nYH(text + _lAD));      
    }

    public void SendFrameAlt(Object connectionId, DataSource source) {
      // Makes the same connection call as SendFrame.
      GetConnectionById(connectionId)._2C(source);
    }

    public void SendStatusCode(Object connectionId, int code) {
      GetConnectionById(connectionId)._L5C(code);
    }

    public void CloseConnection(Object connectionId) {
      GetConnectionById(connectionId)._g8D();
    }

    public void AbortConnection(Object connectionId) {
      GetConnectionById(connectionId)._jnc();
    }

    public virtual void Disconnect(Object connectionId) {
      GetConnectionById(connectionId)._meh(false);
    }

    public void Flush(String connectionId) {
      GetConnectionById(connectionId)._kJI();
    }

    public void StopServer() {
      // Closing every connection through CloseAllConnections also deactivates the listener.
      CloseAllConnections();
    }

    public void Activate() {
      SetActive(true);
    }

    public void Deactivate() {
      SetActive(false);
    }

    /// <summary>
    /// Works in three phases. It calls _nhg until every entry in Connections has its id in
    /// ClosedConnectionIds, then calls _Syi(false, false) on each connection, then calls _nhg until
    /// HandleDisconnected has emptied Connections.
    /// </summary>
    public virtual void CloseAllConnections() {
      // The flag is tested and set under the lock, so of two concurrent callers only one proceeds.
      lock (_KMD) {
        if (closingAll)
          return;
        else
          closingAll = true;
      }

      try {
        // A MailException while deactivating is ignored, so the connections still get closed.
        SetActive(false);
      }
      catch (MailException) {
      }

      try {
        // With three connections of which two have reported code 0, the count is 2 < 3 and the
        // loop keeps calling _nhg. A non-zero connect result removes the entry from Connections,
        // which also lets the counts meet.
        while (ClosedConnectionIds.Count < PlatformHelper.DictionaryCount(Connections)) {
          _nhg();
        }

        // Iterates a clone, so removals by HandleDisconnected during the loop do not disturb the
        // enumeration. Each value is fetched again under the lock because it may already be gone.
        IEnumerator enumerator = PlatformHelper.GetDictionaryEnumerator((Hashtable)Connections.Clone());
        while (enumerator.MoveNext()) {
          Object key = enumerator.Current;
          Object value = null;
          lock (_KMD) {
            value = PlatformHelper.DictionaryGet(Connections, key);
          }
          if (value != null && value is EndpointBase) {
            ((EndpointBase)value)._Syi(false, false);
          }
        }

        // Ends only when every connection has been removed through HandleDisconnected.
        while (PlatformHelper.DictionaryCount(Connections) > 0) {
          _nhg();
        }

        ClosedConnectionIds.Clear();
      }
      finally {
        // Cleared even when closing throws, so a later call can run again.
        closingAll = false;
      }
    }

    public void RefreshConnection(Object connectionId) {
      EndpointBase connection = GetConnectionById(connectionId);
      // Reads the connection's _1DH() value and applies it back through _KH.
      connection._KH(connection._1DH());
    }

    public void ClearConnection(Object connectionId) {
      GetConnectionById(connectionId)._sWd();
    }

    public override void SetAutoReconnect(bool value) {
      AutoReconnect = value;
    }

    public override bool IsAutoReconnect() {
      return AutoReconnect;
    }

    /// <summary>
    /// Each named setting follows one pattern: a bare request returns the current value as text,
    /// otherwise the value is applied and "" is returned. Names that are not matched here go to the
    /// base class.
    /// </summary>
    protected internal override String HandleConfigRequest(SettingEntry setting) {
      if (setting.NameMatches("MaxConnections")) {
        if (setting.IsBare()) {
          return GetMaxConnections() + "";
        }
        // Only changes the limit checked for new sockets; connections already open are left as
        // they are.
        SetMaxConnections(setting.GetInt());
      }
      else if (setting.NameMatches("MaxLineLength") || setting.NameMatches("DefaultMaxLineLength")) {
        if (setting.IsBare()) {
          return GetMaxLineLength() + "";
        }
        // Both names set the server default, which HandleAccepted copies onto each connection when
        // it is accepted.
        SetMaxLineLength(setting.GetInt());
      }
      else if (setting.NameMatches("PreferredDHGroupBits")) {
        if (setting.IsBare()) {
          return preferredDHGroupBits + "";
        }
        preferredDHGroupBits = setting.GetInt();
      }
      else if (setting.NameMatches("SSLProvider")) {
        if (setting.IsBare()) {
          // A null provider is reported as "".
          return _oLh() ?? "";
        }
        _kLh(setting.GetValue());
      }
      else if (setting.NameMatches("SSLCipherStrength")) {
        if (setting.IsBare()) {
          return _uYh() + "";
        }
        _swb(setting.GetInt());
      }
      else if (setting.NameMatches("SSLEnabledProtocols")) {
        if (setting.IsBare()) {
          return _9dB() + "";
        }
        _nx(setting.GetInt());
      }
      else if (setting.NameMatches("SSLEnabledCipherSuites") || setting.NameMatches("DefaultSSLEnabledCipherSuites")) {
        // With an index, the setting reads or writes that one connection's cipher suites, and an
        // unknown index throws code 126. Without an index it is the server default, which is set
        // from GetValueText rather than GetValue.
        if (!TextUtil._6TA(setting.GetIndexText())) {
            ServerConnection connection = (ServerConnection)GetConnectionById(setting.GetIndexText());
            if (setting.IsBare()) {
              return connection._Omd();
            }
            connection._vOg(setting.GetValue());
        }
        else {
          if (setting.IsBare()) {
            return _0KF();
          }
          _z3e(setting.GetValueText());
        }
      }
      else if (setting.NameMatches("SSLSecurityFlags")) {
        if (setting.IsBare()) {
          return _AQd() + "";
        }
        _Dxg(setting.GetInt());
      }
      else if (setting.NameMatches("SSLClientMode")) {
        if (setting.IsBare()) {
          return _8Uf() + "";
        }
        _vRG(setting.GetBool());
      }
      else if (setting.NameMatches("KeepAlive")) {
        if (setting.IsBare()) {
          return _PSc() + "";
        }
        _NSd(setting.GetBool());
      }
      else if (setting.NameMatches("Linger")) {
        if (setting.IsBare()) {
          return _uHG() + "";
        }
        _FOc(setting.GetBool());
      }
      else if (setting.NameMatches("DefaultConnectionTimeout")) {
        if (setting.IsBare()) {
          return GetDefaultConnectionTimeout() + "";
        }
        SetDefaultConnectionTimeout(setting.GetInt());
      }
      else if (setting.NameMatches("AllowedClients")) {
        if (setting.IsBare()) {
          return GetAllowedClients();
        }
        SetAllowedClients(setting.GetValue());
      }
      else if (setting.NameMatches("BlockedClients")) {
        if (setting.IsBare()) {
          return GetBlockedClients();
        }
        SetBlockedClients(setting.GetValue());
      }
      else if (setting.NameMatches("DefaultIdleTimeout")) {
        if (setting.IsBare()) {
          return GetDefaultIdleTimeout() + "";
        }
        SetDefaultIdleTimeout(setting.GetInt());
      }
      else if (setting.NameMatches("IdleTimeout")) {
        // IdleTimeout is per connection only: without an index nothing is read or set and "" is
        // returned. The server-wide value is DefaultIdleTimeout.
        if (!TextUtil._6TA(setting.GetIndexText())) {
          EndpointBase connection = GetConnectionById(setting.GetIndexText());
          if (setting.IsBare()) {
            return connection._UND() + "";
          }
          connection._lcD(setting.GetInt());
        }
      }
      else if (setting.NameMatches("SSLNegotiatedVersion") ||
               setting.NameMatches("SSLNegotiatedCipherEncAlg") ||
               setting.NameMatches("SSLNegotiatedCipher") ||
               setting.NameMatches("SSLNegotiatedCipherSuite") ||
               setting.NameMatches("SSLNegotiatedKeySize") ||
               setting.NameMatches("SSLNegotiatedKeyExchange") ||
               setting.NameMatches("SSLNegotiatedKeyExchangeSize")) {
        // These are read-only per connection. A write is passed to the base class, and a bare read
        // without an index falls through to return "".
        if (!setting.IsBare()) {
          return base.HandleConfigRequest(setting);
        }
        if (!TextUtil._6TA(setting.GetIndexText())) {
          // The setting's name is passed on, so one call serves all seven names.
          return GetConnectionById(setting.GetIndexText())._b1B(setting.GetName());
        }
      }
      else {
        return base.HandleConfigRequest(setting);
      }

      return "";
    }

    public byte[] GetCertificateData() {
      return certificateData;
    }

    public void SetCertificateData(byte[] value) {
      certificateData = value;
    }

    public bool IsAuthenticationRequired() {
      return authenticationRequired;
    }

    public void SetAuthenticationRequired(bool value) {
      authenticationRequired = value;
    }

    public String GetAllowedClients() {
      return allowedClients;
    }

    public void SetAllowedClients(String value) {
      allowedClients = value;
    }

    public String GetBlockedClients() {
      lock (_KMD) {
        return blockedClients;
      }
    }

    public void SetBlockedClients(String value) {
      lock (_KMD) {
        blockedClients = value;
      }
    }

    public int GetDebugLevel() {
      return debugLevel;
    }

    public virtual void SetDebugLevel(int level) {
      debugLevel = level;
      // Also passes level > 0 to AddressBinder._mgD, so 1 or 2 gives true and 0 gives false.
      AddressBinder._mgD(level > 0);
    }

    public int GetDefaultConnectionTimeout() {
      return defaultConnectionTimeout;
    }

    public void SetDefaultConnectionTimeout(int value) {
      defaultConnectionTimeout = value;
    }

    public virtual int GetDefaultIdleTimeout() {
      return defaultIdleTimeout;
    }

    public virtual void SetDefaultIdleTimeout(int value) {
      defaultIdleTimeout = value;
    }

    public int GetMaxLineLength() {
      return maxLineLength;
    }

    public void SetMaxLineLength(int value) {
      maxLineLength = value;
    }

    protected internal override bool CanAcceptConnection() {
      // With the default of 100000, a count of 99999 still accepts and 100000 does not.
      return Connections.Count < MaxConnections;
    }

    public override void SetActive(bool active) {

      // Checks run only when turning on and _prA() holds. A null _ktd() throws code _Qke, and code
      // 202 is thrown when _DeB is 1, _9dB() has every bit of 12288 set, and _9mi() is false.
      // Deactivation goes straight to the base.
      if (active && _prA()) {
        if (_ktd() == null) {
          String message = "A valid certificate is required before the server can be activated.";
          throw new MailException(_Qke, message);
        }
        if (_DeB == 1 &&
            (_9dB() & 12288) == 12288 &&
            !_9mi()) {
          throw new MailException(202, "TLS1.3 is not supported on the current version of Windows.");
        }

#pragma warning disable 618
        // Passes _2Db() and _0KF() to EndpointBase._mvb before the base activates the listener.
        EndpointBase._mvb(_2Db(), _0KF());
#pragma warning restore 618
      }

      base.SetActive(active);
    }

    /// <summary>
    /// Returns whether the socket was accepted. An address must be unblocked and allowed, so one on
    /// both lists is refused unless the handler changes the decision. The decision reaches
    /// OnConnectionRequest as a one-element array that the handler may change.
    /// </summary>
    protected internal override bool HandleAccepted(Socket socket) {
      bool[] dontDenyConnection = new bool[] {
        Connections.Count < MaxConnections
      };
      dontDenyConnection[0] =
        !IsBlockedClient(PlatformHelper.GetRemoteAddress(socket)) && IsAllowedClient(PlatformHelper.GetRemoteAddress(socket));

      OnConnectionRequest(PlatformHelper.GetRemoteAddress(socket), PlatformHelper.GetRemotePort(socket),
                           dontDenyConnection);

      if (dontDenyConnection[0]) {
        EndpointBase connection;
        
        // The id is the socket's hash code followed by ArrayHelper._HPE() as text. It is the key
        // for every later lookup and event.
        String connectionId = socket.GetHashCode() + "" + 
                     ArrayHelper._HPE();
        connection = CreateConnection(socket, connectionId);
		
        // The server's settings are read once here, at accept time, and copied onto the new
        // connection.
        connection._twf(false);
        connection._fZD(GetDebugLevel());
        connection._yjE(GetDefaultConnectionTimeout());
        connection._hsi(GetCertificateData());
        connection._X0i(IsAuthenticationRequired());
        connection._xPg(GetMaxLineLength());
        connection._FOc(_uHG());
        connection._lpi(_5vd());
        connection._m1i(_17h());
        connection._NSd(_PSc());
        connection._k8E(_bJE());
        connection._y6D(_yFg());
        connection._dUg(_Hri());
        connection._vwB(_GdH());
        connection._Gde(_LQc());
        connection._Ywg(_nCi());
        connection._RiI(_Uhb());
        connection._ltA(_Mvg());
        connection._PjI(_Z8E());
        connection._EHG(_yzi());
        connection._iFg(_yyh);
        connection._bSC(_5qF());
        connection._swb(_uYh());
        connection._z3e(_0KF());
        connection._nx(_9dB());
        connection._cg(_Kli());
        connection._w9c(_Z3H());
        connection._sXG(_ZMc());
        connection._MNi(_r3h());
        connection._Dxg(_AQd());
        connection._1Yg(_rj());
        connection._d7E(_wYD());
        connection._bSC(_5qF());
        // SSL client mode is set to false on every accepted connection, whatever _8Uf() reports
        // for the server.
        connection._vRG(false);
        connection._Afd(_ktd());
        connection._QzD(_fsB());
        connection._mCc(_RUB());
        connection.SetAutoReconnect(IsAutoReconnect());
        connection._kEB(this);
        connection._0j(_cVG());
        connection._9r = preferredDHGroupBits;
        connection._lcD(GetDefaultIdleTimeout());
        connection._x7i(_fSb());
        connection._CNB(_2Bf());
        connection._pdf(_AXf());
        connection._3hf(_PAb());
        connection._AWd(_rMG());
        connection._zRg(_Ivi());
        // Stored before the thread starts, so events from the connection, which check
        // Connections.ContainsKey, find it.
        PlatformHelper.DictionarySet(Connections, connectionId, connection);

        // Each connection runs on its own background thread, which does not keep the process
        // alive.
        new Thread(delegate () {
          Thread.CurrentThread.IsBackground = true;
          StartConnection(connection);
        }).Start();
      }

      // Returns the final decision, including any change made by the handler.
      return dontDenyConnection[0];
    }

    /// <summary>
    /// The culture names from _Mvg() for the UI and _Uhb() apply to this thread only, and an
    /// invalid name is ignored so the connection still starts. The state must be a
    /// ServerConnection, so a CreateConnection override that returns another EndpointBase fails the
    /// cast here.
    /// </summary>
    protected internal virtual void StartConnection(Object state) {
      try {
        if (!TextUtil._6TA(_Mvg())) {
          Thread.CurrentThread.CurrentUICulture = new System.Globalization.CultureInfo(_Mvg());
        }
        if (!TextUtil._6TA(_Uhb())) {
          Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo(_Uhb());
        }
      }
      catch {/* ignored */}

      ServerConnection connection = (ServerConnection)state;
      // _Syi(true, false) runs while holding the connection's _hTb() object as a lock.
      lock (connection._hTb()) {
        connection._Syi(true, false);
      }
    }

    protected internal virtual EndpointBase CreateConnection(System.Net.Sockets.Socket socket, String connectionId) {
      // The connection is given the server's _KMD object, so both lock on the same object, and
      // ConnectionDefaults is applied through _qYi.
      ServerConnection connection = new ServerConnection(this, socket, _KMD, connectionId);
      connection._qYi(ConnectionDefaults);
      return connection;
    }

    public void SetMaxConnections(int value) {
      lock (_KMD) {
        MaxConnections = value;
      }
    }

    public int GetMaxConnections() {
      lock (_KMD) {
        return MaxConnections;
      }
    }

    public Hashtable GetConnections() {
      return Connections;
    }
    protected internal EndpointBase GetConnectionById(Object connectionId) {
      Object connection = null;
      lock (_KMD) {
        // Looks up the id under _KMD. A missing id or a null entry throws MailException 126 rather
        // than returning null.
        connection = PlatformHelper.DictionaryGet(Connections, connectionId);
      }

      if (connection == null) {
        throw new MailException(InvalidConnectionCode, "Invalid connectionID.");
      }

      return (EndpointBase)connection;
    }

    public bool IsHostName(String address) {
      if (address.Contains(":")) {
        //Doesn't Matter if it contains a HOST or IP, this is an unresolved IPv6 address. Those aren't
        //dealt with here, so we return false;
        return false;
      }
      for (int i = 0; i < address.Length; i++) {
        if ((address[i] >= 'a' && address[i] <= 'z') || 
            (address[i] >= 'A' && address[i] <= 'Z') || 
            address[i] == '-') {
          return true;
        }
      }
		
      return false;
    }		

    public bool IsAllowedClient(String address) {
      // null, "*" or blank allows every address. Otherwise each trimmed comma-separated entry is
      // tried with HostMatcher._UWb, and an entry that IsHostName treats as a name is also
      // resolved and compared with the address by exact string equality. The first match allows.
      if (allowedClients == null || allowedClients.Equals("*") || allowedClients.Trim().Equals("")) {
        return true;
      }

      foreach (String item in TextUtil._bLf(allowedClients, ",")) {
        String entry = item.Trim();

        if (HostMatcher._UWb(address, entry)) {
          return true;
        }
        
        if (IsHostName(entry)) {
          // Name entries are resolved again on every check.
          foreach (object resolved in PlatformHelper.GetHostAddressStrings(entry)) {
            if (resolved.ToString().Equals(address)) {
              return true;
            }
          }
        }
      }

      return false;
    }
    
    public bool IsBlockedClient(String address) {
      // Matches the same way as IsAllowedClient, but the list is read under _KMD, an empty list
      // blocks nothing, and "*" has no special case: it goes to HostMatcher._UWb like any other
      // entry.
      String blocked = GetBlockedClients();
      if (TextUtil._6TA(blocked)) {
        return false;
      }

		  foreach (String item in TextUtil._bLf(blocked, ",")) {
        String entry = item.Trim();

        if (HostMatcher._UWb(address, entry)) {
          return true;
        }

        if (IsHostName(entry)) {
          foreach (object resolved in PlatformHelper.GetHostAddressStrings(entry)) {
            if (resolved.ToString().Equals(address)) {
              return true;
            }
          }
        }
      }

      return false;
    }
    
    protected internal virtual void OnConnectionRequest(String address, int port, bool[] accept) {
      // Callback for ConnectionRequest events; accept[0] tells whether to allow the connection.
      if (eventSink != null) {
        eventSink.FireConnectionRequest(address, port, accept);
      }
    }

    public void OnConnectResult(Object connectionId, int code, String description) {
      // Ignored for ids no longer in Connections. Code 0 adds the id to ClosedConnectionIds, the
      // count CloseAllConnections waits on. Any other code removes the connection, but only after
      // the Connected event, so handlers can still use the id.
      if (Connections.ContainsKey(connectionId)) {
        if (code == 0) {
          lock (_KMD) {
            ClosedConnectionIds.Add(connectionId);
          }
        }

        OnConnected((String)connectionId, code, description);
        if (code != 0 &&
            Connections.ContainsKey(connectionId)) {
          lock (_KMD) {
            Connections.Remove(connectionId);
          }
        }
      }
    }

    protected internal virtual void OnConnected(String connectionId, int code, String description) {
      // Callback for the Connected event, fired when a client connection has been set up.
      if (eventSink != null) {
        eventSink.FireConnected(connectionId, code, description);
      }
    }

    public void OnDataIn(Object connectionId, byte[] data, bool endOfLine) {
      // The id is cast to String; HandleAccepted builds every id as a string.
      OnDataReceived((String)connectionId, data, endOfLine);
    }

    protected internal virtual void OnDataReceived(String connectionId, byte[] data, bool endOfLine) {
      // Callback for DataIn events, fired when data has been received from a connection.
      if (eventSink != null) {
        eventSink.FireDataIn(connectionId, data, endOfLine);
      }
    }

    public void HandleDisconnected(Object connectionId, int code, String description) {
      // Fires Disconnected while the id is still in Connections, then drops it from both
      // collections under _KMD. This removal is what lets CloseAllConnections finish.
      if (Connections.ContainsKey(connectionId)) {
        OnDisconnected((String)connectionId, code, description);
        lock (_KMD) {
          if (ClosedConnectionIds.Contains(connectionId))
          {
            ClosedConnectionIds._xME(connectionId);
          }

          Connections.Remove(connectionId);
        }
      }
    }

    protected internal virtual void OnDisconnected(String connectionId, int code, String description) {

      if (eventSink != null) {
        eventSink.FireDisconnected(connectionId, code, description);
      }
    }

    public void HandleReadyToSend(Object connectionId) {
      OnReadyToSend((String)connectionId);
    }

    public virtual void OnReadyToSend(String connectionId) {
      if (eventSink != null) {
        eventSink.FireReadyToSend(connectionId);
      }
    }

    public void HandleError(Object connectionId, int code, String description) {
      OnError((String)connectionId, code, description);
    }

    protected internal virtual void OnError(String connectionId, int code, String description) {
      // Callback for the Error event; the description is prefixed with the connection id.
      if (eventSink != null) {
        eventSink.FireError(connectionId, code, connectionId + ": " + description);
      }
    }

    public override void OnGeneralError(int code, String description) {
      // General errors use "0" as the id, so the message becomes "0: " followed by the
      // description.
      OnError("0", code, description);
    }

    public virtual void OnSslStatus(Object connectionId, String message) {
      if (SslListener != null) {
        SslListener.FireSSLStatus((String)connectionId, message);
      }
    }

    public virtual void OnSslClientAuthentication(Object connectionId, byte[] certEncoded, String certSubject, String certIssuer, String status, bool[] accept) {
        if (SslListener != null) {
          // accept is passed on as an array so the handler can change the decision.
          SslListener.FireSSLClientAuthentication((string)connectionId, certEncoded, certSubject, certIssuer, status, accept);
        }
    }

    public virtual void OnSslConnectionRequest(Object connectionId, String supportedCipherSuites, String supportedSignatureAlgs, int[] certStoreType, String[] certStore, String[] certPassword, String[] certSubject) {
        if (SslListener != null) {
          SslListener.FireSSLConnectionRequest((string)connectionId, supportedCipherSuites, supportedSignatureAlgs, certStoreType, certStore, certPassword, certSubject);
        }
    }
    
    internal override void SetTimeoutForAll(int timeout) {
      // After the base update, the new timeout goes only to connections whose _UND() is above 0;
      // _UND() is the value the IdleTimeout setting reads. A snapshot is used so the table can
      // change during the loop.
      base.SetTimeoutForAll(timeout);
      Hashtable snapshot = (Hashtable)Connections.Clone();
      IEnumerator enumerator = PlatformHelper.GetDictionaryEnumerator(snapshot);
      while (enumerator.MoveNext()) {
        Object key = enumerator.Current;
        EndpointBase connection = (EndpointBase)PlatformHelper.DictionaryGet(snapshot, key);
        if (connection != null && connection._UND() > 0) {
          connection.SetTimeoutForAll(timeout);
        }
      }
    }
  }
}
