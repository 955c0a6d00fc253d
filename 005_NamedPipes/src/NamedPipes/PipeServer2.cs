/*
 * Runs a named-pipe server that keeps one pending NativeConnection listening for a client and a
 * table of connected clients keyed by connection ID. When a connect event names the pending
 * connection, OnConnected moves it into the table and, if the limit allows, arms a new pending
 * one. The send, close and disconnect calls look the connection up by ID and hand the work to it.
 * Events are passed on to an optional IConnectionEvents sink. _pendingConnection and table reads
 * and writes are guarded by SyncLock.
 */
using System;
using System.Collections;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;

namespace NamedPipes
{
    internal class PipeServer2 : NamedPipeChannel, IConnectionEvents
    {
		#region  Attributes

		/// <summary>
		/// Set only when the constructor's first argument implements IConnectionEvents; when null,
		/// every Fire method passes nothing on.
		/// </summary>
		private IConnectionEvents _events;

        /// <summary>
        /// Set once ListenAsync's setup finishes and cleared by StopListeningAsync; it skips
        /// repeated setup and gates arming new pending connections.
        /// </summary>
        private bool _listening;

        private byte[] _defaultEol;

        private int _defaultMaxLineLength;

        private bool _defaultSingleLineMode;

        private int _defaultTimeout;

        /// <summary>
        /// Maps connection ID strings to NativeConnection objects; entries are added in OnConnected
        /// and removed by RemoveConnectionAsync.
        /// </summary>
        private Hashtable _connections = new Hashtable();

        /// <summary>
        /// The single connection waiting for a client, or null when none is armed.
        /// </summary>
        private NativeConnection _pendingConnection;

        /// <summary>
        /// Read and written through GetConfigAsync under the name "MaxConnections"; zero means no
        /// limit in OnConnected.
        /// </summary>
        private int _maxConnections;

		private NamedPipeChannel.SecurityAttributes _securityAttributes;

		#endregion

		#region  Construction

		public PipeServer2(object a, object b) : base(a, b)
		{
			// Determine if the component is available on this operating system.
			if (!FipsState._KEb())
			{
				// Construction fails outright when FipsState._KEb reports false, before any
				// listening starts.
				throw new global::System.Exception("The PipeServer component is not available on this operating system.");
			}

			if (a is IConnectionEvents)
			{
				_events = (IConnectionEvents)a;
			}
			// Listening starts fire-and-forget through TaskTracker, so the constructor returns
			// before ListenAsync has finished.
			global::Configuration.TaskTracker.TrackTask(this.ListenAsync(false));
		}

		#endregion

		#region  Methods

		public override void Dispose(bool a)
		{
			if (a)
			{
				if (!AlreadyDisposed)
				{
					// Only on the first managed dispose is DisconnectAllAsync started; it is
					// tracked, not awaited, so base.Dispose runs straight away.
					global::Configuration.TaskTracker.TrackTask(this.DisconnectAllAsync());
				}
			}
			base.Dispose(a);
		} //Dispose

		public byte[] GetDefaultEOL()
		{
			return _defaultEol;
		} //GetDefaultEOL

		public void SetDefaultEOL(byte[] a)
		{
			_defaultEol = StringHelper.Copy(a);
		} //SetDefaultEOL

		public int GetDefaultMaxLineLength()
		{
			return _defaultMaxLineLength;
		} //GetDefaultMaxLineLength

		public void SetDefaultMaxLineLength(int a)
		{
			_defaultMaxLineLength = a;
		} //SetDefaultMaxLineLength

		public bool IsDefaultSingleLineMode()
		{
			return _defaultSingleLineMode;
		} //IsDefaultSingleLineMode

		public void SetDefaultSingleLineMode(bool a)
		{
			_defaultSingleLineMode = a;
		} //SetDefaultSingleLineMode

		public int GetDefaultTimeout()
		{
			return _defaultTimeout;
		} //GetDefaultTimeout

		public void SetDefaultTimeout(int a)
		{
			_defaultTimeout = a;
		} //SetDefaultTimeout

		public void RaiseError(int a, String b)
		{
			// Server-level errors use connection ID "0", which sets them apart from connection IDs
			// made from GUID strings in CreatePendingConnection.
			FireError("0", a, b);
		} //RaiseError

		public virtual void FireError(string connectionId, int errorCode, string description)
		{
			if (_events != null)
			{
				_events.FireError(connectionId, errorCode, description);
			}
		} //FireError

		public virtual void FireConnected(string connectionId)
		{
			// OnConnected runs before the sink is told, so the new connection is already in the
			// table when a handler looks it up.
			this.OnConnected(connectionId);

			if (_events != null)
			{
				_events.FireConnected(connectionId);
			}
		} //FireConnected

		public virtual void FireDataIn(string connectionId, byte[] text, bool EOL)
		{
			if (_events != null)
			{
				_events.FireDataIn(connectionId, text, EOL);
			}
		} //FireDataIn

		public virtual void FireDisconnected(string connectionId)
		{
			if (_events != null)
			{
				_events.FireDisconnected(connectionId);
			}
		} //FireDisconnected

