// Minimal declaration (issue 21): only the members Core.ProviderSettings (the global settings every CamelCase
// component engine reads and writes) names. The first-commit unit stays out of the build; this holds the setting.
namespace SBSSLCommon
{
	public class TElSSLEnvironment
	{
		public bool EnableClientSideFFDHE;
	}

	public class __Global
	{
		public static bool G_EnableTLSMLKEM;
		static readonly TElSSLEnvironment G_Environment = new TElSSLEnvironment();

		public static TElSSLEnvironment SSLEnvironment() { return G_Environment; }
	}
}
