/*
 * Runs a TCP listener that takes in sockets, wraps each one in a session set up from the server's
 * own settings, and tracks the sessions in Connections under a generated connection id.
 * HandleConnectionAsync checks each socket against the connection limit, the blocked and allowed
 * client lists and a ConnectionRequest event. It then registers the session and starts a
 * background thread for it. Sessions report back through RegisterConnectionAsync, ReceiveDataAsync
 * and RemoveConnectionAsync, which raise holder events and keep Connections and ClosingConnections
 * in step. Per-connection calls resolve the session through GetConnection, while ReadRequestAsync
 * maps named settings to getters and setters.
 */
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Globalization;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using FtpLogging;

namespace FtpClient
{
	internal class SecureServer : TcpListenerBase
	{
		/// <summary>
		/// Thrown by GetConnection when an id has no entry in Connections.
		/// </summary>
		public const int InvalidConnectionErrorCode = 126;

		public const int SecondaryErrorCode = 105;

		public const int OperationErrorCode = 108;

		/// <summary>
		/// Set for the duration of CloseAllAsync so that a second call made while one is running
		/// returns at once; the finally block resets it.
		/// </summary>
		private bool closingAll;

		protected internal bool active;

		protected internal ISslEvents sslEvents;

		private bool exclusive;

		private int timeout;

		private int defaultConnectionTimeout;

		private int defaultIdleTimeout;

		private ITcpServerEvents serverEvents;

		/// <summary>
		/// Upper bound on tracked sessions, checked with strict less-than by CanAcceptConnection
		/// and HandleConnectionAsync; its getter and setter go through the _tFf() lock.
		/// </summary>
		protected internal int MaxConnections = 100000;

		protected internal ConnectionSettings Settings = new ConnectionSettings();

		private int preferredDHGroupBits = 2048;

		/// <summary>
		/// Maps each connection id to its session object; HandleConnectionAsync adds entries, and
		/// RegisterConnectionAsync or RemoveConnectionAsync drop them.
		/// </summary>
		public ConcurrentDictionary<object, object> Connections = new ConcurrentDictionary<object, object>();

		/// <summary>
		/// Holds ids of sessions that registered with status 0; CloseAllAsync compares its count
		/// with the count of Connections.
		/// </summary>
		public ConcurrentBag<object> ClosingConnections = new ConcurrentBag<object>();

		private byte[] certificate = Defaults._fJg;

		private int defaultMaxLineLength = 2048;

		/// <summary>
		/// "*", null or blank admits every address; any other value is a comma-separated list of
		/// patterns or host names checked by IsAllowed.
		/// </summary>
		private string allowedClients = "*";

		/// <summary>
		/// Blank blocks nobody; otherwise this uses the same list format as allowedClients and is
		/// read and written under the _tFf() lock.
		/// </summary>
		private string blockedClients = "";

		public SecureServer(object holder, object parent)
			: base(holder, parent)
		{
			// The holder's interfaces decide where events go; every Raise method checks its sink
			// for null, so a holder that implements neither interface gets no events.
			if (holder is ITcpServerEvents)
			{
				this.serverEvents = (ITcpServerEvents)holder;
			}
			this.ResetDefaults();
			if (holder is ISslEvents)
			{
				this.sslEvents = (ISslEvents)holder;
				// For holders that receive SSL events, _jbd(false) and then _hyg(3) are applied;
				// an OAuthException from _hyg is dropped so construction still completes.
				this._jbd(false);
				try
				{
					this._hyg(3);
				}
				catch (OAuthException)
				{
				}
			}
		}

		public override async Task InitializeAsync()
		{
			this.ResetDefaults();
		}

