/*
 * SslChannel runs a TLS connection over a HandshakeMessage2 stream using a system security context
 * and credential handle. SendHandshakeMessageAsync acquires or reuses credentials and, for a
 * client, starts the handshake. Network bytes enter through WriteAsync, which appends them to
 * _buffer; ProcessReceivedAsync then alternates between ContinueHandshakeAsync and
 * DecryptIncomingAsync until more data is needed, and passes any plaintext to the stream. Outgoing
 * data goes through WriteFragmentAsync, which encrypts in chunks sized by QueryStreamSizes. The
 * setters feed credential acquisition, so they take effect only at the next
 * SendHandshakeMessageAsync.
 */
using TlsHandshake;
using System;
using System.Collections;
using Common;

using System.Security.Cryptography.X509Certificates;
using System.Threading.Tasks;
using System.Threading;
using nsoftware.Sys.Internal.Public;

namespace TlsHandshake
{
	internal partial class SslChannel : ExpectSession, ITlsConnection
  {
    /// <summary>
    /// Write mode passed to the stream for encrypted records. WriteModeCopy also hands a copy of
    /// each plaintext chunk to SendPending.
    /// </summary>
    private const int WriteModeDefault = 1;
    private const int WriteModeCopy = 2;

    //Internal booleans
    private bool _decrypting = false;
    private bool _encrypting = false;
    private bool _closeReceived = false;      //We got a closure alert from the remote end
    private bool _handshaking = false;      //Handshake in progress
    private bool _renegotiate = false;      //Renegotiate needed
    private bool _reuseCredentials = false;      //Reuse credentials setting
    private bool _checkRevocation = false;      //Check for revocation of client-supplied certificate
    private bool _requireClientCert = false;      //Require a valid client certificate

    //State variables
    private int _certUsageFlags = 0;           //Client certificate usage flags
    private int _protocols = 0;           //Protocols selected by application
    private int _certIndex = 0;           //Index of the client-supplied certificate
    /// <summary>
    /// Invariant: _buffer[0.._decryptedLength) is plaintext ready for the application, and
    /// _buffer[_decryptedLength.._bufferLength) is received ciphertext not yet decrypted.
    /// </summary>
    private int _decryptedLength = 0;           //Amount of decrypted data at the start of _buffer
    private int _bufferLength = 0;            //Amount of data in _buffer
    private int _headerSize = 0;           //Buffer header size
    private int _maxMessageSize = 0;           //Buffer data size
    private int _trailerSize = 0;           //Buffer trailer size
    private int _expectedBytes = -1;

    //SecBuffer data
    private byte[] _buffer;            //Data taken from network
    private byte[] _encryptBuffer;            //Buffer used for encryption

    private CredentialHandle _credentials = null;       //Credential handle
    private SecHandle _context = null;  //Security context handle

    private Certificate2 _certificate;              //Client certificate object
    private HandshakeMessage2 _stream;              //Stream to read and write data
    private ISslEvents _events;              //Event sink

    public static bool IsWindowsXp = false; //Windows XP

    public static bool IsWindows81OrLater = false;  //Windows 8.1 or later

    /// <summary>
    /// Sets the platform flags once per process. DecryptIncomingAsync reads IsWindowsXp to choose a
    /// special close check.
    /// </summary>
    static SslChannel()
    {
      Version version = Environment.OSVersion.Version;
      IsWindowsXp = version.Major == 5 && version.Minor == 1;
      try
      {
        // The value is packed with the major version in the high 16 bits and the minor in the low
        // 16. For example, 0x00060003 gives 6.3, which sets IsWindows81OrLater; 0x00060002 (6.2)
        // does not. If the call throws, the flag stays false.
        int ntVersion = RtlLib.GetWin32NTVersion();
        int minor = ntVersion & 0xffff;
        int major = ntVersion >> 16;
        IsWindows81OrLater = major > 6 || (major == 6 && minor >= 3);
      }
      catch (Exception)
      {
        //Assume false.
      }
    }

    private bool _isClient = true;      //Mode; True if client, false if server
    private bool _verifyCertificate = true;      //Certificate verification
    private bool _allowRenegotiation = true;      //Allow renegotiation

    private ModeOptions _options = new ModeOptions();

    private String _certStore = "";           //Path to the client cert store
    private string _serverName = "";           //Domain name of server
    private String _certStorePassword = "";           //Password to access the cert store
    private String _applicationProtocols = "";           //Application protocols
    private String _sessionId = "";

    private Hashtable _negotiationInfo = new Hashtable(6); //Negotiation info: TLS version, cipher, key block size

    private String _privateKeyPem = "";

    //Locks
    private object _readLock = new object(), _writeLock = new object();

