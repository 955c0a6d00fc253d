// Absent runtime interface, written from its callers: what a TLS transport reports to its owner
// (da: an SSL status message; db: the server's certificate, which the owner may accept).
namespace nsoftware.core {
	internal interface ibq42ao {
		void da(nsoftware.core.j2cs.ibq42d message);
		void db(byte[] certEncoded, nsoftware.core.j2cs.ibq42d certSubject, nsoftware.core.j2cs.ibq42d certIssuer, nsoftware.core.j2cs.ibq42d status, bool[] accept);
	}
}