		/// <summary>
		/// Restores every field to its starting value and also replaces Connections and
		/// ClosingConnections with new empty collections, so sessions tracked before the call can
		/// no longer be reached through this server.
		/// </summary>
		private void ResetDefaults()
		{
			this.MaxConnections = 100000;
			this.closingAll = false;
			this.active = false;
			this.Settings = new ConnectionSettings();
			this._rVG(false);
			this._web(3072);
			this.preferredDHGroupBits = 2048;
			this.Connections = new ConcurrentDictionary<object, object>();
			this.ClosingConnections = new ConcurrentBag<object>();
			this.certificate = Defaults._fJg;
			this.exclusive = false;
			this.timeout = 0;
			this.defaultConnectionTimeout = 0;
			this.defaultMaxLineLength = 2048;
			this._TWi(0);
			// The 65536 and _PPi settings are applied only when ByteConstants._ffC() returns 6 or
			// more; otherwise those values are left as they were.
			if (ByteConstants._ffC() >= 6)
			{
				this._XBd(65536);
				this._VgC(this._PPi);
			}
			this.useDefaultHostFallback = false;
			this.useAnyHostFallback = true;
		}

		/// <summary>
		/// While disposing, and only when _uAf is false, CloseAllAsync is handed to
		/// BackgroundTasks._Omc rather than awaited, so base.Dispose runs without waiting for
		/// sessions to close.
		/// </summary>
		public override void Dispose(bool value)
		{
			if (value && !this._uAf)
			{
				BackgroundTasks._Omc(this.CloseAllAsync());
			}
			base.Dispose(value);
		}

		/// <summary>
		/// Each send method resolves the session first, so an unknown id throws code 126 before any
		/// data is handed over.
		/// </summary>
		public virtual async Task SendTextAsync(object connectionId, string text)
		{
			await ((SessionBase)this.GetConnection(connectionId))._H6g(text);
		}

		public async Task SendResponseAsync(object connectionId, ByteStream stream)
		{
			await ((SessionBase)this.GetConnection(connectionId))._Zdh(stream);
		}

		public async Task SendBytesAsync(object connectionId, byte[] data)
		{
			await ((SessionBase)this.GetConnection(connectionId))._sDC(data);
		}

		public async Task SendPacketAsync(object connectionId, byte[] data)
		{
			await ((SessionBase)this.GetConnection(connectionId))._1Bi(data);
		}

		public async Task SendSegmentAsync(object connectionId, byte[] data, int offset, int length)
		{
			await ((SessionBase)this.GetConnection(connectionId))._3JF(data, offset, length);
		}

		public virtual async Task SendMessageAsync(object connectionId, string text)
		{
			// Converts the text to bytes with StringUtil._qmG using the _r9i() value and sends the
			// result as a packet.
			await this.SendPacketAsync(connectionId, StringUtil._qmG(text, this._r9i()));
		}

		public async Task SendCommandAsync(object connectionId, ByteStream stream)
		{
			await ((SessionBase)this.GetConnection(connectionId))._Kni(stream);
		}

		public async Task SendLineAsync(object connectionId, string text)
		{
			// Appends CRLF before encoding through _4sf._eJE; for example "USER x" goes out as the
			// bytes of "USER x\r\n".
			await ((SessionBase)this.GetConnection(connectionId))._sDC(this._4sf._eJE(text + "\r\n"));
		}

		public async Task SendStructuredAsync(object connectionId, ByteStream stream)
		{
			await ((SessionBase)this.GetConnection(connectionId))._Kni(stream);
		}

		public async Task DisconnectAsync(object connectionId, int code)
		{
			await this.GetConnection(connectionId)._mJc(code);
		}

		public async Task GetInfoAsync(object connectionId)
		{
			await this.GetConnection(connectionId)._hsA();
		}

		public async Task FlushAsync(object connectionId)
		{
			await this.GetConnection(connectionId)._t2();
		}

		public virtual async Task CloseConnectionAsync(object connectionId)
		{
			await this.GetConnection(connectionId)._Nwb(false);
		}

		public async Task ReportAsync(string connectionId)
		{
			await ((SessionBase)this.GetConnection(connectionId))._WKB();
		}

		public async Task StopAsync2()
		{
			await this.CloseAllAsync();
		}

		public async Task ActivateAsync()
		{
			await this.StartAsync(true);
		}

		public async Task DeactivateAsync()
		{
			await this.StartAsync(false);
		}

