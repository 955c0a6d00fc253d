namespace nsoftware.IPWorks {
	/// <summary>
	/// An item of TraceRoute's hop list (TraceHopList), absent from the shipped files and written from the list's calls: it wraps
	/// the engine's DescribedEntry without copying it.
	/// </summary>
	[System.ComponentModel.TypeConverter(typeof(System.ComponentModel.ExpandableObjectConverter))]
	public class TraceHop {
		private CertificateTools.DescribedEntry obj;

		internal TraceHop(CertificateTools.DescribedEntry obj) { this.obj = obj; }

		internal CertificateTools.DescribedEntry Unwrap() { return obj; }

		// The list's copies wrap a clone of the entry.
		public object Clone() { return new TraceHop((CertificateTools.DescribedEntry)obj.Clone()); }
	}
}
