/*
 * Hands event handlers one read-only message, set through an internal field.
 */
namespace nsoftware.@async.IPWorks {
	using System;

	public class RestSSLStatusEventArgs : EventArgs {

		public string Message {
			get { return _Message; }
		}
		internal string _Message = null;
		internal string Charset = null;

	}
}
