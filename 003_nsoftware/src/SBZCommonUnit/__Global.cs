// Written from its caller (absent from the first commit): the zlib version string inflateInit2_ is handed.
namespace SBZCommonUnit
{
	public class __Global
	{
		public static string zlibVersion()
		{
			return "1.2.11";
		}
	}
}
