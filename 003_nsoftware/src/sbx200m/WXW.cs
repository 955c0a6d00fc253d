/*
 * List of WXX entries: Mn and Mt create a new list and entry, and Wn calls lj.L() unless its
 * source is a WXW.
 */
using sl;
using lV;
namespace sbx200m {
    public class WXW : ll, System.Collections.IList {
        public override ll Mn() { return new WXW(); }
        public override le Mt() { return new WXX(); }
        public WXW() { }
        public override void MS() {
            base.MS();
        }
        public override void Wn(ll source) {
            if (!(source is WXW)) lj.L();
            base.Wn(source);
        }
    }
}
