namespace SBHTTPCertRetriever
{
	// Minimal declaration (the first-commit __Global.cs of this unit stays out: its retriever rests on the
	// HTTP/LDAP client units, not in the build). Only the member Core.RetrieverRegistrar names; it raises
	// "unsupported", which RetrieverRegistrar.RegisterFactories catches per factory.
	public class __Global
	{
		public static void RegisterHTTPCertificateRetrieverFactory()
		{
			throw new System.NotSupportedException("SBHTTPCertRetriever is not in the build");
		}
	}
}
