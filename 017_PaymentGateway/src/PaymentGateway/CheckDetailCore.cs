using System;

namespace PaymentGateway {
  /// <summary>One check (or credit) of a bundle: MICR line, amount, BOFD addendum data and the two image views.</summary>
  internal class CheckDetailCore : ICloneable {
    private string amount = "", auxOnUs = "", processingCode = "", routing = "", onUs = "", sequence = "", payee = "";
    private string bofdRouting = "", bofdAccount = "", bofdBranch = "", bofdConversion = "", bofdCorrection = "";
    private string imageCreatorRouting = "", frontFile = "", backFile = "", frontDate = "", backDate = "", frontReference = "", backReference = "";
    private byte[] frontData, backData;
    private int imageFormat, compression;
    private bool truncator, canRecreate, credit;

    public object Clone() { return MemberwiseClone(); }
    public string An() { return "iso-8859-1"; }

    public string E() { return amount; }
    public void W(string value) { amount = value; }
    public string AB() { return auxOnUs; }
    public void Es(string value) { auxOnUs = value; }
    public string At() { return processingCode; }
    public void El(string value) { processingCode = value; }
    public string Ak() { return routing; }
    public void EY(string value) { routing = value; }
    public string Ai() { return onUs; }
    public void EW(string value) { onUs = value; }
    public string AC() { return sequence; }
    public void ER(string value) { sequence = value; }
    public string Aw() { return payee; }
    public void EA(string value) { payee = value; }
    public bool As() { return credit; }
    public void Ex(bool value) { credit = value; }

    public string AA() { return bofdRouting; }
    public void d(string value) { bofdRouting = value; }
    public string y() { return bofdAccount; }
    public void G(string value) { bofdAccount = value; }
    public string X() { return bofdBranch; }
    public void J(string value) { bofdBranch = value; }
    public string z() { return bofdConversion; }
    public void C(string value) { bofdConversion = value; }
    public string AR() { return bofdCorrection; }
    public bool Ay() { return truncator; }
    public void EK(bool value) { truncator = value; }

    public string Ap() { return imageCreatorRouting; }
    public void EE(string value) { imageCreatorRouting = value; }
    public int AV() { return imageFormat; }
    public void Ei(int value) { imageFormat = value; }
    public int AE() { return compression; }
    public void EV(int value) { compression = value; }
    public bool AD() { return canRecreate; }
    public void EG(bool value) { canRecreate = value; }

    // Front image view.
    public string R() { return frontFile; }
    public void E(string value) { frontFile = value; }
    public string AQ() { return frontDate; }
    public void q(string value) { frontDate = value; }
    public string AM() { return frontReference; }
    public void z(string value) { frontReference = value; }
    public byte[] AL() { return frontData; }
    public void EJ(byte[] value) { frontData = value; }
    public void m(byte[] data, int offset, int length) { frontData = Slice(data, offset, length); }
    public int Aj() { return frontData == null ? 0 : frontData.Length; }

    // Back image view.
    public string L() { return backFile; }
    public void i(string value) { backFile = value; }
    public string B() { return backDate; }
    public void R(string value) { backDate = value; }
    public string C() { return backReference; }
    public void K(string value) { backReference = value; }
    public byte[] i() { return backData; }
    public void EH(byte[] value) { backData = value; }
    public void h(byte[] data, int offset, int length) { backData = Slice(data, offset, length); }
    public int Af() { return backData == null ? 0 : backData.Length; }

    private static byte[] Slice(byte[] data, int offset, int length) {
      byte[] copy = new byte[length];
      Array.Copy(data, offset, copy, 0, length);
      return copy;
    }
  }
}
