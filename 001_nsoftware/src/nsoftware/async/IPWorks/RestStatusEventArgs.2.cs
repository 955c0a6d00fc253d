/*
 * Hands event handlers a read-only HTTP version, status code and description, filled in through
 * internal fields.
 */
namespace nsoftware.@async.IPWorks {
	using System;

	public class RestStatusEventArgs : EventArgs {

		public string HTTPVersion {
			get { return _HTTPVersion; }
		}
		/// <summary>
		/// Kept as a string and returned exactly as assigned, null by default.
		/// </summary>
		internal string _HTTPVersion = null;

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
