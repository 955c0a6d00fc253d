/*
 * Event data for a connection status change: an event string, status code and description, read
 * through getters over internal fields set within the assembly.
 */
using System;
namespace nsoftware.async.IPWorks {
	public class RcpConnectionStatusEventArgs : System.EventArgs {
		#region " Properties "
		internal string Charset = null;
		public string ConnectionEvent {
			get {
				return _ConnectionEvent;
			}
		}
		/// <summary>
		/// Null until it is set.
		/// </summary>
		internal string _ConnectionEvent = null;

		public int StatusCode {
			get {
				return _StatusCode;
			}
		}
		internal int _StatusCode = 0;

		public string Description {
			get {
				return _Description;
			}
		}
		internal string _Description = null;

		#endregion

		// Constructor
		public RcpConnectionStatusEventArgs() {
		}
	}
}
