/*
 * Typed list of message content parts: GetContent casts entries to dHX, and vU creates new dHX
 * items.
 */
namespace sbx240K {
  using System.Collections;

  public class dHt :  QC, IList {
    
    protected internal dHX GetContent(int index) {
      dHt self = this;
      return (dHX)self.Q(index);
    }
    
    public override QC vn() {
      return new dHt();
    }
    
    public override Qm vU() {
      return new dHX();
    }
    
    public dHt() {
    }
    public override void vo() =>       base.vo();
  
  }
}
