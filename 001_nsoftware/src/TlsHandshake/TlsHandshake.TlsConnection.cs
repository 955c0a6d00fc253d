/*
 * Runs a TLS handshake on behalf of a QUIC connection and keeps the packet-protection keys for
 * each encryption level. RunHandshakeAsync builds a ClientHandshake and sends the first flight.
 * While that runs, bytes handed to ReadFromSocketAsync are gathered in _handshakeData and
 * returned. After it, they go to the connection's datagram processing instead. Initial, handshake
 * and traffic protectors are derived in that order from the handshake's values, and
 * SetSecretSequence picks one by level and direction from the connection's role flag. Key updates
 * are bracketed by StartKeyUpdateAsync and EndKeyUpdateAsync. Reset clears the keys and handshake
 * state so the object can be reused.
 */
using System;
using System.Security.Cryptography;
using System.Collections;
using System.Threading;
using System.Threading.Tasks;
using Common;

namespace TlsHandshake
{
  /// <summary>
  /// Implements the event interfaces so the ClientHandshake it creates can call back into it
  /// through SetHandlerState(this); role choices here all come from
  /// _connection.IsBidiStreamAllowed().
  /// </summary>
  internal class TlsConnection : HandshakeMessage2, ISslEvents, IConnectionEventSink
  {
    // encryption levels
    public const int LevelInitial = 0;
    public const int LevelEarly = 1;
    public const int LevelHandshake = 2;
    public const int LevelApplication = 3;
    public const int LevelZeroRtt = 4;

    // secret kinds
    public const int SecretKindHandshake = 0, SecretKindTraffic = 1, SecretKindExporter = 2, SecretKindResumption = 3;
    private const int CipherAes128Gcm = 4865; // TLS_AES_128_GCM_SHA256
    private const int CipherAes256Gcm = 4866; // TLS_AES_256_GCM_SHA384
    private const int CipherChaCha20 = 4867; // TLS_CHACHA20_POLY1305_SHA256

    public const int AuthTagSize = 16;

    // Crypto
    private FrameReader _currentMessage = null;
    private ClientHandshake _handshake = null;

    /// <summary>
    /// Static tables shared by every instance; DeriveInitialSecrets and ComputeFinishedMac pick the
    /// V2 set when GetProtocolVersion() returns 1798521807 and the V1 set otherwise.
    /// </summary>
    public static byte[] SecretKeyV1 = new byte[16];
    public static byte[] IvV1 = new byte[12];
    public static byte[] SaltV1 = new byte[20];
    public static byte[] SecretKeyV2 = new byte[16];
    public static byte[] IvV2 = new byte[12];
    public static byte[] SaltV2 = new byte[20];

    private bool _clientMode = true;
    private byte[] _readBuffer = LicenseChecker.Empty;
    private byte[] _writeBuffer = LicenseChecker.Empty;

    //---

    private string _serverName = "";
    private string _cipherSuites = "";

    /// <summary>
    /// Stays 0 until RunHandshakeAsync sets LevelEarly, then LevelHandshake once the first flight
    /// returns; ReadFromSocketAsync branches on it.
    /// </summary>
    private int _state = 0;
    private ByteBuffer _handshakeData = new ByteBuffer();
    private ByteBuffer _outputBuffer = new ByteBuffer();
    private PacketProtector _initialKeys;

    /// <summary>
    /// Rebuilt by DeriveInitialSecrets whenever it receives a connection id different from
    /// _initialConnectionId.
    /// </summary>
    private PacketProtector _clientInitialSecret = null;
    private PacketProtector _serverInitialSecret = null;

    private PacketProtector _clientHandshakeSecret = null;
    private PacketProtector _serverHandshakeSecret = null;

    private PacketProtector _clientTrafficSecret = null;
    private PacketProtector _serverTrafficSecret = null;

    private QuicConnection _connection;
    /// <summary>
    /// The connection id the current initial secrets came from, compared by DeriveInitialSecrets to
    /// skip repeat derivations.
    /// </summary>
    private byte[] _initialConnectionId = LicenseChecker.Empty;
    
    /// <summary>
    /// Key-update state: set by StartKeyUpdateAsync and cleared by EndKeyUpdateAsync, where -1 in
    /// _keyUpdatePacketNumber means no update is in progress.
    /// </summary>
    private bool _keyUpdating = false;
    private int _keyPhase = 0;
    private long _keyUpdateDeadline = 0;
    private long _keyUpdatePacketNumber = -1;
    /// <summary>
    /// Holds the server traffic protector as it was before the last RotateTrafficSecrets.
    /// </summary>
    private PacketProtector _previousKeys = null;

