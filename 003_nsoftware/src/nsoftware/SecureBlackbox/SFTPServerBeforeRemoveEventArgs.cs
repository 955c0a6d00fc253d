using System;
using Core;

namespace nsoftware.SecureBlackbox {

	/// <exclude/><summary>The event args class for BeforeRemove event.</summary> 
	public class SFTPServerBeforeRemoveEventArgs : EventArgs {
		internal string Charset;  
		internal Int64 _ConnectionID;  
		internal string _Path;  
		/// <summary>
		/// Ignore leaves the file or directory in place without an error. Reject sends the client
		/// an error.
		/// </summary>
		internal Int32 _Action;  


		/// <summary>The ID of the SSH connection associated with the event.</summary> 
		/// <remarks>This ID is provided for informational purposes and must not be changed.</remarks>
		public Int64 ConnectionID {
			get {return _ConnectionID;}
		}

		/// <summary>The path to the file or directory to remove.</summary> 
		public string Path {
			get {return _Path;}
		}

		/// <summary>The action to take. If RemovalAction.DefaultAction is set, built-in actions will be taken and the file or directory will be removed. If RemovalAction.Ignore is set, the file or directory will not be removed. If RemovalAction.Reject is set, the server will not allow the removal and will report an error to the client.</summary> 
		public Int32 Action {
			get {return _Action;}
			set {_Action = value;}
		}
	}

}
