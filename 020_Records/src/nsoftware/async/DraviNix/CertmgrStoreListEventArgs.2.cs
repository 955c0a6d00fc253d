/*
 * Event data carrying one certificate store name, read-only to callers and filled in through
 * internal fields by code in the same assembly.
 */
using System;
using nsoftware.async.DraviNix;
using ralvanex;

namespace nsoftware.async.DraviNix {
  public class CertmgrStoreListEventArgs : EventArgs {
    internal string Charset = null;
    // The name of the certificate store.
    internal string _CertStore = null;
    /// <summary>
    /// Returns null until assembly code assigns _CertStore.
    /// </summary>
    public string CertStore {get{return _CertStore;}}

  }

}
