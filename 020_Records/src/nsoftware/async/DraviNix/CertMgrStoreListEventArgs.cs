using System;

namespace nsoftware.@async.DraviNix {
  /* <summary>
  Each of these events represents a store that has been enumerated as a result of the most recently invoked call to <A HREF="dravinix_ctl_certmgr.htm#CertMgr.ListStoreCertificates">ListStoreCertificates</A> or of the most recently set <A HREF="dravinix_ctl_certmgr.htm#CertMgr.StoreLocation">StoreLocation</A>.
  </summary>
  <remarks>
    Each of these events represent a certificate store that was located as a result of the most recently invoked call to <A HREF="dravinix_ctl_certmgr.htm#CertMgr.ListStoreCertificates">ListStoreCertificates</A>.  To list the certificates contained by the store (or stores) the <A HREF="dravinix_ctl_certmgr.htm#CertMgr.StoreList">StoreList</A> should be assigned to the <A HREF="dravinix_ctl_certmgr.htm#CertMgr.StoreLocation">StoreLocation</A> property after the <A HREF="dravinix_ctl_certmgr.htm#CertMgr.ListStoreCertificates">ListStoreCertificates</A> call, then <A HREF="dravinix_ctl_certmgr.htm#CertMgr.ListStoreCertificates">ListStoreCertificates</A> should be invoked again.
  </remarks>
  */
  public class CertMgrStoreListEventArgs : EventArgs {
    internal string Charset = null;
    /// <summary>
    /// The name of the store that was found. It stays null until the component sets it.
    /// </summary>
    internal string _CertStore = null;  public string CertStore { get { return _CertStore; } }
    public CertMgrStoreListEventArgs() : base() { }
  }

}
