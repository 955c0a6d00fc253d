/*
 * Runs a datagram channel that can wrap each remote peer in a DTLS session. With SSL off, incoming
 * datagrams go straight to WriteDataAsync and sends go to the base channel. With SSL on,
 * OnDatagramReceivedAsync matches each datagram to a session by address and port. A ClientHello
 * from an unknown peer can create a new session, whose first handshake flight runs on a background
 * thread tracked as a PendingConnection. DelayAsync later sweeps those pending entries and polls
 * each connected session. The sessions map, the pending list and currentConnection are shared
 * across threads and are mostly guarded by syncRoot.
 */
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Threading;
using System.Threading.Tasks;

using Common;

namespace TlsHandshake {

  internal class TlsListener:  AsyncDataChannel, IConnectionOps {
    private int protocolVersion;
    private bool isServer;
    private bool isActive;
    private bool stopping;
    private Certificate2 serverCertificate;
    private bool logSslPackets;
    private bool reuseSslSession;
    private int sslSecurityFlags;
    private bool clientCertificateRequired;
    private bool sslEnabled;
    private Certificate2 clientCertificate;
    /// <summary>
    /// Session used for outgoing sends. CreateSession replaces it, and option queries without a
    /// bracketed id read from it.
    /// </summary>
    private DtlsConnection currentConnection;
    private ModeOptions sslOptions = new ModeOptions();
    /// <summary>
    /// Compared with sessions.Count when a ClientHello arrives to set the default accept decision.
    /// </summary>
    private int maxConnections = 100000;
    private string cipherSuites = "*";
    private string caCertFilePaths = "";
    private string sslCaCerts = "";
    private string sslServerCaCerts = "";
    private bool enableRenegotiation = true;
    private string signatureAlgorithms = "sha512-ecdsa,sha512-rsa,sha512-dsa,sha384-ecdsa,sha384-rsa,sha384-dsa,sha256-ecdsa,sha256-rsa,sha256-dsa,sha224-ecdsa,sha224-rsa,sha224-dsa,sha1-ecdsa,sha1-rsa,sha1-dsa";
    private string supportedGroups = "ecdhe_secp256r1,ecdhe_secp384r1,ecdhe_secp521r1";
    private string sslKeyLogFile = "";
    private int keepAliveMode = 1;
    /// <summary>
    /// Accepted sessions whose handshake thread may still be running. DelayAsync rebuilds this list
    /// and replaces it on each pass.
    /// </summary>
    private ObjectList pendingConnections = new ObjectList();
    private int keepAliveTime = 60;
    private int keepAliveInterval = 2;
    private bool autoStart = true;
    private bool verifyPrivateKey = true;
    private ConcurrentDictionary<object, object> sessions = new ConcurrentDictionary < object, object > ();
    /// <summary>
    /// SendData sets the shared remote host and port on the base channel and then sends. This
    /// semaphore keeps two sessions from interleaving those steps and sending to the wrong peer.
    /// </summary>
    private SemaphoreSlim sendLock = new SemaphoreSlim(1, 1);

    /// <summary>
    /// SSL stays off in this constructor, so datagrams pass through unchanged until
    /// SetSslEnabled(true).
    /// </summary>
    public TlsListener(object parent, object lockObject) : 
        base(parent, lockObject) {
      sslEnabled = false;
      autoStart = true;
    }

    public TlsListener(object parent, object lockObject, bool useSsl, bool startAutomatically) : 
        base(parent, lockObject) {
      sslEnabled = useSsl;
      autoStart = startAutomatically;
    }

    /// <summary>
    /// Setting the same value is a no-op, even while active. Only a real change while active throws
    /// code 117.
    /// </summary>
    public virtual void SetSslEnabled(bool value) {
      if (value == sslEnabled) {
        return;
      }
      if (IsActive()) {
        throw new MailException(117, "Cannot change the SSLEnabled when control is Active.");
      }
      sslEnabled = value;
    }

    public void SetProtocolVersion(int value) {
      protocolVersion = value;
    }

    public virtual void SetIsServer(bool value) {
      isServer = value;
    }

