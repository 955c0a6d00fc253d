/*
 * Describes a prepared logout response with its identifiers, destination, body text, name ID,
 * format and session index. Unlike the request-prepared events, it has no writable RelayState, so
 * every property is read-only.
 */
using System;
namespace nsoftware.SecureBlackbox{
  public class SAMLSPServerLogoutResponsePreparedEventArgs : EventArgs{
		internal string Charset;
    internal long _ConnectionID;
    internal string _SessionID;
    internal string _RequestID;
    internal string _Destination;
    internal string _Body;
    internal string _NameID;
    internal string _NameIDFormat;
    internal string _SessionIndex;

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

    public string Body{
      get { return _Body; }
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
  }
}
