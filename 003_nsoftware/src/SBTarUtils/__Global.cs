// SBTarUtils' octal field reader (absent from the first commit), written from its callers (SBTar, SBArcTar).
namespace SBTarUtils
{
	public class __Global
	{
		/// <summary>An octal number as written in tar header fields (NUL and blanks ignored; 0 when empty).</summary>
		public static long Oct2Dec(string Value)
		{
			long r = 0;
			foreach (char c in Value ?? "")
				if (c >= '0' && c <= '7')
					r = r * 8 + (c - '0');
				else if (c != ' ' && c != '\0')
					break;
			return r;
		}
	}
}
