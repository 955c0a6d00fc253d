// Written from its callers (the unit's __Global is absent from the first commit): the string helpers TElXPath
// (SBXMLCore/XMLCore.cs, namespace SBXMLPath) calls; positions are 0-based.
namespace SBXMLPath
{
	public class __Global
	{
		public static int ElLength(string S)
		{
			return S == null ? 0 : S.Length;
		}

		public static void XElSetChar(ref string S, int Index, char C)
		{
			char[] a = S.ToCharArray();
			a[Index] = C;
			S = new string(a);
		}
	}
}
