/*
 * Reports one key entry, with its container name, type, algorithm id and length, through read-only
 * properties.
 */
namespace nsoftware.IPWorks {
	public class CertMgrKeyListEventArgs : System.EventArgs {
		internal string Charset;
		internal string _KeyContainer;
		internal int _KeyType;
		internal string _AlgId;
		internal int _KeyLen;
		
		public string KeyContainer {
			get { return _KeyContainer; }
		}
		
		public int KeyType {
			get { return _KeyType; }
		}
		
		public string AlgId {
			get { return _AlgId; }
		}
		
		public int KeyLen {
			get { return _KeyLen; }
		}
	}
}
