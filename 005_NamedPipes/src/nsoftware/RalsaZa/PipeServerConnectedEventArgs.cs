using System;

namespace nsoftware.RalsaZa{
	/// <summary>
	///	The event arguments for the PipeServerConnected event.
	/// </summary>
	public class PipeServerConnectedEventArgs : EventArgs {
		/// <summary>
		/// Charset is set by the component and is used only to decode text. It is internal, so
		/// consumers cannot set it.
		/// </summary>
		internal string Charset;

		internal string _ConnectionId;
		/// <summary>
		///	The unique identifier of the connection accepted by the server.
		/// </summary>
		public string ConnectionId {
			get { return _ConnectionId; }
		}
	}
}
