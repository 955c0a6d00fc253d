// Written from its callers (absent from the first commit): SBXMLDefs' URI constants that accept several
// published versions of one specification (canonicalization, signature, encryption, XPath ...).
using System;

namespace SBXMLDefs
{
	public class TElVersionURI
	{
		protected internal string FDefaultVersion;
		protected internal string FLatestVersion;
		protected internal string[] FVersions;

		public TElVersionURI(string ADefaultVersion, string ALatestVersion, string[] AVersions)
		{
			FDefaultVersion = ADefaultVersion;
			FLatestVersion = ALatestVersion;
			FVersions = AVersions ?? new string[0];
		}

		// A variant of another URI (e.g. "#WithComments"): every form of the base with the suffix appended.
		public TElVersionURI(TElVersionURI ABase, string ASuffix)
		{
			FDefaultVersion = ABase.FDefaultVersion + ASuffix;
			FLatestVersion = ABase.FLatestVersion + ASuffix;
			FVersions = new string[ABase.FVersions.Length];
			for (int i = 0; i < FVersions.Length; i++)
				FVersions[i] = ABase.FVersions[i] + ASuffix;
		}

		public string DefaultVersion { get { return FDefaultVersion; } }

		// True when the URI is the default, the latest or one of the listed versions.
		public bool IsEqual(string AURI)
		{
			if (AURI == null)
				return false;
			if (AURI == FDefaultVersion || AURI == FLatestVersion)
				return true;
			return Array.IndexOf(FVersions, AURI) >= 0;
		}
	}
}