    private Certificate2 _localCertificate = null;
    private Certificate2 _serverCertificate = null;

    private bool _acceptAllCertificates = false;
    private Certificate2 _remoteCertificate;

		//---

		public TlsConnection(QuicConnection e) { _connection = e; }
    public bool IsServerRole() { return _connection.IsBidiStreamAllowed(); }
    /// <summary>
    /// Its result is the value compared with 1798521807 to choose between the V1 and V2 tables.
    /// </summary>
    public long GetProtocolVersion() { return _connection.GetMaxStreamsBidi(); }

    public PacketProtector GetInitialKeys() { return _initialKeys; }
    /// <summary>
    /// Returns the same object as GetInitialKeys.
    /// </summary>
    public PacketProtector GetLocalInitialKeys() { return _initialKeys; }
    public PacketProtector GetClientInitialSecret() { return _clientInitialSecret; }
    public PacketProtector GetServerInitialSecret() { return _serverInitialSecret; }

    public PacketProtector GetClientHandshakeSecret() { return _clientHandshakeSecret; }
    public PacketProtector GetServerHandshakeSecret() { return _serverHandshakeSecret; }

    public PacketProtector GetClientTrafficSecret() { return _clientTrafficSecret; }
    public PacketProtector GetServerTrafficSecret() { return _serverTrafficSecret; }

    //---

    public string GetNegotiatedProtocol() { return _handshake.GetServerName(); }
    public void SetHostName(string e) { _handshake.SetServerName(e); }

    public string GetServerName() { return _serverName; }
    public void SetServerName(string e) { _serverName = e; }
    public void SetCipherSuites(string e) { _cipherSuites = e; }
    public string GetCipherSuites() { return _cipherSuites; }

    //---
    
    public FrameReader GetCurrentMessage() { return _currentMessage; }
    public void SetCurrentMessage(FrameReader e) { _currentMessage = e; }

		//---

    public int GetKeyPhase() { return _keyPhase; }
    public bool IsKeyUpdating() { return _keyUpdating; }
    public long GetKeyUpdatePacketNumber() { return _keyUpdatePacketNumber; }
    public PacketProtector GetPreviousKeys() { return _previousKeys; }
    public long GetKeyUpdateDeadline() { return _keyUpdateDeadline; }

		//---

		public Hashtable GetHandshakeAttributes() { return _handshake.GetExtensionsTable(); }

    //---

    public FrameReader ReadHandshakeMessage()
    {
      // Wraps the handshake's exporter bytes in a fresh FrameReader, or gives null when the
      // handshake has none.
      byte[] result = _handshake.GetExporterSecret();
      if (result == null)
        return null;

      FrameReader message = new FrameReader();
      message.SetData(result);
      return message;
    }

    //---

    public void SetSecretSequence(int e, bool o, long @as)
    {
      // e is not a Level* constant here: 0 selects initial, 1 handshake and 2 traffic protectors;
      // o true with the role flag set picks the client side, and o false swaps the choice.
      // Example: e=1, o=false, flag true gives the server handshake protector. Any other e, or a
      // level not yet derived, leaves by null and the assignment below throws.
      PacketProtector by = null;
      switch (e)
      { // stream
        case 0:
          if ((o))
          {
            by = ((_connection.IsBidiStreamAllowed()) ? GetClientInitialSecret() : GetServerInitialSecret());
          }
          else
          {
            by = ((_connection.IsBidiStreamAllowed()) ? GetServerInitialSecret() : GetClientInitialSecret());
          }
          break;
        case 1:
          if ((o))
          {
            by = ((_connection.IsBidiStreamAllowed()) ? GetClientHandshakeSecret() : GetServerHandshakeSecret());
          }
          else
          {
            by = ((_connection.IsBidiStreamAllowed()) ? GetServerHandshakeSecret() : GetClientHandshakeSecret());
          }
          break;
        case 2:
          if ((o))
          {
            by = ((_connection.IsBidiStreamAllowed()) ? GetClientTrafficSecret() : GetServerTrafficSecret());
          }
          else
          {
            by = ((_connection.IsBidiStreamAllowed()) ? GetServerTrafficSecret() : GetClientTrafficSecret());
          }
          break;
      }
      by.LastPacketNumber = @as;
    }

    //---

