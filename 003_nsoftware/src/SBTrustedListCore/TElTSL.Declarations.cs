// Minimal declaration: the four trusted-list types CertificateManager's entry names in its qualified-status lookup
// (which raises "unsupported"; see SBTrustedList/__Global.Declarations.cs). The first-commit unit stays out of the build.
namespace SBTrustedListCore
{
	public class TElTrustServiceStatusList { }

	public class TElTSLTSPType { }

	public class TElTSLTSPService { }

	public class TElTSLServiceHistoryInstance { }
}
