using System;

namespace nsoftware.RalsaZa{
	/// <summary>
	///	The event arguments for the PipeServerReadyToSend event.
	/// </summary>
	public class PipeServerReadyToSendEventArgs : EventArgs {
		internal string Charset;

		/// <summary>
		/// This names the connection whose send buffer can take more data.
		/// </summary>
		internal string _ConnectionId;
		/// <summary>
		///	The Id of the connection requesting more data.
		/// </summary>
		public string ConnectionId {
			get { return _ConnectionId; }
		}
	}
}
