// Written from its caller (Core.DtlsClientComponent): the PSK identity hint of a peer's extension set (the
// server's hello). The written engines offer no PSK suites, so it stays empty on the client side.
namespace SBSSLCommon
{
	public partial class TElCustomSSLExtensions
	{
		public string PSKIdentityHint { get; set; } = "";
	}
}
