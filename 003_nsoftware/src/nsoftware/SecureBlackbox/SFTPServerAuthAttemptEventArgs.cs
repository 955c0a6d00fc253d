using System;
using Core;

namespace nsoftware.SecureBlackbox {

	/// <exclude/><summary>The event args class for AuthAttempt event.</summary> 
	public class SFTPServerAuthAttemptEventArgs : EventArgs {
		internal string Charset;  
		internal Int64 _ConnectionID;  
		internal string _Username;  
		/// <summary>
		/// AuthType is a numeric code. Handlers decide acceptance per attempt by setting Accept.
		/// </summary>
		internal Int32 _AuthType;  
		/// <summary>
		/// The value this field holds when the handler returns decides whether the attempt is
		/// accepted.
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

		/// <summary>The type of authentication used in this authentication attempt.</summary> 
		public Int32 AuthType {
			get {return _AuthType;}
		}

		/// <summary>This parameter is used to accept or reject the attempt.</summary> 
		public bool Accept {
			get {return _Accept;}
			set {_Accept = value;}
		}
	}

}
