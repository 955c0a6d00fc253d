/*
 * A list of ddi items: its overrides make new ddG lists and ddi items, and X casts an entry from Q
 * to ddi.
 */
using sbx220v;

namespace sbx220v {
  public class ddG : ZC, System.Collections.IList {

    public override ZC sl() {
      return new ddG();
    }

    public override ZH sv() {
      return new ddi();
    }

    public ddi X(int index) {
      return (ddi)(this.Q(index));
    }

    public ddG() {
    }

    public override void sG() {
      base.sG();
    }
  }
}
