using System;
using Core;

namespace nsoftware.SecureBlackbox {

	/// <exclude/><summary>The event args class for AfterRenameFile event.</summary> 
	public class SFTPServerAfterRenameFileEventArgs : EventArgs {
		internal string Charset;  
		internal Int64 _ConnectionID;  
		internal string _OldPath;  
		internal string _NewPath;  
		/// <summary>
		/// Setting a non-zero value makes the client receive an error status for the rename.
		/// </summary>
		internal Int32 _OperationStatus;  


		/// <summary>The ID of the SSH connection associated with the event.</summary> 
		/// <remarks>This ID is provided for informational purposes and must not be changed.</remarks>
		public Int64 ConnectionID {
			get {return _ConnectionID;}
		}

		/// <summary>The path to the file or directory to rename.</summary> 
		public string OldPath {
			get {return _OldPath;}
		}

		/// <summary>The new path to the file or directory to rename.</summary> 
		public string NewPath {
			get {return _NewPath;}
		}

		/// <summary>This parameter specifies the status of the returned to the client.</summary> 
		public Int32 OperationStatus {
			get {return _OperationStatus;}
			set {_OperationStatus = value;}
		}
	}

}
