/*
 * Maps POP error codes to readable message text: the exception lazily fills its message field from
 * a fixed table of codes the first time b7 is called, and hands any other code to the base class.
 */
namespace nsoftware.core
{
	internal class PopException : ipw61c1
	{

		internal PopException(int codeIn) : base(codeIn, null) { }
		internal PopException(int codeIn, nsoftware.core.j2cs.ipw61s msgIn) : base(codeIn, msgIn) { }

		public override nsoftware.core.j2cs.ipw61s b7()
		{
			// Text is filled in only while ho is null, so repeated calls return the stored value
			// unchanged.
			if (ho == null)
			{
				switch (hn)
				{
					case 171:
						ho = nsoftware.core.j2cs.ipw61s.a("POP protocol error.");
						break;
					case 172:
						ho = nsoftware.core.j2cs.ipw61s.a("Error communicating with server.");
						break;
					case 173:
						ho = nsoftware.core.j2cs.ipw61s.a("Please specify a valid MailServer");
						break;
					case 174:
						ho = nsoftware.core.j2cs.ipw61s.a("Busy performing current action.");
						break;
					case 10000:
						ho = nsoftware.core.j2cs.ipw61s.a("APOP timestamp not found.");
						break;
					// Unlisted codes, such as 175, go to the base class's b7.
					default:
						base.b7();
						break;
				}
			}
			return ho;
		}
	}
}
