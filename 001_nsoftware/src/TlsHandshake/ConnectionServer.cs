using System;
using System.Collections;
using System.Threading.Tasks;

namespace TlsHandshake {
	/// <summary>
	/// Implementation of <see href="https://datatracker.ietf.org/doc/html/rfc9000">QUIC</see>.
	/// </summary>
	internal class ConnectionServer : ServerBase
	{
		#region Constants

		/// <summary>
		/// Error code for an unknown connection ID.
		/// </summary>
		public const int InvalidConnectionIdErrorCode = 1008;

		/// <summary>
		/// Logging information code.
		/// </summary>
		public const int PacketIgnoredCode = 1009;

		#endregion
		#region Variables

		/// <summary>
		/// The collection of current QUIC connections.
		/// </summary>
		private Hashtable _connections = new Hashtable();

		/// <summary>
		/// The timeout value.
		/// </summary>
		private int _timeout = 60;

		/// <summary>
		/// The Supported versions.
		/// </summary>
		private long[] _supportedVersions = {4278190109L};

		#endregion
		#region Initialization

		/// <summary>
		/// Creates a QUIC server.
		/// </summary>
		/// <param name="component">An object representing the component.</param>
		/// <param name="keyManager">An object passed on to the base server.</param>
		public ConnectionServer(object component, object keyManager) : base(component, keyManager)
		{
		}

		/// <summary>
		/// Processes the QUIC packets.
		/// </summary>
		/// <param name="once">Determines whether to work only once.</param>
		public async Task StartAsync(bool once)
		{
			await base._iKA(once);
		}

		/// <summary>
		/// Processes the QUIC packets until stopped.
		/// </summary>
		/// <returns>The task.</returns>
		public async Task RunAsync()
		{
			await StartAsync(false);
		}

		#endregion
		#region Overridden Methods

		/// <summary>
		/// Processes QUIC packets.
		/// </summary>
		/// <param name="data">The received packets.</param>
		/// <param name="remoteAddress">The remote address.</param>
		/// <param name="remotePort">The remote port.</param>
		/// <returns>The task.</returns>
		public override async Task ProcessDatagramAsync(byte[] data, string remoteAddress, int remotePort)
		{
			// The key is the remote endpoint, so a client that changes address or port is treated
			// as a new connection.
			string key = remoteAddress + ":" + remotePort.ToString();

			if (!_connections.ContainsKey(key))
			{
				// Only a first packet from an unknown endpoint is checked for size; later
				// datagrams on a known key are passed on whatever their length.
				if (data.Length < 1200)
				{
					// The initial QUIC version V1.0 packets length >= 1200, skip if it was less.
					// https://www.rfc-editor.org/rfc/rfc9000#name-datagram-size
					_jdf(PacketIgnoredCode, "Ignore the QUIC initial packets that length < " + 1200.ToString());
					return;
				}

				// The connection is created before the accept hook runs, and it is simply dropped
				// if the hook rejects it.
				ServerConnection quicConnection = CreateConnection(key);

				// A one-element array lets the hook return its decision through the argument.
				bool[] isAccept = new bool[]{true};
				OnInitialPacketValidating(remoteAddress, remotePort, isAccept);

				if (isAccept[0])
				{
					// The connection is stored before its first datagram is handled, so datagrams
					// that follow during that call find it by key.
					DictionaryHelper._BB(_connections, key, quicConnection);
					await quicConnection._cAc(data, remoteAddress, remotePort);
				}
			}
			else
			{
				// Throws a HandshakeException if the key was removed between the lookup and this
				// call.
				await GetConnection(key)._cAc(data, remoteAddress, remotePort);
			}
		}

		/// <summary>
		/// Processes a request through the base server.
		/// </summary>
		/// <param name="request">The request.</param>
		/// <returns>The string.</returns>
		protected internal override async Task<string> ProcessRequestAsync(CredentialRequest request)
		{
			return await base.ProcessRequestAsync(request);
		}

		/// <summary>
		/// Receives a datagram from the given remote endpoint.
		/// </summary>
		/// <param name="data">The received data.</param>
		/// <param name="remoteAddress">The remote address.</param>
		/// <param name="remotePort">The remote port.</param>
		/// <returns>The task.</returns>
		public async Task ReceiveDatagramAsync(byte[] data, string remoteAddress, int remotePort)
		{
			_F8D(remoteAddress);
			_JPD(remotePort);
			await _agc(data);
		}

