using System;
using Core;

namespace nsoftware.SecureBlackbox {

	/// <exclude/><summary>The event args class for AfterSetAttributes event.</summary> 
	public class SFTPServerAfterSetAttributesEventArgs : EventArgs {
		internal string Charset;  
		internal Int64 _ConnectionID;  
		internal string _Path;  
		/// <summary>
		/// A non-zero value makes the client see the attribute change as failed.
		/// </summary>
		internal Int32 _OperationStatus;  


		/// <summary>The ID of the SSH connection associated with the event.</summary> 
		/// <remarks>This ID is provided for informational purposes and must not be changed.</remarks>
		public Int64 ConnectionID {
			get {return _ConnectionID;}
		}

		/// <summary>The path to the file or directory being set.</summary> 
		public string Path {
			get {return _Path;}
		}

		/// <summary>This parameter specifies the status returned to the client. A non-zero value indicates an error: the client will receive a status code mapping to the OperationStatus value.</summary> 
		public Int32 OperationStatus {
			get {return _OperationStatus;}
			set {_OperationStatus = value;}
		}
	}

}
