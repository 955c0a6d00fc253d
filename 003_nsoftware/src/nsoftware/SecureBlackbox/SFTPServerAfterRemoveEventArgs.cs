using System;
using Core;

namespace nsoftware.SecureBlackbox {

	/// <exclude/><summary>The event args class for AfterRemove event.</summary> 
	public class SFTPServerAfterRemoveEventArgs : EventArgs {
		internal string Charset;  
		internal Int64 _ConnectionID;  
		internal string _Path;  
		/// <summary>
		/// Zero reports success to the client. Any other value is mapped to an error status.
		/// </summary>
		internal Int32 _OperationStatus;  


		/// <summary>The ID of the SSH connection associated with the event.</summary> 
		/// <remarks>This ID is provided for informational purposes and must not be changed.</remarks>
		public Int64 ConnectionID {
			get {return _ConnectionID;}
		}

		/// <summary>The path to the file or directory being removed.</summary> 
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
