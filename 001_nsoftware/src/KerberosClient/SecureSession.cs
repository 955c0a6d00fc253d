/*
 * Runs a TLS session over the Windows security provider for a block transfer. BeginHandshake
 * acquires or reuses credentials and, for a client, starts the handshake. Incoming bytes go
 * through ReceiveData and ProcessReceived into one receive buffer, where plaintext sits ahead of
 * still-encrypted bytes, and are then handed to the transfer. SendData encrypts outgoing data in
 * chunks sized by QueryStreamSizes. Shared flags (_handshaking, _decryptActive, _encryptActive,
 * _renegotiatePending, _remoteClosed) decide at each step whether bytes are handshake tokens,
 * ciphertext or plain data. DescribeConnection fills the connection-info table that
 * GetNegotiatedVersion later reads during renegotiation.
 */
#pragma warning disable 1591

using System;

namespace KerberosClient
{
	internal partial class SecureSession : WorkerBase, ISecureSession
	{
	    #region Enums

	    /// <summary>
	    /// Values for SendData's mode argument; ModeCopy also writes a plaintext copy of each chunk
	    /// to the transfer after the encrypted block.
	    /// </summary>
	    private const int ModeNormal = 1;
	    private const int ModeCopy = 2;

	    #endregion

		private bool _decryptActive;
		private bool _encryptActive;
		private bool _remoteClosed;
		private bool _handshaking;
		private bool _renegotiatePending;
		private bool _reuseSession;
		private bool _credentialOption;
		private bool _retainHandle;
		private int _credentialFlags;
		private int _protocols;
		private int _socketOption;
		/// <summary>
		/// Count of plaintext bytes at the start of _receiveBuffer that are ready to read; only
		/// meaningful while _decryptActive.
		/// </summary>
		private int _decryptedLength;
		/// <summary>
		/// Total bytes held in _receiveBuffer; bytes from _decryptedLength up to this count are
		/// still undecrypted.
		/// </summary>
		private int _bufferedLength;
		private int _headerSize;
		private int _maxMessageSize;
		private int _trailerSize;
		private int _bufferOption;
		private byte[] _receiveBuffer;
		/// <summary>
		/// Holds header, payload and trailer for one encrypted record; allocated by
		/// QueryStreamSizes, so SendData needs that call to have run first.
		/// </summary>
		private byte[] _sendBuffer;
	    private CredentialHandle _credentials;
		private nsoftware.Sys.Internal.Public.SecHandle _securityContext;
	    private Certificate _certificate;
		private IBlockTransfer _transfer;
		private IBaseEvents _events = null;
		private bool _isClient = true, _checkCertificate = true, _allowRenegotiate = true;
		private SessionOptions _options = new SessionOptions();
		private string _certificateName = "", _hostName = "", _storeName = "", _applicationProtocols = "", _sessionInfo = "";
		/// <summary>
		/// Filled by DescribeConnection with five SSLNegotiated* keys; GetNegotiatedVersion reads
		/// the version entry from it.
		/// </summary>
		private System.Collections.Hashtable _connectionInfo = new System.Collections.Hashtable(6);
		private string _cipherList = "";
	    
		public static Boolean isWindowsXp;
		
		public static Boolean isWindows81OrLater;
		
		/// <summary>
		/// Sets the OS flags once per process; if the version query throws, isWindows81OrLater
		/// stays false.
		/// </summary>
		static SecureSession()
		{
			var ver = System.Environment.OSVersion.Version;

			isWindowsXp = (ver.Major == 5 && ver.Minor == 1);

			try
			{
				var verInfo = nsoftware.Sys.Internal.Public.RtlLib.GetWin32NTVersion();
				// The packed value keeps the major version in the high 16 bits and the minor in
				// the low 16; for 6.3 the value is 0x00060003, giving major 6, minor 3 and a true
				// flag.
				var os_minor = verInfo & 0xffff;
				var os_major = (verInfo >> 16);

				isWindows81OrLater = (os_major > 6 || (os_major == 6 && os_minor >= 0x03));
			}
			catch (Exception)
			{
			}
		}

	    /// <summary>
	    /// Separate locks let a send and a receive proceed at the same time without blocking each
	    /// other.
	    /// </summary>
	    private object _sendLock = new object();
	    private object _receiveLock = new object();

        public SecureSession(Boolean isClient, Boolean credentialOption, Int32 credentialFlags, System.String storeName,
			Int32 socketOption, Boolean reuseSession, Int32 bufferOption, Boolean retainHandle)
            : base(new object())
		{
			_isClient = isClient;
			_credentialOption = credentialOption;
			_credentialFlags = credentialFlags;
			_storeName = storeName;
			_socketOption = socketOption;
			_reuseSession = reuseSession;
			_bufferOption = bufferOption;
			_retainHandle = retainHandle;
		}

		/// <summary>
		/// Errors from deleting the security context are swallowed so that base._JkD always runs.
		/// </summary>
		protected override void ReleaseResources()
		{
			try
			{
				DeleteContext();
			}
			catch (Exception) { }
			finally
			{
				base._JkD();
			}
		}

		#region ISecureSession Members

		public void SetCertificateName(String certificateName)
		{
			_certificateName = certificateName;
		}

		public void SetHostName(String hostName)
		{
			_hostName = hostName;
		}

		public void SetCheckCertificate(Boolean checkCertificate)
		{
			_checkCertificate = checkCertificate;
		}

