using System;

namespace nsoftware.@async.IPWorks
{
	/// <summary>
	///   The data for the <see cref="Rexec.OnError" /> event.
	/// </summary>
	public class RexecErrorEventArgs : EventArgs {
		/// <summary>
		/// Charset is internal and unread by this class.
		/// </summary>
		internal string Charset = null;
		/// <summary>
		/// Returns a code indicating the error condition.
		/// </summary>
		public int ErrorCode { get { return _ErrorCode; } }

		/// <summary>
		/// ErrorCode defaults to 0 and Description to null until they are assigned.
		/// </summary>
		internal int _ErrorCode = 0;
		/// <summary>
		/// Returns a description of the error condition.
		/// </summary>
		public string Description { get { return _Description; } }

		internal string _Description = null;

		public RexecErrorEventArgs() : base() {
      }
	}
}
