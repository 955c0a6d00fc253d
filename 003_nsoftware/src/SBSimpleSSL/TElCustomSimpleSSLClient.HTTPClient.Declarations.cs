// Minimal declaration (the TLS engine, TElSSLClass/TElSSLClient, is in no file of the repo): the simple SSL client's TLS
// settings Core.TlsSettingsApplier sets on every HTTP request (held: the written client's TLS runs over BouncyCastle's
// defaults), and the peer's hello extensions Core.SecureHttpClient reads when the engine reports them (it never does
// here), with the one member read.
namespace SBSimpleSSL
{
	public partial class TElCustomSimpleSSLClient
	{
		protected internal SBSSLCommon.TSBSSLPredefinedConfiguration FConfiguration;

		public void Configure(SBSSLCommon.TSBSSLPredefinedConfiguration Configuration) { FConfiguration = Configuration; }
		public bool UseSSLSessionResumption { get; set; }
		public bool ForceResumeIfDestinationChanges { get; set; }
		public bool UseExtendedMasterSecret { get; set; }
		public short SSLOptions { get; set; }
		public string TLSSessionGroup { get; set; } = "";
		public int TLSSessionLifetime { get; set; }
		public SBSSLCommon.TElServerSSLExtensions PeerExtensions = new SBSSLCommon.TElServerSSLExtensions();
	}
}

namespace SBSSLCommon
{
	public partial class TElServerSSLExtensions
	{
		public string PSKIdentityHint = "";
	}
}
