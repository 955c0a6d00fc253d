// Written from its caller: XmlSignatureHelper trims the trailing whitespace of a text node.
namespace SBStrUtils
{
	public partial class __Global
	{
		public static string StringTrimEnd(string S)
		{
			return (S ?? "").TrimEnd();
		}
	}
}
