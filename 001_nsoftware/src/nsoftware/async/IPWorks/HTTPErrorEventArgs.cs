using System;
using System.ComponentModel;
using System.IO.Compression;
using System.Net.Sockets;
using System.Security.Cryptography.X509Certificates;
using System.Threading;
using Common;
namespace nsoftware.@async.IPWorks {
	/// <summary>The event data for the HTTPError event.</summary>
	///
	/// <remarks>
	/// The event caches information about exceptional conditions that occur during the operation of the control.
	/// 
	/// <i>ErrorCode</i> is the code associated with the error.
	/// 
	/// <i>Description</i> contains a textual description of the error.
	/// </remarks>
  public  class HTTPErrorEventArgs : AsyncEventArgs {
		internal String Charset;
		/// <summary>
		/// Both the code and the description are filled in before the event fires. If left unset,
		/// they read as 0 and null.
		/// </summary>
		internal int _ErrorCode = 0;
		/// <summary>
		/// Description is free text, so match on ErrorCode rather than on this string.
		/// </summary>
		internal String _Description = null;

		[System.Diagnostics.CodeAnalysis.SuppressMessage("Performance", "CA1819:PropertiesShouldNotReturnArrays", Justification="Event arg object requires properties to be settable.")]
		public HTTPErrorEventArgs(System.Threading.CancellationToken cancellationToken) : base(cancellationToken) {}

		/// <summary>The error code.</summary>
		///
		/// <remarks>
		/// The error code associated with this event.
		/// </remarks>
		public int ErrorCode { get { return _ErrorCode; } }

		/// <summary>A description of the error.</summary>
		///
		/// <remarks>
		/// This is a description of the exceptional event.
		/// </remarks>
		public String Description { get { return _Description; } }
	}
}