		#endregion
		#region Connection Management

		/// <summary>
		/// Gets the supported versions.
		/// </summary>
		/// <returns>The versions.</returns>
		public long[] GetSupportedVersions()
		{
			return _supportedVersions;
		}

		/// <summary>
		/// Sets the timeout value.
		/// </summary>
		/// <param name="timeout">The value.</param>
		public void SetIdleTimeout(int timeout)
		{
			_timeout = timeout;
		}

		/// <summary>
		/// Gets the timeout value.
		/// </summary>
		/// <returns>The value.</returns>
		public int GetIdleTimeout()
		{
			return _timeout;
		}

		/// <summary>
		/// Gets the current connections, keyed by connection ID.
		/// </summary>
		/// <returns>The connections.</returns>
		public Hashtable GetConnections()
		{
			return _connections;
		}

		/// <summary>
		/// Determines whether the server is running.
		/// </summary>
		/// <returns>true if running; otherwise, false.</returns>
		public bool IsRunning()
		{
			return _fNc();
		}

		/// <summary>
		/// Sends data over the given connection.
		/// </summary>
		/// <param name="connectionId">The connection ID.</param>
		/// <param name="data">The data.</param>
		/// <returns>The task.</returns>
		public async Task SendToConnectionAsync(string connectionId, byte[] data)
		{
			// Throws a HandshakeException when no connection has this ID.
			await GetConnection(connectionId)._c6h(data);
		}

		/// <summary>
		/// Terminates the given connection.
		/// </summary>
		/// <param name="connectionId">The connection ID.</param>
		/// <returns>The task.</returns>
		public async Task TerminateConnectionAsync(string connectionId)
		{
			await GetConnection(connectionId)._EWc();
		}

		/// <summary>
		/// Closes the given connection.
		/// </summary>
		/// <param name="connectionId">The connection ID.</param>
		/// <returns>The task.</returns>
		public async Task CloseConnectionAsync(string connectionId)
		{
			await GetConnection(connectionId)._I7e();
		}

		#endregion
		#region Event Handlers

		/// <summary>
		/// Called when a connection fails; does nothing.
		/// </summary>
		/// <param name="connectionId">The connection ID.</param>
		/// <param name="statusCode">The status code.</param>
		/// <param name="description">The description.</param>
		public void OnConnectionFailed(string connectionId, int statusCode, string description)
		{
		}

		/// <summary>
		/// Called when a connection is idle; does nothing.
		/// </summary>
		/// <param name="connectionId">The connection ID.</param>
		/// <param name="errorCode">The error code.</param>
		/// <param name="description">The description.</param>
		public void OnConnectionIdle(string connectionId, int errorCode, string description)
		{
		}

		/// <summary>
		/// Passes received data on to <see cref="OnDatagramReceived"/>.
		/// </summary>
		/// <param name="connectionId">A unique identifier for the connection.</param>
		/// <param name="data">The received data.</param>
		public void ForwardDatagram(string connectionId, byte[] data)
		{
			OnDatagramReceived(connectionId, data);
		}

		/// <summary>
		/// Removes a known connection and reports its disconnection.
		/// </summary>
		/// <param name="connectionId">A unique identifier for the connection.</param>
		/// <param name="statusCode">An error code indicating the reason of disconnection.</param>
		/// <param name="description">A human-readable description for the disconnection.</param>
		public void DisconnectConnection(string connectionId, int statusCode, string description)
		{
			if (_connections.ContainsKey(connectionId))
			{
				// Handlers run while the connection is still stored, so they can still look it up.
				OnConnectionDisconnected(connectionId, statusCode, description);
				// The key is removed from the table only here.
				_connections.Remove(connectionId);
			}
		}

		/// <summary>
		/// Reports that a connection was closed.
		/// </summary>
		/// <param name="connectionId">A unique identifier for the connection.</param>
		/// <param name="errorCode">The error code.</param>
		/// <param name="description">The description.</param>
		public void NotifyConnectionClosed(string connectionId, int errorCode, string description)
		{
			OnConnectionClosed(connectionId, errorCode, description);
		}

		/// <summary>
		/// Reports that a connection was removed.
		/// </summary>
		/// <param name="connectionId">A unique identifier for the connection.</param>
		public void RemoveConnection(string connectionId)
		{
			OnConnectionRemoved(connectionId);
		}

