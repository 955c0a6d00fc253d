/*
 * Tells end-of-transfer handlers on the TFTP server which connection finished and in which
 * direction; handlers can only read both values.
 */
namespace nsoftware.IPWorks {
	using System;

	#pragma warning disable 1591

	public class TftpserverEndTransferEventArgs : EventArgs { 
		//inputs
		internal string Charset = null;

		//outputs
		internal string _ConnectionId = null;
		internal int _Direction = 0;

		public string ConnectionId {
			get {return _ConnectionId;}
		}

		public int Direction {
			get {return _Direction;}
		}
	}

	#pragma warning restore 1591
}
