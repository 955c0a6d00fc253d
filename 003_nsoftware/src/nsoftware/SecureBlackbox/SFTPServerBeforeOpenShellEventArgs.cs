using System;
using Core;

namespace nsoftware.SecureBlackbox {

	/// <exclude/><summary>The event args class for BeforeOpenShell event.</summary> 
	public class SFTPServerBeforeOpenShellEventArgs : EventArgs {
		internal string Charset;  
		internal Int64 _ConnectionID;  
		/// <summary>
		/// The action selects default shell handling, ignoring the request or rejecting it with an
		/// error.
		/// </summary>
		internal Int32 _Action;  


		/// <summary>The ID of the SSH connection associated with the event.</summary> 
		/// <remarks>This ID is provided for informational purposes and must not be changed.</remarks>
		public Int64 ConnectionID {
			get {return _ConnectionID;}
		}

		/// <summary>The action to take. If ShellAction.DefaultAction is set, built-in actions will be taken and the shell will be emulated or started. If ShellAction.Ignore is set, no shell will be started. If ShellAction.Reject is set, the server will not allow the shell making it return an error message to the client.</summary> 
		public Int32 Action {
			get {return _Action;}
			set {_Action = value;}
		}
	}

}
