/*
 * Tells OnMessageIn handlers whether an incoming server message was flagged compressed and its
 * length, exactly as FireMessageIn received them; Charset is added afterwards.
 */
namespace nsoftware.IPWorks {
using System;

   public class GrpcMessageInEventArgs : EventArgs {
	
		public string Charset {
			set { _Charset = value; }
		}
		internal string _Charset;
	
		public bool Compressed {
			get { return _Compressed; }
		}
		internal bool _Compressed;
		
		public int MessageLength {
			get { return _MessageLength; }
		}
		internal int _MessageLength;
		
		public GrpcMessageInEventArgs(bool compressed, int messageLength) {
			_Compressed = compressed;
			_MessageLength = messageLength;
		}
		
	}
	
}
