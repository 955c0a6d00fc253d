/*
 * Describes a prepared logout request with its connection, session and request identifiers,
 * destination, the subject's name ID and format, and the session index. The handler can only read
 * these values.
 */
using System;
namespace nsoftware.SecureBlackbox{
  public class SAMLSPServerLogoutRequestPreparedEventArgs : EventArgs{
		internal string Charset;
    internal long _ConnectionID;
    internal string _SessionID;
    internal string _RequestID;
    internal string _Destination;
    internal string _NameID;
    internal string _NameIDFormat;
    internal string _SessionIndex;
    /// <summary>
    /// RelayState alone can be changed by the handler; the remaining values have getters only.
    /// </summary>
    internal string _RelayState;

    public long ConnectionID{
      get { return _ConnectionID; }
    }

    public string SessionID{
      get { return _SessionID; }
    }

    public string RequestID{
      get { return _RequestID; }
    }

    public string Destination{
      get { return _Destination; }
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

    public string RelayState{
      get { return _RelayState; }
      set { _RelayState = value; }
    }
  }
}
