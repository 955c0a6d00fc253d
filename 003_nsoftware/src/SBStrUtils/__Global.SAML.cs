// Written from its caller (SBXMLSAMLBind's POST form parser): the position of a substring from StartIndex
// (0-based, -1 when absent), additive to the other written parts.
namespace SBStrUtils
{
	public partial class __Global
	{
		public static int StringIndexOf(string S, string Sub, int StartIndex)
		{
			if (S == null || Sub == null || StartIndex < 0 || StartIndex > S.Length)
				return -1;
			return S.IndexOf(Sub, StartIndex, System.StringComparison.Ordinal);
		}
	}
}
