using System;

namespace CertificateTools {
  // A mail recipient: display name, address, the options sent after RCPT TO, and the kind (0 To, 1 Cc,
  // 2 Bcc). Absent here, written from the mail clients and the recipient wrapper of the components; its
  // twin is TlsHandshake's NamedTag.
  internal class MailAddress : ICloneable {
    private string name = "";
    private string address = "";
    private string options = "";
    private int kind;

    public MailAddress() : this("", "", "", 0) { }
    public MailAddress(string address) : this("", address, "", 0) { }
    public MailAddress(string address, int kind) : this("", address, "", kind) { }
    public MailAddress(string name, string address, string options, int kind) {
      this.name = name;
      this.address = address;
      this.options = options;
      this.kind = kind;
    }

    public string GetName() { return name; }
    public void SetName(string value) { name = value; }
    public string GetAddress() { return address; }
    public void SetAddress(string value) { address = value; }
    public string GetOptions() { return options; }
    public void SetOptions(string value) { options = value; }
    public int GetKind() { return kind; }
    public int GetDirection() { return kind; }
    public void SetKind(int value) { kind = value; }
    public void _meJ(int value) { SetKind(value); }

    public string get_Name() { return GetName(); }
    public void set_Name(string value) { SetName(value); }
    public string get_Address() { return GetAddress(); }
    public void set_Address(string value) { SetAddress(value); }
    public string get_Options() { return GetOptions(); }
    public void set_Options(string value) { SetOptions(value); }
    public int get_RecipientType() { return GetKind(); }
    public void set_RecipientType(int value) { SetKind(value); }

    // With a name: "Name" <address>; without one the address alone.
    public string Format() {
      if (name.Length > 0) return "\"" + name + "\" <" + address + ">";
      return address;
    }
    public string _fGc() { return Format(); }

    public object Clone() { return MemberwiseClone(); }
  }
}
