// Minimal declaration: only the members Core/CommonHelpers.cs (the helper class every CamelCase component
// reaches through Core.ValueUtilities) names. The unit is not in the build.
namespace SBSMTPClient
{
	public class __Global
	{
		// The unit is not in the build, so it has no error table to register.
		public static void RegisterErrors()
		{
		}
	}
}