		public virtual void FireReadyToSend(string connectionId)
		{
			if (_events != null)
			{
				_events.FireReadyToSend(connectionId);
			}
		} //FireReadyToSend

		public bool IsListening()
		{
			return _listening;
		} //IsListening

		/// <summary>
		/// Setup runs only while not listening; when a is false a PipeCommand is then sent through
		/// base.GetConfigAsync, and when true only the setup part runs.
		/// </summary>
		public async Task ListenAsync(bool a)
		{
			if (!_listening)
			{
				this._ApA("TcpUrl");

				this._ApA("MaxConnections");

				this._ApA("MaxLineLength");

				this._ApA("QueueSize");

				this._ApA("EncryptionProtocols");

				this._ApA("Path");

				this._ApA("GroupName");

				lock (SyncLock)
				{
					// The old pending connection is disposed first, so at most one is ever held.
					if (this._pendingConnection != null)
					{
						this._pendingConnection.Dispose();
						this._pendingConnection = null;
					}

					try
					{
						if (ListenSettings.ArmPipeInstance)
						{
							this.CreatePendingConnection();
						}
					}
					catch (MailException ex) {
						// A pipe-connect failure becomes an error event after _ZtA instead of an
						// exception; any other code is rethrown.
						if (ex.GetCode() == ErrorPipeConnect)
						{
							this._ZtA();
							this.RaiseError(ex.GetCode(), "You must enter a value for TcpUrl of the form tcp://address:port.");
						}
						else
						{
							throw ex;
						}
					}
				}

				this._EtA();

				// Set only after setup succeeds; if an exception escapes, the flag stays false and
				// the next call retries the whole setup.
				this._listening = true;
			}

			if (!a)
			{
				await base.GetConfigAsync(new PipeCommand(_QW._3UB._xbB));
			}
		} //ListenAsync

		public Hashtable GetConnections()
		{
			return _connections;
		} //GetConnections

		public async Task RestartAsync()
		{
			if (_listening)
			{
				await this.ListenAsync(true);
			}


			lock (SyncLock)
			{
				if (this._pendingConnection != null)
				{
					try
					{
						this._pendingConnection.StopListening();
					}
					catch (MailException) { }
					this._pendingConnection = null;
				}

				// Example: with MaxConnections 3 and two table entries a new pending connection is
				// armed; with three entries none is.
				if (this._listening && (ListenSettings.MaxConnections == 0 || ListenSettings.MaxConnections > 0 && ListenSettings.MaxConnections > this._connections.Count))
				{
					this.CreatePendingConnection();
				}
			}

			// Existing clients are dropped only after the new pending connection is armed.
			await this.DisconnectAllAsync();

			if (_listening)
			{
				await this.ListenAsync(false);
			}
		} //RestartAsync

		public async Task StopListeningAsync()
		{
			if (_listening)
			{
				// The flag is cleared before disconnecting, so the connect handler will not create
				// a new pending connection while shutdown runs.
				await this.ListenAsync(true);
				this._listening = false;
				// By now _listening is false, so DisconnectAllAsync skips its ListenAsync call.
				await this.DisconnectAllAsync();

				lock (SyncLock)
				{
					if (this._pendingConnection != null)
					{
						try
						{
							this._pendingConnection.StopListening();
						}
						catch (MailException) { }
						this._pendingConnection = null;
					}
				}
			}
		} //StopListeningAsync

		public async Task SendAsync(string a, byte[] b)
		{
			// GetConnection throws MailException for an unknown ID before anything is sent; the
			// other send and close methods below behave the same way.
			await this.GetConnection(a).SendAllAsync(b);
			return;
		} //SendAsync

		public async Task SendFileAsync(string a, string b)
		{
			await this.GetConnection(a).SendFileAsync(b);
			return;
		} //SendFileAsync

		public async Task SendLineAsync(string a, string b)
		{
			await this.GetConnection(a).SendLineAsync(b);
			return;
		} //SendLineAsync

		public async Task SendBytesAsync(string a, byte[] b)
		{
			await this.GetConnection(a).SendAllAsync(b);
			return;
		} //SendBytesAsync

		public async Task SendRangeAsync(string a, byte[] b, int c, int d)
		{
			await this.GetConnection(a).SendRangeAsync(b, c, d);
			return;
		} //SendRangeAsync

		public async Task SendTextAsync(string a, string b)
		{
			// The string is encoded with the current text charset and sent as raw bytes.
			await this.SendBytesAsync(a, StringHelper.EncodeText(b, this.GetTextCharset()));
			return;
		} //SendTextAsync

		public async Task SetUploadStreamAsync(string a, global::Configuration.Packet b)
		{
			await this.GetConnection(a).SendAsync(b);
			return;
		} //SetUploadStreamAsync

		public async Task DisconnectAsync(string a)
		{
			await this.GetConnection(a).OnDisconnectingAsync();
			return;
		} //DisconnectAsync

		public async Task CloseAsync(string a)
		{
			await this.GetConnection(a).CloseAsync();
			return;
		} //CloseAsync

