/*
 * Carries a read-only status message to event handlers, which is filled in through the internal
 * field.
 */
using System;

#pragma warning disable 1591

namespace nsoftware.@async.IPWorks {

	/// <summary>The event data for the SSLStatus event.</summary>
	public class HtmlmailerSSLStatusEventArgs : EventArgs {

		internal string Charset = null;
		internal string _Message = null;

		
		public string Message {
			get {
				return _Message;
			}
		}

		/// <summary>
		/// Message stays null until that field is assigned.
		/// </summary>
		public HtmlmailerSSLStatusEventArgs() {}
	}

}
