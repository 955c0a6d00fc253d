/*
 * A handler sets Cancel after a document loads. Cancel starts as false.
 */
using System;
using nsoftware.SecureBlackbox;

namespace nsoftware.SecureBlackbox {
  public class XadesverifierDocumentLoadedEventArgs : EventArgs {
    internal string Charset = null;
internal bool _Cancel = false;


public bool Cancel {
  get {
    return _Cancel;
  }
  set {
    _Cancel = value;
  }
}


  }
}
