/*
 * Runs a TCP listener whose accepted sockets each become a per-connection object, stored in a
 * concurrent dictionary under a generated id string and served on its own background thread. An
 * incoming socket is admitted only while the connection count is below the cap and the address
 * passes the blocked and allowed client lists, and the owner's event handler may still change that
 * verdict. Each new connection receives a copy of the server's settings before it is registered.
 * Per-connection operations look the connection up by id and forward to it, while events raised
 * for connections are passed on to the owner's handlers. DisconnectAllAsync stops listening,
 * closes every entry and waits until the dictionary is empty.
 */
using Common;
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Globalization;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;

namespace TlsHandshake
{
	internal class TcpServer : ServerBase
	{
		/// <summary>
		/// Error code thrown by GetConnection when an id has no entry in the connection table.
		/// </summary>
		public const int InvalidConnectionCode = 126;

		public const int StatusCodeReady = 105;

		public const int StatusCodeClosed = 108;

		// The send buffer size set on newer systems (the sync engines' WebSocketFrame.DefaultBufferSize).
		private const int DefaultBufferSize = 131072;

		/// <summary>
		/// Re-entry guard for DisconnectAllAsync. It is cleared in that method's finally block and
		/// by InitializeDefaults.
		/// </summary>
		private bool disconnecting;

		/// <summary>
		/// Returned by IsSecure and handed to each accepted connection through
		/// OnCertificateChanged.
		/// </summary>
		protected internal bool useSecureConnection;

		/// <summary>
		/// Set only when the owner implements IConnectionEventSink. While it is null, the SSL
		/// notification methods at the end of the class do nothing.
		/// </summary>
		protected internal IConnectionEventSink SslHandler;

		/// <summary>
		/// Passed to ToggleAsync on every accepted connection.
		/// </summary>
		private bool localOnly;

		/// <summary>
		/// Copied into each new connection through SetTimeout8.
		/// </summary>
		private int logLevel;

		/// <summary>
		/// Copied into each new connection through SetRetryCount2.
		/// </summary>
		private int defaultConnectionTimeout;

		/// <summary>
		/// Becomes each new connection's buffer timeout, which DelayAsync checks before ticking
		/// that connection.
		/// </summary>
		private int defaultIdleTimeout;

		/// <summary>
		/// Set only when the owner implements ITcpServerEvents. Every Request and Notify method
		/// skips the call when it is null.
		/// </summary>
		private ITcpServerEvents eventSink;

		/// <summary>
		/// Connection cap. A socket is refused once the count equals it: with a cap of 100000 and
		/// 100000 entries, the test 100000 &lt; 100000 is false.
		/// </summary>
		protected internal int maxConnections = 100000;

		/// <summary>
		/// Given to every connection built by CreateConnection through SetCertValidator.
		/// InitializeDefaults replaces it with a fresh instance.
		/// </summary>
		protected internal ConnectionSettings3 serverSettings = new ConnectionSettings3();

		/// <summary>
		/// Read and set through the "PreferredDHGroupBits" option, and copied into the
		/// receiveBufferSize field of each accepted connection.
		/// </summary>
		private int preferredDhGroupBits = 2048;

		/// <summary>
		/// Maps connection id strings to ProxyTunnel objects. Entries are added in
		/// AcceptSocketAsync and removed by CloseAsync, or by RemoveConnectionAsync when the status
		/// is nonzero.
		/// </summary>
		public ConcurrentDictionary<object, object> connections = new ConcurrentDictionary<object, object>();

		/// <summary>
		/// Holds one entry per RemoveConnectionAsync call made with status 0. DisconnectAllAsync
		/// waits until its count reaches the number of connections, and CloseAsync takes one entry
		/// per close.
		/// </summary>
		public ConcurrentBag<object> pendingRemovals = new ConcurrentBag<object>();

		/// <summary>
		/// Passed to each new connection through SetOutboundData.
		/// </summary>
		private byte[] certificate = LicenseChecker.Empty;

		/// <summary>
		/// Read and set through the "MaxLineLength" or "DefaultMaxLineLength" option, and passed to
		/// connections through SetSendTimeout.
		/// </summary>
		private int defaultMaxLineLength = 2048;

		/// <summary>
		/// Comma-separated client patterns. "*", null or a blank value admits every address.
		/// </summary>
		private string allowedClients = "*";

		/// <summary>
		/// Comma-separated client patterns. An empty value blocks nobody. The field is read and
		/// written under SyncRoot.
		/// </summary>
		private string blockedClients = "";

