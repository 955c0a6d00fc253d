/*
 * Lists JHo items: overrides create a fresh JHX or JHo, and a(index) casts each stored item back
 * to JHo.
 */
using System.Collections;

namespace velsaNo
{
	[ad("PDFSignatureList","PDFSignature")]
	public class JHX : of , IList
	{
		public override ac xy() { JHX j1 = new JHX(); return j1; }
		
		public override aw xg() { JHo j1 = new JHo(); return j1; }
		
		public JHo a(int index) { JHX j1 = this; return ((JHo) j1.c(index)); }
		
		public JHX() : base() {}
		public override void xC() { base.xC(); }
		/// <summary>
		/// A source that is not a JHX calls aT.c() first.
		/// </summary>
		public override void Ep(ac source) {  if (!(source is JHX)) aT.c();  base.Ep(source); }
	}
}
