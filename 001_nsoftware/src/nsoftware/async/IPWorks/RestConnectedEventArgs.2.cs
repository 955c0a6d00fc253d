/*
 * Hands event handlers a read-only status code and description, which only code inside this
 * assembly can set through the internal fields.
 */
namespace nsoftware.@async.IPWorks {
	using System;

	public class RestConnectedEventArgs : EventArgs {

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
