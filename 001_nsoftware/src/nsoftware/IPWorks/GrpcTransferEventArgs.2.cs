/*
 * Reports transfer progress to OnTransfer handlers: direction, running byte count, percent done
 * and the text bytes, all supplied by FireTransfer with Charset set afterwards.
 */
namespace nsoftware.IPWorks {
using System;

   public class GrpcTransferEventArgs : EventArgs {
	
		public string Charset {
			set { _Charset = value; }
		}
		internal string _Charset;
	
		public int Direction {
			get { return _Direction; }
		}
		internal int _Direction;
		
		public long BytesTransferred {
			get { return _BytesTransferred; }
		}
		internal long _BytesTransferred;
		
		public int PercentDone {
			get { return _PercentDone; }
		}
		internal int _PercentDone;
		
		public byte[] TextB {
			get { return _TextB; }
		}
		internal byte[] _TextB;
		
		public GrpcTransferEventArgs(int direction, long bytesTransferred, int percentDone, byte[] text) {
			_Direction = direction;
			_BytesTransferred = bytesTransferred;
			_PercentDone = percentDone;
			// Stores the array reference as given, so TextB exposes the same buffer FireTransfer
			// received.
			_TextB = text;
		}
		
	}
	
}
