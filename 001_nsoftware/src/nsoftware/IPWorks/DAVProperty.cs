namespace nsoftware.IPWorks {
	/// <summary>
	/// An item of WebDAV's property list (DAVPropertyList), absent from the shipped files and
	/// written from the list's calls: it wraps the engine's DavProperty without copying it.
	/// </summary>
	[System.ComponentModel.TypeConverter(typeof(System.ComponentModel.ExpandableObjectConverter))]
	public class DAVProperty {
		private CertificateTools.DavProperty obj;

		internal DAVProperty(CertificateTools.DavProperty obj) { this.obj = obj; }

		internal CertificateTools.DavProperty Unwrap() { return obj; }

		// The list's copies wrap a clone of the property.
		public object Clone() { return new DAVProperty((CertificateTools.DavProperty)obj.Clone()); }
	}
}