    /// <summary>
    /// Receiving and sending use separate semaphores, so one inbound and one outbound operation can
    /// run at the same time while each direction stays serialized.
    /// </summary>
    private SemaphoreSlim _receiveSemaphore = new SemaphoreSlim(1, 1);
    private SemaphoreSlim _sendSemaphore = new SemaphoreSlim(1, 1);

    /*
     * Constructor
       * ***********
    */
    public SslChannel(bool isClient, bool checkRevocation, int certUsageFlags, String certStorePassword, int certIndex,
                bool reuseCredentials, int expectedBytes, bool requireClientCert)
      : base(new object())
    {
      _isClient = isClient;       //Client or server
      _checkRevocation = checkRevocation;       //Revocation check
      _certUsageFlags = certUsageFlags;      //Client certificate usage flags
      _certStorePassword = certStorePassword;      //Certificate store password
      _certIndex = certIndex;      //Index to client cert in store
      _reuseCredentials = reuseCredentials;      //Reuse credentials setting
      _expectedBytes = expectedBytes;      //Expected number of bytes to receive
      _requireClientCert = requireClientCert;      //Require a valid client certificate
    }

    /// <summary>
    /// Releases the security context before the session. A failure while deleting the context is
    /// swallowed so that ReleaseSession still runs.
    /// </summary>
    protected override void OnClose()
    {
      try
      {
        DeleteContext();
      }
      catch
      {
      }
      finally
      {
        ReleaseSession();
      }
    }

    /*
     * Methods
       * *******
    */

    public void SetExpectedHostName(String storeName)
    {
      //SetCertStoreName
      _certStore = storeName;
    }

    public void SetServerName(String serverName)
    {
      //SetDomain
      _serverName = serverName;
    }

    public void SetServerMode(bool verifyCertificate)
    {
      //CheckCertFlags
      _verifyCertificate = verifyCertificate;
    }

    public void SetKeyProvider(Certificate2 certificate)
    {
      //SetClientCert
      _certificate = certificate;
    }

    public object GetApplicationHandler()
    {
      return _credentials;
    }

    /// <summary>
    /// The object must be a CredentialHandle or the cast throws. This lets a handle taken from
    /// GetApplicationHandler on another channel be reused here when _reuseCredentials is set.
    /// </summary>
    public void SetApplicationHandler(object credentials)
    {
      _credentials = (CredentialHandle)credentials;
    }

    public void SetCipherOptions(int protocols)
    {
      //SetProtocols
      _protocols = protocols;
    }

    public void SetCertificateProvider(ConnectionSettings3 settings)
    {
    }

    /// <summary>
    /// Only an ISslEvents object replaces the event sink; any other value leaves the current sink
    /// unchanged.
    /// </summary>
    public void SetHandlerState(object handlerState)
    {
      if (handlerState is ISslEvents)
      {
        _events = (ISslEvents)handlerState;
      }
    }

    public void SetCheckPeerCertificate(bool reuseCredentials)
    {
      //ReuseCredentials
      _reuseCredentials = reuseCredentials;
    }

    /// <summary>
    /// This value controls _requireClientCert.
    /// </summary>
    public void SetSecureRenegotiation(bool value)
    {
      _requireClientCert = value;
    }

    public void SetAllowResumption(bool allowRenegotiation)
    {
      //AllowRenegotiate
      _allowRenegotiation = allowRenegotiation;
    }

    public object GetNoneValue()
    {
      return _context;
    }

    public void SetAcceptableIssuers(String protocols)
    {
      //SetApplicationProtocols
      _applicationProtocols = protocols;
    }

    public String GetSessionId()
    {
      return _sessionId;
    }

    public void SetOptions(ModeOptions options)
    {
      //SetInfo
      _options = options;
    }

    public void SetPrivateKeyPem(String privateKeyPem)
    {
      _privateKeyPem = privateKeyPem;
    }

    public Hashtable GetExtensionsTable()
    {
      return _negotiationInfo;
    }
    /*
     * Methods relating to our HandshakeMessage2 interface
       * **************************************
    */

