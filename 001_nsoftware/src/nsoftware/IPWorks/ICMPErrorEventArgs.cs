using System;
using System.ComponentModel;
using CertificateTools;

namespace nsoftware.IPWorks {
	///<summary>
	///The event args class for the ICMP.Error event.
	///</summary>
	public class ICMPErrorEventArgs : System.EventArgs {
		//Charset used to interpret string properties.
		internal string Charset;

		
		
		/// <summary>
		/// Set by FireError or ReportEventError. The latter leaves Charset unset.
		/// </summary>
		internal int _ErrorCode;
		
		internal string _Description;
		

		///<summary>
		///The error code.
		///</summary>
		public int ErrorCode { get { return _ErrorCode; } }

		///<summary>
		///A text description of the error (if any).
		///</summary>
		public string Description { get { return _Description; } }


      public ICMPErrorEventArgs() {}
	}
}
