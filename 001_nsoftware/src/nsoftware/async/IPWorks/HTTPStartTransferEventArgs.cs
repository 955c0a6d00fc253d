using System;
using System.IO.Compression;
using System.Net.Sockets;
using System.Security.Cryptography.X509Certificates;
using System.Threading;
using Common;
namespace nsoftware.@async.IPWorks {
	/// <summary>The event data for the HTTPStartTransfer event.</summary>
	///
	/// <remarks>
	/// This event is fired when a document begins transfer.
	/// </remarks>
  public  class HTTPStartTransferEventArgs : AsyncEventArgs {
		internal String Charset;
		/// <summary>
		/// Only 0 (sending) and 1 (receiving) are documented. The default 0 reads as sending if the
		/// component never sets it.
		/// </summary>
		internal int _Direction = 0;

		[System.Diagnostics.CodeAnalysis.SuppressMessage("Performance", "CA1819:PropertiesShouldNotReturnArrays", Justification="Event arg object requires properties to be settable.")]
		public HTTPStartTransferEventArgs(System.Threading.CancellationToken cancellationToken) : base(cancellationToken) {}

		/// <summary>0 (sending), or 1 (receiving).</summary>
		///
		/// <remarks>
		/// This is the direction of the transfer.
		/// </remarks>
		public int Direction { get { return _Direction; } }
	}
}
