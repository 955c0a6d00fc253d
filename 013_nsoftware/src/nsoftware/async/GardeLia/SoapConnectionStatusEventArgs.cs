/*
 * Event data for a connection status change: the event name, a status code and a description,
 * assigned internally and read-only to handlers.
 */
namespace nsoftware.@async.GardeLia {
	using System;
	using System.ComponentModel;
	public class SoapConnectionStatusEventArgs : EventArgs {
		internal string Charset = null;
		public string ConnectionEvent {
			get {
				return _ConnectionEvent;
			}
		}
		internal string _ConnectionEvent = null;

		public int StatusCode {
			get {
				return _StatusCode;
			}
		}
		/// <summary>
		/// Until assigned, the code stays 0 and the strings stay null.
		/// </summary>
		internal int _StatusCode = 0;

		public string Description {
			get {
				return _Description;
			}
		}
		internal string _Description = null;    
		public SoapConnectionStatusEventArgs() {}
	}
}