		/// <summary>
		/// Stores the certificate whose native handle BeginHandshake passes on as the certificate
		/// store pointer, or zero when none is set.
		/// </summary>
		public void SetSocketHandle(Certificate certificate)
		{
		    _certificate = certificate;
		}

		public Object GetCredentials()
		{
			return _credentials;
		}

		public void SetCredentials(Object credentials)
		{
			// The cast throws InvalidCastException for any object that is not a CredentialHandle.
			_credentials = (CredentialHandle)credentials;
		}

		public void SetProtocols(Int32 protocols)
		{
		    _protocols = protocols;
		}

		public void SetProgressListener(ProgressListener listener)
		{
		}

		public void SetEventSink(Object eventSink)
		{
            // A sink that is not IBaseEvents is ignored and any earlier sink is kept.
            if (eventSink is IBaseEvents) {
                _events = (IBaseEvents)eventSink;
            }
		}

		public void SetReuseSession(Boolean reuseSession)
		{
			_reuseSession = reuseSession;
		}

		public void SetRetainHandle(Boolean retainHandle)
		{
			_retainHandle = retainHandle;
		}

		public void SetAllowRenegotiate(Boolean allowRenegotiate)
		{
			_allowRenegotiate = allowRenegotiate;
		}

		public object GetSecurityContext()
		{
			// Null before a context exists and again after DeleteContext.
			return _securityContext;
		}

		public void SetApplicationProtocols(String applicationProtocols)
		{
			_applicationProtocols = applicationProtocols;
		}

		public string GetSessionInfo()
		{
			return _sessionInfo;
		}

		public void SetOptions(SessionOptions options)
		{
			_options = options;
		}

		public void SetCipherList(String cipherList)
		{
			_cipherList = cipherList;
		}

		public System.Collections.Hashtable GetConnectionInfo()
		{
			return _connectionInfo;
		}

		/// <summary>
		/// Resets all per-connection state before any handshake bytes can arrive, including a fresh
		/// 64 KiB receive buffer.
		/// </summary>
		public void BeginHandshake(IBlockTransfer transfer)
		{
			_transfer = transfer;

			_receiveBuffer = new byte[0x10000];
			_bufferedLength = 0;
			_remoteClosed = false;
			_decryptActive = _encryptActive = false;
			_sessionInfo = "";
			_handshaking = true;

			try
			{
                nint certStorePtr = _certificate == null ? IntPtr.Zero : _certificate.GetNativeHandle();
                // Cached credentials are kept only when reuse is on and _JOG accepts the current
                // settings; otherwise they are disposed here so the next block acquires new ones.
                if (_reuseSession && _credentials != null &&
					!_credentials._JOG(_protocols, _isClient, _checkCertificate, _credentialOption, _credentialFlags, _certificateName, _storeName, certStorePtr))
				{
                    _credentials.Dispose();
				    _credentials = null;

				}
				if (!_reuseSession || _credentials == null)
				{
					try
					{
						nsoftware.Sys.Internal.Public.SecHandle hCred = null;
						if (_credentials != null)
						{
							_credentials.Dispose();
						    _credentials = null;
						}
                        
                        // New credentials are built from the same settings later recorded through
                        // _l3H, which lets the next _JOG call compare against them.
                        hCred = nsoftware.Sys.Internal.Public.CertLib.AcquireCredentials(_protocols, _isClient,
                            _checkCertificate, _credentialOption, _credentialFlags, _certificateName, _storeName, certStorePtr, null);
                        _credentials = new CredentialHandle(hCred);

					    _credentials._l3H(_protocols, _isClient, _checkCertificate, _credentialOption, _credentialFlags, _certificateName, _storeName, certStorePtr);
                        _events.FireSSLStatus(DescribeProtocols(_protocols));
                    }
					catch (nsoftware.Sys.Internal.Public.NSSystemException e)
					{
						// Provider failures while acquiring credentials surface as MailException
						// code 273; every other failure is wrapped by the outer catch.
						throw new MailException(e, 273, e.Message);
					}
				}
				else
					_events.FireSSLStatus("Resuming previous SSL session.");

				// Only the client speaks first; a server waits for the peer's hello to arrive
				// through ReceiveData.
				if (_isClient) // client
				{
					_events.FireSSLStatus("Starting secure channel handshake.");
				    _O2H();
                }

			    // Any bytes already buffered at this point are treated as readable.
			    _decryptedLength = _bufferedLength;
			}
			catch (Exception e)
			{
				throw new MailException(e);
			}
		}

		/// <summary>
		/// During the handshake nothing is readable; once decryption is active only decrypted bytes
		/// count, and with no TLS any buffered byte counts.
		/// </summary>
		public Boolean CanRead()
		{
			if (_decryptActive) // SSL
				return _decryptedLength > 0;
			else if (!_handshaking)
				return _bufferedLength > 0;
			return false;
		}