    public bool HasSendKeys()
    {
      // True once both randoms exist, which are the inputs DeriveHandshakeSecrets passes to
      // PacketProtector.Create.
      return ((_handshake.GetClientRandom() != null) && (_handshake.GetServerRandom() != null));
    }

    public bool HasTrafficKeys()
    {
      // Same test for the two values DeriveTrafficSecrets uses.
      return ((_handshake.GetPreMasterSecret() != null) && (_handshake.GetSessionIdBytes() != null));
    }

		//---

		public Certificate2 GetLocalCertificate() { return _localCertificate; }

    public Certificate2 GetServerCertificate() { return _serverCertificate; }
    public void SetServerCertificate(Certificate2 e) { _serverCertificate = e; }

    public Certificate2 GetRemoteCertificate() { return _remoteCertificate; }
    public void SetRemoteCertificate(Certificate2 e) { _remoteCertificate = e; }

    public bool GetAcceptAllCertificates() { return _acceptAllCertificates; }
    public void SetAcceptAllCertificates(bool e) { _acceptAllCertificates = e; }

    //---

    public void DeriveBaseKeys()
    {
      byte[] by = _handshake.GetEmptyBytes();
      _initialKeys = PacketProtector.Create(by, null, GetProtocolVersion());
    }

    public void DeriveInitialSecrets(byte[] e)
    {
      // Repeated calls with the same id return early, so existing protectors, including later
      // levels, are kept.
      if (ByteBuffer.ArrayEquals(e, _initialConnectionId))
      {
        return;
      }
      try
      {
        // The salt depends on the protocol version, the same switch used for the key and IV
        // tables.
        byte[] ce = ((GetProtocolVersion() == 1798521807) ? SaltV2 : SaltV1);
        byte[] initialSecret = CipherSuite.DeriveKey(3, ce, e);
        // Two 32-byte secrets, one per direction, are expanded from one extracted secret with the
        // labels "client in" and "server in".
        byte[] e7j = PacketProtector.HkdfExpandLabel(3, initialSecret, "client in", 32);
        byte[] dn = PacketProtector.HkdfExpandLabel(3, initialSecret, "server in", 32);
        _clientInitialSecret = PacketProtector.Create(e7j, null, GetProtocolVersion());
        _serverInitialSecret = PacketProtector.Create(dn, null, GetProtocolVersion());
        // Recorded only after both protectors are built; if anything throws, the id stays old and
        // the next call derives again.
        _initialConnectionId = e;
        // Later levels are dropped so they must be derived again over the new initial secrets.
        _clientHandshakeSecret = null;
        _serverHandshakeSecret = null;
        _clientTrafficSecret = null;
        _serverTrafficSecret = null;
      }
      catch (Exception)
      { }
    }

    public void DeriveHandshakeSecrets()
    {
      // Derives only once; later calls do nothing until Reset or a new initial derivation clears
      // the fields.
      if (_clientHandshakeSecret == null)
      {
        _clientHandshakeSecret = PacketProtector.Create(_handshake.GetClientRandom(), _handshake.GetSecurityCipher(), GetProtocolVersion());
        _serverHandshakeSecret = PacketProtector.Create(_handshake.GetServerRandom(), _handshake.GetSecurityCipher(), GetProtocolVersion());
      }
    }

    public void DeriveTrafficSecrets()
    {
      // Same once-only rule as DeriveHandshakeSecrets, keyed on the client traffic protector.
      if (_clientTrafficSecret == null)
      {
        _clientTrafficSecret = PacketProtector.Create(_handshake.GetPreMasterSecret(), _handshake.GetSecurityCipher(), GetProtocolVersion());
        _serverTrafficSecret = PacketProtector.Create(_handshake.GetSessionIdBytes(), _handshake.GetSecurityCipher(), GetProtocolVersion());
      }
    }

    //---

    public async Task ProcessInputAsync(byte[] e)
    {
      try
      {
        // Any failure reaches the caller as a MailException built from the original exception.
        await _handshake.SendBytesAsync(e).ConfigureAwait(false);
      }
      catch (Exception ex)
      {
        throw new MailException(ex);
      }
    }