    public async Task SendHandshakeMessageAsync(HandshakeMessage2 stream)
    {
      this._stream = stream;

      // Each call replaces the receive buffer, so bytes buffered from an earlier connection are
      // discarded.
      this._buffer = new byte[65536];
      this._bufferLength = 0;

      this._closeReceived = false;

      _decrypting = _encrypting = false;
      _sessionId = "";
      _handshaking = true;

      try
      {
        IntPtr certHandle = (_certificate == null) ? IntPtr.Zero : _certificate.GetHandle();

        // A reused handle is kept only if it was built with exactly the same protocols, mode,
        // verification, revocation, usage flags, store, password and certificate. Otherwise it is
        // disposed, and the next block acquires a fresh one.
        if (_reuseCredentials && _credentials != null)
        {
          if (!_credentials.MatchesContext(_protocols, _isClient, _verifyCertificate, _checkRevocation, _certUsageFlags, _certStore, _certStorePassword, certHandle))
          {
            _credentials.Dispose();
            _credentials = null;
          }
        }

        // This will work even if _credentials is null.
        if (!_reuseCredentials || _credentials == null)
        {
          SecHandle handle;
          try
          {
            handle = null;

            if (_credentials != null)
            {
              _credentials.Dispose();
              _credentials = null;
            }

            // The credential handle keeps the settings it was created with, so a later reuse check
            // can compare them with the current ones.
            handle = CertLib.AcquireCredentials(_protocols, _isClient, _verifyCertificate, _checkRevocation, _certUsageFlags, _certStore, _certStorePassword, certHandle, (SecHandle)null);
            _credentials = new CredentialHandle(handle);
            _credentials.SetContext(_protocols, _isClient, _verifyCertificate, _checkRevocation, _certUsageFlags, _certStore, _certStorePassword, certHandle);

            await this._events.FireSSLStatus(this.DescribeProtocols(this._protocols), this.GetCancellationToken());
          }
          catch (NSSystemException ex)
          {
            // Failures in credential acquisition carry error code 273.
            throw new MailException(ex, 273, ex.Message);
          }
        }
        else
        {
          await this._events.FireSSLStatus("Resuming previous SSL session.", this.GetCancellationToken());
        }

        if (_isClient)
        {
          await this._events.FireSSLStatus("Starting secure channel handshake.", this.GetCancellationToken());
          await this.PerformHandshakeAsync();
        }
        // Any bytes already in the buffer at this point are treated as plaintext.
        this._decryptedLength = this._bufferLength;
      }
      catch (Exception ex)
      {
        throw new MailException(ex);
      }
    }

    /// <summary>
    /// While decrypting, only the decrypted prefix counts. Without encryption, buffered bytes are
    /// plaintext once no handshake is running.
    /// </summary>
    public bool HasPendingPlaintext()
    {
      if (_decrypting)
      {
        return _decryptedLength > 0;
      }
      return !_handshaking && _bufferLength > 0;
    }

    /// <summary>
    /// Copies up to count bytes of plaintext to destination, then shifts the rest of _buffer to the
    /// front. For example, with _bufferLength 100, _decryptedLength 40 and count 64, it copies 40
    /// bytes, moves the other 60 down, and leaves _bufferLength 60 and _decryptedLength 0.
    /// </summary>
    public int ReadPlaintextBuffer(byte[] destination, int offset, int count)
    {
      /*
        Check if our buffer is large enough for the amount to copy, then copy.
      */
      count = Math.Min(destination.Length - offset, count);

      if (_decrypting)
      {
        count = Math.Min(_decryptedLength, count);
      }
      else
      {
        count = Math.Min(_bufferLength, count);
      }

      Array.Copy(_buffer, 0, destination, offset, count);

      //Shift data
      Array.Copy(_buffer, count, _buffer, 0, _bufferLength - count);
      _bufferLength -= count;

      if (_decrypting)
      {
        _decryptedLength -= count;
      }

      //Closure alert exchanged, close the socket
      if (_closeReceived && _bufferLength == 0)
      {
        Shutdown();
        _stream.ResetReader(true);
      }
      return count;
    }

    /// <summary>
    /// Entry point for bytes received from the network. Calls are serialized by _receiveSemaphore
    /// because _buffer and its counters are changed without other locking.
    /// </summary>
    public async Task WriteAsync(byte[] data, int offset, int count)
    {
      await this._receiveSemaphore.WaitAsync();

      try
      {
        // The buffer grows only as far as needed. For example, 65536 bytes with 65000 used and
        // 1000 arriving gives a new buffer of 66001 bytes. The buffer never shrinks.
        if (count > (this._buffer.Length - this._bufferLength))
        {
          byte[] newBuff = new byte[this._bufferLength + count + 1];
          Array.Copy(this._buffer, 0, newBuff, 0, this._buffer.Length);
          this._buffer = newBuff;
        }

        // The bytes are copied after the current content. _bufferLength is increased only by
        // ProcessReceivedAsync.
        Array.Copy(data, offset, this._buffer, this._bufferLength, count);
        await this.ProcessReceivedAsync(count);
      }
      finally
      {
        this._receiveSemaphore.Release();
      }
    }

