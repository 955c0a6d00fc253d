/*
 * Exposes a reference index and a URI, both read-only. No property is writable, so a handler
 * cannot pass anything back through this object.
 */
namespace nsoftware.SecureBlackbox {
  using System;

  public class XMLVerifierResolveReferenceEventArgs : EventArgs {
    internal string Charset;

    internal int _ReferenceIndex;
    public int ReferenceIndex{
      get { return _ReferenceIndex; }
    }

    internal string _URI;
    public string URI{
      get { return _URI; }
    }

    public XMLVerifierResolveReferenceEventArgs() {}
  }
  
}
