/*
 * List whose new items, created by vU, are dHi mail messages.
 */
namespace sbx240K {
  using System.Collections;

  public class dHw :  QC, IList {
    public override QC vn() {
      return new dHw();
    }
    
    public override Qm vU() {
      return new dHi();
    }
    
    public dHw() {
    }
    public override void vo() =>       base.vo();
  
  }
}
