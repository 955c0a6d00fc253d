// Written from the callers: SBSAMLServiceProvider's error class (raised by TElSAMLServiceProvider and
// TElSAMLSPSession) and the in-memory one-time-use cache the SP host creates (TElSAMLMemoryOneTimeUseCache over the
// first-commit TElSAMLCustomOneTimeUseCache: assertions remembered by issuer and ID).
using System.Collections.Generic;

namespace SBSAMLServiceProvider
{
	public class EElSAMLSPError : SBXMLSAMLCore.EElSAMLError
	{
		public EElSAMLSPError(string AMessage) : base(AMessage) { }
		public EElSAMLSPError(int AErrorCode, string AMessage) : base(AErrorCode, AMessage) { }
	}

	public class TElSAMLMemoryOneTimeUseCache : TElSAMLCustomOneTimeUseCache
	{
		protected internal HashSet<string> FEntries = new HashSet<string>();

		static string Key(SBXMLSAMLCore.TElSAMLAssertionElement Assertion)
		{
			return (Assertion.Issuer != null ? Assertion.Issuer.Value : "") + "\n" + Assertion.ID;
		}

		public override void Clear()
		{
			lock (FEntries)
				FEntries.Clear();
		}

		public override int Add(SBXMLSAMLCore.TElSAMLAssertionElement Assertion)
		{
			lock (FEntries)
			{
				FEntries.Add(Key(Assertion));
				return FEntries.Count - 1;
			}
		}

		public override bool Find(SBXMLSAMLCore.TElSAMLAssertionElement Assertion)
		{
			lock (FEntries)
				return FEntries.Contains(Key(Assertion));
		}
	}
}
