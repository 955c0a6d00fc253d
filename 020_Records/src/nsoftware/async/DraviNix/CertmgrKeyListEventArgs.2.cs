using System;
using nsoftware.async.DraviNix;
using ralvanex;

namespace nsoftware.async.DraviNix {
  /// <summary>
  /// Carries one listed key to a handler. Numeric members default to zero when not set.
  /// </summary>
  public class CertmgrKeyListEventArgs : EventArgs {
    internal string Charset = null;
    // The container holding the key.
    internal string _KeyContainer = null;
    public string KeyContainer {get{return _KeyContainer;}}

    // The type of the key.
    internal int _KeyType = 0;
    public int KeyType {get{return _KeyType;}}

    // The algorithm ID used by the key.
    internal string _AlgId = null;
    public string AlgId {get{return _AlgId;}}

    // The length of the key (in bits).
    internal int _KeyLen = 0;
    public int KeyLen {get{return _KeyLen;}}

  }

}
