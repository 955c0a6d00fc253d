/*
 * Server-side WebSocket layer over a TCP server base. It creates a NativeConnection for each
 * accepted socket, drives its start-up, and forwards connection, data, ping, ready, error and log
 * notifications to the owner when the owner implements ICoreServer. Per-server options (frame
 * size, buffering, close behaviour, compression, log level) live in fields and are read or written
 * through GetSettingAsync. That method also reaches per-connection values by an id in brackets and
 * falls back to the base class for unknown keys. Sending, tagging, socket options and closing each
 * look up the connection by id and delegate to it.
 */
using System;
using System.Net.Sockets;
using System.Threading.Tasks;

namespace TlsHandshake
{
	internal class WebSocketClient : TcpServer
	{
		#region Private Fields

		private bool bufferMessage;

		/// <summary>
		/// Set only when the owner implements ICoreServer; while it is null, every Fire
		/// notification below is skipped silently.
		/// </summary>
		private ICoreServer coreServer;

		/// <summary>
		/// -1 and the empty description mean nothing is configured; DisconnectAsync resets both to
		/// these values after each use.
		/// </summary>
		private int disconnectStatusCode = -1;

		private string disconnectStatusDescription = "";

		/// <summary>
		/// 131072 bytes is 128 × 1024; the MaxFrameSize setting changes it and GetMaxFrameSize
		/// reads it.
		/// </summary>
		private int maxFrameSize = 131072;

		private bool waitForCloseResponse = true;

		private bool enablePermessageDeflate = true;

		/// <summary>
		/// Highest level WriteLogAsync forwards; the helpers below use 1 for info, 2 for warning
		/// and 3 for error.
		/// </summary>
		private int logLevel = 1;

		#endregion

		#region Constructors & Destructors

		public WebSocketClient(object owner, object options)
			: base(owner, options)
		{
			if (owner is ICoreServer)
			{
				this.coreServer = (ICoreServer)owner;
			}
			// The base SetLogLevel receives 60, but InitializeLogLevel then sets this class's
			// logLevel field to 1, so WriteLogAsync starts out filtering at 1.
			this.SetLogLevel(60);
			this.SetLicensed(false);
			this.InitializeLogLevel();
		}

		#endregion

		#region Public Methods

		public override void ApplyLicense(string license)
		{
			base.ApplyLicense(license);
			// After the base has taken the license, the licensed state is recomputed by passing
			// _kkg() and a fixed string to StringUtil._f4b.
			this.SetLicensed(StringUtil._f4b(this._kkg(), "GardeLia"));
		}

		public Task LogInfoAsync(string connectionId, string message)
		{
			return this.WriteLogAsync(connectionId, 1, message, "Info");
		}

		public Task ReportErrorAsync(string connectionId, string message, string category)
		{
			return this.WriteLogAsync(connectionId, 3, message, category);
		}

		public Task ReportWarningAsync(string connectionId, string message, string category)
		{
			return this.WriteLogAsync(connectionId, 2, message, category);
		}

		/// <summary>
		/// Messages above logLevel are dropped. With the default of 1, Info (1) is forwarded, while
		/// a warning (2) or an error (3) is skipped because 2 &gt; 1 and 3 &gt; 1. Setting LogLevel
		/// to 3 lets all three through.
		/// </summary>
		public async Task WriteLogAsync(string connectionId, int level, string message, string category)
		{
			if (level > this.logLevel)
			{
				return;
			}
			await this.NotifyLogAsync(connectionId, level, message, category).ConfigureAwait(false);
		}

		public void SetLicensed(bool licensed)
		{
			// Only two values ever reach _L3C: 1 when licensed, 3 otherwise.
			this._L3C(licensed ? 1 : 3);
		}

		public bool IsActive()
		{
			// False only when _RKG() yields 3, the same value SetLicensed(false) hands to _L3C.
			return this._RKG() != 3;
		}

		public int GetMaxFrameSize()
		{
			return this.maxFrameSize;
		}

		public bool GetBufferMessage()
		{
			return this.bufferMessage;
		}

		public bool GetWaitForCloseResponse()
		{
			return this.waitForCloseResponse;
		}

		public bool GetEnablePermessageDeflate()
		{
			return this.enablePermessageDeflate;
		}

		public override int GetLogLevel2()
		{
			return this.logLevel;
		}

		public override void SetLogLevel2(int level)
		{
			this.logLevel = level;
		}

		public override async Task SendStringAsync(object connectionId, string message)
		{
			await this.GetWebSocketConnection(connectionId)._Qvf(message).ConfigureAwait(false);
		}

