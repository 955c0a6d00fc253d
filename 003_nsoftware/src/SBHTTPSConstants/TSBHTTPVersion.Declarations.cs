// Minimal declaration: only the members Core.ProviderSettings (the global settings every CamelCase
// component engine reads and writes) names. The first-commit unit stays out of the build; this holds the setting.
namespace SBHTTPSConstants
{
	public enum TSBHTTPVersion { hvHTTP10, hvHTTP11 }
}