    /// <summary>
    /// A count of zero means the peer disconnected. Otherwise the loop runs handshake or decryption
    /// steps until one of them reports it needs more data. If neither mode is active, the loop is
    /// skipped and the received bytes pass through as plaintext.
    /// </summary>
    private async Task ProcessReceivedAsync(int count)
    {
      if (count == 0)
      {
        if (_handshaking)
        {
          string message = "Remote end disconnected during SSL handshake.";
          await this._events.FireSSLStatus(message, this.GetCancellationToken());
          _handshaking = false;
        }
      }
      else
      {
        this._bufferLength += count;

        if (_handshaking)
        {
          await this._events.FireSSLStatus("Receiving " + count.ToString() + " bytes of handshake data.", this.GetCancellationToken());
        }

        //While the buffer contains complete messages
        bool more = _decrypting || _handshaking;
        while (more)
        {
          //A new handshake begins
          if (_renegotiate)
          {
            _handshaking = true;
            _renegotiate = false;
          }

          //Handshake process
          if (_handshaking)
          {
            more = await this.ContinueHandshakeAsync();
          }
          //Decrypt process
          else if (_decrypting)
          {
            more = await this.DecryptIncomingAsync();
          }
        }
      }

      //Start a pending renegotiation
      if (_renegotiate)
      {
        if (_isClient)
        {
          await this.PerformHandshakeAsync();
        }
        _handshaking = true;
        _renegotiate = false;
      }

      //Push data up to the application
      if (!_handshaking)
      {
        int available;
        if (_decrypting)
        {
          available = _decryptedLength;
        }
        else
        {
          available = _bufferLength;
        }

        // The stream may take fewer bytes than are available. The unconsumed remainder, including
        // any undecrypted tail, is moved to the front of the buffer.
        int consumed = await this._stream.ReadBufferedAsync(_buffer, 0, available);

        if (_decrypting)
        {
          _decryptedLength -= consumed;
        }

        this._bufferLength -= consumed;

        Array.Copy(_buffer, consumed, _buffer, 0, this._bufferLength);
      }

      //Closure alert exchanged, close the socket
      if (_closeReceived && _bufferLength == 0)
      {
        _stream.ResetReader(true);
      }
    }

    /// <summary>
    /// Sends application data. With encryption active, the data is split into records of at most
    /// _maxMessageSize bytes. For example, 40000 bytes with a 16384 limit are sent as 16384, 16384
    /// and 7232.
    /// </summary>
    public async Task WriteFragmentAsync(byte[] data, int offset, int count, int mode)
    {
      await this._sendSemaphore.WaitAsync();

      try
      {
        this.EnsureConnected();

        // Writes are refused during a handshake with a SocketException of code 10035, so the
        // caller must retry after the handshake finishes.
        if (this._handshaking == true)
        {
          throw new System.Net.Sockets.SocketException(10035);
        }
        if (this._encrypting == true)
        {
          for (int sent = 0; count > 0; )
          {
            int chunk = Math.Min(count, this._maxMessageSize);
            // The plaintext goes after the header space, and encryption happens in place in
            // _encryptBuffer. This buffer is sized by QueryStreamSizes, which must have run first.
            Array.Copy(data, offset, this._encryptBuffer, this._headerSize, chunk);
            int encryptedLength = 0;
            try
            {
              encryptedLength = SSLSockFilter.Encrypt(_encryptBuffer, _headerSize, _trailerSize, chunk, _context);
            }
            catch (NSSystemException ex)
            {
              throw new MailException(ex, 283, ex.Message);
            }
            // The stream receives the encrypted length to write and the plaintext chunk size it
            // represents.
            await this._stream.ReadFromSocketAsync(_encryptBuffer, 0, encryptedLength, WriteModeDefault, chunk);

            if (mode == WriteModeCopy)
            {
              byte[] customBuffer = new byte[chunk];
              Array.Copy(data, offset, customBuffer, 0, chunk);
              this._stream.SendPending(customBuffer);
            }
            else if (mode == 3)
            {
              this._stream.SendPending(null);
            }

            count -= chunk;
            offset += chunk;
            sent += chunk;
          }
        }
        else
        {
          // Without encryption, the data and mode are passed to the stream unchanged.
          await this._stream.ReadFromSocketAsync(data, offset, count, mode, count);
        }
      }
      finally
      {
        this._sendSemaphore.Release();
      }
    }

    //Reclaim/release resources
    private void DeleteContext()
    {
      if (_context != null)
      {
        WinSSL.DeleteSecurityContext(_context);
        _context = null;
      }
    }

    /// <summary>
    /// Shuts the channel down and reports any failure through OnError instead of throwing.
    /// </summary>
    public async Task ReadHandshakeAsync()
    {
      try
      {
        Shutdown();
      }
      catch (Exception ex)
      {
        this.OnError(ex);
      }
    }

