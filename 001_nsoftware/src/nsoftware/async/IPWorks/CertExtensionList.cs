namespace nsoftware.async.IPWorks {
	// The list CertMgr.CertExtensions returns, absent from the first commit; written from its one caller
	// (the constructor over the engine's extension list). Its items' class, CertExtension, stands in
	// CardAddressbookInfoList.cs, which is not in the build.
	public sealed class CertExtensionList {
		private readonly Asn1Support.ObjectList extensions;
		private readonly bool readOnly;

		internal CertExtensionList(Asn1Support.ObjectList extensions, bool readOnly) {
			this.extensions = extensions;
			this.readOnly = readOnly;
		}
	}
}
