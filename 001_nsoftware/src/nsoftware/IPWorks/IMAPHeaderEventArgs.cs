using System;
using CertificateTools;

namespace nsoftware.IPWorks {
	///<summary>
	/// The event args class for the IMAP.Header event. 
	///</summary>
	public class IMAPHeaderEventArgs : System.EventArgs {
		//Charset used to interpret string properties.
		internal string Charset;

		
		/// <summary>
		/// Field and Value are read-only to handlers. Both start null until assigned within the
		/// assembly.
		/// </summary>
		internal string _Field;
		
		internal string _Value;
		
		// The header field name.
		public string Field { get { return _Field; } }

		// The header value for the given field.
		public string Value { get { return _Value; } }


      public IMAPHeaderEventArgs() {}
	}
}
