using System;
using CertificateTools;

namespace nsoftware.IPWorks {
	///<summary>
	/// The event args class for the IMAP.IdleInfo event. 
	///</summary>
	public class IMAPIdleInfoEventArgs : System.EventArgs {
		//Charset used to interpret string properties.
		internal string Charset;

		
		internal string _Message;
		
		/// <summary>
		/// Cancel starts false. It is the only value a handler can write back.
		/// </summary>
		internal bool _Cancel;
		

		// The message sent by the server.
		public string Message { get { return _Message; } }

		// Whether or not to cancel the idle operation.
		public bool Cancel {
			 get {
				 return _Cancel; 
			 }
			 set { 
				 _Cancel = value; 
			 }
		}


      public IMAPIdleInfoEventArgs() {}
	}
}
