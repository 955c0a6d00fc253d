/*
 * Hands event handlers a read-only connection event name, status code and description, all set
 * through internal fields.
 */
namespace nsoftware.@async.IPWorks {
	using System;

	public class RestConnectionStatusEventArgs : EventArgs {

		public string ConnectionEvent {
			get { return _ConnectionEvent; }
		}
		/// <summary>
		/// Stays null until assembly code assigns it, and the getter returns it unchanged.
		/// </summary>
		internal string _ConnectionEvent = null;

		public int StatusCode {
			get { return _StatusCode; }
		}
		internal int _StatusCode = 0;

		public string Description {
			get { return _Description; }
		}
		internal string _Description = null;
		internal string Charset = null;

	}
}
