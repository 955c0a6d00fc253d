// Minimal declaration (issue 21): the JSON encoding of remote-signing states Core.SignerComponent names; the distributed-
// cryptography encoding units are absent from the first commit. Only a marker the declared state's SaveToStream refuses.
namespace SBDCJSONEnc
{
	public class __Global
	{
		public static object DCJSONEncoding()
		{
			return "json";
		}
	}
}
