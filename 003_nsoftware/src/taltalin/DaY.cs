/*
 * Parses text through ParseMail and overwrites fAddress and fAlias only when parsing succeeds,
 * returning that result.
 */
namespace taltalin
{

	
	internal sealed class DaY : SBMIME.TElMailAddress
	{
		
		public bool m(string text)
		{
			DaY self = this;
			string alias = pW.aT();
			string address = pW.aT();
			bool parsed = self.ParseMail(text, ref alias, ref address);
			if (!parsed)
				return parsed;
			fAddress = address;
			fAlias = alias;
			return parsed;
		}
	}
}
