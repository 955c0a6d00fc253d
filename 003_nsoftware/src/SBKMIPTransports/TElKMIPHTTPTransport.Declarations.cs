using System.IO;
using SBKMIPConstants;

// Minimal declaration of the KMIP HTTP transport (absent from the first commit): the client engine configures its HTTP
// client (held); sending a request raises EElKMIPError "Operation is not supported". The TLS transport (kmip/kmips
// locations) carries requests.
namespace SBKMIPTransports
{
	public class TElKMIPHTTPTransport : TElKMIPTransport
	{
		protected internal SBHTTPSClient.TElHTTPSClient FClient = new SBHTTPSClient.TElHTTPSClient();

		public override int PerformRequest(Stream Request)
		{
			throw new EElKMIPError("Operation is not supported");
		}

		public SBHTTPSClient.TElHTTPSClient Client
		{
			get { return FClient; }
		}
	}
}
