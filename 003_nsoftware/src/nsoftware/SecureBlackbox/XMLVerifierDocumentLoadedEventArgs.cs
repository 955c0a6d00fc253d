/*
 * Event arguments whose only public member is a writable Cancel flag, which a handler can set.
 */
namespace nsoftware.SecureBlackbox {
  using System;
  
  public class XMLVerifierDocumentLoadedEventArgs : EventArgs {
    internal string Charset;

    internal bool _Cancel;
    public bool Cancel {
      get { return _Cancel; }
      set { _Cancel = value; }
    }

    public XMLVerifierDocumentLoadedEventArgs() {}
  }
  
}