		public async Task ConfigureSocketAsync(object connectionId, bool keepAlive)
		{
			await this.GetWebSocketConnection(connectionId)._5Ad(keepAlive).ConfigureAwait(false);
		}

		public override async Task SetTagAsync(object connectionId, string message)
		{
			await this.GetWebSocketConnection(connectionId)._vLg(message).ConfigureAwait(false);
		}

		public override async Task DisconnectAsync(object connectionId)
		{
			// The finally clears the code and description even if closing throws. A value set
			// through settings therefore applies to one disconnect only, and later calls fall back
			// to -1 and an empty description.
			try
			{
				await this.GetWebSocketConnection(connectionId)._hPJ(this.disconnectStatusCode, this.disconnectStatusDescription, true).ConfigureAwait(false);
			}
			finally
			{
				this.disconnectStatusCode = -1;
				this.disconnectStatusDescription = "";
			}
		}

		/// <summary>
		/// Unlike DisconnectAsync, this version ignores an id with no connection instead of calling
		/// into it.
		/// </summary>
		public async Task DisconnectAsync4(object connectionId)
		{
			NativeConnection connection = this.GetWebSocketConnection(connectionId);
			if (connection != null)
			{
				await connection._coF().ConfigureAwait(false);
			}
		}

		public virtual async Task OpenWebSocketRequestAsync(string url, string origin, string protocol, string extensions, string[] subProtocols, string cookie, string userAgent, int[] ports, string[] headers)
		{
			if (this.coreServer != null)
			{
				await this.coreServer.FireWebSocketOpenRequest(url, origin, protocol, extensions, subProtocols, cookie, userAgent, ports, headers, this._NRH()).ConfigureAwait(false);
			}
		}

		/// <summary>
		/// The id is added to pendingRemovals before the log and the Connected notification, so it
		/// is recorded even if the owner's handler throws.
		/// </summary>
		public virtual async Task RegisterConnectionAsync(string connectionId)
		{
			this.pendingRemovals.Add(connectionId);
			await this.LogInfoAsync(connectionId, "WebSocket Connection Complete").ConfigureAwait(false);
			if (this.coreServer != null)
			{
				await this.coreServer.FireConnected(connectionId, this._NRH()).ConfigureAwait(false);
			}
		}

		public virtual async Task NotifyDataInAsync(string connectionId, int opcode, byte[] data, bool isFinal, bool isText)
		{
			if (this.coreServer != null)
			{
				await this.coreServer.FireDataIn(connectionId, opcode, data, isFinal, isText, this._NRH()).ConfigureAwait(false);
			}
		}

		public virtual async Task NotifyPingAsync(string connectionId, byte[] data, bool flag)
		{
			if (this.coreServer != null)
			{
				await this.coreServer.FirePing(connectionId, data, flag, this._NRH()).ConfigureAwait(false);
			}
		}

		public virtual async Task UnregisterConnectionAsync(string connectionId, int closeCode, string closeDescription)
		{
			// Removal happens before logging and notifying. TryRemove and TryTake just return
			// false when there is nothing to remove, so a repeated call does not throw at these
			// steps.
			object removed;
			this.connections.TryRemove(connectionId, out removed);
			object taken;
			this.pendingRemovals.TryTake(out taken);
			await this.LogInfoAsync(connectionId, "WebSocket Connection Closed").ConfigureAwait(false);
			if (this.coreServer != null)
			{
				await this.coreServer.FireDisconnected(connectionId, closeCode, closeDescription, this._NRH()).ConfigureAwait(false);
			}
		}

		public override async Task NotifyReadyAsync(string connectionId)
		{
			if (this.coreServer != null)
			{
				await this.coreServer.FireReadyToSend(connectionId, this._NRH()).ConfigureAwait(false);
			}
		}

		public virtual async Task NotifyLogAsync(string connectionId, int level, string message, string category)
		{
			if (this.coreServer != null)
			{
				await this.coreServer.FireLog(connectionId, level, message, category, this._NRH()).ConfigureAwait(false);
			}
		}

		#endregion

		#region Protected Methods

		/// <summary>
		/// Each accepted socket gets a NativeConnection bound to this server and the given id, with
		/// serverSettings applied through SetCertValidator before it is handed back to the base.
		/// </summary>
		protected internal override ProxyTunnel CreateConnection(Socket socket, string connectionId)
		{
			NativeConnection connection = new NativeConnection(this, socket, this._pMe, connectionId);
			connection.SetCertValidator(this.serverSettings);
			return connection;
		}