    /// <summary>
    /// Records the acceptance flag under syncRoot. It contains no await, so it completes
    /// synchronously. IsActive2 reads this flag, not the base IsActive().
    /// </summary>
    public virtual async System.Threading.Tasks.Task SetActiveAsync2(bool value) {
        object  syncObject = syncRoot;
        bool  lockTaken = false;
        try { System.Threading.Monitor.Enter(syncObject, ref lockTaken);
          isActive = value;
        }
        finally {
           if (lockTaken) {
              System.Threading.Monitor.Exit(syncObject);
           }
        }
    }

    public virtual void SetServerCertificate(Certificate2 value) {
      serverCertificate = value;
    }

    public virtual void SetClientCertificateRequired(bool value) {
      clientCertificateRequired = value;
    }

    public void SetSslOptions(ModeOptions value) {
      sslOptions = value;
    }

    public void SetAutoStart(bool value) {
      autoStart = value;
    }

    public void SetVerifyPrivateKey(bool value) {
      verifyPrivateKey = value;
    }

    public virtual bool IsSslEnabled() {
      return sslEnabled;
    }

    public int GetProtocolVersion() {
      return protocolVersion;
    }

    /// <summary>
    /// Gates whether OnDatagramReceivedAsync may create sessions for new ClientHellos.
    /// </summary>
    public bool IsActive2() {
      lock (syncRoot) {
        return isActive;
      }
    }

    public virtual bool IsServer() {
      return isServer;
    }

    public virtual Certificate2 GetServerCertificate() {
      return serverCertificate;
    }

    public virtual bool IsClientCertificateRequired() {
      return clientCertificateRequired;
    }

    public ModeOptions GetSslOptions() {
      return sslOptions;
    }

    public bool GetAutoStart() {
      return autoStart;
    }

    public bool GetVerifyPrivateKey() {
      return verifyPrivateKey;
    }

    /// <summary>
    /// Returns the live dictionary itself, so callers see later additions and removals.
    /// </summary>
    public ConcurrentDictionary < object, object > GetSessionsById() {
      return sessions;
    }

    /// <summary>
    /// Checks currentConnection first, because SendEncodedAsync never adds that session to the map.
    /// It then looks up the "address:port" key built the same way as in ConfigureSession. Callers
    /// treat a null result as meaning no session exists.
    /// </summary>
    private DtlsConnection FindConnection(string address, int port) {
      lock (syncRoot) {
        if (currentConnection != null && address.Equals(currentConnection.GetLabel()) && port == currentConnection.GetEpoch()) {
          return currentConnection;
        }
        return(DtlsConnection)NetworkHelpers.DictionaryGet < object, object > (GetSessionsById(), address + ":" + port.ToString());
      }
    }

    /// <summary>
    /// TryGetValue leaves value null for an unknown id, and the "as" cast gives null for a
    /// non-session value. Only then does throwIfMissing matter. A null id makes
    /// ConcurrentDictionary throw ArgumentNullException before that check.
    /// </summary>
    protected internal DtlsConnection GetSessionById(string connectionId, bool throwIfMissing) {
      lock (syncRoot) {
        DtlsConnection connection = null;
        object value = null;
        sessions.TryGetValue((object)connectionId, out value);
        connection = value == null ? null : value as DtlsConnection;
        if (throwIfMissing && connection == null) {
          throw new MailException("Invalid ConnectionId: " + connectionId);
        }
        return connection;
      }
    }

    /// <summary>
    /// Uses GetHost as the key. ConfigureSession sets GetHost to "address:port", so FindConnection
    /// and GetSessionById find this entry by the same string.
    /// </summary>
    private void AddConnection(DtlsConnection connection) {
      lock (syncRoot) {
        NetworkHelpers.DictionarySet < object, object > (sessions, connection.GetHost(), connection);
      }
    }

    private void ClearConnections() {
      lock (syncRoot) {
        sessions.Clear();
      }
    }

    /// <summary>
    /// TryRemove silently does nothing when the id is not present.
    /// </summary>
    private void RemoveConnection(string connectionId) {
      lock (syncRoot) {
        object removed;
        sessions.TryRemove((object)connectionId, out removed);
      }
    }