    /// <summary>
    /// After shutdown, a ProxyTunnel sink is also closed.
    /// </summary>
    private async Task ShutdownAndNotifyAsync()
    {
      await this.ReadHandshakeAsync();

      if (this._events is ProxyTunnel)
      {
        await ((ProxyTunnel)this._events).CloseAsync4();
      }
    }

    /// <summary>
    /// Builds a readable summary of the negotiated parameters and stores version, cipher, key size,
    /// key exchange and exchange size in _negotiationInfo. If the query fails, the table is left
    /// unchanged. Each protocol name matches two bit values, and any unknown value is shown as hex.
    /// </summary>
    private String GetConnectionInfo()
    {
      SecPkgContext_ConnectionInfo info;

      info = new SecPkgContext_ConnectionInfo();

      long result = SSLSockFilter.QueryContextAttributes(_context, ref info);

      if (result != 0)
      {
        return "Connection info not available.";
      }
      String text;

      text = "Negotiated SSL parameters:";

      UInt32 hashBits = 0;

      text += " Protocol: ";
      String protocol = "";
      switch (info.dwProtocol)
      {
        case 0x00001000:
        case 0x00002000:
          protocol = "TLS1.3"; break;
        case 0x00000400:
        case 0x00000800:
          protocol = "TLS1.2"; break;
        case 0x00000100:
        case 0x00000200:
          protocol = "TLS1.1"; break;
        case 0x00000040:
        case 0x00000080:
          protocol = "TLS1"; break;
        case 0x00000010:
        case 0x00000020:
          protocol = "SSL3"; break;
        case 0x00000004:
        case 0x00000008:
          protocol = "SSL2"; break;
        case 0x00000001:
        case 0x00000002:
          protocol = "PCT1"; break;
        default:
          protocol = info.dwProtocol.ToString("X8"); break;
      }
      text += protocol + " Cipher: ";

      String cipher = "";
      switch ((uint)info.aiCipher)
      {
        case 0x00006801:
          cipher = "RC4"; break;
        case 0x00006603:
          cipher = "Triple DES"; break;
        case 0x00006602:
          cipher = "RC2"; break;
        case 0x00006601:
        case 0x0000660C:
          cipher = "DES"; break;
        case 0x0000660A:
          cipher = "Skipjack"; break;
        case 0x0000660E:
        case 0x0000660F:
        case 0x00006610:
        case 0x00006611:
          cipher = "AES"; break;
        default:
          cipher = info.aiCipher.ToString("X4"); break;
      }
      text += cipher + " Cipher strength: " + ((int)info.dwCipherStrength);

      text += " Hash: ";

      switch ((uint)info.aiHash)
      {
        case 0x00008003:
          text += "MD5"; hashBits = 128; break;
        case 0x00008004:
          text += "SHA"; hashBits = 160; break;
        case 0x0000800C:
          text += "SHA256"; hashBits = 256; break;
        case 0x0000800D:
          text += "SHA384"; hashBits = 384; break;
        case 0x0000800E:
          text += "SHA512"; hashBits = 512; break;
        default:
          text += info.aiHash.ToString("X4"); break;
      }
      // When the system reports a hash strength of zero, the size implied by the hash algorithm is
      // shown instead. For example, SHA256 is shown as 256.
      text += " Hash strength: " + (info.dwHashStrength == 0 ? hashBits : info.dwHashStrength).ToString();

      text += " Key exchange: ";

      String keyExchange = "";
      switch ((uint)info.aiExch)
      {
        case 0x00002400:
        case 0x0000a400:
          keyExchange = "RSA"; break;
        case 0x0000aa04:
          keyExchange = "KEA"; break;
        case 0x0000aa02:
          keyExchange = "DH Ephemeral"; break;
        case 0x0000ae06:
          keyExchange = "ECDH Ephemeral RSA"; break;
        default:
          keyExchange = info.aiExch.ToString("X4"); break;
      }
      text += keyExchange + " Key exchange strength: " + ((int)info.dwExchStrength);

      // These keys are read through GetExtensionsTable, and SSLNegotiatedVersion is also read by
      // GetNegotiatedVersion during renegotiation.
      NetworkHelpers.SyncSet(_negotiationInfo, "SSLNegotiatedVersion", protocol);
      NetworkHelpers.SyncSet(_negotiationInfo, "SSLNegotiatedCipher", cipher);
      NetworkHelpers.SyncSet(_negotiationInfo, "SSLNegotiatedKeySize", ((int)info.dwCipherStrength).ToString() ?? "");
      NetworkHelpers.SyncSet(_negotiationInfo, "SSLNegotiatedKeyExchange", keyExchange);
      NetworkHelpers.SyncSet(_negotiationInfo, "SSLNegotiatedKeyExchangeSize", ((int)info.dwExchStrength).ToString() ?? "");

      return text;
    }

