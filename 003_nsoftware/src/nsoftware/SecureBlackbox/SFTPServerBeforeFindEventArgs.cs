using System;
using Core;

namespace nsoftware.SecureBlackbox {

	/// <exclude/><summary>The event args class for BeforeFind event.</summary> 
	public class SFTPServerBeforeFindEventArgs : EventArgs {
		internal string Charset;  
		internal Int64 _ConnectionID;  
		internal string _Path;  
		/// <summary>
		/// Ignore skips the search silently, while Reject also sends an error to the client.
		/// </summary>
		internal Int32 _Action;  


		/// <summary>The ID of the SSH connection associated with the event.</summary> 
		/// <remarks>This ID is provided for informational purposes and must not be changed.</remarks>
		public Int64 ConnectionID {
			get {return _ConnectionID;}
		}

		/// <summary>The path to the file or directory to find.</summary> 
		public string Path {
			get {return _Path;}
		}

		/// <summary>The action to take. If FindAction.DefaultAction is set, built-in actions will be taken and the path will be searched. If FindAction.Ignore is set, no search will take place. If FindAction.Reject is set, the server will not allow the search and will report an error to the client.</summary> 
		public Int32 Action {
			get {return _Action;}
			set {_Action = value;}
		}
	}

}
