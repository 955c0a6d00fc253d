using System;

namespace nsoftware.@async.DraviNix {
  /* <summary>
  Information about each certificate in the certificate store.
  </summary>
  <remarks>
    Each of these events represents a certificate that is located in the selected certificate store as a result of the most recently invoked call to <A HREF="dravinix_ctl_certmgr.htm#CertMgr.ListStoreCertificates">ListStoreCertificates</A>. To access the contents of the certificate, the next event to fire changes the <A HREF="dravinix_ctl_certmgr.htm#CertMgr.Cert">Cert</A> property, which may be passed (by reference) to the <A HREF="dravinix_ctl_certmgr.htm#CertMgr.Cert">Cert</A> property of other components.
  </remarks>
  */
  public class CertMgrCertListEventArgs : EventArgs {
    /// <summary>
    /// Charset controls how CertEncoded turns the raw bytes into text; with null, the helper's
    /// default applies.
    /// </summary>
    internal string Charset = null;
    internal byte[] _CertEncodedB = null;  public byte[] CertEncodedB { get { return _CertEncodedB; } }
    public string CertEncoded { get { return Records.EncodingHelper.oy(CertEncodedB, Charset); } }
    internal string _CertSubject = null;  public string CertSubject { get { return _CertSubject; } }
    internal string _CertIssuer = null;  public string CertIssuer { get { return _CertIssuer; } }
    internal string _CertSerialNumber = null;  public string CertSerialNumber { get { return _CertSerialNumber; } }
    /// <summary>
    /// Defaults to false until the component sets it for the listed certificate.
    /// </summary>
    internal bool _HasPrivateKey = false;  public bool HasPrivateKey { get { return _HasPrivateKey; } }
    public CertMgrCertListEventArgs() : base() { }
  }

}
