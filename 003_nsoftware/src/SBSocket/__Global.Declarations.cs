// Minimal declaration: only the members Core.ProviderSettings (the global settings every CamelCase
// component engine reads and writes) names. The first-commit unit stays out of the build; this holds the setting.
namespace SBSocket
{
	public partial class __Global
	{
		public static bool G_UseOwnDNSResolver;

		// The unit is not in the build, so it has no error table to register.
		public static void RegisterErrors()
		{
		}
	}
}