		/// <summary>
		/// Removes bytes from the front of the buffer. With 100 bytes buffered of which 40 are
		/// decrypted, a request for 64 returns 40, moves the other 60 to offset 0 and leaves
		/// _bufferedLength 60 and _decryptedLength 0.
		/// </summary>
		public Int32 ReadDecrypted(Byte[] buffer, Int32 offset, Int32 count)
		{
			count = Math.Min(buffer.Length - offset, count);

			if (_decryptActive) // SSL
				count = Math.Min(_decryptedLength, count);
			else
				count = Math.Min(_bufferedLength, count);

			Array.Copy(_receiveBuffer, 0, buffer, offset, count);

			Array.Copy(_receiveBuffer, count, _receiveBuffer, 0, _bufferedLength - count);
			_bufferedLength -= count;
			if (_decryptActive)
				_decryptedLength -= count;

			// Once the peer has closed and the last byte is read, the session is shut down and the
			// transfer told to resume.
			if (_remoteClosed && _bufferedLength == 0)
			{
				_kih();
				_transfer.SetResume(true);
			}
			return count;
		}

		public void ReceiveData(Byte[] data, Int32 offset, Int32 count)
		{
			lock (_receiveLock)
			{
				// Grows the buffer to fit exactly the held bytes plus the new ones, with one spare
				// byte, keeping what is already held.
				if (count > _receiveBuffer.Length - _bufferedLength) // Not enough room, so expand buffer
				{
					Byte[] tempBuffer = new Byte[_bufferedLength + count + 1];
					Array.Copy(_receiveBuffer, 0, tempBuffer, 0, _receiveBuffer.Length);
					_receiveBuffer = tempBuffer;
				}

				Array.Copy(data, offset, _receiveBuffer, _bufferedLength, count);

				// Processing runs under the receive lock, so buffer growth, decryption and
				// hand-off to the transfer never overlap with another ReceiveData call.
				ProcessReceived(count);
			}
		}

		private void ProcessReceived(Int32 count)
		{
			// A zero count only ends the handshake state, with a status message; buffered data is
			// still handed on below.
			if (count == 0)
			{
				if (_handshaking)
				{
					String message = "Remote end disconnected during SSL handshake.";
					_events.FireSSLStatus(message);
					_handshaking = false;
				}
			}
			else
			{
				_bufferedLength += count;
				if (_handshaking)
				{
					_events.FireSSLStatus("Receiving " + count + " bytes of handshake data.");
				}
				Boolean moreData = _decryptActive || _handshaking;
				// Keeps handshaking or decrypting while the previous step reports more input; a
				// renegotiation flagged by DecryptBuffered switches the loop back to handshaking.
				while (moreData)
				{
					if (_renegotiatePending)
					{
						_handshaking = true;
						_renegotiatePending = false;
					}
					if (_handshaking)
					{
					    moreData = _vTD();
					}
					else if (_decryptActive) // SSL
						moreData = DecryptBuffered();
				}
			}

			// After the loop, a pending renegotiation is restarted: the client sends the first
			// message itself, while a server only re-enters handshaking and waits.
			if (_renegotiatePending)
			{
				if (_isClient)
				{
					_O2H();
				}

				_handshaking = true;
				_renegotiatePending = false;
			}

			if (!_handshaking)
			{
				// The transfer may consume fewer bytes than offered; with 50 plaintext bytes and
				// ReadBlock returning 30, the remaining 20 plus any ciphertext shift to the front.
				Int32 consumed = _decryptActive ? _decryptedLength : _bufferedLength;
				consumed = _transfer.ReadBlock(_receiveBuffer, 0, consumed);
				if (_decryptActive) // SSL
					_decryptedLength -= consumed;

				_bufferedLength -= consumed;
				Array.Copy(_receiveBuffer, consumed, _receiveBuffer, 0, _bufferedLength);
			}
			
			// Resuming only once the buffer is empty keeps unread data from being lost after the
			// peer closes.
			if (_remoteClosed && _bufferedLength == 0)
				_transfer.SetResume(true);
		}

		public void SendData(Byte[] data, Int32 offset, Int32 count, Int32 mode)
		{
			lock (_sendLock)
			{
				// Runs before the handshake check, while the send lock is held.
				_Wai();

				// Callers get a would-block socket error during the handshake and must retry after
				// it completes.
				if (_handshaking) throw new System.Net.Sockets.SocketException((Int32)System.Net.Sockets.SocketError.WouldBlock);

				if (_encryptActive) // SSL
				{
					Int32 totalSent = 0;
					while (count > 0)
					{
						// Splits data into records no larger than the provider's maximum; 40000
						// bytes with a maximum of 16384 go out as 16384, 16384 and 7232.
						var chunk = Math.Min(count, _maxMessageSize);
						// Plaintext is copied after the header space so the provider can encrypt
						// in place and add header and trailer around it.
						Array.Copy(data, offset, _sendBuffer, _headerSize, chunk);
						Int32 encryptedLength = 0;
						try
						{
						    encryptedLength = nsoftware.Sys.Internal.Public.SSLSockFilter.Encrypt(_sendBuffer, _headerSize, _trailerSize, chunk, _securityContext);
						}
						catch (nsoftware.Sys.Internal.Public.NSSystemException err)
						{
							// Encryption failures surface as MailException code 283.
							throw new MailException(err, 283, err.Message);
						}

						// The encrypted length goes on the wire, but the plaintext chunk size is
						// reported as the fifth argument.
						_transfer.WriteBlock(_sendBuffer, 0, encryptedLength, 1, chunk);

						if (mode == ModeCopy)
						{
							var plain = new Byte[chunk];
							Array.Copy(data, offset, plain, 0, chunk);
                            _transfer.WriteData(plain);
						}
						else if (mode == 3)
							_transfer.WriteData(null);

						count -= chunk;
						offset += chunk;
						totalSent += chunk;
					}
				}
				else // Normal
				{
					// Without encryption the caller's mode is passed straight through and the
					// whole count is written in one block.
					_transfer.WriteBlock(data, offset, count, mode, count);
				}
			}
		}

