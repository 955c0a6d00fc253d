using System;

#pragma warning disable CS1591

namespace nsoftware.@async.IPWorks {

	/// <summary>   SMPPSSLStatusEventArgs type. </summary>
	public class SMPPSSLStatusEventArgs : AsyncEventArgs {

		/// <summary>   The character set to be used for string parameters.</summary>
		internal String Charset;
		
		/// <summary>
		/// The only payload of this event; read-only outside the assembly.
		/// </summary>
		internal String _Message;

		/// <summary>
		/// The token is passed unchanged to the base.
		/// </summary>
		public SMPPSSLStatusEventArgs(System.Threading.CancellationToken cancellationToken) : base(cancellationToken) {
		}

		/// <summary>   This shows the status message from the SSL subsystem.</summary>
		/// <remarks>  
		/// </remarks>
		public String Message { get { return _Message; }  }
		

	}
}