    /// <summary>
    /// Started on a dedicated background thread for each accepted session. It sends the first
    /// handshake flight and then clears isOpen under syncRoot so DelayAsync sees the handshake step
    /// as finished. On failure, the exception is stored in pending.error instead of escaping the
    /// async void method. DelayAsync later reports that error and removes the session.
    /// </summary>
    private async void RunConnectionHandshake(object state) {
      PendingConnection pending = (PendingConnection)state;
      try {
        await pending.session.GetSender().SendFlightAsync();
        object syncObject = syncRoot;
        bool lockTaken = false;
        try { System.Threading.Monitor.Enter(syncObject, ref lockTaken);
          pending.isOpen = false;
        }
        finally {
           if (lockTaken) {
              System.Threading.Monitor.Exit(syncObject);
           }
        }
      }
      catch (Exception ex) {
        object syncObject = syncRoot;
        bool lockTaken = false;
        try { System.Threading.Monitor.Enter(syncObject, ref lockTaken);
          pending.error = ex;
          pending.isOpen = false;
        }
        finally {
           if (lockTaken) {
              System.Threading.Monitor.Exit(syncObject);
           }
        }
      }
    }

    /// <summary>
    /// Copies the listener's current settings into a new session and its sender. The sender
    /// receives each field exactly as paired on these lines. Host becomes "address:port", which is
    /// the map key. Label and epoch keep the address and port separately, and FindConnection and
    /// SendData read them back.
    /// </summary>
    protected internal void ConfigureSession(DtlsConnection session, string address, int port) {
      session.SetHost(address + ":" + port.ToString());
      session.SetLabel(address);
      session.SetEpoch(port);
      session.SetAddress(GetLocalHost());
      session.SetTimeout(GetLocalPort());
      // A base timeout of 0 gives a 5-second handshake timeout. Any other value, for example 30,
      // is passed through unchanged.
      session.GetSender().SetHandshakeTimeoutSeconds(GetTimeout() == 0 ? 5 : GetTimeout());
      session.GetSender().SetExtendedMasterSecret(isServer);
      session.GetSender().SetClientCertificate(serverCertificate);
      session.GetSender().SetPeerCertificate(clientCertificate);
      session.GetSender().SetLogLevel(logLevel);
      session.GetSender().SetVerifyPeer(logSslPackets);
      session.GetSender().SetExpectedHostName(cipherSuites);
      session.GetSender().SetBufferTimeout(protocolVersion);
      session.GetSender().SetHeartbeatEnabled(clientCertificateRequired);
      session.GetSender().SetHeartbeatMode(keepAliveMode);
      session.GetSender().SetConnectTimeoutSeconds(keepAliveTime);
      session.GetSender().SetMaxRetransmissions(keepAliveInterval);
      session.GetSender().SetSessionOptions(sslOptions);
      session.GetSender().SetCookie(caCertFilePaths);
      session.GetSender().SetPskIdentity(sslCaCerts);
      session.GetSender().SetSessionTicketsAllowed(reuseSslSession);
      session.GetSender().SetSendRenegotiationInfo(enableRenegotiation);
      session.GetSender().SetRetransmitCount(sslSecurityFlags);
      session.GetSender().SetClientIdentity(sslServerCaCerts);
      session.GetSender().SetSignatureAlgorithmList(signatureAlgorithms);
      session.GetSender().SetNamedCurveList(supportedGroups);
      session.GetSender().SetApplicationProtocol(sslKeyLogFile);
    }

