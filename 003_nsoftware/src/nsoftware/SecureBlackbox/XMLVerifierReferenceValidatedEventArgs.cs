/*
 * Describes one reference: its index, ID, URI, type and a DigestValid flag. Every property is
 * read-only, so a handler can inspect these values but cannot change them through this object.
 */
namespace nsoftware.SecureBlackbox {
  using System;

  public class XMLVerifierReferenceValidatedEventArgs : EventArgs {
    internal string Charset;

    internal int _ReferenceIndex;
    public int ReferenceIndex{
      get { return _ReferenceIndex; }
    }

    internal string _ID;
    public string ID{
      get { return _ID; }
    }

    internal string _URI;
    public string URI{
      get { return _URI; }
    }

    internal string _RefType;
    public string RefType{
      get { return _RefType; }
    }

    /// <summary>
    /// DigestValid defaults to false until code inside the assembly assigns it.
    /// </summary>
    internal bool _DigestValid;
    public bool DigestValid{
      get { return _DigestValid; }
    }

    public XMLVerifierReferenceValidatedEventArgs() {}
  }
  
}
