// Minimal declaration (issue 21): only the members Core/CommonHelpers.cs (the helper class every CamelCase component
// reaches through Core.ValueUtilities) names. The unit is not in the build, so it registers no part handler.
namespace SBSMIMECAdES
{
	public class __Global
	{
		public static void Initialize()
		{
		}
	}
}
