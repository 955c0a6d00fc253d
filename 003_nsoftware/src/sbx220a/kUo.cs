/*
 * List container whose factory methods create empty kUo lists and kUL items.
 */
namespace sbx220a
{
	public class kUo : xq, System.Collections.IList
	{
		public override xq on() { return new kUo(); } 
        public override xH oY() { return new kUL(); }
		public kUo() {}
		public override void oI() { base.oI(); }
		public override void vl(xq b) { if (!(b is kUo)) xx.Q(); base.vl(b); }
	}
}
