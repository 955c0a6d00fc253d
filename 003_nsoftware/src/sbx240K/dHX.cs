/*
 * Describes one content part of a mail message, such as an attachment or an embedded image: media
 * type and subtype, raw data, file name, content id, description, three timestamps, an embedded
 * flag and a size. The size is tracked apart from the data; only SetFileData derives it from the
 * array, and the other data setters leave it alone. Dates are stored as DateTime and exposed both
 * directly and as text through Qe.M and Qe.N. ResetFields sets the state used by the constructors,
 * by vo and by YB when the source is null.
 */
namespace sbx240K {
  using System;

  public class dHX :  Qm {
    protected internal string subtype;
    protected internal string mediaType;
    protected internal DateTime creationDate;
    protected internal byte[] data;
    protected internal string description;
    protected internal string fileName;
    protected internal string contentId;
    protected internal bool embedded;
    protected internal DateTime modificationDate;
    protected internal DateTime readDate;
    protected internal long size;
    
    /// <summary>
    /// Size starts at -1 and keeps that value until SetFileData, T or DG sets it.
    /// </summary>
    protected internal void ResetFields() {
      this.subtype = Qe.G();
      this.mediaType = Qe.G();
      this.creationDate = Qe.X();
      this.data = Qe.u();
      this.description = Qe.G();
      this.fileName = Qe.G();
      this.contentId = Qe.G();
      this.embedded = false;
      this.modificationDate = Qe.X();
      this.readDate = Qe.X();
      this.size = -1L;
    }
    
    /// <summary>
    /// The file name is derived from the path through Qe.Wl, and the array is stored as the same
    /// reference. Size follows the array's length: a 1,024-byte array gives size 1024, and a null
    /// array gives 0.
    /// </summary>
    protected internal void SetFileData(string path, byte[] fileData) {
      this.fileName = Qe.Wl(path);
      this.data = fileData;
      dHX self = this;
      byte[] bytes = self.data;
      int length;
      if (bytes != null) {
        length = bytes.Length;
      } else {
        length = 0;
      }
      self.size = length;
    }
    
    /// <summary>
    /// Copies every field from another dHX, cloning the three dates through DateTimeClone and
    /// passing data through Qe.WM. A null source resets the fields instead.
    /// </summary>
    public override void YB(Qm source) {
      dHX self = this;
      if (source == null) {
        self.ResetFields();
        return;
      }
      if (!(source is dHX)) {
        Qe.Q();
      }
      self.subtype = (source as dHX).subtype;
      self.mediaType = (source as dHX).mediaType;
      self.creationDate = SBDateUtils.__Global.DateTimeClone((source as dHX).creationDate);
      self.data = Qe.WM((source as dHX).data);
      self.description = (source as dHX).description;
      self.fileName = (source as dHX).fileName;
      self.contentId = (source as dHX).contentId;
      self.embedded = (source as dHX).embedded;
      self.modificationDate = SBDateUtils.__Global.DateTimeClone((source as dHX).modificationDate);
      self.readDate = SBDateUtils.__Global.DateTimeClone((source as dHX).readDate);
      self.size = (source as dHX).size;
    }
    
    public override Qm vS() {
      return new dHX();
    }
    
    public dHX() {
      dHX self = this;
      self.ResetFields();
    }
    
    /// <summary>
    /// Sets embedded after ResetFields, because ResetFields clears it to false.
    /// </summary>
    public dHX(bool embedded) {
      dHX self = this;
      self.ResetFields();
      self.embedded = embedded;
    }
    
    /// <summary>
    /// The content type is split by W, so "text/plain" yields media type "text" and subtype
    /// "plain".
    /// </summary>
    public dHX(string contentType) {
      dHX self = this;
      self.ResetFields();
      self.W(contentType);
    }
    public override void vo() {
      dHX self = this;
      self.ResetFields();
      base.vo();
    }
    
    public bool pC() {
      return this.embedded;
    }
    
