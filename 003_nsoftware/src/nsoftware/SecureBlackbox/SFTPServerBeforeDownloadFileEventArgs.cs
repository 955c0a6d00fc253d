using System;
using Core;

namespace nsoftware.SecureBlackbox {

	/// <exclude/><summary>The event args class for BeforeDownloadFile event.</summary> 
	public class SFTPServerBeforeDownloadFileEventArgs : EventArgs {
		internal string Charset;  
		internal Int64 _ConnectionID;  
		internal string _Path;  
		/// <summary>
		/// The Action code can allow download, upload, default handling, ignore or reject. Reject
		/// sends an error to the client.
		/// </summary>
		internal Int32 _Action;  


		/// <summary>The ID of the SSH connection associated with the event.</summary> 
		/// <remarks>This ID is provided for informational purposes and must not be changed.</remarks>
		public Int64 ConnectionID {
			get {return _ConnectionID;}
		}

		/// <summary>The path to the file to download.</summary> 
		public string Path {
			get {return _Path;}
		}

		/// <summary>The action to take. If FileOpenAction.DefaultAction is set, built-in actions will be taken and the download operation will be processed. If FileOpenAction.Download is set, the file is allowed to be downloaded. If FileOpenAction.Upload is set, the file is allowed to be uploaded. If FileOpenAction.Ignore is set, neither read nor write will take place. If FileOpenAction.Reject is set, the server will not allow either read or write and will report an error to the client.</summary> 
		public Int32 Action {
			get {return _Action;}
			set {_Action = value;}
		}
	}

}