		private String GetCertificatePem(IntPtr certContext)
		{
            var encoded = nsoftware.Sys.Internal.Public.CertLib.GetDEREncoded(certContext);

            // A missing or empty DER encoding is reported as a bare Exception.
            if (encoded == null || encoded.Length == 0)
                throw new Exception();

            // The DER bytes are passed through TextUtil helpers together with the "CERTIFICATE"
            // label.
            return TextUtil._m7f(TextUtil._dyE(TextUtil._mif(encoded), "CERTIFICATE"));
        }

		/// <summary>
		/// Decrypts the bytes after the plaintext region. Returns true when decryption is still
		/// active and undecrypted bytes remain, so ProcessReceived loops again.
		/// </summary>
		private Boolean DecryptBuffered()
		{
            var buffers = new nsoftware.Sys.Internal.Public.SecBuffer[4];
		    var ret = nsoftware.Sys.Internal.Public.SSLSockFilter.DecryptData(buffers, _securityContext, _receiveBuffer, _decryptedLength, _bufferedLength);

			// An incomplete record leaves the buffer untouched; the loop stops until ReceiveData
			// brings more bytes.
			if (ret == nsoftware.Sys.Internal.Public.WinSSL.SEC_E_INCOMPLETE_MESSAGE)
			{
				return false;
			}

            // On Windows XP an alert record (type 21) may come back with an empty data buffer; treat it as end of session.
            if (isWindowsXp && ret == 0)
            {
                for (var i = 1; i < buffers.Length; i++)
                {
                    if (buffers[i].BufferType == nsoftware.Sys.Internal.Public.WinSSL.BufferTypes.SECBUFFER_DATA && buffers[i].cbBuffer == 0)
                    {
                        // Reads the first byte of the record just decrypted, which sits at the end
                        // of the plaintext region.
                        if (_receiveBuffer[_decryptedLength] != 21)
                        {
                            break;
                        }
                        else
                        {
                            ret = nsoftware.Sys.Internal.Public.WinSSL.SEC_I_CONTEXT_EXPIRED;
                            break;
                        }
                    }
                }
            }

		    // A closed context stops decryption; if encryption is still on, _kih is called so the
		    // local side ends too.
		    if (ret == nsoftware.Sys.Internal.Public.WinSSL.SEC_I_CONTEXT_EXPIRED)
		    {
		        _remoteClosed = true;
		        _decryptActive = false;
		        _events.FireSSLStatus("Remote end signaled end of session.");
                if (_encryptActive)
                {                
                    _kih();
                }
		    }
			else if (ret == nsoftware.Sys.Internal.Public.WinSSL.SEC_I_RENEGOTIATE)
			{
				// A renegotiation request is accepted when allowed, and under TLS1.3 regardless of
				// the setting; the check reads the version DescribeConnection stored.
				if (_allowRenegotiate || GetNegotiatedVersion().Equals("TLS1.3", StringComparison.Ordinal))
				{
                    _renegotiatePending = true;
					_events.FireSSLStatus("Renegotiate.");
				}
				else
				{
					_events.FireSSLStatus("Renegotiate is disabled. Send NO_RENEGOTIATION alert message.");
                    // The status message above names the alert that _T9F is asked to send when
                    // renegotiation is refused.
                    _T9F(false, 100);
                }
            }
			else if (ret != nsoftware.Sys.Internal.Public.WinSSL.SEC_E_OK)
			{
				// The connection is torn down before the throw only when renegotiation is
				// disallowed; in both cases error 284 carries the system's text for the code.
				if (!_allowRenegotiate)
				{
					AbortConnection();
				}

				String message = "Error decrypting data: " + nsoftware.Sys.Internal.Public.NSSystem.FormatMessage(ret);
			    throw new MailException(284, message);
			}

            // Moves the decrypted plaintext to follow the existing plaintext region and updates
            // both lengths by reference.
            nsoftware.Sys.Internal.Public.SSLSockFilter.LocateData(_receiveBuffer, buffers, ref _decryptedLength, ref _bufferedLength);
			return _decryptActive && _bufferedLength > _decryptedLength;
		}

		private void QueryStreamSizes()
		{
			nsoftware.Sys.Internal.Public.SecPkgContext_StreamSizes sizes = new nsoftware.Sys.Internal.Public.SecPkgContext_StreamSizes();
            var ret = nsoftware.Sys.Internal.Public.SSLSockFilter.QueryContextAttributes(_securityContext, ref sizes);
            if (ret != nsoftware.Sys.Internal.Public.WinSSL.SEC_E_OK)
            {
                // Raise throws, so the sizes below are only read after a successful query.
                Raise(new System.SystemException("Could not retrieve needed SSL parameters from the system: 0x" + ret.ToString("x")));
            }

		    _headerSize = (Int32)sizes.cbHeader;
		    _maxMessageSize = (Int32)sizes.cbMaximumMessage;
		    _trailerSize = (Int32)sizes.cbTrailer;
			try
			{
				// One buffer holds a full record: for header 5, maximum 16384 and trailer 36 it is
				// 16425 bytes.
				_sendBuffer = new Byte[_headerSize + _maxMessageSize + _trailerSize];
			}
			catch (System.SystemException ex)
			{
				Raise(ex);
			}
		}

