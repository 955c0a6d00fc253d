/*
 * Gives OnTransfer handlers the progress of a TFTP client transfer: its direction, the bytes moved
 * so far, the percent done, and the current data as raw bytes or as text.
 */
namespace nsoftware.IPWorks {
	using System;

	#pragma warning disable 1591

	public class TftpclientTransferEventArgs : EventArgs { 
		//inputs
		internal string Charset = null;
		//outputs
		internal int _Direction = 0;
		internal long _BytesTransferred = 0;
		internal int _PercentDone = 0;
		internal byte[] _TextB = null;

		public int Direction {
			get {return _Direction;}
		}

		public long BytesTransferred {
			get {return _BytesTransferred;}
		}

		public int PercentDone {
			get {return _PercentDone;}
		}

		public byte[] TextB {
			get {return _TextB;}
		}

		/// <summary>
		/// Decodes TextB with the Charset that FireTransfer copies from the component before the
		/// handler runs.
		/// </summary>
		public string Text {
			get {return norviNor.Vhs.P(TextB, Charset);}
		}
	}

	#pragma warning restore 1591
}