		/// <summary>
		/// Shuts the server down in three stages: stop listening, ask every session to close, then
		/// wait until all sessions have been removed.
		/// </summary>
		public virtual async Task CloseAllAsync()
		{
			if (this.closingAll)
			{
				return;
			}
			this.closingAll = true;
			try
			{
				// An OAuthException while stopping the listener is ignored so the tracked sessions
				// are still closed.
				await this.StartAsync(false);
			}
			catch (OAuthException)
			{
			}
			try
			{
				// Calls _mDE repeatedly until every tracked session has added its id to
				// ClosingConnections through a status-0 registration.
				while (this.ClosingConnections.Count < ArrayUtil._BTh(this.Connections))
				{
					await this._mDE();
				}
				ConcurrentDictionary<object, object> connections = this.Connections;
				IEnumerator enumerator = ArrayUtil._tjd(connections);
				while (enumerator.MoveNext())
				{
					object key = enumerator.Current;
					object value = null;
					// TryGetValue with a null check skips sessions that were removed between
					// enumeration and lookup.
					this.Connections.TryGetValue(key, out value);
					if (!(value == null))
					{
						await (value as SessionBase)._44D(false, false);
					}
				}
				// Connections empties only as sessions call RemoveConnectionAsync, so this loop
				// waits on the sessions themselves.
				while (ArrayUtil._BTh(this.Connections) > 0)
				{
					await this._mDE();
				}
				this.ClosingConnections.Clear();
			}
			finally
			{
				this.closingAll = false;
			}
		}

		public async Task KickAsync(object connectionId)
		{
			SessionBase connection = this.GetConnection(connectionId);
			// Passes the session's own _TeB() value to its _cle call.
			await connection._cle(connection._TeB());
		}

		public async Task GetStatusAsync(object connectionId)
		{
			await this.GetConnection(connectionId)._hPh();
		}

		public override void SetActive(bool value)
		{
			this.active = value;
		}

		public override bool IsActive()
		{
			return this.active;
		}