    public string pY() {
      return this.subtype;
    }
    
    public string pv() {
      return this.mediaType;
    }
    
    public string pg() {
      return Qe.M(this.creationDate);
    }
    
    public byte[] pp() {
      return this.data;
    }
    
    public string pD() {
      return this.description;
    }
    
    public string pK() {
      return this.fileName;
    }
    
    public string pH() {
      return this.contentId;
    }
    
    public string pS() {
      return Qe.M(this.modificationDate);
    }
    
    public string po() {
      return Qe.M(this.readDate);
    }
    
    public long pn() {
      return this.size;
    }
    
    public void E(string value) {
      this.subtype = value;
    }
    
    /// <summary>
    /// Only a split into exactly two parts fills both fields. Any other count, including a null
    /// split result counted as zero parts, stores the whole string as the media type and leaves the
    /// subtype as it was. For example, "image" sets media type "image" and keeps the current
    /// subtype.
    /// </summary>
    public void W(string contentType) {
      string[] parts = SBStrUtils.__Global.StringSplit(contentType, '/');
      string[] items = parts;
      int count;
      if (items != null) {
        count = items.Length;
      } else {
        count = 0;
      }
      if (count == 2) {
        this.mediaType = parts[0];
        this.subtype = parts[1];
      } else {
        this.mediaType = contentType;
      }
    }
    
    public void c(string value) {
      this.creationDate = Qe.N(value);
    }
    
    /// <summary>
    /// Stores the value through Qe.WM and leaves size unchanged, so callers that need a size set it
    /// separately, as dHi.AddImage does.
    /// </summary>
    public void h(byte[] value) {
      this.data = Qe.WM(value);
    }
    
    public void G(string value) {
      this.description = value;
    }
    
    public void u(string value) {
      this.fileName = value;
    }
    
    public void b(string value) {
      this.contentId = value;
    }
    
    public void M(string value) {
      this.modificationDate = Qe.N(value);
    }
    
    public void Q(string value) {
      this.readDate = Qe.N(value);
    }
    
    public void T(long value) {
      this.size = value;
    }
    /// <summary>
    /// The accessors from here on forward to the earlier ones (pU to pY, F to E, and so on). DE and
    /// Dc set the DateTime fields directly, without going through Qe.N.
    /// </summary>
    public string pU() {
      dHX self = this;
      return self.pY();
    }
    public void F(string value) {
      dHX self = this;
      self.E(value);
    }
    public string pm() {
      dHX self = this;
      return self.pv();
    }
    public void V(string value) {
      dHX self = this;
      self.W(value);
    }
    public void A(string value) {
      dHX self = this;
      self.c(value);
    }
    public DateTime pe() {
      return this.creationDate;
    }
    public void DE(DateTime value) {
      this.creationDate = value;
    }
    public byte[] pl() {
      dHX self = this;
      return self.pp();
    }
    public void DD(byte[] value) {
      dHX self = this;
      self.h(value);
    }
    public string pf() {
      dHX self = this;
      return self.pD();
    }
    public void DS(string value) {
      dHX self = this;
      self.G(value);
    }
    public string pr() {
      dHX self = this;
      return self.pK();
    }
    public void Di(string value) {
      dHX self = this;
      self.u(value);
    }
    public string pq() {
      dHX self = this;
      return self.pH();
    }
    public void DW(string value) {
      dHX self = this;
      self.b(value);
    }
    public void DY(string value) {
      dHX self = this;
      self.M(value);
    }
    public DateTime pw() {
      return this.modificationDate;
    }
    public void Dc(DateTime value) {
      this.modificationDate = value;
    }
    public void Dh(string value) {
      dHX self = this;
      self.Q(value);
    }
    public DateTime pB() {
      return this.readDate;
    }
    public long pa() {
      dHX self = this;
      return self.pn();
    }
    public void DG(long value) {
      dHX self = this;
      self.T(value);
    }
  
  }
}
