namespace nsoftware.IPWorks {
	/// <summary>
	/// The firewall settings of a component, absent from the shipped files and written from the
	/// components' calls: it wraps the client's FirewallSettings without copying them.
	/// </summary>
	[System.ComponentModel.TypeConverter(typeof(System.ComponentModel.ExpandableObjectConverter))]
	public class Firewall {
		private CertificateTools.FirewallSettings obj;

		internal Firewall(CertificateTools.FirewallSettings obj) { this.obj = obj; }

		internal CertificateTools.FirewallSettings Unwrap() { return obj; }
	}
}
