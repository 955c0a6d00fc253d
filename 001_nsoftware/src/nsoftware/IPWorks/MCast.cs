using System;
using System.ComponentModel;
using Asn1Support;
using CertificateTools;

namespace nsoftware.IPWorks {
	#region EventArg classes


	/// <summary>
	/// Arguments for OnDataIn. Charset is filled in by the firing component and is used only to
	/// turn the raw bytes into text.
	/// </summary>
	public class MCastDataInEventArgs : EventArgs {
	
		internal String Charset;
		internal byte[] _DatagramB;
		internal String _SourceAddress;
		internal int _SourcePort;
		/// <summary>
		/// The packet datagram received from the remote host.
		/// </summary>
		public byte[] DatagramB {
			get {return _DatagramB;}
		}
		
		/// <summary>
		/// The packet datagram received from the remote host.
		/// </summary>
		public String Datagram {
			// Decoded again on every read from DatagramB with Charset, so nothing is cached
			// between reads.
			get {
				return Asn1Support.EncodingHelper.ToText(DatagramB, Charset);
			} 
		}
		
		/// <summary>
		/// The source address of the incoming packet. This must be used when processing incoming packets rather than the `RemoteHost' property since packets may be received from arbitrary addresses.
		/// </summary>
		public String SourceAddress {
			get {return _SourceAddress;}
		}
		
		/// <summary>
		/// The source port of the incoming packet. This must be used when processing incoming packets rather than the `RemotePort' property since packets may be received from arbitrary addresses.
		/// </summary>
		public int SourcePort {
			get {return _SourcePort;}
		}
		
		public MCastDataInEventArgs() {}
	}

	/// <summary>
	/// When raised through ReportEventError, Charset is left null. No property here reads it.
	/// </summary>
	public class MCastErrorEventArgs : EventArgs {
	
		internal String Charset;
		internal int _ErrorCode;
		internal String _Description;
		/// <summary>
		/// The error code as received by the component.
		/// </summary>
		public int ErrorCode {
			get {return _ErrorCode;}
		}
		
		/// <summary>
		/// A description of the error.
		/// </summary>
		public String Description {
			get {return _Description;}
		}
		
		public MCastErrorEventArgs() {}
	}

	/// <summary>
	/// Carries no data besides Charset; raising the event is itself the signal.
	/// </summary>
	public class MCastReadyToSendEventArgs : EventArgs {
	
		internal String Charset;
		
		public MCastReadyToSendEventArgs() {}
	}
	
	#endregion
}
