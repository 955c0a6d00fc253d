/*
 * Delivers an error code and description to handlers through read-only properties.
 */
namespace nsoftware.IPWorks {
	public class CertMgrErrorEventArgs : System.EventArgs {
		internal string Charset;
		internal int _ErrorCode;
		internal string _Description;
		
		public int ErrorCode {
			get { return _ErrorCode; }
		}
		
		public string Description {
			get { return _Description; }
		}
	}
}
