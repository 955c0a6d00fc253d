using System.Linq;

namespace SBRDN
{
	// Written from its callers (TElZipReader's signer lookup by issuer): whether every attribute of RDN is in this name with
	// the same value. IgnoreTags: no caller passes true; the tags are not compared either way.
	public partial class TElRelativeDistinguishedName
	{
		public bool Contains(TElRelativeDistinguishedName RDN, bool IgnoreTags)
		{
			for (int i = 0; i < RDN.Count; i++)
			{
				bool Found = false;
				for (int j = 0; j < Count && !Found; j++)
					Found = FOIDs[j].SequenceEqual(RDN.FOIDs[i]) && FValues[j].SequenceEqual(RDN.FValues[i]);
				if (!Found)
					return false;
			}
			return true;
		}
	}
}
