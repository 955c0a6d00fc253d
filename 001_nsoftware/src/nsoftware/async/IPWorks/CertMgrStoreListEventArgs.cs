#pragma warning disable CS1591
using nsoftware.@async.IPWorks;

namespace nsoftware.@async.IPWorks {
	/// <summary>Fires once for each certificate store on the machine.</summary>
	public class CertMgrStoreListEventArgs : AsyncEventArgs {
		/// <summary>The character set used in the parameters.</summary>
		internal string Charset;
		/// <summary>
		/// Holds one store name per event; handlers can read it but not change it.
		/// </summary>
		internal string _CertStore;

		public CertMgrStoreListEventArgs(System.Threading.CancellationToken cancellationToken) : base(cancellationToken) { }


		public string CertStore { get { return _CertStore; } }
	}
}