		/// <summary>
		/// Non-MailException errors are wrapped so the transfer and the platform hook both receive
		/// an error code.
		/// </summary>
		private void ReportError(Exception error)
		{
			MailException mailError;
			if (error is MailException)
				mailError = (MailException)error;
			else
				mailError = new MailException(error);

			if (_transfer != null)
				_transfer.SetTracker(mailError);
			if (_events != null)
			{
				PlatformInfo platform;
                platform = _events as PlatformInfo;
				if (platform != null)
					platform._JYc(mailError.ErrorCode(), error.Message);
			}
        }

		/// <summary>
		/// Writes a provider-produced handshake token unencrypted, with mode 1, and only when a
		/// transfer is attached.
		/// </summary>
		private void SendBuffer(nsoftware.Sys.Internal.Public.SecBuffer secBuffer)
		{
		    var bytes = nsoftware.Sys.Internal.Public.SSLSockFilter.GetBuffer(secBuffer);

			if (_transfer != null)
				_transfer.WriteBlock(bytes, 0, bytes.Length, 1, bytes.Length);
		}

		private void DeleteContext()
		{
			// Clearing the field afterwards makes a second call a no-op.
			if (_securityContext != null)
			{
                nsoftware.Sys.Internal.Public.WinSSL.DeleteSecurityContext(_securityContext);
				_securityContext = null;
			}
		}

		#endregion

		/// <summary>
		/// Close errors are passed to _KfE instead of being thrown to the caller.
		/// </summary>
		public void TryClose()
		{
			try
			{
				_kih();
			}
			catch (Exception ex)
			{
				_KfE(ex);
			}
		}

		/// <summary>
		/// After closing, an endpoint event sink is notified through _v8f; other sinks are not
		/// notified.
		/// </summary>
		private void AbortConnection()
		{
			TryClose();

			if (_events != null)
			{
				EndpointBase endpoint;
                endpoint = _events as EndpointBase;
				if (endpoint != null)
				{
					endpoint._v8f();
				}
			}
		}

