using System;
using Core;

namespace nsoftware.SecureBlackbox {

	/// <exclude/><summary>The event args class for Accept event.</summary> 
	public class SFTPServerAcceptEventArgs : EventArgs {
		/// <summary>
		/// Event arguments for an incoming connection. The handler sets Accept to admit or refuse
		/// the remote endpoint.
		/// </summary>
		internal string Charset;  
		internal string _RemoteAddress;  
		internal Int32 _RemotePort;  
		/// <summary>
		/// This holds whatever the component stored before raising the event, and the handler's
		/// value is the one read back afterwards.
		/// </summary>
		internal bool _Accept;  


		/// <summary>The remote client address.</summary> 
		public string RemoteAddress {
			get {return _RemoteAddress;}
		}

		/// <summary>The remote client port.</summary> 
		public Int32 RemotePort {
			get {return _RemotePort;}
		}

		/// <summary>This parameter determines if the connection is accepted (true) or rejected (false).</summary> 
		public bool Accept {
			get {return _Accept;}
			set {_Accept = value;}
		}
	}

}