    private void Rethrow(Exception ex)
    {
      throw ex;
    }

    /*
     * Reports an exception to the stream and the event sink
       * *****************************************************
    */
    private async Task HandleErrorAsync(Exception error)
    {
      MailException sslError;

      if (error is MailException)
      {
        sslError = (MailException)error;
      }
      else
      {
        sslError = new MailException(error);
      }

      if (this._stream != null)
      {
        await this._stream.OnEarlyCloseAsync(sslError);
      }

      if (this._events != null)
      {
        LicenseChecker handler = this._events as LicenseChecker;

        if (handler != null)
        {
          await handler.OpenTunnelAsync(sslError.GetErrorCode(), error.Message, this.GetCancellationToken());
        }
      }
    }

    /// <summary>
    /// A null error still notifies a ProxyTunnel sink, with null, and the stream. OnError is called
    /// only when there is an actual error.
    /// </summary>
    private void HandleError(Exception error)
    {
      MailException sslError = null;

      if (error != null)
      {
        if (error is MailException)
        {
          sslError = (MailException)error;
        }
        else
        {
          sslError = new MailException(error);
        }

        this.OnError(sslError);
      }

      if (this._events != null)
      {
        ProxyTunnel tunnel = this._events as ProxyTunnel;

        if (tunnel != null)
        {
          tunnel.HandleSslCompletion(sslError);
        }
      }

      if (this._stream != null)
      {
        this._stream.OnNoOpAsync();
      }
    }

    /*
     * Buffer send function
       * ********************
    */

    private void SendBuffer(SecBuffer secBuffer)
    {
      byte[] data = SSLSockFilter.GetBuffer(secBuffer);
      if (this._stream != null)
      {
        SyncExtensions.WaitSync(this._stream.ReadFromSocketAsync(data, 0, data.Length, WriteModeDefault, data.Length));
      }
    }

    /// <summary>
    /// Encodes the certificate as PEM: DER bytes, then Base64, then wrapped with the CERTIFICATE
    /// label. If no DER bytes are available, it throws.
    /// </summary>
    private String GetCertificatePem(IntPtr certHandle)
    {
      byte[] encoded = CertLib.GetDEREncoded(certHandle);
      if (encoded == null || encoded.Length == 0)
      {
        throw new Exception();
      }
      return StringUtil.ToPemString(StringUtil.WrapPem(StringUtil.ToBase64(encoded), "CERTIFICATE"));
    }

    /// <summary>
    /// Reads the record header, maximum message and trailer sizes from the context and allocates a
    /// buffer large enough for one full record. WriteFragmentAsync depends on these values, so this
    /// must run before encrypted writes.
    /// </summary>
    private void QueryStreamSizes()
    {
      SecPkgContext_StreamSizes sizes;

      sizes = new SecPkgContext_StreamSizes();

      int result = SSLSockFilter.QueryContextAttributes(_context, ref sizes);

      if (result != 0)
      {
        Rethrow(new SystemException("Could not retrieve needed SSL parameters from the system: 0x" + result.ToString("x")));
        return;
      }

      _headerSize = sizes.cbHeader;
      _maxMessageSize = sizes.cbMaximumMessage;
      _trailerSize = sizes.cbTrailer;

      try
      {
        _encryptBuffer = new byte[_headerSize + _maxMessageSize + _trailerSize];
      }
      catch (SystemException ex)
      {
        Rethrow(ex);
      }
    }