		/// <summary>
		/// The event sink is captured first, then the defaults are applied. The SSL branch comes
		/// after InitializeDefaults, so its SetUseSni(false) and SetIpVersion(3) are not
		/// overwritten by the defaults. A MailException from SetIpVersion is swallowed, which
		/// leaves the earlier IP version in place.
		/// </summary>
		public TcpServer(object owner, object context)
			: base(owner, context)
		{
			if (owner is ITcpServerEvents)
			{
				eventSink = (ITcpServerEvents)owner;
			}
			InitializeDefaults();
			if (owner is IConnectionEventSink)
			{
				SslHandler = (IConnectionEventSink)owner;
				SetUseSni(false);
				try
				{
					SetIpVersion(3);
				}
				catch (MailException)
				{
				}
			}
		}

		/// <summary>
		/// Only restores defaults. That includes swapping in an empty connection dictionary, after
		/// which GetConnection no longer finds ids that were registered earlier.
		/// </summary>
		public override async Task ConnectAsync()
		{
			InitializeDefaults();
		}

		/// <summary>
		/// Shared by the constructor and ConnectAsync. The idle timeout and priority values are set
		/// only when the OS major version is 6 or higher; otherwise they keep whatever the base
		/// class holds.
		/// </summary>
		private void InitializeDefaults()
		{
			maxConnections = 100000;
			disconnecting = false;
			useSecureConnection = false;
			serverSettings = new ConnectionSettings3();
			SetUseServerName(false);
			SetSslOptions(3072);
			preferredDhGroupBits = 2048;
			connections = new ConcurrentDictionary<object, object>();
			pendingRemovals = new ConcurrentBag<object>();
			certificate = LicenseChecker.Empty;
			localOnly = false;
			logLevel = 0;
			defaultConnectionTimeout = 0;
			defaultMaxLineLength = 2048;
			SetTimeout8(0);
			if (EnvironmentInfo.GetOsMajorVersion() >= 6)
			{
				SetIdleTimeout(65536);
				SetPriority(DefaultBufferSize);
			}
			exclusiveAddress = false;
		}

		/// <summary>
		/// When the GUI becomes available and the object is not disposed, this blocks until every
		/// connection is closed, then passes the flag to the base.
		/// </summary>
		public override void OnGuiAvailable(bool enabled)
		{
			if (enabled && !IsDisposed)
			{
				SyncExtensions.WaitSync(DisconnectAllAsync());
			}
			base.OnGuiAvailable(enabled);
		}

		/// <summary>
		/// This method and the forwarding methods below look up the connection by id and delegate
		/// to it, so an unknown id throws MailException 126 before any work is done.
		/// </summary>
		public virtual async Task SetTagAsync(object connectionId, string value)
		{
			await GetConnection(connectionId).AuthenticateAsync(value).ConfigureAwait(false);
		}

		public async Task ApplyOptionsAsync(object connectionId, StreamAdapter adapter)
		{
			await GetConnection(connectionId).SetCredentialsAsync(adapter).ConfigureAwait(false);
		}

		public async Task SendDataAsync(object connectionId, byte[] data)
		{
			await GetConnection(connectionId).WriteAsync2(data).ConfigureAwait(false);
		}

		public async Task SendRawAsync(object connectionId, byte[] data)
		{
			await GetConnection(connectionId).SendBytesAsync(data).ConfigureAwait(false);
		}

		public async Task SendSegmentAsync(object connectionId, byte[] data, int offset, int count)
		{
			await GetConnection(connectionId).SendBufferAsync(data, offset, count).ConfigureAwait(false);
		}

		public virtual async Task SendStringAsync(object connectionId, string text)
		{
			// Encodes the text with the server charset and sends it through SendRawAsync, without
			// adding a line terminator.
			await SendRawAsync(connectionId, StringUtil._3hh(text, GetCharset())).ConfigureAwait(false);
		}

		/// <summary>
		/// Makes the same LoginAsync call as ConfigureConnectionAsync.
		/// </summary>
		public async Task SetOptionsAsync(object connectionId, StreamAdapter adapter)
		{
			await GetConnection(connectionId).LoginAsync(adapter).ConfigureAwait(false);
		}

		public async Task SendLineAsync(object connectionId, string line)
		{
			// Appends CRLF before encoding and writes through WriteAsync2 rather than
			// SendBytesAsync. In a single-byte charset, "QUIT" becomes 6 bytes.
			await GetConnection(connectionId).WriteAsync2(StringUtil._3hh(line + "\r\n", GetCharset())).ConfigureAwait(false);
		}

		public async Task ConfigureConnectionAsync(object connectionId, StreamAdapter adapter)
		{
			await GetConnection(connectionId).LoginAsync(adapter).ConfigureAwait(false);
		}

		public async Task SetTimeoutAsync(object connectionId, int value)
		{
			// The value is handed unchanged to the connection's DelayAsync2.
			await GetConnection(connectionId).DelayAsync2(value).ConfigureAwait(false);
		}

