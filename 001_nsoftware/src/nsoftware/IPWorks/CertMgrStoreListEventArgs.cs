/*
 * Hands one store name to handlers, read-only.
 */
namespace nsoftware.IPWorks {
	public class CertMgrStoreListEventArgs : System.EventArgs {
		internal string Charset;
		internal string _CertStore;
		
		public string CertStore {
			get { return _CertStore; }
		}
	}
}
