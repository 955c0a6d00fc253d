namespace Core {
	// Written from their callers (absent from the first commit): the base interfaces EventInterfaces.cs and
	// IChainElementEvents.cs derive from. ISignatureValidationEvents2 declares the events Core.ValidationSession raises; the others declare none (no built caller names a member).
	public interface ISignatureValidationEvents2 {
		// The events Core.ValidationSession raises on its listener (the signature components implement them).
		void FireTLSCertNeeded(string host, string CANames);
		void FireTLSCertValidate(string serverHost, string serverIP, bool[] accept);
		void FireTLSEstablished(string host, string version, string ciphersuite, byte[] connectionId, bool[] abort);
		void FireTLSHandshake(string host, bool[] abort);
		void FireTLSShutdown(string host);
		void FireChainElementNeeded(int kind, string certRDN, string CACertRDN);
		void FireChainElementDownload(int kind, string certRDN, string CACertRDN, string location, int[] action);
		void FireChainValidated(int index, string entityLabel, string subjectRDN, int validationResult, int validationDetails, bool[] cancel);
		void FireChainValidationProgress(string eventKind, string certRDN, string CACertRDN, int[] action);
		void FireSignatureFound(int index, string entityLabel, string issuerRDN, byte[] serialNumber, byte[] subjectKeyID, bool certFound, bool[] validateSignature, bool[] validateChain);
		void FireSignatureValidated(int index, string entityLabel, string issuerRDN, byte[] serialNumber, byte[] subjectKeyID, int validationResult, bool[] cancel);
		void FireTimestampFound(int index, string entityLabel, string issuerRDN, byte[] serialNumber, byte[] subjectKeyID, bool certFound, bool[] validateTimestamp, bool[] validateChain);
		void FireTimestampValidated(int index, string entityLabel, string issuerRDN, byte[] serialNumber, byte[] subjectKeyID, string time, int validationResult, int chainValidationResult, int chainValidationDetails, bool[] cancel);
		void FireNotification(string eventID, string eventParam);
		void FireError(int errorCode, string description);
	}

	public interface ILoadedSignatureEvents {
		// Raised by Core.CadesDocument when a signed message is loaded (the CAdES verifier component implements it).
		void FireLoaded(bool[] Cancel);
	}

	// The chain-validation events interface the CAdES verifier component lists (written from it; no built caller names a member).
	public interface IChainValidationEvents {
	}

	public interface IDocumentEncryptionEvents {
		void FireDocumentLoaded(bool[] Cancel);
		void FireEncrypted(bool CertUsed, string IssuerRDN, byte[] SerialNumber, byte[] SubjectKeyID, bool NeedCredential, bool[] SkipThis);
	}
}
