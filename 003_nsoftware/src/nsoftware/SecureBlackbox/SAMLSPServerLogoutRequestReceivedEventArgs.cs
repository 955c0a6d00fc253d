/*
 * Reports a received logout request. It carries the connection, session and request IDs, the
 * issuer, whether the request was encrypted and whether it was signed, and the subject name ID,
 * its format and the session index.
 */
using System;
namespace nsoftware.SecureBlackbox{
  public class SAMLSPServerLogoutRequestReceivedEventArgs : EventArgs{
		internal string Charset;
    internal long _ConnectionID;
    internal string _SessionID;
    internal string _RequestID;
    internal string _Issuer;
    internal bool _IsEncrypted;
    internal bool _IsSigned;
    internal string _NameID;
    internal string _NameIDFormat;
    internal string _SessionIndex;
    /// <summary>
    /// Action is read-write so the handler can write an int back; every other property is
    /// read-only.
    /// </summary>
    internal int _Action;

    public long ConnectionID{
      get { return _ConnectionID; }
    }

    public string SessionID{
      get { return _SessionID; }
    }

    public string RequestID{
      get { return _RequestID; }
    }

    public string Issuer{
      get { return _Issuer; }
    }

    public bool IsEncrypted{
      get { return _IsEncrypted; }
    }

    public bool IsSigned{
      get { return _IsSigned; }
    }

    public string NameID{
      get { return _NameID; }
    }

    public string NameIDFormat{
      get { return _NameIDFormat; }
    }

    public string SessionIndex{
      get { return _SessionIndex; }
    }

    public int Action{
      get { return _Action; }
      set { _Action = value; }
    }
  }
}
