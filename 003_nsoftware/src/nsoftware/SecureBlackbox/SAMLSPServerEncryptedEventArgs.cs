/*
 * Gives the connection, session and request IDs, an issuer RDN, a serial number, a subject key ID
 * and a NeedCredential flag. Only SkipThis can be set by the handler.
 */
using System;
namespace nsoftware.SecureBlackbox{
  public class SAMLSPServerEncryptedEventArgs : EventArgs{
		internal string Charset;
    internal long _ConnectionID;
    internal string _SessionID;
    internal string _RequestID;
    internal string _IssuerRDN;
    internal byte[] _SerialNumber;
    internal byte[] _SubjectKeyID;
    internal bool _NeedCredential;
    internal bool _SkipThis;

    public long ConnectionID{
      get { return _ConnectionID; }
    }

    public string SessionID{
      get { return _SessionID; }
    }

    public string RequestID{
      get { return _RequestID; }
    }

    public string IssuerRDN{
      get { return _IssuerRDN; }
    }

    /// <summary>
    /// These getters return the stored byte arrays themselves, not copies, so a caller who changes
    /// an array changes the event's data.
    /// </summary>
    public byte[] SerialNumber{
      get { return _SerialNumber; }
    }

    public byte[] SubjectKeyID{
      get { return _SubjectKeyID; }
    }

    public bool NeedCredential{
      get { return _NeedCredential; }
    }

    public bool SkipThis{
      get { return _SkipThis; }
      set { _SkipThis = value; }
    }
  }
}