    /// <summary>
    /// Does nothing when the state is unchanged. Otherwise it handles the DTLS sessions first, then
    /// calls the base channel, then records the acceptance flag.
    /// </summary>
    public override async System.Threading.Tasks.Task SetActiveAsync(bool active) {
        if (IsActive() == active) {
          return;
        }
          if (autoStart) {

              // Only with autoStart, SSL and verifyPrivateKey all on does activation require a
              // server certificate with a private key. Both failures use code 404.
              if (active && sslEnabled && verifyPrivateKey) {
                if (serverCertificate == null) {
                  throw new MailException(404, "Server certificate is required");
                }
                  if (!serverCertificate.HasPrivateKey()) {
                      throw new MailException(404, "Server certificate private key is required");
                  }
              }

              // The stopping flag tells DelayAsync to interrupt each still-open pending handshake.
              // The loop keeps calling StartAsync until every pending entry has left the list.
              // After that, each mapped session is processed one last time and the map is cleared.
              if (!active && sslEnabled) {
                stopping = true;

                while (pendingConnections.Count > 0) {
                  await StartAsync().ConfigureAwait(false);
                }
                stopping = false;

                IEnumerator keys = NetworkHelpers.GetKeysEnumerator(sessions);
                while (keys.MoveNext()) {
                  // Map keys are the "address:port" strings, so the cast to string holds. An entry
                  // removed meanwhile comes back null and is skipped.
                  DtlsConnection connection = GetSessionById((string)keys.Current, false);
                  if (connection == null) { continue; }
                  await connection.GetSender().ProcessIncomingAsync().ConfigureAwait(false);
                }
                ClearConnections();
              }
          }
          else if (!active && sslEnabled && currentConnection != null) {
            await currentConnection.GetSender().ProcessIncomingAsync().ConfigureAwait(false);
          }
          await base.SetActiveAsync(active).ConfigureAwait(false);
          if (autoStart) { await SetActiveAsync2(active).ConfigureAwait(false); }
    }

    /// <summary>
    /// Acts as the listener's event pump after the base delay, but only when autoStart is on. An
    /// entry still open is kept, and is interrupted first when stopping. A failed entry is reported
    /// with code 1 as "Accept error" and removed from the map. A finished entry leaves the list but
    /// stays in the map.
    /// </summary>
    internal override async System.Threading.Tasks.Task DelayAsync(int delayMs) {
      await base.DelayAsync(delayMs).ConfigureAwait(false);
      if (!autoStart) {
        return;
      }
      ObjectList stillPending = new ObjectList();
      for (int i = 0; i < pendingConnections.Count; i++) {
        PendingConnection pending = (PendingConnection)pendingConnections[i];
        if (pending.IsOpen()) {
          if (stopping) {
            // Even after the interrupt, the entry is kept. It leaves the list on a later pass,
            // once its handshake thread has cleared isOpen.
            await pending.AwaitSessionCloseAsync().ConfigureAwait(false);
          }
          stillPending.Add((object)pending);
        }
        else if (pending.error != null) {
          await NotifyStatus(pending.session, 1, "Accept error" + MailException.GetMessage(pending.error), "Info", GetCancellationToken()).ConfigureAwait(false);
          RemoveConnection(pending.session.GetHost());
        }
      }
      pendingConnections = stillPending;
      // Polls only sessions whose sender reports connected. A MailException from one session is
      // reported and that session is processed, and the loop continues with the rest.
      ConcurrentDictionary<object, object> map = sessions;
      IEnumerator keys = NetworkHelpers.GetKeysEnumerator(map);
      while (keys.MoveNext()) {
        DtlsConnection connection = (DtlsConnection)NetworkHelpers.DictionaryGet<object, object>(map, keys.Current);
        if (connection == null || !connection.GetSender().IsConnected()) {
          continue;
        }
        try {
          await connection.GetSender().PollAsync().ConfigureAwait(false);
        }
        catch (MailException ex) {
          await NotifyError(connection, 0, "DoEvents error: " + ex.GetErrorMessage(), GetCancellationToken()).ConfigureAwait(false);
          await connection.GetSender().ProcessIncomingAsync().ConfigureAwait(false);
        }
      }
    }