		public async Task ResetConnectionAsync(object connectionId)
		{
			await GetConnection(connectionId).DisconnectAsync().ConfigureAwait(false);
		}

		public async Task ActivateAsync(object connectionId)
		{
			await GetConnection(connectionId).FlushAsync().ConfigureAwait(false);
		}

		/// <summary>
		/// Ticks the base class, then every connection whose buffer timeout is positive. The
		/// dictionary reference is taken once, so a swap by InitializeDefaults during the loop does
		/// not affect this pass. Entries removed meanwhile come back null and are skipped.
		/// </summary>
		internal override async Task DelayAsync(int elapsed)
		{
			await base.DelayAsync(elapsed).ConfigureAwait(false);
			ConcurrentDictionary<object, object> snapshot = connections;
			IEnumerator enumerator = NetworkHelpers.GetKeysEnumerator(snapshot);
			while (enumerator.MoveNext())
			{
				object key = enumerator.Current;
				ProxyTunnel connection = (ProxyTunnel)NetworkHelpers.DictionaryGet<object, object>(snapshot, key);
				if (connection != null && connection.GetBufferTimeout() > 0)
				{
					await connection.DelayAsync(elapsed).ConfigureAwait(false);
				}
			}
		}

		public virtual async Task DisconnectAsync(object connectionId)
		{
			// Calls the connection's ConnectAsync with false.
			await GetConnection(connectionId).ConnectAsync(false).ConfigureAwait(false);
		}

		/// <summary>
		/// Unlike its neighbours, this takes the id as a string.
		/// </summary>
		public async Task CloseSessionAsync(string connectionId)
		{
			await GetConnection(connectionId).InterruptInternalAsync().ConfigureAwait(false);
		}

		/// <summary>
		/// Same as DisconnectAllAsync. It closes connections and stops listening.
		/// </summary>
		public async Task StopAsync()
		{
			await DisconnectAllAsync().ConfigureAwait(false);
		}

		public async Task StartAsync()
		{
			await ListenAsync(true).ConfigureAwait(false);
		}

		public async Task StopListeningAsync()
		{
			await ListenAsync(false).ConfigureAwait(false);
		}

		/// <summary>
		/// A call made while another is running returns at once, without waiting for that run to
		/// finish.
		/// </summary>
		public virtual async Task DisconnectAllAsync()
		{
			if (disconnecting)
			{
				return;
			}
			disconnecting = true;
			try
			{
				// Failing to stop the listener does not prevent the connections from being closed.
				await ListenAsync(false).ConfigureAwait(false);
			}
			catch (MailException)
			{
			}
			try
			{
				// Repeatedly awaits base.StartAsync until pendingRemovals holds as many entries as
				// there are connections. With 3 connections and 1 pending entry, it loops until 3
				// are pending.
				while (pendingRemovals.Count < NetworkHelpers.GetCount(connections))
				{
					await base.StartAsync().ConfigureAwait(false);
				}
				IEnumerator enumerator = NetworkHelpers.GetKeysEnumerator(connections);
				while (enumerator.MoveNext())
				{
					object key = enumerator.Current;
					object value = null;
					connections.TryGetValue(key, out value);
					if (value != null)
					{
						// Entries removed since the key enumeration started return null from
						// TryGetValue and are skipped.
						await (value as ProxyTunnel).ConnectInternalAsync(false, false);
					}
				}
				// Keeps pumping base.StartAsync until CloseAsync or RemoveConnectionAsync has
				// removed every entry.
				while (NetworkHelpers.GetCount(connections) > 0)
				{
					await base.StartAsync().ConfigureAwait(false);
				}
				pendingRemovals.ClearBag();
			}
			finally
			{
				// Runs even when an error is thrown, so a later call is not locked out.
				disconnecting = false;
			}
		}

		public async Task ResumeConnectionAsync(object connectionId)
		{
			ProxyTunnel connection = GetConnection(connectionId);
			await connection.ResetAsync().ConfigureAwait(false);
		}

		public async Task CloseConnectionAsync(object connectionId)
		{
			await GetConnection(connectionId).CloseAsync4().ConfigureAwait(false);
		}

		public void SetSecure(bool value)
		{
			useSecureConnection = value;
		}

		public override bool IsSecure()
		{
			return useSecureConnection;
		}

