using System;

#pragma warning disable CS1591

namespace nsoftware.@async.IPWorks {

	/// <summary>   SMPPConnectedEventArgs type. </summary>
	public class SMPPConnectedEventArgs : AsyncEventArgs {

		/// <summary>   The character set to be used for string parameters.</summary>
		internal String Charset;
		
		/// <summary>
		/// Internal so it can be set inside the assembly; subscribers only see the read-only
		/// StatusCode.
		/// </summary>
		internal int _StatusCode;

		internal String _Description;

		/// <summary>
		/// The token is handed to AsyncEventArgs unchanged.
		/// </summary>
		public SMPPConnectedEventArgs(System.Threading.CancellationToken cancellationToken) : base(cancellationToken) {
		}

		/// <summary>   Gets an SMPP status code reflecting whether the connection attempt was successful or not.</summary>
		/// <remarks>  
		/// </remarks>
		public int StatusCode { get { return _StatusCode; }  }
		
		/// <summary>   A message describing the status of the connection attempt.</summary>
		/// <remarks>  
		/// </remarks>
		public String Description { get { return _Description; }  }
		

	}
}
