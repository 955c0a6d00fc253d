using System;
using Core;

namespace nsoftware.SecureBlackbox {

	/// <exclude/><summary>The event args class for BeforeOpenServerForwarding event.</summary> 
	public class SFTPServerBeforeOpenServerForwardingEventArgs : EventArgs {
		internal string Charset;  
		internal Int64 _ConnectionID;  
		internal string _LocalHost;  
		internal Int32 _LocalPort;  
		internal string _SrcHost;  
		internal Int32 _SrcPort;  
		/// <summary>
		/// With Ignore the listener is never opened. With Reject an error is also sent to the
		/// client.
		/// </summary>
		internal Int32 _Action;  


		/// <summary>The ID of the SSH connection associated with the event.</summary> 
		/// <remarks>This ID is provided for informational purposes and must not be changed.</remarks>
		public Int64 ConnectionID {
			get {return _ConnectionID;}
		}

		/// <summary>The address on which the server listens for connections.</summary> 
		public string LocalHost {
			get {return _LocalHost;}
		}

		/// <summary>The port on which the server listens for connections.</summary> 
		public Int32 LocalPort {
			get {return _LocalPort;}
		}

		/// <summary>The specified source (client) host.</summary> 
		public string SrcHost {
			get {return _SrcHost;}
		}

		/// <summary>The specified source (client) port.</summary> 
		public Int32 SrcPort {
			get {return _SrcPort;}
		}

		/// <summary>The action to take. If ServerForwardingAction.DefaultAction is set, built-in actions will be taken and the listener will be activated and connections accepted on the supplied address and port. If ServerForwardingAction.Ignore is set, the connection will be closed but the listener will not be opened and no connections will be accepted. If ServerForwardingAction.Reject is set, the server will not open the listener and will not allow the connection, and will report an error to the client.</summary> 
		public Int32 Action {
			get {return _Action;}
			set {_Action = value;}
		}
	}

}
