// Absent from the first commit, written from its callers (the HTTP CRL/certificate retrievers and OCSP client hand the
// OCSP responses their client knows to the validator before it judges a server certificate): the responses the client holds.
// Nothing in the built TLS engine collects stapled responses, so it stays as the caller sets it (null: none).
namespace SBHTTPSClient
{
	public partial class TElHTTPSClient
	{
		public System.Collections.Generic.List<SBOCSPClient.TElOCSPResponse> KnownOCSPs;
	}
}
