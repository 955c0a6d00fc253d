// Minimal declaration (issue 21): only the members Core/CommonHelpers.cs (the helper class every CamelCase component
// reaches through Core.ValueUtilities) names. The unit is not in the build.
namespace SBPDFSecurity
{
	public class __Global
	{
		public static void Initialize()
		{
			throw new System.NotSupportedException("SBPDFSecurity is not in the build");
		}
	}

	public class TElPDFPasswordSecurityHandler
	{
		public class MetaClass { public static readonly MetaClass Instance = new MetaClass(); }
	}

	public class TElPDFPublicKeySecurityHandler
	{
		public class MetaClass { public static readonly MetaClass Instance = new MetaClass(); }
	}
}