		/// <summary>
		/// Each branch tests the setting name with _I0d, and _odf() chooses between a read that
		/// returns the value as text and a write that returns "". Names not matched here go to the
		/// base class; for example, reading "MaxConnections" right after a reset returns "100000".
		/// </summary>
		protected internal override async Task<string> ReadRequestAsync(ConfigLine request)
		{
			if (request._I0d("MaxConnections"))
			{
				if (request._odf())
				{
					int value = this.GetMaxConnections();
					return value.ToString() ?? "";
				}
				else
				{
					this.SetMaxConnections(request._TOg());
				}
				return "";
			}
			// Both names read and write the same field, which is copied into each new session when
			// it is accepted.
			if (request._I0d("MaxLineLength") || request._I0d("DefaultMaxLineLength"))
			{
				if (request._odf())
				{
					int value = this.GetDefaultMaxLineLength();
					return value.ToString() ?? "";
				}
				else
				{
					this.SetDefaultMaxLineLength(request._TOg());
				}
				return "";
			}
			if (request._I0d("PreferredDHGroupBits"))
			{
				if (request._odf())
				{
					string value = this.preferredDHGroupBits.ToString();
					return value ?? "";
				}
				else
				{
					// Only new sessions pick this up, because HandleConnectionAsync copies it into
					// each session when it accepts the socket.
					this.preferredDHGroupBits = request._TOg();
				}
				return "";
			}
			if (request._I0d("SSLProvider"))
			{
				if (request._odf())
				{
					string value = this._Rec();
					return value ?? "";
				}
				else
				{
					this._EOh(request._hvi());
				}
				return "";
			}
			if (request._I0d("SSLCipherStrength"))
			{
				if (request._odf())
				{
					int value = this._paG();
					return value.ToString() ?? "";
				}
				else
				{
					this._H7g(request._TOg());
				}
				return "";
			}
			if (request._I0d("SSLEnabledProtocols"))
			{
				if (request._odf())
				{
					int value = this._HKD();
					return value.ToString() ?? "";
				}
				else
				{
					this._web(request._TOg());
				}
				return "";
			}
			if (request._I0d("SSLEnabledCipherSuites") || request._I0d("DefaultSSLEnabledCipherSuites"))
			{
				HttpConnectionBase httpConnection;
				// A non-blank _eJg() is treated as a connection id, and the cipher suites are read
				// or written on that session; a blank one reads or writes the server default.
				if (!StringUtil.IsBlank(request._eJg()))
				{
					httpConnection = (HttpConnectionBase)(object)this.GetConnection(request._eJg());
					if (request._odf())
					{
						return httpConnection._4D();
					}
					else
					{
						httpConnection._LgF(request._hvi());
					}
				}
				else
				{
					if (request._odf())
					{
						return this._PTf();
					}
					else
					{
						this._IKG(request._KzC());
					}
				}
				return "";
			}
			if (request._I0d("SSLSecurityFlags"))
			{
				if (request._odf())
				{
					int value = this._ugG();
					return value.ToString() ?? "";
				}
				else
				{
					this._lMc(request._TOg());
				}
				return "";
			}
			if (request._I0d("SSLClientMode"))
			{
				if (request._odf())
				{
					bool value = this._PoA();
					return value.ToString() ?? "";
				}
				else
				{
					this._jbd(request._irB());
				}
				return "";
			}
			if (request._I0d("KeepAlive"))
			{
				if (request._odf())
				{
					bool value = this._z9h();
					return value.ToString() ?? "";
				}
				else
				{
					this._yRg(request._irB());
				}
				return "";
			}
			if (request._I0d("Linger"))
			{
				if (request._odf())
				{
					bool value = this._AFC();
					return value.ToString() ?? "";
				}
				else
				{
					this._UZA(request._irB());
				}
				return "";
			}
			if (request._I0d("DefaultConnectionTimeout"))
			{
				if (request._odf())
				{
					int value = this.GetDefaultConnectionTimeout();
					return value.ToString() ?? "";
				}
				else
				{
					this.SetDefaultConnectionTimeout(request._TOg());
				}
				return "";
			}
			if (request._I0d("AllowedClients"))
			{
				if (request._odf())
				{
					return this.GetAllowedClients();
				}
				else
				{
					this.SetAllowedClients(request._hvi());
				}
				return "";
			}
			if (request._I0d("BlockedClients"))
			{
				if (request._odf())
				{
					return this.GetBlockedClients();
				}
				else
				{
					this.SetBlockedClients(request._hvi());
				}
				return "";
			}
			if (request._I0d("DefaultIdleTimeout"))
			{
				if (request._odf())
				{
					int value = this.GetDefaultIdleTimeout();
					return value.ToString() ?? "";
				}
				else
				{
					this.SetDefaultIdleTimeout(request._TOg());
				}
				return "";
			}
			if (request._I0d("IdleTimeout"))
			{
				// This setting exists only per session, so a blank connection id returns "" for
				// both reads and writes and nothing changes.
				if (StringUtil.IsBlank(request._eJg()))
				{
					return "";
				}
				SessionBase connection = this.GetConnection(request._eJg());
				if (request._odf())
				{
					int value = connection._MYe();
					return value.ToString() ?? "";
				}
				else
				{
					connection._TsD(request._TOg());
				}
				return "";
			}
			// These negotiated values can only be read; a write request for any of these names
			// skips this block and goes to the base class.
			if ((request._I0d("SSLNegotiatedVersion") || request._I0d("SSLNegotiatedCipherEncAlg") || request._I0d("SSLNegotiatedCipher") || request._I0d("SSLNegotiatedCipherSuite") || request._I0d("SSLNegotiatedKeySize") || request._I0d("SSLNegotiatedKeyExchange") || request._I0d("SSLNegotiatedKeyExchangeSize")) && request._odf())
			{
				if (StringUtil.IsBlank(request._eJg()))
				{
					return "";
				}
				return await this.GetConnection(request._eJg())._BFG(request._43f());
			}
			return await base.ReadRequestAsync(request);
		}

		public byte[] GetCertificate()
		{
			return this.certificate;
		}

		public void SetCertificate(byte[] value)
		{
			this.certificate = value;
		}