    /// <summary>
    /// For each known key, a query (IsFlag) returns the current value as a string, with bools
    /// giving "True" or "False". A set stores the value and returns "". Aliased keys share one
    /// field, so setting one also changes the other. Unknown keys go to the base class.
    /// </summary>
    protected internal override async System.Threading.Tasks.Task<string> ProcessOptionAsync(ConfigEntry entry) {
        if (entry.KeyEquals("EnabledCipherSuites") || entry.KeyEquals("SSLEnabledCipherSuites")) {
          if (entry.IsFlag()) {
            return cipherSuites;
          }
          cipherSuites = entry.GetRawValue();
        } else if (entry.KeyEquals("MaxConnections")) {
          if (entry.IsFlag()) {
            return maxConnections.ToString();
          }
          maxConnections = entry.GetInt();
        } else if (entry.KeyEquals("KeepAliveMode")) {
          if (entry.IsFlag()) {
            return keepAliveMode.ToString();
          }
          keepAliveMode = entry.GetInt();
        } else if (entry.KeyEquals("LogSSLPackets")) {
          if (entry.IsFlag()) {
            return logSslPackets.ToString();
          }
          logSslPackets = entry.GetBool();
        } else if (entry.KeyEquals("KeepAliveTime")) {
          if (entry.IsFlag()) {
            return keepAliveTime.ToString();
          }
          keepAliveTime = entry.GetInt();
        } else if (entry.KeyEquals("KeepAliveInterval")) {
          if (entry.IsFlag()) {
            return keepAliveInterval.ToString();
          }
          keepAliveInterval = entry.GetInt();
        } else if (entry.KeyEquals("UseRawPublicKey")) {
          if (entry.IsFlag()) {
            return sslOptions.Verbose.ToString();
          }
          sslOptions.Verbose = entry.GetBool();
        } else if (entry.KeyEquals("CACertFilePaths")) {
          if (entry.IsFlag()) {
            return caCertFilePaths;
          }
          caCertFilePaths = entry.GetRawValue();
        } else if (entry.KeyEquals("SSLCACerts")) {
          if (entry.IsFlag()) {
            return sslCaCerts;
          }
          sslCaCerts = entry.GetRawValue();
        } else if (entry.KeyEquals("ReuseSSLSession")) {
          if (entry.IsFlag()) {
            return reuseSslSession.ToString();
          }
          reuseSslSession = entry.GetBool();
        } else if (entry.KeyEquals("SSLCheckCRL")) {
          if (entry.IsFlag()) {
            return sslOptions.ReadMode.ToString();
          }
          sslOptions.ReadMode = entry.GetInt();
        } else if (entry.KeyEquals("SSLCheckOCSP")) {
          if (entry.IsFlag()) {
            return sslOptions.WriteMode.ToString();
          }
          sslOptions.WriteMode = entry.GetInt();
        } else if (entry.KeyEquals("SSLEnableRenegotiation")) {
          if (entry.IsFlag()) {
            return enableRenegotiation.ToString();
          }
          enableRenegotiation = entry.GetBool();
        } else if (entry.IsFlag() && (entry.KeyEquals("SSLNegotiatedVersion") || 
                    entry.KeyEquals("SSLNegotiatedCipher") ||
                    entry.KeyEquals("SSLNegotiatedCipherSuite") ||
                    entry.KeyEquals("SSLNegotiatedKeySize") ||
                    entry.KeyEquals("SSLNegotiatedKeyExchange") ||
                    entry.KeyEquals("SSLNegotiatedKeyExchangeSize"))) {
          Hashtable extensions = null;
          string connectionId = entry.GetBracketText();
          if (StringUtil.IsNullOrEmpty(connectionId)) {
            extensions = currentConnection.GetSender().GetExtensions();
          }
          else {
            extensions = GetSessionById(connectionId, true).GetSender().GetExtensions();
          }
          if (!(extensions.ContainsKey(entry.GetKey()))) {
            return "";
          }
          return (string)NetworkHelpers.SyncGet(extensions, entry.GetKey());
        } else if (entry.KeyEquals("SSLSecurityFlags")) {
          if (entry.IsFlag()) {
            return sslSecurityFlags.ToString();
          }
          sslSecurityFlags = entry.GetInt();
        } else if (entry.KeyEquals("SSLServerCACerts") || entry.KeyEquals("SSLClientCACerts")) {
          if (entry.IsFlag()) {
            return sslServerCaCerts;
          }
          sslServerCaCerts = entry.GetRawValue();
        } else if (entry.KeyEquals("SignatureAlgorithms") || entry.KeyEquals("TLS12SignatureAlgorithms")) {
          if (entry.IsFlag()) {
            return signatureAlgorithms;
          }
          signatureAlgorithms = entry.GetRawValue();
        } else if (entry.KeyEquals("SupportedGroups") || entry.KeyEquals("TLS12SupportedGroups")) {
          if (entry.IsFlag()) {
            return supportedGroups;
          }
          supportedGroups = entry.GetRawValue();
        } else if (entry.KeyEquals("SSLEnabledProtocols")) {
          {
              int enabledProtocols = 3072;
              return enabledProtocols.ToString();
          }
        } else if (entry.KeyEquals("SSLKeyLogFile")) {
          if (entry.IsFlag()) {
            return sslKeyLogFile;
          }
          sslKeyLogFile = entry.GetRawValue();
        } else {
          return await base.ProcessOptionAsync(entry).ConfigureAwait(false);
        }
        return "";
    }

