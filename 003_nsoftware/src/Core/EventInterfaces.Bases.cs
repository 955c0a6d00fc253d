namespace Core {
	// Written from their callers (absent from the first commit): the base interfaces EventInterfaces.cs and
	// IChainElementEvents.cs derive from. No built caller names a member of them, so they declare none.
	public interface ISignatureValidationEvents2 {
	}

	public interface ILoadedSignatureEvents {
	}

	public interface IDocumentEncryptionEvents {
	}
}
