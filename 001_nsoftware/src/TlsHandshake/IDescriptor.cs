namespace TlsHandshake {
	// Absent interface of the asynchronous item records (the same as CertificateTools.IDescriptiveProps):
	// the property names a record describes itself with, and whether it is worth serializing.
	public interface IDescriptor {
		string[] GetDescriptiveProps();
		bool GetShouldSerialize();
	}
}
