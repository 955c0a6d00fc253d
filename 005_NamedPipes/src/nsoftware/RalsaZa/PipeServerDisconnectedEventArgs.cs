using System;

namespace nsoftware.RalsaZa{
	/// <summary>
	///	The event arguments for the PipeServerDisconnected event.
	/// </summary>
	public class PipeServerDisconnectedEventArgs : EventArgs {
		internal string Charset;

		/// <summary>
		/// This holds the same identifier as the one reported when the connection was accepted.
		/// </summary>
		internal string _ConnectionId;
		/// <summary>
		///	The unique identifier of the connection disconnected from the server.
		/// </summary>
		public string ConnectionId {
			get { return _ConnectionId; }
		}
	}
}
