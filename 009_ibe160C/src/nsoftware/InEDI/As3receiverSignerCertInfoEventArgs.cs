/*
 * Event data naming a signer certificate by its issuer and serial number, both read-only strings.
 */
namespace nsoftware.InEDI {
  using System;

  public class As3receiverSignerCertInfoEventArgs : System.EventArgs {
    internal string Charset = null;

    public string Issuer {get {return _Issuer;}}
    internal string _Issuer = null;

    public string SerialNumber {get {return _SerialNumber;}}
    internal string _SerialNumber = null;

  }
}