        /// <summary>
        /// Builds a one-line status string from the provider's connection attributes and records
        /// the key values in _connectionInfo; values without a name are shown in hex.
        /// </summary>
        private string DescribeConnection()
        {
            nsoftware.Sys.Internal.Public.SecPkgContext_ConnectionInfo info;
            info = new nsoftware.Sys.Internal.Public.SecPkgContext_ConnectionInfo();

            // When the query fails the table is left unchanged, so an earlier negotiated version,
            // or none, stays in place.
            if (nsoftware.Sys.Internal.Public.SSLSockFilter.QueryContextAttributes(_securityContext, ref info) != nsoftware.Sys.Internal.Public.WinSSL.SEC_E_OK)
            {
                return "Connection info not available.";
            }

            string result = "Negotiated SSL parameters:";
            
			UInt32 hashBits = 0;
            result += " Protocol: ";
            string protocol = "";
            switch (info.dwProtocol)
            {
                case nsoftware.Sys.Internal.Public.WinSSL.SP_PROT_TLS1_3_CLIENT:
                case nsoftware.Sys.Internal.Public.WinSSL.SP_PROT_TLS1_3_SERVER:
                    protocol = "TLS1.3";
                    break;
                case nsoftware.Sys.Internal.Public.WinSSL.SP_PROT_TLS1_2_CLIENT:
                case nsoftware.Sys.Internal.Public.WinSSL.SP_PROT_TLS1_2_SERVER:
        	        protocol = "TLS1.2";
				    break;

        	    case nsoftware.Sys.Internal.Public.WinSSL.SP_PROT_TLS1_1_CLIENT:
	            case nsoftware.Sys.Internal.Public.WinSSL.SP_PROT_TLS1_1_SERVER:
        	        protocol = "TLS1.1";
				    break;

        	    case nsoftware.Sys.Internal.Public.WinSSL.SP_PROT_TLS1_0_CLIENT:
	            case nsoftware.Sys.Internal.Public.WinSSL.SP_PROT_TLS1_0_SERVER:
        	        protocol = "TLS1";
				    break;

        	    case nsoftware.Sys.Internal.Public.WinSSL.SP_PROT_SSL3_CLIENT:
	            case nsoftware.Sys.Internal.Public.WinSSL.SP_PROT_SSL3_SERVER:
        	        protocol = "SSL3";
				    break;

        	    case nsoftware.Sys.Internal.Public.WinSSL.SP_PROT_SSL2_CLIENT:
	            case nsoftware.Sys.Internal.Public.WinSSL.SP_PROT_SSL2_SERVER:
        	        protocol = "SSL2";
				    break;

        	    case nsoftware.Sys.Internal.Public.WinSSL.SP_PROT_PCT1_CLIENT:
	            case nsoftware.Sys.Internal.Public.WinSSL.SP_PROT_PCT1_SERVER:
        	        protocol = "PCT1";
				    break;
				default:
					protocol = info.dwProtocol.ToString("X8");
					break;
            }
            result += protocol + " Cipher: ";
            string cipher = "";
            switch (info.aiCipher)
            {
                case nsoftware.Sys.Internal.Public.WinSSL.ALG_CLASS_DATA_ENCRYPT + nsoftware.Sys.Internal.Public.WinSSL.ALG_TYPE_STREAM +
                     nsoftware.Sys.Internal.Public.WinSSL.ALG_SID_RC4:
                    cipher = "RC4";
                    break;
                case nsoftware.Sys.Internal.Public.WinSSL.ALG_CLASS_DATA_ENCRYPT + nsoftware.Sys.Internal.Public.WinSSL.ALG_TYPE_BLOCK + nsoftware.Sys.Internal.Public.WinSSL.ALG_SID_3DES:
                    cipher = "Triple DES";
                    break;
                case nsoftware.Sys.Internal.Public.WinSSL.ALG_CLASS_DATA_ENCRYPT + nsoftware.Sys.Internal.Public.WinSSL.ALG_TYPE_BLOCK + nsoftware.Sys.Internal.Public.WinSSL.ALG_SID_RC2:
                    cipher = "RC2";
                    break;
                case nsoftware.Sys.Internal.Public.WinSSL.ALG_CLASS_DATA_ENCRYPT + nsoftware.Sys.Internal.Public.WinSSL.ALG_TYPE_BLOCK + nsoftware.Sys.Internal.Public.WinSSL.ALG_SID_DES:
                case nsoftware.Sys.Internal.Public.WinSSL.ALG_CLASS_DATA_ENCRYPT + nsoftware.Sys.Internal.Public.WinSSL.ALG_TYPE_BLOCK + nsoftware.Sys.Internal.Public.WinSSL.ALG_SID_CYLINK_MEK:
                    cipher = "DES";
                    break;
                case nsoftware.Sys.Internal.Public.WinSSL.ALG_CLASS_DATA_ENCRYPT + nsoftware.Sys.Internal.Public.WinSSL.ALG_TYPE_BLOCK + nsoftware.Sys.Internal.Public.WinSSL.ALG_SID_SKIPJACK:
                    cipher = "Skipjack";
                    break;
                case nsoftware.Sys.Internal.Public.WinSSL.CALG_AES_128:
                case nsoftware.Sys.Internal.Public.WinSSL.CALG_AES_192:
                case nsoftware.Sys.Internal.Public.WinSSL.CALG_AES_256:
                case nsoftware.Sys.Internal.Public.WinSSL.CALG_AES:
                    cipher = "AES";
                    break;
				default:
                    cipher = info.aiCipher.ToString("X4");
					break;
            }
            result = result + cipher + " Cipher strength: " + info.dwCipherStrength.ToString();

            result += " Hash: ";
            switch (info.aiHash)
            {
                case nsoftware.Sys.Internal.Public.WinSSL.CALG_MD5:
                    result += "MD5";
                    hashBits = 128;
                    break;
                case nsoftware.Sys.Internal.Public.WinSSL.CALG_SHA1:
                    result += "SHA";
                    hashBits = 160;
                    break;
                case nsoftware.Sys.Internal.Public.WinSSL.CALG_SHA_256:
                    result += "SHA256";
                    hashBits = 256;
                    break;
                case nsoftware.Sys.Internal.Public.WinSSL.CALG_SHA_384:
                    result += "SHA384";
                    hashBits = 384;
                    break;
                case nsoftware.Sys.Internal.Public.WinSSL.CALG_SHA_512:
                    result += "SHA512";
                    hashBits = 512;
                    break;
				default:
					result += info.aiHash.ToString("X4");
					break;
            }

            // A hash strength of zero falls back to the size implied by the algorithm, so SHA256
            // with strength 0 reports 256.
            result += " Hash strength: " + (info.dwHashStrength == 0 ? hashBits : info.dwHashStrength).ToString();
            result += " Key exchange: ";
            string exchange = "";
            switch (info.aiExch)
            {
                case nsoftware.Sys.Internal.Public.WinSSL.CALG_RSA_KEYX:
                case nsoftware.Sys.Internal.Public.WinSSL.CALG_RSA_SIGN:
                    exchange = "RSA";
                    break;
                case nsoftware.Sys.Internal.Public.WinSSL.CALG_KEA_KEYX:
                    exchange = "KEA";
                    break;
                case nsoftware.Sys.Internal.Public.WinSSL.CALG_DH_EPHEM:
                    exchange = "DH Ephemeral";
                    break;
                case nsoftware.Sys.Internal.Public.WinSSL.CALG_ECDH_EPHEM:
                    exchange = "ECDH Ephemeral RSA";
                    break;
				default:
					exchange = info.aiExch.ToString("X4");
					break;
            }
            result = result + exchange + " Key exchange strength: " + info.dwExchStrength.ToString();

            // The stored version string matches the protocol text in the status line, such as
            // "TLS1.3", which DecryptBuffered compares against.
            PlatformHelper.DictionarySet(_connectionInfo, "SSLNegotiatedVersion", protocol);
            PlatformHelper.DictionarySet(_connectionInfo, "SSLNegotiatedCipher", cipher);
            PlatformHelper.DictionarySet(_connectionInfo, "SSLNegotiatedKeySize", info.dwCipherStrength.ToString() ?? "");
            PlatformHelper.DictionarySet(_connectionInfo, "SSLNegotiatedKeyExchange", exchange);
            PlatformHelper.DictionarySet(_connectionInfo, "SSLNegotiatedKeyExchangeSize", info.dwExchStrength.ToString() ?? "");

            return result;
        }

