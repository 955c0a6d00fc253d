/*
 * Hands a received assertion to a handler. It carries the connection, session and request
 * identifiers, the issuer, the raw body, the encryption and signature flags, the subject name
 * data, the session index, attributes, validity bounds and relay state. Every property is a getter
 * over an internal field except Action, which the handler may set.
 */
using System;
namespace nsoftware.SecureBlackbox{
  public class SAMLSPServerAssertionReceivedEventArgs : EventArgs{
		internal string Charset;
    internal long _ConnectionID;
    internal string _SessionID;
    internal string _RequestID;
    internal string _Issuer;
    internal string _Body;
    internal bool _IsEncrypted;
    internal bool _IsSigned;
    internal string _Auth;
    internal string _NameID;
    internal string _NameIDFormat;
    internal string _SessionIndex;
    /// <summary>
    /// Attributes arrive as one string rather than as a collection.
    /// </summary>
    internal string _Attributes;
    /// <summary>
    /// ValidFrom and ValidTo are kept as strings, so any date parsing is left to the caller.
    /// </summary>
    internal string _ValidFrom;
    internal string _ValidTo;
    internal string _RelayState;
    /// <summary>
    /// Action is the single value that a handler can write back.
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

    public string Body{
      get { return _Body; }
    }

    public bool IsEncrypted{
      get { return _IsEncrypted; }
    }

    public bool IsSigned{
      get { return _IsSigned; }
    }

    public string Auth{
      get { return _Auth; }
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

    public string Attributes{
      get { return _Attributes; }
    }

    public string ValidFrom{
      get { return _ValidFrom; }
    }

    public string ValidTo{
      get { return _ValidTo; }
    }

    public string RelayState{
      get { return _RelayState; }
    }

    public int Action{
      get { return _Action; }
      set { _Action = value; }
    }
  }
}
