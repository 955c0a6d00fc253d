/*
 * Carries the Direction of a finished TFTP client transfer to OnEndTransfer handlers, which can
 * only read it.
 */
namespace nsoftware.IPWorks {
	using System;

	#pragma warning disable 1591

	public class TftpclientEndTransferEventArgs : EventArgs { 
		//inputs
		internal string Charset = null;

		//outputs
		internal int _Direction = 0;

		public int Direction {
			get {return _Direction;}
		}
	}

	#pragma warning restore 1591
}
