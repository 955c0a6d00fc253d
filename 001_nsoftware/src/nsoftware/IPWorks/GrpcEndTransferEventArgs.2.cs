/*
 * Carries the transfer direction integer from FireEndTransfer to OnEndTransfer handlers, with
 * Charset set by the component.
 */
namespace nsoftware.IPWorks {
using System;

   public class GrpcEndTransferEventArgs : EventArgs {
	
		public string Charset {
			set { _Charset = value; }
		}
		internal string _Charset;
	
		public int Direction {
			get { return _Direction; }
		}
		internal int _Direction;
		
		public GrpcEndTransferEventArgs(int direction) {
			_Direction = direction;
		}
		
	}
	
}
