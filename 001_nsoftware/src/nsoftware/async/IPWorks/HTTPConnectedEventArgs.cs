using System;
using System.ComponentModel;
using System.IO.Compression;
using System.Net.Sockets;
using System.Security.Cryptography.X509Certificates;
using System.Threading;
using Common;
namespace nsoftware.@async.IPWorks {
	/// <summary>The event data for the HTTPConnected event.</summary>
	///
	/// <remarks>
	/// This event is fired when a connection is established.
	/// 
	/// <i>StatusCode</i> will be 0 if successful and will contain an error code if not.
	/// </remarks>
  public  class HTTPConnectedEventArgs : AsyncEventArgs {
		/// <summary>
		/// Fields are internal so the component can fill them before raising the event. Handlers
		/// see them only through read-only properties.
		/// </summary>
		internal String Charset;
		/// <summary>
		/// Stays 0 unless the component stores an error code, and 0 is the success value.
		/// </summary>
		internal int _StatusCode = 0;
		internal String _Description = null;

		[System.Diagnostics.CodeAnalysis.SuppressMessage("Performance", "CA1819:PropertiesShouldNotReturnArrays", Justification="Event arg object requires properties to be settable.")]
		public HTTPConnectedEventArgs(System.Threading.CancellationToken cancellationToken) : base(cancellationToken) {}

		/// <summary>The status code.</summary>
		///
		/// <remarks>
		/// This is the status code of the connection attempt.
		/// </remarks>
		public int StatusCode { get { return _StatusCode; } }

		/// <summary>A description of the status code.</summary>
		///
		/// <remarks>
		/// This is a description of the StatusCode.
		/// </remarks>
		public String Description { get { return _Description; } }
	}
}
