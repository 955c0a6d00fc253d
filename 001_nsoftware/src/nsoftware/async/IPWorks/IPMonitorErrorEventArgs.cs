using System;

namespace nsoftware.@async.IPWorks {

	/// <summary>
  ///		The event arguments for Error.
	/// </summary>
	public class IPMonitorErrorEventArgs : AsyncEventArgs {
		/// <summary>
		/// Only the direct error path sets this. It stays null when the error reports a failing
		/// event handler.
		/// </summary>
		internal String Charset;

		/// <summary>
		/// Handler failures are reported with code -1.
		/// </summary>
		internal int _ErrorCode;
		internal String _Description;

		/// <summary>
		///		Initializes a new instance of the IPMonitorErrorEventArgs class.
		/// </summary>
		/// <param name = "cancellationToken" >A cancellation token that can be used to cancel events and callbacks.</param>
		public IPMonitorErrorEventArgs(System.Threading.CancellationToken cancellationToken) : base(cancellationToken) { }

    /// <summary>
    /// The error code from the API.
    /// </summary>
    public int ErrorCode { get { return _ErrorCode; } }

    /// <summary>
    /// The error message from the API.
    /// </summary>
    public String Description { get { return _Description; } }
  }
}
