// Written from its callers (the unit's __Global is absent from the first commit; SBXMLCore's Unit holder
// derives from it).
namespace SBXMLCore
{
	public class __Global
	{
		// The prefix of a qualified name ("" when it has none).
		public static string XMLGetPrefix(string QualifiedName)
		{
			int p = (QualifiedName ?? "").IndexOf(':');
			return p < 0 ? "" : QualifiedName.Substring(0, p);
		}

		// The part of a qualified name after its prefix.
		public static string XMLGetLocalName(string QualifiedName)
		{
			int p = (QualifiedName ?? "").IndexOf(':');
			return p < 0 ? (QualifiedName ?? "") : QualifiedName.Substring(p + 1);
		}
	}
}