		/// <summary>
		/// Every key follows one pattern. When IsFlag is true, the current value comes back as
		/// text, with booleans as "True" or "False". Otherwise the entry's value is stored and an
		/// empty string is returned. Unmatched keys fall through to the base class.
		/// </summary>
		protected internal override async Task<string> GetSettingAsync(ConfigEntry entry)
		{
			if (entry.KeyEquals("DisconnectStatusCode"))
			{
				if (entry.IsFlag())
				{
					return this.disconnectStatusCode.ToString() ?? "";
				}
				this.disconnectStatusCode = entry.GetInt();
				return "";
			}
			if (entry.KeyEquals("DisconnectStatusDescription"))
			{
				if (entry.IsFlag())
				{
					return this.disconnectStatusDescription;
				}
				this.disconnectStatusDescription = entry.GetValue();
				return "";
			}
			if (entry.KeyEquals("MaxFrameSize"))
			{
				if (entry.IsFlag())
				{
					return this.maxFrameSize.ToString() ?? "";
				}
				this.maxFrameSize = entry.GetInt();
				return "";
			}
			if (entry.KeyEquals("BufferMessage"))
			{
				if (entry.IsFlag())
				{
					return this.bufferMessage.ToString() ?? "";
				}
				this.bufferMessage = entry.GetBool();
				return "";
			}
			if (entry.KeyEquals("WaitForCloseResponse"))
			{
				if (entry.IsFlag())
				{
					return this.waitForCloseResponse.ToString() ?? "";
				}
				this.waitForCloseResponse = entry.GetBool();
				return "";
			}
			if (entry.KeyEquals("EnablePermessageDeflate"))
			{
				if (entry.IsFlag())
				{
					return this.enablePermessageDeflate.ToString() ?? "";
				}
				this.enablePermessageDeflate = entry.GetBool();
				return "";
			}
			if (entry.KeyEquals("LogLevel"))
			{
				if (entry.IsFlag())
				{
					return this.GetLogLevel2().ToString() ?? "";
				}
				this.SetLogLevel2(entry.GetInt());
				return "";
			}
			// Per-connection keys take the connection id from the bracketed part of the entry. If
			// no connection is found, both reading and writing return an empty string and nothing
			// changes.
			if (entry.KeyEquals("MessageLength"))
			{
				string connectionId = entry.GetBracketText();
				NativeConnection connection = this.GetWebSocketConnection(connectionId ?? "");
				if (connection == null)
				{
					return "";
				}
				if (entry.IsFlag())
				{
					return connection._rNi().ToString() ?? "";
				}
				connection._fqA(entry.GetInt());
				return "";
			}
			if (entry.KeyEquals("MaxLineLength"))
			{
				string connectionId = entry.GetBracketText();
				NativeConnection connection = this.GetWebSocketConnection(connectionId ?? "");
				if (connection == null)
				{
					return "";
				}
				if (entry.IsFlag())
				{
					return connection._9bF().ToString() ?? "";
				}
				connection._CaB(entry.GetInt());
				return "";
			}
			return await base.GetSettingAsync(entry).ConfigureAwait(false);
		}

		/// <summary>
		/// The steps run in a fixed order: _BRI is awaited and _ULh applied before the "Started"
		/// log, and only then does ConnectInternalAsync run with true and false.
		/// </summary>
		protected internal override async Task ProcessConnectionAsync(object connectionObject)
		{
			NativeConnection connection = (NativeConnection)connectionObject;
			await connection._BRI().ConfigureAwait(false);
			connection._ULh();
			await this.LogInfoAsync(connection._5C(), "WebSocket Connection Started").ConfigureAwait(false);
			await connection.ConnectInternalAsync(true, false).ConfigureAwait(false);
		}

		protected internal override async Task RequestConnectionAsync(string connectionId, int requestCount, bool[] flags)
		{
			if (this.coreServer != null)
			{
				await this.coreServer.FireConnectionRequest(connectionId, requestCount, flags, this._NRH()).ConfigureAwait(false);
			}
		}

		protected internal override async Task NotifyErrorAsync(string connectionId, int errorCode, string message)
		{
			if (this.coreServer != null)
			{
				await this.coreServer.FireError(connectionId, errorCode, message, this._NRH()).ConfigureAwait(false);
			}
		}

		/// <summary>
		/// True for null or a zero-length string; text made only of whitespace counts as non-empty.
		/// </summary>
		protected internal static bool IsNullOrEmpty(string value)
		{
			return value == null || !(value.Length > 0);
		}

		#endregion

		#region Private Methods

		/// <summary>
		/// Casting through object keeps a null result null, while a connection of any other type
		/// throws InvalidCastException.
		/// </summary>
		private NativeConnection GetWebSocketConnection(object connectionId)
		{
			return (NativeConnection)(object)this.GetConnection(connectionId);
		}

		private void InitializeLogLevel()
		{
			this.logLevel = 1;
		}

		#endregion
	}
}