		public bool GetExclusive()
		{
			return this.exclusive;
		}

		public void SetExclusive(bool value)
		{
			this.exclusive = value;
		}

		public string GetAllowedClients()
		{
			return this.allowedClients;
		}

		public void SetAllowedClients(string value)
		{
			this.allowedClients = value;
		}

		public string GetBlockedClients()
		{
			// Same lock object as GetConnection and the MaxConnections accessors.
			lock (this._tFf())
			{
				return this.blockedClients;
			}
		}

		public void SetBlockedClients(string value)
		{
			lock (this._tFf())
			{
				this.blockedClients = value;
			}
		}

		public int GetTimeout()
		{
			return this.timeout;
		}

		public virtual void SetTimeout(int value)
		{
			this.timeout = value;
			// Also passes Logger._Xef whether the timeout is positive.
			Logger._Xef(value > 0);
		}

		public int GetDefaultConnectionTimeout()
		{
			return this.defaultConnectionTimeout;
		}

		public void SetDefaultConnectionTimeout(int value)
		{
			this.defaultConnectionTimeout = value;
		}

		public virtual int GetDefaultIdleTimeout()
		{
			return this.defaultIdleTimeout;
		}

		public virtual void SetDefaultIdleTimeout(int value)
		{
			this.defaultIdleTimeout = value;
		}

		public int GetDefaultMaxLineLength()
		{
			return this.defaultMaxLineLength;
		}

		public void SetDefaultMaxLineLength(int value)
		{
			this.defaultMaxLineLength = value;
		}

		protected internal override bool CanAcceptConnection()
		{
			// Strict less-than: with the default limit, a count of 99999 still accepts and a count
			// of 100000 refuses.
			return this.Connections.Count < this.MaxConnections;
		}

		public override async Task StartAsync(bool enable)
		{
			// The checks run only when enabling and _6Mh() is true; disabling goes straight to the
			// base class.
			if (enable && this._6Mh())
			{
				if (this._f8C() == null)
				{
					string message = "A valid certificate is required before the server can be activated.";
					throw new OAuthException(282, message);
				}
				// Fails with code 202 when _KHC is 1, both bits of 12288 are set in _HKD(), and
				// _mUA() is false.
				if ((this._KHC == 1) && ((this._HKD() & 12288) == 12288) && (!this._mUA()))
				{
					throw new OAuthException(202, "TLS1.3 is not supported on the current version of Windows.");
				}
				// SessionBase._oqH gets _MUd() and the server cipher suites before the base
				// listener starts.
				SessionBase._oqH(this._MUd(), this._PTf());
			}
			await base.StartAsync(enable);
		}

