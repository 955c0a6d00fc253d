/*
 * Carries the transfer direction integer from FireStartTransfer to OnStartTransfer handlers, with
 * Charset set by the component.
 */
namespace nsoftware.IPWorks {
using System;

   public class GrpcStartTransferEventArgs : EventArgs {
	
		public string Charset {
			set { _Charset = value; }
		}
		internal string _Charset;
	
		public int Direction {
			get { return _Direction; }
		}
		internal int _Direction;
		
		public GrpcStartTransferEventArgs(int direction) {
			_Direction = direction;
		}
		
	}
	
}
