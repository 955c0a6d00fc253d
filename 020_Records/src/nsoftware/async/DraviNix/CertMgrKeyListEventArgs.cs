using System;

namespace nsoftware.@async.DraviNix {
  /* <summary>
  Information about each key in the key store.
  </summary>
  <remarks>
    Each of these events represents a key found in the key store as a result of the most recently invoked call to <A HREF="dravinix_ctl_certmgr.htm#CertMgr.ListStoreKeys">ListStoreKeys</A>.  To access information about the key, <A HREF="dravinix_ctl_certmgr.htm#CertMgr.KeyContainer">KeyContainer</A> should be assigned.
  </remarks>
  */
  public class CertMgrKeyListEventArgs : EventArgs {
    internal string Charset = null;
    internal string _KeyContainer = null;  public string KeyContainer { get { return _KeyContainer; } }
    /// <summary>
    /// KeyType and KeyLen default to 0 until the component fills them in.
    /// </summary>
    internal int _KeyType = 0;  public int KeyType { get { return _KeyType; } }
    internal string _AlgId = null;  public string AlgId { get { return _AlgId; } }
    internal int _KeyLen = 0;  public int KeyLen { get { return _KeyLen; } }
    public CertMgrKeyListEventArgs() : base() { }
  }

}
