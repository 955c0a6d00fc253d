/*
 * Holds one mail address together with a display name and a group name. Every setter and
 * constructor trims its input, passes it through dnw.nq for addresses or dnw.nr for names, and
 * trims again. Only the X setter also rejects an address that is empty after this, through Qe.y
 * with code 0x100001. pC reports true when both address and display name pass Qe.W, ignoring the
 * group name, and dHi uses it to skip blank entries when formatting.
 */
namespace sbx240K {
  public class dHr :  Qm {
    protected internal string address;
    protected internal string displayName;
    protected internal string groupName;
    
    protected internal void ResetFields() {
      this.address = Qe.G();
      this.displayName = Qe.G();
      this.groupName = Qe.G();
    }
    
    /// <summary>
    /// A null source resets the fields; otherwise all three strings are copied as they stand,
    /// without normalizing them again.
    /// </summary>
    public override void YB(Qm source) {
      dHr self = this;
      if (source == null) {
        self.ResetFields();
        return;
      }
      if (!(source is dHr)) {
        Qe.Q();
      }
      self.address = (source as dHr).address;
      self.displayName = (source as dHr).displayName;
      self.groupName = (source as dHr).groupName;
    }
    
    public override Qm vS() {
      return new dHr();
    }
    
    public dHr() {
      dHr self = this;
      self.ResetFields();
    }
    
    /// <summary>
    /// Unlike X, the constructors store the normalized address without checking that it is
    /// non-empty.
    /// </summary>
    public dHr(string address) {
      dHr self = this;
      self.ResetFields();
      self.address = SBStrUtils.__Global.StringTrim(dnw.nq(SBStrUtils.__Global.StringTrim(address)));
    }
    
    public dHr(string displayName, string address) {
      dHr self = this;
      self.ResetFields();
      self.displayName = SBStrUtils.__Global.StringTrim(dnw.nr(SBStrUtils.__Global.StringTrim(displayName)));
      self.address = SBStrUtils.__Global.StringTrim(dnw.nq(SBStrUtils.__Global.StringTrim(address)));
    }
    public override void vo() {
      dHr self = this;
      self.ResetFields();
      base.vo();
    }
    
    public bool pC() {
      return Qe.W(this.address) && Qe.W(this.displayName);
    }
    
    public string pY() {
      return this.address;
    }
    
    public string pv() {
      return this.displayName;
    }
    
    public string pg() {
      return this.groupName;
    }
    
    public void X(string value) {
      string trimmed = SBStrUtils.__Global.StringTrim(dnw.nq(SBStrUtils.__Global.StringTrim(value)));
      if (Qe.W(trimmed)) {
        Qe.y(0x100001, "A mail address is required");
      }
      this.address = trimmed;
    }
    
    public void y(string value) {
      this.displayName = SBStrUtils.__Global.StringTrim(dnw.nr(SBStrUtils.__Global.StringTrim(value)));
    }
    
    public void G(string value) {
      this.groupName = SBStrUtils.__Global.StringTrim(dnw.nr(SBStrUtils.__Global.StringTrim(value)));
    }
    public string pp() {
      dHr self = this;
      return self.pY();
    }
    public void M(string value) {
      dHr self = this;
      self.X(value);
    }
    public string pD() {
      dHr self = this;
      return self.pv();
    }
    public void d(string value) {
      dHr self = this;
      self.y(value);
    }
    public string pK() {
      dHr self = this;
      return self.pg();
    }
    public void I(string value) {
      dHr self = this;
      self.G(value);
    }
  
  }
}
