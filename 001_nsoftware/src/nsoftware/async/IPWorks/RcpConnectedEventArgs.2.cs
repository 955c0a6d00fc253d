/*
 * Event data with a status code and description; the getters only read fields that code in the
 * same assembly sets.
 */
using System;
namespace nsoftware.async.IPWorks {
	public class RcpConnectedEventArgs : System.EventArgs {
		#region " Properties "
		internal string Charset = null;
		public int StatusCode {
			get {
				return _StatusCode;
			}
		}
		/// <summary>
		/// Stays 0 until it is set.
		/// </summary>
		internal int _StatusCode = 0;

		public string Description {
			get {
				return _Description;
			}
		}
		internal string _Description = null;

		#endregion

		// Constructor
		public RcpConnectedEventArgs() {
		}
	}
}
