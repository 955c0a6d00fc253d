namespace nsoftware.IPWorks {
	/// <summary>
	/// An item of WebDAV's resource list (DAVResourceList), absent from the shipped files and written from the list's calls: it wraps
	/// the engine's LockInfo without copying it.
	/// </summary>
	[System.ComponentModel.TypeConverter(typeof(System.ComponentModel.ExpandableObjectConverter))]
	public class DAVResource {
		private CertificateTools.LockInfo obj;

		internal DAVResource(CertificateTools.LockInfo obj) { this.obj = obj; }

		internal CertificateTools.LockInfo Unwrap() { return obj; }

		// The list's copies wrap a clone of the entry.
		public object Clone() { return new DAVResource((CertificateTools.LockInfo)obj.Clone()); }
	}
}