    /// <summary>
    /// Decrypts ciphertext from _decryptedLength to _bufferLength. It returns true only when
    /// decryption is still active and undecrypted bytes remain, which tells ProcessReceivedAsync to
    /// loop again.
    /// </summary>
    private async Task<bool> DecryptIncomingAsync()
    {
      SecBuffer[] buffers = new SecBuffer[4];
      int result = SSLSockFilter.DecryptData(buffers, _context, _buffer, _decryptedLength, _bufferLength);

      // This result means the record is incomplete. The buffer is left unchanged, and the loop
      // waits for more bytes.
      if (result == -2146893032)
      {
        return false;      //We need to wait for more data
      }

      // On Windows XP, a successful result may still describe the peer's close. If an empty data
      // buffer follows and the first undecrypted byte is 21, the result is rewritten to the
      // end-of-session status handled below.
      if (SslChannel.IsWindowsXp && result == 0)
      {
        for (int i = 1; i < buffers.Length; i++)
        {
          if (buffers[i].BufferType == 1 && buffers[i].cbBuffer == 0)
          {
            if (_buffer[_decryptedLength] != 21)
            {
              break;
            }
            else
            {
              result = 0x00090317;
            }
            break;
          }
        }
      }

      // End of session: further decryption stops, and if encryption is still active this side
      // shuts down as well.
      if (result == 0x00090317)
      {
        _closeReceived = true;
        _decrypting = false;

        await this._events.FireSSLStatus("Remote end signaled end of session.", this.GetCancellationToken());

        if (_encrypting)
        {
          this.Shutdown();
        }
      }
      else if (result == 0x00090321)
      {
        // Under TLS1.3 this request is always accepted, whatever _allowRenegotiation says.
        // Otherwise a refusal sends alert 100, as the status text describes.
        if (_allowRenegotiation || this.GetNegotiatedVersion().Equals("TLS1.3", StringComparison.Ordinal))
        {
          _renegotiate = true;

          await this._events.FireSSLStatus("Renegotiate.", this.GetCancellationToken());
        }
        else
        {
          await this._events.FireSSLStatus("Renegotiate is disabled. Send NO_RENEGOTIATION alert message.", this.GetCancellationToken());
          this.SendAlert(false, 100);
        }
      }
      else if (result != 0)
      {
        // When renegotiation is disabled, the channel is shut down and the sink notified before
        // the error is thrown with code 284.
        if (!_allowRenegotiation)
        {
          await ShutdownAndNotifyAsync();
        }

        string message = "Error decrypting data: " + NSSystem.FormatMessage(result);
        throw new MailException(284, message); // Decryption failure
      }

      // Moves the decrypted plaintext into place after the existing plaintext and updates both
      // counters so they keep the buffer layout.
      SSLSockFilter.LocateData(_buffer, buffers, ref _decryptedLength, ref _bufferLength);

      return (_decrypting && _bufferLength > _decryptedLength);
    }

    /// <summary>
    /// Encodes the comma-separated names in _applicationProtocols as a length-prefixed list. It
    /// returns null when there are no names.
    /// </summary>
    private byte[] BuildApplicationProtocols()
    {
      if (!StringUtil.IsNullOrEmpty(_applicationProtocols))
      {
        DefaultConfigSource result = new DefaultConfigSource();
        string[] protocols = StringUtil.Split(_applicationProtocols, ",");
        if (protocols.Length == 0)
        {
          return null;
        }
        DefaultConfigSource list = new DefaultConfigSource();
        byte[] listBytes;
        for (int i = 0; i < protocols.Length; i++)
        {
          // A name longer than 255 characters is skipped, because its length must fit in one
          // prefix byte.
          if (protocols[i].Length <= 255)
          {
            list.WriteByte((byte)(protocols[i].Length & 255));
            list.WriteBytes(StringUtil.EncodeLabel(protocols[i]));
          }
        }
        listBytes = list.ToArray();
        // Layout: a 32-bit size covering everything after it (the 4-byte value 2, the 2-byte list
        // length and the list), then the list itself. For example, a 12-byte list gives a first
        // field of 18.
        result.WriteInt32(listBytes.Length + 4 + 2);
        result.WriteInt32(2);
        result.WriteInt16(listBytes.Length);
        result.WriteBytes(listBytes);
        return result.ToArray();
      }
      return null;
    }

    /*
     * Parses a ServerHello record
       * ***************************
    */
    private async Task<ServerHello> ParseServerHelloAsync(byte[] record)
    {
      try
      {
        ByteBuffer2 reader = new ByteBuffer2();
        reader.Load(record);
        // Skips the first three bytes of the 5-byte record header and reads its 16-bit length.
        reader.ReadByte();
        reader.ReadUInt16();
        int length = reader.ReadUInt16();

        if ((length + 5) > record.Length)
        {
          return null; //Length of initial data > amount of data available to us
        }
        if (length >= 16384)
        {         //too long for an SSL record
          await this._events.FireSSLStatus("Error in response record: The server returned a record larger than the maximum supported size (16K).", this.GetCancellationToken());
        }
        // Skips the handshake type and reads the 24-bit message length, which must fit in the
        // bytes that remain.
        reader.ReadByte();
        length = reader.ReadUInt24();
        if (length > reader.Remaining())
        {
          return null;
        }
        ServerHello hello = new ServerHello();
        hello.Parse(reader.ReadBytes(length), new int[1]);
        return hello;
      }
      catch
      {
        return null;
      }
    }