		protected internal override async Task<bool> HandleConnectionAsync(Socket socket)
		{
			// A one-element array is used so the ConnectionRequest handler can overwrite the
			// decision in place.
			bool[] accept = new bool[] { this.Connections.Count < this.MaxConnections };
			// Because && short-circuits, the blocked and allowed lists are not checked once the
			// limit is reached, and the allowed list is not checked for a blocked address.
			accept[0] = accept[0] && !this.IsBlocked(ArrayUtil._Jv(socket)) && this.IsAllowed(ArrayUtil._Jv(socket));
			// The handler sees the preliminary decision and may flip it either way, including
			// accepting a socket that failed the limit or the list checks.
			this.OnConnectionRequest(ArrayUtil._Jv(socket), ArrayUtil._OOB(socket), accept);
			if (accept[0])
			{
				// The id is the socket's hash code followed by Clock._6eB() as text; for example,
				// hash 1234 and clock 567 give "1234567".
				string connectionId = socket.GetHashCode().ToString() + Clock._6eB().ToString();
				SessionBase connection = this.CreateConnection(socket, connectionId);
				// Every setting is copied into the session at accept time, so later changes on the
				// server do not reach sessions that already exist.
				connection._blf(false);
				connection._TWi(this.GetTimeout());
				connection._RLE(this.GetDefaultConnectionTimeout());
				connection._4S(this.GetCertificate());
				await connection._C2f(this.GetExclusive());
				connection._09d(this.GetDefaultMaxLineLength());
				connection._UZA(this._AFC());
				connection._Med(this._c3g());
				connection._RMH(this._3SD());
				connection._yRg(this._z9h());
				connection._VgC(this._ApC());
				connection._XBd(this._ljd());
				connection._Lxg(this._0QH());
				connection._1bI(this._nad());
				connection._aUh(this._dvF());
				connection._hHI(this._r9i());
				connection._w7B(this._HNb());
				connection._BgB(this._xFG());
				connection._C8A(this._u4h());
				connection._TcF(this._tGF());
				connection._ysA(this._2NG);
				connection._w8f(this._2TE());
				connection._H7g(this._paG());
				connection._IKG(this._PTf());
				connection._web(this._HKD());
				connection._ujB(this._5AI());
				connection._jQG(this._PJb());
				connection._yCf(this._PiC());
				connection._pod(this._0fb());
				connection._lMc(this._ugG());
				connection._LZG(this._msA());
				connection._hyg(this._d2D());
				connection._w8f(this._2TE());
				connection._jbd(false);
				connection._Juc(this._f8C());
				connection._HPH(this._V4B());
				connection._y2B(this._uXi());
				connection.SetActive(this.IsActive());
				// Gives the session a reference back to this server.
				connection._Ruf(this);
				connection._rVG(this._fHd());
				connection._WYi = this.preferredDHGroupBits;
				connection._TsD(this.GetDefaultIdleTimeout());
				connection._nxi(this._Ozi());
				connection._AzA(this._PlI());
				connection._9Ni(this._WxB());
				connection._i2e(this._8Vd());
				connection._Xub(this._G7d());
				connection._ezD(this._XjB());
				// The session is added only after it is fully configured, so lookups by id never
				// see a half-set-up session.
				ArrayUtil._Jyb<object, object>(this.Connections, connectionId, connection);
				// ThreadStart returns void, so this async delegate gives the thread back at its
				// first await that does not finish at once; marking the thread as background stops
				// it from keeping the process alive.
				ThreadStart connectionThread = async delegate
				{
					Thread.CurrentThread.IsBackground = true;
					await this.CloseAndRemoveAsync(connection);
				};
				TaskScheduler._Qki(new Thread(connectionThread));
			}
			// The returned value is the final decision after the event handler has run.
			return accept[0];
		}

		/// <summary>
		/// Runs the session's lifetime on its own thread: it sets the thread cultures, calls _08H,
		/// then awaits _44D(true, false).
		/// </summary>
		protected internal virtual async Task CloseAndRemoveAsync(object connectionObject)
		{
			HttpConnectionBase connection = (HttpConnectionBase)connectionObject;
			try
			{
				// _xFG() sets the UI culture and _HNb() sets the formatting culture; an unknown
				// culture name throws, and the empty catch lets the session start anyway.
				if (!StringUtil.IsBlank(this._xFG()))
				{
					Thread.CurrentThread.CurrentUICulture = new CultureInfo(this._xFG());
				}
				if (!StringUtil.IsBlank(this._HNb()))
				{
					Thread.CurrentThread.CurrentCulture = new CultureInfo(this._HNb());
				}
			}
			catch
			{
			}
			connection._08H();
			try
			{
				// Exceptions from the session run are swallowed so they do not escape the thread
				// delegate.
				await connection._44D(true, false);
			}
			catch
			{
			}
		}

		/// <summary>
		/// Virtual so a subclass can supply a different session type; the _tFf method itself is
		/// passed, not its result, and the shared Settings object is applied through _NII.
		/// </summary>
		protected internal virtual SessionBase CreateConnection(Socket socket, string connectionId)
		{
			HttpConnectionBase connection = new HttpConnectionBase(this, socket, this._tFf, connectionId);
			connection._NII(this.Settings);
			return connection;
		}

		public void SetMaxConnections(int value)
		{
			lock (this._tFf())
			{
				this.MaxConnections = value;
			}
		}

		public int GetMaxConnections()
		{
			lock (this._tFf())
			{
				return this.MaxConnections;
			}
		}

