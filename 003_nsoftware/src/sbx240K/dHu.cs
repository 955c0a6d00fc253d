/*
 * Typed list of mail addresses: GetAddress and h cast entries to dHr, vU creates dHr items and vn
 * creates a new dHu.
 */
namespace sbx240K {
  using System.Collections;

  public class dHu :  QC, IList {
    
    protected internal dHr GetAddress(int index) {
      dHu self = this;
      return (dHr)self.Q(index);
    }
    
    public override QC vn() {
      return new dHu();
    }
    
    public override Qm vU() {
      return new dHr();
    }
    
    public dHu() {
    }
    public override void vo() =>       base.vo();
    public dHr h(int index) {
      dHu self = this;
      return self.GetAddress(index);
    }
  
  }
}
