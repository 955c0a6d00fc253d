using System;
using CertificateTools;

namespace nsoftware.IPWorks {
	///<summary>
	/// The event args class for the IMAP.LaunchBrowser event. 
	///</summary>
	public class IMAPLaunchBrowserEventArgs : System.EventArgs {
		//Charset used to interpret string properties.
		internal string Charset;

		
		/// <summary>
		/// URL and Command are both writable, so a handler can replace them. Either starts null
		/// until set within the assembly.
		/// </summary>
		internal string _URL;
		
		internal string _Command;
		

		// The URL to open in the browser.
		public string URL {
			 get {
				 return _URL; 
			 }
			 set { 
				 _URL = value; 
			 }
		}

		// The command used to open the browser.
		public string Command {
			 get {
				 return _Command; 
			 }
			 set { 
				 _Command = value; 
			 }
		}


      public IMAPLaunchBrowserEventArgs() {}
	}
}
