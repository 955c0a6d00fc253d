using System;
using System.Threading;

namespace nsoftware.@async.IPWorks
{
	/// <summary>
	/// Information about errors during data delivery.
	/// </summary>
	/// <remarks>
	/// Fired when information is available about errors during data delivery.
	/// </remarks>
	public class NetClockErrorEventArgs : AsyncEventArgs
	{
		/// <summary>
		/// Copied from the client before any handler runs.
		/// </summary>
		internal String Charset;

		/// <summary>
		/// Carries the code of the failure being reported. Description holds the matching text.
		/// </summary>
		internal Int32 _ErrorCode;
		internal String _Description;

		/// <param name="cancellationToken">The cancellation token for the operation.</param>
		public NetClockErrorEventArgs(CancellationToken cancellationToken) : base(cancellationToken)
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