    public virtual void SetClientCertificate(Certificate2 value) {
      clientCertificate = value;
    }

    public virtual Certificate2 GetClientCertificate() {
      return clientCertificate;
    }

    /// <summary>
    /// Returns null unless there is an outgoing session whose sender is active.
    /// </summary>
    public virtual Certificate2 GetConnectionCertificate() {
      DtlsConnection connection = currentConnection;
      if (connection != null && connection.GetSender().IsActive()) {
        return connection.GetSender().GetRootCertificate();
      }
      return null;
    }

    /// <summary>
    /// With SSL on, the target is the base channel's current remote address and port. If no session
    /// matches, the old outgoing session is processed, a new one is created and connected, and only
    /// then is the data sent through it.
    /// </summary>
    public override async System.Threading.Tasks.Task SendEncodedAsync(byte[] data) {
        if (sslEnabled) {
          DtlsConnection connection = FindConnection(GetRemoteAddressString(), GetRemotePort());
          if (connection == null) {
            if (currentConnection != null) {
              await currentConnection.GetSender().ProcessIncomingAsync().ConfigureAwait(false);
            }
            CreateSession();
            await currentConnection.GetSender().ConnectAsync().ConfigureAwait(false);
            connection = currentConnection;
          }
          await connection.GetSender().SendDataAsync(data).ConfigureAwait(false);
        }
        else {
          await base.SendEncodedAsync(data).ConfigureAwait(false);
        }
    }

    /// <summary>
    /// Overwrites currentConnection without adding it to the sessions map. FindConnection reaches
    /// it only through its direct check of currentConnection.
    /// </summary>
    protected internal DtlsConnection CreateSession() {
      currentConnection = new DtlsConnection(this, syncRoot);
      ConfigureSession(currentConnection, GetRemoteAddressString(), GetRemotePort());
      return currentConnection;
    }

    /// <summary>
    /// With SSL off, each datagram is passed on with an empty connection id. With SSL on, a
    /// datagram from an unknown peer creates a session only if the listener is active and the
    /// datagram is a ClientHello. Every datagram that has a session, including that first
    /// ClientHello, is handed to it.
    /// </summary>
    public override async System.Threading.Tasks.Task OnDatagramReceivedAsync(byte[] data, string sourceAddress, int sourcePort, System.Threading.CancellationToken cancellationToken) {
        if (!sslEnabled) {
          await WriteDataAsync("", sourceAddress, sourcePort, data, cancellationToken).ConfigureAwait(false);
          return;
        }

        MailException dataInError = null;
        try {
          DtlsConnection connection = FindConnection(sourceAddress, sourcePort);
          if (connection == null && IsActive2() && DtlsConnection2.IsClientHelloDatagram(data)) {
            // The accept decision starts as sessions.Count < maxConnections. With the default of
            // 100000, a map already holding 100000 sessions starts at false. AcceptConnectionAsync
            // may change the value either way.
            bool[] accept = new bool[] { sessions.Count < maxConnections };
            await AcceptConnectionAsync(sourceAddress, sourcePort, accept, cancellationToken).ConfigureAwait(false);
            if (accept[0]) {
              connection = new DtlsConnection(this, syncRoot);
              ConfigureSession(connection, sourceAddress, sourcePort);
              // The session is registered before its handshake thread starts, so the next datagram
              // from the same peer finds it.
              AddConnection(connection);
              PendingConnection pending = new PendingConnection(connection, syncRoot);
              Thread handshakeThread = new Thread(new ParameterizedThreadStart(RunConnectionHandshake)){ IsBackground = true};
              handshakeThread.Start(pending);
              object syncObject = syncRoot;
              bool lockTaken = false;
              try { System.Threading.Monitor.Enter(syncObject, ref lockTaken);
                // The entry is added under syncRoot after the thread starts. Because isOpen begins
                // true, DelayAsync still sees the entry as pending even if the thread finishes
                // first.
                pendingConnections.Add(pending);
              }
              finally {
                 if (lockTaken) {
                    System.Threading.Monitor.Exit(syncObject);
                 }
              }
            }
          }

          // Covers a non-ClientHello from an unknown peer, an inactive listener, or a refused
          // accept.
          if (connection == null) {
            await NotifyAsync("", 0, "No connection available, sourceAddress: " + sourceAddress + ", sourcePort: " + sourcePort.ToString(), cancellationToken).ConfigureAwait(false);
            return;
          }

          await connection.SendOrQueueAsync(data).ConfigureAwait(false);
        }
        catch (MailException ex) {
          dataInError = ex;
        }
        // Only MailException is turned into a status report and RaiseError. Other exceptions
        // propagate to the caller.
        if (dataInError != null) {
          await ReportStatusAsync("", 1, "DataIn error: " + dataInError.GetErrorMessage(), "Info", cancellationToken).ConfigureAwait(false);
          RaiseError(dataInError);
        }
    }