		/// <summary>
		/// Each recognised key is either a query (IsFlag), which returns the current value as text,
		/// or an assignment, which applies the value and returns "". Keys that are not handled here
		/// fall through to the base class.
		/// </summary>
		protected internal override async Task<string> ProcessOptionAsync(ConfigEntry entry)
		{
			if (entry.KeyEquals("MaxConnections"))
			{
				if (entry.IsFlag())
				{
					return GetMaxConnections().ToString() ?? "";
				}
				SetMaxConnections(entry.GetInt());
				return "";
			}
			if (entry.KeyEquals("MaxLineLength") || entry.KeyEquals("DefaultMaxLineLength"))
			{
				if (entry.IsFlag())
				{
					return GetDefaultMaxLineLength().ToString() ?? "";
				}
				SetDefaultMaxLineLength(entry.GetInt());
				return "";
			}
			if (entry.KeyEquals("PreferredDHGroupBits"))
			{
				if (entry.IsFlag())
				{
					return preferredDhGroupBits.ToString() ?? "";
				}
				preferredDhGroupBits = entry.GetInt();
				return "";
			}
			if (entry.KeyEquals("SSLProvider"))
			{
				if (entry.IsFlag())
				{
					return GetEffectiveProviderName() ?? "";
				}
				SetProviderNameChecked(entry.GetValue());
				return "";
			}
			if (entry.KeyEquals("SSLCipherStrength"))
			{
				if (entry.IsFlag())
				{
					// This key reads GetTimeout2 and writes SetTimeout4.
					return GetTimeout2().ToString() ?? "";
				}
				SetTimeout4(entry.GetInt());
				return "";
			}
			if (entry.KeyEquals("SSLEnabledProtocols"))
			{
				if (entry.IsFlag())
				{
					return GetSslOptions().ToString() ?? "";
				}
				SetSslOptions(entry.GetInt());
				return "";
			}
			if (entry.KeyEquals("SSLEnabledCipherSuites") || entry.KeyEquals("DefaultSSLEnabledCipherSuites"))
			{
				// When bracket text is present it is used as a connection id, and the call throws
				// MailException 126 if that id is unknown. Without bracket text, the server's
				// allowed-hosts value is read or set using the raw value.
				if (!StringUtil.IsNullOrEmpty(entry.GetBracketText()))
				{
					SslConnection connection = (SslConnection)(object)GetConnection(entry.GetBracketText());
					if (entry.IsFlag())
					{
						return connection.GetLogName();
					}
					connection.LogMessage(entry.GetValue());
					return "";
				}
				if (entry.IsFlag())
				{
					return GetAllowedHosts();
				}
				SetAllowedHosts(entry.GetRawValue());
				return "";
			}
			if (entry.KeyEquals("SSLSecurityFlags"))
			{
				if (entry.IsFlag())
				{
					// This key maps to the certificate chain depth accessors.
					return GetCertChainDepth().ToString() ?? "";
				}
				SetCertChainDepth(entry.GetInt());
				return "";
			}
			if (entry.KeyEquals("SSLClientMode"))
			{
				if (entry.IsFlag())
				{
					return GetUseSni().ToString() ?? "";
				}
				SetUseSni(entry.GetBool());
				return "";
			}
			if (entry.KeyEquals("KeepAlive"))
			{
				if (entry.IsFlag())
				{
					// KeepAlive maps to IsEncryptionEnabled and SetEncryption, and Linger below
					// maps to the blocking flag.
					return IsEncryptionEnabled().ToString() ?? "";
				}
				SetEncryption(entry.GetBool());
				return "";
			}
			if (entry.KeyEquals("Linger"))
			{
				if (entry.IsFlag())
				{
					return IsBlocking().ToString() ?? "";
				}
				SetBlocking(entry.GetBool());
				return "";
			}
			if (entry.KeyEquals("DefaultConnectionTimeout"))
			{
				if (entry.IsFlag())
				{
					return GetDefaultConnectionTimeout().ToString() ?? "";
				}
				SetDefaultConnectionTimeout(entry.GetInt());
				return "";
			}
			if (entry.KeyEquals("AllowedClients"))
			{
				if (entry.IsFlag())
				{
					return GetAllowedClients();
				}
				SetAllowedClients(entry.GetValue());
				return "";
			}
			if (entry.KeyEquals("BlockedClients"))
			{
				if (entry.IsFlag())
				{
					return GetBlockedClients();
				}
				SetBlockedClients(entry.GetValue());
				return "";
			}
			if (entry.KeyEquals("DefaultIdleTimeout"))
			{
				if (entry.IsFlag())
				{
					return GetDefaultIdleTimeout().ToString() ?? "";
				}
				SetDefaultIdleTimeout(entry.GetInt());
				return "";
			}
			if (entry.KeyEquals("IdleTimeout"))
			{
				// Needs a connection id in the bracket text. Without one, both query and
				// assignment return "" and change nothing.
				if (StringUtil.IsNullOrEmpty(entry.GetBracketText()))
				{
					return "";
				}
				ProxyTunnel connection = GetConnection(entry.GetBracketText());
				if (entry.IsFlag())
				{
					return connection.GetBufferTimeout().ToString() ?? "";
				}
				connection.SetBufferTimeout(entry.GetInt());
				return "";
			}
			// The negotiated-session keys are answered here only as queries that name a connection
			// id. Assignments to these keys fall through to the base class.
			if ((entry.KeyEquals("SSLNegotiatedVersion") || entry.KeyEquals("SSLNegotiatedCipherEncAlg") || entry.KeyEquals("SSLNegotiatedCipher") || entry.KeyEquals("SSLNegotiatedCipherSuite") || entry.KeyEquals("SSLNegotiatedKeySize") || entry.KeyEquals("SSLNegotiatedKeyExchange") || entry.KeyEquals("SSLNegotiatedKeyExchangeSize")) && entry.IsFlag())
			{
				if (StringUtil.IsNullOrEmpty(entry.GetBracketText()))
				{
					return "";
				}
				return await GetConnection(entry.GetBracketText()).GetInfoAsync(entry).ConfigureAwait(false);
			}
			return await base.ProcessOptionAsync(entry).ConfigureAwait(false);
		}