		/// <summary>
		/// Called when a connection migrates; does nothing.
		/// </summary>
		/// <param name="connectionId">A unique identifier for the connection.</param>
		/// <param name="reason">The reason.</param>
		public void OnConnectionMigrated(string connectionId, string reason)
		{
		}

		/// <summary>
		/// Called when a connection is reset; does nothing.
		/// </summary>
		/// <param name="connectionId">A unique identifier for the connection.</param>
		/// <param name="statusCode">The status code.</param>
		/// <param name="description">The description.</param>
		public void OnConnectionReset(string connectionId, int statusCode, string description)
		{
		}

		/// <summary>
		/// Called before a new connection is accepted; clearing the first flag rejects it.
		/// </summary>
		/// <param name="remoteAddress">The remote address.</param>
		/// <param name="remotePort">The remote port.</param>
		/// <param name="accept">Whether the connection is accepted.</param>
		public void OnInitialPacketValidating(string remoteAddress, int remotePort, bool[] accept)
		{
		}

		/// <summary>
		/// Fires when a new packet has been received.
		/// </summary>
		/// <param name="connectionId">The connection ID.</param>
		/// <param name="eventData">The received data.</param>
		public void OnDatagramReceived(string connectionId, byte[] eventData)
		{
		}

		/// <summary>
		/// Fires when a connection is disconnected.
		/// </summary>
		/// <param name="connectionId">The connection ID.</param>
		/// <param name="statusCode">An error code indicating the reason of disconnection.</param>
		/// <param name="description">A human-readable description for the disconnection.</param>
		public void OnConnectionDisconnected(string connectionId, int statusCode, string description)
		{
		}

		/// <summary>
		/// Fires when a connection is closed.
		/// </summary>
		/// <param name="connectionId">The connection ID.</param>
		/// <param name="statusCode">The status code.</param>
		/// <param name="description">The description.</param>
		public void OnConnectionClosed(string connectionId, int statusCode, string description)
		{
		}

		/// <summary>
		/// Fires when a connection is removed.
		/// </summary>
		/// <param name="connectionId">The connection ID.</param>
		public void OnConnectionRemoved(string connectionId)
		{
		}

		#endregion
		#region Connections

		/// <summary>
		/// Gets the timeout value.
		/// </summary>
		/// <returns>The value.</returns>
		public int GetTimeout()
		{
			return this._timeout;
		}

		/// <summary>
		/// Sets the timeout value.
		/// </summary>
		/// <param name="timeout">The value.</param>
		public void SetTimeout(int timeout)
		{
			// Writes the same field as SetIdleTimeout, so both setters change a single value.
			this._timeout = timeout;
		}

		/// <summary>
		/// To get the corresponded QUIC connection by the connection ID.
		/// </summary>
		/// <param name="connectionID">The connection ID.</param>
		/// <returns>The Quic connection.</returns>
		protected internal ServerConnection GetConnection(string connectionID)
		{
			object connection = DictionaryHelper._wDe(this._connections, connectionID);
			if (connection == null)
			{
				// A missing key and a stored null both end up here.
				throw new HandshakeException(InvalidConnectionIdErrorCode, "Invalid connectionID.");
			}

			return (ServerConnection)connection;
		}

		/// <summary>
		/// Gets a new QUIC connection.
		/// </summary>
		/// <param name="connectionId">The connection ID.</param>
		/// <returns>The QUIC connection.</returns>
		private ServerConnection CreateConnection(string connectionId)
		{
			// Each connection gets its own new lock object, so connections do not share one.
			return new ServerConnection(null, new object(), this, connectionId);
		}

		/// <summary>
		/// Gets the number of current connections.
		/// </summary>
		/// <returns>The number.</returns>
		private int GetConnectionCount()
		{
			return this._connections.Count;
		}

		#endregion
	}

	/// <summary>
	/// A QUIC connection of the QUIC server.
	/// </summary>
	internal class ServerConnection : ConnectionBase
	{
		private string _connectionId = "";

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="component">The component.</param>
		/// <param name="sync">The synchronization object.</param>
		/// <param name="server">The owning server.</param>
		/// <param name="connectionId">The connection ID.</param>
		public ServerConnection(object component, object sync, ConnectionServer server, string connectionId) : base(component, sync, server)
		{
			this._connectionId = connectionId;
		}
	}
}