		/// <summary>
		/// Returns the live dictionary itself, so callers see later additions and removals.
		/// </summary>
		public ConcurrentDictionary<object, object> GetConnections()
		{
			return this.Connections;
		}

		protected internal SessionBase GetConnection(object connectionId)
		{
			object connection = null;
			lock (this._tFf())
			{
				// The lookup runs under the _tFf() lock; a missing id gives null and throws code
				// 126, and a stored value that is not a SessionBase fails the cast.
				connection = ArrayUtil._gh<object, object>(this.Connections, connectionId);
			}
			if (connection == null)
			{
				throw new OAuthException(InvalidConnectionErrorCode, "Invalid connectionID.");
			}
			return (SessionBase)connection;
		}

		/// <summary>
		/// checks if the address is a host-name with un-resolved ipAdd
		/// </summary>
		public bool IsHostName(string address)
		{
			// Any colon means false, which excludes IPv6 text. Otherwise one ASCII letter or
			// hyphen is enough to give true: "host-1" gives true, while "10.0.0.*" and "*" give
			// false.
			if (address.Contains(":"))
			{
				return false;
			}
			for (int i = 0; i < address.Length; i++)
			{
				if (((address[i] >= 'a') && (address[i] <= 'z')) || (((address[i] >= 'A') && (address[i] <= 'Z')) || (address[i] == '-')))
				{
					return true;
				}
			}
			return false;
		}

		public bool IsAllowed(string clientAddress)
		{
			//allowed clients nothing / *
			if (this.allowedClients == null || this.allowedClients.Equals("*") || this.allowedClients.Trim().Equals(""))
			{
				return true;
			}
			string[] entries = StringUtil._XEG(this.allowedClients, ",");
			foreach (string entry in entries)
			{
				string pattern = entry.Trim();
				if (Wildcard._D7F(clientAddress, pattern))
				{
					return true;
				}
				if (this.IsHostName(pattern))
				{
					foreach (string resolved in ArrayUtil._32C(pattern))
					{
						if (resolved.ToString().Equals(clientAddress))
						{
							return true;
						}
					}
				}
			}
			return false;
		}

		public bool IsBlocked(string clientAddress)
		{
			//check blocked clients
			string blocked = this.GetBlockedClients();
			// Reads through GetBlockedClients so the lock is taken; a blank list blocks no one,
			// and the matching is the same as in IsAllowed.
			if (StringUtil.IsBlank(blocked))
			{
				return false;
			}
			string[] entries = StringUtil._XEG(blocked, ",");
			foreach (string entry in entries)
			{
				string pattern = entry.Trim();
				if (Wildcard._D7F(clientAddress, pattern))
				{
					return true;
				}
				if (this.IsHostName(pattern))
				{
					foreach (string resolved in ArrayUtil._32C(pattern))
					{
						if (resolved.ToString().Equals(clientAddress))
						{
							return true;
						}
					}
				}
			}
			return false;
		}

		protected internal virtual void OnConnectionRequest(string address, int port, bool[] accept)
		{
			if (this.serverEvents != null)
			{
				this.serverEvents.FireConnectionRequest(address, port, accept);
			}
		}

		public async Task RegisterConnectionAsync(object connectionId, int statusCode, string description)
		{
			if (this.Connections.ContainsKey(connectionId))
			{
				// A status of 0 adds the id to ClosingConnections, which CloseAllAsync counts; any
				// other status raises the event and then drops the session from Connections.
				if (statusCode == 0)
				{
					lock (this._tFf())
					{
						this.ClosingConnections.Add(connectionId);
					}
				}
				await this.RaiseConnectedAsync((string)connectionId, statusCode, description);
				if ((statusCode != 0) && this.Connections.ContainsKey(connectionId))
				{
					object removed;
					this.Connections.TryRemove(connectionId, out removed);
				}
			}
		}

		protected internal virtual async Task RaiseConnectedAsync(string connectionId, int statusCode, string description)
		{
			if (this.serverEvents != null)
			{
				this.serverEvents.FireConnected(connectionId, statusCode, description);
			}
		}

