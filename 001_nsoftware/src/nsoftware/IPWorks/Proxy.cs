namespace nsoftware.IPWorks {
	/// <summary>
	/// The proxy settings of a component, absent from the shipped files and written from the
	/// components' calls: it wraps the client's ProxyConfiguration without copying it.
	/// </summary>
	[System.ComponentModel.TypeConverter(typeof(System.ComponentModel.ExpandableObjectConverter))]
	public class Proxy {
		private CertificateTools.ProxyConfiguration obj;

		internal Proxy(CertificateTools.ProxyConfiguration obj) { this.obj = obj; }

		internal CertificateTools.ProxyConfiguration Unwrap() { return obj; }
	}
}
