using System;

namespace nsoftware.InEDI {
  /// <summary>
  /// Holds only the issuer and serial number as text, which together pick out one signer
  /// certificate; both stay null unless set.
  /// </summary>
  public class As1receiverSignerCertInfoEventArgs : EventArgs {

    ///<summary>Contains the information about the signer cert's Issuer.</summary>
    public string Issuer { 
      get {
        return _Issuer;
      }
    }
    internal string _Issuer = null;

    ///<summary>Contains the information about the signer cert's Serial Number.</summary>
    public string SerialNumber { 
      get {
        return _SerialNumber;
      }
    }
    internal string _SerialNumber = null;

    public As1receiverSignerCertInfoEventArgs() {}
    internal string Charset = null;
  }
}