    /// <summary>
    /// Deactivates first so the sessions are closed through SetActiveAsync, then forgets the
    /// outgoing session and empties the map before the base reset.
    /// </summary>
    protected internal override async System.Threading.Tasks.Task ResetFieldsAsync() {
      await SetActiveAsync(false).ConfigureAwait(false);
      currentConnection = null;
      ClearConnections();
      await base.ResetFieldsAsync().ConfigureAwait(false);
    }

    /// <summary>
    /// Passes the session's connection id, address and port to LogEventAsync, with the code placed
    /// before the message.
    /// </summary>
    public async System.Threading.Tasks.Task SendResponse(DtlsConnection session, int port, string message, System.Threading.CancellationToken cancellationToken) {
      await LogEventAsync(session.GetHost(), session.GetLabel(), session.GetEpoch(), port, message, cancellationToken).ConfigureAwait(false);
    }

    /// <summary>
    /// Removes the session from the map before reporting, so later datagrams from that peer no
    /// longer reach it, unless it is still currentConnection.
    /// </summary>
    public async System.Threading.Tasks.Task SendStatusLine(DtlsConnection session, int port, string message, System.Threading.CancellationToken cancellationToken) {
      string connectionId = session.GetHost();
      RemoveConnection(connectionId);
      await ReadDataAsync(connectionId, port, message, cancellationToken).ConfigureAwait(false);
    }

    /// <summary>
    /// Outgoing records from any session go through the one base socket. The sendLock keeps the
    /// per-session host and port set during each send.
    /// </summary>
    public async System.Threading.Tasks.Task SendData(DtlsConnection session, byte[] data, System.Threading.CancellationToken cancellationToken) {
      await sendLock.WaitAsync();
      try {
        SetRemoteHost(session.GetLabel());
        SetRemotePort(session.GetEpoch());
        await base.SendCoreAsync(data, 0, data.Length).ConfigureAwait(false);
      }
      finally {
        sendLock.Release();
      }
    }

    /// <summary>
    /// Delivers a session's data to WriteDataAsync under that session's connection id, address and
    /// port.
    /// </summary>
    public async System.Threading.Tasks.Task SendBinary(DtlsConnection session, byte[] data, System.Threading.CancellationToken cancellationToken) {
      await WriteDataAsync(session.GetHost(), session.GetLabel(), session.GetEpoch(), data, cancellationToken).ConfigureAwait(false);
    }

    /// <summary>
    /// Only waits 20 ms through the base delay.
    /// </summary>
    public async System.Threading.Tasks.Task Shutdown(System.Threading.CancellationToken cancellationToken) {
      await base.DelayAsync(20).ConfigureAwait(false);
    }

    public async System.Threading.Tasks.Task NotifyError(DtlsConnection session, int port, string message, System.Threading.CancellationToken cancellationToken) {
      await NotifyAsync(session.GetHost(), port, message, cancellationToken).ConfigureAwait(false);
    }

    /// <summary>
    /// Reorders the arguments onto ReportStatusAsync, with the session host as the connection id.
    /// </summary>
    public async System.Threading.Tasks.Task NotifyStatus(DtlsConnection session, int port, string sourceAddress, string status, System.Threading.CancellationToken cancellationToken) {
      await ReportStatusAsync(session.GetHost(), port, sourceAddress, status, cancellationToken).ConfigureAwait(false);
    }

