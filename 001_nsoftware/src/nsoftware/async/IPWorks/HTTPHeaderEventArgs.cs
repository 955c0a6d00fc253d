using System;
using System.IO.Compression;
using System.Net.Sockets;
using System.Security.Cryptography.X509Certificates;
using System.Threading;
using Common;
namespace nsoftware.@async.IPWorks {
	/// <summary>The event data for the HTTPHeader event.</summary>
	///
	/// <remarks>
	/// This event is fired when a header field is read from the server.
	/// </remarks>
  public  class HTTPHeaderEventArgs : AsyncEventArgs {
		internal String Charset;
		/// <summary>
		/// Field and Value hold one header line split in two. Both stay null until set, so trimming
		/// or comparing them needs a null check.
		/// </summary>
		internal String _Field = null;
		internal String _Value = null;

		[System.Diagnostics.CodeAnalysis.SuppressMessage("Performance", "CA1819:PropertiesShouldNotReturnArrays", Justification="Event arg object requires properties to be settable.")]
		public HTTPHeaderEventArgs(System.Threading.CancellationToken cancellationToken) : base(cancellationToken) {}

		/// <summary>The header name.</summary>
		///
		/// <remarks>
		/// This is the header (field) name of the received header line.
		/// </remarks>
		public String Field { get { return _Field; } }

		/// <summary>The header value.</summary>
		///
		/// <remarks>
		/// This is the value of the received header line.
		/// </remarks>
		public String Value { get { return _Value; } }
	}
}
