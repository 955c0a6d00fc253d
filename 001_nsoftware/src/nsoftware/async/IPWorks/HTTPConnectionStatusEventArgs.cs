using System;
using System.ComponentModel;
using System.IO.Compression;
using System.Net.Sockets;
using System.Security.Cryptography.X509Certificates;
using System.Threading;
using Common;
namespace nsoftware.@async.IPWorks {
	/// <summary>The event data for the HTTPConnectionStatus event.</summary>
	///
	/// <remarks>
	/// This event is fired while a connection is being established.
	/// </remarks>
  public  class HTTPConnectionStatusEventArgs : AsyncEventArgs {
		internal String Charset;
		/// <summary>
		/// Null until the component fills it in, so a handler must allow for a missing phase.
		/// </summary>
		internal String _ConnectionEvent = null;
		/// <summary>
		/// Starts at 0 and keeps that value unless the component stores the code of the last
		/// request.
		/// </summary>
		internal int _StatusCode = 0;
		/// <summary>
		/// Null when no description was supplied, so check it before formatting or logging.
		/// </summary>
		internal String _Description = null;

		[System.Diagnostics.CodeAnalysis.SuppressMessage("Performance", "CA1819:PropertiesShouldNotReturnArrays", Justification="Event arg object requires properties to be settable.")]
		public HTTPConnectionStatusEventArgs(System.Threading.CancellationToken cancellationToken) : base(cancellationToken) {}

		/// <summary>The current phase of the connection process.</summary>
		///
		/// <remarks>
		/// Describes the phase of connection being reported.
		/// </remarks>
		public String ConnectionEvent { get { return _ConnectionEvent; } }

		/// <summary>The status code.</summary>
		///
		/// <remarks>
		/// This is the status code of the last request.
		/// </remarks>
		public int StatusCode { get { return _StatusCode; } }

		/// <summary>A description of the status code.</summary>
		///
		/// <remarks>
		/// This is a description of the status code.
		/// </remarks>
		public String Description { get { return _Description; } }
	}
}
