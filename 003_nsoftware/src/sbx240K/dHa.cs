/*
 * Extends TElMailAddress with J, which updates alias and address only when ParseMail succeeds.
 */
using SBMIME;

namespace sbx240K
{
	internal sealed class dHa : TElMailAddress
	{
		public bool J(string text)
		{
			dHa self = this;
			string alias = Qe.G();
			string address = Qe.G();
			bool parsed = self.ParseMail(text, ref alias, ref address);
			if (!parsed)
				return parsed;
			
			fAddress = address;
			fAlias = alias;
			return parsed;
		}
		
		public dHa()
		{
		}
	}
}
