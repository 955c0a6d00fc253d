using System;
using Core;

namespace nsoftware.SecureBlackbox {

	/// <exclude/><summary>The event args class for AuthPassword event.</summary> 
	public class SFTPServerAuthPasswordEventArgs : EventArgs {
		internal string Charset;  
		internal Int64 _ConnectionID;  
		internal string _Username;  
		/// <summary>
		/// The password is the clear text sent by the client, so it should not be logged or kept.
		/// </summary>
		internal string _Password;  
		internal bool _Accept;  
		/// <summary>
		/// When true, this forces the password change prompt even if the credentials were otherwise
		/// accepted.
		/// </summary>
		internal bool _ForceChangePassword;  


		/// <summary>The ID of the SSH connection associated with the event.</summary> 
		/// <remarks>This ID is provided for informational purposes and must not be changed.</remarks>
		public Int64 ConnectionID {
			get {return _ConnectionID;}
		}

		/// <summary>The username sent by the client.</summary> 
		public string Username {
			get {return _Username;}
		}

		/// <summary>The password sent by the client.</summary> 
		public string Password {
			get {return _Password;}
		}

		/// <summary>This parameter is used to accept or reject the attempt.</summary> 
		public bool Accept {
			get {return _Accept;}
			set {_Accept = value;}
		}

		/// <summary>If ForceChangePassword is set to true, the password change prompt will be forced even if the client only sent initial user's credentials.</summary> 
		public bool ForceChangePassword {
			get {return _ForceChangePassword;}
			set {_ForceChangePassword = value;}
		}
	}

}
