using System;

namespace nsoftware.@async.IPWorks {
	/// <summary> Information about errors during data delivery.
	/// 				 
	/// The class will fire this event when an exception condition occurs during data delivery. This
	/// event information displays the error code and a short description of the error.
	/// </summary>
	public class HtmlmailerErrorEventArgs : System.EventArgs {
		/// <summary>
		/// As in the other event classes, Charset is internal and no property exposes it to
		/// handlers.
		/// </summary>
		internal string Charset = null;

		/// <summary>The error code sent by the service.</summary>
		public int ErrorCode {
			get { return _ErrorCode; }
		}
		/// <summary>
		/// ErrorCode defaults to 0 and Description to null until internal code assigns the backing
		/// fields.
		/// </summary>
		internal int _ErrorCode = 0;

		/// <summary>Text description of the error.</summary>
		public string Description {
			get { return _Description; }
		}
		internal string _Description = null;

		public HtmlmailerErrorEventArgs() { }
	}
}
