using System;
using Core;

namespace nsoftware.SecureBlackbox {

	/// <exclude/><summary>The event args class for AuthPublicKey event.</summary> 
	public class SFTPServerAuthPublicKeyEventArgs : EventArgs {
		internal string Charset;  
		internal Int64 _ConnectionID;  
		internal string _Username;  
		/// <summary>
		/// Only the handler's final value of Accept decides whether the key is accepted.
		/// </summary>
		internal bool _Accept;  


		/// <summary>The ID of the SSH connection associated with the event.</summary> 
		/// <remarks>This ID is provided for informational purposes and must not be changed.</remarks>
		public Int64 ConnectionID {
			get {return _ConnectionID;}
		}

		/// <summary>The username sent by the client.</summary> 
		public string Username {
			get {return _Username;}
		}

		/// <summary>This parameter is used to accept or reject the authentication attempt.</summary> 
		public bool Accept {
			get {return _Accept;}
			set {_Accept = value;}
		}
	}

}
