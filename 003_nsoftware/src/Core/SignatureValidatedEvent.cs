using System;

namespace Core {
	// Absent from the first commit; written from its caller (MessageVerifierComponent.SignatureValidated, raised with the
	// arguments of the sink's FireSignatureValidated).
	public delegate void SignatureValidatedEvent(Object Sender, String IssuerRDN, byte[] SerialNumber, byte[] SubjectKeyID, Int32 ValidationResult);
}
