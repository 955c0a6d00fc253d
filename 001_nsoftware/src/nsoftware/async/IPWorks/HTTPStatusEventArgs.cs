using System;
using System.ComponentModel;
using System.IO.Compression;
using System.Net.Sockets;
using System.Security.Cryptography.X509Certificates;
using System.Threading;
using Common;
namespace nsoftware.@async.IPWorks {
	/// <summary>The event data for the HTTPStatus event.</summary>
	///
	/// <remarks>
	/// This event reports status messages from the server.
	/// </remarks>
  public  class HTTPStatusEventArgs : AsyncEventArgs {
		internal String Charset;
		/// <summary>
		/// The version is kept as the server's text, not parsed into numbers.
		/// </summary>
		internal String _HTTPVersion = null;
		/// <summary>
		/// Starts at 0 and keeps that value until the component stores the server's status code.
		/// </summary>
		internal int _StatusCode = 0;
		/// <summary>
		/// This is the server's own explanation text, so it may be null or vary between servers.
		/// </summary>
		internal String _Description = null;

		[System.Diagnostics.CodeAnalysis.SuppressMessage("Performance", "CA1819:PropertiesShouldNotReturnArrays", Justification="Event arg object requires properties to be settable.")]
		public HTTPStatusEventArgs(System.Threading.CancellationToken cancellationToken) : base(cancellationToken) {}

		/// <summary>The HTTP version.</summary>
		///
		/// <remarks>
		/// This is the version of HTTP sent by the server.
		/// </remarks>
		public String HTTPVersion { get { return _HTTPVersion; } }

		/// <summary>The status code.</summary>
		///
		/// <remarks>
		/// This is the status code of the last request.
		/// </remarks>
		public int StatusCode { get { return _StatusCode; } }

		/// <summary>A description of the status code.</summary>
		///
		/// <remarks>
		/// This is an explanation of the error sent from the server.
		/// </remarks>
		public String Description { get { return _Description; } }
	}
}
