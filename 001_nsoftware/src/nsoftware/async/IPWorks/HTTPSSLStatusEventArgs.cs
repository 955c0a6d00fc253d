using System;
using System.IO.Compression;
using System.Net.Sockets;
using System.Security.Cryptography.X509Certificates;
using System.Threading;
using Common;
namespace nsoftware.@async.IPWorks {
	/// <summary>The event data for the HTTPSSLStatus event.</summary>
	///
	/// <remarks>
	/// This event is fired when a message is returned by SSL regarding its state.
	/// </remarks>
  public  class HTTPSSLStatusEventArgs : AsyncEventArgs {
		internal String Charset;
		/// <summary>
		/// Informational only. Nothing in this class acts on it, and it stays null until set.
		/// </summary>
		internal String _Message = null;

		[System.Diagnostics.CodeAnalysis.SuppressMessage("Performance", "CA1819:PropertiesShouldNotReturnArrays", Justification="Event arg object requires properties to be settable.")]
		public HTTPSSLStatusEventArgs(System.Threading.CancellationToken cancellationToken) : base(cancellationToken) {}

		/// <summary>The SSL status message.</summary>
		///
		/// <remarks>
		/// This is the message describing the state of the SSL connections, for information purposes only.
		/// </remarks>
		public String Message { get { return _Message; } }
	}
}
