// Minimal declaration: the HTTP common unit is not in the build. Only what CertificateStorage's engine names (its
// macos:// storage options): the query "a=1&b=2" (a leading '?' dropped) as "name=value" lines.
namespace SBHTTPSCommon
{
	public partial class TElHTTPUtils
	{
		public static void ParseHTTPParameters(string Parameters, SBStringList.TElStringList List)
		{
			string query = Parameters ?? "";
			if (query.StartsWith("?"))
				query = query.Substring(1);
			foreach (string pair in query.Split('&'))
				if (pair.Length > 0)
					List.Add(System.Uri.UnescapeDataString(pair.Replace('+', ' ')));
		}
	}
}
