/*
 * Shows OnRedirect handlers the redirect location and lets them choose whether to accept it.
 */
namespace nsoftware.IPWorks {
using System;

   public class GrpcRedirectEventArgs : EventArgs {
	
		public string Charset {
			set { _Charset = value; }
		}
		internal string _Charset;
	
		public string Location {
			get { return _Location; }
		}
		internal string _Location;
		
		/// <summary>
		/// FireRedirect seeds this from accept[0] and writes it back after handlers run, even if
		/// one threw.
		/// </summary>
		public bool Accept {
			set { _Accept = value; }
			get { return _Accept; }
		}
		internal bool _Accept;
		
		public GrpcRedirectEventArgs(string location, bool accept) {
			_Location = location;
			_Accept = accept;
		}
		
	}
	
}
