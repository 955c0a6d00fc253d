// Written from its caller (SBOAuth2's redirect parsing).
namespace SBStrUtils
{
	public partial class __Global
	{
		/// <summary>Zero-based index of C in S at or after StartIndex, or -1.</summary>
		public static int StringIndexOf(string S, char C, int StartIndex)
		{
			S = S ?? "";
			return StartIndex >= S.Length ? -1 : S.IndexOf(C, StartIndex);
		}
	}
}
