// Minimal declaration: only the members Core.ProviderSettings (the global settings every CamelCase
// component engine reads and writes) names. The first-commit unit stays out of the build; this holds the setting.
namespace SBSSHCommon
{
	public partial class __Global
	{
		public static bool G_EnableSSHMLKEM, G_OldClientSideRSAFallback;
	}
}