		public byte[] GetCertificate()
		{
			return certificate;
		}

		public void SetCertificate(byte[] value)
		{
			certificate = value;
		}

		public bool IsLocalOnly()
		{
			return localOnly;
		}

		public void SetLocalOnly(bool value)
		{
			localOnly = value;
		}

		public string GetAllowedClients()
		{
			return allowedClients;
		}

		public void SetAllowedClients(string value)
		{
			allowedClients = value;
		}

		public string GetBlockedClients()
		{
			// Guarded by SyncRoot, which is the same lock SetBlockedClients takes.
			lock (SyncRoot)
			{
				return blockedClients;
			}
		}

		public void SetBlockedClients(string value)
		{
			lock (SyncRoot)
			{
				blockedClients = value;
			}
		}

		public int GetLogLevel()
		{
			return logLevel;
		}

		public virtual void SetLogLevel(int value)
		{
			logLevel = value;
		}

		public int GetDefaultConnectionTimeout()
		{
			return defaultConnectionTimeout;
		}

		public void SetDefaultConnectionTimeout(int value)
		{
			defaultConnectionTimeout = value;
		}

		public virtual int GetDefaultIdleTimeout()
		{
			return defaultIdleTimeout;
		}

		public virtual void SetDefaultIdleTimeout(int value)
		{
			defaultIdleTimeout = value;
		}

		public int GetDefaultMaxLineLength()
		{
			return defaultMaxLineLength;
		}

		public void SetDefaultMaxLineLength(int value)
		{
			defaultMaxLineLength = value;
		}

		protected internal override bool CanAcceptConnection()
		{
			// Compares against the field directly without taking SyncRoot, unlike
			// GetMaxConnections.
			return connections.Count < maxConnections;
		}

		/// <summary>
		/// Validation runs only when starting to listen and IsIpv6Enabled() is true; stopping skips
		/// it. A missing certificate throws 282, and provider 1 with both bits of mask 12288 set on
		/// an unsupported Windows version throws 202.
		/// </summary>
		public override async Task ListenAsync(bool listen)
		{
			if (listen && IsIpv6Enabled())
			{
				if (GetClientCertificateBase() == null)
				{
					string message = "A valid certificate is required before the server can be activated.";
					throw new MailException(282, message);
				}
				if (SslProvider == 1 && (GetSslOptions() & 12288) == 12288 && !IsWindowsVersionSupported())
				{
					throw new MailException(202, "TLS1.3 is not supported on the current version of Windows.");
				}
				ProxyTunnel.ValidateCipherSuites(IsUsingInternalSecurity(), GetAllowedHosts());
			}
			await base.ListenAsync(listen).ConfigureAwait(false);
		}

