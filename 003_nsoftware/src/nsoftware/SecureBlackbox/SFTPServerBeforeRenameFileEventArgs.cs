using System;
using Core;

namespace nsoftware.SecureBlackbox {

	/// <exclude/><summary>The event args class for BeforeRenameFile event.</summary> 
	public class SFTPServerBeforeRenameFileEventArgs : EventArgs {
		internal string Charset;  
		internal Int64 _ConnectionID;  
		internal string _OldPath;  
		internal string _NewPath;  
		/// <summary>
		/// This adds a Copy action that copies the file to NewPath instead of renaming it. Reject
		/// blocks both the rename and the copy.
		/// </summary>
		internal Int32 _Action;  


		/// <summary>The ID of the SSH connection associated with the event.</summary> 
		/// <remarks>This ID is provided for informational purposes and must not be changed.</remarks>
		public Int64 ConnectionID {
			get {return _ConnectionID;}
		}

		/// <summary>The name of the file to rename.</summary> 
		public string OldPath {
			get {return _OldPath;}
		}

		/// <summary>The new name of the file.</summary> 
		public string NewPath {
			get {return _NewPath;}
		}

		/// <summary>The action to take. If RenameFileAction.DefaultAction is set, built-in actions will be taken and the file will be renamed. If RenameFileAction.Copy is set, the file will be copied to the new path. If RenameFileAction.Ignore is set, the file will not be renamed. If RenameFileAction.Reject is set, the server will not allow the rename or copy and will report an error to the client.</summary> 
		public Int32 Action {
			get {return _Action;}
			set {_Action = value;}
		}
	}

}