		public async Task DisconnectAllAsync()
		{
			if (_listening)
			{
				await this.ListenAsync(false);
			}

			// Rounds repeat until the table is empty, since connections may still be present after
			// a pass.
			while (ThreadWaiter.GetCount(this._connections) > 0)
			{
				// A clone is walked so removals made during the awaits do not break the
				// enumerator; ContainsKey skips entries already gone.
				IEnumerator enumerator = ThreadWaiter.GetKeys(this._connections.Clone() as Hashtable);
				while (enumerator.MoveNext())
				{
					String connectionId = (String)enumerator.Current;
					if (this._connections.ContainsKey(connectionId))
					{
						NativeConnection tempConnection = this.FindConnection(connectionId, false);
						if (tempConnection != null)
						{
							await tempConnection.OnDisconnectingAsync();
						}
					}
				}
				// Lets the remaining connections finish before the table is checked again.
				await this.WaitRemainingAsync();
			}
		} //DisconnectAllAsync

		private NativeConnection GetConnection(String a)
		{
			return this.FindConnection(a, true);
		} //GetConnection

		/// <summary>
		/// With b true a missing ID throws MailException; with b false the caller gets null and
		/// must check it.
		/// </summary>
		private NativeConnection FindConnection(String a, bool b)
		{
			Object c = null;
			lock (SyncLock)
			{
				c = ThreadWaiter.GetItem(this._connections, a);
			}
			if (b && c == null)
			{
				throw new MailException(ErrorHandleClose, "Invalid connectionID.");
			}
			return (NativeConnection)c;
		} //FindConnection

		internal override async Task WaitAsync(int a)
		{
			// Iterates a snapshot so the table can change while each stream wait is awaited.
			Hashtable tempArr = (Hashtable)this._connections.Clone();
			IEnumerator enumerator = ThreadWaiter.GetKeys(tempArr);
			while (enumerator.MoveNext())
			{
				String connectionId = (String)enumerator.Current;
				if (this._connections.ContainsKey(connectionId))
				{
					NativeConnection tempConnection = this.FindConnection(connectionId, false);
					if (tempConnection != null)
					{
						await tempConnection.WaitForStreamAsync();
					}
				}
			}

			await base.WaitAsync(a);
		} //WaitAsync

		protected internal override async Task<string> GetConfigAsync(PipeCommand a)
		{
			if (a.HasName("MaxConnections"))
			{
				if (a.IsLookup())
				{
					return this._maxConnections.ToString() ?? "";
				}
				else
				{
					this._maxConnections = a.GetIntValue();
					return "";
				}
			}

			// Every other setting name goes to the base channel.
			return await base.GetConfigAsync(a);
		} //GetConfigAsync

		public async Task RemoveConnectionAsync(String a)
		{
			// An unknown ID is ignored; the entry is removed before the disconnect is awaited, so
			// DisconnectAllAsync skips it meanwhile.
			if (_connections.ContainsKey(a))
			{
				NativeConnection tempConnection = this.GetConnection(a);
				this._connections.Remove(a);
				await tempConnection.OnDisconnectingAsync();
				tempConnection.Dispose();
			}
			return;
		} //RemoveConnectionAsync

		public NamedPipeChannel.SecurityAttributes GetStatus()
		{
			return _securityAttributes;
		} //GetStatus

		#endregion

		#region  Internal Methods

		private void OnConnected(String a) // Connected event of PipeServer2
		{
			// The pending connection is read under the lock and checked for null, since stop or
			// restart may already have cleared it when a connect event arrives.
			NativeConnection tempPending;
			lock (this.SyncLock)
			{
				tempPending = this._pendingConnection;
			}
			// Only a connect event whose ID matches the pending connection's name is recorded;
			// other IDs pass through unchanged.
			if (tempPending != null && tempPending.GetName().Equals(a))
			{
				lock (this.SyncLock)
				{
					if (this._pendingConnection != null)
					{
						ThreadWaiter.SetItem(this._connections, a, this._pendingConnection);
					}
				}
				// Example: _maxConnections 2 with two entries after the add means no new pending
				// connection, so the server stops taking clients until a restart or listen call
				// arms one.
				if (this._listening && (this._maxConnections == 0 || this._maxConnections > 0 && this._maxConnections > this._connections.Count))
				{
					this.CreatePendingConnection();
				}
				else
				{
					this._pendingConnection = null;
				}
			}
		} //OnConnected

		private void CreatePendingConnection() 
		{
			// Every pending connection gets a fresh GUID string as its ID, which later keys its
			// table entry.
			String tempConnectionID = Guid.NewGuid().ToString();
			lock (this.SyncLock)
			{
				this._pendingConnection = new NativeConnection(this, tempConnectionID);
				try
				{
					this._pendingConnection.Listen();
				}
				catch (MailException ex) {
					// A pipe-connect failure is reported as an error event and the new object
					// stays as _pendingConnection; other failures propagate to the caller.
					if (ex.GetCode() == ErrorPipeConnect)
					{
						this.RaiseError(ex.GetCode(), ex.GetText());
					}
					else
					{
						throw ex;
					}
				}
			}
		} //CreatePendingConnection



        #endregion

    } //PipeServer2

} //NamedPipes