		public async Task ReceiveDataAsync(object connectionId, byte[] data, bool endOfLine)
		{
			await this.RaiseDataInAsync((string)connectionId, data, endOfLine);
		}

		protected internal virtual async Task RaiseDataInAsync(string connectionId, byte[] data, bool endOfLine)
		{
			if (this.serverEvents != null)
			{
				this.serverEvents.FireDataIn(connectionId, data, endOfLine);
			}
		}

		public async Task RemoveConnectionAsync(object connectionId, int statusCode, string description)
		{
			if (this.Connections.ContainsKey(connectionId))
			{
				// The event is raised before the entry is removed, so handlers can still look up
				// the session by its id.
				await this.RaiseDisconnectedAsync((string)connectionId, statusCode, description);
				lock (this._tFf())
				{
					object removed;
					this.Connections.TryRemove(connectionId, out removed);
					// TryTake removes one item from the bag, which keeps its count at or below the
					// count of Connections.
					this.ClosingConnections.TryTake(out connectionId);
				}
			}
		}

		protected internal virtual async Task RaiseDisconnectedAsync(string connectionId, int statusCode, string description)
		{
			if (this.serverEvents != null)
			{
				this.serverEvents.FireDisconnected(connectionId, statusCode, description);
			}
		}

		public void RaiseReadyToSendBase(object connectionId)
		{
			this.RaiseReadyToSend((string)connectionId);
		}

		public virtual void RaiseReadyToSend(string connectionId)
		{
			if (this.serverEvents != null)
			{
				this.serverEvents.FireReadyToSend(connectionId);
			}
		}

		public void RaiseErrorBase(object connectionId, int errorCode, string description)
		{
			this.RaiseError((string)connectionId, errorCode, description);
		}

		protected internal virtual void RaiseError(string connectionId, int errorCode, string description)
		{
			if (this.serverEvents != null)
			{
				// The description is prefixed with the id, so id "abc" and "timeout" give "abc:
				// timeout".
				this.serverEvents.FireError(connectionId, errorCode, connectionId + ": " + description);
			}
		}

		public override void ReportError(int errorCode, string description)
		{
			// Server-level errors use the id "0".
			this.RaiseError("0", errorCode, description);
		}

		public virtual void RaiseSSLStatus(object connectionId, string message)
		{
			if (this.sslEvents != null)
			{
				this.sslEvents.FireSSLStatus((string)connectionId, message);
			}
		}

		/// <summary>
		/// The accept array lets the handler's choice travel back to the caller.
		/// </summary>
		public virtual void RaiseSSLClientAuthentication(object connectionId, byte[] certEncoded, string certSubject, string certIssuer, string status, bool[] accept)
		{
			if (this.sslEvents != null)
			{
				this.sslEvents.FireSSLClientAuthentication((string)connectionId, certEncoded, certSubject, certIssuer, status, accept);
			}
		}

		public virtual void RaiseSSLConnectionRequest(object connectionId, string supportedCipherSuites, string supportedSignatureAlgs, int[] certStoreType, string[] certStore, string[] certPassword, string[] certSubject)
		{
			if (this.sslEvents != null)
			{
				this.sslEvents.FireSSLConnectionRequest((string)connectionId, supportedCipherSuites, supportedSignatureAlgs, certStoreType, certStore, certPassword, certSubject);
			}
		}

		/// <summary>
		/// After the base disconnect, each session whose _MYe() is positive (the value read as
		/// IdleTimeout) gets _nnB with the same code; sessions with zero or less are skipped.
		/// </summary>
		internal override async Task DisconnectAllAsync(int code)
		{
			await base.DisconnectAllAsync(code);
			ConcurrentDictionary<object, object> connections = this.Connections;
			IEnumerator enumerator = ArrayUtil._tjd(connections);
			while (enumerator.MoveNext())
			{
				object key = enumerator.Current;
				SessionBase connection = (SessionBase)ArrayUtil._gh<object, object>(connections, key);
				if ((connection != null) && (connection._MYe() > 0))
				{
					await connection._nnB(code);
				}
			}
		}
	}
}
