namespace nsoftware.IPWorks {
	/// <summary>
	/// A transfer of TFTPServer's connection map (TFTPConnectionMap), absent from the shipped files
	/// and written from the map's calls: it wraps the engine's TftpTransferContext without copying it.
	/// </summary>
	[System.ComponentModel.TypeConverter(typeof(System.ComponentModel.ExpandableObjectConverter))]
	public class TFTPConnection {
		private CertificateTools.TftpTransferContext obj;

		internal TFTPConnection(CertificateTools.TftpTransferContext obj) { this.obj = obj; }

		internal CertificateTools.TftpTransferContext Unwrap() { return obj; }
	}
}
