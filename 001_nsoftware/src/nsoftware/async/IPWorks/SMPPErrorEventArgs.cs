using System;

#pragma warning disable CS1591

namespace nsoftware.@async.IPWorks {

	/// <summary>   SMPPErrorEventArgs type. </summary>
	public class SMPPErrorEventArgs : AsyncEventArgs {

		/// <summary>   The character set to be used for string parameters.</summary>
		internal String Charset;
		
		/// <summary>
		/// Backing field for the read-only ErrorCode; it stays 0 until assigned.
		/// </summary>
		internal int _ErrorCode;

		internal String _Description;

		/// <summary>
		/// The token goes to the base unchanged.
		/// </summary>
		public SMPPErrorEventArgs(System.Threading.CancellationToken cancellationToken) : base(cancellationToken) {
		}

		/// <summary>   Contains an error code.</summary>
		/// <remarks>  
		/// </remarks>
		public int ErrorCode { get { return _ErrorCode; }  }
		
		/// <summary>   Contains a text description of the error.</summary>
		/// <remarks>  
		/// </remarks>
		public String Description { get { return _Description; }  }
		

	}
}
