/*
 * Holds a mail message's signing and encryption settings as plain fields, with getters and
 * setters, plus a second set of accessors that forward to the first. The setters for the
 * encryption and hash algorithm names map each name to a numeric code and check that code against
 * a fixed list before storing the name. The signature format setter accepts only 0 or 1.
 * ResetFields supplies the defaults used by the constructor, by vo and by YB when given null, and
 * YB otherwise copies every field from another dHB after calling the base copy.
 */
namespace sbx240K {
  using System;

  public class dHB :  Qm {
    protected internal int options;
    protected internal DateTime claimedSigningTime;
    protected internal bool encrypt;
    protected internal string encryptionAlgorithm;
    protected internal string hashAlgorithm;
    protected internal bool sign;
    protected internal int signatureFormat;
    protected internal bool signBeforeEncrypt;
    protected internal bool signMessageHeader;
    
    /// <summary>
    /// Defaults: no signing or encryption, "AES128" and "SHA256" as the algorithm names, signature
    /// format 0, options 0 and signing before encrypting.
    /// </summary>
    protected internal void ResetFields() {
      this.options = 0;
      this.claimedSigningTime = Qe.X();
      this.encrypt = false;
      this.encryptionAlgorithm = "AES128";
      this.hashAlgorithm = "SHA256";
      this.sign = false;
      this.signatureFormat = 0;
      this.signBeforeEncrypt = true;
      this.signMessageHeader = false;
    }
    
    /// <summary>
    /// Returns true only for the ten codes listed; M calls it after mapping a name to a code
    /// through dda.LX.
    /// </summary>
    protected internal bool IsSupportedEncryptionAlgorithm(int algorithm) {
      return algorithm == 0x7001 || algorithm == 0x7002 || algorithm == 0x7003 || algorithm == 0x7004 || algorithm == 0x7005 || 
          algorithm == 0x7006 || algorithm == 0x7007 || algorithm == 0x7502 || algorithm == 0x7503 || 
          algorithm == 0x7504;
    }
    
    /// <summary>
    /// Returns true only for the sixteen codes listed; h calls it after mapping a name to a code
    /// through dda.LB.
    /// </summary>
    protected internal bool IsSupportedHashAlgorithm(int algorithm) {
      return algorithm == 0x7102 || algorithm == 0x7101 || algorithm == 0x7104 || algorithm == 0x7105 || algorithm == 0x7106 || 
          algorithm == 0x7112 || algorithm == 0x7110 || algorithm == 0x7111 || algorithm == 0x7113 || algorithm == 0x7114 || 
          algorithm == 0x7115 || algorithm == 0x7116 || algorithm == 0x7117 || algorithm == 0x7118 || algorithm == 0x7119 || 
          algorithm == 0x711A;
    }
    
    /// <summary>
    /// A null source resets to defaults instead of copying. claimedSigningTime goes through
    /// DateTimeClone, and the other fields are assigned directly.
    /// </summary>
    public override void YB(Qm source) {
      dHB self = this;
      if (source == null) {
        self.ResetFields();
        return;
      }
      if (!(source is dHB)) {
        Qe.Q();
      }
      base.YB(source);
      self.options = (source as dHB).options;
      self.claimedSigningTime = SBDateUtils.__Global.DateTimeClone((source as dHB).claimedSigningTime);
      self.encrypt = (source as dHB).encrypt;
      self.encryptionAlgorithm = (source as dHB).encryptionAlgorithm;
      self.hashAlgorithm = (source as dHB).hashAlgorithm;
      self.sign = (source as dHB).sign;
      self.signatureFormat = (source as dHB).signatureFormat;
      self.signBeforeEncrypt = (source as dHB).signBeforeEncrypt;
      self.signMessageHeader = (source as dHB).signMessageHeader;
    }
    
    public override Qm vS() {
      return new dHB();
    }
    
