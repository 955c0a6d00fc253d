/*
 * Event data for a disconnection, holding a status code and description as read-only getters over
 * fields set within the assembly.
 */
using System;
namespace nsoftware.async.IPWorks {
	public class RcpDisconnectedEventArgs : System.EventArgs {
		#region " Properties "
		internal string Charset = null;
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
		public RcpDisconnectedEventArgs() {
		}
	}
}
