/*
 * Describes a prepared attribute query: its identifiers, destination, subject name ID and format,
 * and the requested attributes as a single string. No property has a setter, so the handler can
 * only read these values.
 */
using System;
namespace nsoftware.SecureBlackbox{
  public class SAMLSPServerAttributeQueryPreparedEventArgs : EventArgs{
		internal string Charset;
    internal long _ConnectionID;
    internal string _SessionID;
    internal string _RequestID;
    internal string _Destination;
    internal string _NameID;
    internal string _NameIDFormat;
    internal string _Attributes;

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

    public string Attributes{
      get { return _Attributes; }
    }
  }
}