		/// <summary>
		/// Centralizes throwing so callers in QueryStreamSizes can pass either a new or a caught
		/// exception.
		/// </summary>
		private void Raise(System.Exception error)
		{
			throw error;
		}

		/// <summary>
		/// Converts the error to a MailException, passes it to _KfE, then notifies an endpoint sink
		/// through _T2E and finally aborts the transfer; a null error skips only the first step.
		/// </summary>
		private void HandleClose(Exception error)
		{
			MailException mailError = null;
			if (error != null)
			{
				if (error is MailException)
					mailError = (MailException)error;
				else
					mailError = new MailException(error);
				_KfE(mailError);
			}
			if (_events != null)
			{
				EndpointBase endpoint;
                endpoint = _events as EndpointBase;
				if (endpoint != null)
				{
					endpoint._T2E(mailError);
				}
			}
			if (_transfer != null)
				_transfer.Abort();
		}

		/// <summary>
		/// Returns null when _6TA(_applicationProtocols) is true or the split yields no names.
		/// </summary>
		private Byte[] BuildAlpnExtension()
		{
			if (!TextUtil._6TA(_applicationProtocols))
			{
				AlternatePacketBuffer extension = new AlternatePacketBuffer();
				String[] protocols = TextUtil._bLf(_applicationProtocols, ",");

				if (protocols.Length == 0)
					return null;

				AlternatePacketBuffer list = new AlternatePacketBuffer();

				for (int i = 0; i < protocols.Length; i++)
				{
					// Names longer than 255 characters are dropped because each is prefixed by a
					// single length byte.
					if (protocols[i].Length > 255)
						continue;

					list.WriteSingleByte((byte)(protocols[i].Length & 0xff));
					list.WriteBytes(TextUtil._1bH(protocols[i]));
				}

				Byte[] listBytes = list.ToArray();

				// For "h2,http/1.1" the list is 3 + 9 = 12 bytes; the header writes 18, then 2,
				// then 12, and the result is 22 bytes.
				extension.WriteInt32(listBytes.Length + 4 + 2);
				extension.WriteInt32(2);
				extension.WriteUInt16(listBytes.Length);
				extension.WriteBytes(listBytes);

				return extension.ToArray();
			}

			return null;
		}

		/// <summary>
		/// Reads the 5-byte record header and the 4-byte handshake header, then parses the
		/// handshake body into a TlsRecord; any short or malformed input yields null.
		/// </summary>
		private TlsRecord ParseHandshakeRecord(Byte[] data)
		{
			try
			{
				PacketBuffer reader = new PacketBuffer();
				reader.SetBuffer(data);
				reader.ReadByte();
				reader.ReadInt16();
				Int32 length = reader.ReadInt16(); // Packet Length

				// A record not yet fully received is rejected; for a declared length of 300, data
				// needs at least 305 bytes.
				if (length + 5 > data.Length)
				{
					return null;
				}

				// An oversized length only fires a status message; parsing continues.
				if (length >= _VJC)
				{
					_events.FireSSLStatus("Error in response record: The server " +
						"returned a record larger than the maximum supported size (16K).");
				}

				reader.ReadByte(); // Handshake Type
				length = reader.ReadInt24(); // Handshake Length

				if (length > reader.GetRemaining())
				{
					return null;
				}

				TlsRecord record = new TlsRecord();
				byte[] body = reader.ReadBytes(length);
				// The body is parsed starting at offset 0, given as a one-element array.
				record._l9b(body, new Int32[] { 0 });

				return record;
			}
			catch (Exception)
			{
				return null;
			}
		}

		/// <summary>
		/// Walks a ClientHello field by field and checks that the extension block ends exactly
		/// where the handshake length says; on return, length holds the last length value read.
		/// </summary>
		private Boolean ValidateClientHello(Byte[] data, ref Int32 length)
		{
			try
			{
				PacketBuffer reader = new PacketBuffer();
				reader.SetBuffer(data);
				Byte type;
				type = reader.ReadByte(); // Record Type
				reader.ReadInt16(); // Version
				length = reader.ReadInt16(); // Packet Length

				if (length + 5 > data.Length)
				{
					return false;
				}

				if (length >= _VJC)
				{
					_events.FireSSLStatus("Error in response record: The client " +
						"returned a record larger than the maximum supported size (16K).");
				}

				Byte[] skipped;
				Int32 extensionsLength;
				Byte sessionIdLength;

				type = reader.ReadByte(); // Handshake Type
				length = reader.ReadInt24(); // Handshake Length

				Int16 clientVersion = reader.ReadInt16(); // Client Version Supported
				skipped = reader.ReadBytes(32); // Client Random
				sessionIdLength = reader.ReadByte(); // Session ID

				// Variable-length fields are read only to advance the reader; their contents are
				// not checked.
				skipped = reader.ReadBytes(sessionIdLength);

				Int32 cipherSuitesLength = reader.ReadInt16(); // Cipher Suites Length
				skipped = reader.ReadBytes(cipherSuitesLength);
				skipped = reader.ReadBytes(reader.ReadByte()); // Compression Methods

				// Extension Tag's Length
				extensionsLength = reader.ReadInt16();

				// The handshake body starts at offset 9, after the 5-byte record and 4-byte
				// handshake headers, so a length of 200 must end at byte 209.
				if (reader.GetPosition() + extensionsLength != length + 9)
				{
					return false;
				}

				while (extensionsLength > 0)
				{
					Int16 extensionType = reader.ReadInt16(); // Extension Signature
					Int16 extensionLength = reader.ReadInt16(); // Extension Length

					// Each extension costs 4 header bytes plus its length; a total that does not
					// reach exactly zero means the lengths disagree.
					skipped = reader.ReadBytes(extensionLength);

					extensionsLength = extensionsLength - (4 + extensionLength);
				}

				if (extensionsLength != 0)
				{
					return false;
				}
			}
			catch (Exception)
			{
				return false;
			}

			return true;
		}

