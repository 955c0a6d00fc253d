namespace nsoftware.IPWorks {
	/// <summary>
	/// An item of the mailers' attachment list (FileAttachmentList), absent from the shipped files and written from the list's calls: it wraps
	/// the engine's MimeAttachment without copying it.
	/// </summary>
	[System.ComponentModel.TypeConverter(typeof(System.ComponentModel.ExpandableObjectConverter))]
	public class FileAttachment {
		private CertificateTools.MimeAttachment obj;

		internal FileAttachment(CertificateTools.MimeAttachment obj) { this.obj = obj; }

		internal CertificateTools.MimeAttachment Unwrap() { return obj; }

		// The list's copies wrap a clone of the entry.
		public object Clone() { return new FileAttachment((CertificateTools.MimeAttachment)obj.Clone()); }
	}
}
