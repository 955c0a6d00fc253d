using System;
using Core;

namespace nsoftware.SecureBlackbox {

	/// <exclude/><summary>The event args class for AfterRequestAttributes event.</summary> 
	public class SFTPServerAfterRequestAttributesEventArgs : EventArgs {
		internal string Charset;  
		internal Int64 _ConnectionID;  
		internal string _Path;  
		/// <summary>
		/// A non-zero value set here replaces the success reply for the attribute request.
		/// </summary>
		internal Int32 _OperationStatus;  


		/// <summary>The ID of the SSH connection associated with the event.</summary> 
		/// <remarks>This ID is provided for informational purposes and must not be changed.</remarks>
		public Int64 ConnectionID {
			get {return _ConnectionID;}
		}

		/// <summary>The path to the file or directory whose attributes are requested.</summary> 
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