		/// <summary>
		/// Returns the byte at offset 5, the handshake type, or -1 when data has fewer than six
		/// bytes.
		/// </summary>
		private Int32 GetHandshakeType(Byte[] data)
		{
			try
			{
				Byte type;
				PacketBuffer reader = new PacketBuffer();
				reader.SetBuffer(data);
				type = reader.ReadByte(); // Record Type
				reader.ReadInt16(); // Version
				reader.ReadInt16(); // Packet Length
				return reader.ReadByte(); // Handshake Type
			}
			catch (Exception)
			{
				return -1;
			}
		}

		private String DescribeCipherSuites(Byte[] data)
		{
            IPWorks.KeyChecks.TextBuffer text = new IPWorks.KeyChecks.TextBuffer();

			try
			{
				Byte value;
				PacketBuffer reader = new PacketBuffer();
				reader.SetBuffer(data);
				value = reader.ReadByte(); // Record Type
				reader.ReadInt16(); // Version
				reader.ReadInt16(); // Packet Length
				value = reader.ReadByte(); // Handshake Type
				reader.ReadInt24(); // Handshake Length

				reader.ReadInt16(); // Client Version Supported
				reader.ReadBytes(32); // Client Random
				Byte sessionIdLength; // Session ID Length
				sessionIdLength = reader.ReadByte();

				reader.ReadBytes(sessionIdLength);

				// Each suite is two bytes, so a length field of 6 gives three suites.
				Int32 suiteCount = reader.ReadInt16() / 2; // Ciphersuites Length

				text._WRA("Cipher Suites:\r\n    ");

				for (int i = 0; i < suiteCount; i++)
				{
					// Masking keeps suite values at or above 0x8000 positive after the signed
					// read.
					Int32 suite = reader.ReadInt16() & 0xFFFF;

					if (i > 0)
					{
						text._WRA(";\r\n    ");
					}

					text._WRA(CipherSuiteInfo._8Vh(suite));
				}
			}
			catch (Exception)
			{
				// A parse error is swallowed; _bdD(0) is called on the text, which is still
				// returned.
				text._bdD(0);
			}

			return text._PAB();
		}

		/// <summary>
		/// Each family is listed when either its client or server bit is set; names keep a trailing
		/// space.
		/// </summary>
		private String DescribeProtocols(Int32 protocols)
		{
			String description = "Enabling TLS versions: ";

			if ((protocols & (nsoftware.Sys.Internal.Public.WinSSL.SP_PROT_TLS1_3_CLIENT | nsoftware.Sys.Internal.Public.WinSSL.SP_PROT_TLS1_3_SERVER)) != 0) description += "TLS1.3 ";
			if ((protocols & (nsoftware.Sys.Internal.Public.WinSSL.SP_PROT_TLS1_2_CLIENT | nsoftware.Sys.Internal.Public.WinSSL.SP_PROT_TLS1_2_SERVER)) != 0) description += "TLS1.2 ";
			if ((protocols & (nsoftware.Sys.Internal.Public.WinSSL.SP_PROT_TLS1_1_CLIENT | nsoftware.Sys.Internal.Public.WinSSL.SP_PROT_TLS1_1_SERVER)) != 0) description += "TLS1.1 ";
			if ((protocols & (nsoftware.Sys.Internal.Public.WinSSL.SP_PROT_TLS1_0_CLIENT | nsoftware.Sys.Internal.Public.WinSSL.SP_PROT_TLS1_0_SERVER)) != 0) description += "TLS1.0 ";
			if ((protocols & (nsoftware.Sys.Internal.Public.WinSSL.SP_PROT_SSL3_CLIENT | nsoftware.Sys.Internal.Public.WinSSL.SP_PROT_SSL3_SERVER)) != 0) description += "SSL3.0 ";
			if ((protocols & (nsoftware.Sys.Internal.Public.WinSSL.SP_PROT_SSL2_CLIENT | nsoftware.Sys.Internal.Public.WinSSL.SP_PROT_SSL2_SERVER)) != 0) description += "SSL2.0 ";
			if ((protocols & (nsoftware.Sys.Internal.Public.WinSSL.SP_PROT_UNI_CLIENT | nsoftware.Sys.Internal.Public.WinSSL.SP_PROT_UNI_SERVER)) != 0) description += "UNI ";
			if ((protocols & (nsoftware.Sys.Internal.Public.WinSSL.SP_PROT_PCT1_CLIENT | nsoftware.Sys.Internal.Public.WinSSL.SP_PROT_PCT1_SERVER)) != 0) description += "PCT1";

			return description;
		}

		/// <summary>
		/// Reads what DescribeConnection stored; the cast yields null when no version was recorded.
		/// </summary>
		private String GetNegotiatedVersion()
		{
			return (String)PlatformHelper.DictionaryGet(_connectionInfo, "SSLNegotiatedVersion");
		}
	}
}
