using System;
using System.Threading;

namespace nsoftware.@async.IPWorks
{
	/// <summary>
	/// Provides information about errors during data delivery.
	/// </summary>
	/// <remarks>
	/// Provides information about errors during data delivery.
	/// </remarks>
	public class MXErrorEventArgs : AsyncEventArgs
	{
		/// <summary>
		/// Set from the client before handlers run, but left unset when ReportEventError raises the
		/// event.
		/// </summary>
		internal String Charset;

		/// <summary>
		/// -1 when the error came from an exception thrown by a response handler.
		/// </summary>
		internal Int32 _ErrorCode;
		internal String _Description;

		/// <param name="cancellationToken">The cancellation token for the operation.</param>
		public MXErrorEventArgs(CancellationToken cancellationToken) : base(cancellationToken)
		{
		}

		/// <summary>
		/// The error code.
		/// </summary>
		public int ErrorCode { get { return _ErrorCode; } }

		/// <summary>
		/// A description of the error.
		/// </summary>
		public string Description { get { return _Description; } }
	}
}
