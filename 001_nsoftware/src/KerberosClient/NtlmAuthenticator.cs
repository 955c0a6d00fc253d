/*
 * Produces and checks NTLM authentication tokens for one side of an exchange, and writes readable
 * descriptions of NTLM, SPNEGO and Kerberos tokens to a trace log. GenerateAuthToken is called
 * once per round. On Windows outside Mono, and for the Negotiate or Kerberos protocol, for empty
 * credentials or when sealing is on, it hands the exchange to NativeCrypto and keeps the native
 * credential and context handles. Otherwise a managed client sends a negotiate message when it has
 * no input token, and answers the server's challenge with an authenticate message. While building
 * that answer it derives the sign and seal keys that DecryptMessage later uses through lazily
 * created RC4 ciphers. _negotiatedFlags ties the steps together: each message builder sets it, and
 * key derivation and signature checks read it.
 */
namespace KerberosClient
{
	using System;
	using System.Text;
	using System.Security.Cryptography;
	using System.Diagnostics.CodeAnalysis;
	using System.Collections.Generic;
	using System.Runtime.Versioning;
	using IPWorks.KeyChecks;

	/// <summary>
	/// One instance holds the state of a single authentication exchange: cached credentials,
	/// negotiated flags, derived keys, native handles and the trace text. Callers must keep the
	/// same instance across the rounds of GenerateAuthToken and the later DecryptMessage calls.
	/// </summary>
	[SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling")]
	[SuppressMessage("Microsoft.Performance", "CS0414:FieldIsAssignedButItsValueIsNeverUsed")]
	[SuppressMessage("Microsoft.Design", "CA1062:Validatearg1onpubliconlyexportedmethods")]
	[SupportedOSPlatformAttribute("windows")]
	[SupportedOSPlatformAttribute("macos")]
	[SupportedOSPlatformAttribute("linux")]
	internal class NtlmAuthenticator : EnvironmentInfo
	{
		/// <summary>
		/// Written with WriteCString, so it goes on the wire with a trailing zero byte. It is
		/// compared against incoming challenges and used by LogToken to recognise NTLM tokens.
		/// </summary>
		private const string NtlmSignature		= "NTLMSSP";

		// Negotiate Message Type.
		private const int NegotiateMessageType	= 1;

		// Challenge Message Type.
		private const int ChallengeMessageType	= 2;

		// Auth Message Type.
		private const int AuthenticateMessageType		= 3;

		// If you change any flags below, always check the comment on the
		// other flags to see if they are mutually exclusive, and need to
		// be changed as well.

		// Negotiate Key Exchange.
		private const int FlagKeyExchange	= unchecked((int)0x40000000);

		// Negotiate 128.
		private const int Flag128	= unchecked((int)0x20000000);

		// Negotiate Reserved 1.
		private const int FlagReserved1	= unchecked((int)0x10000000);

		// Negotiate Reserved 2.
		private const int FlagReserved2	= unchecked((int)0x8000000);

		// Negotiate Reserved 3.
		private const int FlagReserved3	= unchecked((int)0x4000000);

		// Negotiated Version.
		private const int FlagVersion	= unchecked((int)0x2000000);

		// Negotiate Reserved 4.
		private const int FlagReserved4	= unchecked((int)0x1000000);

		// Negotiate Target Info.
		private const int FlagTargetInfo	= unchecked((int)0x800000);

		// Request Non-NT Session Key.
		private const int FlagNonNtSessionKey	= unchecked((int)0x400000);

		// Negotiate Reserved 5.
		private const int FlagReserved5	= unchecked((int)0x200000);

		// Negotiate Identity.
		private const int FlagIdentify	= unchecked((int)0x100000);

		// Negotiate Extended Security.
		private const int FlagExtendedSecurity	= unchecked((int)0x80000);

		// Negotiate Reserved 6.
		private const int FlagReserved6	= unchecked((int)0x40000);

		// Target Type Server.
		private const int FlagTargetTypeServer	= unchecked((int)0x20000);

		// Target Type Domain.
		private const int FlagTargetTypeDomain	= unchecked((int)0x10000);

		// Negotiate Always Sign.
		private const int FlagAlwaysSign	= unchecked((int)0x8000);

		// Negotiate Reserved 7.
		private const int FlagReserved7		= unchecked((int)0x4000);

		// Negotiate OEM Workstation.
		private const int FlagOemWorkstation		= unchecked((int)0x2000);

		// Negotiate OEM Domain.
		private const int FlagOemDomain		= unchecked((int)0x1000);

		// Anonymous.
		private const int FlagAnonymous		= unchecked((int)0x800);

		// Local Call.
		private const int FlagLocalCall		= unchecked((int)0x400);

		// Negotiate NTLM.
		private const int FlagNtlm		= unchecked((int)0x200);

		// Request NT-only Session Key
		private const int FlagNtOnlySessionKey	= unchecked((int)0x100);

		// Negotiate Lan Manager Key.
		private const int FlagLmKey = unchecked((int)0x80);

		// Negotiate Datagram.
		private const int FlagDatagram	= unchecked((int)0x40);

		// Negotiate Seal.
		private const int FlagSeal		= unchecked((int)0x20);

		// Negotiate Sign.
		private const int FlagSign		= unchecked((int)0x10);

		// Reserved 10.
		private const int FlagReserved10		= unchecked((int)0x08);

		// Request Target.
		private const int FlagRequestTarget		= unchecked((int)0x04);

		// Negotiate OEM.
		private const int FlagOem		= unchecked((int)0x02);

		// Negotiate Unicode.
		private const int FlagUnicode		= unchecked((int)0x01);

		/// <summary>
		/// _charset starts as the ASCII name. CreateAuthenticateMessage switches it to UTF-16 when
		/// the challenge carries the Unicode flag. Domain, user and workstation strings in the
		/// authenticate message are encoded with it.
		/// </summary>
		private const string AsciiCharset = "ASCII";
		private const string Utf16Charset = "utf-16";

		/// <summary>
		/// The trailing zero char is part of each constant, so ToAsciiBytes includes it in the
		/// bytes that GetSignKey and GetSealKey append to the key before hashing with MD5.
		/// </summary>
		private static readonly string ClientSigningMagic = "session key to client-to-server signing key magic constant" + (Char)0x00;
		private static readonly string ClientSealingMagic = "session key to client-to-server sealing key magic constant" + (Char)0x00;
		private static readonly string ServerSigningMagic = "session key to server-to-client signing key magic constant" + (Char)0x00;
		private static readonly string ServerSealingMagic = "session key to server-to-client sealing key magic constant" + (Char)0x00;

		/// <summary>
		/// Set by CreateNegotiateMessage to the flags it requests, then replaced by
		/// CreateAuthenticateMessage with the server's flags after adjustment. Key derivation, seal
		/// key truncation and SignatureMatches all branch on it, so it must be filled before any of
		/// them run.
		/// </summary>
		private int		_negotiatedFlags = 0;
		/// <summary>
		/// When true, the managed path returns an empty token, and DecryptMessage reads incoming
		/// data with the client keys instead of the server keys.
		/// </summary>
		private bool	_serverSide = false;
		/// <summary>
		/// Assigned only in the SSPI branch of GenerateAuthToken, so for a managed exchange
		/// IsComplete keeps returning its starting value of false.
		/// </summary>
		private bool	_complete = false;
		private string	_charset = AsciiCharset;

		/// <summary>
		/// Filled by GenerateAuthToken. When both _user and _password are empty, SSPI is chosen in
		/// GenerateAuthToken, GetContextIdentity, GetContextUserName and GetSessionKey.
		/// </summary>
		private string	_user = "";
		private string	_domain = "";
		private string	_password = "";
		private string	_workstation = "";
		private string	_remoteHost = "";

		/// <summary>
		/// Created on first use by InitClientSealCipher or InitServerSealCipher and then kept. Each
		/// later DecryptMessage call reuses the same object instead of starting a new cipher.
		/// </summary>
		private CertificateSigner	_clientSealCipher = null;
		private CertificateSigner	_serverSealCipher = null;
		/// <summary>
		/// Filled by CreateAuthenticateMessage when the Sign or Seal flag was negotiated. They stay
		/// null when no session key was derived, or when extended security is off (sign keys).
		/// </summary>
		private byte[]	_clientSignKey = null;
		private byte[]	_clientSealKey = null;
		private byte[]	_serverSignKey = null;
		private byte[]	_serverSealKey = null;

		/// <summary>
		/// Matters only for NTLMv1 without extended security. True copies the NT response into the
		/// LM response slot. False computes a separate response from the LM hash of the password.
		/// </summary>
		private bool _useNtlmResponse = true;
		/// <summary>
		/// True selects the NTLMv2 branch of CreateAuthenticateMessage, which computes the HMAC-MD5
		/// based responses and blob.
		/// </summary>
		private bool _useNtlmV2 = true;
		/// <summary>
		/// Turning this on sends GenerateAuthToken through SSPI even with explicit credentials. It
		/// also enables the SSPI branches of EncryptMessage and DecryptMessage.
		/// </summary>
		private bool _useSealing = false;
		private bool _extendedProtection = false;

		/// <summary>
		/// Opaque native handles, passed by reference to NativeCrypto so it can create or replace
		/// them. Dispose and the start of each new SSPI exchange release them.
		/// </summary>
		private object _credentials = null;
		private object _securityContext = null;
		private int _contextFlags = 0;
		/// <summary>
		/// When set, CreateNegotiateMessage also requests Sign, Seal and KeyExchange, so the
		/// authenticate step derives and exchanges a random session key.
		/// </summary>
		private bool _useKeyExchange = false;
		/// <summary>
		/// Source of the channel binding hash. While it is null, no channel binding entry is added
		/// to the NTLMv2 target information.
		/// </summary>
		private Certificate _certificate = null;

		/// <summary>
		/// Kept as uint because its value is the top bit of the 32-bit flags word. It is cast to
		/// int when combined with the other flags in CreateNegotiateMessage.
		/// </summary>
		private static uint Flag56		= unchecked((uint)0x80000000);
		/// <summary>
		/// WriteVersion writes these as an 8-byte structure: major byte, minor byte, 16-bit build,
		/// three zero bytes, then the revision byte. LogVersion reads the same layout back.
		/// </summary>
		private static byte VersionMajor		= 0x0;
		private static byte VersionMinor		= 0x0;
		private static int VersionBuild		= 0;
		private static int NtlmRevision		= 15;

		/// <summary>
		/// Eight-byte plaintext that GetLmHash DES-encrypts separately under each half of the
		/// processed password.
		/// </summary>
		private static byte[] LmMagic =
			new byte[]
			{
				0x4b, 0x47, 0x53, 0x21, 0x40, 0x23, 0x24, 0x25
			};

		/// <summary>
		/// Byte sequence that IsKerberosToken searches for in a decoded token. A Find result
		/// greater than zero counts as a match.
		/// </summary>
		private static byte[] KerberosOid =
			new byte[]
			{
				0x2A, (Byte)0x86, 0x48, (Byte)0x86, (Byte)0xF7, 0x12, 0x01, 0x02,
				0x02
			};

		/// <summary>
		/// Collects the log of the current exchange. GenerateAuthToken replaces it when a new
		/// exchange begins with an empty input token, and GetTraceLog returns its text.
		/// </summary>
		private TextBuffer _trace = new TextBuffer();
		
		/// <summary>
		/// The flag chooses the server role. Sealing and extended protection keep their defaults of
		/// false.
		/// </summary>
		public NtlmAuthenticator(bool e) : base()
		{
			_serverSide = e;
		}

		/// <summary>
		/// Sets the role, whether sealing is used, and the extended protection value passed to
		/// NativeCrypto.GetAuthToken.
		/// </summary>
		public NtlmAuthenticator(bool e, bool o, bool ys) : base()
		{
			_serverSide = e;
			_useSealing = o;
			_extendedProtection = ys;
		}

		[UnsupportedOSPlatform("macos")]
		[UnsupportedOSPlatform("linux")]
		public void SetCredential(string username, string password, string domain)
		{
			// Throws unconditionally with code 202; it stores no credentials. Credentials reach
			// this class through GenerateAuthToken instead.
			throw new MailException(202, "SetCredential is not supported for the .NET platform");
		}

		public string GetTraceLog()
		{
			return _trace.GetText();
		}

		public bool GetUseNtlmResponse()
		{
			return _useNtlmResponse;
		}

		public void SetUseNtlmResponse(bool v)
		{
			_useNtlmResponse = v;
		}

		public bool GetExtendedProtection()
		{
			return _extendedProtection;
		}

		public void SetExtendedProtection(bool v)
		{
			_extendedProtection = v;
		}

		public bool GetUseSealing()
		{
			return _useSealing;
		}

		public void SetUseSealing(bool v)
		{
			_useSealing = v;
		}

		public void SetWorkstation(string e)
		{
			_workstation = e;
		}

		public string GetWorkstation()
		{
			return _workstation;
		}

		public void SetChannelBindings(Certificate e)
		{
			_certificate = e;
		}

		public Certificate GetChannelBindings()
		{
			return _certificate;
		}

		/// <summary>
		/// True once an SSPI round returns a status other than the continue-needed value. The
		/// managed path never changes it.
		/// </summary>
		public bool IsComplete()
		{
			return _complete;
		}

		public string GetUserName()
		{
			return (GetContextUserName());
		}

		public string GetContextIdentity()
		{
			// Uses the same routing test as GenerateAuthToken except the protocol check. && binds
			// tighter than ||, so this reads: both user and password empty, or sealing on. Any
			// other case returns an empty string.
			if (IsSystemSspiAvailable())
			{
				if (_user.Length == 0 && _password.Length == 0 || _useSealing)
					return NativeCrypto.GetContextIdentity(_securityContext, _credentials);
			}
			return "";
		}

		/* Fix for FxCop "CA1816 : Change XXX.Finalize() to call GC.SuppressFinalize()". */
		~NtlmAuthenticator()
		{
			// Falls back to Dispose so the native handles are freed even when the caller never
			// disposes the object.
			Dispose();
		}

		public void Dispose()
		{
			if (IsSystemSspiAvailable())
            {
				// Releasing only when a handle exists lets Dispose be called more than once.
				// GC.SuppressFinalize then keeps the finalizer from releasing again after an
				// explicit Dispose.
				if (_credentials != null || _securityContext != null)
					NativeCrypto.ReleaseContext(ref _credentials, ref _securityContext);
			}
			GC.SuppressFinalize(this);
		}

		/// <include file='Authentication.xml' path='docs/method[@name="IsSystemSSPIAvailable"]/*' />
		private bool IsSystemSspiAvailable()
		{
			// SSPI is used only on Windows, and not under Mono; any other runtime takes the
			// managed path.
			return !PlatformInfo.IsMono() && PlatformInfo.IsWindows();
		}

		public static bool IsKerberosToken(string inputAuth)
		{
			// Null or empty input is reported as not Kerberos. Otherwise the text is
			// Base64-decoded and searched for the KerberosOid bytes.
			if (TextUtil.IsNullOrEmpty(inputAuth))
				return false;
			return (ByteBuffer.Find(TextUtil.DecodeBase64(inputAuth), KerberosOid) > 0);
		}

		public static bool IsNtlmToken(string inputAuth)
		{
			if (TextUtil.IsNullOrEmpty(inputAuth))
				return false;
			// Strips an HTTP scheme prefix first, so both bare Base64 and a full header value
			// work. For example, "NTLM TlRM..." becomes "TlRM..." before decoding. The comparison
			// is ordinal, so a differently cased prefix is left in place.
			if (inputAuth.StartsWith("NTLM ", StringComparison.Ordinal))
				inputAuth = TextUtil.SubstringFrom(inputAuth, 5);
			else if (inputAuth.StartsWith("Negotiate ", StringComparison.Ordinal))
				inputAuth = TextUtil.SubstringFrom(inputAuth, 10);
			byte[] sig =
				new byte[]
				{
					0x4e, 0x54, 0x4c, 0x4d, 0x53, 0x53, 0x50, 0x00,
					0x03, 0x00, 0x00, 0x00
				};
			// True only when the decoded token starts with all twelve bytes of sig.
			return ByteBuffer.HasPrefix(TextUtil.DecodeBase64(inputAuth), sig);
		}

		public byte[] GenerateAuthToken(string protocol, string	usern, string domn, string pswd, string remoteHost, byte[] inputToken, object channelBindings)
		{
			// An empty input token marks the first round of a new exchange, so the trace is
			// restarted here and holds just this exchange.
			if (inputToken == null || inputToken.Length == 0)
				_trace = new TextBuffer();
			if (domn.Length == 0)
			{
				int index = usern.IndexOf(@"\", StringComparison.Ordinal);
				if (index > -1)
				{
					domn = TextUtil.SubstringRange(usern, 0, index);
					usern = TextUtil.SubstringFrom(usern, index + 1);
				}
			}
			// Caches the values on the instance. Later getters decide between SSPI and managed
			// code from _user and _password, and the managed message builders read all four
			// fields.
			if (!usern.Equals(_user) || !domn.Equals(_domain) || !pswd.Equals(_password) || !remoteHost.Equals(_remoteHost))
			{
				_user = usern;
				_domain = domn;
				_password = pswd;
				_remoteHost = remoteHost;
			}
			if (IsSystemSspiAvailable())
			{
				// Route to SSPI for Negotiate or Kerberos, when no credentials were given (the
				// current logon is used), or when sealing is wanted.
				if (TextUtil.EqualsIgnoreCase("Negotiate", protocol) || TextUtil.EqualsIgnoreCase("Kerberos", protocol) || (_user.Length == 0 && _password.Length == 0 || _useSealing))
				{
					// A new exchange frees any previous native context first, so NativeCrypto
					// starts from fresh handles instead of continuing an old handshake.
					if (inputToken == null || inputToken.Length == 0)
						NativeCrypto.ReleaseContext(ref _credentials, ref _securityContext);
					_trace.Append("Getting authentication token (System SSPI).").Append("\r\n");
					try
					{
						_trace.Append("Parameters:").Append("\r\n");
						_trace.Append("\tauth=\"").Append(protocol).Append("\", remote host=\"").Append(remoteHost).Append("\"");
						_trace.Append(", user=\"").Append(usern).Append("\", domain=\"").Append(domn).Append("\"");
						// Only the password length goes into the trace, never its characters.
						_trace.Append(", password(len)=\"").Append(pswd == null ? "null" : pswd.Length.ToString() ?? "").Append("\"");
						_trace.Append(", server side=\"").AppendValue(_serverSide).Append("\", credentials=\"").Append(_credentials == null ? "null" : _credentials.ToString()).Append("\"");
						_trace.Append(", security context=\"").Append(_securityContext == null ? "null" : _securityContext.ToString()).Append("\", schannel context=\"").Append(channelBindings == null ? "null" : channelBindings.ToString()).Append("\"");
						_trace.Append(", extended protection=\"").AppendValue(_extendedProtection).Append("\", flags=\"").AppendValue(_contextFlags).Append("\"").Append("\r\n");
						if (inputToken != null && inputToken.Length != 0)
						{
							_trace.Append("Input token - ");
							LogToken(inputToken, _trace);
						}
						int stat = 0;
						// Optimistically marked complete, then set back to false when NativeCrypto
						// reports that another round trip is needed.
						_complete = true;
						// inputToken is reused to hold the output token that is returned.
						// NativeCrypto may replace _credentials and _securityContext through the
						// ref arguments.
						inputToken = NativeCrypto.GetAuthToken(protocol, remoteHost, usern, domn, pswd, inputToken, _serverSide, ref _credentials, ref _securityContext, channelBindings, _extendedProtection, _contextFlags, _trace, ref stat);
						if (stat == 0x00090312) // Further exchanges needed.
							_complete = false;
						if (inputToken != null && inputToken.Length != 0)
						{
							_trace.Append("Generated token - ");
							LogToken(inputToken, _trace);
						}
						string systemUser = NativeCrypto.GetContextUserName(_securityContext, _credentials);
						if (!TextUtil.IsNullOrEmpty(systemUser))
							_trace.Append("\tSystem User: ").Append(systemUser).Append("\r\n");
						return inputToken;
					}
					finally
					{
						_trace.Append("Finished getting authentication token (System SSPI).").Append("\r\n");
					}
				}
			}

			// Managed NTLM path, taken off Windows, under Mono, or for plain NTLM with explicit
			// credentials and no sealing.
			try
			{
				_trace.Append("Getting authentication token.").Append("\r\n");
				_trace.Append("Parameters:").Append("\r\n");
				_trace.Append("\tprotocol=\"").Append(protocol).Append("\", user=\"").Append(usern).Append("\"");
				_trace.Append(", domain=\"").Append(domn).Append("\", password(len)=\"").Append(pswd == null ? "null" : pswd.Length.ToString() ?? "").Append("\"");
				_trace.Append(", server=\"").Append(remoteHost).Append("\"");
				_trace.Append(", server side=\"").AppendValue(_serverSide).Append("\"").Append("\r\n");
				if (inputToken != null && inputToken.Length != 0)
				{
					_trace.Append("Input token - ");
					LogToken(inputToken, _trace);
				}
				// The managed client picks its message by round. No input produces the negotiate
				// message; a server challenge produces the authenticate message.
				if (!_serverSide)
				{
					byte[] token = null;
					if (inputToken == null || inputToken.Length == 0)
					{
						_trace.Append("Generating negotiate data.").Append("\r\n");
						token = CreateNegotiateMessage();
					}
					else
					{
						_trace.Append("Generating authentication data.").Append("\r\n");
						token = CreateAuthenticateMessage(inputToken);
					}
					_trace.Append("Generated token - ");
					LogToken(token, _trace);
					return token;
				}
				// With _serverSide set, the managed code produces no token and returns EmptyBytes.
				return EmptyBytes;
			}
			finally
			{
				_trace.Append("Finished getting authentication token.").Append("\r\n");
			}
		}

		public string GetContextUserName()
		{
			if (IsSystemSspiAvailable())
			{
				// Same routing test as GetContextIdentity; on the managed path no user name is
				// available and the result is empty.
				if (_user.Length == 0 && _password.Length == 0 || _useSealing)
					return NativeCrypto.GetContextUserName(_securityContext, _credentials);
			}
			return "";
		}

		public byte[] GetSessionKey()
		{
			if (IsSystemSspiAvailable())
			{
				// The managed path derives keys inside CreateAuthenticateMessage but does not
				// expose them here; it returns PlatformInfo.EmptyBytes.
				if (_user.Length == 0 && _password.Length == 0 || _useSealing)
					return NativeCrypto.GetSessionKey(_securityContext);
			}
			return PlatformInfo.EmptyBytes;
		}

		public byte[] EncryptMessage(byte[] inputBytes, int offset, bool encrypt)
		{
			// Encryption is available only through the SSPI context. Without it the result is an
			// empty array, not the input bytes.
			if (IsSystemSspiAvailable() && _useSealing)
				return NativeCrypto.EncryptMessage(_securityContext, encrypt, inputBytes, offset);
			return new byte[0];
		}


		[SuppressMessage("Microsoft.Reliability", "CA2000:DisposeObjectsBeforeLosingScope", Justification = "StreamRC4 being used")]
		private void InitServerSealCipher()
		{
			// Built at most once, and only after CreateAuthenticateMessage has produced a server
			// seal key. Until then the field stays null and DecryptMessage returns an empty array.
			if (_serverSealCipher == null && _serverSealKey != null)
			{
				try
				{
					_serverSealCipher = new CertificateSigner();
					_serverSealCipher.Initialize("rc4", _serverSealKey, EnvironmentInfo.EmptyBytes, true, CipherMode.CBC, PaddingMode.None);
				}
				catch (CryptographicException e)
				{
					// Cipher setup failures surface as MailException, the exception type the rest
					// of this class throws.
					throw new MailException(e);
				}
			}
		}

		[SuppressMessage("Microsoft.Reliability", "CA2000:DisposeObjectsBeforeLosingScope", Justification = "StreamRC4 being used")]
		private void InitClientSealCipher()
		{
			// Mirror of InitServerSealCipher for the client-to-server direction; a server-side
			// instance uses it to read what the client sent.
			if (_clientSealCipher == null && _clientSealKey != null)
			{
				try
				{
					_clientSealCipher = new CertificateSigner();
					_clientSealCipher.Initialize("rc4", _clientSealKey, EnvironmentInfo.EmptyBytes, true, CipherMode.CBC, PaddingMode.None);
				}
				catch (CryptographicException e)
				{
					throw new MailException(e);
				}
			}
		}

		public byte[] DecryptMessage(byte[] inputBytes, int offset, bool[] convert)
		{
			// convert is a one-element array that carries the extra flag NativeCrypto returns. The
			// managed path leaves it untouched.
			if (IsSystemSspiAvailable() && _useSealing)
			{
				bool conv = false;
				byte[] obt = NativeCrypto.DecryptMessage(_securityContext, inputBytes, offset, ref conv);
				convert[0] = conv;
				return obt;
			}
			// FlagSign has the value 16, so the first 16 bytes are split off as the signature.
			// The bytes after it are decrypted and the signature is verified over them.
			byte[] sig = TextUtil.SubArray(inputBytes, 0, FlagSign);
			CertificateSigner cipher;
			// Each side decrypts with the peer's keys. A server reads client-sealed data, and a
			// client reads server-sealed data.
			if (_serverSide)
			{
				InitClientSealCipher();
				cipher = _clientSealCipher;
			}
			else
			{
				InitServerSealCipher();
				cipher = _serverSealCipher;
			}
			try
			{
				if (cipher != null)
				{
					// Decrypts everything after the 16-byte signature. For a 116-byte input, bytes
					// 16..115 give 100 plaintext bytes.
					byte[] plain = cipher.Transform(inputBytes, sig.Length, inputBytes.Length - sig.Length, false);
					// The signature is checked with the same cipher object, after the payload. The
					// checksum decryption therefore follows the payload in the cipher's stream.
					if (!SignatureMatches(sig, plain, cipher, _serverSide ? _clientSignKey : _serverSignKey))
						throw new MailException(0, "NTLM message signature is invalid.");
					return plain;
				}
			}
			catch (MailException)
			{
				throw;
			}
			catch (Exception e)
			{
				throw new MailException(e);
			}
			// Reached when no seal key was derived, so no cipher could be created.
			return new byte[0];
		}

		/// <summary>
		/// The signature (version, checksum, sequence number) of a sealed message against its decrypted data:
		/// with extended security the checksum is the HMAC-MD5 of the sequence number and data under the peer's
		/// sign key (RC4-encrypted after the data when the key was exchanged); without it the RC4-encrypted CRC-32.
		/// </summary>
		private bool SignatureMatches(byte[] sig, byte[] plain, CertificateSigner cipher, byte[] signKey)
		{
			// The checksum width follows the negotiated flags. With extended security, bytes 4..11
			// of the signature are an 8-byte HMAC prefix. Without it, bytes 4..15 are a 12-byte
			// block whose last four bytes hold the CRC.
			bool extended = (_negotiatedFlags & FlagExtendedSecurity) == FlagExtendedSecurity;
			byte[] checksum = TextUtil.SubArray(sig, 4, extended ? 8 : 12);
			// The checksum is RC4-decrypted before comparison when extended security is off, or
			// when a key was exchanged; otherwise it is compared as sent.
			if (!extended || (_negotiatedFlags & FlagKeyExchange) == FlagKeyExchange)
				checksum = cipher.Transform(checksum, 0, checksum.Length, false);
			byte[] expected;
			if (extended)
			{
				// Bytes 12..15 of the signature are the sequence number. They are prefixed to the
				// plaintext, HMAC-MD5 is taken under the peer sign key, and the first 8 bytes are
				// compared.
				expected = TextUtil.SubArray(CertificateSigner.Hmac("hmacmd5", signKey, TextUtil.Concat(TextUtil.SubArray(sig, 12, 4), plain)), 0, 8);
			}
			else
			{
				// Bitwise CRC-32 with the reflected polynomial 0xedb88320. Starting at all ones
				// and inverting at the end gives the usual CRC-32 value; for the single byte 0x00
				// it is 0xd202ef8d.
				uint crc = 0xffffffff;
				foreach (byte b in plain)
				{
					crc ^= b;
					for (int i = 0; i < 8; i++)
						crc = (crc >> 1) ^ (0xedb88320 & (0u - (crc & 1)));
				}
				// BitConverter lays the CRC out in machine byte order.
				expected = BitConverter.GetBytes(~crc);
				// Of the 12 decrypted bytes, positions 4..7 hold the CRC, matching signature bytes
				// 8..11 before decryption.
				checksum = TextUtil.SubArray(checksum, 4, 4);
			}
			// The first four signature bytes must read as version 1, whatever the checksums say.
			if (BitConverter.ToInt32(sig, 0) != 1)
				return false;
			for (int i = 0; i < expected.Length; i++)
				if (checksum[i] != expected[i])
					return false;
			return true;
		}

		public int GetContextFlags()
		{
			return _contextFlags;
		}

		public void SetContextFlags(int v)
		{
			_contextFlags = v;
		}

		public void SetUseNtlmV2(bool v)
		{
			_useNtlmV2 = v;
		}

		public bool GetUseNtlmV2()
		{
			return _useNtlmV2;
		}

		public void SetUseKeyExchange(bool v)
		{
			_useKeyExchange = v;
		}

		public bool GetUseKeyExchange()
		{
			return _useKeyExchange;
		}

		/// <summary>
		/// Appends the 8-byte version block built from the static version fields. A major, minor
		/// and build of zero with revision 15 give bytes 00 00 00 00 00 00 00 0F.
		/// </summary>
		private static void WriteVersion(PacketBuffer msg)
		{
			msg.WriteSingleByte(VersionMajor);
			msg.WriteSingleByte(VersionMinor);
			msg.WriteUInt16(VersionBuild);
			msg.WriteBytes(new byte[3]);
			msg.WriteByte(NtlmRevision);
		}

		/// <summary>
		/// Encodes the string in the given charset. If any bytes result, it writes the field and
		/// ORs flag into flags[0]; the one-element array lets the caller read back the updated
		/// flags.
		/// </summary>
		private static void WriteStringField(PacketBuffer msg, string value, string charset, int FieldDesc, int[] flags, int flag)
		{
			WriteFieldWithFlag(msg, GetBytes(value, charset), FieldDesc, flags, flag);
		}

		private static void WriteFieldWithFlag(PacketBuffer msg, byte[] buf, int FieldDesc, int[] flags, int flag)
		{
			// An empty value neither writes a field nor sets its flag.
			if (buf.Length != 0)
			{
				WriteField(msg, buf, FieldDesc);
				flags[0] |= flag;
			}
		}

		private static void WriteString(PacketBuffer msg, string value, string charset, int FieldDesc)
		{
			WriteField(msg, GetBytes(value, charset), FieldDesc);
		}

		/// <summary>
		/// Fills the 8-byte descriptor at FieldDesc with length, the same value as maximum length,
		/// and the current message length as offset, then appends the payload there. For example, a
		/// 10-byte value added to a 40-byte message gets descriptor (10, 10, 40) and occupies bytes
		/// 40..49. An empty buffer leaves the descriptor as already written.
		/// </summary>
		private static void WriteField(PacketBuffer msg, byte[] buf, int FieldDesc)
		{
			if (buf.Length != 0)
			{
				msg.SetInt16(FieldDesc, buf.Length);
				msg.SetInt16(FieldDesc + 2, buf.Length);
				msg.SetInt32(FieldDesc + 4, msg.GetLength());
				msg.WriteBytes(buf);
			}
		}

		/// <summary>
		/// The fixed header is: signature and zero byte (8), type (4), flags placeholder at 12,
		/// domain descriptor at 16, workstation descriptor at 24, version at 32. Payloads are
		/// appended from byte 40.
		/// </summary>
		private byte[] CreateNegotiateMessage()
		{
			PacketBuffer msg = new AlternatePacketBuffer();
			msg.WriteCString(NtlmSignature);
			msg.WriteInt32(NegotiateMessageType);
			msg.WriteInt32(0);
			msg.WriteInt64(0);
			msg.WriteInt64(0);
			// Each new exchange starts with ASCII. The charset is only chosen later from the
			// server's challenge.
			_charset = AsciiCharset;
			string localHost = "";
			// A failed host name lookup is ignored and leaves the host name empty.
			try
			{
				localHost = PlatformHelper.GetHostName();
			}
			catch (Exception)
			{
				// Nothing to do here.
			}
			// A server records its own host name as the remote host. A client without an explicit
			// workstation sends the host name in upper case.
			if (_serverSide)
				_remoteHost = localHost;
			else if (_workstation.Length <= 0)
				_workstation = ToUpper(localHost);
			WriteVersion(msg);
			int[] flags = new int[1];
			// Base request: 56- and 128-bit keys, version, extended security, always sign, NTLM,
			// request target, OEM and Unicode.
			flags[0] = (int)Flag56 | Flag128 | FlagVersion | FlagExtendedSecurity | FlagAlwaysSign | FlagNtlm | FlagRequestTarget | FlagOem | FlagUnicode;
			if (GetUseKeyExchange())
				flags[0] |= FlagSign | FlagSeal | FlagKeyExchange;
			// Recorded before the domain and workstation flags are added, so those two flags
			// appear in the sent message but not in _negotiatedFlags.
			_negotiatedFlags = flags[0];
			// FlagSign equals 16 and serves here as the byte offset of the domain descriptor; 24
			// is the offset of the workstation descriptor.
			WriteStringField(msg, _domain, _charset, FlagSign, flags, FlagOemDomain);
			WriteStringField(msg, _workstation, _charset, 24, flags, FlagOemWorkstation);
			// The final flags are patched into offset 12 after the optional fields have had the
			// chance to add their flags.
			msg.SetInt32(12, flags[0]);
			return msg.ToArray();
		}

		private byte[] CreateAuthenticateMessage(byte[] inputToken)
		{
			PacketBuffer msg = new AlternatePacketBuffer(inputToken);

			// The challenge must begin with the signature and zero byte, then message type 2;
			// anything else is rejected before any field is used.
			if (!msg.ReadCString().Equals(NtlmSignature))
				throw new MailException(0, "Could not process server's NTLM authentication token: invalid signature.");
			if (msg.ReadInt32() != 2)
				throw new MailException(0, "Could not process server's NTLM authentication token: invalid message type.");

			// Target name descriptor: length, an ignored maximum length, then offset. The flags
			// word follows it.
			int targetNameLength = msg.ReadInt16();
			msg.ReadInt16();
			
			int offset = msg.ReadInt32();
			int flags = msg.ReadInt32();
			// The server's flags become the negotiated set. The adjustments below are applied to
			// this copy, while `flags` keeps the server's values for the checks.
			_negotiatedFlags = flags;
			
			// Unicode wins over OEM and clears OEM from the reply. If neither charset flag is
			// present, the challenge cannot be answered.
			if ((flags & FlagUnicode) == FlagUnicode)
			{
				_negotiatedFlags &= ~FlagOem;
				_charset = Utf16Charset;
			}
			else if ((flags & FlagOem) != FlagOem)
			{
				throw new MailException(0, "Could not process server's NTLM authentication token: no charset negotiated.");
			}

			// The server must offer extended security or NTLM; otherwise no response scheme
			// applies.
			if ((flags & FlagExtendedSecurity) != FlagExtendedSecurity && (flags & FlagNtlm) != FlagNtlm)
				throw new MailException(0, "Could not process server's NTLM authentication token: no NTLM version negotiated.");

			if ((flags & FlagExtendedSecurity) != FlagExtendedSecurity)
				_negotiatedFlags &= ~FlagExtendedSecurity;
			// The target name is decoded with the chosen charset but not kept. Requesting the
			// target also sets TargetInfo in the reply flags, which later drops the LMv2 response.
			if ((flags & FlagRequestTarget) == FlagRequestTarget)
			{
				GetString(msg.GetBytes(offset, targetNameLength), _charset);
				_negotiatedFlags |= FlagTargetInfo;
			}
			// The 8-byte server challenge at offset 24 feeds every response and key computation
			// below.
			byte[] serverChallenge = msg.ReadBytes(8);

			msg.ReadBytes(8); // Reserved
			PacketBuffer targetInfo = null;

			List<AvPair> avPairs = new List<AvPair>();
			// Target information entries are parsed until the end entry, which is not added to the
			// list. The collected entries are later copied into the NTLMv2 blob.
			if ((flags & FlagTargetInfo) == FlagTargetInfo) {
				int len = msg.ReadInt16();

				msg.ReadInt16();
				int ofs = msg.ReadInt32();
				
				targetInfo = new AlternatePacketBuffer(msg.GetBytes(ofs, len));
				AvPair pair = new AvPair(targetInfo);
				while (pair.Id != AvId.MsvAvEOL) {
					avPairs.Add(pair);
					pair = new AvPair(targetInfo);
				}
			}

			// Skipped so the read position passes the optional version block; its content is not
			// used.
			if ((flags & FlagVersion) == FlagVersion)
				msg.ReadBytes(8); // Version for Debugging

			// Reserves six 8-byte descriptors after the 12-byte header. LM goes at 12, NT at 20,
			// domain at 28, user at 36, workstation at 44 and session key at 52. Flags follow at
			// 60 and version at 64, so payloads start at 72.
			PacketBuffer msg2 = new AlternatePacketBuffer();
			msg2.WriteCString(NtlmSignature);
			msg2.WriteInt32(AuthenticateMessageType);
			msg2.WriteInt64(0);
			msg2.WriteInt64(0);
			msg2.WriteInt64(0);
			msg2.WriteInt64(0);
			msg2.WriteInt64(0);
			msg2.WriteInt64(0);
			msg2.WriteInt32(_negotiatedFlags);
			WriteVersion(msg2);

			// NT hash: MD4 of the UTF-16 password, 16 bytes. It is the base of the v1 and v2
			// computations.
			byte[] NThash = GetNtHash();
			byte[] NT_response = null;
			byte[] LM_response = null;
			byte[] key = null;
			byte[] encryptedKey = EnvironmentInfo.EmptyBytes;
			if (GetUseNtlmV2())
			{
				byte[] clientChallenge = CertificateSigner.RandomBytes(8);
				// The NTLMv2 key is HMAC-MD5 under the NT hash of the UTF-16 bytes of the
				// upper-cased user name followed by the domain as given. For user "alice" and
				// domain "Corp", the input is "ALICECorp".
				byte[] ntlmv2Hash = CertificateSigner.Hmac("hmacmd5", NThash, GetBytes(_user.ToUpper(System.Globalization.CultureInfo.InvariantCulture) + _domain, Utf16Charset));
				
				// With target information negotiated, the LM slot is left empty. Otherwise an LMv2
				// response of 16 HMAC bytes plus the 8-byte client challenge is sent.
				if ((_negotiatedFlags & FlagTargetInfo) == FlagTargetInfo)
				{
					LM_response = new byte[0];
				}
				else
				{
					LM_response = CalcV2Response(ntlmv2Hash, clientChallenge, serverChallenge);
				}

				// A channel binding entry goes in before the terminating pair, so the server sees
				// it inside the blob that the NT response authenticates.
				byte[] channelBindingsHash = GetChannelBindingsHash();
				if (channelBindingsHash != null)
				{
					avPairs.Add(new AvPair(AvId.ChannelBindings, channelBindingsHash));
				}
				// Appended last, after the parsed entries and the optional channel binding entry.
				avPairs.Add(new AvPair());

				byte[] test = CreateNtlmV2Blob(avPairs, clientChallenge);
				// The NT response is HMAC-MD5 of the server challenge followed by the blob, with
				// the whole blob appended after it.
				NT_response = CalcV2Response(ntlmv2Hash, test, serverChallenge);
				if ((_negotiatedFlags & (FlagSign | FlagSeal)) != 0)
				{
					// The session base key is HMAC-MD5, under the NTLMv2 key, of the 16-byte HMAC
					// that opens the NT response.
					byte[] sessBaseKey = CertificateSigner.Hmac("hmacmd5", ntlmv2Hash, TextUtil.Concat(serverChallenge, test));
					sessBaseKey = CertificateSigner.Hmac("hmacmd5", ntlmv2Hash, sessBaseKey);
					key = sessBaseKey;
					if ((_negotiatedFlags & FlagKeyExchange) == FlagKeyExchange)
					{
						// With key exchange, a fresh random 16-byte key (FlagSign is 16) becomes
						// the session key. It is sent RC4-encrypted under the base key, so both
						// sides derive the same sign and seal keys.
						key = CertificateSigner.RandomBytes(FlagSign);
						encryptedKey = Rc4Encrypt(sessBaseKey, key, 0, key.Length);
					}
				}
			}
			else
			{
				if ((_negotiatedFlags & FlagExtendedSecurity) == FlagExtendedSecurity)
				{
					// NTLMv1 with extended security: the DES response is computed over MD5(server
					// challenge + client challenge). DesEncrypt reads only the first 8 of those 16
					// bytes.
					byte[] clientChallenge = CertificateSigner.RandomBytes(8);
					PacketBuffer md5CCSC = new AlternatePacketBuffer();
					md5CCSC.WriteBytes(serverChallenge);
					md5CCSC.WriteBytes(clientChallenge);
					NT_response = CalcResponse(NThash, Md5(md5CCSC.ToArray()));
					// The LM slot carries the client challenge followed by 16 zero bytes, giving
					// the server the second half of the input above.
					LM_response = new byte[24];
					ArrayHelper.Copy(clientChallenge, 0, LM_response, 0, 8);
					for (int i = 8; i < 24; i++)
						LM_response[i] = 0;
				}
				else
				{
					// Plain NTLMv1: three DES encryptions of the server challenge under the NT
					// hash give a 24-byte response.
					NT_response = CalcResponse(NThash, serverChallenge);
					if (_useNtlmResponse)
					{
						LM_response = NT_response;
					}
					else
					{
						byte[] LMhash = GetLmHash(_password);
						LM_response = CalcResponse(LMhash, serverChallenge);
					}
				}

				if ((_negotiatedFlags & (FlagSign | FlagSeal)) != 0)
				{
					// MD4 of the NT hash is the v1 session base key.
					byte[] MD4Hash = Md4(NThash);
					if ((_negotiatedFlags & FlagExtendedSecurity) == FlagExtendedSecurity)
					{
						// With extended security, the base key is HMAC-MD5 over the server
						// challenge and the client challenge taken from the LM response. A random
						// key is then always generated and sent encrypted under it.
						byte[] sessionNonce = TextUtil.Concat(serverChallenge, TextUtil.SubArray(LM_response, 0, 8));
						
						byte[] sessionBaseKey = CertificateSigner.Hmac("hmacmd5", MD4Hash, sessionNonce);
						
						key = CertificateSigner.RandomBytes(FlagSign);
						
						encryptedKey = Rc4Encrypt(sessionBaseKey, key, 0, key.Length);
					}
					else
					{
						key = GetLmSessionKey(MD4Hash, LM_response, serverChallenge);
					}
				}
			}
			
			// Both directions get keys at once. A client signs with the client key, and the server
			// key is used to check what the server sends.
			if ((_negotiatedFlags & FlagSign) == FlagSign)
			{
				this._clientSignKey = GetSignKey(key, "Client");
				this._serverSignKey = GetSignKey(key, "Server");
			}
			
			if ((_negotiatedFlags & FlagSeal) == FlagSeal)
			{
				this._clientSealKey = GetSealKey(key, "Client");
				this._serverSealKey = GetSealKey(key, "Server");
			}

			
			// Each payload's offset is taken as it is appended, so this order fixes the layout:
			// domain, user, workstation, LM, NT, encrypted key. Empty values leave zero
			// descriptors.
			WriteString(msg2, _domain, _charset, 28);
			WriteString(msg2, _user, _charset, 36);
			WriteString(msg2, _workstation, _charset, 44);
			WriteField(msg2, LM_response, 12);
			WriteField(msg2, NT_response, 20);
			WriteField(msg2, encryptedKey, 52);
			return msg2.ToArray();
		}

		/// <summary>
		/// Returns null when no certificate was set, and no channel binding entry is added.
		/// Otherwise the application data is the ASCII prefix followed by the SHA-256 of the
		/// certificate, wrapped in a binding structure, and the result is the 16-byte MD5 of that
		/// structure.
		/// </summary>
		private byte[] GetChannelBindingsHash()
		{
			if (_certificate == null)
				return null;

			byte[] certHash = CertificateSigner.Hash("sha256", _certificate.GetRawCertBytes());
			byte[] test = TextUtil.ToUtf8Bytes("tls-server-end-point:");
			byte[] data = new byte[test.Length + certHash.Length];
			ArrayHelper.Copy(test, 0, data, 0, test.Length);
			ArrayHelper.Copy(certHash, 0, data, test.Length, certHash.Length);

			return Md5((new ChannelBindingStruct { ApplicationData = data }).ToBytes());
		}

		/// <summary>
		/// Blob layout: bytes 1, 1, 0, 0, four reserved zero bytes, an 8-byte timestamp, the 8-byte
		/// client challenge, four zero bytes, the serialized pairs, then four more zero bytes.
		/// </summary>
		private static byte[] CreateNtlmV2Blob(List<AvPair> pairs, byte[] clientChallenge)
		{
			PacketBuffer test = new AlternatePacketBuffer();
			test.WriteByte(1);
			test.WriteByte(1);
			test.WriteByte(0);
			test.WriteByte(0);
			test.WriteInt32(0);

			long time = ArrayHelper.CurrentTimeMillis();

			// The millisecond clock is shifted by a fixed constant and multiplied by 10000 to give
			// the timestamp units. LogToken reverses exactly this arithmetic when it prints a
			// timestamp entry.
			time = (time + 11644473600000L) * 10000;
			test.WriteInt64(time);

			test.WriteBytes(clientChallenge);
			test.WriteInt32(0);

			if (pairs != null)
			{
				for (int i = 0; i < pairs.Count; i++)
				{
					AvPair pair = pairs[i];
					test.WriteBytes(pair.ToBytes());
				}
			}

			test.WriteInt32(0);

			return test.GetBuffer();
		}

		/// <summary>
		/// Wraps encoder lookup or encoding failures in a MailException that names the charset.
		/// </summary>
		private static byte[] GetBytes(string source, string charset)
		{
			try
			{
				return Encoding.GetEncoding(charset).GetBytes(source);
			}
			catch (Exception e)
			{
				throw new MailException(e, 0, "Could not get bytes for charset \"" + charset + "\".");
			}
		}

		private static string GetString(byte[] source, string charset)
		{
			try
			{
				return Encoding.GetEncoding(charset).GetString(source, 0, source.Length);
			}
			catch (Exception e)
			{
				throw new MailException(e, 0, "Could not get string for charset \"" + charset + "\".");
			}
		}

		/// <summary>
		/// The key is chosen by flags. LMKey gives two DES blocks built from the LM hash and the LM
		/// response. NonNtSessionKey gives the first seven LM hash bytes followed by eight zero
		/// bytes. Otherwise the MD4 value passed in as NTLMHash is returned.
		/// </summary>
		private byte[] GetLmSessionKey(byte[] NTLMHash, byte[] lmResponse, byte[] challenge)
		{
			byte[] ntLmSessResp = null;
			byte[] challenge8 = GetLmHash(_password);

			if ((_negotiatedFlags & FlagLmKey) == FlagLmKey)
			{
				byte[] clentChallenge = TextUtil.SubArray(challenge8, 0, 7);
				byte[] responseBytes = TextUtil.SubArray(lmResponse, 0, 8);
				byte[] k1 = new byte[8];
				DesEncrypt(clentChallenge, responseBytes, k1, 0);
				byte[] res2 = new byte[8];
				DesEncrypt(TextUtil.Concat(clentChallenge, new byte[] { (byte)0xbd, (byte)0xbd, (byte)0xbd, (byte)0xbd }),
					responseBytes, res2, 0);
				ntLmSessResp = TextUtil.Concat(k1, res2);
			}
			else if ((_negotiatedFlags & FlagNonNtSessionKey) == FlagNonNtSessionKey)
			{
				ntLmSessResp = TextUtil.Concat(TextUtil.SubArray(challenge8, 0, 7), new byte[8]);
			}
			else
			{
				ntLmSessResp = NTLMHash;
			}
			return ntLmSessResp;
		}

		private byte[] GetSignKey(byte[] key, string side)
		{
			// A null session key, meaning nothing was derived, yields no sign key.
			if (key == null)
				return null;

			byte[] keyBytes = null;
			// Extended security: MD5 of the key followed by the direction's magic constant.
			// Without extended security no sign key is produced, and null is returned.
			if ((_negotiatedFlags & FlagExtendedSecurity) == FlagExtendedSecurity)
			{
				// Compared case-insensitively to "CLIENT"; any other side string selects the
				// server constant.
				if (side.ToUpper(System.Globalization.CultureInfo.InvariantCulture).Equals("CLIENT"))
				{
					keyBytes = Md5(TextUtil.Concat(key, TextUtil.ToAsciiBytes(ClientSigningMagic)));
				}
				else
				{
					keyBytes = Md5(TextUtil.Concat(key, TextUtil.ToAsciiBytes(ServerSigningMagic)));
				}
			}
			else
			{
				keyBytes = null;
			}
			return keyBytes;
		}

		private byte[] GetSealKey(byte[] key, string side)
		{
			if (key == null)
				return null;

			byte[] keyBytes = null;
			// Extended security: the key is cut to 16, 7 or 5 bytes for 128-bit, 56-bit or
			// neither, then hashed with MD5 and the direction's sealing constant. Both directions
			// always yield 16 bytes.
			if ((_negotiatedFlags & FlagExtendedSecurity) == FlagExtendedSecurity)
			{
				if ((Flag128 & _negotiatedFlags) == Flag128)
				{
					keyBytes = key;
				}
				else if ((_negotiatedFlags & Flag56) == Flag56)
				{
					keyBytes = TextUtil.SubArray(key, 0, 7);
				}
				else
				{
					keyBytes = TextUtil.SubArray(key, 0, 5);
				}
				if (side.ToUpper(System.Globalization.CultureInfo.InvariantCulture).Equals("CLIENT"))
				{
					keyBytes = Md5(TextUtil.Concat(keyBytes, TextUtil.ToAsciiBytes(ClientSealingMagic)));
				}
				else
				{
					keyBytes = Md5(TextUtil.Concat(keyBytes, TextUtil.ToAsciiBytes(ServerSealingMagic)));
				}
			}
			else
			{
				// Without extended security the first 8 key bytes are used, with fixed trailing
				// bytes written over them. 56-bit sets byte 7 to 0xa0; otherwise bytes 5..7 become
				// 0xe5, 0x38, 0xb0.
				if ((_negotiatedFlags & Flag56) == Flag56)
				{
					keyBytes = TextUtil.SubArray(key, 0, 8);
					keyBytes[keyBytes.Length - 1] = (byte)0xa0;
				}
				else
				{
					keyBytes = TextUtil.SubArray(key, 0, 8);
					keyBytes[5] = (byte)0xe5;
					keyBytes[6] = (byte)0x38;
					keyBytes[7] = (byte)0xb0;
				}
			}
			return keyBytes;
		}

		/// <summary>
		/// Hash failures, such as an unavailable algorithm, are wrapped into MailException.
		/// </summary>
		private static byte[] Md4(byte[] NThash)
		{
			try
			{
				return CertificateSigner.Hash("md4", NThash);
			}
			catch (Exception e)
			{
				throw new MailException(e, 0, "Could not create MD4 hash.");
			}
		}

		private static byte[] Md5(byte[] data)
		{
			try
			{
				return CertificateSigner.Hash("md5", data);
			}
			catch (Exception e)
			{
				throw new MailException(e, 0, "Could not create MD5 hash.");
			}
		}

		/// <summary>
		/// A new RC4 cipher is set up for each call, so every call begins at the start of the key
		/// stream; the key exchange depends on that.
		/// </summary>
		private byte[] Rc4Encrypt(byte[] key, byte[] inputBytes, int offset, int count)
		{
			try
			{
				CertificateSigner rc4 = new CertificateSigner();
				rc4.Initialize("rc4", key, EnvironmentInfo.EmptyBytes, false, CipherMode.CBC, PaddingMode.None);
				return rc4.TransformFinal(inputBytes, offset, count, true);
			}
			catch (Exception e)
			{
				throw new MailException(e);
			}
		}

		/// <summary>
		/// Spreads 56 key bits over 8 bytes, seven bits in the high part of each byte. The low bit
		/// is then set for odd parity. For example, 7 zero bytes give 8 bytes of 0x01, since each
		/// has no ones in its upper seven bits.
		/// </summary>
		private static byte[] ExpandDesKey(byte[] key56)
		{
			byte[] key = new byte[8];

			key[0] = (byte)(key56[0] & 0xfe);
			key[1] = (byte)(((key56[0] << 7) | ((key56[1] & 0xff) >> 1)) & 0xfe);
			key[2] = (byte)(((key56[1] << 6) | ((key56[2] & 0xff) >> 2)) & 0xfe);
			key[3] = (byte)(((key56[2] << 5) | ((key56[3] & 0xff) >> 3)) & 0xfe);
			key[4] = (byte)(((key56[3] << 4) | ((key56[4] & 0xff) >> 4)) & 0xfe);
			key[5] = (byte)(((key56[4] << 3) | ((key56[5] & 0xff) >> 5)) & 0xfe);
			key[6] = (byte)(((key56[5] << 2) | ((key56[6] & 0xff) >> 6)) & 0xfe);
			key[7] = (byte)((key56[6] << 1) & 0xfe);

			for (int i = 0; i < key.Length; i++)
			{
				byte b = key[i];
				if ((((b >> 7) ^ (b >> 6) ^ (b >> 5) ^ (b >> 4) ^ (b >> 3) ^ (b >> 2) ^ (b >> 1)) & 0x01) == 0)
				{
					key[i] |= 0x01;
				}
			}
			return key;
		}

		private static void DesEncrypt(byte[] key, byte[] inputBytes, byte[] outputBytes, int outputOffset)
		{
			// Weak or semi-weak DES keys produce 8 zero output bytes and no encryption. Otherwise
			// one 8-byte block from the start of inputBytes is ECB-encrypted into outputBytes at
			// outputOffset.
			if (SecureRandomSource.IsWeakKey(key) || SecureRandomSource.IsSemiWeakKey(key))
			{
				for (int i = outputOffset; i < outputOffset + 8; i++)
					outputBytes[i] = 0;
				return;
			}
			try
			{
				CertificateSigner des = new CertificateSigner();
				des.Initialize("des", key, EnvironmentInfo.EmptyBytes, false, CipherMode.ECB, PaddingMode.None);
				byte[] result = des.TransformFinal(inputBytes, 0, 8, true);
				ArrayHelper.Copy(result, 0, outputBytes, outputOffset, result.Length);
			}
			catch (Exception e)
			{
				throw new MailException(e, 0, "Could not DES-encrypt data.");
			}
		}

		private static byte[] CalcResponse(byte[] hash, byte[] challenge)
		{
			// A 16-byte hash is cut into keys of bytes 0..6, bytes 7..13, and bytes 14..15 padded
			// with five zeros. Each key encrypts the challenge, filling offsets 0, 8 and 16
			// (FlagSign) of the 24-byte result.
			byte[] buf = new byte[24];
			byte[] hash0 = TextUtil.SubArray(hash, 0, 7);
			byte[] hash1 = TextUtil.SubArray(hash, 7, 7);
			byte[] hash2 =
				new byte[]
				{
					hash[14], hash[15], (byte)0, (byte)0, (byte)0, (byte)0, (byte)0
				};
			DesEncrypt(ExpandDesKey(hash0), challenge, buf, 0);
			DesEncrypt(ExpandDesKey(hash1), challenge, buf, 8);
			DesEncrypt(ExpandDesKey(hash2), challenge, buf, FlagSign);
			return buf;
		}

		private static string ToUpper(string param)
		{
			return param.ToUpper(System.Globalization.CultureInfo.InvariantCulture);
		}

		private byte[] GetNtHash()
		{
			// Passwords are hashed as UTF-16, so the NT hash is case-sensitive, unlike GetLmHash.
			return Md4(GetBytes(_password, Utf16Charset));
		}

		private static byte[] GetLmHash(string pswd)
		{
			// The password is upper-cased and ASCII-encoded, then cut or zero-padded to 14 bytes
			// in two 7-byte halves. For "abc", the low half is 'A','B','C' and four zeros, and the
			// high half is all zeros.
			byte[] data = GetBytes(pswd.ToUpper(System.Globalization.CultureInfo.InvariantCulture), "US-ASCII");
			byte[] lowKey = new byte[7];
			byte[] highKey = new byte[7];

			int i = 0;
			int len = Math.Min(7, data.Length);
			for (; i < len; i++)
				lowKey[i] = data[i];
			for (; i < 7; i++)
				lowKey[i] = 0;
			len = Math.Min(14, data.Length);
			for (; i < len; i++)
				highKey[i - 7] = data[i];
			for (; i < 14; i++)
				highKey[i - 7] = 0;

			byte[] resultKey = new byte[FlagSign];
			// Each half becomes a DES key that encrypts LmMagic. The two 8-byte results form the
			// 16-byte LM hash.
			DesEncrypt(ExpandDesKey(lowKey), LmMagic, resultKey, 0);
			DesEncrypt(ExpandDesKey(highKey), LmMagic, resultKey, 8);

			return resultKey;
		}

		private static byte[] CalcV2Response(byte[] key, byte[] clientChallenge, byte[] serverChallenge)
		{
			// Returns HMAC-MD5 of server challenge followed by client data, with the client data
			// appended. An 8-byte client challenge gives 24 bytes; a blob gives 16 bytes plus the
			// blob.
			byte[] temp = new byte[serverChallenge.Length + clientChallenge.Length];
			ArrayHelper.Copy(serverChallenge, 0, temp, 0, serverChallenge.Length);
			ArrayHelper.Copy(clientChallenge, 0, temp, serverChallenge.Length, clientChallenge.Length);

			byte[] test = CertificateSigner.Hmac("hmacmd5", key, temp);

			byte[] result = new byte[test.Length + clientChallenge.Length];
			ArrayHelper.Copy(test, 0, result, 0, test.Length);
			ArrayHelper.Copy(clientChallenge, 0, result, test.Length, clientChallenge.Length);
			return result;
		}

		private static string ToHexDump(byte[] data)
		{
			// Null and empty data print as an empty string.
			if (data == null || data.Length == 0)
				return "";
			return TextUtil.ToText(TextUtil.ToHex(data, false));
		}

		/// <summary>
		/// Sorts the token by its first bytes: the NTLM signature, a first byte with both 0x40 and
		/// 0x20 bits set (GSS-API), or unknown. Parse errors are caught and logged, and the raw hex
		/// dump is still appended at the end. A null buffer or an empty token returns early.
		/// </summary>
		internal static void LogToken(byte[] data, TextBuffer sb)
		{
			if (sb == null)
				return;
			if (data == null || data.Length == 0)
			{
				sb.Append("Token is empty.").Append("\r\n");
				return;
			}

			if (ByteBuffer.HasPrefix(data, TextUtil.ToAsciiBytes(NtlmSignature)))
			{
				sb.Append("Found NTLM token:").Append("\r\n");
				sb.Append("\tLength: ").AppendValue(data.Length).Append("\r\n");
				try
				{
					PacketBuffer buffer = new AlternatePacketBuffer(data);
							
					string signature = buffer.ReadCString();
					int messageType = buffer.ReadInt32();
					
					sb.Append("\tNTLMSSP Signature: " + signature).Append("\r\n");
					// Challenge layout: target name descriptor, flags, challenge, reserved bytes,
					// then the optional target information descriptor and version, in the order
					// CreateAuthenticateMessage reads them.
					if (messageType == 2)
					{
						sb.Append("\tNTLM Message Type: Challenge").Append("\r\n");

						int targetLen = buffer.ReadInt16();
						int targetMax = buffer.ReadInt16();

						int targetOffset = buffer.ReadInt32();
						int challengeFlags = buffer.ReadInt32();
						
						sb.Append("\t").Append(FlagsToString(challengeFlags)).Append(EnvironmentInfo.NewLineString);

						string charset = AsciiCharset;
						if ((challengeFlags & FlagUnicode) == FlagUnicode)
							charset = Utf16Charset;

						LogString("Target Name: ", buffer, targetOffset, targetLen, targetMax, charset, sb);

						byte[] challenge = buffer.ReadBytes(8);
						sb.Append("\tChallenge: ").Append(TextUtil.ToText(CryptoEngine.EncodeHex(challenge, true))).Append("\r\n");

						byte[] reserved = buffer.ReadBytes(8);
						sb.Append("\tReserved: ").Append(TextUtil.ToText(CryptoEngine.EncodeHex(reserved, true))).Append("\r\n");

						if ((challengeFlags & FlagTargetInfo) == FlagTargetInfo) {
							int infoLen = buffer.ReadInt16();
							int len = buffer.ReadInt16();

							int ofs = buffer.ReadInt32();

							if (infoLen > 0) {
								// Reads the smaller of the two declared lengths so that mismatched
								// descriptor values read no further than either declares.
								byte[] avPairs = buffer.GetBytes(ofs, infoLen < len ? infoLen : len);
								sb.Append("\tTarget Information: ");

								PacketBuffer avPairsBuff = new AlternatePacketBuffer(avPairs);
								
								AvPair pair = new AvPair(avPairsBuff);
								while (pair.Id != AvId.MsvAvEOL) {
									sb.Append("Type: ");
									switch (pair.Id) {
									case AvId.MsvAvNbComputerName:
										sb.Append("1 (Server name)");
										break;

									case AvId.MsvAvNbDomainName:
										sb.Append("2 (Domain name)");
										break;

									case AvId.MsvAvDnsComputerName:
										sb.Append("3 (DNS server name)");
										break;

									case AvId.MsvAvDnsDomainName:
										sb.Append("4 (DNS domain name)");
										break;

									case AvId.MsvAvTimestamp:
										sb.Append("7 (Timestamp)");
										break;

									default:
										sb.AppendValue(pair.Id);
										break;
									}

									string value = TextUtil.DecodeString(pair.Value, Utf16Charset);
									if (pair.Id == AvId.MsvAvTimestamp) {
										// The timestamp is read from the serialized pair after its
										// 4-byte id and length. It is turned back to milliseconds
										// by dividing by 10000 and subtracting the constant
										// CreateNtlmV2Blob adds.
										PacketBuffer timeBuffer = new AlternatePacketBuffer(pair.ToBytes());
										timeBuffer.ReadBytes(4); // Pair id and length
										
										long unixTime = timeBuffer.ReadInt64();
										
										unixTime = (unixTime / 10000) - 11644473600000L;
										
										value = new DateFormatter(unixTime).ToString();
									}
									sb.Append(", Data: ").Append(value);
									sb.Append("\t");
									pair = new AvPair(avPairsBuff);
								}
								sb.Append("\r\n");
							}
						}

						if ((challengeFlags & FlagVersion) == FlagVersion)
						{
							LogVersion(buffer, sb);
						}
					}
					else if (messageType == NegotiateMessageType)
					{
						sb.Append("\tNTLM Message Type: Negotiate").Append("\r\n");
						// In a negotiate message the flags directly follow the type. The domain
						// and workstation descriptors come next, and are parsed only when the
						// message is longer than 16 bytes.
						int flags = buffer.ReadInt32();
						sb.Append("\t").Append(FlagsToString(flags)).Append(EnvironmentInfo.NewLineString);

						if (buffer.GetLength() > 16) {
							int LenDomn = buffer.ReadInt16();
							int AllocDomn = buffer.ReadInt16();
							int OffDomn = buffer.ReadInt32();
							int LowOffDomn = OffDomn;

							int LenWs = buffer.ReadInt16();
							int AllocWs = buffer.ReadInt16();
							int OffWs = buffer.ReadInt32();

							if (LowOffDomn > OffWs)
								LowOffDomn = OffWs;

							// A version block is assumed when unread header bytes remain before
							// the lowest payload offset. With zero offsets (no payloads), any
							// remaining bytes count as the version block.
							if (buffer.GetPosition() < LowOffDomn || LowOffDomn <= 0 && buffer.GetRemaining() > 0)
							{
								LogVersion(buffer, sb);
							}

							LogString("Supplied Domain", buffer, OffDomn, LenDomn, AllocDomn, AsciiCharset, sb);
							LogString("Supplied Workstation", buffer, OffWs, LenWs, AllocWs, AsciiCharset, sb);
						}
					}
					else if (messageType == 3)
					{
						sb.Append("\tNTLM Message Type: Authenticate").Append("\r\n");

						// The five descriptors are read in wire order while tracking the lowest
						// payload offset, which marks where the fixed header ends.
						int lmAlloc = buffer.ReadInt16();
						int lmMax = buffer.ReadInt16();
						int lmOffset = buffer.ReadInt32();
						int lowOffset = lmOffset;

						int ntAlloc = buffer.ReadInt16();
						int ntMax = buffer.ReadInt16();
						int ntOffset = buffer.ReadInt32();

						if (lowOffset > ntOffset)
							lowOffset = ntOffset;

						int domOffset = buffer.ReadInt16();
						int domLen = buffer.ReadInt16();
						int domOff = buffer.ReadInt32();

						if (lowOffset > domOff)
							lowOffset = domOff;

						int userOffset = buffer.ReadInt16();
						int userLen = buffer.ReadInt16();
						int userOff = buffer.ReadInt32();

						if (lowOffset > userOff)
							lowOffset = userOff;

						int wsOffset = buffer.ReadInt16();
						int wsLen = buffer.ReadInt16();
						int wsOff = buffer.ReadInt32();

						if (lowOffset > wsOff)
							lowOffset = wsOff;

						int sessMax = 0;
						int sessAlloc = 0;
						int sessOffset = 0;
						int flags = 0;
						
						// The session key descriptor, flags and version are optional here. Each is
						// read only while the position is still below the lowest payload offset,
						// or when there are no payload offsets and bytes remain.
						if (buffer.GetPosition() < lowOffset || lowOffset <= 0 && buffer.GetRemaining() > 0) {
							sessMax = buffer.ReadInt16();
							sessAlloc = buffer.ReadInt16();
							sessOffset = buffer.ReadInt32();
							flags = buffer.ReadInt32();
							sb.Append("\t").Append(FlagsToString(flags)).Append(EnvironmentInfo.NewLineString);

							if (buffer.GetPosition() < lowOffset || lowOffset <= 0 && buffer.GetRemaining() > 0) {
								LogVersion(buffer, sb);
							}
						}
                        
						// If no flags were read, flags stays 0 and the strings are decoded as
						// ASCII.
						string charset = AsciiCharset;
						
						if ((flags & FlagUnicode) == FlagUnicode)
							charset = Utf16Charset;

						LogString("Domain Name", buffer, domOff, domOffset, domLen, charset, sb);
						LogString("User", buffer, userOff, userOffset, userLen, charset, sb);
						LogString("Workstation", buffer, wsOff, wsOffset, wsLen, charset, sb);
						LogBytes("LM/LMv2 Response", buffer, lmOffset, lmAlloc, lmMax, sb);
						LogBytes("NTLM/NTLMv2 Response", buffer, ntOffset, ntAlloc, ntMax, sb);
						LogBytes("Session Key", buffer, sessOffset, sessMax, sessAlloc, sb);
					}
				}
				catch (Exception e)
				{
					sb.Append("Log token error: " + MailException.GetMessage(e)).Append("\r\n");
				}
			}
			else if ((data[0] & 0x60) == 0x60)
			{
				sb.Append("Found GSS-API token:").Append("\r\n");
				try
				{
					Asn1Detector node = new Asn1Detector(data);
					node.Enter();
					string oid = node.ReadOid();
					sb.Append("\tOID: ").Append(oid).Append("\r\n");

					// Only SPNEGO tokens are described further. Tag 0xA0 is the init token, and
					// 0xA1 is reported as a response without detail.
					if (oid != null && oid.Equals("1.3.6.1.5.5.2"))
					{
						sb.Append("\tFound SPNEGO token. ");

						node = node.ReadNode();

						if (node.GetTag() == 0xA0)
						{
							sb.Append("Init token (NegTokenInit):").Append("\r\n");

							node = node.ReadNode();

							while (!node.IsEnd())
							{
								Asn1Detector child =  node.ReadNode();

								// Inside the init token, 0xA0 holds the list of mechanism OIDs and
								// 0xA2 the mechanism token. Other children are skipped.
								if (child.GetTag() == 0xA0)
								{
									sb.Append("\t\tFound mech types: ").Append("\r\n");

									child = child.ReadNode();

									while (!child.IsEnd())
									{
										sb.Append("\t\t\t").Append(child.ReadOid()).Append("\r\n");
									}
								}
								else if (child.GetTag() == 0xA2)
								{
									byte[] mechToken = child.GetContent();

									sb.Append("\t\tFound mech token, length is ").AppendValue(mechToken.Length).Append(".");

									if (mechToken.Length != 0 && (mechToken[0] & 0x60) == 0x60)
									{
										Asn1Detector mechNode = new Asn1Detector(mechToken);
										mechNode.Enter();
										string mechOid = mechNode.ReadOid();
										if (mechOid != null && mechOid.Equals("1.2.840.113554.1.2.2"))
										{
											sb.Append(" Kerberos ");

											// After the mechanism OID come two bytes of token
											// type. The first selects request (1), reply (2) or
											// error (3), and the second is read and ignored.
											int tokenType = mechNode.ReadByte();
											mechNode.ReadByte();
											if (tokenType == 1)
											{
												sb.Append("KRB_AP_REQ token:").Append("\r\n");
												LogKerberosToken(mechNode, sb, "\t\t\t");
											}
											else if (tokenType == 2)
											{
												sb.Append("KRB_AP_REP token:").Append("\r\n");
												LogKerberosToken(mechNode, sb, "\t\t\t");
											}
											else if (tokenType == 3)
											{
												sb.Append("KRB_ERROR token:").Append("\r\n");
												LogKerberosToken(mechNode, sb, "\t\t\t");
											}
											else
											{
												sb.Append("Unknown type(").AppendValue(tokenType).Append(")").Append("\r\n");
											}
										}
										else
										{
											sb.Append("\t\tUnknown mech token, OID is ").Append(mechOid).Append("\r\n");
										}
									}
									else
									{
										sb.Append("\r\n");
									}
								}
							}
						}
						else if (node.GetTag() == 0xA1)
						{
							sb.Append("Response token (NegTokenTarg).").Append("\r\n");
						}
						else
						{
							sb.Append("Unknown token type (").AppendValue(node.GetTag()).Append(").").Append("\r\n");
						}
					}
					else
					{
						sb.Append("Unknown token OID.");
					}
				}
				catch (Exception e)
				{
					sb.Append("Log token error: " + MailException.GetMessage(e)).Append("\r\n");
				}
			}
			else
			{
				sb.Append("Unknown token type.").Append("\r\n");
			}

			sb.Append("\tRaw Data: ").Append(ToHexDump(data)).Append("\r\n");
		}

		/// <summary>
		/// Consumes exactly the 8 bytes WriteVersion produces, so the reader lands on the field
		/// that follows.
		/// </summary>
		private static void LogVersion(PacketBuffer header, TextBuffer sb)
		{
			sb.Append("\tOS Version: Version ");
			sb.AppendNumber(header.ReadByte());
			sb.AppendChar('.');
			sb.AppendNumber(header.ReadByte());
			sb.Append(" (Build ");
			sb.AppendValue(header.ReadInt16());
			sb.Append("); ");
			header.ReadBytes(3); // Reserved
			sb.Append("NTLM Current Revision ");
			sb.AppendNumber(header.ReadByte()).Append("\r\n");
		}

		private static void LogString(string caption, PacketBuffer mem, int ofs, int len, int mstLen, string charset, TextBuffer sb)
		{
			// A zero or negative length writes nothing. Otherwise the smaller of the two lengths
			// is read from the given offset.
			if (len > 0)
			{		
				byte[] target = mem.GetBytes(ofs, len < mstLen ? len : mstLen);
				sb.Append("\t" + caption + ": ").Append(GetString(target, charset)).Append("\r\n");
			}
		}

		private static void LogBytes(string caption, PacketBuffer mem, int ofs, int len, int mstLen, TextBuffer sb)
		{
			if (len > 0)
			{		
				byte[] target = mem.GetBytes(ofs, len < mstLen ? len : mstLen);
				sb.Append("\t" + caption + ": ").Append(TextUtil.ToText(TextUtil.FormatHex(8, target, true))).Append("\r\n");
			}
		}

		private static void LogKerberosToken(Asn1Detector node, TextBuffer sb, string indent)
		{
			if (node == null || sb == null)
				return;
			if (indent == null)
				indent = "";
			// Enters the message sequence and reads protocol version and message type. Full detail
			// is printed for type 14; type 30 is named, and other types are shown as numbers.
			node = node.ReadNode();
			node.Enter();
			Asn1Detector item = node.ReadNode();
			sb.Append(indent).Append("Pvno : ").AppendValue(item.ReadInt()).Append("\r\n");
			item = node.ReadNode();
			int msgType = item.ReadInt();
			sb.Append(indent).Append("NSG Type : ");
			if (msgType == 14) // AP-REQ
			{
				sb.Append("AP-REQ (14)").Append("\r\n");

				// APOptions is bit mask
				item = node.ReadNode();
				sb.Append(indent).Append("APOptions: ");
				byte[] apOption = item.GetContent();
				// APOptions is a bit string whose content ends in a 4-byte mask. The byte four
				// from the end is the first mask byte, and its 0x40 and 0x20 bits are printed as
				// the two named options.
				if (apOption != null && apOption.Length >= 4)
				{
					sb.Append("use-session-key(").Append((apOption[apOption.Length - 4] & 0x40) == 0x40 ? "1" : "0").Append(") ");
					sb.Append("mutual-required(").Append((apOption[apOption.Length - 4] & 0x20) == 0x20 ? "1" : "0").Append(") ");
					sb.Append(TextUtil.ToText(TextUtil.FormatHex(8, apOption, true))).Append("\r\n");
				}
				else
				{
					sb.Append("Unknown").Append("\r\n");
				}

				// Ticket
				item = node.ReadNode();
				// Walks the ticket's version, realm and principal name type, then prints each name
				// component until the name sequence ends.
				Asn1Detector ticket = item.ReadNode();
				ticket.Enter();
				item = ticket.ReadNode();
				sb.Append(indent).Append("Ticket: ").Append("\r\n");
				sb.Append(indent).Append("\tTkt-vno: ").AppendValue(item.ReadInt()).Append("\r\n");
				item = ticket.ReadNode();
				sb.Append(indent).Append("\tRealm: ").Append(TextUtil.BytesToString(item.GetContent())).Append("\r\n");
				item = ticket.ReadNode();
				item.Enter();
				sb.Append(indent).Append("\tPrincipal Name: type(").AppendValue(item.ReadNode().ReadInt()).Append(")").Append("\r\n");
				item = item.ReadNode();
				item.Enter();
				while (!item.IsEnd())
				{
					sb.Append(indent).Append("\t\tName: ").Append(TextUtil.BytesToString(item.ReadNode().GetContent())).Append("\r\n");
				}

				// Authenticator
				item = node.ReadNode();
				// Only the encryption type of the authenticator is printed; its encrypted content
				// is not read.
				item = item.ReadNode();
				item.Enter();
				sb.Append(indent).Append("Authenticator Encryption Type: ").AppendValue(item.ReadInt()).Append("\r\n");
			}
			else if (msgType == 30) // KDC-ERROR
			{
				sb.Append("KRB-ERROR (30)").Append("\r\n");
			}
			else
			{
				sb.Append("Unknown (").AppendValue(msgType).Append(")").Append("\r\n");
			}
		}
		/// <summary>
		/// Names each set bit, highest first, joined by '|'. The whole word is printed first in
		/// hex, as "Flags: &lt;hex&gt;(names)".
		/// </summary>
		private static string FlagsToString(int flags)
		{
			TextBuffer sb = new TextBuffer();
			if ((flags & Flag56) != 0)
			{
				sb.Append("56BitEncryption|");
			}
			if ((flags & FlagKeyExchange) != 0)
			{
				sb.Append("ExplicitKeyExchange|");
			}
			if ((flags & Flag128) != 0)
			{
				sb.Append("128BitSessionKey|");
			}
			if ((flags & FlagReserved1) != 0)
			{
				sb.Append("Reserved1|");
			}
			if ((flags & FlagReserved2) != 0)
			{
				sb.Append("Reserved2|");
			}
			if ((flags & FlagReserved3) != 0)
			{
				sb.Append("Reserved3|");
			}
			if ((flags & FlagVersion) != 0)
			{
				sb.Append("VersionNumber|");
			}
			if ((flags & FlagReserved4) != 0)
			{
				sb.Append("Reserved4|");
			}
			if ((flags & FlagTargetInfo) != 0)
			{
				sb.Append("TargetInfo|");
			}
			if ((flags & FlagNonNtSessionKey) != 0)
			{
				sb.Append("NonNTSessionKey|");
			}
			if ((flags & FlagReserved5) != 0)
			{
				sb.Append("Reserved5|");
			}
			if ((flags & FlagIdentify) != 0)
			{
				sb.Append("IdentityLevelToken|");
			}
			if ((flags & FlagExtendedSecurity) != 0)
			{
				sb.Append("ExtendedSessionSecurity|");
			}
			if ((flags & FlagReserved6) != 0)
			{
				sb.Append("Reserved6|");
			}
			if ((flags & FlagTargetTypeServer) != 0)
			{
				sb.Append("TargetTypeServer|");
			}
			if ((flags & FlagTargetTypeDomain) != 0)
			{
				sb.Append("TargetTypeDomain|");
			}
			if ((flags & FlagAlwaysSign) != 0)
			{
				sb.Append("AlwaysSign|");
			}
			if ((flags & FlagReserved7) != 0)
			{
				sb.Append("Reserved7|");
			}
			if ((flags & FlagOemWorkstation) != 0)
			{
				sb.Append("OEMWorkstationSupplied|");
			}
			if ((flags & FlagOemDomain) != 0)
			{
				sb.Append("OEMDomainSupplied|");
			}
			if ((flags & FlagAnonymous) != 0)
			{
				sb.Append("Anonymous|");
			}
			if ((flags & FlagLocalCall) != 0)
			{
				sb.Append("Reserved9|");
			}
			if ((flags & FlagNtlm) != 0)
			{
				sb.Append("NTLM|");
			}
			if ((flags & FlagNtOnlySessionKey) != 0)
			{
				sb.Append("Reserved9|");
			}
			if ((flags & FlagLmKey) != 0)
			{
				sb.Append("LMKey|");
			}
			if ((flags & FlagDatagram) != 0)
			{
				sb.Append("Datagram|");
			}
			if ((flags & FlagSeal) != 0)
			{
				sb.Append("Seal|");
			}
			if ((flags & FlagSign) != 0)
			{
				sb.Append("Sign|");
			}
			if ((flags & FlagReserved10) != 0)
			{
				sb.Append("Reserved10|");
			}
			if ((flags & FlagRequestTarget) != 0)
			{
				sb.Append("RequestTarget|");
			}
			if ((flags & FlagOem) != 0)
			{
				sb.Append("OEM|");
			}
			if ((flags & FlagUnicode) != 0)
			{
				sb.Append("Unicode");
			}

			string temp = sb.GetText();
			if (temp.EndsWith("|", StringComparison.Ordinal))
				temp = TextUtil.SubstringFrom(temp, temp.Length - 1);
			return "Flags: " + TextUtil.ToHexString(flags) + "(" + temp + ")";
		}
	}
}