		/// <summary>
		/// The verdict is held in a one-element array so the connection-request handler can
		/// overwrite it. The cap is checked first and short-circuits, so the client lists,
		/// including any DNS lookups, are checked only while there is room. A handler may still set
		/// the verdict to true after the filters rejected the socket.
		/// </summary>
		protected internal override async Task<bool> AcceptSocketAsync(Socket socket)
		{
			ConnectionWorker worker = new ConnectionWorker();
			worker.server = this;
			bool[] accept = new bool[] { connections.Count < maxConnections };
			accept[0] = accept[0] && !IsClientBlocked(NetworkHelpers.GetRemoteAddressString(socket)) && IsClientAllowed(NetworkHelpers.GetRemoteAddressString(socket));
			await RequestConnectionAsync(NetworkHelpers.GetRemoteAddressString(socket), NetworkHelpers.GetRemotePort(socket), accept).ConfigureAwait(false);
			if (!accept[0])
			{
				return accept[0];
			}
			// The id is the socket hash code followed by the clock ticks, as text. A hash of 4321
			// and ticks of 987 give "4321987".
			string connectionId = socket.GetHashCode().ToString() + Clock.GetTicks().ToString();
			worker.connection = CreateConnection(socket, connectionId);
			// Copies the server's settings onto the new connection before it is registered. SNI is
			// always turned off here, whatever the server holds.
			worker.connection.SetAutoHandshake(false);
			worker.connection.SetTimeout8(GetLogLevel());
			worker.connection.SetRetryCount2(GetDefaultConnectionTimeout());
			worker.connection.SetOutboundData(GetCertificate());
			await worker.connection.ToggleAsync(IsLocalOnly()).ConfigureAwait(false);
			worker.connection.SetSendTimeout(GetDefaultMaxLineLength());
			worker.connection.SetBlocking(IsBlocking());
			worker.connection.SetCompression(IsCompressed());
			worker.connection.SetRetryCount(GetRetryCount());
			worker.connection.SetEncryption(IsEncryptionEnabled());
			worker.connection.SetPriority(GetPriority());
			worker.connection.SetIdleTimeout(GetIdleTimeout());
			worker.connection.SetUseBlocking(GetUseBlocking());
			worker.connection.SetTransferredBytes(GetTransferredBytes());
			worker.connection.SetCharset(GetCharset());
			worker.connection.SetThreadCulture(GetThreadCulture());
			worker.connection.SetThreadUiCulture(GetThreadUiCulture());
			worker.connection.SetMaxConnections(base.GetMaxConnections());
			worker.connection.SetFlag(IsFlagSet());
			worker.connection.SetProviderName(GetProviderName());
			worker.connection.SetTimeout4(GetTimeout2());
			worker.connection.SetAllowedHosts(GetAllowedHosts());
			worker.connection.SetSslOptions(GetSslOptions());
			worker.connection.SetKeyExchangeGroups(GetKeyExchangeGroups());
			worker.connection.SetSupportedGroups(GetSupportedGroups());
			worker.connection.SetFfdheGroups(GetFfdheGroups());
			worker.connection.SetSignatureSchemes(GetSignatureSchemes());
			worker.connection.SetCertChainDepth(GetCertChainDepth());
			worker.connection.SetUseSessionCache(GetUseSessionCache());
			worker.connection.SetIpVersion(GetIpVersion());
			worker.connection.SetProviderName(GetProviderName());
			worker.connection.SetUseSni(false);
			worker.connection.SetClientCertificate(GetClientCertificateBase());
			worker.connection.SetServerNameIndication(GetServerNameIndication());
			worker.connection.SetClientKeyPassword(GetClientKeyPassword());
			worker.connection.OnCertificateChanged(IsSecure());
			// Setters listed after this call run after CopySettingsFrom.
			worker.connection.CopySettingsFrom(this);
			worker.connection.SetUseServerName(GetUseServerName());
			worker.connection.receiveBufferSize = preferredDhGroupBits;
			worker.connection.SetBufferTimeout(GetDefaultIdleTimeout());
			worker.connection.SetUseExtendedMasterSecret(GetUseExtendedMasterSecret());
			worker.connection.SetRequireClientCert(GetRequireClientCert());
			worker.connection.SetAllowTls13(GetAllowTls13());
			worker.connection.SetProxyHost(GetProxyHost());
			worker.connection.SetCredentials(GetCredentials());
			worker.connection.SetSslProvider(GetSslProvider());
			// The connection is registered before its thread starts, so lookups by id made from
			// the worker or from event handlers can find it.
			NetworkHelpers.DictionarySet<object, object>(connections, connectionId, worker.connection);
			FlowSuppression.StartThread(new Thread(new ThreadStart(worker.Run)));
			return accept[0];
		}

		/// <summary>
		/// Runs on the worker thread. The UI culture and the culture share one try block, so an
		/// invalid UI culture name also skips setting the culture. Errors from the connection's
		/// main run are swallowed.
		/// </summary>
		protected internal virtual async Task ProcessConnectionAsync(object state)
		{
			try
			{
				if (!StringUtil.IsNullOrEmpty(GetThreadUiCulture()))
				{
					Thread.CurrentThread.CurrentUICulture = new CultureInfo(GetThreadUiCulture());
				}
				if (!StringUtil.IsNullOrEmpty(GetThreadCulture()))
				{
					Thread.CurrentThread.CurrentCulture = new CultureInfo(GetThreadCulture());
				}
			}
			catch
			{
			}
			SslConnection connection = (SslConnection)state;
			try
			{
				await connection.ConnectInternalAsync(true, false).ConfigureAwait(false);
			}
			catch
			{
			}
		}

		/// <summary>
		/// The connection shares the server's SyncRoot lock and gets the current serverSettings as
		/// its validator.
		/// </summary>
		protected internal virtual ProxyTunnel CreateConnection(Socket socket, string connectionId)
		{
			SslConnection connection = new SslConnection(this, socket, SyncRoot, connectionId);
			connection.SetCertValidator(serverSettings);
			return connection;
		}