    /// <summary>
    /// Checks that a ClientHello record is complete and well formed, returning false otherwise. On
    /// success, length holds the handshake body length; after an early false it may hold the record
    /// length.
    /// </summary>
    private bool CheckClientHello(byte[] record, ref int length)
    {
      try
      {
        ByteBuffer2 reader = new ByteBuffer2();
        reader.Load(record);
        reader.ReadByte();
        reader.ReadUInt16();
        length = reader.ReadUInt16();

        if (length + 5 > record.Length)
        {
          return false;
        }
        if (length >= MaxRecordSize)
        {
          SyncExtensions.WaitSync(_events.FireSSLStatus("Error in response record: The client returned a record larger than the maximum supported size (16K).", GetCancellationToken()));
        }
        reader.ReadByte();
        length = reader.ReadUInt24();

        int extensionsLength;
        reader.ReadUInt16();
        // Skips the version, the 32-byte random, and the session id, cipher suite and compression
        // lists, each read with its own length prefix.
        reader.ReadBytes(32);
        reader.ReadBytes(reader.ReadByte());
        reader.ReadBytes(reader.ReadUInt16());
        reader.ReadBytes(reader.ReadByte());

        extensionsLength = reader.ReadUInt16();
        // The extensions must end exactly at the end of the message: body length plus 5
        // record-header and 4 handshake-header bytes. For example, a 200-byte body must end at
        // position 209.
        if ((reader.Position() + extensionsLength) != (length + 9))
        {
          return false;
        }

        // Each extension takes a 4-byte header plus its body. The total must reach exactly zero;
        // if it overshoots, the length does not match and the record is rejected.
        while ((extensionsLength > 0))
        {
          reader.ReadUInt16();
          int extensionLength = reader.ReadUInt16();
          reader.ReadBytes(extensionLength);
          extensionsLength -= 4 + extensionLength;
        }
        if (extensionsLength != 0)
        {
          return false;
        }
      }
      catch
      {
        return false;
      }

      return true;
    }

    /// <summary>
    /// Returns the byte that follows the 5-byte record header, or -1 if the record is too short.
    /// </summary>
    private int GetHandshakeType(byte[] record)
    {
      try
      {
        ByteBuffer2 reader = new ByteBuffer2();
        reader.Load(record);
        reader.ReadByte();
        reader.ReadUInt16();
        reader.ReadUInt16();
        return reader.ReadByte();
      }
      catch
      {
        return -1; //Error detected
      }
    }

    /*
     * Lists the cipher suites of a ClientHello, for UI reporting
       * **********************************************************
    */
    private String DescribeCipherSuites(byte[] record)
    {
      TextBuilder builder = new TextBuilder();

      try
      {
        ByteBuffer2 reader = new ByteBuffer2();
        reader.Load(record);
        reader.ReadByte();
        reader.ReadUInt16();
        reader.ReadUInt16();
        reader.ReadByte();
        reader.ReadUInt24();
        reader.ReadUInt16();
        reader.ReadBytes(32);
        reader.ReadBytes(reader.ReadByte());
        // The list length is in bytes and each suite takes two. For example, a length of 6 gives
        // three suites.
        int suiteCount = reader.ReadUInt16() / 2;

        builder.AppendString("Cipher Suites:\r\n    ");
        for (int i = 0; i < suiteCount; i++)
        {
          int suite = reader.ReadUInt16() & 0xffff;
          if (i > 0)
          {
            builder.AppendString(";\r\n    ");
          }
          builder.AppendString(CipherSuite.GetName(suite));
        }
      }
      catch
      {
        // Any parse failure clears the text, so the result is empty instead of a partial list.
        builder.SetLength(0);
      }

      return builder.ToText();
    }

    /// <summary>
    /// Uses the same two-bits-per-version layout as GetConnectionInfo. For example, 0x3C00 gives
    /// "Enabling TLS versions: TLS1.3 TLS1.2 ", with a trailing space.
    /// </summary>
    private String DescribeProtocols(int protocols)
    {
      string text = "Enabling TLS versions: ";

      if ((protocols & 0x3000) != 0)
      {
        text += "TLS1.3 ";
      }
      if ((protocols & 0xC00) != 0)
      {
        text += "TLS1.2 ";
      }
      if ((protocols & 0x300) != 0)
      {
        text += "TLS1.1 ";
      }
      if ((protocols & 0xC0) != 0)
      {
        text += "TLS1.0 ";
      }
      if ((protocols & 0x30) != 0)
      {
        text += "SSL3.0 ";
      }
      if ((protocols & 0xC) != 0)
      {
        text += "SSL2.0 ";
      }
      if ((protocols & 0xC0000000L) != 0)
      {
        text += "UNI ";
      }
      if ((protocols & 0x3) != 0)
      {
        text += "PCT1";
      }

      return text;
    }

    /// <summary>
    /// Returns null until GetConnectionInfo has stored a version.
    /// </summary>
    private String GetNegotiatedVersion()
    {
      return (String)NetworkHelpers.SyncGet(_negotiationInfo, "SSLNegotiatedVersion");
    }
  }
}
