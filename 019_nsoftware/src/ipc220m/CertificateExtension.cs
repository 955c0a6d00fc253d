/*
 * Holds one certificate extension: an object identifier, a raw byte value and a critical flag,
 * defaulting to empty string, empty array and false.
 */
namespace ipc220m {
  internal sealed class CertificateExtension :  WyI {
    private string oid = "";
    private byte[] value = new byte[0];
    private bool critical = false;

    public CertificateExtension () {}
    public CertificateExtension(string oid, byte[] value, bool critical) {
      this.oid = oid;
      // Stored as given, unlike SetValue, which passes it through Wyf.W.
      this.value = value;
      this.critical = critical;
    }

    public string GetOid() {
      return oid;
    }

    public byte[] GetValue() {
      return value;
    }

    public bool IsCritical() {
      return critical;
    }

    public void SetValue(byte[] value) {
      this.value = Wyf.W(value);
    }

    public void SetCritical(bool critical) {
      this.critical = critical;
    }

    public void SetOid(string oid) {
      this.oid = oid;
    }

    public override object Clone() {
    // Shallow copy: the clone shares the value array with this instance.
    return MemberwiseClone();  
  }
  }

}
