using System;
using System.ComponentModel;
using CertificateTools;

namespace nsoftware.IPWorks {
	///<summary>
	/// The event args class for the IMAP.Error event. 
	///</summary>
	public class IMAPErrorEventArgs : System.EventArgs {
		//Charset used to interpret string properties.
		internal string Charset;

		
		/// <summary>
		/// Both are assigned within the assembly. A handler sees them read-only; this class has no
		/// writable member.
		/// </summary>
		internal int _ErrorCode;
		
		internal string _Description;
		
		// The code associated with the error.
		public int ErrorCode { get { return _ErrorCode; } }

		// A text description of the error.
		public string Description { get { return _Description; } }


      public IMAPErrorEventArgs() {}
	}
}