    public dHB() {
      dHB self = this;
      self.ResetFields();
    }
    public override void vo() {
      dHB self = this;
      self.ResetFields();
      base.vo();
    }
    
    /// <summary>
    /// Returns the claimed signing time as text through Qe.M. J(string) is its counterpart and
    /// parses through Qe.N, while the parameterless J returns the sign-before-encrypt flag instead.
    /// </summary>
    public string s() {
      return Qe.M(this.claimedSigningTime);
    }
    
    public bool G() {
      return this.encrypt;
    }
    
    public string u() {
      return this.encryptionAlgorithm;
    }
    
    public string X() {
      return this.hashAlgorithm;
    }
    
    public bool L() {
      return this.sign;
    }
    
    public int O() {
      return this.signatureFormat;
    }
    
    public bool J() {
      return this.signBeforeEncrypt;
    }
    
    public bool Q() {
      return this.signMessageHeader;
    }
    
    public void J(string value) {
      this.claimedSigningTime = Qe.N(value);
    }
    
    public void s(bool value) {
      this.encrypt = value;
    }
    
    /// <summary>
    /// When Qe.W reports true for the value, the default "AES128" is restored. Otherwise the name
    /// is mapped by dda.LX and passed to Qe.y with code 1048580 if the code is 0x7FFF or not in the
    /// supported list. The name itself, not its code, is stored, and only if Qe.y returns.
    /// </summary>
    public void M(string value) {
      dHB self = this;
      if (Qe.W(value)) {
        self.encryptionAlgorithm = "AES128";
        return;
      }
      int algorithm = dda.LX(value);
      if (algorithm == 0x7FFF || !self.IsSupportedEncryptionAlgorithm(algorithm)) {
        Qe.y(1048580, "Unsupported encryption algorithm");
      }
      self.encryptionAlgorithm = value;
    }
    
    /// <summary>
    /// Same pattern as M for hash names: the default is "SHA256", and the code comes from dda.LB
    /// and is checked by IsSupportedHashAlgorithm.
    /// </summary>
    public void h(string value) {
      dHB self = this;
      if (Qe.W(value)) {
        self.hashAlgorithm = "SHA256";
        return;
      }
      int algorithm = dda.LB(value);
      if (algorithm == 0x7FFF || !self.IsSupportedHashAlgorithm(algorithm)) {
        Qe.y(1048580, "Unsupported hash algorithm");
      }
      self.hashAlgorithm = value;
    }
    
    public void y(bool value) {
      this.sign = value;
    }
    
    /// <summary>
    /// Only formats 0 and 1 pass; for example, 2 goes to Qe.y with code 1048580 and is stored only
    /// if that call returns.
    /// </summary>
    public void k(int value) {
      if (value != 0 && value != 1) {
        Qe.y(1048580, "Unsupported signature format");
      }
      this.signatureFormat = value;
    }
    
    public void A(bool value) {
      this.signBeforeEncrypt = value;
    }
    
    public void I(bool value) {
      this.signMessageHeader = value;
    }
    public int dY() {
      return this.options;
    }
    public void F(int value) {
      this.options = value;
    }
    /// <summary>
    /// Returns the raw DateTime, unlike s, which returns it as text.
    /// </summary>
    public DateTime dd() {
      return this.claimedSigningTime;
    }
    /// <summary>
    /// df through dG forward to G, u, X, L, O, J and Q respectively, so a change to one of those
    /// getters affects both names.
    /// </summary>
    public bool df() {
      dHB self = this;
      return self.G();
    }
    public string dH() {
      dHB self = this;
      return self.u();
    }
    public string dm() {
      dHB self = this;
      return self.X();
    }
    public bool dC() {
      dHB self = this;
      return self.L();
    }
    public int de() {
      dHB self = this;
      return self.O();
    }
    public bool ds() {
      dHB self = this;
      return self.J();
    }
    public bool dG() {
      dHB self = this;
      return self.Q();
    }
  
  }
}
