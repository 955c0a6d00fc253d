/*
 * Describes an incoming TFTP server request: the sender's host and port, the file, the transfer
 * mode and the operation. These values are read-only; Accept is the one value a handler can
 * change.
 */
namespace nsoftware.IPWorks {
	using System;

	#pragma warning disable 1591

	public class TftpserverConnectionRequestEventArgs : EventArgs { 
		//inputs
		internal string Charset = null;
		//outputs
		internal string _RemoteHost = null;
		internal int _RemotePort = 0;
		internal string _Filename = null;
		internal string _TransferMode = null;
		internal int _Operation = 0;
		internal bool _Accept = false;

		public string RemoteHost {
			get {return _RemoteHost;}
		}

		public int RemotePort {
			get {return _RemotePort;}
		}

		public string Filename {
			get {return _Filename;}
		}

		public string TransferMode {
			get {return _TransferMode;}
		}

		public int Operation {
			get {return _Operation;}
		}

		/// <summary>
		/// Accept starts false, so the request stays unaccepted unless a handler sets it to true.
		/// </summary>
		public bool Accept {
			get {return _Accept;}
			set {_Accept = value;}
		}
	}

	#pragma warning restore 1591
}
