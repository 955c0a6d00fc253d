/*
 * Typed list for DaT entries: yM and yW create a fresh Dac and DaT, and rM accepts only another
 * Dac as copy source.
 */
using System.Collections;

namespace taltalin
{
	[pI("WebDAVListEntryList", "WebDAVListEntry")]
	public class Dac : pm, IList
	{
		
		public override pm yM()
		{
			Dac result = new Dac();
			return result;
		}
		
		public override pn yW()
		{
			DaT result = new DaT();
			return result;
		}
		
		public Dac() : base()
		{
		}
		
		public override void ys()
		{
			base.ys();
		}
		
		public override void rM(pm source)
		{
			if (!(source is Dac))
				pW.ah();
			base.rM(source);
		}
	}
}
