using System;

#pragma warning disable CS1591

namespace nsoftware.@async.IPWorks {

	/// <summary>   SMPPDisconnectedEventArgs type. </summary>
	public class SMPPDisconnectedEventArgs : AsyncEventArgs {

		/// <summary>   The character set to be used for string parameters.</summary>
		internal String Charset;
		
		/// <summary>
		/// StatusCode and Description are read-only outside the assembly; these fields are their
		/// only storage.
		/// </summary>
		internal int _StatusCode;

		internal String _Description;

		/// <summary>
		/// Passes the cancellation token to the base without checks.
		/// </summary>
		public SMPPDisconnectedEventArgs(System.Threading.CancellationToken cancellationToken) : base(cancellationToken) {
		}

		/// <summary>   An SMPP status code providing more information about the disconnect.</summary>
		/// <remarks>  
		/// </remarks>
		public int StatusCode { get { return _StatusCode; }  }
		
		/// <summary>   Contains a text representation of the status or error code.</summary>
		/// <remarks>  
		/// </remarks>
		public String Description { get { return _Description; }  }
		

	}
}
