using System;
using System.IO.Compression;
using System.Net.Sockets;
using System.Security.Cryptography.X509Certificates;
using System.Threading;
using System.Runtime.InteropServices;
using Common;
namespace nsoftware.@async.IPWorks {
	/// <summary>The event data for the HTTPLog event.</summary>
	///
	/// <remarks>
	/// This event is fired once for each log message.
	/// 
	/// The value of <i>LogType</i> indicates what kind of information is being logged.
	/// 
	/// The <i>LogLevel</i> parameter determines the amount of detail included in the log.  In  general, the  lower  the log level (1 being the lowest), the more detailed the log will be.  At a given log level, all information included at lower log levels will be included as well.
	/// 
	/// <ul>
	/// <li>0 - (None) No events are logged.</li>
	/// <li>1 - (Info) The request/response line, cookies, redirect location, and errors/warnings are logged.</li>
	/// <li>2 - (Verbose) All request/response headers are logged, with the exception of <i>Download</i> headers or those with <i>UserInfo</i> = 1.</li>
	/// <li>3 - (Data) <i>Download</i> headers are logged.</li>
	/// </ul>
	/// </remarks>
  public  class HTTPLogEventArgs : AsyncEventArgs {
		internal String Charset;
		/// <summary>
		/// Starts at 0, which the list above names as None, until the component stores the
		/// message's level.
		/// </summary>
		internal int _LogLevel = 0;
		/// <summary>
		/// Null until set, so a handler that writes it to a file should allow for a missing
		/// message.
		/// </summary>
		internal String _Message = null;
		/// <summary>
		/// LogType is plain text rather than an enum, so filtering on it means comparing strings.
		/// </summary>
		internal String _LogType = null;

		[System.Diagnostics.CodeAnalysis.SuppressMessage("Performance", "CA1819:PropertiesShouldNotReturnArrays", Justification="Event arg object requires properties to be settable.")]
		public HTTPLogEventArgs(System.Threading.CancellationToken cancellationToken) : base(cancellationToken) {}

		/// <summary>The level of the log message.</summary>
		///
		/// <remarks>
		/// This is the level of the log message.
		/// </remarks>
		public int LogLevel { get { return _LogLevel; } }

		/// <summary>The log message.</summary>
		///
		/// <remarks>
		/// This is the log message of the HTTP transaction.
		/// </remarks>
		public String Message { get { return _Message; } }

		/// <summary>The type of log message.</summary>
		///
		/// <remarks>
		/// This is the type of the log message.
		/// </remarks>
		public String LogType { get { return _LogType; } }
	}
}