		public void SetMaxConnections(int value)
		{
			lock (SyncRoot)
			{
				maxConnections = value;
			}
		}

		public int GetMaxConnections()
		{
			lock (SyncRoot)
			{
				return maxConnections;
			}
		}

		public ConcurrentDictionary<object, object> GetConnections()
		{
			return connections;
		}

		/// <summary>
		/// The lookup happens under SyncRoot. A missing entry throws MailException 126 rather than
		/// returning null.
		/// </summary>
		protected internal ProxyTunnel GetConnection(object connectionId)
		{
			object obj = null;
			lock (SyncRoot)
			{
				obj = NetworkHelpers.DictionaryGet<object, object>(connections, connectionId);
			}
			if (obj == null)
			{
				throw new MailException(InvalidConnectionCode, "Invalid connectionID.");
			}
			return (ProxyTunnel)obj;
		}

		/// <summary>
		/// Any colon means false, which rules out IPv6 text. Otherwise the value counts as a host
		/// name if it has at least one ASCII letter or hyphen: "host-1" gives true, "10.0.0.*"
		/// gives false.
		/// </summary>
		public bool IsHostName(string value)
		{
			if (value.Contains(":"))
			{
				return false;
			}
			for (int i = 0; i < value.Length; i++)
			{
				if ((value[i] >= 'a' && value[i] <= 'z') || (value[i] >= 'A' && value[i] <= 'Z') || value[i] == '-')
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Each trimmed comma-separated entry is first tried as a pattern. If it looks like a host
		/// name, it is resolved and each resolved address is compared as exact text, so every
		/// listed name costs a DNS lookup for each connection attempt.
		/// </summary>
		public bool IsClientAllowed(string address)
		{
			if (allowedClients == null || allowedClients.Equals("*") || allowedClients.Trim().Equals(""))
			{
				return true;
			}
			string[] array = StringUtil.Split(allowedClients, ",");
			foreach (string value in array)
			{
				string text = value.Trim();
				if (CertificateTools.PatternMatcher.Matches(address, text, true))
				{
					return true;
				}
				if (IsHostName(text))
				{
					foreach (string resolved in NetworkHelpers.ResolveHostAddressStrings(text))
					{
						if (((object)resolved).ToString().Equals(address))
						{
							return true;
						}
					}
				}
			}
			return false;
		}

		/// <summary>
		/// Uses the same matching as IsClientAllowed, but works from the locked read of the blocked
		/// list. An empty list blocks nobody.
		/// </summary>
		public bool IsClientBlocked(string address)
		{
			string blocked = GetBlockedClients();
			if (StringUtil.IsNullOrEmpty(blocked))
			{
				return false;
			}
			string[] array = StringUtil.Split(blocked, ",");
			foreach (string value in array)
			{
				string text = value.Trim();
				if (CertificateTools.PatternMatcher.Matches(address, text, true))
				{
					return true;
				}
				if (IsHostName(text))
				{
					foreach (string resolved in NetworkHelpers.ResolveHostAddressStrings(text))
					{
						if (((object)resolved).ToString().Equals(address))
						{
							return true;
						}
					}
				}
			}
			return false;
		}

		protected internal virtual async Task RequestConnectionAsync(string address, int port, bool[] accept)
		{
			// With no event sink, the verdict computed by AcceptSocketAsync stands unchanged.
			if (eventSink != null)
			{
				await eventSink.FireConnectionRequest(address, port, accept, GetCancellationToken()).ConfigureAwait(continueOnCapturedContext: false);
			}
		}

		/// <summary>
		/// Unknown ids are ignored. Status 0 records a pending removal and keeps the entry. A
		/// nonzero status raises the event first and then drops the entry, so the handler can still
		/// reach the connection.
		/// </summary>
		public async Task RemoveConnectionAsync(object connectionId, int statusCode, string description)
		{
			if (!connections.ContainsKey(connectionId))
			{
				return;
			}
			if (statusCode == 0)
			{
				lock (SyncRoot)
				{
					pendingRemovals.Add(connectionId);
				}
			}
			await NotifyConnectedAsync((string)connectionId, statusCode, description).ConfigureAwait(false);
			if (statusCode != 0 && connections.ContainsKey(connectionId))
			{
				object removed;
				connections.TryRemove(connectionId, out removed);
			}
		}

		protected internal virtual async Task NotifyConnectedAsync(string connectionId, int statusCode, string description)
		{
			if (eventSink != null)
			{
				await eventSink.FireConnected(connectionId, statusCode, description, GetCancellationToken()).ConfigureAwait(continueOnCapturedContext: false);
			}
		}

		public async Task ReceiveDataAsync(object connectionId, byte[] data, bool endOfLine)
		{
			await NotifyDataInAsync((string)connectionId, data, endOfLine).ConfigureAwait(false);
		}

		protected internal virtual async Task NotifyDataInAsync(string connectionId, byte[] data, bool endOfLine)
		{
			if (eventSink != null)
			{
				await eventSink.FireDataIn(connectionId, data, endOfLine, GetCancellationToken()).ConfigureAwait(continueOnCapturedContext: false);
			}
		}

		public async Task CloseAsync(object connectionId, int statusCode, string description)
		{
			if (!connections.ContainsKey(connectionId))
			{
				return;
			}
			// The disconnect event fires before removal, so handlers can still look up the
			// connection. After removal, the ContainsKey check stops a second close from raising
			// the event again.
			await NotifyDisconnectedAsync((string)connectionId, statusCode, description).ConfigureAwait(false);
			lock (SyncRoot)
			{
				object removed;
				connections.TryRemove(connectionId, out removed);
				// Takes one entry from the bag, keeping its count in step with
				// DisconnectAllAsync's comparison. The call reuses connectionId as its out
				// variable.
				pendingRemovals.TryTake(out connectionId);
			}
		}

		protected internal virtual async Task NotifyDisconnectedAsync(string connectionId, int statusCode, string description)
		{
			if (eventSink != null)
			{
				await eventSink.FireDisconnected(connectionId, statusCode, description, GetCancellationToken()).ConfigureAwait(continueOnCapturedContext: false);
			}
		}

		/// <summary>
		/// Despite its name, this only raises the ready-to-send event.
		/// </summary>
		public async Task FlushAsync(object connectionId)
		{
			await NotifyReadyAsync((string)connectionId).ConfigureAwait(false);
		}

		public virtual async Task NotifyReadyAsync(string connectionId)
		{
			if (eventSink != null)
			{
				await eventSink.FireReadyToSend(connectionId, GetCancellationToken()).ConfigureAwait(continueOnCapturedContext: false);
			}
		}

		public async Task ReportErrorAsync(object connectionId, int statusCode, string description)
		{
			await NotifyErrorAsync((string)connectionId, statusCode, description).ConfigureAwait(false);
		}

		protected internal virtual async Task NotifyErrorAsync(string connectionId, int statusCode, string description)
		{
			if (eventSink != null)
			{
				// The id is prefixed to the description. Id "abc" with "timeout" yields "abc:
				// timeout".
				await eventSink.FireError(connectionId, statusCode, connectionId + ": " + description, GetCancellationToken()).ConfigureAwait(continueOnCapturedContext: false);
			}
		}

		public override async Task OpenTunnelAsync(int statusCode, string description, CancellationToken ct)
		{
			// Errors that do not belong to a connection are reported under the id "0".
			await NotifyErrorAsync("0", statusCode, description).ConfigureAwait(continueOnCapturedContext: false);
		}

		public override void OnProxyError(int statusCode, string description)
		{
			// Synchronous form that blocks until the error event completes.
			SyncExtensions.WaitSync(NotifyErrorAsync("0", statusCode, description));
		}

		public virtual async Task SetSessionAsync(object connectionId, string status)
		{
			if (SslHandler != null)
			{
				await SslHandler.FireSSLStatus((string)connectionId, status, GetCancellationToken()).ConfigureAwait(false);
			}
		}

		public virtual async Task NotifySslClientAuthAsync(object connectionId, byte[] certEncoded, string certSubject, string certIssuer, string status, bool[] accept)
		{
			if (SslHandler != null)
			{
				// The accept array lets the handler change the client-authentication verdict.
				await SslHandler.FireSSLClientAuthentication((string)connectionId, certEncoded, certSubject, certIssuer, status, accept, GetCancellationToken()).ConfigureAwait(false);
			}
		}

		public virtual async Task NotifySslConnectionRequestAsync(object connectionId, string supportedCipherSuites, string supportedSignatureAlgs, int[] certStoreType, string[] certStore, string[] certPassword, string[] certSubject)
		{
			if (SslHandler != null)
			{
				await SslHandler.FireSSLConnectionRequest((string)connectionId, supportedCipherSuites, supportedSignatureAlgs, certStoreType, certStore, certPassword, certSubject, GetCancellationToken()).ConfigureAwait(false);
			}
		}

		/// <summary>
		/// Carries the server and connection to a dedicated thread. Run is async void, so its catch
		/// block is the only place that can observe failures from ProcessConnectionAsync.
		/// </summary>
		private sealed class ConnectionWorker
		{
			public TcpServer server;

			public ProxyTunnel connection;

			internal async void Run()
			{
				// A background thread does not keep the process alive on its own.
				Thread.CurrentThread.IsBackground = true;
				try
				{
					await server.ProcessConnectionAsync(connection);
				}
				catch
				{
				}
			}
		}
	}
}
