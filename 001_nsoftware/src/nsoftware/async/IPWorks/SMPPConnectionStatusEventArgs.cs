using System;

#pragma warning disable CS1591

namespace nsoftware.@async.IPWorks {

	/// <summary>   SMPPConnectionStatusEventArgs type. </summary>
	public class SMPPConnectionStatusEventArgs : AsyncEventArgs {

		/// <summary>   The character set to be used for string parameters.</summary>
		internal String Charset;
		
		/// <summary>
		/// Internal storage only: ConnectionEvent, StatusCode and Description are read-only to
		/// subscribers.
		/// </summary>
		internal String _ConnectionEvent;

		internal int _StatusCode;

		internal String _Description;

		/// <summary>
		/// The cancellation token goes straight to the AsyncEventArgs base; this class adds no
		/// checks.
		/// </summary>
		public SMPPConnectionStatusEventArgs(System.Threading.CancellationToken cancellationToken) : base(cancellationToken) {
		}

		/// <summary>   Name of the Connection Event that triggered this event.</summary>
		/// <remarks>  
		/// </remarks>
		public String ConnectionEvent { get { return _ConnectionEvent; }  }
		
		/// <summary>   An SMPP status code reporting on the status of the current connection or connection attempt.</summary>
		/// <remarks>  
		/// </remarks>
		public int StatusCode { get { return _StatusCode; }  }
		
		/// <summary>   A message describing the status of the current connection or connection attempt.</summary>
		/// <remarks>  
		/// </remarks>
		public String Description { get { return _Description; }  }
		

	}
}
