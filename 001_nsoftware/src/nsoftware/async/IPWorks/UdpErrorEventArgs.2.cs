using System;
namespace nsoftware.async.IPWorks {
	/// <summary>The event arguments.</summary>
	public class UdpErrorEventArgs : System.EventArgs {
		/// <summary>
		/// The error code.
		/// </summary>
		/// <remarks>This is the error code.</remarks>
		public int ErrorCode {
			get { return _ErrorCode; }
		}

		/// <summary>
		/// A description of the error.
		/// </summary>
		/// <remarks>
		/// This is a text description of the error.
		/// </remarks>
		public string Description {
			get { return _Description; }
		}
		/// <summary>
		/// Charset is assigned nowhere in this class and no member here reads it.
		/// </summary>
		internal string Charset = null;
		/// <summary>
		/// ErrorCode and Description expose these internal fields read-only; until set, they stay 0
		/// and null.
		/// </summary>
		internal int _ErrorCode = 0;
		internal string _Description = null;

		/// <summary>The event arguments constructor.</summary>
		public UdpErrorEventArgs() {
		}
	}
}
