namespace Core {
	// Written from its callers (absent from the first commit): the events Core.OfficeSigner2/OfficeSigner3 raise on their
	// listener (the public OfficeSigner implements it).
	public interface IDocumentSigningEvents : IChainElementEvents {
		void FireDocumentLoaded(bool[] Cancel);
		void FireExternalSign(string OperationId, string HashAlgorithm, string Pars, string Data, string[] SignedData);
		void FireTimestampRequest(string TSA, string TimestampRequest, string[] TimestampResponse, bool[] SuppressDefault);
	}
}
