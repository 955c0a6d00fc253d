using System;
using Core;

namespace nsoftware.SecureBlackbox {

	/// <exclude/><summary>The event args class for BeforeCreateDirectory event.</summary> 
	public class SFTPServerBeforeCreateDirectoryEventArgs : EventArgs {
		internal string Charset;  
		internal Int64 _ConnectionID;  
		internal string _Path;  
		/// <summary>
		/// The Action code chooses between the default handling, ignoring the request and rejecting
		/// it. Only the default handling fires AfterCreateDirectory.
		/// </summary>
		internal Int32 _Action;  


		/// <summary>The ID of the SSH connection associated with the event.</summary> 
		/// <remarks>This ID is provided for informational purposes and must not be changed.</remarks>
		public Int64 ConnectionID {
			get {return _ConnectionID;}
		}

		/// <summary>The path to the new directory to create.</summary> 
		public string Path {
			get {return _Path;}
		}

		/// <summary>The action to take. If CreateDirectoryAction.DefaultAction is set, built-in actions will be taken and AfterCreateDirectory event will be fired. If CreateDirectoryAction.Ignore is set, neither directory creation will take place nor AfterCreateDirectory event will be fired. If CreateDirectoryAction.Reject is set, the server will report an error to the client and AfterCreateDirectory event will not be fired.</summary> 
		public Int32 Action {
			get {return _Action;}
			set {_Action = value;}
		}
	}

}
