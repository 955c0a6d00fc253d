// Written from its callers (Core.FileTspClient for network URLs): the HTTP TSP client is absent from the first
// commit. Only the members called: the HTTP client, URL, the error event (inherited) and Timestamp, which posts the
// RFC 3161 request as application/timestamp-query through the HTTP client and reads the reply as the base client does.
namespace SBHTTPTSPClient
{
	public class TElHTTPTSPClient : SBTSPClient.TElCustomTSPClient
	{
		protected internal SBHTTPSClient.TElHTTPSClient FHTTPClient;
		protected internal string FURL = "";

		public TElHTTPTSPClient(SBBaseClasses.TSBComponentBase AOwner) : base()
		{
		}

		public SBHTTPSClient.TElHTTPSClient HTTPClient { get { return FHTTPClient; } set { FHTTPClient = value; } }
		public string URL { get { return FURL; } set { FURL = value; } }

		public override int Timestamp(byte[] HashedData, ref int ServerResult, ref int FailureInfo, ref byte[] ReplyCMS)
		{
			byte[] Request = null;
			string DebugInfo;
			ServerResult = 0;
			FailureInfo = 0;
			ReplyCMS = new byte[0];
			int result = (FHTTPClient == null) ? SBTSPCommon.__Global.SB_TSP_ERROR_NO_PARAMETERS : CreateRequest(HashedData, ref Request);
			if (result == 0)
			{
				System.IO.MemoryStream Reply = new System.IO.MemoryStream();
				FHTTPClient.OutputStream = Reply;
				FHTTPClient.RequestParameters.ContentType = "application/timestamp-query";
				int Status = FHTTPClient.Post(FURL, Request);
				if (Status != 200 || Reply.Length == 0)
					result = SBTSPCommon.__Global.SB_TSP_ERROR_NO_REPLY;
				else
				{
					result = ProcessReply(Reply.ToArray(), out ServerResult, out FailureInfo, out ReplyCMS, out DebugInfo);
					if (result == 0)
						result = MatchTSPRequirements(HashedData);
				}
			}
			if (result != 0)
				DoTSPError(result, ServerResult, FailureInfo, "");
			return result;
		}
	}
}
