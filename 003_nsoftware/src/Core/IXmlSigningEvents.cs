namespace Core
{
	/// <summary>Marker of the components that hand their events to an engine (written from Core.AsicVerifier's check).</summary>
	public interface ISecureComponent { }

	/// <summary>The signing events the ASiC signer engine raises on its listener (written from its calls).</summary>
	public interface IXmlSigningEvents
	{
		void FireTimestampRequest(string TSA, string TimestampRequest, string[] TimestampResponse, bool[] SuppressDefault);
		void FireExternalSign(string OperationId, string HashAlgorithm, string Pars, string Data, string[] SignedData);
	}
}
