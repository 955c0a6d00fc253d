using System;

namespace nsoftware.RalsaZa{
	/// <summary>
	///	The event arguments for the PipeServerError event.
	/// </summary>
	public class PipeServerErrorEventArgs : EventArgs {
		internal string Charset;

		/// <summary>
		/// The identifier ties this error to one connection rather than to the server as a whole.
		/// </summary>
		internal string _ConnectionId;
		/// <summary>
		///	A unique identifier for the connection that is associated with this error.
		/// </summary>
		public string ConnectionId {
			get { return _ConnectionId; }
		}
		
		internal int _ErrorCode;
		/// <summary>
		///	A code indicating the error that occurred.
		/// </summary>
		public int ErrorCode {
			get { return _ErrorCode; }
		}
		
		/// <summary>
		/// ErrorCode and Description are fixed when the event is raised and are read-only to
		/// handlers.
		/// </summary>
		internal string _Description;
		/// <summary>
		///	A description of the error.
		/// </summary>
		public string Description {
			get { return _Description; }
		}
	}
}
