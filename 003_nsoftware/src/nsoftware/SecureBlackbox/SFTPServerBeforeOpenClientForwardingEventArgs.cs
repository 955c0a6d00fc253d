using System;
using Core;

namespace nsoftware.SecureBlackbox {

	/// <exclude/><summary>The event args class for BeforeOpenClientForwarding event.</summary> 
	public class SFTPServerBeforeOpenClientForwardingEventArgs : EventArgs {
		internal string Charset;  
		internal Int64 _ConnectionID;  
		internal string _DestHost;  
		/// <summary>
		/// The destination host and port can be rewritten by the handler before the channel opens.
		/// </summary>
		internal Int32 _DestPort;  
		internal string _SrcHost;  
		internal Int32 _SrcPort;  
		/// <summary>
		/// With Ignore the channel is opened but no data is forwarded. With Reject the client gets
		/// an error.
		/// </summary>
		internal Int32 _Action;  


		/// <summary>The ID of the SSH connection associated with the event.</summary> 
		/// <remarks>This ID is provided for informational purposes and must not be changed.</remarks>
		public Int64 ConnectionID {
			get {return _ConnectionID;}
		}

		/// <summary>The destination host.</summary> 
		public string DestHost {
			get {return _DestHost;}
			set {_DestHost = value;}
		}

		/// <summary>The destination port.</summary> 
		public Int32 DestPort {
			get {return _DestPort;}
			set {_DestPort = value;}
		}

		/// <summary>The source (client) host.</summary> 
		public string SrcHost {
			get {return _SrcHost;}
		}

		/// <summary>The source (client) port.</summary> 
		public Int32 SrcPort {
			get {return _SrcPort;}
		}

		/// <summary>The action to take. If ClientForwardingAction.DefaultAction is set, built-in actions will be taken and the channel will be opened and data forwarded. If ClientForwardingAction.Ignore is set, the forwarding channel will be opened but the connection will not be established and data will not be forwarded. If ClientForwardingAction.Reject is set, the server will not allow the connection and will report an error to the client.</summary> 
		public Int32 Action {
			get {return _Action;}
			set {_Action = value;}
		}
	}

}