    public async Task<byte[]> RunHandshakeAsync(FrameReader e)
    {
      try
      {
        // LevelEarly makes ReadFromSocketAsync buffer incoming bytes instead of forwarding them
        // while the first flight is produced.
        _state = LevelEarly;
        // A new ClientHandshake replaces any earlier one on every call.
        _handshake = new ClientHandshake(_clientMode, 0);
        _handshake.SetServerName(_connection.GetHostName());
        _handshake.SetHandlerState(this);
        _handshake.SetHeartbeatEnabled(true);
        _handshake.SetCipherOptions(12288);
        // The cipher-suite string goes to SetExpectedHostName; when _cipherSuites is null or
        // empty, the three default suites are used.
        _handshake.SetExpectedHostName(((StringUtil.IsNullOrEmpty(_cipherSuites)) ? "TLS_AES_128_GCM_SHA256;TLS_AES_256_GCM_SHA384;TLS_CHACHA20_POLY1305_SHA256" : _cipherSuites));
        _handshake.SetNamedGroupsAll("ecdhe_x25519,ecdhe_secp256r1,ecdhe_secp384r1,ecdhe_secp521r1");
        _handshake.SetApplicationProtocol(_serverName);
        // e must not be null; its data becomes the handshake's exporter secret.
        _handshake.SetExporterSecret(e.GetData());
        await _handshake.SendHandshakeMessageAsync(this).ConfigureAwait(false);
        // The bytes gathered during the send are taken and the buffer emptied, so a later call
        // starts clean.
        byte[] result = _handshakeData.ToArray();
        _handshakeData.ResetBuffer();
        _state = LevelHandshake;
        return result;
      }
      catch (Exception)
      {
        // On failure the caller gets null and _state stays at LevelEarly.
        return null;
      }
    }

    /// <summary>
    /// Builds a length field for e, then e, then o, encrypts that with AES-128-GCM under the
    /// version's key and IV, and returns what Finish yields. Example: an 8-byte e and a 4-byte o
    /// give a length field for 8 followed by 12 bytes. Any exception gives an empty array.
    /// </summary>
    public byte[] ComputeFinishedMac(byte[] e, byte[] o)
    {
      try
      {
        ByteBuffer2 @as = new ByteBuffer2();
        @as.WriteLength(e.Length);
        @as.WriteBytes(e);
        @as.WriteBytes(o);
        CipherSuite @do = PacketProtector.CreateAes128Gcm();
				byte[] by = ((GetProtocolVersion() == 1798521807) ? SecretKeyV2 : SecretKeyV1);
				byte[] ce = ((GetProtocolVersion() == 1798521807) ? IvV2 : IvV1);
        @do.Init(by, LicenseChecker.Empty);
        @do.Encrypt(ce, @as.ToArray(), null);
        return @do.Finish(LicenseChecker.Empty);
      }
      catch (Exception)
      {
        return LicenseChecker.Empty;
      }
    }

    public void RotateTrafficSecrets()
    {
      // Both directions advance. Only the server's old protector is kept for late packets,
      // overwriting any earlier _previousKeys. The rotation runs whether or not _keyUpdating is
      // set.
      _clientTrafficSecret = PacketProtector.UpdateKeys(_clientTrafficSecret);
      _previousKeys = _serverTrafficSecret;
      _serverTrafficSecret = PacketProtector.UpdateKeys(_serverTrafficSecret);
    }

    public async Task StartKeyUpdateAsync(long e, int o)
    {
      // Throws if an update is already running, so starts and ends must alternate.
      if ((_keyUpdating)) { throw new MailException("startKeyUpdating: IsKeyUpdating is true"); }
      _keyUpdating = true;
      // Example: NowMillis 10000 and a timeout of 3000 give a deadline of 13000.
      _keyUpdateDeadline = Clock.NowMillis() + _connection.GetCryptoState().GetKeyUpdateTimeout(0L);
      _keyUpdatePacketNumber = e;
      _keyPhase = o;
      await _connection.SendHandshakeDoneAsync("KeyUpdate Start: PktNum(" + e.ToString() + "), KeyPhase(" + o.ToString() + ")").ConfigureAwait(false);
    }

    public async Task EndKeyUpdateAsync()
    {
      // Throws unless a start came first. _keyPhase keeps its value here; only Reset returns it to
      // 0.
      if (!(_keyUpdating)) { throw new MailException("endKeyUpdating: IsKeyUpdating is false"); }
      _keyUpdating = false;
      _keyUpdateDeadline = 0L;
      _keyUpdatePacketNumber = -1;
      _previousKeys = null;
      await _connection.SendHandshakeDoneAsync("KeyUpdate End").ConfigureAwait(false);
    }

    //---