    public async System.Threading.Tasks.Task NotifyName(DtlsConnection session, string reason, System.Threading.CancellationToken cancellationToken) {
      await CloseAsync(session.GetHost(), reason, cancellationToken).ConfigureAwait(false);
    }

    /// <summary>
    /// While the sender is active, the call goes to HandshakeAsync. Otherwise it goes to
    /// ValidateCertificateAsync. The flags array is shared, so a hook can write its decision back
    /// to the session.
    /// </summary>
    public async System.Threading.Tasks.Task NotifySslAuthentication(DtlsConnection session, byte[] data, string sourceAddress, string protocol, string tag, bool[] flags, System.Threading.CancellationToken cancellationToken) {
      if (session.GetSender().IsActive()) {
        await HandshakeAsync(session.GetHost(), data, sourceAddress, protocol, tag, flags, cancellationToken).ConfigureAwait(false);
      }
      else {
        await ValidateCertificateAsync(session.GetHost(), data, sourceAddress, protocol, tag, flags, cancellationToken).ConfigureAwait(false);
      }
    }

    /// <summary>
    /// This hook's body is empty here. An override can set accept[0] to admit or refuse the peer,
    /// whatever the connection-count default.
    /// </summary>
    protected internal virtual async System.Threading.Tasks.Task AcceptConnectionAsync(string sourceAddress, int sourcePort, bool[] accept, System.Threading.CancellationToken cancellationToken) {
      
    }

    /// <summary>
    /// This hook and the ones below have empty bodies here. They are where an override receives the
    /// session events forwarded above.
    /// </summary>
    protected internal virtual async System.Threading.Tasks.Task LogEventAsync(string connectionId, string address, int port, int code, string message, System.Threading.CancellationToken cancellationToken) {
      
    }

    protected internal virtual async System.Threading.Tasks.Task ReadDataAsync(string connectionId, int code, string description, System.Threading.CancellationToken cancellationToken) {
      
    }

    protected internal virtual async System.Threading.Tasks.Task WriteDataAsync(string connectionId, string sourceAddress, int sourcePort, byte[] data, System.Threading.CancellationToken cancellationToken) {
      
    }

    protected internal virtual async System.Threading.Tasks.Task NotifyAsync(string connectionId, int code, string message, System.Threading.CancellationToken cancellationToken) {
      
    }

    protected internal virtual async System.Threading.Tasks.Task ReportStatusAsync(string connectionId, int level, string message, string logType, System.Threading.CancellationToken cancellationToken) {
      
    }

    protected internal virtual async System.Threading.Tasks.Task CloseAsync(string connectionId, string reason, System.Threading.CancellationToken cancellationToken) {
      
    }

    protected internal virtual async System.Threading.Tasks.Task ValidateCertificateAsync(string connectionId, byte[] certEncoded, string certSubject, string certIssuer, string status, bool[] accept, System.Threading.CancellationToken cancellationToken) {
      
    }

    protected internal virtual async System.Threading.Tasks.Task HandshakeAsync(string connectionId, byte[] certEncoded, string certSubject, string certIssuer, string status, bool[] accept, System.Threading.CancellationToken cancellationToken) {
      
    }

    /// <summary>
    /// Shares completion state between the handshake thread and DelayAsync. lockObject is the
    /// listener's syncRoot, so IsOpen reads under the same lock the thread writes under.
    /// </summary>
    private class PendingConnection  {
      public DtlsConnection session;
      public bool isOpen;
      public Exception error;
      private object lockObject;

      public PendingConnection(DtlsConnection session, object lockObject) {
        this.session = session;
        isOpen = true;
        error = null;
        this.lockObject = lockObject;
      }

      public bool IsOpen() {
        lock (lockObject) {
          return isOpen;
        }
      }
      /// <summary>
      /// Interrupts the session's sender during shutdown. The entry's isOpen flag is cleared only
      /// by its handshake thread.
      /// </summary>
      public async System.Threading.Tasks.Task AwaitSessionCloseAsync() {
        await session.GetSender().InterruptAsync();
      }
    }
  }

}
