namespace nsoftware.IPWorks {
	/// <summary>
	/// A certificate of a component (SSLCert, SSLServerCert, SSLAcceptServerCert…), absent from the
	/// shipped files and written from the components' calls: it wraps the client's Certificate2
	/// without copying it.
	/// </summary>
	[System.ComponentModel.TypeConverter(typeof(System.ComponentModel.ExpandableObjectConverter))]
	public class Certificate {
		private CertificateTools.Certificate2 obj;

		internal Certificate(CertificateTools.Certificate2 obj) { this.obj = obj; }

		internal CertificateTools.Certificate2 Unwrap() { return obj; }
	}
}
