using System.IO;

// Written from its caller, the client engine (http/https locations): the request is POSTed to BaseURL over the HTTP
// client the engine configures (content type per encoding); a 200 reply's body goes to OnGetResponse.
namespace SBKMIPTransports
{
	public class TElKMIPHTTPTransport : TElKMIPTransport
	{
		protected internal SBHTTPSClient.TElHTTPSClient FClient = new SBHTTPSClient.TElHTTPSClient();
		protected internal MemoryStream FResponseStream = new MemoryStream();

		public override int PerformRequest(Stream Request)
		{
			Request.Position = 0;
			FClient.OutputStream = FResponseStream;
			return RequestDone(FClient.Post(FBaseURL, Request));
		}

		/// <summary>The reply's reason phrase is kept and a 200 reply's body handed to OnGetResponse.</summary>
		protected internal int RequestDone(int StatusCode)
		{
			FReasonPhrase = FClient.ServerReasonPhrase;
			if (StatusCode == 200 && FOnGetResponse != null)
				FOnGetResponse(this, FResponseStream);
			return StatusCode;
		}

		public SBHTTPSClient.TElHTTPSClient Client
		{
			get { return FClient; }
		}
	}
}
