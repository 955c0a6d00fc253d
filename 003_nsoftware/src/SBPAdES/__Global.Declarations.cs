// Minimal declaration (issue 21): only the members Core/CommonHelpers.cs (the helper class every CamelCase component
// reaches through Core.ValueUtilities) names. The unit is not in the build.
namespace SBPAdES
{
	public class __Global
	{
		public static void Initialize()
		{
			throw new System.NotSupportedException("SBPAdES is not in the build");
		}
	}

	public class TElPDFAdvancedPublicKeySecurityHandler
	{
		public class MetaClass { public static readonly MetaClass Instance = new MetaClass(); }
	}
}
