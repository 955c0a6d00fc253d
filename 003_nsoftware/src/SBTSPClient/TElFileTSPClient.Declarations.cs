// Minimal declaration (issue 21): only the members Core/CommonHelpers.cs (the helper class every CamelCase component
// reaches through Core.ValueUtilities) names. The first-commit classes of this unit stay out of the build.
namespace SBTSPClient
{
	public class TElFileTSPClient
	{
		public byte[] ReqPolicy;
		public int HashAlgorithm;
		public bool IncludeCertificates, HashOnlyNeeded;
		public int Options;
	}
}
