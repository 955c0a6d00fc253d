using System;
using System.ComponentModel;
using System.IO.Compression;
using System.Net.Sockets;
using System.Security.Cryptography.X509Certificates;
using System.Threading;
using Common;
namespace nsoftware.@async.IPWorks {
	/// <summary>The event data for the HTTPDisconnected event.</summary>
	///
	/// <remarks>
	/// This event is fired when a connection is closed.
	/// </remarks>
  public  class HTTPDisconnectedEventArgs : AsyncEventArgs {
		internal String Charset;
		/// <summary>
		/// Defaults to 0 and is only ever read here. The event reports whatever last status code
		/// the component stored.
		/// </summary>
		internal int _StatusCode = 0;
		/// <summary>
		/// Null when no description was supplied.
		/// </summary>
		internal String _Description = null;

		[System.Diagnostics.CodeAnalysis.SuppressMessage("Performance", "CA1819:PropertiesShouldNotReturnArrays", Justification="Event arg object requires properties to be settable.")]
		public HTTPDisconnectedEventArgs(System.Threading.CancellationToken cancellationToken) : base(cancellationToken) {}

		/// <summary>The status code.</summary>
		///
		/// <remarks>
		/// This is the last received status code.
		/// </remarks>
		public int StatusCode { get { return _StatusCode; } }

		/// <summary>A description of the status code.</summary>
		///
		/// <remarks>
		/// This is a description of the last received status code.
		/// </remarks>
		public String Description { get { return _Description; } }
	}
}