    public void Reset()
    {
      // Configuration survives: _serverName, _cipherSuites, _acceptAllCertificates,
      // _serverCertificate, _remoteCertificate and _connection are left untouched.
      _readBuffer = LicenseChecker.Empty;
      _writeBuffer = LicenseChecker.Empty;
      _currentMessage = null;
      _handshake = null;
      _handshakeData.ResetBuffer();
      _outputBuffer.ResetBuffer();
      _state = 0;
      _initialKeys = null;
      _clientInitialSecret = null;
      _serverInitialSecret = null;
      _clientHandshakeSecret = null;
      _serverHandshakeSecret = null;
      _clientTrafficSecret = null;
      _serverTrafficSecret = null;
      _initialConnectionId = LicenseChecker.Empty;

      _keyUpdating = false;
      _keyPhase = 0;
      _keyUpdateDeadline = 0L;
      _previousKeys = null;
      _keyUpdatePacketNumber = -1;

      _localCertificate = null;
    }
    
    //--- Internal implementations (quic need different implementations from tcp)

    public async Task<int> ReadBufferedAsync(byte[] e, int o, int @as)
    {
      return 0;
    }

    /// <summary>
    /// Only e is read, as a whole array. During the handshake send the bytes are buffered for
    /// RunHandshakeAsync, and afterwards they go straight to the connection.
    /// </summary>
    public async Task ReadFromSocketAsync(byte[] e, int o, int @as, int by, int ce)
    {
      if (_state == LevelHandshake)
      {
        await _connection.ProcessDatagramAsync(e).ConfigureAwait(false);
      }
      else
      {
        _handshakeData.AppendBytes(e);
      }
    }

    public void SendPending(byte[] e)
    {

    }

    public async Task OnEarlyCloseAsync(MailException e)
    {

    }

    public async Task OnNoOpAsync()
    {
      // A no-op event drives the connection's RunAsync loop.
      await _connection.RunAsync().ConfigureAwait(false);
    }

    public void ResetReader(bool e)
    {

    }

    public async Task StopSessionAsync()
    {
     
    }

    //---

    public async Task FireSSLStatus(string message, CancellationToken cancellationToken)
    {
      await _connection.DeleteAsync(message).ConfigureAwait(false);
    }

    public async Task FireSSLServerAuthentication(byte[] certEncoded, string certSubject, string certIssuer, string status, bool[] accept, CancellationToken cancellationToken)
    {
      // accept is an in/out array where only index 0 is read or written.
      Certificate2 certificate = new Certificate2(certEncoded);

      // Accept-all overrides every other check.
      if (_acceptAllCertificates)
      {
        accept[0] = true;
      }
      else if (_serverCertificate != null)
      {
        // The server certificate's GetPrivateKeyPem value acts as a pin, consulted only when
        // nothing has accepted yet and the value is not empty.
        byte[] ce = _serverCertificate.GetPrivateKeyPem();
        if ((!accept[0]) && (ce.Length > 0))
        {
          // Equal to TlsConstants.AnyCertificate means accept any certificate; otherwise the bytes
          // must match those of the received certificate.
          if (StringUtil.EqualsString(ce, TlsConstants.AnyCertificate))
          {
            accept[0] = true;
          }
          else
          {
            accept[0] = StringUtil.BytesEqual(ce, certificate.GetPrivateKeyPem());
          }
        }
      }

      // The received certificate is stored whatever the decision was.
      _localCertificate = certificate;

      // The connection sees the decision through accept and may change it before the handshake
      // reads it back.
      await _connection.PutObjectAsync(certEncoded, certSubject, certIssuer, status, accept).ConfigureAwait(false);
    }

    public async Task FireSSLClientAuthentication(string connectionId, byte[] certEncoded, string certSubject, string certIssuer, string status, bool[] accept, CancellationToken cancellationToken)
    {
      await _connection.PutFileAsync(connectionId, certEncoded, certSubject, certIssuer, status, accept).ConfigureAwait(false);
    }

    public async Task FireSSLStatus(string connectionId, string message, CancellationToken cancellationToken)
    {
      await _connection.RenameAsync(connectionId, message).ConfigureAwait(false);
    }

    public async Task FireSSLConnectionRequest(string connectionId, string supportedCipherSuites, string supportedSignatureAlgs, int[] certStoreType, string[] certStore, string[] certPassword, string[] certSubject, CancellationToken cancellationToken)
    {
      await _connection.ListEntriesAsync(connectionId, supportedCipherSuites, supportedSignatureAlgs, certStoreType, certStore, certPassword, certSubject).ConfigureAwait(false);
    }
  }
}
