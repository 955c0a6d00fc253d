using System;
using Core;

namespace nsoftware.SecureBlackbox {

	/// <exclude/><summary>The event args class for AuthSucceeded event.</summary> 
	public class SFTPServerAuthSucceededEventArgs : EventArgs {
		internal string Charset;  
		internal Int64 _ConnectionID;  
		internal string _Username;  
		/// <summary>
		/// This event is informational only, with no settable fields.
		/// </summary>
		internal Int32 _AuthType;  


		/// <summary>The ID of the SSH connection associated with the event.</summary> 
		/// <remarks>This ID is provided for informational purposes and must not be changed.</remarks>
		public Int64 ConnectionID {
			get {return _ConnectionID;}
		}

		/// <summary>The username sent by the client.</summary> 
		public string Username {
			get {return _Username;}
		}

		/// <summary>The type of authentication used in this authentication attempt.</summary> 
		public Int32 AuthType {
			get {return _AuthType;}
		}
	}

}
